/*
 * Keeps a game's clock, period, penalties, scores and fouls up to date and publishes them through
 * a VhlInfoMgr, either by polling an external scoreboard object or by running its own clock.
 * StartTimeUpdate starts a worker thread that loads scores and opens the current period, then
 * makes one pass and waits 500 ms, repeating until the stop event is set. Each pass reads the
 * board or advances the local clock, writes the shared VhlInfoInternal under a lock on that
 * object, sends it, saves scores through DatabaseMgr and raises DataUpdated. Button handlers such
 * as period changes, pause, reset and finish write the same object, several of them under that
 * lock. The pause event is consumed once per unpause so the local clock can restart from the value
 * it was paused at.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using SLGetVHLInfoNS;
using DalvaVia;

namespace PriroRex
{
	/// <summary>
	/// Owns one VhlInfoInternal and links it back to itself, so every reader and writer of the game
	/// state goes through this instance and its lock.
	/// </summary>
	public class TimeMgr
	{
		#region Propeties
		/// <summary>
		/// Raised from the caller's thread by start, stop and unpause, and from the worker thread
		/// when the board's play flag changes or the local clock reaches the end of a period, so
		/// handlers may run off the UI thread.
		/// </summary>
		public delegate void StatusChangedHandler(bool bStarted, bool bPaused);

		public event StatusChangedHandler StatusChanged;

		private void OnStatusChanged(bool bStarted, bool bPaused)
		{
			if (StatusChanged != null)
				StatusChanged.Invoke(bStarted, bPaused);
		}

		public delegate void DataUpdatedHandler();

		/// <summary>
		/// Raised after every worker pass from its finally block, as well as by the period, finish
		/// and reset methods.
		/// </summary>
		public event DataUpdatedHandler DataUpdated;

		private void OnDataUpdated()
		{
			if (DataUpdated != null)
				DataUpdated.Invoke();
		}

		/// <summary>
		/// Stays null when the board object cannot be created; the optional interfaces below are
		/// obtained with "as" casts, so they then come out null and are skipped.
		/// </summary>
		private SLSportTime _sportTime;

		private Thread _timeUpdateThread;

		/// <summary>
		/// Manual reset, so once set it stays signalled for both the end-of-pass wait and the wait
		/// after a failed pass.
		/// </summary>
		private ManualResetEvent _timeUpdateThreadStopEvent = new ManualResetEvent(false);

		/// <summary>
		/// Auto reset: Start and Unpause set it and the worker's WaitOne(0) consumes it, so the
		/// local clock is re-anchored exactly once per unpause.
		/// </summary>
		private AutoResetEvent _timeUpdateThreadPauseEvent = new AutoResetEvent(false);

		private bool _bStarted;

		public bool Started
		{
			get { return _bStarted; }
		}

		private bool _bPaused;

		public bool Paused
		{
			get { return _bPaused; }
		}

		/// <summary>
		/// Set by GameFinish and cleared by Reset; while set, the worker only republishes the
		/// frozen state.
		/// </summary>
		private bool _bFinished;

		private bool _bTableExist;

		public bool TableExist
		{
			get { return _bTableExist; }
		}

		private VhlInfoInternal _vhlInfoInternal = new VhlInfoInternal();

		public VhlInfoInternal VhlInfoInternal
		{
			get { return _vhlInfoInternal; }
		}

		private VhlInfoMgr _vhlInfoMgr;

		private Settings _settings;

		private GameDesc _localGameDesc;

		public GameDesc LocalGameDesc
		{
			get { return _localGameDesc; }
		}

		private DatabaseMgr _databaseMgr;

		/// <summary>
		/// Zero-based index of the last period counted as actually played, -1 when none; the 'I'
		/// and 'S' board states rely on it and the half-period check at the end of each pass
		/// updates it.
		/// </summary>
		private int _nLastValidPeriodIndex = -1;

		private const int _cWaitTimeout = 500;

		private const int _cErrorTimeout = 1000;

		#endregion

		#region Constructors

		public TimeMgr(VhlInfoMgr vhlInfoMgr, Settings settings, GameDesc localGameDesc, DatabaseMgr databaseMgr)
		{
			// The back link is set first so the info object can reach this manager while the
			// fields below are filled.
			_vhlInfoInternal.TimeMgr = this;

			_vhlInfoMgr = vhlInfoMgr;
			_settings = settings;
			_localGameDesc = localGameDesc;
			_databaseMgr = databaseMgr;

			_vhlInfoInternal.IsReverseTime = localGameDesc.IsReverseTime;

			_vhlInfoInternal.MaxPenaltyCount = localGameDesc.MaxPenaltyCount;

			try
			{
				// The scoreboard is the SLSportTime object (CLSID 4084B7CB-B2DD-49FC-98B1-BBD364DEF274).
				// If creation fails, the station can run only its own clock.
				_sportTime = new SLSportTime();
				_bTableExist = true;
			}
			catch
			{
				_bTableExist = false;
			}
		}

		#endregion

		#region Buttons Handlers

		public void NextPeriod()
		{
			// Advances only when LimitPeriod leaves the current period unchanged; bContinue false
			// makes StartNextPeriod create a new score record.
			if (_localGameDesc.LimitPeriod(_vhlInfoInternal.Period) == _vhlInfoInternal.Period)
				StartNextPeriod(_vhlInfoInternal.Period + 1, false);
		}

		public void PrevPeriod()
		{
			// Never goes below period 1; bContinue true skips creating a score record, and
			// StartNextPeriod trims the score lists, dropping the later periods' scores.
			if (_vhlInfoInternal.Period > 1)
				StartNextPeriod(_vhlInfoInternal.Period - 1, true);
		}

		public double GetPeriodDuration(int nPeriodIndex)
		{
			// The index is zero-based, so period 1 uses index 0; the descriptor's duration is
			// scaled by Helper.SecondsInMinutes into the seconds that Time and ForwardTime use.
			return Helper.SecondsInMinutes*_localGameDesc.PeriodDuration(nPeriodIndex);
		}

		public double GetCurrentPeriodDuration()
		{
			// Locks the same object as _vhlInfoInternal; Monitor locks are reentrant, so the
			// worker can call this while already holding the lock.
			lock (VhlInfoInternal)
			{
				return GetPeriodDuration(_vhlInfoInternal.Period - 1);
			}
		}

		/// <summary>
		/// Calling it again while started does nothing; when the board is required but was not
		/// created it throws before anything is initialised.
		/// </summary>
		public void StartTimeUpdate()
		{
			if (_bStarted)
				return;

			if (_vhlInfoMgr == null)
				throw new InvalidOperationException("VhlInfoMgr must not be null.");

			if (_settings.UseBoard)
			{
				if (!_bTableExist)
				{
					throw new InvalidOperationException("Table doesn't exist but supposed to use.");
				}
			}

			// The channel factory is set up before the thread exists, so the worker's first
			// SendVHLInfo has it ready.
			_vhlInfoMgr.InitChannelFactory();

			_vhlInfoInternal.LastStartTime = DateTime.Now;

			// Clears a stop left over from an earlier StopTimeUpdate; otherwise the new loop would
			// end after its first pass.
			_timeUpdateThreadStopEvent.Reset();

			// Signalled so that the first running pass anchors the local clock to the current
			// time.
			_timeUpdateThreadPauseEvent.Set();

			_timeUpdateThread = new Thread(TimeUpdateThreadStart);
			_timeUpdateThread.Start(this);

			_bStarted = true;
			_bPaused = false;

			OnStatusChanged(true, false);
		}

		/// <summary>
		/// Signals the stop event and waits up to Helper.AbortThreadTimeout for the loop to finish
		/// its pass, aborting the thread after that; the channel factory is deinitialised only
		/// after the join or the abort.
		/// </summary>
		public void StopTimeUpdate()
		{
			if (!_bStarted)
				return;

			_timeUpdateThreadStopEvent.Set();

			_timeUpdateThreadPauseEvent.Reset();

			if (_timeUpdateThread != null)
			{
				if (!_timeUpdateThread.Join(Helper.AbortThreadTimeout))
					_timeUpdateThread.Abort();
			}
			_timeUpdateThread = null;

			_bStarted = false;
			_bPaused = true;

			_vhlInfoMgr.DeinitChannelFactory();

			OnStatusChanged(_bStarted, _bPaused);
		}

		/// <summary>
		/// Called from the worker thread itself when it fails, so it neither joins the thread,
		/// which it cannot do to itself, nor deinitialises the channel factory.
		/// </summary>
		private void StopTimeUpdateInternal()
		{
			if (!_bStarted)
				return;

			_timeUpdateThreadStopEvent.Set();

			_timeUpdateThreadPauseEvent.Reset();

			_timeUpdateThread = null;

			_bStarted = false;
			_bPaused = true;

			OnStatusChanged(_bStarted, _bPaused);
		}

		/// <summary>
		/// Only sets the flag; the worker sees it on its next pass, marks IsRunning false and stops
		/// advancing the clock.
		/// </summary>
		public void PauseTimeUpdate()
		{
			_bPaused = true;

			OnStatusChanged(_bStarted, _bPaused);
		}

		/// <summary>
		/// LastStartTime restarts NonStopTime from zero, and signalling the event makes the worker
		/// reset StartTime and StartVhlTime so the local clock resumes from its paused value.
		/// </summary>
		public void UnpauseTimeUpdate()
		{
			_bPaused = false;

			_vhlInfoInternal.LastStartTime = DateTime.Now;

			_timeUpdateThreadPauseEvent.Set();

			OnStatusChanged(_bStarted, _bPaused);
		}

		public bool CanResetPenalty()
		{
			// True only when the board supports penalty resets and at least one penalty is listed.
			if (!(_sportTime is ISLSportPenaltyReset))
				return false;

			return VhlInfoInternal.Penalties.Count() > 0;
		}

		/// <summary>
		/// Scans penalty slots 0 through MaxPenaltyCount - 1 on the side chosen by bIsOwn (1 own, 0
		/// other), asks for confirmation at the first slot holding nPlayerNumber and resets only
		/// that slot; it returns false when support is missing, the user declines or no slot
		/// matches.
		/// </summary>
		public bool ResetPenalty(bool bIsOwn, int nPlayerNumber, Window parent, string title)
		{
			ISLSportPenaltyReset sportPenaltyReset = _sportTime as ISLSportPenaltyReset;
			ISLSportPenaltyTime sportPenaltyTime = _sportTime as ISLSportPenaltyTime;

			if (sportPenaltyReset == null || sportPenaltyTime == null)
				return false;

			for (uint count = 0; count < VhlInfoInternal.MaxPenaltyCount; count++)
			{
				int playerNumber;
				double time;

				sportPenaltyTime.GetPenaltyTimeInfo(count, bIsOwn ? 1 : 0, out playerNumber, out time);

				if (playerNumber == nPlayerNumber)
				{
					if (MessageBox.Show(Helper.ResolveString("RenraLio:Strings:Msg_AskResetPenalty"), title,
						MessageBoxButton.YesNo, MessageBoxImage.Question) !=
						MessageBoxResult.Yes)
						return false;

					sportPenaltyReset.ResetPenalty(count, bIsOwn ? 1 : 0);

					return true;
				}
			}

			return false;
		}

		#endregion

		#region Other methods

		/// <summary>
		/// Mirrors the board's penalty slots for one team: a slot with time 0 counts as empty, each
		/// other slot is added or updated with its time and the current ForwardTime both rounded,
		/// and RemoveNonexistentPenalty then receives the player numbers that were seen.
		/// </summary>
		private void ProcessTablePenalties(bool bTeam2)
		{
			int playerNumber;
			double time;
			List<int> listTablePlayerNumbers = new List<int>();

			ISLSportPenaltyTime sportPenaltyTime = _sportTime as ISLSportPenaltyTime;

			for (uint count = 0; count < VhlInfoInternal.MaxPenaltyCount; count++)
			{
				if (sportPenaltyTime != null)
				{
					sportPenaltyTime.GetPenaltyTimeInfo(count, bTeam2 ? 0 : 1, out playerNumber, out time);

					if (time != 0)
					{
						listTablePlayerNumbers.Add(playerNumber);

						// Without a database manager the penalty is added with an empty team name.
						string playerTeamName = string.Empty;
						if (_databaseMgr != null)
							playerTeamName = bTeam2 ? _databaseMgr.Team2TableRowDesc.Name : _databaseMgr.Team1TableRowDesc.Name;

						_vhlInfoInternal.AddPenalty(!bTeam2, playerTeamName, playerNumber, Math.Round(time),
							Math.Round(_vhlInfoInternal.ForwardTime), true);
					}
				}
			}

			_vhlInfoInternal.RemoveNonexistentPenalty(!bTeam2, listTablePlayerNumbers);
		}

		/// <summary>
		/// Board info items 9 and 10 become team 1 and team 2 fouls; text that does not parse as a
		/// decimal gives 0, and fractions are truncated, so "3.7" gives 3.
		/// </summary>
		private void SetTableFouls()
		{
			string ret = string.Empty;
			decimal dValue = 0;

			try
			{
				ISLSportTimeEx sportTimeEx = _sportTime as ISLSportTimeEx;

				if (sportTimeEx != null)
				{
					sportTimeEx.GetInfo(9, out ret);

					if (!decimal.TryParse(ret, out dValue))
						dValue = 0;

					_vhlInfoInternal.Team1Fouls = (int) dValue;

					sportTimeEx.GetInfo(10, out ret);

					if (!decimal.TryParse(ret, out dValue))
						dValue = 0;

					_vhlInfoInternal.Team2Fouls = (int) dValue;
				}
			}
			catch (Exception e)
			{
			}
		}

		/// <summary>
		/// Board info items 5 and 6 are treated as running totals and split into per-period
		/// entries, with the current period holding whatever the earlier entries do not account
		/// for.
		/// </summary>
		private void SetTableGoals()
		{
			string ret;
			decimal dValue = 0;

			try
			{
				ISLSportTimeEx sportTimeEx = _sportTime as ISLSportTimeEx;

				if (sportTimeEx != null)
				{
					sportTimeEx.GetInfo(5, out ret);

					if (!decimal.TryParse(ret, out dValue))
						dValue = 0;

					// The two loops make Count equal Period, so index Period - 1 is always the
					// last entry.
					while (_vhlInfoInternal.Period > _vhlInfoInternal.Team1PeriodsScore.Count)
					{
						_vhlInfoInternal.Team1PeriodsScore.Add(0);
					}

					while (_vhlInfoInternal.Period < _vhlInfoInternal.Team1PeriodsScore.Count)
					{
						_vhlInfoInternal.Team1PeriodsScore.RemoveAt(_vhlInfoInternal.Team1PeriodsScore.Count - 1);
					}

					// In period 1 the total goes straight in, so a board value of "4" gives the
					// list [4].
					if (_vhlInfoInternal.Period == 1)
					{
						_vhlInfoInternal.Team1PeriodsScore[_vhlInfoInternal.Period - 1] = (int) dValue;
					}
					else
					{
						// When the board total is lower than the helper's result for the list,
						// every entry is zeroed and the full total goes to the current period; in
						// period 2 a board value of 1 then gives [0, 1].
						if (dValue < Helper.GetTotalScoreExcludingLastPeriod(_vhlInfoInternal.Team1PeriodsScore))
						{
							for (int count = 0; count < _vhlInfoInternal.Team1PeriodsScore.Count; count++)
							{
								_vhlInfoInternal.Team1PeriodsScore[count] = 0;
							}
							_vhlInfoInternal.Team1PeriodsScore[_vhlInfoInternal.Period - 1] = (int) dValue;
						}
						else
						{
							_vhlInfoInternal.Team1PeriodsScore[_vhlInfoInternal.Period - 1] = (int)dValue - Helper.GetTotalScoreExcludingLastPeriod(_vhlInfoInternal.Team1PeriodsScore);
						}
					}
				}
			}
			catch (Exception e)
			{
			}

			// Team 2 has its own try block, so a failure while reading team 1 does not skip team
			// 2.
			try
			{
				ISLSportTimeEx sportTimeEx = _sportTime as ISLSportTimeEx;

				if (sportTimeEx != null)
				{
					sportTimeEx.GetInfo(6, out ret);

					if (!decimal.TryParse(ret, out dValue))
						dValue = 0;

					while (_vhlInfoInternal.Period > _vhlInfoInternal.Team2PeriodsScore.Count)
					{
						_vhlInfoInternal.Team2PeriodsScore.Add(0);
					}

					while (_vhlInfoInternal.Period < _vhlInfoInternal.Team2PeriodsScore.Count)
					{
						_vhlInfoInternal.Team2PeriodsScore.RemoveAt(_vhlInfoInternal.Team2PeriodsScore.Count - 1);
					}

					if (_vhlInfoInternal.Period == 1)
					{
						_vhlInfoInternal.Team2PeriodsScore[_vhlInfoInternal.Period - 1] = (int) dValue;
					}
					else
					{
						if (dValue < Helper.GetTotalScoreExcludingLastPeriod(_vhlInfoInternal.Team2PeriodsScore))
						{
							for (int count = 0; count < _vhlInfoInternal.Team2PeriodsScore.Count; count++)
							{
								_vhlInfoInternal.Team2PeriodsScore[count] = 0;
							}
							_vhlInfoInternal.Team2PeriodsScore[_vhlInfoInternal.Period - 1] = (int) dValue;
						}
						else
						{
							_vhlInfoInternal.Team2PeriodsScore[_vhlInfoInternal.Period - 1] = (int)dValue - Helper.GetTotalScoreExcludingLastPeriod(_vhlInfoInternal.Team2PeriodsScore);
						}
					}
				}
			}
			catch (Exception e)
			{
			}
		}

		/// <summary>
		/// Restarts the back timer at its full duration; the local countdown measures elapsed time
		/// from BackTimeStartTime and subtracts it from StartBackTimerTime.
		/// </summary>
		public void ResetBacktimer()
		{
			lock (_vhlInfoInternal)
			{
				_vhlInfoInternal.BackTimerTime = _localGameDesc.BackTimerDuration;
				_vhlInfoInternal.StartBackTimerTime = _localGameDesc.BackTimerDuration;
				_vhlInfoInternal.BackTimeStartTime = DateTime.Now;
				_vhlInfoInternal.BackTimerLastUpdateTime = DateTime.Now;
			}
		}

		/// <summary>
		/// Runs when the board reports a different period; unlike StartNextPeriod it leaves the
		/// clock fields alone because the board supplies them, and it always creates a score
		/// record, even when the board steps back.
		/// </summary>
		private void StartNextTablePeriod(int period)
		{
			_vhlInfoInternal.Period = period;

			foreach (var penalty in _vhlInfoInternal.PenaltiesInternal)
			{
				// Each penalty is rebased on its rounded remaining time with StartTime 0, so the
				// time it still has carries into the new period.
				penalty.StartPenaltyTime = Math.Round(penalty.CurrentPenaltyTime);
				penalty.StartTime = 0;
			}

			// The score record is created before the score lists are resized and zeroed below.
			_databaseMgr.CreateScores(_vhlInfoInternal);

			if (_vhlInfoInternal.Period == 1)
			{
				_vhlInfoInternal.Team1PeriodsScore.Clear();
				_vhlInfoInternal.Team2PeriodsScore.Clear();
			}

			// Pads both lists so that index Period - 1 exists, period 1 included.
			while (_vhlInfoInternal.Team1PeriodsScore.Count < _vhlInfoInternal.Period)
			{
				_vhlInfoInternal.Team1PeriodsScore.Add(0);
				_vhlInfoInternal.Team2PeriodsScore.Add(0);
			}

			while (_vhlInfoInternal.Team1PeriodsScore.Count > _vhlInfoInternal.Period)
			{
				_vhlInfoInternal.Team1PeriodsScore.RemoveAt(_vhlInfoInternal.Team1PeriodsScore.Count - 1);
				_vhlInfoInternal.Team2PeriodsScore.RemoveAt(_vhlInfoInternal.Team2PeriodsScore.Count - 1);
			}

			// The current period is zeroed even if the list already held a value for it, so the
			// board's totals are split again from that point.
			_vhlInfoInternal.Team1PeriodsScore[_vhlInfoInternal.Period - 1] = 0;
			_vhlInfoInternal.Team2PeriodsScore[_vhlInfoInternal.Period - 1] = 0;

			OnDataUpdated();
		}

		/// <summary>
		/// Restarts the local clock at 0 for the given period, resets the back timer and both
		/// teams' fouls, and rebases penalties on their rounded remaining time.
		/// </summary>
		public void StartNextPeriod(int period, bool bContinue)
		{
			_vhlInfoInternal.StartTime = DateTime.Now;
			_vhlInfoInternal.StartVhlTime = 0;
			_vhlInfoInternal.IsRunning = true;
			_vhlInfoInternal.Time = 0;
			ResetBacktimer();
			_vhlInfoInternal.Period = period;
			_vhlInfoInternal.Team1Fouls = 0;
			_vhlInfoInternal.Team2Fouls = 0;

			foreach (var penalty in _vhlInfoInternal.PenaltiesInternal)
			{
				penalty.StartPenaltyTime = Math.Round(penalty.CurrentPenaltyTime);
				penalty.StartTime = 0;
			}

			// Не продолжение и не с таблицы
			if (!bContinue)
			{
				_databaseMgr.CreateScores(_vhlInfoInternal);

				if (_vhlInfoInternal.Period == 1)
				{
					_vhlInfoInternal.Team1PeriodsScore.Clear();
					_vhlInfoInternal.Team2PeriodsScore.Clear();
				}

				// Pads both lists so that index Period - 1 exists, period 1 included.
				while (_vhlInfoInternal.Team1PeriodsScore.Count < _vhlInfoInternal.Period)
				{
					_vhlInfoInternal.Team1PeriodsScore.Add(0);
					_vhlInfoInternal.Team2PeriodsScore.Add(0);
				}

				_vhlInfoInternal.Team1PeriodsScore[_vhlInfoInternal.Period - 1] = 0;
				_vhlInfoInternal.Team2PeriodsScore[_vhlInfoInternal.Period - 1] = 0;
			}

			// Drops scores of periods after the new one; going from period 3 to 2 turns [1, 0, 2]
			// into [1, 0].
			while (_vhlInfoInternal.Team1PeriodsScore.Count > _vhlInfoInternal.Period)
			{
				_vhlInfoInternal.Team1PeriodsScore.RemoveAt(_vhlInfoInternal.Team1PeriodsScore.Count - 1);
				_vhlInfoInternal.Team2PeriodsScore.RemoveAt(_vhlInfoInternal.Team2PeriodsScore.Count - 1);
			}

			OnDataUpdated();
		}

		/// <summary>
		/// The flag is set before taking the lock, so any pass that starts after this point only
		/// republishes.
		/// </summary>
		public void GameFinish()
		{
			_bFinished = true;
			lock (_vhlInfoInternal)
			{
				_bPaused = true;

				// Marks every period as played and moves to the last one; a reverse local clock
				// shows the full period length, any other mode shows 0.
				_nLastValidPeriodIndex = _localGameDesc.PeriodsCount - 1;
				_vhlInfoInternal.Period = _localGameDesc.PeriodsCount;

				_vhlInfoInternal.Time = (_vhlInfoInternal.IsReverseTime && !_settings.UseBoard)
					? Helper.SecondsInMinutes*_localGameDesc.PeriodDuration(_vhlInfoInternal.Period - 1)
					: 0.0;

				_vhlInfoInternal.IsRunning = false;

				ResetBacktimer();

				_vhlInfoInternal.Penalties.Clear();
				_vhlInfoInternal.PenaltiesInternal.Clear();

				// Sizes both score lists to exactly PeriodsCount entries with the last one zeroed.
				while (_vhlInfoInternal.Team1PeriodsScore.Count < _vhlInfoInternal.Period)
				{
					_vhlInfoInternal.Team1PeriodsScore.Add(0);
					_vhlInfoInternal.Team2PeriodsScore.Add(0);
				}

				_vhlInfoInternal.Team1PeriodsScore[_vhlInfoInternal.Period - 1] = 0;
				_vhlInfoInternal.Team2PeriodsScore[_vhlInfoInternal.Period - 1] = 0;

				while (_vhlInfoInternal.Team1PeriodsScore.Count > _vhlInfoInternal.Period)
				{
					_vhlInfoInternal.Team1PeriodsScore.RemoveAt(_vhlInfoInternal.Team1PeriodsScore.Count - 1);
					_vhlInfoInternal.Team2PeriodsScore.RemoveAt(_vhlInfoInternal.Team2PeriodsScore.Count - 1);
				}
			}
			OnDataUpdated();
		}

		/// <summary>
		/// Returns the game to period 1 with one zero score per team and an empty penalty list; a
		/// failing board reset is ignored and the rest still runs.
		/// </summary>
		public void Reset()
		{
			lock (_vhlInfoInternal)
			{
				try
				{
					ISLSportTimeReset sportReset = _sportTime as ISLSportTimeReset;

					if (sportReset != null)
						sportReset.Reset(0);
				}
				catch (Exception e)
				{
				}

				_nLastValidPeriodIndex = -1;
				// A finished game is played again; GameFinish also paused the board reading.
				_bFinished = false;
				if (_settings.UseBoard)
					_bPaused = false;
				_vhlInfoInternal.Period = 1;
				_vhlInfoInternal.StartTime = DateTime.Now;
				_vhlInfoInternal.StartVhlTime = 0;
				_vhlInfoInternal.IsRunning = true;
				_vhlInfoInternal.Time = 0;
				ResetBacktimer();

				_vhlInfoInternal.Penalties.Clear();
				_vhlInfoInternal.PenaltiesInternal.Clear();

				_databaseMgr.CreateScores(_vhlInfoInternal);
				_vhlInfoInternal.Team1PeriodsScore.Clear();
				_vhlInfoInternal.Team2PeriodsScore.Clear();
				_vhlInfoInternal.Team1PeriodsScore.Add(0);
				_vhlInfoInternal.Team2PeriodsScore.Add(0);
			}
			OnDataUpdated();
		}

		#endregion

		#region Start And Stop Time Update Thread Methods

		/// <summary>
		/// Runs on the worker thread; a loaded period other than 1 means a game in progress, so it
		/// continues that period without creating a new score record.
		/// </summary>
		private void TimeUpdateThread()
		{
			_databaseMgr.LoadScores(_vhlInfoInternal);

			bool bContinue = (_vhlInfoInternal.Period != 1);

			StartNextPeriod((bContinue) ? _vhlInfoInternal.Period : 1, bContinue);

			// Stays -1 when the board cannot report a direction; in that case IsReverseTime alone
			// decides whether the clock counts down, as in every "nTimeDir == 0 || (nTimeDir == -1
			// && IsReverseTime)" test below.
			int nTimeDir = -1;
			ISLSportTimeDirection sportTimeDirection = _sportTime as ISLSportTimeDirection;

			if (sportTimeDirection != null)
				sportTimeDirection.GetTimeDirection(out nTimeDir);

			WaitHandle[] waitHandles =
			{
				_timeUpdateThreadPauseEvent,
				_timeUpdateThreadStopEvent
			};

			do
			{
				try
				{
					// After GameFinish nothing is recomputed; the frozen state is only
					// republished.
					if (_bFinished)
					{
						lock (_vhlInfoInternal)
						{
							_vhlInfoMgr.PrepareVHLInfo(_vhlInfoInternal);
						}
					}
					else if (_bPaused)
					{
						// While paused, only IsRunning is cleared and the values are republished,
						// so Time does not advance.
						lock (_vhlInfoInternal)
						{
							_vhlInfoInternal.IsRunning = false;
							_vhlInfoMgr.PrepareVHLInfo(_vhlInfoInternal);
						}
					}
					else
					{
						// Consumes the unpause signal; in local mode StartVhlTime takes the
						// current Time, so elapsed time is added onto the paused value instead of
						// restarting from zero.
						if (_timeUpdateThreadPauseEvent.WaitOne(0))
						{
							if (!_settings.UseBoard)
							{
								lock (_vhlInfoInternal)
								{
									_vhlInfoInternal.IsRunning = true;
									_vhlInfoInternal.StartTime = DateTime.Now;
									_vhlInfoInternal.StartVhlTime = _vhlInfoInternal.Time;
									_vhlInfoInternal.LastUpdateTime = DateTime.Now;
									_vhlInfoInternal.StartBackTimerTime = _vhlInfoInternal.BackTimerTime;
									_vhlInfoInternal.BackTimeStartTime = DateTime.Now;
									_vhlInfoInternal.BackTimerLastUpdateTime = DateTime.Now;
								}
							}
						}

						lock (_vhlInfoInternal)
						{
							_vhlInfoInternal.LastUpdateTime = DateTime.Now;

							if (_settings.UseBoard)
							{
								double fSecondTime;
								uint nRequestPeriodNum;
								int isPlayTime;

								// Reads the board's period, time in seconds and play flag.
								_sportTime.GetPlayTime(out nRequestPeriodNum, out fSecondTime, out isPlayTime);

								if (isPlayTime != 0)
								{
									// While play runs, the board is asked for its estimated time
									// at LastUpdateTime, passed as a Windows file time, replacing
									// the period and time just read.
									ISLSportTime2 sportTime2 = _sportTime as ISLSportTime2;

									if (sportTime2 != null)
									{
										long nLastTicks = _vhlInfoInternal.LastUpdateTime.ToFileTime();
										sportTime2.GetEstPlayTime((ulong) nLastTicks, out nRequestPeriodNum, out fSecondTime);
									}
								}
								else
								{
									// While stopped, GetAnyTime overwrites the time; the period it
									// returns is not used.
									int newPeriodNum, newPeriodRq;
									_sportTime.GetAnyTime(out newPeriodNum, out fSecondTime, out newPeriodRq);
								}

								ISLSportTimeEx sportTimeEx = _sportTime as ISLSportTimeEx;
								if (sportTimeEx != null)
								{
									try
									{
										string statusString;

										// The status is one letter followed by a number; text
										// shorter than two characters or a suffix that does not
										// parse gives number 0, and an empty string fails at
										// statusString[0] and leaves the period and time from the
										// earlier reads.
										sportTimeEx.GetInfo(13, out statusString);

										decimal dStatusNumber = 0;

										if (
											statusString.Length < 2 ||
											!decimal.TryParse(statusString.Substring(1), out dStatusNumber))
											dStatusNumber = 0;

										// A letter not listed keeps the period and time that the
										// board reported.
										switch (statusString[0])
										{
											case 'X':
												{
													nRequestPeriodNum = 1;
													// With nTimeDir 0, or -1 together with reverse time,
													// the clock counts down, so a reset shows the full
													// first period in seconds.
													fSecondTime = (nTimeDir == 0 || (nTimeDir == -1 && _vhlInfoInternal.IsReverseTime))
														? GetPeriodDuration(0)
														: 0.0; //= сбросим время на конец первого периода при обратном времени, иначе на 0
													break;
												}
											case 'P':
											// The number after P or T is taken as the period
											// itself, so "P2" gives period 2.
											case 'T':
												{
													nRequestPeriodNum = (uint) dStatusNumber;
													break;
												}
											case 'I':
											case 'S':
												{
													// Period is one past the last valid index, or 1 when
													// none is recorded; with index 1 this gives period
													// 2, and the time is set to that period's end.
													nRequestPeriodNum = (uint) (1 + ((_nLastValidPeriodIndex < 0) ? 0 : _nLastValidPeriodIndex));
													fSecondTime = (nTimeDir == 0 || (nTimeDir == -1 && _vhlInfoInternal.IsReverseTime))
														? 0.0
														: GetPeriodDuration(_nLastValidPeriodIndex);
													break;
												}
											case 'O':
												{
													// Overtime numbers are offset by
													// BeforeOvertimePeriodCount, so "O1" with a count of
													// 3 gives period 4.
													nRequestPeriodNum = (uint) dStatusNumber + (uint) _localGameDesc.BeforeOvertimePeriodCount;
													break;
												}
											case 'E':
												{
													// Jumps to the last period and sets the time to its
													// end, 0 when counting down and the full length
													// otherwise.
													nRequestPeriodNum = (uint) _localGameDesc.PeriodsCount;
													fSecondTime = (nTimeDir == 0 || (nTimeDir == -1 && _vhlInfoInternal.IsReverseTime))
														? 0.0
														: GetPeriodDuration(_localGameDesc.PeriodsCount - 1);
													break;
												}
										}
									}
									catch (Exception e)
									{
									}
								}

								// A board period of 0 is raised to 1 so index Period - 1 stays
								// valid.
								if (nRequestPeriodNum < 1)
									nRequestPeriodNum = 1;

								_vhlInfoInternal.Time = fSecondTime;

								// У нас IsReverseTime описанное в ГУИ должно учитывать пользователя чтобы время было корректно
								if (nTimeDir == 0 || (nTimeDir == -1 && _vhlInfoInternal.IsReverseTime))
								{
									// A countdown shows remaining time, so elapsed time is the
									// period length minus it: with a 1200 s period and 300 s
									// shown, ForwardTime is 900.
									_vhlInfoInternal.ForwardTime = GetPeriodDuration((int) nRequestPeriodNum - 1) - fSecondTime;
								}
								else
								{
									_vhlInfoInternal.ForwardTime = fSecondTime;
								}

								ISLSportAttackTime sportAttackTime = _sportTime as ISLSportAttackTime;

								if (sportAttackTime != null)
								{
									int nBckTimerDir;
									int nBckTimerArrowDir;
									int nBckTimerIsPlayBld;
									double fBckTimerTime;
									sportAttackTime.GetAttackTimeInfo(out nBckTimerDir, out nBckTimerArrowDir, out nBckTimerIsPlayBld,
										out fBckTimerTime);

									// A negative attack timer reading is shown as 0.
									_vhlInfoInternal.BackTimerTime = (fBckTimerTime < 0) ? 0.0 : fBckTimerTime;

									_vhlInfoInternal.BackTimerLastUpdateTime = DateTime.Now;
								}
								else
								{
									// ищет дистанцию между изначальным значением на момент запуска таймера и
									// тем когда начали его запускать. Ищет разницу между началом обратного отсчета.
									double fBckTimerTime = _vhlInfoInternal.StartBackTimerTime -
									                       ((DateTime.Now.Ticks - _vhlInfoInternal.BackTimeStartTime.Ticks)/10000000.0);

									// With no attack-timer interface the back timer counts down
									// locally; a start value of 30 with 12 s elapsed shows 18.
									_vhlInfoInternal.BackTimerTime = (fBckTimerTime < 0) ? 0.0 : fBckTimerTime;

									_vhlInfoInternal.BackTimerLastUpdateTime = DateTime.Now;
								}

								// StatusChanged fires only when the board's play flag differs from
								// IsRunning; on a start LastStartTime is reset so NonStopTime
								// measures the current run.
								if (_vhlInfoInternal.IsRunning != (isPlayTime != 0))
								{
									if (isPlayTime != 0)
										_vhlInfoInternal.LastStartTime = DateTime.Now;

									OnStatusChanged(_bStarted, !(isPlayTime != 0));
								}

								_vhlInfoInternal.IsRunning = (isPlayTime != 0);

								// DateTime ticks are 100 ns, so dividing by 10,000,000 gives
								// seconds.
								_vhlInfoInternal.NonStopTime = (isPlayTime != 0)
									? ((DateTime.Now.Ticks - _vhlInfoInternal.LastStartTime.Ticks)/10000000.0)
									: 0;

								// A period change reported by the board rebases penalties and
								// scores through StartNextTablePeriod.
								if (_vhlInfoInternal.Period != (int) nRequestPeriodNum)
								{
									StartNextTablePeriod((int) nRequestPeriodNum);
								}

								// Penalties come either from the board's slots or from the local
								// penalty clock.
								if (_settings.UseBoardPenalties)
								{
									ProcessTablePenalties(false);
									ProcessTablePenalties(true);
								}
								else
								{
									_vhlInfoInternal.ProcessPenaltiesTimes();
								}

								if (_settings.UseBoardsGoals)
								{
									SetTableGoals();
								}

								if (_settings.UseBoardsFouls)
								{
									SetTableFouls();
								}

								_vhlInfoMgr.PrepareVHLInfo(_vhlInfoInternal);
							}
							else
							{
								double fBckTimerTime = _vhlInfoInternal.StartBackTimerTime -
								                       ((DateTime.Now.Ticks - _vhlInfoInternal.BackTimeStartTime.Ticks)/10000000.0);
								_vhlInfoInternal.BackTimerTime = (fBckTimerTime < 0) ? 0.0 : fBckTimerTime;
								_vhlInfoInternal.BackTimerLastUpdateTime = DateTime.Now;

								// In local mode NonStopTime keeps growing since LastStartTime
								// without a running check.
								_vhlInfoInternal.NonStopTime = ((DateTime.Now.Ticks - _vhlInfoInternal.LastStartTime.Ticks)/10000000.0);

								// Т.к. мы не подключаем доску, время идет согласно времени в котором набраны очки
								double dPeriodDuration = GetCurrentPeriodDuration();
								// The local clock is StartVhlTime plus seconds since StartTime:
								// StartVhlTime 100 with 5.5 s elapsed gives 105.5.
								if (_vhlInfoInternal.Time < dPeriodDuration)
								{
									_vhlInfoInternal.ForwardTime = _vhlInfoInternal.StartVhlTime +
									                               ((_vhlInfoInternal.LastUpdateTime.Ticks - _vhlInfoInternal.StartTime.Ticks)/
									                               10000000.0); // Подсчитали ForwardTime
									_vhlInfoInternal.Time = _vhlInfoInternal.ForwardTime;
									_vhlInfoInternal.ProcessPenaltiesTimes();

									_vhlInfoMgr.PrepareVHLInfo(_vhlInfoInternal);
								}
								else
								{
									// At the period end the clock is held at the period length and
									// paused; it stays there until an unpause or a period change.
									_vhlInfoInternal.IsRunning = false;
									_vhlInfoInternal.ForwardTime = dPeriodDuration;
									_vhlInfoInternal.Time = dPeriodDuration;
									PauseTimeUpdate();

									_vhlInfoMgr.PrepareVHLInfo(_vhlInfoInternal);
								}
							}

							// A period becomes the last valid one once ForwardTime passes the
							// half-period test; with a 1200 s period, 2F > 1210 needs F above 605
							// s when Period is at or above the stored index, and 2F + 10 < 1200
							// needs F below 595 s otherwise.
							if (_vhlInfoInternal.Period != _nLastValidPeriodIndex + 1)
							{
								if (_vhlInfoInternal.Period >= _nLastValidPeriodIndex)
								{
									if (_vhlInfoInternal.ForwardTime * 2.0 > GetCurrentPeriodDuration() + 10.0)
									{
										_nLastValidPeriodIndex = _vhlInfoInternal.Period - 1;
										Trace.WriteLine(String.Format(" ++++++++++++++++ _nLastValidPeriodIndex = {0}, ForwardTime={1}/{2}",
											_nLastValidPeriodIndex, _vhlInfoInternal.ForwardTime,
											GetCurrentPeriodDuration()));
									}
								}
								else
								{
									if (_vhlInfoInternal.ForwardTime * 2.0 + 10.0 < GetCurrentPeriodDuration())
									{
										_nLastValidPeriodIndex = _vhlInfoInternal.Period - 1;
										Trace.WriteLine(String.Format(" ---------------- _nLastValidPeriodIndex = {0}, ForwardTime={1}/{2}",
											_nLastValidPeriodIndex, _vhlInfoInternal.ForwardTime,
											GetCurrentPeriodDuration()));
									}
								}
							}
						}
					}
					// Reached in every branch, so the info is sent on every pass, paused and
					// finished ones included.
					_vhlInfoMgr.SendVHLInfo();
				}
				catch
				{
					// A failing pass waits one second on the stop event and leaves the loop if it
					// is signalled; otherwise the usual 500 ms wait follows, so failures repeat
					// about every 1.5 s.
					if (_timeUpdateThreadStopEvent.WaitOne(_cErrorTimeout))
						break;
				}
				finally
				{
					// Runs on every pass, including the one ended by break, so scores are saved
					// and listeners notified after every pass.
					_databaseMgr.UpdateScores(_vhlInfoInternal);
					OnDataUpdated();
				}
			} while (!(_timeUpdateThreadStopEvent.WaitOne(_cWaitTimeout)));
		}

		/// <summary>
		/// Thread entry point; an abort from StopTimeUpdate is swallowed, and any other exception
		/// escaping the loop, such as one from loading scores before it, ends the session through
		/// StopTimeUpdateInternal.
		/// </summary>
		private static void TimeUpdateThreadStart(object obj)
		{
			TimeMgr tmgr = obj as TimeMgr;

			try
			{
				if (tmgr != null)
					tmgr.TimeUpdateThread();
			}
			catch (ThreadAbortException)
			{
			}
			catch (Exception)
			{
				if (tmgr != null)
					tmgr.StopTimeUpdateInternal();
			}
		}

		#endregion
	}
}
