/*
 * Backs the start page: it keeps sidebar groups of recent and favorite files, fills them from the
 * FileHistoryHelper stores on background tasks, and publishes the results as FileItems and
 * FavoriteFileItems. The recent list gets an open-file tile in front of it. Load must run first,
 * because it creates FileGroups and sets SelectedGroup, and most commands act on that group.
 * Delete, favorite and clear change the persistent store and the bound collections together, so
 * the two stay in step. Search filters the selected group's Items into a new collection, and
 * clearing the search reloads every group. The constructor also builds the conversion menus and
 * subscribes to two messenger messages that reload or delete items.
 */
using Microsoft.Extensions.Logging;
using TorlaVex.AnalysisReport;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using SoltaRel.Extensions.Core;
using SoltaRel.Extensions.Enums;
using SoltaRel.Extensions.Helpers;
using SoltaRel.Extensions.Messages;
using SoltaRel.Extensions.Models;
using LantanexUI;
using TorlaVex.Tool.Enums;
using ScreenshotTranslation.View;
using ScreenshotTranslation.Manager.Define;
using ScreenshotTranslation.Manager;
using SoltaRel.Extensions.Controls;

namespace SoltaRel.ViewModels
{
    /// <summary>
    /// Each group's Items collection is the source that both display and search read from.
    /// FileItems and FavoriteFileItems are what the recent and favorites views bind to.
    /// </summary>
    public class StartPageVm : UIVm
    {
        /// <summary>
        /// Used only to log failures inside LoadItems' background task.
        /// </summary>
        private readonly ILogger _logger;

        #region Property

        /// <summary>
        /// Filled only by Load. The constructor registers it for collection synchronization, with
        /// this instance as the lock.
        /// </summary>
        public ObservableCollection<FilePreviewGroup> FileGroups { get; } = new ObservableCollection<FilePreviewGroup>();

        private FilePreviewGroup _selectedGroup;
        /// <summary>
        /// The group that delete, clear, search and message-driven deletion act on. Load sets it to
        /// the first group, which is the recent items group.
        /// </summary>
        public FilePreviewGroup SelectedGroup
        {
            get { return _selectedGroup; }
            set => SetValue(ref _selectedGroup, value);
        }

        private ObservableCollection<object> _fileItems;
        /// <summary>
        /// Typed as object so the list can hold a StartPageOpenModel tile at index 0 and
        /// FilePreviewItem entries after it. LoadItems and Search replace the whole collection,
        /// while DeleteItem and RemoveSelectedGroupAllItems remove entries in place.
        /// </summary>
        public ObservableCollection<object> FileItems
        {
            get { return _fileItems; }
            set => SetValue(ref _fileItems, value);
        }

        /// <summary>
        /// Starts as an empty collection. LoadItems and Search replace it, and FavoriteItem,
        /// DeleteItem and clear-all change it in place.
        /// </summary>
        private ObservableCollection<FilePreviewItem> _favoriteFileItems = new ObservableCollection<FilePreviewItem>();
        public ObservableCollection<FilePreviewItem> FavoriteFileItems
        {
            get { return _favoriteFileItems; }
            set => SetValue(ref _favoriteFileItems, value);
        }

        /// <summary>
        /// 格式转换菜单
        /// </summary>
        public ObservableCollection<ConvertMenuModel> Menus { get; set; } = new ObservableCollection<ConvertMenuModel>();

        /// <summary>
        /// Starts as an empty model rather than null.
        /// </summary>
        private ConvertMenuItemModel _selectedMenuItem = new ConvertMenuItemModel();

        public ConvertMenuItemModel SelectedMenuItem
        {
            get => _selectedMenuItem;
            // The result of SetValue is not checked, so every assignment, even of the same item,
            // switches the global page. If no page has the PdfConvert tool type, FirstOrDefault
            // returns null and the page becomes null.
            set
            {
                SetValue(ref _selectedMenuItem, value);

                GlobalVm.Default.SelectPage = GlobalVm.Default.PageCollection.FirstOrDefault(x => x.ToolType == MainToolType.PdfConvert);
            }
        }

        private string _searchText;

        public string SearchText
        {
            get => _searchText;
            // Only clearing the text (null or empty) searches right away, which reloads all
            // groups. Non-empty text filters only when SearchCommand runs.
            set
            {
                SetValue(ref _searchText, value);
                if (string.IsNullOrEmpty(SearchText))
                {
                    Search();
                }
            }
        }
        #endregion

