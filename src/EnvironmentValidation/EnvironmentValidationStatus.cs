/*
 * Outcome levels of a check; Program gives a non-zero exit code only for Failed.
 */
namespace Briretro.BLL.EnvironmentValidation
{
    public enum EnvironmentValidationStatus
    {
        Success,
        Warning,
        Failed
    }
}
