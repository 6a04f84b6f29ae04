/*
 * Finds the faces of a Revit element that pass through a given point. GetAllFaces collects the
 * faces of every solid in the element's coarse geometry, including solids one level inside
 * geometry instances. GetFacesByPoint projects the point onto each of those faces with
 * GetPointProjected and keeps a face when the projection lies within 0.001 of the point.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace ZalroZa.Utils
{
    public static class ThreeDFaceUtils
    {
        /// <summary>
        /// Returns null, not an empty list, when the element has no faces, the point is null, or
        /// collecting faces throws; if a single face's projection throws, only that face is
        /// skipped.
        /// </summary>
        public static List<Face> GetFacesByPoint(Element element, XYZ point)
        {
            try
            {
                var faces = GetAllFaces(element);

                if (faces.Count > 0 && point != null)
                {
                    List<Face> faesByPoint = new List<Face>();
                    foreach (Face face in faces)
                    {
                        try
                        {
                            XYZ pointProjected = GetPointProjected(face, point);
                            // Comparing the point with its own projection measures how far it lies
                            // from the face, in Revit's internal units (feet): a point 0.0005 away
                            // is kept, one 0.002 away is not, and a null projection counts as a
                            // miss.
                            if (pointProjected != null && point.DistanceTo(pointProjected) < 0.001)
                                faesByPoint.Add(face);
                        }
                        catch { }
                    }

                    return faesByPoint;
                }
            }
            catch
            {
            }
            return null;
        }


        public static List<Face> GetAllFaces(Element oElement)
        {
            // A null geometry element leaves the list empty rather than returning null.
            GeometryElement geomElement = GeometryUtils.GetGeometryElement(oElement, null, true, true, ViewDetailLevel.Coarse);
            List<Face> list = new List<Face>();
            if (geomElement != null)
            {
                foreach (GeometryObject geomObj in geomElement)
                {
                    if (geomObj != null && geomObj is Solid)
                    {
                        Solid solid = geomObj as Solid;
                        if (solid != null && solid.Faces != null)
                        {
                            FaceArrayIterator ite = solid.Faces.ForwardIterator();
                            while (ite.MoveNext())
                            {
                                if (ite.Current != null && ite.Current is Face)
                                {
                                    Face face = ite.Current as Face;
                                    if (face != null)
                                    {
                                        list.Add(face);
                                    }
                                }
                            }
                        }
                    }
                    // GetInstanceGeometry gives the instance's geometry in model coordinates, so
                    // its faces can be compared with the same point; only solids directly inside
                    // the instance are read, and nested instances are not descended into.
                    if (geomObj != null && geomObj is GeometryInstance)
                    {
                        GeometryElement geomInstance = (geomObj as GeometryInstance).GetInstanceGeometry();
                        if (geomInstance != null)
                        {
                            foreach (GeometryObject geometryObject in geomInstance)
                            {
                                if (geometryObject != null && geometryObject is Solid)
                                {
                                    Solid solid = geometryObject as Solid;
                                    if (solid != null && solid.Faces != null)
                                    {
                                        FaceArrayIterator ite = solid.Faces.ForwardIterator();
                                        while (ite.MoveNext())
                                        {
                                            if (ite.Current != null && ite.Current is Face)
                                            {
                                                Face face = ite.Current as Face;
                                                if (face != null)
                                                {
                                                    list.Add(face);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return list;
        }

        public static XYZ GetPointProjected(Face face, XYZ point)
        {

            // A null result, or a result without a point, makes this return null, which callers
            // treat as no match.
            IntersectionResult results = face.Project(point);
            if (results != null && results.XYZPoint != null)
            {
                return results.XYZPoint;
            }

            return null;
        }
    }
}
