/*
 * Gathers the building elements of a Revit document and registers them in the dictionaries of a
 * CloudArchitecture: levels, spaces, rooms, walls, curtain walls and systems, room separators,
 * columns, windows, doors, slabs, sloped elements and generic models. Collect first builds floors
 * from levels, then fetches elements through ElementsGetter, optionally limited to the settings'
 * bounding box, and CollectArchitectureElements sorts them by category id into local lists before
 * processing each group in a fixed order. Curtain walls and systems run before regular walls,
 * windows and doors because ProcessCurtainChildren moves their panels into GenericWindows and
 * records panel ids that later steps skip. Slab family instances and unrecognised walls fall back
 * to CloudGenericModel, which is why generic models are processed last. Most per-element failures
 * are swallowed, so one bad element does not stop the run.
 */
using MoreLinq;
using Serilog;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using ZalroZa.DB;
using ZalroZa.Library;
using ZalroZa.Utils;

namespace ZalroZa.Building.Architecture
{
    using static MoreLinq.Extensions.MaxByExtension;

    /// <summary>
    /// Holds no state of its own besides the target architecture. Every step checks the target
    /// dictionaries before adding, so elements already registered there are skipped rather than
    /// added again.
    /// </summary>
    internal class ElementsCollector
    {
        /// <summary>
        /// Numeric category id handled in the same way as OST_CurtaSystem: it sends elements to the
        /// curtain-system list and marks sloped walls as insulating in ProcessWall.
        /// </summary>
        private const int CurtainSystemLikeCategoryId = -2000090;

        /// <summary>
        /// Target model; every collected object is added to one of its dictionaries.
        /// </summary>
        private CloudArchitecture _Architecture;

        private CloudDocument _Document => _Architecture.CloudDocument;

        /// <summary>
        /// Tolerance for face tilt: π/180/10 radians is 0.1 degree, about 0.001745 rad. Slab top
        /// faces tilted more than this count as sloped.
        /// </summary>
        private readonly double _AngleDelta = Math.PI / 180 / 10;

        /// <summary>
        /// Only stores the reference; nothing is read from the architecture until Collect runs.
        /// </summary>
        public ElementsCollector(CloudArchitecture cloudArchitecture)
        {
            _Architecture = cloudArchitecture;
        }

        /// <summary>
        /// All work runs synchronously on the calling thread, and the returned task is already
        /// completed. Levels are collected first, so that the rooms step can test
        /// ArchitectureFloors for IsSpaceFloor.
        /// </summary>
        public Task Collect()
        {
            Stopwatch sw = Stopwatch.StartNew();

            CollectLevels();

            // Without a model bounding box in the settings, null is passed to ElementsGetter.
            // Otherwise the stored Min and Max corners are converted into a Revit BoundingBoxXYZ.
            var boundingBox = _Architecture.Settings.ModelBoundingBox == null ? null
                : new Autodesk.Revit.DB.BoundingBoxXYZ
                {
                    Max = _Architecture.Settings.ModelBoundingBox.Max.ToRevitXYZ(),
                    Min = _Architecture.Settings.ModelBoundingBox.Min.ToRevitXYZ()
                };

            Log.Debug("Получаем элементы пересекающиеся с BoundingBox");
            var allElements = ElementsGetter.GetElements(_Document, boundingBox, _Architecture);

            CollectArchitectureElements(allElements);

            sw.Stop();
            // Logs whole seconds rounded by F0 together with only the millisecond component
            // (0–999) of the elapsed time. For example, 72.6 s is logged as "73s : 600ms".
            Log.Debug("Время сбора модели {Seconds:F0}s : {Milliseconds}ms", sw.Elapsed.TotalSeconds, sw.Elapsed.Milliseconds);
            return Task.CompletedTask;
        }

        /// <summary>
        /// A level whose UniqueId, joined with the id of its document, is already a key in
        /// ArchitectureFloors is skipped. A level whose CloudFloor constructor throws is silently
        /// left out.
        /// </summary>
        private void CollectLevels()
        {
            Interface.Forms.ProgressBar.Instance.SetText(Resources.Messages.CollectStep1);
            // The phase settings are passed on, so only levels visible under the selected phase
            // filter are returned.
            var levels = _Document.GetElements(Autodesk.Revit.DB.BuiltInCategory.OST_Levels
                , _Architecture.Settings.SelectedPhase, _Architecture.Settings.DontGetOtherPhasesElements, false);
            Log.Debug("Сбор уровней. Количество {Number}", levels.Count);
            foreach (CloudElement level in levels)
            {
                try
                {
                    // The key combines the element UniqueId with the document id, so equal
                    // UniqueIds coming from different documents do not collide.
                    if (_Architecture.ArchitectureFloors.ContainsKey(level.Element.UniqueId + _Architecture.CloudDocument.GetDocId(level.Document)))
                    {
                        continue;
                    }

                    CloudFloor cloudFloor = new CloudFloor(level, _Architecture);
                    _Architecture.ArchitectureFloors.Add(cloudFloor.GUID, cloudFloor);
                }
                catch 
                {
                }
            }
        }

