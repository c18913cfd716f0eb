/*
 * Undoable removal of a sticky note together with its popup. Do copies the dictionaries of both
 * annotations, records their list positions and the note's top-left corner, then removes the popup
 * and the note from the page. Undo rebuilds both from copies of those dictionaries, links the
 * popup back to its note, and reinserts them at the recorded positions. It then frees the stored
 * copies so that Do can run again.
 */
using PelroDor.Pdf.Net;
using PelroDor.Pdf.Net.Annotations;
using PelroDor.Pdf.Net.BasicTypes;
using PelroDor.Pdf.Wpf.Events;
using PelroDor.Pdf.Wpf.Extensions;
using PelroDor.Pdf.Wpf.Models;
using System;

namespace PelroDor.Pdf.Wpf.Transactions
{
    class DelTextAnnotationTransaction : Transaction
    {
        public int TextAnnotIndex { get; }
        public int PopupAnnotIndex { get; private set; }
        /// <summary>
        /// Saved copies of the removed annotations' dictionaries; when both are non-null, the note
        /// and its popup are deleted and can be restored.
        /// </summary>
        PdfTypeDictionary _textAnnotDic;
        PdfTypeDictionary _popupAnnotDic;
        private int _pageIndex;
        FS_POINTF _textPoint;

        public DelTextAnnotationTransaction(int pageIndex, int textAnnotIndex)
        {
            _pageIndex = pageIndex;
            TextAnnotIndex = textAnnotIndex;
        }

        public override int? PageIndex => _pageIndex;

        public override FS_POINTF? PagePoint => _textPoint;

        public override void Do(TransactionDoContext doContext)
        {
            // A second Do before an Undo does nothing.
            if (_textAnnotDic != null && _popupAnnotDic != null)
            {
                return;
            }
            PdfPage page = doContext.Document.Pages[_pageIndex];
            // When the index does not hold a text annotation, nothing is removed, but the page is
            // still reloaded and the change event is still raised.
            var textAnnot = page.Annots[TextAnnotIndex] as PdfTextAnnotation;
            if(textAnnot != null)
            {
                // The note's top-left corner serves as PagePoint and as the anchor for placing the
                // popup on Undo.
                _textPoint = new FS_POINTF(textAnnot.Rectangle.left, textAnnot.Rectangle.top);
                _textAnnotDic = textAnnot.Dictionary.Clone(false) as PdfTypeDictionary;
                PdfPopupAnnotation popupAnnot = textAnnot.Popup;
                if(popupAnnot != null)
                {
                    // The popup index is taken while the note is still in the list, so Undo,
                    // which puts the note back first, returns the popup to its old index.
                    PopupAnnotIndex =  page.Annots.IndexOf(popupAnnot);
                    _popupAnnotDic = popupAnnot.Dictionary.Clone(false) as PdfTypeDictionary;
                    page.Annots.Remove(popupAnnot);
                }
                page.Annots.Remove(textAnnot);
            }
            page.ReloadPage();
            var args = new PageContentChangedEventArgs(_pageIndex, PageContentChangeType.Annots);
            doContext.ExecuteContext.RaisePageContentChanged(args);
        }

        public override void Undo(TransactionUndoContext undoContext)
        {
            // Restoring requires both saved dictionaries.
            if(_textAnnotDic is null || _popupAnnotDic is null)
            {
                return;
            }
            PdfPage page = undoContext.Document.Pages[_pageIndex];
            // Each restored annotation is built from a fresh clone of its saved dictionary, so the
            // saved copy can be disposed at the end.
            var textAnnot = PdfAnnotation.Create(_textAnnotDic.Clone(false),page);
            FS_RECTF rect2 = textAnnot.Rectangle;
            FS_POINTF pt1 = new FS_POINTF(_textPoint.X, _textPoint.Y);
            FS_RECTF rect1 = rect2.Offset(_textPoint.Substract(pt1));
            textAnnot.Rectangle = rect1;

            var popupAnnot = new PdfPopupAnnotation(page, _popupAnnotDic.Clone(false));
            // The popup is linked back to its note and then shifted only vertically relative to
            // the saved corner, in the same way AddTextAnnotationTransaction places it.
            popupAnnot.Parent = textAnnot;
            FS_RECTF rect = popupAnnot.Rectangle;
            FS_POINTF pt = new FS_POINTF(rect.left, rect.top);
            FS_VECTORF v = _textPoint.Substract(pt);
            FS_VECTORF v1 = new FS_VECTORF(0, v.Y);
            popupAnnot.Rectangle = rect.Offset(v1);
            if (page.Annots == null)
            {
                page.CreateAnnotations();
            }

            page.Annots.Insert(TextAnnotIndex, textAnnot);
            page.Annots.Insert(PopupAnnotIndex, popupAnnot);
            page.ReloadPage();
            // Disposing and nulling the saved dictionaries marks the deletion as undone, so a
            // later Do passes its guard and captures fresh copies.
            this._textAnnotDic.Dispose();
            _textAnnotDic = null;

            this._popupAnnotDic.Dispose();
            _popupAnnotDic=null;
            var args = new PageContentChangedEventArgs(_pageIndex, PageContentChangeType.Annots);
            undoContext.ExecuteContext.RaisePageContentChanged(args);
        }
    }
}
