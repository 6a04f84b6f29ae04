/*
 * Builds an exportable record of an opening element, the base of CloudWindow, from its linked
 * element and a set of its faces. The constructor works out, in a fixed order, a rotation about Z,
 * a bounding box of the face outlines measured in that rotated frame, a fallback location and the
 * four bottom corners of that box turned back into model axes. ToJsonObject then writes these
 * values, with each point passed through _Transform and then _DocTransform, together with the
 * host, level and demolition phase identifiers.
 */
using Autodesk.Revit.DB;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using ZalroZa.DB;
using ZalroZa.Library;
using ZalroZa.Utils;

namespace ZalroZa.Building.Architecture

{
    internal abstract class CloudOpening
    {
        public readonly string GUID;

        private XYZ _Location;
        private double _Rotation;
        private BoundingBoxXYZ _GeometryBoundingBox;
        private BoundingBoxXYZ _ComputedBoundingBox;
        private BoundingBoxXYZ _BoundingBox;
        private BoundingBoxXYZ _MainBoundingBox;
        private XYZ _Point_0_0_0;
        private XYZ _Point_0_0_1;
        private XYZ _Point_0_1_0;
        private XYZ _Point_0_1_1;
        private string _FromRoomGUID;
        private string _ToRoomGUID;
        private string _LevelGUID;
        private double? _Height;
        private double? _Width;
        private string _DemolitionPhaseGUID;

        private string Name;

        private CloudArchitecture _Architecture;
        /// <summary>
        /// Keys are host element UniqueIds; GetHostsAsJArray exports only the keys, not the bool
        /// values.
        /// </summary>
        public Dictionary<string, bool> Hosts = new Dictionary<string, bool>();
        private CloudElement _LinkedElement;
        private bool _IsVoidElement;

        private Transform _Transform = Autodesk.Revit.DB.Transform.Identity;
        private Transform _DocTransform = Autodesk.Revit.DB.Transform.Identity;

        private Transform _RotationTransform = Autodesk.Revit.DB.Transform.Identity;
        private Transform _InversedRotationTransform = Autodesk.Revit.DB.Transform.Identity;
        private FacesContainer _FacesContainer;

        public CloudOpening(
            CloudElement linkedElement,
            CloudArchitecture architecture,
            FacesContainer facesContainer,
            bool isVoidElement = false)
        {
            _FacesContainer = facesContainer;
            _IsVoidElement = isVoidElement;
            _LinkedElement = linkedElement;
            _Architecture = architecture;
            _Transform = new Transform(linkedElement.ElementTransform);

            var familyInstance = linkedElement.Element as FamilyInstance;

            GUID = linkedElement.Element.UniqueId;

            // Name becomes the family name plus a space, followed by the element name; for a
            // non-family element or an empty family name it is just the element name, because +=
            // on a null string yields the right-hand side.
            if (linkedElement.Element is FamilyInstance
                && !string.IsNullOrEmpty((linkedElement.Element as FamilyInstance).Symbol.FamilyName))
            {
                Name = (linkedElement.Element as FamilyInstance).Symbol.FamilyName + " ";
            }

            Name += linkedElement.Name;

            // Only a family instance with a host gets a Hosts entry, keyed by the host's UniqueId.
            if (familyInstance != null && familyInstance.Host != null)
            {
                Hosts.Add(familyInstance.Host.UniqueId, false);
            }

            var level = linkedElement.Document.GetElement(linkedElement.Element.LevelId) as Level;

            // The level GUID joins the level's UniqueId to the id of the document the element
            // comes from; without a level the element transform is extended by the architecture's
            // MoveTransform instead.
            if (level != null)
            {
                _LevelGUID = level.UniqueId + architecture.CloudDocument.GetDocId(linkedElement.Document);
            }
            else
            {
                _Transform = _Transform.Multiply(_Architecture.MoveTransform);
            }

            _Location = (linkedElement.Element.Location as LocationPoint)?.Point;

            // Order matters: the rotation must exist before RetrieveOpeningBoundingBox builds the
            // rotation transforms from it, and both the location fallback and the corner points
            // read that box and those transforms.
            CheckAndSetRotation();

            _MainBoundingBox = RetrieveOpeningBoundingBox();
            CheckAndSetLocation();
            SetMinBoundingBoxPoints();

            if (_MainBoundingBox != null)
            {
                // Z is untouched by a rotation about BasisZ, so the box's Z extent is the
                // opening's height in model units; e.g. Min.Z 0 and Max.Z 7 give 7.
                _Height = Math.Abs(_MainBoundingBox.Max.Z - _MainBoundingBox.Min.Z);
            }

            _DemolitionPhaseGUID = linkedElement.GetDemolishedPhaseGuid();
        }

