/*
 * Modal settings window that holds the two addresses and the two clock flags as dependency
 * properties for XAML binding, along with the start and stop GPI descriptors. The OK and Cancel
 * buttons only set DialogResult and close the window. Nothing here reads or writes Settings
 * itself. The GPI button opens a nested GPIDlg and takes its descriptors only when that dialog
 * returns true.
 */
namespace LandeDex
{
	using System.Windows.Controls;
	using System.Windows;
	using WPFLocalizeExtension.Engine;
	using Model;


	#region SettingsDlg
	/// <summary>
	/// Interaction logic for SettingsDlg.xaml
	/// </summary>
	public partial class SettingsDlg : Window
	{
		public static readonly DependencyProperty DatabaseAddrProperty = DependencyProperty.Register("DatabaseAddr", typeof(string), typeof(SettingsDlg), new PropertyMetadata(string.Empty));
		public static readonly DependencyProperty VhlInfoAddrProperty = DependencyProperty.Register("VhlInfoAddr", typeof(string), typeof(SettingsDlg), new PropertyMetadata(string.Empty));
		public static readonly DependencyProperty ReverseTimeProperty = DependencyProperty.Register("ReverseTime", typeof(bool), typeof(SettingsDlg), new PropertyMetadata(false));
		/// <summary>
		/// Both flags default to false here, whatever the defaults in Settings are, until someone
		/// assigns them.
		/// </summary>
		public static readonly DependencyProperty StopTimeDuringAddTimeProperty = DependencyProperty.Register("StopTimeDuringAddTime", typeof(bool), typeof(SettingsDlg), new PropertyMetadata(false));
		public string DatabaseAddr
		{
			get { return (string)GetValue(DatabaseAddrProperty); }
			set { SetValue(DatabaseAddrProperty, value); }
		}

		public string VhlInfoAddr
		{
			get { return (string)GetValue(VhlInfoAddrProperty); }
			set { SetValue(VhlInfoAddrProperty, value); }
		}

		public bool ReverseTime
		{
			get { return (bool)GetValue(ReverseTimeProperty); }
			set { SetValue(ReverseTimeProperty, value); }
		}

		public bool StopTimeDuringAddTime
		{
			get { return (bool)GetValue(StopTimeDuringAddTimeProperty); }
			set { SetValue(StopTimeDuringAddTimeProperty, value); }
		}

		private GPIMgr _gpiMgr;
		private GPIDesc _startGPIDesc;
		private GPIDesc _stopGPIDesc;
		public GPIDesc StartGPIDesc
		{
			get { return _startGPIDesc; }
			set
			{
				_startGPIDesc = value;
			}
		}
		public GPIDesc StopGPIDesc
		{
			get { return _stopGPIDesc; }
			set
			{
				_stopGPIDesc = value;
			}
		}

		#region Construction/Destruction
		/// <summary>
		/// The GPIMgr is kept only for the GPI dialog. The two descriptors stay null until they are
		/// assigned through their properties.
		/// </summary>
		public SettingsDlg(GPIMgr gpiMgr)
		{
			_gpiMgr = gpiMgr;
			InitializeComponent();
		}
		#endregion

		#region EventHandlers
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

		private void btnConfigGPI_Click(object sender, RoutedEventArgs e)
		{
			// The nested dialog receives the inner manager and the current descriptors, which are
			// null if they were never set.
			GPIDlg gpiDlg = new GPIDlg(_gpiMgr.GpiMgr, _startGPIDesc, _stopGPIDesc);
			// The owner is the application's main window, not this settings dialog.
			gpiDlg.Owner = Application.Current.MainWindow;
			var bRes = gpiDlg.ShowDialog();
			// A null or false result leaves both descriptors untouched. Only a true result
			// replaces them with the nested dialog's.
			if (bRes.HasValue)
			{
				if (bRes.Value)
				{
					StartGPIDesc = gpiDlg.StartGPIDesc;
					StopGPIDesc = gpiDlg.StopGPIDesc;
				}
			}
		}

		#endregion EventHandlers
	}
	#endregion SettingsDlg
}
