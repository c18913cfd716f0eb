/*
 * Undoable change to the text of a popup annotation. Do saves the popup's current contents before
 * writing the new text, and Undo writes the saved text back. _hasDone pairs the two steps, so a
 * repeated Do cannot overwrite the saved original, and an Undo without a prior Do changes nothing.
 */
using PelroDor.Pdf.Net.Annotations;
using PelroDor.Pdf.Wpf.Events;
using PelroDor.Pdf.Wpf.Models;

namespace PelroDor.Pdf.Wpf.Transactions
{
    class ChangePdfPopupAnnotationContentsTransaction : ChangePdfAnnotationTransaction
    {
        private readonly string _newContents;
        private string _oldContents;
        private bool _hasDone;
        public ChangePdfPopupAnnotationContentsTransaction(AnnotIdentity annotIdentity, string newContents) : base(annotIdentity)
        {
            _newContents = newContents;
        }

        protected override void DoCore(TransactionDoContext doContext, PdfAnnotation annot)
        {
            if (_hasDone)
            {
                return;
            }
            // Annotations other than popups are left alone and _hasDone stays false, so the
            // matching Undo also does nothing.
            var markupAnnot = annot as PdfPopupAnnotation;
            if (markupAnnot is not null)
            {
                _oldContents = markupAnnot.Contents;
                markupAnnot.Contents = _newContents;
                _hasDone = true;
                markupAnnot.Page.ReloadPage();

                var args = new PageContentChangedEventArgs(AnnotIdentity.PageIndex, PageContentChangeType.Annots);
                doContext.ExecuteContext.RaisePageContentChanged(args);
            }
        }

        protected override void UndoCore(TransactionUndoContext undoContext, PdfAnnotation annot)
        {
            if (!_hasDone)
            {
                return;
            }
            var markupAnnot = annot as PdfPopupAnnotation;
            if (markupAnnot is not null)
            {
                markupAnnot.Contents = _oldContents;
                // The saved text is dropped so that the next Do captures whatever contents are
                // present at that time.
                _oldContents = null;
                _hasDone = false;
                markupAnnot.Page.ReloadPage();
                var args = new PageContentChangedEventArgs(AnnotIdentity.PageIndex, PageContentChangeType.Annots);
                undoContext.ExecuteContext.RaisePageContentChanged(args);
            }
        }
    }
}
