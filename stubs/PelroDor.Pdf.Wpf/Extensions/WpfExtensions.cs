// Stand-in for the PelroDor.Pdf.Wpf viewer: conversions between engine and WPF types, page images.
using PelroDor.Pdf.Net;
using System;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace PelroDor.Pdf.Wpf.Extensions
{
    public static class ColorExtensions
    {
        public static FS_COLOR ConvertToFSCOLOR(this Color color)
        {
            return new FS_COLOR(color.A, color.R, color.G, color.B);
        }
    }

    public static class PdfPageRenderExtensions
    {
        /// <summary>
        /// The page as a frozen image of width by height pixels (usable from any thread).
        /// </summary>
        public static ImageSource RenderImage(this PdfPage page, int width, int height)
        {
            var bitmap = page.Render(width, height);
            var source = BitmapSource.Create(bitmap.Width, bitmap.Height, 96, 96, PixelFormats.Bgra32, null, bitmap.Buffer, bitmap.Stride);
            source.Freeze();
            return source;
        }

        /// <summary>
        /// The page as an image width pixels wide, its height in the page's proportion.
        /// </summary>
        public static ImageSource RenderImage(this PdfPage page, int width)
        {
            int height = page.Width == 0 ? width : (int)Math.Round(page.Height / page.Width * width);
            return page.RenderImage(width, height);
        }
    }
}
