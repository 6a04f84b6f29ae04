/*
 * Builds a Revit energy analysis model and turns its surfaces into per-space rows of heat-transfer
 * data, keyed by space and by what lies on the far side. CollectEnergyAnalysisData runs the steps
 * in a fixed order. First it gathers spaces, levels and deduplicated surfaces and openings. Next
 * it expands each surface into one row per adjacent space. Then it clips basement spaces against
 * zone-tagged Area elements. Finally it splits underground rows into up to four depth zones. All
 * steps share the dictionaries held on the instance, so each step depends on the ones before it
 * having filled them.
 */
#region Usings
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Analysis;
using ClipperLib;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using System.Text.RegularExpressions;
using ZalroZa.Building.SplitArchitecture;
using ZalroZa.DB;
using Area = Autodesk.Revit.DB.Area;
using Level = Autodesk.Revit.DB.Level;
using Room = Autodesk.Revit.DB.Architecture.Room;
using ZalroZa.Parameters;
#endregion

namespace ZalroZa.Building.EnergyAnalysis
{
    /// <summary>
    /// Thrown by AddSurface when a surface or opening has neither a link id nor an object id, or
    /// when an opening is not a door, window or skylight. CollectSpacesBySurfaces catches it and
    /// skips only that surface or opening.
    /// </summary>
    internal class EnergyAnalysisOpenAirIsNotSupportedException : Library.Errors.CloudKnownErrorException
    {
        protected override string GetMessage()
        {
            return "Open air is not supported yet.";
        }
    }

    /// <summary>
    /// Thrown when the originating element description holds no bracketed group to parse an element
    /// id from. It is caught and skipped in the same way as the open-air case.
    /// </summary>
    internal class EnergyAnalysisThereIsNoElementDescriptionException : Library.Errors.CloudKnownErrorException
    {
        protected override string GetMessage()
        {
            return "No element description to get element ID.";
        }
    }

    internal class DataCollection
    {
        #region Properties
        private Document _Doc = null;
        /// <summary>
        /// Maps a surface type to its far side when only one space touches the surface. The
        /// constructor fills it, and CollectDataForCalc indexes it directly, so any surface type
        /// that reaches that method must have an entry here.
        /// </summary>
        private Dictionary<gbXMLSurfaceType, AnalysisOtherSideTypes> WhatsOnOtherSide = new Dictionary<gbXMLSurfaceType, AnalysisOtherSideTypes>();
        /// <summary>
        /// RightToLeft makes the match the last bracketed group in the description. For "Wall:
        /// Generic [123]" it matches "[123]".
        /// </summary>
        private Regex ElementIdRegex = new Regex("\\[[^\\[\\]]*\\]", RegexOptions.RightToLeft);
        #endregion

        #region Public
        public Dictionary<string, Level> Levels { get; } = new Dictionary<string, Level>();
        /// <summary>
        /// Keyed by the space's UniqueId. Each AnalysisSpace also collects the AnalysisArea zone
        /// pieces that CollectAreas adds for basement spaces.
        /// </summary>
        public Dictionary<string, AnalysisSpace> SpatialElements { get; } = new Dictionary<string, AnalysisSpace>();
        /// <summary>
        /// Keyed by the energy-analysis surface or opening name. A surface shared by two spaces is
        /// stored once, and both spaces are appended to its SpatialElements list.
        /// </summary>
        public Dictionary<string, AnalysisSurface> AnalysisSurfaces { get; } = new Dictionary<string, AnalysisSurface>();
        /// <summary>
        /// Keyed by the element name that AddSurface strips from the description, so elements that
        /// share a name share one entry.
        /// </summary>
        public Dictionary<string, AnalysisElementType> AnalysisElementTypes { get; } = new Dictionary<string, AnalysisElementType>();
        //[room element unique id][other side type][analytical data list]
        public Dictionary<string, Dictionary<AnalysisOtherSideTypes, List<AnalysisData>>> Data { get; } = new Dictionary<string, Dictionary<AnalysisOtherSideTypes, List<AnalysisData>>>();
        #endregion