        #region Commands

        public ICommand UploadGroupCommand { get; }
        public ICommand RemoveSelectedGroupAllItemsCommand { get; }
        public ICommand OpenFileCommand { get; }
        public ICommand DeleteItemCommand { get; }
        public ICommand FavoriteItemCommand { get; }
        public ICommand SearchCommand { get; }
        public ICommand RemoveSearchTextCommand { get; }
        public ICommand OpenOcrWindowCommand { get; }
        public ICommand FullTextTranslationCommand { get; }
        #endregion

        /// <summary>
        /// Cancelled only in the finalizer.
        /// </summary>
        readonly CancellationTokenSource _cts = new CancellationTokenSource();

        public StartPageVm()
        {
            _logger = AppRuntime.Default.CreateLogger<StartPageVm>();

            // Lets WPF bindings read FileGroups when it changes off the UI thread, using this view
            // model as the lock.
            BindingOperations.EnableCollectionSynchronization(FileGroups, this);

            UploadGroupCommand = new UICommand<FilePreviewGroup>(UploadGroup);
            RemoveSelectedGroupAllItemsCommand = new UICommand(RemoveSelectedGroupAllItems);
            OpenFileCommand = new UICommand<FilePreviewItem>(OpenFile);
            DeleteItemCommand = new UICommand<FilePreviewItem>(DeleteItem);
            FavoriteItemCommand = new UICommand<FilePreviewItem>(FavoriteItem);
            SearchCommand = new UICommand(Search);
            RemoveSearchTextCommand = new UICommand(RemoveSearchText);

            OpenOcrWindowCommand = new UICommand<IdentifyType>(OpenOcrWindow);
            FullTextTranslationCommand = new UICommand(FullTextTranslation);

            // Replaces the initial Menus with three categories: CAJ to other formats, PDF to other
            // formats, and other formats to PDF. Each entry pairs a ConvertType with a localized
            // label and two image paths, one for the normal state and one for the checked state.
            Menus = new ObservableCollection<ConvertMenuModel>
            {
                new ConvertMenuModel
                {
                    // Localization keys are resolved once, here, when the view model is
                    // constructed.
                    Header = CUI.GetLang("Conveter_CAJ2File"),
                    HeaderImgPath = "pack://application:,,,/SoltaRel.Extensions;component/Resources/Converter/ic_caj_other@2x.png",
                    MenuItems = new ObservableCollection<ConvertMenuItemModel>
                    {
                        new ConvertMenuItemModel
                        {
                            ConvertType = ConvertType.CAJTOPDF,
                            ConvertTypeDesc = CUI.GetLang("Conveter_CAJToPDF"),
                            ImagePath = "pack://application:,,,/SoltaRel.Extensions;component/Resources/Converter/ic_caj_pdf@2x.png",
                            CheckIImagePath = "pack://application:,,,/SoltaRel.Extensions;component/Resources/Converter/ic_caj_pdf_xz@2x.png"
                        },
                        new ConvertMenuItemModel
                        {
                            ConvertType = ConvertType.CAJTOPPT,
                            ConvertTypeDesc = CUI.GetLang("Conveter_CAJToPPT"),
                            ImagePath = "pack://application:,,,/SoltaRel.Extensions;component/Resources/Converter/ic_caj_ppt@2x.png",
                            CheckIImagePath = "pack://application:,,,/SoltaRel.Extensions;component/Resources/Converter/ic_caj_ppt_xz@2x.png"
                        },
                        new ConvertMenuItemModel
                        {
                            ConvertType = ConvertType.CAJTOWord,
                            ConvertTypeDesc = CUI.GetLang("Conveter_CAJToWord"),
                            ImagePath = "pack://application:,,,/SoltaRel.Extensions;component/Resources/Converter/ic_caj_word@2x.png",
                            CheckIImagePath = "pack://application:,,,/SoltaRel.Extensions;component/Resources/Converter/ic_caj_word_xz@2x.png"
                        },
                        new ConvertMenuItemModel
                        {
                            ConvertType = ConvertType.CAJTOEXCEL,
                            ConvertTypeDesc = CUI.GetLang("Conveter_CAJToExecl"),
                            ImagePath = "pack://application:,,,/SoltaRel.Extensions;component/Resources/Converter/ic_caj_excel@2x.png",
                            CheckIImagePath = "pack://application:,,,/SoltaRel.Extensions;component/Resources/Converter/ic_caj_excel_xz@2x.png"
                        },
                        new ConvertMenuItemModel
                        {
                            ConvertType = ConvertType.CAJTOIMG,
                            ConvertTypeDesc = CUI.GetLang("Conveter_CAJToImage"),
                            ImagePath = "pack://application:,,,/SoltaRel.Extensions;component/Resources/Converter/ic_caj_img@2x.png",
                            CheckIImagePath = "pack://application:,,,/SoltaRel.Extensions;component/Resources/Converter/ic_caj_img_xz@2x.png"
                        },
                    }
                },
                new ConvertMenuModel
                {
                    Header = CUI.GetLang("Conveter_PdfToFile"),
                    HeaderImgPath = "pack://application:,,,/SoltaRel.Extensions;component/Resources/Converter/ic_pdf_other@2x.png",
                    MenuItems = new ObservableCollection<ConvertMenuItemModel>
                    {
                        new ConvertMenuItemModel
                        {
                            ConvertType = ConvertType.PDFToWORD,
                            ConvertTypeDesc = CUI.GetLang("Conveter_PDFToWORD"),
                            ImagePath = "pack://application:,,,/SoltaRel.Extensions;component/Resources/Converter/ic_pdf_word@2x.png",
                            CheckIImagePath = "pack://application:,,,/SoltaRel.Extensions;component/Resources/Converter/ic_pdf_word_xz@2x.png"
                        },
                       new ConvertMenuItemModel
                        {
                            ConvertType = ConvertType.PDFToEXCEL,
                            ConvertTypeDesc = CUI.GetLang("Conveter_PDFToExcel"),
                            ImagePath = "pack://application:,,,/SoltaRel.Extensions;component/Resources/Converter/ic_pdf_excel@2x.png",
                            CheckIImagePath = "pack://application:,,,/SoltaRel.Extensions;component/Resources/Converter/ic_pdf_excel_xz@2x.png"
                        },
                        new ConvertMenuItemModel
                        {
                            ConvertType = ConvertType.PDFToPPT,
                            ConvertTypeDesc = CUI.GetLang("Conveter_PDFToPPT"),
                            ImagePath = "pack://application:,,,/SoltaRel.Extensions;component/Resources/Converter/ic_pdf_ppt@2x.png",
                            CheckIImagePath = "pack://application:,,,/SoltaRel.Extensions;component/Resources/Converter/ic_ppt_pdf_xz@2x.png"
                        },
                        new ConvertMenuItemModel
                        {
                            ConvertType = ConvertType.PDFToIMG,
                            ConvertTypeDesc = CUI.GetLang("Conveter_PDFToImg"),
                            ImagePath = "pack://application:,,,/SoltaRel.Extensions;component/Resources/Converter/ic_pdf_img@2x.png",
                            CheckIImagePath = "pack://application:,,,/SoltaRel.Extensions;component/Resources/Converter/ic_pdf_img_xz@2x.png"
                        }
                    }
                },
                new ConvertMenuModel
                {
                    Header = CUI.GetLang("Conveter_FileToPDF"),
                    HeaderImgPath = "pack://application:,,,/SoltaRel.Extensions;component/Resources/Converter/ic_other_pdf@2x.png",
                    MenuItems = new ObservableCollection<ConvertMenuItemModel>
                    {
                        new ConvertMenuItemModel
                        {
                            ConvertType = ConvertType.WordToPdf,
                            ConvertTypeDesc = CUI.GetLang("Conveter_WORDToPDF"),
                            ImagePath = "pack://application:,,,/SoltaRel.Extensions;component/Resources/Converter/ic_word_pdf@2x.png",
                            CheckIImagePath = "pack://application:,,,/SoltaRel.Extensions;component/Resources/Converter/ic_word_pdf_xz@2x.png"
                        },
                        new ConvertMenuItemModel
                        {
                            ConvertType = ConvertType.ExcelToPdf,
                            ConvertTypeDesc = CUI.GetLang("Conveter_ExcelToPDF"),
                            ImagePath = "pack://application:,,,/SoltaRel.Extensions;component/Resources/Converter/ic_excel_pdf@2x.png",
                            CheckIImagePath = "pack://application:,,,/SoltaRel.Extensions;component/Resources/Converter/ic_excel_pdf_xz@2x.png"
                        },
                        new ConvertMenuItemModel
                        {
                            ConvertType = ConvertType.PPTToPDF,
                            ConvertTypeDesc = CUI.GetLang("Conveter_PPTToPDF"),
                            ImagePath = "pack://application:,,,/SoltaRel.Extensions;component/Resources/Converter/ic_ppt_pdf@2x.png",
                            CheckIImagePath = "pack://application:,,,/SoltaRel.Extensions;component/Resources/Converter/ic_ppt_pdf_xz@2x.png"
                        },
                        new ConvertMenuItemModel
                        {
                            ConvertType = ConvertType.PictureToPdf,
                            ConvertTypeDesc = CUI.GetLang("Conveter_ImageToPDF"),
                            ImagePath = "pack://application:,,,/SoltaRel.Extensions;component/Resources/Converter/ic_picture_pdf@2x.png",
                            CheckIImagePath = "pack://application:,,,/SoltaRel.Extensions;component/Resources/Converter/ic_picture_pdf_xz@2x.png"
                        },
                        new ConvertMenuItemModel
                        {
                            ConvertType = ConvertType.OFDToPDF,
                            ConvertTypeDesc = CUI.GetLang("Conveter_OFDToPDF"),
                            ImagePath = "pack://application:,,,/SoltaRel.Extensions;component/Resources/Converter/ic_ofd_pdf@2x.png",
                            CheckIImagePath = "pack://application:,,,/SoltaRel.Extensions;component/Resources/Converter/ic_ofd_pdf_xz@2x.png"
                        },
                        new ConvertMenuItemModel
                        {
                            ConvertType = ConvertType.CADToPDF,
                            ConvertTypeDesc = CUI.GetLang("Conveter_CADToPDF"),
                            ImagePath = "pack://application:,,,/SoltaRel.Extensions;component/Resources/Converter/ic_caj_pdf@2x.png",
                            CheckIImagePath = "pack://application:,,,/SoltaRel.Extensions;component/Resources/Converter/ic_caj_pdf_xz@2x.png"
                        }
                    }
                }
            };

            // Lets other parts of the app ask for only the recent group to be reloaded.
            Messenger.Default.Register<ReloadRecentItemsMessage>(ReloadRecentItems);
            // Each string message is treated as a file name and removed from the selected group
            // through DeleteItemItems.
            Messenger.Default.Register<string>(DeleteItemItems);
        }

