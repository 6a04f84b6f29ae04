// Stand-in for the Revit API (the host program, which is not to be had here): plain types that
// keep what they are given; what only Revit computes comes back empty.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Mechanical;

namespace Autodesk.Revit.Creation
{
    public class Application
    {
        public CurveArray NewCurveArray() => new CurveArray();

        public Options NewGeometryOptions() => new Options();

        public CategorySet NewCategorySet() => new CategorySet();

        public InstanceBinding NewInstanceBinding(CategorySet categorySet) => new InstanceBinding(categorySet);

        public TypeBinding NewTypeBinding(CategorySet categorySet) => new TypeBinding(categorySet);
    }

    /// <summary>
    /// Creates elements in its document.
    /// </summary>
    public class Document : ItemFactoryBase
    {
        public Document(DB.Document document) : base(document)
        {
        }

        /// <summary>
        /// A room in the circuit, on the circuit's level, at its inner point.
        /// </summary>
        public Room NewRoom(Room room, PlanCircuit circuit) =>
            DBDocument.Add(new Room { LevelId = circuit.LevelId, Location = new LocationPoint(ToPoint(circuit.LevelId, circuit.GetPointInside())), Category = new Category(BuiltInCategory.OST_Rooms) });

        public ModelCurveArray NewRoomBoundaryLines(SketchPlane sketchPlane, CurveArray curves, View view)
        {
            var lines = new ModelCurveArray();
            foreach (Curve curve in curves)
            {
                lines.Append(DBDocument.Add(new ModelCurve { GeometryCurve = curve, SketchPlane = sketchPlane, Category = new Category(BuiltInCategory.OST_RoomSeparationLines) }));
            }

            return lines;
        }

        public Space NewSpace(Level level, Phase phase, UV point) => NewSpace(level, point, phase);

        public Space NewSpace(Level level, UV point) => NewSpace(level, point, null);

        /// <summary>
        /// A space on the level at the point, bounded above by its own level; it has the
        /// parameters of a space from the start, holding what its properties hold.
        /// </summary>
        private Space NewSpace(Level level, UV point, Phase phase)
        {
            var space = DBDocument.Add(new Space
            {
                LevelId = level.Id,
                UpperLimit = level,
                Location = new LocationPoint(ToPoint(level.Id, point)),
                CreatedPhaseId = phase?.Id ?? ElementId.InvalidElementId,
                Category = new Category(BuiltInCategory.OST_MEPSpaces)
            });
            space.SetParameter(BuiltInParameter.ROOM_NUMBER, space.Number);
            space.SetParameter(BuiltInParameter.ROOM_LOWER_OFFSET, space.BaseOffset);
            space.SetParameter(BuiltInParameter.ROOM_UPPER_OFFSET, space.LimitOffset);
            space.SetParameter(BuiltInParameter.ROOM_UPPER_LEVEL, level.Id);
            space.SetParameter(BuiltInParameter.IFC_GUID, null);
            return space;
        }

        private XYZ ToPoint(ElementId levelId, UV point) => new XYZ(point.U, point.V, (DBDocument.GetElement(levelId) as Level)?.Elevation ?? 0);
    }

    public class ItemFactoryBase
    {
        protected ItemFactoryBase(DB.Document document)
        {
            DBDocument = document;
        }

        protected DB.Document DBDocument { get; }

        public Group NewGroup(ICollection<ElementId> elementIds)
        {
            var groupType = DBDocument.Add(new GroupType());
            var group = DBDocument.Add(new Group { GroupType = groupType, MemberIds = elementIds.ToList() });
            groupType.Groups.Append(group);
            return group;
        }

        public ModelCurveArray NewModelCurveArray(CurveArray curves, SketchPlane sketchPlane)
        {
            var lines = new ModelCurveArray();
            foreach (Curve curve in curves)
            {
                lines.Append(DBDocument.Add(new ModelCurve { GeometryCurve = curve, SketchPlane = sketchPlane }));
            }

            return lines;
        }

        public Group PlaceGroup(XYZ location, GroupType groupType)
        {
            var group = DBDocument.Add(new Group { GroupType = groupType, Location = new LocationPoint(location) });
            groupType.Groups.Append(group);
            return group;
        }
    }
}
