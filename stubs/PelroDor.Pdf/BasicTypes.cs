// Stand-in for the PelroDor PDF engine: geometry and colour value types (page space, y grows upwards).
using System;

namespace PelroDor.Pdf
{
    public struct FS_POINTF : IEquatable<FS_POINTF>
    {
        public FS_POINTF(float x, float y)
        {
            X = x;
            Y = y;
        }

        public float X { get; }

        public float Y { get; }

        public bool Equals(FS_POINTF other) => X == other.X && Y == other.Y;

        public override bool Equals(object obj) => obj is FS_POINTF other && Equals(other);

        public override int GetHashCode() => (X, Y).GetHashCode();

        public static bool operator ==(FS_POINTF a, FS_POINTF b) => a.Equals(b);

        public static bool operator !=(FS_POINTF a, FS_POINTF b) => !a.Equals(b);
    }

    public struct FS_VECTORF
    {
        public FS_VECTORF(float x, float y)
        {
            X = x;
            Y = y;
        }

        public float X { get; }

        public float Y { get; }
    }

    /// <summary>
    /// A rectangle in page space: top is above bottom (top &gt;= bottom for a normal rectangle).
    /// </summary>
    public struct FS_RECTF : IEquatable<FS_RECTF>
    {
        public float left;
        public float top;
        public float right;
        public float bottom;

        public FS_RECTF(float left, float top, float right, float bottom)
        {
            this.left = left;
            this.top = top;
            this.right = right;
            this.bottom = bottom;
        }

        public float Width => right - left;

        public float Height => top - bottom;

        public bool Contains(FS_POINTF point)
        {
            return point.X >= Math.Min(left, right) && point.X <= Math.Max(left, right)
                && point.Y >= Math.Min(top, bottom) && point.Y <= Math.Max(top, bottom);
        }

        public bool Equals(FS_RECTF other) => left == other.left && top == other.top && right == other.right && bottom == other.bottom;

        public override bool Equals(object obj) => obj is FS_RECTF other && Equals(other);

        public override int GetHashCode() => (left, top, right, bottom).GetHashCode();
    }

    /// <summary>
    /// Four corners of a text markup area, in the PDF order (x1,y1)..(x4,y4).
    /// </summary>
    public struct FS_QUADPOINTSF
    {
        public FS_QUADPOINTSF(float x1, float y1, float x2, float y2, float x3, float y3, float x4, float y4)
        {
            this.x1 = x1; this.y1 = y1;
            this.x2 = x2; this.y2 = y2;
            this.x3 = x3; this.y3 = y3;
            this.x4 = x4; this.y4 = y4;
        }

        public float x1, y1, x2, y2, x3, y3, x4, y4;
    }

    public struct FS_COLOR
    {
        public FS_COLOR(int a, int r, int g, int b)
        {
            A = a;
            R = r;
            G = g;
            B = b;
        }

        public int A { get; }

        public int R { get; }

        public int G { get; }

        public int B { get; }
    }

    public enum SaveFlags
    {
        NoIncremental = 2,
    }
}

namespace PelroDor.Pdf.Enums
{
    /// <summary>
    /// Icons of a text (note) annotation, written to its /Name entry.
    /// </summary>
    public enum IconNames
    {
        Note,
    }
}

namespace PelroDor.Pdf.Net.Exceptions
{
    /// <summary>
    /// The document is encrypted and the password given (or none) does not open it.
    /// </summary>
    public class InvalidPasswordException : Exception
    {
        public InvalidPasswordException(Exception innerException)
            : base("The document needs a password, and the one given does not open it.", innerException)
        {
        }
    }
}
