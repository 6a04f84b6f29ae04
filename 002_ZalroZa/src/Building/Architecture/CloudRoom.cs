/*
 * Wraps a Revit Room or Space reached through a linked element and turns it into a JSON
 * description for the cloud model. The constructor copies level, location, number, name,
 * upper-limit level and offsets from the element, reads three energy-analysis flags, and builds
 * boundary loops from the element's boundary segments; if those give no usable polygon, it takes
 * loops from the element's horizontal solid faces instead. ToJsonObject then maps every boundary
 * point and the location through the stored transforms and divides lengths, areas and volumes from
 * Revit's internal feet by metric factors. Load and climate parameters are read on demand, and
 * each falls back to 0, false or an empty string when it cannot be read.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Mechanical;
using ZalroZa.DB;
using ZalroZa.Library;
using ZalroZa.Parameters;
using Newtonsoft.Json.Linq;

namespace ZalroZa.Building.Architecture
{
    internal class CloudRoom
    {
        #region Fields

        /// <summary>
        /// Taken from the element's UniqueId; it is written as "guid" and as "roomGUID" on every
        /// boundary curve.
        /// </summary>
        public readonly string GUID;

        /// <summary>
        /// Level UniqueId joined with the document id from CloudDocument.GetDocId, so the same
        /// level in different documents gets different keys; it stays null when the element has no
        /// level.
        /// </summary>
        private string _LevelGUID;
        private XYZ _Location;
        private string _Number;
        private string _Name;
        /// <summary>
        /// Built the same way as _LevelGUID, but only when the upper limit is a different level
        /// from the base level; otherwise null.
        /// </summary>
        private string _TopLevelGUID;

        /// <summary>
        /// Nullable, so a null value is still null after the division in ToJsonObject and is
        /// written as null.
        /// </summary>
        private double? _TopOffset;
        private double? _BaseOffset;

        private CloudElement _LinkedElement;
        private CloudArchitecture _Architecture;

        /// <summary>
        /// Raw segments from Revit; GetBoundaries replaces this list with the element's own result.
        /// </summary>
        private IList<IList<BoundarySegment>> _Boundaries = new List<IList<BoundarySegment>>();
        /// <summary>
        /// One curve list per closed loop; ToJsonObject serializes these loops, not the raw
        /// segments.
        /// </summary>
        private List<List<Curve>> _BoundariesLoops = new List<List<Curve>>();



        /// <summary>
        /// Points are mapped first by _Transform and then by this transform.
        /// </summary>
        private Transform _DocTransform = Transform.Identity;
        /// <summary>
        /// Starts as a copy of the linked element's transform; for an element without a level the
        /// architecture's MoveTransform is multiplied in.
        /// </summary>
        private Transform _Transform = Transform.Identity;

        /// <summary>
        /// Признак внешнего помещения
        /// </summary>
        private bool _IsOuterSpace;

        /// <summary>
        /// Признак получения объёма пространства
        /// </summary>
        private bool _GetSpaceVolume;

        /// <summary>
        /// Флаг, конечная отметка задана параметром
        /// </summary>
        private bool _TopElevationFixed;



        #endregion

        #region Parameters

        public int Id;
        /// <summary>
        /// Keyed by CloudBoundary.Id, filled through AddBoundary.
        /// </summary>
        public Dictionary<int, CloudBoundary> Boundaries = new Dictionary<int, CloudBoundary>();
        public FlatPolygon OriginalPoly;

        public XYZ Location
        {
            get { return _Location; }
        }

        public CloudElement LinkedElement
        {
            get { return _LinkedElement; }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Создание нового помещения из связанного элемента
        /// </summary>
        /// <param name="linkedElement">Связанный элемент</param>
        /// <param name="architecture">Объект архитектуры</param>
        public CloudRoom(CloudElement linkedElement, CloudArchitecture architecture)
        {
            _Architecture = architecture;
            Id = linkedElement.Id;
            _LinkedElement = linkedElement;
            GUID = linkedElement.Element.UniqueId;
            _Transform = new Transform(linkedElement.ElementTransform);

            int levelIdFromArchitecture = -1;
            if (linkedElement.Element.LevelId != ElementId.InvalidElementId)
                levelIdFromArchitecture = linkedElement.Element.LevelId.IntegerValue;

            if (levelIdFromArchitecture != -1)
            {
                Level lvl = architecture.CloudDocument.GetElement(levelIdFromArchitecture, linkedElement.Element.Document).Element as Level;
                _LevelGUID = lvl.UniqueId + architecture.CloudDocument.GetDocId(linkedElement.Document);
            }
            else
            {
                // Only elements without a level get this extra move; elements with a level keep
                // the plain element transform.
                if (_Architecture != null) _Transform = _Transform.Multiply(_Architecture.MoveTransform);
            }

            // Stays null for elements not placed by a point; ToJsonObject then writes "location"
            // as null.
            _Location = (linkedElement.Element.Location != null && linkedElement.Element.Location is LocationPoint) ? (linkedElement.Element.Location as LocationPoint).Point : null;

            _Number = (linkedElement.Element as SpatialElement).Number;
            _Name = (linkedElement.Element as SpatialElement).Name;

            // Upper level is recorded only when it differs from the base level, the same rule
            // GetUpperRevitLevel applies.
            if (linkedElement.Element is Room)
            {
                if ((linkedElement.Element as Room).UpperLimit != null && (linkedElement.Element as Room).LevelId != (linkedElement.Element as Room).UpperLimit.Id)
                    _TopLevelGUID = (linkedElement.Element as Room).UpperLimit.UniqueId + architecture.CloudDocument.GetDocId(linkedElement.Document);
                else
                    _TopLevelGUID = null;
            }
            else
            if (linkedElement.Element is Space)
            {
                if ((linkedElement.Element as Space).UpperLimit != null && (linkedElement.Element as Space).LevelId != (linkedElement.Element as Space).UpperLimit.Id)
                    _TopLevelGUID = (linkedElement.Element as Space).UpperLimit.UniqueId + architecture.CloudDocument.GetDocId(linkedElement.Document);
                else
                    _TopLevelGUID = null;
            }
            else _TopLevelGUID = null;

            _TopOffset = (linkedElement.Element is Room) ? (linkedElement.Element as Room).LimitOffset : (linkedElement.Element as Space).LimitOffset;
            _BaseOffset = (linkedElement.Element is Room) ? (linkedElement.Element as Room).BaseOffset : (linkedElement.Element as Space).BaseOffset;

            // Must run after _LinkedElement is set, because it reads the element's boundary
            // segments and geometry.
            GetBoundaries();



            // A missing or unreadable parameter throws inside the try, and the flag keeps its
            // default false.
            try { _IsOuterSpace = linkedElement.GetParameter(CloudParameters.HCP_ENERGY_ANALYSIS_OUTER_SPACE).Value.AsBool; }
            catch { }

            try { _GetSpaceVolume = linkedElement.GetParameter(CloudParameters.HCP_ENERGY_ANALYSIS_GET_SPACE_VOLUME).Value.AsBool; }
            catch { }

            try { _TopElevationFixed = linkedElement.GetParameter(CloudParameters.HCP_ENERGY_ANALYSIS_SPACE_TOP_FIXED).Value.AsBool; }
            catch { }
        }

        #endregion

        #region Methods




        /// <summary>
        /// Fills _BoundariesLoops from the element's boundary segments and checks them by
        /// tessellating every loop into one flat polygon; a polygon that cannot be built or whose
        /// area is below 1e-8 sends control to the geometry fallback.
        /// </summary>
        private void GetBoundaries()
        {
            _Boundaries = ((SpatialElement)_LinkedElement.Element).GetBoundarySegments(new SpatialElementBoundaryOptions());

            List<List<Vector>> tessellates = new List<List<Vector>>();

            // Each outer list entry is one loop, so the points and curves of a loop stay together
            // in matching positions of tessellates and _BoundariesLoops.
            foreach (IList<BoundarySegment> boundary in _Boundaries)
            {
                List<Vector> tessellatePoints = new List<Vector>();
                List<Curve> boundariesLoop = new List<Curve>();

                foreach (BoundarySegment segment in boundary)
                {
                    boundariesLoop.Add(segment.GetCurve());
                    XYZ[] tes = segment.GetCurve().Tessellate().ToArray();
                    foreach (XYZ p in tes)
                    {

                        tessellatePoints.Add(new Vector(p));
                    }
                }
                tessellates.Add(tessellatePoints);
                _BoundariesLoops.Add(boundariesLoop);
            }





            FlatPolygon p1 = null;
            try
            {
                // Any exception from building the polygon leaves p1 null, which is treated the
                // same as a zero-area polygon.
                p1 = new FlatPolygon(tessellates, Transform.Identity);
            }
            catch
            {
            }

            if (p1 == null || p1.GetArea() < 0.00000001)
            {
                // Face loops are appended to _BoundariesLoops after whatever loops the segment
                // pass already added.
                GetBoundariesFromGeometry();
            }
            return;
        }

        /// <summary>
        /// Builds loops from the element's solid geometry: horizontal faces are grouped by
        /// elevation, the lowest elevation is chosen, and the edge loops of its largest face become
        /// the boundary curves.
        /// </summary>
        private void GetBoundariesFromGeometry()
        {
            Autodesk.Revit.DB.Options opt = new Options();
            opt.IncludeNonVisibleObjects = true;
            opt.DetailLevel = ViewDetailLevel.Fine;
            opt.IncludeNonVisibleObjects = true;
            GeometryElement topsolidgeo = _LinkedElement.Element.get_Geometry(opt);

            if (topsolidgeo == null)
                return;

            // Outer key is face elevation, inner key is face area; both sorted ascending, so First
            // gives the lowest level and Last the largest face.
            SortedDictionary<double, SortedDictionary<double, Face>> p = new SortedDictionary<double, SortedDictionary<double, Face>>();

            foreach (GeometryObject geomObj in topsolidgeo)
            {
                Solid solid = geomObj as Solid;
                if (null != solid)
                {
                    foreach (Face face in solid.Faces)
                    {
                        // Only faces whose normal at UV (0,0) is vertical are kept, so faces with
                        // a normal Z other than ±1 are skipped.
                        if (Math.Abs(Math.Abs(face.ComputeNormal(new UV(0, 0)).Z) - 1) < 0.00000001)
                        {
                            // Elevations are matched within 1e-8 instead of by exact key, so faces
                            // whose Z differs only by rounding share one group.
                            if (!p.Any(x => Math.Abs(x.Key - face.Evaluate(new UV(0, 0)).Z) < 0.00000001))
                                p.Add(face.Evaluate(new UV(0, 0)).Z, new SortedDictionary<double, Face>());
                            KeyValuePair<double, SortedDictionary<double, Face>> ppair = p.First(x => Math.Abs(x.Key - face.Evaluate(new UV(0, 0)).Z) < 0.00000001);
                            // A second face with exactly the same area at the same elevation is
                            // ignored; the first one kept wins.
                            if (!ppair.Value.ContainsKey(face.Area))
                            {
                                ppair = p.First(x => Math.Abs(x.Key - face.Evaluate(new UV(0, 0)).Z) < 0.00000001);
                                ppair.Value.Add(face.Area, face);
                            }
                        }

                    }
                }
            }
            if (!p.Any())
            {
                return;
            }
            // Example: floor faces at Z=0 and ceiling faces at Z=10 give keys 0 and 10, so the
            // floor group at 0 is picked.
            KeyValuePair<double, SortedDictionary<double, Face>> pair = p.First();
            foreach (EdgeArray edgeLoop in pair.Value.Last().Value.EdgeLoops)
            {
                List<Curve> boundariesLoop = new List<Curve>();
                foreach (Edge k in edgeLoop)
                {
                    boundariesLoop.Add(k.AsCurve());
                }
                _BoundariesLoops.Add(boundariesLoop);
            }
        }

        /// <summary>
        /// Serializes the room, including boundary loops keyed "0", "1", … in list order, each
        /// curve tessellated into transformed points; every boundary entry gets id 0 and a null
        /// linkedElementGUID.
        /// </summary>
        public JObject ToJsonObject()
        {
            int loopId = 0;
            JObject separateBoundaries = new JObject();

            foreach (var loop in _BoundariesLoops)
            {
                JArray loopArray = new JArray();
                foreach (Curve l in loop)
                {
                    List<Vector> tessellate = new List<Vector>();
                    foreach (XYZ p in l.Tessellate())
                    {
                        // Element transform first, then document transform, the same order used
                        // for the location below.
                        XYZ p1 = _DocTransform.OfPoint(_Transform.OfPoint(p));
                        tessellate.Add(new Vector(p1));
                    }
                    JArray pArr = new JArray();

                    foreach (Vector v in tessellate)
                    {
                        pArr.Add(v.ToJsonObject());
                    }

                    JObject lineJObject = new JObject
                    {
                        { "points", pArr },
                        { "type", l.GetType().ToString() }
                    };

                    JObject boundaryObject = new JObject
                    { {"id", 0 },
                            { "roomGUID", GUID },
                            { "linkedElementGUID", null as String },
                            { "curve", lineJObject }
                        };

                    loopArray.Add(boundaryObject);

                }

                separateBoundaries.Add(loopId.ToString(), loopArray);
                loopId++;
            }



            // Lengths are divided by 3.281 (feet to metres), area by 10.764 (square feet to square
            // metres); for example a 9.843 ft top offset is written as about 3.0.
            JObject obj = new JObject
                {
                    { "guid", GUID },
                    { "levelGuid", _LevelGUID },
                    {"location", _Location!=null? new Vector(_DocTransform.OfPoint(_Transform.OfPoint(_Location))).ToJsonObject():null},
                    { "number", _Number },
                    { "name", _Name },
                    { "topLevelGuid", _TopLevelGUID },
                    { "topOffset", _TopOffset/3.281 },
                    { "baseOffset", _BaseOffset/3.281 },
                    { "boundaries", separateBoundaries },
                    { "documentTitle", _LinkedElement.Document.Title },
                    { "area", (_LinkedElement.Element as SpatialElement).Area/10.764 },
                    { "volume", GetVolume() },
                    { "id", _LinkedElement.Id },
                    { "isOuterSpace", _IsOuterSpace },
                    { "getSpaceVolume", _GetSpaceVolume },
                    { "topElevationFixed", _TopElevationFixed },

                    {  "infiltration", OutsideAirIntake()},
                    {  "heatingLoad", DesignHeatingLoad()},
                    {  "additionalHeatingLoad", AdditionalHeatingLoad()},
                    {  "additionalCoolingLoad", AdditionalCoolingLoad()},
                    {  "summerTemperature",SummerTemperature()},
                    {  "winterTemperature",WinterTemperature()}, 
                    {  "sensibleCoolingLoadPerPerson",   SensibleCoolingLoadPerPerson()},
                    {  "latentCoolingLoadPerPerson",   LatentCoolingLoadPerPerson()},
                    { "lightingLoad",LightingLoad()},
                    { "equipmentLoad", EquipmentLoad()},
                    { "distributeLoad",DistributeLoad()},
                    { "sectionNumber",SectionNumber()},
                    { "spaceGroup",SpaceGrouping()},
                    { "doNotCalculateCoolingLoad",  DoNotCalculateCoolingLoad()},
                    { "doNotCalculateInfiltration",  DoNotCalculateInfiltration()},
                    {  "numberOfPeople", NumberOfPeople()},
                    { "loadsDistributionSpaces",LoadsDistributionSpaces() }
                };

            return obj;
        }

        /// <summary>
        /// Returns volume in cubic metres (divided by 35.315 from cubic feet), or null when the
        /// element is neither Room nor Space or its volume is 1e-8 or less, so an uncomputed zero
        /// volume appears as null in JSON.
        /// </summary>
        private double? GetVolume()
        {
            Element el = _LinkedElement.Element;
            if (el is Room)
            {
                Room room = el as Room;
                if (room.Volume > 0.00000001)
                {
                    return room.Volume / 35.315;
                }
            }
            else
                if (el is Space)
            {
                Space space = el as Space;
                if (space.Volume > 0.00000001)
                {
                    return space.Volume / 35.315;
                }
            }
            return null;

        }

        /// <summary>
        /// The linked element cast to SpatialElement; null for any other element type, which the
        /// height methods below do not guard against.
        /// </summary>
        public SpatialElement Room
        {
            get
            {
                return LinkedElement.Element as SpatialElement;
            }
        }

        /// <summary>
        /// Uses indexer assignment, so a boundary with an Id already present replaces the earlier
        /// one instead of throwing.
        /// </summary>
        public void AddBoundary(CloudBoundary boundary)
        {
            Boundaries[boundary.Id] = boundary;
        }

        /// <summary>
        /// Result stays in Revit internal units (feet), unlike the converted values in
        /// ToJsonObject; for example a level at 10 with base offset 1 gives 11.
        /// </summary>
        public double GetBaseHeight()
        {
            double result = Room.Level.Elevation;

            double offset = Room is Room ? (Room as Room).BaseOffset : (Room as Space).BaseOffset;

            result += offset;
            return result;
        }

        /// <summary>
        /// Limit offset is added to the upper level when there is a distinct one, otherwise to the
        /// base level; example: base level at 0, no distinct upper level, limit offset 9.843 gives
        /// 9.843.
        /// </summary>
        public double GetUpperHeight()
        {
            double offset = Room is Room ? (Room as Room).LimitOffset : (Room as Space).LimitOffset;

            Level topRevitLevel = GetUpperRevitLevel();

            if (topRevitLevel != null)
                return topRevitLevel.Elevation + offset;

            return Room.Level.Elevation + offset;
        }

        /// <summary>
        /// Returns the upper limit only when it is a different level from the room's own level,
        /// compared by integer id; same-level or missing limits give null.
        /// </summary>
        public Level GetUpperRevitLevel()
        {
            if (Room is Room)
            {
                Room r = Room as Room;
                if (r.UpperLimit != null && Room.Level.Id.IntegerValue != r.UpperLimit.Id.IntegerValue)
                    return r.UpperLimit;
            }
            else
            if (Room is Space)
            {
                Space r = Room as Space;
                if (r.UpperLimit != null && Room.Level.Id.IntegerValue != r.UpperLimit.Id.IntegerValue)
                    return r.UpperLimit;
            }

            return null;
        }

        #endregion

        #region Clouds and Load Parameters
        /// <summary>
        /// The parameter's raw double is returned unchanged; no unit conversion is applied here.
        /// </summary>
        double OutsideAirIntake()
        {
            double inf = 0;
            try { inf = (LinkedElement.GetParameter(CloudParameters.HCP_OUTSIDE_AIR_INTAKE)).Value.AsDouble; }
            catch
            {
            }

            return inf; 
        }

        /// <summary>
        /// Only Spaces carry a design heating load; Rooms return 0. The value is converted from
        /// internal units to watts.
        /// </summary>
        double DesignHeatingLoad()
        {
            double dhl = 0;
            if (LinkedElement.Element is Autodesk.Revit.DB.Mechanical.Space)
            {
                Space room = LinkedElement.Element as Space;
                dhl = UnitUtils.ConvertFromInternalUnits(room.DesignHeatingLoad, Autodesk.Revit.DB.UnitTypeId.Watts);
            }
            return dhl;
        }
        double AdditionalHeatingLoad()
        {
            double res = 0;
            try { res = (LinkedElement.GetParameter(CloudParameters.HCP_ADDITIONAL_HEATING_LOAD)).Value.AsDouble; }
            catch
            {
            }

            return res;
        }

        double AdditionalCoolingLoad()
        {
            double res = 0;
            try { res = (LinkedElement.GetParameter(CloudParameters.HCP_ADDITIONAL_COOLING_LOAD)).Value.AsDouble; }
            catch { }

            return res;
        }

        double SummerTemperature()
        {
            double res = 0;
            try { res = (LinkedElement.GetParameter(CloudParameters.HCP_SPATIAL_ELEMENT_SUMMER_TEMPERATURE)).Value.AsDouble; }
            catch { }

            return res;
        }

        double WinterTemperature()
        {
            double res = 0;
            try { res = (LinkedElement.GetParameter(CloudParameters.HCP_SPATIAL_ELEMENT_WINTER_TEMPERATURE)).Value.AsDouble; }
            catch { }

            return res;
        }

        double SensibleCoolingLoadPerPerson()
        {
            double res = 0;
            try { res = (LinkedElement.GetParameter(CloudParameters.HCP_SENSIBLE_COOLING_LOAD_PER_PERSON)).Value.AsDouble; }
            catch { }

            return res;
        }

        double LatentCoolingLoadPerPerson()
        {
            double res = 0;
            try { res = (LinkedElement.GetParameter(CloudParameters.HCP_LATENT_COOLING_LOAD_PER_PERSON)).Value.AsDouble; }
            catch { }

            return res;
        }

        double LightingLoad()
        {
            double res = 0;
            try { res = (LinkedElement.GetParameter(CloudParameters.HCP_LIGHTING_LOAD)).Value.AsDouble; }
            catch { }

            return res;
        }

        double EquipmentLoad()
        {
            double res = 0;
            try { res = (LinkedElement.GetParameter(CloudParameters.HCP_ELECTRIC_EQUIPMENT_LOAD)).Value.AsDouble; }
            catch { }

            return res;
        }

        /// <summary>
        /// False when the parameter is absent, so load sharing with neighbours is off by default.
        /// </summary>
        bool DistributeLoad()
        {
            bool res = false;
            try { res = (LinkedElement.GetParameter(CloudParameters.HCP_SPATIAL_ELEMENT_DISTRIBUTE_LOAD_AMONG_NEIGHBOURS)).Value.AsBool; }
            catch { }

            return res;
        }

        /// <summary>
        /// Any read failure gives an empty string.
        /// </summary>
        string SectionNumber()
        {
            string res = "";
            try { res = (LinkedElement.GetParameter(CloudParameters.HCP_SPATIAL_ELEMENT_SECTION_NAME)).Value.AsText; }
            catch { }

            return res;
        }

        string SpaceGrouping()
        {
            string res = "";
            try { res = (LinkedElement.GetParameter(CloudParameters.HCP_SPACE_GROUPING)).Value.AsText; }
            catch { }

            return res;
        }

        bool DoNotCalculateCoolingLoad()
        {
            bool res = false;
            try { res = (LinkedElement.GetParameter(CloudParameters.HCP_SPATIAL_ELEMENT_DO_NOT_CALCULATE_COOLING_LOAD)).Value.AsBool; }
            catch { }

            return res;
        }

        bool DoNotCalculateInfiltration()
        {
            bool res = false;
            try { res = (LinkedElement.GetParameter(CloudParameters.HCP_SPATIAL_ELEMENT_DO_NOT_CALCULATE_INFILTRATION)).Value.AsBool; }
            catch { }

            return res;
        }

        /// <summary>
        /// Read as an integer; 0 when the parameter is missing or cannot be read.
        /// </summary>
        int NumberOfPeople()
        {
            int res = 0;
            try { res = (LinkedElement.GetParameter(CloudParameters.HCP_NUMBER_OF_PEOPLE)).Value.AsInt; }
            catch { }

            return res;
        }

        /// <summary>
        /// Returned as the parameter's text as stored; any read failure gives an empty string.
        /// </summary>
        string LoadsDistributionSpaces()
        {
            string res = "";
            try { res = (LinkedElement.GetParameter(CloudParameters.HCP_LOADS_DISTRIBUTION_SPACES)).Value.AsText; }
            catch { }

            return res;
        }
        #endregion
    }
}
