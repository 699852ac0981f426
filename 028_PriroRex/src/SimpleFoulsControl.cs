/*
 * Shows and edits the two teams' foul counts held on a TimeMgr's VhlInfoInternal object, which is
 * also the control's DataContext. Buttons and up-down controls change the counts while holding a
 * lock on that object. After Initialize subscribes to DataUpdated, each update copies the counts
 * back into the two up-down controls on the UI thread. Deinitialize removes the subscription, so
 * the two calls are meant to be made as a pair.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace PriroRex
{
	/// <summary>
	/// Interaction logic for SimpleFoulsControl.xaml
	/// </summary>
	public partial class SimpleFoulsControl : UserControl
	{
		private TimeMgr _timeMgr;

		public SimpleFoulsControl(TimeMgr timeMgr)
		{
			InitializeComponent();
			_timeMgr = timeMgr;
			// DataContext is the shared VhlInfoInternal, the same object every handler below locks
			// before reading or writing counts.
			DataContext = _timeMgr.VhlInfoInternal;
		}

		public void Initialize()
		{
			if (_timeMgr == null) return;
			_timeMgr.DataUpdated += TimeDataUpdated;
		}

		public void Deinitialize()
		{
			if (_timeMgr == null) return;
			_timeMgr.DataUpdated -= TimeDataUpdated;
		}

		private void TimeDataUpdated()
		{
			// DataUpdated can arrive off the UI thread. In that case the call is queued on the
			// dispatcher and this method runs again there, because the up-down controls may only
			// be touched on their own thread.
			if (!Dispatcher.CheckAccess())
			{
				Dispatcher.BeginInvoke(new Action(() => TimeDataUpdated()));
				return;
			}
			// C# lock is reentrant, so if setting Value raises ValueChanged on this thread, that
			// handler's nested lock on the same object does not block.
			lock (_timeMgr.VhlInfoInternal)
			{
				// Any exception while setting the controls is swallowed, so a failed refresh
				// leaves the previous values on screen.
				try
				{
					upDownTeam1Fouls.Value = _timeMgr.VhlInfoInternal.Team1Fouls;
					upDownTeam2Fouls.Value = _timeMgr.VhlInfoInternal.Team2Fouls;
				}
				catch { }
			}
		}
		#region Click Handlers/ValueChanged

		private void upDownTeam1Fouls_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
		{
			if (_timeMgr == null) return;
			lock (_timeMgr.VhlInfoInternal)
			{
				// An empty up-down value is stored as zero rather than left unchanged.
				_timeMgr.VhlInfoInternal.Team1Fouls = (upDownTeam1Fouls.Value.HasValue) ? upDownTeam1Fouls.Value.Value : 0;
			}
		}

		private void upDownTeam2Fouls_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
		{
			if (_timeMgr == null) return;
			lock (_timeMgr.VhlInfoInternal)
			{
				_timeMgr.VhlInfoInternal.Team2Fouls = (upDownTeam2Fouls.Value.HasValue) ? upDownTeam2Fouls.Value.Value : 0;
			}
		}

		private void btnResetTeam1Fouls_Click(object sender, RoutedEventArgs e)
		{
			if (_timeMgr == null) return;
			lock (_timeMgr.VhlInfoInternal)
			{
				_timeMgr.VhlInfoInternal.Team1Fouls = 0;
			}
		}

		private void btnTeam1FoulsMinus_Click(object sender, RoutedEventArgs e)
		{
			if (_timeMgr == null) return;
			lock (_timeMgr.VhlInfoInternal)
			{
				// Decrement stops at zero: with Team1Fouls at 0 the click does nothing.
				if (_timeMgr.VhlInfoInternal.Team1Fouls > 0) _timeMgr.VhlInfoInternal.Team1Fouls--;
			}
		}

		private void btnTeam1FoulsPlus_Click(object sender, RoutedEventArgs e)
		{
			if (_timeMgr == null) return;
			lock (_timeMgr.VhlInfoInternal)
			{
				// Increment is clamped to MaxFoulsCount: when Team1Fouls already equals it, the
				// click does nothing. The team 2 buttons below follow the same bounds.
				if (_timeMgr.VhlInfoInternal.Team1Fouls < _timeMgr.VhlInfoInternal.MaxFoulsCount) _timeMgr.VhlInfoInternal.Team1Fouls++;
			}
		}

		private void btnTeam2FoulsPlus_Click(object sender, RoutedEventArgs e)
		{
			if (_timeMgr == null) return;
			lock (_timeMgr.VhlInfoInternal)
			{
				if (_timeMgr.VhlInfoInternal.Team2Fouls < _timeMgr.VhlInfoInternal.MaxFoulsCount) _timeMgr.VhlInfoInternal.Team2Fouls++;
			}
		}

		private void btnTeam2FoulsMinus_Click(object sender, RoutedEventArgs e)
		{
			if (_timeMgr == null) return;
			lock (_timeMgr.VhlInfoInternal)
			{
				if (_timeMgr.VhlInfoInternal.Team2Fouls > 0) _timeMgr.VhlInfoInternal.Team2Fouls--;
			}
		}

		private void btnResetTeam2Fouls_Click(object sender, RoutedEventArgs e)
		{
			if (_timeMgr == null) return;
			lock (_timeMgr.VhlInfoInternal)
			{
				_timeMgr.VhlInfoInternal.Team2Fouls = 0;
			}
		}

		#endregion
	}
}
