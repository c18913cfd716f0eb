/*
 * Runs a file conversion screen. It keeps a list of FileConvertTaskModel entries, each holding a
 * source file plus its output folder, name and extension, and passes each entry to a TaskQueue
 * that runs Execute. Execute chooses a converter from the entry's ConvertType and writes the
 * result back onto the entry. Files come in through the open-file dialog or by drag and drop; both
 * are filtered by CurrentConvertType and both end in AddSingleFile. The save-path mode, the custom
 * folder and the chosen extension are shared state, and changing any of them rewrites the output
 * path of every listed entry. VerifyAvailability limits non-VIP users before work starts, and
 * AnalysisReportHelper is sent usage events along the way.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;
using SoltaRel.Extensions.API;
using SoltaRel.Extensions.Enums;
using PublishPlatform = TorlaVex.Models.App.PublishPlatform;
using SoltaRel.Extensions.Models;
using LantanexUI;
using TorlaVex.AccountPay;
using TorlaVex.AnalysisReport;
using TorlaVex.Config;
using TorlaVex.AppBase;
using TorlaVex.Tool.Enums;
using TorlaVex.Tool.Utils;
using System.Runtime.InteropServices;
using TorlaVex.Models.App;
using Microsoft.Win32;

namespace SoltaRel.Extensions.ViewModels.Converter
{
    /// <summary>
    /// Base view model for one conversion screen. The owner must assign _taskQueue before any
    /// conversion command runs, and should set CurrentConvertType through its setter so the
    /// extension list is filled.
    /// </summary>
    public class ConverterTaskBaseModel : UIVm
    {

        #region 属性变量
        /// <summary>
        /// 默认原始路径
        /// </summary>
        public bool _isSaveOriginalPath = false;

        /// <summary>
        /// Paired with _isSaveOriginalPath. The setters of the two flags never clear each other, so
        /// CurrentSavePathType is what decides where output goes.
        /// </summary>
        public bool _isSaveCustomPath = false;

        private bool _isCheckOcr;

        private bool _isCheckImagePdf;

        /// <summary>
        /// Excel page options: print area, centering and grid lines. GetSettings reads them.
        /// </summary>
        private Excel2PdfSettingsViewmodel _excel2PdfSettingsViewmodel = new Excel2PdfSettingsViewmodel();

        /// <summary>
        /// Options for file-to-image output: clarity and merge orientation. GetSettings reads them.
        /// </summary>
        private File2ImageSettingViewModel _file2ImageSettingViewModel = new File2ImageSettingViewModel();

        /// <summary>
        /// PDF转图片设置
        /// </summary>
        private Image2FileSettingVM _image2FileSettingVM = new Image2FileSettingVM();

        /// <summary>
        /// 当前图标类型
        /// </summary>
        public ConvertType _convertType = ConvertType.CAJtoPDF;

        /// <summary>
        /// 保存文件类型列表
        /// </summary>
        public ObservableCollection<string> _fileExtensionList = new ObservableCollection<string>();

        /// <summary>
        /// 待转换文件列表
        /// </summary>
        public ObservableCollection<FileConvertTaskModel> _fileConvertTaskCollection = new ObservableCollection<FileConvertTaskModel>();

        /// <summary>
        /// 上次保存路径
        /// </summary>
        public string _saveCustomPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), AccountConfig.AppName);

        /// <summary>
        /// 文件类型列表默认选中项
        /// </summary>
        public int _fileExtensionListSelectedIndex;

        /// <summary>
        /// 允许转换
        /// </summary>
        private bool _startAllTaskBtnEable = true;

        private static readonly object Trial_lock = new object();

        /// <summary>
        /// 队列组件
        /// </summary>
        public TaskQueue _taskQueue { get; set; }

        public Excel2PdfSettingsViewmodel Excel2PdfSettingsViewmodel
        {
            get => _excel2PdfSettingsViewmodel;
            set => SetValue(ref _excel2PdfSettingsViewmodel, value);
        }

        public File2ImageSettingViewModel File2ImageSettingViewModel
        {
            get => _file2ImageSettingViewModel;
            set => SetValue(ref _file2ImageSettingViewModel, value);
        }

        public Image2FileSettingVM Image2FileSettingVM
        {
            get=> _image2FileSettingVM;
            set => SetValue(ref _image2FileSettingVM, value);
        }

        /// <summary>
        /// Set only by the IsSaveOriginalPath and IsSaveCustomPath setters. AddSingleFile and
        /// UpdateTaskSavePath branch on it, and any other value leaves the save folder untouched or
        /// empty.
        /// </summary>
        public SavePathType CurrentSavePathType { get; set; }

        /// <summary>
        /// Extension given to newly added tasks. It stays null until ChangeFileExtensionList or
        /// ChangeAllSaveFileExtension runs, because the field initializer of _convertType does not
        /// go through the CurrentConvertType setter.
        /// </summary>
        public string CurrentSavePathExtension { get; set; }

        /// <summary>
        /// 当前图标类型，菜单栏切换
        /// </summary>
        public ConvertType CurrentConvertType
        {
            get => _convertType;
            set
            {
                // The extension list is rebuilt after the value is stored, because
                // ChangeFileExtensionList reads CurrentConvertType to pick the list.
                SetValue(ref _convertType, value);
                ChangeFileExtensionList();
            }
        }

        /// <summary>
        /// 保存文件类型列表，对应左侧设置栏目
        /// </summary>
        public ObservableCollection<string> FileExtensionList
        {
            get => _fileExtensionList;
            set
            {
                SetValue(ref _fileExtensionList, value);
                OnPropertiesChanged(nameof(FileExtensionList));
            }
        }

        /// <summary>
        /// 待转换文件列表，对应右侧展示数据源
        /// </summary>
        public ObservableCollection<FileConvertTaskModel> FileConvertTaskCollection
        {
            get => _fileConvertTaskCollection;
            set
            {
                SetValue(ref _fileConvertTaskCollection, value);
                OnPropertiesChanged(nameof(FileConvertTaskCollection));
            }
        }

        /// <summary>
        /// 默认原始路径
        /// </summary>
        public bool IsSaveOriginalPath
        {
            get => _isSaveOriginalPath;
            set
            {
                SetValue(ref _isSaveOriginalPath, value);

                // Only a true value acts. Setting false updates the flag and changes nothing else,
                // so the previous path mode stays in force.
                if (value)
                {
                    CurrentSavePathType = SavePathType.Original;

                    // Moves the output of every listed task back next to its own source file.
                    UpdateTaskSavePath();
                }
            }
        }

        public bool IsSaveCustomPath
        {
            get => _isSaveCustomPath;
            set
            {
                SetValue(ref _isSaveCustomPath, value);

                if (value)
                {
                    // Tasks added later use SaveCustomPath, and the call below moves the existing
                    // ones there too.
                    CurrentSavePathType = SavePathType.Cutsom;

                    UpdateTaskSavePath();
                }
            }
        }

        public string SaveCustomPath
        {
            get => _saveCustomPath;
            set
            {
                SetValue(ref _saveCustomPath, value);
                OnPropertiesChanged(nameof(SaveCustomPath));
                // Takes effect on listed tasks only while CurrentSavePathType is Custom; in
                // Original mode UpdateTaskSavePath leaves them alone.
                UpdateTaskSavePath();
            }
        }

        public int FileExtensionListSelectedIndex
        {
            get => _fileExtensionListSelectedIndex;
            set
            {
                SetValue(ref _fileExtensionListSelectedIndex, value);
                OnPropertiesChanged(nameof(FileExtensionListSelectedIndex));
            }
        }

        /// <summary>
        /// 精准OCR
        /// </summary>
        public bool IsCheckOcr
        {
            get => _isCheckOcr;
            set
            {
                SetValue(ref _isCheckOcr, value);
                OnPropertiesChanged(nameof(IsCheckOcr));
                // Sends one analytics event on each assignment, checked or unchecked, even when
                // the value does not change.
                if (IsCheckOcr)
                {
                    AnalysisReportHelper.ReportConvertWinodw_ButtonClick("精准转换", "勾选");
                }
                else
                {
                    AnalysisReportHelper.ReportConvertWinodw_ButtonClick("精准转换", "取消");
                }
            }
        }

        /// <summary>
        /// 是否转纯图pdf
        /// </summary>
        public bool IsCheckImagePdf
        {
            get => _isCheckImagePdf;
            set
            {
                SetValue(ref _isCheckImagePdf, value);
                OnPropertiesChanged(nameof(IsCheckImagePdf));
                // Same reporting pattern as IsCheckOcr, using the image-only PDF label.
                if (IsCheckImagePdf)
                {
                    AnalysisReportHelper.ReportConvertWinodw_ButtonClick("纯图pdf", "勾选");
                }
                else
                {
                    AnalysisReportHelper.ReportConvertWinodw_ButtonClick("纯图pdf", "取消");
                }
            }
        }

        /// <summary>
        /// 是否能点击开始转换按钮
        /// </summary>
        public bool StartAllTaskBtnEable
        {
            get => _startAllTaskBtnEable;
            set { SetValue(ref _startAllTaskBtnEable, value); OnPropertiesChanged(nameof(StartAllTaskBtnEable)); }
        }
        #endregion

        #region Command

        /// <summary>
        /// 跳转转换设置
        /// </summary>
        public ICommand OpenSettingCommand => EnsureCommand(OpenSettingView);

        /// <summary>
        /// 添加文件
        /// </summary>
        public ICommand AddFileCommand => EnsureCommand(AddFile);

        /// <summary>
        /// 清空文件
        /// </summary>
        public ICommand ClearFileListCommand => EnsureCommand(ClearFileList);

        /// <summary>
        /// 更改默认路径
        /// </summary>
        public ICommand UpdateSavePathCommand => EnsureCommand(UpdateSavePath);

        /// <summary>
        /// 更改文件类型
        /// </summary>
        public ICommand ConverterExtensionChanged => EnsureCommand<string>(ChangeAllSaveFileExtension);

        /// <summary>
        /// 开启单个任务
        /// </summary>
        public ICommand StartSingleTaskCommand => EnsureCommand<FileConvertTaskModel>(StartSingleTask);

        // <summary>
        // 打开文件
        // </summary>
        public ICommand OpenSaveFileCommand => EnsureCommand<FileConvertTaskModel>(OpenSaveFile);
        // </summary>
        // 删除单个任务
        // </summary>
        public ICommand SingleDeleteTaskCommand => EnsureCommand<FileConvertTaskModel>(SingleDeleteTask);

        // <summary>
        // 开始转换
        // </summary>
        public ICommand StartAllTaskCommand => EnsureCommand(StartAllTask);

        // <summary>
        // 拖拽
        // </summary>
        public ICommand DragCommand => EnsureCommand<DragEventArgs>(Drag);
        #endregion

        public ConverterTaskBaseModel()
        {
            // Starts in Original mode. The task list is empty at this point, so UpdateTaskSavePath
            // has nothing to rewrite.
            IsSaveOriginalPath = true;
        }

        #region Function
        // <summary>
        // 拖拽方法
        // </summary>
        private void Drag(DragEventArgs e)
        {
            try
            {
                var str = string.Empty;
                // GetData returns an array only for a file drop; any other payload gives null and
                // the drop is refused.
                var array = e.Data.GetData(DataFormats.FileDrop) as string[];
                if (array != null)
                {
                    e.Effects = DragDropEffects.Link;
                    foreach (var item in array)
                    {
                        // Only the lower-cased extension including the dot is tested, e.g.
                        // "C:\a\Paper.CAJ" gives ".caj", and the tests below look for substrings
                        // of it.
                        str = Path.GetExtension(item).ToLower();
                        switch (CurrentConvertType)
                        {
                            case ConvertType.CAJtoPDF:
                            case ConvertType.CAJtoDoc:
                            case ConvertType.CAJtoXls:
                            case ConvertType.CAJtoPPt:
                            case ConvertType.CAJtoImg:
                                // A continue inside a switch applies to the enclosing foreach, so
                                // a non-matching file is skipped and the next dropped path is
                                // tried.
                                if (!str.Contains("caj"))
                                    continue;
                                break;

                            case ConvertType.PDFtoDoc:
                            case ConvertType.PDFtoXls:
                            case ConvertType.PDFtoPpt:
                            case ConvertType.PDFtoImg:
                                if (!str.Contains("pdf"))
                                    continue;
                                break;

                            case ConvertType.DOCtoPDF:
                                // ".docx" also contains "doc", so the first test alone admits both
                                // Word extensions.
                                if (!str.Contains("doc") && !str.Contains("docx"))
                                    continue;
                                break;

                            case ConvertType.XLStoPDF:
                                if (!str.Contains("xls") && !str.Contains("xlsx"))
                                    continue;
                                break;

                            case ConvertType.PPTtoPDF:
                                if (!str.Contains("ppt") && !str.Contains("pptx"))
                                    continue;
                                break;

                            case ConvertType.OFDtoPDF:
                                if (!str.Contains("ofd"))
                                    continue;
                                break;

                            // A CurrentConvertType with no case here falls through without
                            // filtering, and every dropped file is added.
                            case ConvertType.CADtoPDF:
                                if (!str.Contains("dwg") && !str.Contains("dxf"))
                                    continue;
                                break;

                            case ConvertType.ImgtoPdf:                                                //Img to PDF类型
                                if (!str.Contains("png") && !str.Contains("jpg") && !str.Contains("jpeg") && !str.Contains("bmp"))
                                    continue;
                                break;
                        }

                        // Reached only by files that passed the filter for the current type; each
                        // becomes its own task.
                        AddSingleFile(item);
                    }
                }
                else
                {
                    e.Effects = DragDropEffects.None;
                }
            }
            catch (COMException)
            {
                e.Effects = DragDropEffects.None;
            }

            // Marked handled on every path so the drop event does not travel further up the
            // element tree.
            e.Handled = true;
        }

        // <summary>
        // 生成Image2File参数
        // </summary>
        public SettingsModel GetSettings()
        {
            // Takes a snapshot of the checkbox states and the three settings view models, so later
            // UI changes do not affect a conversion that has already started.
            var settings = new SettingsModel();
            settings.IsCheckImagePdf = IsCheckImagePdf;
            settings.IsCheckOcr = IsCheckOcr;
            settings.ExcelUserPrintArea = Excel2PdfSettingsViewmodel.SelectPrintingAreaSettings.Value;
            settings.Centered = Excel2PdfSettingsViewmodel.SelectCenteredSettings.Value;
            settings.DisplayGridLines = Excel2PdfSettingsViewmodel.SelectDisplayGridLinesSettings.Value;
            settings.PDFSize = Image2FileSettingVM.SelectPDFSizeEnumSettings.Value;
            settings.PDFDirection = Image2FileSettingVM.SelectPDFDirectionSettings.Value;
            settings.PDFMargins = Image2FileSettingVM.SelectPDFMarginsSettings.Value;
            // This flag decides whether image-to-PDF runs as one merged job or as separate tasks
            // in StartAllTask and StartSingleTask.
            settings.IsMergeOnePdf = Image2FileSettingVM.IsMergeOnePdf;
            settings.ClarityType = this.File2ImageSettingViewModel.SelectClarityTypeSettings.Value;
            settings.ImageMergeOrientation = this.File2ImageSettingViewModel.SelectMergeOrientationSettings.Value;
            return settings;

        }

        // <summary>
        // 开始转换
        // </summary>
        void StartAllTask()
        {
            if (FileConvertTaskCollection.Count == 0)
            {
                CUI.ShowConfirmationMessageBox("请先添加文件！");
            }
            else
            {
                var settings = GetSettings();
                // Merged image-to-PDF skips the queue entirely; MergeOnePdf converts the whole
                // list in one call.
                if (settings.IsMergeOnePdf && CurrentConvertType == ConvertType.ImgtoPdf)
                {
                    MergeOnePdf();
                    return;
                }

                AnalysisReportHelper.ReportConvertWinodw_ButtonClick("开始转换");

                foreach (var item in FileConvertTaskCollection)
                {
                    // Each queued action captures its own item, because a foreach variable is
                    // fresh on every iteration, so every task converts the entry it was queued
                    // for.
                    _taskQueue.Add(p =>
                    {
                        Execute(item);
                    });
                    // For non-VIP users the loop stops after queuing the first entry; e.g. with
                    // three files listed only the first is converted.
                    if (!AppManager.Current.Account.User.IsVip)
                        break;
                }
            }
        }

        // <summary>
        // 打开文件
        // </summary>
        private void OpenSaveFile(FileConvertTaskModel model)
        {
            AnalysisReportHelper.ReportConvertWinodw_ButtonClick("打开文件路径");

            // Image outputs are handled per folder, so Explorer is pointed at the output folder
            // itself and not at a single file.
            if (CurrentConvertType == ConvertType.CAJtoImg || CurrentConvertType == ConvertType.PDFtoImg)
            {
                // If the folder does not exist yet, for example before conversion, nothing opens
                // and no message is shown.
                if (!Directory.Exists(model.SaveFilePathWithOutName))
                    return;
                var externalProg = new ProcessStartInfo
                {
                    Arguments = " /select, \"" + model.SaveFilePathWithOutName + "\"",
                    FileName = "explorer.exe"
                };
                System.Diagnostics.Process.Start(externalProg);
            }
            else
            {
                // Other types open Explorer with the output file selected, and only if that file
                // already exists.
                if (!File.Exists(model.SaveFilePath))
                    return;
                var externalProg = new ProcessStartInfo
                {
                    Arguments = " /select, \"" + model.SaveFilePath + "\"",
                    FileName = "explorer.exe"
                };
                System.Diagnostics.Process.Start(externalProg);
            }
        }

        // <summary>
        // 清除单个任务
        // </summary>
        void SingleDeleteTask(FileConvertTaskModel model)
        {
            AnalysisReportHelper.ReportConvertWinodw_ButtonClick("删除单条任务");
            // Removes the entry from the list only; a conversion already queued for it still holds
            // its own reference.
            FileConvertTaskCollection.Remove(model);
        }

        // <summary>
        // 开启单任务
        // </summary>
        private async void StartSingleTask(FileConvertTaskModel model)
        {
            AnalysisReportHelper.ReportConvertWinodw_ButtonClick("单条转换");

            var settings = GetSettings();
            // Clicking a single entry still merges the whole list when merge mode is on for
            // image-to-PDF, not just that entry.
            if (settings.IsMergeOnePdf && CurrentConvertType == ConvertType.ImgtoPdf)
            {
                MergeOnePdf();
                return;
            }

            _taskQueue.Add(p =>
            {
                Execute(model);
            });
        }

        // <summary>
        // 验证可用性
        // </summary>
        public bool VerifyAvailability()
        {
            if (!AppManager.Current.Account.User.IsVip)
            {
                // Only non-VIP users reach this point. On the listed official-site and cloud
                // channels, one free conversion is allowed, tracked by SettingConfig.ConvertTimes.
                if ((AccountConfig.PackageChannel is PublishPlatform.OfficialWebsite3 or PublishPlatform.OfficialWebsite4) || AccountConfig.PackageChannel == PublishPlatform.Cloud)
                {
                    // When the stored count is already 1 the free use is gone, so the VIP purchase
                    // view opens and the conversion is refused.
                    if (SettingConfig.ConvertTimes == 1)
                    {
                        PayHelper.Instance.ShowVipView(CurrentConvertType.ToString(), CurrentConvertType.ToString(), "Main");
                        return false;
                    }
                    else
                    {
                        // Uses up the free conversion before it runs. The cloud channel also shows
                        // a rating prompt, and true is returned so this conversion goes ahead.
                        SettingConfig.ConvertTimes = 1;
                        if (AccountConfig.PackageChannel == PublishPlatform.Cloud)
                            PayHelper.Instance.ShowPopUpScoreView(CurrentConvertType.ToString(), "Main");
                    }
                }
                else
                {
                    // On every other channel a non-VIP user always gets the purchase view and the
                    // conversion is refused.
                    PayHelper.Instance.ShowVipView(CurrentConvertType.ToString(), CurrentConvertType.ToString(), "Main");
                    return false;
                }
            }

            return true;
        }

        //图片合并pdf
        public async void MergeOnePdf()
        {
            // Checked once for the whole merged job, so a merge of many images counts as a single
            // use.
            if (!VerifyAvailability())
                return;
            var settings = GetSettings();
            foreach (var model in FileConvertTaskCollection)
            {
                // All entries are marked as running up front because one call produces a single
                // combined result.
                model.DisplayStatus = TaskState.Executing;
                model.Set_PvcValue();
            }
            // The converter gets a copy of the list, so entries added or removed during the await
            // do not change the job.
            var success = await Image2PDF.AllImgaeToPDFAsync(FileConvertTaskCollection.ToList(), settings);
            // Item1 of the returned tuple is the shared outcome: every entry gets the same success
            // or failure, and Item2 goes to the report.
            var state = success.Item1 ? TaskState.ExecuteSucceed : TaskState.ExecuteFailed;
            foreach (var model in FileConvertTaskCollection)
            {
                model.DisplayStatus = state;
                model.Set_PvcCompleteState();
            }
            //统计数据
            AnalysisReportHelper.Report_Convert(ConvertType.ImgtoPdf.ToString(), success.Item1 ? "成功" : "失败",success.Item2);
        }

        // <summary>
        // 执行转换
        // </summary>
        public async void Execute(FileConvertTaskModel model)
        {
            // Runs inside the queued action, so the availability check happens per task, at
            // execution time.
            if (!VerifyAvailability())
            {
                // Clears the rest of the queue so that after one refusal the purchase view is not
                // shown again for each remaining task.
                _taskQueue.Clear();
                return;
            }
            // The custom folder is created whatever the save-path mode, since SaveCustomPath
            // defaults to a folder on the desktop that may not exist yet.
            if (!Directory.Exists(SaveCustomPath))
            {
                Directory.CreateDirectory(SaveCustomPath);
            }

            var settings = GetSettings();
            try
            {
                AnalysisReportHelper.Report_SelectFile(CurrentConvertType, "2");

                model.DisplayStatus = TaskState.Executing;
                model.Set_PvcValue();
                bool convertSuccess = default;
                bool isUseWebApi = false;
                Tuple<bool, string> convertRes = default;
                // Branches on the entry's own ConvertType, fixed when it was added, while the
                // reports around it use CurrentConvertType.
                switch (model.ConvertType)
                {
                    case ConvertType.CAJtoPDF:
                        // Local CAJ conversion is tried first and its bool result decides whether
                        // the web API fallback below runs.
                        convertSuccess = await Caj2PdfConvert.CajConvert(model);

                        //本地转换失败之后则切换WebApi转换
                        if (AccountConfig.PackageChannel != PublishPlatform.Cloud)
                        {
                            if (!convertSuccess)
                            {
                                // The web fallback is used only off the cloud channel, only after
                                // a local failure, and only when the A/B setting equals "b";
                                // isUseWebApi then records it for the usage report.
                                if (ABTestManager.ABTestAccountHelper.ABUseCajWebApi.Equals("b"))
                                {
                                    isUseWebApi = true;
                                    var ret = await Caj2PdfWebApi.ConvertCaj2PdfApi(model);
                                    convertSuccess = ret.Item1;
                                }
                            }
                        }
                        AnalysisReportHelper.Report_Caj2PdfUsage(isUseWebApi, "转换");

                        model.DisplayStatus = convertSuccess ? TaskState.ExecuteSucceed : TaskState.ExecuteFailed;
                        // A Tuple is built here so the shared success check after the switch can
                        // handle this case like the others.
                        convertRes = new Tuple<bool, string>(convertSuccess, convertSuccess ? "" : "CAJ转PDF失败");

                        break;
                    case ConvertType.CAJtoDoc:
                    case ConvertType.CAJtoXls:
                    case ConvertType.CAJtoPPt:
                    case ConvertType.CAJtoImg:
                        // These types convert in two stages: CAJ to PDF first, with the same
                        // fallback rules as above, then a PDF converter runs on the same entry.
                        convertSuccess = await Caj2PdfConvert.CajConvert(model);

                        //本地转换失败之后则切换WebApi转换
                        if (AccountConfig.PackageChannel != PublishPlatform.Cloud)
                        {
                            if (!convertSuccess)
                            {
                                if (ABTestManager.ABTestAccountHelper.ABUseCajWebApi.Equals("b"))
                                {
                                    isUseWebApi = true;
                                    var ret = await Caj2PdfWebApi.ConvertCaj2PdfApi(model);
                                    convertSuccess = ret.Item1;
                                }
                            }
                        }
                        AnalysisReportHelper.Report_Caj2PdfUsage(isUseWebApi, "转换");

                        // The second stage runs only if the first succeeded; otherwise the entry
                        // fails with the CAJ message and the second converter is never called.
                        if (convertSuccess)
                        {
                            if (model.ConvertType == ConvertType.CAJtoImg)
                            {
                                convertRes = await PDF2ImageConverter.PDF2ImageConvert(model, settings);
                            }
                            else
                            {
                                convertRes = await PDF2Document.PDF2DocumentConvert(model, settings);
                            }
                        }
                        else
                            convertRes = new Tuple<bool, string>(convertSuccess, convertSuccess ? "" : "CAJ转PDF失败");
                        break;

                    case ConvertType.PDFtoDoc:
                    case ConvertType.PDFtoXls:
                    case ConvertType.PDFtoPpt:
                        convertRes = await PDF2Document.PDF2DocumentConvert(model, settings);
                        break;

                    case ConvertType.OFDtoPDF:
                        convertRes = await File2PDFConvertAPI.OFD2PDF(model);
                        break;

                    case ConvertType.DOCtoPDF:
                    case ConvertType.XLStoPDF:
                    case ConvertType.PPTtoPDF:
                    case ConvertType.CADtoPDF:
                        convertRes = await File2PDFConvertAPI.File2PDFConvert(model, settings);
                        break;

                    case ConvertType.PDFtoImg:
                        convertRes = await PDF2ImageConverter.PDF2ImageConvert(model, settings);
                        break;

                    case ConvertType.ImgtoPdf:
                        convertRes = await Image2PDF.Image2PDFConvert(model, settings);
                        break;

                    default:
                        break;
                }
                // This result overwrites any DisplayStatus set inside the switch and decides the
                // success or failure report.
                if (convertRes.Item1)
                {
                    model.DisplayStatus = TaskState.ExecuteSucceed;
                    AnalysisReportHelper.Report_Convert(model.ConvertType.ToString(), "成功");
                }
                else
                {
                    model.DisplayStatus = TaskState.ExecuteFailed;
                    AnalysisReportHelper.Report_Convert(model.ConvertType.ToString(), "失败", convertRes.Item2);
                }

                // Reached only when no exception was thrown; an exception skips both the status
                // update and this call.
                model.Set_PvcCompleteState();
            }
            catch (Exception e)
            {
                //转换异常也需要发送事件
                AnalysisReportHelper.Report_Convert(model.ConvertType.ToString(), "失败", "异常", e.Message);
            }
            finally
            {
                // The closing "3" event is sent whether the conversion succeeded, failed or threw,
                // matching the "2" event sent at the start.
                AnalysisReportHelper.Report_SelectFile(CurrentConvertType, "3");
            }

        }

        /// <summary>
        /// Bound to OpenSettingCommand; the body is empty, so the command does nothing here.
        /// </summary>
        public void OpenSettingView()
        {
        }

        // <summary>
        // 修改路径
        // </summary>
        void UpdateSavePath()
        {
            AnalysisReportHelper.ReportConvertWinodw_ButtonClick("修改保存路径");

            // Built from Windows Forms inside this WPF view model. The dialog's return value is
            // ignored, and only SelectedPath is checked.
            var dialog = new System.Windows.Forms.FolderBrowserDialog();
            dialog.ShowNewFolderButton = false;
            dialog.RootFolder = Environment.SpecialFolder.Desktop;
            dialog.ShowDialog();

            // An empty path means no folder was chosen, and the current custom folder is kept.
            if (dialog.SelectedPath == string.Empty)
            {
                return;
            }

            // Assigning through the property moves listed tasks to the new folder when the mode is
            // Custom.
            SaveCustomPath = dialog.SelectedPath;
        }

        // <summary>
        // 添加文件
        // </summary>
        void AddFile()
        {
            try
            {
                OpenFileDialog ofd = new OpenFileDialog();
                ofd.Multiselect = true;
                // The filter limits the dialog to the source formats of the current type; unlisted
                // types fall back to PDF.
                switch (CurrentConvertType)
                {
                    case ConvertType.CAJtoPDF:
                    case ConvertType.CAJtoDoc:
                    case ConvertType.CAJtoXls:
                    case ConvertType.CAJtoPPt:
                    case ConvertType.CAJtoImg:
                        ofd.Filter = "CAJ文件|*.caj";//设置文件类型
                        break;

                    case ConvertType.PDFtoDoc:
                    case ConvertType.PDFtoXls:
                    case ConvertType.PDFtoPpt:
                    case ConvertType.PDFtoImg:
                        ofd.Filter = "PDF文件|*.pdf";//设置文件类型
                        break;

                    case ConvertType.DOCtoPDF:
                        ofd.Filter = "Word文件|*.doc;*.docx";//设置文件类型
                        break;

                    case ConvertType.XLStoPDF:
                        ofd.Filter = "Excel文件|*.xls;*.xlsx";//设置文件类型
                        break;

                    case ConvertType.PPTtoPDF:
                        ofd.Filter = "PPT文件|*.ppt;*.pptx";//设置文件类型
                        break;
                    case ConvertType.OFDtoPDF:
                        ofd.Filter = "OFD文件|*.ofd;";//设置文件类型
                        break;
                    case ConvertType.CADtoPDF:
                        ofd.Filter = "CAD文件|*.dwg;*.dxf;";//设置文件类型
                        break;
                    case ConvertType.ImgtoPdf:
                        ofd.Filter = "图片文件|*.jpg;*.png;*.bmp;*.jpeg";
                        break;
                    default:
                        ofd.Filter = "PDF文件|*.pdf";//设置文件类型
                        break;
                }
                // Only a confirmed dialog adds files. Each selected file becomes a separate task,
                // in the order the dialog returns them.
                if (ofd.ShowDialog() == true)
                {
                    foreach (var i in ofd.FileNames)
                    {
                        AddSingleFile(i);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        // <summary>
        // 添加单个文件
        // </summary>
        public void AddSingleFile(string path)
        {
            string savePath = string.Empty;
            // The output folder is fixed when the file is added: the custom folder, or the source
            // file's own folder in Original mode; any other mode leaves it empty.
            switch (CurrentSavePathType)
            {
                case SavePathType.Cutsom:
                    savePath = SaveCustomPath;
                    break;

                case SavePathType.Original:
                    savePath = Path.GetDirectoryName(path);
                    break;

                default:
                    break;
            }

            AnalysisReportHelper.Report_AddFile("添加文件", "开始添加");
            AnalysisReportHelper.Report_SelectFile(CurrentConvertType, "1");
            // CurrentSavePathExtension is passed in, so the task takes the extension selected in
            // the list at this moment.
            var model = new FileConvertTaskModel(path, savePath, CurrentConvertType, CurrentSavePathExtension);
            model.DisplayStatus = TaskState.Loaded;
            // A null SaveFilePath on the new model is reported as a failed add with a
            // missing-directory reason, but the entry is still added below.
            if(model.SaveFilePath != null)
            {
                AnalysisReportHelper.Report_AddFile("结束", "成功", null);
            }
            else
            {
                AnalysisReportHelper.Report_AddFile("结束", "失败", "目录不存在");
            }
            FileConvertTaskCollection.Add(model);
            // Raised explicitly on top of the collection's own change notification.
            OnPropertiesChanged(nameof(FileConvertTaskCollection));
        }

        // <summary>
        // 清空文件
        // </summary>
        public void ClearFileList()
        {
            AnalysisReportHelper.ReportConvertWinodw_ButtonClick("清空文件");

            FileConvertTaskCollection.Clear();
        }

        // <summary>
        // 默认格式文件列表
        // </summary>
        public void ChangeFileExtensionList()
        {
            // Each target family gets its allowed output extensions; e.g. CAJtoImg or PDFtoImg
            // gives png, jpg and bmp.
            switch (CurrentConvertType)
            {
                case ConvertType.CAJtoDoc:
                case ConvertType.PDFtoDoc:
                    FileExtensionList = new ObservableCollection<string>()
                    { "doc", "docx" };
                    break;

                case ConvertType.CAJtoPPt:
                case ConvertType.PDFtoPpt:
                    FileExtensionList = new ObservableCollection<string>()
                    { "ppt", "pptx" };
                    break;

                case ConvertType.CAJtoXls:
                case ConvertType.PDFtoXls:
                    FileExtensionList = new ObservableCollection<string>()
                    { "xls", "xlsx" };
                    break;

                case ConvertType.CAJtoImg:
                case ConvertType.PDFtoImg:
                    FileExtensionList = new ObservableCollection<string>()
                    { "png", "jpg", "bmp" };
                    break;

                case ConvertType.CAJtoPDF:
                    FileExtensionList = new ObservableCollection<string>()
                    {
                    "pdf"
                    };
                    break;

                default:
                    FileExtensionList = new ObservableCollection<string>()
                    { "pdf" };
                    break;
            }
            // The selection is reset to the first entry and the extension for new tasks follows
            // it; e.g. for Doc targets this gives "doc". Tasks already listed keep their old
            // extension.
            FileExtensionListSelectedIndex = 0;
            CurrentSavePathExtension = FileExtensionList[0];
        }

        // <summary>
        // 改变所有的文件类型
        // </summary>
        // <param name="Extension">文件类型</param>
        public void ChangeAllSaveFileExtension(string Extension)
        {
            //当前在右侧栏切换文件类型
            CurrentSavePathExtension = Extension;

            //首先改动待转换文件的集合
            foreach (var item in FileConvertTaskCollection)
            {
                // Each existing task gets the new extension and a rebuilt path: folder, "/",
                // source name, ".", extension. For example folder C:\Out, source report and ext
                // docx give "C:\Out/report.docx" before GetNewPathForDupes runs.
                item.SaveFileExtension = Extension;
                item.SaveFilePath = FileNameCheckHelper.GetNewPathForDupes(item.SaveFilePathWithOutName + "/" + item.SourceFileNameWithoutExtension + "." + item.SaveFileExtension);
                // SaveFileName is taken from the adjusted path, so it shows the name the helper
                // actually returned.
                item.SaveFileName = System.IO.Path.GetFileName(item.SaveFilePath);
            }
        }

        public void UpdateTaskSavePath()
        {
            // Only the folder part changes here; each task keeps its own extension, and the path
            // is rebuilt with the same pattern as in ChangeAllSaveFileExtension.
            switch (CurrentSavePathType)
            {
                case SavePathType.Cutsom:
                    foreach (var item in FileConvertTaskCollection)
                    {
                        item.SaveFilePathWithOutName = SaveCustomPath;
                        item.SaveFilePath = FileNameCheckHelper.GetNewPathForDupes(item.SaveFilePathWithOutName + "/" + item.SourceFileNameWithoutExtension + "." + item.SaveFileExtension);
                        item.SaveFileName = System.IO.Path.GetFileName(item.SaveFilePath);
                    }
                    break;

                case SavePathType.Original:
                    foreach (var item in FileConvertTaskCollection)
                    {
                        // In Original mode each task goes back to its own source folder, so tasks
                        // from different folders end up in different places.
                        item.SaveFilePathWithOutName = item.SourceFilePathWithOutName;
                        item.SaveFilePath = FileNameCheckHelper.GetNewPathForDupes(item.SaveFilePathWithOutName + "/" + item.SourceFileNameWithoutExtension + "." + item.SaveFileExtension);
                        item.SaveFileName = System.IO.Path.GetFileName(item.SaveFilePath);
                    }
                    break;

                default:
                    // Any other path mode leaves every task's output path as it is.
                    break;
            }
        }


        #endregion
    }
}
