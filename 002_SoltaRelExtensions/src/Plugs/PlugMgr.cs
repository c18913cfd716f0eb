/*
 * Keeps a registry of page plugins and answers queries against it. It finds a plugin by id, finds
 * the first plugin that accepts a given file, and builds file-dialog filter strings from the file
 * types each plugin declares. Lookups scan in registration order, so the earliest registered match
 * wins. A single shared instance is exposed through Default, and the list behind it has no
 * locking. Filter labels come from application resources through CUI.LoadAppResource and fall back
 * to "File".
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;

using LantanexUI;
using System.Windows.Input;

namespace SoltaRel.Extensions.Plugs
{
    /// <summary>
    /// 插件
    /// </summary>
   public  class PlugMgr
    {
        /// <summary>
        /// 插件列表
        /// </summary>
        public ReadOnlyCollection<IPagePlug> PagePlugs
        {
            get
            {
                // Each read wraps the live list in a new read-only view, so later Register or
                // Clear calls show through a view already handed out.
                return new ReadOnlyCollection<IPagePlug>(_pagePlugs);
            }
        }
        /// <summary>
        /// 清除插件列表
        /// </summary>
        public void Clear()
        {
            _pagePlugs.Clear();
        }
        /// <summary>
        /// 注册插件
        /// </summary>
        /// <param name="pagePlug">页面插件</param>
        /// <exception cref="ArgumentNullException"/>
        public void Register(IPagePlug pagePlug)
        {
            // Null is rejected up front. Duplicates are not checked, so registering the same
            // plugin twice makes it appear twice in every scan.
            if (pagePlug == null)
            {
                throw new ArgumentNullException("pagePlug");
            }

            _pagePlugs.Add(pagePlug);
        }
        /// <summary>
        /// 获取页面插件
        /// </summary>
        /// <param name="id">id</param>
        /// <returns>页面插件</returns>
        /// <exception cref="ArgumentException"/>
        public IPagePlug GetPagePlug(string id)
        {
            // Blank or whitespace ids throw. Matching is ordinal and ignores case; the first
            // registered match is returned, or null when none match.
            if (string.IsNullOrWhiteSpace(id))
            {
                throw new ArgumentException("id");
            }
            return _pagePlugs.FirstOrDefault(p => p.Id.Equals(id,StringComparison.OrdinalIgnoreCase));
        }
        /// <summary>
        /// 依据文件名获取插件
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public IPagePlug GetPagePlugByFileName(string fileName)
        {
            if(string.IsNullOrWhiteSpace(fileName))
            {
                throw new ArgumentException("fileName");
            }
            // The file must exist before any plugin is asked, so a missing path throws
            // FileNotFoundException instead of returning null.
            if (!File.Exists(fileName))
            {
                throw new FileNotFoundException();
            }
            string[] args = new string[] { fileName };
            // CanOpenFile takes an argument array, so the single path is wrapped in one. Plugins
            // are tried in registration order, and null is returned if none accepts the file.
            return _pagePlugs.FirstOrDefault(p => p.CanOpenFile(args));
        }
        /// <summary>
        /// 获取文件过滤器
        /// </summary>
        /// <param name="pagePlug">页面插件</param>
        /// <param name="addAllFilesFilter">是否增加所有文件过滤</param>
        /// <returns>文件过滤器</returns>
        public string GetFileFilter(IPagePlug pagePlug, bool addAllFilesFilter = true)
        {
            // Keys compare without regard to case, so labels that differ only in case merge into
            // one group.
            var fileFilters = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
            //插件支持的文件类型
            if(pagePlug.SupportedFileInfos==null|| pagePlug.SupportedFileInfos.Length==0)
            {
            }
            else
            {
                foreach (var fileInfo in pagePlug.SupportedFileInfos)
                {
                    // Desc is a resource key. When no resource text is found the label becomes
                    // File, so all unresolved types share that one group.
                    var fileType = CUI.LoadAppResource<string>(fileInfo.Desc) ?? "File";
                    //各个插件可能会有相同名称的文件类型，不加区分
                    if (fileFilters.ContainsKey(fileType))
                    {
                        // Example: two infos that both resolve to Images, with extensions .png and
                        // .jpg, give the single group Images holding *.png and *.jpg.
                        fileFilters[fileType].Add("*" + fileInfo.FileExtension);
                    }
                    else
                    {
                        fileFilters[fileType] = new List<string> { "*" + fileInfo.FileExtension };
                    }
                }
            }

            if (addAllFilesFilter)
            {
                //所有文件过滤
                string allFilesType = CUI.GetLang("L_Filter_AllFiles") ?? "All Files";
                // The indexer is used rather than Add, so a plugin group that already carries the
                // all-files label is replaced by *.* instead of throwing.
                fileFilters[allFilesType] = new List<string> { "*.*" };
            }

            // Each group becomes its label, a bar and its patterns joined by semicolons, and
            // groups are joined by bars. The example above yields Images|*.png;*.jpg|All
            // Files|*.*. With no supported types and addAllFilesFilter false, the result is an
            // empty string.
            return string.Join(
                "|", 
                fileFilters.Select(
                    p => p.Key + "|" + string.Join(";", p.Value)
                    )
                );
        }

        public string GetFileFilter(bool addAllFilesFilter = true)
        {
            // Unlike the overload above, this gathers the types of every registered plugin and
            // produces one combined description/pattern pair rather than one pair per group.
            var fileFilters = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
            //插件支持的文件类型
            foreach (var item in _pagePlugs)
            {
                if (item.SupportedFileInfos == null || item.SupportedFileInfos.Length == 0)
                {
                }
                else
                {
                    foreach (var fileInfo in item.SupportedFileInfos)
                    {
                        var fileType = CUI.LoadAppResource<string>(fileInfo.Desc) ?? "File";
                        //各个插件可能会有相同名称的文件类型，不加区分
                        if (fileFilters.ContainsKey(fileType))
                        {
                            fileFilters[fileType].Add("*" + fileInfo.FileExtension);
                        }
                        else
                        {
                            fileFilters[fileType] = new List<string> { "*" + fileInfo.FileExtension };
                        }
                    }
                }
            }
            
            // Add throws ArgumentException if any plugin label already resolved to either of these
            // texts, ignoring case.
            fileFilters.Add("CAJ文档", new List<string> { "*.caj" });
            fileFilters.Add("OFD文档", new List<string> { "*.ofd" });

            string filterDesStr = string.Empty;
            string filterExtraStr = string.Empty;
            // Only the first pattern of each group is used, so extensions merged into an existing
            // group are left out. Each step prepends a separator, and the leading comma and
            // semicolon are stripped afterwards. That strip always works because the two fixed
            // entries make both strings non-empty.
            foreach (var item in fileFilters)
            {
                filterDesStr += "," + item.Key;
                // Example: one plugin group PDF with .pdf gives PDF,CAJ文档,OFD文档|*.pdf;*.caj;*.ofd.
                filterExtraStr += ";" + item.Value[0];
            }
            //至少是从1开始，肯定大于1
            return filterDesStr.Remove(0, 1) + "|" + filterExtraStr.Remove(0, 1);
        }
        #region 成员字段
        /// <summary>
        /// 插件列表
        /// </summary>
        private readonly List<IPagePlug> _pagePlugs = new List<IPagePlug>();
        #endregion
        #region 静态成员
        /// <summary>
        /// 页面加载器
        /// </summary>
        public static PlugMgr Default { get; } = new PlugMgr();
        #endregion
    }
    /// <summary>
    /// 支持的文件信息
    /// </summary>
    public struct SupportedFileInfo
    {
        /// <summary>
        /// 扩展名称
        /// </summary>
        public string FileExtension { get; set; }
        /// <summary>
        /// 扩展描述
        /// </summary>
        public string Desc { get; set; }
    }
    /// <summary>
    /// 快捷键信息
    /// </summary>
    public struct ShortcutsKeyInfo
    {
        /// <summary>
        /// 键
        /// </summary>
        public Key Key { get; set; }
        /// <summary>
        /// 辅助键
        /// </summary>
        public ModifierKeys ModifierKeys { get; set; }
    }
}
