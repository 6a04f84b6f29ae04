/*
 * A bindable combo box row for one level. It holds the CollectionView of level types to choose
 * from, the level's elevation, the chosen type and GUID, and the level's UniqueId. Each setter
 * stores the value and raises PropertyChanged.
 */
namespace ZalroZa.Library
{
    class LevelComboBoxObject : InterfaceObject
    {
        private System.Windows.Data.CollectionView _LevelTypes;
        public System.Windows.Data.CollectionView LevelTypes
        {
            get
            {
                return _LevelTypes;
            }
            // Only replacing the whole view raises PropertyChanged. Changes inside the
            // CollectionView are not reported by this setter.
            set
            {
                _LevelTypes = value;
                NotifyPropertyChanged();
            }
        }

        private double _Elevation;
        public double Elevation
        {
            get
            {
                return _Elevation;
            }
            set
            {
                _Elevation = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// SelectedLevelType and SelectedLevelGuid are plain strings set independently of each
        /// other. Nothing here checks that they match each other or an entry in LevelTypes.
        /// </summary>
        private string _SelectedLevelType;
        public string SelectedLevelType
        {
            get
            {
                return _SelectedLevelType;
            }
            set
            {
                _SelectedLevelType = value;
                NotifyPropertyChanged();
            }
        }

        private string _SelectedLevelGuid;
        public string SelectedLevelGuid
        {
            get
            {
                return _SelectedLevelGuid;
            }
            set
            {
                _SelectedLevelGuid = value;
                NotifyPropertyChanged();
            }
        }

        private string _UniqueId;
        public string UniqueId
        {
            get {
                return _UniqueId;
            }
            set {
                _UniqueId = value;
                NotifyPropertyChanged();

            }
        }

    }
}