        /// <summary>
        /// A location point counts as missing when the element has none or it sits at the origin;
        /// in either case the centre of the box, rotated back into model axes, is used at the box's
        /// bottom Z.
        /// </summary>
        private void CheckAndSetLocation()
        {
            if (_Location != null
                && !_Location.IsAlmostEqualTo(XYZ.Zero))
            {
                return;
            }

            var transformedPoint = _RotationTransform.OfPoint((_MainBoundingBox.Max + _MainBoundingBox.Min) / 2);

            _Location = new XYZ(transformedPoint.X, transformedPoint.Y, _MainBoundingBox.Min.Z);
        }

        /// <summary>
        /// The orientation comes from GeometryUtils; when it is a zero vector the normal of the
        /// largest planar side face is used, and with no planar side face the rotation stays 0.
        /// </summary>
        private void CheckAndSetRotation()
        {
            var elementOrientation = GeometryUtils.GetElementOrientation(_LinkedElement.Element);

            if (elementOrientation.IsZeroLength())
            {
                HashSet<TCFace> faces = _FacesContainer.SideFaces;

                if (!faces.Any(x => x.RevitFace != null && x.RevitFace is PlanarFace))
                {
                    return;
                }

                elementOrientation = MoreLinq.Extensions.MaxByExtension.MaxBy(
                        faces.Where(x => x.RevitFace != null && x.RevitFace is PlanarFace),
                        f => f.RevitFace.Area)
                    .FirstOrDefault()
                    .Normal;
            }

            // The rotation is the counterclockwise angle about Z from -X to the orientation, in
            // the range 0 to 2π; e.g. an orientation of -X gives 0, +X gives π and +Y gives 3π/2.
            _Rotation = (-XYZ.BasisX).AngleOnPlaneTo(elementOrientation, XYZ.BasisZ);
        }

        /// <summary>
        /// The four corners all lie at Min.Z: the min corner, (min X, max Y), (max X, min Y) and
        /// the max X/Y corner, each turned from the rotated frame back to model axes by
        /// _RotationTransform.
        /// </summary>
        private void SetMinBoundingBoxPoints()
        {
            if (_MainBoundingBox == null)
            {
                return;
            }

            var minPoint = _MainBoundingBox.Min;
            var maxPoint = _MainBoundingBox.Max;

            var point_0_1_0 = new Autodesk.Revit.DB.XYZ(minPoint.X, maxPoint.Y, minPoint.Z);
            var point_0_0_1 = new Autodesk.Revit.DB.XYZ(maxPoint.X, minPoint.Y, minPoint.Z);
            var point_0_1_1 = new Autodesk.Revit.DB.XYZ(maxPoint.X, maxPoint.Y, minPoint.Z);

            _Point_0_0_0 = _RotationTransform.OfPoint(_MainBoundingBox.Min);
            _Point_0_1_0 = _RotationTransform.OfPoint(point_0_1_0);
            _Point_0_0_1 = _RotationTransform.OfPoint(point_0_0_1);
            _Point_0_1_1 = _RotationTransform.OfPoint(point_0_1_1);
        }

        /// <summary>
        /// Returns true when the geometry, read at fine detail with non-visible objects included,
        /// holds no solid with volume above 1e-8, counting solids both at the top level and inside
        /// geometry instances; e.g. a family whose only solids have zero volume returns true.
        /// </summary>
        public static bool IsVoidOpening(CloudElement linkedElement)
        {
            var option = new Options
            {
                IncludeNonVisibleObjects = true,
                DetailLevel = ViewDetailLevel.Fine,
            };

            option.IncludeNonVisibleObjects = true;

            var geoElement = linkedElement.Element.get_Geometry(option);
            int geomCount = 0;

            foreach (var geomObject in geoElement)
            {
                if (geomObject is Autodesk.Revit.DB.Solid)
                {
                    if (((Autodesk.Revit.DB.Solid)geomObject).Volume > 0.00000001)
                    {
                        geomCount++;
                    }
                }
                else if (geomObject is GeometryInstance)
                {
                    var instance = geomObject as GeometryInstance;

                    foreach (var f in instance.GetInstanceGeometry().Where(g => g is Autodesk.Revit.DB.Solid).Cast<Autodesk.Revit.DB.Solid>().ToList())
                    {
                        if (f.Volume > 0.00000001)
                        {
                            geomCount++;
                        }
                    }
                }
            }

            return geomCount == 0;
        }

