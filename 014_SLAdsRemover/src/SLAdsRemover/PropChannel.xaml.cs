/*
 * Edits one channel's settings on a working copy of its configuration. ShowInfo needs Server and
 * Process set first. It copies Process.Config into Config and fills the controls while CanInput is
 * false, so the change handlers do not write back during the fill. Afterwards each handler writes
 * an edit into Config and raises Change. Tick rebuilds the device list when the server's devices
 * change.
 */
using SLAppWork;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace SLAdsRemover
{
	/// <summary>
	/// Interaction logic for PropChannel.xaml
	/// </summary>
	public partial class PropChannel : UserControl
	{
		static TransString NoDevice = "#Device not set";
		/// <summary>
		/// Semi-transparent yellow background for devices or signals that get a non-empty usage
		/// text from the server.
		/// </summary>
		static System.Windows.Media.Brush UsedBrush = new SolidColorBrush(new System.Windows.Media.Color { A = 100, R = 255, G = 255, B = 0 }).Freezed();
		static TransString mNoSignals = "#No signals available";

		public System.Action Change; 

		public ServerConnection Server;
		public Process Process;
		public ProcessConfig Config;

		bool CanInput; 

		public PropChannel()
		{
			InitializeComponent();
		}

		void OnChange()
		{
			if (Change != null)
				Change();
		}

		public void ShowInfo()
		{
			CanInput = false;

			// Copying through ConfigString gives a separate object, so edits here leave
			// Process.Config untouched.
			Config = new ProcessConfig() { ConfigString = Process.Config.ConfigString };

			textName.Text = Config.Name;
			
			textLogo.Text = Config.Logo;

			textTask.Text = Config.Task;

			textTimeout.Text = Config.Timeout.ToIString();

			// Maps the stored rate to a combo index: 2 to 1, 4 to 2, 10 to 3. Any other value,
			// e.g. 5, selects index 0 and resets the rate to 1.
			switch(Config.PreviewRate)
			{
				case 2: comboRate.SelectedIndex = 1; break;
				case 4: comboRate.SelectedIndex = 2; break;
				case 10: comboRate.SelectedIndex = 3; break;
				default:
					comboRate.SelectedIndex = 0;
					Config.PreviewRate = 1;
					break;
			}

			ShowDeviceList();

			ShowSignals();

			CanInput = true;
		}

		private void ShowDeviceList()
		{
			CanInput = false;
			comboDeviceName.Items.Clear();

			comboDeviceName.Items.Add(new ComboBoxItem() { Content = (string)NoDevice });
			foreach (NamePair pair in Server.Devices)
			{
				// Non-empty usage text becomes the tooltip and turns on the highlight.
				string used = Server.DeviceUsed(pair.Unique, Process).NullEmpty();
				ComboBoxItem item = new ComboBoxItem()
				{
					Content = pair.User,
					ToolTip = used,
					Background = used.IsEmpty() ? null : UsedBrush
				};
				comboDeviceName.Items.Add(item);
			}
			ShowDevice();
		}

		private void ShowDevice()
		{
			CanInput = false;
			// Clearing the selection and then setting Text shows the configured device's name
			// without selecting an item. CanInput is left false here; ShowInfo and Tick set it
			// back to true.
			comboDeviceName.SelectedIndex = -1;
			comboDeviceName.Text = Config.Device.IsEmpty() ? (string)NoDevice : Server.Devices.GetUser(Config.Device);
		}

		private void ShowSignals()
		{
			listStart.Items.Clear();
			foreach (string signal in Config.StartSignals)
			{
				// Item order matches Config.StartSignals and Config.StopSignals, which
				// item_CloseClick relies on to remove entries by the same index.
				listStart.Items.Add(MakeListItem(Server.Signals.GetUser(signal)));
			}
			listStop.Items.Clear();
			foreach (string signal in Config.StopSignals)
			{
				listStop.Items.Add(MakeListItem(Server.Signals.GetUser(signal)));
			}
		}

		private object MakeListItem(string content)
		{
			ClosableListItem item = new ClosableListItem();
			item.Label.Content = content;
			item.CloseClick += new System.Action<object>(item_CloseClick);
			return item;
		}

		void item_CloseClick(object obj)
		{
			// The closed item is looked up in the start list first, then in the stop list, and
			// removed from the list and from Config at the same index.
			int index = listStart.Items.IndexOf(obj);
			if (index >= 0)
			{
				listStart.Items.RemoveAt(index);
				Config.StartSignals.RemoveAt(index);
				OnChange();
				return;
			}
			index = listStop.Items.IndexOf(obj);
			if (index >= 0)
			{
				listStop.Items.RemoveAt(index);
				Config.StopSignals.RemoveAt(index);
				OnChange();
				return;
			}
		}

		public void Tick()
		{
			CanInput = false;
			if (Server.Devices.Changed)
			{
				ShowDeviceList();
			}
			CanInput = true;
		}

		private void menuAddStart_Opened(object sender, RoutedEventArgs e)
		{
			PopulateSignals(menuAddStart);
		}

		private void menuAddStop_Opened(object sender, RoutedEventArgs e)
		{
			PopulateSignals(menuAddStop);
		}

		private void PopulateSignals(ContextMenu menu)
		{
			menu.Items.Clear();
			foreach (NamePair pair in Server.Signals)
			{
				// Signals already in either list are left out, so none can be added twice or to
				// both lists.
				if (!Config.StartSignals.Contains(pair.Unique) && !Config.StopSignals.Contains(pair.Unique))
				{
					string used = Server.SignalUsed(pair.Unique, Process).NullEmpty();
					MenuItem item = new MenuItem()
					{
						Header = pair.User,
						ToolTip = used,
						Background = used.IsEmpty() ? null : UsedBrush
					};
					item.Click += item_Click;
					menu.Items.Add(item);
				}
			}
			if (menu.Items.Count == 0)
			{
				// Placeholder with no Click handler, shown when no signal is left to add.
				menu.Items.Add(new MenuItem() { Header = (string)mNoSignals });
			}
		}

		void item_Click(object sender, RoutedEventArgs e)
		{
			string label = (string)((MenuItem)sender).Header;
			// The header text is mapped back to the unique id; a label the server no longer knows
			// is ignored.
			string unique = Server.Signals.GetUnique(label);
			if (unique == null)
				return;
			// The menu that holds the sender decides whether the signal joins the start list or
			// the stop list.
			if (menuAddStart.Items.Contains(sender))
			{
				Config.StartSignals.Include(unique);
				listStart.Items.Add(MakeListItem(label));
				OnChange();
				return;
			}
			if (menuAddStop.Items.Contains(sender))
			{
				Config.StopSignals.Include(unique);
				listStop.Items.Add(MakeListItem(label));
				OnChange();
				return;
			}
		}

		private void textName_TextChanged(object sender, TextChangedEventArgs e)
		{
			if (!CanInput)
				return;
			Config.Name = textName.Text.NotNull().Trim();
			OnChange();
		}

		private void comboDeviceName_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (!CanInput)
				return;
			ComboBoxItem item = (ComboBoxItem)comboDeviceName.SelectedItem;
			if (item == null)
				return;
			Config.Device = Server.Devices.GetUnique((string)item.Content);
			OnChange();
		}

		private void textTimeout_LostFocus(object sender, RoutedEventArgs e)
		{
			if (!CanInput)
				return;
			// Unparsable text becomes 0 and the value is clamped to 0..10000, e.g. 25000 becomes
			// 10000. The box then shows the normalized value, and Change fires only when it
			// differs from Config.Timeout.
			int value = textTimeout.Text.ToIInt(0).Limit(0, 10000);
			textTimeout.Text = value.ToIString();
			if (value == Config.Timeout)
				return;
			Config.Timeout = value;
			OnChange();
		}

		private void buttonLogoBrowse_Click(object sender, RoutedEventArgs e)
		{
			// Select writes the chosen path into Config.Logo by reference; when it returns false,
			// the box and Change are left alone.
			if (!ServerBrowseDialog.Select(Server, ref Config.Logo, Server.Config.LogoFilters))
				return;
			textLogo.Text = Config.Logo;
			OnChange();
		}

		private void buttonLogoClear_Click(object sender, RoutedEventArgs e)
		{
			textLogo.Text = Config.Logo = null;
			OnChange();
		}

		private void buttontaskBrowse_Click(object sender, RoutedEventArgs e)
		{
			if (!ServerBrowseDialog.Select(Server, ref Config.Task, Server.Config.TaskFilters))
				return;
			textTask.Text = Config.Task;
			OnChange();
		}

		private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (!CanInput)
				return;
			switch (comboRate.SelectedIndex)
			{
				case 0: Config.PreviewRate = 1; break;
				case 1: Config.PreviewRate = 2; break;
				case 2: Config.PreviewRate = 4; break;
				case 3: Config.PreviewRate = 10; break;
			}
			OnChange();
		}		
	}
}
