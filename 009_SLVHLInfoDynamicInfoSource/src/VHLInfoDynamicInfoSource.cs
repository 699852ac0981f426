/*
 * Polls a scoreboard object for fouls, timeouts, volleyball serve state, goalkeeper usage and
 * period, and republishes each value as dynamic info. VHLInfoDynamicInfoSource keeps the object
 * passed to SetVHLInfoObject, cast to up to four optional interfaces. A background task started by
 * Start calls Reload once, then re-reads every 500 ms. Each read writes into a private
 * GameRuntimeInfo, whose setters raise InfoChanged, and the source forwards those events as its
 * own. Polling, the interface swap and the Infos snapshot share one lock, so a snapshot never sees
 * a half-finished pass.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using TitlePluginsInterfaces.DynamicInfoSources;
using SLGetVHLInfoNS;

namespace SLVHLInfoDynamicInfoSource
{
     /// <summary>
     /// Holds the last values read and turns them into DynamicInfo entries. Most setters raise
     /// InfoChanged only when the new value differs from the stored one, so repeated polls of
     /// unchanged values stay silent.
     /// </summary>
     class GameRuntimeInfo
    {
        /// <summary>
        /// These strings are the info keys consumers see; the team entries pair them with the team
        /// ids below.
        /// </summary>
        public static readonly string s_fouls = "Fouls";
        public static readonly string s_timeouts = "Timeouts";
        public static readonly string s_timeoutsRest = "TimeoutsRest";
        public static readonly string s_period = "Period";
        public static readonly string s_volleyballGameState = "VolleyballGameState";
        public static readonly string s_feeding = "Feeding";
        public static readonly string s_goalkeeperUsage = "GoalkeeperUsage";
        public static readonly string s_team1Id = "1";
        public static readonly string s_team2Id = "2";

        private int _team1Fouls;
        private int _team2Fouls;
        private int _team1Timeouts;
        private int _team2Timeouts;
        private int _teamTimeoutsMax;
        private int _period;
        private enumGoalkeeperUsage _goalkeeperUsage;
        private enumVolleyballGameState _volleyballGameState;
        /// <summary>
        /// These are the values reported before the first successful volleyball read: serve usage
        /// on, with team 1 serving.
        /// </summary>
        private bool _bTeam1Feeding = true;
        private bool _bTeam2Feeding;
        private bool _bUseFeeding = true;

        public int Team1Fouls
        {
            get { return _team1Fouls; }
            set
            {
                if (_team1Fouls != value)
                {
                    _team1Fouls = value;
                    OnInfoChanged(new TeamDynamicInfo(s_team1Id, s_fouls, Team1Fouls.ToString()));
                }
            }
        }
        public int Team2Fouls
        {
            get { return _team2Fouls; }
            set
            {
                if (_team2Fouls != value)
                {
                    _team2Fouls = value;
                    OnInfoChanged(new TeamDynamicInfo(s_team2Id, s_fouls, Team2Fouls.ToString()));
                }
            }
        }
        public int Team1Timeouts
        {
            get { return _team1Timeouts; }
            set
            {
                if (_team1Timeouts != value)
                {
                    _team1Timeouts = value;
                    OnInfoChanged(new TeamDynamicInfo(s_team1Id, s_timeouts, Team1Timeouts.ToString()));
                }
            }
        }
        public int Team2Timeouts
        {
            get { return _team2Timeouts; }
            set
            {
                if (_team2Timeouts != value)
                {
                    _team2Timeouts = value;
                    OnInfoChanged(new TeamDynamicInfo(s_team2Id, s_timeouts, Team2Timeouts.ToString()));
                }
            }
        }
        public int TeamTimeoutsMax
        {
            get { return _teamTimeoutsMax; }
            // This setter raises no event. TimeoutsRest is derived only in CreateDynamicInfo, so a
            // timeout change sends a fresh Timeouts entry but no TimeoutsRest entry; listeners get
            // the remaining count only through a snapshot.
            set { _teamTimeoutsMax = value; }
        }
        public int Period
        {
            get { return _period; }
            set
            {
                if (_period != value)
                {
                    _period = value;
                    OnInfoChanged(new DynamicInfo(s_period, Period.ToString()));
                }
            }
        }
        public enumGoalkeeperUsage GoalkeeperUsage
        {
            get { return _goalkeeperUsage; }
            set
            {
                if(_goalkeeperUsage != value)
                {
                    _goalkeeperUsage = value;
                    OnInfoChanged(new DynamicInfo(s_goalkeeperUsage, GoalkeeperUsage.ToString()));
                }
            }
        }
        public enumVolleyballGameState VolleyballGameState
        {
            get { return _volleyballGameState; }
            set
            {
                if (_volleyballGameState != value)
                {
                    _volleyballGameState = value;
                    OnInfoChanged(new DynamicInfo(s_volleyballGameState, VolleyballGameState.ToString()));
                }
            }
        }
        public bool IsTeam1Feeding
        {
            get { return _bTeam1Feeding; }
            set
            {
                if (_bTeam1Feeding != value)
                {
                    _bTeam1Feeding = value;
                    OnInfoChanged(new TeamDynamicInfo(s_team1Id, s_feeding, IsTeam1Feeding.ToString()));
                }
            }
        }
        public bool IsTeam2Feeding
        {
            get { return _bTeam2Feeding; }
            set
            {
                if (_bTeam2Feeding != value)
                {
                    _bTeam2Feeding = value;
                    OnInfoChanged(new TeamDynamicInfo(s_team2Id, s_feeding, IsTeam2Feeding.ToString()));
                }
            }
        }
        public bool UseFeeding
        {
            get { return _bUseFeeding; }
            // There is no change check here, so every poll that reaches UpdateVolleyballParams
            // raises a Feeding event, even when the value is unchanged.
            set 
            {
                _bUseFeeding = value;
                OnInfoChanged(new DynamicInfo(s_feeding, UseFeeding.ToString()));
            }
        }

        public event EventHandler<DynamicInfoChangedEventArgs<DynamicInfo>> InfoChanged;
        /// <summary>
        /// Handlers run synchronously on the calling thread, which during polling is the background
        /// task while it holds the source's lock.
        /// </summary>
        protected void OnInfoChanged(DynamicInfo info)
        {
            InfoChanged?.Invoke(this, new DynamicInfoChangedEventArgs<DynamicInfo>(info));
        }
        /// <summary>
        /// Builds a new list of twelve entries on each call. TimeoutsRest is max minus used: with a
        /// maximum of 3 and team 1 at 1 timeout, team 1 gets "2". A negative result is passed on as
        /// is.
        /// </summary>
        public List<DynamicInfo> CreateDynamicInfo()
        {
            return new List<DynamicInfo>() {
                        new TeamDynamicInfo(s_team1Id, s_fouls, Team1Fouls.ToString()),
                        new TeamDynamicInfo(s_team2Id, s_fouls, Team2Fouls.ToString()),
                        new TeamDynamicInfo(s_team1Id, s_timeouts, Team1Timeouts.ToString()),
                        new TeamDynamicInfo(s_team2Id, s_timeouts, Team2Timeouts.ToString()),
                        new TeamDynamicInfo(s_team1Id, s_timeoutsRest, (TeamTimeoutsMax-Team1Timeouts).ToString()),
                        new TeamDynamicInfo(s_team2Id, s_timeoutsRest, (TeamTimeoutsMax-Team2Timeouts).ToString()),
                        new DynamicInfo(s_feeding, UseFeeding.ToString()),
                        new TeamDynamicInfo(s_team1Id, s_feeding, IsTeam1Feeding.ToString()),
                        new TeamDynamicInfo(s_team2Id, s_feeding, IsTeam2Feeding.ToString()),
                        new DynamicInfo(s_period, Period.ToString()),
                        new DynamicInfo(s_volleyballGameState, VolleyballGameState.ToString()),
                        new DynamicInfo(s_goalkeeperUsage, GoalkeeperUsage.ToString()),
                    };
        }
    }

    public class VHLInfoDynamicInfoSource : IDynamicInfoSource<DynamicInfo>
    {
        /// <summary>
        /// Pause between polling passes, in milliseconds.
        /// </summary>
        private static readonly int s_updateTimeout = 500;


        /// <summary>
        /// Any of these may be null when the object lacks that interface; the matching Update
        /// method then skips that group and leaves the earlier values in place.
        /// </summary>
        private ISLVHLSportGoalkeeperUsage _sportGoalkeeperUsage;
        private ISLVHLSportVolleyball _sportVolleyball;
        private ISLVHLSportTime5 _sportTime5;
        private ISLVHLSportTime _sportTime;

        /// <summary>
        /// Guards the interface fields and the GameRuntimeInfo values against polling, interface
        /// swaps and snapshots running at once.
        /// </summary>
        private object _sportTimeLock = new object();

        private readonly GameRuntimeInfo _gameRTInfo = new GameRuntimeInfo();
        /// <summary>
        /// Each read builds a fresh list under the lock, so callers get a consistent copy that
        /// later polls do not change.
        /// </summary>
        public IReadOnlyList<DynamicInfo> Infos          {
            get
            {
                lock (_sportTimeLock)
                {
                    return _gameRTInfo.CreateDynamicInfo();
                }
            }
        }

        private CancellationTokenSource _cts;
        private Task _updateTask;

        public VHLInfoDynamicInfoSource()
        {
            // Every change recorded in GameRuntimeInfo is re-raised from this source.
            _gameRTInfo.InfoChanged += _gameRTInfo_InfoChanged;
        }

        public void SetVHLInfoObject(object obj)
        {
            // The swap happens under the lock, so a poll in progress finishes against one
            // consistent set of interfaces. An object implementing none of them, or null, clears
            // all four, and later polls then change nothing.
            lock (_sportTimeLock)
            {
                _sportGoalkeeperUsage = obj as ISLVHLSportGoalkeeperUsage;
                _sportVolleyball = obj as ISLVHLSportVolleyball;
                _sportTime5 = obj as ISLVHLSportTime5;
                _sportTime = obj as ISLVHLSportTime;
            }
        }
        private void _gameRTInfo_InfoChanged(object sender, DynamicInfoChangedEventArgs<DynamicInfo> e)
        {
            // If the event args are null, a null info is forwarded instead of throwing.
            OnInfoChanged(e?.Info);
        }

        /// <summary>
        /// Reload runs first so InfoLoaded fires once before periodic polling starts. Cancellation
        /// is checked only between passes, so Stop can wait up to one pass plus one 500 ms sleep.
        /// </summary>
        private void UpdateTaskMethod(CancellationToken ct)
        {
            Reload();
            while (! ct.IsCancellationRequested)
            {
                UpdateGameRuntimeInformation(false);
                Thread.Sleep(s_updateTimeout);
            }
        }

        /// <summary>
        /// Can be called from any thread. It takes the same lock as polling and raises InfoLoaded
        /// after a full pass.
        /// </summary>
        public void Reload()
        {
            UpdateGameRuntimeInformation(true);
        }

        private void UpdateGameRuntimeInformation(bool bLoad=false)
        {
            // The Update methods ignore bLoad; it only decides whether InfoLoaded follows. All
            // change events in a pass are raised while this lock is held.
            lock(_sportTimeLock)
            {
                UpdateTimeoutsAndFouls(bLoad);
                UpdateVolleyballParams(bLoad);
                UpdateGoalkeeperUsageParams(bLoad);
                UpdatePeriod(bLoad);
                if(bLoad)
                    OnInfoLoaded();
            }
        }

        private void UpdateTimeoutsAndFouls(bool bLoad)
        {
            if(_sportTime5 == null)
                return;
            int team1Fouls;
            int team2Fouls;
            int team1Timeouts;
            int team2Timeouts;
            int teamTimeoutsMax;

            // All three reads finish before any value is stored, so stored counts always come from
            // one pass.
            _sportTime5.GetTeamTimeoutsMax(out teamTimeoutsMax);
            _sportTime5.GetTeamFouls(out team1Fouls, out team2Fouls);
            _sportTime5.GetTeamTimeouts(out team1Timeouts, out team2Timeouts);

            _gameRTInfo.TeamTimeoutsMax = teamTimeoutsMax;
            _gameRTInfo.Team1Fouls = team1Fouls;
            _gameRTInfo.Team2Fouls = team2Fouls;
            _gameRTInfo.Team1Timeouts = team1Timeouts;
            _gameRTInfo.Team2Timeouts = team2Timeouts;

        }
        private void UpdateGoalkeeperUsageParams(bool bLoad)
        {
            if(_sportGoalkeeperUsage == null)
                return;
            enumGoalkeeperUsage goalkeeperUsage;
            _sportGoalkeeperUsage.GetGoalkeeperUsage(out goalkeeperUsage);
            _gameRTInfo.GoalkeeperUsage = goalkeeperUsage;
        }
        private void UpdateVolleyballParams(bool bLoad)
        {
            if(_sportVolleyball == null)
                return;
            int feedingTeam;
            // The variable must be initialised because it is passed by ref; BeforeMatch is what
            // gets stored if the call leaves it unchanged.
            enumVolleyballGameState gameState= enumVolleyballGameState.BeforeMatch;
            bool bUseFeeding;

            _sportVolleyball.GetFeedingTeam(out bUseFeeding, out feedingTeam);      
            _sportVolleyball.GetGameState(ref gameState);

            _gameRTInfo.UseFeeding = bUseFeeding;
            // Example: usage on with feedingTeam 2 sets team 1 false and team 2 true; usage off
            // sets both false whatever the team. Team 1 is set first, so during a switch from team
            // 1 to team 2, listeners briefly see neither team serving.
            _gameRTInfo.IsTeam1Feeding = bUseFeeding ? feedingTeam == 1 : false;
            _gameRTInfo.IsTeam2Feeding = bUseFeeding ? feedingTeam == 2 : false;
            _gameRTInfo.VolleyballGameState = gameState;
        }
        private void UpdatePeriod(bool bLoad)
        {
            if (_sportTime == null)
                return;

            uint clockPeriod = 0;
            double periodTime;
            int inOverTimeOrSuddenDeath;
            // Only the period number is used; the period time and overtime flag are discarded.
            _sportTime.GetPlayTime(out clockPeriod, out periodTime, out inOverTimeOrSuddenDeath);
            _gameRTInfo.Period = (int)clockPeriod;
        }

        protected void OnInfoChanged(DynamicInfo info)
        {
            InfoChanged?.Invoke(this, new DynamicInfoChangedEventArgs<DynamicInfo>(info));
        }
        protected void OnInfoLoaded()
        {
            // Raised at the end of each Reload, still inside the lock.
            InfoLoaded?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler<DynamicInfoChangedEventArgs<DynamicInfo>> InfoChanged;
        public event EventHandler InfoLoaded;
        public void Start()
        {
            // Calling Start again while a task exists does nothing, even if that task has already
            // ended.
            if(_updateTask != null)
                return;

            _cts = new CancellationTokenSource();
            // LongRunning gives the loop its own thread, since it blocks in Thread.Sleep instead
            // of yielding.
            _updateTask = Task.Factory.StartNew(() => 
                    UpdateTaskMethod(_cts.Token), _cts.Token, TaskCreationOptions.LongRunning, TaskScheduler.Default);

        }
        public void Stop()
        {
            if (_updateTask == null)
                return;
            _cts.Cancel();
            try
            {
                // An exception from the loop, such as one thrown by an interface call, ends the
                // task; it surfaces here as an AggregateException and is swallowed.
                _updateTask.Wait();
            }
            catch (AggregateException)
            {
            }
            finally
            {
                // Clearing both fields lets a later Start create a new task.
                _cts = null;
                _updateTask = null;
            }

        }

    }
}
