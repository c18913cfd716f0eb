using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.Runtime.InteropServices;
using PelroDor.Pdf.Net;

namespace PdfPrint;

/// <summary>
/// Prints the pages of one PDF document in the range its PrinterSettings name, and renders the
/// same page layout, watermark included, as a preview image.
/// </summary>
public class XPrintDocument : PrintDocument
{
    private readonly PdfDocument _document;
    private int _printNo;
    private int _printToNo;

    public XPrintDocument(PdfDocument document, string documentName = null)
    {
        _document = document;
        if (!string.IsNullOrEmpty(documentName))
            DocumentName = documentName;
        CurrentPrintNo = MinPrintNo;
    }

    public PdfDocument Document => _document;

    //当前预览页码，从1开始
    public int CurrentPrintNo { get; set; }

    public int MinPrintNo => MaxPrintNo > 0 ? 1 : 0;

    public int MaxPrintNo => _document?.Pages.Count ?? 0;

    public XPrintSettings XPrintSettings { get; } = new();

    public PrinterSettingsCache PrinterSettingsCache { get; } = new();

    public WatermarkSettings WatermarkSettings { get; } = new();

    /// <summary>
    /// All pages prints MinPrintNo to MaxPrintNo, some pages FromPage to ToPage, current page
    /// CurrentPrintNo only; the range is kept inside the document's pages.
    /// </summary>
    protected override void OnBeginPrint(PrintEventArgs e)
    {
        int from, to;
        switch (PrinterSettings.PrintRange)
        {
            case PrintRange.SomePages:
                from = PrinterSettings.FromPage;
                to = PrinterSettings.ToPage;
                break;
            case PrintRange.CurrentPage:
                from = CurrentPrintNo;
                to = CurrentPrintNo;
                break;
            default:
                from = MinPrintNo;
                to = MaxPrintNo;
                break;
        }

        _printNo = Math.Max(from, MinPrintNo);
        _printToNo = Math.Min(to, MaxPrintNo);
        base.OnBeginPrint(e);
    }

    protected override void OnPrintPage(PrintPageEventArgs e)
    {
        if (_printNo > _printToNo)
        {
            e.HasMorePages = false;
            e.Cancel = true;
            return;
        }

        DrawPage(e.Graphics, _printNo, e.PageBounds, e.MarginBounds);
        base.OnPrintPage(e);

        _printNo++;
        e.HasMorePages = _printNo <= _printToNo;
    }

    /// <summary>
    /// One sheet of the cached paper bounds, at 100 pixels per inch so that one pixel is one
    /// print unit (a hundredth of an inch).
    /// </summary>
    public Image RenderPreviewImage(int pageNo)
    {
        var bounds = PrinterSettingsCache.Bounds;
        var pageBounds = new Rectangle(0, 0, Math.Max(1, bounds.Width), Math.Max(1, bounds.Height));
        var margins = DefaultPageSettings.Margins;
        var marginBounds = Rectangle.FromLTRB(pageBounds.Left + margins.Left, pageBounds.Top + margins.Top,
            pageBounds.Right - margins.Right, pageBounds.Bottom - margins.Bottom);

        var bitmap = new Bitmap(pageBounds.Width, pageBounds.Height);
        bitmap.SetResolution(100, 100);
        using (var g = Graphics.FromImage(bitmap))
        {
            g.Clear(Color.White);
            DrawPage(g, pageNo, pageBounds, marginBounds);
        }

        return bitmap;
    }

    private void DrawPage(Graphics g, int pageNo, Rectangle pageBounds, Rectangle marginBounds)
    {
        if (pageNo >= MinPrintNo && pageNo <= MaxPrintNo && pageNo > 0)
        {
            var page = _document.Pages[pageNo - 1];
            var area = GetPageArea(page.Width, page.Height, marginBounds);
            var state = g.Save();
            g.SetClip(marginBounds);
            DrawPdfPage(g, page, area);
            g.Restore(state);
        }

        DrawWatermark(g, pageBounds);
    }

