/*
 * Code-behind of the modal configuration window bound to a PluginConfigViewModel. OK and Cancel
 * end the dialog with true or false. Four browse handlers open a file dialog seeded from the
 * current full path and write the chosen file into the matching dialog-path property, which also
 * updates the project-relative path. Choosing a XAML file also runs the plugin's XAML check and
 * shows its result. Errors in any handler are shown in a message box rather than passed on.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.IO;

using PlayerShotsPlugin.ViewModels;

using TitlePluginsInterfaces;
using TitlePluginsInterfaces.Helpers;

using Microsoft.Win32;

namespace PlayerShotsPlugin.Views
{
    /// <summary>
    /// Interaction logic for PluginConfigView.xaml
    /// </summary>
    internal partial class PluginConfigView : Window
    {
        public PlayerShotsPlugin Plugin { get; private set; }

        PluginConfigViewModel _viewModel;

        /// <summary>
        /// Setting the view model also makes it the DataContext, so bindings follow a replaced
        /// model.
        /// </summary>
        public PluginConfigViewModel ViewModel
        {
            get
            {
                return _viewModel;
            }
            set
            {
                _viewModel = value;
                DataContext = _viewModel;
            }
        }

        public PluginConfigView(PlayerShotsPlugin plugin, PluginConfigViewModel viewModel)
        {
            if (plugin == null)
                throw new ArgumentNullException("plugin");

            if (viewModel == null)
                throw new ArgumentNullException("viewModel");

            Plugin = plugin;
            // Assigned before InitializeComponent, so the DataContext is already in place when the
            // XAML content is created.
            ViewModel = viewModel;

            InitializeComponent();
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes a window opened with ShowDialog and becomes that call's
            // return value; Close follows.
            DialogResult = true;
            Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        private void btnBrowse_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                OpenFileDialog dlg = new OpenFileDialog();

                dlg.Filter          = "XAML file|*.xaml";
                dlg.CheckFileExists = true;
                dlg.CheckPathExists = true;

                if (!string.IsNullOrEmpty(ViewModel.XamlFile4Dialog))
                {
                    // Forward slashes become the platform separator before the path is handed to
                    // the dialog, and the dialog opens in that file's folder.
                    dlg.FileName        = ViewModel.XamlFile4Dialog.Replace(Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar);
                    dlg.InitialDirectory = Path.GetDirectoryName(Path.GetFullPath(ViewModel.XamlFile4Dialog));
                }

                // ShowDialog returns bool?, so comparing with true treats a null result like a
                // cancel.
                if (dlg.ShowDialog() == true)
                {
                    // Goes through the view model setter, which also stores the project-relative
                    // path and validates it.
                    ViewModel.XamlFile4Dialog = dlg.FileName;

                    if (Plugin != null)
                    {
                        List<AbsentElementDesc> ae = new List<AbsentElementDesc>();
                        PluginState state = default(PluginState);

                        // The check has its own catch, so a failing check is reported while the
                        // path just chosen stays set.
                        try
                        {
                            Plugin.CheckXAML(ViewModel.XamlFile4Dialog, ae, out state);

                            // The result window is owned by this one, so it stays in front of it
                            // while shown.
                            CheckingResultWindow resDlg = new CheckingResultWindow(ae, ViewModel.XamlFile4Dialog) { Owner = this };

                            resDlg.ShowDialog();
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show(ex.ToString(), Title, MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString(), Title, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void btnStatFileBrowse_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                OpenFileDialog dlg = new OpenFileDialog();

                // Statistics files are picked by the .log extension, and the chosen full path goes
                // to StatFile4Dialog.
                dlg.Filter          = "Statistic file|*.log";
                dlg.CheckFileExists = true;
                dlg.CheckPathExists = true;

                if (!string.IsNullOrEmpty(ViewModel.StatFile4Dialog))
                {
                    dlg.FileName        = ViewModel.StatFile4Dialog.Replace(Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar);
                    dlg.InitialDirectory = Path.GetDirectoryName(Path.GetFullPath(ViewModel.StatFile4Dialog));
                }

                if (dlg.ShowDialog() == true)
                {
                    ViewModel.StatFile4Dialog = dlg.FileName;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString(), Title, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void btnMadeFileBrowse_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                OpenFileDialog dlg = new OpenFileDialog();

                // Made and miss images are picked as PNG files; this handler and the next differ
                // only in the property they fill.
                dlg.Filter          = "Image file|*.png";
                dlg.CheckFileExists = true;
                dlg.CheckPathExists = true;

                if (!string.IsNullOrEmpty(ViewModel.MadeFile4Dialog))
                {
                    dlg.FileName = ViewModel.MadeFile4Dialog.Replace(Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar);
                    dlg.InitialDirectory = Path.GetDirectoryName(Path.GetFullPath(ViewModel.MadeFile4Dialog));
                }

                if (dlg.ShowDialog() == true)
                {
                    ViewModel.MadeFile4Dialog = dlg.FileName;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString(), Title, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void btnMissFileBrowse_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                OpenFileDialog dlg = new OpenFileDialog();

                dlg.Filter          = "Image file|*.png";
                dlg.CheckFileExists = true;
                dlg.CheckPathExists = true;

                if (!string.IsNullOrEmpty(ViewModel.MissFile4Dialog))
                {
                    dlg.FileName = ViewModel.MissFile4Dialog.Replace(Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar);
                    dlg.InitialDirectory = Path.GetDirectoryName(Path.GetFullPath(ViewModel.MissFile4Dialog));
                }

                if (dlg.ShowDialog() == true)
                {
                    ViewModel.MissFile4Dialog = dlg.FileName;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString(), Title, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }
}
