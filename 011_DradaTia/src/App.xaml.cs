/*
 * Enables Windows Forms visual styles when the WPF application object is created.
 */
using System.Windows;

namespace DradaTia
{
	public partial class App : Application
	{
		public App()
		{
			System.Windows.Forms.Application.EnableVisualStyles();
		}
	}
}
