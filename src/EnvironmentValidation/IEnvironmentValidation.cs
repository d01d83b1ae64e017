/*
 * One environment check: its name, the checks it depends on (by type), the contexts it runs in, an
 * optional fix, and Run, which is told whether the caller is anonymous.
 */
using System;
using System.Collections.Generic;

namespace Briretro.BLL.EnvironmentValidation
{
    public interface IEnvironmentValidation
    {
        IEnumerable<Type> DependentValidations { get; }
        string TestName { get; }
        bool AnonymousContextAllowed { get; }
        bool ShouldRunInThisContext { get; }
        Func<IssueFixResult> FixIssue { get; }
        EnvironmentValidationResult Run(bool isAnonymousContext);
    }
}