        /// <summary>
        /// Opens the translation window as a modal dialog owned by the main window, centered and
        /// hidden from the taskbar. ShowDialog blocks until the window closes.
        /// </summary>
        private void FullTextTranslation()
        {
            var win = new FullTextTranslationView();
            win.Owner = System.Windows.Application.Current.MainWindow;
            win.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            win.ShowInTaskbar = false;
            win.ShowDialog();
        }

        /// <summary>
        /// Passes null as the first argument, together with the identify type chosen by the command
        /// parameter.
        /// </summary>
        private void OpenOcrWindow(IdentifyType identify)
        {
            OcrWindowManager.Instance.OpenOcrWindow(null, identify);
        }
        /// <summary>
        /// Runs only when the garbage collector finalizes the view model.
        /// </summary>
        ~StartPageVm()
        {
            _cts.Cancel();
        }

        #region Public Methods

        /// <summary>
        /// If Load has not yet added the recent group, nothing happens. LoadItems also returns
        /// early if that group is still loading.
        /// </summary>
        private void ReloadRecentItems(object recipient, ReloadRecentItemsMessage message)
        {
            var group = FileGroups.FirstOrDefault(p => p.SidebarFileType == SidebarFileItems.RecentItems);

            if (group is null) return;

            LoadItems(group);
        }

