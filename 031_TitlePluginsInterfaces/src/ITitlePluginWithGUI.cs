/*
 * Optional plugin contract that returns the plugin's own WPF user control.
 */
using System.Windows.Controls;

namespace TitlePluginsInterfaces
{
    public interface ITitlePluginWithGUI
	{
		void GetGUIControl(out UserControl guiWnd);
	}
}
