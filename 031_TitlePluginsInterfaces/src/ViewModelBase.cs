/*
 * Base class for WPF view models. It raises PropertyChanged, using the calling member's name by
 * default, and implements IDataErrorInfo from a per-property error dictionary that subclasses fill
 * through AddError and ClearErrors.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;

namespace TitlePluginsInterfaces
{
    public abstract class ViewModelBase : INotifyPropertyChanged, IDataErrorInfo
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            PropertyChanged?.Invoke(this, e);
        }

        protected void OnPropertyChanged([CallerMemberName] string name = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        protected Dictionary<string, string> _validationErrors = new Dictionary<string, string>();

        /// <summary>
        /// Entries with a null or empty message do not count, so AddError(name, "") clears
        /// HasErrors for that property without removing the key.
        /// </summary>
        public bool HasErrors => _validationErrors.Any(p => !string.IsNullOrEmpty(p.Value));

        protected void AddError(string propName, string error)
        {
            _validationErrors[propName] = error;
        }

        protected void ClearErrors(string propName)
        {
            _validationErrors.Remove(propName);
        }

        /// <summary>
        /// The object-level error is always null; only errors for single properties are reported.
        /// </summary>
        public string Error { get { return null; } }

        public string this[string columnName]
        {
            get
            {
                string err;
                // An unknown property gives null, which WPF treats as valid.
                if (_validationErrors.TryGetValue(columnName, out err))
                    return err;
                return null;
            }
        }
    }
}
