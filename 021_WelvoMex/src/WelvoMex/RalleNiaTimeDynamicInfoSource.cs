using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using TitlePluginsInterfaces.DynamicInfoSources;
using DalvaVia;

namespace WelvoMex
{
    /// <summary>
    /// Polls the scoreboard COM object and mirrors its values into GameRuntimeInfo; every access to
    /// the COM object and to the mirror happens under _ralleNiaPlayerInfoLock.
    /// </summary>
    public class RalleNiaTimeDynamicInfoSource : IDynamicInfoSource<DynamicInfo>
    {
        //------------------------------------------------------------------------
        public const int s_team1Id = 0;
        public const string s_team1IdStr = "0";

        public const int s_team2Id = 1;
        public const string s_team2IdStr = "1";

        //------------------------------------------------------------------------
        private ISLSportPlayerInfo _ralleNiaPlayerInfo;
        /// <summary>
        /// Guards the COM reference and _gameRTInfo together, so Infos never sees a half-applied
        /// update.
        /// </summary>
        private readonly object _ralleNiaPlayerInfoLock = new object();

        private readonly GameRuntimeInfo _gameRTInfo = new GameRuntimeInfo();

        private CancellationTokenSource _cts;
        private Task _updateTask;

        //------------------------------------------------------------------------
        private static readonly int s_updateTimeout = 500;
        private void InitSportPlayerInfo()
        {
            try
            {
                lock (_ralleNiaPlayerInfoLock)
                {
                    // Creates the COM object only once; an existing instance is kept.
                    _ralleNiaPlayerInfo = _ralleNiaPlayerInfo ?? new SLSportTime();
                    if (_ralleNiaPlayerInfo != null)
                    {
                        _ralleNiaPlayerInfo.GetMaxNumPlayers(out int x);

                        // A reported maximum of 0 players is treated as no usable source, so later
                        // loads and updates return at once.
                        if(x == 0)
                            _ralleNiaPlayerInfo = null;
                    }
                }
            }
            catch
            {
                // Any failure to create or query the COM object leaves the source absent rather
                // than propagating.
                _ralleNiaPlayerInfo = null;
                return;
            }
        }

        //------------------------------------------------------------------------
        private void DeinitSportPlayerInfo()
        {
            lock (_ralleNiaPlayerInfoLock)
            {
                _ralleNiaPlayerInfo = null;
            }
        }

