// Stand-in for the PelroDor.Pdf.Wpf viewer: what tools and plugins may ask of the editor.
using PelroDor.Pdf.Net;
using PelroDor.Pdf.Net.Annotations;
using PelroDor.Pdf.Wpf.Transactions;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PelroDor.Pdf.Wpf.Controls
{
    public interface IPdfEditor : IInputElement
    {
        PdfDocument Document { get; }

        /// <summary>
        /// Elements drawn over the pages (layers, popup editors), positioned in client coordinates.
        /// </summary>
        UIElementCollection Children { get; }

        Cursor Cursor { get; set; }

        /// <summary>
        /// The cursor a tool asks for while nothing else sets one; null for none.
        /// </summary>
        Cursor DefaultCursor { get; set; }

        List<int> VisiblePageIndexList { get; }

        double ViewportWidth { get; }

        double ViewportHeight { get; }

        Rect GetViewportRect();

        int? GetPageIndexByPoint(Point clientPoint);

        FS_POINTF ClientToPage(int pageIndex, Point clientPoint);

        Point PageToClient(int pageIndex, FS_POINTF pagePoint);

        Rect PageToClientRect(int pageIndex, FS_RECTF pageRect);

        FS_RECTF? GetMarkupAnnotVisibleRect(PdfMarkupAnnotation markupAnnot);

        void PushTransaction(ITransaction transaction);
    }
}
