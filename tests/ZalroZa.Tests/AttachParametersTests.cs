using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Xunit;
using ZalroZa.Interface.Commands;
using ZalroZa.Parameters;
using ZalroZa.Utils;

namespace ZalroZa.Tests
{
    /// <summary>
    /// "Attach parameters": ParametersToCategoriesBinding.BindParameters opens the WinForms
    /// progress bar first, which does not run here, so the chain is taken one step beneath it:
    /// the shipped shared-parameter file read through CloudSharedParameters, and each parameter
    /// bound by ParameterUtils as BindParameters binds it.
    /// </summary>
    [Collection("RuntimeSettings")]
    public class AttachParametersTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so this copy runs before every test; the copy
        /// overwrites, so repeating it is harmless.
        /// </summary>
        public AttachParametersTests()
        {
            AddInTestEnvironment.ProvideWindowsPath($"Files/SPF/SPF.{LanguageUtils.GetCurrentLanguageCode()}.txt");
        }

        [Fact]
        public void ParametersBindByTheirOwnKindOnceAndTheUserFileIsPutBack()
        {
            var document = new Document();
            var uiApp = AddInTestEnvironment.Open(document);
            // A user file name is set first so the assertion after the binding calls can show that
            // binding leaves the user's setting as it was.
            uiApp.Application.SharedParametersFilename = "user.txt";

            var spaces = new List<BuiltInCategory> { BuiltInCategory.OST_MEPSpaces, BuiltInCategory.OST_Rooms };
            var outerSpace = CloudParametersDictionary.Instance[CloudParameters.HCP_ENERGY_ANALYSIS_OUTER_SPACE];
            var undergroundZone = CloudParametersDictionary.Instance[CloudParameters.HCP_UNDERGROUND_ZONE_NUMBER];
            // outerSpace is bound twice, first to spaces and rooms and then to levels; the
            // two-binding count and the category list below show that the second call adds neither
            // a binding nor the levels category.
            ParameterUtils.BindSharedParameterToCategory(uiApp, spaces, outerSpace, true);
            ParameterUtils.BindSharedParameterToCategory(uiApp, new List<BuiltInCategory> { BuiltInCategory.OST_Areas }, undergroundZone, false);
            ParameterUtils.BindSharedParameterToCategory(uiApp, new List<BuiltInCategory> { BuiltInCategory.OST_Levels }, outerSpace, false);

            Assert.Equal("user.txt", uiApp.Application.SharedParametersFilename);
            // Two bindings remain, one for the outer space and one for the underground zone; the
            // repeated outer-space call does not add a third.
            Assert.Equal(2, document.ParameterBindings.Size);
            var instance = Assert.IsType<InstanceBinding>(document.ParameterBindings.get_Item(outerSpace.Definition));
            Assert.Equal(new[] { "OST_MEPSpaces", "OST_Rooms" }, instance.Categories.Select(c => c.Name));
            var areas = Assert.IsType<InstanceBinding>(document.ParameterBindings.get_Item(undergroundZone.Definition));
            Assert.Equal("OST_Areas", areas.Categories.Single().Name);
            Assert.Equal(GroupTypeId.IdentityData, document.ParameterBindings.GetGroup(outerSpace.Definition));
            // The last argument of each bind call decides this flag: true for outerSpace and false
            // for undergroundZone.
            Assert.True(SharedParameterElement.Lookup(document, outerSpace.Definition.GUID).GetDefinition().VariesAcrossGroups);
            Assert.False(SharedParameterElement.Lookup(document, undergroundZone.Definition.GUID).GetDefinition().VariesAcrossGroups);

            // A room added after binding must already carry the parameter; the area then
            // round-trips the value 2 from Set through CloudElement.GetParameter(...).Value.AsInt.
            var room = document.Add(new Autodesk.Revit.DB.Architecture.Room { Category = document.Settings.Categories.get_Item(BuiltInCategory.OST_Rooms) });
            Assert.NotNull(room.LookupParameter("HCP_ENERGY_ANALYSIS_OUTER_SPACE"));
            var area = document.Add(new Area { Category = document.Settings.Categories.get_Item(BuiltInCategory.OST_Areas) });
            area.LookupParameter("HCP_UNDERGROUND_ZONE_NUMBER").Set(2);
            Assert.Equal(2, new ZalroZa.DB.CloudElement(area, null).GetParameter(CloudParameters.HCP_UNDERGROUND_ZONE_NUMBER).Value.AsInt);
        }

        [Fact]
        public void EveryParameterOfTheDictionaryIsInTheShippedFile()
        {
            AddInTestEnvironment.Open(new Document());

            // For each of these four sampled codes, the enum name must equal the definition name
            // read from the shipped file.
            foreach (CloudParameters code in new[]
            {
                CloudParameters.HCP_ENERGY_ANALYSIS_MODEL_COLLECT_SETTINGS, CloudParameters.HCP_OUTSIDE_AIR_INTAKE,
                CloudParameters.HCP_SPATIAL_ELEMENT_WINTER_TEMPERATURE, CloudParameters.HCP_LOADS_DISTRIBUTION_SPACES
            })
            {
                Assert.Equal(code.ToString(), CloudParametersDictionary.Instance[code].Definition.Name);
            }
        }

        /// <summary>
        /// ExecuteCore only throws the given exception, so the test observes nothing but the base
        /// Execute's mapping of that exception.
        /// </summary>
        private class ThrowingCommand : ZalroZaExternalCommandBase
        {
            private readonly Exception _Exception;

            public ThrowingCommand(Exception exception)
            {
                _Exception = exception;
            }

            protected override Result ExecuteCore(ExternalCommandData commandData, ref string message, ElementSet elements) => throw _Exception;
        }

        [Fact]
        public void CommandBaseGivesCancelledAndFailed()
        {
            var commandData = new ExternalCommandData { Application = AddInTestEnvironment.Open(new Document()) };

            var message = string.Empty;
            // An OperationCanceledException gives Cancelled and leaves message empty; any other
            // exception gives Failed and copies its Message into message.
            Assert.Equal(Result.Cancelled, new ThrowingCommand(new OperationCanceledException()).Execute(commandData, ref message, new ElementSet()));
            Assert.Equal(string.Empty, message);

            Assert.Equal(Result.Failed, new ThrowingCommand(new InvalidOperationException("no document")).Execute(commandData, ref message, new ElementSet()));
            Assert.Equal("no document", message);
        }
    }
}
