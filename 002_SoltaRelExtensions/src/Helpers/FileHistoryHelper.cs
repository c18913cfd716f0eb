/*
 * Keeps a most-recent-first list of file entries in a JSON file, with JPEG preview images stored
 * in a separate folder and referenced by file name. GetItems loads the list once and caches it in
 * _items. The add and remove methods change that cached list in place and then rewrite the whole
 * JSON file, so cache and file stay in step. Two shared instances are created lazily on first
 * access: RecentFiles, capped at 100 entries, and MyFavorites, with no cap. Clear drops the cache
 * and deletes the stored data.
 */
using SoltaRel.Extensions.Configs;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
#region Usings

using System.Windows.Media.Imaging;
using SoltaRel.Extensions.Models;

#endregion

namespace SoltaRel.Extensions.Helpers
{
    /// <summary>
    /// 历史文件助手
    /// </summary>
    public class FileHistoryHelper
    {
        #region Fields

        /// <summary>
        /// Cached list, null until GetItems first runs or after Clear; GetItems hands out this same
        /// instance, so callers that change it change the cache.
        /// </summary>
        private List<FileHistoryItem> _items;
        private static FileHistoryHelper _recentFiles;
        private static FileHistoryHelper _myFavorites;

        #endregion

        #region Constructors

        public FileHistoryHelper(string configFileName, string previewImageFolder)
        {
            this.ConfigFileName = configFileName;
            this.PreviewImageFolder = previewImageFolder;
        }

        #endregion

        #region Properties

        /// <summary>
        /// 配置文件路径
        /// </summary>
        public string ConfigFileName { get; set; }

        /// <summary>
        /// 预览图片的文件夹
        /// </summary>
        public string PreviewImageFolder { get; set; }

        /// <summary>
        /// 限制项目的数量 0 不限制
        /// </summary>
        public int MaxItemsCount { get; set; } = 0;

        #endregion

        #region Methods

        /// <summary>
        /// 添加一个项目（如果有重复的会删除，再添加，都为了放在最前面）
        /// </summary>
        public void AddItem(string fileName, string previewImage)
        {
            // Blank names are ignored, so nothing is written.
            if (string.IsNullOrWhiteSpace(fileName))
            {
                return;
            }
            FileHistoryItem item = new FileHistoryItem
            {
                FileName = fileName,
                PreviewImage = previewImage
            };

            var items = GetItems();
            // Removing any case-insensitive match before inserting at index 0 keeps one entry per
            // file and moves a re-added file to the front.
            items.RemoveAll(p => p.FileName.Equals(fileName, StringComparison.OrdinalIgnoreCase));
            items.Insert(0, item);

            // Example: with MaxItemsCount 2 and the list [a, b, c], adding B gives [B, a, c], then
            // RemoveRange(2, 1) leaves [B, a]; a cap of 0 keeps every entry.
            if (MaxItemsCount > 0 && items.Count > MaxItemsCount)
            {
                items.RemoveRange(MaxItemsCount, items.Count - MaxItemsCount);
            }
            var path = System.IO.Path.GetDirectoryName(ConfigFileName);
            // The configuration folder is created first so WriteAllText does not fail on a first
            // run.
            System.IO.Directory.CreateDirectory(path);
            File.WriteAllText(ConfigFileName, JsonConvert.SerializeObject(items));
        }

