/*
 * Reads the geometry of Revit elements and turns it into TCFace objects, sorted into the top,
 * bottom and side lists of a FacesContainer. It also computes face centroids, element locations,
 * the nearest level, point clouds, bounding boxes, JSON boxes and material colours. The main path
 * runs from GetElementFaces through GetFaces or the curtain branch into
 * GetFacesFromGeometryElement. That method gathers solids and mesh triangles, may replace them
 * with one merged extrusion, and sorts every resulting face by its normal. The merge groups planar
 * faces or triangles by orientation, splits them into coplanar buckets, and unions each bucket on
 * an integer millimetre grid with Clipper. It then picks a pair of opposite surfaces and extrudes
 * one profile to the plane of the other, projecting there and back through the same per-group
 * axes.
 */
using ClipperLib;
using Autodesk.Revit.DB;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ZalroZa.DB;
using ZalroZa.Exceptions;
using ZalroZa.Library;
using ZalroZa.Settings;

namespace ZalroZa.Utils
{
    /// <summary>
    /// Holds only static and extension methods with no static fields, so every list, group and
    /// bucket it builds exists for the length of one call.
    /// </summary>
    static class GeometryUtils
    {
        /// <summary>
        /// Вычисление геометрических параметров элемента относительно глобальной системы координат
        /// </summary>
        /// <param name="element">элемент Revit</param>
        /// <returns>нулевой вектор</returns>
        public static XYZ GetElementOrientation(Element element)
        {
            return XYZ.Zero;
        }


        /// <summary>
        /// Вычисляет центроид(центр масс) поверхности
        /// </summary>
        /// <param name="face">поверхность</param>
        /// <returns></returns>
        public static XYZ ComputeSurfaceCentroid(this Face face)
        {
            // Triangulate with no argument uses Revit's default level of detail; the returned
            // triangles are the basis for the area-weighted average below.
            Mesh triangulation = face.Triangulate();

            if (triangulation == null || triangulation.NumTriangles == 0)
            {
                // резервный вариант — точка в середине параметрической области
                BoundingBoxUV bb = face.GetBoundingBox();
                // The midpoint of the UV bounding box is evaluated on the underlying surface, so
                // the fallback point lies on that surface but can fall outside a face whose
                // trimmed boundary is irregular or has holes.
                return face.Evaluate(new UV((bb.Min.U + bb.Max.U) / 2, (bb.Min.V + bb.Max.V) / 2));
            }

            double totalArea = 0.0;
            XYZ weightedSum = XYZ.Zero;

            // Each triangle contributes its centroid weighted by its area. Example: a 2 × 2 square
            // split into (0,0,0),(2,0,0),(0,2,0) and (2,0,0),(2,2,0),(0,2,0) gives two areas of 2
            // with centroids (2/3,2/3,0) and (4/3,4/3,0), and the weighted result (1,1,0) is the
            // square's centre.
            for (int i = 0, n = triangulation.NumTriangles; i < n; i++)
            {
                MeshTriangle tri = triangulation.get_Triangle(i);
                XYZ p0 = tri.get_Vertex(0);
                XYZ p1 = tri.get_Vertex(1);
                XYZ p2 = tri.get_Vertex(2);

                XYZ v1 = p1 - p0;
                XYZ v2 = p2 - p0;
                // Half the cross-product length is the triangle area; triangles with collinear
                // vertices give zero and are skipped below, so they cannot pull the average toward
                // their vertices.
                double triArea = 0.5 * v1.CrossProduct(v2).GetLength();

                if (triArea <= 0.0)
                    continue;

                XYZ centroid = (p0 + p1 + p2) / 3.0;
                weightedSum += centroid * triArea;
                totalArea += triArea;
            }

            // When the triangles together have almost no area, the method returns the origin
            // instead of dividing by that area, so XYZ.Zero here means no centroid could be
            // computed, not a point on the face.
            if (totalArea <= 1e-12)
            {
                return XYZ.Zero;
            }

            return weightedSum / totalArea;
        }

        /// <summary>
        /// Получение геометрии рав
        /// </summary>
        /// <param name="element"></param>
        /// <param name="geometryOptions"></param>
        /// <param name="computeReferences"></param>
        /// <param name="includeNotVisible"></param>
        /// <param name="viewDetailLevel"></param>
        /// <returns></returns>
        public static GeometryElement GetGeometryElement(Element element,
            Options geometryOptions = null,
            bool computeReferences = true,
            bool includeNotVisible = true,
            ViewDetailLevel viewDetailLevel = ViewDetailLevel.Fine)
        {
            // Options passed in by the caller are used exactly as given, so computeReferences,
            // includeNotVisible and viewDetailLevel take effect only when geometryOptions is null.
            GeometryElement gE = null;
            // Any exception raised while creating the options or reading the geometry, including
            // one caused by a null element, is swallowed and turned into a null result, so callers
            // must check for null.
            try
            {
                if (geometryOptions == null)
                {
                    geometryOptions = element.Document.Application.Create.NewGeometryOptions();
                    geometryOptions.ComputeReferences = computeReferences;
                    geometryOptions.DetailLevel = viewDetailLevel;
                    geometryOptions.IncludeNonVisibleObjects = includeNotVisible;
                }
                gE = element.get_Geometry(geometryOptions);
            }
            catch { gE = null; }

            return gE;
        }

        /// <summary>
        /// Получает координтаы элемента
        /// </summary>
        /// <param name="e"></param>
        /// <param name="p"></param>
        /// <returns></returns>
        public static bool GetElementLocation(Element e, out XYZ p)
        {
            // p starts as the origin, so when the method returns false, p holds XYZ.Zero and must
            // not be read as a real location.
            p = XYZ.Zero;
            var result = false;

            Location curveOrPoint = e.Location;

            // A location that is neither a point nor a curve leaves the result false.
            if (!(e.Location is null))
            {
                // Point-based elements return their insertion point unchanged.
                if (!(curveOrPoint as LocationPoint is null))
                {
                    p = (curveOrPoint as LocationPoint).Point;
                    result = true;
                }
                else if (curveOrPoint is LocationCurve)
                {
                    // Curve-based elements return the start of their location curve (end index 0),
                    // not its midpoint; a wall drawn from (0,0,0) to (10,0,0) yields (0,0,0).
                    p = (curveOrPoint as LocationCurve).Curve.GetEndPoint(0);
                    result = true;
                }
            }
            return result;
        }

        /// <summary>
        /// Returns the level whose elevation is nearest to height, or null when the document
        /// contains no levels; height must be given in the same units as Level.Elevation.
        /// </summary>
        public static Level GetLinkedLevelAtHeight(Document document, double height)
        {
            Level result = null;
            // Only level instances are collected, and the foreach below casts each one to Level,
            // which relies on this category filter returning only Level objects.
            List<Element> levels = new FilteredElementCollector(document).WherePasses(new ElementCategoryFilter(BuiltInCategory.OST_Levels)).WhereElementIsNotElementType().ToList();
            var delty = Double.PositiveInfinity;

            foreach (Level level in levels)
            {
                // The 1e-8 slack lets an equal distance replace the current best, so ties go to
                // the level visited last. With levels at 0 and 3 and a height of 1.5, both
                // distances are 1.5 and the second level in collector order is returned.
                if (Math.Abs(level.Elevation - height) < delty + 1e-8)
                {
                    delty = Math.Abs(level.Elevation - height);
                    result = level;
                }
            }
            return result;
        }

        /// <summary>
        /// Получение всех выпуклых многоугольников
        /// </summary>
        /// <param name="element">элемент Revit</param>
        /// <param name="facesType">тип возвращаемых поверхностей</param>
        /// <param name="collectVoids">используется только для Solid и Mesh (полные)</param>
        /// <param name="includeNonVisibleElements"></param>
        /// <param name="layerType"></param>
        /// <param name="triangulateNonPlanarSurfaces">Брать ли триангуляцию для криволийнейных поверхностей?</param>
        /// <returns>Все выпуклые многоугольники</returns>
        public static FacesContainer GetElementFaces(this Element element,
            FacesType facesType,
            bool collectVoids = true,
            bool includeNonVisibleElements = false,
            ShellLayerType layerType = ShellLayerType.Exterior,
            bool triangulateNonPlanarSurfaces = true,
            bool mergeSolids = false)
        {
            // Curtain walls and curtain systems take their faces from their panels and mullions
            // rather than their own geometry; that branch always includes non-visible objects and
            // never merges solids, whatever the caller passed.
            if ((element is Wall && (element as Wall).WallType.Kind == WallKind.Curtain) || element is CurtainSystem)
                return GetCurtainWallFaces(element,
                    facesType,
                    collectVoids,
                    true,
                    triangulateNonPlanarSurfaces);

            // Every other element is read directly; mergeSolids is forwarded, so the caller
            // decides whether several solids or mesh triangles may be collapsed into one
            // extrusion.
            return GetFaces(element,
                facesType,
                collectVoids,
                includeNonVisibleElements,
                triangulateNonPlanarSurfaces,
                mergeSolids);
        }

        /// <summary>
        /// Получение всех выпуклых многоугольников
        /// </summary>
        /// <param name="element">элемент Revit</param>
        /// <param name="facesType">тип возвращаемых поверхностей</param>
        /// <param name="collectVoids">используется только для Solid и Mesh (полные)</param>
        /// <param name="includeNonVisibleElements"></param>
        /// <param name="triangulateNonPlanarSurfaces">Брать ли триангуляцию для криволийнейных поверхностей?</param>
        /// <returns>Все выпуклые многоугольники</returns>
        private static FacesContainer GetFaces(Element element,
            FacesType facesType,
            bool collectVoids,
            bool includeNonVisibleElements,
            bool triangulateNonPlanarSurfaces,
            bool mergeSolids)
        {
            // The detail level is fixed at Fine, and ComputeReferences stays at its default, so
            // the returned faces come with whatever references Revit attaches by default.
            Options options = new Options
            {
                DetailLevel = ViewDetailLevel.Fine,
                IncludeNonVisibleObjects = includeNonVisibleElements
            };

            // The category is captured for AddSolidFaces, which applies a smaller face limit to
            // one category id.
            Category category = element.Category;

            GeometryElement geometryElement = element.get_Geometry(options);
            // A null geometry raises a plain Exception carrying the element id, so one element
            // without geometry aborts the whole caller unless it catches.
            if (geometryElement == null) throw new Exception($"Элемент ID = {element.Id.IntegerValue} не " +
                    $"содержит сведений о его геометрии.");

            var elementId = element.Id.IntegerValue;

            return GetFacesFromGeometryElement(facesType, collectVoids, geometryElement, elementId, category, triangulateNonPlanarSurfaces, mergeSolids);
        }

