/*
 * Models a straight segment between two Vector endpoints, built from explicit points or from a
 * Revit curve's two ends, and answers geometric questions about it: angles, distances, point
 * projection, overlap with a parallel segment, XY-plane intersection and sampling. The offset
 * vector and unit direction are computed lazily and cached, so any code that moves an endpoint
 * must clear both caches, as SetSegmentFromPoints and UpdateSegment do. Most queries go through
 * Project(Vector): the distance methods, the segment-overlap split and the intersection check all
 * use its null result to mean "outside the segment span".
 */
using System;
using System.Collections.Generic;
using ZalroZa.Settings;

namespace ZalroZa.Library
{

    /// <summary>
    /// The constructors reject coincident endpoints, so Length is nonzero and Direction is defined
    /// for any instance they create.
    /// </summary>
    internal class CloudSegment
    {
        /// <summary>
        /// Both endpoints are protected, and the Vector and Direction caches below depend on them.
        /// </summary>
        protected Vector _StartPoint;
        protected Vector _EndPoint;

        /// <summary>
        /// Lazily filled cache of EndPoint minus StartPoint; null means it must be recomputed.
        /// </summary>
        private Vector _Vector;

        private Vector _Direction;

        public Vector StartPoint { get => _StartPoint; }

        public Vector EndPoint { get => _EndPoint; }

        public Vector CenterPoint { get => StartPoint.CenterPoint(EndPoint); }

        /// <summary>
        /// A new two-element list is built on every access, always ordered start then end; callers
        /// index it as [0] and [1].
        /// </summary>
        public List<Vector> Points { get => new List<Vector> { StartPoint, EndPoint }; }

        public Vector Vector
        {
            get
            {
                // The cached value is reused until a mutator resets the field to null.
                if (_Vector == null)
                {
                    _Vector = _EndPoint - _StartPoint;
                }
                return _Vector;
            }
        }

        public Vector Direction
        {
            get
            {
                if (_Direction == null)
                {
                    // Normalises by Length, which is recomputed from the endpoints on each access.
                    // Dividing by it is only safe while the endpoints differ.
                    _Direction = new Vector(Vector.X / Length, Vector.Y / Length, Vector.Z / Length);
                }
                return _Direction;
            }
        }

        public CloudSegment(Vector startPoint, Vector endPoint)
        {
            _StartPoint = startPoint;
            _EndPoint = endPoint;

            // The same zero-length guard appears in both constructors, because Direction divides
            // by Length.
            if (_StartPoint.IsAlmostEqualTo(_EndPoint))
            {
                throw new ArithmeticException("Distance between two ends must be non zero.");
            }
        }

        public CloudSegment(Autodesk.Revit.DB.Curve curve)
        {
            // Index 0 and index 1 are the curve's start and end, so the segment keeps the curve's
            // orientation.
            _StartPoint = new Vector(curve.GetEndPoint(0));
            _EndPoint = new Vector(curve.GetEndPoint(1));
            if (_StartPoint.IsAlmostEqualTo(_EndPoint))
            {
                throw new ArithmeticException("Distance between two ends must be non zero.");
            }
        }

        /// <summary>
        /// Determine whether this section is parallel to another section
        /// </summary>
        /// <param name="s">Another section</param>
        public bool IsParallelTo(CloudSegment s)
        {
            // Collinearity is decided by Vector.IsCollinearTo on the two offset vectors, so the
            // segments' positions do not matter.
            return Vector.IsCollinearTo(s.Vector);
        }

        public double AngleTo(CloudSegment s)
        {
            // The angle is rounded to two decimals before the checks below, so the comparisons
            // work with values such as 3.14 instead of π.
            double angle = Math.Round(Math.Abs(Vector.AngleTo(s.Vector)), 2);
            // Opposite directions count as parallel: any angle of at least 3.14 returns 0.
            if (Math.Round(Math.PI, 2) - angle < 1e-8)
            {
                return 0;
            }
            else if (angle > 2 * Math.PI - 1e-8)
            {
                angle = Math.Abs(2 * Math.Round(Math.PI, 2) - angle);
            }
            // Folds obtuse angles into [0, π/2], so the result ignores orientation. For example,
            // 2.00 becomes π − 2.00 ≈ 1.14.
            if (angle > Math.PI / 2 - 1e-8)
            {
                angle = Math.PI - angle;
            }
            return angle;
        }