        /// <summary>
        /// Sorts the mixed element list into per-category buckets and then builds cloud objects
        /// group by group. The order of the groups matters: curtain processing fills sets and
        /// dictionaries that the wall, window and door steps read, and the slab step adds to
        /// architectureModels before it is consumed.
        /// </summary>
        private void CollectArchitectureElements(List<Autodesk.Revit.DB.Element> allElements)
        {
            Log.Debug("Сбор типов элементов");
            var sw = new Stopwatch();

            // Типы стен
            var allWallTypes = new Autodesk.Revit.DB.FilteredElementCollector(_Document.RevitDocument)
                .OfClass(typeof(Autodesk.Revit.DB.WallType)).Cast<Autodesk.Revit.DB.WallType>().Where(wallType => !_Architecture.ExistingWallTypes.ContainsKey(wallType.Name));
            // Where is evaluated lazily during this loop, so each name is checked against the
            // dictionary as it is reached. If two wall types share a name, the first one
            // enumerated is kept and the second is skipped instead of making Add throw.
            foreach (Autodesk.Revit.DB.WallType wallType in allWallTypes)
            {
                _Architecture.ExistingWallTypes.Add(wallType.Name, wallType);
            }

            // Типы перекрытий
            var allSlabTypes = new Autodesk.Revit.DB.FilteredElementCollector(_Architecture.CloudDocument.RevitDocument)
                .OfClass(typeof(Autodesk.Revit.DB.FloorType)).Cast<Autodesk.Revit.DB.FloorType>().Where(floorType => !_Architecture.ExistingSlabTypes.ContainsKey(floorType.Name));
            // Floor types follow the same rule: the first type with a given name wins.
            foreach (Autodesk.Revit.DB.FloorType floorType in allSlabTypes)
            {
                _Architecture.ExistingSlabTypes.Add(floorType.Name, floorType);
            }

            Log.Debug("Сортируем элементы пересекающиеся с BoundingBox");
            // Buckets filled by the category switch below. Elements of categories not listed there
            // are dropped.
            var architectureModels = new List<CloudElement>();
            var wallElements = new List<CloudElement>();
            var roomSeparators = new List<CloudElement>();
            var columns = new List<CloudElement>();
            // Windows and doors are keyed by UniqueId, so an element returned twice is kept only
            // once. The curtain step also removes panel entries from these dictionaries.
            var groupedWindows = new Dictionary<string, CloudElement>();
            var groupedDoors = new Dictionary<string, CloudElement>();
            var slabs = new List<CloudElement>();
            var spaces = new List<CloudElement>();
            var rooms = new List<CloudElement>();
            var curtainSystems = new List<CloudElement>();

            Log.Debug("Кол-во элементов {AllElementsCount}", allElements.Count);

            foreach (var element in allElements)
            {
                int elementId = element.Id.IntegerValue;

                // Import instances are kept only when their category name equals the exact string
                // below. They then go straight to the generic-model bucket; every other import is
                // ignored.
                if (element is Autodesk.Revit.DB.ImportInstance)
                {
                    if (element.Category != null && element.Category.Name == "Example Campus_Shallow Triangle.dwg")
                    {
                        architectureModels.Add(_Document.GetElement(element));
                    }
                }
                else
                {
                    var category = element.Category;
                    // Elements without a category cannot be classified and are skipped with a
                    // debug entry.
                    if (category == null)
                    {
                        Log.Debug("Категория null, элемент {IdIntegerValue}", element.Id.IntegerValue);
                        continue;
                    }

                    CloudElement cloudElement;
                    try
                    {
                        // Wrapping can throw for a single element; the error is logged with the
                        // element and category ids, and only that element is skipped.
                        cloudElement = _Document.GetElement(element);
                    }
                    catch (Exception e)
                    {
                        Log.Error(e, "[B-EX] eId={EId}, catId={IdIntegerValue}", elementId, category.Id.IntegerValue);
                        continue;
                    }

                    int catId = category.Id.IntegerValue;

                    // Dispatch on the raw integer category id. Because CurtainSystemLikeCategoryId
                    // is a plain int constant, it can sit beside the BuiltInCategory casts as a
                    // case label.
                    switch (catId)
                    {
                        case (int)Autodesk.Revit.DB.BuiltInCategory.OST_GenericModel:
                        case (int)Autodesk.Revit.DB.BuiltInCategory.OST_Ramps:
                        case (int)Autodesk.Revit.DB.BuiltInCategory.OST_Mass:
                            {
                                // Mass elements are accepted only when they are family instances.
                                // Generic models and ramps are accepted whatever their class.
                                if (catId == (int)Autodesk.Revit.DB.BuiltInCategory.OST_Mass && !(cloudElement.Element is Autodesk.Revit.DB.FamilyInstance))
                                {
                                    continue;
                                }

                                architectureModels.Add(cloudElement);
                                break;
                            }
                        case (int)Autodesk.Revit.DB.BuiltInCategory.OST_Walls:
                            {
                                wallElements.Add(cloudElement);
                                break;
                            }
                        case (int)Autodesk.Revit.DB.BuiltInCategory.OST_RoomSeparationLines:
                        case (int)Autodesk.Revit.DB.BuiltInCategory.OST_MEPSpaceSeparationLines:
                            {
                                roomSeparators.Add(cloudElement);
                                break;
                            }
                        case (int)Autodesk.Revit.DB.BuiltInCategory.OST_Columns:
                        case (int)Autodesk.Revit.DB.BuiltInCategory.OST_StructuralColumns:
                            {
                                columns.Add(cloudElement);
                                break;
                            }
                        case (int)Autodesk.Revit.DB.BuiltInCategory.OST_Windows:
                            {
                                // Duplicate window occurrences are skipped through continue, which
                                // moves on to the next element of the outer loop.
                                if (groupedWindows.ContainsKey(cloudElement.Element.UniqueId))
                                {
                                    continue;
                                }

                                groupedWindows[cloudElement.Element.UniqueId] = cloudElement;
                                break;
                            }
                        case (int)Autodesk.Revit.DB.BuiltInCategory.OST_Doors:
                            {
                                if (groupedDoors.ContainsKey(cloudElement.Element.UniqueId))
                                {
                                    continue;
                                }

                                groupedDoors[cloudElement.Element.UniqueId] = cloudElement;
                                break;
                            }
                        // Floors, roofs, ceilings and structural foundations are all treated as
                        // slabs. The slab step later decides, from their top faces, whether each
                        // one is flat or sloped.
                        case (int)Autodesk.Revit.DB.BuiltInCategory.OST_Floors:
                        case (int)Autodesk.Revit.DB.BuiltInCategory.OST_Roofs:
                        case (int)Autodesk.Revit.DB.BuiltInCategory.OST_Ceilings:
                        case (int)Autodesk.Revit.DB.BuiltInCategory.OST_StructuralFoundation:
                            { 
                                slabs.Add(cloudElement);
                                break;
                            }
                        case (int)Autodesk.Revit.DB.BuiltInCategory.OST_MEPSpaces:
                            { 
                                spaces.Add(cloudElement);
                                break;
                            }
                        case (int)Autodesk.Revit.DB.BuiltInCategory.OST_Rooms:
                            { 
                                rooms.Add(cloudElement);
                                break;
                            }
                        // Curtain systems, together with the extra category id, go to their own
                        // list, which ProcessCurtainSystem handles after the curtain walls.
                        case (int)Autodesk.Revit.DB.BuiltInCategory.OST_CurtaSystem:
                        case CurtainSystemLikeCategoryId:
                            { 
                                curtainSystems.Add(cloudElement);
                                break;
                            }
                    }
                }
            }

            // Пространства
            Interface.Forms.ProgressBar.Instance.SetText(Resources.Messages.CollectStep2);
            Log.Debug("Сбор пространств. Количество {Number}", spaces.Count);
            sw.Restart();
            // Spaces are wrapped in CloudRoom, the same class used for rooms, but are stored in
            // the separate Spaces dictionary.
            foreach (CloudElement spaceCloudElement in spaces)
            {
                if (_Architecture.Spaces.ContainsKey(spaceCloudElement.Element.UniqueId))
                {
                    continue;
                }

                // Spaces with an area below 1e-8 are treated as degenerate and left out.
                if ((spaceCloudElement.Element as Autodesk.Revit.DB.SpatialElement).Area < 1e-8)
                {
                    continue; // Мусорное пространство
                }
                try
                {
                    var cloudSpace = new CloudRoom(spaceCloudElement, _Architecture);
                    _Architecture.Spaces.Add(cloudSpace.GUID, cloudSpace);
                }
                catch
                {
                }
            }
            sw.Stop();
            // The divisor is held at a minimum of 1 to avoid dividing by zero. Because
            // ElapsedMilliseconds is a long, the per-element figure is truncated, e.g. 250 ms over
            // 100 spaces logs 2.
            int n = spaces.Count > 0 ? spaces.Count : 1;
            Log.Debug("Пространства собраны. (Время: {Milliseconds:F0}ms, {MsPerElement:F2}ms на элемент)", sw.ElapsedMilliseconds, sw.ElapsedMilliseconds / n);

            // Помещения
            Interface.Forms.ProgressBar.Instance.SetText(Resources.Messages.CollectStep3);
            Log.Debug("Сбор помещений. Количество {Number}", rooms.Count);
            sw.Restart();
            foreach (CloudElement roomCloudElement in rooms)
            {
                if (_Architecture.Rooms.ContainsKey(roomCloudElement.Element.UniqueId))
                {
                    continue;
                }

                if ((roomCloudElement.Element as Autodesk.Revit.DB.SpatialElement).Area < 1e-8)
                {
                    continue; // Мусорное пространство
                }
                try
                {
                    var cloudRoom = new CloudRoom(roomCloudElement, _Architecture);
                    _Architecture.Rooms.Add(cloudRoom.GUID, cloudRoom);
                }
                catch 
                {
                }
            }
            sw.Stop();
            n = rooms.Count > 0 ? rooms.Count : 1;
            Log.Debug("Помещения собраны. (Время: {Milliseconds:F0}ms, {MsPerElement:F2}ms на элемент)", sw.ElapsedMilliseconds, sw.ElapsedMilliseconds / n);
            // The counts here are of candidate elements found, not of objects created. The run
            // aborts only when the bounding box yielded neither rooms nor spaces and no collected
            // floor has IsSpaceFloor set.
            if (rooms.Count == 0 && spaces.Count == 0)
            {
                if (!_Architecture.ArchitectureFloors.Any(x => x.Value.IsSpaceFloor))
                {
                    throw new ApplicationException("There are no spaces, rooms and marked levels to collect spaces in project.");
                }
            }

            // A wall counts as a curtain wall only when it is a Revit Wall with a non-null
            // CurtainGrid. Curtain systems and other elements test false.
            bool IsCurtainWall(CloudElement candidate)
            {
                var wall = candidate.Element as Autodesk.Revit.DB.Wall;
                return wall != null && wall.CurtainGrid != null;
            }

            // Витражки
            wallElements.AddRange(_Architecture.GenericWalls.Values);
            // MoreLinq Partition splits the sequence by the predicate into curtain walls (true)
            // and every other element (false).
            var (curtainWallsEnumerable, regularWallsEnumerable) = wallElements.Partition(IsCurtainWall);
            // Filled by ProcessCurtainChildren with UniqueIds of curtain panels categorised as
            // doors or walls. Panel walls recorded here are skipped by the regular-wall loop.
            var curtainPanelDoors = new HashSet<string>();
            var curtainPanelWalls = new HashSet<string>();
            Interface.Forms.ProgressBar.Instance.SetText(Resources.Messages.CollectStep4);
            // Materialised once so that the count logged and the loop below use the same array.
            var gridWalls = curtainWallsEnumerable.ToArray();
            Log.Debug("Сбор витражей. Количество {Number}", curtainSystems.Count + gridWalls.Length);
            sw.Restart();
            foreach (CloudElement wall in gridWalls)
            {
                // Walls whose UniqueId is already a key in GenericWalls are not processed as
                // curtain walls here.
                if (_Architecture.GenericWalls.ContainsKey(wall.Element.UniqueId))
                {
                    continue;
                }
                // For a vertical curtain wall this also turns its panels into GenericWindows
                // entries. That must happen before the window step merges GenericWindows into
                // groupedWindows.
                ProcessCurtainWall(wall, groupedWindows, groupedDoors, curtainPanelWalls, curtainPanelDoors);
            }
            foreach (CloudElement curtainSystem in curtainSystems)
            {
                // Curtain systems run after curtain walls and share the same panel bookkeeping
                // collections.
                ProcessCurtainSystem(curtainSystem, groupedWindows, groupedDoors, curtainPanelWalls, curtainPanelDoors);
            }
            sw.Stop();
            n = curtainSystems.Count + gridWalls.Length;
            n = n > 0 ? n : 1;
            Log.Debug("Витражи собраны. (Время: {Milliseconds:F0}ms, {MsPerElement:F2}ms на элемент)", sw.ElapsedMilliseconds, sw.ElapsedMilliseconds / n);

            // Обычные стены
            wallElements.AddRange(_Architecture.GenericWalls.Values);
            var walls = regularWallsEnumerable.ToArray();
            Log.Debug("Сбор стен. Количество {Number}", walls.Length);
            sw.Restart();
            // Runs after all curtain processing, so curtainPanelWalls is complete when each wall
            // is checked against it.
            foreach (CloudElement wall in walls)
            {
                // Walls recorded as curtain panels were already registered as windows, so they are
                // not built again as regular walls.
                if (curtainPanelWalls.Contains(wall.Element.UniqueId))
                {
                    continue;
                }

                ProcessRegularWall(wall);
            }
            sw.Stop();
            n = walls.Length != 0 ? walls.Length : 1;
            Log.Debug("Стены собраны. (Время: {Milliseconds:F0}ms, {MsPerElement:F2}ms на элемент)", sw.ElapsedMilliseconds, sw.ElapsedMilliseconds / n);

            // Разделители помещений
            Interface.Forms.ProgressBar.Instance.SetText(Resources.Messages.CollectStep5);
            Log.Debug("Сбор разделителей. Количество {Count}", roomSeparators.Count);
            foreach (CloudElement roomSeparator in roomSeparators)
            {
                // Separators already registered under their UniqueId are skipped, and a separator
                // whose constructor throws is left out.
                if (_Architecture.RoomSeparationLines.ContainsKey(roomSeparator.Element.UniqueId))
                {
                    continue;
                }
                try
                {
                    var cloudRoomSeparationLine = new CloudRoomSeparationLine(roomSeparator, _Architecture);
                    _Architecture.RoomSeparationLines.Add(cloudRoomSeparationLine.GUID, cloudRoomSeparationLine);
                }
                catch 
                {
                }
            }

            // Колонны
            Interface.Forms.ProgressBar.Instance.SetText(Resources.Messages.CollectStep6);
            // Generic columns registered earlier are processed together with the columns found in
            // this run; duplicates are skipped by UniqueId.
            columns.AddRange(_Architecture.GenericColumns.Values);
            Log.Debug("Сбор колонн. Количество {Count}", columns.Count);
            foreach (CloudElement column in columns)
            {
                if (_Architecture.Columns.ContainsKey(column.Element.UniqueId))
                {
                    continue;
                }
                try
                {
                    var cloudColumn = new CloudColumn(column, _Architecture);
                    _Architecture.Columns.Add(cloudColumn.GUID, cloudColumn);
                }
                catch
                {
                }
            }

            // Окна
            Interface.Forms.ProgressBar.Instance.SetText(Resources.Messages.CollectStep7);
            // Panels added to GenericWindows by the curtain step, and any earlier entries, join
            // the windows found here. A key that is already present keeps the version found in
            // this run.
            foreach (var windowOrDoor in _Architecture.GenericWindows)
            {
                if (!groupedWindows.ContainsKey(windowOrDoor.Key))
                {
                    groupedWindows.Add(windowOrDoor.Key, windowOrDoor.Value);
                }
            }
            Log.Debug("Сбор окон. Количество {Count}", groupedWindows.Count);
            sw.Restart();
            // Each window becomes either a SlopedElement or a CloudWindow, depending on the tilt
            // of its orientation. Any exception in between drops that window only.
            foreach (CloudElement windowCloudElement in groupedWindows.Values)
            {
                var timer = new Stopwatch();
                timer.Start();

                string uniqueId = windowCloudElement.Element.UniqueId;
                Log.Debug("Окно: " + uniqueId);

                // Computed before the try block, so an exception thrown here is not caught by the
                // per-window handler.
                bool isVoid = CloudOpening.IsVoidOpening(windowCloudElement);

                try
                {
                    Log.Debug("Собираем пов-ти.");
                    var faces = GeometryUtils.GetElementFaces(windowCloudElement.Element, GeometryUtils.FacesType.ALL_FACES, false, true, Autodesk.Revit.DB.ShellLayerType.Exterior, true, false);
                    var normal = GeometryUtils.GetElementOrientation(windowCloudElement.Element);
                    HashSet<TCFace> windowFaces = faces.GetAllFaces();
                    // Windows without any planar face are skipped, because both the tilt test and
                    // SlopedElement rely on a planar face.
                    if (!windowFaces.Any(x => x.RevitFace is not null && x.RevitFace is Autodesk.Revit.DB.PlanarFace))
                    {
                        timer.Stop();
                        continue;
                    }
                    // MoreLinq MaxBy yields every face tied for the largest area, and
                    // FirstOrDefault takes the first of them.
                    TCFace faceWithMaxArea = windowFaces.Where(x => x.RevitFace is not null && x.RevitFace is Autodesk.Revit.DB.PlanarFace).MaxBy(f => f.Area).FirstOrDefault();
                    // A zero-length orientation from the element is replaced by the normal of the
                    // largest planar face, when one exists.
                    if (normal.IsZeroLength())
                    {
                        if (faceWithMaxArea is not null)
                        {
                            normal = faceWithMaxArea.Normal;
                        }
                    }

                    // Tilt test on the Z component of the unit normal. A wall window facing
                    // (1,0,0) gives 0 and a flat skylight facing (0,0,1) gives 1, so both are
                    // ordinary; a normal of (0,0.707,0.707) gives 0.707 and is sloped.
                    bool isSlopedWindow = Math.Abs(normal.Z) > 0.1 && Math.Abs(normal.Z) < 0.9;

                    // Instances of families whose name contains this string, and panels whose host
                    // has this integer id, are always treated as ordinary windows, whatever their
                    // normal.
                    if (windowCloudElement.Element is Autodesk.Revit.DB.FamilyInstance && (windowCloudElement.Element as Autodesk.Revit.DB.FamilyInstance).Symbol.FamilyName.Contains("BFK_Lichtkuppel_ebenenbasiert"))
                    {
                        isSlopedWindow = false;
                    }
                    if (windowCloudElement.Element is Autodesk.Revit.DB.Panel && (windowCloudElement.Element as Autodesk.Revit.DB.Panel).Host.Id.IntegerValue == 1295767)
                    {
                        isSlopedWindow = false;
                    }

                    if (isSlopedWindow)
                    {
                        Log.Debug("Отнесли к наклонным элементам.");
                        // Sloped windows are deduplicated against SlopedElements by UniqueId, and
                        // ordinary windows against Windows.
                        if (_Architecture.SlopedElements.ContainsKey(windowCloudElement.Element.UniqueId))
                        {
                            timer.Stop();
                            continue;
                        }
                        var cloudSlopedWindow = new SlopedElement(windowCloudElement.Element.UniqueId, windowCloudElement, faceWithMaxArea, SlopedElement.SlopedElementType.WINDOW, faces, _Architecture, isVoid);
                        if (cloudSlopedWindow == null)
                        {
                            Log.Debug("Не собрали наклонный элемент.");
                            timer.Stop();
                            continue;
                        }
                        _Architecture.SlopedElements.Add(cloudSlopedWindow.GUID, cloudSlopedWindow);
                    }
                    else
                    {
                        Log.Debug("Отнесли к окнам.");
                        if (_Architecture.Windows.ContainsKey(windowCloudElement.Element.UniqueId))
                        {
                            timer.Stop();
                            continue;
                        }
                        var cloudWindow = new CloudWindow(windowCloudElement, _Architecture, faces, isVoid);
                        _Architecture.Windows.Add(cloudWindow.GUID, cloudWindow);
                    }
                }
                catch
                {
                }
                timer.Stop();
                Log.Debug($"Время сбора: {timer.Elapsed.TotalSeconds} сек.");
            }
            sw.Stop();
            n = groupedWindows.Count > 0 ? groupedWindows.Count : 1;
            Log.Debug("Окна собраны. (Время: {Milliseconds:F0}ms, {MsPerElement:F2}ms на элемент)", sw.ElapsedMilliseconds, sw.ElapsedMilliseconds / n);

            // Двери
            foreach (var windowOrDoor in _Architecture.GenericDoors)
            {
                if (!groupedDoors.ContainsKey(windowOrDoor.Key))
                {
                    groupedDoors.Add(windowOrDoor.Key, windowOrDoor.Value);
                }
            }

            Interface.Forms.ProgressBar.Instance.SetText(Resources.Messages.CollectStep8);
            Log.Debug("Сбор дверей. Количество {Count}", groupedDoors.Count);
            sw.Restart();
            // Doors follow the window flow, except that tilt is taken only from the largest planar
            // face and no element orientation is queried.
            foreach (CloudElement doorCloudElement in groupedDoors.Values)
            {
                var timer = new Stopwatch();
                timer.Start();

                string uniqueId = doorCloudElement.Element.UniqueId;
                Log.Debug("Дверь: " + uniqueId);

                bool isVoid = CloudOpening.IsVoidOpening(doorCloudElement);

                try
                {
                    Log.Debug("Собираем пов-ти.");
                    // The fourth argument differs from the window call (false here, true there);
                    // the remaining face options are the same.
                    var faces = GeometryUtils.GetElementFaces(doorCloudElement.Element, GeometryUtils.FacesType.ALL_FACES, false, false, Autodesk.Revit.DB.ShellLayerType.Exterior, true, false);
                    bool isSlopedDoor = false;
                    HashSet<TCFace> doorFaces = faces.GetAllFaces();
                    if (!doorFaces.Any(x => x.RevitFace is not null && x.RevitFace is Autodesk.Revit.DB.PlanarFace))
                    {
                        timer.Stop();
                        continue;
                    }

                    TCFace faceWithMaxArea = doorFaces.Where(x => x.RevitFace is not null && x.RevitFace is Autodesk.Revit.DB.PlanarFace).MaxBy(f => f.Area).FirstOrDefault();
                    if (faceWithMaxArea is not null)
                    {
                        var normal = faceWithMaxArea.Normal;
                        // Same 0.1 to 0.9 band on |Z| as for windows. If no planar face wins, the
                        // door stays non-sloped.
                        isSlopedDoor = Math.Abs(normal.Z) > 0.1 && Math.Abs(normal.Z) < 0.9;
                    }

                    if (isSlopedDoor)
                    {
                        Log.Debug("Отнесли к наклонным элементам.");
                        if (_Architecture.SlopedElements.ContainsKey(doorCloudElement.Element.UniqueId))
                        {
                            timer.Stop();
                            continue;
                        }
                        var cloudSlopedDoor = new SlopedElement(doorCloudElement.Element.UniqueId, doorCloudElement, faceWithMaxArea, SlopedElement.SlopedElementType.DOOR, faces, _Architecture, isVoid);
                        if (cloudSlopedDoor == null)
                        {
                            Log.Debug("Не собрали наклонный элемент.");
                            timer.Stop();
                            continue;
                        }
                        _Architecture.SlopedElements.Add(cloudSlopedDoor.GUID, cloudSlopedDoor);
                    }
                    else
                    {
                        Log.Debug("Отнесли к дверям.");
                        if (_Architecture.Doors.ContainsKey(doorCloudElement.Element.UniqueId))
                        {
                            timer.Stop();
                            continue;
                        }
                        var cloudDoor = new CloudDoor(doorCloudElement, _Architecture, faces, isVoid);
                        _Architecture.Doors.Add(cloudDoor.GUID, cloudDoor);
                    }
                }
                catch
                {
                }
                timer.Stop();
                Log.Debug($"Время сбора: {timer.Elapsed.TotalSeconds} сек.");
            }
            sw.Stop();
            n = groupedDoors.Count > 0 ? groupedDoors.Count : 1;
            Log.Debug("Двери собраны. (Время: {Milliseconds:F0}ms, {MsPerElement:F2}ms на элемент)", sw.ElapsedMilliseconds, sw.ElapsedMilliseconds / n);

            // Перекрытия
            Interface.Forms.ProgressBar.Instance.SetText(Resources.Messages.CollectStep9);
            // Generic slabs registered earlier are merged into the slab list before processing.
            slabs.AddRange(_Architecture.GenericSlabs.Values);
            Log.Debug("Сбор перекрытий. Количество {Number}", slabs.Count);
            foreach (CloudElement slab in slabs)
            {
                var timer = new Stopwatch();
                timer.Start();

                string uniqueId = slab.Element.UniqueId;
                // Family-instance slabs are not analysed here; they are moved to the generic-model
                // list handled in the last step.
                if (slab.Element is Autodesk.Revit.DB.FamilyInstance)
                {
                    timer.Stop();
                    architectureModels.Add(slab);
                    continue;
                }
                try
                {
                    // This call asks for faces split so that TopFaces is filled, and the slab's
                    // own geometry is merged with the faces of any curtain-grid panels and
                    // mullions.
                    var faces = GeometryUtils.GetElementFaces(slab.Element, GeometryUtils.FacesType.ALL_FACES, true, false, Autodesk.Revit.DB.ShellLayerType.Exterior, true, true);
                    faces.Absorb(GetCurtainSlabFaces(slab));

                    TCFace topFaceMax = null;
                    var slopFlag = false;

                    TCFace curSource = null;

                    // A single pass finds curSource, the largest top face of any tilt, and
                    // topFaceMax, the largest top face tilted more than _AngleDelta. It also sets
                    // slopFlag if any top face is triangulated or tilted.
                    foreach (TCFace tfc in faces.TopFaces)
                    {
                        if (tfc.TriangleFace != null)
                        {
                            slopFlag = true;
                        }
                        if (curSource == null || curSource.Area < tfc.Area)
                        {
                            curSource = tfc;
                        }
                        // AngleTo returns 0..π, so a face pointing straight up gives 0 and a
                        // downward face gives π. Both up and down faces count as tilted only when
                        // they differ from the vertical by more than 0.1 degree.
                        double angle = tfc.Normal.AngleTo(Autodesk.Revit.DB.XYZ.BasisZ);
                        slopFlag = slopFlag || (Math.Abs(angle) > _AngleDelta && (slab.BuiltInCategory != Autodesk.Revit.DB.BuiltInCategory.OST_Windows));

                        // Elements whose category is windows never count as tilted here, so they
                        // cannot set topFaceMax.
                        if (Math.Abs(angle) > _AngleDelta && (slab.BuiltInCategory != Autodesk.Revit.DB.BuiltInCategory.OST_Windows))
                        {
                            if (topFaceMax is null || topFaceMax.Area < tfc.Area)
                            {
                                topFaceMax = tfc;
                            }
                        }
                    }
                    // A slab without any top face is skipped.
                    if (curSource is null)
                    {
                        timer.Stop();
                        continue;
                    }

                    bool slope = false;
                    if (curSource != null)
                    {
                        slope = Math.Abs(curSource.Normal.AngleTo(Autodesk.Revit.DB.XYZ.BasisZ)) > _AngleDelta && (slab.BuiltInCategory != Autodesk.Revit.DB.BuiltInCategory.OST_Windows);
                    }

                    slope = slope || slopFlag;
                    // Roofs start out as sloped even when every top face is flat. The ratio test
                    // below still needs a tilted top face for them to stay sloped.
                    if (!slope && slab.Element is Autodesk.Revit.DB.RoofBase)
                    {
                        slope = true;
                    }

                    // A slope is kept only when a tilted top face exists and the largest top face
                    // is less than five times its area. With a largest face of 50 and a tilted
                    // face of 20, the ratio is 2.5 and the slab stays sloped; with 100 against 10,
                    // the ratio is 10 and it becomes a flat CloudSlab.
                    if (slope && topFaceMax != null && curSource.Area / topFaceMax.Area < 5)
                    {
                        // If the largest face is neither parallel nor anti-parallel to the tilted
                        // face (within 0.1 degree), the tilted face becomes the source. For
                        // example, a flat 50 m² face next to a 30° face leads to the 30° face
                        // being used.
                        if (curSource.Normal.AngleTo(topFaceMax.Normal) > _AngleDelta && curSource.Normal.AngleTo(topFaceMax.Normal.Negate()) > _AngleDelta)
                        {
                            curSource = topFaceMax;
                        }
                    }
                    else
                    {
                        slope = false;
                    }

                    if (slope)
                    {
                        if (_Architecture.SlopedElements.ContainsKey(slab.Element.UniqueId))
                        {
                            timer.Stop();
                            continue;
                        }
                        var slopedSlab = new SlopedElement(slab.Element.UniqueId, slab, curSource, SlopedElement.SlopedElementType.SLAB, faces, _Architecture, false);
                        if (slopedSlab == null)
                        {
                            timer.Stop();
                            continue;
                        }
                        _Architecture.SlopedElements.Add(slopedSlab.GUID, slopedSlab);
                    }
                    else
                    {
                        if (_Architecture.Slabs.ContainsKey(slab.Element.UniqueId))
                        {
                            timer.Stop();
                            continue;
                        }
                        // Flat slabs keep the largest top face as their source face.
                        var cloudSlab = new CloudSlab(slab, curSource, faces, _Architecture);
                        _Architecture.Slabs.Add(cloudSlab.GUID, cloudSlab);
                    }
                }
                catch
                {
                }
                timer.Stop();
                // Only slabs that took longer than 0.1 s are logged, to keep the debug log short.
                if (timer.Elapsed.TotalSeconds > 0.1)
                {
                    Log.Debug("Перекрытие " + uniqueId);
                    Log.Debug($"Время сбора: {timer.Elapsed.TotalSeconds} сек.");
                }
            }

            // Обобщённые модели как отдельный вид элементов
            Interface.Forms.ProgressBar.Instance.SetText(Resources.Messages.CollectStep10);
            Log.Debug("Сбор обобщённых моделей. Количество {Number}", architectureModels.Count);
            // Holds generic models, ramps, masses, the matching import instances and
            // family-instance slabs. CloudGenericModel marks itself uninitialised when it cannot
            // be built, and those are skipped.
            foreach (CloudElement genericModel in architectureModels)
            {
                var cloudElement = new CloudGenericModel(genericModel, _Architecture);
                if (!cloudElement.IsInitialized)
                {
                    continue;
                }

                // Duplicates are detected through the new object's GUID rather than through the
                // element UniqueId.
                if (_Architecture.GenericElements.ContainsKey(cloudElement.GUID))
                {
                    continue;
                }

                _Architecture.GenericElements.Add(cloudElement.GUID, cloudElement);
            }
        }

