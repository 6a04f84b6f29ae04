#region usings

using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ZalroZa.Settings;
using ZalroZa.Library.Errors;

#endregion usings

namespace ZalroZa.Interface.Commands.Project
{
    /// <summary>
    /// Loads the bundled manifold group into the active document and lets the user place copies of
    /// it by picking points until the pick is cancelled.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class LoadGroup : IExternalCommand
    {

        public Result Execute(ExternalCommandData revit, ref string message, ElementSet elements)
        {
            try
            {
                Document document = revit.Application.ActiveUIDocument.Document;

                // Open the source document.
                string filename2 = Path.Combine(Path.Combine(RuntimeSettings.GetExecutingDirectory(), "Files"), "Группа коллектор_2О.rvt");
                // The source file is opened and never closed here, so it stays open in the session
                // after the command ends.
                Document groupDoc = revit.Application.ActiveUIDocument.Document.Application.OpenDocumentFile(filename2);

                // collect all elements in the source document we will copy
                var copyFilter = new LogicalOrFilter(new List<ElementFilter>()
                {
                    new ElementCategoryFilter( BuiltInCategory.OST_FlexPipeCurves),
                    new ElementCategoryFilter( (BuiltInCategory)(-2008071)),
                    new ElementCategoryFilter( BuiltInCategory.OST_PipeAccessory),
                    new ElementCategoryFilter( BuiltInCategory.OST_PipeCurves),
                    new ElementCategoryFilter( (BuiltInCategory)(-2008070)),
                    new ElementCategoryFilter( BuiltInCategory.OST_PipeFitting),
                    new ElementCategoryFilter( (BuiltInCategory)(-2008073)),
                    new ElementCategoryFilter( (BuiltInCategory)(-2008104)),
                    new ElementCategoryFilter( (BuiltInCategory)(-2008163)),
                    new ElementCategoryFilter( BuiltInCategory.OST_PlaceHolderPipes)
                });
                // Only instances are collected; element types come across with the copy as
                // dependencies of the copied instances.
                ICollection<ElementId> copiedElements = new FilteredElementCollector(groupDoc).WherePasses(copyFilter).WhereElementIsNotElementType().ToElementIds();

                // Gather all pre-existing copies of the source group in the target document.
                var existingGroupTypes = new FilteredElementCollector(document)
                  .WherePasses(new ElementClassFilter(typeof(GroupType)))
                  .Where(element => element.Name == groupDoc.Title);
                GroupType existingGroupType = null;

                // Group types are matched by name against the source file's title, and only the
                // first match is relinked and removed.
                if (existingGroupTypes.Count() > 0)
                {
                    existingGroupType = existingGroupTypes.First() as GroupType;
                }

                Group newGroup = null;

                // Start a transaction in the target document.
                using (Transaction transaction = new Transaction(document))
                {
                    transaction.Start("Importing group into current document.");

                    // copy the elements into the current document as a new insert
                    ICollection<ElementId> importedElements = ElementTransformUtils.CopyElements(groupDoc, copiedElements, document, null, null);

                    // Create a new Group from the copied elements.
                    newGroup = document.Create.NewGroup(importedElements);



                    // If we already gathered pre-existing GroupTypes above
                    // then point all the instances to the new GroupType and
                    // delete the older duplicates.
                    if (existingGroupType != null)
                    {
                        // Existing instances are moved to the new type before the old type is
                        // deleted, because deleting a group type also deletes its placed
                        // instances.
                        foreach (var group in existingGroupType.Groups)
                        {
                            Group currentGroup = group as Group;
                            currentGroup.GroupType = newGroup.GroupType;
                        }

                        document.Delete(existingGroupType.Id);
                    }

                    // Giving the new type the source title makes the next run find it as the
                    // existing type and replace it.
                    newGroup.GroupType.Name = groupDoc.Title;

                    // Delete the elements that were copied in from the source document.
                    // We only need the GroupType to place instances.
                    GroupType newGroupType = newGroup.GroupType;
                    document.Delete(importedElements);
                    // Deleting the copied elements leaves the group type and its definition, which
                    // is all the placement loop needs.
                    if (newGroup == null)
                    {

                        throw new Exception("New group is null.");

                    }

                    // The loop has no exit condition; it only ends when PickPoint throws, usually
                    // when the user presses Escape. The empty catch swallows that exception and
                    // any other, so the transaction still commits everything placed so far.
                    try
                    {
                        // Place instances until the process is cancelled.
                        while (true)
                        {
                            // A snap value of zero means no object snaps are offered while picking
                            // points.
                            Autodesk.Revit.UI.Selection.ObjectSnapTypes snapTypes = 0;
                            XYZ placementPoint = revit.Application.ActiveUIDocument.Selection.PickPoint(snapTypes);
                            document.Create.PlaceGroup(placementPoint, newGroupType);
                        }
                    }
                    catch { }
                    document.Regenerate();
                    transaction.Commit();
                }
            }
            catch (Exception e)
            {
                ErrorHandler.Instance.Handle(e);
                return Result.Failed;
            }
            return Result.Succeeded;
        }
    }
}
