/*
 * Modal dialog that shows a volleyball settings view model as its DataContext. It only reports the
 * user's choice through DialogResult; it neither commits nor rolls back, so the caller decides
 * whether to copy the model's values back.
 */
using System.Windows;
using System.Windows.Controls;
using LorriTix.ViewModels;

namespace LorriTix.Views
{
    /// <summary>
    /// Interaction logic for VolleyballSettingsView.xaml
    /// </summary>
    internal partial class VolleyballSettingsView : Window
    {
        private VolleyballSettingsViewModel _viewModel;

        public VolleyballSettingsViewModel ViewModel
        {
            get { return _viewModel; }
            // The setter is private, so the model is fixed at construction.
            private set
            {
                _viewModel = value;
                this.DataContext = _viewModel;
            }
        }

        public VolleyballSettingsView( VolleyballSettingsViewModel viewModel)
        {
            ViewModel = viewModel;
            InitializeComponent();
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            this.Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }
    }
}
