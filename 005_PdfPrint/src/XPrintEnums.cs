namespace PdfPrint;

//打印范围
public enum XPrintRange
{
    AllPages,
    SomePages,
    CurrentPage
}

//打印纸张方向
public enum XPrintPaperOrientation
{
    Vertical,
    Horizontal
}

//打印模式：适合纸张 / 实际大小
public enum XPrintMode
{
    FitToPage,
    ActualSize
}

//水印位置：居中 / 靠边
public enum XWatermarkDock
{
    Center,
    Edge
}
