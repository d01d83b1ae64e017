namespace Briretro.BLL.ADSync
{
    // The user name sync is not in this repository; its flag is a row of the Setting table.
    public class ADNameSynchronizer
    {
        /// <summary>
        /// The group sync tests set this to true before a run, and remove it to block one.
        /// </summary>
        public static readonly string SettingNameForADSyncUsersCompletedAtLeastOnce = "ADSyncUsersCompletedAtLeastOnce";
    }
}