        public double DistanceTo(Vector otherPoint)
        {
            double minDistance = 0;
            bool initialized = false;

            // Use the perpendicular projection when the point falls within the segment's span.
            // Otherwise, fall back to the nearest endpoint below.
            var projection = Project(otherPoint);
            if (projection != null)
            {
                return projection.Distance;
            }

            // Takes the smaller of the two endpoint distances, so the start point wins a tie.
            foreach (Vector tp in Points)
            {
                if (!initialized)
                {
                    minDistance = tp.DistanceTo(otherPoint);
                    initialized = true;
                }
                if (minDistance > tp.DistanceTo(otherPoint))
                {
                    minDistance = tp.DistanceTo(otherPoint);
                }
            }
            return minDistance;
        }

        public double DistanceTo(CloudSegment segment)
        {
            // Stays PositiveInfinity when no endpoint of either segment projects onto the other,
            // for example with two disjoint collinear segments.
            var minDistance = Double.PositiveInfinity;
            foreach (var point in Points)
            {
                var projection = segment.Project(point);

                if (projection != null)
                {
                    minDistance = minDistance < projection.Distance ? minDistance : projection.Distance;
                }
            }

            // Endpoints are tried in both directions, because a short segment can project onto a
            // long one while the reverse does not.
            foreach (var point in segment.Points)
            {
                var projection = Project(point);

                if (projection != null)
                {
                    minDistance = minDistance < projection.Distance ? minDistance : projection.Distance;
                }
            }
            return minDistance;
        }

        /// <summary>
        /// Ignores projection and only compares the two endpoint distances. A point beside the
        /// middle of a long segment therefore gets a large value here.
        /// </summary>
        public double DistanceByEndPointsTo(Vector otherPoint)
        {
            double minDistance = 0;
            bool initialized = false;

            foreach (Vector tp in Points)
            {
                if (!initialized)
                {
                    minDistance = tp.DistanceTo(otherPoint);
                    initialized = true;
                }
                if (minDistance > tp.DistanceTo(otherPoint))
                {
                    minDistance = tp.DistanceTo(otherPoint);
                }
            }
            return minDistance;
        }

        public PointToSegmentProjectionResult Project(Vector point)
        {
            // Signed offset of the point along the segment, measured from the start. For example,
            // start (0,0,0), end (10,0,0) and point (4,3,0) give 4.
            double headOffset = (point - _StartPoint).DotProduct(Direction);

            // The point lies before the start, beyond the Revit tolerance.
            if (headOffset < -Constants.REVIT_EPS)
            {
                return null;
            }

            // The point lies past the end, beyond the same tolerance. In-range offsets are not
            // clamped, so the projected point can overshoot an end by up to REVIT_EPS.
            if (Math.Abs(headOffset) > Length + Constants.REVIT_EPS)
            {
                return null;
            }
            // The projected foot is start + offset × Direction; for the example above that is
            // (4,0,0).
            return new PointToSegmentProjectionResult(point, _StartPoint + headOffset * Direction, headOffset);
        }