        #region Constructor
        public DataCollection(Document doc)
        {
            _Doc = doc;
            WhatsOnOtherSide[gbXMLSurfaceType.InteriorWall] = AnalysisOtherSideTypes.Space;
            WhatsOnOtherSide[gbXMLSurfaceType.ExteriorWall] = AnalysisOtherSideTypes.Outdoors;
            WhatsOnOtherSide[gbXMLSurfaceType.Roof] = AnalysisOtherSideTypes.Outdoors;
            WhatsOnOtherSide[gbXMLSurfaceType.InteriorFloor] = AnalysisOtherSideTypes.Space;
            WhatsOnOtherSide[gbXMLSurfaceType.Shade] = AnalysisOtherSideTypes.Outdoors;
            WhatsOnOtherSide[gbXMLSurfaceType.UndergroundWall] = AnalysisOtherSideTypes.Underground;
            WhatsOnOtherSide[gbXMLSurfaceType.UndergroundSlab] = AnalysisOtherSideTypes.Underground;
            WhatsOnOtherSide[gbXMLSurfaceType.Ceiling] = AnalysisOtherSideTypes.Space;
            WhatsOnOtherSide[gbXMLSurfaceType.Air] = AnalysisOtherSideTypes.HaveToBeDetermined;
            WhatsOnOtherSide[gbXMLSurfaceType.UndergroundCeiling] = AnalysisOtherSideTypes.Underground;
            WhatsOnOtherSide[gbXMLSurfaceType.RaisedFloor] = AnalysisOtherSideTypes.Outdoors;
            WhatsOnOtherSide[gbXMLSurfaceType.SlabOnGrade] = AnalysisOtherSideTypes.Underground;
            WhatsOnOtherSide[gbXMLSurfaceType.FreestandingColumn] = AnalysisOtherSideTypes.HaveToBeDetermined;
        }
        #endregion

        public void CollectEnergyAnalysisData()
        {
            //set detail level to fine
            EnergyAnalysisDetailModelOptions options = new EnergyAnalysisDetailModelOptions();
            // The Final tier with the SpatialElement model type builds the analytical model from
            // rooms and spaces at full detail.
            options.Tier = EnergyAnalysisDetailModelTier.Final;
            options.EnergyModelType = EnergyModelType.SpatialElement;
            options.SimplifyCurtainSystems = true;

            EnergyAnalysisDetailModel eadm = null;

            //Create energy analysis.
            using (Transaction transaction = new Transaction(_Doc, "Collecting energy analysis data."))
            {
                transaction.Start();
                // Creating the detail model changes the document, so it must run inside a
                // committed transaction. The reads that follow use the model returned here.
                eadm = EnergyAnalysisDetailModel.Create(_Doc, options);
                transaction.Commit();
            }

            //start data collection
            CollectSpacesBySurfaces(eadm);
            #region Analysis data
            CollectDataForCalc();
            #endregion

            #region Analysis areas
            CollectAreas();
            #endregion

            UpdateUndergroundZones();
        }

