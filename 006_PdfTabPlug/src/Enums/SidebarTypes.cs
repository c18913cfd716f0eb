using System.ComponentModel;

namespace PdfTabPlug.Enums
{
    /// <summary>
    /// Left sidebar panels. None = 0 hides the sidebar; the Descriptions hold language keys of the
    /// titles.
    /// </summary>
    public enum SidebarTypes
    {
        /// <summary>
        /// 不显示
        /// </summary>
        None = 0,

        /// <summary>
        /// 缩略图
        /// </summary>
        [Description("L_PdfTab_Thumbnail")]
        Thumbnail,

        /// <summary>
        /// 目录
        /// </summary>
        [Description("L_PdfTab_Contents")]
        Contents,

        /// <summary>
        /// 搜索
        /// </summary>
        [Description("L_PdfTab_Search")]
        Search,
    }
}
