/*
 * Modal settings window bound to a PluginConfigViewModel. OK and Cancel set DialogResult, which
 * becomes the value ShowDialog returns to the caller. Each browse button goes through BrowseFile
 * with its own filter, the current full path and a setter for the matching view-model property.
 */
using System;
using System.IO;
using System.Windows;
using Microsoft.Win32;

namespace StaticInfoPlugin
{
    /// <summary>
    /// The plug-in's settings dialog; the browse buttons set the full-path properties of the view
    /// model, which keeps the project-relative ones in step.
    /// </summary>
    public partial class PluginConfigView : Window
    {
        public PluginConfigViewModel ViewModel { get; private set; }

        public PluginConfigView(PluginConfigViewModel viewModel)
        {
            // A null view model is rejected at once, since the bindings and every browse handler
            // use it.
            if (viewModel == null)
                throw new ArgumentNullException("viewModel");

            ViewModel = viewModel;
            // The view model is the DataContext, so the bindings declared in XAML resolve against
            // it.
            DataContext = viewModel;
            InitializeComponent();
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        private void btnXamlFile_Click(object sender, RoutedEventArgs e)
        {
            BrowseFile("XAML file|*.xaml", ViewModel.XamlFile4Dialog, f => ViewModel.XamlFile4Dialog = f);
        }

        private void btnGroupsFile_Click(object sender, RoutedEventArgs e)
        {
            BrowseFile("XML file|*.xml", ViewModel.GroupsFile4Dialog, f => ViewModel.GroupsFile4Dialog = f);
        }

        private void btnReplacesFile_Click(object sender, RoutedEventArgs e)
        {
            BrowseFile("XML file|*.xml", ViewModel.ReplacesFile4Dialog, f => ViewModel.ReplacesFile4Dialog = f);
        }

        private void btnCSVFile_Click(object sender, RoutedEventArgs e)
        {
            BrowseFile("CSV file|*.csv|All files|*.*", ViewModel.CSVFile4Dialog, f => ViewModel.CSVFile4Dialog = f);
        }

        private void btnAppearanceTypeSelectionFile_Click(object sender, RoutedEventArgs e)
        {
            BrowseFile("C# file|*.cs|All files|*.*", ViewModel.AppearanceTypeSelectionFile4Dialog, f => ViewModel.AppearanceTypeSelectionFile4Dialog = f);
        }

        private void btnSQLConfigFile_Click(object sender, RoutedEventArgs e)
        {
            BrowseFile("XML file|*.xml|All files|*.*", ViewModel.SQLConfigFile4Dialog, f => ViewModel.SQLConfigFile4Dialog = f);
        }

        private void BrowseFile(string filter, string current, Action<string> setFile)
        {
            // CheckFileExists and CheckPathExists make the dialog accept only existing files.
            var dlg = new OpenFileDialog
            {
                Filter = filter,
                CheckFileExists = true,
                CheckPathExists = true
            };

            if (!string.IsNullOrEmpty(current))
            {
                // Forward slashes become backslashes, and a relative path is resolved against the
                // process's current directory to find the start folder. Example:
                // layouts/title.xaml becomes layouts\title.xaml, opened in that folder under the
                // current directory.
                dlg.FileName = current.Replace(Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar);
                dlg.InitialDirectory = Path.GetDirectoryName(Path.GetFullPath(dlg.FileName));
            }

            // ShowDialog returns a nullable bool, so only an explicit true counts; on cancel the
            // setter is not called and the property keeps its value.
            if (dlg.ShowDialog(this) == true)
            {
                setFile(dlg.FileName);
            }
        }
    }
}