        private static FacesContainer GetFacesFromGeometryElement(FacesType facesType, bool collectVoids, GeometryElement geometryElement, int elementId, Category category, bool triangulateNonPlanarSurfaces, bool mergeSolids)
        {
            // elementFaces is the final list that gets sorted by normal at the end; geometrySolids
            // and meshTriangles hold raw input until the optional merge step decides how it
            // becomes faces.
            var elementFaces = new List<TCFace>();
            var geometrySolids = new List<Solid>();

            var meshTriangles = new List<TCTriangle>();

            // Only top-level solids and meshes and one level of instance geometry are read;
            // curves, points and instances nested inside instances add nothing.
            foreach (GeometryObject geometryObject in geometryElement)
            {
                if (geometryObject is Solid solid)
                {
                    geometrySolids.Add(solid);
                    continue;
                }

                if (geometryObject is GeometryInstance geometryInstance)
                {
                    // GetInstanceGeometry returns the instance's objects already placed in model
                    // coordinates, so they can be pooled with top-level solids without a further
                    // transform.
                    GeometryElement instanceGeometryElement = geometryInstance.GetInstanceGeometry();

                    foreach (GeometryObject instanceGeometryObject in instanceGeometryElement)
                    {
                        if (instanceGeometryObject is Solid instanceSolid)
                        {
                            geometrySolids.Add(instanceSolid);
                            continue;
                        }

                        if (instanceGeometryObject is Mesh instanceMesh)
                            AddMeshTriangles(instanceMesh);
                    }

                    continue;
                }

                if (geometryObject is Mesh mesh)
                {
                    AddMeshTriangles(mesh);
                }

                // Local function declared inside the loop body; it writes to meshTriangles of the
                // enclosing method, so meshes found at top level and inside instances all feed the
                // same list.
                void AddMeshTriangles(Mesh currentMesh)
                {
                    // Null meshes and meshes without triangles add nothing.
                    if (currentMesh == null || currentMesh.NumTriangles == 0)
                        return;

                    // Every triangle is first copied into a TriData value, so the parallel pass
                    // below works on plain vertex data instead of the Mesh object.
                    var triangles = new List<TriData>();
                    // The mesh has a single material id, which is attached to each of its
                    // triangles.
                    ElementId mId = currentMesh.MaterialElementId;

                    for (int i = 0; i < currentMesh.NumTriangles; i++)
                    {
                        MeshTriangle mt = currentMesh.get_Triangle(i);
                        triangles.Add(new TriData(mt.get_Vertex(0),
                            mt.get_Vertex(1),
                            mt.get_Vertex(2),
                            mId));
                    }

                    var po = new ParallelOptions
                    {
                        MaxDegreeOfParallelism = Environment.ProcessorCount
                    };

                    object gate = new object();

                    // Each worker fills its own list and merges it once under the lock, so the
                    // shared list is written by one thread at a time; the order of triangles in
                    // meshTriangles depends on scheduling and can vary between runs.
                    Parallel.ForEach(triangles,
                        po,
                        () => new List<TCTriangle>(256),                          // новый локальный список на поток
                        (td, state, localList) =>
                        {
                            var tri = new TCTriangle(td.A, td.B, td.C, td.MaterialId);

                            // Triangles whose computed normal has zero length are dropped, so only
                            // triangles with a usable orientation reach the merge or the face
                            // list.
                            if (!tri.Normal.IsZeroLength())
                                localList.Add(tri);

                            return localList;                                       // вернуть обновлённый локальный список
                        },
                        localList =>
                        {
                            lock (gate)
                                meshTriangles.AddRange(localList);
                        });
                }
            }

            if (geometrySolids.Count > 0)
            {
                // Merging is tried only when the caller asked for it and at least two solids
                // exist; a null result means every original solid is kept and read face by face.
                Solid mergedExtrusionSolid = mergeSolids && geometrySolids.Count > 1
                    ? TryCreateMergedExtrusionSolid(geometrySolids)
                    : null;

                if (mergedExtrusionSolid != null)
                {
                    // On success the single extrusion stands in for all collected solids, so the
                    // output faces are those of one prism built from the chosen pair of opposite
                    // surfaces.
                    AddSolidFaces(mergedExtrusionSolid, triangulateNonPlanarSurfaces);
                }
                else
                {
                    foreach (Solid solid in geometrySolids)
                    {
                        AddSolidFaces(solid, triangulateNonPlanarSurfaces);
                    }
                }
            }

            if (meshTriangles.Count > 0)
            {
                // Mesh triangles follow the same rule: with merging on and at least two triangles,
                // one extrusion may replace them all; otherwise each triangle becomes its own
                // face.
                Solid mergedMeshSolid = mergeSolids && meshTriangles.Count > 1
                    ? TryCreateMergedExtrusionSolid(meshTriangles)
                    : null;

                if (mergedMeshSolid != null)
                {
                    AddSolidFaces(mergedMeshSolid, triangulateNonPlanarSurfaces);
                }
                else
                {
                    AddMeshTriangleFaces(meshTriangles);
                }
            }

            var verticalFaces = new List<TCFace>();
            var horizontalTopFaces = new List<TCFace>();
            var horizontalBottomFaces = new List<TCFace>();

            // Faces are sorted by their normal alone, with no look at position or area.
            foreach (TCFace face in elementFaces)
            {
                XYZ faceNormal = face.Normal;

                // A face is a side face when the angle between its normal and Z lies within
                // Constants.REVIT_EPS of 1.571 radians. Every other face goes to top or bottom by
                // the sign of its normal's Z, so sloped faces land there too: (0.7,0,0.7) goes to
                // top, (0.7,0,-0.7) to bottom.
                if (Math.Abs(Math.Acos(faceNormal.DotProduct(XYZ.BasisZ)) - 1.571) <= Constants.REVIT_EPS)
                {
                    verticalFaces.Add(face);
                }
                else if (faceNormal.Z < 0 + 1e-8)
                {
                    // The test is Z below 1e-8, so a non-side face whose normal has Z exactly zero
                    // also counts as bottom.
                    horizontalBottomFaces.Add(face);
                }
                else
                {
                    horizontalTopFaces.Add(face);
                }
            }

            var result = new FacesContainer();

            // Only the lists that facesType asks for are filled and the others stay empty; a value
            // outside the four cases leaves the whole container empty.
            switch (facesType)
            {
                case FacesType.TOP_FACES:
                    {
                        foreach (TCFace tFace in horizontalTopFaces)
                        {
                            result.TopFaces.Add(tFace);
                        }
                        break;
                    }

                case FacesType.BOTTOM_FACES:
                    {
                        foreach (TCFace tFace in horizontalBottomFaces)
                        {
                            result.BottomFaces.Add(tFace);
                        }
                        break;
                    }

                case FacesType.SIDE_FACES:
                    {
                        foreach (TCFace tFace in verticalFaces)
                        {
                            result.SideFaces.Add(tFace);
                        }
                        break;
                    }

                case FacesType.ALL_FACES:
                    {
                        foreach (TCFace tFace in horizontalTopFaces)
                        {
                            result.TopFaces.Add(tFace);
                        }

                        foreach (TCFace tFace in horizontalBottomFaces)
                        {
                            result.BottomFaces.Add(tFace);
                        }

                        foreach (TCFace tFace in verticalFaces)
                        {
                            result.SideFaces.Add(tFace);
                        }
                        break;
                    }
            }

            return result;

            // Captures collectVoids, category, elementId and elementFaces from the enclosing
            // method; its parameter shadows the outer triangulateNonPlanarSurfaces and receives
            // the same value at both call sites.
            void AddSolidFaces(Solid solid, bool triangulateNonPlanarSurfaces)
            {
                if (solid == null)
                    return;

                FaceArray solidFaces = solid.Faces;

                // With collectVoids off, a solid whose volume is zero or negative within 1e-8 is
                // skipped entirely, so none of its faces are produced.
                if (!collectVoids && Comparers.IsLessOrEqual(solid.Volume, 0d, 1e-8))
                    return;

                // A solid with more than 5000 faces is skipped for every category.
                if (solidFaces.Size > 5000 || (category.Id.IntegerValue == -2000151 && solidFaces.Size > 100))
                    // generic models with more than 100 faces are skipped
                    return;

                var facesToTriangulate = new List<TriData>();

                foreach (Face f in solidFaces)
                {

                    // Planar faces, and every face when triangulation is off, become one TCFace
                    // each that keeps its source face and solid.
                    if (f is PlanarFace || !triangulateNonPlanarSurfaces)
                    {
                        var face = new TCFace(f, solid, elementId);
                        if (!face.Normal.IsZeroLength())
                            elementFaces.Add(face);
                    }
                    else
                    {
                        // Triangulate(0d) requests the coarsest level of detail, so each curved
                        // face is approximated by as few triangles as Revit produces.
                        Mesh mesh = f.Triangulate(0d);

                        // If triangulation gives no mesh, the curved face is kept whole so it is
                        // not lost.
                        if (mesh == null)
                        {
                            var face = new TCFace(f, solid, elementId);
                            if (!face.Normal.IsZeroLength())
                                elementFaces.Add(face);

                            continue;
                        }

                        // The triangles inherit the material id of the face they came from.
                        ElementId materialId = f.MaterialElementId;

                        // Собираем TriData для каждого треугольника:
                        for (int j = 0; j < mesh.NumTriangles; j++)
                        {
                            MeshTriangle mt = mesh.get_Triangle(j);
                            facesToTriangulate.Add(new TriData(
                                mt.get_Vertex(0),
                                mt.get_Vertex(1),
                                mt.get_Vertex(2),
                                materialId));
                        }
                    }
                }

                {
                    var po = new ParallelOptions
                    {
                        MaxDegreeOfParallelism = Environment.ProcessorCount
                    };

                    object gate = new object();

                    // Same per-thread list pattern as for meshes: each triangle becomes a TCFace
                    // with no source face or solid, and the batches join elementFaces under the
                    // lock in an order that depends on scheduling.
                    Parallel.ForEach(facesToTriangulate,
                        po,
                        () => new List<TCFace>(256),                          // новый локальный список на поток
                        (td, state, localList) =>
                        {
                            var tri = new TCTriangle(td.A, td.B, td.C, td.MaterialId);
                            var face = new TCFace(null, null, elementId, tri);
                            if (!face.Normal.IsZeroLength())
                                localList.Add(face);

                            return localList;                                       // вернуть обновлённый локальный список
                        },
                        localList =>
                        {
                            lock (gate)
                                elementFaces.AddRange(localList);
                        });
                }
            }

            // Used when mesh triangles are not merged: each triangle becomes a standalone TCFace
            // in sequence, again dropping any whose normal has zero length.
            void AddMeshTriangleFaces(IEnumerable<TCTriangle> triangles)
            {
                foreach (TCTriangle tri in triangles)
                {
                    var face = new TCFace(null, null, elementId, tri);
                    if (!face.Normal.IsZeroLength())
                        elementFaces.Add(face);
                }
            }
        }

