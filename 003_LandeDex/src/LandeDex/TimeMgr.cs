/*
 * Runs the game clock on a background thread. StartTimeUpdate starts a loop that loads saved
 * scores and starts or continues a period. About every 500 ms the loop recomputes elapsed and
 * added time from wall-clock ticks, has VhlInfoMgr prepare and send the shared VhlInfoInternal,
 * and saves scores. Pause and unpause change a flag and signal an event that the loop reads on its
 * next pass. The VhlInfoInternal instance is the lock shared by the loop and
 * GetCurrentPeriodDuration, and StatusChanged and DataUpdated report changes to listeners.
 */
using Microsoft.Win32;
using System;
using System.Threading;
using SLGetVHLInfoNS;

namespace LandeDex
{
    public class TimeMgr
    {
        /// <summary>
        /// Raised with the new started and paused flags after each start, stop, pause and unpause.
        /// </summary>
        public delegate void StatusChangedHandler(bool bStarted, bool bPaused);

        public event StatusChangedHandler StatusChanged;

        private void OnStatusChanged(bool bStarted, bool bPaused)
        {
            if (this.StatusChanged != null)
            {
                this.StatusChanged.Invoke(bStarted, bPaused);
            }
        }

        public delegate void DataUpdatedHandler();

        /// <summary>
        /// Raised after each loop pass and each period start; handlers run on whichever thread
        /// caused the update, usually the update thread.
        /// </summary>
        public event DataUpdatedHandler DataUpdated;

        private void OnDataUpdated()
        {
            if (this.DataUpdated != null)
            {
                this.DataUpdated.Invoke();
            }
        }

        public bool Started { get { return _bStarted; } }
        public bool Paused { get { return _bPaused; } }
        public VhlInfoInternal VhlInfoInternal { get { return _vhlInfoInternal; } }
        public GameDesc LocalGameDesc { get { return _localGameDesc; } }

        private Thread _timeUpdateThread = null;
        private bool _bStarted = false;
        private bool _bPaused = false;

        private VhlInfoMgr _vhlInfoMgr = null;
        private Settings _settings = null;
        private GameDesc _localGameDesc = null;
        private DatabaseMgr _databaseMgr = null;

        /// <summary>
        /// Set to end the loop; the loop waits on it between passes, so setting it also cuts the
        /// 500 ms wait short.
        /// </summary>
        private ManualResetEvent _timeUpdateThreadStopEvent = new ManualResetEvent(false);
        /// <summary>
        /// Signalled on start and unpause; the loop consumes it with a zero wait and then
        /// re-anchors the clock, so each resume counts time from that moment.
        /// </summary>
        private AutoResetEvent _timeUpdateThreadPauseEvent = new AutoResetEvent(false);

        /// <summary>
        /// Pause between loop passes in milliseconds; _cErrorTimeout is the extra wait after a
        /// failed pass.
        /// </summary>
        private const int _cWaitTimeout = 500;
        private const int _cErrorTimeout = 1000;

        private VhlInfoInternal _vhlInfoInternal = new VhlInfoInternal();

        public TimeMgr(VhlInfoMgr vhlInfoMgr, Settings settings, GameDesc localGameDesc, DatabaseMgr databaseMgr)
        {
            // Lets the Time setter reach the game description and period length for its reverse
            // display.
            _vhlInfoInternal.TimeMgr = this;
            _vhlInfoMgr = vhlInfoMgr;
            _settings = settings;
            _localGameDesc = localGameDesc;
            _databaseMgr = databaseMgr;
            _vhlInfoInternal.IsReverseTime = _settings.ReverseTime;
        }

        public double GetCurrentPeriodDuration()
        {
            // VhlInfoInternal returns _vhlInfoInternal, so this takes the same lock as the update
            // loop.
            lock (VhlInfoInternal)
            {
                if (_localGameDesc.Exist)
                {
                    // A period outside 1..PeriodsDuration.Length falls back to the first duration:
                    // with two durations, period 3 uses index 0.
                    int periodIdx = _vhlInfoInternal.Period > 0 && _vhlInfoInternal.Period <= _localGameDesc.PeriodsDuration.Length ?
                                        _vhlInfoInternal.Period - 1 : 0;
                    return Helper.SecondsInMinutes* _localGameDesc.PeriodsDuration[periodIdx];
                }
                else
                {
                    return Helper.SecondsInMinutes* _localGameDesc.DefaultPeriodDuration;
                }
            }
        }

        public void StartTimeUpdate()
        {
            // A call while running does nothing, so no second update thread is started.
            if (_bStarted)
                return;
            if (_vhlInfoMgr == null)
                throw new InvalidOperationException("VhlInfoMgr must not be null.");

            _vhlInfoInternal.LastStartTime = DateTime.Now;

            // Clearing stop and setting pause before the thread starts makes the first pass
            // re-anchor the clock instead of exiting.
            _timeUpdateThreadStopEvent.Reset();
            _timeUpdateThreadPauseEvent.Set();
            _timeUpdateThread = new Thread(new ParameterizedThreadStart(TimeUpdateThreadStart));
            _timeUpdateThread.Start(this);
            _bStarted = true;
            _bPaused = false;
            OnStatusChanged(_bStarted, _bPaused);
        }

