/*
 * Window that shows a PluginRuntimeConfigViewModel and reports the user's choice through
 * DialogResult: OK sets it to true and Cancel to false, then each closes the window.
 */
using System;
using System.Windows;

namespace StaticInfoPlugin
{
    public partial class PluginRuntimeConfigView : Window
    {
        private PluginRuntimeConfigViewModel _viewModel;
        public PluginRuntimeConfigViewModel ViewModel
        {
            get
            {
                return _viewModel;
            }
            private set
            {
                _viewModel   = value;
                DataContext = _viewModel;
            }
        }

        public PluginRuntimeConfigView(PluginRuntimeConfigViewModel vm)
        {
            if(vm == null)
            {
                throw new ArgumentNullException("View model must not be null");
            }
            // The view model becomes the DataContext before InitializeComponent, so bindings
            // created while the XAML loads already find it.
            ViewModel = vm;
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
    }
}
