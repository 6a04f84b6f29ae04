/*
 * Exercises the collection path on in-memory Revit documents. Energy-analysis settings are saved
 * into a document's project information, read back by a new model, and refused when invalid.
 * Elements are then picked by a model box across the host and a linked document, and floor
 * placements are taken relative to each level. In every test the elements are added before
 * AddInTestEnvironment.Open, and only then are models built. The second class builds the
 * collector's floors and columns by hand and checks what CloudArchitecture writes to JSON. Sharing
 * the "RuntimeSettings" collection keeps xUnit from running these classes in parallel with the
 * others that change the same runtime settings.
 */
using System;
using System.Linq;
using Autodesk.Revit.DB;
using Xunit;
using ZalroZa.Building.Architecture;
using ZalroZa.DB;
using ZalroZa.Utils;
using LevelType = ZalroZa.Library.LevelType;

namespace ZalroZa.Tests
{
    /// <summary>
    /// What "Collect model" rests on beneath its WinForms progress bar: the energy-analysis
    /// settings kept in the document, and the choice of the elements inside the model box.
    /// </summary>
    [Collection("RuntimeSettings")]
    public class CollectModelTests
    {
        /// <summary>
        /// The ProjectInfo element in the project-information category is where the settings are
        /// saved; a document built without it is never used by the settings tests.
        /// </summary>
        private static Document ProjectDocument()
        {
            var document = new Document();
            document.Add(new ProjectInfo { Category = new Category(BuiltInCategory.OST_ProjectInformation) });
            return document;
        }

        [Fact]
        public void SettingsAreSavedToTheDocumentAndReadBack()
        {
            var document = ProjectDocument();
            AddInTestEnvironment.Open(document);
            // A model on a document with nothing saved starts with Spaces and an empty level
            // selection.
            var settings = new EnergyAnalysisSettingsModel(document);
            Assert.Equal(ArchitectureSpatialElementType.Spaces, settings.SpatialElementType);
            Assert.Empty(settings.SelectedLevels);

            settings.SpatialElementType = ArchitectureSpatialElementType.Rooms;
            settings.Phase = "New Construction";
            settings.MaxWallThickness = 0.4;
            // SelectedLevels maps a double to a name, so the read-back must look it up with
            // exactly the same literal.
            settings.SelectedLevels.Add(9.84, "Level 2");
            settings.SelectedSectionNames.Add("A", true);
            // All four fields of the level type are compared after the round trip, so each one
            // must survive Save and the read.
            settings.SelectedLevelTypes.Add("level-guid", new LevelType("Copy", LevelType.LocationType.MIDDLE) { ParentGuid = "parent-guid", IsBaseLevel = true });
            // Save writes every value into the document; the model built next on the same document
            // reads them from there.
            settings.Save();

            var read = new EnergyAnalysisSettingsModel(document);
            Assert.Equal(ArchitectureSpatialElementType.Rooms, read.SpatialElementType);
            Assert.Equal("New Construction", read.Phase);
            Assert.Equal(0.4, read.MaxWallThickness);
            Assert.Equal("Level 2", read.SelectedLevels[9.84]);
            Assert.True(read.SelectedSectionNames["A"]);
            var levelType = read.SelectedLevelTypes["level-guid"];
            Assert.Equal(("Copy", LevelType.LocationType.MIDDLE, "parent-guid", true), (levelType.Type, levelType.LevelLocationType, levelType.ParentGuid, levelType.IsBaseLevel));
            // A second, fresh document still gives the default Spaces, so the saved state belongs
            // to one document and is not shared.
            Assert.Equal(ArchitectureSpatialElementType.Spaces, new EnergyAnalysisSettingsModel(ProjectDocument()).SpatialElementType);
        }

        [Fact]
        public void InvalidSettingsAreNotSaved()
        {
            var document = ProjectDocument();
            AddInTestEnvironment.Open(document);
            // This pair of values is expected to fail validation; the test checks only that the
            // save is refused, not which value causes it.
            var settings = new EnergyAnalysisSettingsModel(document) { MaxWallThickness = 0.05, Phase = "Existing" };

            // Save throws a plain Exception and leaves exactly one message in Errors for the
            // caller to show.
            Assert.Throws<Exception>(() => settings.Save());
            Assert.Single(settings.Errors.GetMessages());
            // The empty Phase read back shows that none of the refused values reached the
            // document.
            Assert.Equal("", new EnergyAnalysisSettingsModel(document).Phase);
        }

