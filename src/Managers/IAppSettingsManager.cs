/*
 * Lookup of configuration strings by name.
 */
namespace Briretro.BLL.Managers
{
    public interface IAppSettingsManager
    {
        string GetAppSetting(string name);
    }
}
