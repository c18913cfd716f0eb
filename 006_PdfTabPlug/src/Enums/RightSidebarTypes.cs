using System.ComponentModel;

namespace PdfTabPlug.Enums
{
    /// <summary>
    /// Right sidebar panels; the Description holds the language key of the panel title.
    /// </summary>
    public enum RightSidebarTypes
    {
        /// <summary>
        /// 不显示
        /// </summary>
        None = 0,

        /// <summary>
        /// 属性
        /// </summary>
        [Description("L_PdfTab_Properties")]
        Properties,
    }
}
