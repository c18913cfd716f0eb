using PelroDor.Pdf;
using PelroDor.Pdf.Wpf.Transactions;

namespace PdfTabPlug.PdfEditPlugs
{
    /// <summary>
    /// Undoable insertion of a blank page: Do inserts it at the index, Undo deletes it again.
    /// </summary>
    public class InsertPageTransaction : Transaction
    {
        private readonly int _pageIndex;
        private readonly float _width;
        private readonly float _height;

        public InsertPageTransaction(int pageIndex, float width, float height)
        {
            _pageIndex = pageIndex;
            _width = width;
            _height = height;
        }

        public override int? PageIndex => _pageIndex;

        public override void Do(TransactionDoContext doContext)
        {
            doContext.Document.Pages.InsertPageAt(_pageIndex, _width, _height);
        }

        public override void Undo(TransactionUndoContext undoContext)
        {
            undoContext.Document.Pages.DeleteAt(_pageIndex);
        }
    }
}
