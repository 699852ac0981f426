/*
 * Shows either a cloned program settings object or a cloned voting model as DataContext under a
 * given title, and closes with a true DialogResult on OK.
 */
using System.Windows;
using Microsoft.Win32;
using ZalviRa.Localization;
using ZalviRa.Models;

namespace ZalviRa.Views
{
    /// <summary>
    /// Edits a copy of the program settings or of the project's voting model; OK hands it back.
    /// </summary>
    public partial class SettingsWindow : Window
    {
        public SettingsWindow()
        {
            InitializeComponent();
        }

        internal SettingsWindow(string title, object model)
            : this()
        {
            Title = title;
            DataContext = model;
        }

        private void StatisticFile_Click(object sender, RoutedEventArgs e)
        {
            // The model comes from the clicked element's DataContext, so this handler only works
            // where that context is a VotingModelBase.
            VotingModelBase model = (VotingModelBase)((FrameworkElement)sender).DataContext;
            // OverwritePrompt is off, so choosing an existing statistic file is accepted without a
            // question.
            SaveFileDialog dialog = new SaveFileDialog
            {
                Title = Strings.Title_SelectSLTelephoneFile,
                Filter = Strings.Filter_Stat + "|*.mst",
                FileName = model.StatisticFileName,
                OverwritePrompt = false
            };
            if (dialog.ShowDialog(this) == true)
                model.StatisticFileName = dialog.FileName;
        }

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
