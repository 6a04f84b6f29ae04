/*
 * Creates a host-document level, with a floor plan, for each distinct room elevation that no
 * existing level already occupies. Existing levels are first gathered into a dictionary keyed by
 * project elevation. Each qualifying room then computes its elevation as its element transform's
 * origin Z plus its level's project elevation. When that key is new, the room records it and
 * creates the level in its own transaction. A progress window runs for the whole command and is
 * stopped on both the success path and the failure path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using Autodesk.Revit.Attributes;
using ZalroZa.DB;
using ZalroZa.Library.Errors;
using SET=ZalroZa.Settings;
using ZalroZa.Resources;

using ZalroZa.Interface.Forms;

namespace ZalroZa.Interface.Commands.Project
{
    [TransactionAttribute(TransactionMode.Manual)]
    public class CopyLevelsFromLinkedFile : IExternalCommand
    {
        public Result Execute(ExternalCommandData revit, ref string message, ElementSet elements)
        {
            try
            {
                ProgressBar.Instance.Start("Copy levels from architecture file.");
                CloudDocument mainDocument = new CloudDocument(revit.Application.ActiveUIDocument.Document);

                // Keys are elevations in feet, and exact double equality decides whether a level
                // already exists, so 13.0 and 13.0000001 count as different elevations.
                SortedDictionary<double, Level> allLevels = new SortedDictionary<double, Level>();

                foreach (CloudElement c in mainDocument.GetElements(BuiltInCategory.OST_Levels, "", false, true))
                {
                    if (c.Element is Level)
                    {
                        Level level = c.Element as Level;
                        
                        //есля уровень отсутствует, до добавляем его в список
                        if (!allLevels.ContainsKey(level.ProjectElevation))allLevels.Add(level.ProjectElevation, level);
                    }
                }

                // Gathered once before the room loop; each new level takes the first floor-plan
                // type from this list.
                List<ViewFamilyType> viewFamilyTypes =new FilteredElementCollector(mainDocument.RevitDocument).OfClass(typeof(ViewFamilyType)).Cast<ViewFamilyType>().ToList();

                foreach (CloudElement c in mainDocument.GetElements(BuiltInCategory.OST_Rooms, "", false, false))
                {
                    
                    if (c.Element is Room)
                    {
                        
                        Room room = (c.Element as Room);
                        // Skips unplaced rooms, rooms with an area below 1e-8 and rooms without a
                        // level. Example: a transform origin Z of 10.0 plus a room level elevation
                        // of 3.0 gives 13.0, which is skipped if a host level or an earlier room
                        // already produced 13.0.
                        if (room.Location!= null && room.Area >= 0.00000001 && room.Level != null && !allLevels.ContainsKey(c.ElementTransform.Origin.Z + room.Level.ProjectElevation))//Для каждого нового помещения проверяем, есть ли у него уровень,если же нет,то создаем
                        {

                            // Recorded before the transaction starts, so if creation then fails
                            // and rolls back, later rooms at the same elevation are still skipped.
                            allLevels.Add((c.ElementTransform.Origin.Z + room.Level.ProjectElevation), room.Level);
                            // One transaction per level: a failure rolls back only that level and
                            // the loop moves on to the next room.
                            using (Transaction transaction = new Transaction(mainDocument.RevitDocument, "Create levels."))
                            {
                                try
                                {
                                    transaction.Start();
                                    Level level =Level.Create(mainDocument.RevitDocument, c.ElementTransform.Origin.Z + room.Level.ProjectElevation);
                                    // A name already taken by another host level keeps the new
                                    // level's default name, so the level is still created.
                                    try { level.Name = room.Level.Name; } catch { }

                                      

                                    // View failures are swallowed here so the level itself is
                                    // still committed.
                                    try
                                    {
                                        ViewPlan viewPlan = null;
                                        if(level.FindAssociatedPlanViewId() == ElementId.InvalidElementId)
                                            viewPlan =  ViewPlan.Create(mainDocument.RevitDocument, viewFamilyTypes.First(x => x.ViewFamily == ViewFamily.FloorPlan).Id, level.Id);

                                        // Unhides the MEP spaces category in the new plan.
                                        viewPlan.SetCategoryHidden(new ElementId(BuiltInCategory.OST_MEPSpaces), false);
                                       
                                    }
                                    catch { }
                                    
                                    transaction.Commit();
                                }
                                catch
                                {
                                    transaction.RollBack();
                                }

                            }
                        }
                    }
                }
                
                ProgressBar.Instance.Stop();
                MessageWindow.Info("Levels have been copied", "Levels have been copied successfully", "");
            }
            catch (Exception ex)
            {
                // Stopped before ErrorHandler receives the exception.
                ProgressBar.Instance.Stop();
                ErrorHandler.Instance.Handle(ex);
                return Result.Failed;
            }

            return Result.Succeeded;
        }
    }
}
