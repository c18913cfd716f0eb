/*
 * Undoable move or resize of one annotation, keeping the rectangle from before and after the
 * change. The base class looks up the annotation, calls these cores and raises the change event.
 * Do sets the new rectangle, and Undo puts back the old one.
 */
using PelroDor.Pdf.Net.Annotations;
using PelroDor.Pdf.Wpf.Models;

namespace PelroDor.Pdf.Wpf.Transactions
{
    class ChangePdfAnnotationRectangleTransaction: ChangePdfAnnotationTransaction
    {
        private readonly FS_RECTF _oldRect;
        private readonly FS_RECTF _newRect;

        public ChangePdfAnnotationRectangleTransaction(AnnotIdentity annotIdentity, FS_RECTF oldRect, FS_RECTF newRect) : base(annotIdentity)
        {
            _oldRect = oldRect;
            _newRect = newRect;
        }

        protected override void DoCore(TransactionDoContext doContext, PdfAnnotation annot)
        {
            annot.Rectangle = _newRect;
        }

        protected override void UndoCore(TransactionUndoContext undoContext, PdfAnnotation annot)
        {
            annot.Rectangle = _oldRect;
        }
    }
}
