namespace SoltaRel.Extensions.Plugs
{
    /// <summary>
    /// Contract a page plugin implements so the host can route files, shortcuts and tabs to it.
    /// </summary>
    public interface IPagePlug
    {
        /// <summary>
        /// 每个插件有一个唯一标识id
        /// </summary>
        string Id { get; }

        /// <summary>
        /// 支持的源文件类型
        /// </summary>
        SupportedFileInfo[] SupportedFileInfos { get; }

        /// <summary>
        /// 快捷键信息
        /// </summary>
        ShortcutsKeyInfo[] ShortcutsKeyInfos { get; }

        /// <summary>
        /// 初始化方法
        /// </summary>
        void Init();

        /// <summary>
        /// 创建页面的ID
        /// </summary>
        /// <param name="args">传递参数</param>
        /// <returns>页面ID</returns>
        string CreatePageID(string[] args);

        /// <summary>
        /// 加载页面
        /// </summary>
        /// <param name="args">传递参数</param>
        /// <returns>Page页面</returns>
        Controls.TabPage LoadPage(string[] args);

        /// <summary>
        /// 判断页面是否为本插件的页面
        /// </summary>
        bool IsMyPage(System.Windows.Controls.Page page);

        /// <summary>
        /// 获取图标PATH
        /// </summary>
        string GetIconPath(string[] args);

        /// <summary>
        /// 判断是否可以打开文件列表
        /// </summary>
        bool CanOpenFile(string[] args);

        /// <summary>
        /// 获取语言资源
        /// </summary>
        System.Windows.ResourceDictionary GetLangRes(string name);
    }
}
