/*
 * Adds one drawn annotation to a page as an undoable step and removes it again on undo.
 * CreateAnnotation builds the annotation from the stored stroke. Do adds it to the page's
 * annotation list, keeps its name, reloads the page and raises a page content change. Undo looks
 * the annotation up by that name and removes it. The kept name is the only state shared between Do
 * and Undo, so Do and Undo are meant to alternate.
 */
using PdfTabPlug.Enums;
using PelroDor.Pdf;
using PelroDor.Pdf.Net;
using PelroDor.Pdf.Net.Annotations;
using PelroDor.Pdf.Wpf.Events;
using PelroDor.Pdf.Wpf.Transactions;
using System.Linq;

namespace PdfTabPlug.PdfEditPlugs
{
    /// <summary>
    /// Undoable insertion of one drawn annotation: Pen gives an ink stroke, Line and Arrow a line
    /// from the first to the last point, Rect and Circle the shape the two points span. Undo
    /// removes it by the name recorded in Do.
    /// </summary>
    public class AddDrawAnnotationTransaction : Transaction
    {
        private readonly int _pageIndex;
        private readonly DrawMode _drawMode;
        private readonly FS_POINTF[] _points;
        private readonly FS_COLOR _color;
        private readonly FS_COLOR? _interiorColor;
        private readonly float _borderWidth;
        /// <summary>
        /// Null while the annotation is not on the page. Do sets it and Undo clears it, so repeated
        /// calls of either one do nothing.
        /// </summary>
        private string _createdAnnotationName;

        /// <param name="points">The stroke in page units; at least two points.</param>
        /// <param name="interiorColor">Fill of rectangles and circles; null for none.</param>
        public AddDrawAnnotationTransaction(int pageIndex, DrawMode drawMode, FS_POINTF[] points, FS_COLOR color, FS_COLOR? interiorColor, float borderWidth)
        {
            _pageIndex = pageIndex;
            _drawMode = drawMode;
            _points = points;
            _color = color;
            _interiorColor = interiorColor;
            _borderWidth = borderWidth;
        }

        public override int? PageIndex => _pageIndex;

        /// <summary>
        /// FS_POINTF is a value type, so an empty array gives a default point here, not null.
        /// OnTransactionChanged in PdfEditorPageVm scrolls to this point.
        /// </summary>
        public override FS_POINTF? PagePoint => _points.FirstOrDefault();

        public override void Do(TransactionDoContext doContext)
        {
            // A second Do without an Undo in between adds nothing.
            if (!string.IsNullOrEmpty(_createdAnnotationName))
            {
                return;
            }
            PdfPage page = doContext.Document.Pages[_pageIndex];
            PdfAnnotation annot = CreateAnnotation(page);
            // A page without an annotation list gets one before Add, because Add would otherwise
            // run on a null list.
            if (page.Annots == null)
            {
                page.CreateAnnotations();
            }
            page.Annots.Add(annot);
            // The name, not the object, is kept, because Undo finds the annotation again after
            // ReloadPage.
            _createdAnnotationName = annot.Name;
            // The page is reloaded first, so listeners of the Annots change event see the new
            // annotation.
            page.ReloadPage();

            doContext.ExecuteContext.RaisePageContentChanged(new PageContentChangedEventArgs(_pageIndex, PageContentChangeType.Annots));
        }

        public override void Undo(TransactionUndoContext undoContext)
        {
            if (string.IsNullOrEmpty(_createdAnnotationName))
            {
                return;
            }
            PdfPage page = undoContext.Document.Pages[_pageIndex];
            // If the annotation is already gone, Undo still clears the name and reloads the page.
            PdfAnnotation annot = page.Annots?.FirstOrDefault(p => p.Name == _createdAnnotationName);
            if (annot != null)
            {
                page.Annots.Remove(annot);
            }
            _createdAnnotationName = null;
            page.ReloadPage();

            undoContext.ExecuteContext.RaisePageContentChanged(new PageContentChangedEventArgs(_pageIndex, PageContentChangeType.Annots));
        }

        private PdfAnnotation CreateAnnotation(PdfPage page)
        {
            // First and Last throw on an empty array. With one point, both are the same point.
            FS_POINTF first = _points.First();
            FS_POINTF last = _points.Last();
            // Strokes get the bounds of all their points, widened by half the line width.
            float half = _borderWidth / 2;
            // Example: points (10,20) and (30,5) with width 2 give half 1 and the arguments 9, 21,
            // 31, 4.
            FS_RECTF bounds = new FS_RECTF(
                _points.Min(p => p.X) - half,
                _points.Max(p => p.Y) + half,
                _points.Max(p => p.X) + half,
                _points.Min(p => p.Y) - half);
            // Shapes are the rectangle the first and last points span.
            FS_RECTF shapeRect = new FS_RECTF(
                System.Math.Min(first.X, last.X),
                System.Math.Max(first.Y, last.Y),
                System.Math.Max(first.X, last.X),
                System.Math.Min(first.Y, last.Y));

            // Only Line, Arrow, Rect and Circle have cases here; Pen and any other mode fall to
            // the ink annotation.
            switch (_drawMode)
            {
                case DrawMode.Line:
                case DrawMode.Arrow:
                    // Only the first and last points are used, and the bounds still cover every
                    // point of the stroke.
                    return new PdfLineAnnotation(page)
                    {
                        Color = _color,
                        BorderWidth = _borderWidth,
                        Line = new[] { first, last },
                        EndLineEnding = _drawMode == DrawMode.Arrow ? "OpenArrow" : "None",
                        Rectangle = bounds,
                    };
                case DrawMode.Rect:
                    return new PdfSquareAnnotation(page)
                    {
                        Color = _color,
                        BorderWidth = _borderWidth,
                        InteriorColor = _interiorColor,
                        Rectangle = shapeRect,
                    };
                case DrawMode.Circle:
                    return new PdfCircleAnnotation(page)
                    {
                        Color = _color,
                        BorderWidth = _borderWidth,
                        InteriorColor = _interiorColor,
                        Rectangle = shapeRect,
                    };
                default:
                    return new PdfInkAnnotation(page)
                    {
                        Color = _color,
                        BorderWidth = _borderWidth,
                        InkList = new[] { _points },
                        Rectangle = bounds,
                    };
            }
        }
    }
}
