/*
 * Lets the user mark levels as typical copies of a lower base level and saves the result, with a
 * location type per level, to the energy analysis settings. Init indexes the levels by project
 * elevation and unique id, offers each level "Original", "Ignore" or the name of any lower level,
 * and restores earlier picks. OkButton_Click validates the picks and groups typical levels under
 * their base. It then walks each group by elevation, using GetHigherElevation and
 * GetLowerElevation to tell whether neighbouring levels are adjacent, and tags levels BOTTOM,
 * FIRST_MIDDLE, MIDDLE, TOP or BOTTOM_TOP before saving.
 */
using Autodesk.Revit.DB;
using System.Windows;
using System.Windows.Controls;
using System;
using System.Collections.Generic;
using System.Windows.Data;
using ZalroZa.Resources;
using ZalroZa.Settings;
using Autodesk.Revit.DB;
using ZalroZa.DB;
using ZalroZa.Building.Architecture;
using System.Collections.ObjectModel;
using static ZalroZa.Utils.Comparers;
using ZalroZa.Library;
using System.Linq;
using LevelType = ZalroZa.Library.LevelType;
namespace ZalroZa.Interface.Forms {
    public partial class TypicalFloorSelectionPanel : Window {

        private Document _RevitDocument;

        private EnergyAnalysisSettingsModel _SavedSettings;

        private ObservableCollection<LevelComboBoxObject> LevelsCollection = new ObservableCollection<LevelComboBoxObject>();

        /// <summary>
        /// Maps a level name to its unique id, and the first level met with a name wins. OK uses it
        /// to turn a chosen base name back into an id.
        /// </summary>
        private Dictionary<string, string> _LevelsGuidsByNames = new Dictionary<string, string>();

        /// <summary>
        /// Levels by unique id, holding only the levels kept in Init, one per project elevation.
        /// </summary>
        private Dictionary<string, CloudElement> _Levels = new Dictionary<string, CloudElement>();

        /// <summary>
        /// The same levels keyed by project elevation in ascending key order; GetHigherElevation
        /// scans it for the next level up.
        /// </summary>
        private SortedDictionary<double, CloudElement> _LevelsByHeight = new SortedDictionary<double, CloudElement>();

        /// <summary>
        /// The same levels ordered by RightSideComparer; this order sets the row order in the
        /// window and the scan in GetLowerElevation.
        /// </summary>
        private SortedDictionary<double, CloudElement> _LevelsByHeightDescending = new SortedDictionary<double, CloudElement>(new RightSideComparer<double>());

        #region Основное

        private TypicalFloorSelectionPanel(Document document) {
            InitializeComponent();
            _RevitDocument = document;
            Title = Labels.EnergyAnalysisSelectionTypicalLevelsWindowTitle;
            CancelButton.Content = Labels.WindowCancelButton;
            Icon = InterfaceUtils.GetWindowIcon();
        }

        public static void OpenTypicalFloorSelectionPanel(Document document) {
            var window = new TypicalFloorSelectionPanel(document);
            window.Init();
        }