        private void CollectDataForCalc()
        {
            foreach (KeyValuePair<string, AnalysisSurface> surface in AnalysisSurfaces)
            {
                // Each surface must border one space (an exterior side) or two spaces (a shared
                // side). Any other count aborts the whole collection.
                if (surface.Value.SpatialElements.Count < 1 || surface.Value.SpatialElements.Count > 2)
                {
                    throw new Exception("Wrong surface adjacency. Surface name is " + surface.Value.Name + ".");
                }
                int i = 0;
                foreach (SpatialElement space in surface.Value.SpatialElements)
                {
                    AnalysisData data = new AnalysisData();
                    // With a single adjacent space, any mapped type other than Outdoors or
                    // Underground becomes Outdoors. For example, an InteriorWall that has only one
                    // space is recorded as facing outdoors. The display name comes from a resource
                    // keyed by the enum name.
                    if (surface.Value.SpatialElements.Count == 1)
                    {
                        data.OtherSideType = WhatsOnOtherSide[surface.Value.Type];
                        if (data.OtherSideType != AnalysisOtherSideTypes.Outdoors && data.OtherSideType != AnalysisOtherSideTypes.Underground)
                        {
                            data.OtherSideType = AnalysisOtherSideTypes.Outdoors;
                        }
                        data.OtherSideName = Resources.Labels.ResourceManager.GetString("EnergyAnalysis_OtherSideType_" + data.OtherSideType.ToString());
                    }
                    else if (surface.Value.SpatialElements.Count == 2)
                    {
                        data.OtherSideType = AnalysisOtherSideTypes.Space;
                        SpatialElement otherSide = surface.Value.SpatialElements[i == 0 ? 1 : 0];
                        data.OtherSideName = otherSide.Name;
                        data.OtherSideSpaceId = otherSide.UniqueId;
                        data.OtherSideSpaceLevelName = otherSide.Level.Name;
                    }
                    data.SurfaceName = surface.Value.Name;
                    data.LevelId = space.Level.UniqueId;
                    data.LevelName = space.Level.Name;
                    data.SpaceId = space.UniqueId;
                    data.SpaceName = space.Name;
                    // AnalysisElementTypes is keyed by the ElementType name that AddSurface
                    // registered together with the surface, so this lookup finds an entry for
                    // every stored surface.
                    data.ElementDocumentName = AnalysisElementTypes[surface.Value.ElementType].DocumentName;
                    data.ElementId = surface.Value.UniqueId;
                    data.ElementName = surface.Value.Element.Name;
                    data.ElementType = AnalysisElementTypes[surface.Value.ElementType].Name;
                    data.Area = surface.Value.Area;
                    data.CenterHeight = surface.Value.CenterHeight;
                    data.Height = surface.Value.Height;
                    data.Azimuth = surface.Value.Azimuth;
                    data.IsHorizontal = surface.Value.IsHorizontal;
                    // Creates the per-space and per-side buckets lazily. Rows accumulate, so one
                    // surface shared by two spaces adds a row to each space.
                    if (!Data.ContainsKey(space.UniqueId))
                    {
                        Data[space.UniqueId] = new Dictionary<AnalysisOtherSideTypes, List<AnalysisData>>();
                    }
                    if (!Data[space.UniqueId].ContainsKey(data.OtherSideType))
                    {
                        Data[space.UniqueId][data.OtherSideType] = new List<AnalysisData>();
                    }
                    Data[space.UniqueId][data.OtherSideType].Add(data);
                    i++;
                }
            }
        }

