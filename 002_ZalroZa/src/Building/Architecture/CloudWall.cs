/*
 * Turns one Revit element and its extracted faces into a wall record and writes that record as
 * JSON. The face-based constructor puts faces into buckets by rounded area and takes the largest
 * as the main face. From that face's normal it derives a Z rotation, which yields a wall-aligned
 * bounding box, four bottom corner points, a center line when the element has none, elevations and
 * opening loops. Non-Wall elements take their level, offset and type from nearby floor elevations,
 * while Revit walls read level, offset and height parameters. The segment-based constructor
 * instead sets elevations, thickness and a top segment from levels, geometry and the largest face.
 * ToJsonObject reads the stored state, passing element coordinates through _Transform and most
 * exported coordinates through _DocTransform.
 */
using Autodesk.Revit.DB;
using ClipperLib;
using Newtonsoft.Json.Linq;
using Serilog;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using ZalroZa.DB;
using ZalroZa.Exceptions;
using ZalroZa.Library;
using ZalroZa.Settings;
using ZalroZa.Utils;
using BoundingBoxXYZ = Autodesk.Revit.DB.BoundingBoxXYZ;
using FacesContainer = ZalroZa.Library.FacesContainer;
using Line = Autodesk.Revit.DB.Line;
using Panel = Autodesk.Revit.DB.Panel;
using TCFace = ZalroZa.Library.TCFace;
using Transform = Autodesk.Revit.DB.Transform;
using Vector = ZalroZa.Library.Vector;
using Wall = Autodesk.Revit.DB.Wall;
using XYZ = Autodesk.Revit.DB.XYZ;

namespace ZalroZa.Building.Architecture
{
    /// <summary>
    /// Класс CloudWall представляет стену в модели Revit. 
    /// Этот класс используется для хранения информации о стене и её свойствах, 
    /// а также для выполнения различных операций с этой стеной.
    /// </summary>
    class CloudWall : CloudRoomBorderElement
    {
        /// <summary>
        /// Уникальный идентификатор стены.
        /// </summary>
        public readonly string GUID;
        /// <summary>
        /// Level identifier stored as the Level's UniqueId with the document id from
        /// CloudDocument.GetDocId appended; it stays null when no Level is resolved.
        /// </summary>
        private string _LevelGUID;
        private int? _Color;
        /// <summary>
        /// Offset of the wall bottom above its base level, in internal units; ToJsonObject divides
        /// it by 3.281, and a null value stays null in the JSON.
        /// </summary>
        private double? _BaseOffset;
        /// <summary>
        /// Points to the same BoundingBoxXYZ object as _ComputedBoundingBox and _BoundingBox after
        /// the face-based constructor, so all three export the same box.
        /// </summary>
        private BoundingBoxXYZ _GeometryBoundingBox;
        private BoundingBoxXYZ _ComputedBoundingBox;
        private BoundingBoxXYZ _BoundingBox;
        /// <summary>
        /// Box of every tessellated face point after turning by -_Rotation. Its X axis therefore
        /// runs across the wall thickness and its Y axis along the wall; coordinates are still
        /// before _Transform.
        /// </summary>
        private BoundingBoxXYZ _MainBoundingBox;
        /// <summary>
        /// Counterclockwise angle about +Z from -X to the main face normal, in the range [0, 2π); a
        /// normal of +X gives π and a normal of -X gives 0.
        /// </summary>
        private double _Rotation;
        /// <summary>
        /// The four bottom corners of _MainBoundingBox turned back by _RotationTransform. In each
        /// name the middle digit marks the Max.Y side and the last digit the Max.X side, as built
        /// in SetMinBoundingBoxPoints.
        /// </summary>
        private XYZ _Point_0_0_0;
        private XYZ _Point_0_0_1;
        private XYZ _Point_0_1_0;
        /// <summary>
        /// Compared with _CurveType, which holds the runtime type name of _Curve; CollectWallLoops
        /// builds loops only when the two match.
        /// </summary>
        private const string LineCurveTypeName = "Autodesk.Revit.DB.Line";
        private XYZ _Point_0_1_1;
        private string _TopLevelGUID;
        private double? _TopLevelOffset;
        /// <summary>
        /// _Height, _TopElevation and _BottomElevation are nullable; the Height, TopElevation and
        /// BottomElevation properties cast them and throw InvalidOperationException while they are
        /// null.
        /// </summary>
        private double? _Height;
        /// <summary>
        /// Z range of the main face's edge endpoints after _Transform, set only when _Curve is a
        /// Line. CreateWallLoopContext and ConvertContourToPoints use the bottom value as the
        /// height of the flattened plane.
        /// </summary>
        private double? _TopElevationByFace;
        private double? _BottomElevationByFace;
        private double? _BottomElevation;
        private double? _TopElevation;
        /// <summary>
        /// Wall center line in element coordinates, taken from the LocationCurve of a Revit wall or
        /// built from the aligned bounding box by GetWallCurveByGeometry.
        /// </summary>
        private Curve _Curve;
        private string _CurveType;
        private string _WallTypeGuid;
        private XYZ _Normal;
        private string _DemolitionPhaseGUID;
        /// <summary>
        /// Face with the largest rounded area; when several faces share that area, it is the first
        /// one added to that bucket.
        /// </summary>
        private TCFace _WallFace;
        private CloudArchitecture _Architecture;
        private CloudElement _LinkedElement;
        private WallType _WallType;
        /// <summary>
        /// Opening loops returned by CollectWallLoops, already in _Transform space, exported under
        /// "cuts".
        /// </summary>
        private List<List<XYZ>> _Loops = new();
        private List<XYZ> _RotatedWallPolygon = new();
        private List<List<XYZ>> _RotatedCuts = new();
        public List<string> InsertionsGUIDs = new();
        public CloudElement LinkedElement => _LinkedElement;

        public readonly int Id;
        private double _Thickness;
        /// <summary>
        /// Starts as true and keeps that value when reading the room-bounding parameter throws.
        /// </summary>
        private bool _RoomBounding = true;
        private CloudSegment _TopSegment;
        /// <summary>
        /// Element transform copied from ElementTransform and possibly extended by the architecture
        /// move transform in the constructor; face and curve points pass through it before
        /// _DocTransform.
        /// </summary>
        private Transform _Transform = Transform.Identity;
        /// <summary>
        /// Applied last to exported points and vectors; it starts as identity.
        /// </summary>
        private Transform _DocTransform = Transform.Identity;
        /// <summary>
        /// Rotation about +Z by _Rotation, set in RetrieveWallBoundingBox. The loop builders later
        /// replace _InversedRotationTransform with the inverse of their own flattening rotation,
        /// and GetInversedRotationTransform exports whichever value is current.
        /// </summary>
        private Transform _RotationTransform = Transform.Identity;
        private Transform _InversedRotationTransform = Transform.Identity;

        /// <summary>
        /// Curve loops exported by GetFaceLoops; the endpoints of each edge go through
        /// _DocTransform only.
        /// </summary>
        private List<List<Curve>> _FaceLoops = new();


        /// <summary>
        /// Outer contours and their cuts per face. The inner keys are List&lt;XYZ&gt;, which
        /// compares by reference, so each newly converted contour becomes its own entry even if its
        /// points match an earlier one.
        /// </summary>
        private Dictionary<TCFace, Dictionary<List<XYZ>, List<List<XYZ>>>> _PolysAndCutsByFace = new();
        /// <summary>
        /// Thickness per face, filled only by CollectCurtainWallLoops and read by GetPolygons for
        /// curtain walls.
        /// </summary>
        private Dictionary<TCFace, double> _WidthByFace = new();

        /// <summary>
        /// SortedDictionary keeps the area keys ascending, so Last() returns the bucket of the
        /// largest-area faces.
        /// </summary>
        private SortedDictionary<double, List<TCFace>> _FacesByArea = new();
        /// <summary>
        /// Faces that ToJsonObject gives materials to; GetGeometry exports them as "allFaces" when
        /// the list has items.
        /// </summary>
        public List<TCFace> AllFaces = new();

        public TCFace WallFace => _WallFace;

