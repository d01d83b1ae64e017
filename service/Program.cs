/*
 * Command-line entry point that builds one connection from the "Intranet" connection string and
 * one UnitOfWork, which every repository and manager below shares, then acts on the first
 * argument. "validate" runs the timer-job check and turns its status into the exit code.
 * "sync-groups" registers the app settings in Ioc, stamps the synchronizer's start time and runs
 * SyncronizeAllUsers. Anything else prints usage and returns 2.
 */
using System;
using System.Configuration;
using System.Data.Common;
using Briretro.BLL.ADSync;
using Briretro.BLL.EnvironmentValidation;
using Briretro.BLL.IoC;
using Briretro.BLL.Managers;
using Briretro.BLL.Services;
using Briretro.BLL.Timerjobs;
using Briretro.DAL.UnitOfWork;

namespace Briretro.TimerJobService
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var connectionSettings = ConfigurationManager.ConnectionStrings["Intranet"];
            // ProviderName must name a loadable DbConnection type; Type.GetType throws if it
            // cannot be found, and the connection string is passed to that type's constructor.
            var connection = (DbConnection)Activator.CreateInstance(Type.GetType(connectionSettings.ProviderName, true), connectionSettings.ConnectionString);
            var unitOfWork = new UnitOfWork(connection);

            switch (args.Length > 0 ? args[0] : null)
            {
                case "validate":
                    var validation = new ValidateTimerjobsAreRunning(new MeldeviaTimerJobRepository(unitOfWork));
                    var result = validation.Run(false);
                    Console.WriteLine($"{validation.TestName}: {result.Status}: {result.Message}");
                    // Only Failed exits with 1; Success and Warning both give 0.
                    return result.Status == EnvironmentValidationStatus.Failed ? 1 : 0;
                case "sync-groups":
                    var appSettingsManager = new AppSettingsManager(ConfigurationManager.AppSettings);
                    Ioc.Register<IAppSettingsManager>(appSettingsManager);
                    // The start is stamped before the sync, so it is recorded even when the sync
                    // then throws; the UPDATE changes nothing if no job row has this name.
                    new MeldeviaTimerJobRepository(unitOfWork).SetStarted(nameof(ADGroupSynchronizer), DateTimeOffset.UtcNow);
                    new ADGroupSynchronizer(new ConsoleLogger(), unitOfWork, new SqlSettingsManager(unitOfWork), new ADClientFactory(appSettingsManager), appSettingsManager)
                        .SyncronizeAllUsers();
                    return 0;
                default:
                    Console.WriteLine("Usage: Briretro.TimerJobService validate|sync-groups");
                    return 2;
            }
        }
    }
}
