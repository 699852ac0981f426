/*
 * Handles the main window's menu commands and its closing, with a MainViewModel as DataContext
 * doing the work. New, Open and closing first pass through ConfirmUnsaved, which can save via
 * SaveProject, and New, Open and project settings are refused while voting runs. Both settings
 * dialogs edit a clone, so the live settings or model change only when the dialog returns true.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Interop;
using Microsoft.Win32;
using DRANEZA.Common.Log;
using ZalviRa.Localization;
using ZalviRa.Models;
using ZalviRa.ViewModels;

namespace ZalviRa.Views
{
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Valid only after DataContext is set to a MainViewModel, as App does before showing the
        /// window.
        /// </summary>
        private MainViewModel ViewModel
        {
            get { return (MainViewModel)DataContext; }
        }

        private static string ProjectFilter
        {
            get { return Strings.Filter_GMProj + "|*.gmproj"; }
        }

        /// <summary>
        /// Asks to save unsaved changes; false when the user cancels.
        /// </summary>
        private bool ConfirmUnsaved()
        {
            if (!ViewModel.Modified)
                return true;
            // Yes saves and returns whether the save went through; No discards the changes and
            // goes on; Cancel or closing the box returns false.
            MessageBoxResult answer = MessageBox.Show(this, Strings.Message_Qst_UnsavedConfig, Strings.Title_Main,
                MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
            if (answer == MessageBoxResult.Yes)
                return SaveProject(false);
            return answer == MessageBoxResult.No;
        }

        private bool SaveProject(bool askName)
        {
            string fileName = ViewModel.FileName;
            // SaveAs always asks; Save asks only when the project has no file yet, and cancelling
            // the dialog returns false without saving.
            if (askName || string.IsNullOrEmpty(fileName))
            {
                SaveFileDialog dialog = new SaveFileDialog { Title = Strings.Title_SaveFileAs, Filter = ProjectFilter };
                if (dialog.ShowDialog(this) != true)
                    return false;
                fileName = dialog.FileName;
            }
            ViewModel.Save(fileName);
            return true;
        }

        private void New_Click(object sender, RoutedEventArgs e)
        {
            // The new project keeps the current voting type.
            if (!ViewModel.Run && ConfirmUnsaved())
                ViewModel.NewProject(ViewModel.VotingType);
        }

        private void Open_Click(object sender, RoutedEventArgs e)
        {
            if (ViewModel.Run || !ConfirmUnsaved())
                return;
            OpenFileDialog dialog = new OpenFileDialog { Title = Strings.Title_OpenFile, Filter = ProjectFilter };
            if (dialog.ShowDialog(this) != true)
                return;
            try
            {
                // A failed load is logged with an error message and the current project stays
                // open, since the view model replaces its model only after a successful load.
                ViewModel.Load(dialog.FileName);
            }
            catch (Exception ex)
            {
                LogManager.Logger.LogException(ex, true, Strings.Message_Err_ConfigFileLoad);
            }
        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            SaveProject(false);
        }

        private void SaveAs_Click(object sender, RoutedEventArgs e)
        {
            SaveProject(true);
        }

        private void Exit_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            if (!ConfirmUnsaved())
            {
                e.Cancel = true;
                return;
            }
            // Closing stops voting once the user has not cancelled over unsaved changes.
            ViewModel.Stop();
        }

        private void ProgramSettings_Click(object sender, RoutedEventArgs e)
        {
            ProgramSettingsModel settings = (ProgramSettingsModel)ViewModel.ProgramSettings.Clone();
            SettingsWindow dialog = new SettingsWindow(Strings.Title_ProgramSettings, settings) { Owner = this };
            if (dialog.ShowDialog() == true)
                ViewModel.ApplyProgramSettings(settings);
        }

        private void ProjectSettings_Click(object sender, RoutedEventArgs e)
        {
            if (ViewModel.Run)
                return;
            // The dialog edits a clone, so closing it without OK leaves the current model
            // untouched.
            VotingModelBase model = (VotingModelBase)ViewModel.VotingModel.Clone();
            SettingsWindow dialog = new SettingsWindow(model.Title, model) { Owner = this };
            if (dialog.ShowDialog() == true)
                ViewModel.ApplyProject(model);
        }

        private void About_Click(object sender, RoutedEventArgs e)
        {
            using (BeltaDex.Dialog about = new BeltaDex.Dialog
            {
                ProgramName = Strings.Title_Main,
                ProgramDescr = Strings.ProgramDescription
            })
            {
                about.Show(new WindowInteropHelper(this).Handle, true);
            }
        }
    }
}
