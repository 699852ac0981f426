/*
 * Holds one configurable replacement entry for data binding: a required design name, an optional
 * user-facing name, an editable flag, a list of allowed values and the currently selected one.
 * Load fills the properties from an XML element and translates each allowed value through an
 * optional dictionary. Clone copies the entry into a fresh instance that has its own list. Each
 * property setter raises a change notification through the base class so that bound views refresh.
 */
using System.Xml.Linq;
using System.Collections.Generic;
using System;
using System.ComponentModel;

using TitlePluginsInterfaces;

namespace StaticInfoPlugin
{
    public class ReplaceViewModel : ViewModelBase, ICloneable
    {
        static readonly PropertyChangedEventArgs _pcea_designName = new PropertyChangedEventArgs("DesignName");
        static readonly PropertyChangedEventArgs _pcea_userName = new PropertyChangedEventArgs("UserName");
        static readonly PropertyChangedEventArgs _pcea_selectedEditable = new PropertyChangedEventArgs("Editable");
        static readonly PropertyChangedEventArgs _pcea_selectedDesignValue = new PropertyChangedEventArgs("SelectedDesignValue");

        static readonly string s_designName = "DesignName";
        static readonly string s_userName = "UserName";
        static readonly string s_editable = "Editable";
        static readonly string s_data = "Data";
        static readonly string s_value = "Value";

        string _designName;
        string _userName;
        bool _isEditable;
        string _selectedDesignValue;

        /// <summary>
        /// Readonly, so the list behind DesignValuesVariants is never replaced; callers may still
        /// edit its contents, and Load clears it before refilling it.
        /// </summary>
        readonly List<string> _designValuesVariants = new List<string>();

        public string DesignName
        {
            get { return _designName; }
            set
            {
                _designName = value;
                this.OnPropertyChanged(_pcea_designName);
            }
        }

        public string UserName
        {
            get { return _userName; }
            set
            {
                _userName = value;
                this.OnPropertyChanged(_pcea_userName);
            }
        }

        public bool IsEditable
        {
            get { return _isEditable; }
            set
            {
                _isEditable = value;
                OnPropertyChanged(_pcea_selectedEditable);
            }
        }

        public IList<string> DesignValuesVariants
        {
            get { return _designValuesVariants; }
        }

        public string SelectedDesignValue
        {
            get { return _selectedDesignValue; }
            set
            {
                _selectedDesignValue = value;
                OnPropertyChanged(_pcea_selectedDesignValue);
            }
        }

        public void Load(XElement element, Dictionary<string, string> translations)
        {
            if (element == null)
                throw new ArgumentNullException("Replace xml element must not be null");

            // Cleared first so that loading again replaces earlier variants instead of appending
            // to them; SelectedDesignValue is left as it was.
            _designValuesVariants.Clear();

            DesignName = element.Attribute(s_designName)?.Value;
            if (string.IsNullOrEmpty(DesignName))
                throw new ConfigFormatException("Error in replace configuration file's format. Attribute '{0}' is empty", s_designName);

            UserName = element.Attribute(s_userName)?.Value;
            // Seeded with the current value, so a missing or unparsable Editable attribute leaves
            // IsEditable unchanged; only true or false, in any letter case, is accepted.
            bool isEditableValue = IsEditable;
            if (bool.TryParse(element.Attribute(s_editable)?.Value, out isEditableValue))
                IsEditable = isEditableValue;

            // Data children without a Value attribute are skipped, and duplicate values are kept
            // in document order.
            foreach (var variant in element.Elements(s_data)) {
                var str = variant.Attribute(s_value)?.Value;
                if (null != str) {
                    var value = str;
                    if (null != translations) {
                        // TryGetValue sets value to null on a miss, so the raw text is restored;
                        // with translations {A: Alpha}, Value A yields Alpha and Value B stays B.
                        if (!translations.TryGetValue(str, out value))
                            value = str;
                    }

                    _designValuesVariants.Add(value);
                }
            }
        }

        public object Clone()
        {
            var replaceVm = new ReplaceViewModel();
            replaceVm.DesignName = DesignName;
            replaceVm.UserName = UserName;
            replaceVm.IsEditable = IsEditable;
            // Copies the strings into the clone's own list, so later edits to either list do not
            // affect the other.
            _designValuesVariants.ForEach(v => replaceVm.DesignValuesVariants.Add(v));
            replaceVm.SelectedDesignValue = SelectedDesignValue;

            return replaceVm;
        }
    }
}
