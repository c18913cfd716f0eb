namespace SoltaRel.Extensions.Controls
{
    /// <summary>
    /// 主界面工具类型（RibbonItem.ToolType）
    /// </summary>
    public enum MainToolType
    {
        主页,
        卡莫PDF编辑,
        文件转换,
        /// <summary>
        /// The start page's conversion menu selects the converter page under this name.
        /// </summary>
        PdfConvert = 文件转换,
        MainOFD2PDFTool,
    }
}