        private void UpdateUndergroundZones()
        {
            foreach (KeyValuePair<string, AnalysisSpace> space in SpatialElements)
            {
                // Only spaces that have Underground rows are rebuilt. All other data is left as it
                // is.
                if (Data.ContainsKey(space.Value.SpatialElement.UniqueId)
                    && Data[space.Value.SpatialElement.UniqueId].ContainsKey(AnalysisOtherSideTypes.Underground))
                {
                    List<AnalysisData> undergroundDataVertical = new List<AnalysisData>();
                    List<AnalysisData> undergroundDataHorizontal = new List<AnalysisData>();
                    foreach (AnalysisData data in Data[space.Value.SpatialElement.UniqueId][AnalysisOtherSideTypes.Underground])
                    {
                        if (!data.IsHorizontal)
                        {
                            undergroundDataVertical.Add(data);
                        }
                        else
                        {
                            undergroundDataHorizontal.Add(data);
                        }
                    }

                    // The Underground list is replaced. Vertical rows are split by depth band and
                    // horizontal rows are re-derived from areas, so the original unsplit rows do
                    // not remain.
                    Data[space.Value.SpatialElement.UniqueId][AnalysisOtherSideTypes.Underground] = new List<AnalysisData>();
                    foreach (AnalysisData data in undergroundDataVertical)
                    {
                        // Heights are measured relative to model Z zero. Zone i covers the band
                        // from -2(i-1) m down to -2i m, so zone 1 is 0 to -2 m and zone 4 is -6 to
                        // -8 m, converted to internal units.
                        double topHeight = data.CenterHeight + data.Height / 2;
                        double bottomHeight = data.CenterHeight - data.Height / 2;
                        for (int i = 1; i <= 4; i++)
                        {
                            double layerTopHeight = Autodesk.Revit.DB.UnitUtils.ConvertToInternalUnits((i - 1) * -2, Autodesk.Revit.DB.UnitTypeId.Meters);
                            double layerBottomHeight = Autodesk.Revit.DB.UnitUtils.ConvertToInternalUnits(i * -2, Autodesk.Revit.DB.UnitTypeId.Meters);
                            // Bands the surface does not overlap are skipped. A vertical surface
                            // lying wholly above zero matches no band and drops out of the list.
                            if (topHeight < layerBottomHeight || bottomHeight > layerTopHeight)
                            {
                                continue;
                            }
                            double dataTopHeight = layerTopHeight;
                            // Zone 1 is open upward and zone 4 is open downward, so parts above
                            // zero or below -8 m count toward those zones. Trace: a wall with
                            // centre -3 m and height 4 m spans -1 to -5 m. It gives zone 1 from -1
                            // to -2 (1/4 of the area), zone 2 from -2 to -4 (2/4) and zone 3 from
                            // -4 to -5 (1/4).
                            if (i == 1 || topHeight < layerTopHeight)
                            {
                                dataTopHeight = topHeight;
                            }
                            double dataBottomHeight = layerBottomHeight;
                            if (i == 4 || bottomHeight > layerBottomHeight)
                            {
                                dataBottomHeight = bottomHeight;
                            }
                            AnalysisData newData = data.Clone() as AnalysisData;
                            // Area is split in proportion to the height that falls within the
                            // band. This assumes the surface has uniform width over its height.
                            newData.Area = (dataTopHeight - dataBottomHeight) / data.Height * data.Area;
                            newData.UndergroundZone = i;
                            newData.CenterHeight = (dataTopHeight + dataBottomHeight) / 2;
                            Data[space.Value.SpatialElement.UniqueId][AnalysisOtherSideTypes.Underground].Add(newData);
                        }
                    }

                    if (undergroundDataHorizontal.Count > 0)
                    {
                        // When CollectAreas found zone-tagged pieces for this space, the first
                        // horizontal row serves as a template. One row is emitted per piece, with
                        // that piece's area and zone, and the other horizontal rows are dropped.
                        if (space.Value.Areas.Count > 0)
                        {
                            AnalysisData pattern = undergroundDataHorizontal[0].Clone() as AnalysisData;
                            foreach (AnalysisArea area in space.Value.Areas)
                            {
                                AnalysisData newData = pattern.Clone() as AnalysisData;
                                newData.Area = area.Area;
                                newData.UndergroundZone = area.UndergroundZone;
                                Data[space.Value.SpatialElement.UniqueId][AnalysisOtherSideTypes.Underground].Add(newData);
                            }
                        }
                        else
                        {
                            // With no zone pieces, every horizontal underground row is assigned to
                            // zone 1 and kept unchanged.
                            foreach (AnalysisData data in undergroundDataHorizontal)
                            {
                                data.UndergroundZone = 1;
                            }
                            Data[space.Value.SpatialElement.UniqueId][AnalysisOtherSideTypes.Underground].AddRange(undergroundDataHorizontal);
                        }
                    }
                }
            }
        }

        private void AddSurface(AnalysisElementTypes analysisElementType, gbXMLSurfaceType type, string name, string linkUniqueId, string uniqueId, string description, double azimuth, XYZ normal, double centerHeight, double height, double area)
        {
            // Names are unique per analytical surface. A second call for a surface already stored,
            // which happens when it is reached through its other space, returns early, and the
            // caller then only appends that space.
            if (AnalysisSurfaces.ContainsKey(name))
            {
                return;
            }
            if (linkUniqueId == "" && uniqueId == "")
            {
                throw new EnergyAnalysisOpenAirIsNotSupportedException();
            }

            Match m = ElementIdRegex.Match(description);

            if (!m.Success)
            {
                throw new EnergyAnalysisThereIsNoElementDescriptionException();
            }

            // Removes the space and the bracketed id to leave the element name. The bracket
            // contents are parsed as an integer id, and a non-numeric value throws from
            // Int32.Parse.
            string elementName = description.Replace(" " + m.Value, "");
            ElementId elementId = new ElementId(Int32.Parse(m.Value.Replace("[", "").Replace("]", "")));

            Document doc = _Doc;
            // A non-empty link id means the element lives in a linked model. The id is then
            // resolved in that link's document, and the link's title is recorded as DocumentName.
            if (linkUniqueId != "")
            {
                doc = (_Doc.GetElement(linkUniqueId) as RevitLinkInstance).GetLinkDocument();
            }
            Element element = doc.GetElement(elementId);
            if (!AnalysisElementTypes.ContainsKey(elementName))
            {
                AnalysisElementTypes.Add(elementName, new AnalysisElementType(analysisElementType, doc.Title, elementName, linkUniqueId, elementName, 1, 1));
            }
            // Area comes from the caller. It is 0 for constructions, which CollectSpacesBySurfaces
            // later overwrites with the net area.
            AnalysisSurfaces.Add(name, new AnalysisSurface(element, type, name, elementName, linkUniqueId, element.Id.IntegerValue.ToString(), azimuth, normal, area, centerHeight, height));
        }