        public void StopTimeUpdate()
        {
            if (!_bStarted)
                return;

            _timeUpdateThreadStopEvent.Set();
            _timeUpdateThreadPauseEvent.Reset();
            // Waits up to Helper.AbortThreadTimeout for the loop to see the stop event, then
            // aborts it; TimeUpdateThreadStart swallows the resulting ThreadAbortException.
            if (_timeUpdateThread!=null && !_timeUpdateThread.Join(Helper.AbortThreadTimeout))
            {
                _timeUpdateThread.Abort();
            }
            _timeUpdateThread = null;
            _bStarted = false;
            _bPaused = true;
            OnStatusChanged(_bStarted, _bPaused);
        }

        /// <summary>
        /// Same as StopTimeUpdate without Join or Abort, because it is called from the update
        /// thread itself, which cannot wait for its own end.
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

        public void PauseTimeUpdate()
        {
            // Only the flag changes; the loop notices it on its next pass, within about 500 ms,
            // marks both clocks stopped and keeps sending.
            _bPaused = true;
            OnStatusChanged(_bStarted, _bPaused);
        }

        public void UnpauseTimeUpdate()
        {
            _bPaused = false;
            // The signalled event makes the loop take the current Time as its new start, so paused
            // seconds are not counted.
            _vhlInfoInternal.LastStartTime = System.DateTime.Now;
            _timeUpdateThreadPauseEvent.Set();
            OnStatusChanged(_bStarted, _bPaused);
        }

        public void StartNextPeriod(int period, bool bContinue)
        {
            // With a game description, a period past the configured count is ignored; e.g. with
            // two periods, period 3 returns without change.
            if (_localGameDesc.Exist && period > _localGameDesc.PeriodsDuration.Length)
                return;

            // Period is set before Time, whose setter works the reverse display out for the period.
            _vhlInfoInternal.Period = period;
            _vhlInfoInternal.TimeStartTime = System.DateTime.Now;
            // StartTime and Time both begin at the period's minimum time, and TimeStartTime is the
            // wall-clock moment from which elapsed seconds are measured.
            _vhlInfoInternal.StartTime = Helper.GetPeriodMinTime(period, _localGameDesc);
            _vhlInfoInternal.Time = Helper.GetPeriodMinTime(period, _localGameDesc);
            _vhlInfoInternal.IsTimeRunning = true;
            _vhlInfoInternal.ResetAddTime();
            // A fresh period creates new score records and zeroes its scores; continuing keeps
            // what LoadScores read.
            if (!bContinue)
            {
                _databaseMgr.CreateScores(_vhlInfoInternal);
                _vhlInfoInternal.CurrPeriodTeam1Score = 0;
                _vhlInfoInternal.CurrPeriodTeam2Score = 0;
                // Period 1 starts a new game, so earlier per-period scores are dropped.
                if (_vhlInfoInternal.Period == 1)
                {
                    _vhlInfoInternal.Team1PeriodsScore.Clear();
                    _vhlInfoInternal.Team2PeriodsScore.Clear();
                }

                // Pads both lists to Period entries, using the first list's count for both; e.g.
                // period 3 with one entry adds two zeros, then index 2 is zeroed.
                while (_vhlInfoInternal.Period > _vhlInfoInternal.Team1PeriodsScore.Count)
                {
                    _vhlInfoInternal.Team1PeriodsScore.Add(0);
                    _vhlInfoInternal.Team2PeriodsScore.Add(0);
                }
                _vhlInfoInternal.Team1PeriodsScore[_vhlInfoInternal.Period - 1] = 0;
                _vhlInfoInternal.Team2PeriodsScore[_vhlInfoInternal.Period - 1] = 0;
            }
            OnDataUpdated();
        }

