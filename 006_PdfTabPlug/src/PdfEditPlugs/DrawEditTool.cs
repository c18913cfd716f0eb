using PdfTabPlug.Enums;
using PelroDor.Pdf;
using PelroDor.Pdf.Wpf.Controls;
using PelroDor.Pdf.Wpf.EditTools;
using PelroDor.Pdf.Wpf.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace PdfTabPlug.PdfEditPlugs
{
    /// <summary>
    /// Draw mode: a left-button drag on a page adds the page's current DrawMode annotation with its
    /// draw properties (colour, fill, line width) through an undoable transaction. The stroke is
    /// shown on a layer of its own while the button is held.
    /// </summary>
    public class DrawEditTool : EditTool
    {
        private readonly PdfEditorPageVm _pageVm;
        private readonly CustomDrawLayer _drawLayer = new CustomDrawLayer
        {
            Name = "DrawLayer"
        };
        /// <summary>
        /// Client points of the stroke being drawn: every point for Pen, the start and the current
        /// point for the other modes.
        /// </summary>
        private readonly List<Point> _points = new List<Point>();
        private PdfEditor _pdfEditor;
        private int _pageIndex = -1;

        public DrawEditTool(PdfEditorPageVm pageVm)
        {
            _pageVm = pageVm;
        }

        public override void Initialize(EditToolInitializeContext initializeContext)
        {
            _pdfEditor = initializeContext.PdfEditor as PdfEditor;
            if (_pdfEditor != null && !_pdfEditor.Children.Contains(_drawLayer))
            {
                _drawLayer.Rendering += DrawLayer_Rendering;
                _pdfEditor.Children.Add(_drawLayer);
            }
        }

        public override void Reset()
        {
            if (_pdfEditor != null && _pdfEditor.Children.Contains(_drawLayer))
            {
                _drawLayer.Rendering -= DrawLayer_Rendering;
                _pdfEditor.Children.Remove(_drawLayer);
            }
            _pdfEditor = null;
            _points.Clear();
            _pageIndex = -1;
        }

        /// <summary>
        /// A stroke starts only on a page; it stays on that page until the button is released.
        /// </summary>
        public override void OnMouseDown(MouseButtonEventArgs args)
        {
            if (_pdfEditor?.Document == null || args.ChangedButton != MouseButton.Left)
            {
                return;
            }
            Point point = args.GetPosition(_pdfEditor);
            int pageIndex = _pdfEditor.PointInPage(point);
            if (pageIndex < 0)
            {
                return;
            }
            _pageIndex = pageIndex;
            _points.Clear();
            _points.Add(point);
            _pdfEditor.CaptureMouse();
            args.Handled = true;
        }

        public override void OnMouseMove(MouseEventArgs args)
        {
            if (_pageIndex < 0 || args.LeftButton != MouseButtonState.Pressed)
            {
                return;
            }
            Point point = args.GetPosition(_pdfEditor);
            if (_pageVm.DrawMode == DrawMode.Pen || _points.Count < 2)
            {
                _points.Add(point);
            }
            else
            {
                _points[_points.Count - 1] = point;
            }
            _drawLayer.InvalidateVisual();
            args.Handled = true;
        }

        /// <summary>
        /// A click without a drag adds nothing.
        /// </summary>
        public override void OnMouseUp(MouseButtonEventArgs args)
        {
            if (_pageIndex < 0 || args.ChangedButton != MouseButton.Left)
            {
                return;
            }
            _pdfEditor.ReleaseMouseCapture();
            if (_points.Count > 1)
            {
                int pageIndex = _pageIndex;
                FS_POINTF[] pagePoints = _points.Select(p => _pdfEditor.ClientToPage(pageIndex, p)).ToArray();
                FS_COLOR? interiorColor = null;
                // A transparent fill leaves the shape unfilled.
                if (_pageVm.ShowDrawFillColor && _pageVm.DrawFillColor != null && _pageVm.DrawFillColor.Color.A > 0)
                {
                    interiorColor = _pageVm.DrawFillColor.Color.ConvertToFSCOLOR();
                }
                var transaction = new AddDrawAnnotationTransaction(pageIndex, _pageVm.DrawMode, pagePoints,
                    (_pageVm.DrawColor?.Color ?? Colors.Black).ConvertToFSCOLOR(), interiorColor, _pageVm.DrawLineWidth);
                _pdfEditor.PushTransaction(transaction);
            }
            _points.Clear();
            _pageIndex = -1;
            _drawLayer.InvalidateVisual();
            args.Handled = true;
        }

        private void DrawLayer_Rendering(object sender, DrawingContext e)
        {
            if (_points.Count < 2)
            {
                return;
            }
            // The line width is in page units, so it grows with the zoom like the page does.
            var pen = new Pen(_pageVm.DrawColor ?? Brushes.Black, Math.Max(1, _pageVm.DrawLineWidth * _pdfEditor.Zoom));
            Brush fill = _pageVm.ShowDrawFillColor ? _pageVm.DrawFillColor : null;
            Point first = _points.First();
            Point last = _points.Last();
            switch (_pageVm.DrawMode)
            {
                case DrawMode.Line:
                case DrawMode.Arrow:
                    e.DrawLine(pen, first, last);
                    break;
                case DrawMode.Rect:
                    e.DrawRectangle(fill, pen, new Rect(first, last));
                    break;
                case DrawMode.Circle:
                    var rect = new Rect(first, last);
                    e.DrawEllipse(fill, pen, new Point(rect.X + rect.Width / 2, rect.Y + rect.Height / 2), rect.Width / 2, rect.Height / 2);
                    break;
                default:
                    var geometry = new StreamGeometry();
                    using (var context = geometry.Open())
                    {
                        context.BeginFigure(first, false, false);
                        context.PolyLineTo(_points.Skip(1).ToList(), true, true);
                    }
                    e.DrawGeometry(null, pen, geometry);
                    break;
            }
        }
    }
}