        /// <summary>
        /// Builds the wall from extracted faces. The face buckets come first because the main face,
        /// the rotation and the bounding box depend on them; the level and type come from one of
        /// two branches, and the curve, corner points, face elevations and loops follow in that
        /// order. Returns early with GUID left null when no face has positive area. Throws when no
        /// bounding box is found, or, for non-Wall elements, when no floor lies near the bottom.
        /// </summary>
        public CloudWall(CloudElement linkedElement, FacesContainer facesContainer, CloudArchitecture architecture) : base(linkedElement, architecture)
        {
            _LinkedElement = linkedElement;
            _Transform = new(linkedElement.ElementTransform);
            _Architecture = architecture;
            // An element with no level is shifted by the architecture move transform. In the Wall
            // branch below, a set level id that resolves to no Level applies the same shift.
            if (linkedElement.Element.LevelId == ElementId.InvalidElementId)
            {
                _Transform = _Transform.Multiply(_Architecture.MoveTransform);
            }
            var cwall = linkedElement.Element as Wall;

            // Faces of zero or negative area are dropped. Areas are rounded to five decimals so
            // near-equal faces share a key; for example, 12.3456789 and 12.345681 both become
            // 12.34568.
            foreach (var face in facesContainer.GetAllFaces())
            {
                if (Comparers.IsLessOrEqual(face.Area, 0))
                    continue;

                double area = Math.Round(face.Area, 5);
                if (!_FacesByArea.TryGetValue(area, out var faces))
                {
                    faces = [];
                    _FacesByArea.Add(area, faces);
                }
                faces.Add(face);
            }

            if (_FacesByArea.Count == 0)
                return;

            _WallFace = _FacesByArea.Last().Value[0];
            // For example, a normal of +Y gives 3π/2, because going counterclockwise from -X
            // reaches +Y after 270 degrees.
            _Rotation = (-XYZ.BasisX).AngleOnPlaneTo(_WallFace.Normal, XYZ.BasisZ);
            // RetrieveWallBoundingBox also sets _RotationTransform and its inverse, which
            // SetMinBoundingBoxPoints and GetWallCurveByGeometry read later.
            _MainBoundingBox = RetrieveWallBoundingBox();

            if (_MainBoundingBox == null)
                throw new BoundingBoxNotFoundException($"No bounding box found. ID: {linkedElement.Id}");

            // Min and Max of the aligned box go through _Transform, but the Z rotation is not
            // undone, so this box keeps the aligned orientation.
            _ComputedBoundingBox = new BoundingBoxXYZ
            {
                Min = _Transform.OfPoint(_MainBoundingBox.Min),
                Max = _Transform.OfPoint(_MainBoundingBox.Max)
            };

            _GeometryBoundingBox = _ComputedBoundingBox;
            _BoundingBox = _ComputedBoundingBox;

            // A null cwall means the element is not a Revit Wall; its type name, level and offsets
            // are then inferred from the geometry and the architecture's floors.
            if (cwall == null)
            {
                if (facesContainer.Count == 0)
                {
                    throw new FailGeometryException($"No faces in wall's geometry. ID: {linkedElement.Id}");
                }

                // The type name is the type element's name. It is replaced by the main face's
                // material name when that face has a material, and by the element's own name when
                // the result is empty.
                var wallType = architecture.CloudDocument.GetElement(linkedElement.Element.GetTypeId().IntegerValue);
                var wallTypeGuid = wallType != null ? wallType.Element.Name : string.Empty;

                // Если материал определён, используем его имя
                if (_WallFace.MaterialElementId != ElementId.InvalidElementId)
                {
                    wallTypeGuid = linkedElement.Element.Document.GetElement(_WallFace.MaterialElementId).Name;
                }

                if (wallTypeGuid == "")
                {
                    wallTypeGuid = linkedElement.Element.Name;
                }

                double newWidth;
                bool isCurtain;

                // GetWidth returns null when measuring fails, and reading .Value then throws
                // InvalidOperationException.
                var width = GetWidth();
                newWidth = width.Value;
                var newWidthInMeters = UnitUtils.ConvertFromInternalUnits(newWidth, UnitTypeId.Meters);

                // Curtain status comes from the category id or from the name containing "glas" or
                // "Glas".
                isCurtain = linkedElement.Element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_CurtaSystem || linkedElement.Element.Category.Id.IntegerValue == -2000090 || wallTypeGuid.Contains("glas") || wallTypeGuid.Contains("Glas");

                if (isCurtain)
                {
                    wallTypeGuid += "_C";
                }

                // The width in meters, rounded to three places, becomes a suffix. For example, a
                // type named Brick that is 0.25 m wide gives "Brick_0.25", and a glazed one named
                // Glasfassade that is 0.0123 m wide gives "Glasfassade_C_0.012".
                wallTypeGuid += "_" + Math.Round(newWidthInMeters, 3);

                var areaBottomElevation = _ComputedBoundingBox.Min.Z;
                // Bottom and height come from the computed box, so they include the _Transform
                // move.
                var height = Math.Abs(_ComputedBoundingBox.Max.Z - _ComputedBoundingBox.Min.Z);

                // First() throws when the architecture has no floors; the walk below starts from
                // that floor.
                CloudFloor closestFloor = architecture.ArchitectureFloors.Values.First();
                double? difference = null;

                switch (closestFloor.Elevation)
                {
                    case null:
                        difference = null;
                        break;
                    default:
                        difference = Math.Abs(closestFloor.Elevation.Value - areaBottomElevation);
                        break;
                }

                CloudFloor secondClosestFloor = null;

                // Walks the floors in stored order, comparing the current candidate with the next
                // floor. A floor is marked when it lies within 3 * 3.28 of the bottom and the next
                // floor is farther, or when it is nearer than the candidate and within that limit.
                // For floors at 0, 10 and 20 with bottom 10.5: at floor 10 the gap shrinks from
                // 10.5 to 0.5, so floor 10 is marked; at floor 20 the gap grows to 9.5, so floor
                // 10 is kept and the walk stops.
                foreach (var floor in architecture.ArchitectureFloors.Values)
                {
                    if (floor.Elevation == null)
                    {
                        continue;
                    }

                    if (floor.GUID == closestFloor.GUID)
                    {
                        continue;
                    }

                    if (difference == null)
                    {
                        closestFloor = floor;
                        continue;
                    }


                    double floorElevation1 = (double)closestFloor.Elevation;
                    double floorElevation2 = (double)floor.Elevation;

                    difference = Math.Abs(floorElevation1 - areaBottomElevation);
                    double? currentDifference = Math.Abs(floorElevation2 - areaBottomElevation);

                    if (currentDifference > difference && difference < 3 * 3.28)
                    {
                        secondClosestFloor = closestFloor;
                        break;
                    }
                    else if (difference > currentDifference && currentDifference < 3 * 3.28)
                    {
                        secondClosestFloor = floor;
                    }
                    closestFloor = floor;
                }

                // Throws when no floor was marked within the distance limit.
                if (secondClosestFloor == null)
                {
                    throw new Exception("No floor found for wall. " + (linkedElement.Id).ToString());
                }

                GUID = linkedElement.Element.UniqueId;

                // The level id is set only when the marked floor's element resolves to a Level in
                // the linked document.
                if (linkedElement.Document.GetElement(secondClosestFloor.LinkedElement.Element.Id) is Level level)
                {
                    _LevelGUID = level.UniqueId + architecture.CloudDocument.GetDocId(linkedElement.Document);
                }

                _BaseOffset = areaBottomElevation - secondClosestFloor.Elevation;

                // The bottom is the absolute bottom Z. For example, with bottom Z 10 and floor 8,
                // the offset is 2 and _BottomElevation stays 10.
                _BottomElevation = areaBottomElevation;
                _Height = height;
                _TopElevation = _BottomElevation + _Height;

                _WallTypeGuid = wallTypeGuid;
                // The name-based identifier serves as both the type name and the type id here; the
                // width passed is the measured width in internal units.
                architecture.AddWallType(wallTypeGuid, null, newWidth, isCurtain ? "Curtain" : "Basic", wallTypeGuid);
            }
            
            else
            {
                // Revit walls take their identity and level from the wall itself.
                GUID = cwall.UniqueId;
                var doc = linkedElement.Document;
                var level = doc.GetElement(cwall.LevelId) as Level;
                if (level != null)
                {
                    _LevelGUID = level.UniqueId + architecture.CloudDocument.GetDocId(linkedElement.Document);
                }
                else if (cwall.LevelId != ElementId.InvalidElementId)
                {
                    _Transform = _Transform.Multiply(_Architecture.MoveTransform);
                }
                var baseOffsetParam = cwall.get_Parameter(BuiltInParameter.WALL_BASE_OFFSET);
                if (baseOffsetParam != null)
                {
                    _BaseOffset = baseOffsetParam.AsDouble();
                }
                // The absolute bottom is level elevation plus base offset. It stays null without a
                // Level or without a base offset value, because nullable addition with null yields
                // null.
                _BottomElevation = level == null ? null : level.Elevation + _BaseOffset;
                var topLevelParam = cwall.get_Parameter(BuiltInParameter.WALL_HEIGHT_TYPE);
                // A top constraint level sets the top to its project elevation minus the Z of the
                // document base point.
                if (topLevelParam != null && topLevelParam.AsElementId() != ElementId.InvalidElementId)
                {
                    var topLevelElementId = topLevelParam.AsElementId();
                    var topLevel = doc.GetElement(topLevelElementId) as Level;
                    _TopElevation = topLevel.ProjectElevation - architecture.CloudDocument.GetDocumentBasePoint(linkedElement.Document).Z;
                    _TopLevelGUID = topLevel.UniqueId + architecture.CloudDocument.GetDocId(linkedElement.Document);
                }
                var topLevelOffsetParam = cwall.get_Parameter(BuiltInParameter.WALL_TOP_OFFSET);
                if (topLevelOffsetParam != null)
                {
                    _TopLevelOffset = topLevelOffsetParam.AsDouble();
                    // A null top elevation stays null after the offset is added.
                    _TopElevation += _TopLevelOffset;
                }
                var heightParam = cwall.get_Parameter(BuiltInParameter.WALL_USER_HEIGHT_PARAM);
                if (heightParam != null)
                {
                    _Height = heightParam.AsDouble();
                    // When the user height parameter exists, it overrides the level-based top; for
                    // example, bottom 10 and height 12 give top 22.
                    _TopElevation = _BottomElevation + _Height;
                }
                try
                {
                    // A wall without a LocationCurve throws here, and the empty catch leaves
                    // _Curve null, so GetWallCurveByGeometry later builds one from the bounding
                    // box.
                    _Curve = (cwall.Location as LocationCurve).Curve;
                    // Element ids joined at end 0 and end 1 of the location curve are collected
                    // into separate lists.
                    var startPointConnected = (cwall.Location as LocationCurve).get_ElementsAtJoin(0);
                    var endPointConnected = (cwall.Location as LocationCurve).get_ElementsAtJoin(1);
                    List<int> startPointConnectedIds = new();
                    foreach (Element e in startPointConnected)
                    {
                        startPointConnectedIds.Add(e.Id.IntegerValue);

                    }
                    List<int> endPointConnectedIds = new();
                    foreach (Element e in endPointConnected)
                    {
                        endPointConnectedIds.Add(e.Id.IntegerValue);

                    }
                    _CurveType = _Curve.GetType().ToString();
                }
                catch { }
                try
                {
                    // _WallType is set only when WallType can be read; the curtain check and the
                    // type registration below depend on it.
                    _WallTypeGuid = cwall.WallType.UniqueId;
                    if (cwall.WallType != null)
                        _WallType = cwall.WallType;
                }
                catch { }
                try
                {
                    // The color comes from the compound structure's first layer material, with
                    // GetElementColor supplying the fallbacks.
                    _Color = GetElementColor(cwall.WallType.GetCompoundStructure());
                }
                catch { }
                try
                {
                    // Curtain types are registered under "CurtainType:" plus the type name with a
                    // fixed width of 0.05; other kinds are registered from the WallType object. A
                    // null _WallType throws, the catch swallows it, and no type is registered.
                    if (_WallType.Kind == WallKind.Curtain)
                    {
                        _WallTypeGuid = $"CurtainType:{cwall.WallType.Name}";
                        architecture.AddWallType(cwall.WallType.Name, 0, 0.05, _WallType.Kind.ToString(), _WallTypeGuid);
                    }
                    else
                    {
                        architecture.AddWallType(cwall.WallType);
                    }
                }
                catch { }
            }
            // Order matters: GetWallCurveByGeometry acts only while _Curve is still null and needs
            // _MainBoundingBox and _RotationTransform. Both calls return early when the box is
            // missing.
            GetWallCurveByGeometry();
            SetMinBoundingBoxPoints();

            // Only Line curves get face-based elevations, and CollectWallLoops needs
            // _BottomElevationByFace, so walls with other curves end up with no loops. Only edge
            // endpoints are measured, not points along curved edges.
            if (_Curve is Line && _FacesByArea.Count > 0)
            {
                double minZ = double.PositiveInfinity;
                double maxZ = double.NegativeInfinity;

                foreach (List<Curve> edgeLoop in WallFace.CurveLoops)
                {
                    foreach (Curve curve in edgeLoop)
                    {
                        XYZ startPoint = _Transform.OfPoint(curve.GetEndPoint(0));
                        XYZ endPoint = _Transform.OfPoint(curve.GetEndPoint(1));

                        if (maxZ < startPoint.Z)
                            maxZ = startPoint.Z;

                        if (maxZ < endPoint.Z)
                            maxZ = endPoint.Z;


                        if (minZ > startPoint.Z)
                            minZ = startPoint.Z;

                        if (minZ > endPoint.Z)
                            minZ = endPoint.Z;
                    }
                }
                _BottomElevationByFace = minZ;
                _TopElevationByFace = maxZ;
            }

            _Loops = CollectWallLoops(linkedElement);
            _Normal = WallFace?.Normal;
            _DemolitionPhaseGUID = linkedElement.GetDemolishedPhaseGuid();
            try
            {
                // A parameter value of 1 means room bounding; a missing parameter throws here and
                // the default true is kept.
                _RoomBounding = linkedElement.Element.get_Parameter(BuiltInParameter.WALL_ATTR_ROOM_BOUNDING).AsInteger() == 1;
            }
            catch { }
        }

