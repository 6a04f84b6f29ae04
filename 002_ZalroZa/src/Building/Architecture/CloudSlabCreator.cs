/*
 * Checks that a linked slab element is a floor, roof or ceiling, then builds a flat polygon from
 * its top faces and wraps each top-level child of that polygon tree as a separate polygon. Finally
 * it scans each top face for its lowest and highest transformed vertices. The static Create method
 * is the entry point: it constructs an instance holding the architecture and the linked slab, then
 * runs these steps in order.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using ZalroZa.DB;
using ZalroZa.Library;
using ZalroZa.Utils;

namespace ZalroZa.Building.Architecture
{
    class CloudSlabCreator
    {
        CloudArchitecture _Architecture;
        CloudElement _LinkedSlab;

        /// <summary>
        /// Pairs a face with the edge-loop vertices that have the lowest and highest Z, measured
        /// after the linked slab's transform is applied.
        /// </summary>
        struct FaceAndPoints
        {
            public XYZ MinPoint;
            public XYZ MaxPoint;
            public Face Face;
        }

        public static void Create(CloudArchitecture architecture, CloudElement linkedSlab)
        {
            CloudSlabCreator creator = new CloudSlabCreator(architecture, linkedSlab);
            creator.Create();
        }

        public CloudSlabCreator(CloudArchitecture architecture, CloudElement linkedSlab)
        {
            _Architecture = architecture;
            _LinkedSlab = linkedSlab;
        }

        private void Create()
        {
            // Any other element kind stops creation with an exception before any geometry is read.
            if (!(_LinkedSlab.Element is Floor) && !(_LinkedSlab.Element is RoofBase) && !(_LinkedSlab.Element is Ceiling))
                throw new Exception("Not supported slab type.");

            // get simple polygon of the slab -> clipper library polygon tree
            var facePolygons = new List<FlatPolygon>();
            var polygonCL = new FlatPolygon(_LinkedSlab, GeometryUtils.FacesType.TOP_FACES);
            // The top-level nodes of the clipper tree are wrapped one by one below, so a slab with
            // two separate outlines gives two FlatPolygon entries.
            var outerClouds = polygonCL.PolygonTree.Childs;

            foreach (var outerCloud in outerClouds)
                facePolygons.Add(new FlatPolygon(outerCloud));

            GetFacesAndPoints();
        }

        private List<FaceAndPoints> GetFacesAndPoints()
        {
            var faces = GeometryUtils.GetElementFaces(_LinkedSlab.Element, GeometryUtils.FacesType.TOP_FACES);
            var results = new List<FaceAndPoints>();
            foreach (var f in faces.GetAllFaces())
                results.Add(GetFaceAndPoints(f.RevitFace));
            return results;
        }

        private FaceAndPoints GetFaceAndPoints(Face face)
        {
            var result = new FaceAndPoints();
            result.Face = face;
            // Starting at the infinities lets the first endpoint win both comparisons, while a
            // face without edges leaves both points null.
            double minVal = Double.PositiveInfinity;
            XYZ minPoint = null;
            double maxVal = Double.NegativeInfinity;
            XYZ maxPoint = null;

            foreach (EdgeArray edgeArr in face.EdgeLoops)
                foreach (Edge edge in edgeArr)
                {
                    // Both endpoints go through the element transform, so Z values are compared in
                    // one coordinate space for every face.
                    XYZ pointBeg = _LinkedSlab.ElementTransform.OfPoint(edge.AsCurve().GetEndPoint(0));
                    XYZ pointEnd = _LinkedSlab.ElementTransform.OfPoint(edge.AsCurve().GetEndPoint(1));

                    // Strict comparisons keep the first point found when Z values tie; for
                    // example, endpoints at Z 3, 1, 1 keep the first point with Z 1.
                    if (minVal > pointBeg.Z)
                    {
                        minVal = pointBeg.Z;
                        minPoint = pointBeg;
                    }

                    if (minVal > pointEnd.Z)
                    {
                        minVal = pointEnd.Z;
                        minPoint = pointEnd;
                    }

                    if (maxVal < pointBeg.Z)
                    {
                        maxVal = pointBeg.Z;
                        maxPoint = pointBeg;
                    }

                    if (maxVal < pointEnd.Z)
                    {
                        maxVal = pointEnd.Z;
                        maxPoint = pointEnd;
                    }
                }
            result.MaxPoint = maxPoint;
            result.MinPoint = minPoint;

            return result;
        }
    }
}
