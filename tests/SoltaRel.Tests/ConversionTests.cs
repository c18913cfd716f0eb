/*
 * Checks the converter's two local jobs on inputs made under Dir. Solid-colour PNGs drawn with
 * System.Drawing go through Image2PDF, both one at a time and merged. A hand-built OFD zip package
 * goes through File2PDFConvertAPI. Each test then opens the output with iTextSharp's PdfReader to
 * count its pages, and where it matters, to measure them. The image test runs the single
 * conversion before the merge, so first.pdf and the merged file are both checked after both jobs
 * have run.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Threading.Tasks;
using iTextSharp.text.pdf;
using SoltaRel.Extensions.API;
using SoltaRel.Extensions.Enums;
using SoltaRel.Extensions.Models;
using TorlaVex.Tool.Enums;
using Xunit;

namespace SoltaRel.Tests
{
    /// <summary>
    /// The converter's local jobs (image to PDF, OFD to PDF). PDF to image renders through WPF
    /// (BitmapEncoder) and the other jobs call remote services, so they have no test here.
    /// </summary>
    public class ConversionTests : TempProfileTest
    {
        /// <summary>
        /// Writes a PNG of the given pixel size, filled with one colour, and returns its path. The
        /// tests use it to feed one tall image and one small image to the A4 layout.
        /// </summary>
        private string MakeImage(string name, int width, int height)
        {
            var path = Path.Combine(Dir, name);
            using (var bmp = new Bitmap(width, height))
            {
                using (var g = Graphics.FromImage(bmp))
                {
                    g.Clear(Color.SteelBlue);
                }
                bmp.Save(path, ImageFormat.Png);
            }
            return path;
        }

        /// <summary>
        /// These are the shared page settings. The 595 by 842 sizes checked below are A4 measured
        /// in PDF points.
        /// </summary>
        private static SettingsModel A4Portrait() => new SettingsModel
        {
            PDFSize = PDFSizeEnum.A4,
            PDFDirection = PDFDirectionEnum.Portrait,
            PDFMargins = PDFMarginsEnum.NarrowMargin,
        };

        [Fact]
        public async Task Image2PDF_OneA4PagePerImage_MergedIntoTheFirstTasksFile()
        {
            var outDir = Path.Combine(Dir, "out");
            var first = new FileConvertTaskModel(MakeImage("first.png", 1200, 2000), outDir, ConvertType.Img2PDF, "pdf");
            var second = new FileConvertTaskModel(MakeImage("second.png", 300, 200), outDir, ConvertType.Img2PDF, "pdf");

            // The single job writes outDir/first.pdf. The merge then takes both tasks and must
            // give one file with a page for each image.
            var single = await Image2PDF.Image2PDFConvert(first, A4Portrait());
            var merged = await Image2PDF.AllImgaeToPDFAsync(new System.Collections.Generic.List<FileConvertTaskModel> { first, second }, A4Portrait());

            Assert.True(single.Item1, single.Item2);
            Assert.True(merged.Item1, merged.Item2);
            // Paths are read with forward slashes, because a backslash in a path from the job
            // would not act as a separator on Mono.
            var singleReader = new PdfReader(Path.Combine(outDir, "first.pdf"));
            Assert.Equal(1, singleReader.NumberOfPages);
            // The merged file takes a new name beside the first one and both tasks report it.
            Assert.Equal(second.SaveFilePath, first.SaveFilePath);
            var reader = new PdfReader(first.SaveFilePath.Replace('\\', '/'));
            Assert.Equal(2, reader.NumberOfPages);
            // Every page is A4 whatever the image size. Both the 1200x2000 image and the 300x200
            // image give a 595x842 page, compared with precision 0, that is to the nearest point.
            for (int page = 1; page <= 2; page++)
            {
                var size = reader.GetPageSize(page);
                Assert.Equal(595, size.Width, 0);
                Assert.Equal(842, size.Height, 0);
            }
            singleReader.Close();
            reader.Close();
        }

        [Fact]
        public async Task Image2PDF_MissingSource_ReportsItAndWritesNothing()
        {
            var outDir = Path.Combine(Dir, "out");
            var model = new FileConvertTaskModel(Path.Combine(Dir, "gone.png"), outDir, ConvertType.Img2PDF, "pdf");

            // The source file was never written, so the job has nothing to read.
            var result = await Image2PDF.Image2PDFConvert(model, A4Portrait());

            // As the code says: true with a message, so the flag alone reads as success.
            Assert.True(result.Item1);
            // This is the message the job returns for a missing source.
            Assert.Equal("文件不存在", result.Item2);
            // outDir exists even though nothing was written, because creating the task model
            // creates it (ConverterTaskTests checks this). That is why GetFiles does not throw
            // here.
            Assert.Empty(Directory.GetFiles(outDir));
        }

        [Fact]
        public void OFD2PDF_LocalPackage_WritesAPdfWhereItReports()
        {
            // Builds a minimal OFD package. OFD.xml names Doc_0/Document.xml as the document root.
            // That document declares a 210 by 297 page area and two pages with empty content, so
            // the PDF should come out with two pages.
            var ofd = Path.Combine(Dir, "invoice.ofd");
            using (var zip = ZipFile.Open(ofd, ZipArchiveMode.Create))
            {
                void Add(string name, string xml)
                {
                    using (var w = new StreamWriter(zip.CreateEntry(name).Open(), new UTF8Encoding(false)))
                    {
                        w.Write(xml);
                    }
                }
                Add("OFD.xml", "<?xml version=\"1.0\" encoding=\"UTF-8\"?><ofd:OFD xmlns:ofd=\"http://www.ofdspec.org/2016\" Version=\"1.1\" DocType=\"OFD\"><ofd:DocBody><ofd:DocInfo><ofd:DocID>1</ofd:DocID></ofd:DocInfo><ofd:DocRoot>Doc_0/Document.xml</ofd:DocRoot></ofd:DocBody></ofd:OFD>");
                Add("Doc_0/Document.xml", "<?xml version=\"1.0\" encoding=\"UTF-8\"?><ofd:Document xmlns:ofd=\"http://www.ofdspec.org/2016\"><ofd:CommonData><ofd:MaxUnitID>3</ofd:MaxUnitID><ofd:PageArea><ofd:PhysicalBox>0 0 210 297</ofd:PhysicalBox></ofd:PageArea></ofd:CommonData><ofd:Pages><ofd:Page ID=\"1\" BaseLoc=\"Pages/Page_0/Content.xml\"/><ofd:Page ID=\"2\" BaseLoc=\"Pages/Page_1/Content.xml\"/></ofd:Pages></ofd:Document>");
                Add("Doc_0/Pages/Page_0/Content.xml", "<?xml version=\"1.0\" encoding=\"UTF-8\"?><ofd:Page xmlns:ofd=\"http://www.ofdspec.org/2016\"><ofd:Content/></ofd:Page>");
                Add("Doc_0/Pages/Page_1/Content.xml", "<?xml version=\"1.0\" encoding=\"UTF-8\"?><ofd:Page xmlns:ofd=\"http://www.ofdspec.org/2016\"><ofd:Content/></ofd:Page>");
            }

            // OFD2PDF reports through info where it saved the PDF and what it took as the source
            // name, which is the file name without its extension.
            bool ok = File2PDFConvertAPI.OFD2PDF(ofd, out ConvertInfoModel info);

            Assert.True(ok);
            Assert.Equal("invoice", info.SourceFileName);
            Assert.Equal("pdf", info.SaveExtension);
            var pdf = info.SavePath.Replace('\\', '/');
            // The PDF is expected under AppData, the roaming folder that TempProfileTest redirects
            // into Dir.
            Assert.StartsWith(AppData, pdf);
            Assert.True(File.Exists(pdf));
            var reader = new PdfReader(pdf);
            Assert.Equal(2, reader.NumberOfPages);
            reader.Close();
        }
    }
}