        private void AddSurface(EnergyAnalysisSurface surface)
        {
            // Construction surfaces pass area 0 and use the polyloop centroid Z as the centre
            // height.
            AddSurface(ZalroZa.Building.EnergyAnalysis.AnalysisElementTypes.Construction, surface.Type, surface.Name, surface.CADLinkUniqueId, surface.CADObjectUniqueId, surface.OriginatingElementDescription, surface.Azimuth, surface.Normal, surface.GetPolyloop().Centroid.Z, surface.Height, 0);
        }

        private void AddSurface(gbXMLSurfaceType type, EnergyAnalysisOpening opening, double azimuth, XYZ normal)
        {
            // Only doors, windows and skylights are accepted. Other opening types raise the
            // open-air exception, so the caller skips them.
            if (opening.OpeningType != EnergyAnalysisOpeningType.Door && opening.OpeningType != EnergyAnalysisOpeningType.Window && opening.OpeningType != EnergyAnalysisOpeningType.Skylight)
            {
                throw new EnergyAnalysisOpenAirIsNotSupportedException();
            }
            // An opening inherits its host surface's gbXML type, azimuth and normal. Its area is
            // the area of its own polyloop.
            AddSurface(opening.OpeningType == EnergyAnalysisOpeningType.Door ? ZalroZa.Building.EnergyAnalysis.AnalysisElementTypes.Door : ZalroZa.Building.EnergyAnalysis.AnalysisElementTypes.Window, type, opening.Name, opening.CADLinkUniqueId, opening.CADObjectUniqueId, opening.OriginatingElementDescription, azimuth, normal, opening.GetPolyloop().Centroid.Z, opening.Height, opening.GetPolyloop().ComputeArea());
        }

        private void CollectSpacesBySurfaces(EnergyAnalysisDetailModel eadm)
        {
            foreach (EnergyAnalysisSpace space in eadm.GetAnalyticalSpaces())
            {
                // Each analytical space maps back to a room or space element by CADObjectUniqueId.
                // Levels are collected only from levels that host such spaces.
                SpatialElement spatialElement = _Doc.GetElement(space.CADObjectUniqueId) as SpatialElement;
                if (!SpatialElements.ContainsKey(spatialElement.UniqueId))
                {
                    SpatialElements.Add(spatialElement.UniqueId, new AnalysisSpace(spatialElement));
                }
                if (!Levels.ContainsKey(spatialElement.Level.UniqueId))
                {
                    Levels.Add(spatialElement.Level.UniqueId, spatialElement.Level);
                }
                foreach (EnergyAnalysisSurface surface in space.GetAnalyticalSurfaces())
                {
                    // A skipped surface gets no space attached and no net area, and its openings
                    // are not visited.
                    try
                    {
                        AddSurface(surface);
                    }
                    catch (EnergyAnalysisOpenAirIsNotSupportedException ex)
                    {
                        continue;
                    }
                    catch (EnergyAnalysisThereIsNoElementDescriptionException ex)
                    {
                        continue;
                    }
                    AnalysisSurfaces[surface.Name].SpatialElements.Add(spatialElement);
                    double openingAreas = 0;
                    foreach (EnergyAnalysisOpening opening in surface.GetAnalyticalOpenings())
                    {
                        // Opening area is added before the opening is validated, so even a skipped
                        // opening still reduces the host surface's net area. For example, a 10 m²
                        // wall with a 2 m² window stores 8 m².
                        openingAreas += opening.GetPolyloop().ComputeArea();
                        try
                        {
                            AddSurface(surface.Type, opening, surface.Azimuth, surface.Normal);
                        }
                        catch (EnergyAnalysisOpenAirIsNotSupportedException ex)
                        {
                            continue;
                        }
                        catch (EnergyAnalysisThereIsNoElementDescriptionException ex)
                        {
                            continue;
                        }
                        AnalysisSurfaces[opening.Name].SpatialElements.Add(spatialElement);
                    }
                    AnalysisSurfaces[surface.Name].Area = surface.GetPolyloop().ComputeArea() - openingAreas;
                }
            }
        }