        /// <summary>
        /// Elements in the wall bucket that are not Revit Walls are stored as generic models. Real
        /// walls go to ProcessWall, and any exception there is logged and that wall dropped.
        /// </summary>
        private void ProcessRegularWall(CloudElement wall)
        {
            if (wall.Element is not Autodesk.Revit.DB.Wall)
            {
                var cloudElement = new CloudGenericModel(wall, _Architecture);
                if (!cloudElement.IsInitialized)
                {
                    return;
                }

                if (_Architecture.GenericElements.ContainsKey(cloudElement.GUID))
                {
                    return;
                }

                _Architecture.GenericElements.Add(cloudElement.GUID, cloudElement);
                return;
            }
            try
            {
                ProcessWall(wall);
            }
            catch (Exception ex)
            {
                Log.Debug(ex, "Стена не добавлена");
            }
        }

        /// <summary>
        /// Handles elements sorted as curtain walls. When ProcessWall returns false, meaning the
        /// wall is vertical or was not stored as sloped, its panels are also processed as children.
        /// </summary>
        private void ProcessCurtainWall(CloudElement wall, Dictionary<string, CloudElement> linkedWindows, Dictionary<string, CloudElement> linkedDoors, HashSet<string> curtainPanelWalls, HashSet<string> curtainPanelDoors)
        {
            // Anything that is neither a Wall nor a CurtainSystem falls back to a generic model.
            var systemFamily = wall.Element as Autodesk.Revit.DB.CurtainSystem;
            if (wall.Element is not Autodesk.Revit.DB.Wall && systemFamily == null)
            {
                var cloudElement = new CloudGenericModel(wall, _Architecture);
                if (!cloudElement.IsInitialized)
                {
                    return;
                }

                if (_Architecture.GenericElements.ContainsKey(cloudElement.GUID))
                {
                    return;
                }

                _Architecture.GenericElements.Add(cloudElement.GUID, cloudElement);
                return;
            }

            try
            {
                // If ProcessCurtainChildren meets a panel UniqueId already in GenericWindows,
                // Dictionary.Add throws and the catch below logs it.
                if (!ProcessWall(wall))
                {
                    ProcessCurtainChildren(wall, linkedWindows, linkedDoors, curtainPanelWalls, curtainPanelDoors);
                }
            }
            catch (Exception ex)
            {
                Log.Debug(ex, "Стена не добавлена.");
            }
        }