        /// <summary>
        /// Compares FileName with == (ordinal, case-sensitive) and searches only the selected
        /// group. It returns right after the first match because DeleteItem removes that item from
        /// the collection being enumerated, and continuing the loop would break the enumeration.
        /// </summary>
        private void DeleteItemItems(object recipient, string info)
        {
            foreach (var item in SelectedGroup.Items)
            { 
                if(item.FileName == info)
                {
                    DeleteItem(item); 
                    return;
                }
            }
        }

        /// <summary>
        /// Rebuilds the groups from scratch: recent items, then favorites, then a development-only
        /// folder group. It starts a load for each group and selects the first. GroupName holds a
        /// localization key, which is resolved later through CUI.GetLang.
        /// </summary>
        public void Load()
        {
            this.FileGroups.Clear();

            this.FileGroups.Add(
                new FilePreviewGroup
                {
                    SidebarFileType = SidebarFileItems.RecentItems,
                    GroupName = "L_Label_RecentItems",
                    ImagePath = $"pack://application:,,,/SoltaRel;component/Resources/recent_items.png",
                    IsLoading = false,
                    CanDeleteItem = true,
                    CanFavoriteItem = true,
                });

            this.FileGroups.Add(
                new FilePreviewGroup
                {
                    SidebarFileType = SidebarFileItems.MyFavorites,
                    GroupName = "L_Label_MyFavorites",
                    ImagePath = $"pack://application:,,,/SoltaRel;component/Resources/myfavorite.png",
                    IsLoading = false,
                    CanDeleteItem = true,
                    CanFavoriteItem = false,
                });

            // IsInDesignMode is tested first, so in the designer the host environment is never
            // queried.
            if (IsInDesignMode is false && AppRuntime.Default.Host.Env.IsDevelopment)
            {
                this.FileGroups.Add(
                new FilePreviewGroup
                {
                    GroupName = "自定义目录",
                    ImagePath = $"pack://application:,,,/SoltaRel;component/Resources/folder.png",
                    IsLoading = false,
                    CanDeleteItem = false,
                    CanFavoriteItem = true,
                });
            }

            foreach (var item in FileGroups)
            {
                LoadItems(item);
            }

            // Set right after the loads start, not after they finish, so the selected group's
            // items appear later from the background tasks.
            this.SelectedGroup = this.FileGroups.FirstOrDefault();
        }