    /// <summary>
    /// Page sizes are in points (1/72 inch), print units in hundredths of an inch. Fit to page
    /// scales the page into the area keeping its proportions; actual size keeps its size. Either
    /// way the page is centred.
    /// </summary>
    private RectangleF GetPageArea(double pageWidth, double pageHeight, Rectangle area)
    {
        float width = (float)(pageWidth / 72 * 100);
        float height = (float)(pageHeight / 72 * 100);
        if (XPrintSettings.PrintMode == XPrintMode.FitToPage && width > 0 && height > 0)
        {
            float scale = Math.Min(area.Width / width, area.Height / height);
            width *= scale;
            height *= scale;
        }

        return new RectangleF(area.Left + (area.Width - width) / 2, area.Top + (area.Height - height) / 2, width, height);
    }

    /// <summary>
    /// The engine renders the page at the graphics' resolution, at most 200 dots per inch, and
    /// the image is drawn into the area.
    /// </summary>
    private static void DrawPdfPage(Graphics g, PdfPage page, RectangleF area)
    {
        float scale = Math.Min(g.DpiX, 200f) / 100f;
        var pdfBitmap = page.Render((int)Math.Ceiling(area.Width * scale), (int)Math.Ceiling(area.Height * scale));
        using (var image = new Bitmap(pdfBitmap.Width, pdfBitmap.Height, PixelFormat.Format32bppArgb))
        {
            var data = image.LockBits(new Rectangle(0, 0, image.Width, image.Height), ImageLockMode.WriteOnly,
                PixelFormat.Format32bppArgb);
            for (int row = 0; row < image.Height; row++)
                Marshal.Copy(pdfBitmap.Buffer, row * pdfBitmap.Stride, data.Scan0 + row * data.Stride,
                    Math.Min(pdfBitmap.Stride, data.Stride));
            image.UnlockBits(data);
            g.DrawImage(image, area);
        }
    }

    /// <summary>
    /// Tiles the text over the sheet, one stamp every text width plus HGap across and text height
    /// plus VGap down, each turned by Angle degrees. Center puts a stamp on the sheet's centre,
    /// Edge starts the rows at its top left corner.
    /// </summary>
    private void DrawWatermark(Graphics g, Rectangle bounds)
    {
        var settings = WatermarkSettings;
        if (!settings.DrawWatermarkEnabled || string.IsNullOrEmpty(settings.Text) || settings.Font == null ||
            settings.Brush == null)
            return;

        var size = g.MeasureString(settings.Text, settings.Font);
        float stepX = size.Width + settings.HGap;
        float stepY = size.Height + settings.VGap;
        if (stepX <= 0 || stepY <= 0)
            return;

        float startX, startY;
        if (settings.Dock == XWatermarkDock.Center)
        {
            float centerX = bounds.Left + bounds.Width / 2f;
            float centerY = bounds.Top + bounds.Height / 2f;
            startX = centerX - (float)Math.Ceiling((centerX - bounds.Left) / stepX + 1) * stepX;
            startY = centerY - (float)Math.Ceiling((centerY - bounds.Top) / stepY + 1) * stepY;
        }
        else
        {
            startX = bounds.Left + size.Width / 2;
            startY = bounds.Top + size.Height / 2;
        }

        var state = g.Save();
        g.SetClip(bounds);
        g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
        for (float y = startY; y < bounds.Bottom + stepY; y += stepY)
        {
            for (float x = startX; x < bounds.Right + stepX; x += stepX)
            {
                var stamp = g.Save();
                g.TranslateTransform(x, y);
                g.RotateTransform(-settings.Angle);
                g.DrawString(settings.Text, settings.Font, settings.Brush, -size.Width / 2, -size.Height / 2);
                g.Restore(stamp);
            }
        }

        g.Restore(state);
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
            _document?.Dispose();
        base.Dispose(disposing);
    }
}
