// Stand-in for the PelroDor PDF engine: the drawn annotations (ink, line, square, circle), kept in their dictionaries like the others.

namespace PelroDor.Pdf.Net.Annotations
{
    public class PdfInkAnnotation : PdfMarkupAnnotation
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

        /// <summary>
        /// Line width (/BS /W) in page units.
        /// </summary>
        public float BorderWidth
        {
            get => Dictionary["BS"] is float width ? width : 1f;
            set => Dictionary["BS"] = value;
        }
    }

    public class PdfLineAnnotation : PdfMarkupAnnotation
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

        public float BorderWidth
        {
            get => Dictionary["BS"] is float width ? width : 1f;
            set => Dictionary["BS"] = value;
        }
    }

    public class PdfSquareAnnotation : PdfMarkupAnnotation
    {
        public PdfSquareAnnotation(PdfPage page) : base(page, "Square")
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

        public float BorderWidth
        {
            get => Dictionary["BS"] is float width ? width : 1f;
            set => Dictionary["BS"] = value;
        }
    }

    public class PdfCircleAnnotation : PdfMarkupAnnotation
    {
        public PdfCircleAnnotation(PdfPage page) : base(page, "Circle")
        {
        }

        public FS_COLOR? InteriorColor
        {
            get => Dictionary["IC"] as FS_COLOR?;
            set => Dictionary["IC"] = value;
        }

        public float BorderWidth
        {
            get => Dictionary["BS"] is float width ? width : 1f;
            set => Dictionary["BS"] = value;
        }
    }
}
