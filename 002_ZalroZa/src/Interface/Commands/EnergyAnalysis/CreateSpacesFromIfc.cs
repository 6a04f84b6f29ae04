/*
 * Imports spaces from an IFC file into the active Revit document as MEP spaces. Execute asks for a
 * file and has ParseIfc turn it into JSON with "floors" and "spaces" entries. It then runs three
 * transactions in order: it matches or creates a level, with plan view and sketch plane, for each
 * IFC floor; it draws room separation lines along each space outline; and it places a Revit space
 * inside each outline. The lookups filled in the level pass are what the two later passes use to
 * find a space's level, so that pass must run first. These are floor elevations by IFC GUID,
 * levels by elevation, and sketch planes and plan views by level UniqueId. The remaining helpers
 * read IFC storeys, placements and property sets, or extract boundary loops from Revit geometry.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.UI;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Documents;
using ZalroZa.DB;
using ZalroZa.Library;
using ZalroZa.Library.Errors;
using ZalroZa.Resources;
using ZalroZa.Settings;
using ZalroZa.Utils;
using Xbim.Common.Geometry;
using Result = Autodesk.Revit.UI.Result;
using Serilog;
using ZalroZa.Interface.Forms;
using System.Windows.Forms;
using ClipperLib;
using Xbim.Ifc.Extensions;
using Xbim.Ifc4.Interfaces;
using Point = System.Windows.Point;
using ProgressBar = ZalroZa.Interface.Forms.ProgressBar;

namespace ZalroZa.Interface.Commands.EnergyAnalysis
{
    [Transaction(TransactionMode.Manual)]
    public partial class CreateSpacesFromIfc : IExternalCommand
    {
        /// <summary>
        /// Returns Cancelled when Revit raises OperationCanceledException and Failed, after a
        /// message window, for any other exception escaping the body. It returns Succeeded
        /// otherwise, including when the file dialog is cancelled. Per-floor and per-space failures
        /// are only logged, so a run can succeed while skipping items; the final message reports
        /// how many spaces were actually committed.
        /// </summary>
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            // Settings are initialised once from the first command that runs; later runs reuse
            // them.
            if (!RuntimeSettings.IsInitialized)
            {
                RuntimeSettings.Initialize(commandData.Application);
            }
            var spacesMapping = new JObject();
            int createdRoomsCount = 0;

            try
            {
                Document document = commandData.Application.ActiveUIDocument.Document;
                CloudDocument cloudDocument = new CloudDocument(document);

                string filename = GetIfcFileName();
                // A cancelled or blank file choice ends the command quietly as a success, before
                // any transaction is opened.
                if (string.IsNullOrWhiteSpace(filename)) return Result.Succeeded;

                JObject JFile = ParseIfc(filename);

                // Restarts the bar in text mode for the level pass; the later passes restart it
                // with a step count equal to the number of spaces.
                ProgressBar.Instance.Stop();
                ProgressBar.Instance.Start("Parsing IFC file is completed.");
                ProgressBar.Instance.SetText("Reading levels data from Revit project, creating levels and floor plans.");

                // The plan view type is needed both for views on existing levels and for new
                // levels; without one no sketch plane can be obtained, so the command stops.
                ViewFamilyType planViewType = GetPlanViewType(document);
                if (planViewType == null)
                {
                    throw new Exception("No floor or structural plan view type was found in the project.");
                }

                List<Level> existingLevels = new FilteredElementCollector(document)
                    .OfCategory(BuiltInCategory.OST_Levels)
                    .WhereElementIsNotElementType()
                    .Cast<Level>()
                    .ToList();

                Dictionary<string, SketchPlane> sketchPlanes = new Dictionary<string, SketchPlane>();
                Dictionary<string, ViewPlan> planViews = new Dictionary<string, ViewPlan>();
                Dictionary<double, Level> levelsByHeight = new Dictionary<double, Level>();
                HashSet<string> usedLevelNames = new HashSet<string>(existingLevels.Select(level => level.Name));

                // Runs before the "Create levels" transaction because GetOrCreatePlanView may open
                // its own transaction, and Revit allows only one open top-level transaction. A
                // level whose view cannot be found or created is left out of every lookup, so an
                // IFC floor at its height gets a new level instead.
                foreach (Level level in existingLevels)
                {
                    ViewPlan existingPlanView = GetOrCreatePlanView(document, level, planViewType);
                    if (existingPlanView?.SketchPlane == null) continue;

                    string levelUniqueId = level.UniqueId;
                    if (!sketchPlanes.ContainsKey(levelUniqueId))
                    {
                        sketchPlanes[levelUniqueId] = existingPlanView.SketchPlane;
                        planViews[levelUniqueId] = existingPlanView;
                        // levelsByHeight is keyed by exact elevation, so a later level at the same
                        // elevation replaces an earlier one here, while both keep their own sketch
                        // plane and view entries.
                        levelsByHeight[level.Elevation] = level;
                    }
                }

                // floorElevationsByGuid maps an IFC floor GUID to its shifted elevation in feet,
                // even when no level could be made for it. spaceFloorsByHeight holds, in ascending
                // order, only levels matched or created for IFC floors, and upper limits are
                // chosen from it.
                Dictionary<string, double> floorElevationsByGuid = new Dictionary<string, double>();
                SortedDictionary<double, Level> spaceFloorsByHeight = new SortedDictionary<double, Level>();

                // The tolerance is used both when matching IFC floors to levels and when looking
                // up a space's level.
                double ERROR_EPS = 0.0328084; // 1cm
                // Only the Z of this translation is used, added to each IFC elevation. With a base
                // point at Z = 5 ft, an IFC floor at 0 m becomes a level at -5 ft.
                Transform revitTransform = Transform.Identity;
                XYZ basePoint = cloudDocument.GetDocumentBasePoint(cloudDocument.RevitDocument);
                if (basePoint != null)
                {
                    revitTransform = Transform.CreateTranslation(new XYZ(0, 0, -basePoint.Z));
                }
                else
                {
                    // Without a base point, the shift is the Z of the origin of the inverted total
                    // transform of the active project location.
                    revitTransform = Transform.CreateTranslation(new XYZ(0, 0, cloudDocument.RevitDocument.ActiveProjectLocation.GetTotalTransform().Inverse.Origin.Z));
                }

                using (Transaction tr = new Transaction(document, "Create levels"))
                {
                    try
                    {
                        FailureHandler.CatchFailures(tr);
                        tr.Start();
                        // "floors" is read as an object whose property values carry guid,
                        // elevation in metres, and name. Floors without a GUID, or with a GUID
                        // already seen, are skipped, so the first entry for a GUID wins.
                        foreach (JProperty floorProp in JFile["floors"])
                        {
                            string floorGuid = (string)floorProp.Value["guid"];
                            if (string.IsNullOrWhiteSpace(floorGuid)) continue;
                            if (floorElevationsByGuid.ContainsKey(floorGuid)) continue;

                            // Example: 3 m converts to about 9.8425 ft before the shift is added.
                            double elevUnits = UnitUtils.ConvertToInternalUnits((double)floorProp.Value["elevation"], UnitTypeId.Meters);
                            elevUnits = elevUnits + revitTransform.Origin.Z;
                            floorElevationsByGuid[floorGuid] = elevUnits;

                            Level ll;
                            // A level within ERROR_EPS is reused instead of duplicated. It is
                            // recorded under its own elevation, not the IFC one, so upper limits
                            // are matched against real level heights.
                            if (TryGetLevelByElevation(levelsByHeight, elevUnits, ERROR_EPS, out ll))
                            {
                                spaceFloorsByHeight[ll.Elevation] = ll;
                                continue;
                            }

                            try
                            {
                                // The stored IFC elevation was shifted by revitTransform.Origin.Z
                                // for matching against level elevations; the same shifted value
                                // is passed to Level.Create.
                                Level newLevel = Level.Create(document, elevUnits);
                                // Names are made unique against every level name in the document
                                // and those assigned earlier in this run.
                                newLevel.Name = GetUniqueLevelName((string)floorProp.Value["name"], usedLevelNames);

                                ViewPlan viewPlan = ViewPlan.Create(document, planViewType.Id, newLevel.Id);
                                // If the view or its sketch plane is missing, the new level stays
                                // in the document but joins no lookup, so spaces on that floor are
                                // skipped later.
                                if (viewPlan == null || viewPlan.SketchPlane == null) continue;

                                sketchPlanes[newLevel.UniqueId] = viewPlan.SketchPlane;
                                planViews[newLevel.UniqueId] = viewPlan;
                                levelsByHeight[newLevel.Elevation] = newLevel;
                                spaceFloorsByHeight[newLevel.Elevation] = newLevel;
                            }
                            catch (Exception ex)
                            {
                                // A failure for one floor is logged and the loop goes on, so other
                                // floors still get levels in the same transaction.
                                Log.Debug("Failed to create level for IFC floor '" + floorGuid + "': " + ex);
                            }
                        }
                        tr.Commit();
                    }
                    catch (Exception ex)
                    {
                        // A failure outside the per-floor handler discards every level and view
                        // created in this pass.
                        Log.Debug("Create levels transaction failed: " + ex);
                        tr.RollBack();
                    }
                }

                // Counts the entries under "spaces"; with none, both later passes are skipped and
                // the final message reports zero.
                int spacesCount = JFile["spaces"].Count();
                if (spacesCount > 0)
                {
                    // Despite its name, this set holds boundary segment keys shared across all
                    // spaces, so an edge common to two neighbouring spaces gets one separation
                    // line, not two.
                    HashSet<string> processedSpaces = new HashSet<string>();

                    ProgressBar.Instance.Stop();
                    ProgressBar.Instance.Start(JFile["spaces"].Count(), "Creating separation lines in project.");

                    // All separation lines are committed in one transaction before any space is
                    // created, so they exist when spaces are placed.
                    using (Transaction t = new Transaction(document, "Creating separation lines."))
                    {
                        FailureHandler.CatchFailures(t);
                        t.Start();
                        foreach (JProperty space in JFile["spaces"])
                        {
                            try
                            {
                                // A space is resolved to a level through its floorGuid and that
                                // floor's shifted elevation, the same way in both passes.
                                if (!TryGetLevelForIfcSpace(space, floorElevationsByGuid, levelsByHeight, ERROR_EPS, out Level baseLevel))
                                {
                                    Log.Debug("Skipping separation lines for IFC space '" + GetIfcSpaceGuid(space) + "': level was not found.");
                                    continue;
                                }

                                if (!sketchPlanes.TryGetValue(baseLevel.UniqueId, out SketchPlane sketchPlane)
                                    || !planViews.TryGetValue(baseLevel.UniqueId, out ViewPlan planView))
                                {
                                    Log.Debug("Skipping separation lines for IFC space '" + GetIfcSpaceGuid(space) + "': plan view or sketch plane was not found for level '" + baseLevel.Name + "'.");
                                    continue;
                                }

                                // Null means the loops were missing or degenerate, threw during
                                // construction, or enclose an area below Constants.REVIT_EPS.
                                FlatPolygon polygon = TryBuildPolygon(space.Value["representationLoops"]);
                                if (polygon == null)
                                {
                                    Log.Debug("Skipping separation lines for IFC space '" + GetIfcSpaceGuid(space) + "': failed to build a valid polygon from representation loops.");
                                    continue;
                                }

                                // Each space gets its own sub-transaction, so a failure rolls back
                                // only that space's lines. Its keys join processedSpaces only
                                // after the commit, so rolled-back lines do not stop a later
                                // neighbour from drawing the same edge.
                                using (SubTransaction st = new SubTransaction(document))
                                {
                                    try
                                    {
                                        st.Start();
                                        List<string> createdLineKeys = new List<string>();
                                        // Segments are produced lazily at the level's elevation,
                                        // not at the heights stored in the IFC points.
                                        foreach (Tuple<XYZ, XYZ> boundarySegment in GetBoundarySegments(polygon, baseLevel.Elevation))
                                        {
                                            // Revit rejects bound lines that are too short, so
                                            // near-zero segments are skipped.
                                            if (boundarySegment.Item1.DistanceTo(boundarySegment.Item2) < Constants.REVIT_EPS) continue;

                                            string segmentKey = GetBoundarySegmentKey(baseLevel, boundarySegment.Item1, boundarySegment.Item2);
                                            // Checks both edges committed by earlier spaces and
                                            // edges already drawn for this space.
                                            if (processedSpaces.Contains(segmentKey) || createdLineKeys.Contains(segmentKey)) continue;

                                            CurveArray curveArray = new CurveArray();
                                            curveArray.Append(Line.CreateBound(boundarySegment.Item1, boundarySegment.Item2));
                                            // Each segment gets its own call, on the level's
                                            // sketch plane and in that level's plan view.
                                            document.Create.NewRoomBoundaryLines(sketchPlane, curveArray, planView);
                                            createdLineKeys.Add(segmentKey);
                                        }

                                        st.Commit();

                                        foreach (string createdLineKey in createdLineKeys)
                                        {
                                            processedSpaces.Add(createdLineKey);
                                        }
                                    }
                                    catch
                                    {
                                        // The status check avoids rolling back a sub-transaction
                                        // that already ended; the exception is rethrown to the
                                        // per-space handler.
                                        if (st.GetStatus() == TransactionStatus.Started)
                                        {
                                            st.RollBack();
                                        }
                                        throw;
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                // The handler logs and moves on; the outer transaction still
                                // commits the lines of every other space.
                                Log.Debug("Failed to create separation lines for IFC space '" + space.Name + "': " + ex);
                            }
                            finally
                            {
                                // Runs for skipped spaces too, since continue passes through
                                // finally, so the bar always reaches the space count.
                                ProgressBar.Instance.PerformStep();
                            }
                        }
                        t.Commit();
                    }


                    ProgressBar.Instance.Stop();
                    ProgressBar.Instance.Start(JFile["spaces"].Count(), "Creating spaces in project.");

                    // The counter grows only after a sub-transaction commits, so it counts spaces
                    // that remain in the model.
                    createdRoomsCount = 0;
                    using (Transaction t1 = new Transaction(document, "Creating spaces."))
                    {
                        FailureHandler.CatchFailures(t1);
                        t1.Start();
                        foreach (JProperty space in JFile["spaces"])
                        {
                            try
                            {
                                if (!TryGetLevelForIfcSpace(space, floorElevationsByGuid, levelsByHeight, ERROR_EPS, out Level baseLevel))
                                {
                                    Log.Debug("Skipping Revit space creation for IFC space '" + GetIfcSpaceGuid(space) + "': level was not found.");
                                    continue;
                                }

                                FlatPolygon polygon = TryBuildPolygon(space.Value["representationLoops"]);
                                // The polygon is rebuilt from the JSON here rather than kept from
                                // the previous pass.
                                if (polygon == null || polygon.GetArea() < Constants.REVIT_EPS)
                                {
                                    Log.Debug("Skipping Revit space creation for IFC space '" + GetIfcSpaceGuid(space) + "': polygon is missing or its area is too small.");
                                    continue;
                                }

                                // Revit places a space from one point, which must lie inside the
                                // outline; for concave or holed outlines the centroid need not.
                                Vector pointInside = TryGetInnerPoint(polygon);
                                if (pointInside == null)
                                {
                                    Log.Debug("Skipping Revit space creation for IFC space '" + GetIfcSpaceGuid(space) + "': failed to find an inner point.");
                                    continue;
                                }

                                using (SubTransaction st = new SubTransaction(document))
                                {
                                    try
                                    {
                                        st.Start();
                                        // Only X and Y of the inner point are used; the space sits
                                        // on baseLevel and takes its extent from the bounding
                                        // elements and separation lines around that point.
                                        Autodesk.Revit.DB.Mechanical.Space revitSpace = document.Create.NewSpace(baseLevel, new UV(pointInside.X, pointInside.Y));
                                        if (revitSpace == null)
                                        {
                                            throw new Exception("Revit returned null when creating a space.");
                                        }

                                        // Name, number and IFC GUID are written first, then the
                                        // vertical extent. If either step throws, the whole space
                                        // is rolled back, so no partly filled space remains and
                                        // the count is not raised.
                                        FillSpaceData(revitSpace, (JObject)space.Value);
                                        SetSpaceUpperLimit(revitSpace, baseLevel, spaceFloorsByHeight, (JObject)space.Value);
                                        st.Commit();
                                        createdRoomsCount++;
                                    }
                                    catch
                                    {
                                        if (st.GetStatus() == TransactionStatus.Started)
                                        {
                                            st.RollBack();
                                        }
                                        throw;
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                Log.Debug("Failed to create Revit space for IFC space '" + space.Name + "': " + ex);
                            }
                            finally
                            {
                                ProgressBar.Instance.PerformStep();
                            }
                        }
                        t1.Commit();
                    }
                }

                ProgressBar.Instance.Stop();
            }
            catch (Autodesk.Revit.Exceptions.OperationCanceledException)
            {
                // Revit signals user cancellation with this exception; the command then reports
                // Cancelled instead of showing an error.
                ProgressBar.Instance.Stop();
                return Result.Cancelled;
            }
            catch (Exception ex)
            {
                ProgressBar.Instance.Stop();
                MessageWindow.Info("Error occured", ex.Message + "\n" + ex.StackTrace, "");
                return Result.Failed;
            }
            if (spacesMapping.Count > 0)
            {
                string path = "";
                SaveFileDialog saveFileDialog = new SaveFileDialog();
                if (saveFileDialog.ShowDialog() == DialogResult.OK)
                {
                    path = saveFileDialog.FileName;
                }

                if (!string.IsNullOrEmpty(path))
                {
                    File.WriteAllText(path, new JObject(new JProperty("spacesMapping", spacesMapping)).ToString(Newtonsoft.Json.Formatting.None));
                }
            }


            // The count covers only spaces whose sub-transaction committed.
            MessageWindow.Info(Messages.WarningWindowSpaceCreationCompletedTitle, $"Spaces created {createdRoomsCount}.", "");

            return Result.Succeeded;
            
        }

        /// <summary>
        /// Holds a polygon together with the Revit space created from it.
        /// </summary>
        private class SpaceData
        {
            public FlatPolygon Polygon;
            public Autodesk.Revit.DB.Mechanical.Space Space;
            
            public SpaceData(FlatPolygon polygon, Autodesk.Revit.DB.Mechanical.Space space)
            {
                Polygon = polygon;
                Space = space;
            }
        }

        /// <summary>
        /// Offers only .ifc files and returns null when the dialog is not confirmed.
        /// </summary>
        private string GetIfcFileName()
        {
            OpenFileDialog filePicker = new OpenFileDialog();
            filePicker.Filter = "IFC Files|*.ifc";
            return filePicker.ShowDialog() != DialogResult.OK ? null : filePicker.FileName;
        }

        /// <summary>
        /// Prefers the first floor plan type and falls back to the first structural plan type. It
        /// returns null if the project has neither, which Execute treats as fatal.
        /// </summary>
        private ViewFamilyType GetPlanViewType(Document document)
        {
            List<ViewFamilyType> viewFamilyTypes = new FilteredElementCollector(document)
                .OfClass(typeof(ViewFamilyType))
                .Cast<ViewFamilyType>()
                .ToList();

            ViewFamilyType planViewType = viewFamilyTypes.FirstOrDefault(x => x.ViewFamily == ViewFamily.FloorPlan);
            if (planViewType == null)
            {
                planViewType = viewFamilyTypes.FirstOrDefault(x => x.ViewFamily == ViewFamily.StructuralPlan);
            }

            return planViewType;
        }

        /// <summary>
        /// Reuses the plan view Revit reports as associated with the level; otherwise it creates
        /// one in its own transaction, so the caller must have no transaction open. It returns null
        /// if the associated element is not a ViewPlan or creation fails.
        /// </summary>
        private ViewPlan GetOrCreatePlanView(Document document, Level level, ViewFamilyType planViewType)
        {
            ElementId existingPlanViewId = level.FindAssociatedPlanViewId();
            if (existingPlanViewId != ElementId.InvalidElementId)
            {
                return document.GetElement(existingPlanViewId) as ViewPlan;
            }

            using (Transaction tr = new Transaction(document, "Create plan view"))
            {
                try
                {
                    FailureHandler.CatchFailures(tr);
                    tr.Start();
                    ViewPlan viewPlan = ViewPlan.Create(document, planViewType.Id, level.Id);
                    tr.Commit();
                    return viewPlan;
                }
                catch (Exception ex)
                {
                    Log.Debug("Failed to create plan view for level '" + level.Name + "': " + ex);
                    tr.RollBack();
                    return null;
                }
            }
        }

        /// <summary>
        /// Returns the first level in dictionary order whose elevation lies within elevationDelta,
        /// not necessarily the nearest. Example: with levels at 0 and 10 ft and a delta of 0.0328,
        /// 10.02 ft matches the 10 ft level and 10.05 ft matches none. With no match,
        /// FirstOrDefault gives a default pair whose Value is null, so the result is false.
        /// </summary>
        private bool TryGetLevelByElevation(IDictionary<double, Level> floorsByHeight, double elevation, double elevationDelta, out Level level)
        {
            var match = floorsByHeight.FirstOrDefault(x => Math.Abs(x.Key - elevation) < elevationDelta);
            level = match.Value;
            return level != null;
        }

        /// <summary>
        /// Follows space, then floorGuid, then stored floor elevation, then a level within
        /// tolerance. A missing value, an unknown GUID or no nearby level gives false with level
        /// null.
        /// </summary>
        private bool TryGetLevelForIfcSpace(JProperty space, IDictionary<string, double> floorElevationsByGuid, IDictionary<double, Level> floorsByHeight, double elevationDelta, out Level level)
        {
            level = null;
            if (space?.Value == null) return false;

            var floorGuid = (string)space.Value["floorGuid"];
            if (string.IsNullOrWhiteSpace(floorGuid)) return false;
            if (!floorElevationsByGuid.TryGetValue(floorGuid, out double floorElevation)) return false;

            return TryGetLevelByElevation(floorsByHeight, floorElevation, elevationDelta, out level);
        }

        /// <summary>
        /// Reserves the returned name in usedNames as a side effect. A blank name becomes "IFC
        /// Level", and a taken name gets the first free suffix from 2 up. So if "Level 1" is taken,
        /// two calls yield "Level 1_2" and then "Level 1_3".
        /// </summary>
        private string GetUniqueLevelName(string baseName, ISet<string> usedNames)
        {
            string candidate = string.IsNullOrWhiteSpace(baseName) ? "IFC Level" : baseName.Trim();
            if (usedNames.Add(candidate)) return candidate;

            int suffix = 2;
            while (!usedNames.Add(candidate + "_" + suffix)) suffix++;

            return candidate + "_" + suffix;
        }

        /// <summary>
        /// Uses an identity transform, so the converted loop points are taken as they are. Any
        /// constructor exception, or an area below Constants.REVIT_EPS, counts as no polygon.
        /// </summary>
        private FlatPolygon TryBuildPolygon(JToken representationLoops)
        {
            List<List<Vector>> loopPoints = GetSpaceLoops(representationLoops);
            if (loopPoints.Count == 0) return null;

            try
            {
                FlatPolygon polygon = new FlatPolygon(loopPoints, Transform.Identity);
                return polygon.GetArea() < Constants.REVIT_EPS ? null : polygon;
            }
            catch (Exception ex)
            {
                Log.Debug("Failed to build polygon for IFC space loops: " + ex);
                return null;
            }
        }

        /// <summary>
        /// True exactly when TryBuildPolygon yields a polygon; the polygon itself is discarded.
        /// </summary>
        private bool HasUsableRepresentationLoops(JToken representationLoops)
        {
            return TryBuildPolygon(representationLoops) != null;
        }

        /// <summary>
        /// Prefers the "guid" field, then the JSON property name, then "&lt;unknown&gt;", so log
        /// messages always carry an identifier.
        /// </summary>
        private string GetIfcSpaceGuid(JProperty space)
        {
            return (string)space?.Value?["guid"] ?? space?.Name ?? "<unknown>";
        }

        /// <summary>
        /// Expects an array of loops, each an array of points with x, y and z in metres, which are
        /// converted to feet. Consecutive points closer than Constants.REVIT_EPS collapse into one,
        /// and a closing point equal to the first is dropped. A square given as five points ending
        /// where it began becomes four. Loops left with fewer than three points are discarded, and
        /// input that is not an array gives an empty list.
        /// </summary>
        private List<List<Vector>> GetSpaceLoops(JToken representationLoops)
        {
            var loopPoints = new List<List<Vector>>();
            var loops = representationLoops as JArray;
            if (loops == null) return loopPoints;

            foreach (JToken loop in loops)
            {
                var currentLoop = new List<Vector>();
                foreach (JToken point in loop)
                {
                    var vectorPoint = new Vector(GetRevitPoint(point));
                    if (currentLoop.Count > 0 && currentLoop.Last().DistanceTo(vectorPoint) < Constants.REVIT_EPS) continue;
                    currentLoop.Add(vectorPoint);
                }

                if (currentLoop.Count > 1 && currentLoop[0].DistanceTo(currentLoop.Last()) < Constants.REVIT_EPS)
                {
                    currentLoop.RemoveAt(currentLoop.Count - 1);
                }

                if (currentLoop.Count >= 3)
                {
                    loopPoints.Add(currentLoop);
                }
            }

            return loopPoints;
        }

        /// <summary>
        /// Walks the polygon's contour tree depth by depth, covering outer contours and holes
        /// alike. Each integer point is converted back to plan coordinates with
        /// polygon.ConvertPoint and placed at the given elevation. Consecutive points give one
        /// segment each, plus a closing segment from last to first, so a four-point contour yields
        /// four segments. As an iterator, this work runs while Execute enumerates it inside the
        /// sub-transaction.
        /// </summary>
        private IEnumerable<Tuple<XYZ, XYZ>> GetBoundarySegments(FlatPolygon polygon, double elevation)
        {
            foreach (var depth in polygon.PolygonTreeNodesByDepth)
            {
                foreach (PolyNode node in depth.Value)
                {
                    if (node.Contour == null || node.Contour.Count < 2) continue;

                    XYZ previousPoint = null;
                    XYZ firstPoint = null;
                    foreach (IntPoint point in node.Contour)
                    {
                        UV uvPoint = polygon.ConvertPoint(point);
                        XYZ currentPoint = new XYZ(uvPoint.U, uvPoint.V, elevation);
                        if (firstPoint == null) firstPoint = currentPoint;
                        if (previousPoint != null && previousPoint.DistanceTo(currentPoint) > Constants.REVIT_EPS)
                        {
                            yield return Tuple.Create(previousPoint, currentPoint);
                        }

                        previousPoint = currentPoint;
                    }

                    if (previousPoint != null && firstPoint != null && previousPoint.DistanceTo(firstPoint) > Constants.REVIT_EPS)
                    {
                        yield return Tuple.Create(previousPoint, firstPoint);
                    }
                }
            }
        }

        /// <summary>
        /// Builds an order-independent key. Endpoint keys are sorted ordinally, so A to B and B to
        /// A give the same string. The level's element id is prefixed, so equal coordinates on
        /// different levels stay distinct.
        /// </summary>
        private string GetBoundarySegmentKey(Level level, XYZ firstPoint, XYZ secondPoint)
        {
            string first = GetPointKey(firstPoint);
            string second = GetPointKey(secondPoint);
            if (string.CompareOrdinal(first, second) > 0)
            {
                string swap = first;
                first = second;
                second = swap;
            }

            return level.Id.IntegerValue + ":" + first + ":" + second;
        }

        /// <summary>
        /// Joins the three snapped coordinates with colons, for example "120:-35:0" in grid units.
        /// </summary>
        private string GetPointKey(XYZ point)
        {
            return NormalizeCoordinate(point.X) + ":" + NormalizeCoordinate(point.Y) + ":" + NormalizeCoordinate(point.Z);
        }

        /// <summary>
        /// Snaps a coordinate to a grid of Constants.REVIT_EPS. Points rounding to the same cell
        /// share a key, while two very close points on either side of a rounding boundary do not.
        /// Convert.ToInt64 throws OverflowException for results outside the long range, and the
        /// per-space handler logs it.
        /// </summary>
        private long NormalizeCoordinate(double value)
        {
            return Convert.ToInt64(Math.Round(value / Constants.REVIT_EPS));
        }

        /// <summary>
        /// Tries OffsetPolygonAndGetInnerPoint with 20 scales, from -1000 to -50 in steps of 50,
        /// and returns the first non-null point. If all give nothing, a last call with -100 is
        /// made, and only its exception is logged before returning null.
        /// </summary>
        private Vector TryGetInnerPoint(FlatPolygon polygon)
        {
            for (int scale = -1000; scale <= -50; scale += 50)
            {
                try
                {
                    Vector insidePoint = polygon.OffsetPolygonAndGetInnerPoint(scale);
                    if (insidePoint != null) return insidePoint;
                }
                catch
                {
                    // Keep trying with a smaller inward offset.
                }
            }

            try
            {
                return polygon.OffsetPolygonAndGetInnerPoint(-100);
            }
            catch (Exception ex)
            {
                Log.Debug("Failed to find inner point for IFC polygon: " + ex);
                return null;
            }
        }

        /// <summary>
        /// Only non-blank values overwrite what Revit assigns to a new space. The GUID goes into
        /// the built-in IFC GUID parameter when the space exposes it writable.
        /// </summary>
        private void FillSpaceData(Autodesk.Revit.DB.Mechanical.Space revitSpace, JObject space)
        {
            var spaceName = (string)space["name"];
            if (!string.IsNullOrWhiteSpace(spaceName))
            {
                revitSpace.Name = spaceName;
            }

            var spaceNumber = (string)space["number"];
            if (!string.IsNullOrWhiteSpace(spaceNumber))
            {
                revitSpace.Number = spaceNumber;
            }

            Parameter commentParameter = revitSpace.get_Parameter(BuiltInParameter.IFC_GUID);
            if (commentParameter != null && !commentParameter.IsReadOnly)
            {
                var ifcGuid = (string)space["guid"];
                if (!string.IsNullOrWhiteSpace(ifcGuid))
                {
                    commentParameter.Set(ifcGuid);
                }
            }
        }

        /// <summary>
        /// Tops the space either at a level above baseLevel with zero offset or, failing that, with
        /// a fixed 6.56168 ft offset. Nothing happens when the space has no upper offset parameter.
        /// </summary>
        private void SetSpaceUpperLimit(Autodesk.Revit.DB.Mechanical.Space revitSpace, Level baseLevel, SortedDictionary<double, Level> spaceFloorsByHeight, JObject space)
        {
            Parameter upperLimitParameter = revitSpace.get_Parameter(BuiltInParameter.ROOM_UPPER_LEVEL);
            Parameter offsetParameter = revitSpace.get_Parameter(BuiltInParameter.ROOM_UPPER_OFFSET);
            if (offsetParameter == null)
            {
                return;
            }

            try
            {
                Level matchedLevel = null;
                // topElevation, in metres, is treated as a height above the base level. Example: a
                // base at 0 ft and topElevation 3 m give a target near 9.84 ft. With levels at 10
                // and 20 ft, differences of 0.16 and 10.16 pick the 10 ft level.
                if (space["topElevation"] != null)
                {
                    double topElevation = UnitUtils.ConvertToInternalUnits((double)space["topElevation"], UnitTypeId.Meters);
                    double targetElevation = baseLevel.Elevation + topElevation;
                    double bestDiff = double.PositiveInfinity;
                    foreach (var floor in spaceFloorsByHeight)
                    {
                        // Only levels strictly above the base count, with 1e-8 ft of slack so the
                        // base itself is never chosen.
                        if (floor.Key <= baseLevel.Elevation + 0.00000001) continue;

                        double diff = Math.Abs(targetElevation - floor.Key);
                        if (diff < bestDiff)
                        {
                            bestDiff = diff;
                            matchedLevel = floor.Value;
                        }
                    }
                }

                if (matchedLevel == null)
                {
                    // When no level was chosen yet, the lowest level above the base is taken,
                    // since spaceFloorsByHeight is sorted ascending.
                    matchedLevel = spaceFloorsByHeight.FirstOrDefault(x => x.Key > baseLevel.Elevation + 0.00000001).Value;
                }

                // With no level above the base, or no upper level parameter, control falls through
                // to the fixed offset.
                if (matchedLevel != null && matchedLevel.Elevation > baseLevel.Elevation + 0.00000001 && upperLimitParameter != null)
                {
                    upperLimitParameter.Set(matchedLevel.Id);
                    offsetParameter.Set(0.0);
                    return;
                }
            }
            catch (Exception ex)
            {
                // The failure is logged and the fixed offset below is still applied.
                Log.Debug("Failed to set upper limit for created space: " + ex);
            }

            offsetParameter.Set(6.56168);
        }

        /// <summary>
        /// Takes the GlobalId of the first building storey that aggregates the space through
        /// Decomposes; null when no storey does.
        /// </summary>
        private string GetIfcSpaceFloorGuid(IIfcSpace space)
        {
            return space.Decomposes
                .Select(r => r.RelatingObject)
                .OfType<IIfcBuildingStorey>()
                .Select(storey => storey.GlobalId.ToString())
                .FirstOrDefault(guid => !string.IsNullOrWhiteSpace(guid));
        }

        /// <summary>
        /// Order of preference: LongName, a property named like Raumname, RoomName or SpaceName,
        /// then Name, then GlobalId, all trimmed.
        /// </summary>
        private string ResolveIfcSpaceName(IIfcSpace space, IReadOnlyList<IIfcPropertySingleValue> properties)
        {
            string longName = space.LongName?.ToString();
            if (!string.IsNullOrWhiteSpace(longName)) return longName.Trim();

            var propertyName = GetIfcSingleValueProperty(properties, "Raumname", "RoomName", "SpaceName");
            if (!string.IsNullOrWhiteSpace(propertyName)) return propertyName.Trim();

            var objectName = space.Name?.ToString();
            if (!string.IsNullOrWhiteSpace(objectName)) return objectName.Trim();

            return space.GlobalId.ToString();
        }

        /// <summary>
        /// Name is tried first here, so a space with both LongName and Name gets LongName as its
        /// name and Name as its number. The property candidates are tried in the listed order; null
        /// means none had a non-blank value.
        /// </summary>
        private string ResolveIfcSpaceNumber(IIfcSpace space, IReadOnlyList<IIfcPropertySingleValue> properties)
        {
            var objectName = space.Name?.ToString();
            if (!string.IsNullOrWhiteSpace(objectName)) return objectName.Trim();

            var number = GetIfcSingleValueProperty(
                properties,
                "Raumnummer",
                "RoomNumber",
                "SpaceNumber",
                "RoomNo",
                "SpaceNo",
                "RoomNr",
                "RaumNr",
                "Number",
                "Reference",
                "RoomTag",
                "Tag"
            );
            if (!string.IsNullOrWhiteSpace(number)) return number.Trim();

            return null;
        }

        /// <summary>
        /// Candidate order decides the result, not property order. For each candidate only the
        /// first property whose normalized name matches is checked, and a missing or blank value
        /// moves on to the next candidate. "Room_Number" matches the candidate "RoomNumber", since
        /// both normalize to "roomnumber".
        /// </summary>
        private string GetIfcSingleValueProperty(IEnumerable<IIfcPropertySingleValue> properties, params string[] candidateNames)
        {
            if (properties == null || candidateNames == null || candidateNames.Length == 0) return null;

            // Avoids enumerating a lazy sequence again for each candidate.
            var propertyList = properties as IList<IIfcPropertySingleValue> ?? properties.ToList();
            foreach (string candidateName in candidateNames)
            {
                string normalizedCandidateName = NormalizeIfcPropertyName(candidateName);
                if (string.IsNullOrWhiteSpace(normalizedCandidateName))
                {
                    continue;
                }

                var value = propertyList.FirstOrDefault(p => MatchesIfcPropertyName(p, normalizedCandidateName))?.NominalValue?.Value;
                if (value == null) continue;

                string stringValue = value.ToString();
                if (!string.IsNullOrWhiteSpace(stringValue)) return stringValue.Trim();
            }

            return null;
        }

        private bool MatchesIfcPropertyName(IIfcPropertySingleValue property, string normalizedCandidateName)
        {
            if (property == null || string.IsNullOrWhiteSpace(normalizedCandidateName)) return false;

            string normalizedPropertyName = NormalizeIfcPropertyName(property.Name.ToString());
            return normalizedPropertyName == normalizedCandidateName;
        }

        /// <summary>
        /// Keeps letters and digits, lower-cased with invariant culture, so "Raum-Nr." becomes
        /// "raumnr". Blank input gives an empty string, which callers treat as no match.
        /// </summary>
        private string NormalizeIfcPropertyName(string propertyName)
        {
            if (string.IsNullOrWhiteSpace(propertyName))
            {
                return string.Empty;
            }

            return new string(propertyName.Where(char.IsLetterOrDigit).Select(char.ToLowerInvariant).ToArray());
        }

        /// <summary>
        /// A loop joins the first group whose elevation key is within 1e-8, otherwise it starts a
        /// new group; loops under three points are ignored. The scan is linear because
        /// SortedDictionary matches keys only exactly.
        /// </summary>
        private void AddLoopByElevation(SortedDictionary<double, List<List<XbimPoint3D>>> loopsByElevation, double elevation, List<XbimPoint3D> loop)
        {
            if (loop == null || loop.Count < 3) return;

            foreach (var record in loopsByElevation)
            {
                if (Math.Abs(record.Key - elevation) < 0.00000001)
                {
                    record.Value.Add(loop);
                    return;
                }
            }

            loopsByElevation.Add(elevation, new List<List<XbimPoint3D>>() { loop });
        }

        /// <summary>
        /// Skips a point equal, within 1e-8 per axis, to the last one, so repeated vertices make no
        /// zero-length edges.
        /// </summary>
        private void AddPoint(List<XbimPoint3D> loop, XbimPoint3D point)
        {
            if (loop.Count == 0 || !IsSamePoint(loop.Last(), point))
            {
                loop.Add(point);
            }
        }

        private bool IsSamePoint(XbimPoint3D first, XbimPoint3D second)
        {
            return Math.Abs(first.X - second.X) < 0.00000001
                && Math.Abs(first.Y - second.Y) < 0.00000001
                && Math.Abs(first.Z - second.Z) < 0.00000001;
        }

        /// <summary>
        /// Reads x, y and z in metres from a JSON point and converts each to Revit's internal feet.
        /// </summary>
        private XYZ GetRevitPoint(dynamic location)
        {
            var x = UnitUtils.ConvertToInternalUnits((double)location["x"], UnitTypeId.Meters);
            var y = UnitUtils.ConvertToInternalUnits((double)location["y"], UnitTypeId.Meters);
            var z = UnitUtils.ConvertToInternalUnits((double)location["z"], UnitTypeId.Meters);
            return new XYZ(x, y, z);
        }

        /// <summary>
        /// A missing placement counts as identity, so the object is treated as sitting at the
        /// origin.
        /// </summary>
        private XbimMatrix3D GetPlacementMatrix(IIfcObjectPlacement placement)
        {
            if (placement == null) return XbimMatrix3D.Identity;
            return placement.ToMatrix3D();
        }

        /// <summary>
        /// Keeps only the vertical part of the placement, as a pure Z translation.
        /// </summary>
        private XbimMatrix3D GetPlacementZMatrix(IIfcObjectPlacement placement)
        {
            if (placement == null) return XbimMatrix3D.Identity;

            XbimMatrix3D placementMatrix = GetPlacementMatrix(placement);
            return XbimMatrix3D.CreateTranslation(0, 0, placementMatrix.OffsetZ);
        }

        /// <summary>
        /// Subtracts the site's X and Y offsets and keeps Z: point (105, 210, 3) with site offsets
        /// (100, 200) becomes (5, 10, 3).
        /// </summary>
        private XbimPoint3D ApplySiteHorizontalOffset(XbimPoint3D point, XbimMatrix3D sitePlacementMatrix)
        {
            return new XbimPoint3D(point.X - sitePlacementMatrix.OffsetX, point.Y - sitePlacementMatrix.OffsetY, point.Z);
        }

        private JObject GetIfcPoint(XbimPoint3D point, XbimMatrix3D sitePlacementMatrix)
        {
            return IfcUtils.GetJPoint(ApplySiteHorizontalOffset(point, sitePlacementMatrix));
        }

        /// <summary>
        /// Prefers the Z of the resolved placement when it is non-zero, or when the Elevation
        /// attribute is itself about zero; otherwise returns Elevation. A storey with placement Z 0
        /// and Elevation 3.0 yields 3.0, while a placement Z of 2.9 wins over Elevation 3.0.
        /// </summary>
        private double GetIfcStoreyGlobalElevation(IIfcBuildingStorey floor)
        {
            if (floor?.ObjectPlacement != null)
            {
                XbimMatrix3D placementMatrix = GetPlacementMatrix(floor.ObjectPlacement);
                if (Math.Abs(placementMatrix.OffsetZ) > 1e-8 || Math.Abs((double)floor.Elevation.Value) < 1e-8)
                {
                    return placementMatrix.OffsetZ;
                }
            }

            return (double)floor.Elevation.Value;
        }

        /// <summary>
        /// Returns the edge loops of the largest horizontal face at the lowest height in the
        /// space's solids. Each edge is tessellated separately, so a vertex shared by two edges
        /// appears twice. No geometry, or no horizontal face, gives an empty list.
        /// </summary>
        private List<List<Vector>> GetBoundariesFromGeometry(Autodesk.Revit.DB.Mechanical.Space space)
        {
            Options opt = new Options();
            opt.IncludeNonVisibleObjects = true;
            opt.DetailLevel = ViewDetailLevel.Fine;
            opt.IncludeNonVisibleObjects = true;

            GeometryElement gElem = space.get_Geometry(opt);
            List<List<Vector>> result = new List<List<Vector>>();

            if (gElem == null)
            {
                return new List<List<Vector>>();
            }

            SortedDictionary<double, SortedDictionary<double, Autodesk.Revit.DB.Face>> faces = new SortedDictionary<double, SortedDictionary<double, Autodesk.Revit.DB.Face>>();

            foreach (GeometryObject geomObj in gElem)
            {
                Autodesk.Revit.DB.Solid solid = geomObj as Autodesk.Revit.DB.Solid;
                if (solid != null)
                {
                    foreach (Autodesk.Revit.DB.Face face in solid.Faces)
                    {
                        // A unit normal has a Z of magnitude 1 only when the face is horizontal,
                        // so sloped and vertical faces are skipped.
                        if (Math.Abs(face.ComputeNormal(new UV(0, 0)).Z) < 1) continue;

                        // Faces are grouped by the Z of their point at UV (0,0) within 1e-8, then
                        // keyed by area; a face with exactly the same area at that height is
                        // dropped.
                        if (!faces.Any(x => (Math.Abs(x.Key - face.Evaluate(new UV(0, 0)).Z) < 0.00000001)))
                        {
                            faces.Add(face.Evaluate(new UV(0, 0)).Z, new SortedDictionary<double, Autodesk.Revit.DB.Face>());
                        }
                        var faceTemp = faces.First(x => (Math.Abs(x.Key - face.Evaluate(new UV(0, 0)).Z) < 0.00000001));
                        if (!faceTemp.Value.ContainsKey(face.Area))
                        {
                            faceTemp = faces.First(x => (Math.Abs(x.Key - face.Evaluate(new UV(0, 0)).Z) < 0.00000001));
                            faceTemp.Value.Add(face.Area, face);
                        }
                    }
                }
            }

            if (!faces.Any())
            {
                return new List<List<Vector>>();
            }

            // The outer dictionary is sorted by height and the inner by area, so First and Last
            // pick the largest face at the lowest height.
            var minKey = faces.First();
            foreach (EdgeArray loop in minKey.Value.Last().Value.EdgeLoops)
            {
                List<Vector> newLoop = new List<Vector>();
                foreach (Edge edge in loop)
                {
                    foreach (XYZ point in edge.Tessellate())
                    {
                        newLoop.Add(new Vector(point));
                    }
                }

                result.Add(newLoop);
            }

            return result;
        }
    }
}
