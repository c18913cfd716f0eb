/*
 * Describes one file conversion job: the source file's full path, extension and name; where the
 * result is saved, with what extension and under what name; and the name, folder and path of an
 * intermediate transfer file. Each string property carries a Chinese Description attribute that
 * labels the field.
 */
using TorlaVex.Tool.Enums;

namespace SoltaRel.Extensions.Models
{
   /// <summary>
   /// String properties start as null and TotalPage starts at 0 until set; TotalPage is the one
   /// property without a Description attribute.
   /// </summary>
   public  class ConvertInfoModel
    {
        /// <summary>
        /// 源文件完整路径
        /// </summary>
        [System.ComponentModel.Description("源文件完整路径")]
        public string SourceFilePath { get; set; }
        /// <summary>
        /// 源文件类型
        /// </summary>
        [System.ComponentModel.Description("源文件类型")]
        public string SourceExtension { get; set; }

        /// <summary>
        /// 源文件名称
        /// </summary>
        [System.ComponentModel.Description("源文件名称")]
        public string SourceFileName { get; set; }
        /// <summary>
        /// 保存位置
        /// </summary>
        [System.ComponentModel.Description("保存路径")]
        public string SavePath { get; set; }
        /// <summary>
        /// 保存文件类型
        /// </summary>
        [System.ComponentModel.Description("保存文件类型")]
        public string SaveExtension { get; set; }

        /// <summary>
        /// 保存文件名称
        /// </summary>
        [System.ComponentModel.Description("保存文件名称")]
        public string SaveFileName { get; set; }

        /// <summary>
        /// 中转文件名称
        /// </summary>
        [System.ComponentModel.Description("中转文件名称")]
        public string TansferSaveFileName { get; set; }
        /// <summary>
        /// 中转文件夹名称
        /// </summary>
        [System.ComponentModel.Description("中转文件夹名称")]
        public string TansferFolder { get; set; }
        /// <summary>
        /// 中转文件名称
        /// </summary>
        [System.ComponentModel.Description("中转文件名称")]
        public string TansferPath { get; set; }
        /// <summary>
        /// 总页数
        /// </summary>
        public int TotalPage { get; set; }
    }
}
