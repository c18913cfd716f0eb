// Stand-in for the PelroDor.Pdf.Wpf viewer: the base of the editor's tools (the editor hands them its input).
using PelroDor.Pdf.Wpf.Controls;
using PelroDor.Pdf.Wpf.Events;
using System.Windows;
using System.Windows.Input;

namespace PelroDor.Pdf.Wpf.EditTools
{
    public abstract class EditTool : DependencyObject
    {
        /// <summary>
        /// Called when the tool becomes the editor's current tool.
        /// </summary>
        public virtual void Initialize(EditToolInitializeContext initializeContext)
        {
        }

        /// <summary>
        /// Called when the tool stops being the editor's current tool.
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

        public virtual void OnPagesRendered(PagesRenderedContext context)
        {
        }

        public virtual void OnPageContentChanged(PageContentChangedEventArgs args)
        {
        }
    }

    public class EditToolInitializeContext
    {
        public EditToolInitializeContext(IPdfEditor pdfEditor)
        {
            PdfEditor = pdfEditor;
        }

        public IPdfEditor PdfEditor { get; }
    }
}
