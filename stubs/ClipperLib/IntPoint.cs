// Stand-in for the classic Clipper 6 library (ClipperLib), which is not served here; the real
// clipping and offsetting is handed on to Clipper2. This file: the integer point.
using System;

namespace ClipperLib
{
    /// <summary>Integer 2D point, the vertex type of every Clipper path.</summary>
    public struct IntPoint : IEquatable<IntPoint>
    {
        public long X;
        public long Y;

        public IntPoint(long x, long y)
        {
            X = x;
            Y = y;
        }

        /// <summary>
        /// Like Clipper 6, the coordinates are cast to long, so the fraction is truncated toward
        /// zero (304.8 becomes 304, -2.7 becomes -2); nothing is rounded.
        /// </summary>
        public IntPoint(double x, double y)
        {
            X = (long)x;
            Y = (long)y;
        }

        public static bool operator ==(IntPoint a, IntPoint b)
        {
            return a.X == b.X && a.Y == b.Y;
        }

        public static bool operator !=(IntPoint a, IntPoint b)
        {
            return !(a == b);
        }

        public bool Equals(IntPoint other)
        {
            return this == other;
        }

        public override bool Equals(object obj)
        {
            return obj is IntPoint other && this == other;
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(X, Y);
        }
    }
}