        /// <summary>
        /// All lookup maps are filled before any row is built, since each row's choice list and
        /// restored selection come from them.
        /// </summary>
        private void Init() {
            var doc = new CloudDocument(_RevitDocument);
            _SavedSettings = new EnergyAnalysisSettingsModel(_RevitDocument);

            foreach (var cloudElement in doc.GetElements(BuiltInCategory.OST_Levels, "", false, true)) {
                var level = cloudElement.Element as Level;
                // A level whose project elevation is already taken is skipped entirely: it appears
                // in no map and gets no row.
                if (!_LevelsByHeightDescending.ContainsKey(level.ProjectElevation)) {
                    _LevelsByHeightDescending.Add(level.ProjectElevation, cloudElement);
                    _Levels.Add(cloudElement.Element.UniqueId, cloudElement);
                    _LevelsByHeight.Add(level.ProjectElevation, cloudElement);
                }
            }

            // Per level name, the choices that level's combo box shows.
            var levelsTypes = new Dictionary<string, List<string>>();
            foreach (var levelByElevation in _LevelsByHeightDescending) {
                // Levels sharing a name share one choice list, built for the first of them met.
                if (levelsTypes.ContainsKey(levelByElevation.Value.Name)) {
                    continue;
                }
                var levelsGreater = new Dictionary<double, CloudElement>() as IEnumerable<KeyValuePair<double, CloudElement>>;
                // Only levels with a lower project elevation may serve as a base, so the lowest
                // level is offered just Original and Ignore. Example: with levels at 0, 3 and 6,
                // the level at 6 gets Original, Ignore and the names of the other two.
                if (_LevelsByHeightDescending.Any(x => x.Key < levelByElevation.Key)) {
                    levelsGreater = _LevelsByHeightDescending.Where(x => x.Key < levelByElevation.Key);
                }
                var types = new List<string>();
                types.Add("Original");
                types.Add("Ignore");
                foreach (var levelGreater in levelsGreater) {
                    types.Add(levelGreater.Value.Name);
                }
                levelsTypes.Add(levelByElevation.Value.Name, types);
            }

            foreach (var cloudElement in _LevelsByHeightDescending.Values) {
                var level = cloudElement.Element as Level;
                if (!_LevelsGuidsByNames.ContainsKey(level.Name)) {
                    _LevelsGuidsByNames.Add(level.Name, level.UniqueId);
                }
                // The row shows Elevation, while every map in this window is keyed by
                // ProjectElevation.
                var toAdd = new LevelComboBoxObject {
                    Name = level.Name,
                    Elevation = level.Elevation,
                    UniqueId = level.UniqueId,
                };
                var forTheseItems = new List<string>();
                forTheseItems.AddRange(levelsTypes[cloudElement.Name]);
                toAdd.LevelTypes = new CollectionView(forTheseItems);
                // Earlier choices are restored by unique id; a level with no saved entry starts as
                // Original with no base.
                if (_SavedSettings.SelectedLevelTypes.ContainsKey(level.UniqueId)) {
                    toAdd.SelectedLevelType = _SavedSettings.SelectedLevelTypes[level.UniqueId].Type;
                    toAdd.SelectedLevelGuid = _SavedSettings.SelectedLevelTypes[level.UniqueId].ParentGuid;
                }
                else {
                    toAdd.SelectedLevelType = "Original";
                    toAdd.SelectedLevelGuid = "";
                }
                LevelsCollection.Add(toAdd);
            }

            LevelList.ItemsSource = LevelsCollection;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            new System.Windows.Interop.WindowInteropHelper(this) { Owner = RuntimeSettings.Current.WindowHandle.Handle };
            ShowDialog();
        }

        #endregion




        #region OnClick

