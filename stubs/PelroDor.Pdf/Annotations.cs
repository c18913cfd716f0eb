// Stand-in for the PelroDor PDF engine: annotations kept in memory, each reading and writing its own dictionary.
using PelroDor.Pdf.Enums;
using PelroDor.Pdf.Net.BasicTypes;
using PelroDor.Pdf.Net.Wrappers;
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace PelroDor.Pdf.Net.Annotations
{
    public class PdfAnnotation
    {
        protected PdfAnnotation(PdfPage page, PdfTypeDictionary dictionary)
        {
            Page = page;
            Dictionary = dictionary ?? throw new ArgumentNullException(nameof(dictionary));
        }

        protected PdfAnnotation(PdfPage page, string subtype)
            : this(page, new PdfTypeDictionary())
        {
            Dictionary["Type"] = "Annot";
            Dictionary["Subtype"] = subtype;
            Dictionary["NM"] = Guid.NewGuid().ToString();
            ModificationDate = DateTime.Now.ToString();
        }

        /// <summary>
        /// Wraps a dictionary in the annotation class its /Subtype names.
        /// </summary>
        public static PdfAnnotation Create(PdfTypeBase dictionary, PdfPage page)
        {
            var dict = dictionary as PdfTypeDictionary ?? throw new ArgumentException("An annotation is a dictionary.", nameof(dictionary));
            switch (dict["Subtype"] as string)
            {
                case "Text":
                    return new PdfTextAnnotation(page, dict);
                case "Popup":
                    return new PdfPopupAnnotation(page, dict);
                case "Highlight":
                    return new PdfHighlightAnnotation(page, dict);
                case "Underline":
                    return new PdfUnderlineAnnotation(page, dict);
                default:
                    return new PdfAnnotation(page, dict);
            }
        }

        public PdfPage Page { get; }

        public PdfTypeDictionary Dictionary { get; }

        public string Name => Dictionary["NM"] as string;

        public FS_RECTF Rectangle
        {
            get => Dictionary["Rect"] is FS_RECTF rect ? rect : default;
            set => Dictionary["Rect"] = value;
        }

        public virtual string Contents
        {
            get => Dictionary["Contents"] as string;
            set => Dictionary["Contents"] = value;
        }

        public virtual string ModificationDate
        {
            get => Dictionary["M"] as string;
            set => Dictionary["M"] = value;
        }

        public FS_COLOR Color
        {
            get => Dictionary["C"] is FS_COLOR color ? color : default;
            set => Dictionary["C"] = value;
        }

        /// <summary>
        /// The annotation of this page that holds the given dictionary, or a new wrapper for it.
        /// </summary>
        protected PdfAnnotation FindByDictionary(PdfTypeDictionary dict)
        {
            if (dict == null)
            {
                return null;
            }
            return Page?.Annots?.FirstOrDefault(p => p.Dictionary == dict) ?? Create(dict, Page);
        }
    }

    public class PdfMarkupAnnotation : PdfAnnotation
    {
        protected PdfMarkupAnnotation(PdfPage page, PdfTypeDictionary dictionary) : base(page, dictionary)
        {
        }

        protected PdfMarkupAnnotation(PdfPage page, string subtype) : base(page, subtype)
        {
        }

        /// <summary>
        /// The author (/T).
        /// </summary>
        public string Text
        {
            get => Dictionary["T"] as string;
            set => Dictionary["T"] = value;
        }

        /// <summary>
        /// The annotation this one replies to (/IRT), null for a root annotation.
        /// </summary>
        public PdfAnnotation RelationshipAnnotation => FindByDictionary(Dictionary["IRT"] as PdfTypeDictionary);

        /// <summary>
        /// The popup on this page whose /Parent is this annotation, else the one /Popup names.
        /// </summary>
        public PdfPopupAnnotation Popup
        {
            get
            {
                var popup = Page?.Annots?.OfType<PdfPopupAnnotation>().FirstOrDefault(p => p.Dictionary["Parent"] == Dictionary);
                if (popup != null)
                {
                    return popup;
                }
                return FindByDictionary(Dictionary["Popup"] as PdfTypeDictionary) as PdfPopupAnnotation;
            }
            set => Dictionary["Popup"] = value?.Dictionary;
        }
    }

    public class PdfTextAnnotation : PdfMarkupAnnotation
    {
        /// <summary>
        /// Side of the note icon in page units.
        /// </summary>
        private const float IconSize = 20f;

        internal PdfTextAnnotation(PdfPage page, PdfTypeDictionary dictionary) : base(page, dictionary)
        {
        }

        /// <summary>
        /// A note whose icon has its top-left corner at (x, y).
        /// </summary>
        public PdfTextAnnotation(PdfPage page, IconNames icon, FS_COLOR color, string contents, string subject, float x, float y)
            : base(page, "Text")
        {
            Dictionary["Name"] = icon.ToString();
            Color = color;
            Contents = contents;
            Dictionary["Subj"] = subject;
            Rectangle = new FS_RECTF(x, y, x + IconSize, y - IconSize);
        }
    }

    public class PdfPopupAnnotation : PdfAnnotation
    {
        private const float DefaultWidth = 180f;
        private const float DefaultHeight = 120f;

        public PdfPopupAnnotation(PdfPage page, PdfTypeBase dictionary)
            : base(page, dictionary as PdfTypeDictionary ?? throw new ArgumentException("An annotation is a dictionary.", nameof(dictionary)))
        {
        }

        /// <summary>
        /// A popup for parent, placed right of the parent's rectangle with the same top.
        /// </summary>
        public PdfPopupAnnotation(PdfPage page, PdfAnnotation parent, bool isOpen)
            : base(page, "Popup")
        {
            Parent = parent;
            Dictionary["Open"] = isOpen;
            if (parent != null)
            {
                var rect = parent.Rectangle;
                Rectangle = new FS_RECTF(rect.right, rect.top, rect.right + DefaultWidth, rect.top - DefaultHeight);
                if (parent is PdfMarkupAnnotation markup)
                {
                    markup.Popup = this;
                }
            }
        }

        public PdfAnnotation Parent
        {
            get => FindByDictionary(Dictionary["Parent"] as PdfTypeDictionary);
            set => Dictionary["Parent"] = value?.Dictionary;
        }

        /// <summary>
        /// The author: the popup's own /T, else its parent's.
        /// </summary>
        public string Text => Dictionary["T"] as string ?? (Parent as PdfMarkupAnnotation)?.Text;

        /// <summary>
        /// The popup's own /Contents, else its parent's.
        /// </summary>
        public override string Contents
        {
            get => base.Contents ?? Parent?.Contents;
            set => base.Contents = value;
        }

        public override string ModificationDate
        {
            get => base.ModificationDate ?? Parent?.ModificationDate;
            set => base.ModificationDate = value;
        }
    }

    public abstract class PdfTextMarkupAnnotation : PdfMarkupAnnotation
    {
        protected PdfTextMarkupAnnotation(PdfPage page, PdfTypeDictionary dictionary) : base(page, dictionary)
        {
        }

        protected PdfTextMarkupAnnotation(PdfPage page, string subtype) : base(page, subtype)
        {
            QuadPoints = new PdfQuadPointsCollection();
        }

        public PdfQuadPointsCollection QuadPoints
        {
            get => Dictionary["QuadPoints"] as PdfQuadPointsCollection;
            set => Dictionary["QuadPoints"] = value;
        }
    }

    public class PdfHighlightAnnotation : PdfTextMarkupAnnotation
    {
        internal PdfHighlightAnnotation(PdfPage page, PdfTypeDictionary dictionary) : base(page, dictionary)
        {
        }

        public PdfHighlightAnnotation(PdfPage page) : base(page, "Highlight")
        {
        }
    }

    public class PdfUnderlineAnnotation : PdfTextMarkupAnnotation
    {
        internal PdfUnderlineAnnotation(PdfPage page, PdfTypeDictionary dictionary) : base(page, dictionary)
        {
        }

        public PdfUnderlineAnnotation(PdfPage page) : base(page, "Underline")
        {
        }
    }

    /// <summary>
    /// The annotations of one page, in their /Annots order.
    /// </summary>
    public class PdfAnnotationCollection : Collection<PdfAnnotation>
    {
    }
}

namespace PelroDor.Pdf.Net.Wrappers
{
    public class PdfQuadPointsCollection : Collection<FS_QUADPOINTSF>
    {
    }
}
