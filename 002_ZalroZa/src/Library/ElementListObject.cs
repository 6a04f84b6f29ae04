/*
 * A bindable list entry that holds an element's UniqueId and a Selected flag. Each setter stores
 * the value and raises PropertyChanged through the base class.
 */
namespace ZalroZa.Library
{
    class ElementListObject : InterfaceObject
    {

        private string _UniqueId;
        public string UniqueId
        {
            get
            {
                return _UniqueId;
            }
            set
            {
                _UniqueId = value;
                NotifyPropertyChanged();
            }
        }

        private bool _Selected;
        public bool Selected
        {
            get
            {
                return _Selected;
            }
            set
            {
                _Selected = value;
                NotifyPropertyChanged();
            }
        }
    }
}
