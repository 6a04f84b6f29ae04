/*
 * Turns one linked model element into a slab record for JSON export. The constructor checks the
 * face count, then resolves a type or creates one with a single layer of the measured thickness.
 * It also finds a base level and elevation offset, picks a colour from the first material of the
 * type, and reads a ridge height parameter. ToJsonObject then writes those fields together with
 * the top faces of the FacesContainer, each mapped through the element transform. GetWidth and
 * GetElementColor are called from the constructor, and GetWidth must run after _FacesContainer is
 * set because it reads every face from it.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Serilog;
using ZalroZa.DB;
using ZalroZa.Library;
using ZalroZa.Utils;
using Newtonsoft.Json.Linq;

namespace ZalroZa.Building.Architecture
{
    class CloudSlab
    {
        public readonly string GUID;

        /// <summary>
        /// Holds the element's faces. The constructor rejects a container that is empty or has more
        /// than 5000 faces, and TopFaces supplies the contours that get exported.
        /// </summary>
        private FacesContainer _FacesContainer;
        /// <summary>
        /// Stays null when type resolution fails inside the constructor's try block. The colour
        /// lookup then falls back to the default colour.
        /// </summary>
        private string _TypeGUID;
        /// <summary>
        /// Level UniqueId with the owning document's id appended, and null when no base level was
        /// found.
        /// </summary>
        private string _LevelGUID;
        /// <summary>
        /// Null when the element has no matching parameter, in which case ToJsonObject writes a
        /// null value.
        /// </summary>
        private double? _ElevationOffset;
        private string _DemolitionPhaseGUID;
        private string _ClassName;
        /// <summary>
        /// Starts as identity and becomes a copy of the element transform. When no level is found,
        /// it is also multiplied by the architecture's MoveTransform.
        /// </summary>
        private Transform _Transform = Transform.Identity;
        private int _Id;
        private CloudArchitecture _Architecture;
        private Transform _DocTransform = Transform.Identity;
        private double? _RidgeHeight;
        private CloudElement _LinkedElement;

        /// <summary>
        /// Colour packed from the red, green and blue hex bytes into one integer by
        /// GetElementColor.
        /// </summary>
        private int? _Color;
        
        private double? _MinFaceElevation;

        /// <summary>
        /// Throws when the container has no faces or more than 5000 faces, before any other work.
        /// Failures while resolving or creating the type are swallowed, so the slab is still built,
        /// with _TypeGUID possibly null. Level, offset, phase, class name, colour and ridge height
        /// are then read in that order, and the colour step depends on _TypeGUID set earlier.
        /// </summary>
        public CloudSlab(CloudElement linkedElement, TCFace largestFace, FacesContainer facesContainer, CloudArchitecture architecture)
        {
            _Architecture = architecture;
            this._LinkedElement = linkedElement;

            this._Id = linkedElement.Id;

            var document = linkedElement.Element.Document;
            GUID = linkedElement.Element.UniqueId;

            _FacesContainer = facesContainer;

            if (_FacesContainer.Count > 5000)
                throw new Exception("Undefined slab geometry.");
            else if (_FacesContainer.Count == 0) throw new Exception("Undefined slab geometry.");

            try
            {
                HostObjAttributes slabType = null;
                // The type is looked up through the CloudDocument by integer id. A null result, or
                // a type that is not a host type, switches to building a type from the geometry.
                var typeElement = _Architecture.CloudDocument.GetElement(linkedElement.Element.GetTypeId().IntegerValue);
                if (typeElement == null || !(typeElement.Element is HostObjAttributes))
                {
                    // Thickness measured across all faces, perpendicular to the largest face.
                    var largestFaceThickness = GetWidth(largestFace);

                    // The name starts as the type name. It uses the element's own name instead
                    // when the element is a DirectShape or has no type.
                    string slabTypeName = typeElement != null && !(linkedElement.Element is DirectShape) ? typeElement.Name : linkedElement.Element.Name;
                    // With no type element, a material on the largest face supplies the name
                    // instead.
                    if (largestFace.MaterialElementId != ElementId.InvalidElementId && typeElement == null) slabTypeName = linkedElement.Element.Document.GetElement(largestFace.MaterialElementId).Name;

                    // Example: base name Slab and thickness 0.6562 give the key "Slab 0.66".
                    // Math.Round rounds exact midpoints to even.
                    if (largestFaceThickness != null) slabTypeName += $" {Math.Round((double)largestFaceThickness, 2)}";

                    // Slabs with the same name and rounded thickness share one cached type, so
                    // only the first of them duplicates a type.
                    if (_Architecture.ExistingSlabTypes.ContainsKey(slabTypeName))
                        slabType = _Architecture.ExistingSlabTypes[slabTypeName];

                    if (slabType == null)
                    {
                        if (largestFaceThickness == null)
                        {
                            BoundingBoxXYZ bbox = null;
                            Options opt = new Options();
                            opt.View = _Architecture.CloudDocument.RevitDocument.ActiveView;
                            GeometryElement geo = linkedElement.Element.get_Geometry(opt);
                            if (geo != null)
                                bbox = geo.GetBoundingBox();

                            else
                                bbox = linkedElement.Element.GetBoundingBox();

                            if (bbox != null)
                                largestFaceThickness = Math.Abs(bbox.Max.Z - bbox.Min.Z);
                        }

                        // The first non-null cached type is the template to duplicate. If there is
                        // none, slabType stays null, Duplicate throws inside the transaction, and
                        // the rollback path runs.
                        foreach (var existingType in _Architecture.ExistingSlabTypes.Values)
                        {
                            if (existingType != null)
                            {
                                slabType = existingType;
                                break;
                            }
                        }

                        // Duplicating and editing a type changes the document, so it needs its own
                        // transaction; on failure slabType is null.
                        using (Transaction t = new Transaction(_Architecture.CloudDocument.RevitDocument, "New slab type."))
                        {
                            try
                            {
                                t.Start();
                                // The copy must be a FloorType. Any other result becomes null, and
                                // the next call then fails into the rollback.
                                slabType = slabType.Duplicate(slabTypeName) as FloorType;

                                var cs = slabType.GetCompoundStructure();
                                // The template's layers are replaced by one structural layer with
                                // no material, as thick as the measured width.
                                var layer = new CompoundStructureLayer((double)largestFaceThickness,
                                    MaterialFunctionAssignment.Structure, ElementId.InvalidElementId);
                                IList<CompoundStructureLayer> layers = new List<CompoundStructureLayer> { layer };
                                cs.SetLayers(layers);
                                slabType.SetCompoundStructure(cs);

                                t.Commit();
                            }
                            catch (Exception)
                            {
                                t.RollBack();
                                slabType = null;
                            }
                        }

                        // Cached only when the transaction committed.
                        if (slabType != null) _Architecture.ExistingSlabTypes.Add(slabTypeName, slabType);
                    }

                    // If creation failed, slabType is null here and the exception is absorbed by
                    // the outer catch. That leaves _TypeGUID null and the type unregistered.
                    _TypeGUID = slabType.UniqueId;
                }
                else
                {
                    // The element already has a host type, so that type is used as is, fetched
                    // from the element's own document.
                    slabType = document.GetElement(linkedElement.Element.GetTypeId()) as HostObjAttributes;
                    _TypeGUID = slabType.UniqueId;
                }

                _Architecture.AddSlabType(slabType);
            }
            catch (Exception)
            {
            }

            // A copy, so multiplying it later does not change the linked element's transform.
            _Transform = new Transform(linkedElement.ElementTransform);

            //Получение базового уровня для перекрытий, если перекрытие находится не 
            //на базовом уровне, уровень подключается к механизму перепривязки
            var baseLevelId = -1;
            // The level source depends on the element: its own LevelId first, then a roof's level
            // parameter, then the host wall's level for a wall foundation. The value -1 means no
            // level was found.
            if (linkedElement.Element.LevelId != ElementId.InvalidElementId) baseLevelId = linkedElement.Element.LevelId.IntegerValue;
            else if (linkedElement.Element is RoofBase) baseLevelId = linkedElement.Element.get_Parameter((BuiltInParameter)(-1001651)).AsElementId().IntegerValue; // Roof
            else if (linkedElement.Element is WallFoundation wallFoundation && wallFoundation.WallId != null && wallFoundation.WallId != ElementId.InvalidElementId) // FoundationSlab at wall level
            {
                var wall = wallFoundation.Document.GetElement(wallFoundation.WallId);
                // A wall id that does not resolve keeps -1.
                baseLevelId = wall != null ? wall.LevelId.IntegerValue : -1;
            }

            if (baseLevelId != -1)
            {
                // The id must resolve to a Level in the element's document. Otherwise level is
                // null and the next line throws out of the constructor.
                var level = architecture.CloudDocument.GetElement(baseLevelId, linkedElement.Element.Document).Element as Level;
                // Appending the document id keeps the same level in different documents under
                // different keys.
                _LevelGUID = level.UniqueId + architecture.CloudDocument.GetDocId(linkedElement.Document);
            }
            else
            {
                // Without a level, the position is carried by the transform instead, so the
                // architecture's move is folded into it.
                _Transform = _Transform.Multiply(_Architecture.MoveTransform);
            }
            
            //Получаем отступ по высоте от уровня перекрытия
            Parameter baseOffsetParam = null;
            // The parameter is chosen by element class, and the first match wins. A family
            // instance reads the same parameter as a floor, and a roof falls back to a second
            // parameter when the first is missing. Any other class leaves baseOffsetParam null.
            if (linkedElement.Element is Ceiling) baseOffsetParam = linkedElement.Element.get_Parameter((BuiltInParameter)(-1002300));
            else if (linkedElement.Element is Floor) baseOffsetParam = linkedElement.Element.get_Parameter((BuiltInParameter)(-1001951));
            else if (linkedElement.Element is RoofBase) baseOffsetParam = linkedElement.Element.get_Parameter((BuiltInParameter)(-1001701)) != null ? linkedElement.Element.get_Parameter((BuiltInParameter)(-1001701)) : linkedElement.Element.get_Parameter((BuiltInParameter)(-1001652));
            else if (linkedElement.Element is FamilyInstance) baseOffsetParam = linkedElement.Element.get_Parameter((BuiltInParameter)(-1001951));

            if (baseOffsetParam != null )
                _ElevationOffset = baseOffsetParam.AsDouble();

            //Получаем стадию демонтажа
            _DemolitionPhaseGUID = linkedElement.GetDemolishedPhaseGuid();

            // Runtime class name of the element, such as Floor, exported as slabType.
            _ClassName = linkedElement.Element.GetType().Name;

            //Get Color by first layer
            CompoundStructure compoundStructure = null;
            // A null _TypeGUID, or a type that is not a host type, throws here and leaves
            // compoundStructure null. GetElementColor then returns the default colour without
            // consulting the category.
            try
            {
                compoundStructure = (document.GetElement(_TypeGUID) as HostObjAttributes).GetCompoundStructure();
            }
            catch { }

            _Color = GetElementColor(compoundStructure);

            // A missing parameter leaves _RidgeHeight null.
            var ridgeHeightParameter = linkedElement.Element.get_Parameter((BuiltInParameter)(-1001705));
            if (ridgeHeightParameter != null) _RidgeHeight = ridgeHeightParameter.AsDouble();
        }

        /// <summary>
        /// Rotates every tessellated face point about the largest face's centre so that its normal
        /// lines up with Z, then returns the Z spread. For example, rotated Z values from 10.0 to
        /// 10.5 give 0.5. It never returns null, and with no tessellated points the spread is
        /// infinite.
        /// </summary>
        private double? GetWidth(TCFace largestFace)
        {
            var normal = largestFace.Normal;

            var rotationAxis = normal.CrossProduct(XYZ.BasisZ).Normalize();
            var angle = normal.AngleTo(XYZ.BasisZ);
            var pointOnPlane = new Vector(largestFace.Center);

            Transform rotation = null;
            try
            {
                rotation = Transform.CreateRotationAtPoint(rotationAxis, angle, pointOnPlane.ToRevitXYZ());
            }
            catch { }

            // If the rotation cannot be built, the spread is measured along the unrotated Z axis.
            rotation ??= Transform.Identity;

            var minZ = double.PositiveInfinity;
            var maxZ = double.NegativeInfinity;
            foreach (var tcFace in _FacesContainer.GetAllFaces())
                foreach (var curveLoop in tcFace.CurveLoops)
                    foreach (var curve in curveLoop)
                        foreach (var xyz in curve.Tessellate())
                        {
                            var transformedXYZ = rotation.OfPoint(xyz);
                            minZ = Math.Min(transformedXYZ.Z, minZ);
                            maxZ = Math.Max(transformedXYZ.Z, maxZ);
                        }

            return Math.Abs(maxZ - minZ);
        }

        /// <summary>
        /// Uses the colour of the material on the first layer, or of the category's material when
        /// the first layer has none. The material's Color is replaced by a solid background fill
        /// colour and then by a solid foreground fill colour when those patterns are set; a pattern
        /// that is not solid resets the candidate to the material colour. The result is packed as
        /// RRGGBB, and a missing structure or material gives defaultColor.
        /// </summary>
        private int GetElementColor(CompoundStructure structure)
        {
           var el = _LinkedElement.Element; 

            var defaultColor = 10066329;

            var baseMaterial = GetFirstLayerMaterialId(el, structure);
            Color revitColor = null;

            if (baseMaterial != ElementId.InvalidElementId)
            {
                var material = el.Document.GetElement(baseMaterial) as Material;
                // An id that does not resolve to a Material returns the default at once.
                if (material == null)
                    return defaultColor;

                // Цвет из Material.Color
                revitColor = material.Color;

                // Если есть фоновая заливка (surface background pattern), берём её
                Color backgroundColor = null;
                if (material.SurfaceBackgroundPatternId != ElementId.InvalidElementId)
                {
                    var pattern = el.Document.GetElement(material.SurfaceBackgroundPatternId) as FillPatternElement;
                    if (pattern != null && pattern.GetFillPattern().IsSolidFill)
                    {
                        backgroundColor = material.SurfaceBackgroundPatternColor;
                    } else backgroundColor = revitColor;
                }

                // Если есть фоновая заливка (surface foreground pattern), берём её
                if (material.SurfaceForegroundPatternId != ElementId.InvalidElementId)
                {
                    var pattern = el.Document.GetElement(material.SurfaceForegroundPatternId) as FillPatternElement;
                    if (pattern != null && pattern.GetFillPattern().IsSolidFill)
                    {
                        backgroundColor = material.SurfaceForegroundPatternColor;
                    } else backgroundColor = revitColor;
                }

                if (backgroundColor != null)
                {
                    // The candidate replaces the material colour unless its channel sum is exactly
                    // 765 or exactly 0, that is, all three bytes at 255 or all at 0.
                    var difference = Math.Abs(backgroundColor.Red + backgroundColor.Green + backgroundColor.Blue - 765);
                    if (difference > 0.00000001 && Math.Abs(difference - 765) > 0.00000001)
                        revitColor = backgroundColor;
                }
                
            }

            if (revitColor != null)
            {
                var red = revitColor.Red.ToString("X2"); // X2 — заглавные hex, x2 — строчные
                var green = revitColor.Green.ToString("X2");
                var blue = revitColor.Blue.ToString("X2");

                // Example: red 0x12, green 0xAB and blue 0x05 give "12AB05", which is parsed to
                // 1223429.
                var hexColor = red + green + blue;
                
                try
                {
                    return int.Parse(hexColor, System.Globalization.NumberStyles.HexNumber);
                }
                catch { }
            }
            else return defaultColor;

            return defaultColor;
        }
        
        // Метод для получления ElementId материала первого слоя
        private ElementId GetFirstLayerMaterialId(Element element, CompoundStructure compoundStructure)
        {
            if (compoundStructure == null)
                return ElementId.InvalidElementId;
            // A structure with no layers, or with no material on layer 0, falls back to the
            // category material. A null structure does not fall back.
            var firstLayerMaterialId = compoundStructure.LayerCount > 0
                ? compoundStructure.GetMaterialId(0)
                : ElementId.InvalidElementId;

            if (firstLayerMaterialId != ElementId.InvalidElementId)
                return firstLayerMaterialId;

            return GetBaseMaterialIdForElement(element);
        }

        // Вспомогательный метод для получения ElementId базового материала элемента
        private ElementId GetBaseMaterialIdForElement(Element element)
        {
            var baseMaterialId = ElementId.InvalidElementId;

            // Получаем базовый материал из категории элемента
            var category = element.Category;
            // Only one parent level is checked. A category with neither its own material nor a
            // parent material yields InvalidElementId.
            if (category != null)
            {
                var material = category.Material;
                if (material != null)
                {
                    baseMaterialId = material.Id;
                }
                else
                {
                    // Если материал не найден в текущей категории, проверяем родительскую категорию
                    var parentCategory = category.Parent;
                    if (parentCategory != null)
                    {
                        material = parentCategory.Material;
                        if (material != null)
                        {
                            baseMaterialId = material.Id;
                        }
                    }
                }
            }

            return baseMaterialId;
        }
        
        /// <summary>
        /// Lengths are divided by 3.281. A null offset or ridge height stays null through the
        /// lifted division, so those keys are written with null values.
        /// </summary>
        public JObject ToJsonObject()
        {
            return new JObject
            {
                {"elementGuid", GUID},
                {"faces", GetSlabFacesAsJArray()},
                {"typeGuid", _TypeGUID},
                {"levelGuid", _LevelGUID},
                {"elevationOffset", _ElevationOffset / 3.281},
                {"demolitionPhaseGuid", _DemolitionPhaseGUID},
                {"slabType", _ClassName},
                {"color", _Color},
                {"ridgeHeight", _RidgeHeight / 3.281}
            };
        }

        /// <summary>
        /// Emits one plane object per top face. Each curve loop becomes a point list: straight
        /// lines add both endpoints, so a vertex shared by two lines appears twice, and other
        /// curves add their tessellation. All points are mapped by _Transform and then
        /// _DocTransform. Faces whose world normal is not nearly vertical also get an axis and a
        /// location, and their points are rotated flat about that axis through the face centre.
        /// </summary>
        private JArray GetSlabFacesAsJArray()
        {
            var slabFacesJson = new JArray();
            foreach (var topSlabFace in _FacesContainer.TopFaces)
            {
                var faceContours = new List<List<Vector>>();
                foreach (var curves in topSlabFace.CurveLoops)
                {
                    var points = new List<Vector>();
                    foreach (var curve in curves)
                        if (curve is Line)
                        {
                            points.Add(new Vector(_DocTransform.OfPoint(_Transform.OfPoint((curve).GetEndPoint(0)))));
                            points.Add(new Vector(_DocTransform.OfPoint(_Transform.OfPoint((curve).GetEndPoint(1)))));
                        }
                        else
                        {
                            var tesselatePoints = curve.Tessellate();
                            foreach (var point in tesselatePoints)
                                points.Add(new Vector(_DocTransform.OfPoint(_Transform.OfPoint(point))));
                        }

                    faceContours.Add(points);
                }

                // Faces with no curve loops are skipped, so the array can be shorter than
                // TopFaces.
                if (faceContours.Count == 0) continue;

                CloudSegment segment = null;
                Vector centerPoint = null;
                var loopsJsonArray = new JArray();
                var normal = topSlabFace.Normal;
                var worldNormal = normal != null ? _DocTransform.OfVector(_Transform.OfVector(normal)).Normalize() : null;
                // A face whose normal has a Z component of at least 0.99999999 in absolute value
                // takes the plain branch, leaving axis and location null in the output.
                if (worldNormal != null && Math.Abs(worldNormal.Z) < 0.99999999)
                    try
                    {
                        // The axis is perpendicular to both the normal and Z, so rotating by the
                        // angle between them turns the normal onto Z.
                        var rotationAxis = worldNormal.CrossProduct(XYZ.BasisZ).Normalize();
                        var angle = worldNormal.AngleTo(XYZ.BasisZ);
                        centerPoint = new Vector(_Transform.OfPoint(topSlabFace.Center));
                        segment = new CloudSegment(centerPoint, centerPoint + new Vector(rotationAxis));

                        Transform rotation = null;
                        try
                        {
                            rotation = Transform.CreateRotationAtPoint(segment.Direction.ToRevitXYZ(), angle, centerPoint.ToRevitXYZ());
                        }
                        catch (Exception)
                        {
                        }

                        if (rotation == null)
                            rotation = Transform.Identity;

                        var allPoints = new List<Vector>();
                        foreach (var points in faceContours)
                            foreach (var point in points)
                                allPoints.Add(new Vector(point.X, point.Y, point.Z));

                        // The box is taken over the unrotated points, and its minimum Z becomes
                        // the common height of every rotated point.
                        var boundingBox = new BoundingBox(allPoints);
                        foreach (var points in faceContours)
                        {
                            var loopJsonArray = new JArray();
                            foreach (var point in points)
                            {
                                var transformedPoint = new Vector(point.X, point.Y, point.Z);
                                transformedPoint = new Vector(rotation.OfPoint(transformedPoint.ToRevitXYZ()));
                                transformedPoint = new Vector(transformedPoint.X, transformedPoint.Y, boundingBox.Min.Z);
                                loopJsonArray.Add(transformedPoint.ToJsonObject());    
                            }
                            
                            var faceContourJson = new JObject
                            {
                                {"points", loopJsonArray}
                            };
                            loopsJsonArray.Add(faceContourJson);
                        }
                    }
                    catch
                    {
                        // If any step of the rotation throws, the transformed but unrotated points
                        // are written instead. segment and centerPoint keep whatever was set
                        // before the failure.
                        foreach (var points in faceContours)
                        {
                            var loopJsonArray = new JArray();
                            foreach (var point in points)
                                loopJsonArray.Add(point.ToJsonObject());

                            var faceContourJson = new JObject
                            {
                                {"points", loopJsonArray}
                            };
                            loopsJsonArray.Add(faceContourJson);
                        }
                    }
                else
                {
                    foreach (var points in faceContours)
                    {
                        var loopJsonArray = new JArray();
                        foreach (var point in points)
                            loopJsonArray.Add(point.ToJsonObject());

                        var faceContourJson = new JObject
                        {
                            {"points", loopJsonArray}
                        };
                        loopsJsonArray.Add(faceContourJson);
                    }
                }

                //направляющая вектор для граней
                var coordinateSystemJson = new JObject
                {
                    {"normal", new Vector(_DocTransform.OfPoint(_Transform.OfVector(normal))).ToJsonObjectInFeet()},
                    {"contours", loopsJsonArray},
                    {"axis", segment?.Direction.ToJsonObjectInFeet()},
                    {"location", centerPoint?.ToJsonObject()},
                    {"type", "Plane"}
                };
                
                slabFacesJson.Add(coordinateSystemJson);
            }
            
            return slabFacesJson;
        }

        /// <summary>
        /// Returns the midpoint of the axis-aligned box around the tessellated edge points; for
        /// example, points spanning X 0 to 4 give X 2. A face with no edges leaves each minimum at
        /// MaxValue and each maximum at MinValue, which sum to zero, so the origin is returned.
        /// </summary>
        private XYZ GetCenterOfFace(Face face)
        {
            var minX = double.MaxValue;
            var minY = double.MaxValue;
            var minZ = double.MaxValue;
            var maxX = double.MinValue;
            var maxY = double.MinValue;
            var maxZ = double.MinValue;
            foreach (EdgeArray edgeArray in face.EdgeLoops)
                foreach (Edge edge in edgeArray)
                    foreach (var point in edge.Tessellate())
                    {
                        minX = Math.Min(minX, point.X);
                        maxX = Math.Max(maxX, point.X);
                        minY = Math.Min(minY, point.Y);
                        maxY = Math.Max(maxY, point.Y);
                        minZ = Math.Min(minZ, point.Z);
                        maxZ = Math.Max(maxZ, point.Z);
                    }

            var max = new XYZ(maxX, maxY, maxZ);
            var min = new XYZ(minX, minY, minZ);
            return (max + min) / 2;
        }
    }
}
