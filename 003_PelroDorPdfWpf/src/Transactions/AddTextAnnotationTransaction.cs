/*
 * Undoable insertion of a sticky note. Do builds a text annotation and its popup at a given page
 * point, puts the note at a chosen position in the page's annotation list and appends the popup,
 * then reloads the page and raises a page-content change. The names of both created annotations
 * are kept so that Undo can find and remove them even after list positions have shifted. Undo
 * clears those names again, which lets Do run again afterwards.
 */
using PelroDor.Pdf.Net;
using PelroDor.Pdf.Net.Annotations;
using PelroDor.Pdf.Net.BasicTypes;
using PelroDor.Pdf.Wpf.Events;
using PelroDor.Pdf.Wpf.Extensions;
using PelroDor.Pdf.Wpf.Models;
using System.Linq;

namespace PelroDor.Pdf.Wpf.Transactions
{
    public class AddTextAnnotationTransaction: Transaction
    {
        /// <summary>
        /// Position in the page's Annots list where the note is inserted; the popup is appended at
        /// the end instead.
        /// </summary>
        public int TextInsertIndex { get; }
        public readonly int _pageIndex;
        private readonly string _contents;
        private readonly string _text;
        private readonly FS_POINTF _textPoint;
        private readonly FS_COLOR _color;
        private readonly string _modificationDate;
        /// <summary>
        /// Names of the annotations this transaction created; a non-empty value means that
        /// annotation was added and not yet undone.
        /// </summary>
        private string _createdTextAnnotationName;
        private string _createdPopupAnnotataionName;

        public AddTextAnnotationTransaction(int pageIndex, int textInsertIndex, string text, string contents, FS_POINTF textPoint, FS_COLOR color, string modificationDate)
        {
            _pageIndex = pageIndex;
            TextInsertIndex = textInsertIndex;
            _contents = contents;
            _text = text;
            _textPoint = textPoint;
            _color = color;
            _modificationDate = modificationDate;
        }

        public override int? PageIndex => _pageIndex;

        public override FS_POINTF? PagePoint => _textPoint;

        public override void Do(TransactionDoContext doContext)
        {
            // Runs only when neither name is set, so a second Do without an Undo in between adds
            // nothing.
            if(!(string.IsNullOrEmpty(_createdTextAnnotationName) && string.IsNullOrEmpty(_createdPopupAnnotataionName)))
            {
                return;
            }
            PdfPage page = doContext.Document.Pages[_pageIndex];
            PdfTextAnnotation textAnnot = new PdfTextAnnotation(page, PelroDor.Pdf.Enums.IconNames.Note, _color, _contents, string.Empty, _textPoint.X, _textPoint.Y)
            {
                Text = _text,
                ModificationDate = _modificationDate
            };
            FS_POINTF pt1 = new FS_POINTF(_textPoint.X, _textPoint.Y);
            FS_RECTF rect2 = textAnnot.Rectangle.Offset(_textPoint.Substract(pt1));
            textAnnot.Rectangle = rect2;
            PdfPopupAnnotation popupAnnot = new PdfPopupAnnotation(page, textAnnot, true);
            FS_RECTF rect = popupAnnot.Rectangle;
            FS_POINTF pt = new FS_POINTF(rect.left, rect.top);
            // The popup is shifted by only the vertical part of the gap between the text point and
            // its top-left corner, so its X stays put: with its top at 700 and the text point at Y
            // 500, only a 200-unit vertical move is applied.
            FS_VECTORF v = _textPoint.Substract(pt);
            FS_VECTORF v1 = new FS_VECTORF(0, v.Y);
            popupAnnot.Rectangle = rect.Offset(v1);
            // A page without an annotation list gets one before the insert.
            if(page.Annots == null)
            {
                page.CreateAnnotations();
            }

            page.Annots.Insert(TextInsertIndex, textAnnot);
            page.Annots.Add(popupAnnot);
            _createdTextAnnotationName = textAnnot.Name;
            _createdPopupAnnotataionName = popupAnnot.Name;
            page.ReloadPage();

            var args = new PageContentChangedEventArgs(_pageIndex, PageContentChangeType.Annots);
            doContext.ExecuteContext.RaisePageContentChanged(args);
        }
        public override void Undo(TransactionUndoContext undoContext)
        {
            // Nothing to remove if Do never ran or Undo already ran.
            if(string.IsNullOrEmpty(_createdTextAnnotationName) && string.IsNullOrEmpty(_createdPopupAnnotataionName))
            {
                return;
            }

            PdfPage page = undoContext.Document.Pages[_pageIndex];
            if (!string.IsNullOrEmpty(_createdTextAnnotationName))
            {
                // The lookup is by name rather than index, since other edits may have moved the
                // annotations; a missing annotation is skipped, but its name is still cleared.
                PdfAnnotation textPdfAnnot = page.Annots.FirstOrDefault(p => p.Name == _createdTextAnnotationName);
                if(textPdfAnnot != null)
                {
                    page.Annots.Remove(textPdfAnnot);
                }
                _createdTextAnnotationName = null;
            }
            if (!string.IsNullOrEmpty(_createdPopupAnnotataionName))
            {
                PdfAnnotation popupPdfAnnot = page.Annots.FirstOrDefault(p => p.Name == _createdPopupAnnotataionName);
                if (popupPdfAnnot != null)
                {
                    page.Annots.Remove(popupPdfAnnot);
                }
                _createdPopupAnnotataionName = null;
            }

            page.ReloadPage();

            var args = new PageContentChangedEventArgs(_pageIndex, PageContentChangeType.Annots);
            undoContext.ExecuteContext.RaisePageContentChanged(args);
        }
    }
}
