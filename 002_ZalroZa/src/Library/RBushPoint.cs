/*
 * Holds point data for spatial queries. RBushPoint lets a Vector be stored in an RBush tree as a
 * zero-size envelope, optionally tagged with a border element, and PointToSegmentProjectionResult
 * records a point against its projection.
 */
using RBush;
using ZalroZa.Building.Architecture;

namespace ZalroZa.Library;

internal class PointToSegmentProjectionResult
{
    public Vector ProjectedPoint;
    public Vector ResultingPoint;
    public double Distance;
    public double DistanceFromOriginalToProjectedPoint;

    /// <summary>
    /// ProjectedPoint is assigned the original point. ResultingPoint takes the projection's X and Y
    /// with the original Z, and Distance is measured between those two points.
    /// </summary>
    public PointToSegmentProjectionResult(Vector originalPoint, Vector projectedPoint, double distanceFromStartToProjectedPoint)
    {
        DistanceFromOriginalToProjectedPoint = distanceFromStartToProjectedPoint;
        ProjectedPoint = originalPoint;
        ResultingPoint = new Vector(projectedPoint.X, projectedPoint.Y, originalPoint.Z);
        Distance = ProjectedPoint.DistanceTo(ResultingPoint);
    }
}

internal class RBushPoint : Vector, ISpatialData
{
    public readonly CloudRoomBorderElement BorderElement;
    private readonly RBush.Envelope _Envelope;

    public ref readonly RBush.Envelope Envelope => ref _Envelope;

    public RBushPoint(Vector v) : base(v)
    {
        // The envelope has equal min and max corners and covers only X and Y, so the index ignores
        // Z.
        _Envelope = new RBush.Envelope(v.X, v.Y, v.X, v.Y);
    }


    public RBushPoint(Vector v, CloudRoomBorderElement borderElement) : base(v)
    {
        _Envelope = new RBush.Envelope(v.X, v.Y, v.X, v.Y);
        BorderElement = borderElement;
    }
}