        public SegmentToSegmentProjectionResult Project(CloudSegment segment, double maxAngle = 1e-8)
        {
            // The angle comes from AngleTo, which already treats opposite directions as parallel,
            // so only a real tilt above maxAngle throws here.
            if (AngleTo(segment) > maxAngle)
            {
                throw new Exception("In order to project segment onto another segment they must be parrallel. Current angle: " + AngleTo(segment));
            }

            // Flips an opposite-pointing segment so both run the same way. The C/D and A/B pairs
            // below can then be treated as start/end in matching order.
            if (Direction.DotProduct(segment.Direction) < 0)
            {
                segment = segment.GetFlippedSegment();
            }

            //distance from the  first point of the other segment to this segment
            var projectionC = Project(segment.Points[0]);
            //distance from the  second point of the other segment to this segment
            var projectionD = Project(segment.Points[1]);
            //distance from the  first point of this segment to the other segment
            var projectionA = segment.Project(Points[0]);
            //distance from the  second point of this segment to the other segment
            var projectionB = segment.Project(Points[1]);

            // the resulting projected overlapping segment
            var result = new SegmentToSegmentProjectionResult();

            // The stored segment is the possibly flipped copy, not the argument as it was passed
            // in.
            result.ProjectedSegment = segment;

            try
            {
                // means that segments don't overlap
                if (projectionC == null && projectionD == null && projectionA == null && projectionB == null)
                {
                    return null;
                }
                else if (projectionA != null && projectionB != null)
                {
                    // This segment lies wholly within the other, so the overlap is this whole
                    // segment and nothing is left over. This case is checked first, so it wins
                    // when the two segments coincide.
                    result.Distance = Math.Min(projectionA.Distance, projectionB.Distance);
                    result.ResultingSegment = new CloudSegment(Points[0], Points[1]);
                }
                else if (projectionC != null && projectionD != null)
                {
                    // The other segment lies within this one. The overlap runs between its
                    // projected ends, and the uncovered pieces of this segment on each side become
                    // SegmentsLeft.
                    result.Distance = Math.Min(projectionC.Distance, projectionD.Distance);
                    result.ResultingSegment = new CloudSegment(projectionC.ResultingPoint, projectionD.ResultingPoint);
                    // A zero-length remainder is skipped, because the CloudSegment constructor
                    // would throw for it.
                    if (!Points[0].IsAlmostEqualTo(projectionC.ResultingPoint))
                        result.SegmentsLeft.Add(new CloudSegment(this.Points[0], projectionC.ResultingPoint));
                    if (!projectionD.ResultingPoint.IsAlmostEqualTo(Points[1]))
                        result.SegmentsLeft.Add(new CloudSegment(projectionD.ResultingPoint, Points[1]));
                }
                else if (projectionC == null && projectionD != null && projectionA != null && projectionB == null)
                {
                    // The other segment covers this one's start side. If its projected end lands
                    // on this start point, the segments only touch, and that is not treated as an
                    // overlap.
                    if (Points[0].IsAlmostEqualTo(projectionD.ResultingPoint))
                    {
                        return null;
                    }
                    result.Distance = Math.Min(projectionD.Distance, projectionA.Distance);
                    result.ResultingSegment = new CloudSegment(Points[0], projectionD.ResultingPoint);
                    result.SegmentsLeft.Add(new CloudSegment(projectionD.ResultingPoint, Points[1]));
                    return result;
                }
                else if (projectionD == null && projectionC != null && projectionA == null && projectionB != null)
                {
                    // Mirror case: the other segment covers this one's end side. Touching at this
                    // end point gives null.
                    if (projectionC.ResultingPoint.IsAlmostEqualTo(Points[1]))
                    {
                        return null;
                    }
                    result.Distance = Math.Min(projectionC.Distance, projectionB.Distance);
                    result.ResultingSegment = new CloudSegment(projectionC.ResultingPoint, Points[1]);
                    result.SegmentsLeft.Add(new CloudSegment(Points[0], projectionC.ResultingPoint));
                }
                else
                {
                    return null;
                }
            }
            catch (Exception)
            {
                // Constructor failures land here, for example when projectionC and projectionD
                // fall on the same point. They turn into "no overlap" instead of propagating.
                return null;
            }
            return result;
        }

        /// <summary>
        /// Determine the length of the segment
        /// </summary>
        public double Length
        {
            get
            {
                // Not cached, so it always reflects the current endpoints.
                return _StartPoint.DistanceTo(_EndPoint);
            }
        }

        public CloudSegment GetFlippedSegment()
        {
            // Goes through the checked constructor, so the result is a new instance and this one
            // is left unchanged.
            return new CloudSegment(_EndPoint, _StartPoint);
        }

        /// <summary>
        /// Find the intersection point
        /// </summary>
        /// <param name="anotherSegment">Another section</param>
        /// <returns>The intersection point</returns>
        public Vector Intersect(CloudSegment anotherSegment)
        {
            return GetIntersectedPoint(anotherSegment);
        }

