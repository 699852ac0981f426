/*
 * Holds the plugin's settings for the configuration dialog, reads them from and writes them to
 * attributes of an XML element, and copies them through Clone. Each file setting exists in two
 * forms: a path relative to the project, which Load, Save and Clone use, and a full path for file
 * dialogs. Setting either form recomputes the other through the IPathManager. The string settings
 * that must not be empty record errors through ViewModelBase and then refresh Valid, which holds
 * the inverse of HasErrors. Numeric and flag settings only store the value and raise a change
 * notification.
 */
using System;
using System.Collections.Generic;
using System.Xml;

using TitlePluginsInterfaces;
using TitlePluginsInterfaces.Helpers;

namespace PlayerShotsPlugin.ViewModels
{
    class PluginConfigViewModel : ViewModelBase, ICloneable
    {
        /// <summary>
        /// Kept equal to !HasErrors by Validate. Only the validated string setters call Validate,
        /// so numeric changes never alter it.
        /// </summary>
        private bool _bValid;

        private string _xamlFile4Dialog;
        private string _xamlFile;

        /// <summary>
        /// Starts from the default address, so a new model has a non-empty value before any Load.
        /// </summary>
        private string _databaseAddr    = Constants.s_databaseAddrDefault;

        private bool _bShowPreview;

        private string _statFile4Dialog;
        private string _statFile;

        /// <summary>
        /// Index 0 selects shots for one player and index 1 shots for one team; PlayerOrTeamIndex
        /// picks between them without a range check.
        /// </summary>
        private List<string>    _playerOrTeamList
                                = new List<string>() { "Shots for selected player", "Shot for selected team"};
        private int _playerOrTeamIndex;

        private string _madeFile4Dialog;
        private string _madeFile;

        private string _missFile4Dialog;
        private string _missFile;

        /// <summary>
        /// Stored as given; Load, Save and Clone carry these values without validation.
        /// </summary>
        private double _ballDx;
        private double _ballDy;

        /// <summary>
        /// The eight values from _ulx to _dry and the court size are plain stored numbers with no
        /// validation or range check.
        /// </summary>
        private double _ulx;
        private double _uly;
        private double _urx;
        private double _ury;
        private double _dlx;
        private double _dly;
        private double _drx;
        private double _dry;
        private int _courtWidth;
        private int _courtHeight;

        /// <summary>
        /// Every path setter needs it, which is why the constructor rejects null.
        /// </summary>
        private IPathManager _pathMgr;

        public bool Valid
        {
            get { return _bValid; }
            set
            {
                _bValid = value;

                OnPropertyChanged("Valid");
            }
        }

        /// <summary>
        /// Takes a full path, usually from a file dialog, and stores its project-relative form in
        /// XamlFile. XamlFile then overwrites this field with the full path rebuilt from the
        /// relative one, so the value read back can differ in form from the value set.
        /// </summary>
        public string XamlFile4Dialog
        {
            get { return _xamlFile4Dialog; }
            set
            {
                _xamlFile4Dialog    = value;
                XamlFile = PathHelper.MakeRelativePath(_pathMgr.GetProjectPath(), _xamlFile4Dialog);

                OnPropertyChanged("XamlFile4Dialog");
            }
        }

        /// <summary>
        /// Order matters: errors for this key are cleared and re-added before Validate runs, so
        /// Valid reflects the new value. An empty value is still stored and still turned into a
        /// full path. The full-path field is written directly rather than through its property, so
        /// XamlFile4Dialog's setter is not re-entered and raises no notification.
        /// </summary>
        public string XamlFile
        {
            get { return _xamlFile; }
            set
            {
                _xamlFile = value;

                ClearErrors("XamlFile");

                if (string.IsNullOrEmpty(_xamlFile))
                {
                    AddError("XamlFile", "Xaml file is empty");
                }

                _xamlFile4Dialog = _pathMgr.GetFullPath(_xamlFile);

                Validate();

                OnPropertyChanged("XamlFile");
            }
        }

        public string DatabaseAddr
        {
            get { return _databaseAddr; }
            set
            {
                _databaseAddr = value;

                ClearErrors("DatabaseAddr");

                if (string.IsNullOrEmpty(_databaseAddr))
                {
                    AddError("DatabaseAddr", "Database address is empty");
                }

                Validate();

                OnPropertyChanged("DatabaseAddr");
            }
        }

        public bool ShowPreview
        {
            get { return _bShowPreview; }
            set
            {
                _bShowPreview = value;

                OnPropertyChanged("ShowPreview");
            }
        }

        /// <summary>
        /// Same two-way pattern as XamlFile4Dialog and XamlFile, applied to the statistics file.
        /// </summary>
        public string StatFile4Dialog
        {
            get { return _statFile4Dialog; }
            set
            {
                _statFile4Dialog    = value;
                StatFile = PathHelper.MakeRelativePath(_pathMgr.GetProjectPath(), _statFile4Dialog);

                OnPropertyChanged("StatFile4Dialog");
            }
        }

