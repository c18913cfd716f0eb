/*
 * Backs a WPF bulk-print window: it keeps a list of loaded documents, exposes the current item's
 * page, printer, paper, duplex, margin and watermark choices as bindable properties, and draws a
 * preview of the current page. Files enter through a caller-supplied loader. Each setting change
 * is written into the current document by SetPrintSettings and then answered by a debounced
 * preview render on the UI dispatcher. Switching the current item first writes the settings to the
 * outgoing document, then reloads the page numbers from the incoming one. Print applies the same
 * settings to each checked item in turn before printing it, so all checked documents share the
 * window's choices.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Microsoft.Win32;
using TorlaVex.AnalysisReport;
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.Drawing.Text;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using FontFamily = System.Drawing.FontFamily;
using PaperSize = System.Drawing.Printing.PaperSize;
using Size = System.Windows.Size;

namespace PdfPrint;

/// <summary>
/// View model whose properties are the single shared source of print settings; documents hold no
/// independent settings until SetPrintSettings copies these values into them.
/// </summary>
public class XBulkPrintWindowVm : ViewModelBase
{
    /// <summary>
    /// Both handlers are attached once here: list changes can reset the range mode, and margin
    /// edits re-render the preview.
    /// </summary>
    public XBulkPrintWindowVm()
    {
        XBulkPrintList.CollectionChanged += XBulkPrintList_CollectionChanged;
        Margin.PropertyChanged += Margin_PropertyChanged;
    }

    /// <summary>
    /// Items loaded by OpenFileDialog; an item's IsChecked flag selects it for Print and for
    /// RemoveCheckedPrintItems.
    /// </summary>
    public XBulkPrintList XBulkPrintList { get; } = new();

    public ObservableCollection<string> PrinterCollection { get; } = new();

    public ObservableCollection<PaperSize> PaperSizeCollection { get; } = new();

    //双面打印项
    public ObservableCollection<DuplexItem> DuplexCollection { get; } = new()
    {
        new DuplexItem { Value = Duplex.Simplex },
        new DuplexItem { Value = Duplex.Vertical },
        new DuplexItem { Value = Duplex.Horizontal }
    };

    /// <summary>
    /// Passed unchanged to the open-file dialog; callers can narrow it to the formats their loader
    /// accepts.
    /// </summary>
    public string Filter { get; set; } = "All Files|*.*";

    /// <summary>
    /// With two or more items, any SomePages or CurrentPage choice falls back to AllPages. A single
    /// item keeps whatever range mode was chosen.
    /// </summary>
    private void XBulkPrintList_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        if (XBulkPrintList.Count > 1 && PrintRange != XPrintRange.AllPages)
            PrintRange = XPrintRange.AllPages;
    }

    #region View

    public XBulkPrintWindow View { get; set; }

    public ICommand PreviewImageFocusCommand =>
        _previewImageFocusCommand ??= new RelayCommand(PreviewImageFocus);

    /// <summary>
    /// Works only after View has been set; with no view attached the call does nothing.
    /// </summary>
    public void PreviewImageFocus()
    {
        View?.previewImage.Focus();
    }

    #endregion

    #region IO

    /// <summary>
    /// Turns a full file path into a document; returning null makes OpenFileDialog skip that file,
    /// and while this is unset the dialog is never shown.
    /// </summary>
    public Func<string, XPrintDocument> LoadPrintDocumentFunc { get; set; }
    private ICommand _previewImageFocusCommand;

    //当前打印对象项
    public XBulkPrintListItem CurrentPrintItem
    {
        get => _currentPrintItem;
        // The outgoing document receives the current settings before the field changes, so its
        // page number and options are kept. The incoming one then has the settings written into it
        // and its page numbers read back; the page commands re-query CanExecute, and the printer
        // list is filled the first time any document arrives.
        set
        {
            SetPrintSettings(_currentPrintItem?.Document);

            _currentPrintItem = value;
            RaisePropertyChanged(() => CurrentPrintItem);
            UpdateUIPageNoInfo(_currentPrintItem?.Document);

            SetPrintSettings(_currentPrintItem?.Document);
            UpdateUIPageNoInfo(_currentPrintItem?.Document);
            PreviousPageCommand.RaiseCanExecuteChanged();
            NextPageCommand.RaiseCanExecuteChanged();
            TryInitPrinterCollection(_currentPrintItem?.Document);
        }
    }

    /*
     Process 打开文件对话框窗口
    */
    public RelayCommand OpenFileDialogCommand
    {
        get
        {
            return _openFileDialogCommand ?? (_openFileDialogCommand = new RelayCommand(OpenFileDialog));
        }
    }

    /// <summary>
    /// Loads every selected file that is not already listed. Paths are compared case-insensitively,
    /// so picking the same file twice, or one already loaded, adds nothing.
    /// </summary>
    public void OpenFileDialog()
    {
        if (LoadPrintDocumentFunc == null)
            return;

        var dlg = new OpenFileDialog
        {
            Filter = Filter,
            Multiselect = true
        };

        var result = dlg.ShowDialog();

        if (result != true) return;
        if (dlg.FileNames?.Count() < 1)
            return;
        foreach (var fullFileName in dlg.FileNames)
        {
            if (XBulkPrintList.Any(p =>
                    p.FullFileName?.Equals(fullFileName, StringComparison.OrdinalIgnoreCase) ?? false)) continue;

            // A loader exception drops only that file; the remaining selected files are still
            // tried.
            try
            {
                var printDocument = LoadPrintDocumentFunc(fullFileName);
                if (printDocument == null)
                    continue;

                XBulkPrintList.Add(new XBulkPrintListItem
                {
                    FullFileName = fullFileName,
                    Document = printDocument,
                    IsChecked = true
                });

                // Only the first file loaded into an empty list becomes current; later files leave
                // the selection alone.
                if (CurrentPrintItem == null)
                    CurrentPrintItem = XBulkPrintList.FirstOrDefault();
            }
            catch
            {
            }
        }
    }

    public RelayCommand<XBulkPrintListItem> RemovePrintItemCommand
    {
        get
        {
            return _removePrintItemCommand ??
                   (_removePrintItemCommand = new RelayCommand<XBulkPrintListItem>(RemovePrintItem));
        }
    }

    /// <summary>
    /// The current item is replaced by the first remaining one only when CurrentPrintItem is
    /// already null.
    /// </summary>
    public void RemovePrintItem(XBulkPrintListItem item)
    {
        if (item == null)
            return;

        XBulkPrintList.Remove(item);
        if (CurrentPrintItem == null)
            CurrentPrintItem = XBulkPrintList.FirstOrDefault();
    }


    public RelayCommand RemoveCheckedPrintItemsCommand
    {
        get
        {
            return _removeCheckedPrintItemsCommand ??
                   (_removeCheckedPrintItemsCommand = new RelayCommand(RemoveCheckedPrintItems));
        }
    }

    /// <summary>
    /// The items are copied to an array first because removing while enumerating the live Where
    /// query would change the collection under it.
    /// </summary>
    public void RemoveCheckedPrintItems()
    {
        var removeItems = XBulkPrintList.Where(p => p.IsChecked).ToArray();

        if (removeItems.Count() == 0)
            return;

        foreach (var item in removeItems) XBulkPrintList.Remove(item);

        if (CurrentPrintItem == null)
            CurrentPrintItem = XBulkPrintList.FirstOrDefault();
    }

    //当前预览打印页码
    public int CurrentPageNo
    {
        get => _currentPageNo;
        // Clamps to 1 at the low end and then to MaximumPage at the high end, so the upper bound
        // wins. With no document MaximumPage is 0, so a value of 0 is raised to 1 and then lowered
        // back to 0. Every accepted change schedules a preview render.
        set
        {
            _currentPageNo = value;
            if (_currentPageNo < 1)
                _currentPageNo = 1;
            if (_currentPageNo > MaximumPage)
                _currentPageNo = MaximumPage;
            RaisePropertyChanged(() => CurrentPageNo);
            PreviousPageCommand.RaiseCanExecuteChanged();
            NextPageCommand.RaiseCanExecuteChanged();
            TryRenderPageImageAsyncAndSetting(CurrentPrintItem?.Document);
        }
    }

    //当前打印机
    public string SelectedPrinter
    {
        get => _selectedPrinter;
        // Picking a printer reloads the paper sizes and duplex choice from the current document's
        // printer settings; with no current document both lookups leave their state as it is,
        // except that CanDuplex becomes false.
        set
        {
            _selectedPrinter = value;
            RaisePropertyChanged(() => SelectedPrinter);
            TryInitPaperSizeCollection(CurrentPrintItem?.Document);
            TryInitDuplex(CurrentPrintItem?.Document);
        }
    }
