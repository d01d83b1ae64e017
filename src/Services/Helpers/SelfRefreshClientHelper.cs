using System.IO;
using System.Net;
using System.Net.Http;
using Newtonsoft.Json;

namespace Briretro.BLL.Services.Helpers
{
    public static class SelfRefreshClientHelper
    {
        // A GET with the client's token; an error status throws a WebException carrying the HttpWebResponse
        public static T GetRequest<T>(HttpClient client, string url)
        {
            var request = WebRequest.CreateHttp(url);
            // Only the Authorization header is taken from the client. Its other headers, base
            // address and timeout are not used, so url must be absolute.
            request.Headers[HttpRequestHeader.Authorization] = client.DefaultRequestHeaders.Authorization.ToString();
            using (var response = request.GetResponse())
            using (var reader = new StreamReader(response.GetResponseStream()))
            {
                return JsonConvert.DeserializeObject<T>(reader.ReadToEnd());
            }
        }
    }
}