        /// <summary>
        /// Same clear, check, rebuild and validate order as XamlFile.
        /// </summary>
        public string StatFile
        {
            get { return _statFile; }
            set
            {
                _statFile = value;

                ClearErrors("StatFile");

                if (string.IsNullOrEmpty(_statFile))
                {
                    AddError("StatFile", "Statistic's file is empty");
                }

                _statFile4Dialog = _pathMgr.GetFullPath(_statFile);

                Validate();

                OnPropertyChanged("StatFile");
            }
        }

        public IReadOnlyCollection<string> PlayerOrTeamList
        {
            get { return _playerOrTeamList; }
        }

        /// <summary>
        /// Not range-checked; a saved value outside 0 and 1 is loaded as it is.
        /// </summary>
        public int PlayerOrTeamIndex
        {
            get { return _playerOrTeamIndex; }
            set
            {
                _playerOrTeamIndex = value;

                OnPropertyChanged("PlayerOrTeamIndex");
            }
        }

        /// <summary>
        /// The made and miss image paths below repeat the XamlFile pattern, each with its own error
        /// key.
        /// </summary>
        public string MadeFile4Dialog
        {
            get { return _madeFile4Dialog; }
            set
            {
                _madeFile4Dialog    = value;
                MadeFile = PathHelper.MakeRelativePath(_pathMgr.GetProjectPath(), _madeFile4Dialog);

                OnPropertyChanged("MadeFile4Dialog");
            }
        }

        public string MadeFile
        {
            get { return _madeFile; }
            set
            {
                _madeFile = value;

                ClearErrors("MadeFile");

                if (string.IsNullOrEmpty(_madeFile))
                {
                    AddError("MadeFile", "Made file is empty");
                }

                _madeFile4Dialog = _pathMgr.GetFullPath(_madeFile);

                Validate();

                OnPropertyChanged("MadeFile");
            }
        }

        public string MissFile4Dialog
        {
            get { return _missFile4Dialog; }
            set
            {
                _missFile4Dialog    = value;
                MissFile = PathHelper.MakeRelativePath(_pathMgr.GetProjectPath(), _missFile4Dialog);

                OnPropertyChanged("MissFile4Dialog");
            }
        }

        public string MissFile
        {
            get { return _missFile; }
            set
            {
                _missFile = value;

                ClearErrors("MissFile");

                if (string.IsNullOrEmpty(_missFile))
                {
                    AddError("MissFile", "Miss file is empty");
                }

                _missFile4Dialog = _pathMgr.GetFullPath(_missFile);

                Validate();

                OnPropertyChanged("MissFile");
            }
        }

        public double BallDx
        {
            get { return _ballDx; }
            set
            {
                _ballDx     = value;

                OnPropertyChanged("BallDx");
            }
        }

        public double BallDy
        {
            get { return _ballDy; }
            set
            {
                _ballDy     = value;

                OnPropertyChanged("BallDy");
            }
        }

        public double ULX
        {
            get { return _ulx; }
            set
            {
                _ulx = value;

                OnPropertyChanged("ULX");
            }
        }

        public double ULY
        {
            get { return _uly; }
            set
            {
                _uly = value;

                OnPropertyChanged("ULY");
            }
        }

        public double URX
        {
            get { return _urx; }
            set
            {
                _urx = value;

                OnPropertyChanged("URX");
            }
        }

        public double URY
        {
            get { return _ury; }
            set
            {
                _ury = value;

                OnPropertyChanged("URY");
            }
        }

        public double DLX
        {
            get { return _dlx; }
            set
            {
                _dlx = value;

                OnPropertyChanged("DLX");
            }
        }

        public double DLY
        {
            get { return _dly; }
            set
            {
                _dly = value;

                OnPropertyChanged("DLY");
            }
        }

        public double DRX
        {
            get { return _drx; }
            set
            {
                _drx = value;

                OnPropertyChanged("DRX");
            }
        }

        public double DRY
        {
            get { return _dry; }
            set
            {
                _dry = value;

                OnPropertyChanged("DRY");
            }
        }

        public int CourtWidth
        {
            get { return _courtWidth; }
            set
            {
                _courtWidth     = value;

                OnPropertyChanged("CourtWidth");
            }
        }

        public int CourtHeight
        {
            get { return _courtHeight; }
            set
            {
                _courtHeight    = value;

                OnPropertyChanged("CourtHeight");
            }
        }

        public PluginConfigViewModel(IPathManager pathMgr)
        {
            if (pathMgr == null)
                throw new ArgumentNullException("pathMgr");

            _pathMgr    = pathMgr;
        }

        /// <summary>
        /// Must run after a setter has updated its errors. Setting Valid raises its own change
        /// notification.
        /// </summary>
        private void Validate()
        {
            Valid = !HasErrors;
        }

