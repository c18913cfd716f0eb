/*
 * Hosts a PDF editor inside a tab page and links it to its view model in both directions. The plug
 * class reads an argument array (path first, optional password second) to decide whether a file
 * can be opened, to build the page with a PdfEditorPageVm, and to recognise its own pages. Once
 * the page's DataContext is a PdfEditorPageVm, one handler per message type is registered with
 * that view model as recipient. Each handler forwards to the pdfEditor control or sets the tab
 * title. Editor event handlers feed undo/redo state and undone/redone notifications back to the
 * view model, reading it from DataContext on each call.
 */
using SoltaRel.Extensions.Controls;
using SoltaRel.Extensions.Plugs;
using LantanexUI;
using PelroDor.Pdf;
using PelroDor.Pdf.Wpf.Controls;
using PelroDor.Pdf.Wpf.Events;
using PelroDor.Pdf.Wpf.Transactions;
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PdfTabPlug
{
    /// <summary>
    /// PdfEditorPage.xaml 的交互逻辑
    /// </summary>
    public partial class PdfEditorPage : TabPage
    {
        /// <summary>
        /// Yields null whenever DataContext is not a PdfEditorPageVm, so callers must null-check,
        /// as the mouse-wheel handler does with ?.
        /// </summary>
        public PdfEditorPageVm Vm { get => DataContext as PdfEditorPageVm; }

        public PdfEditorPage()
        {
            InitializeComponent();
        }

        private void TabPage_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // A DataContext that is null or of another type registers nothing, so messages sent to
            // that view model reach no handler here.
            var vm = DataContext as PdfEditorPageVm;
            if (vm != null)
            {
                Messenger.Default.Register<PdfEditorPageVm, ScrollToPageMessage>(vm, ScrollToPageMessageHandler);
                Messenger.Default.Register<PdfEditorPageVm, PdfEditorFocusMessage>(vm, PdfEditorFocusMessageHandler);
                Messenger.Default.Register<PdfEditorPageVm, ScrollToPagePointMessage>(vm, ScrollToPagePointMessageHandler);
                Messenger.Default.Register<PdfEditorPageVm, PdfEditorPushTransactionMessage>(vm, PdfEditorPushTransactionMessageHandler);
                Messenger.Default.Register<PdfEditorPageVm, PdfEditorUpdateDocLayoutMessage>(vm, PdfEditorUpdateDocLayoutMessageHandler);
                Messenger.Default.Register<PdfEditorPageVm, PdfEditorUndoMessage>(vm, PdfEditorUndoMessageHandler);
                Messenger.Default.Register<PdfEditorPageVm, PdfEditorRedoMessage>(vm, PdfEditorRedoMessageHandler);
                Messenger.Default.Register<PdfEditorPageVm, SetPdfEditorPageTitleMessage>(vm, SetPdfEditorPageTitleMessageHandler);
            }
        }

       

        private void SetPdfEditorPageTitleMessageHandler(PdfEditorPageVm recipient, SetPdfEditorPageTitleMessage message)
        {
            this.Title = message.Title;
        }

        private void PdfEditorRedoMessageHandler(PdfEditorPageVm recipient, PdfEditorRedoMessage message)
        {
            pdfEditor.Redo();
        }

        private void PdfEditorUndoMessageHandler(PdfEditorPageVm recipient, PdfEditorUndoMessage message)
        {
            pdfEditor.Undo();
        }

        private void ScrollToPageMessageHandler(PdfEditorPageVm recipient, ScrollToPageMessage message)
        {
            pdfEditor.ScrollToPage(message.PageIndex);
        }

        private void ScrollToPagePointMessageHandler(PdfEditorPageVm recipient, ScrollToPagePointMessage message)
        {
            // The message constructor takes top before left, but the point is built from Left then
            // Top: new ScrollToPagePointMessage(2, 100f, 30f) scrolls page index 2 to the point
            // (30, 100).
            pdfEditor.ScrollToPoint(message.PageIndex, new FS_POINTF(message.Left, message.Top));
        }

        private void PdfEditorFocusMessageHandler(PdfEditorPageVm recipient, PdfEditorFocusMessage message)
        {
            pdfEditor.Focus();
        }

        private void PdfEditorPushTransactionMessageHandler(PdfEditorPageVm recipient, PdfEditorPushTransactionMessage message)
        {
            pdfEditor.PushTransaction(message.Transaction);
        }

        private void PdfEditorUpdateDocLayoutMessageHandler(PdfEditorPageVm recipient, PdfEditorUpdateDocLayoutMessage message)
        {
            pdfEditor.UpdateDocLayout();
        }

        private void pdfEditor_CurrentPageChanged(object sender, EventArgs e)
        {
            // Scrolls only when the new current page is off screen, so a page change caused by
            // scrolling within the visible pages leaves the view where it is.
            if (!pdfEditor.VisiblePageIndexList.Contains(pdfEditor.CurrentIndex))
            {
                pdfEditor.ScrollToPage(pdfEditor.CurrentIndex);
            }
        }

        private void TabPage_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            Vm?.MouseWheel(e);
        }

        private void pdfEditor_CanUndoChanged(object sender, EventArgs e)
        {
            var vm = DataContext as PdfEditorPageVm;
            if (vm != null)
            {
                // Mirrors the editor's flag into the view model, which has no other way to read
                // it; without this the view model's CanUndo stays at its last copied value.
                vm.CanUndo = pdfEditor.CanUndo;
            }
        }

        private void pdfEditor_CanRedoChanged(object sender, EventArgs e)
        {
            var vm = DataContext as PdfEditorPageVm;
            if (vm != null)
            {
                vm.CanRedo = pdfEditor.CanRedo;
            }
        }

        private void pdfEditor_Undone(object sender, TransactionUndoneEventArgs e)
        {
            var vm = DataContext as PdfEditorPageVm;
            if (vm != null)
            { 
                // Passes the editor's event arguments through unchanged so the view model can
                // react to the specific transaction that was undone.
                vm.Undone(e);
            }
        }

        private void pdfEditor_Redone(object sender, TransactionDoneEventArgs e)
        {
            var vm = DataContext as PdfEditorPageVm;
            if (vm != null)
            {
                vm.Redone(e);
            }
        }
    }

    /// <summary>
    /// Message classes carry only the data their handler needs; the empty ones are told apart
    /// purely by type, which selects the handler.
    /// </summary>
    public class ScrollToPageMessage
    {
        public int PageIndex { get; }

        public ScrollToPageMessage(int pageIndex)
        {
            this.PageIndex = pageIndex;
        }
    }

    public class ScrollToPagePointMessage
    {
        public int PageIndex { get; }

        public float Top { get; }

        public float Left { get; }

        public ScrollToPagePointMessage(int pageIndex, float top, float left)
        {
            this.PageIndex = pageIndex;
            this.Top = top;
            this.Left = left;
        }
    }

    public class PdfEditorFocusMessage
    {
        public PdfEditorFocusMessage()
        {
        }
    }

    public class PdfEditorPushTransactionMessage
    {
        public ITransaction Transaction { get; }

        public PdfEditorPushTransactionMessage(ITransaction transaction)
        {
            this.Transaction = transaction;
        }
    }

    public class PdfEditorUpdateDocLayoutMessage
    {
        public PdfEditorUpdateDocLayoutMessage()
        {
        }
    }

    public class PdfEditorUndoMessage
    {
        public PdfEditorUndoMessage()
        {
        }
    }

    public class PdfEditorRedoMessage
    {
        public PdfEditorRedoMessage()
        {
        }
    }

    public class SetPdfEditorPageTitleMessage
    {
        public string Title { get; }

        public SetPdfEditorPageTitleMessage(string title)
        {
            this.Title = title;
        }
    }

    public class PdfEditorPagePlug : IPagePlug
    {
        public string Id => "lantanex://pdf";

        public SupportedFileInfo[] SupportedFileInfos => new SupportedFileInfo[] {
            new SupportedFileInfo(){ FileExtension=".pdf",Desc="L_PdfTab_Pdf_Desc"}
        };

        /// <summary>
        /// The keys PdfEditorPageVm.OnShortcutsKeyDown handles.
        /// </summary>
        public ShortcutsKeyInfo[] ShortcutsKeyInfos { get; } = new ShortcutsKeyInfo[] {
            new ShortcutsKeyInfo(){ Key=Key.S,ModifierKeys=ModifierKeys.Control},
            new ShortcutsKeyInfo(){ Key=Key.Z,ModifierKeys=ModifierKeys.Control},
            new ShortcutsKeyInfo(){ Key=Key.Y,ModifierKeys=ModifierKeys.Control},
        };

        /// <summary>
        /// Does nothing; the plug needs no setup before use.
        /// </summary>
        public void Init()
        {

        }

        /// <summary>
        /// Accepts args like {"a.pdf"} (path "a.pdf", password null) or {"a.pdf", "pw"}; returns
        /// false for null, empty, or a blank first entry such as {" "}, and ignores any entries
        /// after the second.
        /// </summary>
        private bool TryGetPathAndPassword(string[] args, out string path, out string password)
        {
            path = null;
            password = null;
            if (args == null || args.Length == 0 || string.IsNullOrWhiteSpace(args[0]))
            {
                return false;
            }
            path = args[0];
            if (args.Length > 1)
            {
                password = args[1];
            }
            return true;
        }

        public bool CanOpenFile(string[] args)
        {
            if (!TryGetPathAndPassword(args, out var path, out var password))
            {
                return false;
            }
            foreach (var item in this.SupportedFileInfos)
            {
                // The stored extension includes the dot and matching ignores case, so "Report.PDF"
                // is accepted while "notpdf" is not.
                if (path.EndsWith(item.FileExtension, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }

        public string CreatePageID(string[] args)
        {
            // With no arguments each call yields a fresh GUID, so such IDs never repeat.
            if (args.Length == 0)
            {
                return Guid.NewGuid().ToString();
            }
            else
            {
                // Built from the path alone, so the same file opened with different passwords gets
                // the same ID, e.g. {"C:\\d\\a.pdf", "pw"} gives "file_C:\\d\\a.pdf".
                return "file_" + args[0];
            }
        }

        public string GetIconPath(string[] args)
        {
            return "pack://application:,,,/PdfTabPlug;component/Resources/pdf.ico";
        }

        public ResourceDictionary GetLangRes(string name)
        {
            // The language name becomes the file name, e.g. "en" loads
            // "/PdfTabPlug;component/Langs/en.xaml".
            return CUI.LoadXaml<ResourceDictionary>("/PdfTabPlug;component/Langs/" + name + ".xaml");
        }

        public TabPage LoadPage(string[] args)
        {
            // Uses the same argument rules as CanOpenFile; arguments without a usable path throw
            // instead of returning false.
            if (!TryGetPathAndPassword(args, out var path, out var password))
            {
                throw new ArgumentException();
            }
            // The tab title is only the file name, e.g. "C:\\d\\a.pdf" becomes "a.pdf"; the view
            // model receives the full path and the optional password.
            var n = Path.GetFileName(path);
            return new PdfEditorPage()
            {
                Title = n,
                DataContext = new PdfEditorPageVm(path, password),
            };
        }

        public bool IsMyPage(Page page)
        {
            if (page is null)
            {
                return false;
            }
            // Compares exact types, so a subclass of PdfEditorPage would not count as this plug's
            // page, unlike an is check.
            return page.GetType() == typeof(PdfEditorPage);
        }
    }
}
