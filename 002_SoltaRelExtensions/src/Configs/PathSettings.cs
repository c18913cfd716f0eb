/*
 * Computes per-user file and folder paths under the roaming AppData folder, reached through the
 * lazily created Default instance. Each property rebuilds its path on every read, and none of them
 * creates directories.
 */
using TorlaVex.Config;
using System;
using System.IO;

namespace SoltaRel.Extensions.Configs
{
    public class PathSettings
    {
        private static PathSettings _default;
        public static PathSettings Default
        {
            get
            {
                // The instance is created on the first read of Default; later reads return that
                // same instance.
                if (_default == null)
                {
                    _default = new PathSettings();
                }

                return _default;
            }
        }

        public string AppName => "SoltaRel";

        public string ApplicationDataFolder
        {
            get
            {
                return System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);
            }
        }

        /// <summary>
        /// The folder name comes from AccountConfig.PackageName, not from AppName. For example,
        /// RecentItemsFileName resolves to %AppData%\&lt;PackageName&gt;\RecentItems.json.
        /// </summary>
        public string AppConfigFolder => System.IO.Path.Combine(ApplicationDataFolder, AccountConfig.PackageName);

        public string RecentItemsFileName => System.IO.Path.Combine(AppConfigFolder, @"RecentItems.json");
        public string MyFavoritesFileName => System.IO.Path.Combine(AppConfigFolder, @"MyFavorites.json");
        public string UserInfoFileName => System.IO.Path.Combine(AppConfigFolder, @"UserInfo.json");

        public string RecentItemsPreviewImagesFolder => System.IO.Path.Combine(AppConfigFolder, @"PreviewImages\RecentItems");
        public string MyFavoritesPreviewImagesFolder => System.IO.Path.Combine(AppConfigFolder, @"PreviewImages\MyFavorites");

    }
}