        #region Calc Spaces Areas

        #region Polygon helpers
        private ClipperLib.IntPoint ConvertPoint(XYZ point)
        {
            // Converts feet to millimetres and truncates to whole millimetres, which gives Clipper
            // integer coordinates. Z is dropped.
            return new ClipperLib.IntPoint((long)Autodesk.Revit.DB.UnitUtils.ConvertFromInternalUnits(point.X, Autodesk.Revit.DB.UnitTypeId.Millimeters), (long)Autodesk.Revit.DB.UnitUtils.ConvertFromInternalUnits(point.Y, Autodesk.Revit.DB.UnitTypeId.Millimeters));
        }
        #endregion

        public List<List<ClipperLib.IntPoint>> GetClipperPolygon(SpatialElement spatialElement)
        {
            List<List<IntPoint>> polygons = new List<List<ClipperLib.IntPoint>>();
            SpatialElementBoundaryOptions options = new SpatialElementBoundaryOptions() { SpatialElementBoundaryLocation = SpatialElementBoundaryLocation.Center, StoreFreeBoundaryFaces = true };

            // Each boundary loop becomes one polygon. The last tessellated point of each segment
            // is skipped because it repeats the next segment's first point, which leaves each loop
            // implicitly closed.
            foreach (IList<BoundarySegment> loop in spatialElement.GetBoundarySegments(new SpatialElementBoundaryOptions()))
            {
                polygons.Add(new List<ClipperLib.IntPoint>());
                int currentPolygonIndex = polygons.Count - 1;
                foreach (BoundarySegment boundarySegment in loop)
                {
                    IList<XYZ> points = boundarySegment.GetCurve().Tessellate();
                    for (int i = 0; i < points.Count - 1; i++)
                    {
                        polygons[currentPolygonIndex].Add(ConvertPoint(points[i]));
                    }
                }
            }
            return polygons;
        }

        public double CalcNGonsArea(List<List<ClipperLib.IntPoint>> nGons)
        {
            double area = 0;
            foreach (List<IntPoint> nGon in nGons)
            {
                // Clipper.Orientation gives the winding of each loop. Loops with opposite winding,
                // such as holes, are subtracted, and the absolute value at the end removes any
                // overall sign.
                area += Clipper.Orientation(nGon) ? CalcNGonArea(nGon) : -CalcNGonArea(nGon);
            }
            return Math.Abs(area);
        }

        private double CalcNGonArea(List<ClipperLib.IntPoint> nGon)
        {
            double a = 0;
            double b = 0;

            for (int i = 0; i < nGon.Count - 1; i++)
            {
                a += nGon[i].X * nGon[i + 1].Y;
                b += nGon[i + 1].X * nGon[i].Y;
            }

            // Shoelace formula with the closing edge from the last vertex back to the first added
            // outside the loop. Each loop's area is returned as an absolute value; the caller
            // signs it by the loop's orientation, so inner loops subtract area.
            return 0.5 * Math.Abs(a + nGon[nGon.Count - 1].X * nGon[0].Y - (b + nGon[0].X * nGon[nGon.Count - 1].Y));
        }

        private Dictionary<string, List<List<ClipperLib.IntPoint>>> _SpatialElementPolygonCache = new Dictionary<string, List<List<ClipperLib.IntPoint>>>();

