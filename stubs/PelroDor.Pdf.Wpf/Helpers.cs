// Stand-in for the PelroDor.Pdf.Wpf viewer: hit tests in page space.
using System;

namespace PelroDor.Pdf.Wpf
{
    public static class Helpers
    {
        public static bool Contains(FS_RECTF rect, FS_POINTF point)
        {
            return rect.Contains(point);
        }

        /// <summary>
        /// True when the rectangles overlap or lie within tolerance of each other.
        /// </summary>
        public static bool Intersect(FS_RECTF a, FS_RECTF b, float tolerance)
        {
            return Math.Min(a.left, a.right) - tolerance <= Math.Max(b.left, b.right)
                && Math.Min(b.left, b.right) - tolerance <= Math.Max(a.left, a.right)
                && Math.Min(a.bottom, a.top) - tolerance <= Math.Max(b.bottom, b.top)
                && Math.Min(b.bottom, b.top) - tolerance <= Math.Max(a.bottom, a.top);
        }
    }
}