        private void CancelButton_Click(object sender, RoutedEventArgs e) {
            Close();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e) {
            // Copied so that the previous selection can be put back if the validation below
            // rejects the new one.
            var oldSelection = new Dictionary<string, LevelType>();
            foreach (var levelType in _SavedSettings.SelectedLevelTypes) {
                oldSelection.Add(levelType.Key, levelType.Value);
            }
            _SavedSettings.SelectedLevelTypes.Clear();
            var basesTypLevels = new Dictionary<string, SortedDictionary<double, CloudElement>>();
            var typicalLevels = new SortedDictionary<double, string>();
            var allTypLevels = new Dictionary<string, string>();
            foreach (LevelComboBoxObject obj in LevelList.Items) {
                // For a typical level the chosen value is a level name, which is mapped to that
                // level's unique id; Original and Ignore match no name and get an empty id.
                obj.SelectedLevelGuid = _LevelsGuidsByNames.ContainsKey(obj.SelectedLevelType) ? _LevelsGuidsByNames[obj.SelectedLevelType] : "";
                // Every row first gets an entry with location BOTTOM; later steps remove or retag
                // it.
                _SavedSettings.SelectedLevelTypes.Add(obj.UniqueId, new LevelType(obj.SelectedLevelType, LevelType.LocationType.BOTTOM));
                if (obj.SelectedLevelType == "Original" || obj.SelectedLevelType == "Ignore")
                    continue;
                // After this loop allTypLevels maps each typical level to its base. basesTypLevels
                // groups the typical levels by base id, keyed by ascending project elevation, and
                // typicalLevels maps that elevation back to the typical level's id.
                if (!allTypLevels.ContainsKey(obj.UniqueId)) {
                    allTypLevels.Add(obj.UniqueId, obj.SelectedLevelGuid);
                    if (!basesTypLevels.ContainsKey(obj.SelectedLevelGuid)) {
                        basesTypLevels.Add(obj.SelectedLevelGuid, new SortedDictionary<double, CloudElement>());
                    }
                    basesTypLevels[obj.SelectedLevelGuid].Add((_Levels[obj.UniqueId].Element as Level).ProjectElevation, _Levels[obj.UniqueId]);
                    if (!typicalLevels.ContainsKey((_Levels[obj.UniqueId].Element as Level).ProjectElevation)) {
                        typicalLevels.Add((_Levels[obj.UniqueId].Element as Level).ProjectElevation, obj.UniqueId);
                    }
                }               
            }

            // Two rules are checked before anything is retagged: a base must not be set to Ignore,
            // and a base must not itself be typical of another level. On either failure the old
            // selection is restored, nothing is saved and the window stays open.
            foreach (var typLevelGuid in allTypLevels) {
                if (_SavedSettings.SelectedLevelTypes[typLevelGuid.Value].Type == "Ignore") {
                    MessageWindow.Warning($"Level {_Levels[typLevelGuid.Value].Name} is selected as the base level for another level and this level is ignorable.");
                    _SavedSettings.SelectedLevelTypes = oldSelection;
                    return;
                }
                if (allTypLevels.ContainsKey(typLevelGuid.Value)) {
                    MessageWindow.Warning($"Level {_Levels[typLevelGuid.Value].Name} is selected as the base level for another level and has the base level itself.");
                    _SavedSettings.SelectedLevelTypes = oldSelection;
                    return;
                }
            }
            
            // Original levels that no level uses as a base carry no information and are dropped;
            // Original levels that act as bases stay.
            foreach (LevelComboBoxObject obj in LevelList.Items) {
                if (obj.SelectedLevelType == "Original" && !basesTypLevels.ContainsKey(obj.UniqueId)) {
                    _SavedSettings.SelectedLevelTypes.Remove(obj.UniqueId);
                }
            }

            foreach (var typLevelGuid in basesTypLevels) {
                // A group with one typical level gets BOTTOM_TOP here; the walk below sets that
                // level again, as its last element.
                if (typLevelGuid.Value.Count == 1) {
                    _SavedSettings.SelectedLevelTypes[typicalLevels[typLevelGuid.Value.First().Key]].SetLocationType(LevelType.LocationType.BOTTOM_TOP);
                }
                _SavedSettings.SelectedLevelTypes[typLevelGuid.Key].IsBaseLevel = true;
                // The base is BOTTOM when the lowest typical level is the very next level above
                // it, else BOTTOM_TOP. Elevations are compared with a 1e-8 tolerance.
                if (Math.Abs(GetHigherElevation((_Levels[typLevelGuid.Key].Element as Level).ProjectElevation) - (typLevelGuid.Value.Values.ElementAt(0).Element as Level).ProjectElevation) < 0.00000001) {
                    _SavedSettings.SelectedLevelTypes[typLevelGuid.Key].SetLocationType(LevelType.LocationType.BOTTOM);
                }
                else {
                    _SavedSettings.SelectedLevelTypes[typLevelGuid.Key].SetLocationType(LevelType.LocationType.BOTTOM_TOP);
                }
                var bottomMiddleSet = false;
                var i = 0;
                var prevElevation = (_Levels[typLevelGuid.Key].Element as Level).ProjectElevation;
                // Walks the group's typical levels upward, with prevElevation holding the level
                // just before the current one in the chain, the base first. Example with levels at
                // 0, 3, 6 and 9, base at 3 and typical levels 6 and 9, if GetLowerElevation gives
                // 3 for 6 and 6 for 9: the base gets BOTTOM. Level 6 sits right above 3 and right
                // below 9, so it becomes FIRST_MIDDLE. Level 9 is last and sits right above 6, so
                // it becomes TOP.
                while (true) {
                    // Each typical level records the base's id as its parent.
                    _SavedSettings.SelectedLevelTypes[typicalLevels[typLevelGuid.Value.Keys.ElementAt(i)]].ParentGuid = typLevelGuid.Key;
                    if (i == typLevelGuid.Value.Count - 1) {
                        // The top of the chain is TOP when it directly follows the previous level,
                        // otherwise it stands alone as BOTTOM_TOP.
                        if (Math.Abs(GetLowerElevation(typLevelGuid.Value.Keys.ElementAt(i)) - prevElevation) < 0.00000001) {
                            _SavedSettings.SelectedLevelTypes[typicalLevels[typLevelGuid.Value.Keys.ElementAt(i)]].SetLocationType(LevelType.LocationType.TOP);
                        }
                        else {
                            _SavedSettings.SelectedLevelTypes[typicalLevels[typLevelGuid.Value.Keys.ElementAt(i)]].SetLocationType(LevelType.LocationType.BOTTOM_TOP);
                        }
                        break;
                    }
                    else if (Math.Abs(GetLowerElevation(typLevelGuid.Value.Keys.ElementAt(i)) - prevElevation) < 0.00000001 && Math.Abs(GetHigherElevation(typLevelGuid.Value.Keys.ElementAt(i)) - typLevelGuid.Value.Keys.ElementAt(i + 1)) < 0.00000001) {
                        // Only the first pass-through level of a group is FIRST_MIDDLE; later ones
                        // are MIDDLE.
                        if (!bottomMiddleSet) {
                            _SavedSettings.SelectedLevelTypes[typicalLevels[typLevelGuid.Value.Keys.ElementAt(i)]].SetLocationType(LevelType.LocationType.FIRST_MIDDLE);
                            bottomMiddleSet = true;
                        }
                        else {
                            _SavedSettings.SelectedLevelTypes[typicalLevels[typLevelGuid.Value.Keys.ElementAt(i)]].SetLocationType(LevelType.LocationType.MIDDLE);
                        }
                        prevElevation = (typLevelGuid.Value.Values.ElementAt(i).Element as Level).ProjectElevation;
                        i++;
                    }
                    else {
                        // A level whose upper neighbour is the next typical level but whose lower
                        // neighbour is not the previous one starts a new run and becomes BOTTOM.
                        // One with neither neighbour adjacent becomes BOTTOM_TOP. When only the
                        // lower neighbour is adjacent, no call is made and the location set
                        // earlier stays.
                        if (Math.Abs(GetHigherElevation(typLevelGuid.Value.Keys.ElementAt(i)) - typLevelGuid.Value.Keys.ElementAt(i + 1)) < 0.00000001 && Math.Abs(GetLowerElevation(typLevelGuid.Value.Keys.ElementAt(i)) - prevElevation) > 0.00000001) {
                            _SavedSettings.SelectedLevelTypes[typicalLevels[typLevelGuid.Value.Keys.ElementAt(i)]].SetLocationType(LevelType.LocationType.BOTTOM);
                        }
                        if (Math.Abs(GetHigherElevation(typLevelGuid.Value.Keys.ElementAt(i)) - typLevelGuid.Value.Keys.ElementAt(i + 1)) > 0.00000001 && Math.Abs(GetLowerElevation(typLevelGuid.Value.Keys.ElementAt(i)) - prevElevation) > 0.00000001) {
                            _SavedSettings.SelectedLevelTypes[typicalLevels[typLevelGuid.Value.Keys.ElementAt(i)]].SetLocationType(LevelType.LocationType.BOTTOM_TOP);
                        }
                        prevElevation = (typLevelGuid.Value.Values.ElementAt(i).Element as Level).ProjectElevation;
                        i++;
                    }
                }
            }
            // Any saved entry sets CollectRoomsBaseLevels and clears CollectSelectedLevels; with
            // no entries both flags keep their stored values.
            if (_SavedSettings.SelectedLevelTypes.Count > 0) {
                _SavedSettings.CollectRoomsBaseLevels = true;
                _SavedSettings.CollectSelectedLevels = false;
            }
            _SavedSettings.Save();
            Close();
        }

