/*
 * Turns a Revit column instance into a cloud room-border element in one of two ways. The
 * constructor that takes a linked element and the architecture reads level keys, offsets, height,
 * three bounding boxes and every horizontal edge of the column geometry, grouped by rounded
 * length. ToJsonObject serializes exactly that data. The constructor that takes an id instead runs
 * DefineColumnForm and then SetBorderElementLimits, which derive two crossing footprint
 * centerlines, a circle or rectangle shape, and the bottom and top elevations read by Thickness,
 * BottomElevation and TopElevation. Each path fills its own fields, so values computed by one are
 * left unset by the other.
 */
using Autodesk.Revit.DB;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;

using ZalroZa.Library;
using ZalroZa.DB;
using ZalroZa.Settings;
using ZalroZa.Utils;

namespace ZalroZa.Building.Architecture
{
    class CloudColumn : CloudRoomBorderElement
    {

        /// <summary>
        /// Horizontal edges in transformed coordinates, keyed by length rounded to four decimals so
        /// that edges of equal length share one list; for example 1.00004 and 0.99996 both land
        /// under 1.0.
        /// </summary>
        private Dictionary<double, List<CloudSegment>> _GeometrySegments = new Dictionary<double, List<CloudSegment>>();
        /// <summary>
        /// Keeps its initial true when the room-bounding parameter cannot be read.
        /// </summary>
        private bool _RoomBounding = true;
        /// <summary>
        /// Element transform, extended by the architecture move transform when the column has no
        /// level; it is applied to every collected edge point before _DocTransform.
        /// </summary>
        private Transform _Transform = Transform.Identity;
        /// <summary>
        /// Never reassigned in this class, so the second transform applied to points and bounding
        /// boxes is the identity.
        /// </summary>
        private Transform _DocTransform = Transform.Identity;

        /// <summary>
        /// Unique id of the Revit element; only the first constructor sets it.
        /// </summary>
        public readonly string GUID;
        /// <summary>
        /// Level unique id with the document id appended, so the same level in different linked
        /// documents gives different keys; stays null when the column has no level.
        /// </summary>
        private string _LevelGUID;
        /// <summary>
        /// _BaseOffset, _TopOffset and _Height are nullable, so a parameter that is absent or never
        /// reached stays null in the JSON instead of becoming 0.
        /// </summary>
        private double? _BaseOffset;

        private string _TopLevelGuid;
        private double? _TopOffset;

        private double? _Height;
        private BoundingBoxXYZ _GeometryBoundingBox;
        private BoundingBoxXYZ _ComputedBoundingBox;
        private BoundingBoxXYZ _BoundingBox;

        private string _Name;
        private string _DemolitionPhaseGUID;
        private CloudArchitecture _Architecture;

        /// <summary>
        /// Set by DefineColumnForm from the ratio of the two side lengths, not by the curved-edge
        /// check in the first constructor.
        /// </summary>
        public ColumnShape ColumnShape;  // Круглая или нет
        /// <summary>
        /// Null until DefineColumnForm runs; after that it is a centerline across the column whose
        /// length is the thickness.
        /// </summary>
        protected CloudSegment _SegmentByWidth;  // Оперделяет ширину колонны

        /// <summary>
        /// Bottom and top elevations in internal units, filled only by SetBorderElementLimits; both
        /// stay 0 for objects built by the first constructor.
        /// </summary>
        private double _BottomElevation;
        private double _TopElevation;   

