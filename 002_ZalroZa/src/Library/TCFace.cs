/*
 * Wraps one face for export: either a Revit Face or, when that is null, a TCTriangle, both shown
 * through one set of properties. Area, edge loops, normal, center and material id come from the
 * Revit face when there is one, and from the triangle otherwise. Loops, normal and center are
 * computed on first read and then cached. ToJsonObject maps the loops, center and normal through a
 * given Transform and writes them as contours, location, axis and normal, along with the material
 * and a fixed "Plane" type. The constructor needs either face or triangleFace to be non-null,
 * because it reads the material id from whichever one is used.
 */
using Autodesk.Revit.DB;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using ZalroZa.Building.Architecture;
using ZalroZa.Settings;
using ZalroZa.Utils;

namespace ZalroZa.Library
{
    class TCFace
    {
        public readonly Solid Solid;
        public readonly Face RevitFace;
        public readonly TCTriangle TriangleFace;
        public readonly bool IsNotVoid;
        /// <summary>
        /// _CurveLoops, _Normal and _Center stay null until their properties are first read and
        /// then hold the computed values.
        /// </summary>
        List<List<Curve>> _CurveLoops;
        public readonly ElementId MaterialElementId;
        XYZ _Normal;
        XYZ _Center;
        public readonly int HostElementId;

        public double Area
        {
            get
            {
                if (RevitFace != null) { return RevitFace.Area; }
                // A degenerate triangle has an area of 0, because TCTriangle leaves Area unset in
                // that case.
                return TriangleFace.Area;
            }
        }

        public List<List<Curve>> CurveLoops
        {
            get
            {
                if (_CurveLoops == null)
                {
                    _CurveLoops = new List<List<Curve>>();
                    if (RevitFace != null)
                    {
                        // A Revit face gives one loop per EdgeArray, with each edge turned into a
                        // curve oriented along this face.
                        foreach (EdgeArray eArr in RevitFace.EdgeLoops)
                        {
                            List<Curve> curveLoop = new List<Curve>();
                            foreach (Edge edge in eArr)
                            {
                                curveLoop.Add(edge.AsCurveFollowingFace(RevitFace));
                            }
                            _CurveLoops.Add(curveLoop);
                        }
                    }
                    else
                    {
                        List<Curve> curveLoop = new List<Curve>();
                        // A triangle gets its three edges only when every side is longer than
                        // REVIT_EPS, since Line.CreateBound rejects lines that are too short.
                        // Otherwise one empty loop is stored.
                        if (TriangleFace.Points[0].DistanceTo(TriangleFace.Points[1]) > Constants.REVIT_EPS &&
                            TriangleFace.Points[1].DistanceTo(TriangleFace.Points[2]) > Constants.REVIT_EPS &&
                            TriangleFace.Points[2].DistanceTo(TriangleFace.Points[0]) > Constants.REVIT_EPS)
                        {
                            Line edge1 = Line.CreateBound(TriangleFace.Points[0], TriangleFace.Points[1]);
                            Line edge2 = Line.CreateBound(TriangleFace.Points[1], TriangleFace.Points[2]);
                            Line edge3 = Line.CreateBound(TriangleFace.Points[2], TriangleFace.Points[0]);

                            curveLoop.Add(edge1);
                            curveLoop.Add(edge2);
                            curveLoop.Add(edge3);
                        }
                        _CurveLoops.Add(curveLoop);
                    }
                }
                return _CurveLoops;
            }
        }

        public Surface GetSurface()
        {
            return Plane.CreateByNormalAndOrigin(XYZ.BasisZ, XYZ.Zero);
        }

        public CloudMaterial CloudMaterial { get; set; }

        public XYZ Normal
        {
            get
            {
                if (_Normal == null)
                {
                    // The normal is sampled at the middle of the face's UV bounding box. On a curved
                    // face that may differ from the normal at other points.
                    BoundingBoxUV bb = (RevitFace == null) ? null : RevitFace.GetBoundingBox();
                    // For a triangle, the stored unit normal is used, and a degenerate triangle
                    // gives the zero vector.
                    _Normal = (RevitFace == null) ? TriangleFace.Normal : RevitFace.ComputeNormal(new UV((bb.Min.U + bb.Max.U) / 2, (bb.Min.V + bb.Max.V) / 2));
                }
                return _Normal;
            }
        }

        public XYZ Center
        {
            get
            {
                if (_Center == null)
                {
                    // A triangle uses the average of its three vertices. A Revit face uses its
                    // surface centroid.
                    _Center = (RevitFace == null) ? TriangleFace.Center : RevitFace.ComputeSurfaceCentroid();
                }
                return _Center;
            }
        }

