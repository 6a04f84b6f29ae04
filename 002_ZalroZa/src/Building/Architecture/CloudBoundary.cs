/*
 * Represents one room boundary segment linked to its room and the bordering element, with
 * coordinates moved into the host model by the room's linked element transform. The constructor
 * transforms the segment, then wraps each end in a BoundaryEndPoint that points back to this
 * boundary. ToJsonObject emits the ids and both ends.
 */
using Newtonsoft.Json.Linq;
using ZalroZa.Library;
using Transform = Autodesk.Revit.DB.Transform;

namespace ZalroZa.Building.Architecture;

//При построении помещений - границы между элементами
internal class CloudBoundary : CloudArchitectureElement
{
    //Сегмент, формирующий границу
    public readonly CloudSegment Segment;

    public readonly BoundaryEndPoint<CloudBoundary> FirstEnd;
    public readonly BoundaryEndPoint<CloudBoundary> SecondEnd;

    //CloudBoundary от 2 моделей могут иметь одинаковый id
    public int Id;

    public CloudBoundary(int id, CloudSegment segment,
        CloudRoomBorderElement wall, CloudRoom room,
        CloudArchitecture architecture) : base(architecture)
    {
        Id = id;
        BorderElement = wall;
        // A room whose linked element has no transform uses identity, so its segment points stay
        // as given.
        ElementTransform = room.LinkedElement.ElementTransform != null
            ? room.LinkedElement.ElementTransform
            : Transform.Identity;
        Room = room;

        // The segment argument itself is not stored; Segment holds the transformed copy, and both
        // end points are built from it.
        var startPoint = new Vector(ElementTransform.OfPoint(segment.StartPoint.ToRevitXYZ()));
        var endPoint = new Vector(ElementTransform.OfPoint(segment.EndPoint.ToRevitXYZ()));
        Segment = new CloudSegment(startPoint, endPoint);

        FirstEnd = new BoundaryEndPoint<CloudBoundary>(Segment.StartPoint, this);
        SecondEnd = new BoundaryEndPoint<CloudBoundary>(Segment.EndPoint, this);
    }

    public int RoomId
    {
        get { return Room.Id; }
    }

    public int BorderElementId
    {
        get
        {
            if (BorderElement == null)
            {
                // A boundary with no border element reports 0 as its element id.
                return 0;
            }

            return BorderElement.RevitElementId;
        }
    }

    public CloudRoomBorderElement BorderElement;

    public CloudRoom Room;

    public override JObject ToJsonObject()
    {
        return new JObject()
        {
            {
                "id", Id
            },
            {
                "roomId", RoomId
            },
            {
                "borderElementId", BorderElementId
            },
            {
                "firstEnd", FirstEnd.ToJsonObject()
            },
            {
                "secondEnd", SecondEnd.ToJsonObject()
            }
        };
    }
}
