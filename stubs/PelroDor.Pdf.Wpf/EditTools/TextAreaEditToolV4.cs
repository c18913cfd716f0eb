// Stand-in for the PelroDor.Pdf.Wpf viewer: text selection and search over the page text the engine
// gives; the engine cannot rewrite page content, so nothing is replaced.
using PelroDor.Pdf.Net;
using PelroDor.Pdf.Wpf.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace PelroDor.Pdf.Wpf.EditTools
{
    public class TextAreaEditToolV4 : EditTool
    {
        private static readonly Brush SelectionBrush = new SolidColorBrush(Color.FromArgb(80, 0, 120, 215));

        private readonly CustomDrawLayer _selectionLayer = new CustomDrawLayer { Name = "TextSelectionLayer" };
        private readonly Dictionary<int, PdfText> _pageTextAreas = new Dictionary<int, PdfText>();
        private IPdfEditor _pdfEditor;
        private int _selectionPageIndex = -1;
        private int _selectionAnchor = -1;
        private int _selectionEnd = -1;
        private bool _selecting;

        static TextAreaEditToolV4()
        {
            SelectionBrush.Freeze();
        }

        public TextAreaEditToolV4()
        {
            _selectionLayer.Rendering += SelectionLayer_Rendering;
        }

        /// <summary>
        /// True when the tool only selects text (no editing).
        /// </summary>
        public bool SelectionMode { get; set; }

        public override void Initialize(EditToolInitializeContext initializeContext)
        {
            _pdfEditor = initializeContext.PdfEditor;
            if (_pdfEditor != null && !_pdfEditor.Children.Contains(_selectionLayer))
            {
                _pdfEditor.Children.Add(_selectionLayer);
            }
        }

        public override void Reset()
        {
            if (_pdfEditor != null && _pdfEditor.Children.Contains(_selectionLayer))
            {
                _pdfEditor.Children.Remove(_selectionLayer);
            }
            ClearTextSelection();
            _pdfEditor = null;
        }

        #region Text areas

        public void ClearPageTextAreasCache()
        {
            lock (_pageTextAreas)
            {
                _pageTextAreas.Clear();
            }
        }

        /// <summary>
        /// Reads the text of the visible pages.
        /// </summary>
        public void UpdatePageTextAreasCache()
        {
            if (_pdfEditor?.Document == null)
            {
                return;
            }
            foreach (var pageIndex in _pdfEditor.VisiblePageIndexList)
            {
                GetPageText(pageIndex);
            }
        }

        private PdfText GetPageText(int pageIndex)
        {
            lock (_pageTextAreas)
            {
                if (!_pageTextAreas.TryGetValue(pageIndex, out var text))
                {
                    var document = _pdfEditor.Document;
                    lock (document)
                    {
                        text = document.Pages[pageIndex].Text;
                    }
                    _pageTextAreas[pageIndex] = text;
                }
                return text;
            }
        }

        #endregion

        #region Selection

        public void ClearTextSelection()
        {
            _selectionPageIndex = -1;
            _selectionAnchor = -1;
            _selectionEnd = -1;
            _selecting = false;
        }

        public void RenderTextSelection()
        {
            _selectionLayer.InvalidateVisual();
        }

        private bool HasSelection => _pdfEditor?.Document != null && _selectionPageIndex >= 0 && _selectionAnchor >= 0 && _selectionEnd >= 0;

        private (int start, int count) SelectionRange
        {
            get
            {
                int start = Math.Min(_selectionAnchor, _selectionEnd);
                return (start, Math.Abs(_selectionEnd - _selectionAnchor) + 1);
            }
        }

        public string GetSelectedText()
        {
            if (!HasSelection)
            {
                return string.Empty;
            }
            var (start, count) = SelectionRange;
            return GetPageText(_selectionPageIndex).GetText(start, count);
        }

        public PdfPage GetSelectedTextPage()
        {
            return HasSelection ? _pdfEditor.Document.Pages[_selectionPageIndex] : null;
        }

        /// <summary>
        /// One rectangle per run of selected characters on a line, in page space.
        /// </summary>
        public FS_RECTF[] GetSelectedTextHighlightFSRects()
        {
            if (!HasSelection)
            {
                return new FS_RECTF[0];
            }
            var text = GetPageText(_selectionPageIndex);
            var (start, count) = SelectionRange;
            var rects = new List<FS_RECTF>();
            for (int i = start; i < start + count; i++)
            {
                var box = text.GetCharBox(i);
                if (rects.Count > 0)
                {
                    var last = rects[rects.Count - 1];
                    // The same line: the vertical spans overlap by at least half of the shorter one.
                    double overlap = Math.Min(last.top, box.top) - Math.Max(last.bottom, box.bottom);
                    if (overlap >= Math.Min(last.Height, box.Height) / 2)
                    {
                        rects[rects.Count - 1] = new FS_RECTF(Math.Min(last.left, box.left), Math.Max(last.top, box.top), Math.Max(last.right, box.right), Math.Min(last.bottom, box.bottom));
                        continue;
                    }
                }
                rects.Add(box);
            }
            return rects.ToArray();
        }

        private void SelectionLayer_Rendering(object sender, DrawingContext drawingContext)
        {
            if (!HasSelection || !_pdfEditor.VisiblePageIndexList.Contains(_selectionPageIndex))
            {
                return;
            }
            foreach (var rect in GetSelectedTextHighlightFSRects())
            {
                drawingContext.DrawRectangle(SelectionBrush, null, _pdfEditor.PageToClientRect(_selectionPageIndex, rect));
            }
        }

        private int GetCharIndex(int pageIndex, Point clientPoint)
        {
            return GetPageText(pageIndex).GetCharIndexAtPos(_pdfEditor.ClientToPage(pageIndex, clientPoint));
        }

        public override void OnMouseDown(MouseButtonEventArgs args)
        {
            if (_pdfEditor?.Document == null || args.ChangedButton != MouseButton.Left)
            {
                return;
            }
            var clientPoint = args.GetPosition(_pdfEditor);
            int? pageIndex = _pdfEditor.GetPageIndexByPoint(clientPoint);
            if (!pageIndex.HasValue)
            {
                return;
            }
            int charIndex = GetCharIndex(pageIndex.Value, clientPoint);
            if (charIndex < 0)
            {
                return;
            }
            _selectionPageIndex = pageIndex.Value;
            _selectionAnchor = charIndex;
            _selectionEnd = -1;
            _selecting = true;
        }

        public override void OnMouseMove(MouseEventArgs args)
        {
            if (!_selecting || _pdfEditor?.Document == null || args.LeftButton != MouseButtonState.Pressed)
            {
                return;
            }
            // The selection stays on the page where it started.
            _selectionEnd = GetCharIndex(_selectionPageIndex, args.GetPosition(_pdfEditor));
            RenderTextSelection();
        }

        public override void OnMouseUp(MouseButtonEventArgs args)
        {
            _selecting = false;
        }

        public override void OnPagesRendered(PagesRenderedContext context)
        {
            RenderTextSelection();
        }

        #endregion

        #region Search

        /// <summary>
        /// The first match on the current page, or in the whole document from its first page.
        /// </summary>
        public PdfTextSearchResult Search(string text, StringComparison stringComparison, bool onlyCurrentPage)
        {
            var document = _pdfEditor?.Document;
            if (document == null || document.Pages.Count == 0)
            {
                return null;
            }
            int pageIndex = onlyCurrentPage ? Math.Max(0, document.Pages.CurrentIndex) : 0;
            return PdfTextSearchResult.Find(document, text, stringComparison, pageIndex, 0, onlyCurrentPage);
        }

        /// <summary>
        /// True when the page no longer holds the matched text where it was found.
        /// </summary>
        public bool SearchResultIsChanged(PdfTextSearchResult searchResult)
        {
            var document = _pdfEditor?.Document;
            if (searchResult == null || document == null || searchResult.Document != document || searchResult.PageIndex >= document.Pages.Count)
            {
                return true;
            }
            var pageText = GetPageText(searchResult.PageIndex).GetText();
            return searchResult.CharIndex + searchResult.Length > pageText.Length
                || !string.Equals(pageText.Substring(searchResult.CharIndex, searchResult.Length), searchResult.Text, StringComparison.Ordinal);
        }

        /// <summary>
        /// Selects the match (null clears the selection) and brings it into view.
        /// </summary>
        public void SelectText(PdfTextSearchResult searchResult)
        {
            ClearTextSelection();
            if (searchResult != null && _pdfEditor?.Document != null && searchResult.Length > 0)
            {
                _selectionPageIndex = searchResult.PageIndex;
                _selectionAnchor = searchResult.CharIndex;
                _selectionEnd = searchResult.CharIndex + searchResult.Length - 1;
                if (_pdfEditor is PdfEditor editor && editor.MakeVisibleMethodEnabled && searchResult.Rects.Length > 0)
                {
                    var first = searchResult.Rects[0];
                    editor.ScrollToPoint(searchResult.PageIndex, new FS_POINTF(0, first.top));
                }
            }
            RenderTextSelection();
        }

        /// <summary>
        /// Would put text in place of the selection; the stand-in engine cannot rewrite page
        /// content, so the page stays as it is.
        /// </summary>
        public void InputTextAndUpdate(string text)
        {
        }

        #endregion
    }
}
