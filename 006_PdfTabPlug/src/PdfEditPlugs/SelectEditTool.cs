/*
 * Adds a selection tool to a PDF editor view: it wraps a text-area tool for text selection, tracks
 * selected text-markup annotations, outlines them and offers a floating action panel. Initialize
 * adds a custom drawing layer and the panel to the editor's children, and Reset removes them.
 * Mouse events pass to the wrapped tool first. The annotations to outline are then picked by
 * hit-testing a click or by intersecting the dragged text highlight, and stored as
 * page-and-position pairs that the border layer reads when it redraws. Releasing the left button
 * over selected text shows the panel next to the pointer. The panel's commands copy, highlight,
 * underline or delete, or hand off to an external edit callback.
 */
using TorlaVex.AccountPay;
using TorlaVex.Tool.Enums;
using PelroDor.Pdf;
using PelroDor.Pdf.Net;
using PelroDor.Pdf.Net.Annotations;
using PelroDor.Pdf.Net.Wrappers;
using PelroDor.Pdf.Wpf;
using PelroDor.Pdf.Wpf.Controls;
using PelroDor.Pdf.Wpf.EditTools;
using PelroDor.Pdf.Wpf.Events;
using PelroDor.Pdf.Wpf.Extensions;
using PelroDor.Pdf.Wpf.PdfEdit;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;

namespace PdfTabPlug.PdfEditPlugs
{
    /// <summary>
    /// 选中编辑
    /// </summary>
    public class SelectEditTool : EditTool
    {
        /// <summary>
        /// Set by Initialize and cleared by Reset; most members below read it without a null check,
        /// so they expect Initialize to have run.
        /// </summary>
        PdfEditor _pdfEditor;
        /// <summary>
        /// Kept so Btn_SizeChanged can re-place the panel at the same spot once its size changes.
        /// </summary>
        Point _lastMouseUpPoint;
        //文本选中
        readonly TextAreaEditToolV4 _textAreaEditTool;
       
        /// <summary>
        /// Each layer's Name must equal its enum member name, because Layer_Rendering finds the
        /// drawing routine by comparing Name with nameof(LayerNames.PdfObjectBorderLayer).
        /// </summary>
        private readonly IDictionary<LayerNames, CustomDrawLayer> _layers = new Dictionary<LayerNames, CustomDrawLayer>
        {
            { LayerNames.PdfObjectBorderLayer,new CustomDrawLayer(){ Name="PdfObjectBorderLayer"} }
        };
        /// <summary>
        /// Controls are made once per tool instance and reused; they move in and out of the
        /// editor's children without being recreated.
        /// </summary>
        private readonly IDictionary<UserControlNames, UserControl> _controls = new Dictionary<UserControlNames, UserControl>
        {
            { UserControlNames.TextEditButton,new PdfTextEditButton() }
        };

        /// <summary>
        /// Selected annotations as (page index, position in that page's Annots). Rendering checks
        /// both numbers against the current counts before reading the annotation.
        /// </summary>
        readonly List<(int pageIndex, int index)> _selectedAnnots = new List<(int pageIndex, int index)>();

        public SelectEditTool(TextAreaEditToolV4 textEditTool)
        {
            _textAreaEditTool = textEditTool;
        }
        


        #region 继承
        /// <summary>
        /// The layer and the panel are added only if the editor does not already hold them, so a
        /// second Initialize adds no duplicates. The panel starts collapsed. The wrapped tool gets
        /// a fresh context built from the same editor and is put into selection mode.
        /// </summary>
        public override void Initialize(EditToolInitializeContext initializeContext)
        {
            _pdfEditor = initializeContext.PdfEditor as PdfEditor;
            if (_pdfEditor != null)
            {
                _pdfEditor.DocumentLoaded += _pdfEditor_DocumentLoaded;
                foreach (var item in _layers)
                {
                    if (!_pdfEditor.Children.Contains(item.Value))
                    {
                        item.Value.Rendering += Layer_Rendering;
                        _pdfEditor.Children.Add(item.Value);
                    }
                }
                foreach (var item in _controls)
                {
                    if (!_pdfEditor.Children.Contains(item.Value))
                    {
                        item.Value.Visibility = Visibility.Collapsed;
                        _pdfEditor.Children.Add(item.Value);
                    }
                }
            }
            _textAreaEditTool.ClearPageTextAreasCache();
            _textAreaEditTool.Initialize(new EditToolInitializeContext(initializeContext.PdfEditor));
            _textAreaEditTool.SelectionMode = true;
        }

