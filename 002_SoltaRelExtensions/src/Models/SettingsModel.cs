/*
 * Plain settings bag with no logic: PDF-check and OCR prompts, Excel output options, PDF merge
 * layout, clarity and image merge arrangement. Values never set stay false or at each enum's zero
 * value.
 */
using SoltaRel.Extensions.Enums;
using System;

namespace SoltaRel.Extensions.Models
{
    public class SettingsModel
    {
        /// <summary>
        /// 是否当检测是图片型PDF时提示使用OCR转换
        /// </summary>
        public Boolean IsCheckImagePdf { get; set; }
        /// <summary>
        /// 是否当识别到是扫描件时提示使用OCR转换
        /// </summary>
        public Boolean IsCheckOcr { get; set; }

        public ExcelUserPrintAreaEnum ExcelUserPrintArea { get; set; }

        /// <summary>
        /// Centered and DisplayGridLines sit next to the Excel print area option but carry no
        /// documentation or behavior here; both default to false.
        /// </summary>
        public Boolean Centered { get; set; }

        public Boolean DisplayGridLines { get; set; }

        /// <summary>
        /// 文件合并Pdf大小
        /// </summary>
        public PDFSizeEnum PDFSize { get; set; }

        /// <summary>
        /// 文件合并Pdf方向
        /// </summary>
        public PDFDirectionEnum PDFDirection { get; set; }

        /// <summary>
        /// 文件合并Pdf边框
        /// </summary>
        public PDFMarginsEnum PDFMargins { get; set; }

        /// <summary>
        /// 是否是图片或音频、视频是否合成一个Pdf，否的话会保存相应格式的文件夹，默认为否
        /// </summary>
        public Boolean IsMergeOnePdf { get; set; }

        /// <summary>
        /// 清晰度
        /// </summary>
        public ClarityType ClarityType { get; set; }

        /// <summary>
        /// 图片合并排列方式
        /// </summary>
        public ImageMergeOrientationEnum ImageMergeOrientation { get; set; }
    }
}
