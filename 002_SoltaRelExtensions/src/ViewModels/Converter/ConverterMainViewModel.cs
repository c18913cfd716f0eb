/*
 * Builds the converter's menu of three groups of conversion types and keeps the selected group,
 * the selected item, the base class's CurrentConvertType and its FileConvertTaskCollection in
 * step. Choosing a group cascades into choosing its first item, and every change of group or item
 * empties the task list, so queued files never carry over to another conversion type. OnLoaded
 * creates the task queue; its Monitor event locks the menus and the start-all button while any
 * task is pending or running and unlocks them once the queue is idle. SelectConvertType lets
 * outside callers jump to one conversion, but only while the menus are unlocked.
 */
using SoltaRel.Extensions.Enums;
using SoltaRel.Extensions.Models;
using SoltaRel.ViewModels;
using LantanexUI;
using iTextSharp.text;
using iTextSharp.text.pdf;
using TorlaVex.AnalysisReport;
using TorlaVex.Tool.Enums;
using TorlaVex.Tool.Utils;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

namespace SoltaRel.Extensions.ViewModels.Converter
{
    public class ConverterMainViewModel : ConverterTaskBaseModel
    {
        /// <summary>
        /// Init replaces this collection outright, so the empty collection from the initializer
        /// only lives until the constructor runs.
        /// </summary>
        public ObservableCollection<ConvertMenuModel> Menus { get; set; } = new ObservableCollection<ConvertMenuModel>();
        /// <summary>
        /// These placeholder instances keep both getters non-null until the constructor's call to
        /// Init selects the real first group and item.
        /// </summary>
        ConvertMenuModel _selectedMenu = new ConvertMenuModel();

        ConvertMenuItemModel _selectedMenuItem = new ConvertMenuItemModel();

        /// <summary>
        /// OnLoaded is the only place shown that creates _taskQueue, so queue monitoring starts
        /// only once this command has run.
        /// </summary>
        public ICommand LoadedCommand => EnsureCommand(OnLoaded);
        public ConvertMenuModel SelectedMenu
        {
            get => _selectedMenu;
            set
            {
                SetValue(ref _selectedMenu, value);
                // This reads the property just set, so SetValue must come first. For example,
                // choosing the PDF group selects PDF2WORD. A group with no items yields null, and
                // the item setter ignores null, leaving the previous item and conversion type in
                // place.
                SelectedMenuItem = SelectedMenu.MenuItems.FirstOrDefault();
                // The item setter already clears the list, but it is skipped when the new group
                // has no items. Clearing again here empties the list in that case too.
                FileConvertTaskCollection.Clear();
            }
        }
        /// <summary>
        /// 选择的子菜单
        /// </summary>
        public ConvertMenuItemModel SelectedMenuItem
        {
            get => _selectedMenuItem;
            set
            {
                // A null value, such as the first item of an empty group, is dropped so
                // CurrentConvertType is never read from null.
                if (value != null)
                {
                    SetValue(ref _selectedMenuItem, value);
                    FileConvertTaskCollection.Clear();
                    //当前转换类型
                    CurrentConvertType = SelectedMenuItem.ConvertType;
                }

            }
        }

        /// <summary>
        /// Selects the menu entry of that conversion, as the start page and the PDF tab's convert
        /// ribbon hand it on. Nothing changes while the menus are disabled or when they lack it.
        /// </summary>
        public void SelectConvertType(ConvertType convertType)
        {
            // The first group holding an item of that type wins, so a type listed in two groups
            // would always open the earlier group.
            var menu = Menus.FirstOrDefault(m => m.MenuItems.Any(i => i.ConvertType == convertType));
            if (menu == null || !MenusEable)
            {
                return;
            }
            SelectedMenu = menu;
            // First cannot throw here, because the group was found by containing such an item.
            // Tracing PDF2PPT: SelectedMenu selects PDF2WORD and clears the tasks, then this line
            // switches to PDF2PPT, clears them again and sets CurrentConvertType to PDF2PPT.
            SelectedMenuItem = menu.MenuItems.First(i => i.ConvertType == convertType);
        }

        void OnLoaded()
        {
            // Every load builds a new queue that runs at most five threads at a time.
            _taskQueue = new TaskQueue
            {
                MaxThreadCount = 5,
                MinThreadCount = 0,
            };
            // Removing before adding leaves exactly one subscription of this handler on the queue.
            _taskQueue.Monitor -= taskQueue_Monitor;
            _taskQueue.Monitor += taskQueue_Monitor;

        }

        public ConverterMainViewModel()
        {
            // Reports the page load to analytics under the converter's page name.
            AnalysisReportHelper.ReportLoadPage("格式转换器", "");
            // Init must run here. It ends by selecting the first group, which selects CAJ2PDF, so
            // a fresh view model starts with CurrentConvertType set to CAJ2PDF.
            Init();

            // Each construction puts a new QiniuManage on the shared GlobalVm.Default, replacing
            // whatever instance was there before.
            GlobalVm.Default.QiniuYunManage = new SoltaRel.Extensions.Qiniu.QiniuManage();
        }