        /// <summary>
        /// Collects export data only; _Segment, _SegmentByWidth, ColumnShape and the elevations are
        /// not computed here.
        /// </summary>
        public CloudColumn(CloudElement linkedElement, CloudArchitecture architecture) : base(linkedElement, architecture)
        {
            _Architecture = architecture;

            _Transform = new Transform(linkedElement.ElementTransform);
            GUID = linkedElement.Element.UniqueId;

            var revitDoc = linkedElement.Element.Document;

            // The empty catch swallows any exception while parameters are read, so every field
            // after the failing step keeps null; for example, a failing top-level lookup also
            // leaves _TopOffset and _Height null.
            try
            {
                Level? level = revitDoc.GetElement(linkedElement.Element.LevelId) as Level;

                if (level != null)
                {
                    _LevelGUID = level.UniqueId + (architecture.CloudDocument.GetDocId(linkedElement.Document));
                }
                else
                {
                    // Without a level, the column is placed through the architecture move
                    // transform instead. This has to happen before the bounding boxes and edges
                    // below are computed with _Transform.
                    _Transform = _Transform.Multiply(_Architecture.MoveTransform);
                }
                var baseOffsetParameter = linkedElement
                    .Element
                    .get_Parameter(
                    BuiltInParameter.FAMILY_BASE_LEVEL_OFFSET_PARAM);

                if (baseOffsetParameter != null)
                {
                    _BaseOffset = baseOffsetParameter.AsDouble();
                }

                var topLevelParameter = linkedElement
                    .Element
                    .get_Parameter(
                        BuiltInParameter.FAMILY_TOP_LEVEL_PARAM
                    );

                // A top level is recorded only when the parameter holds a real element id;
                // otherwise _TopLevelGuid stays null.
                if (topLevelParameter != null && topLevelParameter.AsElementId() != ElementId.InvalidElementId)
                {
                    Level? topLevel = revitDoc.GetElement(topLevelParameter.AsElementId()) as Level;
                    _TopLevelGuid = topLevel.UniqueId + (architecture.CloudDocument.GetDocId(linkedElement.Document));
                }

                var topOffsetParameter = linkedElement
                    .Element
                    .get_Parameter(
                        BuiltInParameter.FAMILY_TOP_LEVEL_OFFSET_PARAM
                    );

                if (topOffsetParameter != null)
                {
                    _TopOffset = topOffsetParameter.AsDouble();

                }

                var heightParameter = linkedElement
                    .Element
                    .get_Parameter(
                    BuiltInParameter.FAMILY_HEIGHT_PARAM);

                if (heightParameter != null)
                {
                    _Height = heightParameter.AsDouble();
                }
            }
            catch { }

            // All three boxes come from one call using the adjusted _Transform and the active view
            // of the host document; the dictionary must contain the three keys read below.
            var boundingDictionary = GeometryUtils.GetElementBoundingBoxes(linkedElement, _Transform, architecture.CloudDocument.RevitDocument.ActiveView);

            _ComputedBoundingBox = boundingDictionary["computed"];
            _GeometryBoundingBox = boundingDictionary["geometry"];
            _BoundingBox = boundingDictionary["standard"];

            // Сбор горизонтальных рёбер геометрии объекта
            var options = new Options();
            // Default Options are used. The walk takes top-level solids directly and treats every
            // other object as a GeometryInstance whose instance geometry is searched.
            GeometryElement? element = linkedElement.Element.get_Geometry(options);

            if (element != null)
            {
                foreach (GeometryObject obj in element)
                {
                    if (obj is Solid)
                    {
                        Solid? solid = obj as Solid;

                        if (solid != null)
                        {
                            foreach (Edge edge in solid.Edges)
                            {
                                Curve? curve = edge.AsCurve();

                                if (curve != null)
                                {
                                    // A curved edge throws out of the constructor because this
                                    // loop is outside the try block, so only straight-edged
                                    // columns can be built this way.
                                    if (!(curve is Autodesk.Revit.DB.Line))
                                    {
                                        throw new Exception("Column is Round.");
                                    }
                                }
                                // выбираем только горизонтальные сегменты
                                if (Math.Abs(curve.GetEndPoint(0).Z - curve.GetEndPoint(1).Z) < 1e-8)
                                {
                                    // Points pass through _Transform and then _DocTransform, so
                                    // the stored segments share the coordinates of the exported
                                    // bounding boxes.
                                    Vector startPoint = new Vector(_DocTransform.OfPoint(_Transform.OfPoint(curve.GetEndPoint(0))));
                                    Vector endPoint = new Vector(_DocTransform.OfPoint(_Transform.OfPoint(curve.GetEndPoint(1))));

                                    // Edges shorter than REVIT_EPS after transforming are dropped;
                                    // continue moves on to the next edge.
                                    if (startPoint.DistanceTo(endPoint) < Constants.REVIT_EPS)
                                        continue;

                                    CloudSegment? segment = new CloudSegment(startPoint, endPoint);

                                    double length = Math.Round(segment.Length, 4);

                                    if (!_GeometrySegments.ContainsKey(length))
                                        _GeometrySegments.Add(length, new List<CloudSegment>());
                                    _GeometrySegments[length].Add(segment);
                                }
                            }
                        }
                    }
                    else
                    {
                        // Instance geometry can hold both bare curves and solids. Both kinds get
                        // the same curvature check, and their horizontal pieces go into the same
                        // dictionary.
                        foreach (var geoObject in (obj as GeometryInstance).GetInstanceGeometry())
                        {
                            Curve? curve1 = geoObject as Curve;

                            if (curve1 != null)
                            {
                                if (!(curve1 is Autodesk.Revit.DB.Line))
                                {
                                    throw new Exception("Column is Round.");
                                }
                            }

                            if (curve1 != null)
                            {
                                // выбираем только горизонтальные сегменты
                                if (Math.Abs(curve1.GetEndPoint(0).Z - curve1.GetEndPoint(1).Z) < 1e-8)
                                {
                                    Vector startPoint = new Vector(_DocTransform.OfPoint(_Transform.OfPoint(curve1.GetEndPoint(0))));
                                    Vector endPoint = new Vector(_DocTransform.OfPoint(_Transform.OfPoint(curve1.GetEndPoint(1))));

                                    if (startPoint.DistanceTo(endPoint) < Constants.REVIT_EPS)
                                        continue;

                                    CloudSegment? segment = new CloudSegment(startPoint, endPoint);

                                    double length = Math.Round(segment.Length, 4);

                                    if (!_GeometrySegments.ContainsKey(length))
                                        _GeometrySegments.Add(length, new List<CloudSegment>());
                                    _GeometrySegments[length].Add(segment);
                                }
                            }

                            Solid solid = geoObject as Solid;

                            if (solid != null)
                            {
                                foreach (Edge edge in solid.Edges)
                                {
                                    Curve? curve = edge.AsCurve();

                                    if (curve != null)
                                    {
                                        if (!(curve is Autodesk.Revit.DB.Line))
                                        {
                                            throw new Exception("Column is Round.");
                                        }
                                    }

                                    // выбираем только горизонтальные сегменты
                                    if (Math.Abs(curve.GetEndPoint(0).Z - curve.GetEndPoint(1).Z) < 1e-8)
                                    {
                                        Vector startPoint = new Vector(_DocTransform.OfPoint(_Transform.OfPoint(curve.GetEndPoint(0))));
                                        Vector endPoint = new Vector(_DocTransform.OfPoint(_Transform.OfPoint(curve.GetEndPoint(1))));

                                        if (startPoint.DistanceTo(endPoint) < Constants.REVIT_EPS)
                                            continue;

                                        CloudSegment? segment = new CloudSegment(startPoint, endPoint);

                                        double length = Math.Round(segment.Length, 4);

                                        if (!_GeometrySegments.ContainsKey(length))
                                            _GeometrySegments.Add(length, new List<CloudSegment>());
                                        _GeometrySegments[length].Add(segment);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            _Name = linkedElement.Name;
            _DemolitionPhaseGUID = linkedElement.GetDemolishedPhaseGuid();
            // If the room-bounding flag cannot be read, _RoomBounding keeps its default true; a
            // stored value of 1 means bounding.
            try
            {
                _RoomBounding = linkedElement.Element.get_Parameter(
                        BuiltInParameter.ROOM_BOUNDING
                    ).AsInteger() == 1;
            }
            catch { }
        }

        /// <summary>
        /// Builds the form-based representation. The base receives a fixed diagonal segment, which
        /// DefineColumnForm replaces through _Segment, and SetBorderElementLimits then fills the
        /// elevations. If DefineColumnForm finds no width segment, it ends in an exception and the
        /// limits are never set.
        /// </summary>
        public CloudColumn(int id, CloudElement linkedWallElement, CloudArchitecture architecture)
            : base(id, linkedWallElement, new CloudSegment(new Vector(0, 0, 0), new Vector(1, 1, 1)), architecture)
        {
            DefineColumnForm();
            SetBorderElementLimits();
        }

        /// <summary>
        /// Offsets and height are divided by 3.281, so a stored 3.281 becomes 1. A null value stays
        /// null, because dividing a nullable double yields null. The bounding boxes are written
        /// with the identity and _DocTransform.
        /// </summary>
        public override JObject ToJsonObject()
        {
            JObject data = new JObject
            {
                {"elementGuid", GUID},
                {"levelGuid", _LevelGUID},
                {"baseOffset", _BaseOffset / 3.281 },
                {"topLevelGuid", _TopLevelGuid},
                {"topLevelOffset", _TopOffset / 3.281 },
                {"height", _Height / 3.281 },
                {"geometryBoundingBox", GeometryUtils.BboxToJsonObject(_GeometryBoundingBox, Transform.Identity, _DocTransform)},
                {"computedBoundingBox", GeometryUtils.BboxToJsonObject(_ComputedBoundingBox, Transform.Identity, _DocTransform)},
                {"standardBoundingBox", GeometryUtils.BboxToJsonObject(_BoundingBox, Transform.Identity, _DocTransform)},
                {"geometrySegments", GetSegmentsAsJArray() },
                {"name", _Name},
                {"demolitionPhaseGuid", _DemolitionPhaseGUID},
                {"roomBounding", _RoomBounding},

            };

            return data;
        }

        /// <summary>
        /// Produces one JSON object per length bucket, holding the key divided by 3.281 and that
        /// bucket's segments; a column with no horizontal edges gives an empty array.
        /// </summary>
        private JArray GetSegmentsAsJArray()
        {
            JArray jArray = new JArray();

            foreach (var item in _GeometrySegments)
            {
                JArray jArray1 = new JArray();

                foreach (var subItem in item.Value)
                {
                    jArray1.Add(subItem.ToJsonObject());
                }
                JObject data = new JObject
                {
                    {"length", item.Key / 3.281},
                    {"segments", jArray1}
                };
                jArray.Add(data);
            }
            return jArray;
        }

        public CloudSegment SegmentByWidth
        {
            get { return _SegmentByWidth; }
        }

        /// <summary>
        /// Casts the linked element to a family instance; the result is null for any other element
        /// type.
        /// </summary>
        private FamilyInstance Column
        {
            get { return LinkedElement.Element as FamilyInstance; }
        }

        /// <summary>
        /// Box of the column geometry flattened to the Z of its location point. Min and max keep
        /// their X and Y but share that Z, so the box has no height. location.Point is read
        /// directly, so the column must have point location.
        /// </summary>
        private BoundingBoxXYZ BoundingBox
        {
            get
            {
                LocationPoint location = Column.Location as LocationPoint;

                XYZ point = location.Point;

                BoundingBoxXYZ bb = GeometryUtils.GetBoundingBox(Column); // for rotated object

                XYZ min = new XYZ(bb.Min.X, bb.Min.Y, point.Z);
                XYZ max = new XYZ(bb.Max.X, bb.Max.Y, point.Z);
                bb.Min = min;
                bb.Max = max;


                return bb;
            }
        }

        public override double BottomElevation
        {
            get
            {
                return _BottomElevation;
            }
        }

        public override double TopElevation
        {
            get
            {
                return _TopElevation;
            }
        }

        /// <summary>
        /// вычисляет _Segment и _SegmentByWidth
        /// </summary>
        private void DefineColumnForm()
        {
            // Получение горизонтальных рёбер объекта.
            // Выбор двух непараллельных сегментов наибольшей длины: 
            // первый является шириной по выбору - _Segment, 
            // второй принимается за толщину по выбору - _SegmentByWidth
            GeometryElement faces = LinkedElement.Element.get_Geometry(new Options()); // вытаскиваем все грани

            // определяем отметку уровня (0 по Z-координате)
            Level? elementLevel = LinkedElement.Document.GetElement(LinkedElement.Element.LevelId) as Level;
            // Level elevation used as the common Z for both output segments; the column must have
            // a level, or elementLevel is null here.
            double offsetZ = elementLevel.Elevation;

            BoundingBoxXYZ bbox = BoundingBox;
            XYZ centerPoint = Line.CreateBound(bbox.Min, bbox.Max).Evaluate(0.5, true);
            Vector vectorCenterPoint = new Vector(centerPoint);
            vectorCenterPoint = new Vector(vectorCenterPoint.X, vectorCenterPoint.Y, offsetZ);

            // Local dictionary with the same name as the field, so the field filled by the first
            // constructor is not touched. Points use the base ElementTransform, and zero-length
            // edges are kept, unlike in the first constructor.
            Dictionary<double, List<CloudSegment>> _GeometrySegments = new Dictionary<double, List<CloudSegment>>();

            if (faces != null)
            {
                foreach (GeometryObject obj in faces)
                {
                    if (obj is Solid)
                    {
                        Solid? solid = obj as Solid;

                        if (solid != null)
                        {
                            foreach (Edge edge in solid.Edges)
                            {
                                // выбираем только горизонтальные сегменты
                                if (Math.Abs(edge.AsCurve().GetEndPoint(0).Z - edge.AsCurve().GetEndPoint(1).Z) < 1e-8)
                                {
                                    Vector startPoint = new Vector(ElementTransform.OfPoint(edge.AsCurve().GetEndPoint(0)));
                                    Vector endPoint = new Vector(ElementTransform.OfPoint(edge.AsCurve().GetEndPoint(1)));

                                    CloudSegment? segment = new CloudSegment(startPoint, endPoint);

                                    double length = Math.Round(segment.Length, 4);

                                    if (!_GeometrySegments.ContainsKey(length))
                                        _GeometrySegments.Add(length, new List<CloudSegment>());
                                    _GeometrySegments[length].Add(segment);
                                }
                            }
                        }
                    }
                    else
                    {
                        // Same grouping for bare curves and solid edges inside instance geometry.
                        // No curvature check is made here, so a curved edge is added whenever its
                        // two ends share a Z.
                        foreach (var geoObject in (obj as GeometryInstance).GetInstanceGeometry())
                        {
                            Curve? curve = geoObject as Curve;

                            if (curve != null)
                            {
                                // выбираем только горизонтальные сегменты
                                if (Math.Abs(curve.GetEndPoint(0).Z - curve.GetEndPoint(1).Z) < 1e-8)
                                {
                                    Vector startPoint = new Vector(ElementTransform.OfPoint(curve.GetEndPoint(0)));
                                    Vector endPoint = new Vector(ElementTransform.OfPoint(curve.GetEndPoint(1)));

                                    CloudSegment? segment = new CloudSegment(startPoint, endPoint);

                                    double length = Math.Round(segment.Length, 4);

                                    if (!_GeometrySegments.ContainsKey(length))
                                        _GeometrySegments.Add(length, new List<CloudSegment>());
                                    _GeometrySegments[length].Add(segment);
                                }
                            }
                            Solid solid = geoObject as Solid;

                            if(solid != null)
                            {
                                foreach(Edge edge in solid.Edges)
                                {
                                    // выбираем только горизонтальные сегменты
                                    if (Math.Abs(edge.AsCurve().GetEndPoint(0).Z - edge.AsCurve().GetEndPoint(1).Z) < 1e-8)
                                    {
                                        Vector startPoint = new Vector(ElementTransform.OfPoint(edge.AsCurve().GetEndPoint(0)));
                                        Vector endPoint = new Vector(ElementTransform.OfPoint(edge.AsCurve().GetEndPoint(1)));

                                        CloudSegment? segment = new CloudSegment(startPoint, endPoint);

                                        double length = Math.Round(segment.Length, 4);

                                        if (!_GeometrySegments.ContainsKey(length))
                                            _GeometrySegments.Add(length, new List<CloudSegment>());
                                        _GeometrySegments[length].Add(segment);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Buckets are scanned in descending length. The first segment seen becomes
            // biggestSegment. The next segment that is not parallel to it and lies at the same Z
            // becomes biggestSegmentByWidth and ends the search. For a 0.6 by 0.4 box, a 0.6 edge
            // is taken first, the other 0.6 edges are parallel and skipped, and the first 0.4 edge
            // on the same face is taken. For a square column, the perpendicular edge comes from
            // the same bucket.
            CloudSegment? biggestSegment = null;
            CloudSegment? biggestSegmentByWidth = null;

            foreach (List<CloudSegment> segmentsList in _GeometrySegments.OrderByDescending(x => x.Key).Select(x => x.Value))
            {
                foreach (CloudSegment segment in segmentsList)
                {
                    if (biggestSegment == null)
                    {
                        biggestSegment = segment;
                    }
                    else if (biggestSegmentByWidth == null)
                    {
                        if (!biggestSegment.IsParallelTo(segment))
                        {
                            if (Math.Abs(biggestSegment.StartPoint.Z - segment.StartPoint.Z) < 1e-8)
                            {
                                biggestSegmentByWidth = segment;
                                break;
                            }
                        }
                    }
                }

                // Stops the outer loop once both segments are found; the inner break only leaves
                // the current bucket.
                if (biggestSegment != null && biggestSegmentByWidth != null)
                    break;
            }

            _SegmentByWidth = biggestSegmentByWidth;
            _Segment = biggestSegment;

            // переустанавливаем уровень в соответствии с уровнем элемента, на котором элемент размещен
            _SegmentByWidth = new CloudSegment(new Vector(_SegmentByWidth.StartPoint.X, _SegmentByWidth.StartPoint.Y, offsetZ), new Vector(_SegmentByWidth.EndPoint.X, _SegmentByWidth.EndPoint.Y, offsetZ));
            _Segment = new CloudSegment(new Vector(_Segment.StartPoint.X, _Segment.StartPoint.Y, offsetZ), new Vector(_Segment.EndPoint.X, _Segment.EndPoint.Y, offsetZ));

            // переустанавливаем сегментам _SegmentByWidth и _Segment направления на нужные (от центра конструктива во внешние области)
            Vector startPointByLenght = _Segment.GetClosestPoint(_SegmentByWidth.StartPoint);

            // Unit vector along _Segment, pointing from the point nearest the width edge's start
            // toward _Segment's other end, that is, from the shared corner into the column.
            Vector firstDirection = (_Segment.Points.First(x => !x.IsAlmostEqualTo(startPointByLenght)) - startPointByLenght).Normalize();

            // Computed before either segment moves, so both directions refer to the original
            // corner.
            Vector startPointByWidth = _SegmentByWidth.GetClosestPoint(_Segment.StartPoint);
            Vector secondDirection = (_SegmentByWidth.Points.First(x => !x.IsAlmostEqualTo(startPointByWidth)) - startPointByWidth).Normalize();

            // Shifting the width edge by half the length along firstDirection, and the length edge
            // by half the width along secondDirection, turns both edges into centerlines that
            // cross at the middle of the footprint. Example: a length edge (0,0)-(0.6,0) and a
            // width edge (0,0)-(0,0.4) give firstDirection (1,0), so the width edge moves to
            // (0.3,0)-(0.3,0.4).
            _SegmentByWidth = new CloudSegment(new Vector(_SegmentByWidth.StartPoint + firstDirection * (_Segment.Length / 2)),
                                                new Vector(_SegmentByWidth.EndPoint + firstDirection * (_Segment.Length / 2)));

            // Here secondDirection is (0,1), so the length edge moves to (0,0.2)-(0.6,0.2),
            // crossing the width edge at (0.3,0.2); translation keeps lengths, so the moved width
            // edge still gives the original width. The shape test that follows compares |L - W| /
            // (L + W) with 0.1: sides of 0.6 and 0.4 give 0.2, a rectangle, while 0.5 and 0.45
            // give about 0.053, a circle.
            _Segment = new CloudSegment(new Vector(_Segment.StartPoint + secondDirection * (_SegmentByWidth.Length / 2)),
                                                new Vector(_Segment.EndPoint + secondDirection * (_SegmentByWidth.Length / 2)));

            // если отношение сегментов близко к единице, считаем колонну круглой
            ColumnShape = Math.Abs((_Segment.Length - _SegmentByWidth.Length) / (_Segment.Length + _SegmentByWidth.Length)) < 0.1 ?
                ColumnShape.circle : ColumnShape.rectangle;
        }

        /// <summary>
        /// определяет ограничения border элемента
        /// </summary>
        private void SetBorderElementLimits()
        {
            // Bottom is the level elevation plus the base offset. Top is the top level elevation
            // plus the top offset when a top level is set, and otherwise bottom plus height.
            // Example: a level at 10, base offset 1 and height 12 give bottom 11 and top 23.
            var revitDoc = LinkedElement.Document;

            // определяем нижнюю отметку
            Level? level = revitDoc.GetElement(Element.LevelId) as Level;

            // Without a base level no limits can be derived, so construction fails.
            if (level == null) throw new Exception($"Не удалось определить базовый уровень для колонны ID = {Id}");

            _BottomElevation = level.Elevation;
            Parameter? parameter;

            // определяем смещение нижней части колонны относительно нижнего уровня
            parameter = Element.get_Parameter(BuiltInParameter.FAMILY_BASE_LEVEL_OFFSET_PARAM);
            if (parameter != null)
            {
                _BottomElevation += parameter.AsDouble();
            }

            // Negative infinity marks the top as not yet known; every path that does not throw
            // replaces it.
            _TopElevation = double.NegativeInfinity;

            // определение верхнего уровня колонны, который можно определить, если он задан конкретным уровнем в параметре
            parameter = Element.get_Parameter(BuiltInParameter.FAMILY_TOP_LEVEL_PARAM);
            if (parameter != null && parameter.AsElementId() != ElementId.InvalidElementId)
            {
                var topLevelId = parameter.AsElementId();

                Level? topLevel = revitDoc.GetElement(topLevelId) as Level;

                // topLevel is used without a null check, so the id must refer to a Level.
                _TopElevation = topLevel.Elevation;

                // определяем отступ колонны от верхнего уровня
                var offsetParameter = Element.get_Parameter(BuiltInParameter.FAMILY_TOP_LEVEL_OFFSET_PARAM);

                if (offsetParameter != null)
                {
                    _TopElevation += offsetParameter.AsDouble();
                }
            }
            else
            {
                // определение верхнего уровня, если он задан высотой элемента, обычный вариант
                var heightParameterType = BuiltInParameter.FAMILY_HEIGHT_PARAM;
                parameter = Element.get_Parameter(heightParameterType);

                if (parameter != null)
                {
                    // _TopElevation is still negative infinity at this point, so CompareTo returns
                    // 0, which is below 1e-8, and the top becomes bottom plus height; the second
                    // branch is not reached from this state.
                    if (_TopElevation.CompareTo(double.NegativeInfinity) < 1e-8)
                    {
                        _TopElevation = _BottomElevation + parameter.AsDouble();
                    }
                    else if (Math.Abs(_TopElevation - _BottomElevation) < 1e-8)
                    {
                        _TopElevation += parameter.AsDouble();
                    }
                }
                else
                {
                    // With neither a top level nor a height parameter, the top cannot be derived.
                    throw new Exception($"Не удалось определить верхнее ограничение для колонны ID = {Id}");
                }
            }
        }

        public override double Thickness
        {
            // The thickness is the length of the width centerline, so DefineColumnForm must
            // already have run.
            get { return _SegmentByWidth.Length; }
        }

        public double ThicknessInMeters
        {
            // Converts internal units to metres with the Revit unit API, rather than with the
            // 3.281 divisor used in the JSON.
            get { return UnitUtils.ConvertFromInternalUnits(Thickness, UnitTypeId.Meters); }
        }

        private double BottomElevationInMeters
        {
            get { return UnitUtils.ConvertFromInternalUnits(BottomElevation, UnitTypeId.Meters); }
        }

        private double TopElevationInMeters
        {
            get { return UnitUtils.ConvertFromInternalUnits(TopElevation, UnitTypeId.Meters); }
        }

    }
}
