/*
 * Checks undo of a deleted text note on a PDF page. After undo, the note and its popup annotation
 * must be back at their old indexes, with their name, their text and their links to each other. A
 * recording context collects the page-change events that the transactions raise.
 */
using PelroDor.Pdf;
using PelroDor.Pdf.Net;
using PelroDor.Pdf.Net.Annotations;
using PelroDor.Pdf.Wpf.Events;
using PelroDor.Pdf.Wpf.Transactions;
using System.Collections.Generic;
using Xunit;

namespace SoltaRel.Tests
{
    public class NoteTransactionTests
    {
        /// <summary>
        /// Takes the place of the viewer's execute context. It keeps every page-content-changed
        /// event it receives so the test can count them.
        /// </summary>
        private class RecordingExecuteContext : ITransactionExecuteContext
        {
            public List<PageContentChangedEventArgs> Changes { get; } = new List<PageContentChangedEventArgs>();

            public void RaisePageContentChanged(PageContentChangedEventArgs args) => Changes.Add(args);
        }

        [Fact]
        public void DeletedNoteAndItsPopupComeBackAtTheirIndexesOnUndo()
        {
            var document = PdfDocument.CreateNew();
            var page = document.Pages.InsertPageAt(0, 600, 800);
            var context = new RecordingExecuteContext();

            // A highlight already on the page, so the note goes in at index 1 and its popup at 2.
            page.CreateAnnotations();
            page.Annots.Add(new PdfHighlightAnnotation(page));

            // Adds a note to page 0. The note goes in after the existing highlight, and its popup
            // goes in right after the note.
            var add = new AddTextAnnotationTransaction(0, 1, "Reader", string.Empty, new FS_POINTF(100, 700), new FS_COLOR(255, 255, 0, 0), "2024-01-01");
            add.Do(new TransactionDoContext(document, context));

            var note = Assert.IsType<PdfTextAnnotation>(page.Annots[1]);
            var popup = Assert.IsType<PdfPopupAnnotation>(page.Annots[2]);
            Assert.Same(note, popup.Parent);
            Assert.Equal(note.Rectangle.top, popup.Rectangle.top);

            // Deleting the note at index 1 also removes its popup, which leaves only the
            // highlight.
            var delete = new DelTextAnnotationTransaction(0, 1);
            delete.Do(new TransactionDoContext(document, context));
            Assert.Single(page.Annots);

            delete.Undo(new TransactionUndoContext(document, context));

            Assert.Equal(3, page.Annots.Count);
            Assert.IsType<PdfHighlightAnnotation>(page.Annots[0]);
            var restoredNote = Assert.IsType<PdfTextAnnotation>(page.Annots[1]);
            var restoredPopup = Assert.IsType<PdfPopupAnnotation>(page.Annots[2]);
            Assert.Equal(note.Name, restoredNote.Name);
            Assert.Equal("Reader", restoredNote.Text);
            Assert.Same(restoredNote, restoredPopup.Parent);
            Assert.Same(restoredPopup, restoredNote.Popup);
            // The add, the delete and the undo raised three page-change events between them.
            Assert.Equal(3, context.Changes.Count);
        }
    }
}
