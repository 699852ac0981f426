/*
 * Modal dialog that edits a PlayerViewPluginModel through data binding and reports OK or Cancel
 * through DialogResult.
 */
namespace PlayerViewPluginNS {
    using System.Windows;
    using System.Windows.Controls;


    /// <summary>
    /// Interaction logic for PluginConfigDialog.xaml
    /// </summary>
    public partial class PluginConfigDialog : Window {
        private PlayerViewPluginModel _viewModel;

        private void btnOk_Click(object sender, RoutedEventArgs e) {
            this.DialogResult = true;
            this.Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e) {
            this.DialogResult = false;
            this.Close();
        }

        public PlayerViewPluginModel ViewModel {
            get {
                return this._viewModel;
            }
            private set {
                this._viewModel = value;
                this.DataContext = this._viewModel;
            }
        }

        /// <summary>
        /// The model becomes the DataContext before InitializeComponent, so the XAML bindings find
        /// it as they load.
        /// </summary>
        public PluginConfigDialog(PlayerViewPluginModel model) {
            this.ViewModel = model;
            this.InitializeComponent();
        }
    }
}
