// Stand-in for the Revit API (the host program, which is not to be had here): points, vectors,
// lines, transforms, boxes and unit conversion compute for real; faces, solids, edges and meshes
// keep what they are given, and what only Revit's geometry kernel computes (extrusions, lofts,
// triangulation of a face) comes back empty.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class APIObject
    {
        public bool IsReadOnly { get; set; }
    }

    /// <summary>
    /// A list that Revit's collection classes are built on: enumerable, counted, indexed.
    /// </summary>
    public class APIObjectList<T> : APIObject, IEnumerable<T>
    {
        protected readonly List<T> Items = new List<T>();

        public int Size => Items.Count;

        public bool IsEmpty => Items.Count == 0;

        public T this[int index] => Items[index];

        public void Append(T item) => Items.Add(item);

        /// <summary>
        /// Adds at the end, exactly as Append does; Revit's list classes insert at a given index.
        /// </summary>
        public void Insert(T item) => Items.Add(item);

        public IEnumerator<T> GetEnumerator() => Items.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class XYZ
    {
        public XYZ()
        {
        }

        public XYZ(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double X { get; }

        public double Y { get; }

        public double Z { get; }

        public static XYZ Zero => new XYZ(0, 0, 0);

        public static XYZ BasisX => new XYZ(1, 0, 0);

        public static XYZ BasisY => new XYZ(0, 1, 0);

        public static XYZ BasisZ => new XYZ(0, 0, 1);

        public double this[int index] => index == 0 ? X : index == 1 ? Y : Z;

        public double GetLength() => Math.Sqrt(X * X + Y * Y + Z * Z);

        public bool IsZeroLength() => GetLength() == 0;

        public XYZ Normalize()
        {
            var length = GetLength();
            return length == 0 ? Zero : this / length;
        }

        public XYZ Negate() => new XYZ(-X, -Y, -Z);

        public double DotProduct(XYZ source) => X * source.X + Y * source.Y + Z * source.Z;

        public XYZ CrossProduct(XYZ source) =>
            new XYZ(Y * source.Z - Z * source.Y, Z * source.X - X * source.Z, X * source.Y - Y * source.X);

        public double DistanceTo(XYZ source) => (this - source).GetLength();

        public bool IsAlmostEqualTo(XYZ source) => IsAlmostEqualTo(source, 1e-9);

        public bool IsAlmostEqualTo(XYZ source, double tolerance) =>
            Math.Abs(X - source.X) <= tolerance && Math.Abs(Y - source.Y) <= tolerance && Math.Abs(Z - source.Z) <= tolerance;

        /// <summary>
        /// The angle between the two vectors, 0 to pi.
        /// </summary>
        public double AngleTo(XYZ source)
        {
            var lengths = GetLength() * source.GetLength();
            if (lengths == 0)
            {
                return 0;
            }

            return Math.Acos(Math.Max(-1, Math.Min(1, DotProduct(source) / lengths)));
        }

        /// <summary>
        /// The angle from this vector to the other, counter-clockwise about the normal, 0 to 2 pi,
        /// both projected onto the plane of the normal.
        /// </summary>
        public double AngleOnPlaneTo(XYZ right, XYZ normal)
        {
            var n = normal.Normalize();
            var a = this - n * DotProduct(n);
            var b = right - n * right.DotProduct(n);
            var angle = Math.Atan2(n.DotProduct(a.CrossProduct(b)), a.DotProduct(b));
            return angle < 0 ? angle + 2 * Math.PI : angle;
        }

        public static XYZ operator +(XYZ left, XYZ right) => new XYZ(left.X + right.X, left.Y + right.Y, left.Z + right.Z);

        public static XYZ operator -(XYZ left, XYZ right) => new XYZ(left.X - right.X, left.Y - right.Y, left.Z - right.Z);

        public static XYZ operator -(XYZ source) => source.Negate();

        public static XYZ operator *(XYZ left, double value) => new XYZ(left.X * value, left.Y * value, left.Z * value);

        public static XYZ operator *(double value, XYZ right) => right * value;

        public static XYZ operator /(XYZ left, double value) => new XYZ(left.X / value, left.Y / value, left.Z / value);

        public override string ToString() => $"({X}, {Y}, {Z})";
    }

    public class UV
    {
        public UV()
        {
        }

        public UV(double u, double v)
        {
            U = u;
            V = v;
        }

        public double U { get; }

        public double V { get; }

        public override string ToString() => $"({U}, {V})";
    }

    public class Transform
    {
        public Transform(Transform source)
        {
            Origin = source.Origin;
            BasisX = source.BasisX;
            BasisY = source.BasisY;
            BasisZ = source.BasisZ;
        }

        private Transform(XYZ origin, XYZ basisX, XYZ basisY, XYZ basisZ)
        {
            Origin = origin;
            BasisX = basisX;
            BasisY = basisY;
            BasisZ = basisZ;
        }

        public XYZ Origin { get; set; }

        public XYZ BasisX { get; set; }

        public XYZ BasisY { get; set; }

        public XYZ BasisZ { get; set; }

        public static Transform Identity => new Transform(XYZ.Zero, XYZ.BasisX, XYZ.BasisY, XYZ.BasisZ);

        public bool IsIdentity => Origin.IsZeroLength() && BasisX.IsAlmostEqualTo(XYZ.BasisX) && BasisY.IsAlmostEqualTo(XYZ.BasisY) && BasisZ.IsAlmostEqualTo(XYZ.BasisZ);

        public static Transform CreateTranslation(XYZ vector) => new Transform(vector, XYZ.BasisX, XYZ.BasisY, XYZ.BasisZ);

        /// <summary>
        /// Rotation by the angle (radians, right-handed) about the axis through the origin.
        /// </summary>
        public static Transform CreateRotation(XYZ axis, double angle) => CreateRotationAtPoint(axis, angle, XYZ.Zero);

        public static Transform CreateRotationAtPoint(XYZ axis, double angle, XYZ origin)
        {
            var k = axis.Normalize();
            XYZ Rotate(XYZ v) => v * Math.Cos(angle) + k.CrossProduct(v) * Math.Sin(angle) + k * (k.DotProduct(v) * (1 - Math.Cos(angle)));
            var rotation = new Transform(XYZ.Zero, Rotate(XYZ.BasisX), Rotate(XYZ.BasisY), Rotate(XYZ.BasisZ));
            rotation.Origin = origin - rotation.OfVector(origin);
            return rotation;
        }

        public XYZ OfVector(XYZ vector) => BasisX * vector.X + BasisY * vector.Y + BasisZ * vector.Z;

        public XYZ OfPoint(XYZ point) => Origin + OfVector(point);

        /// <summary>
        /// This transform applied after the right one: (this * right).OfPoint(p) = this.OfPoint(right.OfPoint(p)).
        /// </summary>
        public Transform Multiply(Transform right) =>
            new Transform(OfPoint(right.Origin), OfVector(right.BasisX), OfVector(right.BasisY), OfVector(right.BasisZ));

        public static Transform operator *(Transform left, Transform right) => left.Multiply(right);

        public Transform Inverse
        {
            get
            {
                // The inverse of the 3x3 basis matrix (columns BasisX, BasisY, BasisZ) by cofactors.
                XYZ a = BasisX, b = BasisY, c = BasisZ;
                var r0 = b.CrossProduct(c);
                var r1 = c.CrossProduct(a);
                var r2 = a.CrossProduct(b);
                var det = a.DotProduct(r0);
                r0 /= det;
                r1 /= det;
                r2 /= det;
                var inverse = new Transform(XYZ.Zero, new XYZ(r0.X, r1.X, r2.X), new XYZ(r0.Y, r1.Y, r2.Y), new XYZ(r0.Z, r1.Z, r2.Z));
                inverse.Origin = -inverse.OfVector(Origin);
                return inverse;
            }
        }
    }

    public class BoundingBoxXYZ : APIObject
    {
        public XYZ Min { get; set; }

        public XYZ Max { get; set; }

        public Transform Transform { get; set; } = Transform.Identity;

        public bool Enabled { get; set; } = true;
    }

    public class BoundingBoxUV : APIObject
    {
        public BoundingBoxUV(double minU, double minV, double maxU, double maxV)
        {
            Min = new UV(minU, minV);
            Max = new UV(maxU, maxV);
        }

        public UV Min { get; set; }

        public UV Max { get; set; }
    }

    public class Outline : APIObject
    {
        public Outline(XYZ minimumPoint, XYZ maximumPoint)
        {
            MinimumPoint = minimumPoint;
            MaximumPoint = maximumPoint;
        }

        public XYZ MinimumPoint { get; set; }

        public XYZ MaximumPoint { get; set; }

        public bool Intersects(Outline other, double tolerance) =>
            MinimumPoint.X <= other.MaximumPoint.X + tolerance && other.MinimumPoint.X <= MaximumPoint.X + tolerance &&
            MinimumPoint.Y <= other.MaximumPoint.Y + tolerance && other.MinimumPoint.Y <= MaximumPoint.Y + tolerance &&
            MinimumPoint.Z <= other.MaximumPoint.Z + tolerance && other.MinimumPoint.Z <= MaximumPoint.Z + tolerance;
    }

    public class GeometryObject : APIObject
    {
        public ElementId GraphicsStyleId { get; set; } = ElementId.InvalidElementId;

        public bool IsElementGeometry => true;
    }

    public abstract class Curve : GeometryObject
    {
        public abstract XYZ GetEndPoint(int index);

        public abstract double Length { get; }

        /// <summary>
        /// The point at the parameter: normalized runs 0 to 1 from start to end; otherwise it is a
        /// length along the curve.
        /// </summary>
        public abstract XYZ Evaluate(double parameter, bool normalized);

        public abstract IList<XYZ> Tessellate();

        public abstract Curve CreateTransformed(Transform transform);

        /// <summary>
        /// Always true here; Revit gives false for an unbound curve.
        /// </summary>
        public bool IsBound => true;

        public Reference Reference { get; set; }
    }

    public class Line : Curve
    {
        private readonly XYZ _Start;
        private readonly XYZ _End;

        private Line(XYZ start, XYZ end)
        {
            _Start = start;
            _End = end;
        }

        public static Line CreateBound(XYZ endpoint1, XYZ endpoint2) => new Line(endpoint1, endpoint2);

        public XYZ Direction => (_End - _Start).Normalize();

        public XYZ Origin => _Start;

        public override XYZ GetEndPoint(int index) => index == 0 ? _Start : _End;

        public override double Length => _Start.DistanceTo(_End);

        public override XYZ Evaluate(double parameter, bool normalized) =>
            _Start + (_End - _Start) * (normalized ? parameter : parameter / Length);

        public override IList<XYZ> Tessellate() => new List<XYZ> { _Start, _End };

        public override Curve CreateTransformed(Transform transform) => new Line(transform.OfPoint(_Start), transform.OfPoint(_End));
    }

    public class CurveLoop : IEnumerable<Curve>
    {
        private readonly List<Curve> _Curves = new List<Curve>();

        /// <summary>
        /// Curves are added with no check that each starts where the last one ended; Revit's
        /// CurveLoop throws on a curve that is not contiguous.
        /// </summary>
        public void Append(Curve curve) => _Curves.Add(curve);

        public int NumberOfCurves() => _Curves.Count;

        /// <summary>Open unless the last curve ends where the first one starts.</summary>
        public bool IsOpen() => _Curves.Count == 0 || !_Curves[_Curves.Count - 1].GetEndPoint(1).IsAlmostEqualTo(_Curves[0].GetEndPoint(0));

        /// <summary>
        /// The plane of a planar loop: through its first point, normal from Newell's method.
        /// </summary>
        public Plane GetPlane()
        {
            // There is no planarity check: a non-planar loop still gets a plane, and an empty loop
            // gets a zero normal at the origin, where Revit throws for a loop that is not planar.
            var points = _Curves.Select(c => c.GetEndPoint(0)).ToList();
            var normal = XYZ.Zero;
            for (var i = 0; i < points.Count; i++)
            {
                var a = points[i];
                var b = points[(i + 1) % points.Count];
                normal += new XYZ((a.Y - b.Y) * (a.Z + b.Z), (a.Z - b.Z) * (a.X + b.X), (a.X - b.X) * (a.Y + b.Y));
            }

            return Plane.CreateByNormalAndOrigin(normal.Normalize(), points.FirstOrDefault() ?? XYZ.Zero);
        }

        public IEnumerator<Curve> GetEnumerator() => _Curves.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class CurveArray : APIObjectList<Curve>
    {
    }

    public class Surface : APIObject
    {
    }

    public class Plane : Surface
    {
        public XYZ Normal { get; private set; }

        public XYZ Origin { get; private set; }

        public static Plane CreateByNormalAndOrigin(XYZ normal, XYZ origin) => new Plane { Normal = normal.Normalize(), Origin = origin };
    }

    public class IntersectionResult : APIObject
    {
        public XYZ XYZPoint { get; set; }

        public UV UVPoint { get; set; }

        public double Distance { get; set; }
    }

    public class Edge : GeometryObject
    {
        public Edge(Curve curve)
        {
            Curve = curve;
        }

        public Curve Curve { get; }

        public Curve AsCurve() => Curve;

        /// <summary>
        /// The face is ignored and the edge's own curve comes back unchanged; Revit orients the
        /// curve to run along the face's loop.
        /// </summary>
        public Curve AsCurveFollowingFace(Face faceForDir) => Curve;

        public IList<XYZ> Tessellate() => Curve.Tessellate();
    }

    public class EdgeArray : APIObjectList<Edge>
    {
    }

    public class EdgeArrayArray : APIObjectList<EdgeArray>
    {
    }

    /// <summary>
    /// A face keeps its edge loops, area and material. Evaluation, normals and projection are
    /// Revit's kernel: a plain face gives them empty; a planar face computes them.
    /// </summary>
    public class Face : GeometryObject
    {
        public double Area { get; set; }

        public EdgeArrayArray EdgeLoops { get; } = new EdgeArrayArray();

        public ElementId MaterialElementId { get; set; } = ElementId.InvalidElementId;

        public virtual XYZ Evaluate(UV parameters) => null;

        public virtual XYZ ComputeNormal(UV point) => null;

        /// <summary>
        /// GetBoundingBox (a zero box) and IsInside (always false) are not overridden by
        /// PlanarFace, so a planar face gives them empty too here; Revit computes both from the
        /// face.
        /// </summary>
        public virtual BoundingBoxUV GetBoundingBox() => new BoundingBoxUV(0, 0, 0, 0);

        public virtual bool IsInside(UV point) => false;

        public virtual IntersectionResult Project(XYZ point) => null;

        public Mesh Triangulate() => new Mesh();

        public Mesh Triangulate(double levelOfDetail) => new Mesh();
    }

    public class PlanarFace : Face
    {
        public XYZ FaceNormal { get; set; }

        public XYZ Origin { get; set; }

        public XYZ XVector { get; set; }

        public XYZ YVector { get; set; }

        public override XYZ Evaluate(UV parameters) => Origin + XVector * parameters.U + YVector * parameters.V;

        public override XYZ ComputeNormal(UV point) => FaceNormal;

        /// <summary>
        /// Always gives a result, even for a point beyond the face's edges, where Revit gives null.
        /// The u and v are plain dot products, so they match Revit only when XVector and YVector
        /// are unit and perpendicular: with Origin (0,0,0), X (1,0,0), Y (0,1,0) and normal
        /// (0,0,1), point (2,3,5) gives UV (2,3), XYZPoint (2,3,0) and Distance 5.
        /// </summary>
        public override IntersectionResult Project(XYZ point)
        {
            var offset = point - Origin;
            var uv = new UV(offset.DotProduct(XVector), offset.DotProduct(YVector));
            return new IntersectionResult { UVPoint = uv, XYZPoint = Evaluate(uv), Distance = Math.Abs(offset.DotProduct(FaceNormal)) };
        }
    }

    public class FaceArray : APIObjectList<Face>
    {
        public FaceArrayIterator ForwardIterator() => new FaceArrayIterator(Items);
    }

    public class FaceArrayIterator : APIObject, IEnumerator
    {
        private readonly IEnumerator<Face> _Faces;

        public FaceArrayIterator(IEnumerable<Face> faces)
        {
            _Faces = faces.GetEnumerator();
        }

        public object Current => _Faces.Current;

        public bool MoveNext() => _Faces.MoveNext();

        public void Reset() => _Faces.Reset();
    }

    public class Solid : GeometryObject
    {
        public FaceArray Faces { get; } = new FaceArray();

        public EdgeArray Edges { get; } = new EdgeArray();

        public double SurfaceArea { get; set; }

        public double Volume { get; set; }
    }

    public class MeshTriangle : APIObject
    {
        private readonly XYZ[] _Vertices;

        public MeshTriangle(XYZ a, XYZ b, XYZ c)
        {
            _Vertices = new[] { a, b, c };
        }

        public XYZ get_Vertex(int index) => _Vertices[index];
    }

    public class Mesh : GeometryObject
    {
        public IList<XYZ> Vertices { get; } = new List<XYZ>();

        public IList<MeshTriangle> Triangles { get; } = new List<MeshTriangle>();

        public ElementId MaterialElementId { get; set; } = ElementId.InvalidElementId;

        public int NumTriangles => Triangles.Count;

        public MeshTriangle get_Triangle(int index) => Triangles[index];
    }

    public class GeometryElement : GeometryObject, IEnumerable<GeometryObject>
    {
        private readonly List<GeometryObject> _Objects = new List<GeometryObject>();

        public GeometryElement(IEnumerable<GeometryObject> objects = null)
        {
            if (objects != null)
            {
                _Objects.AddRange(objects);
            }
        }

        public void Add(GeometryObject geometryObject) => _Objects.Add(geometryObject);

        /// <summary>
        /// The box of every point it holds: curve and edge ends, mesh vertices, nested instances.
        /// </summary>
        public BoundingBoxXYZ GetBoundingBox()
        {
            var points = Points().ToList();
            if (points.Count == 0)
            {
                return null;
            }

            return new BoundingBoxXYZ
            {
                Min = new XYZ(points.Min(p => p.X), points.Min(p => p.Y), points.Min(p => p.Z)),
                Max = new XYZ(points.Max(p => p.X), points.Max(p => p.Y), points.Max(p => p.Z))
            };
        }

        internal IEnumerable<XYZ> Points()
        {
            foreach (var geometryObject in _Objects)
            {
                switch (geometryObject)
                {
                    case Curve curve:
                        foreach (var point in curve.Tessellate()) yield return point;
                        break;
                    case Solid solid:
                        foreach (Edge edge in solid.Edges)
                            foreach (var point in edge.Tessellate()) yield return point;
                        foreach (Face face in solid.Faces)
                            foreach (EdgeArray loop in face.EdgeLoops)
                                foreach (Edge edge in loop)
                                    foreach (var point in edge.Tessellate()) yield return point;
                        break;
                    case Mesh mesh:
                        foreach (var point in mesh.Vertices) yield return point;
                        break;
                    case GeometryInstance instance:
                        foreach (var point in instance.GetInstanceGeometry().Points()) yield return point;
                        break;
                }
            }
        }

        public IEnumerator<GeometryObject> GetEnumerator() => _Objects.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>
    /// An instance keeps its geometry as placed in the model, with the transform that placed it.
    /// </summary>
    public class GeometryInstance : GeometryObject
    {
        public GeometryInstance(GeometryElement instanceGeometry, Transform transform = null)
        {
            InstanceGeometry = instanceGeometry;
            Transform = transform ?? Transform.Identity;
        }

        private GeometryElement InstanceGeometry { get; }

        public Transform Transform { get; }

        public GeometryElement GetInstanceGeometry() => InstanceGeometry;

        /// <summary>
        /// Gives the same placed geometry as GetInstanceGeometry here; in Revit symbol geometry is
        /// in the family's own coordinates and Transform places it.
        /// </summary>
        public GeometryElement GetSymbolGeometry() => InstanceGeometry;
    }

    public static class GeometryCreationUtilities
    {
        /// <summary>
        /// Solid modelling is Revit's kernel: the stand-in gives back an empty solid.
        /// </summary>
        public static Solid CreateExtrusionGeometry(IList<CurveLoop> profileLoops, XYZ extrusionDir, double extrusionDist) => new Solid();

        /// <summary>
        /// Also always an empty solid here, with the profiles and options ignored; Revit builds the
        /// lofted solid.
        /// </summary>
        public static Solid CreateLoftGeometry(IList<CurveLoop> profileLoops, SolidOptions solidOptions) => new Solid();
    }

    public class ForgeTypeId : IEquatable<ForgeTypeId>
    {
        public ForgeTypeId(string typeId)
        {
            TypeId = typeId;
        }

        public string TypeId { get; }

        public bool Equals(ForgeTypeId other) => other is not null && TypeId == other.TypeId;

        public override bool Equals(object obj) => Equals(obj as ForgeTypeId);

        public override int GetHashCode() => TypeId?.GetHashCode() ?? 0;

        public static bool operator ==(ForgeTypeId left, ForgeTypeId right) => left is null ? right is null : left.Equals(right);

        public static bool operator !=(ForgeTypeId left, ForgeTypeId right) => !(left == right);

        public override string ToString() => TypeId;
    }

    public static class UnitTypeId
    {
        public static ForgeTypeId Celsius { get; } = new ForgeTypeId("autodesk.unit.unit:celsius");
        public static ForgeTypeId Centimeters { get; } = new ForgeTypeId("autodesk.unit.unit:centimeters");
        public static ForgeTypeId CubicMeters { get; } = new ForgeTypeId("autodesk.unit.unit:cubicMeters");
        public static ForgeTypeId CubicMetersPerHour { get; } = new ForgeTypeId("autodesk.unit.unit:cubicMetersPerHour");
        public static ForgeTypeId DegreesMinutes { get; } = new ForgeTypeId("autodesk.unit.unit:degreesMinutes");
        public static ForgeTypeId General { get; } = new ForgeTypeId("autodesk.unit.unit:general");
        public static ForgeTypeId Kilograms { get; } = new ForgeTypeId("autodesk.unit.unit:kilograms");
        public static ForgeTypeId LitersPerSecondSquareMeter { get; } = new ForgeTypeId("autodesk.unit.unit:litersPerSecondSquareMeter");
        public static ForgeTypeId Meters { get; } = new ForgeTypeId("autodesk.unit.unit:meters");
        public static ForgeTypeId MetersPerSecond { get; } = new ForgeTypeId("autodesk.unit.unit:metersPerSecond");
        public static ForgeTypeId Millimeters { get; } = new ForgeTypeId("autodesk.unit.unit:millimeters");
        public static ForgeTypeId Pascals { get; } = new ForgeTypeId("autodesk.unit.unit:pascals");
        public static ForgeTypeId PascalsPerMeter { get; } = new ForgeTypeId("autodesk.unit.unit:pascalsPerMeter");
        public static ForgeTypeId SquareMeters { get; } = new ForgeTypeId("autodesk.unit.unit:squareMeters");
        public static ForgeTypeId SquareMillimeters { get; } = new ForgeTypeId("autodesk.unit.unit:squareMillimeters");
        public static ForgeTypeId Volts { get; } = new ForgeTypeId("autodesk.unit.unit:volts");
        public static ForgeTypeId Watts { get; } = new ForgeTypeId("autodesk.unit.unit:watts");
        public static ForgeTypeId WattsPerSquareMeter { get; } = new ForgeTypeId("autodesk.unit.unit:wattsPerSquareMeter");
    }

    /// <summary>
    /// Revit keeps lengths in feet, areas in square feet, volumes in cubic feet, angles in radians
    /// and temperatures in kelvin; the other units here are SI and stored as they are.
    /// </summary>
    public static class UnitUtils
    {
        private const double Foot = 0.3048;

        private static readonly Dictionary<ForgeTypeId, (double Scale, double Offset)> _Units = new Dictionary<ForgeTypeId, (double, double)>
        {
            { UnitTypeId.Meters, (Foot, 0) },
            { UnitTypeId.Centimeters, (Foot * 100, 0) },
            { UnitTypeId.Millimeters, (Foot * 1000, 0) },
            { UnitTypeId.SquareMeters, (Foot * Foot, 0) },
            { UnitTypeId.SquareMillimeters, (Foot * Foot * 1e6, 0) },
            { UnitTypeId.CubicMeters, (Foot * Foot * Foot, 0) },
            { UnitTypeId.CubicMetersPerHour, (Foot * Foot * Foot * 3600, 0) },
            { UnitTypeId.LitersPerSecondSquareMeter, (Foot * Foot * Foot * 1000 / (Foot * Foot), 0) },
            { UnitTypeId.MetersPerSecond, (Foot, 0) },
            { UnitTypeId.DegreesMinutes, (180 / Math.PI, 0) },
            { UnitTypeId.Celsius, (1, -273.15) },
            { UnitTypeId.General, (1, 0) }
        };

        private static (double Scale, double Offset) Unit(ForgeTypeId unitTypeId) =>
            _Units.TryGetValue(unitTypeId, out var unit) ? unit : (1, 0);

        public static double ConvertFromInternalUnits(double value, ForgeTypeId unitTypeId)
        {
            var unit = Unit(unitTypeId);
            return value * unit.Scale + unit.Offset;
        }

        public static double ConvertToInternalUnits(double value, ForgeTypeId unitTypeId)
        {
            var unit = Unit(unitTypeId);
            return (value - unit.Offset) / unit.Scale;
        }

        public static double Convert(double value, ForgeTypeId currentUnitTypeId, ForgeTypeId desiredUnitTypeId) =>
            ConvertFromInternalUnits(ConvertToInternalUnits(value, currentUnitTypeId), desiredUnitTypeId);
    }
}