#pragma warning disable CA1416

    /// <summary>
    /// Printer and paper size captured from the first document seen; later lists use them to choose
    /// a starting selection.
    /// </summary>
    private string _defaultPrinter;
    private PaperSize _defaultPaperSize;

    /// <summary>
    /// Runs its body only while the printer list is empty, so the defaults come from the first
    /// document passed in. Assigning SelectedPrinter cascades into the paper-size and duplex setup.
    /// </summary>
    private void TryInitPrinterCollection(XPrintDocument document = null)
    {
        if (PrinterCollection.Count > 0)
            return;
        try
        {
            if (document != null)
            {
                _defaultPrinter = document.PrinterSettings.PrinterName;
                _defaultPaperSize = document.DefaultPageSettings.PaperSize;
            }

            PrinterCollection.Clear();

            foreach (string item in PrinterSettings.InstalledPrinters)
            {
                // This one installed printer name is left out of the list on purpose; every other
                // installed printer is listed.
                if ("导出为WPS PDF".Equals(item))
                {
                    continue;
                }

                PrinterCollection.Add(item);
            }

            // FirstOrDefault yields null when the captured default printer is not installed, and
            // the next check then falls back to the first listed printer.
            if (!string.IsNullOrWhiteSpace(_defaultPrinter))
                SelectedPrinter = PrinterCollection.FirstOrDefault(p => p == _defaultPrinter);

            if (SelectedPrinter == null)
                SelectedPrinter = PrinterCollection.FirstOrDefault();
        }
        catch
        {
        }
    }
