/*
 * Modal settings dialog whose values live in dependency properties, bound from XAML through
 * mainGrid's DataContext. The browse handlers open a file picker pre-filled from the current path
 * and write the chosen path back. Choosing the main table XAML also validates it through Plugin,
 * when one is set, and shows the report. OK and Cancel set DialogResult and close, leaving the
 * properties as they stand for the opener to read.
 */
using System.Collections.Generic;
using System.IO;
using System.Windows;
using TitlePluginsInterfaces;

namespace CutoffTablePluginNS
{
    /// <summary>
    /// Interaction logic for PluginConfigDialog.xaml
    /// </summary>
    internal partial class PluginConfigDialog : Window
    {
        /// <summary>
        /// Registered as dependency properties so the bindings can update them; text settings
        /// default to empty and flags to false.
        /// </summary>
        public static readonly DependencyProperty CellXamlFileProperty = DependencyProperty.Register(nameof(CellXamlFile), typeof(string), typeof(PluginConfigDialog), new PropertyMetadata(string.Empty));
        public static readonly DependencyProperty XamlFileProperty = DependencyProperty.Register(nameof(XamlFile), typeof(string), typeof(PluginConfigDialog), new PropertyMetadata(string.Empty));
        public static readonly DependencyProperty DatabaseAddrProperty = DependencyProperty.Register(nameof(DatabaseAddr), typeof(string), typeof(PluginConfigDialog), new PropertyMetadata(string.Empty));
        public static readonly DependencyProperty UseDefaultXamlProperty = DependencyProperty.Register(nameof(UseDefaultXaml), typeof(bool), typeof(PluginConfigDialog), new PropertyMetadata(false));
        public static readonly DependencyProperty UseAbsoluteTimeProperty = DependencyProperty.Register(nameof(UseAbsoluteTime), typeof(bool), typeof(PluginConfigDialog), new PropertyMetadata(false));
        public static readonly DependencyProperty ShowPreviewProperty = DependencyProperty.Register(nameof(ShowPreview), typeof(bool), typeof(PluginConfigDialog), new PropertyMetadata(false));
        public static readonly DependencyProperty UseSKProperty = DependencyProperty.Register(nameof(UseSK), typeof(bool), typeof(PluginConfigDialog), new PropertyMetadata(false));
        public static readonly DependencyProperty ShowTeamParticipantsProperty = DependencyProperty.Register(nameof(ShowTeamParticipants), typeof(bool), typeof(PluginConfigDialog), new PropertyMetadata(false));
        public static readonly DependencyProperty ShowTeamOnStartProperty = DependencyProperty.Register(nameof(ShowTeamOnStart), typeof(bool), typeof(PluginConfigDialog), new PropertyMetadata(false));
        public static readonly DependencyProperty UsePatrolTableProperty = DependencyProperty.Register(nameof(UsePatrolTable), typeof(bool), typeof(PluginConfigDialog), new PropertyMetadata(false));

        public static readonly DependencyProperty UseCSVProperty = DependencyProperty.Register(nameof(UseCSV), typeof(bool), typeof(PluginConfigDialog), new PropertyMetadata(false));
        public static readonly DependencyProperty CSVFileProperty = DependencyProperty.Register(nameof(CSVFile), typeof(string), typeof(PluginConfigDialog), new PropertyMetadata(string.Empty));

        /// <summary>
        /// Delimiter and Quote default to a comma and a double quote, which are the first entries
        /// of Delimiters and Quotes.
        /// </summary>
        public static readonly DependencyProperty DelimiterProperty = DependencyProperty.Register(nameof(Delimiter), typeof(string), typeof(PluginConfigDialog), new PropertyMetadata(","));
        public static readonly DependencyProperty QuoteProperty = DependencyProperty.Register(nameof(Quote), typeof(string), typeof(PluginConfigDialog), new PropertyMetadata("\""));


        /// <summary>
        /// Each wrapper goes through GetValue and SetValue, so code and bindings share one stored
        /// value.
        /// </summary>
        public string CellXamlFile
        {
            get { return (string)GetValue(CellXamlFileProperty); }
            set { SetValue(CellXamlFileProperty, value); }
        }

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

        public bool UseAbsoluteTime
        {
            get { return (bool)GetValue(UseAbsoluteTimeProperty); }
            set { SetValue(UseAbsoluteTimeProperty, value); }
        }

        public bool ShowPreview
        {
            get { return (bool)GetValue(ShowPreviewProperty); }
            set { SetValue(ShowPreviewProperty, value); }
        }

        public bool UseSK
        {
            get { return (bool)GetValue(UseSKProperty); }
            set { SetValue(UseSKProperty, value); }
        }

        public bool ShowTeamParticipants
        {
            get { return (bool)GetValue(ShowTeamParticipantsProperty); }
            set { SetValue(ShowTeamParticipantsProperty, value); }
        }

