/*
 * User control for running a match by hand: it starts and pauses the clock, moves to the next
 * period, nudges the time and edits both teams' scores, all against the shared VhlInfoInternal
 * object of the TimeMgr, which also serves as DataContext. Initialize attaches handlers to
 * TimeMgr, DatabaseMgr and GPIMgr events, and Deinitialize detaches them in reverse order, so the
 * two calls must come in pairs. Handlers that may run on other threads re-post themselves to the
 * dispatcher. Reads and writes of the scores and time lock on VhlInfoInternal itself.
 */
namespace LandeDex
{
	using Model;
	using System;
	using System.Collections.Generic;
	using System.ServiceModel;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Documents;

	#region TimeContoller
	/// <summary>
	/// Interaction logic for SimpleTimeControl.xaml
	/// </summary>
	public partial class SimpleTimeControl : UserControl
	{
		#region Private Members

		private TimeMgr _timeMgr;
		private DatabaseMgr _databaseMgr = null;
		private GPIMgr _gpiMgr;

		#endregion Private Members

		#region DependencyPropeties

		/// <summary>
		/// The control starts out as first period and paused, and keeps these values until the
		/// first status and data events arrive.
		/// </summary>
		public static readonly DependencyProperty IsFirstPeriodProperty = DependencyProperty.Register("IsFirstPeriod", typeof(bool), typeof(SimpleTimeControl), new PropertyMetadata(true));
		public static readonly DependencyProperty IsTimePausedProperty = DependencyProperty.Register("IsTimePaused", typeof(bool), typeof(SimpleTimeControl), new PropertyMetadata(true));
		public static readonly DependencyProperty Team1NameProperty = DependencyProperty.Register("Team1Name", typeof(string), typeof(SimpleTimeControl), new PropertyMetadata(string.Empty));
		public static readonly DependencyProperty Team2NameProperty = DependencyProperty.Register("Team2Name", typeof(string), typeof(SimpleTimeControl), new PropertyMetadata(string.Empty));

		public bool IsFirstPeriod
		{
			get { return (bool)GetValue(IsFirstPeriodProperty); }
			set { SetValue(IsFirstPeriodProperty, value); }
		}

		public bool IsTimePaused
		{
			get { return (bool)GetValue(IsTimePausedProperty); }
			set { SetValue(IsTimePausedProperty, value); }
		}

		public string Team1Name
		{
			get { return (string)GetValue(Team1NameProperty); }
			set { SetValue(Team1NameProperty, value); }
		}
		public string Team2Name
		{
			get { return (string)GetValue(Team2NameProperty); }
			set { SetValue(Team2NameProperty, value); }
		}
		#endregion DependencyPropeties

		#region ConstructionDestruction
		public SimpleTimeControl(TimeMgr timeMgr, DatabaseMgr databaseMgr, GPIMgr gpiMgr)
		{
			_timeMgr = timeMgr;
			_databaseMgr = databaseMgr;
			_gpiMgr = gpiMgr;
			// DataContext is assigned before InitializeComponent, so the XAML bindings resolve
			// against VhlInfoInternal as soon as the elements are created.
			DataContext = _timeMgr.VhlInfoInternal;
			InitializeComponent();
		}
		public void Initialize()
		{
			// If any manager is null, nothing is subscribed and the control gets no live updates.
			// Each call subscribes again, so a second Initialize would make every handler run
			// twice.
			if (_databaseMgr == null || _timeMgr == null || _gpiMgr == null)
			{
				return;
			}
			_timeMgr.DataUpdated += new TimeMgr.DataUpdatedHandler(TimeDataUpdated);
			_timeMgr.StatusChanged += new TimeMgr.StatusChangedHandler(TimeStatusChanged);
			_databaseMgr.DataUpdated += new DatabaseMgr.DataUpdatedHandler(OnTeamsNameUpdated);
			_gpiMgr.StartClicked += _gpiMgr_StartClicked;
			_gpiMgr.StopClicked += _gpiMgr_StopClicked;
		}

