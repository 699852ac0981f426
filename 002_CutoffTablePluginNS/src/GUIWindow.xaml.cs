/*
 * Code-behind for a small control whose two buttons step the plugin's table backward or forward by
 * calling NextStep with false or true; while the plugin is null, the clicks do nothing.
 */
using System.Windows;
using System.Windows.Controls;

namespace CutoffTablePluginNS
{
    /// <summary>
    /// Interaction logic for GUIWindow.xaml
    /// </summary>
    internal partial class GUIWindow : UserControl
    {
        public CutoffTablePlugin TitlePlugin => _titlePlugin;

        private CutoffTablePlugin _titlePlugin;

        public GUIWindow(CutoffTablePlugin titlePlugin)
        {
            InitializeComponent();
            _titlePlugin = titlePlugin;
        }

        private void btnPrev_Click(object sender, RoutedEventArgs e)
        {
            _titlePlugin?.NextStep(false);
        }

        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            _titlePlugin?.NextStep(true);
        }
    }
}
