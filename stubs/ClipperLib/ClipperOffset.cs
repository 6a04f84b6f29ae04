// Stand-in for the classic Clipper 6 library (ClipperLib), which is not served here; the real
// offsetting is handed on to Clipper2's ClipperOffset. This file: growing and shrinking paths.
using System;
using System.Collections.Generic;
using System.Linq;
using C2 = Clipper2Lib;

namespace ClipperLib
{
    public class ClipperOffset
    {
        private readonly double _miterLimit;
        private readonly double _arcTolerance;
        private readonly List<(C2.Path64 Path, C2.JoinType JoinType, C2.EndType EndType)> _paths =
            new List<(C2.Path64 Path, C2.JoinType JoinType, C2.EndType EndType)>();

        /// <summary>
        /// miterLimit: how far a mitred corner may reach, in multiples of delta. arcTolerance: the
        /// largest distance, in coordinate units, that the chords of a round join may stray from
        /// the true arc.
        /// </summary>
        public ClipperOffset(double miterLimit = 2.0, double arcTolerance = 0.25)
        {
            _miterLimit = miterLimit;
            _arcTolerance = arcTolerance;
        }

        /// <summary>The path is copied in; every added path is offset by the next Execute.</summary>
        public void AddPath(List<IntPoint> path, JoinType joinType, EndType endType)
        {
            _paths.Add((Clipper.ToPath64(path), ToJoinType(joinType), ToEndType(endType)));
        }

        /// <summary>
        /// Replaces the content of solution with the added paths offset by delta (positive grows
        /// closed polygons, negative shrinks them), outer contours counter-clockwise as in
        /// Clipper 6. The added paths stay for further calls.
        /// </summary>
        public void Execute(ref List<List<IntPoint>> solution, double delta)
        {
            if (solution == null)
                solution = new List<List<IntPoint>>();
            else
                solution.Clear();

            // Clipper 6 judged the winding of all closed paths together (the path with the lowest
            // vertex decides; the others are offset relative to it, so holes shrink as the outer
            // grows). Clipper2 does that per group of AddPaths, so paths of the same join and end
            // type go in as one group. Paths of different kinds are still judged apart.
            var offset = new C2.ClipperOffset(_miterLimit, _arcTolerance);
            foreach (var group in _paths.GroupBy(p => (p.JoinType, p.EndType)))
                offset.AddPaths(new C2.Paths64(group.Select(p => p.Path)), group.Key.JoinType, group.Key.EndType);

            var result = new C2.Paths64();
            offset.Execute(delta, result);
            // Clipper2 keeps the winding of clockwise input; Clipper 6 always returned outer
            // contours counter-clockwise (positive area) and holes clockwise. Outer contours
            // outweigh the holes inside them, so a negative total means the set is reversed.
            if (C2.Clipper.Area(result) < 0)
            {
                foreach (C2.Path64 path in result)
                    path.Reverse();
            }
            solution.AddRange(Clipper.ToIntPaths(result));
        }

        private static C2.JoinType ToJoinType(JoinType joinType)
        {
            switch (joinType)
            {
                case JoinType.jtSquare: return C2.JoinType.Square;
                case JoinType.jtRound: return C2.JoinType.Round;
                case JoinType.jtMiter: return C2.JoinType.Miter;
                default: throw new ArgumentOutOfRangeException(nameof(joinType));
            }
        }

        private static C2.EndType ToEndType(EndType endType)
        {
            switch (endType)
            {
                case EndType.etClosedPolygon: return C2.EndType.Polygon;
                case EndType.etClosedLine: return C2.EndType.Joined;
                case EndType.etOpenButt: return C2.EndType.Butt;
                case EndType.etOpenSquare: return C2.EndType.Square;
                case EndType.etOpenRound: return C2.EndType.Round;
                default: throw new ArgumentOutOfRangeException(nameof(endType));
            }
        }
    }
}
