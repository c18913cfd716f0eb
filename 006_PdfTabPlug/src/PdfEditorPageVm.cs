using SoltaRel.Extensions.Controls;
using SoltaRel.Extensions.Helpers;
using LantanexUI;
using Microsoft.Win32;
using PdfTabPlug.Controls;
using PdfTabPlug.Enums;
using PdfTabPlug.PdfEditPlugs;
using PelroDor.Pdf;
using PelroDor.Pdf.Net;
using PelroDor.Pdf.Wpf;
using PelroDor.Pdf.Wpf.EditTools;
using PelroDor.Pdf.Wpf.Events;
using PelroDor.Pdf.Wpf.Extensions;
using PelroDor.Pdf.Wpf.Transactions;
using System;
using System.IO;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace PdfTabPlug
{
    /// <summary>
    /// View model of PdfEditorPage: the open document, the editor's tool and plugins, zoom, the
    /// side panels and the ribbons (the editor's plugins are set in PdfEditorPage.xaml). Messages to the editor are sent to this view model as
    /// recipient, so they reach only its own page.
    /// </summary>
    public class PdfEditorPageVm : TabPageVm
    {
        private readonly string _password;
        private readonly HandEditTool _handEditTool = new HandEditTool();
        private readonly AddTextAnnotationEditTool _addTextAnnotationEditTool = new AddTextAnnotationEditTool();
        private readonly DrawEditTool _drawEditTool;
        private PdfDocument _document;
        private EditMode _editMode;
        private EditTool _editTool;
        private int _zoom = 100;
        private SolidColorBrush _fontColor = new SolidColorBrush(Colors.Black);
        private DrawMode _drawMode = DrawMode.Pen;
        private SolidColorBrush _drawColor = new SolidColorBrush(Colors.Red);
        private SolidColorBrush _drawFillColor = new SolidColorBrush(Colors.Transparent);
        private int _drawLineWidth = 2;

        public PdfEditorPageVm(string filePath, string password)
        {
            FilePath = filePath;
            _password = password;

            TextAreaEditTool = new TextAreaEditToolV4();
            SelectEditTool = new SelectEditTool(TextAreaEditTool)
            {
                // The selection bar's edit button switches the page to text editing.
                SetTextEditAction = () => EditMode = EditMode.TextEdit,
            };
            _drawEditTool = new DrawEditTool(this);

            ThumbnailControlVm = new ThumbnailControlVm { PageVm = this };
            BookmarkControlVm = new BookmarkControlVm();
            BookmarkControlVm.SelectedItemChanged += BookmarkControlVm_SelectedItemChanged;
            SearchControlVm = new SearchControlVm { PageVm = this };
            StartRibbonControlVm = new StartRibbonControlVm(this);
            ConverterRibbonControlVm = new ConverterRibbonControlVm(this);

            RibbonControlDataContext.AddRibbonItem(CUI.GetLang("L_PdfTab_Ribbon_Start"), new StartRibbonControl { DataContext = StartRibbonControlVm }, MainToolType.卡莫PDF编辑);
            RibbonControlDataContext.AddRibbonItem(CUI.GetLang("L_PdfTab_Ribbon_Converter"), new ConverterRibbonControl { DataContext = ConverterRibbonControlVm }, MainToolType.文件转换);

            EditMode = EditMode.Hand;
        }

        /// <summary>
        /// Path of the file the document was opened from and is saved to.
        /// </summary>
        public string FilePath { get; private set; }

        public PdfDocument Document
        {
            get => _document;
            private set => SetValue(ref _document, value);
        }

        public ThumbnailControlVm ThumbnailControlVm { get; }

        public BookmarkControlVm BookmarkControlVm { get; }

        public SearchControlVm SearchControlVm { get; }

        public StartRibbonControlVm StartRibbonControlVm { get; }

        public ConverterRibbonControlVm ConverterRibbonControlVm { get; }

        #region 编辑工具

        public TextAreaEditToolV4 TextAreaEditTool { get; }

        public SelectEditTool SelectEditTool { get; }

        /// <summary>
        /// The editor's current tool, chosen by EditMode.
        /// </summary>
        public EditTool EditTool
        {
            get => _editTool;
            private set => SetValue(ref _editTool, value);
        }

        /// <summary>
        /// 编辑模式
        /// </summary>
        /// <remarks>
        /// Set on the UI thread, also when the search worker sets it, so the editor has taken the
        /// new tool when the setter returns.
        /// </remarks>
        public EditMode EditMode
        {
            get => _editMode;
            set
            {
                if (!Application.Current.Dispatcher.CheckAccess())
                {
                    Application.Current.Dispatcher.Invoke(() => EditMode = value);
                    return;
                }
                SetValue(ref _editMode, value, OnEditModeChanged);
            }
        }

        private void OnEditModeChanged(EditMode newValue, EditMode oldValue)
        {
            switch (newValue)
            {
                case EditMode.Hand:
                    EditTool = _handEditTool;
                    break;
                case EditMode.Select:
                    EditTool = SelectEditTool;
                    break;
                case EditMode.TextEdit:
                    // SelectEditTool turns selection mode on when it takes the text tool over.
                    TextAreaEditTool.SelectionMode = false;
                    EditTool = TextAreaEditTool;
                    break;
                case EditMode.AnnotEdit:
                    EditTool = _addTextAnnotationEditTool;
                    break;
                case EditMode.Draw:
                    EditTool = _drawEditTool;
                    break;
                default:
                    EditTool = null;
                    break;
            }
            Messenger.Default.Send(new PdfEditorFocusMessage(), this);
        }

        /// <summary>
        /// Colour for text editing, picked on the start ribbon.
        /// </summary>
        public SolidColorBrush FontColor
        {
            get => _fontColor;
            set => SetValue(ref _fontColor, value);
        }

        #endregion

        #region 绘图属性

        /// <summary>
        /// Shape the draw tool adds; choosing one switches to Draw mode.
        /// </summary>
        public DrawMode DrawMode
        {
            get => _drawMode;
            set => SetValue(ref _drawMode, value, OnDrawModeChanged);
        }

        private void OnDrawModeChanged(DrawMode newValue, DrawMode oldValue)
        {
            OnPropertyChanged(nameof(ShowDrawFillColor));
            EditMode = EditMode.Draw;
        }

        public SolidColorBrush DrawColor
        {
            get => _drawColor;
            set => SetValue(ref _drawColor, value);
        }

        /// <summary>
        /// Interior of rectangles and circles; a transparent colour leaves them unfilled.
        /// </summary>
        public SolidColorBrush DrawFillColor
        {
            get => _drawFillColor;
            set => SetValue(ref _drawFillColor, value);
        }

        public int DrawLineWidth
        {
            get => _drawLineWidth;
            set => SetValue(ref _drawLineWidth, value);
        }

        /// <summary>
        /// Only closed shapes have a fill colour.
        /// </summary>
        public bool ShowDrawFillColor => DrawMode == DrawMode.Rect || DrawMode == DrawMode.Circle;

        #endregion

        #region 缩放

        /// <summary>
        /// Zoom in percent, 100 = actual size.
        /// </summary>
        public int Zoom
        {
            get => _zoom;
            set => SetValue(ref _zoom, Math.Max(MinZoom, Math.Min(MaxZoom, value)));
        }

        public const int MinZoom = 10;
        public const int MaxZoom = 500;
        public const int ZoomStep = 10;

        /// <summary>
        /// Ctrl + wheel zooms by ZoomStep per notch; without Ctrl the editor scrolls as usual.
        /// </summary>
        public void MouseWheel(MouseWheelEventArgs e)
        {
            if ((Keyboard.Modifiers & ModifierKeys.Control) == 0)
            {
                return;
            }
            Zoom += e.Delta > 0 ? ZoomStep : -ZoomStep;
            e.Handled = true;
        }

        #endregion

        #region 页面

        public ICommand InsertPageBeforeCommand => EnsureCommand<int>(InsertPageBefore);

        public ICommand InsertPageAfterCommand => EnsureCommand<int>(InsertPageAfter);

        /// <summary>
        /// Inserts a blank page of the same size before the page at pageIndex.
        /// </summary>
        public void InsertPageBefore(int pageIndex)
        {
            InsertPage(pageIndex, pageIndex);
        }

        /// <summary>
        /// Inserts a blank page of the same size after the page at pageIndex.
        /// </summary>
        public void InsertPageAfter(int pageIndex)
        {
            InsertPage(pageIndex + 1, pageIndex);
        }

        /// <summary>
        /// The insert goes through the editor's undo history; the thumbnails and the layout follow
        /// the new page count.
        /// </summary>
        private void InsertPage(int insertIndex, int sizePageIndex)
        {
            if (Document == null || sizePageIndex < 0 || sizePageIndex >= Document.Pages.Count)
            {
                return;
            }
            var sizePage = Document.Pages[sizePageIndex];
            var transaction = new InsertPageTransaction(insertIndex, sizePage.Width, sizePage.Height);
            Messenger.Default.Send(new PdfEditorPushTransactionMessage(transaction), this);
            OnTransactionChanged(transaction);
        }

        private void BookmarkControlVm_SelectedItemChanged(object sender, EventArgs e)
        {
            if (BookmarkControlVm.SelectedItem?.Tag is PdfBookmark bookmark && bookmark.Destination != null)
            {
                Messenger.Default.Send(new ScrollToPageMessage(bookmark.Destination.PageIndex), this);
            }
        }

        private void Pages_CurrentPageChanged(object sender, EventArgs e)
        {
            var doc = Document;
            if (doc != null && doc.Pages.Count > 0)
            {
                ThumbnailControlVm.SetSelectedItemByPage(doc.Pages.CurrentPage);
            }
        }

        #endregion

        #region 加载

        /// <summary>
        /// Runs off the UI thread. A document that is not opened (password dialog cancelled)
        /// counts as a load error.
        /// </summary>
        protected override bool LoadCore()
        {
            var doc = new PdfOpenHelper().OpenDocument(FilePath, _password);
            if (doc == null)
            {
                LoadError = true;
                ErrorMessage = CUI.GetLang("L_Msg_CannotOpenFile");
                return false;
            }
            Document = doc;
            doc.Pages.CurrentPageChanged += Pages_CurrentPageChanged;
            ThumbnailControlVm.SetItemsByDocument(doc);
            BookmarkControlVm.SetItemsByDocument(doc);
            return true;
        }

        protected override void UnloadCore()
        {
            var doc = Document;
            if (doc == null)
            {
                return;
            }
            doc.Pages.CurrentPageChanged -= Pages_CurrentPageChanged;
            ThumbnailControlVm.SetItemsByDocument(null);
            BookmarkControlVm.SetItemsByDocument(null);
            Document = null;
            doc.Dispose();
        }

        /// <summary>
        /// The first page, PreviewImageWidth pixels wide.
        /// </summary>
        public override BitmapSource GetPreviewImage()
        {
            var doc = Document;
            if (doc == null || doc.Pages.Count == 0)
            {
                return null;
            }
            lock (doc)
            {
                var image = doc.Pages[0].RenderImage(PreviewImageWidth) as BitmapSource;
                image?.Freeze();
                return image;
            }
        }

        public const int PreviewImageWidth = 200;

        #endregion

        #region 文件操作

        public override bool Save()
        {
            if (Document == null)
            {
                return false;
            }
            Document.Save(FilePath, SaveFlags.NoIncremental);
            HasContentChanged = false;
            return true;
        }

        /// <summary>
        /// Saves to a chosen file, which the page then keeps as its file and title.
        /// </summary>
        public override void SaveAs()
        {
            if (Document == null)
            {
                return;
            }
            var dialog = new SaveFileDialog
            {
                Filter = "PDF|*.pdf",
                FileName = Path.GetFileName(FilePath),
            };
            if (dialog.ShowDialog() != true)
            {
                return;
            }
            Document.Save(dialog.FileName, SaveFlags.NoIncremental);
            FilePath = dialog.FileName;
            HasContentChanged = false;
            Messenger.Default.Send(new SetPdfEditorPageTitleMessage(Path.GetFileName(FilePath)), this);
            base.SaveAs();
        }

        public override void Print()
        {
            // The print window lists the tab's file; more PDF files can be added there. The tab's
            // file opens with the password the tab was opened with.
            var vm = new PdfPrint.XBulkPrintWindowVm
            {
                Filter = "PDF文件|*.pdf",
                LoadPrintDocumentFunc = fileName =>
                {
                    var password = string.Equals(fileName, FilePath, StringComparison.OrdinalIgnoreCase) ? _password : null;
                    var doc = new PdfOpenHelper().OpenDocument(fileName, password);
                    return doc == null ? null : new PdfPrint.XPrintDocument(doc, Path.GetFileName(fileName));
                }
            };
            var printDocument = vm.LoadPrintDocumentFunc(FilePath);
            if (printDocument != null)
            {
                vm.XBulkPrintList.Add(new PdfPrint.XBulkPrintListItem { FullFileName = FilePath, Document = printDocument, IsChecked = true });
                vm.CurrentPrintItem = vm.XBulkPrintList[0];
            }
            new PdfPrint.XBulkPrintWindow(vm) { Owner = Application.Current.MainWindow }.ShowDialog();
        }

        #endregion

        #region 撤销和重做

        public override void Undo()
        {
            Messenger.Default.Send(new PdfEditorUndoMessage(), this);
            base.Undo();
        }

        public override void Redo()
        {
            Messenger.Default.Send(new PdfEditorRedoMessage(), this);
            base.Redo();
        }

        public void Undone(TransactionUndoneEventArgs e)
        {
            OnTransactionChanged(e.Transaction);
        }

        public void Redone(TransactionDoneEventArgs e)
        {
            OnTransactionChanged(e.Transaction);
        }

        /// <summary>
        /// After a transaction is done or undone: a page insert rebuilds the thumbnails and the
        /// layout, any other change re-renders its page's thumbnail; the editor then shows the
        /// place of the change.
        /// </summary>
        private void OnTransactionChanged(ITransaction transaction)
        {
            if (transaction == null || Document == null)
            {
                return;
            }
            if (transaction is InsertPageTransaction)
            {
                ThumbnailControlVm.SetItemsByDocument(Document);
                Messenger.Default.Send(new PdfEditorUpdateDocLayoutMessage(), this);
            }
            else if (transaction.PageIndex.HasValue)
            {
                ThumbnailControlVm.UpdateItemSourceByPage(transaction.PageIndex.Value);
            }

            if (transaction.PageIndex.HasValue && transaction.PageIndex.Value < Document.Pages.Count)
            {
                if (transaction.PagePoint.HasValue)
                {
                    var point = transaction.PagePoint.Value;
                    Messenger.Default.Send(new ScrollToPagePointMessage(transaction.PageIndex.Value, point.Y, point.X), this);
                }
                else
                {
                    Messenger.Default.Send(new ScrollToPageMessage(transaction.PageIndex.Value), this);
                }
            }
        }

        #endregion

        #region 快捷键

        /// <summary>
        /// Ctrl+S saves, Ctrl+Z undoes, Ctrl+Y redoes (the keys PdfEditorPagePlug registers). With
        /// nothing to undo or redo the key goes on to the focused element.
        /// </summary>
        public override void OnShortcutsKeyDown(ShortcutsKeyDownArgs e)
        {
            if (e.ModifierKeys != ModifierKeys.Control)
            {
                return;
            }
            switch (e.Key)
            {
                case Key.S:
                    SaveCommand.Execute(null);
                    e.Handled = true;
                    break;
                case Key.Z:
                    if (CanUndo)
                    {
                        Undo();
                        e.Handled = true;
                    }
                    break;
                case Key.Y:
                    if (CanRedo)
                    {
                        Redo();
                        e.Handled = true;
                    }
                    break;
            }
        }

        #endregion
    }
}
