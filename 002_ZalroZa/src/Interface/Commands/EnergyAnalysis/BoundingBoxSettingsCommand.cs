/*
 * Lets the user edit model-collection settings kept as JSON in a project-information parameter,
 * then stores them with a derived bounding box. ExecuteCore reads and deserializes the stored
 * JSON, or starts from defaults when it is absent or blank. It then runs a dialog loop in which
 * the user may leave the window to pick a filled region in the model. Accepted settings go to
 * UpdateSettings, which builds the box from the region outline and two level elevations.
 * SaveSettings writes the JSON in its own transaction. The other methods need _revitDocument,
 * which only ExecuteCore sets, so ExecuteCore must run first.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using ZalroZa.DataModels;
using ZalroZa.Exceptions;
using ZalroZa.Interface.Forms;
using ZalroZa.Parameters;
using ZalroZa.Settings;
using ZalroZa.Utils;

namespace ZalroZa.Interface.Commands.EnergyAnalysis
{
    [Transaction(TransactionMode.Manual)]
    public class BoundingBoxSettingsCommand : ZalroZaExternalCommandBase
    {
        /// <summary>
        /// Set at the start of ExecuteCore and read by the dialog loop, UpdateSettings and
        /// SaveSettings.
        /// </summary>
        private Document _revitDocument;

        protected override Result ExecuteCore(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            UIApplication uiApp = commandData.Application;
            _revitDocument = uiApp.ActiveUIDocument.Document;
            DB.CloudElement projectInfo = ElementsGetter.GetProjectInfoCloudElement(_revitDocument);
            DictCloudParameter modelCollectingParameter = null;
            try
            {
                modelCollectingParameter = projectInfo.GetParameter(CloudParameters.HCP_ENERGY_ANALYSIS_MODEL_COLLECT_SETTINGS);
            }
            catch (ParameterNotFoundException)
            {
                // When the parameter is missing it is bound to Project Information, and
                // modelCollectingParameter stays null, so default settings are used below.
                ParameterUtils.BindSharedParameterToCategory(RuntimeSettings.Current.UIApp, new List<BuiltInCategory> { BuiltInCategory.OST_ProjectInformation }, CloudParametersDictionary.Instance[CloudParameters.HCP_ENERGY_ANALYSIS_MODEL_COLLECT_SETTINGS], true);
            }

            // A null parameter or blank text gives a fresh DTO instead of deserializing.
            var existingSettings = modelCollectingParameter != null && !string.IsNullOrWhiteSpace(modelCollectingParameter.Value.AsText)  ?
                JsonConvert.DeserializeObject<ModelCollectorSettingsDto>(modelCollectingParameter.Value.AsText) :
                new ModelCollectorSettingsDto();

            // A null result means the dialog was not confirmed, and nothing is written.
            ModelCollectorSettingsDto updatedSettings = OpenSettingWindowCycle(uiApp, existingSettings);
            if (updatedSettings != null)
            {
                UpdateSettings(updatedSettings, projectInfo);
            }

            return Result.Succeeded;
        }
        private ModelCollectorSettingsDto OpenSettingWindowCycle(UIApplication uiApp, ModelCollectorSettingsDto existingSettings)
        {
            BoundingBoxSettingWindow settingsWindow;
            bool? dialogResult;
            // A modal window cannot stay open while the user picks in the model. When the user
            // asks to select an object, the window closes, the pick runs, and a new window opens
            // from existingSettings, which now holds the picked region id.
            while(true)
            {
                settingsWindow = new BoundingBoxSettingWindow(uiApp, existingSettings);
                dialogResult = settingsWindow.ShowDialog();

                // Closing the window for any reason other than object selection ends the loop.
                if (! settingsWindow.IsSelectingObject) { break; }

                try
                {
                    // Attempt to select a Filled Region
                    Reference reference = uiApp.ActiveUIDocument.Selection.PickObject(ObjectType.Element, new FilledRegionSelectionFilter(), "Пожалуйста выбрать заполненный регион");

                    if (reference != null)
                    {
                        // Retrieve the Filled Region element based on the selection
                        FilledRegion filledRegion = _revitDocument.GetElement(reference) as FilledRegion;
                        if (filledRegion != null)
                        {
                            // Only a successful pick of a FilledRegion changes the id. Cancelling
                            // or a failed pick leaves the previous value.
                            existingSettings.FillRegionId = filledRegion.Id.IntegerValue;
                        }
                    }

                }
                catch (Autodesk.Revit.Exceptions.OperationCanceledException)
                {
                    // User canceled the selection
                }
                catch (Exception ex)
                {
                    // Handle any other exceptions
                    TaskDialog.Show("Ошибка", $"Failed to select region: {ex.Message}");
                }

                // Clears the flag on the window that just closed. Each pass builds a new window
                // anyway.
                settingsWindow.IsSelectingObject = false;
            }

            // Uses the result of the last window shown. Both null and false count as not accepted.
            if (!dialogResult.GetValueOrDefault())
            {
                return null;
            }

            return settingsWindow.GetSettings();
        }

        /// <summary>
        /// Requires a region id other than 0 and both level ids. If one is missing, or the region
        /// no longer resolves, the parameter is set to an empty string.
        /// </summary>
        private void UpdateSettings(ModelCollectorSettingsDto updatedSettings, DB.CloudElement projectInfo)
        {
            if(    ! updatedSettings.FillRegionId.HasValue
                || updatedSettings.FillRegionId.Value == 0
                || ! updatedSettings.TopLevelId.HasValue
                || ! updatedSettings.BottomLevelId.HasValue)
            {
                // The region or one of the levels is not set. Clearing the bounding box.
                SaveSettings(projectInfo, string.Empty);
                return;
            }

            var fillRegion = _revitDocument.GetElement(new ElementId(updatedSettings.FillRegionId.Value)) as FilledRegion;
            Level topLevel = _revitDocument.GetElement(new ElementId(updatedSettings.TopLevelId.Value)) as Level;
            Level bottomLevel = _revitDocument.GetElement(new ElementId(updatedSettings.BottomLevelId.Value)) as Level;
            if (fillRegion == null)
            {
                // The stored region no longer exists. Clearing the bounding box.
                SaveSettings(projectInfo, string.Empty);
                return;
            }

            // Flatten the boundary loops into a single XYZ list
            var points = fillRegion.GetBoundaries().SelectMany(b => b).Select(c => c.GetEndPoint(0)).ToArray();

            // Each boundary curve adds its start point, which in a closed loop is a loop vertex.
            // For corners (0,0) and (10,5), X spans 0..10 and Y spans 0..5.
            float minX = (float)points.Min(p => p.X);
            float maxX = (float)points.Max(p => p.X);
            float minY = (float)points.Min(p => p.Y);
            float maxY = (float)points.Max(p => p.Y);
            // Z takes the min and max of the two elevations, so levels at 3 and 0 give 0..3
            // whichever one is marked top.
            float minZ = (float)Math.Min(bottomLevel.ProjectElevation, topLevel.ProjectElevation);
            float maxZ = (float)Math.Max(bottomLevel.ProjectElevation, topLevel.ProjectElevation);
            var min = new System.Numerics.Vector3(minX, minY, minZ);
            var max = new System.Numerics.Vector3(maxX, maxY, maxZ);

            updatedSettings.BoundingBox = new BoundingBoxDto()
            {
                Max = max,
                Min = min
            };

            // The whole DTO, including the new BoundingBox, is serialized and saved.
            string settingsJson = JsonConvert.SerializeObject(updatedSettings);
            SaveSettings(projectInfo, settingsJson);
        }

        /// <summary>
        /// Looks the parameter up again and sets its text in a separate transaction. An empty
        /// string clears the stored settings.
        /// </summary>
        private void SaveSettings(DB.CloudElement projectInfo, string newSettings)
        {
            var equipmentDataParam = projectInfo.GetParameter(CloudParameters.HCP_ENERGY_ANALYSIS_MODEL_COLLECT_SETTINGS).FindParameterInElement(projectInfo.Element);

            using (Transaction trans = new Transaction(_revitDocument, "Save Settings"))
            {
                trans.Start();
                equipmentDataParam.Set(newSettings);
                trans.Commit();
            }
        }
    }

    /// <summary>
    /// Custom selection filter for Filled Region elements.
    /// </summary>
    internal class FilledRegionSelectionFilter : ISelectionFilter
    {
        /// <summary>
        /// Only filled region elements can be picked with this filter.
        /// </summary>
        public bool AllowElement(Element elem)
        {
            return elem is FilledRegion; // Only allow selection of filled regions
        }

        /// <summary>
        /// Returning false rejects every sub-element reference, so picks are limited to whole
        /// elements.
        /// </summary>
        public bool AllowReference(Reference reference, XYZ position)
        {
            return false;
        }
    }
}
