/*
 * Models room boundary elements as a segment with a thickness and elevations, and a room
 * separation line as one such element with zero thickness. The base class keeps the linked element
 * and either receives a segment from its derived class or, in the id overload, moves a given
 * segment into place with the element transform. CloudRoomSeparationLine reads the curve from the
 * element's location, places its end points through _Transform and _DocTransform, and exports the
 * curve points with its level and demolition phase identifiers.
 */
using Autodesk.Revit.DB;
using Newtonsoft.Json.Linq;
using ZalroZa.DB;
using ZalroZa.Library;
using ZalroZa.Library.Interfaces;

namespace ZalroZa.Building.Architecture
{
    internal abstract class CloudRoomBorderElement : CloudArchitectureElement, IJsonObject
    {
        public readonly string Name;
        private readonly CloudElement _LinkedElement;
        public readonly int Id;
        protected CloudSegment _Segment;

        /// <summary>
        /// This overload leaves Id unset; _Segment is left for the derived class to set.
        /// </summary>
        public CloudRoomBorderElement(CloudElement linkedElement, CloudArchitecture architecture) : base(architecture)
        {
            _LinkedElement = linkedElement;
            Name = linkedElement.Name;
        }

        public CloudRoomBorderElement(int id, CloudElement linkedBorderElement, CloudSegment segment, CloudArchitecture architecture) : base(architecture)
        {
            Id = id;
            _LinkedElement = linkedBorderElement;
            // The segment's end points are moved by the element transform, or by Identity when the
            // element has none.
            ElementTransform = linkedBorderElement.ElementTransform != null
                                ? linkedBorderElement.ElementTransform
                                : Transform.Identity;
            var transformedStartPoint = new Vector(ElementTransform.OfPoint(segment.StartPoint.ToRevitXYZ()));
            var transformedEndPoint = new Vector(ElementTransform.OfPoint(segment.EndPoint.ToRevitXYZ()));
            _Segment = new CloudSegment(transformedStartPoint, transformedEndPoint);
            Name = linkedBorderElement.Name;
        }

        public CloudElement LinkedElement => _LinkedElement;
        public Element Element => LinkedElement.Element;
        public int RevitElementId => Element.Id.IntegerValue;
        public Vector StartPoint => Segment.StartPoint;
        public Vector EndPoint => Segment.EndPoint;

        public CloudSegment Segment => _Segment;
        public abstract double Thickness { get; }
        public abstract double BottomElevation { get; }
        public abstract double TopElevation { get; }

        public abstract override JObject ToJsonObject();
    }

    internal class CloudRoomSeparationLine : CloudRoomBorderElement
    {
        public readonly string GUID;

        private Curve _Curve;
        private string _CurveType;
        private string _LevelGUID;
        private string _DemolitionPhaseGUID;

        private CloudArchitecture _Architecture;

        private Transform _Transform = Autodesk.Revit.DB.Transform.Identity;
        private Transform _DocTransform = Autodesk.Revit.DB.Transform.Identity;

        public CloudRoomSeparationLine(CloudElement linkedElement, CloudArchitecture architecture) : base(linkedElement, architecture)
        {
            _Architecture = architecture;
            GUID = linkedElement.Element.UniqueId;

            // When the location is not a LocationCurve the cast gives null and the resulting
            // exception is swallowed, leaving _Curve and _CurveType null, so no segment is built
            // and the curve JSON has no points.
            try
            {
                _Curve = (linkedElement.Element.Location as LocationCurve).Curve;
                _CurveType = _Curve.GetType().ToString();
            }
            catch { }

            var level = linkedElement.Document.GetElement(linkedElement.Element.LevelId) as Level;
            // The level GUID joins the level's UniqueId to the document id, or is null when the
            // element has no level.
            _LevelGUID = level != null
                ? level.UniqueId + architecture.CloudDocument.GetDocId(linkedElement.Document)
                : null;
            _Transform = new Transform(linkedElement.ElementTransform);

            // Only an element with an invalid level id gets the architecture's MoveTransform
            // appended to its transform.
            if (linkedElement.Element.LevelId == ElementId.InvalidElementId)
            {
                _Transform = _Transform.Multiply(_Architecture.MoveTransform);
            }

            if (_Curve != null)
            {
                // Replaces any base class segment with the curve's two end points mapped through
                // _Transform and then _DocTransform; for a curved line these are its ends, not
                // points along it.
                _Segment = new CloudSegment(new Vector(_DocTransform.OfPoint(_Transform.OfPoint(_Curve.GetEndPoint(0)))),
                                            new Vector(_DocTransform.OfPoint(_Transform.OfPoint(_Curve.GetEndPoint(1)))));
            }

            _DemolitionPhaseGUID = linkedElement.GetDemolishedPhaseGuid();
        }

        public override JObject ToJsonObject()
        {
            return new JObject()
            {
                { "elementGuid", GUID },
                { "curve", CreateCurveObject() },
                { "levelGuid", _LevelGUID },
                { "demolitionPhaseGuid", _DemolitionPhaseGUID },
            };
        }

        private JObject CreateCurveObject()
        {
            return new JObject()
            {
                { "points", GetCurvePoints() },
                { "type", _CurveType }
            };
        }

        private JArray GetCurvePoints()
        {
            var pointsJArr = new JArray();

            // A Line exports exactly its two end points, any other curve its tessellated points,
            // and a missing curve an empty array; all points go through the same two transforms as
            // the segment.
            if (_Curve is Line)
            {
                var endPoint0 = _DocTransform.OfPoint(_Transform.OfPoint(_Curve.GetEndPoint(0)));
                pointsJArr.Add(new Vector(endPoint0).ToJsonObject());

                var endPoint1 = _DocTransform.OfPoint(_Transform.OfPoint(_Curve.GetEndPoint(1)));
                pointsJArr.Add(new Vector(endPoint1).ToJsonObject());
            }
            else if (_Curve != null)
            {
                var points = _Curve.Tessellate();

                foreach (var p in points)
                {
                    var tP = _DocTransform.OfPoint(_Transform.OfPoint(p));
                    pointsJArr.Add(new Vector(tP).ToJsonObject());
                }
            }

            return pointsJArr;
        }

        public override double BottomElevation => StartPoint.Z;

        public override double TopElevation
        {
            get
            {
                // Adds the height of the floor found at the level's elevation to the bottom
                // elevation; any failure on the way, such as a missing level, leaves the added
                // height at 0 so top equals bottom. E.g. a start Z of 10 and a floor height of 12
                // give 22.
                var elevation = 0.00;

                try
                {
                    var level = LinkedElement.Document.GetElement(Element.LevelId) as Level;
                    elevation = _Architecture.Floors.GetFloorAtHeight(level.Elevation).Height;
                }
                catch { }

                return BottomElevation + elevation;
            }
        }

        /// <summary>
        /// Builds the line from a given segment through the base overload, which sets Id and
        /// transforms the end points; _Curve, GUID and the level GUID stay null here, so the curve
        /// JSON has no points.
        /// </summary>
        public CloudRoomSeparationLine(int id, CloudElement linkedRoomSeparator, CloudSegment segment, CloudArchitecture architecture) : base(id, linkedRoomSeparator, segment, architecture)
        {
        }

        /// <summary>
        /// Reports zero thickness for every separation line.
        /// </summary>
        public override double Thickness => 0;
    }
}
