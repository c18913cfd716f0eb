// Stand-in for the PelroDor.Pdf.Wpf viewer: a transparent layer over the pages whose owner draws on it.
using System;
using System.Windows;
using System.Windows.Media;

namespace PelroDor.Pdf.Wpf.Controls
{
    public class CustomDrawLayer : FrameworkElement
    {
        public CustomDrawLayer()
        {
            // Input goes through to the editor, so tools see the editor as the event source.
            IsHitTestVisible = false;
        }

        /// <summary>
        /// Raised each time the layer is drawn, with the context to draw into (client coordinates).
        /// </summary>
        public event EventHandler<DrawingContext> Rendering;

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            Rendering?.Invoke(this, drawingContext);
        }
    }

    public class PagesRenderedContext
    {
    }

    /// <summary>
    /// Annotation tool helpers of the viewer; the stand-in has none beyond the editor's own.
    /// </summary>
    public static class PdfAnnotator
    {
    }
}
