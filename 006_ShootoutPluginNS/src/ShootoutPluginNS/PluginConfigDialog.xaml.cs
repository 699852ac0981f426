/*
 * Configuration window whose four dependency properties (XAML file path, database address,
 * default-XAML flag, FIFO size) are bound from the XAML through the grid's data context. The
 * caller sets Plugin, shows the window and reads the properties afterwards. Browsing lets the user
 * pick a XAML file and, when Plugin is set, immediately validates it with Plugin.CheckXAML and
 * lists the result in a CheckingResultWindow. OK and Cancel only set DialogResult and close.
 */
using System;
using System.Windows;
using System.IO;
using Microsoft.Win32;
using System.Collections.Generic;
using TitlePluginsInterfaces;

namespace ShootoutPluginNS
{
    /// <summary>
    /// Interaction logic for PluginConfigDialog.xaml
    /// </summary>
    public partial class PluginConfigDialog : Window
    {
        #region Dependency properties
        public static readonly DependencyProperty XamlFileProperty = DependencyProperty.Register("XamlFile", typeof(String), typeof(PluginConfigDialog), new PropertyMetadata { DefaultValue = "" });
        public String XamlFile
        {
            get { return (String)GetValue(XamlFileProperty); }
            set { SetValue(XamlFileProperty, value); }
        }

        public static readonly DependencyProperty DatabaseAddrProperty = DependencyProperty.Register("DatabaseAddr", typeof(String), typeof(PluginConfigDialog), new PropertyMetadata { DefaultValue = "" });
        public String DatabaseAddr
        {
            get { return (String)GetValue(DatabaseAddrProperty); }
            set { SetValue(DatabaseAddrProperty, value); }
        }

        public static readonly DependencyProperty UseDefaultXamlProperty = DependencyProperty.Register("UseDefaultXaml", typeof(bool), typeof(PluginConfigDialog), new PropertyMetadata { DefaultValue = false });
        public bool UseDefaultXaml
        {
            get { return (bool)GetValue(UseDefaultXamlProperty); }
            set { SetValue(UseDefaultXamlProperty, value); }
        }

        /// <summary>
        /// Defaults to 4 when the caller never assigns it.
        /// </summary>
        public static readonly DependencyProperty FifoSizeProperty = DependencyProperty.Register("FifoSize", typeof(int), typeof(PluginConfigDialog), new PropertyMetadata { DefaultValue = 4 });
        public int FifoSize
        {
            get { return (int)GetValue(FifoSizeProperty); }
            set { SetValue(FifoSizeProperty, value); }
        }
        #endregion

        #region Instance variables
        ShootoutPlugin _plugin;
        /// <summary>
        /// Optional; when null, browsing still updates XamlFile but skips the XAML check.
        /// </summary>
        public ShootoutPlugin Plugin
        {
            get { return _plugin; }
            set { _plugin = value; }
        }
        #endregion

        #region Constructors
        public PluginConfigDialog()
        {
            InitializeComponent();
            // Bindings in the XAML resolve against this window, so they read and write the
            // dependency properties above.
            mainGrid.DataContext = this;
        }
        #endregion

        #region Event handlers
        void btnBrowse_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                OpenFileDialog dlg = new OpenFileDialog();
                dlg.Filter = "XAML file|*.xaml";
                dlg.CheckFileExists = true;
                dlg.CheckPathExists = true;
                
                // Starts the file dialog at the current file: forward slashes become the platform
                // separator, and a relative path is made absolute against the process's current
                // directory to find its folder.
                if (!String.IsNullOrEmpty(XamlFile))
                {
                    dlg.FileName = XamlFile.Replace(Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar);
                    dlg.InitialDirectory = Path.GetDirectoryName(Path.GetFullPath(XamlFile));
                }

                // Cancelling or closing the file dialog leaves XamlFile unchanged.
                if (!(dlg.ShowDialog().GetValueOrDefault()))
                    return;

                // The new path is stored before validation, so it is kept even if the check below
                // throws or reports absent elements.
                XamlFile = dlg.FileName;

                if (Plugin != null)
                {
                    // Filled by CheckXAML; the returned state is not used here, only the list is
                    // shown to the user.
                    List<AbsentElementDesc> checkingRes = new List<AbsentElementDesc>();
                    try
                    {
                        PluginState state;

                        Plugin.CheckXAML(XamlFile, checkingRes, out state);

                        Window checkDlg = new CheckingResultWindow(checkingRes, XamlFile);
                        checkDlg.Owner = this;
                        checkDlg.ShowDialog();
                    }
                    catch (Exception ex)
                    {
                        // Check failures such as a XAML parse error are reported here without
                        // undoing the path change.
                        MessageBox.Show(ex.Message, this.Title, MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
            }
            catch (Exception ex) 
            {
                // Reports failures while preparing the file dialog, such as a stored path that
                // Path.GetFullPath rejects.
                MessageBox.Show(ex.Message, this.Title, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // Tells the caller of ShowDialog that the edited values should be applied.
            DialogResult = true; 
            this.Close();
        }

        void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false; 
            this.Close();
        }
        #endregion
    }
}
