/*
 * Dialog for editing the special buttons. Assigning a view model opens an edit session on it. OK
 * commits that session with EndEdit and returns true; Cancel rolls it back with CancelEdit and
 * returns false.
 */
using System.Windows;
using System.Windows.Controls;
using LorriTix.ViewModels;

namespace LorriTix.Views
{
    /// <summary>
    /// Interaction logic for SpecialButtonsConfigView.xaml
    /// </summary>
    internal partial class SpecialButtonsConfigView : Window
    {
        SpecialButtonsConfigViewModel _viewModel;

        private SpecialButtonsConfigViewModel ViewModel
        {
            get { return _viewModel; }
            set
            {
                // An edit session still open on the previous model is rolled back before the
                // switch, so no model stays in edit state once it is no longer shown.
                _viewModel?.CancelEdit();
                _viewModel = value;
                _viewModel?.BeginEdit();
                this.DataContext = _viewModel;
            }
        }

        public SpecialButtonsConfigView(SpecialButtonsConfigViewModel viewModel)
        {
            ViewModel = viewModel;
            InitializeComponent();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            ViewModel?.CancelEdit();
            DialogResult = false;
            this.Close();
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            ViewModel?.EndEdit();
            DialogResult = true;
            this.Close();
        }
    }
}