        private void TimeUpdateThread()
        {
            // Saved scores are loaded first; a nonzero Period afterwards means the period
            // continues without resetting its scores.
            _databaseMgr.LoadScores(_vhlInfoInternal);
            bool bContinue = _vhlInfoInternal.Period != 0;
            StartNextPeriod(bContinue ? _vhlInfoInternal.Period : 1, bContinue);

            WaitHandle[] waitHandles = new WaitHandle[] { _timeUpdateThreadPauseEvent, _timeUpdateThreadStopEvent };
            do
            {
                try
                {
                    // While paused the clocks are flagged stopped and the info is still sent each
                    // pass; continue jumps to the loop condition, passing through finally.
                    if (_bPaused)
                    {
                        lock (_vhlInfoInternal)
                        {
                            _vhlInfoInternal.IsTimeRunning = false;
                            _vhlInfoInternal.IsAddTimeRunning = false;
                            _vhlInfoMgr.PrepareVHLInfo(_vhlInfoInternal);
                        }
                        _vhlInfoMgr.SendVHLInfo();
                        continue;
                    }

                    // A zero wait consumes the event set by start or unpause; both clocks then
                    // restart from their current values at the present moment.
                    if (_timeUpdateThreadPauseEvent.WaitOne(0))
                    {
                        lock (_vhlInfoInternal)
                        {
                            _vhlInfoInternal.TimeStartTime = System.DateTime.Now;
                            _vhlInfoInternal.StartTime = _vhlInfoInternal.Time;
                            _vhlInfoInternal.TimeLastUpdateTime = System.DateTime.Now;

                            _vhlInfoInternal.StartAddTime = _vhlInfoInternal.AddTime;
                            _vhlInfoInternal.AddTimeStartTime = System.DateTime.Now;
                            _vhlInfoInternal.AddTimeLastUpdateTime = System.DateTime.Now;
                            _vhlInfoInternal.IsTimeRunning = true;
                            _vhlInfoInternal.IsAddTimeRunning = true;
                        }
                    }

                    lock (_vhlInfoInternal)
                    {
                        if (_vhlInfoInternal.IsAddTimeRunning)
                        {
                            // Ticks are 100 ns, so dividing by 10,000,000 gives seconds:
                            // 25,000,000 ticks since AddTimeStartTime add 2.5 s to StartAddTime.
                            _vhlInfoInternal.AddTime = _vhlInfoInternal.StartAddTime +
                                ((DateTime.Now.Ticks - _vhlInfoInternal.AddTimeStartTime.Ticks) / 1000.0 / 10000.0);
                            _vhlInfoInternal.AddTimeLastUpdateTime = System.DateTime.Now;
                        }

                        // Time advances before the period end, or past it when
                        // StopTimeDuringAddTime is off; otherwise it is frozen and clamped to the
                        // end below.
                        if (_vhlInfoInternal.Time < Helper.GetPeriodMaxTime(_vhlInfoInternal.Period, _localGameDesc) ||
                            !_settings.StopTimeDuringAddTime)
                        {
                            _vhlInfoInternal.Time = _vhlInfoInternal.StartTime +
                                ((DateTime.Now.Ticks - _vhlInfoInternal.TimeStartTime.Ticks) / 1000.0 / 10000.0);
                            _vhlInfoInternal.TimeLastUpdateTime = System.DateTime.Now;

                            // On first crossing the period end, added time starts from the
                            // overshoot: with end 2700 and Time 2700.4, StartAddTime is 0.4.
                            if (_vhlInfoInternal.Time >= Helper.GetPeriodMaxTime(_vhlInfoInternal.Period, _localGameDesc) &&
                                !_vhlInfoInternal.IsAddTimeRunning)
                            {
                                _vhlInfoInternal.AddTimeStartTime = System.DateTime.Now;
                                _vhlInfoInternal.AddTimeLastUpdateTime = System.DateTime.Now;
                                _vhlInfoInternal.StartAddTime = _vhlInfoInternal.Time - Helper.GetPeriodMaxTime(_vhlInfoInternal.Period, _localGameDesc);
                                _vhlInfoInternal.IsAddTimeRunning = true;
                            }

                            // Below the period end there is no added time, so added time still
                            // running, as right after a resume, is reset.
                            if (_vhlInfoInternal.Time < Helper.GetPeriodMaxTime(_vhlInfoInternal.Period, _localGameDesc) &&
                                _vhlInfoInternal.IsAddTimeRunning)
                            {
                                _vhlInfoInternal.ResetAddTime();
                            }
                        }
                        else
                        {
                            _vhlInfoInternal.IsTimeRunning = false;
                            _vhlInfoInternal.Time = _vhlInfoInternal.Time > Helper.GetPeriodMaxTime(_vhlInfoInternal.Period, _localGameDesc)
                                ? Helper.GetPeriodMaxTime(_vhlInfoInternal.Period, _localGameDesc)
                                : _vhlInfoInternal.Time;
                        }

                        // Prepared under the lock so the data handed over is consistent; sending
                        // happens outside it.
                        _vhlInfoMgr.PrepareVHLInfo(_vhlInfoInternal);
                    }
                    _vhlInfoMgr.SendVHLInfo();
                }
                catch
                {
                    // Ignore error 
                    if (_timeUpdateThreadStopEvent.WaitOne(_cErrorTimeout))
                        break;
                }
                finally
                {
                    // Runs after every pass, including paused, failed and final ones, so scores
                    // are saved and listeners updated each time.
                    _databaseMgr.UpdateScores(_vhlInfoInternal);
                    OnDataUpdated();
                }
            }
            while (!_timeUpdateThreadStopEvent.WaitOne(_cWaitTimeout));
        }

        private static void TimeUpdateThreadStart(Object obj)
        {
            // The thread receives the TimeMgr as an object; anything else makes the thread end at
            // once.
            TimeMgr timeMgr = obj as TimeMgr;
            try
            {
                if (timeMgr != null)
                    timeMgr.TimeUpdateThread();
            }
            catch (ThreadAbortException)
            {
                // Ignore aborting
            }
            catch (Exception)
            {
                // Any other failure puts the manager in the stopped state and raises
                // StatusChanged.
                if (timeMgr != null) timeMgr.StopTimeUpdateInternal();
            }
        }


    }
}
