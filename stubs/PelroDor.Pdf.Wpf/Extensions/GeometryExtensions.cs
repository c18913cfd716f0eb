// Stand-in for the PelroDor.Pdf.Wpf viewer: page-space geometry helpers.
using System;

namespace PelroDor.Pdf.Wpf.Extensions
{
    public static class GeometryExtensions
    {
        /// <summary>
        /// The vector from other to point.
        /// </summary>
        public static FS_VECTORF Substract(this FS_POINTF point, FS_POINTF other)
        {
            return new FS_VECTORF(point.X - other.X, point.Y - other.Y);
        }

        public static FS_RECTF Offset(this FS_RECTF rect, FS_VECTORF vector)
        {
            return new FS_RECTF(rect.left + vector.X, rect.top + vector.Y, rect.right + vector.X, rect.bottom + vector.Y);
        }

        /// <summary>
        /// The rectangle grown by margin on every side (shrunk for a negative margin).
        /// </summary>
        public static FS_RECTF GetSurroundingRect(this FS_RECTF rect, float margin)
        {
            return new FS_RECTF(rect.left - margin, rect.top + margin, rect.right + margin, rect.bottom - margin);
        }

        /// <summary>
        /// Where the segment from start to end leaves rect; null when end lies in rect or the
        /// segment misses it.
        /// </summary>
        public static FS_POINTF? GetLineAndRectIntersecPoint(FS_POINTF start, FS_POINTF end, FS_RECTF rect)
        {
            if (rect.Contains(end))
            {
                return null;
            }

            float xMin = Math.Min(rect.left, rect.right), xMax = Math.Max(rect.left, rect.right);
            float yMin = Math.Min(rect.bottom, rect.top), yMax = Math.Max(rect.bottom, rect.top);
            float dx = end.X - start.X, dy = end.Y - start.Y;
            float t0 = 0f, t1 = 1f;
            // Liang-Barsky clipping of the segment against the four edges.
            float[] p = { -dx, dx, -dy, dy };
            float[] q = { start.X - xMin, xMax - start.X, start.Y - yMin, yMax - start.Y };
            for (int i = 0; i < 4; i++)
            {
                if (p[i] == 0)
                {
                    if (q[i] < 0)
                    {
                        return null;
                    }
                    continue;
                }
                float t = q[i] / p[i];
                if (p[i] < 0)
                {
                    t0 = Math.Max(t0, t);
                }
                else
                {
                    t1 = Math.Min(t1, t);
                }
            }
            if (t0 > t1)
            {
                return null;
            }
            return new FS_POINTF(start.X + t1 * dx, start.Y + t1 * dy);
        }
    }

    public static class PdfDocumentExtensions
    {
        /// <summary>
        /// The annotation at the given page and index as T; null when either index is out of
        /// range, the page has no annotations, or the annotation is not a T.
        /// </summary>
        public static T GetAnnotation<T>(this PelroDor.Pdf.Net.PdfDocument document, int pageIndex, int annotIndex)
            where T : PelroDor.Pdf.Net.Annotations.PdfAnnotation
        {
            if (document == null || pageIndex < 0 || pageIndex >= document.Pages.Count)
            {
                return null;
            }
            var annots = document.Pages[pageIndex].Annots;
            if (annots == null || annotIndex < 0 || annotIndex >= annots.Count)
            {
                return null;
            }
            return annots[annotIndex] as T;
        }
    }
}
