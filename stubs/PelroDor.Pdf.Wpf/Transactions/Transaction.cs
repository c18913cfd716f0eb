// Stand-in for the PelroDor.Pdf.Wpf viewer: undoable transactions and the contexts the editor runs them in.
using PelroDor.Pdf.Net;
using PelroDor.Pdf.Wpf.Events;
using System;

namespace PelroDor.Pdf.Wpf.Transactions
{
    public interface ITransaction : IDisposable
    {
        /// <summary>
        /// Page the transaction changes, if one.
        /// </summary>
        int? PageIndex { get; }

        FS_POINTF? PagePoint { get; }

        void Do(TransactionDoContext doContext);

        void Undo(TransactionUndoContext undoContext);
    }

    public abstract class Transaction : ITransaction
    {
        public virtual int? PageIndex => null;

        public virtual FS_POINTF? PagePoint => null;

        public bool IsDisposed { get; private set; }

        public abstract void Do(TransactionDoContext doContext);

        public abstract void Undo(TransactionUndoContext undoContext);

        public void Dispose()
        {
            IsDisposed = true;
        }
    }

    /// <summary>
    /// What a transaction may tell the editor it runs in.
    /// </summary>
    public interface ITransactionExecuteContext
    {
        void RaisePageContentChanged(PageContentChangedEventArgs args);
    }

    public class TransactionDoContext
    {
        public TransactionDoContext(PdfDocument document, ITransactionExecuteContext executeContext)
        {
            Document = document;
            ExecuteContext = executeContext;
        }

        public PdfDocument Document { get; }

        public ITransactionExecuteContext ExecuteContext { get; }
    }

    public class TransactionUndoContext
    {
        public TransactionUndoContext(PdfDocument document, ITransactionExecuteContext executeContext)
        {
            Document = document;
            ExecuteContext = executeContext;
        }

        public PdfDocument Document { get; }

        public ITransactionExecuteContext ExecuteContext { get; }
    }
}