        [Fact]
        public void ElementsOutsideTheModelBoxAreLeftOutInHostAndLinks()
        {
            // WallAt(x) spans x to x+1 in X, 0 to 1 in Y and 0 to 3 in Z; for example, WallAt(2)
            // covers X 2 to 3.
            static Wall WallAt(double x) => new Wall { BoundingBox = new BoundingBoxXYZ { Min = new XYZ(x, 0, 0), Max = new XYZ(x + 1, 1, 3) } };
            var link = new Document("Link");
            var linkedInside = link.Add(WallAt(2));
            link.Add(WallAt(50));
            var document = ProjectDocument();
            var hostInside = document.Add(WallAt(0));
            document.Add(WallAt(100));
            // The link type lives in the host, and the instance points to it by TypeId while
            // carrying the linked document.
            var linkType = document.Add(new RevitLinkType());
            document.Add(new RevitLinkInstance { LinkDocument = link, TypeId = linkType.Id });
            AddInTestEnvironment.Open(document);

            // The box covers -5 to 10 on every axis: the host wall at X 0–1 and the linked wall at
            // X 2–3 lie inside it, and the walls starting at 50 and 100 lie outside.
            var box = new BoundingBoxXYZ { Min = new XYZ(-5, -5, -5), Max = new XYZ(10, 10, 10) };
            var elements = ElementsGetter.GetElements(new CloudDocument(document), box, null);

            Assert.Contains(hostInside, elements);
            Assert.Contains(linkedInside, elements);
            // Both outside walls start at X 50 or more, so this one check rules out the far host
            // wall and the far linked wall together.
            Assert.DoesNotContain(elements, e => e is Wall wall && wall.BoundingBox.Min.X >= 50);
        }

        [Fact]
        public void ElementsOnLevelsOfDifferentBasesEachKeepTheirOwnPlacement()
        {
            var document = ProjectDocument();
            var raised = Level.Create(document, 10);
            // With an elevation of 10 and a project elevation of 12, this level sits on a
            // different base from the plain level.
            raised.ProjectElevation = 12;
            var plain = Level.Create(document, 0);
            var onRaised = document.Add(new Floor { LevelId = raised.Id, Category = new Category(BuiltInCategory.OST_Floors) });
            var onPlain = document.Add(new Floor { LevelId = plain.Id, Category = new Category(BuiltInCategory.OST_Floors) });
            var withoutLevel = document.Add(new Floor { Category = new Category(BuiltInCategory.OST_Floors) });
            AddInTestEnvironment.Open(document);

            // Only the floors category is asked for; the empty string and the two false flags are
            // passed as they stand.
            var elements = new CloudDocument(document).GetElements(BuiltInCategory.OST_Floors, "", false, false);

            // The expected -2 equals the level's 10 minus its project elevation of 12.
            Assert.Equal(-2.0, elements.Single(e => e.Element == onRaised).ElementTransform.Origin.Z);
            Assert.Equal(0.0, elements.Single(e => e.Element == onPlain).ElementTransform.Origin.Z);
            // A floor with no level gets the same zero offset as a floor on a level whose two
            // elevations agree.
            Assert.Equal(0.0, elements.Single(e => e.Element == withoutLevel).ElementTransform.Origin.Z);
        }
    }
}

namespace ZalroZa.Tests
{
    using System.Collections.Generic;
    using Newtonsoft.Json.Linq;
    using ZalroZa.Utils;

    /// <summary>
    /// The collection's own pieces, as ElementsCollector makes them (its steps open the WinForms
    /// progress bar, so the test builds the pieces the way those steps do) and as CloudArchitecture
    /// writes them out.
    /// </summary>
    [Collection("RuntimeSettings")]
    public class CollectedArchitectureTests
    {
        /// <summary>
        /// Runs before every test and makes the language-specific SPF file available through
        /// AddInTestEnvironment, with the path built from the current language code.
        /// </summary>
        public CollectedArchitectureTests()
        {
            AddInTestEnvironment.ProvideWindowsPath($"Files/SPF/SPF.{LanguageUtils.GetCurrentLanguageCode()}.txt");
        }