		public void Deinitialize()
		{
			if (_databaseMgr == null || _timeMgr == null || _gpiMgr == null)
			{
				return;
			}
			_gpiMgr.StopClicked -= _gpiMgr_StopClicked;
			_gpiMgr.StartClicked -= _gpiMgr_StartClicked;
			_databaseMgr.DataUpdated -= OnTeamsNameUpdated;
			_timeMgr.StatusChanged -= TimeStatusChanged;
			_timeMgr.DataUpdated -= TimeDataUpdated;
		}

		#endregion ConstructionDestruction

		#region EventHandlers

		private void TimeDataUpdated()
		{
			// marshal the request to UI thread
			if (!Dispatcher.CheckAccess())
			{
				// BeginInvoke queues the re-run and returns at once. The re-run reads the state as
				// it is when it executes, not as it was when the event fired.
				Dispatcher.BeginInvoke(new Action(() => { TimeDataUpdated(); }));
				return;
			}

			// This takes the same lock that the score buttons and up-down handlers use, so the
			// period and score values are read as one consistent set.
			lock (_timeMgr.VhlInfoInternal)
			{
				try
				{
					FillScoreCmb(cmbTeam1Score, _timeMgr.VhlInfoInternal.Period, _timeMgr.VhlInfoInternal.Team1PeriodsScore, _timeMgr.VhlInfoInternal.CurrPeriodTeam1Score);
					FillScoreCmb(cmbTeam2Score, _timeMgr.VhlInfoInternal.Period, _timeMgr.VhlInfoInternal.Team2PeriodsScore, _timeMgr.VhlInfoInternal.CurrPeriodTeam2Score);
					// If setting Value raises ValueChanged, the handler writes the same score
					// back. Its nested lock on this thread succeeds because Monitor locks are
					// re-entrant.
					upDownTeam1Score.Value = _timeMgr.VhlInfoInternal.CurrPeriodTeam1Score;
					upDownTeam2Score.Value = _timeMgr.VhlInfoInternal.CurrPeriodTeam2Score;
					// Any exception is discarded, which leaves the previous display in place.
					IsFirstPeriod = _timeMgr.VhlInfoInternal.Period == 1;
				}
				catch
				{
				}
			}
		}

		private void TimeStatusChanged(bool bStarted, bool bPaused)
		{
			// marshal the request to UI thread
			if (!Dispatcher.CheckAccess())
			{
				Dispatcher.BeginInvoke(new Action<bool, bool>((arg1, arg2) => { TimeStatusChanged(arg1, arg2); }), new object[] { bStarted, bPaused });
				return;
			}

			// Only the paused flag is shown; bStarted is not used.
			IsTimePaused = bPaused;
		}

		private void OnTeamsNameUpdated(string team1Name, string team2Name)
		{
			// marshal the request to UI thread
			if (!Dispatcher.CheckAccess())
			{
				Dispatcher.BeginInvoke(new Action<string, string>((arg1, arg2) => { OnTeamsNameUpdated(arg1, arg2); }), new object[] { team1Name, team2Name });
				return;
			}

			// update team names in ui
			if (string.Compare(Team1Name, team1Name) != 0)
			{
				Team1Name = team1Name;
			}
			if (string.Compare(Team2Name, team2Name) != 0)
			{
				Team2Name = team2Name;
			}
		}

		/// <summary>
		/// The GPI inputs are not toggles. Stop only pauses a running clock and Start only resumes
		/// a paused one, so repeated pulses do nothing.
		/// </summary>
		private void _gpiMgr_StopClicked()
		{
			if (_timeMgr == null)
			{
				return;
			}
			if (!_timeMgr.Paused)
			{
				_timeMgr.PauseTimeUpdate();
			}
		}

		private void _gpiMgr_StartClicked()
		{
			if (_timeMgr == null)
			{
				return;
			}
			if (_timeMgr.Paused)
			{
				_timeMgr.UnpauseTimeUpdate();
			}
		}

