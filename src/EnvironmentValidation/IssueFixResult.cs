/*
 * Result of a check's FixIssue delegate; it carries no data.
 */
namespace Briretro.BLL.EnvironmentValidation
{
    public class IssueFixResult
    {
    }
}
