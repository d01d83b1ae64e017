/*
 * Mirrors Microsoft Graph group changes into the local Principal and PrincipalGrouping tables
 * using Graph delta queries. SyncronizeAllUsers picks a start URL from stored settings, then pages
 * through ReadGroups. ReadGroups passes each page to UpdateGroupsInDatabase and then records the
 * link for the following page. Group removals, membership changes (direct and, where a nested
 * group changed, transitive) and display names are written with parameterized SQL. Three settings
 * shared through ISqlSettingsManager carry state between runs: the URL being processed, the URL to
 * start from next, and a retry counter that forces a full sync after repeated interrupted runs.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using Newtonsoft.Json;
using Briretro.BLL.IoC;
using Briretro.BLL.Managers;
using Briretro.BLL.Objects;
using Briretro.BLL.Services;
using Briretro.BLL.Services.Helpers;
using Briretro.DAL.EF.DAL;
using Briretro.DAL.UnitOfWork;

namespace Briretro.BLL.ADSync
{
    /// <summary>
    /// Keeps no progress in fields; the only values read at construction are the base URL and the
    /// SQL timeout, and everything carried between runs lives in the settings named below.
    /// </summary>
    public class ADGroupSynchronizer
    {
        private readonly ILogger _logger;
        private readonly IUnitOfWork _unitOfWork;
        private readonly ISqlSettingsManager _sqlSettingsManager;
        private readonly ADClientFactory _adClientFactory;
        private readonly AppSettingsManager _appSettingsManager;
        /// <summary>
        /// Appended directly to BaseGraphUrl, so the base must end with a separator; asks Graph for
        /// only the display name and the member changes of each group.
        /// </summary>
        private const string GraphGroupDeltaUrl = "delta?&$select=displayName,members";
        /// <summary>
        /// Appended after a group id to list the members reachable through nested groups; only the
        /// id is selected.
        /// </summary>
        private const string GraphTransientUsersUrl = "/transitiveMembers?$select=id";

        /// <summary>
        /// Command timeout passed to every SqlQueryNoRead call; 0 when the setting is missing or
        /// not a number.
        /// </summary>
        private int _deltaSyncTimeout;

        /// <summary>
        /// Written before a stored delta URL is replayed and removed once a page has been
        /// processed, so finding it at the start of a run means the previous run stopped before
        /// finishing that page.
        /// </summary>
        public static readonly string SettingNameForCurrentDeltaUrl = "ADSyncGroupsDeltaUrlCurrent";
        /// <summary>
        /// Holds the link to resume from: a next link while paging, the delta link after the last
        /// page.
        /// </summary>
        public static readonly string SettingNameForNextDeltaUrl = "ADSyncGroupsDeltaUrl";
        /// <summary>
        /// Incremented on each run that finds the current-URL setting still present; cleared
        /// together with both URL settings once it reaches DeltaSyncRetryLimit.
        /// </summary>
        public static readonly string SettingNameForCurrentDeltaRetry = "ADSyncGroupsDeltaRetryCount";

        /// <summary>
        /// Re-read from app settings on every access, including both uses inside one
        /// GetDeltaUrlSetting call.
        /// </summary>
        private int DeltaSyncRetryLimit
        {
            get
            {
                var valueRetryLimit = _appSettingsManager.GetAppSetting("DeltaSyncRetryLimit");
                return int.TryParse(valueRetryLimit, out var retryAttempts)
                    ? retryAttempts
                    : 3; //the default number of retries if the app setting cannot be found
            }
        }
        /// <summary>
        /// Default groups endpoint, replaced in the constructor when the GraphGroupsUrl app setting
        /// is present; delta and transitive-member URLs are built by appending to it.
        /// </summary>
        string BaseGraphUrl = "https://graph.microsoft.com/v1.0/groups/";

        public ADGroupSynchronizer(ILogger logger, IUnitOfWork unitOfWork, ISqlSettingsManager sqlSettingsManager, ADClientFactory adClientFactory, AppSettingsManager appSettingsManager)
        {
            _logger = logger;
            _unitOfWork = unitOfWork;
            _sqlSettingsManager = sqlSettingsManager;
            _adClientFactory = adClientFactory;
            _appSettingsManager = appSettingsManager;
            // Only a null setting keeps the default.
            BaseGraphUrl = appSettingsManager.GetAppSetting("GraphGroupsUrl") ?? BaseGraphUrl;
            _deltaSyncTimeout = ReadConfigDeltaSyncTimeout();
        }

        /// <summary>
        /// Resolves the settings manager through the container rather than using the injected one;
        /// Convert.ToInt32 turns a null value into 0 and throws on non-numeric text, which the
        /// catch also maps to 0.
        /// </summary>
        private int ReadConfigDeltaSyncTimeout()
        {
            try
            {
                var timeout = Ioc.Resolve<IAppSettingsManager>().GetAppSetting("DeltaSyncTimeout");
                return Convert.ToInt32(timeout);
            }
            catch
            {
                return 0; // It's OK to not have a config value, then we use the default timeout for SQL command
            }
        }

        /// <summary>
        /// The completion check compares against exactly "true", so a missing setting or any other
        /// value skips the whole run with only a warning.
        /// </summary>
        public void SyncronizeAllUsers()
        {
            if (_sqlSettingsManager.GetSettings(ADNameSynchronizer.SettingNameForADSyncUsersCompletedAtLeastOnce)?.Value != "true")
            {
                _logger.Warn("Can't run until PrincipalNameSync as completed at least once");
                return;
            }
            // Full-sync URL, used when no usable stored URL exists; a delta query started without
            // a token returns every group.
            var currentUrl = BaseGraphUrl + GraphGroupDeltaUrl;
            var deltaUrlSetting = GetDeltaUrlSetting();

            if (!string.IsNullOrEmpty(deltaUrlSetting?.Value))
            {
                _logger.Info("Using delta a new delta url");
            }

            //Delta urls stop functioning after a month
            if (!string.IsNullOrWhiteSpace(deltaUrlSetting?.Value) && deltaUrlSetting.Date > DateTimeOffset.Now.AddDays(-30))
            {
                // Example: a setting dated 31 days ago fails the Date check and the run keeps the
                // full-sync URL; one dated 29 days ago is used as stored.
                currentUrl = deltaUrlSetting.Value.Trim();

                // Marks this URL as in progress; ReadGroups removes the mark after the page is
                // processed, so an interruption in between is detected by GetDeltaUrlSetting on
                // the next run.
                _sqlSettingsManager.AddOrUpdateSettings(SettingNameForCurrentDeltaUrl, currentUrl);
            }
            else
            {
                _logger.Info("Delta Url value greater than 30 days or empty, a full sync will occur");
            }

            // Ids of groups already stored locally; UpdateGroupsInDatabase skips any Graph group
            // not in this list, so this code only updates or clears known groups. The first ToList
            // runs the query in the database; null GroupIds are dropped afterwards in memory.
            var existingIds = _unitOfWork.GetRepository<Principal>().Query()
                .Where(x => x.Type == PrincipalType.Group)
                .Select(x => x.GroupId)
                .Distinct()
                .ToList()
                .Where(x => x != null)
                .Select(x => x.Value)
                .ToList();

            _logger.Info("Fetching delta groups");

            GetGroupDeltaResult result;

            // One client serves every delta page. Example: pages 1 and 2 carry a next link and
            // page 3 carries only a delta link, so three requests are made and the delta link
            // stays stored for the next run.
            var client = _adClientFactory.GetHttpClient(true, "https://graph.microsoft.com");

            do
            {
                result = ReadGroups(client, currentUrl, existingIds, out currentUrl);
            }
            while (!string.IsNullOrWhiteSpace(result?.NextLink));
        }

        /// <summary>
        /// If the in-progress setting is still present, the last run was interrupted: the counter
        /// is incremented and that URL returned, unless the counter has already reached
        /// DeltaSyncRetryLimit. In that case all three settings are removed and null is returned,
        /// so the caller does a full sync. Otherwise the next-URL setting is returned, which may be
        /// null.
        /// </summary>
        private Setting GetDeltaUrlSetting()
        {
            var currentUrlSetting = _sqlSettingsManager.GetSettings(SettingNameForCurrentDeltaUrl);

            //that means we are retrying
            if (!string.IsNullOrEmpty(currentUrlSetting?.Value))
            {
                _logger.Warn("We are retrying a delta Url, this is because the timer job stopped unexpectedly. If this persists please contact support with the log details!");
                _logger.Info("Checking if we can retry delta url");

                var retries = _sqlSettingsManager.GetSettings(SettingNameForCurrentDeltaRetry);

                var retriesLeft = 0;

                if (int.TryParse(retries?.Value, out int retryCount))
                {
                    retriesLeft = retryCount;
                }
                else
                {
                    // retriesLeft stays 0 here, so this run is counted as retry 1 below,
                    // overwriting the "0" just written.
                    _logger.Warn("Retry count had invalid value, it will now be reset");
                    _sqlSettingsManager.AddOrUpdateSettings(SettingNameForCurrentDeltaRetry, "0");
                }

                // Example with the default limit of 3: a stored count of 3 resets everything here;
                // a stored count of 1 continues below and is saved as 2.
                if (retriesLeft >= DeltaSyncRetryLimit)
                {
                    _logger.Warn($"The delta sync has failed at least {DeltaSyncRetryLimit} runs and will now be reset, please note a problem is occurring and may need to be addressed!");

                    _sqlSettingsManager.RemoveSettings(SettingNameForCurrentDeltaRetry);
                    _sqlSettingsManager.RemoveSettings(SettingNameForCurrentDeltaUrl);
                    _sqlSettingsManager.RemoveSettings(SettingNameForNextDeltaUrl);

                    //left as NULL to trigger full sync
                    return null;
                }

                retriesLeft++;
                _sqlSettingsManager.AddOrUpdateSettings(SettingNameForCurrentDeltaRetry, retriesLeft.ToString());
                _logger.Info($"A retry limit of {DeltaSyncRetryLimit} is set for this job before a complete reset of the delta sync we are at retry number {retriesLeft}");

                return currentUrlSetting;
            }

            // No interruption was detected: resume from the link stored after the last processed
            // page; the caller still checks its Date for age.
            var nextUrlSettings = _sqlSettingsManager.GetSettings(SettingNameForNextDeltaUrl);

            return nextUrlSettings;
        }

        /// <summary>
        /// Fetches one delta page, applies it, then moves the stored settings past it. The settings
        /// change only after UpdateGroupsInDatabase returns, so a failure while writing leaves the
        /// previously stored settings as they were. It returns the raw page so the caller can test
        /// NextLink, and reports through nextUrl the URL for the following request.
        /// </summary>
        private GetGroupDeltaResult ReadGroups(HttpClient httpClient, string currentUrl, List<Guid> databaseGroupIds, out string nextUrl)
        {
            var results = new List<Group>();
            GetGroupDeltaResult getResult;

            try
            {
                getResult = SelfRefreshClientHelper.GetRequest<GetGroupDeltaResult>(httpClient, currentUrl);
            }
            catch (WebException e)
            {
                // Any WebException is caught by this clause, so the error log below only sees
                // other exception types; a 401 additionally gets a warning before rethrowing.
                if (e.Response is HttpWebResponse response
                    && response.StatusCode == HttpStatusCode.Unauthorized)
                {
                    _logger.Warn("Unauthorized to access members of group", e);
                }
                throw;
            }
            catch (Exception e)
            {
                _logger.Error("Failed to get a result from delta group endpoint", e);
                throw;
            }
            results.AddRange(getResult.Value);

            // Graph puts a next link on intermediate pages and a delta link on the last, so this
            // yields whichever continues the sync.
            nextUrl = getResult.DeltaLink ?? getResult.NextLink;

            UpdateGroupsInDatabase(databaseGroupIds, results);

            results.Clear();

            try
            {
                _logger.Info("Finished with current delta url it is now being removed");

                // Removing the in-progress mark and then storing the following link moves the
                // resume point past this page.
                _sqlSettingsManager.RemoveSettings(SettingNameForCurrentDeltaUrl);

                _logger.Info("Setting Url for start of next iteration");

                _sqlSettingsManager.AddOrUpdateSettings(SettingNameForNextDeltaUrl, nextUrl);
            }
            catch (Exception e)
            {
                _logger.Error($"Failure to update delta Url settings, This may cause sync errors and inconsistencies", e);

                throw;
            }

            return getResult;
        }

        /// <summary>
        /// A null list is logged and ignored. For each known group, a removal deletes all its
        /// memberships. Otherwise member changes are written, transitive members first when a
        /// changed member is a group, and then the display name and ADId are updated. The loop
        /// index i goes into SQL parameter names.
        /// </summary>
        private void UpdateGroupsInDatabase(List<Guid> databaseGroupIds, List<Group> groupsChanged)
        {
            if (groupsChanged == null)
            {
                _logger.Warn("Changed groups is null cannot synchronise");
                return;
            }

            if (groupsChanged.Any())
            {
                var count = groupsChanged.Where(x => x.Members != null).SelectMany(x => x.Members).Count();

                _logger.Info(groupsChanged.Count + " groups to synchronize with a total of " + count + " memberships");
            }
            else
            {
                _logger.Info("No groups were changed");
            }

            for (int i = 0; i < groupsChanged.Count; i++)
            {
                var group = groupsChanged[i];

                if (!databaseGroupIds.Contains(group.Id))
                {
                    continue;
                }

                // An @removed marker on a group drops all its local memberships, but the Principal
                // row itself remains.
                if (group.Removed != null)
                {
                    _logger.Info($"Group removed {group.Id} reason '{group.Removed.Reason}'");

                    RemoveGroupMemberships(group.Id);
                }
                else
                {
                    _logger.Info("Updating group: " + group.DisplayName);

                    if (group.Members != null)
                    {

                        // Users in nested groups are added page by page through
                        // GetTransientMembers before the direct member changes are applied below.
                        if (group.Members.Any(x => x.IsGroup))
                        {
                            _logger.Info("Fetching transient members");
                            var transientUrl = $"{BaseGraphUrl}{group.Id}{GraphTransientUsersUrl}";
                            string transientNextUrl;
                            GetUserTransientResult transientResult = null;

                            var client = _adClientFactory.GetHttpClient(true, "https://graph.microsoft.com");

                            // A 404 ends fetching for this group and processing continues with its
                            // direct members; a 401 or any other failure aborts the whole sync. If
                            // the first request throws, transientResult stays null and the
                            // condition ends the loop.
                            do
                            {
                                try
                                {
                                    transientResult = GetTransientMembers(client, group, i, transientUrl, out transientNextUrl);
                                    transientUrl = transientNextUrl;
                                }
                                catch (WebException e)
                                {
                                    if (e.Response is HttpWebResponse response)
                                    {
                                        if (response.StatusCode == HttpStatusCode.Unauthorized)
                                        {
                                            _logger.Warn("Unauthorized to access members of group", e);
                                            throw;
                                        }
                                        else if (response.StatusCode == HttpStatusCode.NotFound)
                                        {
                                            _logger.Warn("Group not found when fetching members", e);
                                            break;
                                        }
                                        else
                                        {
                                            throw;
                                        }
                                    }
                                    else
                                    {
                                        throw;
                                    }
                                }
                            }
                            while (!string.IsNullOrWhiteSpace(transientResult?.NextLink));
                        }

                        // Group-type entries among the direct changes are skipped by
                        // UpdateGroupMembersInDatabase.
                        _logger.Info("Checking  " + group.Members.Count().ToString() + " direct memberships");

                        UpdateGroupMembersInDatabase(i, group, group.Members);
                    }

                    // Runs even when Members is null, for example when a page changes only the
                    // display name.
                    UpdateGroupProperties(group);

                    _logger.Info("Group " + group.DisplayName + " succesfully updated");
                }
            }

            _logger.Info("Groups synchronized");
        }

        /// <summary>
        /// Writes each fetched page immediately with the same group index, so every page becomes
        /// its own set of SQL batches. Failures are logged with the group's name and id and
        /// rethrown for UpdateGroupsInDatabase to classify by status code.
        /// </summary>
        private GetUserTransientResult GetTransientMembers(HttpClient httpClient, Group group, int groupIndex, string transientUrl, out string nextUrl)
        {
            var results = new List<Member>();
            GetUserTransientResult getResult;

            try
            {
                getResult = SelfRefreshClientHelper.GetRequest<GetUserTransientResult>(httpClient, transientUrl);
            }
            catch (Exception e)
            {
                _logger.Error($"Failed to get transient members for group name: {group?.DisplayName} id: {group?.Id}", e);
                throw;
            }

            results.AddRange(getResult.Value);

            nextUrl = getResult.DeltaLink ?? getResult.NextLink;

            _logger.Info("Checking  " + results.Count().ToString() + " transient memberships");

            UpdateGroupMembersInDatabase(groupIndex, group, results.ToArray());

            return getResult;
        }

        /// <summary>
        /// Deletes every PrincipalGrouping row whose group principal has this ADId; the user
        /// principals and the group row stay. The list always holds one parameter, so the query
        /// always runs.
        /// </summary>
        private void RemoveGroupMemberships(Guid groupId)
        {
            _logger.Info("Unsynchronizing all group memberships for " + groupId.ToString());

            StringBuilder query = new StringBuilder();
            List<SqlParameter> parameterLista = new List<SqlParameter>();

            query.AppendLine(@"
                DELETE [PrincipalGrouping]
                FROM [PrincipalGrouping]                    
                    JOIN [Principal] on [Principal].PrincipalID = [PrincipalGrouping].Groups_PrincipalID
                WHERE [Principal].ADId = @Group_ADId");

            parameterLista.Add(new SqlParameter("Group_ADId", groupId));

            if (parameterLista.Any())
            {
                var affectedRows = _unitOfWork.SqlQueryNoRead(query.ToString(), System.Data.CommandType.Text, _deltaSyncTimeout, parameterLista.ToArray());

                if (affectedRows > 0)
                {
                    _logger.Info($"{affectedRows} group members removed in the Intranet DB");
                }
            }
        }

        /// <summary>
        /// Matches the row by GroupId and copies the same Graph id into ADId, the column the
        /// membership queries join on, along with the display name and a server-side LastSync time.
        /// A group with no local match updates nothing.
        /// </summary>
        private void UpdateGroupProperties(Group group)
        {
            StringBuilder query = new StringBuilder();
            List<SqlParameter> parameterLista = new List<SqlParameter>();

            query.AppendLine(@"
                    UPDATE [Principal]
                    SET [DisplayName] = @DisplayName                          
                        ,[LastSync] = GETDATE()                      
                        ,[ADId] = @ADId
                    WHERE [GroupId] = @ADId");

            parameterLista.Add(new SqlParameter("DisplayName", group.DisplayName));
            parameterLista.Add(new SqlParameter("ADId", group.Id));

            if (parameterLista.Any())
            {
                var affectedRows = _unitOfWork.SqlQueryNoRead(query.ToString(), System.Data.CommandType.Text, _deltaSyncTimeout, parameterLista.ToArray());

                if (affectedRows > 0)
                {
                    _logger.Info($"{affectedRows} group properties updated in the Intranet DB");
                }
            }
        }

        private void UpdateGroupMembersInDatabase(int groupIndex, Group group, Member[] members)
        {
            StringBuilder query = new StringBuilder();
            List<SqlParameter> parameterLista = new List<SqlParameter>();

            for (int i = 0; i < members.Length; i++)
            {
                var member = members[i];

                if (member.IsUser)
                {
                    if (member.Removed != null)
                    {
                        _logger.Info($"Removing member {member.Id} reason '{member.Removed.Reason}'");

                        query.AppendLine(@"
                            DELETE [PrincipalGrouping]
                            FROM [PrincipalGrouping]
                                JOIN [Principal] as pUser on pUser.PrincipalID = [PrincipalGrouping].Members_PrincipalID
                                JOIN [Principal] as pGroup on pGroup.PrincipalID = [PrincipalGrouping].Groups_PrincipalID
	                        WHERE pUser.ADId = @Members_PrincipalID" + groupIndex.ToString() + "_" + i.ToString() + " AND pGroup.ADId = @Groups_PrincipalID" + groupIndex.ToString() + "_" + i.ToString());

                        parameterLista.Add(new SqlParameter("Groups_PrincipalID" + groupIndex.ToString() + "_" + i.ToString(), group.Id));
                        parameterLista.Add(new SqlParameter("Members_PrincipalID" + groupIndex.ToString() + "_" + i.ToString(), member.Id));
                    }
                    else
                    {
                        _logger.Info($"Adding member {member.Id}");

                        // The insert reads both Principal rows by ADId, so nothing is inserted
                        // when either side has no local row; the NOT EXISTS guard stops a repeated
                        // add from duplicating the link.
                        query.AppendLine(@"
                                    IF NOT EXISTS(
	                                    SELECT 1
                                        FROM [PrincipalGrouping]
	                                    JOIN [Principal] as pUser on pUser.PrincipalID = [PrincipalGrouping].Members_PrincipalID
	                                    JOIN [Principal] as pGroup on pGroup.PrincipalID = [PrincipalGrouping].Groups_PrincipalID
	                                    WHERE pGroup.ADId = @Groups_PrincipalID" + groupIndex.ToString() + "_" + i.ToString() + " AND pUser.ADId = @Members_PrincipalID" + groupIndex.ToString() + "_" + i.ToString() + @"
                                    )
                                    BEGIN
	                                    INSERT INTO [PrincipalGrouping] ([Groups_PrincipalID], [Members_PrincipalID])
	                                    SELECT pGroup.PrincipalID, pUser.PrincipalID
	                                    FROM [Principal] pGroup, [Principal] pUser
	                                    WHERE pGroup.ADId = @Groups_PrincipalID" + groupIndex.ToString() + "_" + i.ToString() + " AND pUser.ADId = @Members_PrincipalID" + groupIndex.ToString() + "_" + i.ToString() + @"
                                    END");

                        parameterLista.Add(new SqlParameter("Groups_PrincipalID" + groupIndex.ToString() + "_" + i.ToString(), group.Id));
                        parameterLista.Add(new SqlParameter("Members_PrincipalID" + groupIndex.ToString() + "_" + i.ToString(), member.Id));
                    }
                }
                else if (member.IsGroup)
                {
                    _logger.Info($"Ignoring group member {member.Id}");
                }

                // Flushes after indexes 50, 100 and so on. The first batch covers indexes 0 to 50
                // (at most 51 users and 102 parameters); later batches hold at most 50 users and
                // 100 parameters.
                if (i % 50 == 0 && i > 0) //every 50th member update the database or results will exceed the max number of parameter
                {
                    if (parameterLista.Any())
                    {
                        var affectedRows = _unitOfWork.SqlQueryNoRead(query.ToString(), System.Data.CommandType.Text, _deltaSyncTimeout, parameterLista.ToArray());

                        if (affectedRows > 0)
                        {
                            _logger.Info($"{affectedRows} group members updated in the Intranet DB");
                        }

                        query.Clear();
                        parameterLista.Clear();
                    }
                }
            }

            // Sends what remains after the last flush, for example indexes 51 to 69 for 70
            // members; nothing runs if the remainder held no users.
            if (parameterLista.Any())
            {
                var affectedRows = _unitOfWork.SqlQueryNoRead(query.ToString(), System.Data.CommandType.Text, _deltaSyncTimeout, parameterLista.ToArray());

                if (affectedRows > 0)
                {
                    _logger.Info($"{affectedRows} group members updated in the Intranet DB");
                }
            }
        }

        public class Member
        {
            public Guid Id { get; set; }

            [JsonProperty("@removed")]
            public RemoveReason Removed { get; set; }

            [JsonProperty("@odata.type")]
            public string Type { get; set; }

            public bool IsUser
            {
                get
                {
                    return this.Type == "#microsoft.graph.user";
                }
            }

            public bool IsGroup
            {
                get
                {
                    return this.Type == "#microsoft.graph.group";
                }
            }
        }

        public class RemoveReason
        {
            public string Reason { get; set; }
        }

        /// <summary>
        /// Members holds the membership changes from the delta response, not a full list, and is
        /// null when the property is absent.
        /// </summary>
        public class Group
        {
            public Guid Id { get; set; }
            public string DisplayName { get; set; }

            [JsonProperty("members@delta")]
            public Member[] Members { get; set; }

            [JsonProperty("@removed")]
            public RemoveReason Removed { get; set; }
        }

        /// <summary>
        /// NextLink alone drives paging in SyncronizeAllUsers, while DeltaLink takes precedence
        /// when the next URL is chosen.
        /// </summary>
        public class GetGroupDeltaResult
        {
            public Group[] Value { get; set; }

            [JsonProperty("@odata.nextLink")]
            public string NextLink { get; set; }

            [JsonProperty("@odata.deltaLink")]
            public string DeltaLink { get; set; }
        }

        /// <summary>
        /// Same paging shape for transitive members; only NextLink keeps the loop in
        /// UpdateGroupsInDatabase going.
        /// </summary>
        public class GetUserTransientResult
        {
            public Member[] Value { get; set; }

            [JsonProperty("@odata.nextLink")]
            public string NextLink { get; set; }

            [JsonProperty("@odata.deltaLink")]
            public string DeltaLink { get; set; }
        }
    }
}
