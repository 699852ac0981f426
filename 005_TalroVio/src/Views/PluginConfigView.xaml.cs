/*
 * A modal configuration window bound to a PluginConfigViewModel. Its browse handler lets the user
 * pick a XAML file, stores the path in the view model, runs the plugin's XAML check on it and
 * shows the result in a child dialog. The other two buttons close the window with DialogResult
 * true or false.
 */
using System.Windows;
using Microsoft.Win32;
using System.IO;
using TalroVio.ViewModels;

namespace TalroVio.Views
{
    /// <summary>
    /// Interaction logic for PluginConfigView.xaml
    /// </summary>
    internal partial class PluginConfigView : Window
    {
        PluginConfigViewModel _viewModel = null;

        public ObvaRio Plugin { get; private set; }
        /// <summary>
        /// Assigning also sets DataContext, so bindings follow a replaced view model; the
        /// constructor assigns it before InitializeComponent so bindings see it from the start.
        /// </summary>
        public PluginConfigViewModel ViewModel { get { return _viewModel; } set { _viewModel = value; DataContext = _viewModel; } }

        public PluginConfigView(ObvaRio plugin, PluginConfigViewModel viewModel)
        {
            if (plugin == null) { throw new System.ArgumentNullException("plugin"); }
            if (viewModel == null) { throw new System.ArgumentNullException("viewModel"); }
            Plugin = plugin;
            ViewModel = viewModel;
            InitializeComponent();
        }

        void btnBrowse_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                OpenFileDialog ofd = new OpenFileDialog();
                ofd.Filter = "XAML file|*.xaml";
                ofd.CheckFileExists = true;
                ofd.CheckPathExists = true;
                // A stored path preselects the file; forward slashes become backslashes, and a
                // relative path is resolved against the current directory to find the initial
                // folder.
                if (!string.IsNullOrEmpty(ViewModel.XamlFile4Dialog))
                {
                    ofd.FileName = ViewModel.XamlFile4Dialog.Replace(Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar);
                    ofd.InitialDirectory = Path.GetDirectoryName(Path.GetFullPath(ViewModel.XamlFile4Dialog));
                }
                var res = ofd.ShowDialog();
                // ShowDialog returns a nullable bool, and null is handled like Cancel.
                if (res ?? false)
                {
                    ViewModel.XamlFile4Dialog = ofd.FileName;
                    if (Plugin != null)
                    {
                        var absentElements = new System.Collections.Generic.List<TitlePluginsInterfaces.AbsentElementDesc>();
                        // Errors from the check are shown while the chosen path stays stored; the
                        // outer handler catches failures of the file dialog itself.
                        try
                        {
                            TitlePluginsInterfaces.PluginState state;
                            Plugin.CheckXAML(ViewModel.XamlFile4Dialog, absentElements, out state);
                            Window w = new TitlePluginsInterfaces.CheckingResultWindow(absentElements, ViewModel.XamlFile4Dialog) { Owner = this };
                            w.ShowDialog();
                        }
                        catch (System.Exception ex)
                        {
                            MessageBox.Show(ex.ToString(), Title, MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                    }
                }
            }catch(System.Exception exc)
            {
                MessageBox.Show(exc.ToString(), Title, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        void Button_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }

        void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }
    }
}
