// Stand-in for the PelroDor.Pdf.Wpf viewer: one match of a text search over the engine's page text.
using PelroDor.Pdf.Net;
using System;
using System.ComponentModel;
using System.Linq;

namespace PelroDor.Pdf.Wpf
{
    public class PdfTextSearchResult : INotifyPropertyChanged
    {
        private bool _isEnabled = true;

        internal PdfTextSearchResult(PdfDocument document, string searchText, StringComparison comparison, int pageIndex, int charIndex)
        {
            Document = document;
            SearchText = searchText;
            Comparison = comparison;
            PageIndex = pageIndex;
            CharIndex = charIndex;
            var pageText = document.Pages[pageIndex].Text;
            Text = pageText.GetText(charIndex, searchText.Length);
            Rects = Enumerable.Range(charIndex, searchText.Length).Select(pageText.GetCharBox).ToArray();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public PdfDocument Document { get; }

        public string SearchText { get; }

        public StringComparison Comparison { get; }

        public int PageIndex { get; }

        /// <summary>
        /// 1-based page number, for display.
        /// </summary>
        public int PageNumber => PageIndex + 1;

        public int CharIndex { get; }

        public int Length => SearchText.Length;

        /// <summary>
        /// The matched text as it stood when found.
        /// </summary>
        public string Text { get; }

        /// <summary>
        /// Boxes of the matched characters in page space.
        /// </summary>
        public FS_RECTF[] Rects { get; }

        public bool IsEnabled
        {
            get => _isEnabled;
            set
            {
                if (_isEnabled != value)
                {
                    _isEnabled = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsEnabled)));
                }
            }
        }

        /// <summary>
        /// The next match after this one: on this page only, or on the following pages too.
        /// </summary>
        public PdfTextSearchResult Next(bool onlyCurrentPage)
        {
            return Find(Document, SearchText, Comparison, PageIndex, CharIndex + 1, onlyCurrentPage);
        }

        /// <summary>
        /// The first match at or after charIndex on pageIndex, going on to later pages unless
        /// onlyThisPage; null when there is none.
        /// </summary>
        internal static PdfTextSearchResult Find(PdfDocument document, string text, StringComparison comparison, int pageIndex, int charIndex, bool onlyThisPage)
        {
            if (document == null || string.IsNullOrEmpty(text))
            {
                return null;
            }
            for (int i = pageIndex; i < document.Pages.Count; i++)
            {
                string pageText;
                lock (document)
                {
                    pageText = document.Pages[i].Text.GetText();
                }
                int start = i == pageIndex ? charIndex : 0;
                int found = start <= pageText.Length ? pageText.IndexOf(text, start, comparison) : -1;
                if (found >= 0)
                {
                    return new PdfTextSearchResult(document, text, comparison, i, found);
                }
                if (onlyThisPage)
                {
                    break;
                }
            }
            return null;
        }
    }
}