        public void AddItem(string fileName, BitmapSource image)
        {
            if (string.IsNullOrWhiteSpace(fileName))
            {
                return;
            }

            string previewImage = null;

            var items = GetItems();
            // An existing entry's preview name is reused so SaveImage overwrites that JPEG rather
            // than writing a second file under a new name.
            var existsItem = items.FirstOrDefault(p => p.FileName.Equals(fileName, StringComparison.OrdinalIgnoreCase));
            if (existsItem != null)
            {
                previewImage = existsItem.PreviewImage;
            }

            previewImage = SaveImage(image, previewImage);
            AddItem(fileName, previewImage);
        }
        /// <summary>
        /// 移除项目
        /// </summary>
        public void RemoveItem(string fileName)
        {
            var items = GetItems();

            // Matches by exact equality or case-insensitively; the null-conditional stops entries
            // with a null FileName from throwing here.
            foreach (var item in items.Where(p => p.FileName == fileName || (p.FileName?.Equals(fileName, StringComparison.OrdinalIgnoreCase) ?? false)))
            {
                // Any failure deleting a preview image, including a null or missing name, is
                // swallowed so the entry is still removed from the list.
                try
                {
                    File.Delete(Path.Combine(PreviewImageFolder, item.PreviewImage));
                }
                catch { }
            }
            items.RemoveAll(p => p.FileName == fileName || (p.FileName?.Equals(fileName, StringComparison.OrdinalIgnoreCase) ?? false));
            var path = System.IO.Path.GetDirectoryName(ConfigFileName);
            System.IO.Directory.CreateDirectory(path);
            File.WriteAllText(ConfigFileName, JsonConvert.SerializeObject(items));
        }

        /// <summary>
        /// 清空
        /// </summary>
        public void Clear()
        {
            if (_items != null)
            {
                var items = _items.ToArray();
                _items.Clear();
                _items = null;
                if (Directory.Exists(PreviewImageFolder))
                {
                    Directory.Delete(PreviewImageFolder, true);
                }
            }

            if (File.Exists(ConfigFileName))
            {
                File.Delete(ConfigFileName);
            }
        }

        /// <summary>
        /// 获取项目列表
        /// </summary>
        /// <param name="cache">是否使用缓存项</param>
        /// <returns></returns>
        public List<FileHistoryItem> GetItems(bool cache = true)
        {
            // Passing cache as false forces a reread of the file, replacing the cached list.
            if (_items != null && cache)
            {
                return _items;
            }
            if (File.Exists(ConfigFileName))
            {
                var json = File.ReadAllText(ConfigFileName);
                _items = JsonConvert.DeserializeObject<List<FileHistoryItem>>(json);
            }
            else
            {
                // A missing file yields an empty list, which is cached and later written out by
                // the first add.
                _items = new List<FileHistoryItem>();
            }

            return _items;
        }

        /// <summary>
        /// 保存图像
        /// </summary>
        /// <returns>返回文件名</returns>
        public string SaveImage(BitmapSource image, string name = null)
        {
            if (image == null)
            {
                // A null image returns an empty string rather than null, and that string is what
                // AddItem then stores as the preview name.
                return "";
            }
            if (string.IsNullOrWhiteSpace(name))
            {
                // New names are a 32-hex-digit GUID (format N) plus .jpeg; a given name is kept,
                // and FileMode.Create below overwrites an existing file.
                name = Guid.NewGuid().ToString("N") + ".jpeg";
            }
            Directory.CreateDirectory(PreviewImageFolder);
            var file = Path.Combine(PreviewImageFolder, name);
            var bmp = new JpegBitmapEncoder();
            bmp.Frames.Add(BitmapFrame.Create(image));
            using (var fs = new FileStream(file, FileMode.Create))
            {
                bmp.Save(fs);
            }

            // Only the bare file name is returned; callers combine it with PreviewImageFolder, as
            // RemoveItem does.
            return name;
        }

        #endregion

        #region Statics

        /// <summary>
        /// 最近浏览的文件列表
        /// </summary>
        public static FileHistoryHelper RecentFiles
        {
            get
            {
                if (_recentFiles == null)
                {
                    // Created on first access from the paths in PathSettings.Default, then reused
                    // for all later calls.
                    _recentFiles = new FileHistoryHelper(PathSettings.Default.RecentItemsFileName, PathSettings.Default.RecentItemsPreviewImagesFolder);
                    _recentFiles.MaxItemsCount = 100;
                }


                return _recentFiles;
            }
        }

        /// <summary>
        /// 我收藏的的文件列表
        /// </summary>
        public static FileHistoryHelper MyFavorites
        {
            get
            {
                if (_myFavorites == null)
                {
                    _myFavorites = new FileHistoryHelper(PathSettings.Default.MyFavoritesFileName, PathSettings.Default.MyFavoritesPreviewImagesFolder);
                }


                return _myFavorites;
            }
        }

        #endregion
    }
}
