/*
 * Row of the MeldeviaTimerJob table: a job's name and its recorded start time.
 */
using System;

namespace Briretro.BLL.Timerjobs
{
    public class MeldeviaTimerJob
    {
        public string Name { get; set; }
        public DateTimeOffset Started { get; set; }
    }
}
