/*
 * Holds the live state of one game on the operator side: clock, period, fouls, shootout marks,
 * period scores and two penalty lists. Every penalty is kept twice, as a PenaltyInfoInternal in an
 * ObservableCollection for display and as a PenaltyInfo in a plain list for sending. The add,
 * remove and timing methods keep both lists in step. Both entries of one penalty share a PenaltyID
 * and, as UpdatePenaltyNumber and ProcessPenaltiesTimes expect, the same index. Most setters raise
 * PropertyChanged so bound views refresh, and the penalty methods lock the instance itself, the
 * same monitor VhlInfoMgr.PrepareVHLInfo takes while copying this state out.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.ComponentModel;
using System.Collections.ObjectModel;

namespace PriroRex
{
    public class VhlInfoInternal : INotifyPropertyChanged
    {
        

        /// <summary>
        /// Default cap copied into _maxFoulsCount when an instance is built; MaxFoulsCount can
        /// later be set per instance without touching this value.
        /// </summary>
        public static readonly int s_maxFoulsCount = 5;

        /// <summary>
        /// Per-side limit on penalties held at once; AddPenalty drops a new penalty when
        /// GetPenaltiesCount for that side has reached it. Changing it raises no notice.
        /// </summary>
        private uint _nMaxPenaltyCount = 2;
        public uint MaxPenaltyCount 
        { 
            get{return _nMaxPenaltyCount;} 
            set
            {
                _nMaxPenaltyCount = value;
            }
        }

        public bool _bIsReverseTime = true;
        /// <summary>
        /// When true, the Time setter shows the remaining period time instead of the elapsed time;
        /// changing this flag does not recompute TimeForGUI until Time is next set.
        /// </summary>
        public bool IsReverseTime 
        {
            get { return _bIsReverseTime; }
            set 
            {
                _bIsReverseTime = value;
            }
        }

        public bool _bIsRunning = false;
        /// <summary>
        /// Setting false also resets NonStopTime; that setter reads _bIsRunning, so the field must
        /// be stored first or the reset would compute an elapsed span instead of zero. No notice is
        /// raised for IsRunning itself.
        /// </summary>
        public bool IsRunning 
        {
            get { return _bIsRunning; }
            set 
            {
                _bIsRunning = value;
                if (!value)
                {
                    NonStopTime = 0;
                }
            }
        }

        private int _period = 1;
        public int Period 
        {
            get { return _period; }
            set 
            {
                // Zero is replaced by 1, so Period stays usable by readers that index with Period
                // - 1; any other value, negatives included, is stored as given.
                _period = value == 0 ? 1 : value;
                OnPropertyChanged("Period");
            }
        }

        private Double _timeForGUI = 0;
        public Double TimeForGUI
        {
            get { return _timeForGUI; }
            set
            {
                _timeForGUI = value;
                OnPropertyChanged("TimeForGUI");
            }
        }


        private Double _time = 0; // time in seconds
        public Double Time
        {
            get { return _time; }
            // Stores elapsed seconds and derives TimeForGUI: with a TimeMgr and reverse time it is
            // the current period length minus elapsed, e.g. 1200 - 300 = 900 seconds left,
            // otherwise the elapsed value itself. Two notices follow, TimeForGUI then Time.
            set 
            { 
                _time = value;
                if( _timeMgr != null && IsReverseTime )
                {
                    TimeForGUI = _timeMgr.GetCurrentPeriodDuration() - _time;
                }
                else
                {
                    TimeForGUI = _time;
                }
                OnPropertyChanged("Time"); 
            }
        }

        /// <summary>
        /// Elapsed-time base that ProcessPenaltiesTimes measures penalty progress against; it
        /// raises no notice and nothing in this class assigns it.
        /// </summary>
        public Double ForwardTime { get; set; }

        public bool _useBackTimer = false;
        public bool UseBackTimer
        {
            get {return _useBackTimer;}
            set{_useBackTimer = value;}
        }

        public Double _backTimerTime = 0;
        public Double BackTimerTime
        {
            get { return _backTimerTime; }
            set 
            {
                _backTimerTime = value;
                OnPropertyChanged("BackTimerTime");
            }
        }
        public DateTime StartTime = DateTime.Now;
        public double StartVhlTime = 0;
        public DateTime LastUpdateTime = DateTime.Now;
        /// <summary>
        /// LastStartTime marks when the clock last started; NonStopTime measures from it, and
        /// VhlInfoMgr sends it as the non-stop start time.
        /// </summary>
        public DateTime LastStartTime = DateTime.Now;

        public DateTime BackTimeStartTime = DateTime.Now;
        public double StartBackTimerTime = 0;
        public DateTime BackTimerLastUpdateTime = DateTime.Now;

        private double _nonStopTime = 0;
        public double NonStopTime
        {
            get
            {
                return _nonStopTime;
            }
            set
            {
                // The assigned value is ignored: while running it becomes the seconds since
                // LastStartTime, ticks being 100 ns so 25,000,000 ticks give 2.5, and otherwise 0.
                // Assigning any value therefore just refreshes it and notifies.
                _nonStopTime = _bIsRunning ? (DateTime.Now.Ticks - LastStartTime.Ticks) / 1.0e7 : 0;
                OnPropertyChanged("NonStopTime");
            }
        }

        private bool _showNonStop = true;
        /// <summary>
        /// Only affects the sent snapshot: when false, VhlInfoMgr reports no non-stop start time.
        /// </summary>
        public bool ShowNonStop
        {
            get
            {
                return _showNonStop;
            }
            set
            {
                _showNonStop = value;
            }
        }



        private int _team1Fouls = 0;
        public int Team1Fouls
        {
            get { return _team1Fouls; }
            set
            {
                if (_team1Fouls != value)
                {
                    // The stored value is clamped to 0..MaxFoulsCount, e.g. with the cap 5, 7
                    // becomes 5 and -1 becomes 0. The inequality test uses the raw value, so
                    // writing 7 while already at 5 stores 5 again and notifies again.
                    _team1Fouls = (value < 0 ? 0 : value > MaxFoulsCount ? MaxFoulsCount : value);
                    OnPropertyChanged("Team1Fouls");
                }
            }
        }
        private int _team2Fouls = 0;
        public int Team2Fouls
        {
            get { return _team2Fouls; }
            set
            {
                if (_team2Fouls != value)
                {
                    // Same clamping and notification rule as Team1Fouls.
                    _team2Fouls = (value < 0 ? 0 : value > MaxFoulsCount ? MaxFoulsCount : value);
                    OnPropertyChanged("Team2Fouls");
                }
            }
        }

        private int _maxFoulsCount = s_maxFoulsCount;
        public int MaxFoulsCount
        {
            get { return _maxFoulsCount; }
            set
            {
                // Lowering the cap does not re-clamp fouls already stored; the new cap applies on
                // their next assignment.
                _maxFoulsCount = value;
                OnPropertyChanged("MaxFoulsCount");
            }
        }

        private ObservableCollection<PenaltyInfoInternal> _penaltiesInternal = new ObservableCollection<PenaltyInfoInternal>();  // GUI penalties
        public ObservableCollection<PenaltyInfoInternal> PenaltiesInternal { get { return _penaltiesInternal; } }

        public List<SLGetVHLInfoNS.PenaltyInfo> _penalties = new List<SLGetVHLInfoNS.PenaltyInfo>();   // Penalties will send to table VHL
        public List<SLGetVHLInfoNS.PenaltyInfo> Penalties { get { return _penalties; } }

        public const int s_nMaxShootoutsCount = 5;

        /// <summary>
        /// Five marks per team, all starting inactive; the length must equal the shootout arrays
        /// built by VhlInfoMgr, which throws on a mismatch.
        /// </summary>
        public SLGetVHLInfoNS.ShootoutState[] _team1ShootoutsState = new SLGetVHLInfoNS.ShootoutState[s_nMaxShootoutsCount] { SLGetVHLInfoNS.ShootoutState.NONE_ACTIVE_STATE, SLGetVHLInfoNS.ShootoutState.NONE_ACTIVE_STATE, SLGetVHLInfoNS.ShootoutState.NONE_ACTIVE_STATE, SLGetVHLInfoNS.ShootoutState.NONE_ACTIVE_STATE, SLGetVHLInfoNS.ShootoutState.NONE_ACTIVE_STATE };
        public SLGetVHLInfoNS.ShootoutState[] _team2ShootoutsState = new SLGetVHLInfoNS.ShootoutState[s_nMaxShootoutsCount] { SLGetVHLInfoNS.ShootoutState.NONE_ACTIVE_STATE, SLGetVHLInfoNS.ShootoutState.NONE_ACTIVE_STATE, SLGetVHLInfoNS.ShootoutState.NONE_ACTIVE_STATE, SLGetVHLInfoNS.ShootoutState.NONE_ACTIVE_STATE, SLGetVHLInfoNS.ShootoutState.NONE_ACTIVE_STATE };

        /// <summary>
        /// Returns the live array, so callers change marks in place and no notice is raised.
        /// </summary>
        public SLGetVHLInfoNS.ShootoutState[] Team1ShootoutsState { get { return _team1ShootoutsState; } }
        public SLGetVHLInfoNS.ShootoutState[] Team2ShootoutsState { get { return _team2ShootoutsState; } }

        public bool _bIsShootouts = false;
        public bool IsShootouts 
        {
            get { return _bIsShootouts; } 
            set
            {
                _bIsShootouts = value;
            }
        }

        private SLGetVHLInfoNS.enumGoalkeeperUsage _goalkeeperUsage = SLGetVHLInfoNS.enumGoalkeeperUsage.AUTOMATIC;
        public SLGetVHLInfoNS.enumGoalkeeperUsage GoalkeeperUsage
        {
            get
            {
                return _goalkeeperUsage;
            }
            set
            {
                _goalkeeperUsage = value;
            }
        }

        /// <summary>
        /// Incremented once per new penalty pair; being static, the sequence continues across all
        /// instances in the process.
        /// </summary>
        public static int sPenaltyID = 0;
        /// <summary>
        /// Counts display-side penalties for one side only, own when true and opponent when false;
        /// the send list is not consulted.
        /// </summary>
        public int GetPenaltiesCount( bool bOwn)
        {
            int res = 0;
            foreach( var p in PenaltiesInternal)
            {
                if( p.IsOwn == bOwn)
                {
                    ++res;
                }
            }

            return res;
        }

        /// <summary>
        /// Expiry predicates used with RemoveAll: a penalty counts as finished at zero or below, so
        /// a 0-second penalty goes on the next sweep.
        /// </summary>
        public static bool EndOfTimeInternal(PenaltyInfoInternal p)
        {
            return p.CurrentPenaltyTime <= 0;
        }
        public static bool EndOfTime(SLGetVHLInfoNS.PenaltyInfo p)
        {
            return p.Time <= 0;
        }
        /// <summary>
        /// Per-period scores for each team, handed out as the live lists with no change notice.
        /// </summary>
        private List<int> _team1PeriodsScore = new List<int>();
        private List<int> _team2PeriodsScore = new List<int>();
        public List<int> Team1PeriodsScore
        {
            get
            {
                return _team1PeriodsScore;
            }
        }
        public List<int> Team2PeriodsScore
        {
            get
            {
                return _team2PeriodsScore;
            }
        }

        TimeMgr _timeMgr = null; // for show "minutes left" or "minutes have passed" according _bIsReverseTime
        public TimeMgr TimeMgr
        {
            get
            {
                return _timeMgr;
            }
            set
            {
                _timeMgr = value;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The delegate is copied before the null test so a handler removed on another thread
        /// between the test and the call cannot cause a null invocation.
        /// </summary>
        protected void OnPropertyChanged(string name)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }

        /// <summary>
        /// Sweeps each list by its own time field; ProcessPenaltiesTimes sets both fields from one
        /// value, so pairs expire together. It takes no lock itself and is called under the
        /// instance lock.
        /// </summary>
        public void RemoveAllEndOfTimePenalties()
        {
            Penalties.RemoveAll(EndOfTime);

            // Matches are gathered first because removing from an ObservableCollection while
            // enumerating it throws InvalidOperationException.
            List<PenaltyInfoInternal> forDel = new List<PenaltyInfoInternal>();
            foreach (var p in _penaltiesInternal)
            {
                if (p.CurrentPenaltyTime <= 0) // Removing the penalties with CurrentPenaltyTime <= 0, thus all 'Penalties' are removing too
                {
                    forDel.Add(p);
                }
            }

            foreach (var p in forDel)
            {
                _penaltiesInternal.Remove(p);
            }
            forDel.Clear();
        }

        // Add new penalty (must be called from GUI thread)
        public void AddPenalty(bool bIsOwn, String teamName, int playerNumber, Double penaltyTime, double startTime, bool bUseTable)
        {
            // Locks the instance so both lists change together relative to the other penalty
            // methods and to PrepareVHLInfo, which takes the same monitor.
            lock (this)
            {
                bool bPlayerExist = false;
                // With bUseTable, a player already penalised on the same side has the first
                // matching entry in each list restarted from the new, unrounded time, and nothing
                // is added.
                // Without it the same player can hold several penalties.
                if (bUseTable)
                {
                    // Check that player is having few penalties now. If so, update time, don't add and exit.
                    foreach (var p in PenaltiesInternal)
                    {
                        if (p.IsOwn == bIsOwn && p.PlayerNumber == playerNumber)
                        {
                            p.CurrentPenaltyTime = penaltyTime;    // Update time if player exist
                            p.StartPenaltyTime = penaltyTime;
                            p.StartTime = Math.Round(startTime);
                            bPlayerExist = true;
                            break;
                        }
                    }
                    foreach (var p in Penalties)
                    {
                        if (p.IsOwn == bIsOwn && p.PlayerNumber == playerNumber)
                        {
                            p.Time = penaltyTime;    // Update time if player exist
                            break;
                        }
                    }
                }

                // Maximum penalty count is MaxPenaltyCount
                if (!bPlayerExist && GetPenaltiesCount(bIsOwn) < MaxPenaltyCount)
                {
                    // A new pair is created only for an unmatched player while the side holds
                    // fewer than MaxPenaltyCount; e.g. with the limit 2 and two own penalties
                    // running, a third own penalty is dropped without notice. Both entries share
                    // one fresh ID and times are rounded to whole seconds.
                    SLGetVHLInfoNS.PenaltyInfo vhlPenalty = new SLGetVHLInfoNS.PenaltyInfo();
                    PenaltyInfoInternal penalty = new PenaltyInfoInternal();
                    vhlPenalty.IsOwn = penalty.IsOwn = bIsOwn;
                    penalty.TeamName = teamName;
                    vhlPenalty.PenaltyID = penalty.PenaltyID = sPenaltyID++;
                    vhlPenalty.PlayerNumber = penalty.PlayerNumber = playerNumber;
                    penalty.StartPenaltyTime = Math.Round(penaltyTime);
                    vhlPenalty.Time = Math.Round(penaltyTime);
                    penalty.CurrentPenaltyTime = Math.Round(penaltyTime);
                    penalty.StartTime = Math.Round(startTime); // I.e. count of seconds from the first start

                    // The display entry is added, then the send entry, so both lists grow at the
                    // same index as long as every addition goes through this method.
                    PenaltiesInternal.Add(penalty);
                    Penalties.Add(vhlPenalty);
                }
            }
        }

        // Removing one penalty (by PenaltyID)
        public void RemovePenalty( PenaltyInfoInternal penaltyInfoInternal)
        {
            if (penaltyInfoInternal == null)
            {
                return;
            }
            lock (this)
            {
                // The send entry is found by PenaltyID rather than by index, and only the first
                // match is removed.
                int nToRemoveID = penaltyInfoInternal.PenaltyID;
                PenaltiesInternal.Remove(penaltyInfoInternal);
                SLGetVHLInfoNS.PenaltyInfo vhlPenaltyToDel = null;
                foreach (var p in Penalties)
                {
                    if (nToRemoveID == p.PenaltyID)
                    {
                        vhlPenaltyToDel = p;
                        break;
                    }
                }
                if (vhlPenaltyToDel != null)
                {
                    Penalties.Remove(vhlPenaltyToDel);
                }
            }
        }

        public void UpdatePenaltyNumber()
        {
            lock (this)
            {
                // Copies player numbers to send entries by index, assuming Penalties has at least
                // as many entries and each index holds the same penalty in both lists.
                for (int i = 0; i < PenaltiesInternal.Count; ++i)
                {
                    Penalties[i].PlayerNumber = PenaltiesInternal[i].PlayerNumber;
                }
            }
        }


        /// <summary>
        /// Removes, for one side, every penalty whose player number is absent from playerNumbers,
        /// in both lists; an empty list clears that side and the other side is untouched.
        /// </summary>
        public void RemoveNonexistentPenalty(bool bIsOwn, List<int> playerNumbers)
        {
            lock (this)
            {
                // Collect penalties with nonexisting numbers
                List<PenaltyInfoInternal> toDel = new List<PenaltyInfoInternal>();
                foreach (var p in PenaltiesInternal)
                {
                    if (p.IsOwn == bIsOwn && !playerNumbers.Contains(p.PlayerNumber))   //Collect this penalty for deletion
                    {
                        toDel.Add(p);
                    }
                }
                foreach (var f in toDel)
                {
                    PenaltiesInternal.Remove(f);
                }
                // Collect 'Penalties' with nonexisting numbers
                List<SLGetVHLInfoNS.PenaltyInfo> toDel2 = new List<SLGetVHLInfoNS.PenaltyInfo>();
                foreach (var p in Penalties)
                {
                    if (p.IsOwn == bIsOwn && !playerNumbers.Contains(p.PlayerNumber))   // To delete
                    {
                        toDel2.Add(p);
                    }
                }
                foreach (var f in toDel2)
                {
                    Penalties.Remove(f);
                }
            }
        }

        // Processing the time of existing penalties (CLock 'time' is changed so we need to handle it)
        // Remove expired penalties
        public void ProcessPenaltiesTimes()
        {

            lock (this)            {
                // Elapsed time is read once so every penalty in this pass is measured against the
                // same instant.
                double backUpTimeForPenalty = ForwardTime;
                for (int i = 0; i < PenaltiesInternal.Count; ++i)
                {
                    // Remaining time is the initial length minus the time since the penalty began;
                    // e.g. a 120 s penalty started at 300 with ForwardTime 350 has 70 s left. The
                    // same number goes to both lists, indexed in parallel, before expired pairs
                    // are removed.
                    Penalties[i].Time = PenaltiesInternal[i].CurrentPenaltyTime = PenaltiesInternal[i].StartPenaltyTime - (backUpTimeForPenalty - PenaltiesInternal[i].StartTime);
                }
                RemoveAllEndOfTimePenalties();
            }
        }

    }


}
