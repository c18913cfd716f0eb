// Stand-in for the PelroDor PDF engine: the drawn annotations (ink, line, square, circle), kept in their dictionaries like the others.

namespace PelroDor.Pdf.Net.Annotations
{
    /// <summary>
    /// What the drawn annotations share: their line width.
    /// </summary>
    public abstract class PdfDrawAnnotation : PdfMarkupAnnotation
    {
        protected PdfDrawAnnotation(PdfPage page, string subtype) : base(page, subtype)
        {
        }

        /// <summary>
        /// Line width (/BS /W) in page units.
        /// </summary>
        public float BorderWidth
        {
            get => Dictionary["BS"] is float width ? width : 1f;
            set => Dictionary["BS"] = value;
        }
    }

    /// <summary>
    /// What the closed shapes share besides the line width: their fill.
    /// </summary>
    public abstract class PdfShapeAnnotation : PdfDrawAnnotation
    {
        protected PdfShapeAnnotation(PdfPage page, string subtype) : base(page, subtype)
        {
        }

        /// <summary>
        /// Fill colour (/IC); null leaves the shape unfilled.
        /// </summary>
        public FS_COLOR? InteriorColor
        {
            get => Dictionary["IC"] as FS_COLOR?;
            set => Dictionary["IC"] = value;
        }
    }

    public class PdfInkAnnotation : PdfDrawAnnotation
    {
        public PdfInkAnnotation(PdfPage page) : base(page, "Ink")
        {
        }

        /// <summary>
        /// The strokes (/InkList), each a run of page points.
        /// </summary>
        public FS_POINTF[][] InkList
        {
            get => Dictionary["InkList"] as FS_POINTF[][];
            set => Dictionary["InkList"] = value;
        }
    }

    public class PdfLineAnnotation : PdfDrawAnnotation
    {
        public PdfLineAnnotation(PdfPage page) : base(page, "Line")
        {
        }

        /// <summary>
        /// Start and end point (/L).
        /// </summary>
        public FS_POINTF[] Line
        {
            get => Dictionary["L"] as FS_POINTF[];
            set => Dictionary["L"] = value;
        }

        /// <summary>
        /// Line ending at the end point (second name of /LE), e.g. "OpenArrow" or "None".
        /// </summary>
        public string EndLineEnding
        {
            get => Dictionary["LE"] as string;
            set => Dictionary["LE"] = value;
        }
    }

    public class PdfSquareAnnotation : PdfShapeAnnotation
    {
        public PdfSquareAnnotation(PdfPage page) : base(page, "Square")
        {
        }
    }

    public class PdfCircleAnnotation : PdfShapeAnnotation
    {
        public PdfCircleAnnotation(PdfPage page) : base(page, "Circle")
        {
        }
    }
}
