// Stand-in for the classic Clipper 6 library (ClipperLib), which is not served here; the real
// clipping is handed on to Clipper2 (Clipper64, PolyTree64, Clipper.Area, Clipper.PointInPolygon).
// This file: boolean operations on integer polygons, polygon area and orientation, point-in-polygon
// and the contours of a result tree.
using System;
using System.Collections.Generic;
using C2 = Clipper2Lib;

namespace ClipperLib
{
    public class Clipper
    {
        // Clipper 6 InitOptions bits.
        private const int ioReverseSolution = 1;
        private const int ioStrictlySimple = 2;
        private const int ioPreserveCollinear = 4;

        private readonly C2.Paths64 _subjects = new C2.Paths64();
        private readonly C2.Paths64 _clips = new C2.Paths64();
        private readonly bool _reverseSolution;
        private readonly bool _preserveCollinear;

        public Clipper() : this(0)
        {
        }

        public Clipper(int initOptions)
        {
            _reverseSolution = (initOptions & ioReverseSolution) != 0;
            StrictlySimple = (initOptions & ioStrictlySimple) != 0;
            _preserveCollinear = (initOptions & ioPreserveCollinear) != 0;
        }

        /// <summary>
        /// Kept for the Clipper 6 API; the value changes nothing here. Clipper2 has no such switch:
        /// its results do not self-intersect, and contours that only touch at a vertex already
        /// come out as separate contours, which is what Clipper 6 needed this flag for.
        /// </summary>
        public bool StrictlySimple { get; set; }

        /// <summary>
        /// Copies the path in, so later changes to the list do not reach the clipper. Returns false
        /// (and adds nothing) for a path with fewer than three distinct vertices. Only closed paths
        /// are supported: the project adds no open ones.
        /// </summary>
        public bool AddPath(List<IntPoint> path, PolyType polyType, bool closed)
        {
            if (!closed)
                throw new NotSupportedException("This Clipper stand-in only clips closed paths.");
            if (!HasThreeDistinctVertices(path))
                return false;

            C2.Path64 converted = ToPath64(path);
            if (polyType == PolyType.ptSubject)
                _subjects.Add(converted);
            else
                _clips.Add(converted);
            return true;
        }

        /// <summary>True when at least one of the paths was added.</summary>
        public bool AddPaths(List<List<IntPoint>> paths, PolyType polyType, bool closed)
        {
            bool result = false;
            foreach (List<IntPoint> path in paths)
            {
                if (AddPath(path, polyType, closed))
                    result = true;
            }
            return result;
        }

        public void Clear()
        {
            _subjects.Clear();
            _clips.Clear();
        }

        /// <summary>Even-odd fill for subject and clip, the Clipper 6 default.</summary>
        public bool Execute(ClipType clipType, List<List<IntPoint>> solution)
        {
            solution.Clear();
            var result = new C2.Paths64();
            bool succeeded = CreateClipper().Execute(ToClipType(clipType), C2.FillRule.EvenOdd, result);
            solution.AddRange(ToIntPaths(result));
            return succeeded;
        }

        /// <summary>Even-odd fill for subject and clip, the Clipper 6 default.</summary>
        public bool Execute(ClipType clipType, PolyTree polytree)
        {
            return Execute(clipType, polytree, PolyFillType.pftEvenOdd, PolyFillType.pftEvenOdd);
        }

        /// <summary>
        /// Empties the tree and fills it with the result: outer contours as its children, holes as
        /// children of their outer contour, islands in holes below those. Clipper2 applies one fill
        /// rule to subject and clip alike, so the two fill types must be equal.
        /// </summary>
        public bool Execute(ClipType clipType, PolyTree polytree, PolyFillType subjFillType, PolyFillType clipFillType)
        {
            if (subjFillType != clipFillType)
                throw new NotSupportedException("Clipper2 takes a single fill rule: subject and clip fill types must be equal.");

            var result = new C2.PolyTree64();
            bool succeeded = CreateClipper().Execute(ToClipType(clipType), ToFillRule(subjFillType), result);
            polytree.Childs.Clear();
            AppendChildren(polytree, result);
            return succeeded;
        }

