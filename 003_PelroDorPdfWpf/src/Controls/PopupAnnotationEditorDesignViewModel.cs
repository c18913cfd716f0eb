/*
 * Supplies two fixed sample child items, with object numbers 0 and 1, and no document or editor
 * behind them.
 */
namespace PelroDor.Pdf.Wpf.Controls
{
    public class PopupAnnotationEditorDesignViewModel
    {
        public PopupAnnotationEditorDesignViewModel()
        {
            this.AnnotationChildItems = new PdfPopupAnnotationChildItemModel[]
            {
                new PdfPopupAnnotationChildItemModel(0)
                {
                    // This goes through the public Contents setter, but no ContentsChanged handler
                    // is attached yet, so nothing is pushed anywhere.
                    Contents = "Deep dark fantasy",
                    Text = "Van",
                    ModificationDate = "2077/01/01"
                },
                new PdfPopupAnnotationChildItemModel(1)
                {
                    Contents = "King",
                    Text = "Billy herrinton",
                    ModificationDate = "2077/01/01"
                },
            };
        }

        public PdfPopupAnnotationChildItemModel[] AnnotationChildItems { get; }
    }
}
