/*
 * Lists the shape kinds for drawing: freehand pen, line, arrow, rectangle and circle.
 */
using LantanexUI;
using PelroDor.Pdf.Net;
using PelroDor.Pdf.Wpf.EditTools;

namespace PdfTabPlug.Enums
{
    /// <summary>
    /// 绘图模式
    /// </summary>
    public enum DrawMode
    {
        Pen,
        Line,
        Arrow,
        Rect,
        Circle,
    }
}
