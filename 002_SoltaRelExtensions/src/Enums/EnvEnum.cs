namespace SoltaRel.Extensions.Enums
{
    /// <summary>
    /// The order of these members sets their numeric values, so reordering changes stored or bound
    /// values.
    /// </summary>
    public enum SidebarFileItems
    {
        RecentItems,//最近使用
        MyFavorites,//我的收藏
        Converter,//转换
        IdentificationAndTranslation//识别和翻译
    }
    /// <summary>
    /// 保存路径类型
    /// </summary>
    public enum SavePathType
    {
        /// <summary>
        /// Spelled "Cutsom"; renaming it breaks any code or stored text that uses the name.
        /// </summary>
        Cutsom,   //自定义目录
        Original, //保存在原目录
    }

    /// <summary>
    /// Description text is what the UI can show; members run from loading through execution
    /// results.
    /// </summary>
    public enum TaskState
    {
        /// <summary>
        /// 无
        /// </summary>
        [System.ComponentModel.Description("无")]
        None,
        /// <summary>
        /// 加载中
        /// </summary>
        [System.ComponentModel.Description("加载中")]
        Loading,
        /// <summary>
        /// 加载完成
        /// </summary>
        [System.ComponentModel.Description("加载完成")]
        Loaded,
        /// <summary>
        /// 加载失败
        /// </summary>
        [System.ComponentModel.Description("加载失败")]
        LoadFailed,
        /// <summary>
        /// 等待中
        /// </summary>
        [System.ComponentModel.Description("等待中")]
        Waiting,
        /// <summary>
        /// 执行中
        /// </summary>
        [System.ComponentModel.Description("执行中")]
        Executing,
        /// <summary>
        /// 执行成功
        /// </summary>
        [System.ComponentModel.Description("执行成功")]
        ExecuteSucceed,
        /// <summary>
        /// 执行失败
        /// </summary>
        [System.ComponentModel.Description("执行失败")]
        ExecuteFailed,
    }

    /// <summary>
    /// 清晰度
    /// </summary>
    public enum ClarityType
    {
        /// <summary>
        /// 标清
        /// </summary>
        [System.ComponentModel.Description("标清")]
        SD,

        /// <summary>
        /// 高清
        /// </summary>
        [System.ComponentModel.Description("高清")]
        HD,

        /// <summary>
        /// 超清
        /// </summary>
        [System.ComponentModel.Description("超清")]
        Ultra,
    }

    /// <summary>
    /// 图片合并方向
    /// </summary>
    public enum ImageMergeOrientationEnum
    {
        /// <summary>
        /// 不合成
        /// </summary>
        [System.ComponentModel.Description("不合成")]
        None,

        /// <summary>
        /// 横向
        /// </summary>
        [System.ComponentModel.Description("横向")]
        Horizontal,

        /// <summary>
        /// 纵向
        /// </summary>
        [System.ComponentModel.Description("纵向")]
        Vertical,
    }

    public enum ConverterFileType
    {
        /// <summary>
        /// Caj文件转换
        /// </summary>
        CajConverter,

        /// <summary>
        /// Pdf文件转换
        /// </summary>
        PelroDor,

        /// <summary>
        /// File文件转换
        /// </summary>
        FileConverter

    }

    /// <summary>
    /// The order sets the values: AutomaticOCR is 0, NoOCR 1, ForceOCR 2.
    /// </summary>
    public enum OCREnum
    {
        /// <summary>
        /// 自动
        /// </summary>
        [System.ComponentModel.Description("自动")]
        AutomaticOCR,
        /// <summary>
        /// 不做OCR
        /// </summary>
        [System.ComponentModel.Description("不做OCR")]
        NoOCR,
        /// <summary>
        /// 强制OCR
        /// </summary>
        [System.ComponentModel.Description("强制OCR")]
        ForceOCR,
    }

    /// <summary>
    /// 印刷区域
    /// </summary>
    public enum ExcelUserPrintAreaEnum
    {
        /// <summary>
        /// 不使用
        /// </summary>
        [System.ComponentModel.Description("不使用")]
        NotUsed,
        /// <summary>
        /// 使用
        /// </summary>
        [System.ComponentModel.Description("使用")]
        Used,
        /// <summary>
        /// 不使用然后只显示有内容的区域
        /// </summary>
        [System.ComponentModel.Description("不使用且只显示有内容的区域")]
        NotUsedButWithContent,
    }

    /// <summary>
    /// PDF方向
    /// </summary>
    public enum PDFDirectionEnum
    {
        /// <summary>
        /// 横向
        /// </summary>
        [System.ComponentModel.Description("横向")]
        Transverse,

        /// <summary>
        ///纵向
        /// </summary>
        [System.ComponentModel.Description("纵向")]
        Portrait
    }

    /// <summary>
    /// 文件大小
    /// </summary>
    public enum PDFSizeEnum
    {
        /// <summary>
        /// 原图大小
        /// </summary> 
        [System.ComponentModel.Description("原图大小")]
        OriginalSize,

        /// <summary>
        /// A4
        /// </summary>
        [System.ComponentModel.Description("A4")]
        A4,

        /// <summary>
        /// A3
        /// </summary>
        [System.ComponentModel.Description("A3")]
        A3
    }

    /// <summary>
    /// PDF页边距
    /// </summary>
    public enum PDFMarginsEnum
    {
        /// <summary>
        /// 无边距
        /// </summary>
        [System.ComponentModel.Description("无边距")]
        NoMargins,

        /// <summary>
        ///窄边距
        /// </summary>
        [System.ComponentModel.Description("窄边距")]
        NarrowMargin,

        /// <summary>
        /// 宽边距
        /// </summary>
        [System.ComponentModel.Description("宽边距")]
        WideMargin
    }
}
