/*
 * Models one end of a boundary of type T: fixed coordinates, the owning boundary, and a changeable
 * link to the end point it joins. The static helpers pick, among candidate ends, the pair with the
 * smallest distance and link them both ways, either between two boundaries or from a new end point
 * to the ends of two existing boundaries. ToJsonObject writes both this point and its linked
 * neighbour, so linking has to happen before serializing.
 */
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Linq;
using ZalroZa.Library;
using ZalroZa.Settings;

namespace ZalroZa.Building.Architecture
{
    class BoundaryEndPoint<T>
    {
        public readonly T ParentBoundary;
        public readonly Vector Coordinates;
        /// <summary>
        /// Null until a LinkNeighbours call sets it; linking sets both sides, but a later link to
        /// the same point replaces only that point's side.
        /// </summary>
        public BoundaryEndPoint<T> NeighbourEndPoint;

        public BoundaryEndPoint(Vector coordinates, T parentBoundary)
        {
            this.ParentBoundary = parentBoundary;
            this.Coordinates = coordinates;
        }
        #region links neighbour boundayr end points based on closest end points

        //Two boundaries
        public static List<BoundaryEndPoint<T>> GetNeighbourClosestEnds(
            BoundaryEndPoint<T> endPoint_0_0, BoundaryEndPoint<T> endPoint_0_1, BoundaryEndPoint<T> endPoint_1_0, BoundaryEndPoint<T> endPoint_1_1)
        {
            // Tries the four cross pairs 0_0/1_0, 0_0/1_1, 0_1/1_0, 0_1/1_1 in that order; a later
            // pair replaces the current best when its distance is less than Constants.REVIT_EPS
            // above the current minimum, so near-ties go to the later pair. Example: if all four
            // distances are 2.0, the result is 0_1 and 1_1. The first boundary's end is always
            // first in the list.
            double minDistance = endPoint_0_0.Coordinates.DistanceTo(endPoint_1_0.Coordinates);
            var minDistancePoints = new List<BoundaryEndPoint<T>> { endPoint_0_0, endPoint_1_0 };

            if (minDistance > endPoint_0_0.Coordinates.DistanceTo(endPoint_1_1.Coordinates)
                || System.Math.Abs(endPoint_0_0.Coordinates.DistanceTo(endPoint_1_1.Coordinates)) - minDistance < Constants.REVIT_EPS)
            {
                minDistance = endPoint_0_0.Coordinates.DistanceTo(endPoint_1_1.Coordinates);
                minDistancePoints = new List<BoundaryEndPoint<T>> { endPoint_0_0, endPoint_1_1 };
            }

            if (minDistance > endPoint_0_1.Coordinates.DistanceTo(endPoint_1_0.Coordinates)
                || System.Math.Abs(endPoint_0_1.Coordinates.DistanceTo(endPoint_1_0.Coordinates)) - minDistance < Constants.REVIT_EPS)
            {
                minDistance = endPoint_0_1.Coordinates.DistanceTo(endPoint_1_0.Coordinates);
                minDistancePoints = new List<BoundaryEndPoint<T>> { endPoint_0_1, endPoint_1_0 };
            }
            if (minDistance > endPoint_0_1.Coordinates.DistanceTo(endPoint_1_1.Coordinates)
                || System.Math.Abs(endPoint_0_1.Coordinates.DistanceTo(endPoint_1_1.Coordinates)) - minDistance < Constants.REVIT_EPS)
            {
                // minDistance is not updated here because this is the last comparison.
                minDistancePoints = new List<BoundaryEndPoint<T>> { endPoint_0_1, endPoint_1_1 };
            }
            return minDistancePoints;
        }

