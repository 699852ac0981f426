/*
 * Optional plugin contract to show a preview inside a parent control, hide it, and ask whether it
 * is shown.
 */
using System.Windows.Controls;

namespace TitlePluginsInterfaces
{
	public interface ITitlePluginWithPreview
	{
		void ShowPreview(UserControl parent);
		void HidePreview();
		bool IsShowPreview();
	}
}
