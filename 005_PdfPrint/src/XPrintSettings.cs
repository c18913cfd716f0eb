using System.Drawing;

namespace PdfPrint;

public class XPrintSettings
{
    public XPrintMode PrintMode { get; set; }
}

/// <summary>
/// Values copied from DefaultPageSettings, which asks the printer on every read.
/// </summary>
public class PrinterSettingsCache
{
    public Rectangle Bounds { get; set; }
}

public class WatermarkSettings
{
    public bool DrawWatermarkEnabled { get; set; }
    public string Text { get; set; }
    public Font Font { get; set; }
    public int Angle { get; set; }
    public int VGap { get; set; }
    public int HGap { get; set; }
    public Brush Brush { get; set; }
    public XWatermarkDock Dock { get; set; }
}