        public TCFace(Face face, Solid solid, int hostElementId, TCTriangle triangleFace = null)
        {
            RevitFace = face;
            // With no solid this is true. Otherwise it comes from comparing the solid's volume
            // with zero at a 1e-8 tolerance.
            IsNotVoid = solid != null ? solid.Volume.IsGreaterThan(0f, 1e-8) : true;
            Solid = solid;
            HostElementId = hostElementId;
            TriangleFace = triangleFace;
            if (RevitFace != null)
            {
                MaterialElementId = RevitFace.MaterialElementId;
            }
            else
            {
                MaterialElementId = TriangleFace.MaterialElementId;
            }
        }


        public JObject ToJsonObject(Transform transform)
        {
            List<Vector[]> contours = new List<Vector[]>();
            foreach (List<Curve> curveLoop in CurveLoops)
            {
                // Points go into a HashSet, so whether a vertex shared by neighbouring curves is
                // written once depends on Vector's equality. HashSet order is also not guaranteed
                // to follow the loop.
                HashSet<Vector> points = new HashSet<Vector>();
                foreach (Curve curve in curveLoop)
                {
                    foreach (XYZ pt in curve.Tessellate())
                    {
                        points.Add(new Vector(transform.OfPoint(pt)));
                    }
                }
                contours.Add(points.ToArray());
            }
            JArray contoursPoints = new JArray();
            foreach (Vector[] contour in contours)
            {
                JObject contourObj = new JObject();
                contourObj["points"] = new JArray();
                foreach (Vector pt in contour)
                {
                    (contourObj["points"] as JArray).Add(pt.ToJsonObject());
                }
                contoursPoints.Add(contourObj);
            }

            JObject jObj = new JObject
            {
                { "contours", contoursPoints }
            };
            var axisDirection = transform.OfVector(Normal);
            var centerPoint = new Vector(transform.OfPoint(Center));
            // Crossing the transformed normal with world Z gives a horizontal axis. For example, a
            // normal (1,0,0) gives (0,-1,0).
            var xaxis = axisDirection.CrossProduct(XYZ.BasisZ).Normalize();
            Vector jAxisPoint = null;
            // For a vertical normal, with |Z| within 1e-8 of 1, the cross product is near zero and
            // gives no direction, so a zero axis is written instead.
            if (Math.Abs(Math.Abs(axisDirection.Z) - 1) < 1E-8)
            {
                jAxisPoint = new Vector(0, 0, 0);
            }
            else
            {
                jAxisPoint = new Vector(xaxis);
            }

            jObj.Add("axis", jAxisPoint.ToJsonObjectInFeet());
            jObj.Add("location", centerPoint.ToJsonObject());
            // When no CloudMaterial has been assigned, material is written as null.
            jObj.Add("material", CloudMaterial?.ToJsonObject());
            jObj.Add("type", "Plane");
            jObj.Add("normal", new Vector(axisDirection).ToJsonObjectInFeet());
            return jObj;
        }

        /// <summary>
        /// A planar face returns FaceNormal directly. Otherwise unit normals are averaged over a
        /// grid×grid lattice of UV points spanning 0 to 1, skipping points outside the face and
        /// zero normals. With grid 5, u and v take 0, 0.25, 0.5, 0.75 and 1, which gives 25
        /// samples. grid must be at least 2, since 1 divides zero by zero, and RevitFace must be
        /// non-null.
        /// </summary>
        private XYZ ComputeNormal(int grid = 5)
        {
            // Если тип грани - плоскость, то все просто
            PlanarFace pf = RevitFace as PlanarFace;
            if (pf != null)
            {
                return pf.FaceNormal;
            }

            // Иначе усредняем нормали на грани по сетке
            XYZ result = XYZ.Zero;
            int num = 0;
            for (int i = 0; i < grid; i++)
            {
                for (int j = 0; j < grid; j++)
                {
                    double u = ((double)i) / (grid - 1);
                    double v = ((double)j) / (grid - 1);
                    UV point = new UV(u, v);
                    if (RevitFace.IsInside(point))
                    {
                        XYZ normal = RevitFace.ComputeNormal(point);
                        if (!normal.IsZeroLength())
                        {
                            result += normal.Normalize();
                            num++;
                        }
                    }
                }
            }
            if (num != 0)
            {
                return result.Normalize();
            }

            // This is returned when no sampled point was inside the face with a nonzero normal.
            return XYZ.Zero;
        }
    }
}
