/*
 * Base for bindable UI items. It supplies Name and NotifyPropertyChanged, which subclass setters
 * call to raise PropertyChanged.
 */
using System.ComponentModel;

namespace ZalroZa.Library
{
    abstract class InterfaceObject : INotifyPropertyChanged
    {
        private string _Name;
        public string Name { get {
                return _Name;
            } 
            set {
                _Name = value;
                NotifyPropertyChanged();

            } }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void NotifyPropertyChanged(string propertyName = "")
        {
            // When no handler is attached, nothing is raised.
            if (PropertyChanged != null) { PropertyChanged(this, new PropertyChangedEventArgs(propertyName)); }
        }
    }
}
