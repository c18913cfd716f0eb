/*
 * Pairs a printer duplex mode with the label shown for it: long-edge or short-edge double-sided,
 * and single-sided for any other value.
 */
using System.Drawing.Printing;

namespace PdfPrint;

//双面打印项
public class DuplexItem
{
    public Duplex Value { get; set; }

    public string Name
    {
        get
        {
            switch (Value)
            {
                case Duplex.Vertical:
                    return "双面打印(长边翻转)";
                case Duplex.Horizontal:
                    return "双面打印(短边翻转)";
                default:
                    return "单面打印";
            }
        }
    }
}
