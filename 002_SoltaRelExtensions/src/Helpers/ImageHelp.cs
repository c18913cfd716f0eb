/*
 * Builds a PDF from pictures, one per page, and joins pictures into one image side by side or
 * stacked. PictureToPDF runs on a worker task and reports success or the exception message as a
 * tuple instead of throwing. Each picture sets its own page size before its page is started, then
 * is shrunk if needed and centred. CombineImages loads every picture and sizes one white canvas to
 * hold them all. It draws them in list order and saves the result in the format named by ext,
 * releasing the loaded pictures even when drawing or saving fails.
 */
using SoltaRel.Extensions.Enums;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace SoltaRel.Extensions.Helpers
{
    /// <summary>
    /// 图片处理：图片合成PDF、多张图片拼接
    /// </summary>
    public static class ImageHelp
    {
        /// <summary>
        /// 图片转PDF，每张图片一页
        /// </summary>
        /// <param name="images">图片路径（值为该图片的页数，调用方均传1）</param>
        /// <param name="outPath">输出PDF路径</param>
        /// <param name="direction">页面方向（原图大小时不用）</param>
        /// <param name="size">页面大小</param>
        /// <param name="margins">页边距（原图大小时不用）</param>
        public static Task<Tuple<bool, string>> PictureToPDF(Dictionary<string, int> images, string outPath, PDFDirectionEnum direction, PDFSizeEnum size, PDFMarginsEnum margins)
        {
            // Work runs on the thread pool; any exception inside, including a missing or
            // unreadable picture, ends as a false result with its message.
            return Task.Run(() =>
            {
                try
                {
                    // FileMode.Create replaces an existing file at the output path.
                    using (var stream = new FileStream(outPath, FileMode.Create))
                    {
                        var document = new iTextSharp.text.Document();
                        // The writer must be bound to the document before Open so the pages are
                        // written into the stream.
                        iTextSharp.text.pdf.PdfWriter.GetInstance(document, stream);
                        foreach (var path in images.Keys)
                        {
                            var image = iTextSharp.text.Image.GetInstance(path);
                            iTextSharp.text.Rectangle pageSize;
                            float margin = 0;
                            if (size == PDFSizeEnum.OriginalSize)
                            {
                                // The page takes the picture's own size; orientation and margins
                                // do not apply (the settings view disables them).
                                pageSize = new iTextSharp.text.Rectangle(image.Width, image.Height);
                            }
                            else
                            {
                                // Any size other than A3 falls back to A4.
                                pageSize = size == PDFSizeEnum.A3 ? iTextSharp.text.PageSize.A3 : iTextSharp.text.PageSize.A4;
                                if (direction == PDFDirectionEnum.Transverse)
                                {
                                    // Rotate swaps width and height, giving the landscape page.
                                    pageSize = pageSize.Rotate();
                                }
                                // 窄边距 1.27cm, 宽边距 2.54cm
                                margin = margins == PDFMarginsEnum.WideMargin ? 72f : margins == PDFMarginsEnum.NarrowMargin ? 36f : 0f;
                            }

                            // The size set here applies to the next page begun, so it comes before
                            // Open or NewPage; this lets every page take its own picture's size.
                            document.SetPageSize(pageSize);
                            if (!document.IsOpen())
                            {
                                document.Open();
                            }
                            else
                            {
                                document.NewPage();
                            }

                            // A picture larger than the printable area is scaled down to fit; it
                            // is centred in that area.
                            float areaWidth = pageSize.Width - 2 * margin;
                            float areaHeight = pageSize.Height - 2 * margin;
                            // Only larger pictures shrink, keeping proportions: a 902×698 picture
                            // in a 451×698 area becomes 451×349; smaller ones stay at their size.
                            if (image.Width > areaWidth || image.Height > areaHeight)
                            {
                                image.ScaleToFit(areaWidth, areaHeight);
                            }
                            // Continuing the example with margin 72, the picture sits at x 72 and
                            // y 72 + (698 − 349) / 2 = 246.5.
                            image.SetAbsolutePosition(margin + (areaWidth - image.ScaledWidth) / 2, margin + (areaHeight - image.ScaledHeight) / 2);
                            document.Add(image);
                        }
                        // Closing the document finishes the PDF before the using block closes the
                        // stream.
                        document.Close();
                    }
                    return Tuple.Create(true, "");
                }
                catch (Exception ex)
                {
                    return Tuple.Create(false, ex.Message);
                }
            });
        }

        /// <summary>
        /// 图片拼接：横向并排或纵向依次排列
        /// </summary>
        /// <param name="files">图片路径</param>
        /// <param name="outPath">输出图片路径</param>
        /// <param name="ext">输出格式（bmp/jpg/png）</param>
        /// <param name="orientation">排列方式</param>
        public static void CombineImages(List<string> files, string outPath, string ext, ImageMergeOrientationEnum orientation)
        {
            // Every picture is loaded up front because the canvas size needs all their dimensions.
            var bitmaps = files.Select(p => Image.FromFile(p)).ToList();
            try
            {
                bool horizontal = orientation == ImageMergeOrientationEnum.Horizontal;
                // Horizontal pictures of 100×50 and 200×80 give a 300×80 canvas; stacked
                // vertically they give 200×130.
                int width = horizontal ? bitmaps.Sum(b => b.Width) : bitmaps.Max(b => b.Width);
                int height = horizontal ? bitmaps.Max(b => b.Height) : bitmaps.Sum(b => b.Height);
                using (var result = new Bitmap(width, height))
                {
                    using (var g = Graphics.FromImage(result))
                    {
                        // Areas no picture covers, such as below the shorter one in a row, stay
                        // white.
                        g.Clear(Color.White);
                        int offset = 0;
                        foreach (var bitmap in bitmaps)
                        {
                            if (horizontal)
                            {
                                g.DrawImage(bitmap, offset, 0, bitmap.Width, bitmap.Height);
                                offset += bitmap.Width;
                            }
                            else
                            {
                                g.DrawImage(bitmap, 0, offset, bitmap.Width, bitmap.Height);
                                offset += bitmap.Height;
                            }
                        }
                    }

                    ImageFormat format;
                    // Matching is case-insensitive; any extension other than bmp, jpg or jpeg
                    // saves as PNG.
                    switch (ext.ToLower())
                    {
                        case "bmp":
                            format = ImageFormat.Bmp;
                            break;
                        case "jpg":
                        case "jpeg":
                            format = ImageFormat.Jpeg;
                            break;
                        default:
                            format = ImageFormat.Png;
                            break;
                    }
                    // ext picks the encoding only; the output path is used unchanged.
                    result.Save(outPath, format);
                }
            }
            finally
            {
                // The page files are deleted by the caller afterwards, so they must be released.
                bitmaps.ForEach(b => b.Dispose());
            }
        }
    }
}
