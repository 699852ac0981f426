/*
 * Manages the penalty list kept in a TimeMgr's VhlInfoInternal. It adds a penalty for either team
 * with a length picked from a combo box, removes one, shifts one's start, and corrects its time or
 * player number through modal dialogs. The list view shows the shared PenaltiesInternal collection
 * directly. After each edit, VhlInfoInternal or a follow-up ProcessPenaltiesTimes or
 * UpdatePenaltyNumber call recomputes derived data. Initialize subscribes to StatusChanged so
 * IsTimePaused follows the clock, and Deinitialize removes that handler. Every click handler
 * swallows exceptions, so a failed edit shows no error.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace PriroRex
{
	/// <summary>
	/// Interaction logic for SimplePenaltyControl.xaml
	/// </summary>
	public partial class SimplePenaltyControl : UserControl
	{
		#region Dependency property

		public bool IsTimePaused
		{
			get { return (bool)GetValue(IsTimePausedProperty); }
			set { SetValue(IsTimePausedProperty, value); }
		}
		/// <summary>
		/// Starts as true and only changes when the first StatusChanged notification is handled.
		/// </summary>
		public static readonly DependencyProperty IsTimePausedProperty = DependencyProperty.Register("IsTimePaused", typeof(bool),
			typeof(SimplePenaltyControl), new PropertyMetadata(true));

		public bool UseLocalPenalties
		{
			get { return (bool)GetValue(UseLocalPenaltiesProperty); }
			set { SetValue(UseLocalPenaltiesProperty, value); }
		}	
		public static readonly DependencyProperty UseLocalPenaltiesProperty = DependencyProperty.Register("UseLocalPenalties", typeof(bool),
			typeof(SimplePenaltyControl), new PropertyMetadata(true));

		public bool UsePenaltyID
		{
			get { return (bool)GetValue(UsePenaltyIDProperty); }
			set { SetValue(UsePenaltyIDProperty, value); }
		}
		public static readonly DependencyProperty UsePenaltyIDProperty = DependencyProperty.Register("UsePenaltyID", typeof(bool),
			typeof(SimplePenaltyControl), new PropertyMetadata(false));

		#endregion

		private TimeMgr _timeMgr;
		private DatabaseMgr _databaseMgr;

		/// <summary>
		/// Both flags are stored in dependency properties before InitializeComponent runs. The list
		/// then gets the same penalty collection that other controls built on this TimeMgr use.
		/// </summary>
		public SimplePenaltyControl(TimeMgr timeMgr, DatabaseMgr databaseMgr, bool bUseLocalPenalties, bool bUsePenaltyID)
		{
			_timeMgr = timeMgr;
			_databaseMgr = databaseMgr;
			UseLocalPenalties = bUseLocalPenalties;
			UsePenaltyID = bUsePenaltyID;
			InitializeComponent();
			listViewPen.ItemsSource = _timeMgr.VhlInfoInternal.PenaltiesInternal;
			InitializeCtrls();
		}

		private void InitializeCtrls()
		{
			FillPenTimeCmb(cmbTeam1PenTime);
			FillPenTimeCmb(cmbTeam2PenTime);
		}

		private void FillPenTimeCmb(ComboBox cmb)
		{
			// Choices are minute counts stored as strings, which AddPenalty parses back. Setting
			// index 0 makes "2" the default for both teams.
			cmb.Items.Add("2");
			cmb.Items.Add("4");
			cmb.Items.Add("5");
			cmb.Items.Add("10");
			cmb.SelectedIndex = 0;
		}

		public void Initialize()
		{
			if (_databaseMgr == null || _timeMgr == null)
				return;

			_timeMgr.StatusChanged += TimeStatusChanged;
		}

		public void Deinitialize()
		{
			if (_databaseMgr == null)
				return;
			_timeMgr.StatusChanged -= TimeStatusChanged;
		}

		private void TimeStatusChanged(bool bStarted, bool bPaused)
		{
			if (!Dispatcher.CheckAccess())
			{
				// Both flags are boxed into an argument array so the re-queued call on the
				// dispatcher receives the same values.
				Dispatcher.BeginInvoke(new Action<bool, bool>((arg1, arg2) => TimeStatusChanged(arg1, arg2)), new object[] { bStarted, bPaused });
				return;
			}
			IsTimePaused = bPaused;
		}

		private void AddPenalty(bool bTeam2)
		{
			if (_timeMgr == null) return;
			int nPlayerNumber = 0;
			// With player IDs on, a dialog seeded with -1 asks for the number, and cancelling or
			// closing it adds no penalty. Otherwise the number stays 0.
			if (UsePenaltyID)
			{
				PenaltyNumberDlg wndPenNumber = new PenaltyNumberDlg(-1) { Owner = Application.Current.MainWindow };
				bool? res = wndPenNumber.ShowDialog();
				if (!res.HasValue || !res.Value)
					return;
				nPlayerNumber = wndPenNumber.PlayerNumber;
			}

			lock (_timeMgr.VhlInfoInternal)
			{
				string sPlayer = String.Empty;
				if (_databaseMgr != null)
				{
					// The name comes from the team's table row, Team1 or Team2 by side, and stays
					// empty when there is no database manager.
					sPlayer = bTeam2 ? _databaseMgr.Team2TableRowDesc.Name : _databaseMgr.Team1TableRowDesc.Name;
				}

				int nMinutes = 0;
				ComboBox cmbPenTime = bTeam2 ? cmbTeam2PenTime : cmbTeam1PenTime;
				// Falls back to two minutes when nothing is selected or the selected text is not
				// an integer.
				if (cmbPenTime.SelectedItem == null || !Int32.TryParse(cmbPenTime.SelectedItem.ToString(), out nMinutes))
					nMinutes = 2;
				// Team 1 passes true as the first argument, hence the negation. The length is the
				// minutes times Helper.SecondsInMinutes, rounded: choosing "5" gives Math.Round(5
				// * Helper.SecondsInMinutes). The start is the current ForwardTime, also rounded.
				_timeMgr.VhlInfoInternal.AddPenalty(!bTeam2, sPlayer, nPlayerNumber, Math.Round(nMinutes * Helper.SecondsInMinutes), Math.Round(_timeMgr.VhlInfoInternal.ForwardTime), false);
			}
		}

		private void RemovePenalty(PenaltyInfoInternal penInfo)
		{
			if (penInfo == null || _timeMgr == null) return;
			_timeMgr.VhlInfoInternal.RemovePenalty(penInfo);
		}

		private void PlusSecPen(PenaltyInfoInternal penInfo)
		{
			if (penInfo == null || _timeMgr == null) return;
			// Moves the start one unit later, then recomputes all penalty times from the new
			// start. MinusSecPen does the same in the other direction.
			penInfo.StartTime++;
			_timeMgr.VhlInfoInternal.ProcessPenaltiesTimes();
		}

		private void MinusSecPen(PenaltyInfoInternal penInfo)
		{
			if (penInfo == null || _timeMgr == null) return;
			penInfo.StartTime--;
			_timeMgr.VhlInfoInternal.ProcessPenaltiesTimes();
		}

		private void CorrectPenaltyTime(PenaltyInfoInternal penInfo)
		{
			if (penInfo == null || _timeMgr == null) return;
			// The dialog gets the penalty object itself along with the TimeMgr.
			CorrectPenaltyTimeDlg wndCorrTime = new CorrectPenaltyTimeDlg(_timeMgr, penInfo) { Owner = Application.Current.MainWindow };
			bool? res = wndCorrTime.ShowDialog();
			if (res.HasValue && res.Value)
			{
				// Times are recomputed only when the dialog returns true. A cancelled or closed
				// dialog triggers no recompute.
				_timeMgr.VhlInfoInternal.ProcessPenaltiesTimes();
			}
		}

		#region Click Handlers
		private void btnTeam1AddPen_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				AddPenalty(bTeam2: false);
			}
			catch { }
		}

		private void btnTeam2AddPen_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				AddPenalty(bTeam2: true);
			}
			catch { }
		}

		private void btnRemovePen_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				// The remove, correct and plus/minus handlers all act on the list's selected row.
				// With no row selected, the cast gives null and the helper returns at its null
				// check.
				PenaltyInfoInternal selectedPen = listViewPen.SelectedItem as PenaltyInfoInternal;
				RemovePenalty(selectedPen);
			}
			catch { }
		}

		private void btnCorrectPenTime_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				PenaltyInfoInternal selectedPen = listViewPen.SelectedItem as PenaltyInfoInternal;
				CorrectPenaltyTime(selectedPen);
			}
			catch { }
		}

		private void btnTimeMinus_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				PenaltyInfoInternal selectedPen = listViewPen.SelectedItem as PenaltyInfoInternal;
				MinusSecPen(selectedPen);
			}
			catch { }
		}

		private void btnTimePlus_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				PenaltyInfoInternal selectedPen = listViewPen.SelectedItem as PenaltyInfoInternal;
				PlusSecPen(selectedPen);
			}
			catch { }
		}

		private void btnCorrectPenNumber_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				PenaltyInfoInternal selectedPen = listViewPen.SelectedItem as PenaltyInfoInternal;
				CorrectPenaltyNumber(selectedPen);
			}
			catch { }
		}

		private void CorrectPenaltyNumber(PenaltyInfoInternal penInfo)
		{
			if (penInfo == null || _timeMgr == null) return;
			// The dialog opens with the penalty's current number.
			PenaltyNumberDlg wndPenNumber = new PenaltyNumberDlg(penInfo.PlayerNumber) { Owner = Application.Current.MainWindow };
			bool? res = wndPenNumber.ShowDialog();
			if (res.HasValue && res.Value)
			{
				penInfo.PlayerNumber = wndPenNumber.PlayerNumber;
				// Recomputes dependent data after the number changes. A cancelled dialog leaves
				// the number as it was.
				_timeMgr.VhlInfoInternal.UpdatePenaltyNumber();
			}
		}

		#endregion
	}
}
