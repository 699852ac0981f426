/*
 * Holds one plugin instance's settings for the config dialog and moves them to and from attributes
 * of the plugin's XML element. Each setter first clears its own property's errors, then adds an
 * error if the new value is bad, then sets Valid from HasErrors. This keeps OK enabled only while
 * no property has an error. Load and Clone assign through the properties rather than the fields,
 * so loaded or copied values are checked the same way as typed ones.
 */
using System;
using System.Xml;

using TitlePluginsInterfaces;
using TitlePluginsInterfaces.Helpers;

namespace TalroVio.ViewModels
{
    /// <summary>
    /// Settings of one plugin instance, bound to the config dialog and stored as attributes of the
    /// plugin's XML element. The XAML file is kept project-relative (saved) and full (for the file
    /// dialog). Valid mirrors HasErrors and enables OK.
    /// </summary>
    internal class PluginConfigViewModel : ViewModelBase, ICloneable
    {
        static readonly string s_xmlFieldXAML = "XamlFile";
        static readonly string s_xmlFieldDatabaseAddr = "DataBaseAddr";
        static readonly string s_xmlFieldFifoSize = "FifoSize";

        /// <summary>
        /// Gives the project path and the relative-to-full conversion used by both XAML path
        /// setters. The constructor rejects null, so those setters can call it without a check.
        /// </summary>
        readonly ObvaRio _plugin;

        /// <summary>
        /// Starts true because no setter has run yet, so no error is recorded even though the XAML
        /// file is still null.
        /// </summary>
        bool _bValid = true;
        string _xamlFile4Dialog;
        string _xamlFile;
        string _dataBaseAddr = Constants.s_databaseAddrDefault;
        int _fifoSize = ObvaRio.s_defaultFifoSize;

        public PluginConfigViewModel(ObvaRio plugin)
        {
            if (plugin == null)
                throw new ArgumentNullException("plugin");
            _plugin = plugin;
        }

        public bool Valid
        {
            get { return _bValid; }
            set { _bValid = value; OnPropertyChanged("Valid"); }
        }

        public string XamlFile4Dialog
        {
            get { return _xamlFile4Dialog; }
            set
            {
                _xamlFile4Dialog = value;
                // The XamlFile setter stores the relative path and then overwrites
                // _xamlFile4Dialog with GetFullPath of it. The dialog value therefore ends up as
                // the round-tripped path, not the raw one just assigned.
                XamlFile = PathHelper.MakeRelativePath(_plugin.GetProjectPath(), _xamlFile4Dialog);
                OnPropertyChanged("XamlFile4Dialog");
            }
        }

        public string XamlFile
        {
            get { return _xamlFile; }
            set
            {
                _xamlFile = value;
                // Clearing before the check lets a corrected value remove its old message;
                // otherwise the error would stay and OK would remain disabled.
                ClearErrors("XamlFile");
                if (string.IsNullOrEmpty(_xamlFile))
                    AddError("XamlFile", "Xaml file is empty");
                // The field, not the property, so the two setters do not call each other.
                _xamlFile4Dialog = _plugin.GetFullPath(_xamlFile);
                // Must run after the error list changes, or Valid would reflect the previous
                // value's errors.
                Validate();
                OnPropertyChanged("XamlFile");
                OnPropertyChanged("XamlFile4Dialog");
            }
        }

        public string DataBaseAddr
        {
            get { return _dataBaseAddr; }
            set
            {
                _dataBaseAddr = value;
                ClearErrors("DataBaseAddr");
                if (string.IsNullOrEmpty(_dataBaseAddr))
                    AddError("DataBaseAddr", "Database address is empty");
                Validate();
                OnPropertyChanged("DataBaseAddr");
            }
        }

        public int FifoSize
        {
            get { return _fifoSize; }
            set
            {
                _fifoSize = value;
                ClearErrors("FifoSize");
                // The bound is inclusive: a size equal to s_minFifoSize passes, and one less
                // fails.
                if (_fifoSize < ObvaRio.s_minFifoSize)
                    AddError("FifoSize", string.Format("FIFO size must be at least {0}", ObvaRio.s_minFifoSize));
                Validate();
                OnPropertyChanged("FifoSize");
            }
        }

        void Validate()
        {
            Valid = !HasErrors;
        }

        /// <summary>
        /// A missing FIFO size keeps the default.
        /// </summary>
        public void Load(XmlElement pluginElement)
        {
            if (pluginElement == null)
                return;

            // XmlElement.GetAttribute returns an empty string for a missing attribute. An element
            // without XamlFile or DataBaseAddr therefore loads with the "empty" errors set and
            // Valid false.
            XamlFile = pluginElement.GetAttribute(s_xmlFieldXAML);
            DataBaseAddr = pluginElement.GetAttribute(s_xmlFieldDatabaseAddr);
            int fifoSize;
            // A missing or non-numeric attribute fails TryParse. FifoSize then keeps its current
            // value, which is s_defaultFifoSize on a new instance.
            if (int.TryParse(pluginElement.GetAttribute(s_xmlFieldFifoSize), out fifoSize))
                FifoSize = fifoSize;
        }

        public void Save(XmlElement pluginElement)
        {
            if (pluginElement == null)
                return;

            pluginElement.SetAttribute(s_xmlFieldXAML, XamlFile);
            pluginElement.SetAttribute(s_xmlFieldDatabaseAddr, DataBaseAddr);
            pluginElement.SetAttribute(s_xmlFieldFifoSize, FifoSize.ToString());
        }

        public object Clone()
        {
            // The copy shares the same plugin. Because it is filled through the setters, it builds
            // its own error list and Valid instead of copying them.
            return new PluginConfigViewModel(_plugin)
            {
                XamlFile = XamlFile,
                DataBaseAddr = DataBaseAddr,
                FifoSize = FifoSize
            };
        }
    }
}
