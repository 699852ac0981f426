/*
 * Pairs a display name and a selection flag with any object, so a list of checkable rows can be
 * bound to controls. Changes to the name or the selection raise PropertyChanged, and the attached
 * object is fixed when the row is created.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace DradaTia
{
    internal class SelectableNamedObject : INotifyPropertyChanged
    {
        private string  _name;
        private bool    _isSelected;
        private object  _obj;

        public SelectableNamedObject(string name, bool isSelected, object obj)
        {
            _name = name;
            _isSelected = isSelected;
            _obj = obj;
        }

        public string Name
        {
            get
            {
                return _name;
            }
            // Raises PropertyChanged on every assignment, even when the value is the same.
            set
            {
                _name = value;
                Notify("Name");
            }
        }

        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }

            set
            {
                _isSelected = value;
                Notify("IsSelected");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The object this row stands for; it is returned as given and never replaced.
        /// </summary>
        public object Obj { get { return _obj; } }

        private void Notify(string propName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propName));
            }
        }
    }

    /// <summary>
    /// An empty, named collection type, so code and XAML can refer to a list of these rows by name.
    /// </summary>
    internal class SelectableNamedObjects : ObservableCollection<SelectableNamedObject>
    {
        public SelectableNamedObjects()
        {
        }
    }
}
