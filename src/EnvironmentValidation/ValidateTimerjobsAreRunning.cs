/*
 * Reports whether timer jobs are running by taking the most recent start time across all jobs in
 * the repository and grading its age as success, warning or failure. It runs in every context,
 * including anonymous ones, declares no dependent validations and offers no automatic fix, since
 * FixIssue is never assigned.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Briretro.BLL.EnvironmentValidation
{
    using Briretro.BLL;
    using Briretro.BLL.Managers;
    using Briretro.BLL.Timerjobs;
    using IoC;

    public class ValidateTimerjobsAreRunning : IEnvironmentValidation
    {
        private readonly IMeldeviaTimerJobRepository _meldeviaTimerJobRepository;

        public ValidateTimerjobsAreRunning(IMeldeviaTimerJobRepository meldeviaTimerJobRepository)
        {
            _meldeviaTimerJobRepository = meldeviaTimerJobRepository;
        }

        public IEnumerable<Type> DependentValidations => null;

        public string TestName => "Are timerjobs running";
        public bool AnonymousContextAllowed => true;

        bool IEnvironmentValidation.ShouldRunInThisContext => true;

        public Func<IssueFixResult> FixIssue { get; }

        /// <summary>
        /// DateTimeOffset.MinValue as the latest start means no job has started. Under 5 minutes is
        /// success, under 60 is a warning, and anything older fails. Example: a last start 20
        /// minutes ago returns a warning reading "Last timerjob run 20 minutes ago".
        /// </summary>
        public EnvironmentValidationResult Run(bool isAnonymousContext)
        {
            var started = _meldeviaTimerJobRepository.GetInformations().Max(t => t.Started);

            if (started == DateTimeOffset.MinValue)
            {
                return new EnvironmentValidationResult(
                    EnvironmentValidationStatus.Failed,
                    "Timerjobs has never run");
            }

            if (DateTime.UtcNow - started < TimeSpan.FromMinutes(5))
            {
                return new EnvironmentValidationResult(
                    EnvironmentValidationStatus.Success,
                    $"Last timerjob run {(int)(DateTime.UtcNow - started).TotalMinutes} minutes ago");
            }

            if (DateTime.UtcNow - started < TimeSpan.FromMinutes(60))
            {
                return new EnvironmentValidationResult(
                    EnvironmentValidationStatus.Warning,
                    $"Last timerjob run {(int)(DateTime.UtcNow - started).TotalMinutes} minutes ago");
            }

            return new EnvironmentValidationResult(
                EnvironmentValidationStatus.Failed,
                $"Timerjobs has not been running for {(int)(DateTime.UtcNow - started).TotalMinutes} minutes");
        }
    }
}