        /// <summary>
        /// For non-curtain walls, returns every face in ascending area order. For curtain walls, it
        /// walks the grid's panels and mullions and keeps the faces hosted by each kept element:
        /// panels with a fully opaque material or with no materials, and elements that are neither
        /// walls, windows nor doors.
        /// </summary>
        private List<TCFace> CollectAllFaces(Wall cwall)
        {
            if (!IsCurtain)
            {
                return _FacesByArea.Values.SelectMany(f => f).ToList();
            }


            List<TCFace> faces = [];

            var facesByHostElementId = _FacesByArea
                .Values.SelectMany(f => f)
                .GroupBy(f => f.HostElementId)
                .ToDictionary(g => g.Key, g => g.ToArray());

            foreach (var panelMullionId in cwall.CurtainGrid.GetPanelIds().Concat(cwall.CurtainGrid.GetMullionIds()).ToArray())
            {
                Element element = cwall.Document.GetElement(panelMullionId);

                var category = element.Category;
                // -1 stands in when the element has no category; the cast value then matches
                // neither windows nor doors.
                var builtInCategory = (BuiltInCategory)(category?.Id.IntegerValue ?? -1);

                if (element is Panel panel)
                {
                    var materialIds = panel.GetMaterialIds(false);
                    // Skips a panel unless one of its materials has Transparency 0 or its material
                    // list is empty. A panel whose single material has transparency 80 is skipped;
                    // one with no materials is kept.
                    if (!(materialIds!
                        .Select(mId => cwall.Document.GetElement(mId))
                        .Where(m => m is Material)
                        .Cast<Material>()
                        .Any(m => m.Transparency == 0)
                        || materialIds.Count == 0))
                        continue;

                    if (facesByHostElementId.TryGetValue(panelMullionId.IntegerValue, out var panelFaces))
                        faces.AddRange(panelFaces);

                    continue;

                }
                else if (element is Wall)
                {
                    continue;

                }
                else if (builtInCategory != BuiltInCategory.OST_Windows && builtInCategory != BuiltInCategory.OST_Doors)
                {
                    if (facesByHostElementId.TryGetValue(panelMullionId.IntegerValue, out var faces__))
                        faces.AddRange(faces__);

                    continue;
                }
            }

            return faces;
        }

        /// <summary>
        /// Turns the main face's normal onto +Z and measures the Z spread of every tessellated face
        /// edge point, which is the thickness along that normal. For example, faces at x = 0 and x
        /// = 0.8 with normal +X give 0.8. Logs and returns null when any step throws.
        /// </summary>
        private double? GetWidth()
        {
            try
            {
                Transform rotationTransform = CreateRotationTransform(_FacesByArea.Last().Value[0]);
                var (minZ, maxZ) = CalculateZExtents(rotationTransform);

                return Math.Abs(maxZ - minZ);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Failed to calculate wall width WallId: {WallId}", _Wall.Id);
                return null;
            }
        }

        /// <summary>
        /// Rotates about the axis normal × Z by the angle between them, centered on the face
        /// center, so the normal maps onto +Z; normal +X gives axis -Y and angle π/2. When the
        /// normalized axis has zero length, identity is returned, which still measures along Z for
        /// a normal along ±Z.
        /// </summary>
        private static Transform CreateRotationTransform(TCFace face)
        {
            XYZ normal = face.Normal;
            XYZ rotationAxis = normal.CrossProduct(XYZ.BasisZ).Normalize();
            double rotationAngle = normal.AngleTo(XYZ.BasisZ);
            XYZ rotationCenter = new Vector(face.Center).ToRevitXYZ();

            return rotationAxis.IsZeroLength()
                ? Transform.Identity
                : Transform.CreateRotationAtPoint(rotationAxis, rotationAngle, rotationCenter);
        }

        /// <summary>
        /// Returns (0, 0) when there are no points.
        /// </summary>
        private (double minZ, double maxZ) CalculateZExtents(Transform rotationTransform)
        {
            var zValues = _FacesByArea.Values
                .SelectMany(faces => faces)
                .SelectMany(face => face.CurveLoops)
                .SelectMany(loop => loop.Cast<Autodesk.Revit.DB.Curve>())
                .SelectMany(edge => edge.Tessellate())
                .Select(point => rotationTransform.OfPoint(point).Z)
                .ToArray();

            return zValues.Any() ? (zValues.Min(), zValues.Max()) : (0, 0);
        }

        /// <summary>
        /// Evaluates the face at the two corners of its UV bounding box and returns their midpoint;
        /// on a curved face this point need not lie on the face.
        /// </summary>
        private XYZ GetFaceCenter(Face face)
        {
            BoundingBoxUV bbox = face.GetBoundingBox();
            XYZ min = face.Evaluate(bbox.Min);
            XYZ max = face.Evaluate(bbox.Max);

            return (min + max) / 2;
        }

        /// <summary>
        /// Sets _RotationTransform and _InversedRotationTransform as a side effect. Every
        /// tessellated face point is turned by -_Rotation, which brings the main normal onto -X, so
        /// the returned box holds the thickness along X and the length along Y.
        /// </summary>
        private BoundingBoxXYZ RetrieveWallBoundingBox()
        {
            _RotationTransform = Transform.CreateRotation(XYZ.BasisZ, _Rotation);
            _InversedRotationTransform = _RotationTransform.Inverse;

            var vectors = new List<Vector>();

            foreach (var faceGroup in _FacesByArea.Values)
            {
                foreach (var face in faceGroup)
                {
                    foreach (var edgeLoop in face.CurveLoops)
                    {
                        foreach (var edge in edgeLoop)
                        {
                            foreach (var point in edge.Tessellate())
                            {

                                XYZ transformedPoint = _InversedRotationTransform.OfPoint(point);
                                vectors.Add(new Vector(transformedPoint.X, transformedPoint.Y, transformedPoint.Z));

                            }
                        }
                    }
                }
            }

            var boundingBox = new Library.BoundingBox(vectors);

            return new BoundingBoxXYZ
            {
                Max = new XYZ(boundingBox.Max.X, boundingBox.Max.Y, boundingBox.Max.Z),
                Min = new XYZ(boundingBox.Min.X, boundingBox.Min.Y, boundingBox.Min.Z)
            };
        }

        /// <summary>
        /// Builds the four bottom corners at Min.Z in the aligned frame and turns them back. For
        /// example, Min (0,0,0) and Max (0.3,5,3) give Min plus (0,5,0), (0.3,0,0) and (0.3,5,0)
        /// before the rotation. The corners stay in element coordinates; GetBottomContourPoints
        /// applies _Transform on export.
        /// </summary>
        private void SetMinBoundingBoxPoints()
        {
            if (_MainBoundingBox == null)
            {
                return;
            }

            XYZ start = _MainBoundingBox.Min;
            XYZ end = _MainBoundingBox.Max;

            XYZ p_0_1_0 = new XYZ(start.X, end.Y, start.Z);
            XYZ p_0_0_1 = new XYZ(end.X, start.Y, start.Z);
            XYZ p_0_1_1 = new XYZ(end.X, end.Y, start.Z);

            _Point_0_0_0 = _RotationTransform.OfPoint(_MainBoundingBox.Min);
            _Point_0_1_0 = _RotationTransform.OfPoint(p_0_1_0);
            _Point_0_0_1 = _RotationTransform.OfPoint(p_0_0_1);
            _Point_0_1_1 = _RotationTransform.OfPoint(p_0_1_1);
        }

