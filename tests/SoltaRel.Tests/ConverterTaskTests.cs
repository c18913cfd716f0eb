/*
 * Builds converter tasks with the menu's spellings of ConvertType and checks what
 * FileConvertTaskModel derives from them. That covers the normalised type, the converter that runs
 * the job, the save path and name, and the intermediate PDF path under the package's AppData
 * folder. The second test reads back the SavePath that each local CAJ run leaves in CajConfig.xml.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using System.Xml.Linq;
using SoltaRel.Extensions.API;
using SoltaRel.Extensions.Enums;
using SoltaRel.Extensions.Models;
using TorlaVex.Config;
using TorlaVex.Tool.Enums;
using Xunit;

namespace SoltaRel.Tests
{
    /// <summary>
    /// Converter tasks as the menu creates them (its spellings of ConvertType), and where the local
    /// CAJ converter is told to write. The converter itself (CajConverter.exe) is not here, so its
    /// run fails after the settings file is written.
    /// </summary>
    public class ConverterTaskTests : TempProfileTest
    {
        /// <summary>
        /// Creates the package folder under the redirected AppData. ConfiguredSavePath reads
        /// CajConfig.xml from this folder.
        /// </summary>
        public ConverterTaskTests()
        {
            Directory.CreateDirectory(Path.Combine(AppData, AccountConfig.PackageName));
        }

        /// <summary>
        /// Compares paths as full paths with forward slashes. This way, backslash-joined paths from
        /// the code under test match Path.Combine paths on either platform.
        /// </summary>
        private static string Normal(string path) => Path.GetFullPath(path.Replace('\\', '/'));

        /// <summary>
        /// A source file only needs to exist, so its content is a single character.
        /// </summary>
        private string Source(string name)
        {
            var path = Path.Combine(Dir, name);
            File.WriteAllText(path, "x");
            return path;
        }

        [Fact]
        public void MenuTypesMakeCajAndPdfJobs_WithTheirPaths()
        {
            var outDir = Path.Combine(Dir, "out");

            var caj = new FileConvertTaskModel(Source("report.caj"), outDir, ConvertType.CAJ2Img, "png");
            Assert.Equal(ConvertType.CAJtoImg, caj.ConvertType);
            Assert.Equal(ConverterFileType.CajConverter, caj.ConverterFileType);
            Assert.Equal(Normal(Path.Combine(outDir, "report.png")), Normal(caj.SaveFilePath));
            Assert.Equal("report.png", caj.SaveFileName);
            // A CAJ job that does not target PDF passes through a PDF first. Here that is
            // report.pdf in the CajConvert folder, even though the target extension is png.
            Assert.Equal(Normal(Path.Combine(AppData, AccountConfig.PackageName, "CajConvert", "report.pdf")), Normal(caj.Caj2PdfPath));
            Assert.True(Directory.Exists(outDir));

            var pdf = new FileConvertTaskModel(Source("paper.pdf"), outDir, ConvertType.PDF2WORD, "docx");
            Assert.Equal(ConvertType.PDFtoDoc, pdf.ConvertType);
            Assert.Equal(ConverterFileType.PelroDor, pdf.ConverterFileType);
            Assert.Equal(Normal(Path.Combine(outDir, "paper.docx")), Normal(pdf.SaveFilePath));
        }

        [Fact]
        public async Task LocalCajConverter_PdfGoesToSaveFilePath_OtherTypesToCaj2PdfPath()
        {
            var outDir = Path.Combine(Dir, "out");

            var toPdf = new FileConvertTaskModel(Source("a.caj"), outDir, ConvertType.CAJ2PDF, "pdf");
            // Each run rewrites CajConfig.xml, so the file is read right after each call, before
            // the next run overwrites it.
            Assert.False(await Caj2PdfConvert.CajConvert(toPdf));
            Assert.Equal(Normal(toPdf.SaveFilePath), Normal(ConfiguredSavePath()));

            var toWord = new FileConvertTaskModel(Source("b.caj"), outDir, ConvertType.CAJ2Word, "docx");
            Assert.False(await Caj2PdfConvert.CajConvert(toWord));
            Assert.Equal(Normal(toWord.Caj2PdfPath), Normal(ConfiguredSavePath()));
        }

        private static string ConfiguredSavePath()
        {
            // The backslash in the joined file name is turned into a separator by Normal before
            // loading.
            var config = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), AccountConfig.PackageName + @"\CajConfig.xml");
            return XDocument.Load(Normal(config)).Root.Element("SavePath").Value;
        }
    }
}