        private void taskQueue_Monitor(object sender, EventArgs e)
        {
            TorlaVex.Tool.Utils.TaskQueue p = sender as TorlaVex.Tool.Utils.TaskQueue;

            // The queue counts as idle only when no tasks are waiting and no threads are running.
            // For example, 2 waiting and 0 running gives 2, so the menus and start-all button stay
            // locked.
            if (p.CurrentTaskCount + p.CurrentThreadCount == 0)
            {
                StartAllTaskBtnEable = true;
                MenusEable = true;
            }
            else
            {
                StartAllTaskBtnEable = false;
                MenusEable = false;
            }
        }
        bool _menusEable = true;
        /// <summary>
        /// Besides the bindings, SelectConvertType reads this flag to refuse a switch of conversion
        /// type while the queue is busy.
        /// </summary>
        public bool MenusEable
        {
            get => _menusEable;
            set
            {
                SetValue(ref _menusEable, value);
                OnPropertiesChanged("MenusEable");
            }
        }
        /// <summary>
        /// Header and description texts are looked up through CUI.GetLang once, as the menus are
        /// built. Each ConvertType should appear only once across all groups, because
        /// SelectConvertType goes to the first group that lists a type.
        /// </summary>
        public void Init()
        {

            Menus = new ObservableCollection<ConvertMenuModel>
            {
                new ConvertMenuModel()
                {
                    Header=LantanexUI.CUI.GetLang("Conveter_CAJ2File"),
                    HeaderImgPath="pack://application:,,,/SoltaRel.Extensions;component/Resources/Converter/ic_caj_other@2x.png",
                    MenuItems=new ObservableCollection<ConvertMenuItemModel>
                    {
                        new ConvertMenuItemModel(){ ConvertType= ConvertType.CAJ2PDF,ConvertTypeDesc=LantanexUI.CUI.GetLang("Conveter_CAJToPDF"), ImagePath="pack://application:,,,/SoltaRel.Extensions;component/Resources/Converter/ic_caj_pdf@2x.png", CheckIImagePath="pack://application:,,,/SoltaRel.Extensions;component/Resources/Converter/ic_caj_pdf_xz@2x.png" },
                        new ConvertMenuItemModel(){ ConvertType= ConvertType.CAJ2PPT,ConvertTypeDesc = LantanexUI.CUI.GetLang("Conveter_CAJToPPT"),  ImagePath="pack://application:,,,/SoltaRel.Extensions;component/Resources/Converter/ic_caj_ppt@2x.png", CheckIImagePath="pack://application:,,,/SoltaRel.Extensions;component/Resources/Converter/ic_caj_ppt_xz@2x.png" },
                        new ConvertMenuItemModel(){ ConvertType= ConvertType.CAJ2Word,ConvertTypeDesc=LantanexUI.CUI.GetLang("Conveter_CAJToWord"), ImagePath="pack://application:,,,/SoltaRel.Extensions;component/Resources/Converter/ic_caj_word@2x.png", CheckIImagePath="pack://application:,,,/SoltaRel.Extensions;component/Resources/Converter/ic_caj_word_xz@2x.png" },
                        new ConvertMenuItemModel(){ ConvertType= ConvertType.CAJ2Excel,ConvertTypeDesc=LantanexUI.CUI.GetLang("Conveter_CAJToExecl"), ImagePath="pack://application:,,,/SoltaRel.Extensions;component/Resources/Converter/ic_caj_excel@2x.png", CheckIImagePath="pack://application:,,,/SoltaRel.Extensions;component/Resources/Converter/ic_caj_excel_xz@2x.png" },
                        new ConvertMenuItemModel(){ ConvertType= ConvertType.CAJ2Img,ConvertTypeDesc=LantanexUI.CUI.GetLang("Conveter_CAJToImage") , ImagePath="pack://application:,,,/SoltaRel.Extensions;component/Resources/Converter/ic_caj_img@2x.png", CheckIImagePath="pack://application:,,,/SoltaRel.Extensions;component/Resources/Converter/ic_caj_img_xz@2x.png" },
                    },
                },
                new ConvertMenuModel()
                {
                    Header=LantanexUI.CUI.GetLang("Conveter_PdfToFile"),
                    HeaderImgPath="pack://application:,,,/SoltaRel.Extensions;component/Resources/Converter/ic_pdf_other@2x.png",
                    MenuItems=new ObservableCollection<ConvertMenuItemModel>
                    {
                        new ConvertMenuItemModel(){ ConvertType= ConvertType.PDF2WORD, ConvertTypeDesc=LantanexUI.CUI.GetLang("Conveter_PDFToWORD"), ImagePath="pack://application:,,,/SoltaRel.Extensions;component/Resources/Converter/ic_pdf_word@2x.png", CheckIImagePath="pack://application:,,,/SoltaRel.Extensions;component/Resources/Converter/ic_pdf_word_xz@2x.png" },
                        new ConvertMenuItemModel(){ ConvertType = ConvertType.PDF2EXCEL, ConvertTypeDesc=LantanexUI.CUI.GetLang("Conveter_PDFToExcel"), ImagePath="pack://application:,,,/SoltaRel.Extensions;component/Resources/Converter/ic_pdf_excel@2x.png", CheckIImagePath="pack://application:,,,/SoltaRel.Extensions;component/Resources/Converter/ic_pdf_excel_xz@2x.png" },
                       new ConvertMenuItemModel(){ ConvertType = ConvertType.PDF2PPT, ConvertTypeDesc=LantanexUI.CUI.GetLang("Conveter_PDFToPPT"), ImagePath="pack://application:,,,/SoltaRel.Extensions;component/Resources/Converter/ic_pdf_ppt@2x.png", CheckIImagePath="pack://application:,,,/SoltaRel.Extensions;component/Resources/Converter/ic_ppt_pdf_xz@2x.png" },
                       new ConvertMenuItemModel(){ ConvertType = ConvertType.PDF2Img, ConvertTypeDesc=LantanexUI.CUI.GetLang("Conveter_PDFToImg"), ImagePath="pack://application:,,,/SoltaRel.Extensions;component/Resources/Converter/ic_pdf_img@2x.png", CheckIImagePath="pack://application:,,,/SoltaRel.Extensions;component/Resources/Converter/ic_pdf_img_xz@2x.png" },
                    },
                },
                new ConvertMenuModel()
                {
                    Header=LantanexUI.CUI.GetLang("Conveter_FileToPDF"),
                    HeaderImgPath="pack://application:,,,/SoltaRel.Extensions;component/Resources/Converter/ic_other_pdf@2x.png",
                    MenuItems=new ObservableCollection<ConvertMenuItemModel>
                    {
                        new ConvertMenuItemModel(){ ConvertType= ConvertType.WORD2PDF, ConvertTypeDesc=LantanexUI.CUI.GetLang("Conveter_WORDToPDF"), ImagePath="pack://application:,,,/SoltaRel.Extensions;component/Resources/Converter/ic_word_pdf@2x.png", CheckIImagePath="pack://application:,,,/SoltaRel.Extensions;component/Resources/Converter/ic_word_pdf_xz@2x.png" },
                        new ConvertMenuItemModel(){ ConvertType= ConvertType.Excel2PDF, ConvertTypeDesc=LantanexUI.CUI.GetLang("Conveter_ExcelToPDF"), ImagePath="pack://application:,,,/SoltaRel.Extensions;component/Resources/Converter/ic_excel_pdf@2x.png", CheckIImagePath="pack://application:,,,/SoltaRel.Extensions;component/Resources/Converter/ic_excel_pdf_xz@2x.png" },
                        new ConvertMenuItemModel(){ ConvertType= ConvertType.PPT2PDF, ConvertTypeDesc=LantanexUI.CUI.GetLang("Conveter_PPTToPDF"), ImagePath="pack://application:,,,/SoltaRel.Extensions;component/Resources/Converter/ic_ppt_pdf@2x.png", CheckIImagePath="pack://application:,,,/SoltaRel.Extensions;component/Resources/Converter/ic_ppt_pdf_xz@2x.png"},
                        new ConvertMenuItemModel(){ ConvertType= ConvertType.Img2PDF, ConvertTypeDesc=LantanexUI.CUI.GetLang("Conveter_ImageToPDF"), ImagePath="pack://application:,,,/SoltaRel.Extensions;component/Resources/Converter/ic_picture_pdf@2x.png", CheckIImagePath="pack://application:,,,/SoltaRel.Extensions;component/Resources/Converter/ic_picture_pdf_xz@2x.png"},
                        new ConvertMenuItemModel(){ ConvertType= ConvertType.OFD2PDF, ConvertTypeDesc=LantanexUI.CUI.GetLang("Conveter_OFDToPDF"), ImagePath="pack://application:,,,/SoltaRel.Extensions;component/Resources/Converter/ic_ofd_pdf@2x.png", CheckIImagePath="pack://application:,,,/SoltaRel.Extensions;component/Resources/Converter/ic_ofd_pdf_xz@2x.png"},
                        new ConvertMenuItemModel(){ ConvertType= ConvertType.CAD2PDF, ConvertTypeDesc=LantanexUI.CUI.GetLang("Conveter_CADToPDF"), ImagePath="pack://application:,,,/SoltaRel.Extensions;component/Resources/Converter/ic_caj_pdf@2x.png", CheckIImagePath="pack://application:,,,/SoltaRel.Extensions;component/Resources/Converter/ic_caj_pdf_xz@2x.png"},
                    },
                },
            };
            // Setting the group here sets off the cascade that picks the first item and the
            // current conversion type.
            SelectedMenu = Menus.First();
        }
    }
}
