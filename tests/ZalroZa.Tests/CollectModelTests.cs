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
            var settings = new EnergyAnalysisSettingsModel(document);
            Assert.Equal(ArchitectureSpatialElementType.Spaces, settings.SpatialElementType);
            Assert.Empty(settings.SelectedLevels);

            settings.SpatialElementType = ArchitectureSpatialElementType.Rooms;
            settings.Phase = "New Construction";
            settings.MaxWallThickness = 0.4;
            settings.SelectedLevels.Add(9.84, "Level 2");
            settings.SelectedSectionNames.Add("A", true);
            settings.SelectedLevelTypes.Add("level-guid", new LevelType("Copy", LevelType.LocationType.MIDDLE) { ParentGuid = "parent-guid", IsBaseLevel = true });
            settings.Save();

            var read = new EnergyAnalysisSettingsModel(document);
            Assert.Equal(ArchitectureSpatialElementType.Rooms, read.SpatialElementType);
            Assert.Equal("New Construction", read.Phase);
            Assert.Equal(0.4, read.MaxWallThickness);
            Assert.Equal("Level 2", read.SelectedLevels[9.84]);
            Assert.True(read.SelectedSectionNames["A"]);
            var levelType = read.SelectedLevelTypes["level-guid"];
            Assert.Equal(("Copy", LevelType.LocationType.MIDDLE, "parent-guid", true), (levelType.Type, levelType.LevelLocationType, levelType.ParentGuid, levelType.IsBaseLevel));
            Assert.Equal(ArchitectureSpatialElementType.Spaces, new EnergyAnalysisSettingsModel(ProjectDocument()).SpatialElementType);
        }

        [Fact]
        public void InvalidSettingsAreNotSaved()
        {
            var document = ProjectDocument();
            AddInTestEnvironment.Open(document);
            var settings = new EnergyAnalysisSettingsModel(document) { MaxWallThickness = 0.05, Phase = "Existing" };

            Assert.Throws<Exception>(() => settings.Save());
            Assert.Single(settings.Errors.GetMessages());
            Assert.Equal("", new EnergyAnalysisSettingsModel(document).Phase);
        }

        [Fact]
        public void ElementsOutsideTheModelBoxAreLeftOutInHostAndLinks()
        {
            static Wall WallAt(double x) => new Wall { BoundingBox = new BoundingBoxXYZ { Min = new XYZ(x, 0, 0), Max = new XYZ(x + 1, 1, 3) } };
            var link = new Document("Link");
            var linkedInside = link.Add(WallAt(2));
            link.Add(WallAt(50));
            var document = ProjectDocument();
            var hostInside = document.Add(WallAt(0));
            document.Add(WallAt(100));
            var linkType = document.Add(new RevitLinkType());
            document.Add(new RevitLinkInstance { LinkDocument = link, TypeId = linkType.Id });
            AddInTestEnvironment.Open(document);

            var box = new BoundingBoxXYZ { Min = new XYZ(-5, -5, -5), Max = new XYZ(10, 10, 10) };
            var elements = ElementsGetter.GetElements(new CloudDocument(document), box, null);

            Assert.Contains(hostInside, elements);
            Assert.Contains(linkedInside, elements);
            Assert.DoesNotContain(elements, e => e is Wall wall && wall.BoundingBox.Min.X >= 50);
        }
    }
}
