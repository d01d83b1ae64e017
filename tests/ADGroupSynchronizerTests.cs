/*
 * Integration tests that run ADGroupSynchronizer against a database from TestDatabase and a local
 * GraphStandIn server that serves a temporary directory file. Each test gets a fresh database
 * seeded with groups and users, a free loopback port, and app settings registered in Ioc.
 * Memberships renders the PrincipalGrouping rows as sorted "group-member" pairs, so states can be
 * compared as strings. Tests rewrite the directory file between runs to drive delta syncs, or edit
 * Setting rows to age or interrupt the stored delta state.
 */
using System;
using System.Collections.Specialized;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Briretro.BLL.ADSync;
using Briretro.BLL.IoC;
using Briretro.BLL.Managers;
using Briretro.BLL.Services;
using Briretro.DAL.EF.DAL;
using Briretro.DAL.UnitOfWork;
using Briretro.Stubs;
using Xunit;

namespace Briretro.BLL.Tests
{
    public class ADGroupSynchronizerTests : IDisposable
    {
        // Groups a1 to a5 and users b1 to b5 are principals 1 to 5 and 11 to 15; ids are GUIDs such as a0000000-0000-0000-0000-000000000001
        private const string Directory = "a1: { displayName: 'Sales', members: [b1, b2, a2] }, a2: { displayName: 'Nordic', members: [b3] }, a3: { displayName: 'Staff', members: [b4] }";
        /// <summary>
        /// Pairs expected after a full sync of Directory. a1's users b1 and b2, plus b3 through a2,
        /// give 1-11 1-12 1-13; a2 gives 2-13; a3 gives 3-14. The nested group a2 itself gets no
        /// pair with a1.
        /// </summary>
        private const string FullSync = "1-11 1-12 1-13 2-13 3-14";

        private readonly string _directoryFile = Path.GetTempFileName();
        private readonly UnitOfWork _unitOfWork = TestDatabase.Create();
        private readonly TestLogger _logger = new TestLogger();
        private readonly SqlSettingsManager _settings;
        private readonly GraphStandIn _graph;
        private readonly ADGroupSynchronizer _synchronizer;

        public ADGroupSynchronizerTests()
        {
            // Binding port 0 makes the OS pick a free port, which is released at once so
            // GraphStandIn can listen on it.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var prefix = $"http://127.0.0.1:{((IPEndPoint)listener.LocalEndpoint).Port}/";
            listener.Stop();
            WriteDirectory(Directory);
            _graph = new GraphStandIn(prefix, _directoryFile);

            // Groups also get GroupId equal to their ADId. a4, a5 and b5 start outside the
            // directory; b5 joins a2 in the first test's second directory.
            for (int i = 1; i <= 5; i++)
            {
                Sql("INSERT INTO [Principal] ([PrincipalID], [Type], [ADId], [GroupId]) VALUES (@Id, @Type, @ADId, @GroupId)",
                    new SqlParameter("Id", i), new SqlParameter("Type", PrincipalType.Group), new SqlParameter("ADId", Id('a', i)), new SqlParameter("GroupId", Id('a', i)));
                Sql("INSERT INTO [Principal] ([PrincipalID], [Type], [ADId]) VALUES (@Id, @Type, @ADId)",
                    new SqlParameter("Id", 10 + i), new SqlParameter("Type", PrincipalType.User), new SqlParameter("ADId", Id('b', i)));
            }
            _settings = new SqlSettingsManager(_unitOfWork);
            // The user name sync's flag is set so that runs proceed;
            // NothingRunsBeforeTheUserNameSyncHasCompletedOnce removes it again.
            _settings.AddOrUpdateSettings(ADNameSynchronizer.SettingNameForADSyncUsersCompletedAtLeastOnce, "true");

            // With ADInstance at the server root, the token URL becomes prefix +
            // "tenant/oauth2/v2.0/token", whose last segment "token" is the one GraphStandIn
            // answers.
            var appSettings = new AppSettingsManager(new NameValueCollection
            {
                ["GraphGroupsUrl"] = prefix + "v1.0/groups/",
                ["ADInstance"] = prefix,
                ["ADTenant"] = "tenant",
                ["ADClientId"] = "client",
                ["ADClientSecret"] = "secret",
                ["DeltaSyncRetryLimit"] = "2"
            });
            // Ioc is static and shared by every test in the process; each constructor replaces the
            // instance registered by the one before.
            Ioc.Register<IAppSettingsManager>(appSettings);
            _synchronizer = new ADGroupSynchronizer(_logger, _unitOfWork, _settings, new ADClientFactory(appSettings), appSettings);
        }

        public void Dispose()
        {
            _graph.Dispose();
            File.Delete(_directoryFile);
        }

        [Fact]
        public void FullSyncThenDeltaBringsTheDirectoryIntoTheDatabase()
        {
            _synchronizer.SyncronizeAllUsers();
            Assert.Equal(FullSync, Memberships());

            // The new directory renames a1, drops b2 from a1, removes a3 and adds b5 to a2, so the
            // delta run must drop 1-12 and 3-14 and add 2-15.
            WriteDirectory("a1: { displayName: 'Sales EU', members: [b1, a2] }, a2: { displayName: 'Nordic', members: [b3, b5] }");
            _synchronizer.SyncronizeAllUsers();

            Assert.Equal("1-11 1-13 2-13 2-15", Memberships());
            var sales = _unitOfWork.GetRepository<Principal>().Query().Single(x => x.PrincipalID == 1);
            Assert.Equal("Sales EU", sales.DisplayName);
            // The run must have stamped LastSync in local time within the last minute.
            Assert.True(sales.LastSync > DateTime.Now.AddMinutes(-1));
        }