        /// <summary>
        /// The result is in square metres, or 0 when the two elements are on different levels or do
        /// not overlap.
        /// </summary>
        private double CalcIntersectionArea(SpatialElement space, SpatialElement area)
        {
            if (space.LevelId != area.LevelId)
            {
                return 0;
            }
            List<List<ClipperLib.IntPoint>> roomPolygons = GetClipperPolygon(space);
            List<List<ClipperLib.IntPoint>> areaPolygons = GetClipperPolygon(area);

            // The room loops are the subject and the area loops the clip. The intersection comes
            // back as integer-millimetre polygons, which are converted from mm² to m².
            Clipper clipper = new Clipper(0);
            clipper.AddPaths(roomPolygons, ClipperLib.PolyType.ptSubject, true);
            clipper.AddPaths(areaPolygons, ClipperLib.PolyType.ptClip, true);
            List<List<ClipperLib.IntPoint>> intersectionPolygons = new List<List<ClipperLib.IntPoint>>();
            clipper.Execute(ClipperLib.ClipType.ctIntersection, intersectionPolygons);
            if (intersectionPolygons.Count == 0)
            {
                return 0;
            }
            return Autodesk.Revit.DB.UnitUtils.Convert(CalcNGonsArea(intersectionPolygons), Autodesk.Revit.DB.UnitTypeId.SquareMillimeters, Autodesk.Revit.DB.UnitTypeId.SquareMeters);
        }
        #endregion

        #region Collect analysis areas
        private void CollectAreas()
        {
            if (Levels.Count == 0)
            {
                throw new Exception("Threre are no levels.");
            }
            // The basement is the lowest-elevation level among the levels that host analysed
            // spaces. When several levels share the lowest elevation, the first one found is kept.
            Level basementLevel = null;
            foreach (KeyValuePair<string, Level> level in Levels)
            {
                if (basementLevel == null)
                {
                    basementLevel = level.Value;
                }
                else if (level.Value.Elevation < basementLevel.Elevation)
                {
                    basementLevel = level.Value;
                }
            }

            IList<Element> areasElements = new Autodesk.Revit.DB.FilteredElementCollector(_Doc).OfCategory(Autodesk.Revit.DB.BuiltInCategory.OST_Areas).ToElements();
            List<CloudElement> areas = new List<CloudElement>();
            foreach (Area area in areasElements)
            {
                // Only Area elements on the basement level whose underground-zone parameter lies
                // between 1 and 4 are kept. Areas whose parameter lookup throws are silently
                // skipped.
                if (area.Level.UniqueId != basementLevel.UniqueId)
                {
                    continue;
                }
                CloudElement cloudArea = new CloudElement(area, null);
                try
                {
                    int layer = cloudArea.GetParameter(CloudParameters.HCP_UNDERGROUND_ZONE_NUMBER).Value.AsInt;
                    if (layer < 1 || layer > 4)
                    {
                        continue;
                    }
                    areas.Add(cloudArea);
                }
                catch
                {

                }
            }

            foreach (KeyValuePair<string, AnalysisSpace> spatialElement in SpatialElements)
            {
                if (spatialElement.Value.SpatialElement.Level.UniqueId != basementLevel.UniqueId)
                {
                    continue;
                }
                foreach (CloudElement area in areas)
                {
                    double intersectionArea = CalcIntersectionArea(spatialElement.Value.SpatialElement, area.Element as Area);
                    // The tiny threshold filters out touching edges and rounding noise. Each
                    // overlap is stored back in internal units together with its zone, and one
                    // basement room can receive several pieces.
                    if (intersectionArea > 0.00000001)
                    {
                        int layer = area.GetParameter(CloudParameters.HCP_UNDERGROUND_ZONE_NUMBER).Value.AsInt;
                        spatialElement.Value.Areas.Add(new AnalysisArea(Autodesk.Revit.DB.UnitUtils.ConvertToInternalUnits(intersectionArea, Autodesk.Revit.DB.UnitTypeId.SquareMeters), layer));
                    }
                }
            }
        }
        #endregion
    }
}
