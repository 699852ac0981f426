/*
 * A modal settings window that exposes the addresses and board flags as dependency properties for
 * XAML binding. It also holds the start and stop GPI descriptors and edits them in a GPIDlg built
 * on the GPIMgr's COM object. Values placed in these properties before the dialog is shown are the
 * ones it starts from. The Ok button ends the dialog with DialogResult true, and Cancel ends it
 * with false.
 */
using System.Windows;
using System.Windows.Controls;
using SLGetVHLInfoNS;
using CalroZo;

namespace PriroRex
{
	public partial class SettingsDlg : Window
	{
		/// <summary>
		/// Registered so XAML can bind to it; it reads as an empty string until set.
		/// </summary>
		public static readonly DependencyProperty DatabaseAddrProperty =
			DependencyProperty.Register("DatabaseAddr", typeof(string),
				typeof(SettingsDlg), new PropertyMetadata(string.Empty));
		public string DatabaseAddr
		{
			get { return (string) GetValue(DatabaseAddrProperty); }
			set { SetValue(DatabaseAddrProperty, value); }
		}
		
		public static readonly DependencyProperty VhlInfoAddrProperty =
			DependencyProperty.Register("VhlInfoAddr", typeof(string),
				typeof(SettingsDlg), new PropertyMetadata(string.Empty));
		public string VhlInfoAddr
		{
			get { return (string) GetValue(VhlInfoAddrProperty); }
			set { SetValue(VhlInfoAddrProperty, value); }
		}

		/// <summary>
		/// Board flags read as false until set.
		/// </summary>
		public static readonly DependencyProperty UseBoardProperty =
			DependencyProperty.Register(
				"UseBoard", typeof( bool ), typeof( SettingsDlg ),
				new PropertyMetadata( false ) );
		public bool UseBoard
		{
			get
			{
				return (bool)this.GetValue( UseBoardProperty );
			}
			set
			{
				this.SetValue( UseBoardProperty, value );
			}
		}
		
		public static readonly DependencyProperty UseBoardsGoalsProperty =
			DependencyProperty.Register(
				"UseBoardsGoals", typeof( bool ), typeof( SettingsDlg ),
				new PropertyMetadata( false ) );
		public bool UseBoardsGoals
		{
			get
			{
				return (bool)this.GetValue( UseBoardsGoalsProperty );
			}
			set
			{
				this.SetValue( UseBoardsGoalsProperty, value );
			}
		}

		public static readonly DependencyProperty UseBoardsPenaltiesProperty =
			DependencyProperty.Register(
				"UseBoardsPenalties", typeof( bool ), typeof( SettingsDlg ),
				new PropertyMetadata( false ) );
		public bool UseBoardsPenalties
		{
			get
			{
				return (bool)this.GetValue( UseBoardsPenaltiesProperty );
			}
			set
			{
				this.SetValue( UseBoardsPenaltiesProperty, value );
			}
		}

		public static readonly DependencyProperty UsePenaltyIDProperty =
			DependencyProperty.Register(
				"UsePenaltyID", typeof( bool ), typeof( SettingsDlg ),
				new PropertyMetadata( false ) );
		public bool UsePenaltyID
		{
			get
			{
				return (bool)this.GetValue( UsePenaltyIDProperty );
			}
			set
			{
				this.SetValue( UsePenaltyIDProperty, value );
			}
		}

		/// <summary>
		/// Обёртка для работы с gpi
		/// </summary>
		private GPIMgr _gpiMgr = null;
		
		/// <summary>
		/// Null unless set before the GPI button is used; btnConfigGPI_Click passes whatever is
		/// here to GPIDlg.
		/// </summary>
		private GPIDesc _startGPIDesc = null;
		public GPIDesc StartGPIDesc
		{
			get { return _startGPIDesc; }
			set { _startGPIDesc = value; }
		}
		
		private GPIDesc _stopGPIDesc = null;
		public GPIDesc StopGPIDesc
		{
			get { return _stopGPIDesc; }
			set { _stopGPIDesc = value; }
		}
		
		/// <summary>
		/// The manager is used only for its COM object, which GpiMgr returns as null when that
		/// object could not be created.
		/// </summary>
		public SettingsDlg(GPIMgr gpiMgr)
		{
			_gpiMgr = gpiMgr;
			InitializeComponent();
		}
		

		private void btnOk_Click(object sender, RoutedEventArgs e)
		{
			// On a window shown with ShowDialog, setting DialogResult also decides what ShowDialog
			// returns; it throws if the window was opened with Show.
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
			GPIDlg dlg = new GPIDlg(_gpiMgr.GpiMgr, _startGPIDesc, _stopGPIDesc);
			// The GPI dialog is owned by the application's main window, not by this dialog.
			dlg.Owner = Application.Current.MainWindow;
			bool? result = dlg.ShowDialog();
			// ShowDialog returns a nullable bool; only an explicit true takes the edited
			// descriptors, so Cancel or closing the window keeps the previous ones.
			if(result.HasValue && result.Value)
			{
				_startGPIDesc = dlg.StartGPIDesc;
				_stopGPIDesc = dlg.StopGPIDesc;
			}
		}
	}
}
