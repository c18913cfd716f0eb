/*
 * GlobalVm is the application-wide view model behind the main window. It switches the UI language
 * for the app and for page plugins, loads page plugins from DLLs and routes their keyboard
 * shortcuts to the active tab, and keeps the ribbon selection, the tab bar and the home-page flag
 * in step. It opens files: non-PDF files first go through a VIP check, and CAJ or OFD files are
 * converted to PDF behind a modal progress dialog. It also records recently opened files and
 * exposes commands for login, VIP, settings and window actions. The host is expected to call Init,
 * InitPlugs and LangInit so that messages, ribbon items, plugins and language resources exist
 * before files are opened.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using SoltaRel.Extensions.API;
using SoltaRel.Extensions.Controls;
using SoltaRel.Extensions.Core;
using SoltaRel.Extensions.Helpers;
using ABTestManager;
using SoltaRel.Extensions.Models;
using SoltaRel.Extensions.Plugs;
using SoltaRel.Extensions.Qiniu;
using SoltaRel.Extensions.View;
using SoltaRel.Extensions.ViewModels;
using LantanexUI;
using Microsoft.Extensions.Logging;
using Microsoft.Win32;
using TorlaVex.AppBase;
using TorlaVex.AccountPay;
using TorlaVex.AccountPay.View;
using GalaSoft.MvvmLight.Command;
using TorlaVex.Config;
using TorlaVex.AnalysisReport;
using SoltaRel.Extensions.Messages;
using TorlaVex.Tool.Enums;

namespace SoltaRel.ViewModels
{
    public class GlobalVm : UIVm
    {
        /// <summary>
        /// Lazily created shared instance returned by Default.
        /// </summary>
        private static GlobalVm _default;
        private readonly ILogger _logger;
        /// <summary>
        /// 默认语言
        /// </summary>
        public const string DefaultLanguage = "zh-CN";

        private string _currentLanguage;
        private RibbonItem _selectPage;
        public QiniuManage QiniuYunManage;

        /// <summary>
        /// Guards the first construction of _default in the Default getter.
        /// </summary>
        private static readonly object _lock = new object();


        public static GlobalVm Default
        {
            get
            {
                // Double-checked creation: the outer check skips the lock once the instance
                // exists, and the inner check stops two threads that both saw null from each
                // building one. The first access runs the constructor, which needs
                // AppRuntime.Default to be ready.
                if (_default == null)
                {
                    lock (_lock)
                    {
                        if (_default == null)
                        {
                            _default = new GlobalVm();
                        }
                    }
                }

                return _default;
            }
        }

        /// <summary>
        /// 启动参数
        /// </summary>
        public string[] Args { get; set; }
        public TabbarControlDataContext TabbarControlDataContext { get; } = new TabbarControlDataContext();


        /// <summary>
        /// 区域集合
        /// </summary>
        private ObservableCollection<RibbonItem> _pageCollection = new ObservableCollection<RibbonItem>();
        /// <summary>
        /// Maps a shortcut key such as "Control+S" to the plugins that declared it. In this class
        /// it is only written by ShortcutsRegister, and the key handler does not read it.
        /// </summary>
        private readonly Dictionary<string, List<IPagePlug>> _pagePlugShortcutsRegistDic = new Dictionary<string, List<IPagePlug>>();
        public GlobalVm()
        {
            // Installs TabCloseCheck as the gate the tab bar consults before closing a tab.
            _logger = AppRuntime.Default.CreateLogger<GlobalVm>();
            TabbarControlDataContext.CanCloseTabCheck = TabCloseCheck;
        }

        public string CurrentLanguage
        {
            get => _currentLanguage;
            set
            {
                // The language is only reapplied when the value actually changes, and app
                // resources load before plugin resources.
                if (this.SetValue(ref _currentLanguage, value))
                {
                    SetAppLang(_currentLanguage);
                    SetPlugLang(_currentLanguage);
                }
            }
        }
        /// <summary>
        /// 改变程序语言
        /// </summary>
        /// <param name="name"></param>
        private void SetAppLang(string name)
        {
            CUI.SetUILanguage(name);
            // Builds a pack URI from the culture name, for example "zh-CN" becomes
            // "/SoltaRel;component/Langs/zh-CN.xaml".
            CUI.SetAppLanguage($"/SoltaRel;component/Langs/{name}.xaml");
        }

        /// <summary>
        /// 改变插件语言
        /// </summary>
        /// <param name="name"></param>
        private void SetPlugLang(string name)
        {
            // Only plugins already registered with PlugMgr get resources, so this has an effect
            // only after InitPlugs.
            foreach (IPagePlug pagePlug in PlugMgr.Default.PagePlugs)
            {
                try
                {
                    ResourceDictionary resourceDictionary = pagePlug.GetLangRes(name);
                    if (resourceDictionary != null)
                    {
                        // Dictionaries merged later win WPF resource lookups, so the most recently
                        // applied language overrides keys from earlier ones.
                        Application.Current.Resources.MergedDictionaries.Add(resourceDictionary);
                    }
                }
                catch (Exception ex)
                {
                    // A failure is logged for that plugin and the loop moves on to the rest.
                    _logger.LogError(ex, "Change Language Error");
                }
            }
        }
        /// <summary>
        /// Ribbon区域集合
        /// </summary>
        public ObservableCollection<RibbonItem> PageCollection
        {
            get => _pageCollection;
            set
            {
                _pageCollection = value;
            }
        }

        /// <summary>
        /// 当前页面
        /// </summary>
        public RibbonItem SelectPage
        {
            get => _selectPage;
            set
            {
                SetValue(ref _selectPage, value);
                // Reads SelectPage.ToolType right after the assignment, so the value assigned must
                // not be null. Selecting the editor page for the first time opens the sample file
                // once and then sets IsInitReading.
                if (SelectPage.ToolType== MainToolType.卡莫PDF编辑)
                {
                    if (!IsInitReading)
                    {
                        OpenFile(AccountConfig.SampleFilePath);
                        IsInitReading = true;
                    }
                }
            }
        }

        /// <summary>
        /// Becomes true once the editor page has been populated, either with the sample file or by
        /// OpenFile forcing the editor page.
        /// </summary>
        private bool _isInitReading = false;

        /// <summary>
        /// 编辑页面是否初始化过
        /// </summary>
        public bool IsInitReading
        {
            get => _isInitReading;
            set
            {
               _isInitReading = value;
            }
        }

        /// <summary>
        /// The help file name is a language resource, so the file that is opened depends on the
        /// current language.
        /// </summary>
        public string GetHelpDocumentName => CUI.GetLang("L_Help_Document_FileName");
        public void LoadHelpDocument()
        {

            // When called from a worker thread, the call is re-run synchronously on the UI
            // dispatcher, because it may open a file and show UI.
            if (!Application.Current.Dispatcher.CheckAccess())
            {
                Application.Current.Dispatcher.Invoke(LoadHelpDocument);
                return;
            }

            // Runs only until the "HasLaunched" key exists in the local store. The key is written
            // below whether or not the help file was found, so later starts skip this step.
            bool hasStartup = AppManager.Current.DataManager.LocalStore.Has("HasLaunched");
            if (hasStartup) return;
         
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, GetHelpDocumentName);
            if (File.Exists(path))
            {
                OpenFile(path);
            }
            AppManager.Current.DataManager.LocalStore.Set("HasLaunched", "True");

            // Also clears the FirstStartup setting and tries to persist the settings.
            AppRuntime.Default.Settings.FirstStartup = false;
            AppRuntime.Default.Settings.TrySave();
        }
        /// <summary>
        /// 准备语言
        /// </summary>
        public void LangInit()
        {
            // Default language first, then the thread's UI culture. zh-CN resources are merged
            // before the culture's own, so they serve as a fallback. If the culture is also zh-CN,
            // the second assignment is unchanged and does nothing.
            CurrentLanguage = DefaultLanguage;
            CurrentLanguage = System.Threading.Thread.CurrentThread.CurrentUICulture.Name;
        }

        public void Init()
        {
            // OpenFileMessage senders reach OpenFileMessageHandler from here on.
            Messenger.Default.Register<OpenFileMessage>(OpenFileMessageHandler);

            // The home page is shown when no tab is open when Init runs.
            ShowHomePage = TabbarControlDataContext.TabItems.Count == 0;
            TabbarControlDataContext.TabItems.CollectionChanged += TabItems_CollectionChanged;
            // Order matters: index 0 is the home page, index 1 is the editor page and index 2 is
            // the converter. OpenFile selects PageCollection[1] to show the editor.
            PageCollection.Add(new RibbonItem() { Header = CUI.GetLang("L_Label_HomeButtonText"), ToolType= MainToolType.主页 });
            PageCollection.Add(new RibbonItem() { Header = CUI.GetLang("L_Label_ReadingEditor"), ToolType= MainToolType.卡莫PDF编辑});
            PageCollection.Add(new RibbonItem() { Header = CUI.GetLang("L_Label_Converter"), ToolType = MainToolType.文件转换 });

            // Selects the home item, whose ToolType does not trigger the sample-file load in the
            // SelectPage setter.
            SelectPage = PageCollection.FirstOrDefault();
        }

        private void TabItems_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Closing the last tab brings back the home page. Opening tabs does not clear the flag
            // here, because OpenFile does that.
            if (TabbarControlDataContext.TabItems.Count == 0)
            {
                ShowHomePage = true;
            }

            // Working size is recalculated only when items were removed. Opening a tab updates it
            // through OnTabPageOpened.
            if (e.OldItems?.Count > 0)
            {
                AppRuntime.Default.SetWorkingSizeByTabCount(TabbarControlDataContext.TabItems.Count);
            }
        }

        /// <summary>
        /// 待打开文档消息处理
        /// </summary>
        /// <param name="recipient"></param>
        /// <param name="message"></param>
        private void OpenFileMessageHandler(object recipient, OpenFileMessage message)
        {
            // A null message or a blank file name opens the file picker. Otherwise the given path
            // is opened directly.
            if (string.IsNullOrWhiteSpace(message?.FileName))
            {
                OpenFile();
            }
            else
            {
                OpenFile(message.FileName);
            }
        }
     
        public void InitPlugs()
        {
            // Clears the registry first, so calling InitPlugs again reloads plugins rather than
            // adding duplicates.
            PlugMgr.Default.Clear();

            // A plugin is registered before its Init runs, so a plugin whose Init throws stays
            // registered but may be missing shortcuts.
            if (TryLoadPlugFile("PdfTabPlug.dll", "PdfTabPlug.PdfEditorPagePlug", out IPagePlug pagePlug))
            {
                PlugMgr.Default.Register(pagePlug);
                TryInitPagePlug(pagePlug);
            }

            // The image plugin is loaded only when the host environment is Development.
            if (AppRuntime.Default.Host.Env.IsDevelopment)
            {
                if (TryLoadPlugFile("ImageTabPlug.dll", "ImageTabPlug.ImageEditorPagePlug", out pagePlug))
                {
                    PlugMgr.Default.Register(pagePlug);
                    TryInitPagePlug(pagePlug);
                }
            }

            // Applies the default language first and then the current one, so plugin keys missing
            // from the current language fall back to zh-CN entries.
            SetPlugLang(DefaultLanguage);
            SetPlugLang(CurrentLanguage);
        }

        /// <summary>
        /// 加载插件文件
        /// </summary>
        /// <param name="dllName">.net dll</param>
        /// <param name="typeName">dll中的具体类型，包含命名空间</param>
        /// <returns></returns>
        private IPagePlug LoadPlugFile(string dllName, string typeName)
        {
            // Assembly.LoadFile needs an absolute path, so the DLL is resolved next to the
            // application's base directory.
            string assPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, dllName);
            Assembly assembly = Assembly.LoadFile(assPath);
            // CreateInstance returns null when the type name is not found, and the as-cast gives
            // null when the type is not an IPagePlug. Either way the caller treats it as not
            // loaded.
            return assembly?.CreateInstance(typeName) as IPagePlug;
        }

        private bool TryLoadPlugFile(string dllName, string typeName, out IPagePlug pagePlug)
        {
            // Any exception from loading, for example a missing DLL, and a null instance are both
            // reported as false.
            pagePlug = null;
            try
            {
                pagePlug = LoadPlugFile(dllName, typeName);
                return pagePlug != null;
            }
            catch
            {
                return false;
            }
        }

        
        /// <summary>
        /// 快捷键注册
        /// </summary>
        /// <param name="pagePlug"></param>
        /// <param name="shortcutsKeyInfo"></param>
        private void ShortcutsRegister(IPagePlug pagePlug, ShortcutsKeyInfo shortcutsKeyInfo)
        {
            // The key combines the modifiers and the key, for example "Control+S", so each
            // combination has one list entry.
            string shortcutsKeyInfoDicKey = $"{shortcutsKeyInfo.ModifierKeys}+{shortcutsKeyInfo.Key}";
            List<IPagePlug> keyList;
            // When the combination has been seen before, the existing hotkey is unregistered first
            // so that the Register call below leaves one registration per combination.
            if (_pagePlugShortcutsRegistDic.ContainsKey(shortcutsKeyInfoDicKey))
            {
                keyList = _pagePlugShortcutsRegistDic[shortcutsKeyInfoDicKey];
                _ = KeyHelper.Default.Unregister(shortcutsKeyInfo.Key, shortcutsKeyInfo.ModifierKeys);
            }
            else
            {
                keyList = new List<IPagePlug>();
                _pagePlugShortcutsRegistDic[shortcutsKeyInfoDicKey] = keyList;
            }

            // A plugin declaring the same combination twice is listed only once.
            if (!keyList.Contains(pagePlug))
            {
                keyList.Add(pagePlug);
            }

            // Every combination goes to the same handler, which dispatches to whatever tab is
            // active rather than to a particular plugin.
            KeyHelper.Default.Register(this.ShortcutsKeyDownHandler, shortcutsKeyInfo.Key, shortcutsKeyInfo.ModifierKeys);
        }

        private void TryInitPagePlug(IPagePlug pagePlug)
        {
            try
            {
                // Shortcuts are registered only after Init succeeds. Any exception ends the loop
                // silently, and combinations after the failing one are not registered.
                pagePlug.Init();
                if (pagePlug.ShortcutsKeyInfos?.Length > 0)
                {
                    foreach (var key in pagePlug.ShortcutsKeyInfos)
                    {
                        ShortcutsRegister(pagePlug, key);
                    }
                }
            }
            catch
            {

            }
        }


        /// <summary>
        /// 键盘快捷键命令分发处理
        /// </summary>
        /// <param name="e"></param>
        private void ShortcutsKeyDownHandler(ShortcutsKeyDownArgs e)
        {
            // Shortcuts are ignored while the home page is shown, when no tab is selected, when
            // the tab has no view model or plugin, or while the page is still loading.
            if (ShowHomePage)
            {
                return;
            }

            var tabPage = TabbarControlDataContext.TabItems.SelectedItem?.Page;
            if (tabPage == null)
            {
                return;
            }

            var tabPageVm = tabPage.PageVm;
            if (tabPageVm == null || tabPageVm.PagePlug == null)
            {
                return;
            }

            if (tabPageVm.IsLoading)
            {
                return;
            }

            tabPageVm.OnShortcutsKeyDown(e);

        }

        private bool TabCloseCheck(TabbarItem item)
        {
            // Returns whether the tab may close. A null item is never closed.
            if (item == null)
            {
                return false;
            }

            // Only pages reporting unsaved changes ask for confirmation. The tab closes only when
            // the user answers OK.
            if (item.Page.PageVm?.HasContentChanged == true)
            {
                var result = CUI.ShowConfirmationMessageBox(CUI.GetLang("L_Q_DocumentUnsaved"));
                if (result == CUIMessageBoxResult.OK)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            return true;
        }

        private bool _showHomePage;
        /// <summary>
        /// 显示主页
        /// </summary>
        public bool ShowHomePage
        {
            get { return _showHomePage; }
            set
            {
                SetValue(ref _showHomePage, value);
            }
        }

        public ICommand OpenVipViewCommand => EnsureCommand(OpenVipView);
        /// <summary>
        /// 打开VIP开通界面
        /// </summary>
        private  void OpenVipView()
        {
            // Passes fixed labels and the "Main" source, which identify where the VIP view was
            // opened from.
            PayHelper.Instance.ShowVipView("点击VIP", "直接点击VIP页面付费", "Main");
        }

        /// <summary>
        /// 登录命令
        /// </summary>
        public ICommand LoginCommand => EnsureCommand(LoginIn);


        /// <summary>
        /// 点击登录按钮
        /// </summary>
        private async void LoginIn()
        {
            // Logged-in users get their account view. Others start the login flow, which is
            // awaited inside this async void method.
            if (AppManager.Current.Account.IsLogin)
            {
                AccountHelper.Instance.ShowUserInfoView("Main");
            }
            else
            {
                await AppManager.Current.Account.LoginAsync();
            }
        }


        public ICommand OpenFileCommand => EnsureCommand(new Action(OpenFile));
        /// <summary>
        /// 拖拽文件
        /// </summary>
        public ICommand DragCommand => EnsureCommand<DragEventArgs>(Drag);

        private void Drag(DragEventArgs e)
        {
            try
            {
              
                string path = string.Empty;
                // Only file-drop data is accepted. Each dropped path is passed to OpenFile in
                // turn, and any other data is refused with DragDropEffects.None.
                if (e.Data.GetData(DataFormats.FileDrop) is string[] filePaths)
                {
                    e.Effects = DragDropEffects.Link;

                    foreach (var filePath in filePaths)
                    {
                        OpenFile(filePath);
                    }
                }
                else
                {
                    e.Effects = DragDropEffects.None;
                }
            }
            catch (COMException)
            {
            }

            // Handled is set even after a COMException from reading the drag data, so the event
            // does not travel further.
            e.Handled = true;
        }

        public void OpenPage(IPagePlug pagePlug, string[] args, bool insert0)
        {
            // The page ID comes from the plugin and its args, so opening the same file again
            // reuses the existing tab instead of creating a second one.
            if (pagePlug == null)
            {
                throw new ArgumentNullException(nameof(pagePlug));
            }

            TabbarControlDataContext tabbarVmCtx = TabbarControlDataContext;
            string id = pagePlug.CreatePageID(args);
            if (tabbarVmCtx.TabIsOpened(id))
            {
                // For an already open tab the opened steps (recent file, working size) run at
                // once, since no load will complete.
                TabbarItem item = tabbarVmCtx.SelectTab(id);
                OnTabPageOpened(item.Page.PageVm);
            }
            else
            {
                // The new page gets its args and plugin before the tab is shown, because the
                // opened steps and the shortcut handler read them.
                TabPage tabPage = pagePlug.LoadPage(args);
                tabPage.PageVm.Args = args;
                tabPage.PageVm.PagePlug = pagePlug;
                string imagePath = pagePlug.GetIconPath(args);
                tabbarVmCtx.OpenNewTab(tabPage, id, imagePath, true,insert0,true);
                try
                {
                    // LoadCompleted is subscribed before Load so that a load finishing
                    // synchronously is not missed. Exceptions from Load are swallowed and the tab
                    // stays open.
                    tabPage.PageVm.LoadCompleted += PageVm_LoadCompleted;
                    tabPage.PageVm.Load();
                }
                catch
                {
                }
            }
        }

        private void OnTabPageOpened(TabPageVm vm)
        {
            // Outside private mode the open is reported and saved to the recent list. In private
            // mode only the working size is updated.
            if (InPrivate == false)
            {
                AnalysisReportHelper.ReportMainWinodw_ButtonClick("主界面-无痕模式", "");

                TrySaveRecentItemFromPageVm(vm);
            }
            AppRuntime.Default.SetWorkingSizeByTabCount(TabbarControlDataContext.TabItems.Count);
        }

        private void PageVm_LoadCompleted(object sender, EventArgs e)
        {
            if (sender is TabPageVm pageVm)
            {
                // Unsubscribes so the handler runs once per page view model.
                pageVm.LoadCompleted -= PageVm_LoadCompleted;
                // Pages without args have no file name to record, so the opened steps are skipped
                // for them.
                if (pageVm.Args == null || pageVm.Args.Length == 0)
                {
                    return;
                }
                OnTabPageOpened(pageVm);
            }
        }

        /// <summary>
        /// 主要是处理caj文件
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        private async Task<(bool Success, ConvertInfoModel convertInfo, string Message, bool IsWebApi)> ProcessCajFileAsync(string path)
        {
            try
            {
                //先走客户端打开

                if (CajConvertHelper.CajConvert(path, out ConvertInfoModel convertInfo))
                {
                    // The local converter is tried first. On success the result carries the
                    // converted file's SavePath, and the IsWebApi flag is false.
                    path = convertInfo.SavePath;
                    SettingConfig.OpenCajTimes = 1;
                    return (true, convertInfo, null, false);
                }

                // The web API fallback is used only for a non-zero package channel in AB group
                // "b". In every other case a failed local conversion returns Success false with no
                // message.
                if (AccountConfig.PackageChannel != 0)
                {
                    if (ABTestAccountHelper.ABUseCajWebApi.Equals("b"))
                    {
                        Tuple<bool, ConvertInfoModel, string> result =
                            await Caj2PdfWebApi.OpenFileCaj2PdfApi(path);
                        if (result.Item1)
                        {
                            SettingConfig.OpenCajTimes = 1;
                            path = result.Item2.SavePath;
                            return (true, result.Item2, null, true);
                        }

                        // A failed web call returns its message so that OpenFile can show it to
                        // the user.
                        return (false, null, result.Item3, true);
                    }
                }

                return (false, null, null, false);
            }
            catch (Exception ex)
            {
                // Any exception becomes a failure carrying the exception message, with IsWebApi
                // false.
                return (false, null, ex.Message, false);
            }
        }

        private Task<(bool Success, ConvertInfoModel convertInfo, string Message, bool IsWebApi)> ProcessOfdFileAsync(string path)
        {
            // Runs the OFD converter on the thread pool. Its result counts as success when the
            // converter reports true or when the output file exists at SavePath anyway.
            return Task.Run(() =>
            {
                try
                {
                    bool isSuccessHandle;
                    isSuccessHandle = File2PDFConvertAPI.OFD2PDF(path, out var convertInfo);
                    if (File.Exists(convertInfo.SavePath))
                    {
                        isSuccessHandle = true;
                    }

                    return (isSuccessHandle, convertInfo, "", false);
                }
                catch (Exception)
                {
                    // Any exception, including one thrown while reading convertInfo, yields a
                    // failed result with no ConvertInfoModel.
                    return (false, (ConvertInfoModel)null, "", false);
                }
            });
        }

        public async void OpenFile(string path)
        {
            // The extension is lower-cased, so for example "A.CAJ" gives ".caj" and matches the
            // checks below.
            string fileExtension = Path.GetExtension(path).ToLower();
            // Any non-PDF file requires VIP unless it is the sample file. A non-VIP user gets the
            // VIP view and the file is not opened.
            if (!fileExtension.Equals(".pdf"))
            {
                if (!AccountConfig.SampleFilePath.Equals(path))
                {
                    if (AppManager.Current.Account.User.IsVip == false)
                    {
                        PayHelper.Instance.ShowVipView("预览" + fileExtension, "预览文件", "Main");
                        return;
                    }
                }
            }

            // The existence check runs after the VIP check, so a missing non-PDF file still shows
            // the VIP view first to non-VIP users.
            if (!File.Exists(path))
            {
                AnalysisReportHelper.Report_OpenFile(fileExtension, "失败", "应用内打开", "文件不存在");
                CUI.ShowErrorMessageBox(CUI.GetLang("L_Msg_FileNotFound"));
                return;
            }

            // These two flags and path are captured by the lambdas below, which set them on other
            // threads. The code after ShowDialog reads them once the dialog has closed.
            bool isCajOrOfdHandleSucceed = true;
            bool isCancelOpenFile = false;

            try
            {

                // Conversion branch: the CAJ and OFD checks use Contains on the extension, and
                // both convert to PDF behind a modal progress dialog.
                if (fileExtension.Contains("caj") || fileExtension.Contains("ofd"))
                {
                    CancellationTokenSource cts = new CancellationTokenSource(); // 用于控制任务取消

                    OpenProgressView openProgressView = new OpenProgressView();
                    openProgressView.Owner = Application.Current.MainWindow;
                    OpenProgressViewModel viewmodel = new OpenProgressViewModel();
                    viewmodel.CurrentFileName = Path.GetFileName(path);
                    // Cancel marks the open as cancelled and closes the dialog. This ends
                    // ShowDialog, and the method then returns at the isCancelOpenFile check.
                    viewmodel.CancelCommand = new RelayCommand(() => {
 
                        cts.Cancel(); // 触发取消
                        isCancelOpenFile = true;

                        Application.Current.Dispatcher.Invoke(()=>{
                            openProgressView.Close();
                        });
                    });
                    openProgressView.DataContext = viewmodel;

                    try
                    {
                        // Conversion starts only once the dialog has loaded, so the dialog is on
                        // screen while the worker task runs.
                        openProgressView.Loaded += async (sender, e) =>
                        {

                            await Task.Run(async () =>
                            {
                                // Conversion runs inside Task.Run, which is why each Close below
                                // is marshalled to the UI dispatcher.
                                viewmodel.Set_PvcValue();

                                (bool Success, ConvertInfoModel convertInfo, string Message, bool IsWebApi) result = (false, null, null, false);
                                if (fileExtension.Contains("caj"))
                                {
                                    result = await ProcessCajFileAsync(path);

                                    AnalysisReportHelper.Report_Caj2PdfUsage(result.IsWebApi, "打开文件");

                                    // On success path is replaced with the converted PDF, and the
                                    // code after ShowDialog opens that file instead of the
                                    // original.
                                    if (result.Success)
                                    {
                                        path = result.convertInfo.SavePath;
                                        SettingConfig.OpenCajTimes = 1;
                                    }
                                    else
                                    {
                                        // On failure the flag is cleared, the failure is reported
                                        // and a warning is shown: the web API message when the web
                                        // API was used, otherwise the not-supported text. The
                                        // dialog is then closed.
                                        isCajOrOfdHandleSucceed = false;
                                        AnalysisReportHelper.Report_OpenFile(fileExtension, "失败", "应用内打开", "转换失败");
                                        if (result.IsWebApi) {
                                            AnalysisReportHelper.Report_OpenFile(
                                                fileExtension, "失败", "应用内打开", "WebApi转换失败");
                                            CUI.ShowWarningMessageBox(result.Message);
                                        }
                                        else
                                        {
                                            CUI.ShowWarningMessageBox(CUI.GetLang("L_Msg_NotSupportedFileType"));
                                        }

                                        Application.Current.Dispatcher.Invoke(() =>
                                        {
                                            openProgressView.Close();
                                        });
                                        return;
                                    }
                                }
                                else if (fileExtension.Contains("ofd"))
                                {
                                    result = await ProcessOfdFileAsync(path);
                                    if (result.Success)
                                    {
                                        path = result.convertInfo.SavePath;
                                        SettingConfig.OpenOfdTimes = 1;
                                    }
                                    else
                                    {
                                        isCajOrOfdHandleSucceed = false;
                                        AnalysisReportHelper.Report_OpenFile(fileExtension, "失败", "应用内打开", "转换失败");
                                        Application.Current.Dispatcher.Invoke(() =>
                                        {
                                            openProgressView.Close();
                                        }); 
                                        return;
                                    }
                                }

                                // On success the progress view is put into its complete state
                                // before the dialog closes, which lets ShowDialog return and the
                                // method continue.
                                viewmodel.Set_PvcCompleteState();

                                // 通过 Dispatcher 确保线程安全
                                Application.Current.Dispatcher.Invoke(() => {
                                    openProgressView.Close();
                                });


                                return;

                            }, cts.Token);

                        };


                        // ShowDialog blocks here until one of the Close calls runs: on success, on
                        // failure or on cancel.
                        openProgressView.ShowDialog();

                    }
                    catch (Exception ex)
                    {
                        CUI.ShowWarningMessageBox(ex.Message);
                        return;
                    }
                    finally
                    {
                        //可能用户取消了，也得强行关闭
                        Application.Current.Dispatcher.Invoke(() => {
                            // The finally block closes the dialog again on every exit path,
                            // including cancellation and exceptions.
                            openProgressView.Close();
                        });
                    }
                }

                // Cancellation is checked before the failure flag, so a cancelled open shows no
                // failure warning.
                if (isCancelOpenFile)
                {
                    return;
                }

                if (isCajOrOfdHandleSucceed == false)
                {
                    CUI.ShowWarningMessageBox("文件处理失败");
                    return;
                }

                // The plugin is chosen from the path, which after a conversion is the produced
                // PDF.
                IPagePlug pagePlug = PlugMgr.Default.GetPagePlugByFileName(path);
                if (pagePlug == null)
                {
                    AnalysisReportHelper.Report_OpenFile(fileExtension, "失败", "应用内打开", "打开Pdf失败");
                    CUI.ShowWarningMessageBox(CUI.GetLang("L_Msg_NotSupportedFileType"));
                    return;
                }
                // The instruction file and one fixed file name get a separate report or none.
                // Every other file is reported as a successful open.
                if (path.Contains("CAJ阅读编辑器使用说明.pdf"))
                {
                    AnalysisReportHelper.Report_OpenInstructionFile();
                }
                else if(!path.Contains("F9E3C522-8B3B-CD4D-4A16-618812E54905.pdf"))
                {
                    AnalysisReportHelper.Report_OpenFile(fileExtension,"成功","应用内打开");
                }
                // The path is the only argument, so TrySaveRecentItemFromPageVm can read it as
                // Args[0].
                string[] args = { path };
                OpenPage(pagePlug, args, false);
                ShowHomePage = false;
                // IsInitReading is set before switching to PageCollection[1], so the SelectPage
                // setter does not also load the sample file.
                if (!(SelectPage.ToolType == MainToolType.卡莫PDF编辑))
                {
                   //强制进入PDF编辑页面
                    IsInitReading = true;
                    SelectPage = PageCollection[1];
                }

                // Converted formats in AB group "b" of the named experiment get a trial for
                // non-VIP users.
                if (fileExtension.Contains("caj") || fileExtension.Contains("ofd"))
                {
                    if (AppManager.Current.ABTest.IsRole("FunctionalExperiment20250822", "b"))
                    {

                        if (AppManager.Current.Account.User.IsVip == false)
                        {
                            // After a 10-second delay the VIP view is shown. If the user is still
                            // not VIP afterwards, the selected tab is closed and the path is sent
                            // as a string message.
                            await Task.Delay(10000);
                            PayHelper.Instance.ShowVipView("实验","试用10秒实验", "Main");

                            if (AppManager.Current.Account.User.IsVip == false)
                            {
                                TabbarControlDataContext.CloseTabCommand.Execute(TabbarControlDataContext.TabItems
                                    .SelectedItem);
                                Messenger.Default.Send<string>(path);
                            }
                            
                        }
                    }
                    
                }
            }
            catch (Exception ex)
            {
                // Any other exception is reported with its message and shown as an open error.
                AnalysisReportHelper.Report_OpenFile(fileExtension, "失败", "应用内打开", "异常", ex.Message);
                CUI.ShowErrorMessageBox(CUI.GetLang("L_Msg_OpenFileError", ex.Message));
            }
        }

        /// <summary>
        /// 选择并打开文件
        /// </summary>
        public void OpenFile()
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            try
            {
                // The filter comes from the registered plugins, so only formats they declare
                // appear in the dialog. Exceptions are only reported.
                openFileDialog.Filter = PlugMgr.Default.GetFileFilter(true);
                if (openFileDialog.ShowDialog() == true)
                {
                    OpenFile(openFileDialog.FileName);
                }
            }
            catch (Exception ex)
            {
                AnalysisReportHelper.Report_Exception(ex, "");
            }
        }

        /// <summary>
        /// 预览图更新时,记录最近查看文件
        /// </summary>
        /// <param name="vm"></param>
        public void TrySaveRecentItemFromPageVm(TabPageVm vm)
        {
            try
            {
                // Uses the first arg as the file name together with the page's preview image. Any
                // failure, such as missing args, is silently ignored.
                var image = vm.GetPreviewImage();
                TrySaveRecentItem(vm.Args[0], image);
            }
            catch
            {
            }
        }

        private void TrySaveRecentItem(string fileName, BitmapSource image)
        {
            try
            {
                // After adding the item, ReloadRecentItemsMessage is sent so that recent-file
                // views refresh.
                FileHistoryHelper.RecentFiles.AddItem(fileName, image);
                Messenger.Default.Send(new ReloadRecentItemsMessage());
            }
            catch
            {
            }
        }

        /// <summary>
        /// 无痕模式
        /// </summary>
        private bool _inPrivate = false;
        public bool InPrivate
        {
            get => _inPrivate;
            // The change callback runs only when SetValue is given a new value, and it reports the
            // new on/off state.
            set => SetValue(ref _inPrivate, value, OnInPrivateChanged);
        }
        private void OnInPrivateChanged(bool newValue, bool oldValue)
        {
            AnalysisReportHelper.ReportMainWinodw_ButtonClick("主界面-无痕模式", newValue ? "开启" : "关闭");
        }

        /// <summary>
        /// 关闭程序
        /// </summary>
        public void CloseApp()
        {
            // Closing the main window goes through the window's normal closing handling.
            Application.Current.MainWindow.Close();
        }

        /// <summary>
        /// 关闭程序命令
        /// </summary>
        public ICommand CloseAppCommand => EnsureCommand(CloseApp);

        /// <summary>
        /// 打开设置界面命令
        /// </summary>
        public ICommand OpenSettingCommand => EnsureCommand(OpenSetting);

        /// <summary>
        /// 打开设置界面
        /// </summary>
        public void OpenSetting()
        {
            // Settings are opened by a message, so whichever receiver has registered for
            // OpenSettingWindowMessage creates the window.
            Messenger.Default.Send(new OpenSettingWindowMessage());
        }

        public ICommand OpenCustomCommand => EnsureCommand(OpenCustom);

        public Action OpenCustomEvent;
        /// <summary>
        /// 打开付费项界面
        /// </summary>
        private void OpenCustom()
        {
            // Does nothing when no handler has been assigned to OpenCustomEvent.
            OpenCustomEvent?.Invoke();
        }


        /// <summary>
        /// 打开举报界面命令
        /// </summary>
        public ICommand OpenComplainCommand => EnsureCommand(OpenComplain);

        /// <summary>
        /// 打开举报界面
        /// </summary>
        private void OpenComplain()
        {
            // The window is modal, centred on the main window and kept out of the taskbar.
            ComplainWindow w = new TorlaVex.AccountPay.View.ComplainWindow()
            {
                ShowInTaskbar = false,
                Owner = Application.Current.MainWindow,
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            };
            w.ShowDialog();
        }
    }
}