        //------------------------------------------------------------------------
        private void UpdateGameRuntimeInformation(bool bLoad = false)
        {
            lock (_ralleNiaPlayerInfoLock)
            {
                if (_ralleNiaPlayerInfo == null)
                {
                    return;
                }

                uint uiScoreVersion;
                uint uiFoulsVersion;

                int p1;
                int s1;
                int f1out;
                int f1outTotal;

                // Holds the player id of the most recent change, which becomes the id of the
                // raised change.
                int _lastCall = 0;

                // Each of the four blocks compares the source's version counter with the stored
                // one and reads the last changed player only on a mismatch.
                _ralleNiaPlayerInfo.GetScoreInfoVersion(0, out uiScoreVersion);
                if (_gameRTInfo.Team1ScoresInfoVersion != uiScoreVersion)
                {
                    // The version returned with the value replaces the one read a moment earlier,
                    // so a change between the two calls is not read twice.
                    _ralleNiaPlayerInfo.GetLastPlayerScore(0, out p1, out s1, out uiScoreVersion);
                    _gameRTInfo.SetTeam1PlayerScore(p1, s1);
                    // Throws for an id beyond the loaded player count, and that exception leaves
                    // this method under the lock; in the polling loop it also ends the loop.
                    _gameRTInfo.SetLastPlayer(0, p1);
                    _gameRTInfo.Team1ScoresInfoVersion = uiScoreVersion;

                    _lastCall = p1;

                    // During a load the values are only stored and a single InfoLoaded is raised
                    // at the end instead of per-value changes.
                    if (!bLoad)
                    {
                        OnInfoChanged(new PlayerDynamicInfo(s_team1IdStr, _lastCall.ToString(),GameRuntimeInfo.s_score, s1.ToString()));
                    }
                }

                _ralleNiaPlayerInfo.GetScoreInfoVersion(1, out uiScoreVersion);
                if (_gameRTInfo.Team2ScoresInfoVersion != uiScoreVersion)
                {
                    _ralleNiaPlayerInfo.GetLastPlayerScore(1, out p1, out s1, out uiScoreVersion);     
                    _gameRTInfo.SetTeam2PlayerScore(p1, s1);
                    _gameRTInfo.SetLastPlayer(1, p1);
                    _gameRTInfo.Team2ScoresInfoVersion = uiScoreVersion;

                    _lastCall = p1;

                    if (!bLoad)
                    {
                        OnInfoChanged(new PlayerDynamicInfo(s_team2IdStr, _lastCall.ToString(), GameRuntimeInfo.s_score, s1.ToString()));
                    }
                }

                _ralleNiaPlayerInfo.GetFoulsInfoVersion(0, out uiFoulsVersion);
                if (_gameRTInfo.Team1FoulsInfoVersion != uiFoulsVersion)
                {
                    _ralleNiaPlayerInfo.GetLastPlayerFoulsPeriod(0, out p1, out f1out, out uiFoulsVersion);
                    // The period fouls call gives only the period count, so the total is fetched
                    // separately for the same player.
                    _ralleNiaPlayerInfo.GetPlayerFoulsTotal(0, p1, out f1outTotal);
                    _gameRTInfo.SetTeam1PlayerFoul(p1, f1out, f1outTotal);
                    _gameRTInfo.SetLastPlayer(0, p1);
                    _gameRTInfo.Team1FoulsInfoVersion = uiFoulsVersion;

                    _lastCall = p1;

                    if (!bLoad)
                    {
                        OnInfoChanged(new PlayerDynamicInfo(s_team1IdStr, _lastCall.ToString(), GameRuntimeInfo.s_foulsPeriod, f1out.ToString()));
                        OnInfoChanged(new PlayerDynamicInfo(s_team1IdStr, _lastCall.ToString(), GameRuntimeInfo.s_foulsTotal, f1outTotal.ToString()));
                    }

                }

                _ralleNiaPlayerInfo.GetFoulsInfoVersion(1, out uiFoulsVersion);
                if (_gameRTInfo.Team2FoulsInfoVersion != uiFoulsVersion)
                {
                    _ralleNiaPlayerInfo.GetLastPlayerFoulsPeriod(1, out p1, out f1out, out uiFoulsVersion);
                    _ralleNiaPlayerInfo.GetPlayerFoulsTotal(1, p1, out f1outTotal);
                    _gameRTInfo.SetTeam2PlayerFoul(p1, f1out, f1outTotal);
                    _gameRTInfo.SetLastPlayer(1, p1);
                    _gameRTInfo.Team2FoulsInfoVersion = uiFoulsVersion;

                    _lastCall = p1;

                    if (!bLoad)
                    {
                        OnInfoChanged(new PlayerDynamicInfo(s_team2IdStr, _lastCall.ToString(), GameRuntimeInfo.s_foulsPeriod, f1out.ToString()));
                        OnInfoChanged(new PlayerDynamicInfo(s_team2IdStr, _lastCall.ToString(), GameRuntimeInfo.s_foulsTotal, f1outTotal.ToString()));
                    }
                }

                if (bLoad)
                {
                    OnInfoLoaded();
                }
             }
        }

