/*
 * Holds user settings that map to JSON keys and writes them back into the JSON file behind the
 * host's configuration. Save merges this object's serialized properties into the file's existing
 * JSON object, so keys this class does not declare are kept. It then reloads the configuration.
 * TrySave wraps Save and turns any exception into false.
 */
using SoltaRel.Extensions.Core;
using Microsoft.Extensions.Configuration.Json;
using TorlaVex.Models.App;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.IO;
using System.Linq;

namespace SoltaRel.Extensions.Configs
{
    public class AppSettings
    {
        [JsonIgnore]
        private const string Other_PACKAGENAME = "windows.torlavex.CajReader";//安装包名
        [JsonIgnore]
        public string PACKAGE_NAME => Other_PACKAGENAME;

        [JsonProperty("platform")] public PublishPlatform Platform { get; set; }
        [JsonProperty("firstStartup")] public bool FirstStartup { get; set; }
        [JsonProperty("isdefaultopenmethod")] public bool IsDefaultOpenMethod { get; set; }

        [JsonProperty("scale")] public string Scale { get; set; } = default!;
        [JsonProperty("settype")] public string SetType { get; set; } = default!;

        public void Save()
        {
            // Uses the first JsonConfigurationProvider. If none is registered, configProvider is
            // null and the next line throws, which TrySave turns into false.
            var configProvider = AppRuntime.Default.Host.Config.Providers.OfType<JsonConfigurationProvider>().FirstOrDefault();
            var jsonFileRelativePath = configProvider.Source.Path;
            var jsonFilePhysicalPath = configProvider.Source.FileProvider.GetFileInfo(jsonFileRelativePath).PhysicalPath;

            var jsonString2 = File.ReadAllText(jsonFilePhysicalPath);
            var jojb2 = JsonConvert.DeserializeObject<JObject>(jsonString2);
            var jsonString1 = JsonConvert.SerializeObject(this);
            var jojb1 = JsonConvert.DeserializeObject<JObject>(jsonString1);
            // Merge replaces the values of keys present in both objects with this object's values.
            // PACKAGE_NAME is marked JsonIgnore, so it is never written.
            jojb2.Merge(jojb1);
            var jsonString22 = jojb2.ToString();
            File.WriteAllText(jsonFilePhysicalPath, jsonString22);
            AppRuntime.Default.Host.Config.Reload();
        }

        public bool TrySave()
        {
            try
            {
                this.Save();
                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
