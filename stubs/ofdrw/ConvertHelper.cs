// Stand-in for ofdrw's org.ofdrw.converter.ConvertHelper: no OFD renderer here, writes a PDF with one blank page per page the OFD package lists.
using iTextSharp.text;
using iTextSharp.text.pdf;
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Xml.Linq;

namespace org.ofdrw.converter
{
    public static class ConvertHelper
    {
        // Backend choice: both would write the same blank pages here, so there is nothing to switch.
        public static void usePDFBox()
        {
        }

        public static void useIText()
        {
        }

        /// <summary>
        /// Reads OFD.xml for the document root, then Document.xml for its Pages, and writes one page per listed page at the
        /// document's PhysicalBox size (millimetres), A4 when none is given. Throws when the package is no OFD.
        /// </summary>
        public static void ofd2pdf(string src, string dst)
        {
            int pages;
            Rectangle size = PageSize.A4;
            using (ZipArchive zip = ZipFile.OpenRead(src))
            {
                XElement ofd = Load(zip, "OFD.xml");
                string docRoot = ofd.Descendants().FirstOrDefault(e => e.Name.LocalName == "DocRoot")?.Value.Trim().TrimStart('/')
                    ?? throw new InvalidDataException("OFD.xml names no DocRoot");
                XElement document = Load(zip, docRoot);
                pages = document.Descendants().Count(e => e.Name.LocalName == "Page");
                if (pages == 0)
                    throw new InvalidDataException("Document.xml lists no pages");
                string box = document.Descendants().FirstOrDefault(e => e.Name.LocalName == "PhysicalBox")?.Value;
                float[] mm = box?.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(v => float.Parse(v, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
                if (mm != null && mm.Length == 4 && mm[2] > 0 && mm[3] > 0)
                    size = new Rectangle(mm[2] * 72f / 25.4f, mm[3] * 72f / 25.4f);
            }

            using (FileStream stream = new FileStream(dst, FileMode.Create))
            {
                Document pdf = new Document(size);
                PdfWriter writer = PdfWriter.GetInstance(pdf, stream);
                pdf.Open();
                for (int i = 0; i < pages; i++)
                {
                    writer.PageEmpty = false;
                    pdf.NewPage();
                }
                pdf.Close();
            }
        }

        private static XElement Load(ZipArchive zip, string entryName)
        {
            ZipArchiveEntry entry = zip.Entries.FirstOrDefault(e => string.Equals(e.FullName.TrimStart('/'), entryName, StringComparison.OrdinalIgnoreCase))
                ?? throw new FileNotFoundException("Not in the OFD package", entryName);
            using (Stream s = entry.Open())
                return XDocument.Load(s).Root;
        }
    }
}