        //------------------------------------------------------------------------
        private void LoadGameRuntimeInformation()
        {
            lock (_ralleNiaPlayerInfoLock)
            {
                if (_ralleNiaPlayerInfo == null)
                {
                    return;
                }

                // Resizes the arrays to the source's maximum before filling them, which also
                // clears any earlier values.
                _ralleNiaPlayerInfo.GetMaxNumPlayers(out int maxPlayers);
                _gameRTInfo.SetPlayersNumber(maxPlayers);

                for (int i = 0; i < maxPlayers; i++)
                {
                    int f1TotalOut;
                    int f1out;
                    int s1out;

                    _ralleNiaPlayerInfo.GetPlayerFoulsTotal(s_team1Id, i, out f1TotalOut);
                    _ralleNiaPlayerInfo.GetPlayerFoulsPeriod(s_team1Id, i, out f1out);
                    _ralleNiaPlayerInfo.GetPlayerScore(s_team1Id, i, out s1out);   
                    _gameRTInfo.SetTeam1PlayerFoul(i, f1out, f1TotalOut);
                    _gameRTInfo.SetTeam1PlayerScore(i, s1out);
                    

                    _ralleNiaPlayerInfo.GetPlayerFoulsTotal(s_team2Id, i, out f1TotalOut);
                    _ralleNiaPlayerInfo.GetPlayerFoulsPeriod(s_team2Id, i, out f1out);
                    _ralleNiaPlayerInfo.GetPlayerScore(s_team2Id, i, out s1out);
                    _gameRTInfo.SetTeam2PlayerFoul(i, f1out, f1TotalOut);
                    _gameRTInfo.SetTeam2PlayerScore(i, s1out);
                }
            }
        }

        //------------------------------------------------------------------------
        private void UpdateTaskMethod(CancellationToken ct)
        {
            // Loads the full state and syncs the version counters before polling, so the first
            // poll reports only real changes.
            Reload();

            while (!ct.IsCancellationRequested)
            {
                UpdateGameRuntimeInformation();

                // Polling interval in milliseconds; cancellation is noticed only after the current
                // sleep ends, so Stop may block up to this long.
                Thread.Sleep(s_updateTimeout);
            }
        }

        #region Interface members
        public IReadOnlyList<DynamicInfo> Infos
        {
            // Returns a fresh snapshot list taken under the lock.
            get { lock (_ralleNiaPlayerInfoLock) { return _gameRTInfo.CreateDynamicInfo(); } }
        }

        public event EventHandler<DynamicInfoChangedEventArgs<DynamicInfo>> InfoChanged;
        public event EventHandler InfoLoaded;
        protected void OnInfoChanged(DynamicInfo info)
        {
            // Raised while the lock is held, from the polling thread; handlers that call back into
            // Infos re-enter on the same thread.
            InfoChanged?.Invoke(this, new DynamicInfoChangedEventArgs<DynamicInfo>(info));
        }

        protected void OnInfoLoaded()
        {
            InfoLoaded?.Invoke(this, EventArgs.Empty);
        }

        //------------------------------------------------------------------------
        public void Reload()
        {
            // When the source is already present, only the version-driven refresh runs, without a
            // full reload.
            if(_ralleNiaPlayerInfo == null)
            {
                InitSportPlayerInfo();
                LoadGameRuntimeInformation();
            }
            UpdateGameRuntimeInformation(true);
        }

        /// <summary>
        /// Start updating dynamic info
        /// </summary>
        public void Start()
        {
            // A second Start while running has no effect.
            if (_updateTask != null)
                return;

            _cts = new CancellationTokenSource();
            // LongRunning gives the polling loop its own thread, since it blocks in Thread.Sleep
            // for its whole life.
            _updateTask = Task.Factory.StartNew(() => UpdateTaskMethod(_cts.Token), _cts.Token, TaskCreationOptions.LongRunning, TaskScheduler.Default);
        }

        /// <summary>
        /// Stop updating dynamic info
        /// </summary>
        public void Stop()
        {
            if (_updateTask == null)
                return;

            _cts.Cancel();
            try
            {
                // Waits for the loop to finish its current cycle so no events are raised after
                // Stop returns.
                _updateTask.Wait();
            }
            catch (AggregateException)
            {
                // On stop getting exception that task was cancelled. We don't need to log it.
            }
            finally
            {
                _cts = null;
                _updateTask = null;
            }
        }
        #endregion
    }
}
