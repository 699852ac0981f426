/*
 * A WPF settings window that keeps each plugin option in a dependency property, and makes those
 * properties the binding source for everything inside mainGrid. Three browse handlers open file
 * pickers and write the chosen path back into XamlFile, GroupsFile or SQLConfigFile. When a XAML
 * file is picked and Plugin has been set, the plugin checks that file and a CheckingResultWindow
 * lists what it reports as absent. OK and Cancel end the modal session through DialogResult, so
 * the property values can be read after ShowDialog returns true.
 */
using Microsoft.Win32;
using TitlePluginsInterfaces;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace GoalTitlePluginNS
{
    /// <summary>
    /// Interaction logic for GoalTitlePluginConfigDialog.xaml
    /// </summary>
    public partial class GoalTitlePluginConfigDialog : Window
    {
        /// <summary>
        /// Each name passed to Register matches its CLR wrapper below, so bindings by that name
        /// reach the same value; defaults come from PropertyMetadata, here empty strings, false
        /// flags and a MaxPlayersCount of 1.
        /// </summary>
        public static readonly DependencyProperty XamlFileProperty = DependencyProperty.Register("XamlFile", typeof(string), typeof(GoalTitlePluginConfigDialog), new PropertyMetadata(""));
        public static readonly DependencyProperty DatabaseAddrProperty = DependencyProperty.Register("DatabaseAddr", typeof(string), typeof(GoalTitlePluginConfigDialog), new PropertyMetadata(""));
        public static readonly DependencyProperty UseDefaultXamlProperty = DependencyProperty.Register("UseDefaultXaml", typeof(bool), typeof(GoalTitlePluginConfigDialog), new PropertyMetadata(false));
        public static readonly DependencyProperty UseGroupsProperty = DependencyProperty.Register("UseGroups", typeof(bool), typeof(GoalTitlePluginConfigDialog), new PropertyMetadata(false));
        public static readonly DependencyProperty GroupsFileProperty = DependencyProperty.Register("GroupsFile", typeof(string), typeof(GoalTitlePluginConfigDialog), new PropertyMetadata(""));
        public static readonly DependencyProperty UsePlayerSelectionProperty = DependencyProperty.Register("UsePlayerSelection", typeof(bool), typeof(GoalTitlePluginConfigDialog), new PropertyMetadata(false));
        public static readonly DependencyProperty SelectionTitleProperty = DependencyProperty.Register("SelectionTitle", typeof(string), typeof(GoalTitlePluginConfigDialog), new PropertyMetadata(""));
        public static readonly DependencyProperty MaxPlayersCountProperty = DependencyProperty.Register("MaxPlayersCount", typeof(int), typeof(GoalTitlePluginConfigDialog), new PropertyMetadata(1));
        public static readonly DependencyProperty UseGoalShortCutsProperty = DependencyProperty.Register("UseGoalShortCuts", typeof(bool), typeof(GoalTitlePluginConfigDialog), new PropertyMetadata(false));

        /// <summary>
        /// No validation or coerce callback is registered, so any int is stored as given, including
        /// zero or negative values; until changed, the defaults are 3 minutes, a FIFO size of 10
        /// and a time shift of 0.
        /// </summary>
        public static readonly DependencyProperty ShowPenalty4KHLProperty = DependencyProperty.Register("ShowPenalty4KHL", typeof(bool), typeof(GoalTitlePluginConfigDialog), new PropertyMetadata(true));
        public static readonly DependencyProperty ShowNonStopTimerProperty = DependencyProperty.Register("ShowNonStopTimer", typeof(bool), typeof(GoalTitlePluginConfigDialog), new PropertyMetadata(true));
        public static readonly DependencyProperty NonStopLimitInMinutesProperty = DependencyProperty.Register("NonStopLimitInMinutes", typeof(int), typeof(GoalTitlePluginConfigDialog), new PropertyMetadata(3));
        public static readonly DependencyProperty FifoSizeProperty = DependencyProperty.Register("FifoSize", typeof(int), typeof(GoalTitlePluginConfigDialog), new PropertyMetadata(10));
        public static readonly DependencyProperty TimeShiftProperty = DependencyProperty.Register("TimeShift", typeof(int), typeof(GoalTitlePluginConfigDialog), new PropertyMetadata(0));
        public static readonly DependencyProperty AlignTimeAnotherProperty = DependencyProperty.Register("AlignTimeAnother", typeof(bool), typeof(GoalTitlePluginConfigDialog), new PropertyMetadata(false));

        /// <summary>
        /// The SQL settings start off as false and an empty path, and only btnBrowseSQLConfig_Click
        /// or a binding changes them here.
        /// </summary>
        public static readonly DependencyProperty UseSQLProperty = DependencyProperty.Register("UseSQL", typeof(bool), typeof(GoalTitlePluginConfigDialog), new PropertyMetadata(false));
        public static readonly DependencyProperty SQLConfigFileProperty = DependencyProperty.Register("SQLConfigFile", typeof(string), typeof(GoalTitlePluginConfigDialog), new PropertyMetadata(""));

        /// <summary>
        /// Wrappers only forward to GetValue and SetValue; WPF bindings write the dependency
        /// property directly and skip the wrapper, so logic added to a setter would not run for
        /// edits made in the UI.
        /// </summary>
        public string XamlFile
        {
            get { return (string)GetValue(XamlFileProperty); }
            set { SetValue(XamlFileProperty, value); }
        }

        public string DatabaseAddr
        {
            get { return (string)GetValue(DatabaseAddrProperty); }
            set { SetValue(DatabaseAddrProperty, value); }
        }

        public bool UseDefaultXaml
        {
            get { return (bool)GetValue(UseDefaultXamlProperty); }
            set { SetValue(UseDefaultXamlProperty, value); }
        }

        public bool UseGroups
        {
            get { return (bool)GetValue(UseGroupsProperty); }
            set { SetValue(UseGroupsProperty, value); }
        }

        public string GroupsFile
        {
            get { return (string)GetValue(GroupsFileProperty); }
            set { SetValue(GroupsFileProperty, value); }
        }

        public bool UsePlayerSelection
        {
            get { return (bool)GetValue(UsePlayerSelectionProperty); }
            set { SetValue(UsePlayerSelectionProperty, value); }
        }

        public string SelectionTitle
        {
            get { return (string)GetValue(SelectionTitleProperty); }
            set { SetValue(SelectionTitleProperty, value); }
        }

        public int MaxPlayersCount
        {
            get { return (int)GetValue(MaxPlayersCountProperty); }
            set { SetValue(MaxPlayersCountProperty, value); }
        }

        public bool UseGoalShortCuts
        {
            get { return (bool)GetValue(UseGoalShortCutsProperty); }
            set { SetValue(UseGoalShortCutsProperty, value); }
        }


        public bool ShowPenalty4KHL
        {
            get { return (bool)GetValue(ShowPenalty4KHLProperty); }
            set { SetValue(ShowPenalty4KHLProperty, value); }
        }
        public bool ShowNonStopTimer
        {
            get { return (bool)GetValue(ShowNonStopTimerProperty); }
            set { SetValue(ShowNonStopTimerProperty, value); }
        }
        public int NonStopLimitInMinutes
        {
            get { return (int)GetValue(NonStopLimitInMinutesProperty); }
            set { SetValue(NonStopLimitInMinutesProperty, value); }
        }
        public int FifoSize
        {
            get { return (int)GetValue(FifoSizeProperty); }
            set { SetValue(FifoSizeProperty, value); }
        }
        public int TimeShift
        {
            get { return (int)GetValue(TimeShiftProperty); }
            set { SetValue(TimeShiftProperty, value); }
        }
        public bool AlignTimeAnother
        {
            get { return (bool)GetValue(AlignTimeAnotherProperty); }
            set { SetValue(AlignTimeAnotherProperty, value); }
        }

        public bool UseSQL
        {
            get { return (bool)GetValue(UseSQLProperty); }
            set { SetValue(UseSQLProperty, value); }
        }
        public string SQLConfigFile
        {
            get { return (string)GetValue(SQLConfigFileProperty); }
            set { SetValue(SQLConfigFileProperty, value); }
        }

        /// <summary>
        /// Plugin is a plain field rather than a dependency property, so it is not bindable and
        /// raises no change notification; while it is null, picking a XAML file skips the check.
        /// </summary>
        private GoalTitlePlugin _plugin;
        public GoalTitlePlugin Plugin { get { return _plugin; } set { _plugin = value; } }
        public GoalTitlePluginConfigDialog()
        {
            // InitializeComponent creates the named elements, so mainGrid is null until it has
            // run.
            InitializeComponent();

            // Only mainGrid gets the data context, so bindings inside it resolve against this
            // dialog's properties, while elements outside mainGrid do not inherit it.
            mainGrid.DataContext = this;
        }

        /// <summary>
        /// Lets the user pick a XAML file, then immediately validates it with the plugin and shows
        /// the outcome.
        /// </summary>
        private void btnBrowse_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var dlg = new Microsoft.Win32.OpenFileDialog();
                dlg.Filter = "XAML file|*.xaml";
                dlg.CheckFileExists = true;
                dlg.CheckPathExists = true;
                // The picker is pre-filled only when a path is already stored; forward slashes
                // become backslashes on Windows, so a stored "titles/goal.xaml" is offered as
                // "titles\goal.xaml".
                if (!string.IsNullOrEmpty(XamlFile))
                {
                    dlg.FileName = XamlFile.Replace(System.IO.Path.AltDirectorySeparatorChar, System.IO.Path.DirectorySeparatorChar);
                    // A relative stored path is resolved against the current working directory.
                    dlg.InitialDirectory = System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(XamlFile));
                }
                // ShowDialog returns bool?, so comparing with true treats both false and null as a
                // cancel and leaves XamlFile unchanged.
                if (dlg.ShowDialog() == true)
                {
                    // The new path is stored before the check runs, so it stays selected even if
                    // CheckXAML throws.
                    XamlFile = dlg.FileName;
                    if (Plugin != null)
                    {
                        var absentList = new List<AbsentElementDesc>();
                        // The inner catch reports a failed check without undoing the selection,
                        // while the outer catch covers errors raised while preparing the picker,
                        // such as GetFullPath rejecting a malformed stored path.
                        try
                        {
                            PluginState pluginState;
                            // CheckXAML fills absentList; pluginState is received but not used in
                            // this handler, and the result window opens whether or not the list
                            // has entries.
                            this.Plugin.CheckXAML(this.XamlFile, absentList, out pluginState);
                            Window cr = new CheckingResultWindow(absentList, XamlFile);
                            // Setting Owner keeps the result window above this dialog and modal to
                            // it.
                            cr.Owner = this;
                            cr.ShowDialog();
                        }
                        catch (Exception Ex)
                        {
                            MessageBox.Show(Ex.Message, Title, MessageBoxButton.OK, MessageBoxImage.Hand);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Title, MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }
        /// <summary>
        /// Same picker pattern as the XAML browse, but without a try block, so an exception from
        /// GetFullPath on a malformed GroupsFile leaves this handler, and no content check is done.
        /// </summary>
        private void btnBrowseGroups_Click(object sender, RoutedEventArgs e)
        {
            var dlg = new Microsoft.Win32.OpenFileDialog();
            dlg.Filter = "Group configuration|*.xml";
            dlg.CheckFileExists = true;
            dlg.CheckPathExists = true;
            if (!string.IsNullOrEmpty(GroupsFile))
            {
                dlg.FileName = GroupsFile.Replace(System.IO.Path.AltDirectorySeparatorChar, System.IO.Path.DirectorySeparatorChar);
                dlg.InitialDirectory = System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(GroupsFile));
            }
            if (dlg.ShowDialog() == true)
            {
                GroupsFile = dlg.FileName;
            }
        }

        /// <summary>
        /// Turning the KHL option off also forces ShowNonStopTimer off; turning it back on does not
        /// restore the previous timer setting.
        /// </summary>
        private void btnShowKHL_Uncheck(object sender, RoutedEventArgs e)
        {
            ShowNonStopTimer = false;
        }

        /// <summary>
        /// Mirrors btnBrowseGroups_Click for the SQL config path, with the same lack of exception
        /// handling and no check of the file's content.
        /// </summary>
        private void btnBrowseSQLConfig_Click(object sender, RoutedEventArgs e)
        {
            var dlg = new Microsoft.Win32.OpenFileDialog();
            dlg.Filter = "SQL config file|*.xml";
            dlg.CheckFileExists = true;
            dlg.CheckPathExists = true;
            if (!string.IsNullOrEmpty(SQLConfigFile))
            {
                dlg.FileName = SQLConfigFile.Replace(System.IO.Path.AltDirectorySeparatorChar, System.IO.Path.DirectorySeparatorChar);
                dlg.InitialDirectory = System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(SQLConfigFile));
            }
            if (dlg.ShowDialog() == true)
            {
                SQLConfigFile = dlg.FileName;
            }
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            var TestStr = txtDatabaseAddr.Text;
            // Setting DialogResult is only allowed on a window opened with ShowDialog, and it
            // makes that call return true.
            this.DialogResult = true;
            Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // A false DialogResult makes ShowDialog return false; properties already changed
            // through bindings keep their new values on this instance.
            this.DialogResult = false;
            Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
        }
    }
}
