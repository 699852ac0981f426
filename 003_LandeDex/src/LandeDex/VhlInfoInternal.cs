/*
 * Holds the live game state shared between TimeMgr's update thread and the GUI: period, running
 * time and added time with their wall-clock anchors, shootout states and per-period scores.
 * Period, Time, TimeForGUI, AddTime, MaxAddTime and IsAddTimeShow raise PropertyChanged; the other
 * members change silently. TimeMgr's update loop locks on this object while reading or writing it,
 * and the Time setter calls back into TimeMgr to work out TimeForGUI.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using SLGetVHLInfoNS;

namespace LandeDex
{
    public class VhlInfoInternal : INotifyPropertyChanged
    {
        public bool _bIsReverseTime = true;
        public bool _bIsTimeRunning = false;
        private int _period = 1;
        private double _timeForGUI = 0.0;
        /// <summary>
        /// Set by TimeMgr when it starts or unpauses.
        /// </summary>
        public DateTime LastStartTime = DateTime.MinValue;
        private double _time = 0.0;
        /// <summary>
        /// TimeStartTime is the wall-clock moment at which the game clock stood at StartTime; Time
        /// is StartTime plus the seconds since then.
        /// </summary>
        public DateTime TimeStartTime;
        public double StartTime = 0.0;
        public DateTime TimeLastUpdateTime;
        public double _addTime = 0.0;
        /// <summary>
        /// Same pairing for added time: AddTime is StartAddTime plus the seconds since
        /// AddTimeStartTime.
        /// </summary>
        public DateTime AddTimeStartTime;
        public double StartAddTime = 0.0;
        public DateTime AddTimeLastUpdateTime;
        /// <summary>
        /// Two minutes, in seconds.
        /// </summary>
        private double _maxAddTime = 2.0 * Helper.SecondsInMinutes;
        private bool _bIsAddTimeRunning = false;
        private bool _bIsAddTimeShow = false;

        /// <summary>
        /// One entry per kick, five kicks per team, all starting as Initial.
        /// </summary>
        public ShootoutState[] _team1ShootoutsState = new ShootoutState[5] { ShootoutState.Initial, ShootoutState.Initial, ShootoutState.Initial, ShootoutState.Initial, ShootoutState.Initial };
        public ShootoutState[] _team2ShootoutsState = new ShootoutState[5] { ShootoutState.Initial, ShootoutState.Initial, ShootoutState.Initial, ShootoutState.Initial, ShootoutState.Initial };
        public bool _bIsShootouts = false;

        private int _currPeriodTeam1Score = 0;
        private int _currPeriodTeam2Score = 0;
        private List<int> _team1PeriodsScore = new List<int>();
        private List<int> _team2PeriodsScore = new List<int>();

        private TimeMgr _timeMgr = null;

        public event PropertyChangedEventHandler PropertyChanged;

        // Setting Time again works TimeForGUI out for the new mode, also while the clock is stopped.
        public bool IsReverseTime { get { return _bIsReverseTime; } set { _bIsReverseTime = value; Time = _time; } }
        public bool IsTimeRunning { get { return _bIsTimeRunning; } set { _bIsTimeRunning = value; } }
        public int Period
        {
            get { return _period;}
            set
            {
                // Zero is stored as 1, so setting 0 reads back 1 and Period is never 0 through
                // this setter.
                _period = value == 0 ? 1 : value;
                OnPropertyChanged("Period");
            }
        }
        public double TimeForGUI
        {
            get { return _timeForGUI; }
            set
            {
                _timeForGUI = value;
                OnPropertyChanged("TimeForGUI");
            }
        }
        public double Time
        {
            get { return _time; }
            set
            {
                _time = value;
                // With reverse count the GUI shows what is sent to the sport-time server: the time left
                // to the period's end, e.g. period 2 of 45 + 45 minutes ends at 5400, so Time 3300
                // shows 2100. Without a TimeMgr the raw time is shown.
                if (_timeMgr != null && IsReverseTime)
                {
                    // Without a game description the end comes from GetCurrentPeriodDuration,
                    // which locks this object; the monitor is reentrant, so setting Time under
                    // that lock does not block.
                    TimeForGUI = (_timeMgr.LocalGameDesc.Exist ? Helper.GetPeriodMaxTime(Period, _timeMgr.LocalGameDesc) : _timeMgr.GetCurrentPeriodDuration()) - _time;
                }
                else
                {
                    TimeForGUI = _time;
                }
                OnPropertyChanged("Time");
            }
        }

        public double AddTime { get { return _addTime; } set { _addTime = value; OnPropertyChanged("AddTime"); } }
        public double MaxAddTime { get { return _maxAddTime; } set { _maxAddTime = value; OnPropertyChanged("MaxAddTime"); } }
         
        public bool IsAddTimeRunning { get { return _bIsAddTimeRunning; } set { _bIsAddTimeRunning = value; } }
        public bool IsAddTimeShow { get { return _bIsAddTimeShow; } set { _bIsAddTimeShow = value; OnPropertyChanged("IsAddTimeShow"); } }

        public ShootoutState[] Team1ShootoutsState { get { return _team1ShootoutsState; } }
        public ShootoutState[] Team2ShootoutsState { get { return _team2ShootoutsState; } }
        public bool IsShootouts { get { return _bIsShootouts; } set { _bIsShootouts = value; } }

        public int CurrPeriodTeam1Score { get { return _currPeriodTeam1Score; } set { _currPeriodTeam1Score = value; } }
        public int CurrPeriodTeam2Score { get { return _currPeriodTeam2Score; } set { _currPeriodTeam2Score = value; } }
        /// <summary>
        /// The lists are changed in place by callers; StartNextPeriod keeps both at the same
        /// length.
        /// </summary>
        public List<int> Team1PeriodsScore { get { return _team1PeriodsScore; } }
        public List<int> Team2PeriodsScore { get { return _team2PeriodsScore; } }

        public TimeMgr TimeMgr { get { return _timeMgr; } set { _timeMgr = value; } }

        public static int sPenaltyID = 0;
        public static uint sMaxPenaltyCount = 2;

        public void ResetAddTime()
        {
            // Zeroes added time and marks it stopped, moving its anchors to now.
            StartAddTime = 0.0;
            AddTime = 0.0;
            AddTimeStartTime = System.DateTime.Now;
            AddTimeLastUpdateTime = System.DateTime.Now;
            IsAddTimeRunning = false;
        }

        protected void OnPropertyChanged(string name)
        {
            // Copying the handler first keeps a concurrent unsubscribe from leaving a null between
            // the check and the call.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