        /// <summary>
        /// Each layer's Rendering handler is detached before the layer is removed, so a layer taken
        /// out of the tree keeps no link to this tool.
        /// </summary>
        public override void Reset()
        {
            if (_pdfEditor != null)
            {
                foreach (var item in _layers)
                {
                    if (_pdfEditor.Children.Contains(item.Value))
                    {
                        item.Value.Rendering -= Layer_Rendering;
                        _pdfEditor.Children.Remove(item.Value);
                    }
                }
                foreach (var item in _controls)
                {
                    if (_pdfEditor.Children.Contains(item.Value))
                    {
                        _pdfEditor.Children.Remove(item.Value);
                    }
                }
                _pdfEditor = null;
            }
            _pdfEditor = null;
            //文本选中
            _textAreaEditTool.ClearTextSelection();
            _textAreaEditTool.Reset();
        }

        /// <summary>
        /// A newly loaded document drops any panel left over from the previous one.
        /// </summary>
        private void _pdfEditor_DocumentLoaded(object sender, EventArgs e)
        {
            HidePdfTextEditButton();
        }

        /// <summary>
        /// The wrapped tool redraws its text first. LayerRender with no names then invalidates
        /// every layer, so the dashed borders follow the new page layout.
        /// </summary>
        public override void OnPagesRendered(PagesRenderedContext context)
        {
            _textAreaEditTool.OnPagesRendered(context);
            LayerRender();
            base.OnPagesRendered(context);
        }

        /// <summary>
        /// The text-area cache is emptied and rebuilt, because page edits can move or change the
        /// text that selection hit-tests against.
        /// </summary>
        public override void OnPageContentChanged(PageContentChangedEventArgs args)
        {
            _textAreaEditTool.ClearPageTextAreasCache();
            _textAreaEditTool.UpdatePageTextAreasCache();
            base.OnPageContentChanged(args);
        }

        /// <summary>
        /// Events whose Source is not the editor itself are ignored. A new press clears and redraws
        /// the old text selection before the wrapped tool starts a new one.
        /// </summary>
        public override void OnMouseDown(MouseButtonEventArgs args)
        {
            if (args.Source != _pdfEditor)
                return;

            //文本选中
            _textAreaEditTool.ClearTextSelection();
            _textAreaEditTool.RenderTextSelection();
            _textAreaEditTool.OnMouseDown(args);


            // The selection is replaced by the markup annotation under the pointer, if there is
            // one. A single click therefore selects one annotation at most, and a click on empty
            // space clears the selection.
            Point clientPoint = args.GetPosition(_pdfEditor);
            PdfAnnotation annot = GetAnnotationWithPoint(_pdfEditor, clientPoint);
            
            _selectedAnnots.Clear();
            if (annot != null)
            {
                var tuple = (annot.Page.PageIndex, annot.Page.Annots.IndexOf(annot));
                if (!_selectedAnnots.Contains(tuple))
                {
                    _selectedAnnots.Add(tuple);
                }
            }
            LayerRender(LayerNames.PdfObjectBorderLayer);
        }

