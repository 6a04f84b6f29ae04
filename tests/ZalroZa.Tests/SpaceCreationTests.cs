/*
 * Drives SpaceCreator's room-to-space path on test documents by calling its private steps through
 * reflection, and checks that SelectedElementsModel saves and reloads a selection.
 * ProjectDocument, LevelAt, RoomAt and Link build the host and linked documents. RoomsCreator
 * builds the creator for BY_ROOMS, and SpaceByRoom runs the per-room steps in order. Call unwraps
 * reflection failures so each step's own exception reaches the test. One test follows rooms from a
 * linked file to spaces in the host, one feeds rooms that each fail a different check, and one
 * round-trips a selection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Mechanical;
using Xunit;
using ZalroZa.Building;
using ZalroZa.Building.Architecture;
using ZalroZa.DB;
using ZalroZa.Resources;
using ZalroZa.Utils;

namespace ZalroZa.Tests
{
    /// <summary>
    /// Space creation beneath its WinForms parts. SpaceCreator's room loop opens the WinForms
    /// progress bar in the same method body, so it does not JIT here: the tests take the private
    /// steps beneath it, by reflection, in the order the blocked method takes them.
    /// CreateSpacesFromEM and CopyLevelsFromLinkedFile do all their work inside an Execute that
    /// opens the progress bar (and a file dialog), so they have nothing beneath to reach.
    /// </summary>
    [Collection("RuntimeSettings")]
    public class SpaceCreationTests
    {
        private const double MetresToFeet = 1 / 0.3048;

        /// <summary>
        /// SpaceCreator reads the model-box settings, whose shared parameter comes from the
        /// shipped file.
        /// </summary>
        public SpaceCreationTests()
        {
            // The file name carries the current language code, so the shared-parameter file for
            // the running language is the one provided.
            AddInTestEnvironment.ProvideWindowsPath($"Files/SPF/SPF.{LanguageUtils.GetCurrentLanguageCode()}.txt");
        }

        private static Document ProjectDocument()
        {
            var document = new Document();
            document.Add(new ProjectInfo { Category = new Category(BuiltInCategory.OST_ProjectInformation) });
            // Two phases are added; the created spaces are expected in the last one, Phases[1].
            document.Add(new Phase { Name = "Existing" });
            document.Add(new Phase { Name = "New Construction" });
            document.Add(new ViewFamilyType { ViewFamily = ViewFamily.FloorPlan });
            AddInTestEnvironment.Open(document);
            return document;
        }

        private static Level LevelAt(Document document, double elevation, string name)
        {
            var level = Level.Create(document, elevation);
            level.Name = name;
            return level;
        }

        private static Room RoomAt(Document document, Level level, XYZ point, string number, double area = 100)
        {
            // The defaults of area 100 and LimitOffset 9 give a room both area and height. The
            // name parameter is "Room " plus the number, and the tests later find spaces by that
            // name.
            var room = document.Add(new Room { LevelId = level.Id, Location = new LocationPoint(point), Number = number, Area = area, LimitOffset = 9, Category = new Category(BuiltInCategory.OST_Rooms) });
            room.SetParameter(BuiltInParameter.ROOM_NAME, "Room " + number);
            return room;
        }

        /// <summary>
        /// The link's TotalTransform is a pure translation, so linked room points shift by the
        /// offset: (5, 5, 0) with offset (100, 0, 0) lands at (105, 5, 0).
        /// </summary>
        private static void Link(Document host, Document link, XYZ offset) =>
            host.Add(new RevitLinkInstance { LinkDocument = link, TypeId = host.Add(new RevitLinkType()).Id, TotalTransform = Transform.CreateTranslation(offset) });

        private static object Call(object target, string method, params object[] arguments)
        {
            // The overload is chosen from each argument's GetType, so every argument passed must
            // be non-null.
            var info = target.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance, null, arguments.Select(a => a.GetType()).ToArray(), null);
            try
            {
                return info.Invoke(target, arguments);
            }
            catch (TargetInvocationException e)
            {
                // Rethrowing the inner exception lets tests see the step's own exception type and
                // message instead of TargetInvocationException.
                throw e.InnerException;
            }
        }

        /// <summary>
        /// SpaceCreator built for "by rooms", as its CreateSpaces builds it.
        /// </summary>
        private static object RoomsCreator(Document document) =>
            typeof(SpaceCreator).GetConstructor(BindingFlags.NonPublic | BindingFlags.Instance, new[] { typeof(CloudDocument), typeof(CreationType) })
                .Invoke(new object[] { new CloudDocument(document), CreationType.BY_ROOMS });

        /// <summary>
        /// CreateSpaceByRoom's steps for one room, without its progress-bar step.
        /// </summary>
        private static Space SpaceByRoom(object creator, CloudElement room)
        {
            // Same order as the blocked method. First the level is found or made from the room's
            // level and the Z of the room's transform origin. CheckRoom may then throw before
            // anything is created. Only after that is the space made and filled from the room.
            var level = (Level)Call(creator, "CreateLevelIfNotExists", ((Room)room.Element).Level, room.ElementTransform.Origin.Z);
            Call(creator, "CheckRoom", room.Element);
            var space = (Space)Call(creator, "CreateSpace", room, level);
            Call(creator, "SetSpaceParametersByRoom", space, room);
            return space;
        }

        [Fact]
        public void SpacesFromRoomsStandAtTheRoomPointsWithTheirDataAndMissingLevelsAreCreated()
        {
            var link = new Document("Architecture");
            var linkGround = LevelAt(link, 0, "Ground");
            // First, at 12, has no host level at that height, so the creator has to make one;
            // Ground, at 0, lines up with the host's Level 1.
            var linkFirst = LevelAt(link, 12, "First");
            var office = RoomAt(link, linkGround, new XYZ(5, 5, 0), "101");
            office.UpperLimit = linkFirst;
            office.LimitOffset = 0;
            // Office runs from 0.5 above Ground up to First with no extra offset. Room 201 keeps
            // RoomAt's LimitOffset of 9 and has no upper limit.
            office.BaseOffset = 0.5;
            RoomAt(link, linkFirst, new XYZ(5, 6, 12), "201");
            var document = ProjectDocument();
            var ground = LevelAt(document, 0, "Level 1");
            Link(document, link, new XYZ(100, 0, 0));

            var creator = RoomsCreator(document);
            // The host has no rooms of its own, so ParseRooms yields the linked rooms with their
            // transforms, and each goes through the steps in turn.
            var spaces = ((List<CloudElement>)Call(creator, "ParseRooms")).Select(room => SpaceByRoom(creator, room)).ToList();

            var first = Assert.Single(document.Elements.OfType<Level>(), l => l.Elevation == 12);
            // The created level takes the linked level's name followed by the link document's
            // title.
            Assert.Equal("FirstArchitecture", first.Name);
            Assert.Equal(2, document.Elements.OfType<Level>().Count());
            Assert.Equal(2, document.Elements.OfType<Space>().Count());
            var lastPhase = document.Phases[1].Id;
            // Office: on Level 1, its point shifted 100 in X, offsets 0.5 and 0, and the created
            // First as its upper level.
            Assert.Equal(
                (ground.Id, (105.0, 5.0, 0.0), "Room 101", "101", 0.5, 0.0, first.Id, lastPhase),
                Describe(spaces.Single(s => s.Name == "Room 101")));
            // Room 201: on the created level with an upper offset of 9. With no upper limit, its
            // upper level is its own level, First.
            Assert.Equal(
                (first.Id, (105.0, 6.0, 12.0), "Room 201", "201", 0.0, 9.0, first.Id, lastPhase),
                Describe(spaces.Single(s => s.Name == "Room 201")));
        }

        /// <summary>
        /// Level, point, name, number, lower and upper offsets, upper level and phase of a space.
        /// </summary>
        private static (ElementId, (double, double, double), string, string, double, double, ElementId, ElementId) Describe(Space space)
        {
            var point = ((LocationPoint)space.Location).Point;
            return (space.LevelId, (point.X, point.Y, point.Z), space.Name,
                space.get_Parameter(BuiltInParameter.ROOM_NUMBER).AsString(),
                space.get_Parameter(BuiltInParameter.ROOM_LOWER_OFFSET).AsDouble(),
                space.get_Parameter(BuiltInParameter.ROOM_UPPER_OFFSET).AsDouble(),
                space.get_Parameter(BuiltInParameter.ROOM_UPPER_LEVEL).AsElementId(),
                space.CreatedPhaseId);
        }

        [Fact]
        public void RoomsWithASpaceWithoutAreaOrHeightOrPlaceGetNoSpace()
        {
            var document = ProjectDocument();
            var ground = LevelAt(document, 0, "Level 1");
            // An existing space on Level 1 over the square from 0 to 10, 10 high; room 1 at (5, 5)
            // falls inside it.
            var existing = document.Add(new Space { LevelId = ground.Id, LimitOffset = 10, Category = new Category(BuiltInCategory.OST_MEPSpaces) });
            var corners = new[] { new XYZ(0, 0, 0), new XYZ(10, 0, 0), new XYZ(10, 10, 0), new XYZ(0, 10, 0) };
            existing.Boundary.Add(corners.Select((c, i) => new BoundarySegment(Line.CreateBound(c, corners[(i + 1) % 4]))).ToList());
            RoomAt(document, ground, new XYZ(5, 5, 0), "1");
            // Each of the remaining rooms fails one check: room 2 has zero area, room 3 has its
            // upper limit on its own level with no offset (zero height), and room 4 has no
            // location.
            RoomAt(document, ground, new XYZ(20, 5, 0), "2", area: 0);
            var flat = RoomAt(document, ground, new XYZ(30, 5, 0), "3");
            (flat.UpperLimit, flat.LimitOffset) = (ground, 0);
            RoomAt(document, ground, new XYZ(40, 5, 0), "4").Location = null;

            var creator = RoomsCreator(document);
            // Record.Exception keeps each room's failure under its number, so every room is tried
            // even after an earlier one throws.
            var failures = ((List<CloudElement>)Call(creator, "ParseRooms"))
                .ToDictionary(room => ((Room)room.Element).Number, room => Record.Exception(() => SpaceByRoom(creator, room)));

            // IsType requires the plain Exception type, not a subtype, for the room inside the
            // existing space.
            Assert.IsType<Exception>(failures["1"]);
            Assert.Equal(Messages.SpaceCreationRoomIsRedundant, failures["2"].Message);
            Assert.Equal(Messages.SpaceCreationIncorrectRoomBoundingParameters, failures["3"].Message);
            Assert.Equal(Messages.SpaceCreationRoomIsNotLocated, failures["4"].Message);
            // No room produced a space, so the existing one is the only space left.
            Assert.Equal(existing, Assert.Single(document.Elements.OfType<Space>()));
        }

        [Fact]
        public void SelectedElementsAreSavedByUniqueIdAndReadBackFromHostAndLinks()
        {
            var link = new Document("Architecture");
            var linkedWall = link.Add(new Wall { Name = "Linked wall" });
            var document = ProjectDocument();
            var wall = document.Add(new Wall { Name = "Wall" });
            Link(document, link, XYZ.Zero);

            // A fresh model on a document with nothing saved starts with an empty selection.
            var model = new SelectedElementsModel(document);
            Assert.Empty(model.SelectedElements);
            model.SelectedElements.Add(wall.UniqueId, wall);
            model.SelectedElements.Add(linkedWall.UniqueId, linkedWall);
            // A wall that belongs to no document is saved as well, under a key that no element
            // has.
            model.SelectedElements.Add("deleted", new Wall());
            model.Save();

            // Reloading finds the host wall and the linked wall by UniqueId and leaves out the
            // entry it cannot find; the host wall reads back first.
            var read = new SelectedElementsModel(document).SelectedElements;
            Assert.Equal(new Element[] { wall, linkedWall }, read.Values);
            Assert.Equal(wall.UniqueId, read.Keys.First());
        }
    }
}
