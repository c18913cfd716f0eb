// Stand-in for the TorlaVex SDK's ConfigManager: typed reads from the AppData settings file.
namespace TorlaVex.Config.ConfigRelated
{
    public static class ConfigManager
    {
        private static readonly DataHelper Helper = new DataHelper();

        public static DataHelper GetDataHelper() => Helper;
    }

    public class DataHelper
    {
        /// <summary>
        /// The stored value of key, or default when nothing is stored.
        /// </summary>
        public T GetOrDefault<T>(string key) => SettingsStore.Get<T>(key);
    }
}
