/*
 * Runs a background polling loop that keeps one shared VhlInfoInternal game-state object current
 * and sends it out through VhlInfoMgr about every 50 ms. When settings require a board, the loop
 * reads clock, period, attack time, scores and fouls from the SLSportTime object and whichever of
 * its optional interfaces it supports. Otherwise it advances the clock itself from wall-clock
 * ticks, measured against the period durations in LocalGameDesc. StartTimeUpdate creates the
 * thread, and StopTimeUpdate signals it to end and waits for it. Each iteration saves scores
 * through DatabaseMgr and raises DataUpdated, and code that touches the state locks the
 * VhlInfoInternal instance.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;
using DalvaVia;

namespace LorriTix
{
    public class TimeMgr
    {
        /// <summary>
        /// Non-null only between StartTimeUpdate and a stop; both stop paths set it back to null.
        /// </summary>
        private Thread _timeUpdateThread;
        /// <summary>
        /// The polling thread reads these flags without a lock, and it checks _bPaused at the top
        /// of each iteration.
        /// </summary>
        private bool _bStarted, _bPaused;
        private SLSportTime _sportTime;
        private ISLSportTimeDirection _sportTimeDir;
        private ISLSportAttackTime _sportAttackTime;
        /// <summary>
        /// Signalled to end the loop. The loop's 50 ms wait on this event also sets the polling
        /// interval, so setting it ends the loop at its next wait.
        /// </summary>
        private readonly ManualResetEvent _timeUpdateThreadStopEvent = new ManualResetEvent(false);
        /// <summary>
        /// This event resets itself once one wait succeeds. Start and unpause set it, and the
        /// loop's zero-timeout check consumes it, so the local clock is re-based only once after
        /// each start or unpause.
        /// </summary>
        private readonly AutoResetEvent _timeUpdateThreadPauseEvent = new AutoResetEvent(false);
        private readonly VhlInfoMgr _vhlInfoMgr;
        private readonly VhlInfoInternal _vhlInfoInternal = new VhlInfoInternal();
        private readonly Settings _settings;
        private readonly DatabaseMgr _databaseMgr;
        /// <summary>
        /// True when the SLSportTime object was created, false when its construction threw.
        /// </summary>
        private bool _bTableExist;

        public delegate void StatusChangedHandler(bool bStarted, bool bPaused);
        public event StatusChangedHandler StatusChanged;
        /// <summary>
        /// Also raised from the polling thread, so handlers may run off the UI thread.
        /// </summary>
        private void OnStatusChanged(bool bStarted, bool bPaused)
        {
            StatusChanged?.Invoke(bStarted, bPaused);
        }

        public delegate void DataUpdatedHandler();
        public event DataUpdatedHandler DataUpdated;
        /// <summary>
        /// Raised from the polling thread on every iteration, from its finally block.
        /// </summary>
        private void OnDataUpdated()
        {
            DataUpdated?.Invoke();
        }

        public bool Started => _bStarted;
        public bool Paused => _bPaused;

        public VhlInfoInternal VhlInfoInternal => _vhlInfoInternal;
        public Settings Settings => _settings;

        public GameDesc LocalGameDesc { get; private set; }

        /// <summary>
        /// Every argument is required. The back-reference is set before settings and the game
        /// description are loaded into the state, and then the board object is created.
        /// </summary>
        public TimeMgr(VhlInfoMgr vhlInfoMgr, Settings settings, GameDesc localGameDesc, DatabaseMgr databaseMgr)
        {
            if (vhlInfoMgr == null)
                throw new ArgumentNullException("vhlInfoMgr");
            if (settings == null)
                throw new ArgumentNullException("settings");
            if (localGameDesc == null)
                throw new ArgumentNullException("localGameDesc");
            if (databaseMgr == null)
                throw new ArgumentNullException("databaseMgr");

            _vhlInfoInternal.TimeMgr = this;
            _vhlInfoMgr = vhlInfoMgr;
            _settings = settings;
            LocalGameDesc = localGameDesc;
            _databaseMgr = databaseMgr;

            _vhlInfoInternal.FromSettings(_settings);
            _vhlInfoInternal.FromGameDesc(localGameDesc);

            InitSportTime();
        }

        /// <summary>
        /// Any exception from construction leaves every board field null. An 'as' cast gives null
        /// when the object lacks that interface, and later code checks for this.
        /// </summary>
        private void InitSportTime()
        {
            try
            {
                _sportTime = new SLSportTime();
                _sportAttackTime = _sportTime as ISLSportAttackTime;
                _sportTimeDir = _sportTime as ISLSportTimeDirection;
                _bTableExist = true;
            }
            catch
            {
                _bTableExist = false;
            }
        }

        public double GetCurrentPeriodDuration()
        {
            lock (VhlInfoInternal)
            {
                // Period is 1-based but period durations are indexed from 0, so period 1 reads
                // index 0.
                return LocalGameDesc.GetPeriodDuration(_vhlInfoInternal.Period - 1);
            }
        }

        /// <summary>
        /// Does nothing when already running. When a board is required but absent, it throws before
        /// any state changes.
        /// </summary>
        public void StartTimeUpdate()
        {
            if (_bStarted)
                return;

            //This part is purely informative. If the table don't have essential interfaces it will be detected later in form mode setting.
            if (_settings.IsBoardRequired())
            {
                // Collects the names of missing board interfaces, only for a trace message.
                string missingIfacesStr = "";
                if (_sportTime == null)
                    missingIfacesStr += " ISLSportTime";
                if (_sportAttackTime == null)
                    missingIfacesStr += " ISLSportAttackTime";
                if (_sportTimeDir == null)
                    missingIfacesStr += " ISLSportTimeDirection";
                if (_sportTime as ISLSportTimeEx == null)
                    missingIfacesStr += " ISLSportTimeEx";
                if (_sportTime as ISLSportTime2 == null)
                    missingIfacesStr += " ISLSportTime2";
                if (_sportTime as ISLSportTimeReset == null)
                    missingIfacesStr += " ISLSportTimeReset";
                if (missingIfacesStr != "")
                    Trace.WriteLine("SLBacketballFIBAReferee ERROR/Warning - SLSportTimer server don't have interfaces:" + missingIfacesStr);
            }

            if (_settings.IsBoardRequired() && !_bTableExist)
                throw new InvalidOperationException("Table doesn't exist but supposed to use.");

            // The stop event is reset first so the new loop does not exit at its first wait. The
            // pause event is set so the first iteration takes the local clock's starting point.
            _vhlInfoMgr.InitChannelFactory();
            _vhlInfoInternal.LastStartTime = DateTime.Now;
            _timeUpdateThreadStopEvent.Reset();
            _timeUpdateThreadPauseEvent.Set();
            _timeUpdateThread = new Thread(TimeUpdateThreadStart);
            _timeUpdateThread.Start(this);
            _bStarted = true;
            _bPaused = false;
            OnStatusChanged(true, false);
        }

        /// <summary>
        /// Does nothing when not started. Setting the stop event ends the loop at its next wait.
        /// The thread gets Helper.AbortThreadTimeout to finish and is aborted after that.
        /// </summary>
        public void StopTimeUpdate()
        {
            if (!_bStarted)
                return;

            _timeUpdateThreadStopEvent.Set();
            _timeUpdateThreadPauseEvent.Reset();
            if (_timeUpdateThread != null && _timeUpdateThread.Join(Helper.AbortThreadTimeout) == false)
                _timeUpdateThread.Abort();
            _timeUpdateThread = null;
            _bStarted = false;
            _bPaused = true;

            // Called only after the thread has finished or been aborted, so the loop no longer
            // sends through the factory.
            _vhlInfoMgr.DeinitChannelFactory();

            OnStatusChanged(_bStarted, _bPaused);
        }

        // Used by TimeUpdateThread only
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
        /// Only sets the flag. The loop sees it on its next iteration, marks every clock stopped
        /// and keeps sending.
        /// </summary>
        public void PauseTimeUpdate()
        {
            _bPaused = true;
            OnStatusChanged(_bStarted, _bPaused);
        }

        /// <summary>
        /// Sets the pause event so the next iteration continues the local clock from its current
        /// Time instead of counting the paused interval.
        /// </summary>
        public void UnpauseTimeUpdate()
        {
            _bPaused = false;
            _vhlInfoInternal.LastStartTime = DateTime.Now;
            _timeUpdateThreadPauseEvent.Set();
            OnStatusChanged(_bStarted, _bPaused);
        }

        public void ResetBoard()
        {
            // Does nothing when the board lacks the reset interface.
            ISLSportTimeReset tableReset = _sportTime as ISLSportTimeReset;
            if (tableReset != null)
            {
                tableReset.Reset(0);
            }
        }

        /// <summary>
        /// Ignored when a game description exists and period is past its list of durations; with 4
        /// durations, period 5 does nothing. With bContinue true the period's scores, fouls and
        /// timeouts are kept, as when resuming saved state.
        /// </summary>
        public void StartNextPeriod(int period, bool bContinue)
        {
            if (!LocalGameDesc.Exist || period <= LocalGameDesc.PeriodsDuration.Length)
            {
                _vhlInfoInternal.TimeStartTime = DateTime.Now;
                _vhlInfoInternal.StartTime = 0;
                _vhlInfoInternal.Time = 0;
                _vhlInfoInternal.Period = period;
                _vhlInfoInternal.IsTimeRunning = true;
                _vhlInfoInternal.ResetBackTime();
                if (!bContinue)
                {
                    _vhlInfoInternal.Team1CurrPeriodScore = 0;
                    _vhlInfoInternal.Team2CurrPeriodScore = 0;
                    // Database scores are created after the current-period scores are zeroed but
                    // before fouls and timeouts are reset.
                    _databaseMgr.CreateScoresInDatabase(_vhlInfoInternal);
                    _vhlInfoInternal.Team1Fouls = 0;
                    _vhlInfoInternal.Team2Fouls = 0;
                    _vhlInfoInternal.Team1Timeouts = 0;
                    _vhlInfoInternal.Team2Timeouts = 0;
                }
                OnDataUpdated();
            }
        }
        /// <summary>
        /// Called by the loop when the board reports a new period. CreateScoresInDatabase runs with
        /// the new period set and before the current-period scores are zeroed.
        /// </summary>
        private void StartNextTablePeriod(int period)
        {
            _vhlInfoInternal.Period = period;
            _databaseMgr.CreateScoresInDatabase(_vhlInfoInternal);
            _vhlInfoInternal.Team1CurrPeriodScore = 0;
            _vhlInfoInternal.Team2CurrPeriodScore = 0;
            OnDataUpdated();
        }
        /// <summary>
        /// Unparsable text counts as 0, and the decimal is truncated to int, so "3.7" gives 3.
        /// Exceptions are swallowed and the previous foul counts stay.
        /// </summary>
        private void SetTableFouls()
        {
            string strRes = string.Empty;
            decimal dRes = 0;
            try
            {
                ISLSportTimeEx sportTimeEx = _sportTime as ISLSportTimeEx;
                if (sportTimeEx != null)
                {
                    sportTimeEx.GetInfo((int)BoardFoulInfo.Team1Foul, out strRes);
                    if (!decimal.TryParse(strRes, out dRes))
                        dRes = 0;
                    _vhlInfoInternal.Team1Fouls = (int)dRes;

                    sportTimeEx.GetInfo((int)BoardFoulInfo.Team2Foul, out strRes);
                    if (!decimal.TryParse(strRes, out dRes))
                        dRes = 0;
                    _vhlInfoInternal.Team2Fouls = (int)dRes;
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Each team is read in its own try block, so a failure for team 1 still lets team 2
        /// update.
        /// </summary>
        private void SetTableGoals()
        {
            string strRes;
            decimal dRes = 0;
            try
            {
                ISLSportTimeEx sportTimeEx = _sportTime as ISLSportTimeEx;
                if (sportTimeEx != null)
                {
                    sportTimeEx.GetInfo((int)BoardScoreInfo.Team1Score, out strRes);
                    if (!decimal.TryParse(strRes, out dRes))
                        dRes = 0;
                    // The board shows a running total, and the period score is that total minus
                    // the earlier periods. If periods 1 and 2 hold 20 and 18 and the board shows
                    // 45 in period 3, the score is 7. A board value below the earlier sum, such as
                    // 30, clears the stored history and takes 30 as the score. In other games a
                    // nonzero board value is taken unless the current score is 0 and
                    // IsTeam1OldScore accepts the value.
                    if (_settings.BasketballGame)
                    {
                        if (_vhlInfoInternal.Period == 1)
                            _vhlInfoInternal.Team1CurrPeriodScore = (int)dRes;
                        else
                        {
                            // если нет сведений о счете за предыдущие периоды как в общем, а в главном счетчике цифра больше 0
                            // то нужно их сделать, вычитая сумму известную за предыдущие - однако игра продолжена после сбоя программы
                            int iScoreTotalBefore = Helper.GetTotalScoreExcludingLastPeriod(_vhlInfoInternal.Team1PeriodsScore);
                            if (dRes < iScoreTotalBefore)
                            {
                                _vhlInfoInternal.ResetTeam1PeriodsScores();
                                _vhlInfoInternal.Team1CurrPeriodScore = (int)dRes;
                            }
                            else
                                _vhlInfoInternal.Team1CurrPeriodScore = (int)dRes - iScoreTotalBefore;
                        }
                    }
                    else
                        if (dRes != 0)
                            if (!((_vhlInfoInternal.Team1CurrPeriodScore == 0) && _vhlInfoInternal.IsTeam1OldScore((int)dRes)))
                                _vhlInfoInternal.Team1CurrPeriodScore = (int)dRes;
                }
            }
            catch
            {
            }

            try
            {
                // Same rules as team 1, using team 2's history and helpers.
                ISLSportTimeEx sportTimeEx = _sportTime as ISLSportTimeEx;
                if (sportTimeEx != null)
                {
                    sportTimeEx.GetInfo((int)BoardScoreInfo.Team2Score, out strRes);
                    if (!decimal.TryParse(strRes, out dRes))
                        dRes = 0;
                    if (_settings.BasketballGame)
                    {
                        if (_vhlInfoInternal.Period == 1)
                            _vhlInfoInternal.Team2CurrPeriodScore = (int)dRes;
                        else
                        {
                            // если нет сведений о счете за предыдущие периоды как в общем, а в главном счетчике цифра больше 0
                            // то нужно их сделать, вычитая сумму известную за предыдущие - однако игра продолжена после сбоя программы
                            int iScoreTotalBefore = Helper.GetTotalScoreExcludingLastPeriod(_vhlInfoInternal.Team2PeriodsScore);
                            if (dRes < iScoreTotalBefore)
                            {
                                _vhlInfoInternal.ResetTeam2PeriodsScores();
                                _vhlInfoInternal.Team2CurrPeriodScore = (int)dRes;
                            }
                            else
                                _vhlInfoInternal.Team2CurrPeriodScore = (int)dRes - iScoreTotalBefore;
                        }
                    }
                    else
                        if (dRes != 0)
                            if (!((_vhlInfoInternal.Team2CurrPeriodScore == 0) && _vhlInfoInternal.IsTeam2OldScore((int)dRes)))
                                _vhlInfoInternal.Team2CurrPeriodScore = (int)dRes;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// False in period 1. In later periods it is true when either team's current-period score
        /// is 0 or matches that team's IsTeamNOldScore check.
        /// </summary>
        public bool SomeIntelectWasUsed4Score
        {
            get
            {
                if (_vhlInfoInternal.Period == 1)
                    return false;

                int dScore = _vhlInfoInternal.Team1CurrPeriodScore;
                if (dScore == 0 || _vhlInfoInternal.IsTeam1OldScore(dScore))
                    return true; // если в таблице очков для текущего периода нет сведений и при первой же попытке работы пришло значения 0 - значит сбои

                dScore = _vhlInfoInternal.Team2CurrPeriodScore;
                if (dScore == 0 || _vhlInfoInternal.IsTeam2OldScore(dScore))
                    return true;

                return false;
            }
        }

        private void TimeUpdateThread()
        {
            // When the game-event table exists, play continues in the saved period with counters
            // kept. Otherwise it starts period 1 with counters cleared.
            _databaseMgr.LoadScoresFromDatabase(_vhlInfoInternal);
            bool bGameEventTableExists = _databaseMgr.GameEventTableExists;
            StartNextPeriod(bGameEventTableExists ? _vhlInfoInternal.Period : 1, bGameEventTableExists);

            do
            {
                try
                {
                    // 'continue' in a do-while still evaluates the loop condition, so a paused
                    // iteration waits 50 ms, and the finally block still saves scores and raises
                    // DataUpdated.
                    if (_bPaused)
                    {
                        lock (_vhlInfoInternal)
                        {
                            _vhlInfoInternal.IsTimeRunning = false;
                            _vhlInfoInternal.IsBackTimeRunning = false;
                            _vhlInfoInternal.IsBackTimeShow = false;
                            _vhlInfoMgr.PrepareVHLInfo(_vhlInfoInternal);
                        }
                        _vhlInfoMgr.SendVHLInfo();
                        continue;
                    }
                    // Checking with zero timeout consumes the event. In local mode, StartTime and
                    // StartBackTime take the current values and the start timestamps take now, so
                    // elapsed time is counted from this point.
                    if (_timeUpdateThreadPauseEvent.WaitOne(0))
                    {
                        if (!_settings.IsBoardRequired())
                        {
                            lock (_vhlInfoInternal)
                            {
                                _vhlInfoInternal.TimeStartTime = DateTime.Now;
                                _vhlInfoInternal.StartTime = _vhlInfoInternal.Time;
                                _vhlInfoInternal.TimeLastUpdateTime = DateTime.Now;
                                _vhlInfoInternal.StartBackTime = _vhlInfoInternal.BackTime;
                                _vhlInfoInternal.BackTimeStartTime = DateTime.Now;
                                _vhlInfoInternal.BackTimeLastUpdateTime = DateTime.Now;
                                _vhlInfoInternal.IsTimeRunning = true;
                                _vhlInfoInternal.IsBackTimeRunning = true;
                                _vhlInfoInternal.IsBackTimeShow = true;
                            }
                        }
                    }

                    lock (_vhlInfoInternal)
                    {
                        if (_settings.IsBoardRequired())
                        {
                            _vhlInfoInternal.TimeLastUpdateTime = DateTime.Now;
                            uint tablePeriod;
                            double dTime;
                            int iTimeRun;
                            // While the play clock is stopped, the time from GetAnyTime replaces
                            // dTime.
                            _sportTime.GetPlayTime(out tablePeriod, out dTime, out iTimeRun);
                            if (iTimeRun == 0)
                            {
                                int iTimeSign, iTimeRun2;
                                _sportTime.GetAnyTime(out iTimeSign, out dTime, out iTimeRun2);
                            }
                            else
                            {
                                // While running, the board's estimate for the update timestamp, as
                                // a Windows file time, replaces both period and time.
                                ISLSportTime2 sportTime2 = _sportTime as ISLSportTime2;
                                if (sportTime2 != null)
                                {
                                    Int64 timeNowUtc = _vhlInfoInternal.TimeLastUpdateTime.ToFileTime();
                                    sportTime2.GetEstPlayTime((ulong)timeNowUtc, out tablePeriod, out dTime);
                                }
                            }
                            // A board reporting period 0 is treated as period 1.
                            if (tablePeriod < 1) // default board mode
                                tablePeriod = 1;
                            _vhlInfoInternal.Time = dTime;
                            if (_sportTimeDir != null)
                            {
                                int iTimeDir = 0;
                                _sportTimeDir.GetTimeDirection(out iTimeDir);
                                // A direction value of 0 means the clock counts down.
                                _vhlInfoInternal.IsReverseTime = iTimeDir == 0;
                            }
                            // StatusChanged fires only when the running state changes, and its
                            // paused argument is the board's stopped state rather than _bPaused.
                            if (_vhlInfoInternal.IsTimeRunning != (iTimeRun != 0))
                            {
                                // bRun -> run, ~bRun -> stop
                                if (iTimeRun != 0)
                                    _vhlInfoInternal.LastStartTime = DateTime.Now;

                                OnStatusChanged(_bStarted, iTimeRun == 0);
                            }
                            _vhlInfoInternal.IsTimeRunning = (iTimeRun != 0);

                            if (_vhlInfoInternal.Period != tablePeriod)
                                StartNextTablePeriod((int)tablePeriod);

                            if (_sportAttackTime != null)
                            {
                                int bRun = 0, bShow = 0;
                                _sportAttackTime.GetAttackTimeInfo(out iTimeRun, out bRun, out bShow, out dTime);

                                // A negative attack time is clamped to 0. The board's run flag
                                // drives visibility only, and IsBackTimeRunning stays false, so
                                // nothing counts it down locally.
                                _vhlInfoInternal.BackTime = dTime < 0 ? 0 : dTime;
                                _vhlInfoInternal.BackTimeLastUpdateTime = DateTime.Now;
                                _vhlInfoInternal.IsBackTimeRunning = false;
                                _vhlInfoInternal.IsBackTimeShow = (bRun != 0);
                            }

                            if (_settings.UseBoardsGoals)
                                SetTableGoals();
                            if (_settings.UseBoardsFouls)
                                SetTableFouls();

                            _vhlInfoMgr.PrepareVHLInfo(_vhlInfoInternal);
                        }
                        else
                        {
                            // Ticks are 100 ns, so dividing the tick difference by 1e7 gives
                            // seconds. With StartBackTime 24 and 3.5 s elapsed, BackTime is 20.5,
                            // and it stops at 0.
                            _vhlInfoInternal.IsReverseTime = LocalGameDesc.IsReverseTime;
                            if (_vhlInfoInternal.IsBackTimeRunning)
                            {
                                double dTimeLast = _vhlInfoInternal.StartBackTime - ((double)DateTime.Now.Ticks - _vhlInfoInternal.BackTimeStartTime.Ticks) / 1e7;
                                _vhlInfoInternal.BackTime = dTimeLast < 0 ? 0 : dTimeLast;
                                _vhlInfoInternal.BackTimeLastUpdateTime = DateTime.Now;
                            }

                            // Time counts up until it reaches the period duration. The last update
                            // can overshoot, for example from 599.98 to 600.03 for a 600 s period,
                            // and the next iteration stops the clock and clamps Time to 600.
                            if (_vhlInfoInternal.Time < LocalGameDesc.GetPeriodDuration(_vhlInfoInternal.Period - 1))
                            {
                                _vhlInfoInternal.Time = _vhlInfoInternal.StartTime + ((double)DateTime.Now.Ticks - _vhlInfoInternal.TimeStartTime.Ticks) / 1e7;
                                _vhlInfoInternal.TimeLastUpdateTime = DateTime.Now;
                            }
                            else
                            {
                                _vhlInfoInternal.IsTimeRunning = false;
                                double timePeriodDuration = LocalGameDesc.GetPeriodDuration(_vhlInfoInternal.Period - 1);
                                _vhlInfoInternal.Time = _vhlInfoInternal.Time < timePeriodDuration ? _vhlInfoInternal.Time : timePeriodDuration;
                            }

                            _vhlInfoMgr.PrepareVHLInfo(_vhlInfoInternal);
                        }
                    }

                    _vhlInfoMgr.SendVHLInfo();
                }
                catch
                {
                    // After an error the loop waits up to 1 s, or exits if stop is signalled. The
                    // continue then also runs the normal 50 ms wait.
                    if (_timeUpdateThreadStopEvent.WaitOne(s_afterErrorWaitTimeout))
                        break;
                    continue;
                }
                finally
                {
                    // Runs on every iteration, including paused and error ones.
                    _databaseMgr.UpdateScoresInDatabase(_vhlInfoInternal);
                    OnDataUpdated();
                }
            } while (!_timeUpdateThreadStopEvent.WaitOne(s_timeUpdateTimeout));
        }

        /// <summary>
        /// Entry point for the polling thread. The ThreadAbortException from StopTimeUpdate's abort
        /// is swallowed. Any other exception that escapes, such as one from the database load
        /// before the loop, stops updating through StopTimeUpdateInternal.
        /// </summary>
        private static void TimeUpdateThreadStart(object obj)
        {
            TimeMgr timeMgr = obj as TimeMgr;
            try
            {
                if (timeMgr != null)
                    timeMgr.TimeUpdateThread();
            }
            catch (ThreadAbortException)
            {
            }
            catch (Exception)
            {
                if (timeMgr != null)
                    timeMgr.StopTimeUpdateInternal();
            }
        }

        /// <summary>
        /// Polling interval and pause after an error, both in milliseconds.
        /// </summary>
        private static readonly int s_timeUpdateTimeout = 50;
        private static readonly int s_afterErrorWaitTimeout = 1000;

        /// <summary>
        /// Copies the board's clock, running state and period into the state under its lock. The
        /// period is stored as the board reports it, including 0.
        /// </summary>
        public void LoadTableGameDesc()
        {
            if (_sportTime == null || _vhlInfoInternal == null)
                return;

            lock (_vhlInfoInternal)
            {
                double dTime;
                uint iTablePeriod;
                int iTimeRun;

                _sportTime.GetPlayTime(out iTablePeriod, out dTime, out iTimeRun);
                if (iTimeRun == 0)
                {
                    int iTimeSign, iTimeRun2;
                    _sportTime.GetAnyTime(out iTimeSign, out dTime, out iTimeRun2);
                }
                _vhlInfoInternal.Time = dTime;
                _vhlInfoInternal.IsTimeRunning = (iTimeRun != 0);
                _vhlInfoInternal.Period = (int)iTablePeriod;

                try
                {
                    // GetPenaltyCount writes the shared static count directly.
                    // NotImplementedException falls back to 2, and any other exception propagates
                    // to the caller.
                    SLGetVHLInfoNS.ISLVHLSportPenaltyTime sportTimePen = _sportTime as SLGetVHLInfoNS.ISLVHLSportPenaltyTime;
                    if (sportTimePen != null)
                    {
                        sportTimePen.GetPenaltyCount(out VhlInfoInternal.s_maxPenaltyCount);
                    }
                }
                catch (NotImplementedException)
                {
                    VhlInfoInternal.s_maxPenaltyCount = 2;
                }
            }
        }
    }
}
