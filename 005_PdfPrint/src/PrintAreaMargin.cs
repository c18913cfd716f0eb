/*
 * Holds print margins in whole millimetres, never negative, and turns them into the units a print
 * document uses.
 */
using System;
using System.Drawing.Printing;
using GalaSoft.MvvmLight;

namespace PdfPrint;

//打印边距，单位毫米
public class PrintAreaMargin : ObservableObject
{
    private int _left = 10;
    private int _top = 10;
    private int _right = 10;
    private int _bottom = 10;

    /// <summary>
    /// Negative input is stored as 0, so setting -5 keeps 0.
    /// </summary>
    public int Left { get => _left; set => Set(ref _left, Math.Max(0, value)); }
    public int Top { get => _top; set => Set(ref _top, Math.Max(0, value)); }
    public int Right { get => _right; set => Set(ref _right, Math.Max(0, value)); }
    public int Bottom { get => _bottom; set => Set(ref _bottom, Math.Max(0, value)); }

    /// <summary>
    /// Margins of a print document are in hundredths of an inch.
    /// </summary>
    public Margins ToDocumentPrintMargin()
    {
        return new Margins(ToHundredthsInch(Left), ToHundredthsInch(Right), ToHundredthsInch(Top), ToHundredthsInch(Bottom));
    }

    /// <summary>
    /// 10 mm gives 10 / 25.4 × 100 = 39.37, rounded to 39.
    /// </summary>
    private static int ToHundredthsInch(int millimeters) => (int)Math.Round(millimeters / 25.4 * 100);
}