        private BoundingBoxXYZ RetrieveOpeningBoundingBox()
        {
            // Sets both rotation transforms as a side effect; the location fallback, the corner
            // points and the JSON output all rely on them.
            _RotationTransform = Transform.CreateRotation(XYZ.BasisZ, _Rotation);
            _InversedRotationTransform = _RotationTransform.Inverse;

            var allPoints = new List<Vector>();

            foreach (var face in _FacesContainer.GetAllFaces())
            {
                foreach (var curveList in face.CurveLoops)
                {
                    foreach (var curve in curveList)
                    {
                        var points = curve.Tessellate();

                        foreach (var p in points)
                        {
                            // Every tessellated point of every face curve loop is turned by the
                            // inverse rotation, so the axis-aligned box built from them fits the
                            // opening in its own frame rather than in model axes.
                            var transformedPoint = _InversedRotationTransform.OfPoint(p);
                            allPoints.Add(new Vector(transformedPoint.X, transformedPoint.Y, transformedPoint.Z));
                        }
                    }
                }
            }

            var allPointsBoundingBox = new BoundingBox(allPoints);

            var boundingBox = new BoundingBoxXYZ
            {
                Max = new Autodesk.Revit.DB.XYZ(
                    allPointsBoundingBox.Max.X,
                    allPointsBoundingBox.Max.Y,
                    allPointsBoundingBox.Max.Z),
                Min = new Autodesk.Revit.DB.XYZ(
                    allPointsBoundingBox.Min.X,
                    allPointsBoundingBox.Min.Y,
                    allPointsBoundingBox.Min.Z)
            };

            return boundingBox;
        }

        public JObject ToJsonObject()
        {
            // One bounding box JSON is computed and written under all four bounding box keys.
            var boundingBoxJson = ZalroZa.Utils.GeometryUtils.BboxToJsonObject(_MainBoundingBox, _Transform, _RotationTransform);

            // Height and width are divided by 3.281 on output, and a null stays null.
            return new JObject()
                {
                    { "name", Name },
                    { "guid", GUID },
                    { "hosts", GetHostsAsJArray() },
                    { "location", _Location != null
                            ? new Vector(_DocTransform.OfPoint(_Transform.OfPoint(_Location)))
                                .ToJsonObject()
                            : null },
                    { "geometryBoundingBox", boundingBoxJson },
                    { "computedBoundingBox", boundingBoxJson },
                    { "standardBoundingBox", boundingBoxJson },
                    { "mainBoundingBox", boundingBoxJson },
                    { "bottomContourPoints", GetBottomContourPoints() },
                    { "fromRoomGuid", _FromRoomGUID },
                    { "toRoomGuid", _ToRoomGUID },
                    { "levelGuid", _LevelGUID },
                    { "height", _Height != null
                            ? (_Height / 3.281)
                            : null },
                    { "width", _Width != null
                            ? (_Width / 3.281)
                            : null },
                    { "demolitionPhaseGuid", _DemolitionPhaseGUID },
                    { "isVoidElement", _IsVoidElement }
            };
        }

        /// <summary>
        /// Each corner is written only if set; all four stay null when no main bounding box
        /// existed.
        /// </summary>
        private JObject GetBottomContourPoints()
        {
            return new JObject()
                {
                    { "point_0_0_0", _Point_0_0_0 != null
                            ? new Vector(_DocTransform.OfPoint(_Transform.OfPoint(_Point_0_0_0))).ToJsonObject()
                            : null },
                    { "point_0_1_0", _Point_0_1_0 != null
                            ? new Vector(_DocTransform.OfPoint(_Transform.OfPoint(_Point_0_1_0))).ToJsonObject()
                            : null },
                    { "point_0_0_1", _Point_0_0_1 != null
                            ? new Vector(_DocTransform.OfPoint(_Transform.OfPoint(_Point_0_0_1))).ToJsonObject()
                            : null },
                    { "point_0_1_1", _Point_0_1_1 != null
                            ? new Vector(_DocTransform.OfPoint(_Transform.OfPoint(_Point_0_1_1))).ToJsonObject()
                            : null }
                };
        }

        /// <summary>
        /// Exports the host UniqueIds in the dictionary's enumeration order.
        /// </summary>
        private JArray GetHostsAsJArray()
        {
            var jarr = new JArray();

            foreach (var key in Hosts.Keys)
            {
                jarr.Add(key);
            }

            return jarr;
        }
    }
}
