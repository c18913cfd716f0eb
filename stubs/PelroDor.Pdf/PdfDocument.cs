// Stand-in for the PelroDor PDF engine: reads page count, sizes, bookmarks, text and images with PdfPig;
// keeps annotations and inserted pages in memory; renders blank pages; saves the pages it holds.
using PelroDor.Pdf.Net.Annotations;
using PelroDor.Pdf.Net.Exceptions;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using Pig = UglyToad.PdfPig;

namespace PelroDor.Pdf.Net
{
    /// <summary>
    /// Interactive forms of a document; the stand-in fills no forms.
    /// </summary>
    public class PdfForms
    {
    }

    public class PdfDocument : IDisposable
    {
        private Pig.PdfDocument _source;
        private byte[] _sourceBytes;
        private Stream _ownedStream;

        private PdfDocument()
        {
            Pages = new PdfPageCollection(this);
        }

        public PdfPageCollection Pages { get; }

        /// <summary>
        /// The outline; null when the document has none.
        /// </summary>
        public PdfBookmarkCollection Bookmarks { get; private set; }

        /// <summary>
        /// True once pages were inserted, so Save has to rebuild the file.
        /// </summary>
        internal bool PagesChanged { get; set; }

        internal Pig.PdfDocument Source => _source;

        public static PdfDocument CreateNew()
        {
            return new PdfDocument();
        }

        /// <summary>
        /// Reads the whole stream from its start. A document that needs a password it was not
        /// given raises InvalidPasswordException. With isStreamOwner the stream is closed with
        /// the document.
        /// </summary>
        public static PdfDocument Load(Stream stream, PdfForms forms, string password, bool isStreamOwner)
        {
            if (stream == null)
            {
                throw new ArgumentNullException(nameof(stream));
            }

            if (stream.CanSeek)
            {
                stream.Position = 0;
            }
            var bytes = new MemoryStream();
            stream.CopyTo(bytes);

            var doc = new PdfDocument { _sourceBytes = bytes.ToArray() };
            var options = new Pig.ParsingOptions { UseLenientParsing = true };
            if (!string.IsNullOrEmpty(password))
            {
                options.Password = password;
            }
            try
            {
                doc._source = Pig.PdfDocument.Open(doc._sourceBytes, options);
            }
            catch (Pig.Exceptions.PdfDocumentEncryptedException ex)
            {
                throw new InvalidPasswordException(ex);
            }

            for (int i = 1; i <= doc._source.NumberOfPages; i++)
            {
                var page = doc._source.GetPage(i);
                doc.Pages.Add(new PdfPage(doc, (float)page.Width, (float)page.Height, i));
            }

            if (doc._source.TryGetBookmarks(out var bookmarks) && bookmarks.Roots.Count > 0)
            {
                doc.Bookmarks = new PdfBookmarkCollection(bookmarks.Roots.Select(PdfBookmark.FromNode));
            }

            if (isStreamOwner)
            {
                doc._ownedStream = stream;
            }
            return doc;
        }

        /// <summary>
        /// Writes the document: the loaded file as it is while its pages are unchanged, otherwise
        /// a file rebuilt from the original pages and blank inserted pages. Annotations added in
        /// memory are not written.
        /// </summary>
        public bool Save(Stream stream, SaveFlags flags = SaveFlags.NoIncremental, int version = 0)
        {
            if (!PagesChanged && _sourceBytes != null)
            {
                stream.Write(_sourceBytes, 0, _sourceBytes.Length);
                return true;
            }

            var builder = new Pig.Writer.PdfDocumentBuilder();
            foreach (var page in Pages)
            {
                if (page.SourcePageNumber.HasValue && _source != null)
                {
                    builder.AddPage(_source, page.SourcePageNumber.Value);
                }
                else
                {
                    builder.AddPage(page.Width, page.Height);
                }
            }
            var bytes = builder.Build();
            stream.Write(bytes, 0, bytes.Length);
            return true;
        }

        public bool Save(string fileName, SaveFlags flags = SaveFlags.NoIncremental, int version = 0)
        {
            using (var stream = File.Create(fileName))
            {
                return Save(stream, flags, version);
            }
        }

        public void Dispose()
        {
            _source?.Dispose();
            _source = null;
            _ownedStream?.Dispose();
            _ownedStream = null;
        }
    }