        /// <summary>
        /// A null element leaves every setting unchanged. XmlElement.GetAttribute returns an empty
        /// string for a missing attribute, so a missing path records an empty-file error. A failed
        /// TryParse leaves false or 0, so a missing ShowPreview reads as false and a missing BallDx
        /// as 0.
        /// </summary>
        public void Load(XmlElement pluginElement)
        {
            if (pluginElement == null)
                return;

            // Assigned through the properties, so validation, full-path rebuilding and
            // notifications run for each loaded value.
            XamlFile       = pluginElement.GetAttribute("XamlFile");
            DatabaseAddr   = pluginElement.GetAttribute("DatabaseAddr");

            // own
            bool bShowPreview;
            bool.TryParse(pluginElement.GetAttribute("ShowPreview"), out bShowPreview);
            ShowPreview = bShowPreview;

            StatFile    = pluginElement.GetAttribute("StatFile");

            int index;
            int.TryParse(pluginElement.GetAttribute("PlayerOrTeamIndex"), out index);
            PlayerOrTeamIndex = index;

            MadeFile    = pluginElement.GetAttribute("MadeFile");
            MissFile    = pluginElement.GetAttribute("MissFile");

            // value and index can be reused safely, because TryParse sets its out argument to 0 on
            // failure instead of keeping the previous number.
            double value;
            double.TryParse(pluginElement.GetAttribute("BallDx"), out value);
            BallDx = value;

            double.TryParse(pluginElement.GetAttribute("BallDy"), out value);
            BallDy = value;

            double.TryParse(pluginElement.GetAttribute("ULX"), out value);
            ULX = value;

            double.TryParse(pluginElement.GetAttribute("ULY"), out value);
            ULY = value;

            double.TryParse(pluginElement.GetAttribute("URX"), out value);
            URX = value;

            double.TryParse(pluginElement.GetAttribute("URY"), out value);
            URY = value;

            double.TryParse(pluginElement.GetAttribute("DLX"), out value);
            DLX = value;

            double.TryParse(pluginElement.GetAttribute("DLY"), out value);
            DLY = value;

            double.TryParse(pluginElement.GetAttribute("DRX"), out value);
            DRX = value;

            double.TryParse(pluginElement.GetAttribute("DRY"), out value);
            DRY = value;

            int.TryParse(pluginElement.GetAttribute("CourtWidth"), out index);
            CourtWidth = index;

            int.TryParse(pluginElement.GetAttribute("CourtHeight"), out index);
            CourtHeight = index;
        }

        /// <summary>
        /// Writes the relative paths, not the dialog paths. Numbers are formatted with ToString in
        /// the current culture and Load parses in the current culture too, so a value such as 1.5
        /// reads back as written while the culture stays the same. bool.ToString writes True or
        /// False, which bool.TryParse reads back.
        /// </summary>
        public void Save(XmlElement pluginElement)
        {
            if (pluginElement == null)
                return;

            pluginElement.SetAttribute("XamlFile", XamlFile);
            pluginElement.SetAttribute("DatabaseAddr", DatabaseAddr);

            // own
            pluginElement.SetAttribute("ShowPreview", ShowPreview.ToString());
            pluginElement.SetAttribute("StatFile", StatFile);
            pluginElement.SetAttribute("PlayerOrTeamIndex", PlayerOrTeamIndex.ToString());
            pluginElement.SetAttribute("MadeFile", MadeFile);
            pluginElement.SetAttribute("MissFile", MissFile);

            pluginElement.SetAttribute("BallDx", BallDx.ToString());
            pluginElement.SetAttribute("BallDy", BallDy.ToString());
            pluginElement.SetAttribute("ULX", ULX.ToString());
            pluginElement.SetAttribute("ULY", ULY.ToString());
            pluginElement.SetAttribute("URX", URX.ToString());
            pluginElement.SetAttribute("URY", URY.ToString());
            pluginElement.SetAttribute("DLX", DLX.ToString());
            pluginElement.SetAttribute("DLY", DLY.ToString());
            pluginElement.SetAttribute("DRX", DRX.ToString());
            pluginElement.SetAttribute("DRY", DRY.ToString());

            pluginElement.SetAttribute("CourtWidth", CourtWidth.ToString());
            pluginElement.SetAttribute("CourtHeight", CourtHeight.ToString());
        }

        /// <summary>
        /// The initializer goes through the setters, so the copy rebuilds its full paths from the
        /// shared path manager and recomputes its own errors and Valid rather than copying them.
        /// </summary>
        public object Clone()
        {
            return new PluginConfigViewModel(_pathMgr)
            {
                XamlFile        = XamlFile,
                DatabaseAddr    = DatabaseAddr,
                ShowPreview     = ShowPreview,
                StatFile        = StatFile,
                PlayerOrTeamIndex = PlayerOrTeamIndex,
                MadeFile        = MadeFile,
                MissFile        = MissFile,
                BallDx          = BallDx,
                BallDy          = BallDy,
                ULX             = ULX,
                ULY             = ULY,
                URX             = URX,
                URY             = URY,
                DLX             = DLX,
                DLY             = DLY,
                DRX             = DRX,
                DRY             = DRY,
                CourtWidth      = CourtWidth,
                CourtHeight     = CourtHeight
            };
        }
    }
}