		/// <summary>
		/// In period 1 the combo shows one item built from currentScore. In later periods it shows
		/// a total item followed by one item per list entry: for example, periodsScore [2,1,0]
		/// gives Total, then P1 2, P2 1 and P3 0, four items in all, and currentScore is not used.
		/// </summary>
		private void FillScoreCmb(ComboBox cmb, int period, List<int> periodsScore, int currentScore)
		{
			int nSelIndex = cmb.SelectedIndex;
			// Clearing the items resets SelectedIndex to -1, so the index is saved first and
			// restored at the end, with 0 used when nothing was selected.
			cmb.Items.Clear();
			if (period == 1)
			{
				cmb.Items.Add(string.Format(Helper.ResolveString("RenbeNix:Strings:Cmb_Period_P"), period, currentScore));
			}
			else
			{
				cmb.Items.Add(string.Format(Helper.ResolveString("RenbeNix:Strings:Cmb_Period_Total"), Helper.GetTotalScore(periodsScore)));
				int i = 1;
				foreach (int score in periodsScore)
				{
					cmb.Items.Add(string.Format(Helper.ResolveString("RenbeNix:Strings:Cmb_Period_P"), i, score));
					++i;
				}
			}
			cmb.SelectedIndex = nSelIndex == -1 ? 0 : nSelIndex;
		}

		private void btnTimeStartStop_Click(object sender, RoutedEventArgs e)
		{
			if (_timeMgr == null)
			{
				return;
			}
			if (_timeMgr.Paused)
			{
				_timeMgr.UnpauseTimeUpdate();
			}
			else
			{
				_timeMgr.PauseTimeUpdate();
			}
		}

		private void btnPeriodNext_Click(object sender, RoutedEventArgs e)
		{
			if (_timeMgr == null)
			{
				return;
			}
			_timeMgr.StartNextPeriod(_timeMgr.VhlInfoInternal.Period + 1, false);
		}

		private void btnTeam1AddScore_Click(object sender, RoutedEventArgs e)
		{
			if (_timeMgr == null)
			{
				return;
			}
			lock (_timeMgr.VhlInfoInternal)
			{
				// Period is 1-based, so period 2 updates list index 1. The per-period entry and
				// the current-period counter are both incremented so that they stay equal.
				_timeMgr.VhlInfoInternal.Team1PeriodsScore[_timeMgr.VhlInfoInternal.Period - 1] += 1;
				_timeMgr.VhlInfoInternal.CurrPeriodTeam1Score += 1;
			}

		}

		private void btnTeam2AddScore_Click(object sender, RoutedEventArgs e)
		{
			if (_timeMgr == null)
			{
				return;
			}
			lock (_timeMgr.VhlInfoInternal)
			{
				_timeMgr.VhlInfoInternal.Team2PeriodsScore[_timeMgr.VhlInfoInternal.Period - 1] += 1;
				_timeMgr.VhlInfoInternal.CurrPeriodTeam2Score += 1;
			}
		}


		/// <summary>
		/// The dialog locks VhlInfoInternal only while it reads and writes the scores, so other
		/// threads that lock it go on while it is open.
		/// </summary>
		private void btnCorrectScore_Click(object sender, RoutedEventArgs e)
		{
			CorrectScoreDlg dlg = new CorrectScoreDlg(_timeMgr.VhlInfoInternal);
			dlg.Owner = Application.Current.MainWindow;
			dlg.ShowDialog();
		}

		private void upDownTeam1Score_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
		{
			if (_timeMgr == null)
			{
				return;
			}
			lock (_timeMgr.VhlInfoInternal)
			{
				// The Count check keeps the index in range when the list has no entry for the
				// current period. The current-period score is still updated, and an empty up-down
				// field counts as 0.
				if (_timeMgr.VhlInfoInternal.Team1PeriodsScore.Count > _timeMgr.VhlInfoInternal.Period - 1)
				{
					_timeMgr.VhlInfoInternal.Team1PeriodsScore[_timeMgr.VhlInfoInternal.Period - 1] = upDownTeam1Score.Value.HasValue ? upDownTeam1Score.Value.Value : 0;
				}
				_timeMgr.VhlInfoInternal.CurrPeriodTeam1Score = upDownTeam1Score.Value.HasValue ? upDownTeam1Score.Value.Value : 0;
			}
		}