        /// <summary>
        /// Builds a center line from the bottom rectangle of the aligned box: the two shorter
        /// opposite sides are paired and their midpoints joined, so the line runs along the longer
        /// side through the middle of the thickness. For example, Min (0,0,0) and Max (0.3,5,3)
        /// pair the 0.3 sides and give (0.15,0,0) to (0.15,5,0) before rotation. Equal sides pair
        /// the sides along Y. Throws when both midpoints coincide.
        /// </summary>
        private void GetWallCurveByGeometry()
        {
            if (_Curve != null)
            {
                return;
            }

            if (_MainBoundingBox == null)
            {
                return;
            }

            XYZ po000 = _MainBoundingBox.Min;
            XYZ po101 = new XYZ(_MainBoundingBox.Max.X, _MainBoundingBox.Max.Y, po000.Z);
            XYZ po011 = new XYZ(po000.X, po101.Y, po000.Z);
            XYZ po110 = new XYZ(po101.X, po000.Y, po000.Z);

            // Rotation keeps distances, so comparing side lengths after rotating gives the same
            // pairing.
            po000 = _RotationTransform.OfPoint(po000);
            po101 = _RotationTransform.OfPoint(po101);
            po011 = _RotationTransform.OfPoint(po011);
            po110 = _RotationTransform.OfPoint(po110);

            Line curve_0 = Line.CreateBound(po000, po011);
            Line curve_1 = Line.CreateBound(po110, po101);

            if (po000.DistanceTo(po110) < po000.DistanceTo(po011))
            {
                curve_0 = Line.CreateBound(po000, po110);
                curve_1 = Line.CreateBound(po011, po101);
            }

            XYZ midPoint_0 = curve_0.Evaluate(0.5, true);
            XYZ midPoint_1 = curve_1.Evaluate(0.5, true);

            if (midPoint_0.DistanceTo(midPoint_1) < Constants.REVIT_EPS)
            {
                throw new Exception();
            }

            _Curve = Line.CreateBound(midPoint_0, midPoint_1);
            _CurveType = _Curve.GetType().ToString();
        }

        /// <summary>
        /// Builds a vertical rectangle on the center line from _BottomElevationByFace up by
        /// _Height, plus the main face's edge loops in _Transform space. All of them are turned 90°
        /// about the line direction through its midpoint so they lie flat. Returns an empty list
        /// when the face, face bottom or height is missing, when the height is below 1e-8, or when
        /// the line's ends coincide in plan.
        /// </summary>
        private List<List<Curve>> CollectEdgeLoops(CloudElement linkedElement)
        {
            List<List<Curve>> edgeLoops = new();

            if (_WallFace == null || _BottomElevationByFace == null || _Height == null)
            {
                return edgeLoops;
            }

            if ((double)_Height < 1e-8)
            {
                return edgeLoops;
            }

            XYZ wallCurveStart = _Transform.OfPoint(_Curve.GetEndPoint(0));
            XYZ wallCurveEnd = _Transform.OfPoint(_Curve.GetEndPoint(1));

            wallCurveStart = new XYZ(wallCurveStart.X, wallCurveStart.Y, (double)_BottomElevationByFace);
            wallCurveEnd = new XYZ(wallCurveEnd.X, wallCurveEnd.Y, (double)_BottomElevationByFace);

            if (wallCurveStart.DistanceTo(wallCurveEnd) < 1e-8)
            {
                return edgeLoops;
            }

            XYZ centerXY = (wallCurveStart + wallCurveEnd) / 2;
            Transform rotationTransform = Transform.CreateRotationAtPoint((wallCurveEnd - wallCurveStart).Normalize(), Math.PI / 2, centerXY);

            XYZ end = new XYZ(wallCurveEnd.X, wallCurveEnd.Y, wallCurveEnd.Z + (double)_Height);
            XYZ start = new XYZ(wallCurveStart.X, wallCurveStart.Y, wallCurveStart.Z + (double)_Height);
            List<Curve> contour = new()
            {
                Line.CreateBound(wallCurveStart, wallCurveEnd),
                Line.CreateBound(wallCurveEnd, end),
                Line.CreateBound(end, start),
                Line.CreateBound(start, wallCurveStart)
            };

            edgeLoops.Add(GetRotatedCurves(contour, rotationTransform));

            List<List<Curve>> wallFaceEdges = GetTransformedFaceEdges(WallFace);

            if (wallFaceEdges.Count == 0)
            {
                return edgeLoops;
            }

            foreach (List<Curve> edges in wallFaceEdges)
            {
                edgeLoops.Add(GetRotatedCurves(edges, rotationTransform));
            }

            return edgeLoops;
        }

        /// <summary>
        /// Повернуть кривые по трансформации
        /// </summary>
        /// <param name="edges">Начальные кривые</param>
        /// <param name="rotationTransform">Трансформация</param>
        /// <returns>Повернутые кривые</returns>
        private List<Curve> GetRotatedCurves(List<Curve> edges, Transform rotationTransform)
        {
            // Only endpoints are kept, so any curved edge becomes its chord; Line.CreateBound
            // throws when the two ends are too close together.
            List<Curve> rotatedCurves = new();

            foreach (Curve wallEdge in edges)
            {
                var rotatedWallEdge = Line.CreateBound(
                    rotationTransform.OfPoint(wallEdge.GetEndPoint(0)),
                    rotationTransform.OfPoint(wallEdge.GetEndPoint(1)));
                rotatedCurves.Add(rotatedWallEdge);
            }

            return rotatedCurves;
        }

        /// <summary>
        /// Returns no loops unless the main face, the face bottom and the face buckets exist and
        /// the curve type is a Line; curtain walls take the curtain path, others the simple path.
        /// </summary>
        private List<List<XYZ>> CollectWallLoops(CloudElement linkedElement)
        {
            if (_WallFace == null || !_BottomElevationByFace.HasValue || _FacesByArea.Count == 0)
                return new List<List<XYZ>>();

            return _CurveType != LineCurveTypeName
                ? new List<List<XYZ>>()
                : IsCurtain
                  ? CollectCurtainWallLoops(linkedElement)
                  : CollectSimpleWallLoops();
        }

        /// <summary>
        /// Flattens the main face plus the same-direction faces into one FlatPolygon and reads its
        /// contour tree. Only even depths are taken as outlines, and each outline's direct children
        /// are stored as its cuts and also returned; an outline at depth 0 with two children yields
        /// two loops.
        /// </summary>
        private List<List<XYZ>> CollectSimpleWallLoops()
        {
            var (rotationTransform, inverseTransform, facesInSameDirection) = CreateWallLoopContext();

            var facePointsList = GetTransformedFacePoints(WallFace);
            foreach (var face in facesInSameDirection)
            {
                facePointsList.AddRange(GetTransformedFacePoints(face));
            }
            FlatPolygon flatPolygon = new(facePointsList, rotationTransform);
            // The WallFace entry is created or emptied, so a repeated call starts fresh.
            if (!_PolysAndCutsByFace.ContainsKey(WallFace))
                _PolysAndCutsByFace.Add(WallFace, new Dictionary<List<XYZ>, List<List<XYZ>>>());
            else
                _PolysAndCutsByFace[WallFace].Clear();

            var result = new List<List<XYZ>>();
            foreach (var level in flatPolygon.PolygonTreeNodesByDepth)
            {
                if (level.Key % 2 != 0)
                    continue; // Пропускаем нечётные уровни

                foreach (var node in level.Value)
                {
                    var contourPoints = ConvertContourToPoints(node.Contour, flatPolygon, inverseTransform);

                    if (!_PolysAndCutsByFace[WallFace].ContainsKey(contourPoints))
                        _PolysAndCutsByFace[WallFace].Add(contourPoints, new List<List<XYZ>>());

                    foreach (var child in node.Childs)
                    {
                        var childPoints = ConvertContourToPoints(child.Contour, flatPolygon, inverseTransform);
                        _PolysAndCutsByFace[WallFace][contourPoints].Add(childPoints);
                        result.Add(childPoints);
                    }
                }
            }

            // Replaces the Z-rotation inverse set by RetrieveWallBoundingBox;
            // GetInversedRotationTransform exports this value.
            _InversedRotationTransform = inverseTransform;
            return result;
        }

