/*
 * A bindable check box item: setting IsChecked stores the value and raises PropertyChanged through
 * the base class.
 */
namespace ZalroZa.Library
{
    class CheckBoxObject : InterfaceObject
    {
        private bool _IsChecked;
        public bool IsChecked
        {
            get
            {
                return _IsChecked;
            }
            set
            {
                _IsChecked = value;
                NotifyPropertyChanged();
            }
        }
    }   
}
