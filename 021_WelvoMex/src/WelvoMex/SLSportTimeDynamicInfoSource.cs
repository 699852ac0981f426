/*
 * Copies player scores and fouls from the COM scoreboard object into a GameRuntimeInfo and reports
 * each change through InfoChanged. Start runs a long-running task that first calls Reload, which
 * creates the COM object if needed, copies every player and raises InfoLoaded. The task then polls
 * UpdateGameRuntimeInformation every 500 ms until Stop cancels it. Each poll compares the stored
 * version for each team and kind of data with the object's version and fetches only the last
 * changed player when they differ. Infos returns a fresh snapshot of the copy.
 */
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
    /// the COM object and to the mirror happens under _sportPlayerInfoLock.
    /// </summary>
    public class SLSportTimeDynamicInfoSource : IDynamicInfoSource<DynamicInfo>
    {
        //------------------------------------------------------------------------
        public const int s_team1Id = 0;
        /// <summary>
        /// String forms of the two team ids, used as the team field of each PlayerDynamicInfo
        /// raised on change.
        /// </summary>
        public const string s_team1IdStr = "0";

        public const int s_team2Id = 1;
        public const string s_team2IdStr = "1";

        //------------------------------------------------------------------------
        private ISLSportPlayerInfo _sportPlayerInfo;
        /// <summary>
        /// Guards both the COM reference and _gameRTInfo; the polling task and callers of Infos
        /// both take this lock.
        /// </summary>
        private readonly object _sportPlayerInfoLock = new object();

        private readonly GameRuntimeInfo _gameRTInfo = new GameRuntimeInfo();

        private CancellationTokenSource _cts;
        private Task _updateTask;

        //------------------------------------------------------------------------
        private static readonly int s_updateTimeout = 500;
        /// <summary>
        /// Creates the COM object only when none is held; a maximum player count of 0, or any
        /// exception from creation or from the call, leaves the field null, which makes the load
        /// and update methods return at once.
        /// </summary>
        private void InitSportPlayerInfo()
        {
            try
            {
                lock (_sportPlayerInfoLock)
                {
                    _sportPlayerInfo = _sportPlayerInfo ?? new SLSportTime();
                    if (_sportPlayerInfo != null)
                    {
                        _sportPlayerInfo.GetMaxNumPlayers(out int maxPlayers);

                        if(maxPlayers == 0)
                            _sportPlayerInfo = null;
                    }
                }
            }
            catch
            {
                _sportPlayerInfo = null;
                return;
            }
        }

        //------------------------------------------------------------------------
        private void DeinitSportPlayerInfo()
        {
            lock (_sportPlayerInfoLock)
            {
                _sportPlayerInfo = null;
            }
        }

        //------------------------------------------------------------------------
        private void UpdateGameRuntimeInformation(bool bLoad = false)
        {
            // Event handlers raised below run while this lock is held, so readers of Infos on
            // other threads wait until the handlers return; the same thread can re-enter the lock.
            lock (_sportPlayerInfoLock)
            {
                if (_sportPlayerInfo == null)
                {
                    return;
                }

                uint uiScoreVersion;
                uint uiFoulsVersion;

                int player;
                int score;
                int periodFouls;
                int totalFouls;

                int lastPlayer = 0;

                // Example: a stored version of 3 and a reported version of 5 mean the source
                // changed, and only the player it reports as last is copied, so if several players
                // changed between two polls only that one is updated here. The version stored is
                // the one returned with the values, not the one just read.
                _sportPlayerInfo.GetScoreInfoVersion(0, out uiScoreVersion);
                if (_gameRTInfo.Team1ScoresInfoVersion != uiScoreVersion)
                {
                    _sportPlayerInfo.GetLastPlayerScore(0, out player, out score, out uiScoreVersion);
                    // A player id at or beyond the allocated count throws here, and inside the
                    // polling task this ends the loop.
                    _gameRTInfo.SetTeam1PlayerScore(player, score);
                    _gameRTInfo.SetLastPlayer(0, player);
                    _gameRTInfo.Team1ScoresInfoVersion = uiScoreVersion;

                    lastPlayer = player;

                    // During a load (bLoad true), values and versions are taken in without events;
                    // the single InfoLoaded at the end takes the place of the per-value events.
                    if (!bLoad)
                    {
                        OnInfoChanged(new PlayerDynamicInfo(s_team1IdStr, lastPlayer.ToString(),GameRuntimeInfo.s_score, score.ToString()));
                    }
                }

                _sportPlayerInfo.GetScoreInfoVersion(1, out uiScoreVersion);
                if (_gameRTInfo.Team2ScoresInfoVersion != uiScoreVersion)
                {
                    _sportPlayerInfo.GetLastPlayerScore(1, out player, out score, out uiScoreVersion);     
                    _gameRTInfo.SetTeam2PlayerScore(player, score);
                    _gameRTInfo.SetLastPlayer(1, player);
                    _gameRTInfo.Team2ScoresInfoVersion = uiScoreVersion;

                    lastPlayer = player;

                    if (!bLoad)
                    {
                        OnInfoChanged(new PlayerDynamicInfo(s_team2IdStr, lastPlayer.ToString(), GameRuntimeInfo.s_score, score.ToString()));
                    }
                }

                _sportPlayerInfo.GetFoulsInfoVersion(0, out uiFoulsVersion);
                if (_gameRTInfo.Team1FoulsInfoVersion != uiFoulsVersion)
                {
                    // The period fouls call names the player, and total fouls are then read for
                    // that same player, so both values refer to one player.
                    _sportPlayerInfo.GetLastPlayerFoulsPeriod(0, out player, out periodFouls, out uiFoulsVersion);
                    _sportPlayerInfo.GetPlayerFoulsTotal(0, player, out totalFouls);
                    _gameRTInfo.SetTeam1PlayerFoul(player, periodFouls, totalFouls);
                    _gameRTInfo.SetLastPlayer(0, player);
                    _gameRTInfo.Team1FoulsInfoVersion = uiFoulsVersion;

                    lastPlayer = player;

                    if (!bLoad)
                    {
                        OnInfoChanged(new PlayerDynamicInfo(s_team1IdStr, lastPlayer.ToString(), GameRuntimeInfo.s_foulsPeriod, periodFouls.ToString()));
                        OnInfoChanged(new PlayerDynamicInfo(s_team1IdStr, lastPlayer.ToString(), GameRuntimeInfo.s_foulsTotal, totalFouls.ToString()));
                    }

                }

                _sportPlayerInfo.GetFoulsInfoVersion(1, out uiFoulsVersion);
                if (_gameRTInfo.Team2FoulsInfoVersion != uiFoulsVersion)
                {
                    _sportPlayerInfo.GetLastPlayerFoulsPeriod(1, out player, out periodFouls, out uiFoulsVersion);
                    _sportPlayerInfo.GetPlayerFoulsTotal(1, player, out totalFouls);
                    _gameRTInfo.SetTeam2PlayerFoul(player, periodFouls, totalFouls);
                    _gameRTInfo.SetLastPlayer(1, player);
                    _gameRTInfo.Team2FoulsInfoVersion = uiFoulsVersion;

                    lastPlayer = player;

                    if (!bLoad)
                    {
                        OnInfoChanged(new PlayerDynamicInfo(s_team2IdStr, lastPlayer.ToString(), GameRuntimeInfo.s_foulsPeriod, periodFouls.ToString()));
                        OnInfoChanged(new PlayerDynamicInfo(s_team2IdStr, lastPlayer.ToString(), GameRuntimeInfo.s_foulsTotal, totalFouls.ToString()));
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
            // Reads the full table: the array size comes from the object's maximum player count,
            // and then each index of both teams is copied. SetPlayersNumber must run first because
            // the setters reject any index beyond the current size.
            lock (_sportPlayerInfoLock)
            {
                if (_sportPlayerInfo == null)
                {
                    return;
                }

                _sportPlayerInfo.GetMaxNumPlayers(out int maxPlayers);
                _gameRTInfo.SetPlayersNumber(maxPlayers);

                for (int i = 0; i < maxPlayers; i++)
                {
                    int totalFouls;
                    int periodFouls;
                    int score;

                    _sportPlayerInfo.GetPlayerFoulsTotal(s_team1Id, i, out totalFouls);
                    _sportPlayerInfo.GetPlayerFoulsPeriod(s_team1Id, i, out periodFouls);
                    _sportPlayerInfo.GetPlayerScore(s_team1Id, i, out score);   
                    _gameRTInfo.SetTeam1PlayerFoul(i, periodFouls, totalFouls);
                    _gameRTInfo.SetTeam1PlayerScore(i, score);
                    

                    _sportPlayerInfo.GetPlayerFoulsTotal(s_team2Id, i, out totalFouls);
                    _sportPlayerInfo.GetPlayerFoulsPeriod(s_team2Id, i, out periodFouls);
                    _sportPlayerInfo.GetPlayerScore(s_team2Id, i, out score);
                    _gameRTInfo.SetTeam2PlayerFoul(i, periodFouls, totalFouls);
                    _gameRTInfo.SetTeam2PlayerScore(i, score);
                }
            }
        }

        //------------------------------------------------------------------------
        private void UpdateTaskMethod(CancellationToken ct)
        {
            // The initial Reload runs on the task thread, so InfoLoaded is raised there before
            // polling starts.
            Reload();

            while (!ct.IsCancellationRequested)
            {
                UpdateGameRuntimeInformation();

                // Sleeps 500 ms per round; cancellation is checked only between rounds, so Stop
                // can wait up to one sleep plus one update.
                Thread.Sleep(s_updateTimeout);
            }
        }

        #region Interface members
        public IReadOnlyList<DynamicInfo> Infos
        {
            // Builds a new list under the lock on each read, so callers get a snapshot that later
            // polls do not change.
            get { lock (_sportPlayerInfoLock) { return _gameRTInfo.CreateDynamicInfo(); } }
        }

        public event EventHandler<DynamicInfoChangedEventArgs<DynamicInfo>> InfoChanged;
        public event EventHandler InfoLoaded;
        protected void OnInfoChanged(DynamicInfo info)
        {
            InfoChanged?.Invoke(this, new DynamicInfoChangedEventArgs<DynamicInfo>(info));
        }

        protected void OnInfoLoaded()
        {
            InfoLoaded?.Invoke(this, EventArgs.Empty);
        }

        //------------------------------------------------------------------------
        public void Reload()
        {
            // A full load happens only when no COM object is held. The update with bLoad true
            // always follows, taking in the current versions without change events, and it raises
            // InfoLoaded only if an object exists.
            if(_sportPlayerInfo == null)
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
            // A second Start while a task exists does nothing.
            if (_updateTask != null)
                return;

            _cts = new CancellationTokenSource();
            _updateTask = Task.Factory.StartNew(() => UpdateTaskMethod(_cts.Token), _cts.Token, TaskCreationOptions.LongRunning, TaskScheduler.Default);
        }

        /// <summary>
        /// Stop updating dynamic info
        /// </summary>
        public void Stop()
        {
            if (_updateTask == null)
                return;

            // Cancels and then waits for the loop to finish; a task that ended with an exception
            // surfaces as an AggregateException, which is caught and dropped. Clearing both fields
            // lets Start create a new task, and because the COM object is kept, the next Reload
            // skips the full load.
            _cts.Cancel();
            try
            {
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
