/*
 * Renders each page of a PDF to an image file with WPF bitmap encoders. PDF2ImageConvert picks a
 * folder under the save location, maps the clarity setting to a zoom factor, and renders every
 * page through the four-argument GeneratePictures. When several pages were rendered and a merge
 * orientation is set, it joins them into one image with ImageHelp.CombineImages and deletes the
 * per-page files. Both GeneratePictures overloads load the whole PDF into memory first and swallow
 * errors, returning the paths written so far.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media.Imaging;
using PelroDor.Pdf.Net;
using PelroDor.Pdf.Wpf.Extensions;
using TorlaVex.Tool.Utils;
using System.IO;
using SoltaRel.Extensions.Models;
using SoltaRel.Extensions.Enums;
using SoltaRel.Extensions.Helpers;
using System.Threading.Tasks;

namespace SoltaRel.Extensions.API
{
    public class PDF2ImageConverter
    {
        /// <summary>
        /// PDF转图片
        /// </summary>
        public static async Task<Tuple<bool, string>> PDF2ImageConvert(FileConvertTaskModel model, SettingsModel settings)
        {
            return await Task.Run(async () =>
            {
                try
                {
                    string fileName = Path.GetFileNameWithoutExtension(model.SaveFileName);
                    string savePath =FileNameCheckHelper.GetFolderPath(model.SaveFilePathWithOutName + @"\" + fileName); 
                    // The task's SaveFilePathWithOutName is overwritten with this folder, so later
                    // readers of the model see where the images went.
                    model.SaveFilePathWithOutName = savePath;

                    if (!Directory.Exists(savePath))
                    {
                        Directory.CreateDirectory(savePath);
                    }
                    string outputExtension = model.SaveFileExtension;

                    List<string> outputFiles = new List<string>();
                    //  清晰度 标清原图大小，高清是原图的2倍，超清是原图的4倍
                    double zoom = 1;
                    // Zoom scales page size to pixels: a 600×800 page gives 600×800 at SD,
                    // 1200×1600 at HD and 2400×3200 at Ultra. An unlisted value keeps a zoom of 1.
                    switch (settings.ClarityType)
                    {
                        case ClarityType.SD:
                            zoom = 1;
                            break;
                        case ClarityType.HD:
                            zoom = 2;
                            break;
                        case ClarityType.Ultra:
                            zoom = 4;
                            break;
                        default:
                            break;
                    }

                    // A CAJ task renders the PDF its first stage made, not the .caj itself.
                    string pdfFilePath = model.ConverterFileType == ConverterFileType.CajConverter ? model.Caj2PdfPath : model.SourceFilePath;
                    outputFiles = await GeneratePictures(pdfFilePath, savePath, outputExtension, zoom);

                    // A partial failure still arrives here with the pages written before it, and
                    // is reported as success.
                    if (outputFiles.Count > 0)
                    {
                        // A single page is never merged and stays as its own file.
                        if (outputFiles.Count > 1 && settings.ImageMergeOrientation != ImageMergeOrientationEnum.None)
                        {
                            // The merged image is named after the output file in the same folder
                            // and passed through GetNewPathForDupes.
                            string imagePath = FileNameCheckHelper.GetNewPathForDupes(savePath + @"\" + fileName + "." + outputExtension);
                            //合成图片
                            ImageHelp.CombineImages(outputFiles, imagePath, outputExtension, settings.ImageMergeOrientation);
                            //删除源文件
                            foreach (var item in outputFiles)
                            {
                                // The per-page files are removed only after CombineImages returns;
                                // if it throws, the catch below reports failure and the files
                                // remain.
                                System.IO.File.Delete(item);
                            }
                        }
                        return Tuple.Create<bool, string>(true,"");
                    }
                    return Tuple.Create<bool, string>(false, "无图片生成");
                }
                catch (Exception e)
                {
                    return Tuple.Create<bool, string>(false, e.Message);
                }
            });
        }


        /// <summary>
        /// PDF转图片
        /// </summary>
        public static async Task<List<string>> GeneratePictures(string pdfFilePath, string savePath,  string outPutExtension, List<int> pages, double zoom)
        {
            var imagePaths = new List<string>();
            var pdfName = Path.GetFileNameWithoutExtension(pdfFilePath);
            var extension = outPutExtension.ToLower();
            return await Task.Run(() =>
            {
                try
                {
                    using (FileStream f = File.OpenRead(pdfFilePath))
                    {
                        // Loading from a memory copy means the whole PDF is held in memory while
                        // rendering.
                        MemoryStream s = new MemoryStream();
                        f.CopyTo(s);
                        using (var doc = PdfDocument.Load(s, new PdfForms(), null, true))
                        {
                            for (var i = 0; i < pages.Count; i++)
                            {
                                // A fresh encoder is needed for each page because a WPF
                                // BitmapEncoder can be saved only once.
                                BitmapEncoder encoder;
                                // Matching uses the lowercased extension: "jpg" and "jpge" give
                                // JPEG, "bmp" gives BMP, and anything else, "png" included, gives
                                // PNG. The file name keeps the extension as passed.
                                switch (extension)
                                {
                                    case "bmp":
                                        encoder = new BmpBitmapEncoder();
                                        break;
                                    case "jpg":
                                    case "jpge":
                                        encoder = new JpegBitmapEncoder();
                                        break;
                                    case "png":
                                    default:
                                        encoder = new PngBitmapEncoder();
                                        break;
                                }

                                var pdfPage = doc.Pages[i];
                                // Width and height times zoom are truncated to whole pixels, so
                                // 595.3 at zoom 2 gives 1190.
                                var source = pdfPage.RenderImage((int)(pdfPage.Width * zoom), (int)(pdfPage.Height * zoom));

                                // Files are named after the PDF with a one-based page number, such
                                // as report_1.png and report_2.png, and each path passes through
                                // GetNewPathForDupes.
                                var filePath = FileNameCheckHelper.GetNewPathForDupes(savePath + $@"\{pdfName}_{i + 1}.{outPutExtension}");
                                // FileMode.Create overwrites any file already at the returned
                                // path.
                                using (var stream = new FileStream(filePath, FileMode.Create))
                                {
                                    encoder.Frames.Add(BitmapFrame.Create((BitmapSource)source));
                                    encoder.Save(stream);
                                }
                                imagePaths.Add(filePath);
                            }
                        }
                    }
                }
                catch (Exception) { }

                // Reached after success or after any swallowed exception. A missing file or a bad
                // PDF gives an empty list, and a mid-way failure gives the pages done so far.
                return imagePaths;
            });
        }

        /// <summary>
        /// PDF转图片
        /// </summary>
        public static async Task<List<string>> GeneratePictures(string pdfFilePath, string savePath, string outPutExtension,  double zoom)
        {
            var imagePaths = new List<string>();

            var pdfName = Path.GetFileNameWithoutExtension(pdfFilePath);
            var extension = outPutExtension.ToLower();
            return await Task.Run(() =>
            {
                try
                {
                    using (FileStream f = File.OpenRead(pdfFilePath))
                    {
                        MemoryStream s = new MemoryStream();
                        f.CopyTo(s);
                        using (var doc = PdfDocument.Load(s, new PdfForms(), null, true))
                        {
                            // Every page of the document is rendered, in order.
                            for (var i = 0; i < doc.Pages.Count; i++)
                            {
                                BitmapEncoder encoder;

                                switch (extension)
                                {
                                    case "bmp":
                                        encoder = new BmpBitmapEncoder();
                                        break;
                                    case "jpg":
                                    case "jpge":
                                        encoder = new JpegBitmapEncoder();
                                        break;
                                    case "png":
                                    default:
                                        encoder = new PngBitmapEncoder();
                                        break;
                                }

                                var source = doc.Pages[i].RenderImage((int)(doc.Pages[i].Width * zoom), (int)(doc.Pages[i].Height * zoom));

                                var filePath = FileNameCheckHelper.GetNewPathForDupes(savePath + $@"\{pdfName}_{i + 1}.{outPutExtension}");
                                using (var stream = new FileStream(filePath, FileMode.Create))
                                {
                                    encoder.Frames.Add(BitmapFrame.Create((BitmapSource)source));
                                    encoder.Save(stream);
                                }
                                imagePaths.Add(filePath);
                            }
                        }
                    }
                }
                catch (Exception) { }

                return imagePaths;
            });
        }
    }
}
