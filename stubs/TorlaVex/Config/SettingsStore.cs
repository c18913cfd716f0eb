// Stand-in for the TorlaVex SDK's settings storage: one JSON file under the user's AppData package folder.
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TorlaVex.Config
{
    /// <summary>
    /// Flat key/value store kept in AccountConfig.AppDataPath\settings.json. The file is read on
    /// every access, so a change of the AppData folder takes effect at once.
    /// </summary>
    internal static class SettingsStore
    {
        private static readonly object Sync = new object();

        internal static string FilePath => Path.Combine(AccountConfig.AppDataPath, "settings.json");

        internal static bool Has(string key)
        {
            lock (Sync)
            {
                return Load().ContainsKey(key);
            }
        }

        internal static T Get<T>(string key, T defaultValue = default)
        {
            lock (Sync)
            {
                JToken token = Load()[key];
                if (token == null || token.Type == JTokenType.Null)
                {
                    return defaultValue;
                }
                try
                {
                    return token.ToObject<T>();
                }
                catch (JsonException)
                {
                    return defaultValue;
                }
            }
        }

        internal static void Set<T>(string key, T value)
        {
            lock (Sync)
            {
                JObject data = Load();
                data[key] = value == null ? JValue.CreateNull() : JToken.FromObject(value);
                Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
                File.WriteAllText(FilePath, data.ToString(Formatting.Indented));
            }
        }

        private static JObject Load()
        {
            string path = FilePath;
            if (!File.Exists(path))
            {
                return new JObject();
            }
            try
            {
                return JObject.Parse(File.ReadAllText(path)) ?? new JObject();
            }
            catch (JsonException)
            {
                return new JObject();
            }
        }
    }
}