        /// <summary>
        /// The wrapped tool updates the selection first, so the highlight rectangles read below
        /// reflect this move.
        /// </summary>
        public override void OnMouseMove(MouseEventArgs args)
        {
            if (args.Source != _pdfEditor)
                return;
            //文本选中
            _textAreaEditTool.OnMouseMove(args);

            // While dragging, the selected annotations are every text-markup annotation on the
            // selection's page that overlaps a highlighted text rectangle.
            if (args.LeftButton == MouseButtonState.Pressed)
            {
                var highlightRects = _textAreaEditTool.GetSelectedTextHighlightFSRects();
                var page = _textAreaEditTool.GetSelectedTextPage();
                _selectedAnnots.Clear();
                if (highlightRects.Length > 0)
                {
                    var annots = GetTextMarkupAnnotationWithRects(page, highlightRects);
                    foreach (var annot in annots)
                    {
                        _selectedAnnots.Add((annot.Page.PageIndex, annot.Page.Annots.IndexOf(annot)));
                    }
                    LayerRender(LayerNames.PdfObjectBorderLayer);
                }
            }
        }

        /// <summary>
        /// Any button release records the point and, unless left-button text is selected, hides the
        /// panel. A release of another button therefore also hides it.
        /// </summary>
        public override void OnMouseUp(MouseButtonEventArgs args)
        {
            if (args.Source != _pdfEditor)
                return;
            bool hide = true;
            Point clientPoint = args.GetPosition(_pdfEditor);
            _lastMouseUpPoint = clientPoint;
            if (args.ChangedButton == MouseButton.Left)
            {
                //文本选中
                _textAreaEditTool.OnMouseUp(args);
                string selectedText = _textAreaEditTool.GetSelectedText();
                var selectedTextRects = _textAreaEditTool.GetSelectedTextHighlightFSRects();
                var selectedTextPage = _textAreaEditTool.GetSelectedTextPage();
                // The panel appears only when text, its highlight rectangles and its page are all
                // present. The snapshot is stored in the panel's Tag, so later commands use the
                // selection as it was at release.
                if (!string.IsNullOrEmpty(selectedText) && selectedTextRects != null && selectedTextRects.Length > 0 && selectedTextPage != null)
                {
                    PdfTextEditButtonData data = new PdfTextEditButtonData
                    {
                        PageIndex = selectedTextPage.PageIndex,
                        SelectedText=selectedText,
                        SelectedTextRects = selectedTextRects
                    };
                    ShowPdfTextEditButton(clientPoint, data);
                    hide = false;
                }
            }
            if (hide)
            {
                HidePdfTextEditButton();
            }
        }


        /// <summary>
        /// Delete removes the selected annotations. base.OnPreviewKeyDown runs for every key,
        /// including these.
        /// </summary>
        public override void OnPreviewKeyDown(KeyEventArgs args)
        {
            if (args.Key==Key.Delete)
            {
                ClearSelectedAnnots();
            }
            if(Keyboard.IsKeyDown(Key.LeftCtrl)|| Keyboard.IsKeyDown(Key.RightCtrl))
            {
                if (args.Key == Key.C)
                {
                    // Ctrl+C copies the selected text only for VIP accounts; other accounts get
                    // the payment popup instead.
                    if (AccountHelper.Instance.IsVip)
                    {
                        string selectedText = _textAreaEditTool.GetSelectedText();
                        if(!string.IsNullOrEmpty(selectedText))
                        {
                            Clipboard.SetText(selectedText);
                        }
                    }
                    else
                    {
                        PayHelper.Instance.ShowPopUpView("Ctrl+C", LimitedRensonEnum.CtrlC, "Main");
                    }
                }
            }
            base.OnPreviewKeyDown(args);
        }
        #endregion

