using System.Collections.Generic;
using System.Windows;
using SLGraphClient;

namespace DradaTia
{
	/// <summary>
	/// Lists the licences a graph server holds, as the server last reported them.
	/// </summary>
	public partial class LicencesWindow : Window
	{
		public LicencesWindow(SLGServer server)
		{
			InitializeComponent();

			Title = string.Format(StringResources.LicencesMenu, server.Name).TrimEnd('.');
			server.UpdateLicences();
			IEnumerator<SLGLicence> enumerator = server.GetLicencesEnumerator();
			enumerator.Reset();
			while (enumerator.MoveNext())
			{
				_licencesListView.Items.Add(enumerator.Current);
			}
		}
	}
}
