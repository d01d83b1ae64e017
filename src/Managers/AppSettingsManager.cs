/*
 * Reads named strings from a NameValueCollection, such as the configuration's appSettings; a name
 * that is not present gives null.
 */
using System.Collections.Specialized;

namespace Briretro.BLL.Managers
{
    public class AppSettingsManager : IAppSettingsManager
    {
        private readonly NameValueCollection _appSettings;

        public AppSettingsManager(NameValueCollection appSettings)
        {
            _appSettings = appSettings;
        }

        public string GetAppSetting(string name)
        {
            return _appSettings[name];
        }
    }
}
