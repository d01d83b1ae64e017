// Stand-in for Microsoft Graph's groups API and the Azure AD token endpoint, which can't be reached from here.
// It serves both from a directory file, read anew on every request:
// { "<group id>": { "displayName": "Sales", "members": ["<user or group id>", ...] }, ... }
// where an id that is not a group's is a user's.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Briretro.Stubs
{
    public class GraphStandIn : IDisposable
    {
        /// <summary>
        /// Pages hold two items, where Graph's pages are much larger, so a few ids already give
        /// several pages in both delta and transitiveMembers.
        /// </summary>
        private const int PageSize = 2;
        private readonly HttpListener _listener = new HttpListener();
        private readonly HashSet<string> _tokens = new HashSet<string>();
        private readonly string _directoryFile;

        public GraphStandIn(string prefix, string directoryFile)
        {
            _directoryFile = directoryFile;
            _listener.Prefixes.Add(prefix);
            _listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            _listener.Close();
        }

        private void Serve()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (Exception) // the listener was closed
                {
                    return;
                }
                int status;
                object body;
                try
                {
                    (status, body) = Handle(context.Request);
                }
                catch (Exception e)
                {
                    (status, body) = (500, Error(e.Message));
                }
                context.Response.StatusCode = status;
                context.Response.ContentType = "application/json";
                context.Response.OutputStream.Write(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(body)));
                context.Response.Close();
            }
        }

        private (int, object) Handle(HttpListenerRequest request)
        {
            var segments = request.Url.AbsolutePath.TrimEnd('/').Split('/');
            if (request.HttpMethod == "POST" && segments[^1] == "token")
            {
                var form = HttpUtility.ParseQueryString(new StreamReader(request.InputStream).ReadToEnd());
                // Any non-empty client id and secret get a token, and the tenant and scope are not
                // checked, unlike Azure AD, which rejects unknown credentials.
                if (form["grant_type"] != "client_credentials" || string.IsNullOrEmpty(form["client_id"]) || string.IsNullOrEmpty(form["client_secret"]))
                {
                    return (400, Error("invalid_request"));
                }
                var token = Guid.NewGuid().ToString("N");
                _tokens.Add(token);
                // Tokens are never dropped from the set, so they stay valid for the process's life
                // despite expires_in, unlike Azure AD tokens, which expire.
                return (200, new { token_type = "Bearer", expires_in = 3600, access_token = token });
            }
            if (!_tokens.Contains(request.Headers["Authorization"]?.Replace("Bearer ", "") ?? ""))
            {
                return (401, Error("InvalidAuthenticationToken"));
            }
            var directory = Parse(File.ReadAllText(_directoryFile));
            if (segments[^1] == "delta")
            {
                return (200, Delta(directory, request.Url));
            }
            if (segments[^1] == "transitiveMembers" && directory.ContainsKey(segments[^2]))
            {
                return (200, TransitiveMembers(directory, segments[^2], request.Url));
            }
            return (404, Error("Request_ResourceNotFound"));
        }

        // A delta token holds the directory as it was when its link was given; a skip token also holds the page to give
        private static JObject Delta(Dictionary<string, DirectoryGroup> directory, Uri url)
        {
            var query = HttpUtility.ParseQueryString(url.Query);
            var token = (query["$skiptoken"] ?? query["$deltatoken"])?.Split('.');
            var baseline = token == null
                ? new Dictionary<string, DirectoryGroup>()
                : Parse(Encoding.UTF8.GetString(Convert.FromBase64String(token[0])));
            var page = query["$skiptoken"] == null ? 0 : int.Parse(token[1]);
            var changes = Changes(baseline, directory);
            var link = url.GetLeftPart(UriPartial.Path);
            var result = new JObject { ["value"] = new JArray(changes.Skip(page * PageSize).Take(PageSize)) };
            if ((page + 1) * PageSize < changes.Count)
            {
                result["@odata.nextLink"] = $"{link}?$skiptoken={Encode(baseline)}.{page + 1}";
            }
            else
            {
                result["@odata.deltaLink"] = $"{link}?$deltatoken={Encode(directory)}";
            }
            return result;
        }

        private static List<JObject> Changes(Dictionary<string, DirectoryGroup> baseline, Dictionary<string, DirectoryGroup> directory)
        {
            var groupIds = baseline.Keys.Union(directory.Keys).ToList();
            var changes = new List<JObject>();
            foreach (var (id, group) in directory)
            {
                baseline.TryGetValue(id, out var before);
                var membersBefore = before?.Members ?? new List<string>();
                var members = group.Members.Except(membersBefore).Select(m => Member(m, groupIds))
                    .Concat(membersBefore.Except(group.Members).Select(m => Removed(Member(m, groupIds))))
                    .ToList();
                if (before == null || members.Any() || before.DisplayName != group.DisplayName)
                {
                    var change = new JObject { ["id"] = id, ["displayName"] = group.DisplayName };
                    if (before == null || members.Any())
                    {
                        change["members@delta"] = new JArray(members);
                    }
                    changes.Add(change);
                }
            }
            changes.AddRange(baseline.Keys.Except(directory.Keys).Select(id => Removed(new JObject { ["id"] = id })));
            return changes;
        }

        // A skip token holds the page to give
        private static JObject TransitiveMembers(Dictionary<string, DirectoryGroup> directory, string groupId, Uri url)
        {
            var found = new List<string>();
            var pending = new Queue<string>(directory[groupId].Members);
            while (pending.Count > 0)
            {
                var id = pending.Dequeue();
                if (id != groupId && !found.Contains(id))
                {
                    found.Add(id);
                    directory.GetValueOrDefault(id)?.Members.ForEach(pending.Enqueue);
                }
            }
            var page = int.Parse(HttpUtility.ParseQueryString(url.Query)["$skiptoken"] ?? "0");
            // Each member has only an id and an @odata.type, where Graph's transitiveMembers also
            // returns the member's other properties.
            var result = new JObject { ["value"] = new JArray(found.Skip(page * PageSize).Take(PageSize).Select(id => Member(id, directory.Keys))) };
            if ((page + 1) * PageSize < found.Count)
            {
                result["@odata.nextLink"] = $"{url.GetLeftPart(UriPartial.Path)}?$skiptoken={page + 1}";
            }
            return result;
        }

        private static JObject Member(string id, IEnumerable<string> groupIds)
        {
            return new JObject { ["id"] = id, ["@odata.type"] = groupIds.Contains(id) ? "#microsoft.graph.group" : "#microsoft.graph.user" };
        }

        private static JObject Removed(JObject item)
        {
            item["@removed"] = new JObject { ["reason"] = "deleted" };
            return item;
        }

        private static object Error(string code)
        {
            return new { error = new { code } };
        }

        private static Dictionary<string, DirectoryGroup> Parse(string json)
        {
            return JsonConvert.DeserializeObject<Dictionary<string, DirectoryGroup>>(json);
        }

        private static string Encode(Dictionary<string, DirectoryGroup> directory)
        {
            return Uri.EscapeDataString(Convert.ToBase64String(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(directory))));
        }

        private class DirectoryGroup
        {
            public string DisplayName { get; set; }
            public List<string> Members { get; set; }
        }
    }
}