        /// <summary>
        /// A curtain system is stored as a sloped curtain wall when 0.02 &lt; |normal.Z| &lt; 0.98,
        /// a narrower flat band than the 0.1 and 0.9 used for walls. Otherwise it is stored as a
        /// vertical CloudWall, or as a generic model when it has no location curve.
        /// </summary>
        private void ProcessCurtainSystem(CloudElement curtainSystemCloudElement, Dictionary<string, CloudElement> linkedWindows, Dictionary<string, CloudElement> linkedDoors, HashSet<string> curtainPanelWalls, HashSet<string> curtainPanelDoors)
        {
            if (curtainSystemCloudElement.Element is not Autodesk.Revit.DB.CurtainSystem)
            {
                return;
            }

            // Orientation comes from the element, with the largest face's normal as a fallback
            // when it is zero. A system without faces is ignored.
            var normal = GeometryUtils.GetElementOrientation(curtainSystemCloudElement.Element);
            var faces = GeometryUtils.GetElementFaces(curtainSystemCloudElement.Element, GeometryUtils.FacesType.ALL_FACES, true, false, Autodesk.Revit.DB.ShellLayerType.Exterior, true, false);
            if (faces.Count == 0)
            {
                return;
            }

            TCFace faceWithMaxArea = faces.GetAllFaces().MaxBy(f => f.Area).FirstOrDefault();
            if (normal.IsZeroLength() && faceWithMaxArea is not null)
            {
                normal = faceWithMaxArea.Normal;
            }

            if (Math.Abs(normal.Z) > 0.02 && Math.Abs(normal.Z) < 0.98)
            {
                if (_Architecture.SlopedElements.ContainsKey(curtainSystemCloudElement.Element.UniqueId))
                {
                    return;
                }
                var cloudSlopedWall = new SlopedElement(curtainSystemCloudElement.Element.UniqueId, curtainSystemCloudElement, faceWithMaxArea, SlopedElement.SlopedElementType.CURTAIN_WALL, faces, _Architecture);
                // Unlike most other steps, this stores the entry under the element UniqueId, which
                // matches the ContainsKey check just above.
                _Architecture.SlopedElements.Add(curtainSystemCloudElement.Element.UniqueId, cloudSlopedWall);
            }
            else
            {
                if (_Architecture.Walls.ContainsKey(curtainSystemCloudElement.Element.UniqueId))
                {
                    return;
                }

                // A CloudWall requires a location curve, so curtain systems without one become
                // generic models and their panels are not processed.
                if ((curtainSystemCloudElement.Element.Location is not Autodesk.Revit.DB.LocationCurve))
                {
                    var cloudElement = new CloudGenericModel(curtainSystemCloudElement, _Architecture);
                    if (!cloudElement.IsInitialized)
                    {
                        return;
                    }

                    if (_Architecture.GenericElements.ContainsKey(cloudElement.GUID))
                    {
                        return;
                    }

                    _Architecture.GenericElements.Add(cloudElement.GUID, cloudElement);
                    return;
                }

                // Panels are handled before the CloudWall is built, so they are already in
                // GenericWindows and out of the window and door dictionaries.
                ProcessCurtainChildren(curtainSystemCloudElement, linkedWindows, linkedDoors, curtainPanelWalls, curtainPanelDoors);

                var cloudWall = new CloudWall(curtainSystemCloudElement, faces, _Architecture);
                _Architecture.Walls.Add(curtainSystemCloudElement.Element.UniqueId, cloudWall);
            }
        }