        /// <summary>
        /// Builds one prism to stand for all the solids. Their planar faces are grouped by
        /// orientation, the best pair of opposite surfaces across all groups is chosen, and one
        /// surface's profile is extruded to the other's plane. Any step that cannot yield a
        /// profile, direction or height returns null, so the caller keeps the original solids.
        /// </summary>
        private static Solid TryCreateMergedExtrusionSolid(IEnumerable<Solid> solids)
        {
            List<Solid> validSolids = GetValidSolidsForExtrusionMerge(solids);

            // Fewer than two usable solids leaves nothing to merge.
            if (validSolids.Count < 2)
                return null;

            List<PlanarFace> planarFaces = GetPlanarFaces(validSolids);

            if (planarFaces.Count < 2)
                return null;

            var bestPairCandidate = default(SurfacePairCandidate);
            List<PlanarFaceOrientationGroup> groups = GroupPlanarFacesByOrientation(planarFaces);

            // Each orientation group proposes its own best pair through
            // TryGetOuterSurfacePairCandidate, and IsBetterExteriorSurfacePairCandidate compares
            // those group winners to keep a single pair.
            foreach (PlanarFaceOrientationGroup group in groups)
            {
                SurfacePairCandidate candidate = TryGetOuterSurfacePairCandidate(
                    group?.MergedSurfaces,
                    group?.Normal ?? XYZ.Zero,
                    group?.TotalArea ?? 0d);

                if (candidate == null || !IsBetterExteriorSurfacePairCandidate(candidate, bestPairCandidate))
                    continue;

                bestPairCandidate = candidate;
            }

            if (bestPairCandidate == null)
                return null;

            MergedPlanarSurface firstSurface = bestPairCandidate.FirstSurface;
            MergedPlanarSurface secondSurface = bestPairCandidate.SecondSurface;

            MergedPlanarSurface mainSurface = SelectMainSurface(firstSurface, secondSurface);
            // The surface not chosen as main only supplies the plane the extrusion must reach; its
            // loops are not used.
            MergedPlanarSurface oppositeSurface = (ReferenceEquals(mainSurface, firstSurface))
                ? secondSurface
                : firstSurface;

            List<CurveLoop> profileLoops = mainSurface.ProfileLoops;

            if (profileLoops.Count == 0)
                return null;

            // The main surface's own facing direction becomes the extrusion axis; its sign is
            // corrected below once the opposite plane is known.
            XYZ extrusionAxis = GetNormalizedVector(mainSurface.FaceNormal);

            if (extrusionAxis.IsZeroLength())
                return null;

            // The signed distance of the opposite plane along that axis fixes the direction. Main
            // at z = 0 with normal (0,0,-1) and opposite at z = 3 give (0,0,-1)·(0,0,3) = -3, so
            // the height is 3 and the axis becomes (0,0,1).
            double signedHeight = extrusionAxis.DotProduct(oppositeSurface.PlaneOrigin - mainSurface.PlaneOrigin);
            double absoluteHeight = Math.Abs(signedHeight);

            // A pair whose planes coincide within REVIT_EPS gives no height, so no solid is built.
            if (Comparers.IsLessOrEqual(absoluteHeight, 0d, Constants.REVIT_EPS))
                return null;

            XYZ directedExtrusionAxis = signedHeight >= 0d ? extrusionAxis : extrusionAxis.Negate();

            // If CreateExtrusionGeometry throws, the method returns null and the caller falls back
            // to the unmerged geometry.
            try
            {
                return GeometryCreationUtilities.CreateExtrusionGeometry(
                    profileLoops,
                    directedExtrusionAxis,
                    absoluteHeight);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Same procedure as the solid overload, fed with mesh triangles, each treated as a small
        /// planar face; a null result keeps the triangles as separate faces.
        /// </summary>
        private static Solid TryCreateMergedExtrusionSolid(IEnumerable<TCTriangle> triangles)
        {
            List<TCTriangle> validTriangles = GetValidTrianglesForExtrusionMerge(triangles);

            if (validTriangles.Count < 2)
                return null;

            var bestPairCandidate = default(SurfacePairCandidate);
            List<TriangleOrientationGroup> groups = GroupTrianglesByOrientation(validTriangles);

            foreach (TriangleOrientationGroup group in groups)
            {
                SurfacePairCandidate candidate = TryGetOuterSurfacePairCandidate(
                    group?.MergedSurfaces,
                    group?.Normal ?? XYZ.Zero,
                    group?.TotalArea ?? 0d);

                if (candidate == null || !IsBetterExteriorSurfacePairCandidate(candidate, bestPairCandidate))
                    continue;

                bestPairCandidate = candidate;
            }

            if (bestPairCandidate == null)
                return null;

            MergedPlanarSurface firstSurface = bestPairCandidate.FirstSurface;
            MergedPlanarSurface secondSurface = bestPairCandidate.SecondSurface;

            MergedPlanarSurface mainSurface = SelectMainSurface(firstSurface, secondSurface);
            MergedPlanarSurface oppositeSurface = (ReferenceEquals(mainSurface, firstSurface))
                ? secondSurface
                : firstSurface;

            List<CurveLoop> profileLoops = mainSurface.ProfileLoops;

            if (profileLoops.Count == 0)
                return null;

            XYZ extrusionAxis = GetNormalizedVector(mainSurface.FaceNormal);

            if (extrusionAxis.IsZeroLength())
                return null;

            // Height and direction follow the same sign rule as in the solid overload: a negative
            // projected distance flips the axis and its absolute value becomes the height.
            double signedHeight = extrusionAxis.DotProduct(oppositeSurface.PlaneOrigin - mainSurface.PlaneOrigin);
            double absoluteHeight = Math.Abs(signedHeight);

            if (Comparers.IsLessOrEqual(absoluteHeight, 0d, Constants.REVIT_EPS))
                return null;

            XYZ directedExtrusionAxis = signedHeight >= 0d ? extrusionAxis : extrusionAxis.Negate();

            try
            {
                return GeometryCreationUtilities.CreateExtrusionGeometry(
                    profileLoops,
                    directedExtrusionAxis,
                    absoluteHeight);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Keeps only solids that have faces and edges and a volume above 1e-8, so empty or
        /// zero-volume solids never give faces to the merge.
        /// </summary>
        private static List<Solid> GetValidSolidsForExtrusionMerge(IEnumerable<Solid> solids)
        {
            var result = new List<Solid>();

            foreach (Solid solid in solids)
            {
                if (solid == null || solid.Faces == null || solid.Edges == null)
                    continue;

                if (solid.Faces.Size == 0 || solid.Edges.Size == 0)
                    continue;

                if (Comparers.IsLessOrEqual(solid.Volume, 0d, 1e-8))
                    continue;

                result.Add(solid);
            }

            return result;
        }

        /// <summary>
        /// Keeps only triangles with at least three points, a non-zero normal and an area above
        /// 1e-8.
        /// </summary>
        private static List<TCTriangle> GetValidTrianglesForExtrusionMerge(IEnumerable<TCTriangle> triangles)
        {
            var result = new List<TCTriangle>();

            foreach (TCTriangle triangle in triangles)
            {
                if (triangle == null || triangle.Points == null || triangle.Points.Count < 3)
                    continue;

                if (triangle.Normal.IsZeroLength() || Comparers.IsLessOrEqual(triangle.Area, 0d, 1e-8))
                    continue;

                result.Add(triangle);
            }

            return result;
        }

        /// <summary>
        /// Pools planar faces from every solid; curved faces and faces with no usable normal or an
        /// area of at most 1e-8 are left out of the merge.
        /// </summary>
        private static List<PlanarFace> GetPlanarFaces(IEnumerable<Solid> solids)
        {
            var planarFaces = new List<PlanarFace>();

            foreach (Solid solid in solids)
            {
                foreach (Face face in solid.Faces)
                {
                    if (!(face is PlanarFace planarFace))
                        continue;

                    if (GetNormalizedVector(planarFace.FaceNormal).IsZeroLength())
                        continue;

                    if (Comparers.IsLessOrEqual(planarFace.Area, 0d, 1e-8))
                        continue;

                    planarFaces.Add(planarFace);
                }
            }

            return planarFaces;
        }

        /// <summary>
        /// NormalizeOrientation maps a normal and its opposite to the same vector, so a top face
        /// and the matching bottom face fall into one group; this is what lets a pair of opposite
        /// surfaces be found inside a single group.
        /// </summary>
        private static List<PlanarFaceOrientationGroup> GroupPlanarFacesByOrientation(IEnumerable<PlanarFace> planarFaces)
        {
            var groups = new List<PlanarFaceOrientationGroup>();

            foreach (PlanarFace planarFace in planarFaces)
            {
                XYZ normal = NormalizeOrientation(planarFace.FaceNormal);

                if (normal.IsZeroLength())
                    continue;

                // A face joins the first group whose normal is parallel to its own within 1e-6 on
                // 1 − |cos|, about 0.0014 radians; each face costs one scan over the groups made
                // so far.
                PlanarFaceOrientationGroup matchedGroup = groups.FirstOrDefault(existingGroup =>
                    AreParallel(existingGroup.Normal, normal, 1e-6));

                if (matchedGroup == null)
                {
                    matchedGroup = new PlanarFaceOrientationGroup(normal);
                    groups.Add(matchedGroup);
                }

                matchedGroup.AddFace(planarFace);
            }

            // Merged surfaces are built only after every face has been assigned, since each build
            // reads the group's complete face list and its fixed axes.
            foreach (PlanarFaceOrientationGroup group in groups)
            {
                BuildMergedPlanarSurfaces(group);
            }

            return groups;
        }

        /// <summary>
        /// Same grouping for mesh triangles; here each group's axes come from GetPlaneBasis because
        /// triangles have no parametric axes of their own.
        /// </summary>
        private static List<TriangleOrientationGroup> GroupTrianglesByOrientation(IEnumerable<TCTriangle> triangles)
        {
            var groups = new List<TriangleOrientationGroup>();

            foreach (TCTriangle triangle in triangles)
            {
                XYZ normal = NormalizeOrientation(triangle.Normal);

                if (normal.IsZeroLength())
                    continue;

                TriangleOrientationGroup matchedGroup = groups.FirstOrDefault(existingGroup =>
                    AreParallel(existingGroup.Normal, normal, 1e-6));

                if (matchedGroup == null)
                {
                    matchedGroup = new TriangleOrientationGroup(normal);
                    groups.Add(matchedGroup);
                }

                matchedGroup.AddTriangle(triangle);
            }

            foreach (TriangleOrientationGroup group in groups)
            {
                BuildMergedTriangleSurfaces(group);
            }

            return groups;
        }

        /// <summary>
        /// Clears MergedSurfaces before rebuilding them, so running it again on the same group does
        /// not duplicate entries.
        /// </summary>
        private static void BuildMergedPlanarSurfaces(PlanarFaceOrientationGroup group)
        {
            if (group == null || group.Faces.Count == 0)
                return;

            group.MergedSurfaces.Clear();

            List<CoplanarFaceBucket> coplanarBuckets = SplitCoplanarFaceBuckets(group);

            foreach (CoplanarFaceBucket bucket in coplanarBuckets)
            {
                // A lone face keeps its original edge loops, arcs included, because it skips the
                // union; buckets of several faces go through the millimetre-grid union and come
                // back as straight segments only.
                if (bucket.Faces.Count == 1)
                {
                    MergedPlanarSurface singleSurface = CreateSingleFaceSurface(bucket.Faces[0], group.Normal);

                    if (singleSurface != null)
                        group.MergedSurfaces.Add(singleSurface);

                    continue;
                }

                List<MergedPlanarSurface> mergedSurfaces = CreateMergedSurfacesFromBucket(bucket, group);

                foreach (MergedPlanarSurface mergedSurface in mergedSurfaces)
                {
                    group.MergedSurfaces.Add(mergedSurface);
                }
            }
        }

        private static void BuildMergedTriangleSurfaces(TriangleOrientationGroup group)
        {
            if (group == null || group.Triangles.Count == 0)
                return;

            group.MergedSurfaces.Clear();

            List<CoplanarTriangleBucket> coplanarBuckets = SplitCoplanarTriangleBuckets(group);

            foreach (CoplanarTriangleBucket bucket in coplanarBuckets)
            {
                if (bucket.Triangles.Count == 1)
                {
                    MergedPlanarSurface singleSurface = CreateSingleTriangleSurface(bucket.Triangles[0], group.Normal);

                    if (singleSurface != null)
                        group.MergedSurfaces.Add(singleSurface);

                    continue;
                }

                List<MergedPlanarSurface> mergedSurfaces = CreateMergedTriangleSurfacesFromBucket(bucket, group);

                foreach (MergedPlanarSurface mergedSurface in mergedSurfaces)
                {
                    group.MergedSurfaces.Add(mergedSurface);
                }
            }
        }

        /// <summary>
        /// Within one orientation group, faces share a bucket when their plane offsets differ by at
        /// most REVIT_EPS and their own normals point the same way (dot ≥ 0.999999), so a slab's
        /// top and bottom stay in separate buckets of the same group.
        /// </summary>
        private static List<CoplanarFaceBucket> SplitCoplanarFaceBuckets(PlanarFaceOrientationGroup group)
        {
            var coplanarBuckets = new List<CoplanarFaceBucket>();

            foreach (PlanarFace face in group.Faces)
            {
                XYZ faceNormal = GetNormalizedVector(face.FaceNormal);

                if (faceNormal.IsZeroLength())
                    continue;

                // Offset is the signed distance of the face's plane along the group normal; with
                // group normal (0,0,1), a face whose origin is (5,2,3) has offset 3.
                double offset = group.Normal.DotProduct(face.Origin);

                CoplanarFaceBucket matchedBucket = coplanarBuckets.FirstOrDefault(existingBucket =>
                {
                    double offsetDelta = Math.Abs(existingBucket.Offset - offset);

                    if (offsetDelta > Constants.REVIT_EPS)
                        return false;

                    return existingBucket.FaceNormal.DotProduct(faceNormal) >= 0.999999;
                });

                if (matchedBucket == null)
                {
                    // The bucket's projection origin is the origin of its first face, and every
                    // later face in the bucket is projected relative to that point.
                    matchedBucket = new CoplanarFaceBucket(offset, faceNormal, face.Origin);
                    coplanarBuckets.Add(matchedBucket);
                }

                matchedBucket.Faces.Add(face);
            }

            return coplanarBuckets;
        }

        /// <summary>
        /// Same bucketing for triangles, using each triangle's first point as its plane point.
        /// </summary>
        private static List<CoplanarTriangleBucket> SplitCoplanarTriangleBuckets(TriangleOrientationGroup group)
        {
            var coplanarBuckets = new List<CoplanarTriangleBucket>();

            foreach (TCTriangle triangle in group.Triangles)
            {
                XYZ faceNormal = GetNormalizedVector(triangle.Normal);

                if (faceNormal.IsZeroLength())
                    continue;

                XYZ facePoint = triangle.Points[0];
                double offset = group.Normal.DotProduct(facePoint);

                CoplanarTriangleBucket matchedBucket = coplanarBuckets.FirstOrDefault(existingBucket =>
                {
                    double offsetDelta = Math.Abs(existingBucket.Offset - offset);

                    if (offsetDelta > Constants.REVIT_EPS)
                        return false;

                    return existingBucket.FaceNormal.DotProduct(faceNormal) >= 0.999999;
                });

                if (matchedBucket == null)
                {
                    matchedBucket = new CoplanarTriangleBucket(offset, faceNormal, facePoint);
                    coplanarBuckets.Add(matchedBucket);
                }

                matchedBucket.Triangles.Add(triangle);
            }

            return coplanarBuckets;
        }

        /// <summary>
        /// Wraps one planar face as a surface with source count 1, the face's own area and its
        /// offset along the group normal; returns null when the face yields no loop with area.
        /// </summary>
        private static MergedPlanarSurface CreateSingleFaceSurface(PlanarFace face, XYZ groupNormal)
        {
            List<CurveLoop> profileLoops = ExtractProfileLoops(face);

            if (profileLoops.Count == 0)
                return null;

            XYZ planeOrigin = face.Origin;
            double offset = groupNormal.DotProduct(planeOrigin);

            return new MergedPlanarSurface(
                groupNormal,
                GetNormalizedVector(face.FaceNormal),
                planeOrigin,
                offset,
                profileLoops,
                face.Area,
                1);
        }

        /// <summary>
        /// Wraps one triangle the same way, with its first point as plane origin; returns null when
        /// the triangle cannot form a closed three-line loop.
        /// </summary>
        private static MergedPlanarSurface CreateSingleTriangleSurface(TCTriangle triangle, XYZ groupNormal)
        {
            List<CurveLoop> profileLoops = ExtractProfileLoops(triangle);

            if (profileLoops.Count == 0)
                return null;

            XYZ planeOrigin = triangle.Points[0];
            double offset = groupNormal.DotProduct(planeOrigin);

            return new MergedPlanarSurface(
                groupNormal,
                GetNormalizedVector(triangle.Normal),
                planeOrigin,
                offset,
                profileLoops,
                triangle.Area,
                1);
        }

        /// <summary>
        /// Unions the loops of all faces in a bucket in the group's 2D frame and turns each
        /// outermost polygon of the result into one MergedPlanarSurface carrying its holes.
        /// </summary>
        private static List<MergedPlanarSurface> CreateMergedSurfacesFromBucket(CoplanarFaceBucket bucket,
            PlanarFaceOrientationGroup group)
        {
            var outerPaths = new List<List<IntPoint>>();

            foreach (PlanarFace face in bucket.Faces)
            {
                foreach (CurveLoop curveLoop in ExtractProfileLoops(face))
                {
                    // Outer and inner loops are all added as subject paths; with even-odd filling,
                    // a point covered by an even number of paths is outside, which is how an inner
                    // loop lying inside its outer loop becomes a hole.
                    List<IntPoint> path = ProjectCurveLoopToIntPath(
                        curveLoop,
                        bucket.PlaneOrigin,
                        group.XAxis,
                        group.YAxis);

                    if (path == null || path.Count < 3)
                        continue;

                    outerPaths.Add(path);
                }
            }

            if (outerPaths.Count == 0)
                return new List<MergedPlanarSurface>();

            // The union works on whole millimetres, so vertices closer than about half a
            // millimetre can snap to the same grid point and edges shared by adjacent faces meet
            // exactly.
            var clipper = new Clipper();
            clipper.AddPaths(outerPaths, PolyType.ptSubject, true);

            var solutionTree = new PolyTree();
            clipper.Execute(ClipType.ctUnion, solutionTree, PolyFillType.pftEvenOdd, PolyFillType.pftEvenOdd);

            var mergedSurfaces = new List<MergedPlanarSurface>();

            // Each top-level node of the tree is an outer polygon; its holes and any islands
            // inside them are nested beneath it and go into the same surface.
            foreach (PolyNode rootNode in solutionTree.Childs)
            {
                List<CurveLoop> profileLoops = ConvertPolyNodeToCurveLoops(
                    rootNode,
                    bucket.PlaneOrigin,
                    group.XAxis,
                    group.YAxis);

                // The area is the outer contour minus its holes plus any islands, as summed by
                // ComputePolyNodeArea.
                double area = ComputePolyNodeArea(rootNode);

                if (profileLoops.Count == 0 || Comparers.IsLessOrEqual(area, 0d, 1e-8))
                    continue;

                // Every surface built from this bucket records the bucket's full face count as its
                // source count, even when the union splits into several polygons.
                mergedSurfaces.Add(new MergedPlanarSurface(
                    group.Normal,
                    bucket.FaceNormal,
                    bucket.PlaneOrigin,
                    bucket.Offset,
                    profileLoops,
                    area,
                    bucket.Faces.Count));
            }

            return mergedSurfaces;
        }

        /// <summary>
        /// Triangle counterpart of CreateMergedSurfacesFromBucket: same projection, even-odd union
        /// and tree walk, with the bucket's triangle count as source count.
        /// </summary>
        private static List<MergedPlanarSurface> CreateMergedTriangleSurfacesFromBucket(CoplanarTriangleBucket bucket,
            TriangleOrientationGroup group)
        {
            var outerPaths = new List<List<IntPoint>>();

            foreach (TCTriangle triangle in bucket.Triangles)
            {
                foreach (CurveLoop curveLoop in ExtractProfileLoops(triangle))
                {
                    List<IntPoint> path = ProjectCurveLoopToIntPath(
                        curveLoop,
                        bucket.PlaneOrigin,
                        group.XAxis,
                        group.YAxis);

                    if (path == null || path.Count < 3)
                        continue;

                    outerPaths.Add(path);
                }
            }

            if (outerPaths.Count == 0)
                return new List<MergedPlanarSurface>();

            var clipper = new Clipper();
            clipper.AddPaths(outerPaths, PolyType.ptSubject, true);

            var solutionTree = new PolyTree();
            clipper.Execute(ClipType.ctUnion, solutionTree, PolyFillType.pftEvenOdd, PolyFillType.pftEvenOdd);

            var mergedSurfaces = new List<MergedPlanarSurface>();

            foreach (PolyNode rootNode in solutionTree.Childs)
            {
                List<CurveLoop> profileLoops = ConvertPolyNodeToCurveLoops(
                    rootNode,
                    bucket.PlaneOrigin,
                    group.XAxis,
                    group.YAxis);

                double area = ComputePolyNodeArea(rootNode);

                if (profileLoops.Count == 0 || Comparers.IsLessOrEqual(area, 0d, 1e-8))
                    continue;

                mergedSurfaces.Add(new MergedPlanarSurface(
                    group.Normal,
                    bucket.FaceNormal,
                    bucket.PlaneOrigin,
                    bucket.Offset,
                    profileLoops,
                    area,
                    bucket.Triangles.Count));
            }

            return mergedSurfaces;
        }

        private static bool TryGetOuterSurfacePair(PlanarFaceOrientationGroup group,
            out MergedPlanarSurface firstSurface,
            out MergedPlanarSurface secondSurface,
            out double distance)
        {
            firstSurface = null;
            secondSurface = null;
            distance = 0d;

            SurfacePairCandidate candidate = TryGetOuterSurfacePairCandidate(
                group?.MergedSurfaces,
                group?.Normal ?? XYZ.Zero,
                group?.TotalArea ?? 0d);

            if (candidate == null)
                return false;

            firstSurface = candidate.FirstSurface;
            secondSurface = candidate.SecondSurface;
            distance = candidate.Distance;
            return true;
        }

        private static bool TryGetOuterSurfacePair(TriangleOrientationGroup group,
            out MergedPlanarSurface firstSurface,
            out MergedPlanarSurface secondSurface,
            out double distance)
        {
            firstSurface = null;
            secondSurface = null;
            distance = 0d;

            SurfacePairCandidate candidate = TryGetOuterSurfacePairCandidate(
                group?.MergedSurfaces,
                group?.Normal ?? XYZ.Zero,
                group?.TotalArea ?? 0d);

            if (candidate == null)
                return false;

            firstSurface = candidate.FirstSurface;
            secondSurface = candidate.SecondSurface;
            distance = candidate.Distance;
            return true;
        }

        /// <summary>
        /// Chooses which surface of a pair supplies the profile. More loops wins first, so a
        /// surface with holes beats one without; then more source faces; then the larger area
        /// beyond 1e-8. A full tie returns the first surface.
        /// </summary>
        private static MergedPlanarSurface SelectMainSurface(MergedPlanarSurface firstSurface,
            MergedPlanarSurface secondSurface)
        {
            if (firstSurface == null)
                return secondSurface;

            if (secondSurface == null)
                return firstSurface;

            if (firstSurface.LoopCount != secondSurface.LoopCount)
                return firstSurface.LoopCount > secondSurface.LoopCount ? firstSurface : secondSurface;

            if (firstSurface.SourceFaceCount != secondSurface.SourceFaceCount)
                return firstSurface.SourceFaceCount > secondSurface.SourceFaceCount ? firstSurface : secondSurface;

            if (Math.Abs(firstSurface.Area - secondSurface.Area) > 1e-8)
                return firstSurface.Area > secondSurface.Area ? firstSurface : secondSurface;

            return firstSurface;
        }

        /// <summary>
        /// Tests every unordered pair of surfaces in one group. A pair qualifies when its face
        /// normals are within 0.045 radians of opposite and its planes are more than REVIT_EPS
        /// apart. Returns the best qualifying pair under IsBetterSurfacePairCandidate, or null if
        /// none qualifies.
        /// </summary>
        private static SurfacePairCandidate TryGetOuterSurfacePairCandidate(IEnumerable<MergedPlanarSurface> mergedSurfaces,
            XYZ groupNormal,
            double groupTotalArea)
        {
            // Null entries are removed but repeats are kept; fewer than two remaining surfaces
            // means no pair is possible.
            List<MergedPlanarSurface> uniqueSurfaces = mergedSurfaces?
                .Where(surface => surface != null)
                .ToList();

            if (uniqueSurfaces == null || uniqueSurfaces.Count < 2)
                return null;

            var bestCandidate = default(SurfacePairCandidate);

            for (int i = 0; i < uniqueSurfaces.Count - 1; i++)
            {
                MergedPlanarSurface first = uniqueSurfaces[i];

                for (int j = i + 1; j < uniqueSurfaces.Count; j++)
                {
                    MergedPlanarSurface second = uniqueSurfaces[j];

                    if (!AreOppositeDirections(first.FaceNormal, second.FaceNormal))
                        continue;

                    // Offsets are measured along the shared group normal, so their difference is
                    // the gap between the two planes; offsets 0 and 3 give a distance of 3.
                    double distance = Math.Abs(second.Offset - first.Offset);

                    if (Comparers.IsLessOrEqual(distance, 0d, Constants.REVIT_EPS))
                        continue;

                    MergedPlanarSurface outer = first;
                    MergedPlanarSurface inner = second;

                    // The pair is stored with the smaller offset first, so FirstSurface is always
                    // the one lower along the group normal.
                    if (inner.Offset < outer.Offset)
                    {
                        MergedPlanarSurface temp = outer;
                        outer = inner;
                        inner = temp;
                    }

                    var candidate = new SurfacePairCandidate(outer, inner, distance, groupTotalArea);

                    if (!IsBetterSurfacePairCandidate(candidate, bestCandidate))
                        continue;

                    bestCandidate = candidate;
                }
            }

            return bestCandidate;
        }

        /// <summary>
        /// Ranks pairs within one group in this order: smaller loop-count difference, more loops on
        /// the poorer side, larger distance, areas within 20 % of each other, more source faces,
        /// larger smaller-area, smaller relative area difference, and finally larger group area. A
        /// pair with one loop each beats a one-and-three pair at any distance.
        /// </summary>
        private static bool IsBetterSurfacePairCandidate(SurfacePairCandidate candidate,
            SurfacePairCandidate currentBest)
        {
            if (candidate == null)
                return false;

            if (currentBest == null)
                return true;

            if (candidate.LoopDifference != currentBest.LoopDifference)
                return candidate.LoopDifference < currentBest.LoopDifference;

            if (candidate.MinLoopCount != currentBest.MinLoopCount)
                return candidate.MinLoopCount > currentBest.MinLoopCount;

            if (Math.Abs(candidate.Distance - currentBest.Distance) > Constants.REVIT_EPS)
                return candidate.Distance > currentBest.Distance;

            // A relative difference of 0.2 or less counts as compatible: areas 8 and 10 give 0.2
            // and pass, while 7 and 10 give 0.3 and fail.
            bool candidateHasCompatibleAreas = candidate.RelativeAreaDifference <= 0.2;
            bool currentBestHasCompatibleAreas = currentBest.RelativeAreaDifference <= 0.2;

            if (candidateHasCompatibleAreas != currentBestHasCompatibleAreas)
                return candidateHasCompatibleAreas;

            if (candidate.TotalSourceFaceCount != currentBest.TotalSourceFaceCount)
                return candidate.TotalSourceFaceCount > currentBest.TotalSourceFaceCount;

            if (Math.Abs(candidate.MinArea - currentBest.MinArea) > 1e-8)
                return candidate.MinArea > currentBest.MinArea;

            if (Math.Abs(candidate.RelativeAreaDifference - currentBest.RelativeAreaDifference) > 1e-6)
                return candidate.RelativeAreaDifference < currentBest.RelativeAreaDifference;

            return candidate.GroupTotalArea > currentBest.GroupTotalArea + 1e-8;
        }

        /// <summary>
        /// Compares winners from different orientation groups. After the loop counts it ranks area
        /// compatibility, the smaller area and the group's total area ahead of face count and
        /// distance, so a pair with large matching areas beats one that is farther apart but small.
        /// </summary>
        private static bool IsBetterExteriorSurfacePairCandidate(SurfacePairCandidate candidate,
            SurfacePairCandidate currentBest)
        {
            if (candidate == null)
                return false;

            if (currentBest == null)
                return true;

            if (candidate.LoopDifference != currentBest.LoopDifference)
                return candidate.LoopDifference < currentBest.LoopDifference;

            if (candidate.MinLoopCount != currentBest.MinLoopCount)
                return candidate.MinLoopCount > currentBest.MinLoopCount;

            bool candidateHasCompatibleAreas = candidate.RelativeAreaDifference <= 0.2;
            bool currentBestHasCompatibleAreas = currentBest.RelativeAreaDifference <= 0.2;

            if (candidateHasCompatibleAreas != currentBestHasCompatibleAreas)
                return candidateHasCompatibleAreas;

            if (Math.Abs(candidate.MinArea - currentBest.MinArea) > 1e-8)
                return candidate.MinArea > currentBest.MinArea;

            if (Math.Abs(candidate.GroupTotalArea - currentBest.GroupTotalArea) > 1e-8)
                return candidate.GroupTotalArea > currentBest.GroupTotalArea;

            if (candidate.TotalSourceFaceCount != currentBest.TotalSourceFaceCount)
                return candidate.TotalSourceFaceCount > currentBest.TotalSourceFaceCount;

            if (Math.Abs(candidate.Distance - currentBest.Distance) > Constants.REVIT_EPS)
                return candidate.Distance > currentBest.Distance;

            // A complete tie returns false, so among equal group winners the one from the earliest
            // group stays selected.
            return Math.Abs(candidate.RelativeAreaDifference - currentBest.RelativeAreaDifference) > 1e-6
                   && candidate.RelativeAreaDifference < currentBest.RelativeAreaDifference;
        }

        /// <summary>
        /// Absolute difference divided by the larger magnitude, giving 0 to 1 for non-negative
        /// inputs; two values both within 1e-8 of zero count as equal and return 0.
        /// </summary>
        private static double GetRelativeDifference(double firstValue, double secondValue)
        {
            double maxValue = Math.Max(Math.Abs(firstValue), Math.Abs(secondValue));

            if (maxValue <= 1e-8)
                return 0d;

            return Math.Abs(firstValue - secondValue) / maxValue;
        }

        /// <summary>
        /// Turns a planar face's edge loops into CurveLoops with the largest-area loop first; the
        /// extrusion then treats that loop as the outer boundary and the rest as holes.
        /// </summary>
        private static List<CurveLoop> ExtractProfileLoops(PlanarFace planarFace)
        {
            var profileLoops = new List<KeyValuePair<double, CurveLoop>>();

            foreach (EdgeArray edges in planarFace.EdgeLoops)
            {
                var curveLoop = new CurveLoop();
                bool hasAppendedCurves = false;

                foreach (Edge edge in edges)
                {
                    // AsCurveFollowingFace returns each edge curve oriented along the face's loop,
                    // so the curves appended to the CurveLoop chain end to start.
                    Curve curve = edge.AsCurveFollowingFace(planarFace);

                    // Edges that give no curve are skipped, and a loop with no curves at all is
                    // dropped before its area is taken.
                    if (curve == null)
                        continue;

                    curveLoop.Append(curve);
                    hasAppendedCurves = true;
                }

                if (!hasAppendedCurves)
                    continue;

                // The shoelace sign depends on loop direction, so the absolute value is used both
                // to drop degenerate loops and to rank the rest.
                double area = Math.Abs(ComputeLoopAreaOnFacePlane(curveLoop, planarFace));

                if (Comparers.IsLessOrEqual(area, 0d, 1e-8))
                    continue;

                profileLoops.Add(new KeyValuePair<double, CurveLoop>(area, curveLoop));
            }

            // Sorting by area, not the order in which Revit reports loops, decides which loop is
            // outer.
            List<KeyValuePair<double, CurveLoop>> sortedLoops = profileLoops
                .OrderByDescending(loop => loop.Key)
                .ToList();

            if (sortedLoops.Count == 0)
                return new List<CurveLoop>();

            CurveLoop outerLoop = sortedLoops[0].Value;
            List<CurveLoop> innerLoops = sortedLoops.Skip(1).Select(loop => loop.Value).ToList();

            var outerLoopList = new List<CurveLoop>
            {
                outerLoop
            };
            outerLoopList.AddRange(innerLoops);
            return outerLoopList;
        }

        /// <summary>
        /// Builds one closed three-line loop from a triangle; an edge shorter than REVIT_EPS leaves
        /// fewer than three lines, and then the result is empty.
        /// </summary>
        private static List<CurveLoop> ExtractProfileLoops(TCTriangle triangle)
        {
            if (triangle == null || triangle.Points == null || triangle.Points.Count < 3)
                return new List<CurveLoop>();

            if (Comparers.IsLessOrEqual(triangle.Area, 0d, 1e-8))
                return new List<CurveLoop>();

            var curveLoop = new CurveLoop();
            int appendedCurves = 0;

            for (int i = 0; i < 3; i++)
            {
                XYZ p1 = triangle.Points[i];
                XYZ p2 = triangle.Points[(i + 1) % 3];

                if (p1.DistanceTo(p2) < Constants.REVIT_EPS)
                    continue;

                curveLoop.Append(Line.CreateBound(p1, p2));
                appendedCurves++;
            }

            if (appendedCurves < 3)
                return new List<CurveLoop>();

            return new List<CurveLoop> { curveLoop };
        }

        /// <summary>
        /// Maps a 3D loop into a plane's 2D frame and rounds to whole millimetres for Clipper; a
        /// point 1 foot along xAxis from the origin becomes 304.8 mm and is stored as 305.
        /// </summary>
        private static List<IntPoint> ProjectCurveLoopToIntPath(CurveLoop curveLoop,
            XYZ planeOrigin,
            XYZ xAxis,
            XYZ yAxis)
        {
            List<XYZ> tessellatedPoints = TessellateCurveLoop(curveLoop);

            if (tessellatedPoints.Count < 3)
                return null;

            var intPath = new List<IntPoint>();

            foreach (XYZ point in tessellatedPoints)
            {
                XYZ localPoint = point - planeOrigin;
                double x = localPoint.DotProduct(xAxis);
                double y = localPoint.DotProduct(yAxis);

                IntPoint intPoint = ConvertLocalPointToIntPoint(x, y);

                // Consecutive points that round to the same grid point collapse to one, and a last
                // point equal to the first is removed, so Clipper gets no zero-length edges.
                if (intPath.Count > 0 && AreSameIntPoint(intPath[intPath.Count - 1], intPoint))
                    continue;

                intPath.Add(intPoint);
            }

            if (intPath.Count > 1 && AreSameIntPoint(intPath[0], intPath[intPath.Count - 1]))
                intPath.RemoveAt(intPath.Count - 1);

            // A loop whose points round into fewer than three distinct grid points is discarded
            // and takes no part in the union.
            if (intPath.Count < 3)
                return null;

            return intPath;
        }

        /// <summary>
        /// Flattens a result node and all its descendants into one list: the outer contour first,
        /// then holes and islands in depth-first order.
        /// </summary>
        private static List<CurveLoop> ConvertPolyNodeToCurveLoops(PolyNode rootNode,
            XYZ planeOrigin,
            XYZ xAxis,
            XYZ yAxis)
        {
            var profileLoops = new List<CurveLoop>();
            AppendPolyNodeCurveLoops(rootNode, profileLoops, planeOrigin, xAxis, yAxis);
            return profileLoops;
        }

        private static void AppendPolyNodeCurveLoops(PolyNode node,
            List<CurveLoop> profileLoops,
            XYZ planeOrigin,
            XYZ xAxis,
            XYZ yAxis)
        {
            if (node == null)
                return;

            CurveLoop curveLoop = CreateCurveLoopFromIntPath(node.Contour, planeOrigin, xAxis, yAxis);

            if (curveLoop != null)
            {
                profileLoops.Add(curveLoop);
            }

            foreach (PolyNode childNode in node.Childs)
            {
                AppendPolyNodeCurveLoops(childNode, profileLoops, planeOrigin, xAxis, yAxis);
            }
        }

        /// <summary>
        /// Inverse of ProjectCurveLoopToIntPath: millimetres are converted back to internal units
        /// and placed at origin + U·xAxis + V·yAxis, and the loop is rebuilt from straight lines
        /// only.
        /// </summary>
        private static CurveLoop CreateCurveLoopFromIntPath(IList<IntPoint> path,
            XYZ planeOrigin,
            XYZ xAxis,
            XYZ yAxis)
        {
            if (path == null || path.Count < 3)
                return null;

            var points = new List<XYZ>();

            foreach (IntPoint point in path)
            {
                UV localPoint = ConvertIntPointToLocalPoint(point);
                XYZ worldPoint = planeOrigin + xAxis * localPoint.U + yAxis * localPoint.V;

                // Points closer than REVIT_EPS are merged so that Line.CreateBound never receives
                // two points too close to form a line.
                if (points.Count > 0 && points[points.Count - 1].DistanceTo(worldPoint) < Constants.REVIT_EPS)
                    continue;

                points.Add(worldPoint);
            }

            if (points.Count > 1 && points[0].DistanceTo(points[points.Count - 1]) < Constants.REVIT_EPS)
                points.RemoveAt(points.Count - 1);

            if (points.Count < 3)
                return null;

            var curveLoop = new CurveLoop();
            int appendedCurves = 0;

            for (int i = 0; i < points.Count; i++)
            {
                XYZ p1 = points[i];
                XYZ p2 = points[(i + 1) % points.Count];

                if (p1.DistanceTo(p2) < Constants.REVIT_EPS)
                    continue;

                curveLoop.Append(Line.CreateBound(p1, p2));
                appendedCurves++;
            }

            // Fewer than three segments cannot close a loop, so null is returned and the contour
            // is left out of the profile.
            if (appendedCurves < 3)
                return null;

            return curveLoop;
        }

        /// <summary>
        /// Sums areas over the node tree, subtracting holes and adding outer contours and islands.
        /// A 1000 × 1000 mm outer square with a 200 × 200 mm hole yields 960 000 mm², returned in
        /// internal units as about 10.33 square feet.
        /// </summary>
        private static double ComputePolyNodeArea(PolyNode node)
        {
            if (node == null)
                return 0d;

            double area = ComputeIntPathArea(node.Contour);
            double totalArea = node.IsHole ? -area : area;

            foreach (PolyNode childNode in node.Childs)
            {
                totalArea += ComputePolyNodeArea(childNode);
            }

            return totalArea;
        }

        /// <summary>
        /// Shoelace formula on points converted back to internal units, with the absolute value
        /// taken, so the sign comes only from IsHole in the caller.
        /// </summary>
        private static double ComputeIntPathArea(IList<IntPoint> path)
        {
            if (path == null || path.Count < 3)
                return 0d;

            double doubleArea = 0d;

            for (int i = 0; i < path.Count; i++)
            {
                UV localPoint1 = ConvertIntPointToLocalPoint(path[i]);
                UV localPoint2 = ConvertIntPointToLocalPoint(path[(i + 1) % path.Count]);

                doubleArea += (localPoint1.U * localPoint2.V) - (localPoint2.U * localPoint1.V);
            }

            return Math.Abs(doubleArea / 2d);
        }

        /// <summary>
        /// Concatenates the tessellation of every curve, skipping any point within REVIT_EPS of the
        /// previous one; this removes the endpoint shared by consecutive curves and the repeat that
        /// closes the loop.
        /// </summary>
        private static List<XYZ> TessellateCurveLoop(CurveLoop curveLoop)
        {
            var points = new List<XYZ>();

            foreach (Curve curve in curveLoop)
            {
                IList<XYZ> curvePoints = curve.Tessellate();

                foreach (XYZ point in curvePoints)
                {
                    if (points.Count > 0 && points[points.Count - 1].DistanceTo(point) < Constants.REVIT_EPS)
                        continue;

                    points.Add(point);
                }
            }

            if (points.Count > 1 && points[0].DistanceTo(points[points.Count - 1]) < Constants.REVIT_EPS)
                points.RemoveAt(points.Count - 1);

            return points;
        }

        /// <summary>
        /// Signed area of a loop in the face's own XVector/YVector frame; a 2 × 2 square run
        /// counter-clockwise in that frame sums to 8 and gives 4, and run clockwise gives -4.
        /// </summary>
        private static double ComputeLoopAreaOnFacePlane(CurveLoop curveLoop, PlanarFace planarFace)
        {
            var points = new List<XYZ>();

            foreach (Curve curve in curveLoop)
            {
                IList<XYZ> tessellatedPoints = curve.Tessellate();

                foreach (XYZ point in tessellatedPoints)
                {
                    if (points.Count > 0 && points[points.Count - 1].DistanceTo(point) < Constants.REVIT_EPS)
                        continue;

                    points.Add(point);
                }
            }

            if (points.Count > 1 && points[0].DistanceTo(points[points.Count - 1]) < Constants.REVIT_EPS)
                points.RemoveAt(points.Count - 1);

            if (points.Count < 3)
                return 0d;

            XYZ xAxis = GetNormalizedVector(planarFace.XVector);
            XYZ yAxis = GetNormalizedVector(planarFace.YVector);

            // A face whose axes cannot be normalized yields zero, which makes ExtractProfileLoops
            // drop the loop.
            if (xAxis.IsZeroLength() || yAxis.IsZeroLength())
                return 0d;

            double shoelaceSum = 0d;

            for (int i = 0; i < points.Count; i++)
            {
                XYZ p1 = points[i] - planarFace.Origin;
                XYZ p2 = points[(i + 1) % points.Count] - planarFace.Origin;

                double x1 = p1.DotProduct(xAxis);
                double y1 = p1.DotProduct(yAxis);
                double x2 = p2.DotProduct(xAxis);
                double y2 = p2.DotProduct(yAxis);

                shoelaceSum += (x1 * y2) - (x2 * y1);
            }

            return shoelaceSum / 2d;
        }

        /// <summary>
        /// Gives a direction one fixed sign so that a normal and its opposite compare equal: Z is
        /// made non-negative, then Y when Z is zero, then X; (0,0,-1) becomes (0,0,1) and (0,-1,0)
        /// becomes (0,1,0).
        /// </summary>
        private static XYZ NormalizeOrientation(XYZ vector)
        {
            XYZ normalized = GetNormalizedVector(vector);

            if (normalized.IsZeroLength())
                return XYZ.Zero;

            if (normalized.Z < -1e-8
                || (Math.Abs(normalized.Z) < 1e-8 && normalized.Y < -1e-8)
                || (Math.Abs(normalized.Z) < 1e-8 && Math.Abs(normalized.Y) < 1e-8 && normalized.X < 0))
            {
                return normalized.Negate();
            }

            return normalized;
        }

        /// <summary>
        /// Parallel and anti-parallel vectors both pass because |cos| is used; the clamp keeps the
        /// cosine within 0 to 1, and a tolerance of 1e-6 on 1 − |cos| accepts angles up to about
        /// 0.0014 radians.
        /// </summary>
        private static bool AreParallel(XYZ firstVector, XYZ secondVector, double tolerance)
        {
            XYZ normalizedFirst = GetNormalizedVector(firstVector);
            XYZ normalizedSecond = GetNormalizedVector(secondVector);

            if (normalizedFirst.IsZeroLength() || normalizedSecond.IsZeroLength())
                return false;

            double cosine = Math.Abs(normalizedFirst.DotProduct(normalizedSecond));
            cosine = Math.Max(0d, Math.Min(1d, cosine));

            return (1d - cosine) <= tolerance;
        }

        /// <summary>
        /// True when the angle between the normalized vectors is within 0.045 radians of π; a
        /// zero-length vector on either side never matches.
        /// </summary>
        private static bool AreOppositeDirections(XYZ firstVector, XYZ secondVector)
        {
            XYZ normalizedFirst = GetNormalizedVector(firstVector);
            XYZ normalizedSecond = GetNormalizedVector(secondVector);

            if (normalizedFirst.IsZeroLength() || normalizedSecond.IsZeroLength())
                return false;

            double angle = normalizedFirst.AngleTo(normalizedSecond);
            return Math.Abs(Math.PI - angle) <= 0.045;
        }

        private static bool AreSameDirection(XYZ firstVector, XYZ secondVector)
        {
            XYZ normalizedFirst = GetNormalizedVector(firstVector);
            XYZ normalizedSecond = GetNormalizedVector(secondVector);

            if (normalizedFirst.IsZeroLength() || normalizedSecond.IsZeroLength())
                return false;

            double angle = normalizedFirst.AngleTo(normalizedSecond);
            return angle <= 0.045;
        }

        /// <summary>
        /// Exact comparison is enough here because both points are already rounded to whole
        /// millimetres.
        /// </summary>
        private static bool AreSameIntPoint(IntPoint firstPoint, IntPoint secondPoint)
        {
            return firstPoint.X == secondPoint.X && firstPoint.Y == secondPoint.Y;
        }

        /// <summary>
        /// Builds an orthonormal in-plane frame for a normal, crossing with Z unless the normal is
        /// within about 25.8° of vertical (|dot| ≥ 0.9), then with X. For (0,0,1), xAxis is X × Z =
        /// (0,-1,0) and yAxis is (1,0,0).
        /// </summary>
        private static void GetPlaneBasis(XYZ normal, out XYZ xAxis, out XYZ yAxis)
        {
            XYZ normalizedNormal = GetNormalizedVector(normal);

            XYZ reference = Math.Abs(normalizedNormal.DotProduct(XYZ.BasisZ)) < 0.9
                ? XYZ.BasisZ
                : XYZ.BasisX;

            xAxis = GetNormalizedVector(reference.CrossProduct(normalizedNormal));

            if (xAxis.IsZeroLength())
                xAxis = GetNormalizedVector(XYZ.BasisY.CrossProduct(normalizedNormal));

            yAxis = GetNormalizedVector(normalizedNormal.CrossProduct(xAxis));
        }

        /// <summary>
        /// Converts internal-unit coordinates to millimetres and rounds to whole numbers;
        /// Math.Round rounds halves to even, so 2.5 mm becomes 2 and 3.5 mm becomes 4.
        /// </summary>
        private static IntPoint ConvertLocalPointToIntPoint(double x, double y)
        {
            long xMillimeters = (long)Math.Round(UnitUtils.ConvertFromInternalUnits(x, UnitTypeId.Millimeters));
            long yMillimeters = (long)Math.Round(UnitUtils.ConvertFromInternalUnits(y, UnitTypeId.Millimeters));

            return new IntPoint(xMillimeters, yMillimeters);
        }

        /// <summary>
        /// Scales millimetres back to internal units; a point that went through
        /// ConvertLocalPointToIntPoint returns within half a millimetre of where it started.
        /// </summary>
        private static UV ConvertIntPointToLocalPoint(IntPoint point)
        {
            return new UV(
                UnitUtils.ConvertToInternalUnits(point.X, UnitTypeId.Millimeters),
                UnitUtils.ConvertToInternalUnits(point.Y, UnitTypeId.Millimeters));
        }

        /// <summary>
        /// A null vector or one of length at most 1e-8 returns XYZ.Zero, which callers test with
        /// IsZeroLength as meaning no usable direction.
        /// </summary>
        private static XYZ GetNormalizedVector(XYZ vector)
        {
            if (vector == null)
                return XYZ.Zero;

            double length = vector.GetLength();

            if (Comparers.IsLessOrEqual(length, 0d, 1e-8))
                return XYZ.Zero;

            return vector / length;
        }

        /// <summary>
        /// Обработка випов систем и стен с типом стены curtain
        /// </summary>
        /// <param name="element">элемент</param>
        /// <param name="facesType">тип возвращаемых поверхностей</param>
        /// <param name="collectVoids">используется только для Solid и Mesh (полные)</param>
        /// <param name="includeNonVisibleElements"></param>
        /// <param name="triangulateNonPlanarSurfaces">Брать ли триангуляцию для криволийнейных поверхностей?</param>
        /// <returns>Все выпуклые многоугольники элемента</returns>
        private static FacesContainer GetCurtainWallFaces(Element element,
            FacesType facesType,
            bool collectVoids,
            bool includeNonVisibleElements,
            bool triangulateNonPlanarSurfaces)
        {
            var wall = element as Wall;
            var curtainSystem = element as CurtainSystem;

            // Rejects any element that is neither a Wall nor a CurtainSystem with
            // FailGeometryException; GetElementFaces only sends those two kinds here.
            if (wall == null && curtainSystem == null) throw new FailGeometryException($"Элемент ID = {element.Id.IntegerValue} не является хостом.");

            FacesContainer elementFaces = new FacesContainer();

            // Starts empty, so a wall without a curtain grid and a system that finds no dependents
            // both return an empty container.
            ElementId[] dependentElementIds = Array.Empty<ElementId>();

            if (wall?.CurtainGrid != null)
            {
                // The panels and mullions of the wall's grid are the elements whose faces stand
                // for the wall.
                dependentElementIds = wall.CurtainGrid.GetPanelIds().Concat(wall.CurtainGrid.GetMullionIds()).ToArray();
            }

            if (curtainSystem != null)
            {
                CurtainGridSet cgs = curtainSystem.CurtainGrids;

                // A curtain system contributes the panels and mullions of all its grids; when it
                // reports no grid set, its dependent elements in four categories are used instead.
                if (cgs != null)
                    dependentElementIds = cgs.Cast<CurtainGrid>().SelectMany(c => c.GetPanelIds().Concat(c.GetMullionIds())).ToArray();
                else
                {
                    var elementFilter = new ElementMulticategoryFilter(new List<BuiltInCategory> 
                    {
                        BuiltInCategory.OST_CurtainWallPanels,
                        BuiltInCategory.OST_Walls,
                        BuiltInCategory.OST_Doors,
                        BuiltInCategory.OST_CurtainWallMullions,
                    });

                    dependentElementIds = curtainSystem.GetDependentElements(elementFilter).ToArray();
                }
            }

            foreach (var dependentElementId in dependentElementIds)
            {
                var dependentElement = element.Document.GetElement(dependentElementId);

                Element hostELement = null;

                if (dependentElement is Panel panel)
                {
                    // When FindHostPanel returns a valid id, the faces of that element are read in
                    // place of the panel's own.
                    var hostElementId = panel.FindHostPanel();

                    hostELement = (hostElementId == ElementId.InvalidElementId) ? null : panel.Document.GetElement(hostElementId);
                }

                // Each dependent element goes through GetFaces with merging off, so an element
                // without geometry makes GetFaces throw and ends the whole call.
                var hostElementFaces = (hostELement == null ?
                        GetFaces(dependentElement, facesType, collectVoids, includeNonVisibleElements, triangulateNonPlanarSurfaces, false) :
                        GetFaces(hostELement, facesType, collectVoids, includeNonVisibleElements, triangulateNonPlanarSurfaces, false))
                    .GetAllFaces();

                // The faces are sorted again by normal into sets that drop repeats under TCFace's
                // equality, and only within this one element; the same face from two elements can
                // still appear twice in the container.
                HashSet<TCFace> verticalFaces = new HashSet<TCFace>();
                HashSet<TCFace> horizontalTopFaces = new HashSet<TCFace>();
                HashSet<TCFace> horizontalBottomFaces = new HashSet<TCFace>();

                foreach (TCFace face in hostElementFaces)
                {
                    var normal = face.Normal;

                    if (Math.Abs(Math.Acos(normal.DotProduct(XYZ.BasisZ)) - 1.571) <= Constants.REVIT_EPS)
                    {
                        verticalFaces.Add(face);
                    }
                    else if (Comparers.IsLessOrEqual(normal.Z, 0d, 1e-8))
                    {
                        horizontalBottomFaces.Add(face);
                    }
                    else
                    {
                        horizontalTopFaces.Add(face);
                    }
                }

                // The facesType filter is applied again to the sorted faces, and the results of
                // every dependent element accumulate in the one container.
                switch (facesType)
                {
                    case FacesType.TOP_FACES:
                        {
                            foreach (TCFace tFace in horizontalTopFaces)
                            {
                                elementFaces.TopFaces.Add(tFace);
                            }
                            break;
                        }

                    case FacesType.BOTTOM_FACES:
                        {
                            foreach (TCFace tFace in horizontalBottomFaces)
                            {
                                elementFaces.BottomFaces.Add(tFace);
                            }
                            break;
                        }

                    case FacesType.SIDE_FACES:
                        {
                            foreach (TCFace tFace in verticalFaces)
                            {
                                elementFaces.SideFaces.Add(tFace);
                            }
                            break;
                        }

                    case FacesType.ALL_FACES:
                        {
                            foreach (TCFace tFace in horizontalTopFaces)
                            {
                                elementFaces.TopFaces.Add(tFace);
                            }

                            foreach (TCFace tFace in horizontalBottomFaces)
                            {
                                elementFaces.BottomFaces.Add(tFace);
                            }

                            foreach (TCFace tFace in verticalFaces)
                            {
                                elementFaces.SideFaces.Add(tFace);
                            }
                            break;
                        }
                }
            }
            return elementFaces;
        }

        private static List<Face> GetHostElementFaces(Element element, FacesType facesType, ShellLayerType layerType)
        {
            if (!(element is HostObject)) throw new Exception($"Элемент ID = {element.Id.IntegerValue} не является хостом.");

            HostObject hostObject = element as HostObject;
            List<Face> elementFaces = new List<Face>();
            IList<Reference> sideReferences = new List<Reference>();
            switch (facesType)
            {
                case FacesType.BOTTOM_FACES:
                    {
                        sideReferences = HostObjectUtils.GetBottomFaces(hostObject);                       
                        break;
                    }

                case FacesType.TOP_FACES:
                    {
                        sideReferences = HostObjectUtils.GetTopFaces(hostObject);
                        break;
                    }

                case FacesType.SIDE_FACES:
                    {
                        sideReferences = HostObjectUtils.GetSideFaces(hostObject, layerType);
                        break;
                    }
            }
            foreach(var el in sideReferences)
            {
                var face = hostObject.GetGeometryObjectFromReference(el) as Face;
                if (face == null) continue;
                elementFaces.Add(face);
            }
            return elementFaces;
        }

        /// <summary>
        /// Получение точек объекта
        /// </summary>
        /// <param name="element">элемент Revit</param>
        /// <returns>Все вершины</returns>
        public static List<Vector> GetElementGeometryPoints(Element element, Transform trasform)
        {
            // Collects element points as Vector objects mapped through trasform: mesh vertices
            // directly and, for solids, the tessellated points of every face's curve loops. An
            // edge is shared by two faces, so its points appear twice; nothing is deduplicated.
            var elementPoints = new List<Vector>();
            // Default Options are used, so detail level and visibility follow Revit's defaults
            // rather than the Fine level used by GetFaces.
            Options options = new Options();
            GeometryElement geometryElement = element.get_Geometry(options);

            if (geometryElement == null) throw new Exception($"Элемент ID = {element.Id.IntegerValue} не " +
                    $"содержит сведений о его геометрии.");

            var elementId = element.Id.IntegerValue;

            foreach (GeometryObject geometryObject in geometryElement)
            {
                if (geometryObject is GeometryInstance)
                {
                    GeometryInstance geomInstance = (GeometryInstance)geometryObject;
                    GeometryElement geometryElementInstance = geomInstance.GetInstanceGeometry();

                    // Only one level of instance nesting is read; curves and nested instances
                    // inside an instance add no points.
                    foreach (GeometryObject geometryObjectInstance in geometryElementInstance)
                    {
                        if (geometryObjectInstance is Mesh)
                        {
                            foreach (XYZ point in (geometryObjectInstance as Mesh).Vertices)
                            {
                                elementPoints.Add(new Vector(trasform.OfPoint(point)));
                            }
                        }

                        if (geometryObjectInstance is Solid)
                        {
                            // Solids go through GetSolidFaces with ALL_FACES so that the loops of
                            // every face are visited whatever its orientation; faces with a
                            // zero-length normal are left out there.
                            foreach (TCFace face in GetSolidFaces(geometryObjectInstance as Solid, FacesType.ALL_FACES, elementId).GetAllFaces())
                            {
                                foreach (List<Curve> edges in face.CurveLoops)
                                {
                                    foreach (Curve edge in edges)
                                    {
                                        foreach (XYZ point in edge.Tessellate())
                                        {
                                            var v = new Vector(trasform.OfPoint(point));
                                            elementPoints.Add(v);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    continue;
                }

                if (geometryObject is Mesh)
                {
                    foreach (XYZ point in (geometryObject as Mesh).Vertices)
                    {
                        elementPoints.Add(new Vector(trasform.OfPoint(point)));
                    }
                    continue;
                }

                if (geometryObject is Solid)
                {
                    foreach (TCFace face in GetSolidFaces(geometryObject as Solid, FacesType.ALL_FACES, elementId).GetAllFaces())
                    {
                        foreach (List<Curve> edges in face.CurveLoops)
                        {
                            foreach (Curve edge in edges)
                            {
                                foreach (XYZ point in edge.Tessellate())
                                {
                                    elementPoints.Add(new Vector(trasform.OfPoint(point)));
                                }
                            }
                        }
                    }
                }
            }

            return elementPoints;
        }

        /// <summary>
        /// Получение всех выпуклых многоугольников
        /// </summary>
        /// <param name="solid">солид</param>
        /// <param name="facesType">Тип возвращаемых поверхностей</param>
        /// <param name="elementId">id элемента</param>
        /// <returns>Содержит все поверхности и их 3d-вершины</returns>
        public static FacesContainer GetSolidFaces(Solid solid, FacesType facesType, int elementId)
        {
            // Sorts a solid's faces by normal without triangulation, volume checks or face-count
            // limits, keeping one TCFace per face.
            return GetSolidFacesByType(solid, facesType, elementId);
        }

        private static FacesContainer GetSolidFacesByType(Solid solid, FacesType facesType, int elementId)
        {
            var elementFaces = new List<TCFace>();

            // Every face, planar or curved, becomes one TCFace; faces whose normal has zero length
            // are dropped.
            foreach (Face f in solid.Faces)
            {
                TCFace face = new TCFace(f, solid, elementId);
                if (!face.Normal.IsZeroLength()) elementFaces.Add(face);
            }

            var verticalFaces = new List<TCFace>();
            var horizontalTopFaces = new List<TCFace>();
            var horizontalBottomFaces = new List<TCFace>();

            foreach (TCFace face in elementFaces)
            {
                XYZ faceNormal = face.Normal;

                // Same angle and sign tests as in GetFacesFromGeometryElement, so both paths put a
                // given normal into the same list.
                if (Math.Abs(Math.Acos(faceNormal.DotProduct(XYZ.BasisZ)) - 1.571) <= Constants.REVIT_EPS)
                {
                    verticalFaces.Add(face);
                }
                else if (faceNormal.Z < 0 + 1e-8)
                {
                    horizontalBottomFaces.Add(face);
                }
                else
                {
                    horizontalTopFaces.Add(face);
                }
            }

            var result = new FacesContainer();

            switch (facesType)
            {
                case FacesType.TOP_FACES:
                    {
                        foreach (TCFace tFace in horizontalTopFaces)
                        {
                            result.TopFaces.Add(tFace);
                        }
                        break;
                    }

                case FacesType.BOTTOM_FACES:
                    {
                        foreach (TCFace tFace in horizontalBottomFaces)
                        {
                            result.BottomFaces.Add(tFace);
                        }
                        break;
                    }

                case FacesType.SIDE_FACES:
                    {
                        foreach (TCFace tFace in verticalFaces)
                        {
                            result.SideFaces.Add(tFace);
                        }
                        break;
                    }

                case FacesType.ALL_FACES:
                    {
                        foreach (TCFace tFace in horizontalTopFaces)
                        {
                            result.TopFaces.Add(tFace);
                        }

                        foreach (TCFace tFace in horizontalBottomFaces)
                        {
                            result.BottomFaces.Add(tFace);
                        }

                        foreach (TCFace tFace in verticalFaces)
                        {
                            result.SideFaces.Add(tFace);
                        }
                        break;
                    }
            }

            return result;
        }

        /// <summary>
        /// Вычисление BoundingBox для объекта
        /// </summary>
        /// <param name="element">объект</param>
        /// <returns></returns>
        public static BoundingBoxXYZ GetBoundingBox(this Element element)
        {
            // Ignores Revit's stored box and rebuilds one from geometry points; returns null when
            // the element has no geometry or none of it yields points.
            return TryComputeBoundingBox(element);
        }

        /// <summary>
        /// Пытается вычислить BoundingBox вручную из геометрии элемента
        /// </summary>
        private static BoundingBoxXYZ TryComputeBoundingBox(Element element)
        {
            var points = new List<XYZ>();
            Options options = new Options();
            options.IncludeNonVisibleObjects = true; // Учитывать все геометрические объекты
            GeometryElement geometry = element.get_Geometry(options);

            if (geometry == null) return null; // Если геометрии нет, возвращаем null

            // Перебираем все геометрические объекты элемента
            foreach (GeometryObject geomObj in geometry)
            {
                // A solid contributes the tessellated points of its edges, so curved edges are
                // sampled and the box follows those samples.
                if (geomObj is Solid)
                {
                    Solid solid = geomObj as Solid;
                    {
                        foreach (Edge edge in solid.Edges)
                        {
                            points.AddRange(edge.Tessellate());
                        }
                    }
                }
                else if (geomObj is Curve)
                {
                    Curve curve = geomObj as Curve;
                    {
                        points.AddRange(curve.Tessellate());
                    }
                }
                else if (geomObj is GeometryInstance instance)
                {
                    // Если объект - экземпляр (например, вложенное семейство), обрабатываем его геометрию
                    GeometryElement instGeomElement = instance.GetInstanceGeometry();
                    // Instances without geometry are skipped; inside an instance, curves, solids
                    // and meshes are read but nested instances are not.
                    if (instGeomElement == null) continue;

                    foreach (GeometryObject instObj in instGeomElement)
                    {
                        if(instObj is Curve)
                        {
                            Curve curve = instObj as Curve;
                            {
                                points.AddRange(curve.Tessellate());
                            }
                        }
                        if(instObj is Solid)
                        {
                            Solid solid = instObj as Solid;
                            {
                                foreach (Edge edge in solid.Edges)
                                {
                                    points.AddRange(edge.Tessellate());
                                }
                            }
                        }
                        if (instObj is Mesh)
                        {
                            Mesh mesh = instObj as Mesh;
                            {
                                foreach(XYZ p in mesh.Vertices)
                                {
                                    points.Add(p);
                                }
                            }
                        }
                    }
                }
                else if (geomObj is Mesh)
                {
                    Mesh mesh = geomObj as Mesh;
                    foreach(var point in mesh.Vertices)
                    {
                        points.Add(point);
                    }
                }
            }
            return ComputeBoundingBoxXYZFromPoints(points);
        }

        /// <summary>
        /// Вычисляет BoundingBoxXYZ по списку точек
        /// </summary>
        private static BoundingBoxXYZ ComputeBoundingBoxXYZFromPoints(IEnumerable<XYZ> points)
        {
            // Axis-aligned minimum and maximum over all points, or null when there are none;
            // points (1,5,0) and (3,2,4) give Min (1,2,0) and Max (3,5,4).
            BoundingBoxXYZ bbox = null;
            if (points.Any())
            {
                double minX = double.PositiveInfinity, minY = double.PositiveInfinity, minZ = double.PositiveInfinity;
                double maxX = double.NegativeInfinity, maxY = double.NegativeInfinity, maxZ = double.NegativeInfinity;

                foreach (XYZ p in points)
                {
                    minX = Math.Min(minX, p.X);
                    minY = Math.Min(minY, p.Y);
                    minZ = Math.Min(minZ, p.Z);
                    maxX = Math.Max(maxX, p.X);
                    maxY = Math.Max(maxY, p.Y);
                    maxZ = Math.Max(maxZ, p.Z);
                }

                bbox = new BoundingBoxXYZ();
                bbox.Min = new XYZ(minX, minY, minZ);
                bbox.Max = new XYZ(maxX, maxY, maxZ);
            }

            return bbox;
        }

        /// <summary>
        /// geometry, computed, standard и их трансформации, притом не в центре координат
        /// </summary>
        /// <param name="element">объект</param>
        /// <param name="transform">трансформация объекта, find by id</param>
        /// <param name="activeView">активный вид</param>
        /// <returns></returns>
        public static Dictionary<string, BoundingBoxXYZ> GetElementBoundingBoxes(CloudElement element, Transform transform, View activeView)
        {
            // The dictionary always holds the keys "geometry", "computed" and "standard"; a value
            // is null when that source gives no box.
            var result = new Dictionary<string, BoundingBoxXYZ>();

            // Геометрия (Geometry)
            BoundingBoxXYZ geometryBbox = null;
            Options opts = new Options();
            // Uses default options, while TryComputeBoundingBox includes non-visible objects, so
            // the "geometry" and "computed" boxes can differ.
            var ge = element.Element.get_Geometry(opts);
            if (ge != null)
            {
                // Each box is rebuilt from all eight transformed corners, so under a rotation it
                // still holds the true minimum and maximum.
                geometryBbox = ge.GetBoundingBox();
                if (geometryBbox != null)
                {
                    geometryBbox = ElementsGetter.TransformBoundingBox(geometryBbox, transform);
                }
            }
            result.Add("geometry", geometryBbox);

            // Computed BoundingBoxXYZ
            BoundingBoxXYZ computedBbox = TryComputeBoundingBox(element.Element);
            if (computedBbox != null)
            {
                computedBbox = ElementsGetter.TransformBoundingBox(computedBbox, transform);
            }
            result.Add("computed", computedBbox);

            // Standard BoundingBoxXYZ
            BoundingBoxXYZ standardBbox = null;
            try
            {
                // Reads the view-dependent box with exceptions swallowed; a null activeView asks
                // Revit for the model box.
                standardBbox = element.Element.get_BoundingBox(activeView);
                if (standardBbox != null)
                {
                    standardBbox = ElementsGetter.TransformBoundingBox(standardBbox, transform);
                }
            }
            catch { }
            result.Add("standard", standardBbox);

            return result;
        }

        /// <summary>
        /// JSON строка
        /// </summary>
        /// <param name="boundingBoxXYZ">объект</param>
        /// <param name="transform">трансформация объекта, find by id</param>
        /// <param name="docTrans">смещение документа на котором находится объект, по умолчанию identity</param>
        /// <returns></returns>
        public static JObject BboxToJsonObject(BoundingBoxXYZ boundingBoxXYZ,
            Transform transform,
            Transform docTrans = null)
        {
            // A null box gives a null result; otherwise each stored corner is mapped by transform
            // first and by docTrans second.
            if (boundingBoxXYZ == null) return null;
            // A missing docTrans becomes identity, so only transform moves the corners.
            docTrans ??= Transform.Identity;

            return new JObject
            {
                { "min", new Library.Vector(docTrans.OfPoint(transform.OfPoint(boundingBoxXYZ.Min))).ToJsonObject() },
                { "max", new Library.Vector(docTrans.OfPoint(transform.OfPoint(boundingBoxXYZ.Max))).ToJsonObject() },
            };
        }

        /// <summary>
        /// Returns the colour as a 24-bit RGB integer with red in the high byte, or null for an
        /// invalid material id; Red 255, Green 128, Blue 0 gives "FF8000", which parses to
        /// 16744448.
        /// </summary>
        public static int? GetHexColor(this ElementId materialId, Document document)
        {
            Color color = null;

            if (materialId != ElementId.InvalidElementId)
            {
                Material mat = document.GetElement(materialId) as Material;
                color = mat.Color;

                Color patternColor = null;
                if (mat.SurfaceBackgroundPatternId != ElementId.InvalidElementId)
                {
                    FillPatternElement fpe = document.GetElement(mat.SurfaceBackgroundPatternId) as FillPatternElement;
                    // A solid-fill pattern supplies its own colour; any other pattern falls back
                    // to the material colour.
                    patternColor = fpe.GetFillPattern().IsSolidFill ? mat.SurfaceBackgroundPatternColor : color;
                }

                // The foreground pattern is checked second, so when both patterns are set its
                // colour wins.
                if (mat.SurfaceForegroundPatternId != ElementId.InvalidElementId)
                {
                    FillPatternElement fpe = document.GetElement(mat.SurfaceForegroundPatternId) as FillPatternElement;
                    patternColor = fpe.GetFillPattern().IsSolidFill ? mat.SurfaceForegroundPatternColor : color;
                }

                if (patternColor != null)
                {
                    // The pattern colour replaces the material colour only when its channel sum is
                    // neither 765 nor 0; a sum of 300 gives a dif of 465, so that pattern colour
                    // is used.
                    double dif = Math.Abs(patternColor.Red + patternColor.Green + patternColor.Blue - 765);
                    if (dif > 1e-8 && Math.Abs(dif - 765) > 1e-8)
                    {
                        color = patternColor;
                    }
                }
            }

            int? parsedValue = null;

            if (color != null)
            {
                string redHex = color.Red.ToString("X2");      // "X2" означает, что значение будет в HEX и дополнена до 2 цифр
                string greenHex = color.Green.ToString("X2");
                string blueHex = color.Blue.ToString("X2");
                string hexColor = redHex + greenHex + blueHex;

                try
                {
                    parsedValue = int.Parse(hexColor, System.Globalization.NumberStyles.HexNumber);
                }
                catch { }
            }

            return parsedValue;
        }

        /// <summary>
        /// Immutable record of a triangle's three vertices and material id, passed to the parallel
        /// loops in place of Revit mesh objects.
        /// </summary>
        public struct TriData
        {
            public readonly XYZ A;
            public readonly XYZ B;
            public readonly XYZ C;
            public readonly ElementId MaterialId;

            public TriData(XYZ a, XYZ b, XYZ c, ElementId materialId)
            {
                A = a;
                B = b;
                C = c;
                MaterialId = materialId;
            }
        }

        /// <summary>
        /// Chooses which lists of a FacesContainer are filled; ALL_FACES fills top, bottom and side
        /// together.
        /// </summary>
        public enum FacesType
        {
            BOTTOM_FACES,
            TOP_FACES,
            SIDE_FACES,
            ALL_FACES
        }

        /// <summary>
        /// All planar faces that share an orientation up to sign, together with the 2D frame used
        /// to project them and the merged surfaces built from them.
        /// </summary>
        private sealed class PlanarFaceOrientationGroup
        {
            public PlanarFaceOrientationGroup(XYZ normal)
            {
                Normal = normal;
                XAxis = XYZ.Zero;
                YAxis = XYZ.Zero;
                Faces = new List<PlanarFace>();
                MergedSurfaces = new List<MergedPlanarSurface>();
            }

            public XYZ Normal { get; }

            public XYZ XAxis { get; private set; }

            public XYZ YAxis { get; private set; }

            /// <summary>
            /// Reports merged areas once MergedSurfaces has entries and raw face areas before that,
            /// so its value depends on whether BuildMergedPlanarSurfaces has already run.
            /// </summary>
            public double TotalArea => MergedSurfaces.Count > 0
                ? MergedSurfaces.Sum(surface => surface.Area)
                : Faces.Sum(face => face.Area);

            public List<PlanarFace> Faces { get; }

            public List<MergedPlanarSurface> MergedSurfaces { get; }

            public void AddFace(PlanarFace face)
            {
                if (face == null)
                    return;

                // The frame comes from the first face's XVector and YVector; later faces reuse it,
                // so every projection in the group shares one frame.
                if (Faces.Count == 0)
                {
                    XAxis = GetNormalizedVector(face.XVector);
                    YAxis = GetNormalizedVector(face.YVector);

                    // If the first face's axes cannot be normalized, the frame is derived from the
                    // group normal instead.
                    if (XAxis.IsZeroLength() || YAxis.IsZeroLength())
                    {
                        GetPlaneBasis(Normal, out XYZ xAxis, out XYZ yAxis);
                        XAxis = xAxis;
                        YAxis = yAxis;
                    }
                }

                Faces.Add(face);
            }
        }

        /// <summary>
        /// One planar region ready for extrusion. PlaneNormal is the group orientation, FaceNormal
        /// the bucket's own facing direction, and Offset the plane's signed distance along
        /// PlaneNormal. ProfileLoops holds the outer loop first.
        /// </summary>
        private sealed class MergedPlanarSurface
        {
            public MergedPlanarSurface(XYZ planeNormal,
                XYZ faceNormal,
                XYZ planeOrigin,
                double offset,
                List<CurveLoop> profileLoops,
                double area,
                int sourceFaceCount)
            {
                PlaneNormal = planeNormal;
                FaceNormal = faceNormal;
                PlaneOrigin = planeOrigin;
                Offset = offset;
                // A null loop list is replaced by an empty one, so LoopCount can always be read.
                ProfileLoops = profileLoops ?? new List<CurveLoop>();
                Area = area;
                SourceFaceCount = sourceFaceCount;
            }

            public XYZ PlaneNormal { get; }

            public XYZ FaceNormal { get; }

            public XYZ PlaneOrigin { get; }

            public double Offset { get; }

            public List<CurveLoop> ProfileLoops { get; }

            public double Area { get; }

            public int SourceFaceCount { get; }

            public int LoopCount => ProfileLoops.Count;
        }

        /// <summary>
        /// A pair of opposite surfaces from one group, plus the derived measures the two ranking
        /// methods compare; FirstSurface is the one with the smaller offset.
        /// </summary>
        private sealed class SurfacePairCandidate
        {
            public SurfacePairCandidate(MergedPlanarSurface firstSurface,
                MergedPlanarSurface secondSurface,
                double distance,
                double groupTotalArea)
            {
                FirstSurface = firstSurface;
                SecondSurface = secondSurface;
                Distance = distance;
                GroupTotalArea = groupTotalArea;
            }

            public MergedPlanarSurface FirstSurface { get; }

            public MergedPlanarSurface SecondSurface { get; }

            public double Distance { get; }

            public double GroupTotalArea { get; }

            /// <summary>
            /// Matching profiles give 0, as with 2 loops and 2 loops; a slab face with one hole (2
            /// loops) against a face without holes (1 loop) gives 1.
            /// </summary>
            public int LoopDifference => Math.Abs(FirstSurface.LoopCount - SecondSurface.LoopCount);

            public int MinLoopCount => Math.Min(FirstSurface.LoopCount, SecondSurface.LoopCount);

            public double RelativeAreaDifference => GetRelativeDifference(FirstSurface.Area, SecondSurface.Area);

            public int TotalSourceFaceCount => FirstSurface.SourceFaceCount + SecondSurface.SourceFaceCount;

            public double MinArea => Math.Min(FirstSurface.Area, SecondSurface.Area);
        }

        /// <summary>
        /// Faces of one group that lie in the same plane and face the same way, with the first
        /// face's origin as the shared projection origin.
        /// </summary>
        private sealed class CoplanarFaceBucket
        {
            public CoplanarFaceBucket(double offset, XYZ faceNormal, XYZ planeOrigin)
            {
                Offset = offset;
                FaceNormal = faceNormal;
                PlaneOrigin = planeOrigin;
                Faces = new List<PlanarFace>();
            }

            public double Offset { get; }

            public XYZ FaceNormal { get; }

            public XYZ PlaneOrigin { get; }

            public List<PlanarFace> Faces { get; }
        }

        /// <summary>
        /// Triangle counterpart of PlanarFaceOrientationGroup; its frame always comes from
        /// GetPlaneBasis of the group normal.
        /// </summary>
        private sealed class TriangleOrientationGroup
        {
            public TriangleOrientationGroup(XYZ normal)
            {
                Normal = normal;
                XAxis = XYZ.Zero;
                YAxis = XYZ.Zero;
                Triangles = new List<TCTriangle>();
                MergedSurfaces = new List<MergedPlanarSurface>();
            }

            public XYZ Normal { get; }

            public XYZ XAxis { get; private set; }

            public XYZ YAxis { get; private set; }

            public double TotalArea => MergedSurfaces.Count > 0
                ? MergedSurfaces.Sum(surface => surface.Area)
                : Triangles.Sum(triangle => triangle.Area);

            public List<TCTriangle> Triangles { get; }

            public List<MergedPlanarSurface> MergedSurfaces { get; }

            public void AddTriangle(TCTriangle triangle)
            {
                // Rejected triangles are not stored, so the frame is set when the first accepted
                // triangle arrives.
                if (triangle == null || triangle.Normal.IsZeroLength() || triangle.Points.Count < 3)
                    return;

                if (Triangles.Count == 0)
                {
                    GetPlaneBasis(Normal, out XYZ xAxis, out XYZ yAxis);
                    XAxis = xAxis;
                    YAxis = yAxis;
                }

                Triangles.Add(triangle);
            }
        }

        /// <summary>
        /// Triangles of one group that lie in the same plane and face the same way, with the first
        /// triangle's first point as the projection origin.
        /// </summary>
        private sealed class CoplanarTriangleBucket
        {
            public CoplanarTriangleBucket(double offset, XYZ faceNormal, XYZ planeOrigin)
            {
                Offset = offset;
                FaceNormal = faceNormal;
                PlaneOrigin = planeOrigin;
                Triangles = new List<TCTriangle>();
            }

            public double Offset { get; }

            public XYZ FaceNormal { get; }

            public XYZ PlaneOrigin { get; }

            public List<TCTriangle> Triangles { get; }
        }
    }
}