        /// <summary>
        /// Sorts the curtain wall's same-direction faces into solids and cuts by the element
        /// hosting each face, unions the solids and subtracts the cuts. It then reads outlines and
        /// cuts as the simple path does. The panel color with the largest summed face area replaces
        /// _Color, and the first solid's face supplies the width stored for WallFace.
        /// </summary>
        private List<List<XYZ>> CollectCurtainWallLoops(CloudElement linkedElement)
        {
            var (rotationTransform, inverseTransform, facesInSameDirection) = CreateWallLoopContext();
            var polygons = new Dictionary<TCFace, FlatPolygon>();
            var cutPolygons = new List<FlatPolygon>();

            var facesByHostElementId = _FacesByArea.Values
                .SelectMany(f => f)
                .GroupBy(f => f.HostElementId)
                .ToDictionary(g => g.Key, g => g.ToArray());

            var panelMullionIds = ((Wall)linkedElement.Element).CurtainGrid
                .GetPanelIds()
                .Concat(((Wall)linkedElement.Element).CurtainGrid.GetMullionIds())
                .ToArray();

            // Maps each panel or mullion to the id of its host panel when FindHostPanel returns
            // one, and otherwise to itself; faces are matched below against these chosen ids.
            Dictionary<int, ElementId> hostPanelsWithCurtainWallAsHost = new();
            foreach (ElementId panelMullionId in panelMullionIds)
            {
                if (!hostPanelsWithCurtainWallAsHost.ContainsKey(panelMullionId.IntegerValue))
                {
                    Element element = linkedElement.Document.GetElement(panelMullionId);
                    ElementId hostPanelItemId = ElementId.InvalidElementId;
                    if (element is Panel panel)
                    {
                        hostPanelItemId = panel.FindHostPanel();
                    }
                    var itemId = hostPanelItemId != ElementId.InvalidElementId ? hostPanelItemId : panelMullionId;
                    hostPanelsWithCurtainWallAsHost[itemId.IntegerValue] = itemId;
                }
            }

            Dictionary<int, double> colorWeight = new();

            // Only faces whose host id is a key above are classified. Opaque panels and walls
            // become solids, panels without an opaque material and windows or doors become cuts,
            // and other hosts become solids when they have faces.
            foreach (TCFace face in facesInSameDirection)
            {
                var hostElementId = face.HostElementId;
                if (hostPanelsWithCurtainWallAsHost.ContainsKey(hostElementId))
                {
                    Element element = linkedElement.Document.GetElement(hostPanelsWithCurtainWallAsHost[hostElementId]);

                    var category = element.Category;
                    var builtInCategory = (BuiltInCategory)(category?.Id.IntegerValue ?? -1);

                    if (element is Panel)
                    {
                        Panel panel = (Panel)element;
                        var materialIds = panel.GetMaterialIds(false);
                        bool hasOpaqueMaterial = materialIds
                            .Select(mId => linkedElement.Document.GetElement(mId))
                            .Where(m => m is Material)
                            .Cast<Material>()
                            .Any(m => m.Transparency == 0);

                        if (hasOpaqueMaterial && facesByHostElementId.TryGetValue(hostElementId, out var panelFaces))
                        {
                            polygons.Add(face, new FlatPolygon(GetTransformedFacePoints(face), rotationTransform));
                            int? panelColor = null;
                            if (face.MaterialElementId != ElementId.InvalidElementId)
                            {
                                panelColor = face.MaterialElementId.GetHexColor(linkedElement.Document);
                            }

                            if (panelColor.HasValue)
                            {
                                if (!colorWeight.ContainsKey(panelColor.Value))
                                    colorWeight[panelColor.Value] = 0;

                                // Face areas are summed per color. For example, color A on faces
                                // of area 1 and 2 and color B on a face of area 5 give A 3 and B
                                // 5, so B is chosen later.
                                colorWeight[panelColor.Value] += face.Area;
                            }

                        }
                        else cutPolygons.Add(new FlatPolygon(GetTransformedFacePoints(face), rotationTransform));
                    }

                    else if (element is Wall)
                    {
                        polygons.Add(face, new FlatPolygon(GetTransformedFacePoints(face), rotationTransform));
                    }

                    else
                    {
                        if (builtInCategory == BuiltInCategory.OST_Windows || builtInCategory == BuiltInCategory.OST_Doors)
                        {
                            cutPolygons.Add(new FlatPolygon(GetTransformedFacePoints(face), rotationTransform));
                        }
                        else
                        {
                            if (facesByHostElementId.TryGetValue(hostElementId, out var faces__))
                            {
                                polygons.Add(face, new FlatPolygon(GetTransformedFacePoints(face), rotationTransform));
                            }
                        }
                    }
                }
            }
            // Without solid faces there are no loops, and _Color keeps its constructor value.
            if (polygons.Count == 0)
            {
                return new List<List<XYZ>>();
            }

            if (colorWeight.Count > 0)
            {
                _Color = colorWeight.Aggregate((l, r) => l.Value > r.Value ? l : r).Key;
            }

            // Starts from an empty polygon, unions every solid in turn, then subtracts every cut.
            FlatPolygon flatPolygon = new();
            foreach (var polygon in polygons)
            {
                flatPolygon = flatPolygon.PerformOperation(polygon.Value, OperationType.UNION);
            }

            foreach (var polygon in cutPolygons)
            {
                flatPolygon = flatPolygon.PerformOperation(polygon, OperationType.CUT);
            }
            var result = new List<List<XYZ>>();
            // The width is measured from the first dictionary entry's face and stored under
            // WallFace.
            var currentWallFace = polygons.ElementAt(0).Key;
            var wallWidth = GetWidthByFace(currentWallFace, rotationTransform);

            foreach (var level in flatPolygon.PolygonTreeNodesByDepth)
            {
                if (level.Key % 2 != 0)
                    continue; // Пропускаем нечётные уровни


                foreach (var node in level.Value)
                {
                    List<XYZ> contourPoints = ConvertContourToPoints(node.Contour, flatPolygon, inverseTransform);

                    // WallFace gets its width and contour map once; later outlines reuse them.
                    if (!_PolysAndCutsByFace.ContainsKey(WallFace))
                    {
                        _WidthByFace.Add(WallFace, wallWidth);
                        _PolysAndCutsByFace.Add(WallFace, new Dictionary<List<XYZ>, List<List<XYZ>>>());
                    }
                    else if (!_WidthByFace.ContainsKey(WallFace))
                    {
                        _WidthByFace.Add(WallFace, wallWidth);
                    }

                    if (!_PolysAndCutsByFace[WallFace].ContainsKey(contourPoints))
                    {
                        _PolysAndCutsByFace[WallFace].Add(contourPoints, new List<List<XYZ>>());
                    }

                    foreach (List<IntPoint> curtainWallContour in node.Childs.Select(n => n.Contour))
                    {
                        var cutPoints = ConvertContourToPoints(curtainWallContour, flatPolygon, inverseTransform);
                        _PolysAndCutsByFace[WallFace][contourPoints].Add(cutPoints);
                        result.Add(cutPoints);
                    }
                }
            }

            _InversedRotationTransform = inverseTransform;
            return result;
        }

        /// <summary>
        /// Logs at debug level and returns no loops.
        /// </summary>
        private List<List<XYZ>> CollectOtherWallLoops(CloudElement linkedElement)
        {
            Log.Debug("CollectWallLoops fallback for non-linear wall {WallId}", linkedElement.Id);
            return new List<List<XYZ>>();
        }

        /// <summary>
        /// Each integer point is converted to UV by the polygon, placed at _BottomElevationByFace
        /// in the flat frame, and turned back upright by the inverse transform. The cast throws if
        /// _BottomElevationByFace is null.
        /// </summary>
        private List<XYZ> ConvertContourToPoints(List<IntPoint> contour, FlatPolygon polygon, Transform inversedTransform)
        {
            //Внешний контур в координаты родительской грани
            List<XYZ> contourPoints = new();

            foreach (var point in contour)
            {
                UV nestedWallsContourPoints = polygon.ConvertPoint(point);
                XYZ pointForTransform = new XYZ(nestedWallsContourPoints.U, nestedWallsContourPoints.V, (double)_BottomElevationByFace);
                contourPoints.Add(inversedTransform.OfPoint(pointForTransform));
            }

            return contourPoints;
        }

        /// <summary>
        /// Builds the flattening rotation: 90° about the horizontal direction of the center line,
        /// through its midpoint at _BottomElevationByFace, which lays the wall plane flat at that
        /// height. _BottomElevation must be set because of the casts. Also returns faces whose
        /// normal matches the main normal within 1e-8 radians. For non-curtain walls, faces with
        /// the main face's area are left out, so the simple path does not add the main face twice.
        /// </summary>
        private (Transform rotationTransform, Transform inversedTransform, TCFace[] sameDirectionFaces) CreateWallLoopContext()
        {
            XYZ wallCenter = _Transform.OfPoint(_Curve.GetEndPoint(0));
            wallCenter = new XYZ(wallCenter.X, wallCenter.Y, (double)_BottomElevation);
            XYZ wallCurveEnd = _Transform.OfPoint(_Curve.GetEndPoint(1));
            wallCurveEnd = new XYZ(wallCurveEnd.X, wallCurveEnd.Y, (double)_BottomElevation);

            Vector majorPointForXYLocationByFace = new(wallCenter.X, wallCenter.Y, (double)_BottomElevationByFace);
            Vector minorPointForXYLocationByFace = new(wallCurveEnd.X, wallCurveEnd.Y, (double)_BottomElevationByFace);
            XYZ rotationCenter = majorPointForXYLocationByFace.CenterPoint(minorPointForXYLocationByFace).ToRevitXYZ();
            Transform rotationTransform = Transform.CreateRotationAtPoint((wallCenter - wallCurveEnd).Normalize(), Math.PI / 2, rotationCenter);

            Transform inversedTransform = rotationTransform.Inverse;
            var sameDirectionFaces = new List<TCFace>();
            var wallFaces = _FacesByArea.Values.SelectMany(f => f);
            foreach (TCFace face in wallFaces)
            {
                if (IsCurtain || Math.Abs(face.Area - _WallFace.Area) >= 1e-8)
                    if (face.Normal.AngleTo(_WallFace.Normal) <= 1e-8)
                        sameDirectionFaces.Add(face);
            }

            return (rotationTransform, inversedTransform, sameDirectionFaces.ToArray());
        }

        /// <summary>
        /// Вычисляет толщину по грани в повёрнутой системе координат
        /// </summary>
        /// <param name="face">Грань</param>
        /// <param name="rotTrans">Трансформация поворота</param>
        /// <returns>Толщина</returns>
        private double GetWidthByFace(TCFace face, Transform rotTrans)
        {
            // Uses every tessellated edge of the face's whole solid, so the Z spread after the
            // flattening rotation is the solid's depth along the wall normal; a panel 0.05 thick
            // gives 0.05. A solid with no edges returns positive infinity.
            double min = double.PositiveInfinity,
                max = double.NegativeInfinity;

            foreach (Face bottomFace in face.Solid.Faces)
            {
                foreach (EdgeArray contour in bottomFace.EdgeLoops)
                {
                    foreach (Edge edge in contour)
                    {
                        foreach (var point in edge.AsCurve().Tessellate())
                        {
                            XYZ newPointPosition = rotTrans.OfPoint(point);
                            min = Math.Min(newPointPosition.Z, min);
                            max = Math.Max(newPointPosition.Z, max);
                        }
                    }
                }
            }
            return Math.Abs(max - min);
        }

        /// <summary>
        /// Uses the first layer material or a category material, and falls back to 10066329 when
        /// GetHexColor yields null.
        /// </summary>
        private int GetElementColor(CompoundStructure structure)
        {
            var element = _LinkedElement.Element;
            var firstMaterialId = GetFirstLayerMaterialId(element, structure);
            return firstMaterialId.GetHexColor(element.Document) ?? 10066329;
        }

        /// <summary>
        /// A null structure gives an invalid id without trying the category; an empty structure, or
        /// a first layer without a material, falls back to the category.
        /// </summary>
        private ElementId GetFirstLayerMaterialId(Element element, CompoundStructure compoundStructure)
        {
            if (compoundStructure == null)
                return ElementId.InvalidElementId;

            var firstLayerMaterialId = compoundStructure.LayerCount > 0
                                       ? compoundStructure.GetMaterialId(0)
                                       : ElementId.InvalidElementId;

            if (firstLayerMaterialId != ElementId.InvalidElementId)
                return firstLayerMaterialId;

            return GetBaseMaterialIdForElement(element);
        }

