// Small replacement of the Xbim IFC reader (Xbim.Essentials, not served here). This file: the
// point and the 4x4 placement matrix.

namespace Xbim.Common.Geometry
{
    public struct XbimPoint3D
    {
        public XbimPoint3D(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double X { get; }

        public double Y { get; }

        public double Z { get; }
    }

    /// <summary>
    /// An affine 4x4 matrix for row vectors, as in Xbim: a point is transformed as p·M, the
    /// translation is the fourth row (OffsetX/Y/Z), and a * b applies a first, then b, so a local
    /// placement is (its own matrix) * (the matrix of the placement it is relative to).
    /// </summary>
    public struct XbimMatrix3D
    {
        private readonly double[] _M;

        internal XbimMatrix3D(double[] m)
        {
            _M = m;
        }

        public static XbimMatrix3D Identity => FromRows(1, 0, 0, 0, 1, 0, 0, 0, 1, 0, 0, 0);

        public double OffsetX => M(3, 0);

        public double OffsetY => M(3, 1);

        public double OffsetZ => M(3, 2);

        public static XbimMatrix3D CreateTranslation(double x, double y, double z)
        {
            return FromRows(1, 0, 0, 0, 1, 0, 0, 0, 1, x, y, z);
        }

        public static XbimMatrix3D operator *(XbimMatrix3D a, XbimMatrix3D b)
        {
            var m = new double[16];
            for (int row = 0; row < 4; row++)
            {
                for (int column = 0; column < 4; column++)
                {
                    double sum = 0;
                    for (int k = 0; k < 4; k++)
                    {
                        sum += a.M(row, k) * b.M(k, column);
                    }

                    m[row * 4 + column] = sum;
                }
            }

            return new XbimMatrix3D(m);
        }

        public XbimPoint3D Transform(XbimPoint3D point)
        {
            return new XbimPoint3D(
                point.X * M(0, 0) + point.Y * M(1, 0) + point.Z * M(2, 0) + M(3, 0),
                point.X * M(0, 1) + point.Y * M(1, 1) + point.Z * M(2, 1) + M(3, 1),
                point.X * M(0, 2) + point.Y * M(1, 2) + point.Z * M(2, 2) + M(3, 2));
        }

        /// <summary>
        /// A placement matrix from its axes (the rows) and its origin (the translation).
        /// </summary>
        internal static XbimMatrix3D FromRows(
            double xx, double xy, double xz,
            double yx, double yy, double yz,
            double zx, double zy, double zz,
            double ox, double oy, double oz)
        {
            return new XbimMatrix3D(new[] { xx, xy, xz, 0, yx, yy, yz, 0, zx, zy, zz, 0, ox, oy, oz, 1 });
        }

        /// <summary>A default matrix (never built) counts as the identity.</summary>
        private double M(int row, int column)
        {
            if (_M == null) return row == column ? 1 : 0;
            return _M[row * 4 + column];
        }
    }
}