		private void upDownTeam2Score_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
		{
			if (_timeMgr == null)
			{
				return;
			}
			lock (_timeMgr.VhlInfoInternal)
			{
				if (_timeMgr.VhlInfoInternal.Team2PeriodsScore.Count > _timeMgr.VhlInfoInternal.Period - 1)
				{
					_timeMgr.VhlInfoInternal.Team2PeriodsScore[_timeMgr.VhlInfoInternal.Period - 1] = upDownTeam2Score.Value.HasValue ? upDownTeam2Score.Value.Value : 0;
				}
				_timeMgr.VhlInfoInternal.CurrPeriodTeam2Score = upDownTeam2Score.Value.HasValue ? upDownTeam2Score.Value.Value : 0;
			}
		}


		/// <summary>
		/// While paused, this raises Time but not above the period duration: with Time 1199 and a
		/// duration of 1200 it becomes 1200, and further presses leave it at 1200. While running,
		/// it raises StartTime instead, with no upper limit.
		/// </summary>
		void TimePlus()
		{
			if (_timeMgr == null)
			{
				return;
			}
			// lock the main time object
			lock (_timeMgr.VhlInfoInternal)
			{
				if (_timeMgr.Paused)
				{
					if (_timeMgr.VhlInfoInternal.Time < _timeMgr.GetCurrentPeriodDuration())
					{
						++_timeMgr.VhlInfoInternal.Time;
					}
				}
				else
				{
					++_timeMgr.VhlInfoInternal.StartTime;
				}
			}
		}

		/// <summary>
		/// Both Time and StartTime stop at 0 and never go negative.
		/// </summary>
		void TimeMinus()
		{
			if (_timeMgr == null)
			{
				return;
			}
			// lock the main time object
			lock (_timeMgr.VhlInfoInternal)
			{
				if (_timeMgr.Paused)
				{
					if (_timeMgr.VhlInfoInternal.Time > 0)
					{
						--_timeMgr.VhlInfoInternal.Time;
					}
				}
				else
				{
					if (_timeMgr.VhlInfoInternal.StartTime > 0)
					{
						--_timeMgr.VhlInfoInternal.StartTime;
					}
				}
			}
		}

		private void btnTimePlus_Click(object sender, RoutedEventArgs e)
		{
			if (_timeMgr == null)
			{
				return;
			}
			// In reverse-time mode the plus and minus buttons swap the actions they call.
			if (_timeMgr.VhlInfoInternal.IsReverseTime)
			{
				TimeMinus();
			}
			else
			{
				TimePlus();
			}
		}

		private void btnTimeMinus_Click(object sender, RoutedEventArgs e)
		{
			if (_timeMgr == null)
			{
				return;
			}
			if (_timeMgr.VhlInfoInternal.IsReverseTime)
			{
				TimePlus();
			}
			else
			{
				TimeMinus();
			}
		}


		private void btnTimeCorrect_Click(object sender, RoutedEventArgs e)
		{
			if (_timeMgr == null)
			{
				return;
			}
			// lock the main time object
			lock (_timeMgr.VhlInfoInternal)
			{
				CorrectTimeDlg dlg = new CorrectTimeDlg(_timeMgr);
				dlg.Owner = Application.Current.MainWindow;
				dlg.ShowDialog();
			}
		}

		private void btnShootouts_Click(object sender, RoutedEventArgs e)
		{
		}

		private void btnSetMaxAddTime_Click(object sender, RoutedEventArgs e)
		{
			// No lock is taken here; the dialog works directly on the TimeMgr.
			var dlg = new MaxAddTimeDlg(_timeMgr);
			dlg.Owner = Application.Current.MainWindow;
			dlg.ShowDialog();
		}

		#endregion EventHandlers
	}
	#endregion TimeController
}
