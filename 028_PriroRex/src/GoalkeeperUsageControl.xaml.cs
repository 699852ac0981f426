/*
 * Lets the operator pick one of four mutually exclusive goalkeeper modes, or regular play with an
 * optional non-stop display, and pushes the choice into the shared TimeMgr data. It also shows the
 * non-stop time as mm:ss whenever TimeMgr raises DataUpdated. Initialize subscribes to that event
 * and Deinitialize unsubscribes, so the two calls must be paired. All reads and writes of
 * VhlInfoInternal lock on that object, which is the lock the time updates also use.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using SLGetVHLInfoNS;

namespace PriroRex
{
	/// <summary>
	/// Interaktionslogik für GoalkeeperUsageControl.xaml
	/// </summary>
	public partial class GoalkeeperUsageControl : UserControl
	{
		/// <summary>
		/// Current mode. Written to VhlInfoInternal only by UpdateGoalkeeperUsage.
		/// </summary>
		private enumGoalkeeperUsage _goalkeeperUsage;
		private bool _showNonStop;
		/// <summary>
		/// Previous non-stop time, used to detect when the counter goes backwards.
		/// </summary>
		private double _lastNonStopTime;
		private TimeMgr _timeMgr;

		public GoalkeeperUsageControl(TimeMgr timeMgr)
		{
			_timeMgr = timeMgr;
			InitializeComponent();
		}

		public void Initialize()
		{
			if (_timeMgr == null)
			{
				return;
			}

			_timeMgr.DataUpdated += TimeDataUpdated;
		}

		public void Deinitialize()
		{
			if (_timeMgr == null)
			{
				return;
			}

			_timeMgr.DataUpdated -= TimeDataUpdated;
		}

		#region events
		/// <summary>
		/// Moves itself onto the UI thread with BeginInvoke and returns. The lock and the control
		/// updates therefore always run on the dispatcher thread. Any exception inside the lock is
		/// swallowed.
		/// </summary>
		private void TimeDataUpdated()
		{
			// may be called from outside the UI thread
			if (!Dispatcher.CheckAccess())
			{
				Dispatcher.BeginInvoke((Action)(() => { TimeDataUpdated(); }));
				return;
			}

			lock (_timeMgr.VhlInfoInternal)
			{
				try
				{
					UpdateNonStopTime(_timeMgr.VhlInfoInternal.NonStopTime);
				}
				catch
				{
					// ignore errors
				}
			}
		}

		/// <summary>
		/// Unchecks the other three mode boxes and the non-stop box. The mode is assigned after
		/// those unchecks, so it ends as this mode whatever other handlers the unchecks raise. The
		/// other three Set handlers follow the same pattern for their own mode.
		/// </summary>
		private void Team1SetWG(object sender, RoutedEventArgs e)
		{
			if (checkTeam2WithoutGoalkeeper.IsChecked.GetValueOrDefault())
			{
				checkTeam2WithoutGoalkeeper.IsChecked = false;
			}
			if (checkTeam1DelayedPenalty.IsChecked.GetValueOrDefault())
			{
				checkTeam1DelayedPenalty.IsChecked = false;
			}
			if (checkTeam2DelayedPenalty.IsChecked.GetValueOrDefault())
			{
				checkTeam2DelayedPenalty.IsChecked = false;
			}
			if (checkShowNonStop.IsChecked.GetValueOrDefault())
			{
				checkShowNonStop.IsChecked = false;
			}

			_goalkeeperUsage = enumGoalkeeperUsage.WithoutGoalkeeperTeam1;
			_showNonStop = false;
			checkShowNonStop.IsEnabled = false;

			UpdateGoalkeeperUsage();
		}

		private void Team2SetWG(object sender, RoutedEventArgs e)
		{
			if (checkTeam1WithoutGoalkeeper.IsChecked.GetValueOrDefault())
			{
				checkTeam1WithoutGoalkeeper.IsChecked = false;
			}
			if (checkTeam1DelayedPenalty.IsChecked.GetValueOrDefault())
			{
				checkTeam1DelayedPenalty.IsChecked = false;
			}
			if (checkTeam2DelayedPenalty.IsChecked.GetValueOrDefault())
			{
				checkTeam2DelayedPenalty.IsChecked = false;
			}
			if (checkShowNonStop.IsChecked.GetValueOrDefault())
			{
				checkShowNonStop.IsChecked = false;
			}

			_goalkeeperUsage = enumGoalkeeperUsage.WithoutGoalkeeperTeam2;
			_showNonStop = false;
			checkShowNonStop.IsEnabled = false;

			UpdateGoalkeeperUsage();
		}

		private void Team1SetDP(object sender, RoutedEventArgs e)
		{
			if (checkTeam1WithoutGoalkeeper.IsChecked.GetValueOrDefault())
			{
				checkTeam1WithoutGoalkeeper.IsChecked = false;
			}
			if (checkTeam2WithoutGoalkeeper.IsChecked.GetValueOrDefault())
			{
				checkTeam2WithoutGoalkeeper.IsChecked = false;
			}
			if (checkTeam2DelayedPenalty.IsChecked.GetValueOrDefault())
			{
				checkTeam2DelayedPenalty.IsChecked = false;
			}
			if (checkShowNonStop.IsChecked.GetValueOrDefault())
			{
				checkShowNonStop.IsChecked = false;
			}

			_goalkeeperUsage = enumGoalkeeperUsage.DelayedPenaltyTeam1;
			_showNonStop = false;
			checkShowNonStop.IsEnabled = false;

			UpdateGoalkeeperUsage();
		}

		private void Team2SetDP(object sender, RoutedEventArgs e)
		{
			if (checkTeam1WithoutGoalkeeper.IsChecked.GetValueOrDefault())
			{
				checkTeam1WithoutGoalkeeper.IsChecked = false;
			}
			if (checkTeam2WithoutGoalkeeper.IsChecked.GetValueOrDefault())
			{
				checkTeam2WithoutGoalkeeper.IsChecked = false;
			}
			if (checkTeam1DelayedPenalty.IsChecked.GetValueOrDefault())
			{
				checkTeam1DelayedPenalty.IsChecked = false;
			}
			if (checkShowNonStop.IsChecked.GetValueOrDefault())
			{
				checkShowNonStop.IsChecked = false;
			}

			_goalkeeperUsage = enumGoalkeeperUsage.DelayedPenaltyTeam2;
			_showNonStop = false;
			checkShowNonStop.IsEnabled = false;

			UpdateGoalkeeperUsage();
		}

		/// <summary>
		/// Restores Regular mode and enables the non-stop box again. It leaves _showNonStop
		/// unchanged, so non-stop stays off until the box is checked again.
		/// </summary>
		private void ClearWGandDP(object sender, RoutedEventArgs e)
		{
			checkShowNonStop.IsEnabled = true;

			_goalkeeperUsage = enumGoalkeeperUsage.Regular;

			UpdateGoalkeeperUsage();
		}

		private void NonStopOn(object sender, RoutedEventArgs e)
		{
			// Refuses non-stop while any mode box is checked. This also covers the case where the
			// non-stop box got checked before being disabled.
			if (checkTeam1WithoutGoalkeeper.IsChecked.GetValueOrDefault() || checkTeam2WithoutGoalkeeper.IsChecked.GetValueOrDefault()
				|| checkTeam1DelayedPenalty.IsChecked.GetValueOrDefault() || checkTeam2DelayedPenalty.IsChecked.GetValueOrDefault())
			{
				// in case user tries with on/off handling handling to cicumvent it
				checkShowNonStop.IsChecked = false;
				_showNonStop = false;
			}
			else
			{
				_showNonStop = true;
			}

			UpdateGoalkeeperUsage();
		}

		private void NonStopOff(object sender, RoutedEventArgs e)
		{
			_showNonStop = false;

			UpdateGoalkeeperUsage();
		}

		public bool NonStopEnable
		{
			get
			{
				// A check box in the indeterminate (null) state counts as not cleared, so the
				// result is then false.
				return (checkTeam1WithoutGoalkeeper.IsChecked == false &&
						checkTeam2WithoutGoalkeeper.IsChecked == false &&
						checkTeam1DelayedPenalty.IsChecked == false &&
						checkTeam2DelayedPenalty.IsChecked == false);
			}
		}

		#endregion

		#region update methods

		/// <summary>
		/// Without a TimeMgr, the choices are kept only in the fields.
		/// </summary>
		private void UpdateGoalkeeperUsage()
		{
			if (_timeMgr != null)
			{
				lock (_timeMgr.VhlInfoInternal)
				{
					_timeMgr.VhlInfoInternal.GoalkeeperUsage = _goalkeeperUsage;
					_timeMgr.VhlInfoInternal.ShowNonStop = _showNonStop;
				}
			}
		}

		private void UpdateNonStopTime(double time)
		{
			// track player not to have it switched on again
			if (time < _lastNonStopTime - 0.001)
			{
				checkShowNonStop.IsChecked = false;
			}

			_lastNonStopTime = time;

			// Takes the whole seconds from VhlInfoInternal directly. For example, 125.7 becomes
			// 125 s and is shown as "02:05".
			TimeSpan tsTime = new TimeSpan(0, 0, (int)_timeMgr.VhlInfoInternal.NonStopTime);

			txtNonStopTime.Text = string.Format("{0}:{1}", tsTime.Minutes.ToString("00"),
					tsTime.Seconds.ToString("00"));
		}
		#endregion

	}
}
