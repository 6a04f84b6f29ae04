/*
 * Reads a JSON file the user picks and turns its floors and spaces into Revit levels, floor plans,
 * space separation lines and MEP spaces in the active document. Execute works in three stages that
 * share lookup dictionaries keyed by level UniqueId, floor guid and elevation. First it registers
 * existing levels with plan views and creates or renames levels for each JSON floor. Then it draws
 * separation lines for every space contour, one transaction per space. Last it places one space
 * per outer contour in a single transaction. GetRevitPoint converts each JSON point from meters
 * into Revit internal units for both geometry stages.
 */
using ClipperLib;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.Exceptions;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using System.Collections.Generic;
using ZalroZa.DB;
using ZalroZa.Settings;
using ZalroZa.Library;
using ZalroZa.Library.Errors;
using System.Windows.Forms;
using System.IO;
using ZalroZa.Interface.Forms;
using ZalroZa.Resources;
using ProgressBar = ZalroZa.Interface.Forms.ProgressBar;


namespace ZalroZa.Interface.Commands.Project
{
    /// <summary>
    /// Manual transaction mode lets the command open its own transactions: one per missing plan
    /// view, one for all levels, one per space's lines and one for all spaces.
    /// </summary>
    [Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    public class CreateSpacesFromEM : IExternalCommand
    {
        /// <summary>
        /// The stages must run in order, because the line and space passes look up floors, levels,
        /// sketch planes and views that the level stage recorded. The count shown at the end only
        /// reflects the final space transaction.
        /// </summary>
        Result IExternalCommand.Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            int countSpacesCreated = 0;
            try
            {
                string fileNameAndPath = "";

                // Cancelling the dialog returns Succeeded without any message or change to the
                // document.
                OpenFileDialog openFileDialog = new OpenFileDialog();
                if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    fileNameAndPath = openFileDialog.FileName;
                }
                else
                {
                    return Result.Succeeded;
                }

                if (fileNameAndPath == "")
                {
                    return Result.Succeeded;
                }

                // A file that cannot be read or parsed ends up in the outer catch, which shows the
                // error and returns Failed.
                JObject jobject = JObject.Parse(File.ReadAllText(fileNameAndPath));

                ProgressBar.Instance.Stop();
                ProgressBar.Instance.Start("Parsing json is completed.");
                ProgressBar.Instance.SetText("Reading levels data from Revit project, creating levels and floor plans.");

                // Only floor plan view family types are kept, and the first of them is used for
                // every plan view this command creates.
                List<ViewFamilyType> viewFamilyTypes =
                    new FilteredElementCollector(commandData.Application.ActiveUIDocument.Document)
                    .OfClass(typeof(ViewFamilyType)).Cast<ViewFamilyType>().Where(
                        x => x.ViewFamily == ViewFamily.FloorPlan).ToList();

                // The category filter can return non-Level elements, so the loop below keeps only
                // Level instances.
                List<Element> levels =
                    new FilteredElementCollector(commandData.Application.ActiveUIDocument.Document)
                    .OfCategory(BuiltInCategory.OST_Levels).WhereElementIsNotElementType().Cast<Element>().ToList();

                Dictionary<string, SketchPlane> guidToSketchPlanesDictionary = new Dictionary<string, SketchPlane>();
                Dictionary<string, Level> guidToLevelDictionary = new Dictionary<string, Level>();
                Dictionary<string, ViewPlan> guidToViewPlanDictionary = new Dictionary<string, ViewPlan>();
                // Keys here are compared with a tolerance, not exact equality. Existing levels are
                // keyed by Level.Elevation, and a second level at the same elevation overwrites
                // the first.
                Dictionary<double, Level> elevationToLevelsDictionary = new Dictionary<double, Level>();

                foreach (Element element in levels)
                {
                    if (element is Level)
                    {
                        Level level = element as Level;
                        ElementId associatedPlanId = level.FindAssociatedPlanViewId();
                        ViewPlan viewPlan = null;
                        // A level without an associated plan view gets one in its own transaction.
                        // If that fails, the rollback leaves viewPlan null and the level is not
                        // registered.
                        if (associatedPlanId == ElementId.InvalidElementId)
                        {
                            using (Transaction tr = new Transaction(commandData.Application.ActiveUIDocument.Document, "Create plan view"))
                            {
                                try
                                {
                                    FailureHandler.CatchFailures(tr);
                                    tr.Start();
                                    viewPlan = ViewPlan.Create(
                                            commandData.Application.ActiveUIDocument.Document,
                                            viewFamilyTypes.First().Id,
                                            level.Id);
                                    tr.Commit();
                                }
                                catch
                                {
                                    tr.RollBack();
                                }
                            }
                        }
                        else
                        {
                            viewPlan = commandData.Application.ActiveUIDocument.Document.GetElement(associatedPlanId) as ViewPlan;
                        }

                        // Only levels whose plan view has a sketch plane are registered, because
                        // separation lines need both the sketch plane and the view.
                        if (viewPlan != null && viewPlan.SketchPlane != null)
                        {
                            string levelGUID = level.UniqueId;
                            if (!guidToSketchPlanesDictionary.ContainsKey(levelGUID))
                            {
                                guidToSketchPlanesDictionary[levelGUID] = viewPlan.SketchPlane;
                                guidToViewPlanDictionary[levelGUID] = viewPlan;
                                guidToLevelDictionary[levelGUID] = level;
                                elevationToLevelsDictionary[level.Elevation] = level;
                            }
                        }
                    }
                }

                Dictionary<string, double> floorGuidToElevationDictionary = new Dictionary<string, double>();
                SortedDictionary<double, Level> elevationToLevelsDictionaryNew = new SortedDictionary<double, Level>();
                // Tolerance in internal units for matching JSON floor elevations to levels. For
                // example, an existing key of 10.0 and a floor at 10.02 differ by 0.02, which is
                // below 0.0328084, so the existing level is reused.
                double elevationDelta = 0.0328084;

                int countLevelsCreated = 0;

                CloudDocument cloudDocument = new CloudDocument(commandData.Application.ActiveUIDocument.Document);
                Transform levelTransform = Transform.Identity;

                // The Z translation comes from the document base point when one is returned.
                // Otherwise it comes from the Z origin of the inverted total transform of the
                // active project location.
                XYZ cloudDocumentBasePoint = cloudDocument.GetDocumentBasePoint(cloudDocument.RevitDocument);
                if (cloudDocumentBasePoint != null)
                {
                    // With a base point at Z = 3, Origin.Z becomes -3, and a floor at elevation e
                    // later gets a level at e - (-3) = e + 3.
                    levelTransform = Transform.CreateTranslation(new XYZ(0, 0, -cloudDocumentBasePoint.Z));
                }
                else
                {
                    levelTransform = Transform.CreateTranslation(new XYZ(0, 0, cloudDocument.RevitDocument.ActiveProjectLocation.GetTotalTransform().Inverse.Origin.Z));
                }

                using (Transaction tr = new Transaction(commandData.Application.ActiveUIDocument.Document, "Create levels"))
                {
                    try
                    {
                        FailureHandler.CatchFailures(tr);
                        tr.Start();

                        // The "floors" value is an object whose properties are floor guids, so
                        // each token is read as a JProperty: its name is the guid and its value
                        // holds elevation and name.
                        foreach (JToken floorToken in jobject["floors"])
                        {
                            JObject floor = (JObject)(((JProperty)floorToken).Value);
                            string floorGuid = ((JProperty)floorToken).Name;
                            // JSON elevations are in meters and are converted to internal units
                            // before every comparison and lookup.
                            double elevation = UnitUtils.ConvertToInternalUnits((double)(floor["elevation"]), UnitTypeId.Meters);
                            // The guard processes each floor guid once, so the first elevation
                            // recorded for a guid is the one spaces resolve against.
                            if (!floorGuidToElevationDictionary.ContainsKey(floorGuid))
                            {
                                try
                                {
                                    // A new level is created only when no registered level lies
                                    // within the tolerance. Because the new level is added to the
                                    // same dictionary, a later floor within tolerance reuses it
                                    // instead of creating another.
                                    if (!elevationToLevelsDictionary.Any(x => Math.Abs(x.Key - elevation) < elevationDelta))
                                    {
                                        countLevelsCreated += 1;
                                        // Floor elevations in the JSON are shifted by
                                        // levelTransform before the level is created. The
                                        // elevation lookup is keyed by the unshifted floor
                                        // elevation, which is what the spaces look levels up by.
                                        Level level = Level.Create(commandData.Application.ActiveUIDocument.Document, elevation - levelTransform.Origin.Z);
                                        // The counter suffix keeps created level names apart. The
                                        // third created level for a floor named "Floor" becomes
                                        // "Floor_3".
                                        level.Name = (string)floor["name"] + "_" + countLevelsCreated.ToString();
                                        ViewPlan viewPlan = ViewPlan.Create(
                                            commandData.Application.ActiveUIDocument.Document,
                                            viewFamilyTypes.First().Id,
                                            level.Id);

                                        string levelGUID = level.UniqueId;
                                        guidToSketchPlanesDictionary[levelGUID] = viewPlan.SketchPlane;
                                        guidToViewPlanDictionary[levelGUID] = viewPlan;
                                        guidToLevelDictionary[levelGUID] = level;
                                        elevationToLevelsDictionary[elevation] = level;
                                        elevationToLevelsDictionaryNew[level.Elevation] = level;
                                    }
                                    else
                                    {
                                        // A matched level takes the JSON floor name without a
                                        // suffix. When several keys fall within the tolerance, the
                                        // first one in dictionary enumeration order wins.
                                        Level level = elevationToLevelsDictionary.First(x => Math.Abs(elevation - x.Key) < elevationDelta).Value;
                                        level.Name = (string)(floor["name"]);
                                        elevationToLevelsDictionaryNew[level.Elevation] = level;
                                    }
                                }
                                catch { }
                                // This runs even when the inner try swallowed an error, so the
                                // floor guid is still mapped to its elevation for the space
                                // passes.
                                floorGuidToElevationDictionary.Add(floorGuid, elevation);
                            }
                        }
                        // All level and plan creation commits together, and any exception outside
                        // the per-floor try rolls all of it back.
                        tr.Commit();
                    }
                    catch
                    {
                        tr.RollBack();
                    }
                }

                if (jobject["spaces"].Count() > 0)
                {

                    ProgressBar.Instance.Stop();
                    ProgressBar.Instance.Start(jobject["spaces"].Count(), "Creating separation lines in project.");

                    // Pass one gives each space its own transaction, so one failing space rolls
                    // back only its own separation lines.
                    foreach (JToken spaceToken in jobject["spaces"])
                    {
                        JObject space = (JObject)((JProperty)spaceToken).Value;

                        using (Transaction tr = new Transaction(commandData.Application.ActiveUIDocument.Document, "Creating separation lines."))
                        {
                            try
                            {
                                FailureHandler.CatchFailures(tr);
                                tr.Start();

                                int spaceId = (int)space["id"];
                                string floorGuid = (string)space["floorGuid"];
                                // An unknown floor guid throws here. The catch below then stops
                                // the progress bar and rolls back only this space's transaction.
                                double elevation = floorGuidToElevationDictionary[floorGuid];
                                // The level is found with the same tolerance test used while
                                // creating levels. That test works because created levels were
                                // keyed by the unshifted JSON elevation.
                                Level level = elevationToLevelsDictionary.First(x => Math.Abs(elevation - x.Key) < elevationDelta).Value;
                                SketchPlane sketchPlane = guidToSketchPlanesDictionary[level.UniqueId];
                                ViewPlan viewPlan = guidToViewPlanDictionary[level.UniqueId];
                                // After the lookup, the elevation is shifted by the level
                                // transform so the lines sit at the created level's height.
                                elevation -= levelTransform.Origin.Z;

                                // Every entry in "polygon" adds its outer ring and then each of
                                // its holes to one flat list, so FlatPolygon receives all rings of
                                // the space together.
                                List<List<Vector>> polygonPoints = new List<List<Vector>>();
                                foreach (JToken contourToken in (JArray)(space["polygon"]))
                                {
                                    List<Vector> contourPoints = new List<Vector>();
                                    Vector prev = null;
                                    foreach (JToken pointToken in contourToken["outer"])
                                    {
                                        Vector pointPlus = new Vector(GetRevitPoint(pointToken));
                                        // Consecutive points closer than REVIT_EPS are dropped. In
                                        // a ring A, A', B where A' lies within REVIT_EPS of A,
                                        // only A and B are kept.
                                        if (prev == null || prev.DistanceTo(pointPlus) >= Constants.REVIT_EPS)
                                        {
                                            prev = pointPlus;
                                            contourPoints.Add(pointPlus);
                                        }
                                    }
                                    polygonPoints.Add(contourPoints);
                                    foreach (JToken holeToken in contourToken["inner"])
                                    {
                                        contourPoints = new List<Vector>();
                                        prev = null;
                                        foreach (JToken pointToken in holeToken)
                                        {
                                            Vector pointPlus = new Vector(GetRevitPoint(pointToken));
                                            if (prev == null || prev.DistanceTo(pointPlus) >= Constants.REVIT_EPS)
                                            {
                                                prev = pointPlus;
                                                contourPoints.Add(pointPlus);
                                            }
                                        }
                                        polygonPoints.Add(contourPoints);
                                    }
                                }

                                FlatPolygon flatPolygon = null;
                                try
                                {
                                    // If a polygon cannot be built, continue leaves the using
                                    // block without a commit, so no lines are kept for this space
                                    // and its progress step is skipped.
                                    flatPolygon = new FlatPolygon(polygonPoints, Transform.Identity);
                                }
                                catch
                                {
                                    continue;
                                }

                                // Contours are taken from FlatPolygon's nodes, grouped by depth,
                                // and each point is converted back to plan UV and placed at the
                                // shifted elevation.
                                foreach (KeyValuePair<int, List<PolyNode>> kvp in flatPolygon.PolygonTreeNodesByDepth)
                                {
                                    foreach (PolyNode polyNode in kvp.Value)
                                    {
                                        XYZ prev = null;
                                        UV uv = flatPolygon.ConvertPoint(polyNode.Contour.First());
                                        XYZ first = new XYZ(uv.U, uv.V, elevation);

                                        foreach (var point in polyNode.Contour)
                                        {
                                            UV next = flatPolygon.ConvertPoint(point);
                                            XYZ current = new XYZ(next.U, next.V, elevation);
                                            // Each segment is its own CurveArray passed to
                                            // NewRoomBoundaryLines. Segments no longer than
                                            // REVIT_EPS are skipped because they would be
                                            // degenerate lines.
                                            if (prev != null && prev.DistanceTo(current) > Constants.REVIT_EPS)
                                            {
                                                Line line = Line.CreateBound(new XYZ(prev.X, prev.Y, elevation), new XYZ(current.X, current.Y, elevation));

                                                CurveArray curveArray = new CurveArray();
                                                curveArray.Append(line);

                                                commandData.Application.ActiveUIDocument.Document.Create.NewRoomBoundaryLines(sketchPlane, curveArray, viewPlan);
                                            }
                                            prev = current;
                                        }
                                        // This closes the ring from the last point back to the
                                        // first unless the two already coincide within REVIT_EPS.
                                        if (prev.DistanceTo(first) > Constants.REVIT_EPS)
                                        {
                                            Line line = Line.CreateBound(new XYZ(prev.X, prev.Y, elevation), new XYZ(first.X, first.Y, elevation));
                                            CurveArray curveArray = new CurveArray();
                                            curveArray.Append(line);
                                            commandData.Application.ActiveUIDocument.Document.Create.NewRoomBoundaryLines(sketchPlane, curveArray, viewPlan);
                                        }
                                    }
                                }

                                ProgressBar.Instance.PerformStep();

                                tr.Commit();
                            }
                            catch (Exception)
                            {
                                ProgressBar.Instance.Stop();
                                tr.RollBack();
                            }
                        }
                    }
                    ProgressBar.Instance.Stop();

                    // Pass two reuses the same JSON spaces and lookups, but only the outer rings
                    // are used; holes do not affect where spaces are placed.
                    ProgressBar.Instance.Start(jobject["spaces"].Count(), "Creating spaces in project.");

                    countSpacesCreated = 0;
                    // All spaces share one transaction. Any exception outside the inner try
                    // blocks, such as an unknown floorGuid, rolls back every space, and the count
                    // is reset to zero.
                    using (Transaction tr = new Transaction(commandData.Application.ActiveUIDocument.Document, "Creating spaces."))
                    {
                        try
                        {
                            tr.Start();

                            foreach (JToken spaceToken in jobject["spaces"])
                            {
                                JObject space = (JObject)((JProperty)spaceToken).Value;

                                int spaceId = (int)space["id"];
                                string floorGuid = (string)space["floorGuid"];
                                double elevation = floorGuidToElevationDictionary[floorGuid];
                                Level level = elevationToLevelsDictionary.First(x => Math.Abs(elevation - x.Key) < elevationDelta).Value;
                                SketchPlane sketchPlane = guidToSketchPlanesDictionary[level.UniqueId];
                                ViewPlan viewPlan = guidToViewPlanDictionary[level.UniqueId];

                                // The index numbers only the contours that actually produce a
                                // space. If the first contour is skipped, the second still gets
                                // the suffix "_1".
                                int index = 1;
                                // Each outer ring becomes its own FlatPolygon, so a space with
                                // several contours can produce several Revit spaces.
                                foreach (JToken contourToken in (JArray)(space["polygon"]))
                                {
                                    List<List<Vector>> contours = new List<List<Vector>>();
                                    List<Vector> contour = new List<Vector>();

                                    {
                                        Vector prev = null;

                                        foreach (JToken pointToken in contourToken["outer"])
                                        {
                                            Vector point = new Vector(GetRevitPoint(pointToken));
                                            if (prev == null || prev.DistanceTo(point) >= Constants.REVIT_EPS)
                                            {
                                                prev = point;
                                                contour.Add(point);
                                            }
                                        }
                                        contours.Add(contour);
                                    }

                                    FlatPolygon flatPolygon = null;
                                    try
                                    {
                                        // A contour that FlatPolygon rejects is skipped and
                                        // produces no space, while the other contours of the same
                                        // JSON space still run.
                                        flatPolygon = new FlatPolygon(contours, Transform.Identity);
                                    }
                                    catch
                                    {
                                        continue;
                                    }

                                    Vector innerPoint = null;
                                    // Offsets are tried in the order -1000, -950, ... up to -50,
                                    // which is 20 attempts. The first one that returns a point
                                    // without throwing is used.
                                    for (int offset = -1000; offset <= -50; offset += 50)
                                    {
                                        try
                                        {
                                            innerPoint = flatPolygon.OffsetPolygonAndGetInnerPoint(offset);
                                        }
                                        catch { }

                                        if (innerPoint != null)
                                        {
                                            break;
                                        }
                                    }

                                    if (innerPoint != null)
                                    {
                                        // Only X and Y of this point are used by NewSpace, which
                                        // places the space by level and plan coordinates.
                                        innerPoint = new Vector(innerPoint.X, innerPoint.Y, elevation);

                                        Space Space = commandData.Application.ActiveUIDocument.Document.Create.NewSpace(level, new UV(innerPoint.X, innerPoint.Y));

                                        Space.Name = (string)space["name"];

                                        if (space.ContainsKey("number"))
                                        {
                                            // The contour index is appended only when the space
                                            // has more than one polygon entry. Number "101" with
                                            // two created contours gives "101_1" and "101_2".
                                            Space.Number = (string)space["number"] + (((JArray)space["polygon"]).Count() > 1 ? ("_" + index.ToString()) : "");
                                        }

                                        try
                                        {
                                            // The IFC GUID parameter receives the JSON property
                                            // name of the space. Any failure while setting it is
                                            // ignored.
                                            Space.get_Parameter(BuiltInParameter.IFC_GUID).Set(((JProperty)spaceToken).Name);
                                        }
                                        catch { }

                                        try
                                        {
                                            // The upper limit is set to the space's own level,
                                            // with the JSON height in meters as its offset. A
                                            // height of 3 becomes 3 m in internal units.
                                            double limitOffset = UnitUtils.ConvertToInternalUnits((double)(space["height"]), UnitTypeId.Meters);
                                            Space.get_Parameter(BuiltInParameter.ROOM_UPPER_LEVEL).Set(level.Id);
                                            Space.get_Parameter(BuiltInParameter.ROOM_UPPER_OFFSET).Set(limitOffset);
                                        }
                                        catch
                                        {
                                            // A missing height or a failed parameter set falls
                                            // back to this fixed offset. The upper level set just
                                            // before stays in place if only the offset failed.
                                            Space.get_Parameter(BuiltInParameter.ROOM_UPPER_OFFSET).Set(6.56168);
                                        }
                                        countSpacesCreated += 1;

                                        index += 1;
                                    }

                                }
                                ProgressBar.Instance.PerformStep();
                            }

                            // Committing here keeps every space created in this pass. The catch
                            // below sets the reported count back to zero.
                            tr.Commit();
                        }
                        catch (Exception)
                        {
                            ProgressBar.Instance.Stop();
                            tr.RollBack();
                            countSpacesCreated = 0;
                        }
                    }
                }

                ProgressBar.Instance.Stop();
            }
            catch (Autodesk.Revit.Exceptions.OperationCanceledException)
            {
                ProgressBar.Instance.Stop();
                return Result.Cancelled;
            }
            catch (Exception ex)
            {
                ProgressBar.Instance.Stop();
                // Any other exception is shown to the user with its message and stack trace, and
                // the command reports Failed.
                MessageWindow.Info("Error occured", ex.Message + "\n" + ex.StackTrace, "");
                return Result.Failed;
            }
            // This summary is also shown when the file has no spaces, reporting zero.
            MessageWindow.Info(Messages.WarningWindowSpaceCreationCompletedTitle, string.Format("Spaces created {0}.", countSpacesCreated), "");
            return Result.Succeeded;
        }

        /// <summary>
        /// The location is read as a dynamic object indexed by "x", "y" and "z". Each coordinate is
        /// converted from meters to internal units, so both geometry passes work in the document's
        /// own units.
        /// </summary>
        private XYZ GetRevitPoint(dynamic location)
        {
            double x = UnitUtils.ConvertToInternalUnits((double)location["x"], UnitTypeId.Meters);
            double y = UnitUtils.ConvertToInternalUnits((double)location["y"], UnitTypeId.Meters);
            double z = UnitUtils.ConvertToInternalUnits((double)location["z"], UnitTypeId.Meters);
            return new XYZ(x, y, z);
        }

    }
}
