/*
 * Kind of principal, stored as its integer value and read back by Repository through
 * Enum.ToObject.
 */
namespace Briretro.DAL.EF.DAL
{
    public enum PrincipalType
    {
        User = 0,
        Group = 1
    }
}
