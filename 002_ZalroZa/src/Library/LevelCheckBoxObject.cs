/*
 * A check box item that also carries a level's Elevation, stored in the field _LevelId.
 */
namespace ZalroZa.Library
{
    class LevelCheckBoxObject : CheckBoxObject
    {
        private double _LevelId;
        public double Elevation { get {
                return _LevelId;
            }
            set {
                _LevelId = value;
                NotifyPropertyChanged();

            } }
    }
}
