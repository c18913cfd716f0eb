/*
 * Identifies an annotation by position, as a page index plus its index in that page's annotation
 * list. Equality and hashing cover both numbers, so two identities with the same pair compare
 * equal and can serve as dictionary keys.
 */
using System;

namespace PelroDor.Pdf.Wpf.Models
{
    public struct AnnotIdentity : IEquatable<AnnotIdentity>
    {
        public AnnotIdentity(int pageIndex, int annotIndex)
        {
            PageIndex = pageIndex;
            AnnotIndex = annotIndex;
        }

        public int PageIndex { get; }

        public int AnnotIndex { get; }

        public override bool Equals(object obj)
        {
            if (obj is AnnotIdentity)
            {
                return Equals((AnnotIdentity)obj);
            }
            else
            {
                return false;
            }
        }

        public bool Equals(AnnotIdentity other)
        {
            return (PageIndex, AnnotIndex).Equals((other.PageIndex, other.AnnotIndex));
        }

        public override int GetHashCode()
        {
            return (PageIndex, AnnotIndex).GetHashCode();
        }
    }
}