        /// <summary>
        /// Returns the first project elevation above the argument in ascending order, that is the
        /// next level up. At the top level it returns the argument itself when that is a level
        /// elevation, and 0 when the argument matches no level.
        /// </summary>
        double GetHigherElevation(double elevation) {
            var res = 0d;
            if (_LevelsByHeight.Any(x => x.Key > elevation)) {
                res = _LevelsByHeight.First(x => x.Key > elevation).Key;
            }
            else if (_LevelsByHeight.Any(x => x.Key == elevation)) {
                res = _LevelsByHeight.First(x => x.Key == elevation).Key;
            }
            return res;
        }

        /// <summary>
        /// Mirrors GetHigherElevation over _LevelsByHeightDescending. It returns the first key
        /// below the argument in that map's order, else the argument itself if it is a level
        /// elevation, else 0.
        /// </summary>
        double GetLowerElevation(double elevation) {
            var res = 0d;
            if (_LevelsByHeightDescending.Any(x => x.Key < elevation)) {
                res = _LevelsByHeightDescending.First(x => x.Key < elevation).Key;
            }
            else if (_LevelsByHeightDescending.Any(x => x.Key == elevation)) {
                res = _LevelsByHeightDescending.First(x => x.Key == elevation).Key;
            }
            return res;
        }
        #endregion
    }
}
