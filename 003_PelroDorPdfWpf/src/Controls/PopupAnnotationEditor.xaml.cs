/*
 * Turns left-button drags on the editor's surface into two events: PopupDragging on each move and
 * PopupDragged on release. Both carry the press point and the current point in the control's
 * coordinates. A press stores its point and captures the mouse, so moves and the release still
 * arrive when the pointer leaves the control. The release clears the point and frees the capture.
 * Presses already marked handled, as the DockPanel handlers do, start no drag.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WPFCursors = System.Windows.Input.Cursors;


namespace PelroDor.Pdf.Wpf.Controls
{
    /// <summary>
    /// Interaction logic for PopupAnnotationEditor.xaml
    /// </summary>
    public partial class PopupAnnotationEditor : UserControl
    {
        private Point? _lastMouseDownPoint;

        public PopupAnnotationEditor()
        {
            this.InitializeComponent();
        }

        public event EventHandler<PopupDragEventArgs> PopupDragging;

        public event EventHandler<PopupDragEventArgs> PopupDragged;

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            // The point is cleared before the Handled check, so a handled press also cancels any
            // leftover drag state.
            this._lastMouseDownPoint = null;
            if (e.Handled)
            {
                return;
            }

            this._lastMouseDownPoint = e.GetPosition(this);
            this.CaptureMouse();
            e.Handled = true;

            base.OnMouseLeftButtonDown(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (e.Handled)
            {
                return;
            }

            if (this._lastMouseDownPoint.HasValue)
            {
                var mousePoint = e.GetPosition(this);
                this.PopupDragging?.Invoke(this, new PopupDragEventArgs(this._lastMouseDownPoint.Value, mousePoint));
            }

            base.OnMouseMove(e);
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            if (e.Handled)
            {
                return;
            }

            if (this._lastMouseDownPoint.HasValue)
            {
                var mousePoint = e.GetPosition(this);
                var lastMouseDownPoint = this._lastMouseDownPoint.Value;

                // Raised before the press point is cleared, so handlers receive the same start
                // point the drag used.
                this.PopupDragged?.Invoke(this, new PopupDragEventArgs(lastMouseDownPoint, mousePoint));
                this._lastMouseDownPoint = null;
                this.ReleaseMouseCapture();
            }

            e.Handled = true;
            base.OnMouseUp(e);
        }

        /// <summary>
        /// Marking presses and releases inside the DockPanel as handled keeps them from starting or
        /// ending a drag through the overrides above.
        /// </summary>
        private void DockPanel_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }

        private void DockPanel_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }

        #region Nested classes

        /// <summary>
        /// The drag offset is CurrentMousePoint minus MouseDownPoint: a press at (10,5) with the
        /// pointer now at (30,25) gives (20,20).
        /// </summary>
        public class PopupDragEventArgs : EventArgs
        {
            public PopupDragEventArgs(Point mouseDownPoint, Point currentMousePoint)
            {
                this.MouseDownPoint = mouseDownPoint;
                this.CurrentMousePoint = currentMousePoint;
            }

            public Point MouseDownPoint { get; }

            public Point CurrentMousePoint { get; }
        }

        #endregion
    }
}
