// Stand-in for the PelroDor.Pdf.Wpf viewer: the base of editor plugins, which get the editor's input before its tool.
using PelroDor.Pdf.Wpf.Controls;
using PelroDor.Pdf.Wpf.EditTools;
using PelroDor.Pdf.Wpf.Events;
using System.Windows.Input;
using System.Windows.Media;

namespace PelroDor.Pdf.Wpf.Plugins
{
    public abstract class PdfEditorPlugin
    {
        /// <summary>
        /// Called when the plugin is added to an editor.
        /// </summary>
        public virtual void Initialize(PdfEditorPluginInitializeContext initializeContext)
        {
        }

        /// <summary>
        /// Called when the plugin is removed from its editor.
        /// </summary>
        public virtual void Reset()
        {
        }

        public virtual void OnMouseDown(MouseButtonEventArgs args)
        {
        }

        public virtual void OnMouseMove(MouseEventArgs args)
        {
        }

        public virtual void OnMouseUp(MouseButtonEventArgs args)
        {
        }

        public virtual void OnPreviewKeyDown(KeyEventArgs args)
        {
        }

        /// <summary>
        /// Called for each visible page while the editor draws it.
        /// </summary>
        public virtual void RenderPage(RenderPageContext renderContext)
        {
        }

        public virtual void OnPagesRendered(PagesRenderedContext context)
        {
        }

        public virtual void OnEditToolChanged(EditToolChangedEventArgs args)
        {
        }

        public virtual void OnTransactionDone(TransactionDoneEventArgs args)
        {
        }

        public virtual void OnTransactionUndone(TransactionUndoneEventArgs args)
        {
        }
    }

    public interface IPdfEditorPluginContext
    {
        /// <summary>
        /// The editor's current tool.
        /// </summary>
        EditTool EditTool { get; }
    }

    public class PdfEditorPluginInitializeContext
    {
        public PdfEditorPluginInitializeContext(IPdfEditor pdfEditor, IPdfEditorPluginContext pluginContext)
        {
            PdfEditor = pdfEditor;
            PluginContext = pluginContext;
        }

        public IPdfEditor PdfEditor { get; }

        public IPdfEditorPluginContext PluginContext { get; }
    }

    public class RenderPageContext
    {
        public RenderPageContext(int pageIndex, DrawingContext drawingContext)
        {
            PageIndex = pageIndex;
            DrawingContext = drawingContext;
        }

        public int PageIndex { get; }

        public DrawingContext DrawingContext { get; }
    }
}