        private Vector GetIntersectedPoint(CloudSegment anotherSegment)
        {

            // Coefficients for the line equation: Ax + By = C
            double A1 = EndPoint.Y - StartPoint.Y;
            // The lines are solved in the XY plane only, and Z is ignored. For example,
            // (0,0)-(2,2) and (0,2)-(2,0) give A1=2, B1=−2, C1=0, A2=−2, B2=−2, C2=−4, D=−8, x=1,
            // y=1.
            double B1 = StartPoint.X - EndPoint.X;
            double C1 = A1 * StartPoint.X + B1 * StartPoint.Y;

            double A2 = anotherSegment.EndPoint.Y - anotherSegment.StartPoint.Y;
            double B2 = anotherSegment.StartPoint.X - anotherSegment.EndPoint.X;
            double C2 = A2 * anotherSegment.StartPoint.X + B2 * anotherSegment.StartPoint.Y;

            // Determinant
            double D = A1 * B2 - A2 * B1;

            // Если определитель равен нулю, линии параллельны или совпадают
            if (Math.Abs(D) < 1e-8)
            {
                // No intersection, or infinite intersections if segments are colinear.
                return null;
            }

            // Находим координаты точки пересечения
            double x = (B2 * C1 - B1 * C2) / D;
            double y = (A1 * C2 - A2 * C1) / D;

            //no intersection if result point not lay on the segments
            Vector result_point = new Vector(x, y, StartPoint.Z);
            // The infinite-line solution is accepted only if it projects onto both segments with a
            // Distance of at most 1e-8. The result takes this segment's start Z.
            var proj_1 = this.Project(result_point);
            if (proj_1 == null || proj_1.Distance > 1e-8)
            {
                return null;
            }
            var proj_2 = anotherSegment.Project(result_point);
            if (proj_2 == null || proj_2.Distance > 1e-8)
            {
                return null;
            }

            return result_point;
        }

        public List<Vector> GetSegmentPoints(double distance)
        {
            List<Vector> points = new List<Vector>() {StartPoint };

            // Samples at whole multiples of distance strictly below Length, then appends the exact
            // end point. For example, Length 10 and step 3 give offsets 0, 3, 6, 9 and 10.
            for (double i = distance; i < Length; i += distance)
            {
                points.Add(StartPoint + Direction * i);
            }

            points.Add(EndPoint);
            return points;
        }

        public Vector GetClosestPoint(Vector point)
        {
            double minDistance = 0d;
            bool initialized = false;
            Vector closestPoint = null;

            // Nearest endpoint only, with no projection involved. A tie keeps StartPoint, because
            // only a strictly smaller distance replaces it.
            foreach (Vector tp in Points)
            {
                if (!initialized)
                {
                    minDistance = tp.DistanceTo(point);
                    closestPoint = tp;
                    initialized = true;
                }
                if (minDistance > tp.DistanceTo(point))
                {
                    minDistance = tp.DistanceTo(point);
                    closestPoint = tp;
                }
            }

            return closestPoint;
        }
        public void SetSegmentFromPoints(Vector startPoint, Vector endPoint)
        {
            // No zero-length check is made here. The caches are cleared so that Vector and
            // Direction are rebuilt from the new points.
            _StartPoint = startPoint;
            _EndPoint = endPoint;
            _Vector = null;
            _Direction = null;
        }

        public void UpdateSegment(Vector anotherPoint, Vector newPoint)
        {
            // anotherPoint names the end that stays put. If it matches the start, the end moves to
            // newPoint; any other value moves the start instead.
            if (StartPoint.IsAlmostEqualTo(anotherPoint))
            {
                _EndPoint = newPoint;
            }
            else
            {
                _StartPoint = newPoint;
            }
            _Vector = null;
            _Direction = null;
        }

        public Newtonsoft.Json.Linq.JObject ToJsonObject()
        {
            // Serialises only the two endpoints, under the keys "startPoint" and "endPoint"; the
            // cached vectors are not stored.
            return new Newtonsoft.Json.Linq.JObject(new Newtonsoft.Json.Linq.JProperty("startPoint", StartPoint.ToJsonObject()),
                new Newtonsoft.Json.Linq.JProperty("endPoint", EndPoint.ToJsonObject()));
        }

    }
}
