/*
 * Named string settings kept in the database: read one, replace it, delete it.
 */
using Briretro.BLL.Objects;

namespace Briretro.BLL.Managers
{
    public interface ISqlSettingsManager
    {
        Setting GetSettings(string name);
        void AddOrUpdateSettings(string name, string value);
        void RemoveSettings(string name);
    }
}
