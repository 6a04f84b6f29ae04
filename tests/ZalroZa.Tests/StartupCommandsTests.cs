/*
 * Two tests drive ribbon commands through the add-in test environment with no window. The first
 * builds a document with a project-info element, two levels and a filled region, and binds the
 * shared parameter. It then calls the bounding-box command's private settings update by reflection
 * and reads the stored box back through CloudArchitectureSettings. The second runs the About
 * command and inspects the one task dialog it records.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Xunit;
using ZalroZa.Building.Architecture;
using ZalroZa.DataModels;
using ZalroZa.Interface.Commands.EnergyAnalysis;
using ZalroZa.Interface.Commands.Settings;
using ZalroZa.Parameters;
using ZalroZa.Settings;
using ZalroZa.Utils;

namespace ZalroZa.Tests
{
    /// <summary>
    /// The ribbon's own commands that run without a window: the model box of "Bounding box
    /// settings" (its dialog is WPF, so the test starts at the update the dialog's OK leads to),
    /// and "About".
    /// </summary>
    [Collection("RuntimeSettings")]
    public class StartupCommandsTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets the SPF file path for the
        /// current language code registered.
        /// </summary>
        public StartupCommandsTests()
        {
            AddInTestEnvironment.ProvideWindowsPath($"Files/SPF/SPF.{LanguageUtils.GetCurrentLanguageCode()}.txt");
        }

        [Fact]
        public void ModelBoxFromARegionAndTwoLevelsIsSavedToTheProjectAndReadBack()
        {
            var document = new Document();
            // The shared parameter bound below targets the project-information category, so this
            // element carries that category.
            document.Add(new ProjectInfo { Category = document.Settings.Categories.get_Item(BuiltInCategory.OST_ProjectInformation) });
            var uiApp = AddInTestEnvironment.Open(document);
            // The level elevations become the box's Z range: bottom -3 gives Min.Z and top 30
            // gives Max.Z.
            var top = Level.Create(document, 30);
            var bottom = Level.Create(document, -3);
            var region = document.Add(new FilledRegion());
            // The triangle's corners span x 0 to 40 and y 0 to 20, which the box reads back as its
            // X and Y limits.
            var loop = new CurveLoop();
            loop.Append(Line.CreateBound(new XYZ(0, 0, 0), new XYZ(40, 0, 0)));
            loop.Append(Line.CreateBound(new XYZ(40, 0, 0), new XYZ(40, 20, 0)));
            loop.Append(Line.CreateBound(new XYZ(40, 20, 0), new XYZ(0, 0, 0)));
            region.Boundaries.Add(loop);
            ParameterUtils.BindSharedParameterToCategory(uiApp, new List<BuiltInCategory> { BuiltInCategory.OST_ProjectInformation }, CloudParametersDictionary.Instance[CloudParameters.HCP_ENERGY_ANALYSIS_MODEL_COLLECT_SETTINGS], true);

            var command = new BoundingBoxSettingsCommand();
            // UpdateSettings works on this non-public field, so the field is set by reflection
            // rather than by running the command and its WPF dialog.
            typeof(BoundingBoxSettingsCommand).GetField("_revitDocument", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(command, document);
            void Update(ModelCollectorSettingsDto settings) =>
                typeof(BoundingBoxSettingsCommand).GetMethod("UpdateSettings", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(command, new object[] { settings, ElementsGetter.GetProjectInfoCloudElement(document) });

            Update(new ModelCollectorSettingsDto { FillRegionId = region.Id.IntegerValue, TopLevelId = top.Id.IntegerValue, BottomLevelId = bottom.Id.IntegerValue });

            var read = new CloudArchitectureSettings(document);
            Assert.Equal((0, 0, -3), (read.ModelBoundingBox.Min.X, read.ModelBoundingBox.Min.Y, read.ModelBoundingBox.Min.Z));
            Assert.Equal((40, 20, 30), (read.ModelBoundingBox.Max.X, read.ModelBoundingBox.Max.Y, read.ModelBoundingBox.Max.Z));
            Assert.Equal((bottom.Id.IntegerValue, top.Id.IntegerValue), (read.BoundingBoxBottomLevelId, read.BoundingBoxTopLevelId));

            // With no bottom level given, the test expects no stored box at all.
            Update(new ModelCollectorSettingsDto { FillRegionId = region.Id.IntegerValue, TopLevelId = top.Id.IntegerValue });
            Assert.Null(new CloudArchitectureSettings(document).ModelBoundingBox);
        }

        [Fact]
        public void AboutShowsThePluginVersion()
        {
            var commandData = new ExternalCommandData { Application = AddInTestEnvironment.Open(new Document()) };
            // Shown is shared across runs, so it is cleared first and Single then sees only this
            // command's dialog.
            TaskDialog.Shown.Clear();
            var message = string.Empty;

            Assert.Equal(Result.Succeeded, new AboutPlugin().Execute(commandData, ref message, new ElementSet()));

            var about = TaskDialog.Shown.Single();
            Assert.Equal(Resources.Messages.AboutPluginTitle, about.Title);
            Assert.Contains(RuntimeSettings.Current.PluginVersion, about.MainContent);
        }
    }
}