    public class PdfPageCollection : IEnumerable<PdfPage>
    {
        private readonly List<PdfPage> _pages = new List<PdfPage>();
        private int _currentIndex;

        internal PdfPageCollection(PdfDocument document)
        {
            Document = document;
        }

        public PdfDocument Document { get; }

        public event EventHandler CurrentPageChanged;

        public int Count => _pages.Count;

        public PdfPage this[int index] => _pages[index];

        /// <summary>
        /// Index of the current page; setting it to another page raises CurrentPageChanged.
        /// </summary>
        public int CurrentIndex
        {
            get => _pages.Count == 0 ? -1 : Math.Min(_currentIndex, _pages.Count - 1);
            set
            {
                if (value < 0 || value >= _pages.Count)
                {
                    throw new ArgumentOutOfRangeException(nameof(value));
                }
                if (_currentIndex != value)
                {
                    _currentIndex = value;
                    CurrentPageChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public PdfPage CurrentPage => CurrentIndex < 0 ? null : _pages[CurrentIndex];

        /// <summary>
        /// Inserts a blank page of the given size (page units) before index; index == Count appends.
        /// </summary>
        public PdfPage InsertPageAt(int index, float width, float height)
        {
            var page = new PdfPage(Document, width, height, null);
            _pages.Insert(index, page);
            Document.PagesChanged = true;
            return page;
        }

        /// <summary>
        /// Removes the page at index (undo of an inserted page).
        /// </summary>
        public void DeleteAt(int index)
        {
            _pages.RemoveAt(index);
            Document.PagesChanged = true;
        }

        internal int IndexOf(PdfPage page) => _pages.IndexOf(page);

        internal void Add(PdfPage page) => _pages.Add(page);

        public IEnumerator<PdfPage> GetEnumerator() => _pages.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class PdfPage
    {
        private PdfText _text;
        private PdfPageObjectsCollection _pageObjects;

        internal PdfPage(PdfDocument document, float width, float height, int? sourcePageNumber)
        {
            Document = document;
            Width = width;
            Height = height;
            SourcePageNumber = sourcePageNumber;
        }

        public PdfDocument Document { get; }

        public int PageIndex => Document.Pages.IndexOf(this);

        public float Width { get; }

        public float Height { get; }

        /// <summary>
        /// 1-based number of this page in the loaded file; null for an inserted page.
        /// </summary>
        internal int? SourcePageNumber { get; }

        /// <summary>
        /// Null until CreateAnnotations is called (annotations of the loaded file are not read).
        /// </summary>
        public PdfAnnotationCollection Annots { get; private set; }

        public void CreateAnnotations()
        {
            if (Annots == null)
            {
                Annots = new PdfAnnotationCollection();
            }
        }

        /// <summary>
        /// The page's characters, read from the file on first use; empty for an inserted page.
        /// </summary>
        public PdfText Text
        {
            get
            {
                if (_text == null)
                {
                    var text = new PdfText();
                    var source = Document.Source;
                    if (source != null && SourcePageNumber.HasValue)
                    {
                        lock (source)
                        {
                            foreach (var letter in source.GetPage(SourcePageNumber.Value).Letters)
                            {
                                var box = letter.GlyphRectangle;
                                text.Add(letter.Value, new FS_RECTF((float)box.Left, (float)box.Top, (float)box.Right, (float)box.Bottom));
                            }
                        }
                    }
                    _text = text;
                }
                return _text;
            }
        }

        /// <summary>
        /// The page's image objects, read from the file on first use.
        /// </summary>
        public PdfPageObjectsCollection PageObjects
        {
            get
            {
                if (_pageObjects == null)
                {
                    var objects = new PdfPageObjectsCollection();
                    var source = Document.Source;
                    if (source != null && SourcePageNumber.HasValue)
                    {
                        lock (source)
                        {
                            foreach (var image in source.GetPage(SourcePageNumber.Value).GetImages())
                            {
                                var b = image.Bounds;
                                objects.Add(new PdfImageObject(new FS_RECTF((float)b.Left, (float)b.Top, (float)b.Right, (float)b.Bottom)));
                            }
                        }
                    }
                    _pageObjects = objects;
                }
                return _pageObjects;
            }
        }

        /// <summary>
        /// Drops what was read from the page so it is read again on next use.
        /// </summary>
        public void ReloadPage()
        {
            _text = null;
            _pageObjects = null;
        }

        /// <summary>
        /// A page-sized image: the stand-in renders no content, only the white page.
        /// </summary>
        public PdfBitmap Render(int width, int height)
        {
            var bitmap = new PdfBitmap(Math.Max(1, width), Math.Max(1, height));
            bitmap.FillWhite();
            return bitmap;
        }
    }

    /// <summary>
    /// 32-bit BGRA pixels, rows top to bottom.
    /// </summary>
    public class PdfBitmap
    {
        public PdfBitmap(int width, int height)
        {
            Width = width;
            Height = height;
            Stride = width * 4;
            Buffer = new byte[Stride * height];
        }

        public int Width { get; }

        public int Height { get; }

        public int Stride { get; }

        public byte[] Buffer { get; }

        internal void FillWhite()
        {
            for (int i = 0; i < Buffer.Length; i++)
            {
                Buffer[i] = 0xFF;
            }
        }
    }

    /// <summary>
    /// The characters of a page in content order, each with its box in page space.
    /// </summary>
    public class PdfText
    {
        private readonly System.Text.StringBuilder _chars = new System.Text.StringBuilder();
        private readonly List<FS_RECTF> _boxes = new List<FS_RECTF>();

        internal void Add(string value, FS_RECTF box)
        {
            foreach (var ch in value ?? string.Empty)
            {
                _chars.Append(ch);
                _boxes.Add(box);
            }
        }

        public string GetText() => _chars.ToString();

        public string GetText(int index, int count) => _chars.ToString(index, count);

        public FS_RECTF GetCharBox(int index) => _boxes[index];

        /// <summary>
        /// Index of the character whose box holds the point, else of the nearest one; -1 when the
        /// page has no text.
        /// </summary>
        public int GetCharIndexAtPos(FS_POINTF point)
        {
            int nearest = -1;
            double nearestDistance = double.MaxValue;
            for (int i = 0; i < _boxes.Count; i++)
            {
                var box = _boxes[i];
                if (box.Contains(point))
                {
                    return i;
                }
                double dx = Math.Max(Math.Max(box.left - point.X, point.X - box.right), 0);
                double dy = Math.Max(Math.Max(box.bottom - point.Y, point.Y - box.top), 0);
                double distance = dx * dx + dy * dy * 4;
                if (distance < nearestDistance)
                {
                    nearestDistance = distance;
                    nearest = i;
                }
            }
            return nearest;
        }
    }

    public class PdfPageObject
    {
        public PdfPageObject(FS_RECTF boundingBox)
        {
            BoundingBox = boundingBox;
        }

        public FS_RECTF BoundingBox { get; }
    }

    public class PdfImageObject : PdfPageObject
    {
        public PdfImageObject(FS_RECTF boundingBox) : base(boundingBox)
        {
        }
    }

    public class PdfPageObjectsCollection : Collection<PdfPageObject>
    {
    }

    public class PdfDestination
    {
        public PdfDestination(int pageIndex)
        {
            PageIndex = pageIndex;
        }

        public int PageIndex { get; }
    }

    public class PdfBookmark
    {
        public PdfBookmark(string title, PdfDestination destination, IEnumerable<PdfBookmark> childs)
        {
            Title = title;
            Destination = destination;
            Childs = new PdfBookmarkCollection(childs ?? Enumerable.Empty<PdfBookmark>());
        }

        public string Title { get; }

        /// <summary>
        /// Target in this document; null for a bookmark that points elsewhere (a URI, another file).
        /// </summary>
        public PdfDestination Destination { get; }

        public PdfBookmarkCollection Childs { get; }

        internal static PdfBookmark FromNode(Pig.Outline.BookmarkNode node)
        {
            PdfDestination destination = null;
            if (node is Pig.Outline.DocumentBookmarkNode documentNode)
            {
                destination = new PdfDestination(documentNode.PageNumber - 1);
            }
            return new PdfBookmark(node.Title, destination, node.Children.Select(FromNode));
        }
    }

    public class PdfBookmarkCollection : ReadOnlyCollection<PdfBookmark>
    {
        public PdfBookmarkCollection(IEnumerable<PdfBookmark> bookmarks) : base(bookmarks.ToList())
        {
        }
    }
}
