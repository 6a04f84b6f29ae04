/*
 * Holds the level and region choices for a bounding box settings form and reports through
 * PropertyChanged whether the combination is usable. SetLevels fills Levels with a placeholder
 * entry followed by levels sorted by elevation, then preselects the lowest and the highest. Each
 * change to the upper level, bottom level or region id reruns ValidateSelection, which sets
 * StatusMessage and IsSettingsValid. SelectableLevel wraps each level with its display text, and
 * its IsNotSelectedOption flag marks the entry that stands for no choice.
 */
using Autodesk.Revit.DB;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using ZalroZa.Resources;

namespace ZalroZa.Interface.Forms.ViewModels
{
    public sealed class BoundingBoxSettingsViewModel : INotifyPropertyChanged
    {
        private string _statusMessage;
        private bool _isSettingsValid;
        private SelectableLevel _upperLevel;
        private SelectableLevel _bottomLevel;
        private int _selectedRegionId;
        private string _selectedRegionName;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Can be used by UI to display a status message
        /// </summary>
        public string StatusMessage
        {
            get => _statusMessage;
            set
            {
                // The setters raise PropertyChanged only on an actual change, so assigning the
                // same value triggers nothing.
                if (_statusMessage != value)
                {
                    _statusMessage = value;
                    OnPropertyChanged(nameof(StatusMessage));
                }
            }
        }

        /// <summary>
        /// Use this property to indicate if the currently chosen settings are valid
        /// </summary>
        public bool IsSettingsValid
        {
            get => _isSettingsValid;
            set
            {
                if (_isSettingsValid != value)
                {
                    _isSettingsValid = value;
                    OnPropertyChanged(nameof(IsSettingsValid));
                }
            }
        }

        public SelectableLevel UpperLevel
        {
            get => _upperLevel;
            set
            {
                // Compared by reference; SetLevels creates new SelectableLevel objects, so a
                // selection made after it always counts as a change.
                if (_upperLevel != value)
                {
                    _upperLevel = value;
                    OnPropertyChanged(nameof(UpperLevel));
                    ValidateSelection();
                }
            }
        }

        public SelectableLevel BottomLevel
        {
            get => _bottomLevel;
            set
            {
                if (_bottomLevel != value)
                {
                    _bottomLevel = value;
                    OnPropertyChanged(nameof(BottomLevel));
                    ValidateSelection();
                }
            }
        }

        public int SelectedRegionId
        {
            get => _selectedRegionId;
            set
            {
                if (_selectedRegionId != value)
                {
                    _selectedRegionId = value;
                    OnPropertyChanged(nameof(SelectedRegionId));
                    // A zero or negative id means no region, and the name then shows the
                    // not-selected label; a positive id leaves the name for the caller to set.
                    if (value <= 0)
                    {
                        SelectedRegionName = Labels.WindowNotSelected;
                    }
                    ValidateSelection();
                }
            }
        }

        public string SelectedRegionName
        {
            get => _selectedRegionName;
            set
            {
                if(_selectedRegionName != value)
                {
                    _selectedRegionName = value;
                    OnPropertyChanged(nameof(SelectedRegionName));
                }
            }
        }

        /// <summary>
        /// Get-only so bindings keep the same collection; SetLevels changes it in place.
        /// </summary>
        public ObservableCollection<SelectableLevel> Levels { get; } = new ObservableCollection<SelectableLevel>();

        public BoundingBoxSettingsViewModel()
        {
            StatusMessage = "Select levels and region to define bounding box";
        }

        /// <summary>
        /// Пересоздает коллекцию Levels на основе переданных уровней
        /// </summary>
        /// <param name="levels">Уровни для фильтрации</param>
        public void SetLevels(System.Collections.Generic.IEnumerable<Level> levels)
        {
            Levels.Clear();
            // Index 0 always holds the placeholder, which is why preselection starts at index 1.
            Levels.Add(new SelectableLevel(null, true));
            foreach (Level level in levels.OrderBy(l => l.Elevation))
            {
                Levels.Add(new SelectableLevel(level));
            }
			// Preselect first and last levels
            if (Levels.Count >= 2)
            {
                // A count of at least 2 means one real level exists; with a single level, both
                // bottom and upper get that level. Bottom is set first, so ValidateSelection runs
                // once with only the bottom chosen, and the upper assignment then runs it again.
                BottomLevel = Levels[1];
                UpperLevel = Levels[Levels.Count - 1];
            }
        }

        /// <summary>
        /// Outcomes are checked in order. A region set with a level missing is invalid. Any level
        /// set without a region is invalid. Nothing set at all is valid and means no bounding box.
        /// Otherwise the region and both levels are set, and the settings are valid.
        /// </summary>
        public void ValidateSelection()
        {
            bool LevelNotSelected(SelectableLevel level) => ((level == null) || (level.IsNotSelectedOption));
            if (_selectedRegionId > 0)
            {
                if (LevelNotSelected(UpperLevel) || LevelNotSelected(BottomLevel))
                {
                    StatusMessage = Labels.BoundingBoxLevelsNotSet;
                    IsSettingsValid = false;
                    return;
                }
            }

            if ((!LevelNotSelected(UpperLevel) || !LevelNotSelected(BottomLevel)) && _selectedRegionId <= 0)
            {
                StatusMessage = Labels.BoundingBoxHoriziontalBoundNotSet;
                IsSettingsValid = false;
                return;
            }

            if (LevelNotSelected(UpperLevel) && LevelNotSelected(BottomLevel) && _selectedRegionId <= 0) 
            {
                StatusMessage = Labels.BoundingBoxNotSet;
                IsSettingsValid = true;
                return;
            }

            StatusMessage = Labels.BoundingBoxSettingsValid;
            IsSettingsValid = true;
        }

        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// Доп. класс для отображения в выпадающих списках
    /// </summary>
    public class SelectableLevel
    {
        public Level Level { get; }
        public int Id { get; }
        public string DisplayName { get; }
        public bool IsNotSelectedOption { get; }

        public SelectableLevel(Level level, bool isNotSelectedOption = false)
        {
            Level = level;
            // 0 for the placeholder; a real entry must not get a null level, since its id and name
            // are read.
            Id = isNotSelectedOption ? 0 : level.Id.IntegerValue;
            // Elevation is in feet and is shown in whole millimetres: 3.5 ft gives 1066.8, shown
            // as 1067mm.
            DisplayName = isNotSelectedOption ?
                Labels.WindowNotSelected : 
                $"{level.Name} {level.Elevation * 304.8:0}mm ({Id})";
            IsNotSelectedOption = isNotSelectedOption;
        }

        public override string ToString()
        {
            // Lists that bind these objects without a display template show this text.
            return DisplayName;
        }

        /// <summary>
        /// Allow implicit conversion to a Level
        /// </summary>
        public static implicit operator Level(SelectableLevel selectableLevel) => selectableLevel?.Level;
    }
}