        /// <summary>
        /// Finds the panels of a curtain wall or curtain system, and turns each family-instance
        /// panel that has no material, or any material with Transparency above 0, into a
        /// GenericWindows entry that carries the host's transform. Those panels are removed from
        /// the window and door dictionaries, and their UniqueIds are recorded by category.
        /// </summary>
        private void ProcessCurtainChildren(CloudElement curtainElement, Dictionary<string, CloudElement> linkedWindows, Dictionary<string, CloudElement> linkedDoors, HashSet<string> curtainPanelWalls, HashSet<string> curtainPanelDoors)
        {
            var wall = curtainElement.Element as Autodesk.Revit.DB.Wall;
            var systemFamily = curtainElement.Element as Autodesk.Revit.DB.CurtainSystem;
            // Leaves at once unless the element is a Wall with a curtain grid or a CurtainSystem.
            if (wall is not { CurtainGrid: not null } && systemFamily == null)
            {
                return;
            }

            Autodesk.Revit.DB.ElementId[] ids;
            // Panel ids come from the wall's single grid, from all grids of the curtain system,
            // or, when the system has no grid collection, from dependent panels, walls and doors.
            if (wall != null)
            {
                ids = wall.CurtainGrid.GetPanelIds().ToArray();
            }
            else if (systemFamily?.CurtainGrids is { } grids)
            {
                ids = grids.Cast<Autodesk.Revit.DB.CurtainGrid>().SelectMany(c => c.GetPanelIds()).ToArray();
            }
            else
            {
                var categoryFilter = new Autodesk.Revit.DB.ElementMulticategoryFilter(new List<Autodesk.Revit.DB.BuiltInCategory>() { Autodesk.Revit.DB.BuiltInCategory.OST_CurtainWallPanels, Autodesk.Revit.DB.BuiltInCategory.OST_Walls, Autodesk.Revit.DB.BuiltInCategory.OST_Doors });
                ids = systemFamily.GetDependentElements(categoryFilter).ToArray();
            }

            var doc = curtainElement.Element.Document;
            for (int i = 0; i < ids.Count(); i++)
            {
                var id = ids[i];
                // Ids that do not resolve to a FamilyInstance, such as system panels, are skipped.
                var familyInstance = doc.GetElement(id) as Autodesk.Revit.DB.FamilyInstance;
                if (familyInstance is not null)
                {
                    // Null materials are filtered out, so a panel whose ids do not all resolve may
                    // end up with an empty array.
                    var materials = familyInstance.GetMaterialIds(false).Select(id => doc.GetElement(id) as Autodesk.Revit.DB.Material).Where(m => m != null).ToArray();
                    // A panel with no usable material is treated as glazing, the same as a
                    // transparent one.
                    if (materials.Length == 0)
                    {
                        _Architecture.GenericWindows.Add(familyInstance.UniqueId, new CloudElement(familyInstance, curtainElement.ElementTransform));
                        linkedWindows.Remove(familyInstance.UniqueId);
                        linkedDoors.Remove(familyInstance.UniqueId);
                        var category = (Autodesk.Revit.DB.BuiltInCategory)familyInstance.Category.Id.IntegerValue;
                        if (category == Autodesk.Revit.DB.BuiltInCategory.OST_Doors)
                        {
                            curtainPanelDoors.Add(familyInstance.UniqueId);
                        }
                        else if (category == Autodesk.Revit.DB.BuiltInCategory.OST_Walls)
                        {
                            curtainPanelWalls.Add(familyInstance.UniqueId);
                        }
                        continue;
                    }

                    // The first material with Transparency greater than 0 classifies the panel,
                    // and break stops further checks. Panels whose materials are all opaque are
                    // left untouched.
                    foreach (var material in materials)
                    {
                        if (material.Transparency > 0)
                        {
                            _Architecture.GenericWindows.Add(familyInstance.UniqueId, new CloudElement(familyInstance, curtainElement.ElementTransform));
                            linkedWindows.Remove(familyInstance.UniqueId);
                            linkedDoors.Remove(familyInstance.UniqueId);
                            var category = (Autodesk.Revit.DB.BuiltInCategory)familyInstance.Category.Id.IntegerValue;
                            if (category == Autodesk.Revit.DB.BuiltInCategory.OST_Doors)
                            {
                                curtainPanelDoors.Add(familyInstance.UniqueId);
                            }
                            else if (category == Autodesk.Revit.DB.BuiltInCategory.OST_Walls)
                            {
                                curtainPanelWalls.Add(familyInstance.UniqueId);
                            }
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds either a SlopedElement or a CloudWall from a wall. It returns true when the wall
        /// was sloped or was handled as a generic model, and false when it has no faces, is already
        /// in Walls, or was added as a vertical CloudWall.
        /// </summary>
        private bool ProcessWall(CloudElement wall)
        {
            // A missing location is only logged here; such a wall later falls through to the
            // generic-model branch when it is not sloped.
            if (wall.Element.Location == null)
            {
                Log.Debug("Нет location у стены с ID: {WallId}", wall.Id);
            }

            var normal = GeometryUtils.GetElementOrientation(wall.Element);
            var faces = GeometryUtils.GetElementFaces(wall.Element, GeometryUtils.FacesType.ALL_FACES, true, false, Autodesk.Revit.DB.ShellLayerType.Exterior, true);
            if (faces.Count == 0)
            {
                return false;
            }

            // As for windows, a zero orientation is replaced by the normal of the largest face.
            if (normal.IsZeroLength())
            {
                TCFace faceWithMaxArea = faces.GetAllFaces().MaxBy(f => f.Area).FirstOrDefault();
                if (faceWithMaxArea is not null)
                {
                    normal = faceWithMaxArea.Normal;
                }
            }

            // Same band as windows: |Z| between 0.1 and 0.9 is sloped. Vertical walls have Z near
            // 0.
            bool isSlopedWall = Math.Abs(normal.Z) > 0.1 && Math.Abs(normal.Z) < 0.9;
            if (isSlopedWall)
            {
                if (_Architecture.SlopedElements.ContainsKey(wall.Element.UniqueId))
                {
                    return true;
                }
                // Curtain systems, the extra category id and curtain-kind walls are stored as
                // ELEMENT sloped types; other walls become WALL.
                var isInsulating = wall.Element.Category.Id.Value == (long)Autodesk.Revit.DB.BuiltInCategory.OST_CurtaSystem
                    || wall.Element.Category.Id.Value == CurtainSystemLikeCategoryId
                    || wall.Element is Autodesk.Revit.DB.Wall && (wall.Element as Autodesk.Revit.DB.Wall).WallType.Kind == Autodesk.Revit.DB.WallKind.Curtain;

                TCFace faceWithMaxArea = faces.GetAllFaces().MaxBy(f => f.Area).FirstOrDefault();
                if (faceWithMaxArea is null)
                {
                    return true;
                }

                var slopedWall = new SlopedElement(wall.Element.UniqueId, wall, faceWithMaxArea, isInsulating ? SlopedElement.SlopedElementType.ELEMENT : SlopedElement.SlopedElementType.WALL, faces, _Architecture);
                _Architecture.SlopedElements.Add(wall.Element.UniqueId, slopedWall);
            }
            else
            {
                if (_Architecture.Walls.ContainsKey(wall.Element.UniqueId))
                {
                    return false;
                }

                // A non-sloped wall without a LocationCurve becomes a generic model, and the
                // method returns true so that curtain children are not processed.
                if ((wall.Element.Location is not Autodesk.Revit.DB.LocationCurve))
                {
                    var cloudElement = new CloudGenericModel(wall, _Architecture);
                    if (!cloudElement.IsInitialized)
                    {
                        return true;
                    }

                    if (_Architecture.GenericElements.ContainsKey(cloudElement.GUID))
                    {
                        return true;
                    }

                    _Architecture.GenericElements.Add(cloudElement.GUID, cloudElement);
                    return true;
                }

                var cloudWall = new CloudWall(wall, faces, _Architecture);
                _Architecture.Walls.Add(wall.Element.UniqueId, cloudWall);
            }
            // Reaching this line means a SlopedElement was added (true) or a vertical CloudWall
            // was added (false).
            return isSlopedWall;
        }

        /// <summary>
        /// Returns the combined faces of the panels and mullions of the curtain grids on footprint
        /// and extrusion roofs. For any other element, or a roof with no grid collection, it
        /// returns an empty container, which leaves the slab faces unchanged when absorbed.
        /// </summary>
        private static FacesContainer GetCurtainSlabFaces(CloudElement linkedElement)
        {
            var result = new FacesContainer();

            switch (linkedElement.Element)
            {
                case Autodesk.Revit.DB.FootPrintRoof curtainRoof when curtainRoof.CurtainGrids is not null:
                    {
                        foreach (Autodesk.Revit.DB.CurtainGrid curtainGrid in curtainRoof.CurtainGrids)
                        {
                            // Mullions are included with the panels, so that the roof's top faces
                            // include the glazing frame. Ids that do not resolve to an element are
                            // skipped.
                            foreach (Autodesk.Revit.DB.ElementId id in curtainGrid.GetPanelIds().Concat(curtainGrid.GetMullionIds()))
                            {
                                var element = curtainRoof.Document.GetElement(id);
                                if (element is not null)
                                {
                                    result.Absorb(GeometryUtils.GetElementFaces(element, GeometryUtils.FacesType.ALL_FACES, true, false, Autodesk.Revit.DB.ShellLayerType.Exterior, true, false));
                                }
                            }
                        }
                    }
                    break;
                // Extrusion roofs go through the same panel and mullion gathering as footprint
                // roofs.
                case Autodesk.Revit.DB.ExtrusionRoof curtainRoof when curtainRoof.CurtainGrids is not null:
                    {
                        foreach (Autodesk.Revit.DB.CurtainGrid curtainGrid in curtainRoof.CurtainGrids)
                        {
                            foreach (Autodesk.Revit.DB.ElementId id in curtainGrid.GetPanelIds().Concat(curtainGrid.GetMullionIds()))
                            {
                                var element = curtainRoof.Document.GetElement(id);
                                if (element is not null)
                                {
                                    result.Absorb(GeometryUtils.GetElementFaces(element, GeometryUtils.FacesType.ALL_FACES, true, false, Autodesk.Revit.DB.ShellLayerType.Exterior, true, false));
                                }
                            }
                        }
                    }
                    break;
            }

            return result;
        }
    }
}
