/*
 * Creates MEP spaces in the host model in one of three modes: at points inside the closed plan
 * circuits of each level, at the locations of rooms from linked models, or by repeating a base
 * level's spaces on its typical floors. The constructor builds shared state first: floors sorted
 * by height with their storey heights, the last phase, and the existing spaces per level.
 * CreateSpace checks each new point against those existing spaces. Each mode runs in one
 * transaction, rolls back and rethrows on error, and reports the warnings it gathered afterwards.
 * Further methods split walls, separation lines and columns into border segments and trace closed
 * contours through an RBush index.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Mechanical;

using RBush;

using ZalroZa.DB;
using ZalroZa.Interface;
using ZalroZa.Interface.Forms;
using ZalroZa.Resources;
using ZalroZa.Library;
using ZalroZa.Library.Errors;
using ZalroZa.Utils;

namespace ZalroZa.Building.Architecture
{
    /// <summary>
    /// Архитектурный пакет. Создает пространства.
    /// </summary>
    internal class SpaceCreator
    {
        /// <summary>
        /// [SPACECREATOR] Ассоциация высот с этажами.
        /// </summary>
        private SortedDictionary<double, CloudFloor> _FloorsByHeight = new SortedDictionary<double, CloudFloor>();

        /// <summary>
        /// Ассоциация rbush индекса с этажом.
        /// </summary>
        private SortedDictionary<int, RBush<RBushPoint>> _IndicesByFloorIds = new SortedDictionary<int, RBush<RBushPoint>>();

        /// <summary>
        /// Ассоциация элементов границ с этажами.
        /// </summary>
        private SortedDictionary<CloudFloor, List<CloudRoomBorderElement>> _BorderElementsByFloors = new SortedDictionary<CloudFloor, List<CloudRoomBorderElement>>();

        /// <summary>
        /// [SPACECREATOR]Ассоциация перекрытий с высотами
        /// </summary>
        private Dictionary<double, List<FlatPolygon>> _SlabsByHeight = new Dictionary<double, List<FlatPolygon>>();

        /// <summary>
        /// [SPACECREATOR]Ассоциация перекрытий с обьектом Уровень
        /// </summary>
        private Dictionary<int, List<FlatPolygon>> _SlabsByLevels = new Dictionary<int, List<FlatPolygon>>();

        /// <summary>
        /// [SPACECREATOR]Ассоциация пространств с их номерами
        /// </summary>
        private Dictionary<string, List<CloudRoom>> _SpacesByNumbers = new Dictionary<string, List<CloudRoom>>();

        /// <summary>
        /// [SPACECREATOR]Созданные пространства
        /// </summary>
        private List<ElementId> _CreatedSpaces = new List<ElementId>();

        /// <summary>
        /// Пространства документа по уровням.
        /// </summary>
        private Dictionary<ElementId, List<CloudRoom>> _SpacesByLevels = new Dictionary<ElementId, List<CloudRoom>>();

        /// <summary>
        /// [SPACECREATOR] Лист сообщений при создании пространств.
        /// </summary>
        private MessagesList _Warnings = new MessagesList();

        /// <summary>
        /// [SPACECREATOR]Номер пространства - передается, при создании.
        /// </summary>
        private int _SpaceNumber;

        /// <summary>
        /// Вид создания пространств.
        /// </summary>
        private CreationType _CreationType;

        /// <summary>
        /// Активный документ Revit.
        /// </summary>
        private CloudDocument _Document;

        /// <summary>
        /// Параметры анализа
        /// </summary>
        private EnergyAnalysisSettingsModel _Settings;

        /// <summary>
        /// Архитектура документа
        /// </summary>
        private CloudArchitecture _Architecture;

        /// <summary>
        /// [SPACECREATOR]Последняя фаза документа.
        /// </summary>
        private Phase _FinalPhase;

        /// <summary>
        /// Создание пространств выбранным способом.
        /// </summary>
        public static async Task CreateSpaces(CloudDocument document, CreationType creationType)
        {
            // The constructor collects levels, existing spaces and the final phase before the
            // switch, so each mode starts from the same floor map. A creation type not listed in
            // the switch does nothing after construction.
            var creator = new SpaceCreator(document, creationType);

            switch (creationType)
            {
                case CreationType.BY_CONTOURS:
                    await creator.CreateSpacesInEnclosedContours();
                    break;
                case CreationType.BY_ROOMS:
                    await creator.CreateSpacesByRooms();
                    break;
                case CreationType.ON_TYPICAL_FLOORS:
                    await creator.CreateSpacesOnTypicalFloors();
                    break;
            }
        }

        private SpaceCreator(CloudDocument document, CreationType creationType)
        {
            _Document = document;
            // These settings decide the phase filter, which levels are selected and which levels
            // are typical floors of a base level.
            _Settings = new EnergyAnalysisSettingsModel(_Document.RevitDocument);
            var architectureSettings = new CloudArchitectureSettings(_Document.RevitDocument);
            _Architecture = new CloudArchitecture(_Document, architectureSettings);
            _CreationType = creationType;

            // Runs before _FinalPhase and the floor map are filled, because it only needs the
            // document's levels and spaces. Its result is read by CheckIfSpaceExists and by the
            // typical-floor mode.
            CollectSpacesInDocument();

            // The last entry of the phase list is used as the phase for every space created
            // through CreateSpace or by the walls.
            _FinalPhase = _Document.RevitDocument.Phases[_Document.RevitDocument.Phases.Size - 1];

            // Floors are keyed by ProjectElevation, and when two levels share one, the first level
            // returned keeps the slot. In contour mode with CollectSelectedLevels on, a level is
            // kept only if its Elevation is a key of SelectedLevels; the other modes keep every
            // level.
            foreach (var levelElement in _Document.GetElements(BuiltInCategory.OST_Levels, "", false, true))
            {
                var level = levelElement.Element as Level;
                var floor = new CloudFloor(level.ProjectElevation, level.Id.IntegerValue, levelElement, null);

                if (_CreationType != CreationType.BY_CONTOURS || !_Settings.CollectSelectedLevels ||
                    _Settings.SelectedLevels.ContainsKey(level.Elevation))
                    if (!_FloorsByHeight.ContainsKey(floor.BottomLevelHeight))
                        _FloorsByHeight.Add(floor.BottomLevelHeight, floor);
            }

            // The map is sorted ascending, so the first key above the current one is the next
            // floor up, and the gap becomes the storey height. Example: floors at 0, 10 and 22 get
            // heights 10 and 12, and the top floor, with nothing above it, gets the fixed 9.84.
            foreach (var floorByHeight in _FloorsByHeight)
            {
                if (_FloorsByHeight.Any(x => x.Key > floorByHeight.Key))
                    floorByHeight.Value.Height = Math.Abs(
                        _FloorsByHeight.First(x => x.Key > floorByHeight.Key).Key - floorByHeight.Key);
                else
                    floorByHeight.Value.Height = 9.84;
            }
        }

        /// <summary>
        /// Создание пространств в замкнутых контурах с выводом результата.
        /// </summary>
        private async Task CreateSpacesInEnclosedContours()
        {
            // Warnings are shown before the summary. The count comes from _CreatedSpaces, which no
            // longer holds the spaces of levels whose subtransaction was rolled back.
            await CreateSpacesInContours();

            if (_Warnings.Count() > 0)
                WarningWindow.OpenWarningWindow(Messages.WarningWindowWarningsAppearedTitle, _Warnings.GetText(), new OperationCanceledException(), WarningMode.DEFAULT_WARNING);

            MessageWindow.Info(Messages.WarningWindowSpaceCreationCompletedTitle,
                string.Format(Messages.SpaceCreationSpacesCreatedByContours, _CreatedSpaces.Count()), "");
        }

        /// <summary>
        /// Создание пространств на основе помещений.
        /// </summary>
        private async System.Threading.Tasks.Task CreateSpacesByRooms()
        {
            // Throws KnownErrorException before any transaction opens when no rooms are found, so
            // nothing in the model changes in that case.
            var linkedRooms = ParseRooms();

            await CreateSpacesByRooms(linkedRooms);

            if (_Warnings.Count() > 0)
                WarningWindow.OpenWarningWindow(Messages.WarningWindowWarningsAppearedTitle,
                    _Warnings.GetText(), new OperationCanceledException(), WarningMode.DEFAULT_WARNING);

            // The summary sets the number of rooms found against the number of spaces recorded.
            // Skipped or failed rooms show up only as the difference and in the warnings.
            MessageWindow.Info(Messages.WarningWindowSpaceCreationCompletedTitle,
                string.Format(Messages.SpaceCreationSpacesCreatedByRooms, 
                linkedRooms.Count, _CreatedSpaces.Count()), "");
        }

        /// <summary>
        /// Создает помещения, опираясь на расположение базовых.
        /// </summary>
        /// <returns></returns>
        private async Task CreateSpacesOnTypicalFloors()
        {
            // levels maps a base level's name to its id, and parentsChildDictionary lists the
            // typical levels of each base level. A typical level names its base through its Type
            // string, so the base must come first in ascending height order. Otherwise the lookup
            // below throws, and because that lookup runs before the transaction starts, it ends
            // the whole operation.
            Dictionary<string, ElementId> levels = new Dictionary<string, ElementId>();
            Dictionary<ElementId, List<ElementId>> parentsChildDictionary = new Dictionary<ElementId, List<ElementId>>();

            foreach (var levelByHeight in _FloorsByHeight)
            {
                if (_Settings.SelectedLevelTypes.ContainsKey(levelByHeight.Value.Level.UniqueId))
                    if (_Settings.SelectedLevelTypes[levelByHeight.Value.Level.UniqueId].IsBaseLevel)
                    {
                        parentsChildDictionary.Add(levelByHeight.Value.Level.Id,
                            new List<ElementId>());
                        levels.Add(levelByHeight.Value.Level.Name, levelByHeight.Value.Level.Id);
                    }
                    else
                    {
                        ElementId parent = levels[_Settings.SelectedLevelTypes[levelByHeight.Value.Level.UniqueId].Type];
                        parentsChildDictionary[parent].Add(levelByHeight.Value.Level.Id);
                    }
            }

            // The progress total is the number of typical levels across all bases. Example: one
            // base with three typical levels and another with two give 5.
            int number = 0;
            foreach (var parentsChild in parentsChildDictionary)
                foreach (var kid in parentsChild.Value)
                    number++;

            ProgressBar.Instance.Start(number, "Spaces creation on typical floors.");
            using (var tx = new Transaction(_Document.RevitDocument, "Create space."))
            {
                try
                {
                    tx.Start();
                    // Attaches the shared failure handling to this transaction before the first
                    // change is made.
                    FailureHandler.CatchFailures(tx);
                    foreach (var parent in parentsChildDictionary)
                    {
                        ProgressBar.Instance.PerformStep();
                        CloudElement parentLevel = _Document.GetElement(parent.Key.IntegerValue);

                        try
                        {
                            // A base level without collected spaces becomes one warning, and the
                            // loop moves on to the next base. The spaces checked here are those
                            // that existed when the constructor ran, not ones created earlier in
                            // this run.
                            if (!_SpacesByLevels.ContainsKey(parent.Key))
                                throw new Exception("Нет пространств на базовом уровне " + parentLevel.Name);
                            if (_SpacesByLevels[parent.Key].Count == 0)
                                throw new Exception("Нет пространств на базовом уровне " + parentLevel.Name);

                            foreach (var child in parent.Value)
                            {
                                // Children that do not resolve to a Level are passed over without
                                // a warning.
                                Level levelToCreateSpaces = _Document.RevitDocument.GetElement(child) as Level;
                                if(levelToCreateSpaces != null)
                                    foreach (var spaceToCreateFrom in _SpacesByLevels[parent.Key])
                                    {
                                        try
                                        {
                                            // Each base space is repeated at the same plan X and Y
                                            // on the typical level. CreateSpace throws when that
                                            // point is already inside a space, and the empty catch
                                            // below turns this into a skip, so a point that is
                                            // already covered gets nothing and produces no
                                            // warning.
                                            var createdSpace = await CreateSpace(
                                                new UV(spaceToCreateFrom.Location.X, spaceToCreateFrom.Location.Y),
                                                levelToCreateSpaces);

                                            if (createdSpace.Id == ElementId.InvalidElementId)
                                                continue;

                                            // Spaces made in this mode are not added to
                                            // _CreatedSpaces; only their parameters are copied
                                            // from the base space.
                                            SetSpaceParameters(spaceToCreateFrom.LinkedElement, createdSpace);
                                        }
                                        catch
                                        {
                                        }
                                    }
                            }
                        }
                        catch (Exception e)
                        {
                            _Warnings.Add(e.Message);
                        }
                    }

                    // One commit covers all base levels. An exception that reaches the outer catch
                    // rolls back every space created in this run.
                    tx.Commit();
                }
                catch (Exception e)
                {
                    tx.RollBack();
                    ProgressBar.Instance.Stop();
                    throw;
                }
            }
            ProgressBar.Instance.Stop();

            MessageWindow.Info(Messages.WarningWindowSpaceCreationCompletedTitle,
                Messages.SpaceCreationByTypicalFloorsComplete, "");
        }

        /// <summary>
        /// Установка параметров пространства, созданного по базовому уровню.
        /// </summary>
        /// <param name="spaceToCreateFrom"></param>
        /// <param name="createdSpace"></param>
        private void SetSpaceParameters(CloudElement spaceToCreateFrom, Space createdSpace)
        {
            // Each copy step has its own empty catch, so a missing parameter or a rejected value
            // skips only that one setting, and the remaining settings are still applied.
            CloudElement linkedElement = new CloudElement(createdSpace, null);

            try
            {
                ParameterUtils.SetParameterValue(linkedElement.Element,
                    BuiltInParameter.ROOM_LOWER_OFFSET, spaceToCreateFrom.Element.get_Parameter(BuiltInParameter.ROOM_LOWER_OFFSET).AsDouble());
            }
            catch { }
            try
            {
                ParameterUtils.SetParameterValue(linkedElement.Element,
                    BuiltInParameter.ROOM_UPPER_OFFSET, spaceToCreateFrom.Element.get_Parameter(BuiltInParameter.ROOM_UPPER_OFFSET).AsDouble());
            }
            catch { }
            try
            {
                // The upper limit becomes the first floor strictly above the new space's level in
                // the ascending floor map. On the top floor First throws, and the limit stays as
                // Revit set it.
                createdSpace.UpperLimit = (from x in _FloorsByHeight
                                           where x.Key > createdSpace.Level.ProjectElevation
                                           select x.Value.Level).First();
            }
            catch { }
            try
            {
                createdSpace.BaseOffset = (spaceToCreateFrom.Element as Space).BaseOffset;
            }
            catch { }
            try
            {
                // The limit offset is forced to 0, whatever the base space had.
                createdSpace.LimitOffset = 0;
            }
            catch { }
            try
            {
                // If the base element is not a Space, the cast gives null, the access throws and
                // the catch skips the name.
                createdSpace.Name = (spaceToCreateFrom.Element as Space).Name;
            }
            catch { }
        }

        /// <summary>
        /// Получение помещений из связей.
        /// </summary>
        private List<CloudElement> ParseRooms()
        {
            var linkedRooms = _Document.GetElements(BuiltInCategory.OST_Rooms,
                _Settings.Phase, _Settings.DontGetOtherPhasesElements, false);

            if (linkedRooms.Count == 0)
                throw new KnownErrorException(_Settings.Phase != ""
                    ? String.Format(Messages.SpaceCreationNoRoomsInPhase, _Settings.Phase)
                    : Messages.SpaceCreationNoRoomsInDocument, "");

            return linkedRooms;
        }

        /// <summary>
        /// Создание пространств в замкнутых контурах.
        /// </summary>
        private async Task CreateSpacesInContours()
        {
            // The steps run in a fixed order inside one transaction. Slabs come first, because
            // they can hide floors and reset the progress total. Plan views for the visible floors
            // come next. The per-level space creation runs last, with each level in its own
            // subtransaction.
            ProgressBar.Instance.Start(Messages.SpaceCreationInEnclosedContours);
            using (var tx = new Transaction(_Document.RevitDocument, Messages.SpaceCreationInEnclosedContours))
            {
                try
                {
                    tx.Start();
                    FailureHandler.CatchFailures(tx);

                    ParseSlabsAndSplitByFloors();
                    CreateLevelsViewPlans();
                    await CreateSpacesByLevels();

                    ProgressBar.Instance.SetText(Messages.SpaceCreationSavingResult);
                    tx.Commit();
                }
                catch (Exception e)
                {
                    tx.RollBack();
                    ProgressBar.Instance.Stop();
                    throw;
                }
            }
            ProgressBar.Instance.Stop();
        }

        /// <summary>
        /// Создание пространств по уровням.
        /// </summary>
        private async System.Threading.Tasks.Task CreateSpacesByLevels()
        {
            // A level is processed only if it is not marked as typical, or is marked with the Type
            // "Original", and is still visible after slab parsing. Each processed level advances
            // the progress bar once.
            foreach (var floor in _FloorsByHeight.Values)
            {
                if (!_Settings.SelectedLevelTypes.ContainsKey(floor.Level.UniqueId) ||
                    _Settings.SelectedLevelTypes[floor.Level.UniqueId].Type == "Original")
                    if (floor.Visible)
                    {
                        await CreateSpacesInDocument(floor.Level);
                        ProgressBar.Instance.PerformStep();
                    }
            }
        }

        /// <summary>
        /// Создание пространств по помещениям.
        /// </summary>
        private async Task CreateSpacesByRooms(List<CloudElement> linkedRooms)
        {
            // Progress advances once per room inside CreateSpaceByRoom, and rooms that fail or are
            // skipped count too.
            ProgressBar.Instance.Start(linkedRooms.Count, Messages.SpaceCreationByRooms);

            using (var tx = new Transaction(_Document.RevitDocument, Messages.SpaceCreationByRooms))
            {
                try
                {
                    tx.Start();
                    FailureHandler.CatchFailures(tx);

                    // Fills the slab maps only. Hiding floors and resetting the progress bar
                    // happen in contour mode alone.
                    ParseSlabsAndSplitByFloors();
                    // Levels created for linked rooms are made inside this same transaction, so a
                    // rollback removes them together with the spaces.
                    await CreateSpacesByRoomsAndAppendInStruct(linkedRooms);

                    ProgressBar.Instance.SetText(Messages.SpaceCreationSavingResult);
                    tx.Commit();
                }
                catch
                {
                    tx.RollBack();
                    ProgressBar.Instance.Stop();
                    throw;
                }
            }
            ProgressBar.Instance.Stop();
        }

        private void CollectSpacesInDocument()
        {
            // Maps each elevation to the first level found at it. Spaces are later filed under
            // that level even when Revit attaches them to another level at the same height.
            Dictionary<double, ElementId> levels = new Dictionary<double, ElementId>();
            foreach (var level in _Document.GetElements(BuiltInCategory.OST_Levels, "", false, true))
            {
                var levelElement = level.Element as Level;
                if (!levels.ContainsKey(levelElement.Elevation))
                    levels.Add(levelElement.Elevation, levelElement.Id);
            }

            // Only boundary segments that come from model curves are kept as boundaries. The link
            // element id is used when the segment has one (not -1); otherwise the host element id
            // is used.
            foreach (var room in _Document.GetElements(BuiltInCategory.OST_MEPSpaces, "", false, true))
            {
                try
                {
                    var space = new CloudRoom(room, null);
                    foreach (var segs in space.Room.GetBoundarySegments(new SpatialElementBoundaryOptions()))
                    {
                        foreach (var seg in segs)
                        {
                            CloudElement linkedElement;
                            if (seg.LinkElementId.IntegerValue != -1)
                                linkedElement = _Document.GetElement(seg.LinkElementId.IntegerValue);
                            else
                                linkedElement = _Document.GetElement(seg.ElementId.IntegerValue);
                            if (linkedElement != null)
                                if (linkedElement.Element is ModelCurve)
                                {
                                    var boundary = new CloudBoundary(linkedElement.Id,
                                        new CloudSegment(seg.GetCurve()), null, space, null);
                                    space.AddBoundary(boundary);
                                }
                        }
                    }

                    try
                    {
                        // A space whose polygon cannot be built is left out of the collection, so
                        // it never blocks a new space in CheckIfSpaceExists.
                        space.OriginalPoly = new FlatPolygon(space);
                    }
                    catch
                    {
                        continue;
                    }

                    // Starts from the space's own level and switches to a level whose elevation
                    // equals GetBaseHeight within 1E-8. Example: a space on the level at 0 whose
                    // GetBaseHeight is 10 is filed under a level at elevation 10 if there is one.
                    var linkedLevelid = space.Room.LevelId;
                    if (levels.Any(x => Math.Abs(x.Key - space.GetBaseHeight()) < 1E-8))
                        linkedLevelid = levels.First(x => Math.Abs(x.Key - space.GetBaseHeight()) < 1E-8).Value;

                    if (!_SpacesByLevels.ContainsKey(linkedLevelid))
                        _SpacesByLevels.Add(linkedLevelid, new List<CloudRoom>());
                    _SpacesByLevels[linkedLevelid].Add(space);
                }
                catch { }
            }
        }

        /// <summary>
        /// Создание 2D планов уровней, для отображения элементов на них.
        /// </summary>
        private void CreateLevelsViewPlans()
        {
            // The first view family type whose ViewFamily is FloorPlan is used for every new plan.
            var viewFamilyTypes = new FilteredElementCollector(_Document.RevitDocument)
                .OfClass(typeof(ViewFamilyType))
                .Cast<ViewFamilyType>()
                .ToList();

            // The subtransaction makes plan creation all-or-nothing. If any plan fails, or no
            // FloorPlan type exists so First throws, every plan made here is rolled back and space
            // creation continues without them.
            using (SubTransaction subTrans = new SubTransaction(_Document.RevitDocument))
            {
                try
                {
                    subTrans.Start();
                    foreach (var floor in _FloorsByHeight.Values)
                        if (floor.Visible && floor.Level.FindAssociatedPlanViewId() == ElementId.InvalidElementId)
                            ViewPlan.Create(_Document.RevitDocument,
                                viewFamilyTypes.First(x => x.ViewFamily == ViewFamily.FloorPlan).Id, floor.Level.Id);
                    subTrans.Commit();
                }
                catch
                {
                    subTrans.RollBack(); 
                }
            }
        }

        /// <summary>
        /// Распределение элементов границ по этажам. Элемент относится к этажу, если он начинается ниже середины
        /// этажа и заканчивается выше его низа.
        /// </summary>
        private void CollectBorderElementsFromDocuments()
        {
            // Example of the rule above: with BottomLevelHeight 0, TopLevelHeight 10 and Height
            // 10, the bound is 5. An element from 2 to 8 is taken (2 < 5 and 8 > 0), but one from
            // 6 to 12 is not. The same element can belong to several floors.
            var elementList = CollectBorderElements();

            foreach (var level in _FloorsByHeight.Values)
            {
                var elements = new List<CloudRoomBorderElement>();
                foreach (var element in elementList)
                {
                    if (element.BottomElevation < level.TopLevelHeight - level.Height / 2 &&
                        element.TopElevation > level.BottomLevelHeight + 1E-8)
                        elements.Add(element);
                }

                // Every floor in _FloorsByHeight gets an entry, including floors whose list is
                // empty.
                _BorderElementsByFloors.Add(level, elements);
            }
        }
        
        /// <summary>
        /// Сбор элементов границ: стен, разделителей и колонн.
        /// </summary>
        private List<CloudRoomBorderElement> CollectBorderElements()
        {
            // Pieces of split walls and lines take their ids from this counter, counting down from
            // -1. Walls and separation lines share the counter, so each piece has its own id in
            // the traversed map of CollectContour while still pointing to its source element.
            var roomBordersFakeIdindex = 0;

            List<CloudRoomBorderElement> elementList = new List<CloudRoomBorderElement>();
            foreach (var sourceElement in _Document.GetElements(BuiltInCategory.OST_Walls, typeof(Wall),
                _Architecture.Settings.SelectedPhase, _Architecture.Settings.DontGetOtherPhasesElements))
            {
                try
                {
                    // Walls placed by a point at the origin are skipped. Any other wall whose
                    // location is not a curve fails the cast below and is skipped by the catch.
                    if (sourceElement.Element.Location is LocationPoint &&
                        (sourceElement.Element.Location as LocationPoint).Point.IsAlmostEqualTo(XYZ.Zero))
                        continue;
                    var curve = (sourceElement.Element.Location as LocationCurve).Curve;

                    var segments = SplitCurve(curve, _Architecture.Settings);
                    // A wall that stays one segment keeps its real id. A wall split into several
                    // pieces gets one negative id per piece.
                    if (segments.Count == 1)
                    {
                        var element = new CloudWall(sourceElement.Id, sourceElement, segments.First(), _Architecture);
                        elementList.Add(element);
                    }
                    else
                    {
                        foreach (var segment in segments)
                        {
                            roomBordersFakeIdindex--;
                            var element = new CloudWall(roomBordersFakeIdindex, sourceElement, segment, _Architecture);
                            elementList.Add(element);
                        }
                    }
                }
                catch
                {
                    continue;
                }
            }

            // Room separation lines and space separation lines are handled the same way as walls
            // and share the negative id counter.
            var list = _Document.GetElements(BuiltInCategory.OST_RoomSeparationLines,
                _Architecture.Settings.SelectedPhase, _Architecture.Settings.DontGetOtherPhasesElements, false);
            list.AddRange(_Document.GetElements(BuiltInCategory.OST_MEPSpaceSeparationLines,
                _Architecture.Settings.SelectedPhase, _Architecture.Settings.DontGetOtherPhasesElements, false));
            foreach (var sourceElement in list)
            {
                try
                {
                    var curve = (sourceElement.Element.Location as LocationCurve).Curve;
                    var segments = SplitCurve(curve, _Architecture.Settings);
                    if (segments.Count == 1)
                    {
                        var element =
                            new CloudRoomSeparationLine(sourceElement.Id, sourceElement, segments.First(),
                                _Architecture);
                        elementList.Add(element);
                    }
                    else
                    {
                        foreach (var segment in segments)
                        {
                            roomBordersFakeIdindex--;
                            var element = new CloudRoomSeparationLine(roomBordersFakeIdindex, sourceElement, segment,
                                _Architecture);
                            elementList.Add(element);
                        }
                    }
                }
                catch
                {
                    continue;
                }
            }

            // Columns and structural columns are taken whole. Columns whose ColumnShape is ISLAND
            // are left out, and any column that fails to build is skipped.
            var array = _Document.GetElements(BuiltInCategory.OST_Columns,
                _Architecture.Settings.SelectedPhase, _Architecture.Settings.DontGetOtherPhasesElements, false);
            array.AddRange(_Document.GetElements(BuiltInCategory.OST_StructuralColumns,
            _Architecture.Settings.SelectedPhase, _Architecture.Settings.DontGetOtherPhasesElements, false));

            foreach (var sourceElement in array)
            {
                try
                {
                    var element = new CloudColumn(sourceElement.Id, sourceElement, _Architecture);
                    if (element.ColumnShape == ColumnShape.ISLAND)
                        continue;

                    elementList.Add(element);
                }
                catch { }
            }

            return elementList;
        }

        /// <summary>
        /// разделение кривой на отрезки.
        /// </summary>
        /// <param name="curve"></param>
        /// <param name="settings"></param>
        /// <returns></returns>
        private List<CloudSegment> SplitCurve(Curve curve, CloudArchitectureSettings settings)
        {
            // Only a Line becomes a single segment. Every other curve type goes to CurveSplitter
            // with the OffsetCm setting.
            if (curve is Line)
            {
                return new List<CloudSegment>
                {
                    new CloudSegment(new Vector(curve.GetEndPoint(0)), new Vector(curve.GetEndPoint(1)))
                };
            }

            return CurveSplitter.Split(curve, settings.OffsetCm);
        }

        /// <summary>
        /// Создание пространственного индекса точек элементов границ.
        /// </summary>
        private RBush<RBushPoint> CreateIndex(List<CloudRoomBorderElement> borderElements,
            CloudArchitectureSettings settings)
        {
            // Each sample point carries its border element, so a window search returns the
            // neighbouring elements directly. BulkLoad builds the tree in one pass.
            RBush<RBushPoint> retVal = new RBush<RBushPoint>();

            List<RBushPoint> points = new List<RBushPoint>();
            foreach (var borderElement in borderElements)
                foreach (var point in borderElement.Segment.GetSegmentPoints(settings
                    .MaxDistanceBetweenPairedBoundaries))
                {
                    points.Add(new RBushPoint(point, borderElement));
                }

            retVal.BulkLoad(points);
            return retVal;
        }

        /// <summary>
        /// Создание пространств по обе стороны от элементов границ.
        /// </summary>
        private async Task CreateSpacesByTheWalls()
        {
            // Invisible floors are skipped. For each border element, two probe points are placed
            // at the segment centre, one on each side along the normal (the direction crossed with
            // Z). Each probe sits half the thickness plus 1.312 away from the centre. Example: a
            // thickness of 0.8 gives a side distance of 1.712.
            foreach (var borderElementsOnFloor in _BorderElementsByFloors)
            {
                if (!borderElementsOnFloor.Key.Visible) continue;
                foreach (var borderElement in borderElementsOnFloor.Value)
                {
                    var interiorPointOfSegment = borderElement.Segment.CenterPoint;
                    interiorPointOfSegment = new Vector(interiorPointOfSegment.X, interiorPointOfSegment.Y,
                        borderElementsOnFloor.Key.BottomLevelHeight);

                    var segmentNormal = new Vector(borderElement.Segment.Direction.ToRevitXYZ().CrossProduct(XYZ.BasisZ));
                    segmentNormal = new Vector(segmentNormal.X, segmentNormal.Y, borderElementsOnFloor.Key.BottomLevelHeight);

                    var sideDist = borderElement.Thickness / 2 + 1.312;

                    var insidePoint = interiorPointOfSegment + segmentNormal * sideDist;
                    var outsidePoint = interiorPointOfSegment + -segmentNormal * sideDist;

                    List<Vector> points = new List<Vector>
                    {
                        insidePoint,
                        outsidePoint
                    };

                    foreach (var point in points)
                    {
                        // Probes that already fall inside any space are skipped, so only uncovered
                        // points get a new space.
                        if (_Document.RevitDocument.GetSpaceAtPoint(point.ToRevitXYZ()) != null)
                            continue;

                        Autodesk.Revit.DB.Mechanical.Space space = null;
                        // Each space gets its own transaction. A null or invalid result leaves the
                        // block before the commit, and so does any exception, so no space comes
                        // from that probe.
                        using (var tx = new Transaction(_Document.RevitDocument, "Space creation."))
                        {
                            try
                            {
                                tx.Start();
                                FailureHandler.CatchFailures(tx);

                                space = _Document.RevitDocument.Create.NewSpace(borderElementsOnFloor.Key.Level,
                                            _FinalPhase, new UV(point.X, point.Y));
                                if (space == null || !space.IsValidObject)
                                    continue;
                                
                                // The upper limit is the next floor up in height order, with zero
                                // offset. On the top floor the limit offset is set to 1.64
                                // instead.
                                if (_FloorsByHeight.Any(x => x.Key > borderElementsOnFloor.Key.BottomLevelHeight))
                                {
                                    space.UpperLimit = _FloorsByHeight.First(x => x.Key > borderElementsOnFloor.Key.BottomLevelHeight).Value.Level;
                                    space.LimitOffset = 0;
                                }
                                else
                                    space.LimitOffset = 1.64;

                                tx.Commit();
                            }
                            catch (Exception e)
                            {
                                tx.RollBack();
                            }
                        }
                        // Spaces with an area under 1 are deleted in their own transaction; larger
                        // ones are recorded in _CreatedSpaces.
                        if (space != null && space.IsValidObject)
                        {
                            if (space != null && space.Area < 1)
                                using (var tx = new Transaction(_Document.RevitDocument, "Delete space."))
                                {
                                    try
                                    {
                                        tx.Start();
                                        FailureHandler.CatchFailures(tx);
                                        _Document.RevitDocument.Delete(space.Id);
                                        tx.Commit();
                                    }
                                    catch (Exception e)
                                    {
                                        tx.RollBack();
                                    }
                                }
                            else
                                AddSpaceToStruct(space.Id);
                        }
                    }
                    
                }
                ProgressBar.Instance.PerformStep();
            }
        }

        /// <summary>
        /// Выделение замкнутых контуров по элементам границ и создание пространств в их центрах.
        /// </summary>
        private async Task CollectEnclosedContoursAndCreateSpaces()
        {
            foreach (var borderElementsOnFloor in _BorderElementsByFloors)
            {
                // Needs an index in _IndicesByFloorIds for every floor key; a missing one makes
                // the indexer throw KeyNotFoundException. The traversed map is shared by all
                // elements on the floor, so an element already walked from an earlier start is not
                // walked again.
                RBush<RBushPoint> index = _IndicesByFloorIds[borderElementsOnFloor.Key.Id];

                Dictionary<int, bool> traversed = new Dictionary<int, bool>();
                List<List<Vector>> contours = new List<List<Vector>>();
                foreach (var borderElement in borderElementsOnFloor.Value)
                {
                    List<Vector> contour = new List<Vector>();


                    CollectContour(borderElement.Id, borderElement, traversed, contour, contours, index,
                        _Architecture.Settings);
                    // The start element is marked only after its walk. CollectContour does not
                    // mark the start element itself, so the walk can recognise a return to it.
                    if (!traversed.ContainsKey(borderElement.Id))
                        traversed.Add(borderElement.Id, false);
                }

                // Each contour becomes a polygon, and a space is requested at its centroid. A
                // contour that gives no valid polygon, or whose centroid is already taken, is
                // dropped without a warning.
                foreach (var contour in contours)
                {
                    try
                    {
                        var poly = new FlatPolygon(new List<List<Vector>>() { contour },
                            Autodesk.Revit.DB.Transform.Identity);
                        UV poolCenter = poly.GetCentroid();
                        await CreateSpace(poolCenter, borderElementsOnFloor.Key.Level);
                    }
                    catch (Exception e)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// рекурсивный процесс сканирования здания, стена за стеной, с выделением всех замкнутых контуров.
        /// </summary>
        private void CollectContour(int initialBorderElementId, CloudRoomBorderElement currentBorderElement,
            Dictionary<int, bool> traversed, List<Vector> contour, List<List<Vector>> contours, RBush<RBushPoint> index,
            CloudArchitectureSettings settings)
        {
            // An element already traversed ends this branch. The start element is not marked on
            // entry; meeting it again once the contour holds points means the loop has closed, so
            // the branch stops.
            if (traversed.ContainsKey(currentBorderElement.Id))
                return;

            if (currentBorderElement.Id != initialBorderElementId)
                traversed.Add(currentBorderElement.Id, false);
            else if (contour.Count > 0)
                return;

            const int PARALLEL_SEGMENT = 0;
            const int PERPENDICULAR_SEGMENT = 1;
            
            foreach (var point in currentBorderElement.Segment.GetSegmentPoints(settings.MaxDistanceBetweenPairedBoundaries))
            {
                // For every sample point, neighbours are looked up in the envelope that
                // GetEnvelope returns for 1.5 times MaxDistanceBetweenPairedBoundaries. A point
                // with no hits adds nothing to the contour.
                ZalroZa.Library.Envelope areaBounds = point.GetEnvelope(settings.MaxDistanceBetweenPairedBoundaries * 1.5);
                IReadOnlyList<RBushPoint> found = index.Search(new RBush.Envelope(areaBounds.MinX, areaBounds.MinY, areaBounds.MaxX, areaBounds.MaxY));

                if (found.Count == 0) continue;

                contour.Add(point);

                SortedDictionary<int, List<RBushPoint>> searchData = new SortedDictionary<int, List<RBushPoint>>();

                searchData.Add(PARALLEL_SEGMENT, new List<RBushPoint>());
                searchData.Add(PERPENDICULAR_SEGMENT, new List<RBushPoint>());
                foreach (var foundPoint in found)
                {
                    // Hits from the current element are ignored. So are hits whose element lies
                    // within EnergyAnalysisElementsAngleDelta of the current segment and also
                    // projects onto it with tolerance 1E-8.
                    if (foundPoint.BorderElement.Id == currentBorderElement.Id) continue;

                    if (foundPoint.BorderElement.Segment.AngleTo(currentBorderElement.Segment) <
                        settings.EnergyAnalysisElementsAngleDelta &&
                        foundPoint.BorderElement.Segment.Project(currentBorderElement.Segment, 1E-8) != null)
                        continue;

                    // The remaining hits are sorted by angle: those above the delta go under key
                    // 0, the rest under key 1. The sorted dictionary yields key 0 first, so
                    // elements at an angle above the delta are followed before the others.
                    if (foundPoint.BorderElement.Segment.AngleTo(currentBorderElement.Segment) >
                        settings.EnergyAnalysisElementsAngleDelta)
                    {
                        searchData[PARALLEL_SEGMENT].Add(foundPoint);
                    }
                    else
                    {
                        searchData[PERPENDICULAR_SEGMENT].Add(foundPoint);
                    }
                }

                foreach (var data in searchData)
                    foreach (var foundPoint in data.Value)
                    {
                        // The walk is depth-first recursion. After each branch returns, a contour
                        // of more than two points is copied into contours and the running list is
                        // cleared, so the next branch starts a new contour. Example: three points
                        // make a contour, but two points are carried over into the next branch.
                        CollectContour(initialBorderElementId, foundPoint.BorderElement, traversed, contour, contours, index, settings);

                        if (contour.Count > 2)
                        {
                            List<Vector> newContour = new List<Vector>();
                            newContour.AddRange(contour);
                            contours.Add(newContour);
                            contour.Clear();
                        }
                    }
            }
        }

        /// <summary>
        /// Поиск контуров по границам и последующее создание помещений 
        /// </summary>
        private async Task CreateSpacesInDocument(Level level)
        {
            using (SubTransaction tx = new SubTransaction(_Document.RevitDocument))
            {
                // Records how many ids _CreatedSpaces held before this level, so a rollback can
                // trim only this level's entries.
                int createdBefore = _CreatedSpaces.Count;
                try
                {
                    tx.Start();
                    // Upper limits are set only after every circuit on the level is filled. A
                    // failure at that stage throws, which rolls back every space on this level.
                    await CreateSpacesByCircuits(level);

                    await SetMinimalUpperLimitForBadGeometrySpaces(level);

                    tx.Commit();
                    _Document.RevitDocument.Regenerate();
                }
                catch (Exception e)
                {
                    tx.RollBack();
                    // The level's spaces are gone, so they are no longer counted as created.
                    _CreatedSpaces.RemoveRange(createdBefore, _CreatedSpaces.Count - createdBefore);
                }
            }
        }

        /// <summary>
        /// Создание помещений по планам этажей.
        /// </summary>
        private async System.Threading.Tasks.Task CreateSpacesByCircuits(Level level)
        {
            PlanTopology planTopology = _Document.RevitDocument.get_PlanTopology(level);

            // A null plan topology means nothing is done for this level.
            if (planTopology == null) return;

            foreach (PlanCircuit item in planTopology.Circuits)
            {
                try
                {
                    UV point = new UV();
                    // A circuit that already holds a room gives its inside point directly. For any
                    // other circuit, a temporary room is placed inside a subtransaction only to
                    // read its location point. The subtransaction is then rolled back, so no room
                    // remains.
                    if (item.IsRoomLocated)
                        point = item.GetPointInside();
                    else
                    {
                        using (SubTransaction tx = new SubTransaction(_Document.RevitDocument))
                        {
                            try
                            {
                                tx.Start();
                                Room room = _Document.RevitDocument.Create.NewRoom(null, item);
                                XYZ xyz = ((room.Location) as LocationPoint).Point;
                                point = new UV(xyz.X, xyz.Y);
                                tx.RollBack();
                            }
                            catch (Exception e)
                            {
                                tx.RollBack(); 
                                continue;
                            }
                        }
                    }

                    // A failing CreateSpace is skipped without a warning by the empty catch,
                    // including the throw from CheckIfSpaceExists when the point is already taken.
                    var createdSpace = await CreateSpace(point, level);
                    AddSpaceToStruct(createdSpace.Id);
                }
                catch (Exception e)
                {
                }
            }
        }

        /// <summary>
        /// Создание пространства по точке.
        /// </summary>
        /// <param name="point"></param>
        /// <param name="level"></param>
        private Task<Space> CreateSpace(UV point, Level level)
        {
            // The existence check runs before creation and throws on a taken point; callers turn
            // that exception into a skip or a warning. The space goes into the last phase, and the
            // returned task is already completed.
            CheckIfSpaceExists(new Vector(point.U, point.V, level.Elevation), level);

            return Task.FromResult(_Document.RevitDocument.Create.NewSpace(level, _FinalPhase, point));
        }

        /// <summary>
        /// Удаление проблемных пространств.
        /// </summary>
        private Task DeleteRedundantSpaces()
        {
            // Deletes the pre-existing spaces collected by the constructor whose area is below
            // 10.7639, all in one transaction. Any failure rolls everything back and is rethrown
            // with the stack trace appended to the message.
            ProgressBar.Instance.Start(Messages.SpaceCreationDeletingRedundantSpaces);

            using (var tx = new Transaction(_Document.RevitDocument, Messages.SpaceCreationDeletingRedundantSpaces))
            {
                try
                {
                    tx.Start();

                    foreach (var spacesOnLevel in _SpacesByLevels.Values)
                        foreach (var space in spacesOnLevel)
                            if (space.Room.Area < 10.7639)
                                _Document.RevitDocument.Delete(space.Room.Id);

                    tx.Commit();
                }
                catch (Exception e)
                {
                    tx.RollBack();
                    ProgressBar.Instance.Stop();
                    throw new Exception(e.Message + "\n" + e.StackTrace);
                }
            }

            ProgressBar.Instance.Stop();
            return Task.CompletedTask;
        }

        /// <summary>
        /// Исправление имён созданных пространств.
        /// </summary>
        private Task CorrectSpaceNames()
        {
            // Renames every pre-existing space in one transaction, so a single failure rolls back
            // all renames.
            ProgressBar.Instance.Start(Messages.SpaceCreationFixingSpacesNames);

            using (var tx = new Transaction(_Document.RevitDocument, Messages.SpaceCreationFixingSpacesNames))
            {
                try
                {
                    tx.Start();

                    foreach (var spacesOnLevel in _SpacesByLevels.Values)
                        foreach (var space in spacesOnLevel)
                            CorrectSpaceName(space);

                    tx.Commit();
                }
                catch (Exception e)
                {
                    tx.RollBack();
                    ProgressBar.Instance.Stop();
                    throw new Exception(e.Message + "\n" + e.StackTrace);
                }
            }

            ProgressBar.Instance.Stop();
            return Task.CompletedTask;
        }

        /// <summary>
        /// Исправление имени одного помещения.
        /// </summary>
        /// <param name="space"></param>
        private void CorrectSpaceName(CloudRoom space)
        {
            try
            {
                Room associatedRoom = null;
                // Links are tried in turn. The space's location point is mapped into each link's
                // coordinates with GetDocumentTransform, and the first link with a room at that
                // point wins.
                foreach (RevitLinkInstance link in _Document.Links.Values)
                {
                    var linkedDoc = link.GetLinkDocument();
                    associatedRoom = linkedDoc.GetRoomAtPoint(
                        _Document.GetDocumentTransform(linkedDoc).OfPoint(
                            (space.Room.Location as LocationPoint).Point));

                    if (associatedRoom != null) break;
                }

                // The space's Name is set to the linked room's number, not its name. If no link
                // has a room there, associatedRoom stays null and the access throws. The exception
                // is rethrown, so the caller rolls back every rename.
                space.Room.Name = associatedRoom.get_Parameter(BuiltInParameter.ROOM_NUMBER).AsString();

            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Установка верхнего уровня созданных на уровне пространств - ближайшего видимого уровня выше.
        /// </summary>
        private Task SetMinimalUpperLimitForBadGeometrySpaces(Level currentLevel)
        {

            // Walks all spaces created so far in this run and acts only on those placed on
            // currentLevel. Ids that no longer resolve to a Space are passed over.
            foreach (var id in _CreatedSpaces)
            {

                if (!(_Document.RevitDocument.GetElement(id) is Autodesk.Revit.DB.Mechanical.Space
                     createdSpace))
                    continue;

                var initialLevel = createdSpace.Level;

                if (initialLevel.Id != currentLevel.Id)
                    continue;

                Parameter upperSpaceLimit = createdSpace.get_Parameter(BuiltInParameter.ROOM_UPPER_LEVEL);

                if (upperSpaceLimit == null)
                    continue;

                try
                {
                    // The upper level becomes the first visible floor strictly above the space's
                    // level; the 1E-8 keeps a floor at the same height from being picked. Example:
                    // with floors at 0, 10 (hidden) and 20, a space on 0 gets 20. With no such
                    // floor, First throws, a warning is recorded, and the rethrow rolls back the
                    // whole level in CreateSpacesInDocument.
                    upperSpaceLimit.Set(_FloorsByHeight.First(x => x.Value.Visible
                       && x.Key > initialLevel.ProjectElevation + 1E-8).Value.Level.Id);
                }
                catch
                {

                    _Warnings.Add(
                        String.Format(Messages.SpaceCreationCouldNotSetUpperLevel, initialLevel.Name));
                    throw new Exception("Can't set space upper level.");
                }

                // The upper offset is reset to 0, so the space ends exactly at the chosen upper
                // level.
                createdSpace.get_Parameter(BuiltInParameter.ROOM_UPPER_OFFSET).Set(0);

            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// Распределение несущих перекрытий по этажам.
        /// </summary>
        private void ParseSlabsAndSplitByFloors()
        {
            // Floors, roofs, ceilings and structural foundations are gathered with the analysis
            // phase filter. Only those whose STRUCTURAL_ELEMENT_CATEGORY parameter exists and is
            // non-zero are used.
            var slabs = _Document.GetElements(BuiltInCategory.OST_Floors, _Settings.Phase, _Settings.DontGetOtherPhasesElements, false);
            slabs.AddRange(_Document.GetElements(BuiltInCategory.OST_Roofs, _Settings.Phase, _Settings.DontGetOtherPhasesElements, false));
            slabs.AddRange(_Document.GetElements(BuiltInCategory.OST_Ceilings, _Settings.Phase, _Settings.DontGetOtherPhasesElements, false));
            slabs.AddRange(_Document.GetElements(BuiltInCategory.OST_StructuralFoundation, _Settings.Phase, _Settings.DontGetOtherPhasesElements, false));

            var initialHeightsCount = _FloorsByHeight.Count;
            foreach (var slab in slabs)
            {
                var isStructuralSlab = slab.Element.get_Parameter(BuiltInParameter.STRUCTURAL_ELEMENT_CATEGORY);

                if (isStructuralSlab == null || isStructuralSlab.AsInteger() == 0)
                    continue;

                FlatPolygon flatPoly = null;
                try
                {
                    // Slabs without a usable top-face polygon are skipped.
                    flatPoly = new FlatPolygon(slab, GeometryUtils.FacesType.TOP_FACES);
                }
                catch
                {
                    continue;
                }

                // The slab height is the element transform's origin Z, plus the elevation of the
                // element's level, plus its own height offset parameter, which is chosen by
                // element type. Example: an origin Z of 0, a level at 10 and an offset of 0.5 give
                // 10.5.
                var topFaceHeight = slab.ElementTransform.Origin.Z;
                var baseLevelHeight = 0d;

                if (slab.Element.LevelId != ElementId.InvalidElementId)
                {
                    baseLevelHeight = (_Document.GetElement(slab.Element.LevelId.IntegerValue, slab.Element.Document)
                        .Element as Level).Elevation;

                }
                var slabHeight = topFaceHeight + baseLevelHeight;

                Parameter offset = null;
                if (slab.Element is Ceiling)
                {
                    offset = slab.Element.get_Parameter(BuiltInParameter.CEILING_HEIGHTABOVELEVEL_PARAM);
                }
                else if (slab.Element is Floor)
                {
                    offset = slab.Element.get_Parameter(BuiltInParameter.FLOOR_HEIGHTABOVELEVEL_PARAM);
                }
                else if (slab.Element is RoofBase)
                {
                    offset = slab.Element.get_Parameter(BuiltInParameter.ROOF_LEVEL_OFFSET_PARAM);
                }

                slabHeight += (offset != null ? offset.AsDouble() : 0);

                // Assigns the slab to the first floor, in ascending order, that is closer to it
                // than the next floor up; the top floor takes whatever is left. Example with
                // floors at 0, 10 and 20: a slab at 4 goes to 0 (4 < 6), one at 6 goes to 10 (4 <
                // 14 at the second step), one at -3 goes to 0, and one at 35 goes to 20.
                for (var i = 0; i < _FloorsByHeight.Count; i++)
                {
                    var isOurStorey = false;
                    var floorName = _FloorsByHeight.ElementAt(i).Value.Name;

                    if (i == _FloorsByHeight.Count - 1)
                        isOurStorey = true;
                    else
                    {
                        var currentDiff = Math.Abs(slabHeight - _FloorsByHeight.ElementAt(i).Key);
                        var upperDiff = Math.Abs(slabHeight - _FloorsByHeight.ElementAt(i + 1).Key);

                        if (currentDiff < upperDiff)
                            isOurStorey = true;
                    }

                    if (isOurStorey)
                    {
                        // The polygon is stored both by floor height and by floor id. The id map
                        // then decides which floors stay visible in contour mode.
                        if (!_SlabsByHeight.ContainsKey(_FloorsByHeight.ElementAt(i).Key))
                            _SlabsByHeight.Add(_FloorsByHeight.ElementAt(i).Key, new List<FlatPolygon>());
                        _SlabsByHeight[_FloorsByHeight.ElementAt(i).Key].Add(flatPoly);

                        if (!_SlabsByLevels.ContainsKey(_FloorsByHeight.ElementAt(i).Value.Id))
                            _SlabsByLevels.Add(_FloorsByHeight.ElementAt(i).Value.Id, new List<FlatPolygon>());
                        _SlabsByLevels[_FloorsByHeight.ElementAt(i).Value.Id].Add(flatPoly);

                        break;
                    }
                }
            }

            if (_CreationType == CreationType.BY_CONTOURS)
            {
                // Этажи без перекрытий скрываются, если пространства создаются только на уровнях перекрытий.
                if (_Settings.CreateSpacesAtSlabsLevels)
                {
                    // initialHeightsCount starts as the number of floors before parsing. When this
                    // option is on, it becomes the number of floors that kept slabs. Either way,
                    // it is the new progress total for contour mode.
                    initialHeightsCount = 0;
                    foreach (var floorByHeight in _FloorsByHeight.ToArray())
                    {
                        if (!_SlabsByLevels.ContainsKey(floorByHeight.Value.Id))
                            _FloorsByHeight[floorByHeight.Key].Visible = false;
                        else initialHeightsCount++;
                    }
                }

                ProgressBar.Instance.Stop();
                ProgressBar.Instance.Start(initialHeightsCount, Messages.SpaceCreationInEnclosedContours);
            }
        }

        /// <summary>
        /// Создание пространств по помещениям.
        /// </summary>
        /// <param name="linkedRooms"></param>
        private async Task CreateSpacesByRoomsAndAppendInStruct(List<CloudElement> linkedRooms)
        {
            // Spaces are made one room at a time. A room that fails or is skipped returns the
            // invalid id, which AddSpaceToStruct ignores.
            foreach (var linkedRoom in linkedRooms)
            {
                var spaceId = await CreateSpaceByRoom(linkedRoom);
                AddSpaceToStruct(spaceId);
                
            }
        }

        /// <summary>
        /// Запоминание созданного пространства.
        /// </summary>
        private void AddSpaceToStruct(ElementId spaceId)
        {
            // The invalid id marks a skipped or failed creation and is not recorded.
            if (spaceId == ElementId.InvalidElementId)
                return;

            _CreatedSpaces.Add(spaceId);

        }

        /// <summary>
        /// Сбор пространств документа по этажам.
        /// </summary>
        /// <param name="ids"></param>
        /// <returns></returns>
        private Dictionary<int, Dictionary<int, CloudRoom>> GetSpacesInDocument(List<int> ids)
        {
            // Collects boundaries the same way as CollectSpacesInDocument. Each space is then
            // filed under the first floor, in ascending order, that is either its own level or
            // lies strictly between the space level's ProjectElevation and GetUpperHeight. The
            // taken map keeps each space to one floor. The result maps floor id to space id to
            // space.
            Dictionary<int, bool> taken = new Dictionary<int, bool>();
            Dictionary<int, Dictionary<int, CloudRoom>> spacesByLevel = new Dictionary<int, Dictionary<int, CloudRoom>>();
            foreach (var room in _Document.GetElements(BuiltInCategory.OST_MEPSpaces, "", false,true))
            {
                try
                {
                    var space = new CloudRoom(room, null);
                    foreach (var segs in space.Room.GetBoundarySegments(new SpatialElementBoundaryOptions()))
                    {
                        foreach (var seg in segs)
                        {
                            CloudElement cl;
                            if (seg.LinkElementId.IntegerValue != -1)
                                cl = _Document.GetElement(seg.LinkElementId.IntegerValue);
                            else
                                cl = _Document.GetElement(seg.ElementId.IntegerValue);

                            if (cl != null)
                                if (cl.Element is ModelCurve)
                                {
                                    var boundary = new CloudBoundary(cl.Id, new CloudSegment(seg.GetCurve()), null, space, null);
                                    space.AddBoundary(boundary);
                                }
                        }
                    }

                    try
                    {
                        space.OriginalPoly = new FlatPolygon(space);
                    }
                    catch
                    {
                        continue;
                    }

                    foreach (var lvl in _FloorsByHeight)
                    {
                        // Example: with floors at 0, 10 and 20, a space on level 0 whose
                        // GetUpperHeight is 25 matches all three, but only floor 0 receives it,
                        // because it comes first.
                        if (space.Room.LevelId == lvl.Value.Level.Id || space.Room.Level.ProjectElevation < lvl.Key && space.GetUpperHeight() > lvl.Key)
                        {
                            if (!taken.ContainsKey(space.Id))
                            {
                                taken.Add(space.Id, false);
                                if (!spacesByLevel.ContainsKey(lvl.Value.Id))
                                    spacesByLevel.Add(lvl.Value.Id, new Dictionary<int, CloudRoom>());
                                spacesByLevel[lvl.Value.Id].Add(space.Id, space);
                            }
                        }
                    }
                }

                catch
                {
                    continue;
                }
            }

            return spacesByLevel;
        }

        /// <summary>
        /// Создание пространства по помещению.
        /// </summary>
        private Task<ElementId> CreateSpaceByRoom(CloudElement cloudElement)
        {
            ElementId createdSpaceId = ElementId.InvalidElementId;

            try
            {
                // Progress advances before any check, so skipped and failed rooms are counted too.
                ProgressBar.Instance.PerformStep();

                if (!(cloudElement.Element is Room))
                    throw new Exception(Messages.SpaceCreationElementIsNotRoom);
                var linkedRoom = cloudElement.Element as Room;

                // The room's level is matched or created in the host at its level's
                // ProjectElevation plus the link transform's Z. Example: a link raised by 3 with
                // the room level at 10 maps to a host level at 13.
                var linkedLevel = CreateLevelIfNotExists(linkedRoom.Level, cloudElement.ElementTransform.Origin.Z);

                // Rooms on levels marked as typical floors with a Type other than "Original" are
                // skipped without a warning and return the invalid id.
                if (_Settings.SelectedLevelTypes.ContainsKey(linkedLevel.UniqueId) &&
                    _Settings.SelectedLevelTypes[linkedLevel.UniqueId].Type != "Original")
                {
                    return Task.FromResult(createdSpaceId);
                }

                CheckRoom(linkedRoom);
                var newlyCreatedSpace = CreateSpace(cloudElement, linkedLevel);
                SetSpaceParametersByRoom(newlyCreatedSpace, cloudElement);
                createdSpaceId = newlyCreatedSpace.Id;
            }
            catch (Exception e)
            {
                // Any failure becomes a warning built from the message template and the room
                // element's id, followed by the exception text.
                _Warnings.Add(string.Format(Messages.SpaceCreationCouldNotCreateSpaceByTheRoom + "\n" + e.Message, cloudElement.Id));
            }

            return Task.FromResult(createdSpaceId);
        }

        private void CheckRoom(Room room)
        {
            // Rejects unplaced rooms, rooms without area, and rooms whose bottom and top coincide.
            // The bottom is the level elevation plus the base offset; the top is the limit offset
            // plus the upper level's elevation when one is set. Example: a level at 0, base offset
            // 0, an upper level at 10 and limit offset -10 give 0 and 0, so the room is refused.
            if (room.Location == null || room.Level == null)
                throw new Exception(Messages.SpaceCreationRoomIsNotLocated);
            if (room.Area < 1E-8)
                throw new Exception(Messages.SpaceCreationRoomIsRedundant);
            var pt1 = room.Level.Elevation + room.BaseOffset;
            var pt2 = room.LimitOffset;
            if (room.UpperLimit != null) pt2 += room.UpperLimit.Elevation;
            if (Math.Abs(pt1 - pt2) < 1E-8)
                throw new Exception(Messages.SpaceCreationIncorrectRoomBoundingParameters);
        }

        private Space CreateSpace(CloudElement cloudElement, Level level)
        {
            Space createdSpace = null;
            var linkedRoom = cloudElement.Element as Room;
            // The room's location point is moved into host coordinates with the link transform,
            // and only its X and Y are used on the host level.
            var roomLocationPoint = cloudElement.ElementTransform.OfPoint(
                (linkedRoom.Location as LocationPoint).Point);
            try
            {
                // The task from CreateSpace is already completed, so reading Result does not wait.
                createdSpace = CreateSpace(new UV(roomLocationPoint.X, roomLocationPoint.Y), level).Result;
            }
            catch (Exception e)
            {
                throw e;
            }

            return createdSpace;
        }
        
        /// <summary>
        /// Следующий номер пространства.
        /// </summary>
        /// <returns></returns>
        private string GetNextSpaceNumber()
        {
            // Increments before returning, so the first number is "1".
            _SpaceNumber++;
            return _SpaceNumber.ToString();
        }

        /// <summary>
        /// Проверка на существование помещения.
        /// </summary>
        /// <param name="roomPoint"></param>
        /// <param name="linkedLevel"></param>
        private void CheckIfSpaceExists(Vector roomPoint, Level linkedLevel)
        {
            // Two checks are made. The first looks for a space already in the model at the point
            // and throws an exception with no message. The second tests whether the point lies
            // inside the polygon of any space collected for that level when the creator was built,
            // and throws with SpaceCreationSpaceAlreadyExists.
            if (_Document.RevitDocument.GetSpaceAtPoint(roomPoint.ToRevitXYZ()) != null)
                throw new Exception();

            if (!_SpacesByLevels.ContainsKey(linkedLevel.Id))
                return;

            foreach (var space in _SpacesByLevels[linkedLevel.Id])
            {
                if (space.OriginalPoly.IsPointInPolygon(roomPoint))
                    throw new Exception(Messages.SpaceCreationSpaceAlreadyExists);
            }
        }

        /// <summary>
        /// Установка параметров пространства на основе параметров помещения.
        /// </summary>
        /// <param name="createdSpace"></param>
        /// <param name="cloudElement"></param>
        private void SetSpaceParametersByRoom(Space createdSpace, CloudElement cloudElement)
        {
            var linkedRoom = cloudElement.Element as Room;

            // The name stays empty if ROOM_NAME cannot be read.
            string Name = "";
            try
            {
                Name = linkedRoom.get_Parameter(BuiltInParameter.ROOM_NAME).AsString();
            }
            catch { }

            createdSpace.Name = Name;
            // Number, lower offset and upper offset are copied as they stand. Unlike the name, a
            // failure here turns the whole room into a warning in CreateSpaceByRoom.
            createdSpace.get_Parameter(BuiltInParameter.ROOM_NUMBER).Set(linkedRoom.Number);
            createdSpace.get_Parameter(BuiltInParameter.ROOM_LOWER_OFFSET).Set(linkedRoom.BaseOffset);
            createdSpace.get_Parameter(BuiltInParameter.ROOM_UPPER_OFFSET).Set(linkedRoom.LimitOffset);
            if (linkedRoom.UpperLimit != null)
            {
                // The room's upper level goes through CreateLevelIfNotExists with the same link Z,
                // so it maps to a host level at the matching absolute height.
                var linkedLevelUpper =
                    CreateLevelIfNotExists(linkedRoom.UpperLimit, cloudElement.ElementTransform.Origin.Z);
                createdSpace.get_Parameter(BuiltInParameter.ROOM_UPPER_LEVEL).Set(linkedLevelUpper.Id);
            }
        }

        /// <summary>
        /// Создание уровня если он не существует.
        /// </summary>
        /// <param name="roomLevel"></param>
        /// <param name="linkedDocHeight"></param>
        private Level CreateLevelIfNotExists(Level roomLevel, double linkedDocHeight)
        {
            Level newlyCreatedLevel = null;
            // The lookup needs an exact double match between the summed height and a floor key.
            // Any difference, however small, creates a new level named from the room level's name
            // followed by the link document's title. The new level is added to _FloorsByHeight, so
            // later rooms at that height reuse it.
            if (_FloorsByHeight.ContainsKey(linkedDocHeight + roomLevel.ProjectElevation))
                newlyCreatedLevel = _FloorsByHeight[linkedDocHeight + roomLevel.ProjectElevation].Level;
            else
            {
                newlyCreatedLevel = Autodesk.Revit.DB.Level.Create(_Document.RevitDocument,
                    linkedDocHeight + roomLevel.ProjectElevation);
                newlyCreatedLevel.Name = roomLevel.Name + roomLevel.Document.Title;
                _FloorsByHeight.Add(newlyCreatedLevel.ProjectElevation,
                    new CloudFloor(newlyCreatedLevel.ProjectElevation, newlyCreatedLevel.Id.IntegerValue, new CloudElement(newlyCreatedLevel), null));

                _Document.RevitDocument.Regenerate();
            }

            // The returned level's LEVEL_ELEV parameter is then set to the room level's LEVEL_ELEV
            // value, for existing and new levels alike.
            newlyCreatedLevel.get_Parameter(BuiltInParameter.LEVEL_ELEV).Set(roomLevel
                .get_Parameter(BuiltInParameter.LEVEL_ELEV).AsDouble());

            return newlyCreatedLevel;
        }
    }
}
