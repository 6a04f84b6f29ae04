/*
 * An immutable 3D vector, also used as a point, in Revit internal units. Operators and helpers
 * always return new instances, and the three basis vectors are lazily cached statics. Angles are
 * computed from a cosine rounded to two decimals before the arccosine, so angle and collinearity
 * tests are coarse. Conversions produce Revit XYZ values, integer Clipper points in millimetres,
 * square envelopes, and JSON in metres or feet.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Newtonsoft.Json.Linq;
using ZalroZa.Library.Interfaces;
using ZalroZa.Settings;

namespace ZalroZa.Library
{
    internal class Vector : IJsonObject
    {
        public readonly double X;
        public readonly double Y;
        public readonly double Z;
        /// <summary>
        /// Recomputed on every read; not cached.
        /// </summary>
        public double Length { get { return Math.Sqrt(X * X + Y * Y + Z * Z); } }
        /// <summary>
        /// Filled on first access by the matching Basis property and shared afterwards.
        /// </summary>
        private static Vector _BasisX = null;
        private static Vector _BasisY = null;
        private static Vector _BasisZ = null;

        public static Vector BasisX
        {
            get
            {
                if (_BasisX == null)
                {
                    _BasisX = new Vector(1, 0, 0);
                }

                return _BasisX;
            }
        }
        public static Vector BasisY
        {
            get
            {
                if (_BasisY == null)
                {
                    _BasisY = new Vector(0, 1, 0);
                }

                return _BasisY;
            }
        }
        public static Vector BasisZ
        {
            get
            {
                if (_BasisZ == null)
                {
                    _BasisZ = new Vector(0, 0, 1);
                }

                return _BasisZ;
            }
        }
        /// <summary>
        /// Example: (3,4,0) has length 5 and becomes (0.6,0.8,0). A zero vector gives 1/0 =
        /// infinity, so each component becomes NaN.
        /// </summary>
        public Vector Normalize()
        {
            return this / this.Length;
        }
        public Vector(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }
        public Vector(XYZ xyz) : this(xyz.X, xyz.Y, xyz.Z) { }
        public Vector(Vector v) : this(v.X, v.Y, v.Z) { }
        public bool IsAlmostEqualTo(Vector v)
        {
            // Compare the Euclidean distance between the two Vectors to REVIT_EPS. If it's less than REVIT_EPS, return that the vectors are considered equal to each other.
            return DistanceTo(v) < Constants.REVIT_EPS;
        }
        public double DistanceTo(Vector v)
        {
            // Calculate the Euclidean distance between the two vectors
            return (this - v).Length;
        }
        public double DotProduct(Vector v)
        {
            return this.X * v.X + this.Y * v.Y + this.Z * v.Z;
        }
        /// <summary>
        /// Unsigned angle in radians. When called with one argument, C# picks this overload over
        /// the one with an optional refVector.
        /// </summary>
        public double AngleTo(Vector v)
        {
            // To calculate the cosine of this property, divide its dot product by the product
            // of the two vectors' lengths. Then, return the arccosine of that cosine.
            var cosO = (DotProduct(v) / (this.Length * v.Length));

            // Rounding keeps the cosine inside [-1,1] despite float noise, which would otherwise
            // make Acos return NaN, but it costs precision. Example: (1,0,0) and (1,1,0) have cos
            // 0.7071, rounded to 0.71, giving about 0.7813 rad instead of 0.7854.
            return Math.Acos(Math.Round(cosO, 2));
        }
        public bool IsCollinearTo(Vector v)
        {
            // Because the cosine is rounded first, any cosine of 0.995 or more becomes 1.00 and
            // yields angle 0, so vectors within roughly 0.1 rad of parallel count as collinear.
            double angle = Math.Round(Math.Abs(AngleTo(v)), 2);

            // Antiparallel case: a cosine rounded to -1.00 gives π, which rounds to 3.14 and
            // matches Math.Round(Math.PI, 2).
            return (angle < 0.00000001) || Math.Abs(angle - Math.Round(Math.PI, 2)) < 0.00000001;
        }
        /// <summary>
        /// Midpoint when both vectors are used as points.
        /// </summary>
        public Vector CenterPoint(Vector v)
        {
            return (this + v) / 2;
        }
        public XYZ ToRevitXYZ()
        {
            return new XYZ(this.X, this.Y, this.Z);
        }
        public static Vector operator +(Vector v1, Vector v2)
        {
            return new Vector(v1.X + v2.X, v1.Y + v2.Y, v1.Z + v2.Z);
        }
        public static Vector operator -(Vector v1, Vector v2)
        {
            return new Vector(v1.X - v2.X, v1.Y - v2.Y, v1.Z - v2.Z);
        }
        public static Vector operator -(Vector v)
        {
            return new Vector(-v.X, -v.Y, -v.Z);
        }
        public static Vector operator *(Vector v, double f)
        {
            return new Vector(v.X * f, v.Y * f, v.Z * f);
        }
        public static Vector operator *(double f, Vector v)
        {
            return v * f;
        }
        public static Vector operator /(Vector v, double f)
        {
            return v * (1 / f);
        }

        /// <summary>
        /// Brute-force search over every pair, O(n²) in the number of points.
        /// </summary>
        public static Tuple<Vector, Vector> FindFartherestPoints(List<Vector> points)
        {
            // The exception message says, in Russian, that there are fewer than two points.
            if (points.Count < 2)
            {
                throw new Exception("Количество точек меньше двух.");
            }

            // Exactly two points are returned in input order without measuring.
            if (points.Count == 2)
            {
                return new Tuple<Vector, Vector>(points[0], points[1]);
            }

            Vector p1 = null;
            Vector p2 = null;
            double dist = 0;

            for (int i = 0; i < points.Count - 1; i++)
            {
                for (int j = i + 1; j < points.Count; j++)
                {
                    // A strict comparison keeps the first pair found when distances tie.
                    if (points[i].DistanceTo(points[j]) > dist)
                    {
                        p1 = points[i];
                        p2 = points[j];
                        dist = points[i].DistanceTo(points[j]);
                    }
                }
            }


            // If every point coincides, no distance exceeds 0, and both tuple items are null.
            return new Tuple<Vector, Vector>(p1, p2);
        }
        /// <summary>
        /// Right-handed cross product: BasisX × BasisY gives (0,0,1).
        /// </summary>
        public Vector CrossProduct(Vector v)
        {
            return new Vector((Y * v.Z) - (Z * v.Y), (Z * v.X) - (X * v.Z), (X * v.Y) - (Y * v.X));
        }
        /// <summary>
        /// Signed angle about refVector, using the same rounded cosine as the unsigned overload.
        /// </summary>
        public double AngleTo(Vector v, Vector refVector = null)
        {
            double angleBetween;

            //CalculateCos angle
            var cosO = DotProduct(v) / (Length * v.Length);

            //CalculateAngle with sign

            var vCrossed = CrossProduct(v);

            angleBetween = Math.Acos(Math.Round(cosO, 2));

            // Without refVector the result equals the unsigned angle.
            if (refVector != null)
            {
                // The sign is the opposite of the sign of (this × v)·refVector. Example:
                // this=BasisX, v=BasisY, refVector=BasisZ gives cross (0,0,1), dot 1, result -π/2.
                // An exactly zero cross product (parallel or antiparallel) gives Math.Sign 0, so
                // even π becomes 0.
                angleBetween = -Math.Sign(vCrossed.DotProduct(refVector)) * angleBetween;
            }

            return angleBetween;
        }
        /// <summary>
        /// A square of side distance centred on X and Y; Z is ignored. Example: point (10,20) with
        /// distance 4 gives X 8..12 and Y 18..22.
        /// </summary>
        public Envelope GetEnvelope(double distance)
        {
            return new Envelope
            {
                MinX = X - distance / 2,
                MinY = Y - distance / 2,
                MaxX = X + distance / 2,
                MaxY = Y + distance / 2
            };
        }
        /// <summary>
        /// Converts feet to millimetres and truncates toward zero, dropping Z. Example: X = 1 ft is
        /// 304.8 mm and becomes 304; -1 ft becomes -304.
        /// </summary>
        public ClipperLib.IntPoint ConvertToIntPoint()
        {
            return new ClipperLib.IntPoint(
                        (long)UnitUtils.ConvertFromInternalUnits(X, UnitTypeId.Millimeters),
                        (long)UnitUtils.ConvertFromInternalUnits(Y, UnitTypeId.Millimeters));
        }
        /// <summary>
        /// Converted from internal feet to metres: 1 ft is written as 0.3048.
        /// </summary>
        public JObject ToJsonObject()
        {
            return new JObject()
            {
                { "x", UnitUtils.ConvertFromInternalUnits(X, UnitTypeId.Meters) },
                { "y", UnitUtils.ConvertFromInternalUnits(Y, UnitTypeId.Meters) },
                { "z", UnitUtils.ConvertFromInternalUnits(Z, UnitTypeId.Meters) },
            };
        }
        /// <summary>
        /// Writes the raw internal values with no unit conversion.
        /// </summary>
        public JObject ToJsonObjectInFeet()
        {
            return new JObject()
            {
                { "x", X },
                { "y", Y },
                { "z", Z },
            };
        }
    }
}
