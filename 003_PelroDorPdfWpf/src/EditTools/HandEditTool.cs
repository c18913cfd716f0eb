/*
 * Pans the editor's view by dragging: each mouse move with the left button down shifts the scroll
 * offsets by the distance moved since the previous position, so the content follows the pointer.
 * The press records the starting point. Every move shows a hand cursor and marks the event
 * handled.
 */
using PelroDor.Pdf.Wpf.Controls;
using System.Windows;
using System.Windows.Input;

namespace PelroDor.Pdf.Wpf.EditTools
{
    public class HandEditTool : EditTool
    {
        #region Fields

        private PdfEditor _pdfEditor;

        private Point _lastMouseDownPoint;

        #endregion


        #region Initialization methods

        public override void Initialize(EditToolInitializeContext initializeContext)
        {
            this._pdfEditor = initializeContext.PdfEditor as PdfEditor;
        }

        public override void Reset()
        {
            this._pdfEditor = null;
        }

        #endregion


        #region Public methods

        public override void OnMouseDown(MouseButtonEventArgs args)
        {
            this._lastMouseDownPoint = args.GetPosition(this._pdfEditor);
        }
        #endregion


        #region Mouse event handling

        public override void OnMouseMove(MouseEventArgs args)
        {
            if (this._pdfEditor.Cursor != Cursors.Hand)
            {
                this._pdfEditor.Cursor = Cursors.Hand;
            }

            args.Handled = true;

            if (args.LeftButton == MouseButtonState.Pressed)
            {
                var currentMousePoint = args.GetPosition(this._pdfEditor);
                double diffX = currentMousePoint.X - this._lastMouseDownPoint.X;
                double diffY = currentMousePoint.Y - this._lastMouseDownPoint.Y;
                // Storing the current point makes the next move use an incremental delta rather
                // than the distance from the original press.
                this._lastMouseDownPoint = currentMousePoint;

                if (diffX != 0)
                {
                    // Offsets move opposite to the pointer: going from (100,100) to (110,95) gives
                    // diffX 10 and diffY -5, so the horizontal offset drops by 10 and the vertical
                    // offset rises by 5.
                    this._pdfEditor.SetHorizontalOffset(this._pdfEditor.HorizontalOffset - diffX);
                }

                if (diffY != 0)
                {
                    this._pdfEditor.SetVerticalOffset(this._pdfEditor.VerticalOffset - diffY);
                }
            }
        }

        #endregion
    }
}
