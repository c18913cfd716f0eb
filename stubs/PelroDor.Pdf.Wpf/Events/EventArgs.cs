// Stand-in for the PelroDor.Pdf.Wpf viewer: event arguments of the editor, its tools and transactions.
using PelroDor.Pdf.Wpf.EditTools;
using PelroDor.Pdf.Wpf.Transactions;
using System;

namespace PelroDor.Pdf.Wpf.Events
{
    public enum PageContentChangeType
    {
        Annots,
    }

    public class PageContentChangedEventArgs : EventArgs
    {
        public PageContentChangedEventArgs(int pageIndex, PageContentChangeType changeType)
        {
            PageIndex = pageIndex;
        }

        public int PageIndex { get; }
    }

    public class TransactionDoneEventArgs : EventArgs
    {
        public TransactionDoneEventArgs(ITransaction transaction)
        {
            Transaction = transaction;
        }

        public ITransaction Transaction { get; }
    }

    public class TransactionUndoneEventArgs : EventArgs
    {
        public TransactionUndoneEventArgs(ITransaction transaction)
        {
            Transaction = transaction;
        }

        public ITransaction Transaction { get; }
    }

    public class EditToolChangedEventArgs : EventArgs
    {
        public EditToolChangedEventArgs(EditTool oldEditTool, EditTool newEditTool)
        {
            OldEditTool = oldEditTool;
            NewEditTool = newEditTool;
        }

        public EditTool OldEditTool { get; }

        public EditTool NewEditTool { get; }
    }

    /// <summary>
    /// An event type of an event aggregator, carrying a payload of TPayload.
    /// </summary>
    public class PubSubEvent<TPayload>
    {
    }
}
