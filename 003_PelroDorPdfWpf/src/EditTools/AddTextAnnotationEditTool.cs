/*
 * Adds a text annotation (a note) where the user releases the left button over a page. While the
 * tool is active, mouse moves switch the editor's default cursor to a pen over pages and back to
 * none elsewhere. A click converts the point to page coordinates and builds an
 * AddTextAnnotationTransaction with the current user name, empty contents, the tool's Color and
 * the current time. It pushes that to the editor, then raises TextAnnotationAdded with the page
 * and the index the note was given. Initialize must run before mouse handling does anything, and
 * Reset detaches the editor.
 */
using PelroDor.Pdf.Wpf.Extensions;
using PelroDor.Pdf.Wpf.Transactions;
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace PelroDor.Pdf.Wpf.EditTools
{
    public class AddTextAnnotationEditTool : EditTool
    {
        #region Fields

        /// <summary>
        /// Defaults to black; it is read at click time, so a change affects only notes added
        /// afterwards.
        /// </summary>
        public static readonly DependencyProperty ColorProperty = DependencyProperty.Register(
            nameof(Color), typeof(Color), typeof(AddTextAnnotationEditTool),
            new PropertyMetadata(Colors.Black));

        private static readonly Cursor _toAddTextAnnotCursor = Cursors.Pen;

        private Controls.IPdfEditor _pdfEditor;

        #endregion


        #region Events

        public event EventHandler<TextAnnotationAddedEventArgs> TextAnnotationAdded;

        #endregion


        #region Properties

        public Color Color
        {
            get => (Color)this.GetValue(ColorProperty);
            set => this.SetValue(ColorProperty, value);
        }

        #endregion


        #region Initialization method

        public override void Initialize(EditToolInitializeContext initializeContext)
        {
            this._pdfEditor = initializeContext.PdfEditor;
        }

        public override void Reset()
        {
            // The cursor is cleared only if it is still this tool's pen, which leaves any cursor
            // set by other code in place.
            if (this._pdfEditor?.DefaultCursor == _toAddTextAnnotCursor)
            {
                this._pdfEditor.DefaultCursor = null;
            }
            this._pdfEditor = null;
        }

        #endregion


        #region Mouse event handling

        public override void OnMouseMove(MouseEventArgs args)
        {
            // Without an editor (before Initialize or after Reset), or without an open document,
            // the tool does nothing.
            if (args.Handled || this._pdfEditor?.Document == null)
            {
                return;
            }

            var document = this._pdfEditor.Document;
            var mousePoint = args.GetPosition(this._pdfEditor);
            int? pageIndex = this._pdfEditor.GetPageIndexByPoint(mousePoint);
            if (!pageIndex.HasValue)
            {
                if (this._pdfEditor.DefaultCursor == _toAddTextAnnotCursor)
                {
                    this._pdfEditor.DefaultCursor = null;
                    // Handled is set only when the cursor actually changes, so other moves over a
                    // page are left unhandled.
                    args.Handled = true;
                }
            }
            else if (this._pdfEditor.DefaultCursor != _toAddTextAnnotCursor)
            {
                this._pdfEditor.DefaultCursor = _toAddTextAnnotCursor;
                args.Handled = true;
            }

            base.OnMouseMove(args);
        }

        public override void OnMouseUp(MouseButtonEventArgs args)
        {
            if (args.Handled || this._pdfEditor?.Document == null)
            {
                return;
            }

            if (args.ChangedButton != MouseButton.Left)
            {
                return;
            }

            var pdfDocument = this._pdfEditor.Document;
            var mousePoint = args.GetPosition(this._pdfEditor);
            int? pageClicked = this._pdfEditor.GetPageIndexByPoint(mousePoint);
            if (!pageClicked.HasValue)
            {
                return;
            }

            var pdfPage = pdfDocument.Pages[pageClicked.Value];
            // The annotation is positioned in page coordinates, not in the editor's client
            // coordinates that the mouse reports.
            var pagePoint = this._pdfEditor.ClientToPage(pageClicked.Value, mousePoint);
            var textAnnotColor = this.Color.ConvertToFSCOLOR();
            // The note is appended, so its index equals the current count; for example, a page
            // with 3 annotations gets the new note at index 3; a page without annotations (Annots
            // still null) gets it at 0.
            var textAnnotInsertIdx = pdfPage.Annots?.Count ?? 0;
            // The modification date is a local-time string in the current culture's default
            // format.
            var tranAddTextAnnot = new AddTextAnnotationTransaction(
                pageClicked.Value,
                textAnnotInsertIdx,
                Environment.UserName,
                string.Empty, // A blank string lets the user define the text annot Contents.
                pagePoint,
                textAnnotColor,
                DateTime.Now.ToString());
            this._pdfEditor.PushTransaction(tranAddTextAnnot);
            // Raised after the transaction is pushed, so the page and index it carries refer to
            // the note that was just added.
            this.TextAnnotationAdded?.Invoke(this, new TextAnnotationAddedEventArgs(pageClicked.Value, textAnnotInsertIdx));

            base.OnMouseDown(args);
        }

        #endregion


        #region Nested types

        /// <summary>
        /// Carries the page and the insert index passed to the transaction; together they locate
        /// the new note in that page's annotation list.
        /// </summary>
        public class TextAnnotationAddedEventArgs : EventArgs
        {
            public TextAnnotationAddedEventArgs(int pageIndex, int textAnnotInsertIndex)
            {
                this.PageIndex = pageIndex;
                this.TextAnnotInsertIndex = textAnnotInsertIndex;
            }


            #region Properties

            public int PageIndex { get; }

            public int TextAnnotInsertIndex { get; }

            #endregion
        }

        #endregion
    }
}