        /// <summary>
        /// Signed area, positive when the path runs counter-clockwise with Y pointing up (Clipper
        /// 6's positive orientation: outer contours of a result are positive, holes negative).
        /// </summary>
        public static double Area(List<IntPoint> poly)
        {
            return C2.Clipper.Area(ToPath64(poly));
        }

        /// <summary>True for a path of positive (or zero) area, as Clipper 6 gives it.</summary>
        public static bool Orientation(List<IntPoint> poly)
        {
            return Area(poly) >= 0;
        }

        /// <summary>Clipper 6 result: 0 outside, +1 inside, -1 on the boundary.</summary>
        public static int PointInPolygon(IntPoint pt, List<IntPoint> path)
        {
            switch (C2.Clipper.PointInPolygon(new C2.Point64(pt.X, pt.Y), ToPath64(path)))
            {
                case C2.PointInPolygonResult.IsInside:
                    return 1;
                case C2.PointInPolygonResult.IsOn:
                    return -1;
                default:
                    return 0;
            }
        }

        /// <summary>Every non-empty contour of the tree, parents before their children.</summary>
        public static List<List<IntPoint>> PolyTreeToPaths(PolyTree polytree)
        {
            var result = new List<List<IntPoint>>();
            AddContours(polytree, result);
            return result;
        }

        private static void AddContours(PolyNode node, List<List<IntPoint>> paths)
        {
            if (node.Contour.Count > 0)
                paths.Add(node.Contour);
            foreach (PolyNode child in node.Childs)
                AddContours(child, paths);
        }

        private C2.Clipper64 CreateClipper()
        {
            // A fresh Clipper64 for every Execute: the paths stay here, so further AddPath and
            // Execute calls on the same object work as in Clipper 6.
            var clipper = new C2.Clipper64
            {
                ReverseSolution = _reverseSolution,
                PreserveCollinear = _preserveCollinear
            };
            clipper.AddSubject(_subjects);
            clipper.AddClip(_clips);
            return clipper;
        }

        private static void AppendChildren(PolyNode target, C2.PolyPath64 source)
        {
            for (int i = 0; i < source.Count; i++)
            {
                C2.PolyPath64 child = source.Child(i);
                var node = new PolyNode { Parent = target };
                node.Contour.AddRange(ToIntPath(child.Polygon));
                target.Childs.Add(node);
                AppendChildren(node, child);
            }
        }

        private static bool HasThreeDistinctVertices(List<IntPoint> path)
        {
            if (path == null)
                return false;
            var distinct = new HashSet<IntPoint>(path);
            return distinct.Count >= 3;
        }

        internal static C2.Path64 ToPath64(List<IntPoint> path)
        {
            var result = new C2.Path64(path.Count);
            foreach (IntPoint point in path)
                result.Add(new C2.Point64(point.X, point.Y));
            return result;
        }

        internal static List<IntPoint> ToIntPath(C2.Path64 path)
        {
            var result = new List<IntPoint>(path.Count);
            foreach (C2.Point64 point in path)
                result.Add(new IntPoint(point.X, point.Y));
            return result;
        }

        internal static List<List<IntPoint>> ToIntPaths(C2.Paths64 paths)
        {
            var result = new List<List<IntPoint>>(paths.Count);
            foreach (C2.Path64 path in paths)
                result.Add(ToIntPath(path));
            return result;
        }

        private static C2.ClipType ToClipType(ClipType clipType)
        {
            switch (clipType)
            {
                case ClipType.ctIntersection: return C2.ClipType.Intersection;
                case ClipType.ctUnion: return C2.ClipType.Union;
                case ClipType.ctDifference: return C2.ClipType.Difference;
                case ClipType.ctXor: return C2.ClipType.Xor;
                default: throw new ArgumentOutOfRangeException(nameof(clipType));
            }
        }

        private static C2.FillRule ToFillRule(PolyFillType fillType)
        {
            switch (fillType)
            {
                case PolyFillType.pftEvenOdd: return C2.FillRule.EvenOdd;
                case PolyFillType.pftNonZero: return C2.FillRule.NonZero;
                case PolyFillType.pftPositive: return C2.FillRule.Positive;
                case PolyFillType.pftNegative: return C2.FillRule.Negative;
                default: throw new ArgumentOutOfRangeException(nameof(fillType));
            }
        }
    }
}
