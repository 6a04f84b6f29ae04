/*
 * Builds one lofted solid from the architectural shell of the active Revit document and reports
 * how long that took. Execute wraps the document in a CloudDocument and hands it to
 * CreateShadowsByArch. That method takes, for each wall, floor, ceiling and roof, the solid with
 * the largest surface area. It turns a chosen face of that solid into a closed curve loop and
 * passes every loop to loft creation. Cancellation returns Failed quietly, while any other
 * exception stops the shared progress bar and goes to the shared error handler. The other private
 * helpers build thin extrusions from walls and slabs, derive a sun direction from view settings,
 * and draw contours as model curves with a line style named after their colour.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.Exceptions;
using Autodesk.Revit.Creation;
using ZalroZa.DB;
using ZalroZa.Library;
using ZalroZa.Library.Errors;
using ZalroZa.Utils;
using ZalroZa.Interface.Commands;
using ZalroZa.Interface.Forms;
using Autodesk.Revit.DB.Visual;

namespace ZalroZa.Interface.Commands.Project
{
    using DB = Autodesk.Revit.DB;

    /// <summary>
    /// Manual mode means Revit does not open a transaction around Execute, so any model change must
    /// start its own Transaction, as CreateRevitCurvesByContours does.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class CreateShadow : IExternalCommand
    {
        /// <summary>
        /// Returns Succeeded only when CreateShadowsByArch finishes without throwing; message and
        /// elements are left untouched on every path.
        /// </summary>
        public Result Execute(ExternalCommandData revit, ref string message, ElementSet elements)
        {

            try
            {
                DB.Document doc = revit.Application.ActiveUIDocument.Document;
                CloudDocument cloudDoc = new CloudDocument(doc);
                this.CreateShadowsByArch(cloudDoc);
            }
            catch (Autodesk.Revit.Exceptions.OperationCanceledException)
            {
                // A Revit cancellation, such as Escape during a pick, ends the command as Failed
                // without reaching the error handler or stopping the progress bar.
                return Result.Failed;
            }
            catch (Exception ex)
            {
                // The shared ProgressBar instance is stopped before the exception goes to the
                // shared ErrorHandler; the command still reports Failed.
                ProgressBar.Instance.Stop();
                ErrorHandler.Instance.Handle(ex);
                return Result.Failed;
            }
            return Result.Succeeded;
        }

        private void CreateShadowsByArch(CloudDocument doc)
        {
            // Taken before any geometry is read, so the minutes reported at the end cover the
            // whole collection and loft.
            DateTime start = DateTime.Now;
            List<Solid> walls = new List<Solid>();
            foreach (CloudElement element in doc.GetElements(BuiltInCategory.OST_Walls, "", false))
            {
                try
                {
                    List<Solid> solids = GetSolidsFromElement(element.Element);
                    // Groups this wall's solids by surface area in ascending key order, so Last()
                    // below yields the group with the largest area. For example, areas 2.0, 15.5
                    // and 15.5 put both 15.5 solids into walls. Equal areas share a key, so ties
                    // are all kept.
                    SortedDictionary<double, List<Solid>> dict = new SortedDictionary<double, List<Solid>>();
                    foreach (Solid s in solids)
                    {
                        if (!dict.ContainsKey(s.SurfaceArea))
                        {
                            dict.Add(s.SurfaceArea, new List<Solid>());
                        }
                        dict[s.SurfaceArea].Add(s);
                    }
                    // With no solids the dictionary is empty and Last() throws
                    // InvalidOperationException, which the catch turns into skipping this wall.
                    walls.AddRange(dict.Last().Value);
                }
                catch
                {
                    // Any failure for this wall, including the throw from GetSolidsFromElement
                    // when it has no geometry, skips only this wall and keeps the rest.
                    continue;
                }
            }
            List<Solid> topElements = new List<Solid>();
            // Floors, ceilings and roofs are merged into one list and filtered by the same
            // largest-surface-area rule as walls, but they use top faces later instead of side
            // faces.
            List<CloudElement> aux = doc.GetElements(BuiltInCategory.OST_Floors, "", false);
            aux.AddRange(doc.GetElements(BuiltInCategory.OST_Ceilings, "", false));
            aux.AddRange(doc.GetElements(BuiltInCategory.OST_Roofs, "", false));
            foreach (CloudElement element in aux)
            {
                try
                {
                    List<Solid> solids = GetSolidsFromElement(element.Element);
                    SortedDictionary<double, List<Solid>> dict = new SortedDictionary<double, List<Solid>>();
                    foreach (Solid s in solids)
                    {
                        if (!dict.ContainsKey(s.SurfaceArea))
                        {
                            dict.Add(s.SurfaceArea, new List<Solid>());
                        }
                        dict[s.SurfaceArea].Add(s);
                    }
                    topElements.AddRange(dict.Last().Value);
                }
                catch
                {
                    continue;
                }
            }

            // Receives at most one closed loop per kept solid, walls first and then floors,
            // ceilings and roofs, and that order is the order the loft receives.
            List<DB.CurveLoop> curveLoops = new List<DB.CurveLoop>();
            foreach (Solid wall in walls)
            {
                try
                {
                    // Picks the largest side face of the wall solid; -1 is passed through as the
                    // elementId argument of GeometryUtils.GetSolidFaces.
                    Face workFace = GetFaceOfSolid(wall, GeometryUtils.FacesType.SIDE_FACES, -1);
                    CurveLoop curveLoop = new CurveLoop();
                    List<Curve> pending = new List<Curve>();
                    foreach (Edge wallEdge in wall.Edges)
                    {
                        try
                        {
                            // Edges that do not lie on the chosen face throw here and are skipped,
                            // so the loop collects only curves that can follow that face. The
                            // curves are then appended in chain order, whatever order the edges
                            // come in.
                            pending.Add(wallEdge.AsCurveFollowingFace(workFace));
                        }
                        catch
                        {
                            continue;
                        }
                    }
                    // Curves that never connect to the growing chain stay in pending and are
                    // dropped, so the loop may end open and be rejected by the check below.
                    AppendInChainOrder(curveLoop, pending);
                    // Only non-empty closed loops are added.
                    if (curveLoop != null && curveLoop.Count() > 0 && !curveLoop.IsOpen())
                    {
                        curveLoops.Add(curveLoop);
                    }
                }
                catch
                {
                    // A solid without a usable side face, or whose loop construction throws, is
                    // skipped, and the remaining walls are still processed.
                    continue;
                }

            }
            foreach (Solid element in topElements)
            {
                try
                {
                    // Uses the largest top face here, so slabs and roofs contribute their upper
                    // outline rather than a side outline.
                    Face workFace = GetFaceOfSolid(element, GeometryUtils.FacesType.TOP_FACES, -1);
                    CurveLoop curveLoop = new CurveLoop();
                    List<Curve> pending = new List<Curve>();
                    foreach (Edge element_edge in element.Edges)
                    {
                        try
                        {
                            pending.Add(element_edge.AsCurveFollowingFace(workFace));
                        }
                        catch
                        {
                            continue;
                        }
                    }
                    AppendInChainOrder(curveLoop, pending);
                    // Same acceptance rule as for walls: a loop is kept only if it has curves and
                    // is closed.
                    if (curveLoop != null && curveLoop.Count() > 0 && !curveLoop.IsOpen())
                    {
                        curveLoops.Add(curveLoop);
                    }
                }
                catch
                {
                    continue;
                }
            }
            // The first material and the first graphics style, in collector order, are used for
            // the loft's SolidOptions. If either list is empty, First() throws, and Execute passes
            // that exception to the error handler.
            List<Material> materials = new FilteredElementCollector(doc.RevitDocument).OfClass(typeof(Material)).WhereElementIsNotElementType().Cast<Material>().ToList();
            List<GraphicsStyle> gs = new FilteredElementCollector(doc.RevitDocument).OfClass(typeof(GraphicsStyle)).WhereElementIsNotElementType().Cast<GraphicsStyle>().ToList();
            // The loft is built from curveLoops in list order, so each loop forms a section that
            // follows the previous one.
            GeometryCreationUtilities.CreateLoftGeometry(curveLoops, new SolidOptions(materials.First().Id, gs.First().Id));
            // TotalMinutes is fractional, so a run of 90 seconds is reported as 1.5 m.
            double workingSpan = (DateTime.Now - start).TotalMinutes;
            MessageWindow.Info("Result", "Common solid created. Total time: " + workingSpan.ToString() + " m.", "");
        }

        /// <summary>
        /// Orders curves by trial appends: CurveLoop.Append throws when a curve does not continue
        /// from the loop's end, and such a curve stays pending for the next pass. The first curve
        /// always fits an empty loop. For a loop A→B→C→A given as [B, A, C], pass one appends B,
        /// rejects A and appends C, and pass two appends A. Passing stops when pending is empty or
        /// a full pass appends nothing, so there are at most as many passes as curves.
        /// </summary>
        private void AppendInChainOrder(CurveLoop curveLoop, List<Curve> pending)
        {
            bool appended = true;
            while (pending.Count > 0 && appended)
            {
                appended = false;
                // The loop runs over a copy because removing from pending while looping over
                // pending itself would throw InvalidOperationException.
                foreach (Curve c in pending.ToList())
                {
                    try
                    {
                        curveLoop.Append(c);
                        pending.Remove(c);
                        appended = true;
                    }
                    catch
                    {
                        continue;
                    }
                }
            }
        }

        /// <summary>
        /// Groups the faces returned by GeometryUtils.GetSolidFaces by area and returns the first
        /// face with the largest area, so a 12.0 face beats two 8.0 faces. When there are no faces,
        /// Last() throws, and the callers catch that by skipping the solid.
        /// </summary>
        private Face GetFaceOfSolid(Solid solid, GeometryUtils.FacesType facesType, int elementId)
        {
            SortedDictionary<double, List<Face>> faceDic = new SortedDictionary<double, List<Face>>();
            var topFaces = GeometryUtils.GetSolidFaces(solid, facesType, elementId);
            List<TCFace> allFaces = topFaces.GetAllFaces().ToList();
            foreach (TCFace face in allFaces)
            {
                if (!faceDic.ContainsKey(face.Area))
                {
                    faceDic.Add(face.Area, new List<Face>());
                }
                faceDic[face.Area].Add(face.RevitFace);
            }
            return faceDic.Last().Value.First();
        }

        /// <summary>
        /// Repeats PickObject until a HostObject is chosen, showing a message after an empty or
        /// non-host pick. The break is the only normal exit, so the result is never null.
        /// Cancelling the pick throws the Revit OperationCanceledException out of this method.
        /// </summary>
        private Element ElementSelection(DB.Document doc, UIDocument uiDoc)
        {
            Element workingElement = null;
            while (true)
            {
                Reference pickedObj = uiDoc.Selection.PickObject(
                    ObjectType.Element);
                Element element = doc.GetElement(pickedObj);
                if (element == null)
                {
                    MessageWindow.Info(
                        "Element selection",
                        "Element is not selected.",
                        "");
                }
                else
                {
                    if (element is HostObject)
                    {
                        workingElement = element;
                        break;
                    }
                    else
                    {
                        MessageWindow.Info(
                            "Element selection",
                            "Selected element in not a host object.",
                            "");
                    }
                }
            }
            return workingElement;
        }
        /// <summary>
        /// Reads geometry with default Options and throws, quoting the element id, when there is
        /// none. Top-level solids are kept. Any other top-level object is treated as a
        /// GeometryInstance and searched one level deep for solids. If an object is neither, the
        /// cast gives null and the loop throws, which the callers in CreateShadowsByArch treat as a
        /// skipped element.
        /// </summary>
        private List<Solid> GetSolidsFromElement(Element element)
        {
            List<Solid> solids = new List<Solid>();
            GeometryElement geomElement = element.get_Geometry(new Options());

            if (geomElement == null)
            {
                throw new Exception(string.Format("Элемент ID = {0} не содержит геометрию в его представлении.", element.Id.IntegerValue));
            }
            foreach (GeometryObject geomObj in geomElement)
            {
                if (geomObj is Solid)
                {
                    Solid s = geomObj as Solid;
                    if (s != null)
                    {
                        solids.Add(s);
                    }

                }
                else
                {
                    foreach (GeometryObject instObj in (geomObj as GeometryInstance).GetInstanceGeometry())
                    {
                        Solid s = instObj as Solid;
                        if (s != null)
                        {
                            solids.Add(s);
                        }
                    }
                }
            }

            return solids;
        }

        /// <summary>
        /// Dispatches by element type; for anything that is not a wall, floor, ceiling or roof, the
        /// result stays null.
        /// </summary>
        private Solid CreateSolidFromElement(Element element, CloudDocument doc)
        {
            Solid solid = null;
            if (element is Wall)
            {
                solid = CreateSolidFromWall(element, doc);
            }
            else if (element is CeilingAndFloor || element is RoofBase)
            {
                solid = CreateSolidFromSlab(element, doc);
            }

            return solid;
        }
        /// <summary>
        /// Builds a thin vertical slab over the wall's location line that reaches up to the wall's
        /// top elevation. The top comes either from the top-constraint level plus top offset, or
        /// from the base plus unconnected height. For example, base level 0.0, base offset 1.0 and
        /// unconnected height 10.0 give a base of 1.0 and a top of 11.0.
        /// </summary>
        private Solid CreateSolidFromWall(Element element, CloudDocument doc)
        {
            DB.Level baseLevel = doc.GetElement(element.LevelId.IntegerValue).Element as DB.Level;
            if (baseLevel == null)
            {
                throw new Exception("Не удалось определить базовый уровень для стены ID = " + element.Id.IntegerValue.ToString());
            }
            double baseZ = baseLevel.Elevation;
            Parameter offset = element.get_Parameter(BuiltInParameter.WALL_BASE_OFFSET);

            if (offset != null)
            {
                baseZ += offset.AsDouble();
            }
            double topZ = double.NegativeInfinity;
            Parameter topElevation = element.get_Parameter(BuiltInParameter.WALL_HEIGHT_TYPE);
            if (topElevation != null && topElevation.AsElementId() != DB.ElementId.InvalidElementId)
            {
                DB.ElementId topLevelId = topElevation.AsElementId();
                topZ = (doc.GetElement(topLevelId.IntegerValue).Element as DB.Level).Elevation;
                Parameter topOffset = element.get_Parameter(BuiltInParameter.WALL_TOP_OFFSET);
                if (topOffset != null)
                {
                    topZ += topOffset.AsDouble();
                }
            }
            else
            {
                BuiltInParameter topParam = BuiltInParameter.WALL_USER_HEIGHT_PARAM;
                topElevation = element.get_Parameter(topParam);
                if (topElevation != null)
                {
                    // On this branch topZ is still negative infinity, so CompareTo returns a
                    // negative value below 1e-08 and the top becomes the base plus the unconnected
                    // height.
                    if (topZ.CompareTo(double.NegativeInfinity) < 1e-08)
                    {
                        topZ = baseZ + topElevation.AsDouble();

                    }
                    else if (Math.Abs(topZ - baseZ) < 1e-08)
                    {
                        topZ = topZ + topElevation.AsDouble();
                    }

                }
                else
                {
                    throw new Exception("Не удалось определить верхнее ограничение для стены ID = " + element.Id.IntegerValue.ToString());
                }
            }
            // The location curve must be a straight Line; any other curve makes the cast yield
            // null, and the next line throws.
            Line baseLine = (((element.Location as LocationCurve).Curve as Line));
            DB.XYZ start = baseLine.GetEndPoint(0), end = baseLine.GetEndPoint(1);

            // The rectangle's lower edge is the location line at its own elevation and its upper
            // edge is the same line raised to topZ; baseZ does not move these points.
            DB.XYZ v1 = new XYZ(end.X, end.Y, topZ);
            DB.XYZ v2 = new XYZ(start.X, start.Y, topZ);
            List<DB.XYZ> vectors = new List<DB.XYZ>();
            vectors.Add(start);
            vectors.Add(end);
            vectors.Add(v1);
            vectors.Add(v2);
            CurveArray curveArr = doc.RevitDocument.Application.Create.NewCurveArray();
            DB.XYZ lastvec = start;
            // Near-equal consecutive points are skipped, so no zero-length Line.CreateBound call
            // is made. Four distinct points give three lines here plus the closing line below.
            foreach (DB.XYZ vec in vectors)
            {
                if (!vec.IsAlmostEqualTo(lastvec))
                {
                    Line l = Line.CreateBound(lastvec, vec);
                    curveArr.Append(l);
                    lastvec = vec;
                }
            }
            if (!lastvec.IsAlmostEqualTo(start))
            {
                curveArr.Append(Line.CreateBound(lastvec, start));
            }

            CurveLoop curveLoop = new CurveLoop();
            foreach (DB.Curve c in curveArr)
            {
                curveLoop.Append(c);
            }

            List<DB.CurveLoop> curveLoopList = new List<DB.CurveLoop>();
            curveLoopList.Add(curveLoop);
            // The extrusion runs horizontally, perpendicular to the wall line, by 0.01 in Revit
            // internal feet. A wall along (1,0,0) crossed with (0,0,1) gives the direction
            // (0,-1,0).
            DB.XYZ normal = baseLine.Direction.Normalize().CrossProduct(XYZ.BasisZ).Normalize();
            return GeometryCreationUtilities.CreateExtrusionGeometry(curveLoopList, normal, 0.01);
        }
        /// <summary>
        /// Builds a 0.01-thick horizontal extrusion of the element's outermost top-face contour.
        /// Thickness is the sum of compound layer widths and stays 0 if the type has no readable
        /// structure. For a floor with level 10, thickness 1 and offset 0, topZ is 9 and the
        /// contour sits at 10. For a ceiling with level 10, offset 8 and thickness 0.5, topZ is 18
        /// and the contour sits at 18.5.
        /// </summary>
        private Solid CreateSolidFromSlab(Element element, CloudDocument doc)
        {
            HostObjAttributes typeOfElement = doc.GetElement(element.GetTypeId().IntegerValue).Element as HostObjAttributes;
            double DepthOfElement = 0;
            try
            {
                foreach (CompoundStructureLayer layer in typeOfElement.GetCompoundStructure().GetLayers())
                {
                    DepthOfElement += layer.Width;
                }
            }
            catch { }

            double baseZ = 0;
            double topZ = 0;
            // Uses LevelId when the element has one and otherwise reads the host base level
            // parameter.
            DB.ElementId levelId = element.LevelId != DB.ElementId.InvalidElementId ? element.LevelId : element.get_Parameter(BuiltInParameter.HOST_BASE_LEVEL_PARAM).AsElementId();
            topZ = (doc.GetElement(levelId.IntegerValue).Element as DB.Level).Elevation;
            Parameter offset = null;
            if (element is Autodesk.Revit.DB.Ceiling)
            {
                offset = element.get_Parameter(BuiltInParameter.CEILING_HEIGHTABOVELEVEL_PARAM);
            }
            else if (element is Autodesk.Revit.DB.Floor)
            {
                // Only floors are lowered by their thickness before the offset, so a floor contour
                // ends at level plus offset, while ceilings and roofs end one thickness above
                // that.
                topZ = topZ - DepthOfElement;
                offset = element.get_Parameter(BuiltInParameter.FLOOR_HEIGHTABOVELEVEL_PARAM);
            }
            else if (element is Autodesk.Revit.DB.RoofBase)
            {
                // Roofs use the roof level offset when that parameter exists and fall back to the
                // fascia height offset.
                offset = element.get_Parameter(BuiltInParameter.ROOF_LEVEL_OFFSET_PARAM) != null ? element.get_Parameter(BuiltInParameter.ROOF_LEVEL_OFFSET_PARAM) : element.get_Parameter(BuiltInParameter.FASCIA_HEIGHT_OFFSET_PARAM);
            }
            // offset stays null for a type that none of the branches matches, and AsDouble then
            // throws.
            topZ = topZ + offset.AsDouble();
            baseZ += topZ + DepthOfElement;
            // The contour's elevation argument is baseZ, so the extrusion starts there and grows
            // upward along +Z.
            List<Vector> contour = new FlatPolygon(new CloudElement(element), GeometryUtils.FacesType.TOP_FACES).GetOutermostVectorContour(baseZ);
            CurveArray curveArr = doc.RevitDocument.Application.Create.NewCurveArray();
            Vector lastvec = contour.First();
            foreach (Vector vec in contour)
            {
                if (!vec.IsAlmostEqualTo(lastvec))
                {
                    Line l = Line.CreateBound(lastvec.ToRevitXYZ(), vec.ToRevitXYZ());
                    curveArr.Append(l);
                    lastvec = vec;
                }
            }
            if (!lastvec.IsAlmostEqualTo(contour.First()))
            {
                curveArr.Append(Line.CreateBound(lastvec.ToRevitXYZ(), contour.First().ToRevitXYZ()));
            }

            CurveLoop curveLoop = new CurveLoop();
            foreach (DB.Curve c in curveArr)
            {
                curveLoop.Append(c);
            }

            List<DB.CurveLoop> curveLoopList = new List<DB.CurveLoop>();
            curveLoopList.Add(curveLoop);
            DB.XYZ normal = new XYZ(0, 0, 1);
            return GeometryCreationUtilities.CreateExtrusionGeometry(curveLoopList, normal, 0.01);
        }

        /// <summary>
        /// Includes non-visible objects and returns null when the element has no geometry.
        /// Otherwise it returns the first solid of largest surface area, taken from top-level
        /// solids and one level of instance geometry. Unlike GetSolidsFromElement, it ignores other
        /// object kinds, but an element with no solids still makes Last() throw.
        /// </summary>
        private Solid GetElementSolid(Element element, DB.Document doc)
        {
            Options geomOptions = new Options() { IncludeNonVisibleObjects = true };
            GeometryElement geomElement = element.get_Geometry(geomOptions);
            if (geomElement == null)
            {
                return null;
            }
            SortedDictionary<double, List<Solid>> solids = new SortedDictionary<double, List<Solid>>();
            foreach (GeometryObject geomObj in geomElement)
            {
                if (geomObj is Solid)
                {
                    Solid s = geomObj as Solid;
                    if (s != null)
                    {
                        if (!solids.ContainsKey(s.SurfaceArea))
                        {
                            solids.Add(s.SurfaceArea, new List<Solid>());
                        }
                        solids[s.SurfaceArea].Add(s);
                    }

                }
                else if (geomObj is GeometryInstance)
                {
                    foreach (GeometryObject instObj in (geomObj as GeometryInstance).GetInstanceGeometry())
                    {
                        Solid s = instObj as Solid;
                        if (s != null)
                        {
                            if (!solids.ContainsKey(s.SurfaceArea))
                            {
                                solids.Add(s.SurfaceArea, new List<Solid>());
                            }
                            solids[s.SurfaceArea].Add(s);
                        }
                    }
                }
            }
            return solids.Last().Value.First();
        }

        /// <summary>
        /// Starts from +Y and tilts it up about X by the active frame's altitude, which gives (0,
        /// cos a, sin a). It then turns that about Z by 2π minus the sum of azimuth and project
        /// position angle. With altitude 0, azimuth π/2 and angle 0, the turn is 3π/2, and (0,1,0)
        /// becomes (1,0,0).
        /// </summary>
        private DB.XYZ GetSunDirection(DB.View view)
        {
            SunAndShadowSettings settings = view.SunAndShadowSettings;
            XYZ baseDirection = XYZ.BasisY;
            double frameAltitude = settings.GetFrameAltitude(settings.ActiveFrame);
            XYZ temp = Transform.CreateRotation(XYZ.BasisX, frameAltitude).OfVector(baseDirection);
            double frameAzimuth = settings.GetFrameAzimuth(settings.ActiveFrame);
            double el_angle = view.Document.ActiveProjectLocation.GetProjectPosition(XYZ.Zero).Angle;
            double epsilon = 2 * Math.PI - (frameAzimuth + el_angle);
            return DB.Transform.CreateRotation(DB.XYZ.BasisZ, epsilon).OfVector(temp);
        }

        /// <summary>
        /// Each edge adds both of its endpoints, so shared vertices appear twice in a row;
        /// consumers that skip near-equal consecutive points collapse those. All edge loops of the
        /// face, inner ones included, are concatenated into one list.
        /// </summary>
        private List<Vector> GetVectorContourFromFace(DB.Face face)
        {
            List<Vector> result = new List<Vector>();
            foreach (EdgeArray ea in face.EdgeLoops)
            {
                foreach (Edge edge in ea)
                {
                    Curve c = edge.AsCurveFollowingFace(face);
                    result.Add(new Vector(c.GetEndPoint(0)));
                    result.Add(new Vector(c.GetEndPoint(1)));
                }
            }
            return result;
        }
        /// <summary>
        /// Each point is moved by the transform, and the result is wrapped as the only contour in
        /// the outer list.
        /// </summary>
        private List<List<Vector>> GetTransformedContour(List<Vector> contour, Transform transform)
        {
            List<Vector> result = new List<Vector>();
            foreach (Vector v in contour)
            {
                result.Add(new Vector(transform.OfPoint(v.ToRevitXYZ())));
            }
            return new List<List<Vector>>() { result };
        }
        /// <summary>
        /// Only the first contour is drawn, as a closed chain of lines without near-duplicate
        /// points; the loop's plane becomes the sketch plane, so the contour must be planar.
        /// Creation happens in its own transaction, and any failure rolls it back. The line style
        /// name joins the decimal colour components, so (255,0,0) gives "25500".
        /// </summary>
        private ModelCurveArray CreateRevitCurvesByContours(List<List<Vector>> contours, DB.Document doc, Autodesk.Revit.DB.Color color)
        {
            ModelCurveArray result = null;
            CurveArray contur = doc.Application.Create.NewCurveArray();
            Vector lastvec = contours.First().First();
            foreach (Vector vec in contours.First())
            {
                if (!vec.IsAlmostEqualTo(lastvec))
                {
                    DB.Line l = DB.Line.CreateBound(lastvec.ToRevitXYZ(), vec.ToRevitXYZ());
                    contur.Append(l);
                    lastvec = vec;
                }
            }
            if (!lastvec.IsAlmostEqualTo(contours.First().First()))
            {
                contur.Append(DB.Line.CreateBound(lastvec.ToRevitXYZ(), contours.First().First().ToRevitXYZ()));
            }

            DB.CurveLoop curveLoop = new DB.CurveLoop();
            foreach (DB.Curve c in contur)
            {
                curveLoop.Append(c);
            }
            ItemFactoryBase ibf = doc.Create;

            using (Transaction transaction = new Transaction(doc, "Create plane and curves"))
            {
                try
                {
                    transaction.Start();
                    SketchPlane sketchPlane = SketchPlane.Create(doc, curveLoop.GetPlane());
                    doc.Regenerate();
                    Category catStyleLines = CreateLineStyle(doc, color.Red.ToString() + color.Green.ToString() + color.Blue.ToString(), color);
                    result = ibf.NewModelCurveArray(contur, sketchPlane);
                    foreach (ModelCurve curve in result)
                    {
                        // When CreateLineStyle returns null, the curves keep their default line
                        // style.
                        if (catStyleLines != null)
                        {
                            GraphicsStyle pathLinesStyle = catStyleLines.GetGraphicsStyle(GraphicsStyleType.Projection);
                            curve.LineStyle = pathLinesStyle;
                        }
                    }

                    transaction.Commit();
                }
                catch
                {
                    transaction.RollBack();
                }
            }
            return result;
        }
        /// <summary>
        /// Returns an existing category with this name if there is one. Otherwise it creates a
        /// subcategory under Lines with projection line weight 8 and the given colour. The
        /// SubTransaction needs an open transaction, which CreateRevitCurvesByContours provides,
        /// and a failure rolls back only the subtransaction.
        /// </summary>
        private Category CreateLineStyle(DB.Document doc, string name, Color color)
        {
            Autodesk.Revit.DB.Categories lineCategory = doc.Settings.Categories;
            if (lineCategory.Contains(name))
            {
                return lineCategory.get_Item(name);
            }
            Category subCategory = null;
            Category superCategory = lineCategory.get_Item(BuiltInCategory.OST_Lines);
            using (SubTransaction subTransaction = new SubTransaction(doc))
            {
                try
                {
                    subTransaction.Start();
                    subCategory = lineCategory.NewSubcategory(superCategory, name);
                    doc.Regenerate();
                    subCategory.SetLineWeight(8, GraphicsStyleType.Projection);
                    subCategory.LineColor = color;
                    subTransaction.Commit();
                }
                catch
                {
                    subTransaction.RollBack();
                }
            }
            return subCategory;
        }
    }
}