        #region 自定义图层
        private enum LayerNames
        {
            PdfObjectBorderLayer,
        }
        /// <summary>
        /// Routes a layer's Rendering event to its drawing routine by layer name.
        /// </summary>
        private void Layer_Rendering(object sender, DrawingContext e)
        {
            CustomDrawLayer layer = sender as CustomDrawLayer;
            if (layer != null)
            {
                //对象选框图层
                if (layer.Name == nameof(LayerNames.PdfObjectBorderLayer))
                {
                    PdfObjectBorderLayer_Rendering(e);
                }
            }
        }
        /// <summary>
        /// Each selected annotation is re-read through its stored indices and checked against the
        /// current page and annotation counts. Each of its rectangles is mapped from page space to
        /// client space and drawn as a 1-pixel red dashed outline with dash and gap both 4 pen
        /// widths.
        /// </summary>
        private void PdfObjectBorderLayer_Rendering(DrawingContext e)
        {
            if (_selectedAnnots.Count == 0)
            {
                return;
            }
            foreach (var item in _selectedAnnots)
            {
                if (!_pdfEditor.VisiblePageIndexList.Contains(item.pageIndex))
                {
                    return;
                }
                if (item.pageIndex >= 0 && item.pageIndex < _pdfEditor.Document.Pages.Count)
                {
                    var page = _pdfEditor.Document.Pages[item.pageIndex];
                    if (item.index >= 0 && item.index < page.Annots.Count)
                    {
                        var annot = page.Annots[item.index];
                        var rects = GetAnnotRects(annot);
                        foreach (var r in rects)
                        {
                            Rect clientRect = _pdfEditor.PageToClientRect(annot.Page.PageIndex, r);
                            e.DrawRectangle(null, new Pen(Brushes.Red, 1) { DashStyle = new DashStyle(new double[] { 4 }, 0) }, clientRect);
                        }
                    }
                }
            }
        }
        #endregion
        #region 绘制图层
        /// <summary>
        /// With no arguments every layer is invalidated. With names given, only the layers found
        /// under those keys are invalidated, and unknown names are skipped.
        /// </summary>
        void LayerRender(params LayerNames[] names)
        {
            if (names.Length == 0)
            {
                foreach (var item in _layers)
                {
                    item.Value.InvalidateVisual();
                }
            }
            else
            {
                foreach (var item in names)
                {
                    if (_layers.TryGetValue(item, out CustomDrawLayer layer))
                    {
                        layer.InvalidateVisual();
                    }
                }
            }
        }
        #endregion
        #region 文本选中
        /// <summary>
        /// Lazily yields each text-markup annotation on the page whose quad-point rectangles
        /// intersect any of the given rectangles. The break after a yield stops one annotation from
        /// being returned twice when several of its rectangles match. Null or empty rects yield
        /// nothing.
        /// </summary>
        public IEnumerable<PdfTextMarkupAnnotation> GetTextMarkupAnnotationWithRects(PdfPage page, FS_RECTF[] rects)
        {
            if (rects != null)
            {
                if(rects.Length == 0)
                {
                    yield break;
                }
                foreach (PdfAnnotation item in page.Annots)
                {
                    if (item is PdfTextMarkupAnnotation annot)
                    {
                        var annotRects = PdfEx.GetQuadPointsRects(annot.QuadPoints);
                        foreach (var rect in annotRects)
                        {
                            if (rects.Any(p => Helpers.Intersect(p, rect, 1f)))
                            {
                                yield return annot;
                                break;
                            }
                        }
                    }
                }
            }
        }
        #endregion
        #region 获取选框
        /// <summary>
        /// Returns the first text-markup annotation, in the page's Annots order, whose quad-point
        /// rectangles contain the point. Other annotation types are skipped. It returns null when
        /// there is no document or PointInPage gives -1.
        /// </summary>
        public PdfAnnotation GetAnnotationWithPoint(PdfEditor pdfEditor, Point clientPoint)
        {
            if (pdfEditor?.Document == null)
            {
                return null;
            }
            int pageIndex = pdfEditor.PointInPage(clientPoint);
            if (pageIndex > -1)
            {
                PdfPage page = pdfEditor.Document.Pages[pageIndex];
                FS_POINTF pagePoint = pdfEditor.ClientToPage(pageIndex, clientPoint);
                foreach (PdfAnnotation annot in page.Annots)
                {
                    if (annot is PdfTextMarkupAnnotation textMarkupAnnotation)
                    {
                        var rects = PdfEx.GetQuadPointsRects(textMarkupAnnotation.QuadPoints);
                        if (rects.Any(p => Helpers.Contains(p, pagePoint)))
                        {
                            return textMarkupAnnotation;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Projects the point onto the segment. It returns true when the projection falls between
        /// the ends and the point lies within half the line width plus threshold of it. Example:
        /// segment (0,0)-(10,0), point (5,1), width 2, threshold 0.5 gives dot 50, length² 100, t
        /// 0.5, nearest (5,0), distance 1 ≤ 1.5, so true. Point (12,0) gives dot 120 &gt; 100, so
        /// false.
        /// </summary>
        public bool IsPointOnLine(FS_POINTF point, FS_POINTF lineStart, FS_POINTF lineEnd, float lineWidth, float threshold)
        {
            // 向量计算
            float px = point.X - lineStart.X;
            float py = point.Y - lineStart.Y;

            float lx = lineEnd.X - lineStart.X;
            float ly = lineEnd.Y - lineStart.Y;

            float dotProduct = px * lx + py * ly;
            float lineLength2 = lx * lx + ly * ly;

            bool onSegment = true;
            // 判断点是否在线段的范围内
            if (dotProduct < 0 || dotProduct > lineLength2)
            {
                onSegment = false;
            }

            if (onSegment)
            {
                // A zero-length segment would divide by zero below, so the distance is measured to
                // the single point instead.
                if (lineLength2 != 0)
                {
                    // 归一化方向向量
                    float t = dotProduct / lineLength2;

                    // 计算最近点的坐标
                    float nearestX = lineStart.X + t * lx;
                    float nearestY = lineStart.Y + t * ly;

                    // 判断是否在阈值内
                    return (float)Math.Sqrt((point.X - nearestX) * (point.X - nearestX) + (point.Y - nearestY) * (point.Y - nearestY)) <= (lineWidth / 2 + threshold);
                }
                else
                {
                    // lineStart 和 lineEnd 是同一点时，直接计算点与该点的距离
                    return (float)Math.Sqrt((point.X - lineStart.X) * (point.X - lineStart.X) + (point.Y - lineStart.Y) * (point.Y - lineStart.Y)) <= (lineWidth / 2 + threshold);
                }
            }
            return false;
        }

        /// <summary>
        /// The point must lie inside the ellipse grown by threshold. If the shape is not filled, it
        /// must also be outside an inner ellipse shrunk by lineWidth plus threshold. Example: rect
        /// 20×10 at (0,0), lineWidth 1, threshold 1 gives outer radii 11 and 6 and inner radii 8
        /// and 3. Point (10,9.5) scores 0.56 outer and 2.25 inner, so true. The centre (10,5)
        /// scores 0 inner, so false.
        /// </summary>
        public bool IsPointOnEllipse(FS_POINTF point, FS_RECTF rect, float lineWidth, float threshold, bool isFillBackground)
        {
            float centerX = rect.left + rect.Width / 2;
            float centerY = rect.bottom + rect.Height / 2;
            float radiusX = rect.Width / 2 + threshold;
            float radiusY = rect.Height / 2 + threshold;

            if (Math.Pow(point.X - centerX, 2) / Math.Pow(radiusX, 2) + Math.Pow(point.Y - centerY, 2) / Math.Pow(radiusY, 2) > 1)
            {
                return false;
            }
            else
            {
                if (isFillBackground)
                {
                    return true;
                }
                float innerCenterX = rect.left + rect.Width / 2;
                float innerCenterY = rect.bottom + rect.Height / 2;
                float innerRadiusX = rect.Width / 2 - lineWidth - threshold;
                float innerRadiusY = rect.Height / 2 - lineWidth - threshold;
                if (Math.Pow(point.X - innerCenterX, 2) / Math.Pow(innerRadiusX, 2) + Math.Pow(point.Y - innerCenterY, 2) / Math.Pow(innerRadiusY, 2) >= 1)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The rect passed through GetSurroundingRect with threshold gives the hit area. Filled
        /// shapes count any point inside it. Otherwise the point must fall outside the area made
        /// with the negated band width lineWidth + threshold.
        /// </summary>
        public bool IsPointOnRect(FS_POINTF point, FS_RECTF rect, float lineWidth, float threshold, bool isFillBackground)
        {
            var surroundingRect = rect.GetSurroundingRect(threshold);
            if (!surroundingRect.Contains(point))
            {
                return false;
            }
            else
            {
                if (isFillBackground)
                {
                    return true;
                }
                float num = lineWidth + threshold;
                // Example: lineWidth 1 and threshold 2 give a band of 3. A rect 5 wide is at most
                // 6, so no interior is left and any hit inside the outer area counts.
                if (rect.Width <= num * 2 || rect.Height <= num * 2)
                {
                    return true;
                }
                FS_RECTF rect2 = rect.GetSurroundingRect(-num);
                if (!rect2.Contains(point))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Text-markup annotations give one rectangle per quad-point group; any other annotation
        /// gives its Rectangle. A null annotation yields nothing.
        /// </summary>
        public IEnumerable<FS_RECTF> GetAnnotRects(PdfAnnotation annot)
        {
            if (annot == null)
            {
                yield break;
            }
            //高亮、下划线等文本标记类批注
            if (annot is PdfTextMarkupAnnotation textMarkupAnnot)
            {
                foreach (var item in PdfEx.GetQuadPointsRects(textMarkupAnnot.QuadPoints))
                {
                    yield return item;
                }
            }
            //其他
            else
            {
                yield return annot.Rectangle;
            }
        }
        /// <summary>
        /// Walks the page objects from last to first, so when image bounding boxes overlap, the
        /// image later in the list wins. Non-image objects are skipped.
        /// </summary>
        public PdfPageObject GetPageObjectWithPoint(Point clientPoint)
        {
            int pageIndex = _pdfEditor.PointInPage(clientPoint);
            if (pageIndex > -1)
            {
                PdfPage page = _pdfEditor.Document.Pages[pageIndex];
                FS_POINTF pagePoint = _pdfEditor.ClientToPage(pageIndex, clientPoint);
                for (int i = page.PageObjects.Count - 1; i >= 0; i--)
                {
                    PdfPageObject pageObj = page.PageObjects[i];
                    if (pageObj is PdfImageObject imageObj)
                    {
                        if (imageObj.BoundingBox.Contains(pagePoint))
                        {
                            return imageObj;
                        }
                    }
                }
            }
            return null;
        }
        #endregion
        #region 文本搜索
        /// <summary>
        /// The panel is hidden through Dispatcher.Invoke, which runs it on the UI thread and waits,
        /// so Search can be called from another thread before the wrapped tool's search runs.
        /// </summary>
        public PdfTextSearchResult Search(string text, StringComparison stringComparison, bool onlyCurrentPage)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                HidePdfTextEditButton();
            });
            return _textAreaEditTool.Search(text, stringComparison, onlyCurrentPage);
        }

        public bool SearchResultIsChanged(PdfTextSearchResult searchResult)
        {
            return _textAreaEditTool.SearchResultIsChanged(searchResult);
        }

        /// <summary>
        /// Selecting a search hit replaces any mouse selection, so the panel tied to the old
        /// selection is hidden.
        /// </summary>
        public void SelectText(PdfTextSearchResult searchResult)
        {
            _textAreaEditTool.SelectText(searchResult);
            HidePdfTextEditButton();
        }
        #endregion
        #region UI编辑按钮
        private enum UserControlNames
        {
            TextEditButton
        }
        /// <summary>
        /// MakeVisibleMethodEnabled is switched off while the panel shows and back on in
        /// HidePdfTextEditButton. Z-index 999 keeps the panel above the editor's other children.
        /// </summary>
        void ShowPdfTextEditButton(Point point, PdfTextEditButtonData data)
        {
            _pdfEditor.MakeVisibleMethodEnabled = false;
            PdfTextEditButton btn = _controls[UserControlNames.TextEditButton] as PdfTextEditButton;
            btn.Opacity = 1;
            Panel.SetZIndex(btn, 999);
            if (btn != null)
            {
                btn.Tag = data;
                // Handlers are attached only on the change from hidden to visible, and detached
                // first, so repeated shows never subscribe twice.
                if (btn.Visibility != Visibility.Visible)
                {
                    btn.Visibility = Visibility.Visible;
                    btn.PdfTextEditButtonClick -= Btn_PdfTextEditButtonClick;
                    btn.SizeChanged -= Btn_SizeChanged;
                    btn.PdfTextEditButtonClick += Btn_PdfTextEditButtonClick;
                    btn.SizeChanged += Btn_SizeChanged;
                }
                // These sub-buttons are collapsed every time the panel is shown, leaving the rest
                // of its buttons as the offered actions.
                btn.highLightTextBtn.Visibility= Visibility.Collapsed;
                btn.EditTextBtn.Visibility = Visibility.Collapsed;
                btn.hightLight_ColorPickerBtn.Visibility = Visibility.Collapsed;
                btn.underlineBtn.Visibility = Visibility.Collapsed;
                btn.underline_ColorPickerBtn.Visibility = Visibility.Collapsed;
                btn.ClearSelectedAnnotsBtn.Visibility = Visibility.Collapsed;
                btn.SegmentationBorder.Visibility = Visibility.Collapsed;
                SetPdfTextEditButtonLocation(btn, point);
            }
        }
        /// <summary>
        /// Places the panel 16 pixels right of and 48 above the point, then clamps it inside the
        /// editor. Example: editor 800 wide, panel 200, point x 700 gives x 716, and 716+200 &gt;
        /// 800, so x becomes 600. A point at y 30 gives y -18, which becomes 0.
        /// </summary>
        void SetPdfTextEditButtonLocation(PdfTextEditButton btn, Point point)
        {
            double x = point.X + 16;
            double y = point.Y - 48;
            if (x < 0)
            {
                x = 0;
            }
            else if (x + btn.ActualWidth > _pdfEditor.ActualWidth)
            {
                x = _pdfEditor.ActualWidth - btn.ActualWidth;
            }
            if (y < 0)
            {
                y = 0;
            }
            else if (y + btn.ActualHeight > _pdfEditor.ActualHeight)
            {
                y = _pdfEditor.ActualHeight - btn.ActualHeight;
            }
            btn.RenderTransform = new TranslateTransform(x, y);
        }
        /// <summary>
        /// Clears the stored selection and detaches handlers only when the panel was visible,
        /// keeping subscribe and unsubscribe paired with ShowPdfTextEditButton.
        /// </summary>
        void HidePdfTextEditButton()
        {
            _pdfEditor.MakeVisibleMethodEnabled = true;
            PdfTextEditButton btn = _controls[UserControlNames.TextEditButton] as PdfTextEditButton;
            if (btn != null)
            {
                btn.Tag = null;
                if (btn.Visibility != Visibility.Collapsed)
                {
                    btn.Visibility = Visibility.Collapsed;
                    btn.PdfTextEditButtonClick -= Btn_PdfTextEditButtonClick;
                    btn.SizeChanged -= Btn_SizeChanged;
                }
            }
        }
        /// <summary>
        /// A panel made visible from collapsed has no measured size until layout runs, so the
        /// clamping is redone with the last release point when the real size arrives.
        /// </summary>
        void Btn_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            PdfTextEditButton btn = _controls[UserControlNames.TextEditButton] as PdfTextEditButton;
            if (btn != null)
            {
                SetPdfTextEditButtonLocation(btn, _lastMouseUpPoint);
            }
        }
        /// <summary>
        /// Snapshot of the text selection taken at mouse-up and carried in the panel's Tag.
        /// </summary>
        class PdfTextEditButtonData
        {
            public int PageIndex { get; set; }
            public string SelectedText { get; set; }
            public FS_RECTF[] SelectedTextRects { get; set; }
        }
        /// <summary>
        /// Clicks are ignored when the pointer, in the panel's own coordinates, is outside its
        /// bounds or when the stored page index no longer fits the document.
        /// </summary>
        void Btn_PdfTextEditButtonClick(object sender, PdfTextEditButtonClickEventArgs e)
        {
            PdfTextEditButton btn = sender as PdfTextEditButton;
            var data = btn.Tag as PdfTextEditButtonData;
            Point clientPoint = Mouse.GetPosition(btn);
            if (clientPoint.X < 0 || clientPoint.Y < 0 || clientPoint.X > btn.ActualWidth || clientPoint.Y > btn.ActualHeight)
            {
                return;
            }
            if (data.PageIndex < 0 || data.PageIndex >= _pdfEditor.Document.Pages.Count)
            {
                return;
            }
            var page = _pdfEditor.Document.Pages[data.PageIndex];
            switch (e.Command)
            {
                case "EditText":
                    {
                        EditText();
                    }
                    break;
                // Highlight and underline need the selection rectangles and a SolidColorBrush as
                // the first argument, whose A, R, G and B bytes become the annotation colour. The
                // page's last annotation is then selected, so the outline shows on it, and the
                // layout is refreshed.
                case "HighLightText":
                    {
                        //取color
                        if (data.SelectedTextRects != null && data.SelectedTextRects.Length > 0 && e.Args.Length > 0 && e.Args[0] is SolidColorBrush brush)
                        {
                            PdfEx.Ex_Highlight(_pdfEditor, page.PageIndex, data.SelectedTextRects, new FS_COLOR(brush.Color.A, brush.Color.R, brush.Color.G, brush.Color.B));
                            SelectLastAnnot(page);
                            _pdfEditor.UpdateDocLayout();
                        }
                    }
                    break;
                case "UnderlineText":
                    {
                        //取color
                        if (data.SelectedTextRects != null && data.SelectedTextRects.Length > 0 && e.Args.Length > 0 && e.Args[0] is SolidColorBrush brush)
                        {
                            PdfEx.Ex_Underline(_pdfEditor, page.PageIndex, data.SelectedTextRects, new FS_COLOR(brush.Color.A, brush.Color.R, brush.Color.G, brush.Color.B));
                            SelectLastAnnot(page);
                            _pdfEditor.UpdateDocLayout();
                        }
                    }
                    break;
                case "CopyText":
                    {
                        if (data.SelectedText != null)
                        {
                            Clipboard.SetText(data.SelectedText);
                        }
                    }
                    break;
                case "ClearSelectedAnnots":
                    {
                        ClearSelectedAnnots();
                    }
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Selects the page's last annotation, stored at position Count - 1, in place of the whole
        /// previous selection.
        /// </summary>
        private void SelectLastAnnot(PdfPage page)
        {
            _selectedAnnots.Clear();
            var lastAnnot = page.Annots.LastOrDefault();
            if (lastAnnot != null)
            {
                _selectedAnnots.Add((lastAnnot.Page.PageIndex, lastAnnot.Page.Annots.Count - 1));
            }
        }


        /// <summary>
        /// Callback run when the panel's EditText command fires; a null value means nothing
        /// external happens.
        /// </summary>
        public Action SetTextEditAction { get; set; }

        /// <summary>
        /// The panel is hidden and the callback runs before the text selection is cleared and
        /// redrawn.
        /// </summary>
        void EditText()
        {

            HidePdfTextEditButton();
            SetTextEditAction?.Invoke();
            _textAreaEditTool.ClearTextSelection();
            _textAreaEditTool.RenderTextSelection();
        }

        /// <summary>
        /// Deletes the selected annotations from the page of the first entry, passing every stored
        /// position. The list is emptied before the call and the border layer is redrawn
        /// afterwards. Exceptions raised here are caught and not passed on.
        /// </summary>
        void ClearSelectedAnnots()
        {
            if (_selectedAnnots.Count == 0)
            {
                return;
            }
            try
            {
                int pageIndex = _selectedAnnots.First().pageIndex;
                int[] annotIndexs = _selectedAnnots.Select(p => p.index).ToArray();
                _selectedAnnots.Clear();
                PdfEx.Ex_DeleteAnnots(_pdfEditor, pageIndex, annotIndexs);
                LayerRender(LayerNames.PdfObjectBorderLayer);
            }
            catch (Exception)
            {
                
            }
            

        }
        #endregion
    }
}
