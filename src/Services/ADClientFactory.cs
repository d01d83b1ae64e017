/*
 * Builds HttpClients that carry a bearer token from the token endpoint configured in app settings.
 * The client id and secret also come from app settings.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using Briretro.BLL.Managers;
using Newtonsoft.Json.Linq;

namespace Briretro.BLL.Services
{
    public class ADClientFactory
    {
        private readonly IAppSettingsManager _appSettingsManager;

        public ADClientFactory(IAppSettingsManager appSettingsManager)
        {
            _appSettingsManager = appSettingsManager;
        }

        // Gives a client with an app-only token for the resource, got with the client-credentials grant
        public HttpClient GetHttpClient(bool appOnly, string resource)
        {
            var tokenUrl = $"{_appSettingsManager.GetAppSetting("ADInstance")}{_appSettingsManager.GetAppSetting("ADTenant")}/oauth2/v2.0/token";
            // The scope is the resource followed by "/.default", e.g. resource R asks for
            // "R/.default".
            var form = new FormUrlEncodedContent(new Dictionary<string, string>
            {
                ["grant_type"] = "client_credentials",
                ["client_id"] = _appSettingsManager.GetAppSetting("ADClientId"),
                ["client_secret"] = _appSettingsManager.GetAppSetting("ADClientSecret"),
                ["scope"] = resource + "/.default"
            });
            // Each call creates a new client and fetches a new token; the caller owns the returned
            // client.
            var client = new HttpClient();
            // The calls block on .Result. A non-success status throws from
            // EnsureSuccessStatusCode, and a body without access_token makes ToString on the null
            // token throw NullReferenceException.
            var response = client.PostAsync(tokenUrl, form).Result.EnsureSuccessStatusCode();
            var token = JObject.Parse(response.Content.ReadAsStringAsync().Result)["access_token"].ToString();
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
            return client;
        }
    }
}
