// Stand-in for the TorlaVex SDK's AccountConfig: the program's package identity, data folder and channel.
using System;
using System.IO;
using System.Reflection;
using Newtonsoft.Json.Linq;
using TorlaVex.Models.App;

namespace TorlaVex.Config
{
    public static class AccountConfig
    {
        /// <summary>
        /// The install package name the program's own AppSettings names (PACKAGE_NAME); it names
        /// the per-user data folder.
        /// </summary>
        public static string PackageName => "windows.torlavex.CajReader";

        /// <summary>
        /// Name of the running program (the entry assembly).
        /// </summary>
        public static string AppName => Assembly.GetEntryAssembly()?.GetName().Name ?? "SoltaRel";

        /// <summary>
        /// The per-user data folder, ApplicationData\PackageName, with a trailing separator so that
        /// callers that append a relative path by concatenation meet the Path.Combine ones.
        /// Computed on each access.
        /// </summary>
        public static string AppDataPath =>
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), PackageName) + Path.DirectorySeparatorChar;

        /// <summary>
        /// Sample document beside the program, opened when the editor page is first shown; GlobalVm
        /// leaves this file name out of the open-file reports.
        /// </summary>
        public static string SampleFilePath => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "F9E3C522-8B3B-CD4D-4A16-618812E54905.pdf");

        private static readonly Lazy<PublishPlatform> _packageChannel = new Lazy<PublishPlatform>(ReadPlatform);

        /// <summary>
        /// The channel this build is published on: the "platform" value of appsettings.json beside
        /// the program, as the program's own AppSettings reads it (0 when none is given).
        /// </summary>
        public static PublishPlatform PackageChannel => _packageChannel.Value;

        /// <summary>
        /// Sign-in name and password for the CAJ web API. Nothing here signs in, so they stay empty
        /// unless stored in the settings file.
        /// </summary>
        public static string username => SettingsStore.Get("username", string.Empty);
        public static string password => SettingsStore.Get("password", string.Empty);

        private static PublishPlatform ReadPlatform()
        {
            try
            {
                string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "appsettings.json");
                if (File.Exists(path))
                {
                    string value = (string)JObject.Parse(File.ReadAllText(path))["platform"];
                    if (Enum.TryParse(value, out PublishPlatform platform))
                    {
                        return platform;
                    }
                }
            }
            catch (Exception)
            {
            }
            return default(PublishPlatform);
        }
    }
}
