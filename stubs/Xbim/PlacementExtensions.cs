// Small replacement of the Xbim IFC reader (Xbim.Essentials, not served here). This file: the
// matrices of placements, in the model's length unit.
using System;
using Xbim.Common.Geometry;
using Xbim.Ifc2x3.GeometricConstraintResource;
using Xbim.Ifc2x3.GeometryResource;
using Xbim.Ifc4.Interfaces;

namespace Xbim.Ifc.Extensions
{
    public static class IfcPlacementExtensions
    {
        /// <summary>
        /// The global matrix of a local placement: its relative placement, then the placement it is
        /// relative to, and so on up the chain. Other placements (grid placements) give the identity.
        /// </summary>
        public static XbimMatrix3D ToMatrix3D(this IIfcObjectPlacement placement)
        {
            var local = placement as IfcLocalPlacement;
            if (local == null) return XbimMatrix3D.Identity;

            XbimMatrix3D relative = local.RelativePlacement is IIfcAxis2Placement2D placement2D
                ? placement2D.ToMatrix3D()
                : (local.RelativePlacement as IIfcAxis2Placement3D)?.ToMatrix3D() ?? XbimMatrix3D.Identity;
            return local.PlacementRelTo == null ? relative : relative * local.PlacementRelTo.ToMatrix3D();
        }

        /// <summary>
        /// Z is Axis (or the global Z), X is RefDirection (or the global X) made square to Z, Y is
        /// Z × X, and the origin is Location.
        /// </summary>
        public static XbimMatrix3D ToMatrix3D(this IIfcAxis2Placement3D placement)
        {
            var axisPlacement = placement as IfcAxis2Placement3D;
            if (axisPlacement == null) return XbimMatrix3D.Identity;

            var z = Normalize(Of(axisPlacement.Axis) ?? (0, 0, 1));
            var x = SquareTo(Of(axisPlacement.RefDirection) ?? (1, 0, 0), z);
            if (Length(x) < 1e-9) x = SquareTo((0, 0, 1), z);
            x = Normalize(x);
            var y = (X: z.Y * x.Z - z.Z * x.Y, Y: z.Z * x.X - z.X * x.Z, Z: z.X * x.Y - z.Y * x.X);
            var origin = Of(axisPlacement.Location) ?? (0, 0, 0);
            return XbimMatrix3D.FromRows(x.X, x.Y, x.Z, y.X, y.Y, y.Z, z.X, z.Y, z.Z, origin.X, origin.Y, origin.Z);
        }

        /// <summary>X is RefDirection (or the global X), Y is X turned a quarter left.</summary>
        public static XbimMatrix3D ToMatrix3D(this IIfcAxis2Placement2D placement)
        {
            var axisPlacement = placement as IfcAxis2Placement2D;
            if (axisPlacement == null) return XbimMatrix3D.Identity;

            var direction = Of(axisPlacement.RefDirection) ?? (1, 0, 0);
            var x = Normalize((direction.X, direction.Y, 0));
            var origin = Of(axisPlacement.Location) ?? (0, 0, 0);
            return XbimMatrix3D.FromRows(x.X, x.Y, 0, -x.Y, x.X, 0, 0, 0, 1, origin.X, origin.Y, 0);
        }

        private static (double X, double Y, double Z)? Of(IIfcCartesianPoint point)
        {
            return point == null ? null : (point.X, point.Y, point.Z);
        }

        private static (double X, double Y, double Z)? Of(IIfcDirection direction)
        {
            return direction == null ? null : (direction.X, direction.Y, direction.Z);
        }

        private static (double X, double Y, double Z) SquareTo((double X, double Y, double Z) v, (double X, double Y, double Z) z)
        {
            double dot = v.X * z.X + v.Y * z.Y + v.Z * z.Z;
            return (v.X - dot * z.X, v.Y - dot * z.Y, v.Z - dot * z.Z);
        }

        private static double Length((double X, double Y, double Z) v)
        {
            return Math.Sqrt(v.X * v.X + v.Y * v.Y + v.Z * v.Z);
        }

        private static (double X, double Y, double Z) Normalize((double X, double Y, double Z) v)
        {
            double length = Length(v);
            return length < 1e-12 ? v : (v.X / length, v.Y / length, v.Z / length);
        }
    }
}
