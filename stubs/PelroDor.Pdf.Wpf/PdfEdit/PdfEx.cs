// Stand-in for the PelroDor.Pdf.Wpf viewer: text markup (highlight, underline) and deletion of annotations, as undoable transactions.
using PelroDor.Pdf.Net;
using PelroDor.Pdf.Net.Annotations;
using PelroDor.Pdf.Net.Wrappers;
using PelroDor.Pdf.Wpf.Controls;
using PelroDor.Pdf.Wpf.Events;
using PelroDor.Pdf.Wpf.Transactions;
using System.Collections.Generic;
using System.Linq;

namespace PelroDor.Pdf.Wpf.PdfEdit
{
    public static class PdfEx
    {
        /// <summary>
        /// The bounding rectangle of each quadrilateral.
        /// </summary>
        public static FS_RECTF[] GetQuadPointsRects(PdfQuadPointsCollection quadPoints)
        {
            if (quadPoints == null)
            {
                return new FS_RECTF[0];
            }
            return quadPoints.Select(q => new FS_RECTF(
                new[] { q.x1, q.x2, q.x3, q.x4 }.Min(),
                new[] { q.y1, q.y2, q.y3, q.y4 }.Max(),
                new[] { q.x1, q.x2, q.x3, q.x4 }.Max(),
                new[] { q.y1, q.y2, q.y3, q.y4 }.Min())).ToArray();
        }

        /// <summary>
        /// Adds a highlight over the rectangles at the end of the page's annotations.
        /// </summary>
        public static void Ex_Highlight(IPdfEditor pdfEditor, int pageIndex, FS_RECTF[] rects, FS_COLOR color)
        {
            var page = pdfEditor.Document.Pages[pageIndex];
            AddTextMarkup(pdfEditor, pageIndex, new PdfHighlightAnnotation(page), rects, color);
        }

        /// <summary>
        /// Adds an underline under the rectangles at the end of the page's annotations.
        /// </summary>
        public static void Ex_Underline(IPdfEditor pdfEditor, int pageIndex, FS_RECTF[] rects, FS_COLOR color)
        {
            var page = pdfEditor.Document.Pages[pageIndex];
            AddTextMarkup(pdfEditor, pageIndex, new PdfUnderlineAnnotation(page), rects, color);
        }

        /// <summary>
        /// Removes the annotations at the given indexes of one page.
        /// </summary>
        public static void Ex_DeleteAnnots(IPdfEditor pdfEditor, int pageIndex, int[] annotIndexes)
        {
            pdfEditor.PushTransaction(new DeleteAnnotsTransaction(pageIndex, annotIndexes));
        }

        private static void AddTextMarkup(IPdfEditor pdfEditor, int pageIndex, PdfTextMarkupAnnotation annot, FS_RECTF[] rects, FS_COLOR color)
        {
            annot.Color = color;
            foreach (var r in rects)
            {
                // Corner order of text markup: top-left, top-right, bottom-left, bottom-right.
                annot.QuadPoints.Add(new FS_QUADPOINTSF(r.left, r.top, r.right, r.top, r.left, r.bottom, r.right, r.bottom));
            }
            annot.Rectangle = new FS_RECTF(rects.Min(r => r.left), rects.Max(r => r.top), rects.Max(r => r.right), rects.Min(r => r.bottom));
            pdfEditor.PushTransaction(new AddAnnotTransaction(pageIndex, annot));
        }

        private class AddAnnotTransaction : Transaction
        {
            private readonly int _pageIndex;
            private readonly PdfAnnotation _annot;

            public AddAnnotTransaction(int pageIndex, PdfAnnotation annot)
            {
                _pageIndex = pageIndex;
                _annot = annot;
            }

            public override int? PageIndex => _pageIndex;

            public override void Do(TransactionDoContext doContext)
            {
                var page = doContext.Document.Pages[_pageIndex];
                if (page.Annots == null)
                {
                    page.CreateAnnotations();
                }
                page.Annots.Add(_annot);
                doContext.ExecuteContext.RaisePageContentChanged(new PageContentChangedEventArgs(_pageIndex, PageContentChangeType.Annots));
            }

            public override void Undo(TransactionUndoContext undoContext)
            {
                undoContext.Document.Pages[_pageIndex].Annots?.Remove(_annot);
                undoContext.ExecuteContext.RaisePageContentChanged(new PageContentChangedEventArgs(_pageIndex, PageContentChangeType.Annots));
            }
        }

        private class DeleteAnnotsTransaction : Transaction
        {
            private readonly int _pageIndex;
            private readonly int[] _annotIndexes;
            private readonly List<(int index, PdfAnnotation annot)> _removed = new List<(int index, PdfAnnotation annot)>();

            public DeleteAnnotsTransaction(int pageIndex, int[] annotIndexes)
            {
                _pageIndex = pageIndex;
                _annotIndexes = annotIndexes.Distinct().OrderByDescending(i => i).ToArray();
            }

            public override int? PageIndex => _pageIndex;

            public override void Do(TransactionDoContext doContext)
            {
                var annots = doContext.Document.Pages[_pageIndex].Annots;
                _removed.Clear();
                if (annots != null)
                {
                    // From the highest index down, so the lower indexes still point at their annotations.
                    foreach (var index in _annotIndexes.Where(i => i >= 0 && i < annots.Count))
                    {
                        _removed.Add((index, annots[index]));
                        annots.RemoveAt(index);
                    }
                }
                doContext.ExecuteContext.RaisePageContentChanged(new PageContentChangedEventArgs(_pageIndex, PageContentChangeType.Annots));
            }

            public override void Undo(TransactionUndoContext undoContext)
            {
                var annots = undoContext.Document.Pages[_pageIndex].Annots;
                for (int i = _removed.Count - 1; i >= 0; i--)
                {
                    annots.Insert(_removed[i].index, _removed[i].annot);
                }
                _removed.Clear();
                undoContext.ExecuteContext.RaisePageContentChanged(new PageContentChangedEventArgs(_pageIndex, PageContentChangeType.Annots));
            }
        }
    }
}