        /// <summary>
        /// Checks the category material, then only the direct parent category's material; an
        /// invalid id results when neither has one.
        /// </summary>
        private ElementId GetBaseMaterialIdForElement(Element element)
        {
            var materialId = ElementId.InvalidElementId;

            var category = element.Category;
            if (category != null)
            {
                var material = category.Material;
                if (material != null)
                {
                    materialId = material.Id;
                }
                else
                {
                    category = category.Parent;
                    if (category != null)
                    {
                        material = category.Material;
                        if (material != null)
                        {
                            materialId = material.Id;
                        }
                    }
                }
            }

            return materialId;
        }

        /// <summary>
        /// Lines are transformed as they are. Any other curve is split with CurveSplitter into
        /// pieces of 1 mm target length, and each piece becomes a straight line in _Transform
        /// space.
        /// </summary>
        private List<List<Curve>> GetTransformedFaceEdges(TCFace face)
        {
            List<List<Curve>> edgeLoops = new();

            foreach (List<Curve> curveLoop in face.CurveLoops)
            {
                List<Curve> transformedCurveLoop = [];
                foreach (Curve curve in curveLoop)
                {
                    if (curve is Line)
                    {
                        Line transformedCurve = Line.CreateBound(_Transform.OfPoint(curve.GetEndPoint(0)), _Transform.OfPoint(curve.GetEndPoint(1)));
                        transformedCurveLoop.Add(transformedCurve);
                    }
                    else
                    {
                        var length = UnitUtils.ConvertToInternalUnits(1, UnitTypeId.Millimeters);

                        foreach (var segment in CurveSplitter.Split(curve, length))
                        {
                            Line line_0_0 = Line.CreateBound(
                                _Transform.OfPoint(segment.StartPoint.ToRevitXYZ()),
                                _Transform.OfPoint(segment.EndPoint.ToRevitXYZ()));
                            transformedCurveLoop.Add(line_0_0);
                        }
                    }
                }
                edgeLoops.Add(transformedCurveLoop);
            }

            return edgeLoops;
        }

        /// <summary>
        /// Each curve adds both its start and end point, so shared corners appear twice; a loop of
        /// four lines gives eight points.
        /// </summary>
        private List<List<Vector>> GetTransformedFacePoints(TCFace face)
        {
            List<List<Vector>> edgeLoops = new();

            foreach (List<Curve> curveLoop in face.CurveLoops)
            {
                List<Vector> transformedCurveLoop = [];
                foreach (Curve curve in curveLoop)
                {
                    if (curve is Line)
                    {
                        transformedCurveLoop.Add(new Vector(_Transform.OfPoint(curve.GetEndPoint(0))));
                        transformedCurveLoop.Add(new Vector(_Transform.OfPoint(curve.GetEndPoint(1))));
                    }
                    else
                    {
                        var length = UnitUtils.ConvertToInternalUnits(1, UnitTypeId.Millimeters);

                        foreach (var segment in CurveSplitter.Split(curve, length))
                        {
                            transformedCurveLoop.Add(new Vector(_Transform.OfPoint(segment.StartPoint.ToRevitXYZ())));
                            transformedCurveLoop.Add(new Vector(_Transform.OfPoint(segment.EndPoint.ToRevitXYZ())));
                        }
                    }
                }
                edgeLoops.Add(transformedCurveLoop);
            }

            return edgeLoops;
        }

        /// <summary>
        /// Преобразует данные о стене в объект JSON
        /// 
        /// Пример:
        /// {
        ///  "elementGuid": "F1_G_047-257fc26b-3358-4caf-910d-cae439e7b117-0003c578",
        ///  "byOffset": null,
        ///  "height": 5.89501222432692,
        ///  "topElevation": 9.09501214818691,
        ///  "bottomElevation": 3.1999999956296648,
        ///  "bottomContourPoints": {
        ///    "point_0_0_0": {
        ///      "x": 0.413895929751845,
        ///      "y": 0.44021881067010871,
        ///      "z": 3.1999999956296648
        ///    },
        ///    "point_0_1_0": {
        ///      "x": -0.11812088416032746,
        ///      "y": 0.93562015059411962,
        ///      "z": 3.1999999956296648
        ///    },
        ///    "point_0_0_1": {
        ///      "x": 0.66194445589329875,
        ///      "y": -0.4718025003962138,
        ///      "z": 3.1999999956296648
        ///    },
        ///    "point_0_1_1": {
        ///      "x": 0.12990947197112623,
        ///      "y": 0.021209024650896577,
        ///      "z": 3.1999999956296648
        ///    }
        ///  },
        ///  "curve": {
        ///    "points": [
        ///      {
        ///        "x": 0.13475522492401227,
        ///        "y": 0.45431207653257723,
        ///        "z": 3.1999999956296648
        ///      },
        ///      {
        ///        "x": 0.33387203688737195,
        ///        "y": -0.16062535089943533,
        ///        "z": 3.1999999956296648
        ///      }
        ///    ],
        ///    "type": "Autodesk.Revit.DB.Line"
        ///  },
        ///  "wallTypeGuid": "437ca4aafaf65a4edaae45d838a52d130515a9afaabc41bb8de88a63d82b7a45-0004ae2800160c19",
        ///  "normal": {
        ///    "x": 0.94437437941534727,
        ///    "y": 0.32896384978414145,
        ///    "z": 0
        ///  },
        ///  "geometry": [
        ///    {
        ///      "points": [
        ///        {
        ///          "x": 0.32503105907361407,
        ///          "y": -0.49860172907029691,
        ///          "z": 3.1999999956296648
        ///        },
        ///        {
        ///          "x": 0.30247862777884553,
        ///          "y": -0.42195103801956994,
        ///          "z": 3.1999999956296648
        ///        }
        ///      ]
        ///    },
        ///    {
        ///      "points": [
        ///        {
        ///          "x": 0.13475522492401227,
        ///          "y": 0.45431207653257723,
        ///          "z": 3.1999999956296648
        ///        },
        ///        {
        ///          "x": 0.1117227936292437,
        ///          "y": 0.37766138548185026,
        ///          "z": 3.1999999956296648
        ///        }
        ///      ]
        ///    },
        ///    {
        ///      "points": [
        ///        {
        ///          "x": 0.1117227936292437,
        ///          "y": 0.37766138548185026,
        ///          "z": 3.1999999956296648
        ///        },
        ///        {
        ///          "x": 0.30247862777884553,
        ///          "y": -0.42195103801956994,
        ///          "z": 3.1999999956296648
        ///        }
        ///      ]
        ///    },
        ///    {
        ///      "points": [
        ///        {
        ///          "x": 0.30247862777884553,
        ///          "y": -0.42195103801956994,
        ///          "z": 3.1999999956296648
        ///        },
        ///        {
        ///          "x": 0.32503105907361407,
        ///          "y": -0.49860172907029691,
        ///          "z": 3.1999999956296648
        ///        }
        ///      ]
        ///    },
        ///    {
        ///      "points": [
        ///        {
        ///          "x": 0.32503105907361407,
        ///          "y": -0.49860172907029691,
        ///          "z": 3.1999999956296648
        ///        },
        ///        {
        ///          "x": 0.1117227936292437,
        ///          "y": 0.37766138548185026,
        ///          "z": 3.1999999956296648
        ///        }
        ///      ]
        ///    },
        ///    {
        ///      "points": [
        ///        {
        ///          "x": 0.1117227936292437,
        ///          "y": 0.37766138548185026,
        ///          "z": 3.1999999956296648
        ///        },
        ///        {
        ///          "x": 0.13475522492401227,
        ///          "y": 0.45431207653257723,
        ///          "z": 3.1999999956296648
        ///        }
        ///      ]
        ///    },
        ///    {
        ///      "points": [
        ///        {
        ///          "x": 0.30247862777884553,
        ///          "y": -0.42195103801956994,
        ///          "z": 3.1999999956296648
        ///        },
        ///        {
        ///          "x": 0.31658083018403341,
        ///          "y": -0.3341910461325778,
        ///          "z": 3.1999999956296648
        ///        }
        ///      ]
        ///    },
        ///    {
        ///      "points": [
        ///        {
        ///          "x": 0.31658083018403335,
        ///          "y": -0.33419104613257775,
        ///          "z": 3.1999999956296648
        ///        },
        ///        {
        ///          "x": 0.33387203688737195,
        ///          "y": -0.16062535089943533,
        ///          "z": 3.1999999956296648
        ///        }
        ///      ]
        ///    },
        ///    {
        ///      "points": [
        ///        {
        ///          "x": 0.33387203688737195,
        ///          "y": -0.16062535089943533,
        ///          "z": 3.1999999956296648
        ///        },
        ///        {
        ///          "x": 0.13475522492401227,
        ///          "y": 0.45431207653257723,
        ///          "z": 3.1999999956296648
        ///        }
        ///      ]
        ///    },
        ///    {
        ///      "points": [
        ///        {
        ///          "x": 0.13475522492401227,
        ///          "y": 0.45431207653257723,
        ///          "z": 3.1999999956296648
        ///        },
        ///        {
        ///          "x": 0.33387203688737195,
        ///          "y": -0.16062535089943533,
        ///          "z": 3.1999999956296648
        ///        }
        ///      ]
        ///    }
        ///  ],
        ///  "insertionGuids": [],
        ///  "demolitionPhaseGuid": null,
        ///  "color": 4473924
        ///}
        /// </summary>
        /// <returns>Данные о стене в формате JSON</returns>
        public override JObject ToJsonObject()
        {
            // Gives each face with a material a CloudMaterial, packing red, green and blue as one
            // hex number; 255, 128, 0 give FF8000, which is 16744448. If the id is not a Material,
            // the failure is swallowed and no CloudMaterial is set.
            if (AllFaces.Any())
            {
                foreach (var face in AllFaces)
                {
                    if (!face.MaterialElementId.Equals(ElementId.InvalidElementId))
                    {
                        Material material = null;
                        int? rgb = default;
                        int? transparency = default;

                        try
                        {
                            material = _LinkedElement.Document.GetElement(face.MaterialElementId) as Material;
                            var hex = $"{material.Color.Red:X2}{material.Color.Green:X2}{material.Color.Blue:X2}";
                            rgb = int.Parse(hex, System.Globalization.NumberStyles.HexNumber);
                            transparency = material.Transparency;

                        }
                        catch { }

                        if (material != null)
                        {
                            face.CloudMaterial = new CloudMaterial(material.Name, 0, 1, rgb, transparency);
                        }
                    }
                }
            }

            // Lengths are divided by 3.281, and null values stay null. The three general boxes use
            // identity and then _DocTransform, while mainBoundingBox is passed _Transform and
            // _RotationTransform. The normal is carried by OfVector, so translations do not affect
            // it.
            JObject jsonObject = new()
            {
                {"elementGuid", GUID },
                {"levelGuid", _LevelGUID },
                {"baseOffset", _BaseOffset / 3.281 },
                {"geometryBoundingBox", GeometryUtils.BboxToJsonObject(_GeometryBoundingBox, Transform.Identity, _DocTransform) },
                {"computedBoundingBox", GeometryUtils.BboxToJsonObject(_ComputedBoundingBox, Transform.Identity, _DocTransform) },
                {"standardBoundingBox", GeometryUtils.BboxToJsonObject(_BoundingBox, Transform.Identity, _DocTransform) },
                {"topLevelGuid", _TopLevelGUID },
                {"topLevelOffset", _TopLevelOffset / 3.281 },
                {"height", _Height / 3.281 },
                {"topElevationByFace", _TopElevationByFace / 3.281 },
                {"bottomElevationByFace", _BottomElevationByFace / 3.281 },
                {"mainBoundingBox", GeometryUtils.BboxToJsonObject(_MainBoundingBox, _Transform, _RotationTransform) },
                {"bottomContourPoints", GetBottomContourPoints()},
                {"curve", CreateCurveObject() },
                {"wallTypeGuid", _WallTypeGuid },
                {"normal", _Normal != null ? new Vector(_DocTransform.OfVector((_Transform).OfVector(_Normal))).ToJsonObject() : null  },
                {"geometry", GetGeometry() },
                {"insertionGuids", GetInsertionGuidsAsJArray() },
                {"demolitionPhaseGuid", _DemolitionPhaseGUID },
                {"color", _Color },
                {"roomBounding", _RoomBounding }
            };

            return jsonObject;
        }

