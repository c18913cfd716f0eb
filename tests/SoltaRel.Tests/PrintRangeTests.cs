/*
 * Checks which pages XPrintDocument prints for each PrinterSettings.PrintRange, without a printer.
 * A subclass drives the print events onto a bitmap that serves as the sheet and identifies each
 * printed page by how wide it is. A three-page document with pages of different widths is printed
 * at actual size. The list of page numbers printed is then compared with the expected range.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using System.Reflection;
using PdfPrint;
using PelroDor.Pdf.Net;
using Xunit;

namespace SoltaRel.Tests
{
    public class PrintRangeTests
    {
        // Pages 36, 54 and 72 points wide print at actual size 50, 75 and 100 units wide, so the
        // width of the white page on a black sheet tells which page was printed.
        private static readonly float[] PageWidths = { 36, 54, 72 };

        [Fact]
        public void PrintsTheChosenRange_AllSomeOrCurrent()
        {
            // CurrentPage takes its page from CurrentPrintNo, which is 2 here, and ignores from
            // and to.
            Assert.Equal(new[] { 1, 2, 3 }, Print(PrintRange.AllPages, 0, 0, 1));
            Assert.Equal(new[] { 2, 3 }, Print(PrintRange.SomePages, 2, 3, 1));
            Assert.Equal(new[] { 2 }, Print(PrintRange.CurrentPage, 0, 0, 2));
        }

        [Fact]
        public void SomePagesIsKeptInsideTheDocument()
        {
            // A ToPage past the end (9) is cut to the last page. A FromPage of 0 starts at page 1.
            Assert.Equal(new[] { 2, 3 }, Print(PrintRange.SomePages, 2, 9, 1));
            Assert.Equal(new[] { 1 }, Print(PrintRange.SomePages, 0, 1, 1));
        }

        /// <summary>
        /// Builds the three pages, each 36 points high, sets the range, the page numbers and the
        /// current page, and returns the 1-based numbers of the pages printed, in order.
        /// </summary>
        private static List<int> Print(PrintRange range, int from, int to, int current)
        {
            var pdf = PdfDocument.CreateNew();
            for (int i = 0; i < PageWidths.Length; i++)
                pdf.Pages.InsertPageAt(i, PageWidths[i], 36);

            using (var document = new Probe(pdf))
            {
                document.XPrintSettings.PrintMode = XPrintMode.ActualSize;
                document.CurrentPrintNo = current;
                try
                {
                    document.PrinterSettings.PrintRange = range;
                }
                catch (InvalidEnumArgumentException)
                {
                    // Mono's setter rejects CurrentPage, which .NET Framework accepts.
                    typeof(PrinterSettings).GetField("print_range", BindingFlags.NonPublic | BindingFlags.Instance)
                        .SetValue(document.PrinterSettings, range);
                }
                document.PrinterSettings.FromPage = from;
                document.PrinterSettings.ToPage = to;
                return document.PrintSheets();
            }
        }

        private class Probe : XPrintDocument
        {
            public Probe(PdfDocument document) : base(document)
            {
            }

            // Runs the print loop the way PrintDocument.Print does, on one bitmap as the sheet.
            public List<int> PrintSheets()
            {
                var printed = new List<int>();
                // A 120x60 sheet is wider than the widest page, which prints 100 units wide. Black
                // is always left beside the page, so every page width can be measured.
                var sheet = new Rectangle(0, 0, 120, 60);
                using (var bitmap = new Bitmap(sheet.Width, sheet.Height))
                using (var g = Graphics.FromImage(bitmap))
                {
                    OnBeginPrint(new PrintEventArgs());
                    PrintPageEventArgs e;
                    do
                    {
                        g.Clear(Color.Black);
                        e = new PrintPageEventArgs(g, sheet, sheet, new PageSettings());
                        OnPrintPage(e);
                        if (!e.Cancel)
                            printed.Add(PageOf(bitmap));
                    } while (e.HasMorePages && printed.Count < 10);
                    OnEndPrint(new PrintEventArgs());
                }

                return printed;
            }

            private static int PageOf(Bitmap bitmap)
            {
                // Counts light pixels along the middle row. The sheet was cleared to black, so
                // only the page's white area counts.
                int white = 0;
                for (int x = 0; x < bitmap.Width; x++)
                {
                    if (bitmap.GetPixel(x, bitmap.Height / 2).R > 128)
                        white++;
                }

                int page = 0;
                // Picks the page whose expected printed width is nearest the count. For example,
                // 75 white pixels matches 54/72*100 = 75, which is index 1 and is returned as page
                // 2.
                for (int i = 1; i < PageWidths.Length; i++)
                {
                    if (System.Math.Abs(white - PageWidths[i] / 72 * 100) < System.Math.Abs(white - PageWidths[page] / 72 * 100))
                        page = i;
                }

                return page + 1;
            }
        }
    }
}