        /// <summary>
        /// Fills group.Items on a thread-pool task and then hands a copy to the bound collection on
        /// the UI thread. Only the RecentItems and MyFavorites types fill a display list.
        /// </summary>
        private void LoadItems(FilePreviewGroup group)
        {
            // The flag is set on the calling thread before the task starts. A second call while a
            // load runs is dropped, not queued.
            if (group is null || group.IsLoading) return;
            group.IsLoading = true;

            Task.Run(() =>
            {
                // Items is cleared and rebuilt on the worker thread. Only the bound FileItems and
                // FavoriteFileItems assignments go through the dispatcher.
                group.Items.Clear();
                try
                {
                    ObservableCollection<object> data = new ObservableCollection<object>();
                    ObservableCollection<FilePreviewItem> dataFavorite;
                    switch (group.SidebarFileType)
                    {
                        case SidebarFileItems.RecentItems:

                            #region RecentItems
                            List<FileHistoryItem> historyItems = FileHistoryHelper.RecentFiles.GetItems(cache: false);
                            List<FileHistoryItem> favoriteItems = FileHistoryHelper.MyFavorites.GetItems(cache: false);

                            if (historyItems != null && historyItems.Count() > 0)
                            {
                                foreach (var item in historyItems)
                                {
                                    // Marks a history entry as favorite when some favorite has
                                    // exactly the same FileName. For example, with three recent
                                    // files and one of them in favorites, only that one gets
                                    // IsFavorite set to true.
                                    var isFavorite = favoriteItems.Where(x => x.FileName == item.FileName).Count() > 0;
                                    group.Items.Add(new FilePreviewItem()
                                    {
                                        FileName = item.FileName,
                                        Text = System.IO.Path.GetFileName(item.FileName),
                                        PreviewImagePath = System.IO.Path.Combine(FileHistoryHelper.RecentFiles.PreviewImageFolder, item.PreviewImage),
                                        IsFavorite = isFavorite
                                    });
                                }
                            }

                            StartPageOpenModel startPageOpenModel = new StartPageOpenModel()
                            {
                                Txt = CUI.GetLang("L_Label_OpenFile"),
                                Imge = null
                            };

                            // The open-file tile always comes first, so four recent files give
                            // FileItems five entries, with the tile at index 0. The tile is added
                            // even when there is no history.
                            data = new ObservableCollection<object>()
                            {
                                startPageOpenModel
                            };

                            foreach (var item in group.Items)
                            {
                                data.Add(item);
                            }
                            // Invoke runs synchronously on the UI thread. The null-conditional
                            // skips the assignment when Application.Current has no dispatcher.
                            Application.Current.Dispatcher?.Invoke(() =>
                            {
                               FileItems = data;
                            });
                            break;
                        #endregion
                        case SidebarFileItems.MyFavorites:

                            #region MyFavorites
                            List<FileHistoryItem> itemsFavorite = FileHistoryHelper.MyFavorites.GetItems(cache: false);

                            // Every entry loaded here is marked as a favorite.
                            if (itemsFavorite != null && itemsFavorite.Count() > 0)
                            {
                                foreach (var item in itemsFavorite)
                                {
                                    group.Items.Add(new FilePreviewItem()
                                    {
                                        FileName = item.FileName,
                                        Text = System.IO.Path.GetFileName(item.FileName),
                                        PreviewImagePath = System.IO.Path.Combine(FileHistoryHelper.MyFavorites.PreviewImageFolder, item.PreviewImage),
                                        IsFavorite = true
                                    });
                                }
                            }
                            dataFavorite = new ObservableCollection<FilePreviewItem>();
                            // The copy into dataFavorite happens inside the dispatcher call, so
                            // the bound collection is built on the UI thread.
                            Application.Current.Dispatcher?.Invoke(() =>
                            {
                                foreach (var item in group.Items)
                                {
                                    dataFavorite.Add(item);
                                }
                                FavoriteFileItems = dataFavorite;
                            });
                            break;
                            #endregion
                    }
                }
                catch (Exception ex)
                {
                    // Any exception from reading the stores or building items is logged here
                    // instead of escaping the task.
                    _logger.LogError(ex, "Load File Items Error");
                }

                // Placed after the try/catch so the flag is reset on both success and caught
                // failure, and later loads are not blocked.
                group.IsLoading = false;
            });
        }

