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
        /// Sample document beside the program, which may be previewed without membership. It is not
        /// shipped here.
        /// </summary>
        public static string SampleFilePath => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Sample.caj");

        private static PublishPlatform? _packageChannel;

        /// <summary>
        /// The channel this build is published on: the "platform" value of appsettings.json beside
        /// the program (0 when none is given). Only tests set it.
        /// </summary>
        public static PublishPlatform PackageChannel
        {
            get
            {
                if (_packageChannel == null)
                {
                    _packageChannel = ReadPlatform();
                }
                return _packageChannel.Value;
            }
            set { _packageChannel = value; }
        }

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
