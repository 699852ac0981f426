/*
 * Hosts the plug-in's UI and binds it to the given StaticInfoPlugin instance.
 */
using System.Windows.Controls;

namespace StaticInfoPlugin
{
    /// <summary>
    /// Логика взаимодействия для StaticInfoPluginView.xaml
    /// </summary>
    public partial class StaticInfoPluginView : UserControl
    {
        private StaticInfoPlugin _viewModel;

        public StaticInfoPlugin ViewModel {
            get { return _viewModel; }
            private set {
                _viewModel = value;
                DataContext = value;
            }
        }

        public StaticInfoPluginView(StaticInfoPlugin viewModel)
        {
            // Set before InitializeComponent so that bindings created while the XAML loads already
            // use the plug-in as their source.
            ViewModel = viewModel;
            InitializeComponent();
        }
    }
}