        /// <summary>
        /// Corners go through _Transform and then _DocTransform; a corner is null in the JSON when
        /// SetMinBoundingBoxPoints never ran.
        /// </summary>
        private JObject GetBottomContourPoints()
        {
            return new JObject
            {
                { "point_0_0_0", _Point_0_0_0 != null ? new Vector(_DocTransform.OfPoint((_Transform.OfPoint(_Point_0_0_0)))).ToJsonObject() : null },
                { "point_0_1_0", _Point_0_1_0 != null ? new Vector(_DocTransform.OfPoint((_Transform.OfPoint(_Point_0_1_0)))).ToJsonObject() : null },
                { "point_0_0_1", _Point_0_0_1 != null ? new Vector(_DocTransform.OfPoint((_Transform.OfPoint(_Point_0_0_1)))).ToJsonObject() : null },
                { "point_0_1_1", _Point_0_1_1 != null ? new Vector(_DocTransform.OfPoint((_Transform.OfPoint(_Point_0_1_1)))).ToJsonObject() : null }
            };
        }

        /// <summary>
        /// Only the three basis vectors are written; the transform's origin is not.
        /// </summary>
        private JObject GetInversedRotationTransform()
        {
            JObject basisX = new()
            {
                { "x", _InversedRotationTransform.BasisX.X},
                { "y", _InversedRotationTransform.BasisX.Y},
                { "z", _InversedRotationTransform.BasisX.Z}
            };
            JObject basisY = new()
            {
                { "x", _InversedRotationTransform.BasisY.X},
                { "y", _InversedRotationTransform.BasisY.Y},
                { "z", _InversedRotationTransform.BasisY.Z}
            };
            JObject basisZ = new()
            {
                { "x", _InversedRotationTransform.BasisZ.X},
                { "y", _InversedRotationTransform.BasisZ.Y},
                { "z", _InversedRotationTransform.BasisZ.Z}
            };

            return new JObject
            {
                { "basisX", basisX },
                { "basisY", basisY },
                { "basisZ", basisZ }
            };
        }

        /// <summary>
        /// Needs _Curve set, because its endpoints are read. The normal is the center line
        /// direction crossed with +Z, so direction +X gives (0, -1, 0), and it is written with
        /// ToJsonObjectInFeet; contour points pass through _DocTransform only.
        /// </summary>
        private JObject GetFaceLoops()
        {
            Vector point_0_0 = new(_Transform.OfPoint(_Curve.GetEndPoint(0)));
            Vector point_0_1 = new(_Transform.OfPoint(_Curve.GetEndPoint(1)));

            CloudSegment wallCenterSegment = new(point_0_0, point_0_1);

            JArray contours = new();
            foreach (List<Curve> faceEdgeLoop in _FaceLoops)
            {
                JArray points = new();
                foreach (var edge in faceEdgeLoop)
                {
                    points.Add(new Vector(_DocTransform.OfPoint((edge.GetEndPoint(0)))).ToJsonObject());
                    points.Add(new Vector(_DocTransform.OfPoint(edge.GetEndPoint(1))).ToJsonObject());
                }
                JObject contour = new()
                {
                    { "points", points },
                };
                contours.Add(contour);
            }

            JObject jsonObject = new()
            {
                { "normal", new Vector(_DocTransform.OfPoint((_Transform.OfVector(wallCenterSegment.Direction.ToRevitXYZ().CrossProduct(XYZ.BasisZ))))).ToJsonObjectInFeet() },
                { "contours", contours }
            };

            return jsonObject;
        }

        private JArray GetInsertionGuidsAsJArray()
        {
            JArray jsonArray = new JArray();

            // Identifiers are copied in list order, duplicates included.
            foreach (string guid in InsertionsGUIDs)
            {
                jsonArray.Add(guid);
            }

            return jsonArray;
        }

        /// <summary>
        /// Получить геометрические данные стены в формате JSON
        /// </summary>
        /// <returns>Геометрические данные стены в формате JSON</returns>
        private JObject GetGeometry()
        {
            // The keys cuts, rotatedPolygon, rotatedCuts, inversedRotationTransform, face and
            // polysAndCuts are written on every call; allFaces is added only when the list has
            // items.
            JObject jsonObject = new();
            jsonObject["cuts"] = GetGeometryAsJArray();
            jsonObject["rotatedPolygon"] = GetWallPolygon();
            jsonObject["rotatedCuts"] = GetWallCuts();
            jsonObject["inversedRotationTransform"] = GetInversedRotationTransform();
            jsonObject["face"] = GetFaceLoops();
            jsonObject["polysAndCuts"] = GetPolygons();
            if (AllFaces != null && AllFaces.Any())
            {
                jsonObject.Add("allFaces", new JArray(AllFaces.Select(f => f.ToJsonObject(_Transform)).ToArray()));
            }
            return jsonObject;
        }

        /// <summary>
        /// Writes one JSON object per outline, with its points and its cut loops passed through
        /// _DocTransform. For curtain walls whose face key has a Material, color, transparency and
        /// width are added. The color uses the same hex packing as ToJsonObject, and a failed parse
        /// leaves 0.
        /// </summary>
        private JArray GetPolygons()
        {
            JArray polygons = new JArray();
            foreach (var polysAndCutsByFace in _PolysAndCutsByFace)
            {
                foreach (var polyAndCuts in polysAndCutsByFace.Value)
                {
                    JArray contours = [];
                    foreach (var point in polyAndCuts.Key)
                    {
                        contours.Add(new Vector(_DocTransform.OfPoint(point)).ToJsonObject());
                    }

                    JArray cuts = [];

                    foreach (List<XYZ> cutGroup in polyAndCuts.Value)
                    {
                        JArray cut = [];

                        foreach (XYZ cutPoint in cutGroup)
                        {
                            cut.Add(new Vector(_DocTransform.OfPoint(cutPoint)).ToJsonObject());
                        }

                        cuts.Add(cut);
                    }

                    var polyJson = new JObject
                    {
                        { "contour", contours },
                        { "cuts", cuts }
                    };
                    if (IsCurtain && polysAndCutsByFace.Key.MaterialElementId != ElementId.InvalidElementId)
                    {

                        if (_LinkedElement.Document.GetElement(polysAndCutsByFace.Key.MaterialElementId) is Material)
                        {
                            var material = _LinkedElement.Document.GetElement(polysAndCutsByFace.Key.MaterialElementId) as Material;
                            var redHex = material.Color.Red.ToString("X2");
                            var greenHex = material.Color.Green.ToString("X2");
                            var blueHex = material.Color.Blue.ToString("X2");
                            var combinedColorValue = redHex + greenHex + blueHex;
                            int imageColor;
                            int.TryParse(combinedColorValue, NumberStyles.HexNumber, null, out imageColor);

                            polyJson.Add(new JProperty("color", imageColor));
                            polyJson.Add(new JProperty("transparency", material.Transparency));
                            // The entry exists, because CollectCurtainWallLoops stores the width
                            // before adding that face's contour map.
                            polyJson.Add(new JProperty("width", _WidthByFace[polysAndCutsByFace.Key]));
                        }
                    }

                    polygons.Add(polyJson);
                }
            }

            return polygons;
        }

        private JArray GetGeometryAsJArray()
        {
            JArray jsonArray = new JArray();

            // Loops are already in _Transform space, so only _DocTransform is applied.
            foreach (List<XYZ> cutGroup in _Loops)
            {
                JArray cut = new JArray();

                foreach (XYZ cutPoint in cutGroup)
                {
                    cut.Add(new Vector(_DocTransform.OfPoint(cutPoint)).ToJsonObject());
                }

                JObject cutObject = new JObject
                {
                    { "points", cut }
                };

                jsonArray.Add(cutObject);
            }

            return jsonArray;
        }