        [Fact]
        public void NothingRunsBeforeTheUserNameSyncHasCompletedOnce()
        {
            // Without this flag the synchronizer writes no memberships at all.
            _settings.RemoveSettings(ADNameSynchronizer.SettingNameForADSyncUsersCompletedAtLeastOnce);
            _synchronizer.SyncronizeAllUsers();
            Assert.Equal("", Memberships());
        }

        [Fact]
        public void ADeltaLinkOlderThan30DaysGivesAFullSync()
        {
            _synchronizer.SyncronizeAllUsers();
            Sql("DELETE FROM [PrincipalGrouping]");
            // With the directory unchanged, the stored delta link reports no changes, so the
            // deleted pairs stay missing.
            _synchronizer.SyncronizeAllUsers();
            Assert.Equal("", Memberships());

            // Raw SQL ages the row, because AddOrUpdateSettings would reset Date to now; a link
            // older than 30 days must lead to a full sync that restores every pair.
            Sql("UPDATE [Setting] SET [Date] = @Date WHERE [Name] = @Name",
                new SqlParameter("Date", DateTimeOffset.Now.AddDays(-31)), new SqlParameter("Name", ADGroupSynchronizer.SettingNameForNextDeltaUrl));
            _synchronizer.SyncronizeAllUsers();
            Assert.Equal(FullSync, Memberships());
        }

        [Fact]
        public void AnInterruptedRunIsRetriedUntilTheLimitThenResetForAFullSync()
        {
            _synchronizer.SyncronizeAllUsers();
            // The delta URL saved by the first run is put back as the current URL, so each run
            // below looks like one that stopped part way.
            var deltaUrl = _settings.GetSettings(ADGroupSynchronizer.SettingNameForNextDeltaUrl).Value;
            Sql("DELETE FROM [PrincipalGrouping]");
            for (int retry = 1; retry <= 2; retry++)
            {
                _settings.AddOrUpdateSettings(ADGroupSynchronizer.SettingNameForCurrentDeltaUrl, deltaUrl);
                _synchronizer.SyncronizeAllUsers();
                Assert.Equal("", Memberships());
                // Each rerun raises the retry count, stored as text, to 1 and then to 2.
                Assert.Equal(retry.ToString(), _settings.GetSettings(ADGroupSynchronizer.SettingNameForCurrentDeltaRetry).Value);
            }

            // A third attempt goes past DeltaSyncRetryLimit 2, so the state is reset: a full sync
            // restores the pairs and the retry row is deleted.
            _settings.AddOrUpdateSettings(ADGroupSynchronizer.SettingNameForCurrentDeltaUrl, deltaUrl);
            _synchronizer.SyncronizeAllUsers();
            Assert.Equal(FullSync, Memberships());
            Assert.Null(_settings.GetSettings(ADGroupSynchronizer.SettingNameForCurrentDeltaRetry));
        }

        [Fact]
        public void AGroupRemovedBetweenPagesOfItsTransitiveMembersEndsTheirFetch()
        {
            // a1's transitive members come out as b1, b2, a2, b3, which GraphStandIn serves as two
            // pages of two.
            WriteDirectory("a1: { displayName: 'Sales', members: [b1, b2, a2] }, a2: { displayName: 'Nordic', members: [b3] }");
            // When a message ending in "transient memberships" is logged, a1 is dropped from the
            // file, so later requests for a1 return 404.
            _logger.OnInfo = message =>
            {
                if (message.EndsWith("transient memberships"))
                {
                    WriteDirectory("a2: { displayName: 'Nordic', members: [b3] }");
                }
            };

            // The run must end within ten seconds. a1 keeps only b1 and b2 from the first page,
            // while a2 still gets b3.
            Assert.True(Task.Run(_synchronizer.SyncronizeAllUsers).Wait(TimeSpan.FromSeconds(10)));
            Assert.Equal("1-11 1-12 2-13", Memberships());
        }

        private static Guid Id(char kind, int number)
        {
            // Id('b', 3) gives b0000000-0000-0000-0000-000000000003; the number must be a single
            // digit.
            return Guid.Parse($"{kind}0000000-0000-0000-0000-00000000000{number}");
        }

        private void WriteDirectory(string groups)
        {
            // Short ids such as b3 become quoted GUIDs and the text is wrapped in braces. The
            // unquoted keys and single quotes are accepted by Json.NET's lenient parser.
            File.WriteAllText(_directoryFile, "{" + Regex.Replace(groups, @"\b([ab])(\d)\b", "'${1}0000000-0000-0000-0000-00000000000$2'") + "}");
        }

        private void Sql(string sql, params SqlParameter[] parameters)
        {
            _unitOfWork.SqlQueryNoRead(sql, CommandType.Text, 0, parameters);
        }

        private string Memberships()
        {
            // Sorting makes the result independent of row order; with no rows the result is an
            // empty string.
            return string.Join(" ", _unitOfWork.GetRepository<PrincipalGrouping>().Query()
                .Select(x => x.Groups_PrincipalID + "-" + x.Members_PrincipalID).OrderBy(x => x));
        }

        /// <summary>
        /// Discards all messages; OnInfo lets a test react to info messages while a sync is
        /// running.
        /// </summary>
        private class TestLogger : ILogger
        {
            public Action<string> OnInfo { get; set; }

            public void Info(string message)
            {
                OnInfo?.Invoke(message);
            }

            public void Warn(string message)
            {
            }

            public void Warn(string message, Exception exception)
            {
            }

            public void Error(string message, Exception exception)
            {
            }
        }

        /// <summary>
        /// Row of the PrincipalGrouping table, read by Repository through the class name; each row
        /// pairs a group's principal id with a member's.
        /// </summary>
        public class PrincipalGrouping
        {
            public int Groups_PrincipalID { get; set; }
            public int Members_PrincipalID { get; set; }
        }
    }
}
