namespace PdfTabPlug.Enums
{
    /// <summary>
    /// 编辑模式
    /// </summary>
    /// <remarks>
    /// 界面实际只允许切换Hand、Select、TextEdit三种模式，其他模式是临时使用
    /// </remarks>
    public enum EditMode
    {
        /// <summary>
        /// 无
        /// </summary>
        None,

        /// <summary>
        /// 手型
        /// </summary>
        Hand,

        /// <summary>
        /// 选择
        /// </summary>
        Select,

        /// <summary>
        /// 文字编辑
        /// </summary>
        TextEdit,

        /// <summary>
        /// 图片编辑
        /// </summary>
        ImageEdit,

        /// <summary>
        /// 绘图
        /// </summary>
        Draw,

        /// <summary>
        /// 注释编辑。此模式下只能编辑注释
        /// </summary>
        AnnotEdit,
    }
}
