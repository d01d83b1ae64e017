/*
 * Row of the Principal table, filled by Repository from same-named columns; NULL columns leave the
 * nullable members null.
 */
using System;

namespace Briretro.DAL.EF.DAL
{
    public class Principal
    {
        public int PrincipalID { get; set; }
        public PrincipalType Type { get; set; }
        public Guid? ADId { get; set; }
        public Guid? GroupId { get; set; }
        public string DisplayName { get; set; }
        public DateTime? LastSync { get; set; }
    }
}