        #endregion

        /// <summary>
        /// Refreshes the given group through the same IsLoading guard. The click is reported even
        /// when a load is already running and this call is skipped.
        /// </summary>
        private void UploadGroup(FilePreviewGroup group)
        {
            LoadItems(group);

            AnalysisReportHelper.ReportMainWinodw_ButtonClick("刷新");
        }

        /// <summary>
        /// Does nothing when no group is selected or the group is empty. Otherwise it asks for
        /// confirmation with the group's localized name, and only OK continues. Groups that are
        /// neither recent nor favorites are left alone after confirmation.
        /// </summary>
        private void RemoveSelectedGroupAllItems()
        {
            if (SelectedGroup is null || SelectedGroup.Items.Count == 0) return;
            var result = CUI.ShowConfirmationMessageBox(CUI.GetLang("L_Q_ClearFileItems", CUI.GetLang(SelectedGroup.GroupName)));
            if (result != CUIMessageBoxResult.OK) return;
            try
            {
                if (SelectedGroup.SidebarFileType == SidebarFileItems.RecentItems)
                {
                    AnalysisReportHelper.ReportMainWinodw_ButtonClick("最近项目", "删除(所有项目)");

                    FileHistoryHelper.RecentFiles.Clear();

                    // Loops over a ToList snapshot because the loop removes from Items. Only
                    // FilePreviewItem entries are removed from FileItems, so the open-file tile
                    // stays.
                    foreach (var item in SelectedGroup.Items.OfType<FilePreviewItem>().ToList())
                    {
                        SelectedGroup.Items.Remove(item);
                        FileItems.Remove(item);
                    }
                }
                else if (SelectedGroup.SidebarFileType == SidebarFileItems.MyFavorites)
                {
                    AnalysisReportHelper.ReportMainWinodw_ButtonClick("我的收藏", "删除(所有项目)");

                    FileHistoryHelper.MyFavorites.Clear();
                    FavoriteFileItems.Clear();
                    SelectedGroup.Items.Clear();
                }
            }
            catch (Exception ex)
            {
                // Failures in either branch are reported, and the collections may be left partly
                // cleared.
                AnalysisReportHelper.Report_Exception(ex);
            }
        }