#pragma warning restore CA1416

    /// <summary>
    /// Lists the sizes reported by the document's PrinterSettings and reselects the captured
    /// default by Kind, not by reference, because each lookup yields new PaperSize objects; failing
    /// that it takes the first size.
    /// </summary>
    private void TryInitPaperSizeCollection(XPrintDocument document)
    {
        if (document == null)
            return;
        try
        {
            PaperSizeCollection.Clear();
            foreach (var item in document.PrinterSettings.PaperSizes)
                PaperSizeCollection.Add(item as PaperSize);

            if (_defaultPaperSize != null)
                SelectedPaperSize = PaperSizeCollection.FirstOrDefault(p => p.Kind == _defaultPaperSize.Kind);

            if (SelectedPaperSize == null)
                SelectedPaperSize = PaperSizeCollection.FirstOrDefault();
        }
        catch
        {
        }
    }

    /// <summary>
    /// DuplexCollection holds only Simplex, Vertical and Horizontal, so a printer reporting
    /// Duplex.Default finds no match and falls back to the first entry, Simplex.
    /// </summary>
    private void TryInitDuplex(XPrintDocument document)
    {
        if (document == null || !document.PrinterSettings.CanDuplex)
        {
            CanDuplex = false;
            return;
        }

        CanDuplex = true;
        SelectedDuplex = DuplexCollection.FirstOrDefault(p => p.Value == document.PrinterSettings.Duplex);

        if (SelectedDuplex == null)
            SelectedDuplex = DuplexCollection.FirstOrDefault();
    }

    //打印份数
    public short Copies
    {
        get => _copies;
        set
        {
            _copies = value;
            RaisePropertyChanged(() => Copies);
        }
    }

    //页码最小值
    public int MinimumPage { get => _minimumPage; set { _minimumPage = value; RaisePropertyChanged(() => MinimumPage); } }

    //页码最大值
    public int MaximumPage
    {
        get => _maximumPage;
        // Only stores and raises; CurrentPageNo clamps against this value, so UpdateUIPageNoInfo
        // must set it before the page number.
        set
        {
            _maximumPage = value;
            RaisePropertyChanged(() => MaximumPage);
        }
    }
    //当前打印纸张方向
    public XPrintPaperOrientation PrintPaperOrientation
    {
        get => _printPaperOrientation;
        set
        {
            _printPaperOrientation = value;
            RaisePropertyChanged(() => PrintPaperOrientation);
            TryRenderPageImageAsyncAndSetting(CurrentPrintItem?.Document);
        }
    }

    //当前打印范围
    public XPrintRange PrintRange
    {
        // Changing the mode does not write to the document; it takes effect the next time
        // SetPrintSettings runs.
        get => _printRange;
        set
        {
            _printRange = value;
            RaisePropertyChanged(() => PrintRange);
        }
    }

    //打印范围某些页文本
    public string PrintRangeSomePagesText
    {
        get => _printRangeSomePagesText;
        // Accepts "n" or "n-m". The bounds come from GetPrintRange, which parses this text only
        // when PrintRange is SomePages; in other modes they are the all-pages or current-page
        // limits. Each bound is clamped to MinimumPage..MaximumPage: with pages 1..10, "0-20"
        // becomes "1-10". A reversed range such as "8-3" is flagged as an error. A null value
        // makes Regex.IsMatch throw, which the catch turns into an error.
        set
        {
            _printRangeSomePagesText = value;
            try
            {
                PrintRangeSomePagesTextError =
                    !Regex.IsMatch(_printRangeSomePagesText, @"(^([0-9]+)(-)([0-9]+)$)|(^[0-9]+$)");
                if (!PrintRangeSomePagesTextError)
                {
                    GetPrintRange(CurrentPrintItem?.Document, out var from, out var to);
                    bool isChanged = false;
                    if (from < MinimumPage)
                    {
                        from = MinimumPage;
                        isChanged = true;
                    }

                    if (from > MaximumPage)
                    {
                        from = MaximumPage;
                        isChanged = true;
                    }

                    if (to < MinimumPage)
                    {
                        to = MinimumPage;
                        isChanged = true;
                    }

                    if (to > MaximumPage)
                    {
                        to = MaximumPage;
                        isChanged = true;
                    }

                    if (to < from)
                    {
                        PrintRangeSomePagesTextError = true;
                    }

                    // The corrected text goes into the backing field directly, so the setter does
                    // not run again on its own output.
                    if (isChanged)
                    {
                        if (to == from)
                            _printRangeSomePagesText = $"{to}";
                        else
                            _printRangeSomePagesText = $"{from}-{to}";
                    }
                }
            }
            catch
            {
                PrintRangeSomePagesTextError = true;
            }

            RaisePropertyChanged(() => PrintRangeSomePagesText);
        }
    }

    //打印范围某些页文本，是否错误
    public bool PrintRangeSomePagesTextError
    {
        get => _printRangeSomePagesTextError;
        set
        {
            _printRangeSomePagesTextError = value;
            RaisePropertyChanged(() => PrintRangeSomePagesTextError);
        }
    }

    //当前打印纸张大小
    public PaperSize SelectedPaperSize
    {
        get => _selectedPaperSize;
        // The paper size is applied to the document before the preview is scheduled, so the next
        // render uses it.
        set
        {
            _selectedPaperSize = value;
            RaisePropertyChanged(() => SelectedPaperSize);
            TryRenderPageImageAsyncAndSetting(CurrentPrintItem?.Document);
        }
    }

    //当前双面打印模式
    public DuplexItem SelectedDuplex
    {
        get => _selectDuplex;
        set
        {
            _selectDuplex = value;
            RaisePropertyChanged(() => SelectedDuplex);
        }
    }

    //是否支持双面
    public bool CanDuplex
    {
        get => _canDuplex;
        set
        {
            _canDuplex = value;
            RaisePropertyChanged(() => CanDuplex);
        }
    }

    //是否边距打印
    public bool MarginEnabled
    {
        get => _marginEnabled;
        set
        {
            _marginEnabled = value;
            RaisePropertyChanged(() => MarginEnabled);
            TryRenderPageImageAsyncAndSetting(_currentPrintItem?.Document);
        }
    }

    //边距
    public PrintAreaMargin Margin { get; } = new();

    /// <summary>
    /// Margin edits re-render only while a document is current; with none there is nothing to apply
    /// them to.
    /// </summary>
    private void Margin_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if (_currentPrintItem?.Document == null)
            return;

        var doc = _currentPrintItem.Document;
        TryRenderPageImageAsyncAndSetting(doc);
    }

    /// <summary>
    /// Copies every view-model setting into one document. Paper size and orientation are written
    /// before the page bounds are copied to PrinterSettingsCache, so the cached bounds reflect the
    /// new page setup. Any range mode outside the three known values is written as CurrentPage.
    /// </summary>
    private void SetPrintSettings(XPrintDocument document)
    {
        if (document == null)
            return;

        document.CurrentPrintNo = CurrentPageNo;
        document.XPrintSettings.PrintMode = PrintMode;
        document.PrinterSettings.Copies = Copies;
        document.PrinterSettings.PrinterName = SelectedPrinter;
        document.DefaultPageSettings.PaperSize = SelectedPaperSize;
        document.DefaultPageSettings.Landscape = PrintPaperOrientation == XPrintPaperOrientation.Horizontal;
        document.PrinterSettingsCache.Bounds = document.DefaultPageSettings.Bounds;
        switch (PrintRange)
        {
            case XPrintRange.AllPages:
                document.PrinterSettings.PrintRange = System.Drawing.Printing.PrintRange.AllPages;
                break;
            case XPrintRange.SomePages:
                document.PrinterSettings.PrintRange = System.Drawing.Printing.PrintRange.SomePages;
                break;
            case XPrintRange.CurrentPage:
                document.PrinterSettings.PrintRange = System.Drawing.Printing.PrintRange.CurrentPage;
                break;
            default:
                document.PrinterSettings.PrintRange = System.Drawing.Printing.PrintRange.CurrentPage;
                break;
        }

        GetPrintRange(document, out var fromPage, out var toPage);

        document.PrinterSettings.FromPage = fromPage;
        document.PrinterSettings.ToPage = toPage;

        // With margins disabled the document gets zero margins, not the printer's own defaults.
        if (MarginEnabled)
        {
            document.DefaultPageSettings.Margins = Margin.ToDocumentPrintMargin();
        }
        else
        {
            document.DefaultPageSettings.Margins = new Margins(0, 0, 0, 0);
        }

        // Duplex is written only when the printer supports it and a choice exists; otherwise the
        // document keeps its existing value.
        if (CanDuplex)
        {
            if (SelectedDuplex != null)
                document.PrinterSettings.Duplex = SelectedDuplex.Value;
        }

        // CurrentFont and FontBrush create a new Font and a new SolidBrush on each read, so every
        // call hands the document fresh objects.
        document.WatermarkSettings.DrawWatermarkEnabled = WatermarkEnabled;
        document.WatermarkSettings.Text = WatermarkText;
        document.WatermarkSettings.Font = CurrentFont;
        document.WatermarkSettings.Angle = WatermarkAngle;
        document.WatermarkSettings.VGap = VGap;
        document.WatermarkSettings.HGap = HGap;
        document.WatermarkSettings.Brush = FontBrush;
        document.WatermarkSettings.Dock = WatermarkDock;
    }

    /// <summary>
    /// Order matters: the page limits are set before CurrentPageNo so its clamp uses them, and the
    /// range text is reset last. With no document the text "0-0" goes through the range setter:
    /// GetPrintRange gives 1 and 1, both are clamped down to the maximum of 0, and the stored text
    /// becomes "0".
    /// </summary>
    private void UpdateUIPageNoInfo(XPrintDocument document)
    {
        if (document == null)
        {
            MaximumPage = 0;
            MinimumPage = 0;
            CurrentPageNo = 0;
            PrintRangeSomePagesText = $"{MinimumPage}-{MaximumPage}";
        }
        else
        {
            MaximumPage = document.MaxPrintNo;
            MinimumPage = document.MinPrintNo;
            CurrentPageNo = document.CurrentPrintNo;
            PrintRangeSomePagesText = $"{MinimumPage}-{MaximumPage}";
        }
    }

    /// <summary>
    /// Produces the page span for the current mode. SomePages splits the text on '-': "5" gives 5
    /// to 5 and "3-7" gives 3 to 7. Unparsable text, no document, or an unknown mode all give 1 to
    /// 1.
    /// </summary>
    private void GetPrintRange(XPrintDocument document, out int fromPage, out int toPage)
    {
        if (document == null)
        {
            fromPage = 1;
            toPage = 1;
            return;
        }

        if (PrintRange == XPrintRange.AllPages)
        {
            fromPage = document.MinPrintNo;
            toPage = document.MaxPrintNo;
        }
        else if (PrintRange == XPrintRange.SomePages)
        {
            try
            {
                var arr = PrintRangeSomePagesText.Split('-');
                if (arr.Length == 1)
                {
                    fromPage = int.Parse(arr[0]);
                    toPage = int.Parse(arr[0]);
                }
                else
                {
                    fromPage = int.Parse(arr[0]);
                    toPage = int.Parse(arr[1]);
                }
            }
            catch
            {
                fromPage = 1;
                toPage = 1;
            }
        }
        else if (PrintRange == XPrintRange.CurrentPage)
        {
            fromPage = CurrentPageNo;
            toPage = CurrentPageNo;
        }
        else
        {
            fromPage = 1;
            toPage = 1;
        }
    }

    //打印模式
    public XPrintMode PrintMode
    {
        get => _printMode;
        // The page limits are reread from the document after the mode is written into it, so the
        // limits and range text follow the new mode.
        set
        {
            _printMode = value;
            RaisePropertyChanged(() => PrintMode);
            SetPrintSettings(_currentPrintItem?.Document);
            UpdateUIPageNoInfo(_currentPrintItem?.Document);
        }
    }

    //页面预览图片
    public ImageSource PageImage { get => _pageImage; set { _pageImage = value; RaisePropertyChanged(() => PageImage); } }
    /// <summary>
    /// Created on first use and then reused for every render request.
    /// </summary>
    private DispatcherTimer _renderTimer;
    private readonly object _renderLock = new();
    /// <summary>
    /// Debounces preview rendering: toggling IsEnabled off and on restarts the 100 ms interval, so
    /// a burst of setting changes produces a single render 100 ms after the last one. The document
    /// argument only receives the settings; the render itself uses whatever item is current when
    /// the timer fires.
    /// </summary>
    private void TryRenderPageImageAsyncAndSetting(XPrintDocument document, bool updateSetting = true)
    {
        if (updateSetting)
            SetPrintSettings(document);

        if (_renderTimer == null)
        {
            lock (_renderLock)
            {
                if (_renderTimer == null)
                {
                    _renderTimer = new DispatcherTimer();
                    _renderTimer.Interval = TimeSpan.FromMilliseconds(100);
                    _renderTimer.Tick += _renderTimer_Tick;
                }
            }
        }

        _renderTimer.IsEnabled = false;
        _renderTimer.IsEnabled = true;
    }

    /// <summary>
    /// The timer is stopped first so each request renders once rather than every 100 ms.
    /// </summary>
    private void _renderTimer_Tick(object sender, EventArgs e)
    {
        _renderTimer.IsEnabled = false;
        TryRenderPageImage(_currentPrintItem?.Document);
    }

    /// <summary>
    /// Renders the current page to PNG in memory and decodes it with BitmapCacheOption.OnLoad,
    /// which reads the whole image at once so the stream can be disposed right after. Any rendering
    /// failure clears the preview rather than propagating.
    /// </summary>
    private void TryRenderPageImage(XPrintDocument document)
    {
        if (document == null)
        {
            PageImage = null;
            return;
        }

        try
        {
            using (var ms = new MemoryStream())
            {
                using (var img = document.RenderPreviewImage(CurrentPageNo))
                {
                    img.Save(ms, ImageFormat.Png);
                    ms.Position = 0;
                    PageImage =
                        BitmapFrame.Create(ms, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
                }
            }
        }
        catch
        {
            PageImage = null;
        }
    }

    //关闭委托
    public Action CloseAction { get; set; }

    //关闭
    public RelayCommand CloseCommand
    {
        get { return _closeCommand ?? (_closeCommand = new RelayCommand(Close)); }
    }

    /// <summary>
    /// Clearing CurrentPrintItem writes settings back to the old document one last time and resets
    /// the page fields to zero. The view is closed next, and a collect, finalizer wait and second
    /// collect then run so objects waiting on finalizers are also reclaimed.
    /// </summary>
    public void Close()
    {
        PageImage = null;
        XBulkPrintList.Clear();
        CurrentPrintItem = null;


        CloseAction?.Invoke();

        GC.Collect();
        GC.WaitForPendingFinalizers();
        GC.Collect();
    }

    //打印
    public RelayCommand PrintCommand
    {
        get { return _printCommand ?? (_printCommand = new RelayCommand(Print)); }
    }

    /// <summary>
    /// Each checked document is given the current shared settings just before printing; a failure
    /// reports that file's name and moves on to the next.
    /// </summary>
    public void Print()
    {
        // The query is lazy, so Count and the loop each enumerate the list; nothing in the loop
        // changes membership or IsChecked.
        var printList = XBulkPrintList.Where(p => p.IsChecked);
        if (printList.Count() == 0)
            return;

        AnalysisReportHelper.Report_CustomEvent("开始-PDF打印");

        foreach (var item in printList)
        {
            try
            {
                SetPrintSettings(item.Document);
                item.Document.Print();
            }
            catch
            {
                System.Windows.MessageBox.Show($"\"{item.FileName}\"打印失败", "错误");
            }
        }
    }

    //上一页
    public RelayCommand PreviousPageCommand
    {
        get
        {
            return _previousPageCommand ?? (_previousPageCommand =
                       new RelayCommand(PreviousPage, CanPreviousPage));
        }
    }

    //下一页
    public RelayCommand NextPageCommand
    {
        get { return _nextPageCommand ?? (_nextPageCommand = new RelayCommand(NextPage, CanNextPage)); }
    }

    /// <summary>
    /// The lower bound is 1 here; the page number setter also enforces the upper bound.
    /// </summary>
    public void PreviousPage()
    {
        if (CurrentPageNo > 1)
            CurrentPageNo--;
    }

    /// <summary>
    /// Both page commands are disabled with no document; their CanExecute is re-queried whenever
    /// the page number or current item changes.
    /// </summary>
    public bool CanPreviousPage()
    {
        if (CurrentPrintItem?.Document == null)
            return false;

        if (CurrentPageNo <= 1)
            return false;

        return true;
    }

    public void NextPage()
    {
        if (CurrentPageNo < MaximumPage)
            CurrentPageNo++;
    }

    public bool CanNextPage()
    {
        if (CurrentPrintItem?.Document == null)
            return false;

        if (CurrentPageNo >= MaximumPage)
            return false;

        return true;
    }

    //开启水印打印
    public bool WatermarkEnabled
    {
        get => _watermarkEnabled;
        set
        {
            _watermarkEnabled = value;
            RaisePropertyChanged(() => WatermarkEnabled);
            TryRenderPageImageAsyncAndSetting(CurrentPrintItem?.Document);
        }
    }

    //水印文本
    private string _watermarkText = "示例水印";

    public string WatermarkText
    {
        get => _watermarkText;
        set
        {
            _watermarkText = value;
            RaisePropertyChanged(() => WatermarkText);
            TryRenderPageImageAsyncAndSetting(CurrentPrintItem?.Document);
        }
    }

    /// <summary>
    /// Loaded lazily on first read; that read also picks the starting font family, preferring the
    /// one named in the code and otherwise the first installed one, which schedules a preview
    /// render.
    /// </summary>
    public FontFamily[] FontFamilies
    {
        get
        {
            if (_fontFamilies == null)
            {
                using (InstalledFontCollection col = new InstalledFontCollection())
                {
                    _fontFamilies = col.Families;
                    CurrentFontFamily = _fontFamilies.FirstOrDefault(p => p.Name == "微软雅黑");
                    if (CurrentFontFamily == null)
                        CurrentFontFamily = _fontFamilies.FirstOrDefault();
                }
            }

            return _fontFamilies;
        }
    }

    public FontFamily CurrentFontFamily
    {
        get => _currentFontFamily;
        set
        {
            _currentFontFamily = value;
            RaisePropertyChanged(() => CurrentFontFamily);
            TryRenderPageImageAsyncAndSetting(CurrentPrintItem?.Document);
        }
    }

    //水印文本字体大小
    private int _fontSize = 32;

    /// <summary>
    /// Clamped to 1..72, so 0 becomes 1 and 100 becomes 72.
    /// </summary>
    public int FontSize
    {
        get => _fontSize;
        set
        {
            if (value < 1)
                _fontSize = 1;
            else if (value > 72)
                _fontSize = 72;
            else
                _fontSize = value;

            RaisePropertyChanged(() => FontSize);
            TryRenderPageImageAsyncAndSetting(CurrentPrintItem?.Document);
        }
    }

    /// <summary>
    /// Uses the named default font family whenever no family is selected yet.
    /// </summary>
    public Font CurrentFont
    {
        get
        {
            if (CurrentFontFamily == null)
                return new Font("微软雅黑", FontSize);
            return new Font(CurrentFontFamily, FontSize);
        }
    }

    //旋转角度
    private int _watermarkAngle = 45;

    /// <summary>
    /// Clamped to 0..360 degrees; -10 becomes 0.
    /// </summary>
    public int WatermarkAngle
    {
        get => _watermarkAngle;
        set
        {
            if (value < 0)
                _watermarkAngle = 0;
            else if (value > 360)
                _watermarkAngle = 360;
            else
                _watermarkAngle = value;

            RaisePropertyChanged(() => WatermarkAngle);
            TryRenderPageImageAsyncAndSetting(CurrentPrintItem?.Document);
        }
    }

    //垂直间隔
    private int _vGap = 40;

    /// <summary>
    /// Negative gaps become 0; there is no upper limit.
    /// </summary>
    public int VGap
    {
        get => _vGap;
        set
        {
            if (value < 0)
                _vGap = 0;
            else
                _vGap = value;

            RaisePropertyChanged(() => VGap);
            TryRenderPageImageAsyncAndSetting(CurrentPrintItem?.Document);
        }
    }

    //水平间隔
    private int _hGap = 40;

    public int HGap
    {
        get => _hGap;
        set
        {
            if (value < 0)
                _hGap = 0;
            else
                _hGap = value;

            RaisePropertyChanged(() => HGap);
            TryRenderPageImageAsyncAndSetting(CurrentPrintItem?.Document);
        }
    }

    /// <summary>
    /// When no color has been chosen this returns a new opaque red brush on each read without
    /// storing it.
    /// </summary>
    public SolidColorBrush FontColor
    {
        get { return _fontColor ?? new SolidColorBrush(System.Windows.Media.Color.FromRgb(255, 0, 0)); }
        set
        {
            _fontColor = value;
            RaisePropertyChanged(() => FontColor);
            TryRenderPageImageAsyncAndSetting(CurrentPrintItem?.Document);
        }
    }

    //水印透明度
    private int _transparency = 50;

    /// <summary>
    /// A percentage clamped to 0..100; FontBrush turns it into the alpha channel.
    /// </summary>
    public int Transparency
    {
        get => _transparency;
        set
        {
            if (value < 0)
                _transparency = 0;
            else if (value > 100)
                _transparency = 100;
            else
                _transparency = value;

            RaisePropertyChanged(() => Transparency);
            TryRenderPageImageAsyncAndSetting(CurrentPrintItem?.Document);
        }
    }

    /// <summary>
    /// Alpha is 255 × (1 − Transparency/100), truncated: 50 gives 127, 0 gives 255 (opaque) and 100
    /// gives 0 (invisible). RGB comes from FontColor.
    /// </summary>
    public SolidBrush FontBrush
    {
        get
        {
            return new SolidBrush(System.Drawing.Color.FromArgb(
                (int)(255 * (1 - Transparency / 100.0)),
                FontColor.Color.R, FontColor.Color.G, FontColor.Color.B));
        }
    }

    //水印居中靠边
    private XWatermarkDock _watermarkDock;

    public XWatermarkDock WatermarkDock
    {
        get => _watermarkDock;
        set
        {
            _watermarkDock = value;
            RaisePropertyChanged(() => WatermarkDock);
            TryRenderPageImageAsyncAndSetting(CurrentPrintItem?.Document);
        }
    }

    //是否显示颜色选择器
    private bool _showColorPicker;

    public bool ShowColorPicker
    {
        get { return _showColorPicker; }
        set
        {
            _showColorPicker = value;
            RaisePropertyChanged(() => ShowColorPicker);
        }
    }

    /// <summary>
    /// The picker is hidden even when the selection is cancelled with null, in which case the color
    /// stays as it was.
    /// </summary>
    public void SetFontColor(SolidColorBrush color)
    {
        ShowColorPicker = false;
        if (color == null)
            return;

        FontColor = color;
    }

    public ICommand SetFontColorCommand =>
        _setFontColorCommand ??= new RelayCommand<SolidColorBrush>(SetFontColor);

    public ICommand ShowColorPickerCommand =>
        _showColorPickerCommand ??= new RelayCommand(() => { ShowColorPicker = true; });

    private ICommand _setFontColorCommand;
    private ICommand _showColorPickerCommand;
    private FontFamily[] _fontFamilies;
    private RelayCommand _openFileDialogCommand;
    private RelayCommand<XBulkPrintListItem> _removePrintItemCommand;
    private RelayCommand _removeCheckedPrintItemsCommand;


    /// <summary>
    /// Backing fields for the bindable properties; each setter above stores into one of these and
    /// then raises its own change notification.
    /// </summary>
    private XBulkPrintListItem _currentPrintItem;
    private int _currentPageNo;
    private string _selectedPrinter;
    private short _copies = 1;
    private int _minimumPage;
    private int _maximumPage;
    private XPrintPaperOrientation _printPaperOrientation;
    private XPrintRange _printRange;
    private string _printRangeSomePagesText;
    private bool _printRangeSomePagesTextError;
    private PaperSize _selectedPaperSize;
    private DuplexItem _selectDuplex;
    private bool _canDuplex;
    private bool _marginEnabled;
    private XPrintMode _printMode;
    private ImageSource _pageImage;
    private RelayCommand _closeCommand;
    private RelayCommand _printCommand;
    private RelayCommand _previousPageCommand;
    private RelayCommand _nextPageCommand;
    private bool _watermarkEnabled;
    private FontFamily _currentFontFamily;
    private SolidColorBrush _fontColor;

    #endregion
}
