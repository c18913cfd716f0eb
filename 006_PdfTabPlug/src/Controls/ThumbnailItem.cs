/*
 * Wraps one PDF page as a thumbnail entry. Its image is rendered lazily at a fixed width of 180
 * and cached until UpdateSource reloads the page.
 */
using SoltaRel.Extensions.Core;
using PelroDor.Pdf;
using PelroDor.Pdf.Net;
using PelroDor.Pdf.Wpf;
using PelroDor.Pdf.Wpf.EditTools;
using PelroDor.Pdf.Wpf.Extensions;
using PdfTabPlug.Enums;
using LantanexUI;
using Microsoft.Extensions.Logging;
using System;
using System.Windows;
using System.Windows.Media;

namespace PdfTabPlug.Controls
{
    public class ThumbnailItem : UIVm
    {
        private ImageSource _source;

        public PdfPage Page { get; }

        public int PageIndex => Page.PageIndex;

        public double Width => 180;

        /// <summary>
        /// Height keeps the page's aspect ratio: a 600 by 800 page gives 800 / 600 * 180 = 240. A
        /// zero-width page falls back to a square.
        /// </summary>
        public double Height => Page.Width == 0 ? Width : Page.Height / Page.Width * Width;

        public ImageSource Source
        {
            get
            {
                if (_source != null)
                    return _source;

                var doc = Page.Document;
                // Rendering locks on the document, so only one thumbnail of a document renders at
                // a time; the second check stops a caller that was waiting from rendering again.
                lock (doc)
                {
                    if (_source != null)
                        return _source;

                    if (AppRuntime.Default.Host.Env.IsDevelopment)
                    {
                        AppRuntime.Default.Logger.LogDebug($"Thumbnail Page {Page.PageIndex} Render");
                    }

                    // A failed render leaves the cache null, so the next read tries again.
                    try
                    {
                        _source = Page.RenderImage((int)Width);
                    }
                    catch { }

                    return _source;
                }
            }
        }

        public void UpdateSource()
        {
            Page.ReloadPage();
            _source = null;

            // Both Source and Height are raised because the reloaded page may have a new size.
            OnPropertiesChanged("Source", "Height");
        }

        public void UpdatePageIndex()
        {
            // PageIndex is read live from the page, so after pages move only a notification is
            // needed.
            OnPropertyChanged("PageIndex");
        }

        public ThumbnailItem(PdfPage page)
        {
            Page = page ?? throw new ArgumentNullException(nameof(page));
        }
    }
}
