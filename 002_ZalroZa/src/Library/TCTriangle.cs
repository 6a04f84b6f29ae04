/*
 * Holds a triangle's three points, centroid, material id, unit normal and area. Normal and area
 * are derived from the cross product of two sides taken from the first vertex.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;
using ZalroZa.Settings;
using ZalroZa.Utils;

namespace ZalroZa.Library
{
    class TCTriangle
    {
        public readonly double Area;
        public readonly List<XYZ> Points = new List<XYZ>();
        public readonly XYZ Normal = XYZ.Zero;
        public readonly ElementId MaterialElementId;
        public readonly XYZ Center;

        public TCTriangle(XYZ pt0, XYZ pt1, XYZ pt2, ElementId materialElementId)
        {
            Center = (pt0 + pt1 + pt2) / 3;
            MaterialElementId = materialElementId;
            Points.Add(pt0);
            Points.Add(pt1);
            Points.Add(pt2);
            XYZ side1 = pt1 - pt0;
            XYZ side2 = pt2 - pt0;
            XYZ cross = side1.CrossProduct(side2);
            double len = cross.GetLength();
            // && binds tighter than ||, so a triangle counts as degenerate when the cross length
            // is under 1e-9 or when all three sides are under REVIT_EPS. It then keeps Normal at
            // XYZ.Zero and Area at 0. For example, sides (1,0,0) and (0,1,0) give a cross of
            // (0,0,1) with length 1, so Normal is (0,0,1) and Area is 0.5.
            if (len < 1e-9 ||
                Points[0].DistanceTo(Points[1]) < Constants.REVIT_EPS && Points[1].DistanceTo(Points[2]) < Constants.REVIT_EPS &&
                Points[2].DistanceTo(Points[0]) < Constants.REVIT_EPS)
            {
                return;
            }
            Normal = cross / len;
            Area = 0.5 * len;
        }
    }
}
