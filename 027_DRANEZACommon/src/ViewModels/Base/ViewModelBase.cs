/*
 * Abstract base for bindable models. Derived classes raise PropertyChanged with cached event args
 * and record per-property error text, which WPF reads through IDataErrorInfo. They also implement
 * validation and XML load and save.
 */
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace DRANEZA.Common.ViewModels.Base
{
    public abstract class ViewModelBase : INotifyPropertyChanged, IDataErrorInfo
    {
        #region Constructors

        protected ViewModelBase()
        {
        }

        #endregion


        #region Public Methods

        public abstract void ValidateProperties();

        /// <summary>
        /// Load data from xml
        /// </summary>
        /// <param name="customElement">XML node from where this view model shoud read data</param>
        public abstract void Load(XElement customElement);

        /// <summary>
        /// Save data from current view model
        /// </summary>
        /// <param name="customElement">XML node where this view model shoud write data</param>
        public abstract void Save(XElement customElement);

        #endregion

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Takes prebuilt args so that derived classes can reuse one static instance per property
        /// instead of allocating on every change.
        /// </summary>
        protected void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, e);
        }
        #endregion

        #region IDataErrorInfo
        /// <summary>
        /// Property name - error text
        /// </summary>
        protected Dictionary<string, string> _validationErrors = new Dictionary<string, string>();

        public bool HasErrors
        {
            // Blank entries do not count: AddError("Name", "") leaves HasErrors false while the
            // key remains.
            get { return _validationErrors.Any(p => !string.IsNullOrWhiteSpace(p.Value)); }
        }

        /// <summary>
        /// Adds or overwrites, so each property holds at most one error text.
        /// </summary>
        protected void AddError(string propName, string error)
        {
            if (!_validationErrors.ContainsKey(propName))
                _validationErrors.Add(propName, error);
            else
                _validationErrors[propName] = error;
        }

        protected void ClearErrors(string propName)
        {
            _validationErrors.Remove(propName);
        }

        public string Error
        {
            // Always empty, so there is no object-level error and only per-property errors are
            // reported.
            get { return string.Empty; }
        }

        public string this[string columnName]
        {
            get
            {
                if (_validationErrors.ContainsKey(columnName))
                    return _validationErrors[columnName];

                // Returns null for a property without an entry, which binding treats as valid.
                return null;
            }
        } 
        #endregion
    }
}