        public bool ShowTeamOnStart
        {
            get { return (bool)GetValue(ShowTeamOnStartProperty); }
            set { SetValue(ShowTeamOnStartProperty, value); }
        }

        public bool UsePatrolTable
        {
            get { return (bool)GetValue(UsePatrolTableProperty); }
            set { SetValue(UsePatrolTableProperty, value); }
        }

        public bool UseCSV
        {
            get { return (bool)GetValue(UseCSVProperty); }
            set { SetValue(UseCSVProperty, value); }
        }

        public string CSVFile
        {
            get { return (string)GetValue(CSVFileProperty); }
            set { SetValue(CSVFileProperty, value); }
        }

        public string Delimiter
        {
            get { return (string)GetValue(DelimiterProperty); }
            set { SetValue(DelimiterProperty, value); }
        }

        public string Quote
        {
            get { return (string)GetValue(QuoteProperty); }
            set { SetValue(QuoteProperty, value); }
        }

        /// <summary>
        /// Fixed choice lists exposed read-only; the same List instance is returned on every
        /// access.
        /// </summary>
        private List<string> _delimiters = new List<string>() { ",", ";" };
        public IReadOnlyCollection<string> Delimiters { get => _delimiters; }

        private List<string> _quotes = new List<string>() { "\"", "'" };
        public IReadOnlyCollection<string> Quotes { get => _quotes; }

        /// <summary>
        /// Optional; while it is null, picking a main XAML file stores the path without validating
        /// it.
        /// </summary>
        public CutoffTablePlugin Plugin { get => _plugin; set => _plugin = value; }

        private CutoffTablePlugin _plugin;

        public PluginConfigDialog()
        {
            InitializeComponent();
            // Bindings inside mainGrid resolve against this dialog's own properties.
            mainGrid.DataContext = this;
        }

        private void btnBrowse_Click(object sender, RoutedEventArgs e)
        {
            var fileDlg = new Microsoft.Win32.OpenFileDialog();
            fileDlg.Filter = "XAML file|*.xaml";
            // An existing path pre-fills the picker: forward slashes become the platform
            // separator, and the start folder comes from the full path, so a relative path is
            // resolved against the current working directory.
            if (!string.IsNullOrEmpty(XamlFile))
            {
                fileDlg.FileName = XamlFile.Replace(Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar);
                fileDlg.InitialDirectory = Path.GetDirectoryName(Path.GetFullPath(XamlFile));
            }

            // ShowDialog returns a nullable bool; treating null as false means that only an
            // explicit confirmation changes XamlFile.
            if (fileDlg.ShowDialog() ?? false)
            {
                XamlFile = fileDlg.FileName;

                if (Plugin != null)
                {
                    var res = new List<AbsentElementDesc>();
                    try
                    {
                        // The resulting state is discarded, and the dialog shows only the element
                        // list. Any exception from loading or checking the file is shown as an
                        // error message, and XamlFile keeps the new path.
                        Plugin.CheckXAML(XamlFile, res, out _);
                        var dlg = new CheckingResultWindow(res, XamlFile);
                        dlg.Owner = this;
                        dlg.ShowDialog();
                    }
                    catch (System.Exception ex)
                    {
                        MessageBox.Show(ex.Message, Title, MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
            }
        }

        private void btnBrowseCell_Click(object sender, RoutedEventArgs e)
        {
            var fileDlg = new Microsoft.Win32.OpenFileDialog();
            fileDlg.Filter = "XAML file|*.xaml";
            // Same pre-fill and confirmation as the main XAML picker, but the cell template path
            // is stored without any check.
            if (!string.IsNullOrEmpty(CellXamlFile))
            {
                fileDlg.FileName = CellXamlFile.Replace(Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar);
                fileDlg.InitialDirectory = Path.GetDirectoryName(Path.GetFullPath(CellXamlFile));
            }

            if (fileDlg.ShowDialog() ?? false)
            {
                CellXamlFile = fileDlg.FileName;
            }
        }

        private void btnBrowseCSV_Click(object sender, RoutedEventArgs e)
        {
            var fileDlg = new Microsoft.Win32.OpenFileDialog();
            fileDlg.Filter = "CSV file|*.csv";
            // The CSV path is picked the same way and is not checked here either.
            if (!string.IsNullOrEmpty(CSVFile))
            {
                fileDlg.FileName = CSVFile.Replace(Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar);
                fileDlg.InitialDirectory = Path.GetDirectoryName(Path.GetFullPath(CSVFile));
            }

            if (fileDlg.ShowDialog() ?? false)
            {
                CSVFile = fileDlg.FileName;
            }
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            var dbAddr = txtDatabaseAddr.Text;

            // Setting DialogResult reports acceptance to the caller of ShowDialog; the property
            // values are left as edited.
            DialogResult = true;
            Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Cancel reports false, but edits already made through the bindings are not rolled
            // back by this handler.
            DialogResult = false;
            Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {

        }
    }
}
