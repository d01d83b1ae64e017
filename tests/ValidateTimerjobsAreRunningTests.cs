/*
 * Checks that the timer-job validation reports the expected status and message for how long ago a
 * timer job last started. Each case uses a new schema-built database and records a start time only
 * when one is given.
 */
using System;
using Briretro.BLL.EnvironmentValidation;
using Briretro.BLL.Timerjobs;
using Xunit;

namespace Briretro.BLL.Tests
{
    public class ValidateTimerjobsAreRunningTests
    {
        [Theory]
        [InlineData(null, EnvironmentValidationStatus.Failed, "Timerjobs has never run")]
        [InlineData(3, EnvironmentValidationStatus.Success, "Last timerjob run 3 minutes ago")]
        [InlineData(30, EnvironmentValidationStatus.Warning, "Last timerjob run 30 minutes ago")]
        [InlineData(120, EnvironmentValidationStatus.Failed, "Timerjobs has not been running for 120 minutes")]
        public void ReportsWhenTheTimerJobsLastStarted(int? minutesAgo, EnvironmentValidationStatus status, string message)
        {
            var repository = new MeldeviaTimerJobRepository(TestDatabase.Create());
            // A null minutesAgo leaves no recorded start, which must give Failed with the
            // never-run message.
            if (minutesAgo != null)
            {
                // Subtracting from UtcNow puts the start in the past: 3 minutes gives Success, 30
                // Warning and 120 Failed.
                repository.SetStarted("ADGroupSynchronizer", DateTimeOffset.UtcNow.AddMinutes(-minutesAgo.Value));
            }

            var result = new ValidateTimerjobsAreRunning(repository).Run(false);

            Assert.Equal(status, result.Status);
            Assert.Equal(message, result.Message);
        }
    }
}