        //One end point and two boundaries
        public static List<BoundaryEndPoint<T>> GetNeighbourClosestEnds(
            BoundaryEndPoint<T> endPoint_0,
            BoundaryEndPoint<T> endPoint_1_0, BoundaryEndPoint<T> endPoint_1_1,
            BoundaryEndPoint<T> endPoint_2_0, BoundaryEndPoint<T> endPoint_2_1)
        {
            // Same near-tie rule as the two-boundary overload, but endPoint_0 is compared with all
            // four ends of the other two boundaries in the order 1_0, 1_1, 2_0, 2_1, so the result
            // always starts with endPoint_0.
            double minDistance = endPoint_0.Coordinates.DistanceTo(endPoint_1_0.Coordinates);
            var minDistancePoints = new List<BoundaryEndPoint<T>> { endPoint_0, endPoint_1_0 };

            if (minDistance > endPoint_0.Coordinates.DistanceTo(endPoint_1_1.Coordinates)
                || System.Math.Abs(endPoint_0.Coordinates.DistanceTo(endPoint_1_1.Coordinates)) - minDistance < Constants.REVIT_EPS)
            {
                minDistance = endPoint_0.Coordinates.DistanceTo(endPoint_1_1.Coordinates);
                minDistancePoints = new List<BoundaryEndPoint<T>> { endPoint_0, endPoint_1_1 };
            }
            if (minDistance > endPoint_0.Coordinates.DistanceTo(endPoint_2_0.Coordinates)
                || System.Math.Abs(endPoint_0.Coordinates.DistanceTo(endPoint_2_0.Coordinates)) - minDistance < Constants.REVIT_EPS)
            {
                minDistance = endPoint_0.Coordinates.DistanceTo(endPoint_2_0.Coordinates);
                minDistancePoints = new List<BoundaryEndPoint<T>> { endPoint_0, endPoint_2_0 };
            }
            if (minDistance > endPoint_0.Coordinates.DistanceTo(endPoint_2_1.Coordinates)
                || System.Math.Abs(endPoint_0.Coordinates.DistanceTo(endPoint_2_1.Coordinates)) - minDistance < Constants.REVIT_EPS)
            {
                minDistancePoints = new List<BoundaryEndPoint<T>> { endPoint_0, endPoint_2_1 };
            }
            return minDistancePoints;
        }

        /// <summary>
        /// Sets both directions, overwriting any neighbour either point had before.
        /// </summary>
        static void LinkNeighbours(BoundaryEndPoint<T> firstPoint, BoundaryEndPoint<T> secondPoint)
        {
            firstPoint.NeighbourEndPoint = secondPoint;
            secondPoint.NeighbourEndPoint = firstPoint;
        }

        public static void LinkNeighbours(
            BoundaryEndPoint<T> endPoint_0_0,
            BoundaryEndPoint<T> endPoint_0_1,
            BoundaryEndPoint<T> endPoint_1_0,
            BoundaryEndPoint<T> endPoint_1_1)
        {
            // Only the single closest pair is linked; the other two ends keep whatever link they
            // had.
            var closesEndPoins = GetNeighbourClosestEnds(endPoint_0_0, endPoint_0_1, endPoint_1_0, endPoint_1_1);
            LinkNeighbours(closesEndPoins[0], closesEndPoins[1]);
        }

        public static void CreateNewLinksToOldNeighbours(List<BoundaryEndPoint<T>> newPoints_0, List<BoundaryEndPoint<T>> newPoints_1,
            List<BoundaryEndPoint<T>> firstNeighbourPoints, List<BoundaryEndPoint<T>> secondNeighbourPoints)
        {
            // newPoints_0 runs before newPoints_1; if points from both lists pick the same
            // existing end, that end stays linked to the newPoints_1 point.
            LinkNeighbours(newPoints_0, firstNeighbourPoints, secondNeighbourPoints);
            LinkNeighbours(newPoints_1, firstNeighbourPoints, secondNeighbourPoints);
        }

        /// <summary>
        /// Reads each neighbour list at indices 0 and 1 only, so both need at least two entries;
        /// already linked points are skipped, and candidates are only the existing ends, never
        /// other new points.
        /// </summary>
        static void LinkNeighbours(
            List<BoundaryEndPoint<T>> newPoints, List<BoundaryEndPoint<T>> firstNeighbourPoints, List<BoundaryEndPoint<T>> secondNeighbourPoints)
        {
            foreach (var newPoint in newPoints)
            {
                if (newPoint.NeighbourEndPoint == null)
                {
                    var closestPair = GetNeighbourClosestEnds(
                        newPoint, firstNeighbourPoints[0], firstNeighbourPoints[1], secondNeighbourPoints[0], secondNeighbourPoints[1]);

                    // First() is always newPoint because the one-point overload puts it first; the
                    // chosen existing end loses its previous link on its own side.
                    LinkNeighbours(closestPair.First(), closestPair.Last());
                }
            }
        }
        #endregion
        /// <summary>
        /// Expects NeighbourEndPoint to be set and both parent boundaries to be CloudBoundary
        /// instances, since Id is read from each through an as-cast.
        /// </summary>
        public JObject ToJsonObject()
        {
            return new JObject
            {
                {  "parentBoundaryId",           (ParentBoundary as CloudBoundary).Id       },
                {  "coordinates",                Coordinates.ToJsonObject()                 },
                {  "neighbourEndPointParentId",  (NeighbourEndPoint.ParentBoundary as CloudBoundary).Id  },
                {  "neighbourEndPointCoords",    NeighbourEndPoint.Coordinates.ToJsonObject() }
            };
        }
    }
}
