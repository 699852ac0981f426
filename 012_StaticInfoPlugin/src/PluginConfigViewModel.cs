/*
 * Holds the editable settings of the StaticInfoPlugin configuration dialog, copies them to and
 * from a PluginConfigModel, and keeps per-property error lists and a Valid flag in step with them.
 * Each file setting has a pair of properties. One holds the path relative to the plugin's project
 * path, which is what the model stores. Its …4Dialog twin holds the full path for file pickers,
 * and setting either one rewrites the other. Each validating setter rebuilds the errors for its
 * property names with ClearErrors and AddError from ViewModelBase, then calls Validate, so Valid
 * follows HasErrors after that change. A Use… switch and its file are checked by the same method,
 * so changing either one re-runs that check.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.ComponentModel;
using TitlePluginsInterfaces;

namespace StaticInfoPlugin
{
    public class PluginConfigViewModel : ViewModelBase
    {
        /// <summary>
        /// Like the other _pcea_ fields, this single instance is reused for every change
        /// notification of its property, and its PropertyName also serves as the key under which
        /// ClearErrors and AddError keep errors.
        /// </summary>
        public static readonly PropertyChangedEventArgs _pcea_valid = new PropertyChangedEventArgs(nameof(Valid));
        private          bool                           _bValid;
        /// <summary>
        /// Within this class it is written only by Validate; the setter raises PropertyChanged even
        /// when the value does not change.
        /// </summary>
        public           bool                           Valid
        {
            get
            {
                return         _bValid;
            }
            set
            {
                _bValid = value;
                OnPropertyChanged(_pcea_valid);
            }
        }

        public static readonly PropertyChangedEventArgs _pcea_xamlFile4Dialog = new PropertyChangedEventArgs(nameof(XamlFile4Dialog));
        private          string _xamlFile4Dialog;
        /// <summary>
        /// Full path used by the file picker. Setting it stores the value, then sets XamlFile to
        /// that path made relative to the plugin's ProjectPath. The XamlFile setter rebuilds
        /// _xamlFile4Dialog with GetFullPath, so the stored full path is the round trip of what was
        /// assigned. XamlFile4Dialog is announced twice: once inside the XamlFile setter and once
        /// here.
        /// </summary>
        public           string XamlFile4Dialog
        {
            get
            {
                return _xamlFile4Dialog;
            }
            set
            {
                _xamlFile4Dialog = value;
                XamlFile         = TitlePluginBase.MakeRelativePath(_plugin.ProjectPath,
                                                                    _xamlFile4Dialog);
                OnPropertyChanged(_pcea_xamlFile4Dialog);
            }
        }

        public static readonly PropertyChangedEventArgs _pcea_xamlFile = new PropertyChangedEventArgs(nameof(XamlFile));
        private          string _xamlFile;
        /// <summary>
        /// Relative path kept in the model. Unlike the other files it is required whatever the
        /// switches say. A null or empty value puts the same message on both XamlFile and
        /// XamlFile4Dialog, so a control bound to the picker path shows it too.
        /// </summary>
        public           string XamlFile
        {
            get
            {
                return _xamlFile;
            }
            set
            {
                _xamlFile = value;
                // Both keys are cleared first, so an error reported for an earlier empty value
                // does not remain after a non-empty one arrives.
                ClearErrors(_pcea_xamlFile.PropertyName);
                ClearErrors(_pcea_xamlFile4Dialog.PropertyName);
                if (string.IsNullOrEmpty(_xamlFile))
                {
                    string e = "Xaml file is empty";
                    AddError(_pcea_xamlFile.PropertyName, e);
                    AddError(_pcea_xamlFile4Dialog.PropertyName, e);
                }

                // The field is written instead of the XamlFile4Dialog property because that setter
                // assigns XamlFile again, so going through it would recurse without end.
                _xamlFile4Dialog = _plugin.GetFullPath(_xamlFile);
                Validate();
                // Notifications come last, after the errors and Valid are updated, so handlers
                // already see the final state.
                OnPropertyChanged(_pcea_xamlFile);
                OnPropertyChanged(_pcea_xamlFile4Dialog);
            }
        }

        public static readonly PropertyChangedEventArgs _pcea_databaseAddr = new PropertyChangedEventArgs(nameof(DatabaseAddr));
        private          string _databaseAddr;
        public           string DatabaseAddr
        {
            get
            {
                return _databaseAddr;
            }
            set
            {
                _databaseAddr = value;
                ClearErrors(_pcea_databaseAddr.PropertyName);
                if (string.IsNullOrEmpty(_databaseAddr))
                {
                    AddError(_pcea_databaseAddr.PropertyName, "Database address is empty");
                }

                Validate();
                OnPropertyChanged(_pcea_databaseAddr);
            }
        }

        public static readonly PropertyChangedEventArgs _pcea_showPreview = new PropertyChangedEventArgs(nameof(ShowPreview));
        private          bool _bShowPreview;
        /// <summary>
        /// Like UsePlayerSelection, this switch has no check and does not call Validate.
        /// </summary>
        public           bool ShowPreview
        {
            get
            {
                return _bShowPreview;
            }
            set
            {
                _bShowPreview = value;
                OnPropertyChanged(_pcea_showPreview);
            }
        }

        public static readonly PropertyChangedEventArgs _pcea_usePlayerSelection = new PropertyChangedEventArgs(nameof(UsePlayerSelection));
        private          bool _bUsePlayerSelection;
        public           bool UsePlayerSelection
        {
            get
            {
                return _bUsePlayerSelection;
            }
            set
            {
                _bUsePlayerSelection = value;
                OnPropertyChanged(_pcea_usePlayerSelection);
            }
        }

        public static readonly PropertyChangedEventArgs _pcea_useGroups = new PropertyChangedEventArgs(nameof(UseGroups));
        private          bool _bUseGroups;
        /// <summary>
        /// Both the groups file and the title are required only while this is true, so switching it
        /// re-runs both checks. For example, setting UseGroups = true with Title empty adds "Title
        /// is empty" and Valid becomes false; setting it back to false removes that error.
        /// </summary>
        public           bool UseGroups
        {
            get
            {
                return _bUseGroups;
            }
            set
            {
                _bUseGroups = value;
                ValidateGroupsFile();
                ValidateTitle();
                Validate();
                OnPropertyChanged(_pcea_useGroups);
            }
        }

        public static readonly PropertyChangedEventArgs _pcea_groupsFile4Dialog = new PropertyChangedEventArgs(nameof(GroupsFile4Dialog));
        private          string _groupsFile4Dialog;
        /// <summary>
        /// Same round trip as XamlFile4Dialog: GroupsFile is derived from the assigned full path,
        /// and its setter then rebuilds the full path from it.
        /// </summary>
        public           string GroupsFile4Dialog
        {
            get
            {
                return _groupsFile4Dialog;
            }
            set
            {
                _groupsFile4Dialog = value;
                GroupsFile = TitlePluginBase.MakeRelativePath(_plugin.ProjectPath,
                                                              _groupsFile4Dialog);
                OnPropertyChanged(_pcea_groupsFile4Dialog);
            }
        }

        public static readonly PropertyChangedEventArgs _pcea_groupsFile = new PropertyChangedEventArgs(nameof(GroupsFile));
        private          string _groupsFile;
        public           string GroupsFile
        {
            get
            {
                return _groupsFile;
            }
            set
            {
                // Whether an empty value counts as an error depends on UseGroups, so
                // ValidateGroupsFile decides this rather than the setter itself.
                _groupsFile        = value;
                _groupsFile4Dialog = _plugin.GetFullPath(_groupsFile);
                ValidateGroupsFile();
                Validate();
                OnPropertyChanged(_pcea_groupsFile4Dialog);
                OnPropertyChanged(_pcea_groupsFile);
            }
        }

        public static readonly PropertyChangedEventArgs _pcea_title = new PropertyChangedEventArgs(nameof(Title));
        private          string _title;
        /// <summary>
        /// An empty title is reported only while UseGroups is true; otherwise any value, including
        /// null, is accepted.
        /// </summary>
        public           string Title
        {
            get
            {
                return _title;
            }
            set
            {
                _title = value;
                ValidateTitle();
                Validate();
                OnPropertyChanged(_pcea_title);
            }
        }

        public static readonly PropertyChangedEventArgs _pcea_maxPlayersCount = new PropertyChangedEventArgs(nameof(MaxPlayersCount));
        /// <summary>
        /// Any uint is accepted, including 0; nothing here limits or validates it.
        /// </summary>
        private          uint                           _maxPlayersCount;
        public           uint                           MaxPlayersCount
        {
            get
            {
                return _maxPlayersCount;
            }
            set
            {
                _maxPlayersCount = value;
                OnPropertyChanged(_pcea_maxPlayersCount);
            }
        }

        public static readonly PropertyChangedEventArgs _pcea_useReplaces = new PropertyChangedEventArgs(nameof(UseReplaces));
        private          bool _bUseReplaces;
        /// <summary>
        /// Turning this off removes a "Replaces file is empty" error even if ReplacesFile stays
        /// empty. Turning it on while the file is empty adds that error to ReplacesFile and
        /// ReplacesFile4Dialog.
        /// </summary>
        public           bool UseReplaces
        {
            get
            {
                return _bUseReplaces;
            }
            set
            {
                _bUseReplaces = value;
                ValidateReplacesFile();
                Validate();
                OnPropertyChanged(_pcea_useReplaces);
            }
        }

        public static readonly PropertyChangedEventArgs _pcea_replacesFile4Dialog = new PropertyChangedEventArgs(nameof(ReplacesFile4Dialog));
        private          string _replacesFile4Dialog;
        public           string ReplacesFile4Dialog
        {
            get
            {
                return _replacesFile4Dialog;
            }
            set
            {
                _replacesFile4Dialog = value;
                ReplacesFile = TitlePluginBase.MakeRelativePath(_plugin.ProjectPath,
                                                                _replacesFile4Dialog);
                OnPropertyChanged(_pcea_replacesFile4Dialog);
            }
        }

        public static readonly PropertyChangedEventArgs _pcea_replacesFile = new PropertyChangedEventArgs(nameof(ReplacesFile));
        private          string _replacesFile;
        public           string ReplacesFile
        {
            get
            {
                return _replacesFile;
            }
            set
            {
                _replacesFile        = value;
                _replacesFile4Dialog = _plugin.GetFullPath(_replacesFile);
                ValidateReplacesFile();
                Validate();
                OnPropertyChanged(_pcea_replacesFile4Dialog);
                OnPropertyChanged(_pcea_replacesFile);
            }
        }

        public static readonly PropertyChangedEventArgs _pcea_useAppearanceTypeSelection = new PropertyChangedEventArgs(nameof(UseAppearanceTypeSelection));
        private          bool _useAppearanceTypeSelection;
        public           bool UseAppearanceTypeSelection
        {
            get
            {
                return _useAppearanceTypeSelection;
            }
            set
            {
                _useAppearanceTypeSelection = value;
                ValidateAppearanceTypeSelection();
                Validate();
                OnPropertyChanged(_pcea_useAppearanceTypeSelection);
            }
        }

        public static readonly PropertyChangedEventArgs _pcea_appearanceTypeSelectionFile4Dialog = new PropertyChangedEventArgs(nameof(AppearanceTypeSelectionFile4Dialog));
        private          string _appearanceTypeSelectionFile4Dialog;
        public           string AppearanceTypeSelectionFile4Dialog
        {
            get
            {
                return _appearanceTypeSelectionFile4Dialog;
            }
            set
            {
                _appearanceTypeSelectionFile4Dialog = value;
                AppearanceTypeSelectionFile =
                    TitlePluginBase.MakeRelativePath(_plugin.ProjectPath,
                                                     _appearanceTypeSelectionFile4Dialog);
                OnPropertyChanged(_pcea_appearanceTypeSelectionFile4Dialog);
            }
        }

        public static readonly PropertyChangedEventArgs _pcea_appearanceTypeSelectionFile = new PropertyChangedEventArgs(nameof(AppearanceTypeSelectionFile));
        private          string _appearanceTypeSelectionFile;
        /// <summary>
        /// Besides the empty check, assigning this compiles the file through
        /// CheckAppearanceTypeSelectionFile, using the full path computed just before.
        /// </summary>
        public           string AppearanceTypeSelectionFile
        {
            get
            {
                return _appearanceTypeSelectionFile;
            }
            set
            {
                _appearanceTypeSelectionFile        = value;
                _appearanceTypeSelectionFile4Dialog = _plugin.GetFullPath(_appearanceTypeSelectionFile);
                ValidateAppearanceTypeSelection();
                Validate();
                // This runs after Validate. Its compile output is kept only in
                // AppearanceTypeSelectionFileCompilationErrors and is never passed to AddError.
                CheckAppearanceTypeSelectionFile();
                OnPropertyChanged(_pcea_appearanceTypeSelectionFile4Dialog);
                OnPropertyChanged(_pcea_appearanceTypeSelectionFile);
            }
        }

        public static readonly PropertyChangedEventArgs _pcea_appearanceTypeSelectionFileCompilationErrors = new PropertyChangedEventArgs(nameof(AppearanceTypeSelectionFileCompilationErrors));
        private          string _appearanceTypeSelectionFileCompilationErrors;
        /// <summary>
        /// Holds the text returned by RoslynHelper.TryLoadFile. Setting it also derives
        /// AppearanceTypeSelectionFileHasErrors: null, empty or whitespace-only text gives false,
        /// and anything else gives true.
        /// </summary>
        public           string AppearanceTypeSelectionFileCompilationErrors
        {
            get
            {
                return _appearanceTypeSelectionFileCompilationErrors;
            }
            set
            {
                _appearanceTypeSelectionFileCompilationErrors = value;
                AppearanceTypeSelectionFileHasErrors          = !string.IsNullOrWhiteSpace(_appearanceTypeSelectionFileCompilationErrors);
                OnPropertyChanged(_pcea_appearanceTypeSelectionFileCompilationErrors);
            }
        }

        public static readonly PropertyChangedEventArgs _pcea_appearanceTypeSelectionFileHasErrors = new PropertyChangedEventArgs(nameof(AppearanceTypeSelectionFileHasErrors));
        private          bool _appearanceTypeSelectionFileHasErrors;
        public           bool AppearanceTypeSelectionFileHasErrors
        {
            get
            {
                return _appearanceTypeSelectionFileHasErrors;
            }
            set
            {
                _appearanceTypeSelectionFileHasErrors = value;
                OnPropertyChanged(_pcea_appearanceTypeSelectionFileHasErrors);
            }
        }

        public static readonly PropertyChangedEventArgs _pcea_useCSV = new PropertyChangedEventArgs(nameof(UseCSV));
        private          bool _bUseCSV;
        public           bool UseCSV
        {
            get
            {
                return _bUseCSV;
            }
            set
            {
                _bUseCSV = value;
                ValidateCSVFile();
                Validate();
                OnPropertyChanged(_pcea_useCSV);
            }
        }

        public static readonly PropertyChangedEventArgs _pcea_csvFile4Dialog = new PropertyChangedEventArgs(nameof(CSVFile4Dialog));
        private          string _csvFile4Dialog;
        public           string CSVFile4Dialog
        {
            get
            {
                return _csvFile4Dialog;
            }
            set
            {
                _csvFile4Dialog = value;
                CSVFile         = TitlePluginBase.MakeRelativePath(_plugin.ProjectPath, _csvFile4Dialog);
                OnPropertyChanged(_pcea_csvFile4Dialog);
            }
        }

        public static readonly PropertyChangedEventArgs _pcea_csvFile = new PropertyChangedEventArgs(nameof(CSVFile));
        private          string _csvFile;
        public           string CSVFile
        {
            get
            {
                return _csvFile;
            }
            set
            {
                _csvFile        = value;
                _csvFile4Dialog = _plugin.GetFullPath(_csvFile);
                ValidateCSVFile();
                Validate();
                OnPropertyChanged(_pcea_csvFile4Dialog);
                OnPropertyChanged(_pcea_csvFile);
            }
        }

        /// <summary>
        /// Not validated and not limited to the entries in Delimiters. Notification uses the
        /// property-name overload rather than a cached args object; Quote does the same.
        /// </summary>
        private string _delimiter;
        public string Delimiter
        {
            get
            {
                return _delimiter;
            }
            set
            {
                _delimiter = value;
                OnPropertyChanged(nameof(Delimiter));
            }
        }

        private string _quote;
        public string Quote
        {
            get
            {
                return _quote;
            }
            set
            {
                _quote = value;
                OnPropertyChanged(nameof(Quote));
            }
        }

        /// <summary>
        /// Choices offered for Delimiter: comma and semicolon. They are exposed as
        /// IReadOnlyCollection, so code using that type cannot add entries.
        /// </summary>
        private readonly List<string> _delimiters = new List<string> { ",", ";" };
        public IReadOnlyCollection<string> Delimiters
        {
            get
            {
                return _delimiters;
            }
        }

        /// <summary>
        /// Choices offered for Quote: a double and a single quotation mark.
        /// </summary>
        private readonly List<string> _quotes = new List<string> { "\"", "'" };
        public IReadOnlyCollection<string> Quotes
        {
            get
            {
                return _quotes;
            }
        }

        public static readonly PropertyChangedEventArgs _pcea_useSQL = new PropertyChangedEventArgs(nameof(UseSQL));
        private          bool _bUseSQL;
        public           bool UseSQL
        {
            get
            {
                return _bUseSQL;
            }
            set
            {
                _bUseSQL = value;
                ValidateSQLConfigFile();
                Validate();
                OnPropertyChanged(_pcea_useSQL);
            }
        }

        public static readonly PropertyChangedEventArgs _pcea_sqlConfigFile4Dialog = new PropertyChangedEventArgs(nameof(SQLConfigFile4Dialog));
        private          string _sqlConfigFile4Dialog;
        public           string SQLConfigFile4Dialog
        {
            get
            {
                return _sqlConfigFile4Dialog;
            }
            set
            {
                _sqlConfigFile4Dialog = value;
                SQLConfigFile         = TitlePluginBase.MakeRelativePath(_plugin.ProjectPath,
                                                                         _sqlConfigFile4Dialog);
                OnPropertyChanged(_pcea_sqlConfigFile4Dialog);
            }
        }

        public static readonly PropertyChangedEventArgs _pcea_sqlConfigFile = new PropertyChangedEventArgs(nameof(SQLConfigFile));
        private          string _sqlConfigFile;
        /// <summary>
        /// Follows the same relative/full path pairing and the same UseSQL-dependent empty check as
        /// the other optional files.
        /// </summary>
        public           string SQLConfigFile
        {
            get
            {
                return _sqlConfigFile;
            }
            set
            {
                _sqlConfigFile        = value;
                _sqlConfigFile4Dialog = _plugin.GetFullPath(_sqlConfigFile);
                ValidateSQLConfigFile();
                Validate();
                OnPropertyChanged(_pcea_sqlConfigFile4Dialog);
                OnPropertyChanged(_pcea_sqlConfigFile);
            }
        }

        /// <summary>
        /// Supplies ProjectPath and GetFullPath to every path setter. The constructor guarantees it
        /// is set, and being readonly it cannot change afterwards.
        /// </summary>
        private readonly StaticInfoPlugin _plugin;
        public           StaticInfoPlugin Plugin
        {
            get
            {
                return _plugin;
            }
        }

        /// <summary>
        /// Rejects a null plugin up front, since every path setter dereferences _plugin.
        /// </summary>
        public PluginConfigViewModel(StaticInfoPlugin plugin)
        {
            if(plugin == null)
            {
                throw new ArgumentNullException("plugin must not be null");
            }
            _plugin = plugin;
        }

        /// <summary>
        /// Compiles the appearance type selection file through RoslynHelper, using the full path,
        /// and stores the returned text as the compilation errors.
        /// </summary>
        public void CheckAppearanceTypeSelectionFile()
        {
            // With no full path the method returns early, and the previous compile output and
            // AppearanceTypeSelectionFileHasErrors stay as they were.
            if(string.IsNullOrWhiteSpace(AppearanceTypeSelectionFile4Dialog))
            {
                return;
            }

            AppearanceTypeSelectionFileCompilationErrors = RoslynHelper.TryLoadFile(AppearanceTypeSelectionFile4Dialog);
        }

        /// <summary>
        /// Loads every setting through the public setters, so errors, Valid and the full-path twins
        /// are all rebuilt. The order keeps the checks correct at the end. GroupsFile and Title are
        /// set before UseGroups, whose setter re-checks both, and each other switch is set before
        /// its file, whose setter re-checks it. For example, with UseCSV = true and CSVFile =
        /// "a.csv" in the model, the UseCSV step reports "CSV file is empty" if the current CSVFile
        /// is empty, and the CSVFile step then clears that error.
        /// </summary>
        public void SetFromModel(PluginConfigModel model)
        {
            XamlFile                   = model.XamlFile;
            DatabaseAddr               = model.DatabaseAddr;
            ShowPreview                = model.ShowPreview;
            MaxPlayersCount            = model.MaxPlayersCount;
            GroupsFile                 = model.GroupsFile;
            Title                      = model.Title;
            UsePlayerSelection         = model.UsePlayerSelection;
            UseGroups                  = model.UseGroups;
            UseReplaces                = model.UseReplaces;
            ReplacesFile               = model.ReplacesFile;
            UseCSV                     = model.UseCSV;
            CSVFile                    = model.CSVFile;
            Delimiter                  = model.Delimiter;
            Quote                      = model.Quote;
            UseAppearanceTypeSelection = model.UseAppearanceTypeSelection;

            // Set after UseAppearanceTypeSelection so its check sees the new switch value; this
            // step also compiles the file.
            AppearanceTypeSelectionFile = model.AppearanceTypeSelectionFile;
            UseSQL                      = model.UseSQL;
            SQLConfigFile               = model.SQLConfigFile;
        }

        /// <summary>
        /// Writes back only the relative paths, never the …4Dialog full paths; Valid and the
        /// compile output are not stored in the model.
        /// </summary>
        public void SetToModel(PluginConfigModel model)
        {
            model.XamlFile               = XamlFile;
            model.DatabaseAddr           = DatabaseAddr;
            model.ShowPreview            = ShowPreview;
            model.MaxPlayersCount        = MaxPlayersCount;
            model.GroupsFile             = GroupsFile;
            model.Title                  = Title;
            model.UsePlayerSelection     = UsePlayerSelection;
            model.UseGroups              = UseGroups;
            model.UseReplaces            = UseReplaces;
            model.ReplacesFile           = ReplacesFile;
            model.UseCSV                 = UseCSV;
            model.CSVFile                = CSVFile;
            model.Delimiter              = Delimiter;
            model.Quote                  = Quote;
            model.UseAppearanceTypeSelection = UseAppearanceTypeSelection;
            model.AppearanceTypeSelectionFile = AppearanceTypeSelectionFile;

            model.UseSQL                 = UseSQL;
            model.SQLConfigFile          = SQLConfigFile;
        }

        /// <summary>
        /// Rebuilds the errors on both path keys. They are always cleared, then one message is
        /// added to each only if the switch is on and the relative path is null or empty.
        /// ValidateCSVFile, ValidateAppearanceTypeSelection, ValidateGroupsFile and
        /// ValidateSQLConfigFile follow the same pattern.
        /// </summary>
        private void ValidateReplacesFile()
        {
            ClearErrors(_pcea_replacesFile.PropertyName);
            ClearErrors(_pcea_replacesFile4Dialog.PropertyName);

            string sError = "Replaces file is empty";

            // For example, UseReplaces = true with ReplacesFile = "" gives both keys "Replaces
            // file is empty", while UseReplaces = false leaves no error whatever the path holds.
            if(UseReplaces && string.IsNullOrEmpty(_replacesFile))
            {
                AddError(_pcea_replacesFile.PropertyName, sError);
                AddError(_pcea_replacesFile4Dialog.PropertyName, sError);
            }
        }

        private void ValidateCSVFile()
        {
            ClearErrors(_pcea_csvFile.PropertyName);
            ClearErrors(_pcea_csvFile4Dialog.PropertyName);

            string sError = "CSV file is empty";

            if(UseCSV && string.IsNullOrEmpty(_csvFile))
            {
                AddError(_pcea_csvFile.PropertyName, sError);
                AddError(_pcea_csvFile4Dialog.PropertyName, sError);
            }
        }

        private void ValidateAppearanceTypeSelection()
        {
            ClearErrors(_pcea_appearanceTypeSelectionFile.PropertyName);
            ClearErrors(_pcea_appearanceTypeSelectionFile4Dialog.PropertyName);

            string error = "Appearance type selection file is empty";

            if (UseAppearanceTypeSelection && string.IsNullOrEmpty(_appearanceTypeSelectionFile))
            {
                AddError(_pcea_appearanceTypeSelectionFile.PropertyName,         error);
                AddError(_pcea_appearanceTypeSelectionFile4Dialog.PropertyName, error);
            }
        }

        private void ValidateGroupsFile()
        {
            ClearErrors(_pcea_groupsFile.PropertyName);
            ClearErrors(_pcea_groupsFile4Dialog.PropertyName);

            string sError = "Groups file is empty";

            if(UseGroups && string.IsNullOrEmpty(_groupsFile))
            {
                AddError(_pcea_groupsFile.PropertyName, sError);
                AddError(_pcea_groupsFile4Dialog.PropertyName, sError);
            }
        }

        private void ValidateSQLConfigFile()
        {
            ClearErrors(_pcea_sqlConfigFile.PropertyName);
            ClearErrors(_pcea_sqlConfigFile4Dialog.PropertyName);

            string sError = "SQL config file is empty";

            if(UseSQL && string.IsNullOrEmpty(_sqlConfigFile))
            {
                AddError(_pcea_sqlConfigFile.PropertyName, sError);
                AddError(_pcea_sqlConfigFile4Dialog.PropertyName, sError);
            }
        }

        /// <summary>
        /// Only the Title key is involved, since Title has no dialog twin, and it is checked
        /// against UseGroups rather than a switch of its own.
        /// </summary>
        private void ValidateTitle()
        {
            ClearErrors(_pcea_title.PropertyName);

            string sError = "Title is empty";

            if(UseGroups && string.IsNullOrEmpty(_title))
            {
                AddError(_pcea_title.PropertyName, sError);
            }
        }

        /// <summary>
        /// Called after each check so Valid mirrors HasErrors from ViewModelBase. Setters without a
        /// check do not call it, so they do not refresh Valid.
        /// </summary>
        private void Validate()
        {
            Valid = !HasErrors;
        }
    }
}
