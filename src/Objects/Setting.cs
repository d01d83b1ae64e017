/*
 * Row of the Setting table; Date holds the time of the last write.
 */
using System;

namespace Briretro.BLL.Objects
{
    public class Setting
    {
        public string Name { get; set; }
        public string Value { get; set; }
        public DateTimeOffset Date { get; set; }
    }
}