        private JObject GetWallPolygon()
        {
            JObject wallPolygon = new JObject();
            JArray points = new JArray();

            // An empty polygon list gives an empty points array.
            foreach (XYZ point in _RotatedWallPolygon)
            {
                points.Add(new Vector(_DocTransform.OfPoint(point)).ToJsonObject());
            }

            wallPolygon["points"] = points;
            return wallPolygon;
        }

        private JArray GetWallCuts()
        {
            JArray jsonArray = new JArray();

            // Each cut group becomes one object with a points array, passed through _DocTransform
            // only.
            foreach (List<XYZ> cutGroup in _RotatedCuts)
            {
                JArray cut = new JArray();

                foreach (XYZ cutPoint in cutGroup)
                {
                    cut.Add(new Vector(_DocTransform.OfPoint(cutPoint)).ToJsonObject());
                }

                JObject cutObject = new JObject
                {
                    { "points", cut }
                };

                jsonArray.Add(cutObject);
            }

            return jsonArray;
        }

        private JObject CreateCurveObject()
        {
            // The points value is null when there is no curve.
            JObject jsonObjectCurve = new JObject
            {
                { "points", GetCurvePoints() },
                { "type", _CurveType }
            };

            return jsonObjectCurve;
        }

        /// <summary>
        /// Lines export their two ends, and other curves export Revit's tessellation; both go
        /// through _Transform and then _DocTransform.
        /// </summary>
        private JArray GetCurvePoints()
        {
            JArray jsonArray = new JArray();

            if (_Curve == null)
            {
                return null;
            }

            if (_Curve is Line)
            {
                jsonArray.Add(new Vector(_DocTransform.OfPoint((_Transform.OfPoint(_Curve.GetEndPoint(0))))).ToJsonObject());
                jsonArray.Add(new Vector(_DocTransform.OfPoint((_Transform.OfPoint(_Curve.GetEndPoint(1))))).ToJsonObject());
            }
            else
            {
                foreach (XYZ point in _Curve.Tessellate())
                {
                    jsonArray.Add(new Vector(_DocTransform.OfPoint((_Transform.OfPoint(point)))).ToJsonObject());
                }
            }

            return jsonArray;
        }

        /// <summary>
        /// Null when the linked element is not a Revit Wall.
        /// </summary>
        private Wall _Wall => _LinkedElement.Element as Wall;

        /// <summary>
        /// These casts throw InvalidOperationException while the nullable field is null.
        /// </summary>
        public override double BottomElevation => (double)_BottomElevation;
        public override double TopElevation => (double)_TopElevation;
        public double Height => (double)_Height;

        /// <summary>
        /// False while _WallType is null, as it is for non-Wall elements in the face-based
        /// constructor.
        /// </summary>
        public bool IsCurtain => _WallType != null && _WallType.Kind == WallKind.Curtain;
        /// <summary>
        /// _Thickness is assigned only in SetBorderElementLimits, so walls made by the face-based
        /// constructor report 0.
        /// </summary>
        public override double Thickness => _Thickness;
        public CloudSegment TopSegment => _TopSegment;


        /// <summary>
        /// Структура для хранения полигона и соответствующих точек контура.
        /// </summary>
        private struct PolygonAndPoints
        {
            public FlatPolygon Polygon;
            public List<XYZ> Points;
        }

        /// <summary>
        /// The base constructor handles the id and segment; then limits and thickness are set from
        /// parameters and geometry. The non-curtain path reads _Wall.WallType.Width, so it expects
        /// a Revit Wall.
        /// </summary>
        public CloudWall(int id, CloudElement linkedWallElement, CloudSegment segment, CloudArchitecture architecture) : base(id, linkedWallElement, segment, architecture)
        {
            _LinkedElement = linkedWallElement;
            _Architecture = architecture;
            _WallType = _Wall?.WallType;
            SetBorderElementLimits();
        }

        /// <summary>
        /// Limits are set first; curtain walls then take the default width from the architecture
        /// settings, and others take the width of their wall type.
        /// </summary>
        private void SetBorderElementLimits()
        {
            SetLimitationsByRevitParameters();

            if (IsCurtain)
            {
                _Thickness = _Architecture.Settings.DefaultCurtainWidth;
            }
            else
            {
                _Thickness = _Wall.WallType.Width;
            }
        }

        /// <summary>
        /// Sets bottom, top and height in stages, each later stage overriding the earlier one:
        /// level plus base offset, then the geometry bounding box, then the largest face's edge Z
        /// range. Throws when the element's level is not a Level, or when there is no box and
        /// neither a top level nor a user height parameter. Finally rebuilds _Segment at the bottom
        /// and sets _TopSegment at the face top.
        /// </summary>
        private void SetLimitationsByRevitParameters()
        {
            Document doc = LinkedElement.Document;
            if (doc.GetElement(LinkedElement.Element.LevelId) is not Level bottomLevel)
            {
                throw new Exception("Не удалось определить базовый уровень для стены ID = " + Id.ToString());
            }

            _BottomElevation = bottomLevel.Elevation;

            Parameter baseOffsetParam = LinkedElement.Element.get_Parameter(BuiltInParameter.WALL_BASE_OFFSET);
            if (baseOffsetParam != null)
            {
                _BottomElevation += baseOffsetParam.AsDouble();
            }

            // With geometry, its box replaces the bottom; without geometry, the box from
            // GeometryUtils only sets the height, and the level-based bottom is kept.
            BoundingBoxXYZ bb = null;
            var options = new Options();
            var geo = LinkedElement.Element.get_Geometry(options);

            if (geo != null)
            {
                bb = geo.GetBoundingBox();
            }
            else
            {
                bb = GeometryUtils.GetBoundingBox(LinkedElement.Element);
            }

            if (bb != null)
            {
                if (geo != null)
                {
                    _BottomElevation = bb.Min.Z;
                }
                _Height = Math.Abs(bb.Max.Z - bb.Min.Z);
                // Height reads _Height through the property, so _Height must be set just above.
                _TopElevation = _BottomElevation + Height;
            }
            else
            {
                // Negative infinity marks the top as unknown until a parameter sets it.
                _TopElevation = double.NegativeInfinity;

                Parameter topLevelParam = Element.get_Parameter(BuiltInParameter.WALL_HEIGHT_TYPE);
                if (topLevelParam != null && topLevelParam.AsElementId() != ElementId.InvalidElementId)
                {
                    ElementId topLevelElementId = topLevelParam.AsElementId();

                    if (doc.GetElement(topLevelElementId) is Level topLevel)
                    {
                        _TopElevation = topLevel.Elevation;


                        Parameter topLevelOffsetParam = Element.get_Parameter(BuiltInParameter.WALL_TOP_OFFSET);

                        if (topLevelOffsetParam != null)
                        {
                            _TopElevation += topLevelOffsetParam.AsDouble();
                        }
                    }
                }
                else
                {
                    BuiltInParameter heightParamID = BuiltInParameter.WALL_USER_HEIGHT_PARAM;
                    Parameter heightParam = Element.get_Parameter(heightParamID);

                    if (heightParam != null)
                    {
                        // With the top still at negative infinity the first test holds, so the top
                        // becomes bottom plus user height; 3 plus 10 gives 13.
                        if (_TopElevation - (double)_BottomElevation < 1e-8)
                        {
                            _TopElevation = _BottomElevation + heightParam.AsDouble();
                        }
                        else if (Math.Abs((double)_TopElevation - (double)_BottomElevation) < 1e-8)
                        {
                            _TopElevation += heightParam.AsDouble();
                        }
                    }
                    else
                    {
                        throw new Exception("Не удалось определить верхнее ограничение для стены ID = " + Id.ToString());
                    }
                }

                // If a top level id is set but resolves to no Level, the top stays at negative
                // infinity and the height becomes positive infinity.
                _Height = Math.Abs(TopElevation - BottomElevation);
            }

            // The largest face wins by strict comparison, so among equal areas the first one found
            // is kept.
            var geometryFaces = GeometryUtils.GetElementFaces(Element, GeometryUtils.FacesType.ALL_FACES);

            double maxArea = double.NegativeInfinity;
            foreach (var face in geometryFaces.GetAllFaces())
            {
                if (face.Area > maxArea)
                {
                    maxArea = face.Area;
                    _WallFace = face;
                }
            }

            if (WallFace != null)
            {
                double minZ = double.PositiveInfinity;
                double maxZ = double.NegativeInfinity;

                // Face edge Z values are read here without _Transform, unlike in the face-based
                // constructor.
                foreach (List<Curve> edge in WallFace.CurveLoops)
                {
                    foreach (Autodesk.Revit.DB.Curve curve in edge)
                    {
                        XYZ startPoint = curve.GetEndPoint(0);
                        XYZ endPoint = curve.GetEndPoint(1);

                        double maxHeigth = Math.Max(startPoint.Z, endPoint.Z);

                        if (maxZ < maxHeigth)
                            maxZ = maxHeigth;

                        if (minZ > startPoint.Z)
                            minZ = startPoint.Z;

                        if (minZ > endPoint.Z)
                            minZ = endPoint.Z;
                    }
                }

                // The top segment copies _Segment's plan position at the face's highest Z.
                Vector topStartPoint = new Vector(_Segment.StartPoint.X, _Segment.StartPoint.Y, maxZ);
                Vector topEndPoint = new Vector(_Segment.EndPoint.X, _Segment.EndPoint.Y, maxZ);

                _BottomElevation = minZ;
                _TopElevation = maxZ;
                _Height = Math.Abs((double)_TopElevation - (double)_BottomElevation);

                _TopSegment = new CloudSegment(topStartPoint, topEndPoint);
            }

            // Rebuilds _Segment from StartPoint and EndPoint at the final bottom elevation.
            Vector startPoint_0_0 = new Vector(StartPoint.X, StartPoint.Y, (double)_BottomElevation);
            Vector endPoint_0_0 = new Vector(EndPoint.X, EndPoint.Y, (double)_BottomElevation);

            _Segment = new CloudSegment(startPoint_0_0, endPoint_0_0);
        }
    }
}
