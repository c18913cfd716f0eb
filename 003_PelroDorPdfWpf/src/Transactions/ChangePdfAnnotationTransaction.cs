/*
 * Base for undoable edits to one existing annotation, located each time by the page and list index
 * in AnnotIdentity. Do and Undo throw after disposal, resolve the annotation in the current
 * document, hand it to the subclass's DoCore or UndoCore, and then raise a page-content change for
 * that page. When the index no longer resolves, both return quietly without calling the subclass
 * or raising the event.
 */
using PelroDor.Pdf.Net.Annotations;
using PelroDor.Pdf.Wpf.Events;
using PelroDor.Pdf.Wpf.Extensions;
using PelroDor.Pdf.Wpf.Models;
using System;
using System.Windows;

namespace PelroDor.Pdf.Wpf.Transactions
{
    abstract class ChangePdfAnnotationTransaction: Transaction
    {
        public AnnotIdentity AnnotIdentity { get; }

        public override int? PageIndex => AnnotIdentity.PageIndex;

        public override FS_POINTF? PagePoint => ActualPagePoint;

        /// <summary>
        /// Reported as PagePoint; stays null unless a subclass sets it.
        /// </summary>
        protected FS_POINTF? ActualPagePoint { get; set; }

        public ChangePdfAnnotationTransaction(AnnotIdentity annotIdentity)
        {
            AnnotIdentity = annotIdentity;
        }

        public override void Do(TransactionDoContext doContext)
        {
            if(IsDisposed)
            {
                throw new ObjectDisposedException(nameof(ChangePdfAnnotationTransaction));
            }

            // The annotation is fetched fresh on each run, so the edit applies to whatever
            // annotation sits at that index at that moment.
            PdfAnnotation annot = doContext.Document.GetAnnotation<PdfAnnotation>(AnnotIdentity.PageIndex, AnnotIdentity.AnnotIndex);
            if(annot == null)
            {
                return;
            }

            DoCore(doContext, annot);

            var args = new PageContentChangedEventArgs(AnnotIdentity.PageIndex, PageContentChangeType.Annots);
            doContext.ExecuteContext.RaisePageContentChanged(args);
        }
        public override void Undo(TransactionUndoContext undoContext)
        {
            if (IsDisposed)
            {
                throw new ObjectDisposedException(nameof(ChangePdfAnnotationTransaction));
            }

            PdfAnnotation annot = undoContext.Document.GetAnnotation<PdfAnnotation>(AnnotIdentity.PageIndex, AnnotIdentity.AnnotIndex);
            if (annot == null)
            {
                return;
            }
            UndoCore(undoContext, annot);

            var args = new PageContentChangedEventArgs(AnnotIdentity.PageIndex, PageContentChangeType.Annots);
            undoContext.ExecuteContext.RaisePageContentChanged(args);
        }

        protected abstract void DoCore(TransactionDoContext doContext, PdfAnnotation annot);
        protected abstract void UndoCore(TransactionUndoContext undoContext, PdfAnnotation annot);
    }
}