        /// <summary>
        /// With an empty SearchText, both display lists are emptied and every group is reloaded,
        /// and they fill again as the background loads finish. Otherwise only the selected group is
        /// filtered, and the other group's list is left as it is.
        /// </summary>
        private void Search()
        {
            if (string.IsNullOrEmpty(SearchText))
            {
                FileItems.Clear();
                FavoriteFileItems.Clear();
                foreach (var item in FileGroups)
                {
                    LoadItems(item);
                }
                return;
            }

            // Case-insensitive substring match on Text, which holds the file name without its
            // folder. For example, "rep" matches "Report.pdf". A null Text gives null, and null >=
            // 0 is false, so such items are skipped.
            var items = new ObservableCollection<FilePreviewItem>(SelectedGroup.Items.Where(p => p.Text?.IndexOf(SearchText, StringComparison.OrdinalIgnoreCase) >= 0));

            switch (SelectedGroup.SidebarFileType)
            {
                case SidebarFileItems.RecentItems:
                    var data = new ObservableCollection<object>();
                    foreach (var item in items)
                    {
                        data.Add(item);
                    }
                    // Search results replace FileItems without the open-file tile.
                    FileItems = data;
                    break;
                case SidebarFileItems.MyFavorites:
                    var dataFavorites = new ObservableCollection<FilePreviewItem>();
                    foreach (var item in items)
                    {
                        dataFavorites.Add(item);
                    }
                    FavoriteFileItems = dataFavorites;
                    break;
            }
        }

        private void RemoveSearchText()
        {
            // Goes through the setter, so the empty value clears the display lists and reloads all
            // groups.
            SearchText = string.Empty;
        }

        private void OpenFile(FilePreviewItem item)
        {
            AnalysisReportHelper.ReportMainWinodw_ButtonClick("打开", "主界面-最近项目&我的收藏");
            // Passes the full stored path, not the display text.
            App.Vm.OpenFile(item.FileName);
        }

        /// <summary>
        /// Removes the item from the selected group first, then from the matching store and display
        /// list. Removing a favorite also clears the star on the recent entry with the same file
        /// name.
        /// </summary>
        private void DeleteItem(FilePreviewItem item)
        {
            if (item is null || SelectedGroup is null) return;
            try
            {
                SelectedGroup.Items.Remove(item);
                if (SelectedGroup.SidebarFileType == SidebarFileItems.RecentItems)
                {
                    AnalysisReportHelper.ReportMainWinodw_ButtonClick("最近项目", "删除(单个项目)");

                    FileHistoryHelper.RecentFiles.RemoveItem(item.FileName);
                    FileItems.Remove(item);
                }
                else if (SelectedGroup.SidebarFileType == SidebarFileItems.MyFavorites)
                {
                    AnalysisReportHelper.ReportMainWinodw_ButtonClick("我的收藏", "删除(单个项目)");

                    FileHistoryHelper.MyFavorites.RemoveItem(item.FileName);

                    FavoriteFileItems.Remove(item);
                    SetRecentItemsFavorite(item, false);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Looks up the recent group, so it expects Load to have added it, and then finds the first
        /// item with the same FileName. If no item matches, nothing changes.
        /// </summary>
        public void SetRecentItemsFavorite(FilePreviewItem item, bool isFavorite)
        {
            var data = FileGroups.FirstOrDefault(p => p.SidebarFileType == SidebarFileItems.RecentItems).Items.FirstOrDefault(x => x.FileName == item.FileName);
            if (data != null)
            {
                data.IsFavorite = isFavorite;
            }
        }

        /// <summary>
        /// Toggles the favorite state of the item. Adding stores a preview image with the entry,
        /// and the same item instance is then added to FavoriteFileItems.
        /// </summary>
        private void FavoriteItem(FilePreviewItem item)
        {
            if (item is null) return;
            try
            {
                if (!item.IsFavorite)
                {
                    BitmapImage image = null;
                    try
                    {
                        AnalysisReportHelper.ReportMainWinodw_ButtonClick("我的收藏", "");

                        // If loading the preview fails, the error is reported and the favorite is
                        // still added, with a null image.
                        image = CUI.LoadImage(item.PreviewImagePath, 200);
                    }
                    catch (Exception ex)
                    {
                        AnalysisReportHelper.Report_Exception(ex);
                    }

                    FileHistoryHelper.MyFavorites.AddItem(item.FileName, image);

                    // Updates the recent entry with the same file name as well as the item itself,
                    // so both lists show the new state.
                    SetRecentItemsFavorite(item, true);

                    item.IsFavorite = true;
                    FavoriteFileItems.Add(item);
                }
                else
                {
                    // The removal branch clears the recent entry's flag, then removes the entry
                    // from the store and from the bound favorites list.
                    SetRecentItemsFavorite(item, false);
                    FileHistoryHelper.MyFavorites.RemoveItem(item.FileName);
                    FavoriteFileItems.Remove(item);
                }
            }
            catch (Exception ex)
            {
                AnalysisReportHelper.Report_Exception(ex);
            }
        }
    }
}
