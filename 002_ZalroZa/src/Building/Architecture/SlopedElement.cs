/*
 * Turns a Revit element with planar faces (floor, ceiling, roof, wall, window, door or other
 * element) into a JSON record of its top faces, host type, level, offsets and color. The
 * constructor does all the work up front. It resolves the element's host type, or duplicates a
 * cached slab type with one layer of the measured thickness. It swaps window and door geometry for
 * an extruded box, picks the level and transform, and derives a color from the type's first layer
 * material. ToJsonObject only reads these fields, and GetFacesAsJArray transforms each kept top
 * face into point contours with elevation range, normal and optional material. Order matters:
 * _Transform must be final before GetMinFaceElevation runs, and _TypeGUID must be set before the
 * structure is read for the color.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ZalroZa.Library;
using ZalroZa.DB;
using ZalroZa.Utils;
using Newtonsoft.Json.Linq;

using System;
using System.Collections.Generic;
using System.Linq;

using GeometryUtils = ZalroZa.Utils.GeometryUtils;

namespace ZalroZa.Building.Architecture
{
    /// <summary>
    /// Holds the values derived from one linked element; every field is filled during construction,
    /// and the export methods only read them.
    /// </summary>
    internal class SlopedElement
    {
        /// <summary>
        /// The chosen value is written to JSON by name, so SLAB is exported as the string "SLAB".
        /// </summary>
        public enum SlopedElementType { SLAB, WALL, CURTAIN_WALL, WINDOW, DOOR, ELEMENT }

        int _Id;
        public readonly string GUID;

        /// <summary>
        /// UniqueId of the host type used for the element; it stays null when type resolution fails
        /// inside the constructor's try block.
        /// </summary>
        string? _TypeGUID;
        /// <summary>
        /// Level UniqueId with the document id appended, or null when the element has no level.
        /// </summary>
        string? _LevelGUID;
        string? _DemolitionPhaseGUID;
        /// <summary>
        /// Color packed as 0xRRGGBB in an int, produced by GetElementColor.
        /// </summary>
        int? _Color;
        double? _RidgeHeight;
        /// <summary>
        /// Lowest transformed Z of the bottom faces' tessellated points; null when there are none.
        /// </summary>
        double? _MinFaceElevation;
        double? _ElevationOffset;

        SlopedElementType _ElementType;
        FacesContainer? _FacesContainer;

        /// <summary>
        /// Starts as identity, is replaced by the element transform in the constructor, and gets
        /// the architecture's move transform only for elements without a level.
        /// </summary>
        Transform _Transform = Transform.Identity;

        CloudElement _LinkedElement;
        CloudArchitecture _Architecture;
        bool _IsVoidElement;

        /// <summary>
        /// Reference face: its normal filters out steep polygonal top faces during export, and it
        /// drives width measurement and the opening box.
        /// </summary>
        TCFace? _LargestFace;

        /// <summary>
        /// Throws when the faces container has no top faces, and when a window or door box can't be
        /// built; type lookup failures are swallowed and only leave _TypeGUID unset.
        /// </summary>
        public SlopedElement(string guid, CloudElement linkedElement, TCFace? largestFace, SlopedElementType elementType, FacesContainer? facesContainer,
            CloudArchitecture architecture, bool isVoidElement = false)
        {
            _IsVoidElement = isVoidElement;

            _FacesContainer = facesContainer;

            var roofBase = linkedElement.Element as FootPrintRoof;
            if (roofBase != null)
            {
                _ = roofBase.CurtainGrids;
            }
            else
            {
                var extrusionRoof = linkedElement.Element as ExtrusionRoof;
                if (extrusionRoof != null)
                {
                    _ = extrusionRoof.CurtainGrids;
                }
            }

            // Top faces are the only geometry exported, so an element without any is rejected
            // before other work is done.
            if (_FacesContainer.TopFaces.Count == 0)
            {
                throw new Exception("Undefined sloped element geometry.");
            }

            _ElementType = elementType;
            _Architecture = architecture;
            _LinkedElement = linkedElement;
            _Id = linkedElement.Id;

            Document currentOpenedDocument = linkedElement.Element.Document;

            GUID = guid;

            _LargestFace = largestFace;

            // Copies the linked element's transform; later steps may compose further transforms
            // onto this copy.
            _Transform = new Transform(linkedElement.ElementTransform);

            TCFace? biggestFace = largestFace;
            double? width = null;

            try
            {
                HostObjAttributes? hostObjAttributes = null;

                // Roofs take their RoofType directly, wrapped without a transform; other elements
                // resolve their type id through the cloud document.
                var linkedElementTypeAsElement = linkedElement.Element is RoofBase ? new CloudElement((linkedElement.Element as RoofBase).RoofType, null)
                    : _Architecture.CloudDocument.GetElement(linkedElement.Element.GetTypeId().IntegerValue);

                // When no host type is available, a substitute slab type is found or made, named
                // after the type, element or face material plus the rounded width.
                if (linkedElementTypeAsElement == null || !(linkedElementTypeAsElement.Element is HostObjAttributes))
                {
                    width = GetWidth(largestFace);

                    // DirectShape elements use their own name even when a type element was found.
                    string slabTypeName = linkedElementTypeAsElement != null && !(linkedElement.Element is DirectShape) ? linkedElementTypeAsElement.Name : linkedElement.Element.Name;

                    // With no type element at all, a face material name overrides the element
                    // name.
                    if (biggestFace.MaterialElementId != ElementId.InvalidElementId && linkedElementTypeAsElement == null)
                    {
                        slabTypeName = linkedElement.Element.Document.GetElement(biggestFace.MaterialElementId).Name;
                    }

                    // For example, a name "Generic" and width 0.65616 become "Generic 0.66", so
                    // each distinct thickness gets its own cached type.
                    if (width != null)
                    {
                        slabTypeName += " " + Math.Round(width.Value, 2).ToString();
                    }

                    // Types are cached by their full name, including the width. Each distinct
                    // thickness is duplicated only once per export, and the cache entry is added
                    // after the transaction only when it committed.
                    if (_Architecture.ExistingSlabTypes.ContainsKey(slabTypeName))
                    {
                        hostObjAttributes = _Architecture.ExistingSlabTypes[slabTypeName];
                    }

                    if (hostObjAttributes == null)
                    {
                        // When width measurement failed, the Z extent of the element's bounding
                        // box stands in as the thickness; geometry from the active view is tried
                        // first, then GeometryUtils.
                        if (width == null)
                        {
                            BoundingBoxXYZ bbox = null;

                            Options gOptions = new Autodesk.Revit.DB.Options();
                            gOptions.View = _Architecture.CloudDocument.RevitDocument.ActiveView;
                            GeometryElement geom = linkedElement.Element.get_Geometry(gOptions);

                            if (geom != null)
                            {
                                bbox = geom.GetBoundingBox();
                            }
                            else
                            {
                                bbox = GeometryUtils.GetBoundingBox(linkedElement.Element);
                            }

                            if (bbox != null)
                            {
                                width = Math.Abs(bbox.Max.Z - bbox.Min.Z);
                            }
                        }

                        
                        // The first non-null cached type serves as the template to duplicate; if
                        // the cache has none, the template stays null, duplication throws, and the
                        // rollback path below is taken.
                        foreach (var existingSlabType in _Architecture.ExistingSlabTypes.Values)
                        {
                            if (existingSlabType == null) continue;
                            hostObjAttributes = existingSlabType;
                            break;
                        }

                        // The duplicate gets the new name and a compound structure of one
                        // Structure layer with thickness width and no material, replacing all
                        // layers the template had.
                        using (Transaction transaction = new Transaction(_Architecture.CloudDocument.RevitDocument, "New slab type."))
                        {
                            try
                            {
                                transaction.Start();
                                hostObjAttributes = hostObjAttributes.Duplicate(slabTypeName) as HostObjAttributes;

                                CompoundStructure compoundStructure = hostObjAttributes.GetCompoundStructure();
                                CompoundStructureLayer layer = new CompoundStructureLayer(width.Value, MaterialFunctionAssignment.Structure, ElementId.InvalidElementId);

                                IList<CompoundStructureLayer> layers = new List<CompoundStructureLayer>() { layer };
                                compoundStructure.SetLayers(layers);

                                hostObjAttributes.SetCompoundStructure(compoundStructure);

                                transaction.Commit();
                            }
                            catch (Exception)
                            {
                                // Rolling back undoes the partial duplicate, and the null result
                                // keeps a failed type out of the cache.
                                transaction.RollBack();
                                hostObjAttributes = null;
                            }

                        }

                        if (hostObjAttributes != null) _Architecture.ExistingSlabTypes.Add(slabTypeName, hostObjAttributes);
                    }

                    // If the type is still null here, reading UniqueId throws into the outer
                    // catch, leaving _TypeGUID null and skipping AddSlopedElementType.
                    _TypeGUID = hostObjAttributes.UniqueId;
                }
                else
                {
                    // An existing host type is used as is, with no duplication or transaction.
                    hostObjAttributes = linkedElementTypeAsElement.Element as HostObjAttributes;
                    _TypeGUID = hostObjAttributes.UniqueId;
                }

                // Registers the resolved type with the architecture, whether it was found, cached
                // or newly created.
                _Architecture.AddSlopedElementType(hostObjAttributes);
            }
            catch (Exception)
            {
            }

            // Windows and doors export a rectangular box extruded along the largest face normal
            // instead of their real faces; 0.3 internal units is used as depth when width is
            // unknown.
            if (_ElementType == SlopedElementType.WINDOW || _ElementType == SlopedElementType.DOOR)
            {
                _FacesContainer = GetOpeningFacesContainer(largestFace, width.HasValue ? width.Value : 0.3, linkedElement.Id);

                if (_FacesContainer == null)
                {
                    throw new Exception();
                }
            }

            // -1 marks "no level"; roofs without a LevelId fall back to their base level
            // parameter.
            int levelId = -1;

            if (linkedElement.Element.LevelId != ElementId.InvalidElementId)
            {
                levelId = linkedElement.Element.LevelId.IntegerValue;
            }
            else if (linkedElement.Element is RoofBase)
            {
                levelId = linkedElement.Element.get_Parameter(BuiltInParameter.ROOF_BASE_LEVEL_PARAM).AsElementId().IntegerValue;
            }
            
            if (levelId != -1)
            {
                Level level = architecture.CloudDocument.GetElement(levelId, linkedElement.Element.Document).Element as Level;
                // Appending the document id keeps levels with the same UniqueId in different
                // documents apart.
                _LevelGUID = level.UniqueId + architecture.CloudDocument.GetDocId(linkedElement.Document);
            }
            else
            {
                // Multiply composes so points get the move transform first, then the element
                // transform; only level-less elements are moved this way.
                _Transform = _Transform.Multiply(_Architecture.MoveTransform);
            }

            // Must run after _Transform is final, because it measures transformed points.
            GetMinFaceElevation();

            Parameter levelOffset = null;

            // The offset parameter depends on the element kind; roofs prefer
            // ROOF_LEVEL_HEIGHT_OFFSET_PARAM and fall back to ROOF_LEVEL_OFFSET_PARAM, and family
            // instances read the floor offset parameter.
            if(linkedElement.Element is Ceiling)
            {
                levelOffset = linkedElement.Element.get_Parameter(BuiltInParameter.CEILING_HEIGHTABOVELEVEL_PARAM);
            }
            else if(linkedElement.Element is Floor)
            {
                levelOffset = linkedElement.Element.get_Parameter(BuiltInParameter.FLOOR_HEIGHTABOVELEVEL_PARAM);
            }
            else if(linkedElement.Element is RoofBase)
            {
                levelOffset = linkedElement.Element.get_Parameter(BuiltInParameter.ROOF_LEVEL_HEIGHT_OFFSET_PARAM) != null ? linkedElement.Element.get_Parameter(BuiltInParameter.ROOF_LEVEL_HEIGHT_OFFSET_PARAM) : linkedElement.Element.get_Parameter(BuiltInParameter.ROOF_LEVEL_OFFSET_PARAM);
            }
            else if(linkedElement.Element is FamilyInstance)
            {
                levelOffset = linkedElement.Element.get_Parameter(BuiltInParameter.FLOOR_HEIGHTABOVELEVEL_PARAM); ;
            }

            if (levelOffset != null) { _ElevationOffset = levelOffset.AsDouble(); }

            _DemolitionPhaseGUID = linkedElement.GetDemolishedPhaseGuid();

            CompoundStructure structure = null;
            // The type is looked up by _TypeGUID in the element's own document; if it is missing
            // or not a host type, structure stays null and the color falls back to category
            // materials.
            try
            {
                structure = (currentOpenedDocument.GetElement(_TypeGUID) as HostObjAttributes).GetCompoundStructure();
            }
            catch
            {

            }

            _Color = GetElementColor(structure);

            // Ridge height is kept only for elements that carry this parameter.
            Parameter ridgeParam = linkedElement.Element.get_Parameter(BuiltInParameter.ACTUAL_MAX_RIDGE_HEIGHT_PARAM);
            if (ridgeParam != null) { _RidgeHeight = ridgeParam.AsDouble(); }
        }

        /// <summary>
        /// Scans the tessellated points of every bottom face curve after transformation and keeps
        /// the lowest Z; with no points the field is left null instead of infinity.
        /// </summary>
        void GetMinFaceElevation()
        {
            double minElevation = double.PositiveInfinity;

            foreach (TCFace tCFace in _FacesContainer.BottomFaces)
            {
                foreach (List<Curve> curves in tCFace.CurveLoops)
                {
                    foreach (Curve curve in curves)
                    {
                        foreach (XYZ point in curve.Tessellate())
                        {
                            minElevation = Math.Min(_Transform.OfPoint(point).Z, minElevation);
                        }
                    }
                }
            }

            if (!minElevation.Equals(double.PositiveInfinity)) _MinFaceElevation = minElevation;
        }

        /// <summary>
        /// Rotates every face point about Z by alpha and then about the rotated cross axis by
        /// theta, takes the min/max box in that frame, and maps the rectangle at minZ back through
        /// the inverse rotations in reverse order. The rectangle is extruded by width along the
        /// normal, and only the largest top face of the result is kept.
        /// </summary>
        FacesContainer? GetOpeningFacesContainer(TCFace largestFace, double width, int elementId)
        {
            XYZ directionVector = largestFace.Normal;

            // Angle measured in the XY plane from the normal to the X axis, used for the first
            // rotation about Z.
            double alpha = directionVector.AngleOnPlaneTo(XYZ.BasisX, XYZ.BasisZ);
            Transform rotXY = Transform.CreateRotation(XYZ.BasisZ, alpha);
            XYZ axis = rotXY.OfVector(directionVector.CrossProduct(XYZ.BasisZ).Normalize());

            double theta = directionVector.AngleTo(XYZ.BasisZ);
            Transform rotX = Transform.CreateRotation(axis, theta);

            // Start bounds are MaxValue/MinValue so the first point sets every bound.
            double minX = double.MaxValue, maxX = double.MinValue;
            double minY = double.MaxValue, maxY = double.MinValue;

            double minZ = double.MaxValue, maxZ = double.MinValue;

            List<TCFace> allFaces = _FacesContainer.GetAllFaces().ToList();

            //Try to get bounding box of openings
            foreach (var face in allFaces)
            {
                foreach (var curveLoops in face.CurveLoops)
                {
                    foreach (var curve in curveLoops)
                    {
                        foreach (var point in curve.Tessellate())
                        {
                            XYZ finalPoint = rotX.OfPoint(rotXY.OfPoint(point));
                            minX = Math.Min(minX, finalPoint.X);
                            maxX = Math.Max(maxX, finalPoint.X);

                            minY = Math.Min(minY, finalPoint.Y);
                            maxY = Math.Max(maxY, finalPoint.Y);

                            minZ = Math.Min(minZ, finalPoint.Z);
                            maxZ = Math.Max(maxZ, finalPoint.Z);
                        }
                    }
                }
            }
            //Try to get bounding box of openings
            
            var vecMinMin = new XYZ(minX, minY, minZ);
            // All four corners share minZ, so the profile lies on the lowest plane of the rotated
            // frame.
            var vecMinMax = new XYZ(minX, maxY, minZ);
            var vecMaxMin = new XYZ(maxX, minY, minZ);
            var vecMaxMax = new XYZ(maxX, maxY, minZ);

            //Current local cloud coordinate system
            vecMinMin = rotXY.Inverse.OfPoint(rotX.Inverse.OfPoint(vecMinMin));
            vecMinMax = rotXY.Inverse.OfPoint(rotX.Inverse.OfPoint(vecMinMax));

            vecMaxMin = rotXY.Inverse.OfPoint(rotX.Inverse.OfPoint(vecMaxMin));
            vecMaxMax = rotXY.Inverse.OfPoint(rotX.Inverse.OfPoint(vecMaxMax));

            //Current local cloud coordinate system

            List<CurveLoop> profileLoops = new List<CurveLoop>();
            // Corners are joined in the order MinMin, MaxMin, MaxMax, MinMax, back to MinMin,
            // giving one closed rectangular loop.
            CurveLoop curveLoop1 = new CurveLoop();

            curveLoop1.Append(Line.CreateBound(vecMinMin, vecMaxMin));
            curveLoop1.Append(Line.CreateBound(vecMaxMin, vecMaxMax));
            curveLoop1.Append(Line.CreateBound(vecMaxMax, vecMinMax));
            curveLoop1.Append(Line.CreateBound(vecMinMax, vecMinMin));

            profileLoops.Add(curveLoop1);

            // Any normal with Z below 1e-8 is negated, horizontal ones included, so (0,1,0)
            // becomes (0,-1,0) and (0,0,-1) becomes (0,0,1).
            if(directionVector.Z < 0.00000001) //Negative value
            {
                directionVector = directionVector.Negate();
            }

            FacesContainer openingFacesContainer = GeometryUtils.GetSolidFaces(GeometryCreationUtilities.CreateExtrusionGeometry(profileLoops, directionVector, width), GeometryUtils.FacesType.ALL_FACES, elementId);

            // OrderBy is stable, so among faces of equal largest area the last one in order is
            // kept; all other top faces are removed from the set.
            TCFace largestTopFace = openingFacesContainer.TopFaces.OrderBy(face => face.Area).Last();
            openingFacesContainer.TopFaces.RemoveWhere(face => !ReferenceEquals(face, largestTopFace));

            return openingFacesContainer;
        }

        /// <summary>
        /// Measures thickness as the Z extent of all faces' tessellated points after rotating the
        /// normal onto Z around the largest face's center; any failure returns null.
        /// </summary>
        double? GetWidth(TCFace largestFace)
        {
            double? width = null;
            XYZ directionVector = largestFace.Normal;

            try
            {
                //Rotate normal (For example, there is a BUG with windows, normal vector contains all 0 values apart from 'Y' and geometry is vertical, width does not get calculated properly, thus
                //we need to rotate vector)

                
                XYZ axis = directionVector.CrossProduct(XYZ.BasisZ).Normalize();
                double angle = directionVector.AngleTo(XYZ.BasisZ);

                Vector pivot = new Vector(largestFace.Center);

                Transform rotX = null;
                try { rotX = Transform.CreateRotationAtPoint(axis, angle, pivot.ToRevitXYZ()); }
                catch (Exception) { }

                // If the rotation can't be created, identity is used, which suits a normal already
                // along Z where the Z extent is already the thickness.
                if (rotX is null) rotX = Transform.Identity;

                //Rotate normal (For example, there is a BUG with windows, normal vector contains all 0 values apart from 'Y' and geometry is vertical, width does not get calculated properly, thus
                //we need to rotate vector)

                List<TCFace> allFaces = _FacesContainer.GetAllFaces().ToList();

                // With no points at all, the bounds stay infinite and the difference is infinite
                // rather than null.
                double minZ = double.PositiveInfinity, maxZ = double.NegativeInfinity; ;

                //Try to get bounding box of openings
                foreach (var face in allFaces)
                {
                    foreach (List<Curve> curveLoops in face.CurveLoops)
                    {
                        foreach (var curve in curveLoops)
                        {
                            foreach (var point in curve.Tessellate())
                            {
                                XYZ finalPoint = rotX.OfPoint(point);
                                minZ = Math.Min(finalPoint.Z, minZ);
                                maxZ = Math.Max(finalPoint.Z, maxZ);
                            }
                        }
                    }
                }

                width = Math.Abs(maxZ - minZ);

                //Select minimum and maximum Z so when width can be calculated

            }
            catch
            {

            }

            return width;
        }

        /// <summary>
        /// Starts from the default 0x999999 and replaces it with the first layer material color, or
        /// a solid-fill pattern color when one is set and not pure black or white.
        /// </summary>
        int GetElementColor(CompoundStructure structure)
        {
            Element element = _LinkedElement.Element;

            int color = 0x999999;

            // The layer material comes first; without one, the category's or its parent's material
            // is used.
            ElementId firstLayerId = GetFirstLayerMaterialId(element, structure);

            Color revittColor = null;
            if (firstLayerId != ElementId.InvalidElementId)
            {
                Material firstLayerMaterial;

                if (element.Document.GetElement(firstLayerId) is Material firstLayerMaterialRes)
                {
                    firstLayerMaterial = firstLayerMaterialRes;
                }
                else
                {
                    // An id that doesn't resolve to a Material returns the default at once,
                    // skipping the pattern checks.
                    return 0x999999; // something went wrong
                }

                revittColor = firstLayerMaterial.Color;

                Color revittBackgroundColor = null;
                // A solid background pattern contributes its own color; any other pattern falls
                // back to the material color.
                if (firstLayerMaterial.SurfaceBackgroundPatternId != ElementId.InvalidElementId)
                {
                    var patternElem = element.Document.GetElement(firstLayerMaterial.SurfaceBackgroundPatternId);
                    if (patternElem is FillPatternElement fillPattern && fillPattern.GetFillPattern().IsSolidFill)
                    {
                        revittBackgroundColor = firstLayerMaterial.SurfaceBackgroundPatternColor;
                    }
                    else
                    {
                        revittBackgroundColor = revittColor;
                    }
                }

                Color revittForegroundColor = null;
                // Same rule for the foreground pattern, which wins over the background when both
                // are set.
                if (firstLayerMaterial.SurfaceForegroundPatternId != ElementId.InvalidElementId)
                {
                    var patternElem = element.Document.GetElement(firstLayerMaterial.SurfaceForegroundPatternId);

                    if (patternElem is FillPatternElement fillPattern && fillPattern.GetFillPattern().IsSolidFill)
                    {
                        revittForegroundColor = firstLayerMaterial.SurfaceForegroundPatternColor;
                    }
                    else
                    {
                        revittForegroundColor = revittColor;
                    }
                }

                // setting priority to fill foreground color over background
                // (in Revit it may look differently in 3D views for instance, and differently between wetting)
                Color finalRevitColor = revittForegroundColor != null ? revittForegroundColor : revittBackgroundColor;

                if (finalRevitColor != null)
                {
                    // summ is 765 minus R+G+B, so it is 0 only for white (255,255,255) and 765
                    // only for black.
                    var summ = Math.Abs(finalRevitColor.Red + finalRevitColor.Green + finalRevitColor.Blue - 255 * 3);

                    // Example: (200,100,50) gives summ 415, passes both checks and replaces the
                    // material color; pure white or black patterns are ignored.
                    if (summ > 0.00000001 && Math.Abs(summ - (255 * 3)) > 0.00000001)
                    {
                        revittColor = finalRevitColor;
                    }
                }
            }

            if (revittColor != null)
            {
                string redColor = revittColor.Red.ToString("X2");
                string greenColor = revittColor.Green.ToString("X2");
                string blueColor = revittColor.Blue.ToString("X2");

                // Two hex digits per channel, so (200,100,50) gives "C86432", which parses to
                // 13132850, i.e. 0xC86432.
                string hexColor = redColor + greenColor + blueColor;

                try
                {
                    color = int.Parse(hexColor, System.Globalization.NumberStyles.HexNumber);
                }
                catch
                { }
            }

            return color;
        }

        /// <summary>
        /// Returns the material of the structure's first layer, or the category fallback when the
        /// structure is null, empty or its first layer has no material.
        /// </summary>
        ElementId GetFirstLayerMaterialId(Element element, CompoundStructure compoundStructure)
        {
            // A null structure returns InvalidElementId directly, without trying the category
            // fallback.
            if (compoundStructure == null) return ElementId.InvalidElementId;

            ElementId firstElementId = compoundStructure.LayerCount > 0 ? compoundStructure.GetMaterialId(0) : ElementId.InvalidElementId; // if layer don't have material ==> layer's material = invalid element id

            if (firstElementId != ElementId.InvalidElementId) return firstElementId;

            return GetBaseMaterialIdForElement(element);
        }
        /// <summary>
        /// Tries the element category's material, then its parent category's material;
        /// InvalidElementId when neither exists.
        /// </summary>
        ElementId GetBaseMaterialIdForElement(Element element)
        {
            ElementId elementMaterialId = ElementId.InvalidElementId;

            var uiCategory = element.Category;
            if(uiCategory != null)
            {
                if (uiCategory.Material is Material uiCateoryMaterial)
                {
                    elementMaterialId = uiCateoryMaterial.Id;
                }
                else
                {
                    var uiCategoryParent = uiCategory.Parent;
                    if(uiCategoryParent != null)
                    {
                        if (uiCategoryParent.Material is Material categoryParentMaterial)
                        {
                            elementMaterialId = categoryParentMaterial.Id;
                        }
                    }
                }
            }

            return elementMaterialId;
        }

        /// <summary>
        /// Lengths in internal feet are divided by 3.281 to give approximate meters; null offsets
        /// and ridge heights stay null because the division is lifted over nullable doubles.
        /// </summary>
        public JObject ToJsonObject()
        {
            var res = new JObject()
            {
                { "elementGuid", GUID },
                { "faces", GetFacesAsJArray() },
                { "typeGuid", _TypeGUID },
                { "levelGuid", _LevelGUID },
                { "elevationOffset", _ElevationOffset / 3.281 },
                { "demolitionPhaseGuid", _DemolitionPhaseGUID },
                { "elementType", _ElementType.ToString("g") },
                { "color", _Color},
                { "ridgeHeight", _RidgeHeight / 3.281},
                { "isVoidElement", _IsVoidElement },
            };

            return res;
        }

        /// <summary>
        /// Exports each kept top face as transformed point contours with normal, elevation range
        /// and optional material. The whole loop is inside one try, so an exception on one face
        /// stops the loop and returns the faces gathered so far.
        /// </summary>
        JArray GetFacesAsJArray()
        {
            JArray facesJson = new JArray();

            try
            {
                var topFaces = _FacesContainer.TopFaces;

                foreach (var face in topFaces)
                {
                    // A polygonal face is skipped when the largest face is also polygonal and the
                    // normals differ by more than 15 degrees (about 0.2618 radians); triangle
                    // faces are never skipped here.
                    if (face.TriangleFace == null && _LargestFace != null && _LargestFace.TriangleFace == null && face.Normal.AngleTo(_LargestFace.Normal) > 15.0 * Math.PI / 180) continue;

                    double minElevation = double.PositiveInfinity, maxElevation = double.NegativeInfinity;
                    List<List<Vector>> contours = new List<List<Vector>>();

                    // Triangle faces give a single contour from their points; other faces give one
                    // contour per curve loop from tessellated points.
                    if (face.TriangleFace != null)
                    {
                        List<Vector> triangleFacePoints = new List<Vector>();
                        foreach (var point in face.TriangleFace.Points)
                        {
                            var tranformedPoint = _Transform.OfPoint(point);

                            minElevation = Math.Min(minElevation, tranformedPoint.Z);
                            maxElevation = Math.Max(maxElevation, tranformedPoint.Z);

                            triangleFacePoints.Add(new Vector(tranformedPoint));
                        }

                        contours.Add(triangleFacePoints);
                    }
                    else
                    {
                        foreach (var curveLoop in face.CurveLoops)
                        {
                            List<Vector> loop = new List<Vector>();

                            foreach (var curve in curveLoop)
                            {
                                foreach (var p in curve.Tessellate())
                                {
                                    var point = _Transform.OfPoint(p);

                                    minElevation = Math.Min(minElevation, point.Z);
                                    maxElevation = Math.Max(maxElevation, point.Z);

                                    loop.Add(new Vector(point));
                                }
                            }

                            contours.Add(loop);
                        }
                    }

                    // Faces that produced no points would leave infinite elevations, so they are
                    // dropped.
                    if (contours.Count == 0 || double.IsInfinity(minElevation) || double.IsInfinity(maxElevation)) continue;

                    //Calculate Cloud Segment
                    CloudSegment? axisCloudSegment = null;
                    Vector? axisLocation = null;

                    JArray jContours = new JArray();

                    XYZ normalVector = face.Normal;
                    // The normal is transformed with the same transform as the points, so it
                    // matches the exported contours.
                    normalVector = _Transform.OfVector(normalVector);

                    try
                    {
                        // Axis and location describe the face in export: the location is the
                        // transformed center and the axis is the horizontal direction across the
                        // normal.
                        XYZ axis = normalVector.CrossProduct(XYZ.BasisZ).Normalize();
                        double angle = normalVector.AngleTo(XYZ.BasisZ);

                        axisLocation = new Vector(_Transform.OfPoint(face.Center));
                        axisCloudSegment = new CloudSegment(axisLocation, axisLocation + new Vector(axis));

                        Transform rotX = null;
                        try { rotX = Transform.CreateRotationAtPoint(axisCloudSegment.Direction.ToRevitXYZ(), angle, axisLocation.ToRevitXYZ()); }
                        catch (Exception) { }

                        if (rotX is null) rotX = Transform.Identity;

                        // Contour points are written as transformed, one JSON object per point.
                        foreach (var contour in contours)
                        {
                            JArray jObjContour = new JArray();

                            foreach (var point in contour)
                            {
                                Vector newPoint = new Vector(point.X, point.Y, point.Z);
                                jObjContour.Add(newPoint.ToJsonObject());
                            }

                            var jObj = new JObject()
                            {
                                { "points", jObjContour }
                            };

                            jContours.Add(jObj);
                        }
                    }
                    catch
                    {
                        // When building the axis fails, contours are written the same way; axis
                        // and location stay null when the failure happens before they are set.
                        foreach (var contour in contours)
                        {
                            JArray jObjContour = new JArray();

                            foreach (var point in contour)
                            {
                                jObjContour.Add(point.ToJsonObject());
                            }

                            var jObj = new JObject()
                            {
                                { "points", jObjContour }
                            };

                            jContours.Add(jObj);
                        }
                    }

                    var jObjFace = new JObject()
                    {
                        { "normal", new Vector(normalVector).ToJsonObjectInFeet()},
                        { "contours", jContours},
                        { "axis", axisCloudSegment?.Direction.ToJsonObjectInFeet() },
                        { "location", axisLocation?.ToJsonObject() },
                        { "type", "Plane" },
                        { "minElevation", UnitUtils.ConvertFromInternalUnits(minElevation, UnitTypeId.Meters)},
                        { "maxElevation", UnitUtils.ConvertFromInternalUnits(maxElevation, UnitTypeId.Meters)}
                    };

                    // Faces with a material get a material block with its color and transparency;
                    // if the hex parse fails, the element color from _Color is kept.
                    if(face.MaterialElementId != ElementId.InvalidElementId)
                    {
                        int? elementColor = _Color;
                        int? elementColorTransparency = 0;

                        Material materialOfFace = _LinkedElement.Document.GetElement(face.MaterialElementId) as Material;

                        // Same 0xRRGGBB packing as GetElementColor, but with no black or white
                        // filtering.
                        string redColor = materialOfFace.Color.Red.ToString("X2");
                        string greenColor = materialOfFace.Color.Green.ToString("X2");
                        string blueColor = materialOfFace.Color.Blue.ToString("X2");

                        string hexColor = redColor + greenColor + blueColor;

                        try
                        {
                            elementColor = int.Parse(hexColor, System.Globalization.NumberStyles.HexNumber);
                        }
                        catch
                        { }

                        elementColorTransparency = materialOfFace.Transparency;

                        JObject materialJson = new JObject()
                        {
                            { "color", elementColor },
                            { "transparency", elementColorTransparency }
                        };

                        jObjFace.Add(new JProperty("material", materialJson));
                    }

                    facesJson.Add(jObjFace);
                }
            }
            catch (Exception)
            {

            }
            
            return facesJson;
        }
    }
}
