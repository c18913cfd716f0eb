/*
 * Describes one file conversion job for the UI. The constructor derives every source and output
 * path from the input path, target folder, conversion type and output extension, and picks the
 * converter family for the conversion type. FileSize is computed lazily from the source file.
 * Progress is simulated: Set_PvcValue starts a ProgressValueCalc paced by ExpectTime and copies
 * its values into ExecuteProgress, while Set_PvcCompleteState ends it. DisplayStatus and
 * ExecuteProgress go through UIVm's SetValue, unlike the plain auto-properties.
 */
using SoltaRel.Extensions.Enums;
using TorlaVex.Tool;
using TorlaVex.Tool.Enums;
using TorlaVex.Tool.Utils;
using System;
using System.ComponentModel;

using System.IO;

using LantanexUI;
using TorlaVex.Config;

namespace SoltaRel.Extensions.Models
{
    public class FileConvertTaskModel : UIVm
    {
        private string _fileSize;
        private TaskState _displayStatus = TaskState.None;
        /// <summary>
        /// 预计执行时间，单位：秒
        /// </summary>
        public double ExpectTime { get; set; } = 5;


        /// <summary>
        /// One calculator per task; Set_PvcValue reuses it on every call.
        /// </summary>
        ProgressValueCalc _pvc = new ProgressValueCalc();
        /// <summary>
        /// SourceFilePath
        /// </summary>
        /// <param name="path"></param>
        /// <param name="savePath"></param>
        public FileConvertTaskModel(string path, string savePath, ConvertType convert, string SavePathExtension)
        {
            SourceFilePath = path;
            SaveFilePathWithOutName = savePath;
            ConvertType = convert;
            // CAJ sources map to CajConverter, PDF sources to PelroDor and office format swaps to
            // FileConverter; any other type leaves ConverterFileType at its default value.
            switch (ConvertType)
            {
                case ConvertType.Caj2Pdf:
                case ConvertType.Caj2Word:
                case ConvertType.Caj2Excel:
                case ConvertType.Caj2Ppt:
                case ConvertType.Caj2Img:
                    ConverterFileType = ConverterFileType.CajConverter;
                    break;
                case ConvertType.Pdf2Word:
                case ConvertType.Pdf2Excel:
                case ConvertType.Pdf2Ppt:
                case ConvertType.Pdf2Img:
                    ConverterFileType = ConverterFileType.PelroDor;
                    break;
                case ConvertType.Docx2Doc:
                case ConvertType.Pptx2Ppt:
                case ConvertType.Xlsx2Xls:
                case ConvertType.Xls2Xlsx:
                case ConvertType.Doc2Docx:
                case ConvertType.Ppt2Pptx:
                    ConverterFileType = ConverterFileType.FileConverter;
                    break;
                default:
                    break;
            }
            SourceFileName = Path.GetFileName(SourceFilePath);
            SourceFileNameWithoutExtension = Path.GetFileNameWithoutExtension(SourceFilePath);
            SourceFileExtension = Path.GetExtension(SourceFilePath);
            SourceFilePathWithOutName = Path.GetDirectoryName(SourceFilePath);
            SaveFileExtension = SavePathExtension;
            // Example: path D:\docs\a.caj, savePath D:\out and extension pdf give the candidate
            // D:\out/a.pdf, which is passed through GetNewPathForDupes; SaveFileName is taken from
            // whatever path comes back.
            SaveFilePath = FileNameCheckHelper.GetNewPathForDupes(SaveFilePathWithOutName + "/" + SourceFileNameWithoutExtension + "." + SaveFileExtension);

            SaveFileName = Path.GetFileName(SaveFilePath);

            // The output folder is created here so later writes to SaveFilePath have a directory
            // to go into.
            if (!Directory.Exists(SaveFilePathWithOutName))
            {
                Directory.CreateDirectory(SaveFilePathWithOutName);
            }
            // Intermediate PDF location under the user's ApplicationData folder, in
            // PackageName\CajConvert, named with the source base name plus .pdf and also passed
            // through GetNewPathForDupes.
            Caj2PdfPath = FileNameCheckHelper.GetNewPathForDupes(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), AccountConfig.PackageName + $"\\CajConvert\\{SourceFileNameWithoutExtension}.pdf"));

        }
        [Description("源文件名称")]
        public string SourceFileName { get; set; }
        [Description("源文件名称不带后缀")]
        public string SourceFileNameWithoutExtension { get; set; }
        [Description("源文件路径")]
        public string SourceFilePath { get; set; }
        [Description("源文件文件后缀")]
        public string SourceFileExtension { get; set; }
        [Description("源文件所在文件夹路径")]
        public string SourceFilePathWithOutName { get; set; }
        [Description("转换类型")]
        public ConvertType ConvertType { get; set; }
        [Description("转换类型")]
        public ConverterFileType ConverterFileType { get; set; }
        /// <summary>
        /// 保存文件的名称+后缀
        /// </summary>
        [Description("保存文件名称")]
        public string SaveFileName { get; set; }
        [Description("保存文件路径")]
        public string SaveFilePath { get; set; }
        [Description("保存文件文件后缀")]
        public string SaveFileExtension { get; set; }
        [Description("保存文件所在文件夹路径")]


        public string SaveFilePathWithOutName { get; set; }


        /// <summary>
        /// caj转为pdf
        /// </summary>
        [Description("caj转pdf的保存路径")]

        public string Caj2PdfPath { get; set; }

        // 转换失败信息
        public string ConvertFailInfo { get; set; }

        // 页数
        public string Page { get; set; }
        public string FileSize
        {
            get
            {
                // Computed on first read only; an empty result is cached too, because only null
                // triggers a retry, and a null SourceFilePath leaves it null.
                if (_fileSize == null)
                {
                    if (SourceFilePath != null)
                    {
                        _fileSize = GetFileSize(SourceFilePath);
                    }
                }
                return _fileSize;
            }
        }

        /// <summary>
        /// UI显示状态
        /// </summary>
        public TaskState DisplayStatus
        {
            get { return _displayStatus; }
            set { SetValue(ref _displayStatus, value); }
        }

        double executeProgress = 0;
        public double ExecuteProgress
        {
            get { return executeProgress; }
            set { SetValue(ref executeProgress, value); }
        }

        public string GetFileSize(string path)
        {
            try
            {
                if (File.Exists(path))
                {

                    var fi = new FileInfo(path);
                    var fs = fi.Length;
                    // Bytes to megabytes with two decimals: 3,145,728 bytes gives 3.00MB.
                    var size = fs / 1024.0 / 1024.0;
                    return size.ToString("0.00") + "MB";
                }
                else
                {

                    return "";
                }
            }
            catch (Exception)
            {
                // Any I/O error gives an empty string, the same as a missing file.
                return "";

            }
        }
        /// <summary>
        /// 获取转换后的类型
        /// </summary>
        /// <returns></returns>
        public string GetSaveFileExtension()
        {
            // Maps only the CAJ and PDF conversions; the office format swaps fall to default and
            // return an empty string. The constructor does not call this and uses its extension
            // argument instead.
            var result = string.Empty;
            switch (ConvertType)
            {
                case TorlaVex.Tool.Enums.ConvertType.Caj2Pdf:
                    result = "pdf";
                    break;
                case TorlaVex.Tool.Enums.ConvertType.Caj2Ppt:
                    result = "ppt";
                    break;
                case TorlaVex.Tool.Enums.ConvertType.Caj2Word:
                    result = "doc";
                    break;
                case TorlaVex.Tool.Enums.ConvertType.Caj2Excel:
                    result = "xls";
                    break;
                case TorlaVex.Tool.Enums.ConvertType.Caj2Img:
                    result = "png";
                    break;
                case TorlaVex.Tool.Enums.ConvertType.Pdf2Ppt:
                    result = "ppt";
                    break;
                case TorlaVex.Tool.Enums.ConvertType.Pdf2Excel:
                    result = "xls";
                    break;
                case TorlaVex.Tool.Enums.ConvertType.Pdf2Img:

                    result = "png";
                    break;
                case TorlaVex.Tool.Enums.ConvertType.Pdf2Word:

                    result = "doc";
                    break;
                default:
                    break;
            }

            return result;
        }
        public void Set_PvcValue()
        {
            // Handlers are detached first so calling this again does not attach them twice.
            Delete_PvcValue();
            // ExpectTime is converted from seconds to milliseconds: the default 5 gives
            // SetStepValue(100, 5000).
            _pvc.SetStepValue(100, ExpectTime * 1000);

            // Start runs synchronously on the UI thread through the application dispatcher, so
            // this needs a running WPF Application.
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                _pvc.Start();
            });
            _pvc.Completed += _pvc_Completed;
            _pvc.ProgressValueChanged += _pvc_ProgressValueChanged;
        }
        void Delete_PvcValue()
        {
            _pvc.Completed -= _pvc_Completed;
            _pvc.ProgressValueChanged -= _pvc_ProgressValueChanged;
        }

        void _pvc_ProgressValueChanged(object sender, ProgressValueChangedEventArgs e)
        {
            ExecuteProgress = e.Value;
        }

        void _pvc_Completed(object sender, EventArgs e)
        {
            // Completion pins progress at 100, whatever the last reported value was.
            ExecuteProgress = 100;
        }

        public void Set_PvcCompleteState()
        {
            // Ends the calculator; if it then raises Completed, the handler above sets
            // ExecuteProgress to 100.
            _pvc.Done();
        }
    }
}