        /// <summary>
        /// Builds a column solid from two rectangular edge loops, at z 0 and z 10, of the given
        /// width and depth. Its bounding box matches that outline, and FAMILY_HEIGHT_PARAM is set
        /// to 10.
        /// </summary>
        private static FamilyInstance Column(Document document, Level level, double width, double depth)
        {
            var solid = new Solid();
            foreach (var z in new[] { 0.0, 10.0 })
            {
                var corners = new[] { new XYZ(0, 0, z), new XYZ(width, 0, z), new XYZ(width, depth, z), new XYZ(0, depth, z) };
                for (var i = 0; i < 4; i++)
                {
                    // The (i + 1) % 4 index closes the loop: the fourth corner joins back to the
                    // first.
                    solid.Edges.Append(new Edge(Line.CreateBound(corners[i], corners[(i + 1) % 4])));
                }
            }

            var column = document.Add(new FamilyInstance
            {
                Name = "Column",
                Location = new LocationPoint(XYZ.Zero),
                LevelId = level.Id,
                Category = new Category(BuiltInCategory.OST_Columns),
                Geometry = new GeometryElement(new GeometryObject[] { solid }),
                BoundingBox = new BoundingBoxXYZ { Min = XYZ.Zero, Max = new XYZ(width, depth, 10) }
            });
            column.SetParameter(BuiltInParameter.FAMILY_HEIGHT_PARAM, 10.0);
            return column;
        }

        [Fact]
        public void FloorsAndColumnsAreWrittenInMetresAndColumnsTellTheirShape()
        {
            var document = new Document();
            document.Add(new ProjectInfo { Category = new Category(BuiltInCategory.OST_ProjectInformation) });
            var ground = Level.Create(document, 0);
            // 3.2 / 0.3048 feet is 3.2 m, and the JSON later reports this level's elevation as
            // 3.2, which shows the conversion to metres.
            var first = Level.Create(document, 3.2 / 0.3048);
            var square = Column(document, ground, 1, 1);
            var oblong = Column(document, ground, 2, 0.5);
            AddInTestEnvironment.Open(document);
            var architecture = new CloudArchitecture(new CloudDocument(document), new CloudArchitectureSettings(document));

            foreach (var level in new[] { ground, first })
            {
                // Each level becomes a CloudFloor registered under its GUID, the same way the
                // collector's step fills the dictionary.
                var floor = new CloudFloor(new CloudElement(level), architecture);
                architecture.ArchitectureFloors.Add(floor.GUID, floor);
            }
            // Only the square column is registered; the oblong one is built just for the shape
            // check below.
            var column = new CloudColumn(new CloudElement(square), architecture);
            architecture.Columns.Add(column.GUID, column);

            // A 1 × 1 outline is classed as a circle, and a 2 × 0.5 outline as a rectangle.
            Assert.Equal(ColumnShape.circle, new CloudColumn(square.Id.IntegerValue, new CloudElement(square), architecture).ColumnShape);
            Assert.Equal(ColumnShape.rectangle, new CloudColumn(oblong.Id.IntegerValue, new CloudElement(oblong), architecture).ColumnShape);

            // Writing the JSON also moves the floors and columns into numbered batch files and
            // empties ArchitectureFloors, as the assertions below check.
            var json = architecture.ToJsonObject();

            // The element collections go to batch files beside the keys that stay in the object.
            var creationData = System.IO.Path.Combine(AddInTestEnvironment.OutputDirectory, "Files", "Tmp", "Architecture", "CreationData");
            var floors = JArray.Parse(System.IO.File.ReadAllText(System.IO.Path.Combine(creationData, "floors_0.json")));
            // Rounding to three places absorbs the error left by converting feet back to metres.
            Assert.Equal(new[] { 0.0, 3.2 }, floors.Select(f => Math.Round((double)f["elevation"], 3)).OrderBy(e => e));
            Assert.Equal(square.UniqueId, (string)JArray.Parse(System.IO.File.ReadAllText(System.IO.Path.Combine(creationData, "columns_0.json"))).Single()["elementGuid"]);
            Assert.Empty(architecture.ArchitectureFloors);
            // The settings block reports the document title as applicationName.
            Assert.Equal(document.Title, (string)json["architectureSettings"]["applicationName"]);
        }
    }
}
