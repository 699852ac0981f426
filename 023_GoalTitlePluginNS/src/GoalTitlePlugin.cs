/*
 * Renders a score-and-clock title frame by frame from live data. A background loop reads team
 * scores through the table manager and clock, penalties and player events through a reader on the
 * host's timer object every 100 ms. It stores them under _stateLock and turns changes into queued
 * storyboard steps. Each animation thread calls Next, which advances one shared storyboard
 * sequence and a separate last-player sequence and takes a free region-FIFO buffer. The thread
 * then copies the stored values into its own window, renders it into that buffer and reschedules
 * itself. Settings round-trip through XML attributes, the two dialogs and Clone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using System.Xml;
using System.Xml.Linq;
using TablesManagerNS;
using TitlePluginsInterfaces;
using TitlePluginsInterfaces.DynamicInfoSources;
using TitlePluginsInterfaces.Interfaces;

[assembly: InternalsVisibleTo("ShootoutGoalPlugins.Tests")]

namespace GoalTitlePluginNS
{
    /// <summary>
    /// Goal title: score, clock and period, penalties with the penalised players, empty-net,
    /// delayed-penalty and non-stop notices, and the last scoring or fouling player. Scores come
    /// from the database service, everything else from the timer object the host hands in.
    /// Groups put the players they pick, from this title's player selection when it has one,
    /// into the XAML, and the SQL source's values go in as game params.
    /// </summary>
    [IsTitlePlugin]
    public class GoalTitlePlugin : TitlePluginBase, ICloneable, IXamlChecker, ITimerUser, ITitlePluginWithShortCut, ITitleDataObjectUser
    {
        /// <summary>
        /// Bounds for the region FIFO depth: both the dialog result and the value used at window
        /// set-up are clamped to 4..10, so a stored 2 runs as 4 and 12 runs as 10.
        /// </summary>
        static readonly int s_minFifoSize = 4;
        static readonly int s_maxFifoSize = 10;
        /// <summary>
        /// Attribute names under which SaveInternal writes each setting and LoadInternal reads it
        /// back; renaming one leaves older saved projects with the default for that setting.
        /// </summary>
        static readonly string s_xmlGroups = "UseGroups", s_xmlGroupsFile = "GroupsFile", s_xmlPlayerSelection = "UsePlayerSelection",
            s_xmlSelectionTitle = "SelectionTitle", s_xmlMaxPlayers = "MaxPlayersCount", s_xmlGoalShortCuts = "UseGoalShortCuts",
            s_xmlShowPenalty = "ShowPenalty4KHL", s_xmlNonStop = "ShowNonStopTimer", s_xmlNonStopLimit = "NonStopLimitInMinutes",
            s_xmlFifoSize = "FifoSize", s_xmlTimeShift = "TimeShift", s_xmlAlignTime = "AlignTimeAnother", s_xmlUseSQL = "UseSQL",
            s_xmlSQLConfig = "SQLConfigFile", s_xmlShowOnStart = "ShowOnStart", s_xmlFastDelete = "ShowFastDelete";
        /// <summary>
        /// Ctrl+1 and Ctrl+2, offered to the host and matched in ProcessShortCut only while goal
        /// shortcuts are on.
        /// </summary>
        static readonly ShortCutKey s_goal1Key = new ShortCutKey(Key.D1, ModifierKeys.Control);
        static readonly ShortCutKey s_goal2Key = new ShortCutKey(Key.D2, ModifierKeys.Control);

        readonly TablesManager _tableManager = new TablesManager();
        readonly StandartXamlParamsSource _paramsSource;
        /// <summary>
        /// One window per animation thread, indexed by threadNum; window 0 also supplies every
        /// storyboard duration, so it must exist before StartInternal and Next run.
        /// </summary>
        GoalTitleWindow2[] _titleWnds = new GoalTitleWindow2[2];
        /// <summary>
        /// Set by the host before data updating starts; StartDataUpdating wraps it in a new reader.
        /// </summary>
        object _timerObj;
        GoalTitleTimerReader _reader;
        ITitleDataObject _titleDataObject;
        /// <summary>
        /// Fresh per instance, so a clone registers and queries a selection of its own.
        /// </summary>
        readonly Guid _selectionTypeId = Guid.NewGuid();
        ExtSQLDynamicInfoSource.ExtSQLDynamicInfoSource _sqlSource;
        /// <summary>
        /// Players keyed by team id as text, each list searched by shirt number as text when a
        /// penalty or last-player entry is drawn.
        /// </summary>
        Dictionary<string, List<TablesManager.PlayerDesc>> _players = new Dictionary<string, List<TablesManager.PlayerDesc>>();
        /// <summary>
        /// True from StartInternal until StopInternal, AbortInternal or the end of the
        /// disappearance storyboard; gates shortcuts and the config dialog.
        /// </summary>
        bool _bStarted;

        // Settings of the config and run-time dialogs.
        bool _useGroups, _usePlayerSelection, _useGoalShortCuts, _showPenalty4KHL = true, _showNonStopTimer = true, _alignTimeAnother, _useSQL;
        bool _showOnStart, _showFastDelete;
        string _groupsFile = string.Empty, _selectionTitle = string.Empty, _sqlConfigFile = string.Empty;
        int _maxPlayersCount = 1, _nonStopLimitInMinutes = 3, _nFifoSize = 10, _timeShift;

        // What the update thread read; the animation threads copy it into their windows.
        readonly object _stateLock = new object();
        /// <summary>
        /// Null until the first UpdateData; a null goal string means there is no earlier score to
        /// compare, so no goal storyboard fires.
        /// </summary>
        string _team1Goals, _team2Goals, _timer, _timerMM, _timerSS, _period, _nonStopTimer;
        PenaltiesInfo _penalties = new PenaltiesInfo();
        QueuedStoryboard4LP _lastPlayer;

        // Storyboard sequence shared by the animation threads (under the FIFO lock).
        readonly Queue<TitleWindowStoryboardTypes[]> _sbQueue = new Queue<TitleWindowStoryboardTypes[]>();
        /// <summary>
        /// Last-player entries, played one after another independently of the main queue.
        /// </summary>
        readonly Queue<QueuedStoryboard4LP> _sbQueue4LP = new Queue<QueuedStoryboard4LP>();
        /// <summary>
        /// Storyboards that play together on the current step; Stopped means no frames are
        /// produced.
        /// </summary>
        TitleWindowStoryboardTypes[] _currSbTypes = { TitleWindowStoryboardTypes.Stopped };
        int _currSbFrame;
        /// <summary>
        /// Length of the current step in milliseconds, rounded up in Next to an even number of
        /// frames.
        /// </summary>
        double _currSbDuration;
        /// <summary>
        /// None with ids -1 marks an empty last-player corner.
        /// </summary>
        QueuedStoryboard4LP _curr4LP = new QueuedStoryboard4LP(TitleWindowStoryboardTypes4LP.LastPlayerNone, -1, -1);
        int _curr4LPFrame;

        public GoalTitlePlugin()
        {
            _paramsSource = new StandartXamlParamsSource(_tableManager, this);
        }

        public override string Name => "Goal title plug-in";
        public override string Description => "This plug-in shows the score, time, penalties and the last scorer";
        public override bool FullScreenTitle => false;
        public override bool SupportedMultithreading => true;
        public override bool SupportedRunTimeConfig => true;

        #region Data updating

        /// <summary>
        /// The order matters: players are loaded before params are prepared, and the reader is
        /// created before the first UpdateData, which uses it. That first synchronous update leaves
        /// values ready before the update thread starts.
        /// </summary>
        protected override void StartDataUpdating()
        {
            _tableManager.DataBaseAddress = m_dataBaseAddress;
            _tableManager.CreateDatabaseMgr();
            _tableManager.LoadPlayersInfo();
            _tableManager.GetPlayersWithTeamIds(_players);

            // As in 012: the first selected player's team is the "N" team; this title's own
            // selection narrows the groups' players.
            List<PlayerDesc> selected = new List<PlayerDesc>(), selected4Title = new List<PlayerDesc>();
            _titleDataObject?.GetSelectedPlayers(selected);
            if (_useGroups && _usePlayerSelection)
                _titleDataObject?.GetSelectedPlayers(selected4Title, typeof(GoalTitlePlugin), _selectionTypeId);
            // The first selected player's team id, or null when nothing is selected.
            string selectedTeamId = selected.Count > 0 ? selected[0].TeamId.ToString() : null;

            Dictionary<string, string> xamlParams = new Dictionary<string, string>();
            _paramsSource.LoadAndPrepareParams(_titleWnds[0], selectedTeamId, xamlParams);
            if (_useGroups)
            {
                // Groups come from the groups file; with player selection on, only this title's
                // own selection is passed in, otherwise null.
                _paramsSource.LoadAndPrepareSelectedPlayerParams(LoadGroups(GetFullPath(_groupsFile)), _titleWnds[0], selectedTeamId, xamlParams,
                    _usePlayerSelection ? selected4Title : null);
            }
            SetXamlParams(xamlParams);

            if (_useSQL)
            {
                _sqlSource = new ExtSQLDynamicInfoSource.ExtSQLDynamicInfoSource();
                // InfoLoaded hands over the whole set, InfoChanged one entry; both end in the same
                // params update.
                _sqlSource.InfoLoaded += (sender, e) => SetSqlParams(((ExtSQLDynamicInfoSource.ExtSQLDynamicInfoSource)sender).Infos);
                _sqlSource.InfoChanged += (sender, e) => SetSqlParams(new[] { e.Info });
                _sqlSource.Init4SQL(GetFullPath(_sqlConfigFile));
                _sqlSource.Start();
            }

            _reader = new GoalTitleTimerReader(_timerObj);
            UpdateData();
            StartUpdate();
        }

        /// <summary>The Group elements of a groups file (GroupDesc attributes).</summary>
        internal static List<GroupDesc> LoadGroups(string fileName)
        {
            // Every child element of the root is read, whatever its name; a missing file makes
            // XDocument.Load throw.
            return XDocument.Load(fileName).Root.Elements().Select(e => { GroupDesc g = new GroupDesc(); g.Load(e); return g; }).ToList();
        }

        void SetXamlParams(Dictionary<string, string> xamlParams)
        {
            // Windows not yet created are skipped by the null check.
            foreach (GoalTitleWindow2 wnd in _titleWnds)
            {
                wnd?.SetSeveralParams(xamlParams);
            }
        }

        /// <summary>The SQL source's values are game params, "Game_{name}" (as 012 shows them).</summary>
        void SetSqlParams(IEnumerable<DynamicInfo> infos)
        {
            // Keys are built from the shared game-param template; two infos with the same name
            // make ToDictionary throw.
            SetXamlParams(infos.ToDictionary(info => string.Format(StandartXamlParamsSource.s_gameParamTemplate, info.Name), info => info.Value));
        }

        /// <summary>
        /// The update thread is stopped before the SQL source and the database manager it reads are
        /// released; no exception leaves this method.
        /// </summary>
        protected override void StopDataUpdating()
        {
            try
            {
                StopUpdate();
                _sqlSource?.Stop();
                _sqlSource = null;
                _tableManager.FreeDatabaseMgr();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Runs UpdateData at once, then about every 100 ms until the stop event is signalled; a
        /// failed round is dropped and the loop goes on.
        /// </summary>
        protected override void UpdateThread()
        {
            do
            {
                try
                {
                    UpdateData();
                }
                catch
                {
                }
            }
            while (!_updateThreadStopEvent.WaitOne(100));
        }

        /// <summary>
        /// Reads everything outside the locks, so the window copies in AnimationThread never wait
        /// on the database or timer object.
        /// </summary>
        void UpdateData()
        {
            _tableManager.GetTeamsGoals(out string team1, out string team2);
            string goals1 = GoalTitleTimerReader.GetTotalScore(team1);
            string goals2 = GoalTitleTimerReader.GetTotalScore(team2);

            _reader.ReadClock(_timeShift, _alignTimeAnother, out uint period, out string timer, out string mm, out string ss, out double nonStop);
            // The non-stop notice is asked for only when both the penalty display and the non-stop
            // timer are on.
            List<TitleWindowStoryboardTypes> transitions = _reader.ReadPenalties(_showPenalty4KHL && _showNonStopTimer, nonStop, _nonStopLimitInMinutes);
            List<QueuedStoryboard4LP> lastPlayers = _reader.ReadPlayers();

            lock (_stateLock)
            {
                // Goal storyboards fire on score changes only without goal shortcuts. Each goes in
                // at the front, so when both scores change in one round the queue gets Goal2Sb,
                // then Goal1Sb, then the penalty steps.
                if (!_useGoalShortCuts && _team1Goals != null && goals1 != _team1Goals)
                    transitions.Insert(0, TitleWindowStoryboardTypes.Goal1Sb);
                if (!_useGoalShortCuts && _team2Goals != null && goals2 != _team2Goals)
                    transitions.Insert(0, TitleWindowStoryboardTypes.Goal2Sb);
                _team1Goals = goals1;
                _team2Goals = goals2;
                _timer = timer;
                _timerMM = mm;
                _timerSS = ss;
                _period = period.ToString();
                // Seconds are truncated, then shown as the minutes and seconds parts of the time:
                // 125.7 gives "02:05", and 3700 gives "01:40" because the hour part is not shown.
                _nonStopTimer = TimeSpan.FromSeconds((int)nonStop).ToString(@"mm\:ss");
                _penalties = _reader.Penalties;
            }

            lock (_sbQueue)
            {
                foreach (TitleWindowStoryboardTypes sbType in transitions)
                {
                    // Penalty steps are recognised by enum range, so these filters depend on the
                    // order of TitleWindowStoryboardTypes members.
                    if (!_showPenalty4KHL && sbType >= TitleWindowStoryboardTypes.Delete1Team1 && sbType <= TitleWindowStoryboardTypes.FullStrengthTeam2)
                        continue;
                    // Fast delete: a penalty that ends is taken off at once, without its storyboard.
                    if (_showFastDelete && sbType >= TitleWindowStoryboardTypes.DisappearanceDelete1Team1 && sbType <= TitleWindowStoryboardTypes.DisappearanceDelete2Team2)
                        continue;
                    // Each transition is its own single-storyboard step.
                    _sbQueue.Enqueue(new[] { sbType });
                }
                foreach (QueuedStoryboard4LP lp in lastPlayers)
                    _sbQueue4LP.Enqueue(lp);
            }
        }

        static string PenaltyText(double seconds)
        {
            // Rounds up so a running penalty never shows zero: 0.2 s gives "00:01", 119.3 s gives
            // "02:00"; zero or less gives an empty text.
            return seconds > 0 ? TimeSpan.FromSeconds(Math.Ceiling(seconds)).ToString(@"mm\:ss") : string.Empty;
        }

        #endregion

        #region Animation

        protected override void InitializeInternal(int processorsNum, int fifoSize)
        {
            // Sizes the window array to the number of animation threads.
            _titleWnds = new GoalTitleWindow2[processorsNum];
        }

        protected override void DeinitializeInternal()
        {
            _titleWnds = null;
        }

        protected override void InitializeTitleWndInternal(int titleWndNum)
        {
            // The index must fall within the base class's window count.
            if (titleWndNum < 0 || titleWndNum >= m_titleWndsCount)
                throw new IndexOutOfRangeException(string.Format("GoalTitlePlugin::InitializeTitleWndInternal titleWndNum out of range ({0})", titleWndNum));

            string fullXamlPath = GetFullPath(_xamlFile);
            if (string.IsNullOrEmpty(fullXamlPath))
                throw new NullReferenceException("GoalTitlePlugin::InitializeTitleWndInternal Xaml file isn't selected");

            _titleWnds[titleWndNum] = new GoalTitleWindow2(this);
            _titleWnds[titleWndNum].SetLogger(_logger);
            _titleWnds[titleWndNum].LoadXaml(fullXamlPath);
            // The window's root control is stored for the base class; rendering later lays out and
            // draws that control.
            _titleWnds[titleWndNum].GetUserControl(out m_titleWndCtrls[titleWndNum]);
            if (m_titleWndCtrls[titleWndNum] == null)
                throw new NullReferenceException("GoalTitlePlugin::InitializeTitleWndInternal Unable to initialize title window");

            // Uses the stored setting, clamped: 2 runs as 4, 6 as 6, 12 as 10.
            _fifoSize = Math.Min(s_maxFifoSize, Math.Max(s_minFifoSize, _nFifoSize));
        }

        protected override void DeinitializeTitleWndInternal(int titleWndNum)
        {
            _titleWnds[titleWndNum] = null;
        }

        protected override void StartInternal()
        {
            // Queued steps from an earlier run are dropped, so they cannot play after the new
            // appearance.
            lock (_sbQueue)
            {
                _sbQueue.Clear();
                _sbQueue4LP.Clear();
            }
            // Every start begins with the appearance storyboard at frame 0, timed by window 0.
            _currSbTypes = new[] { TitleWindowStoryboardTypes.AppearanceSb };
            _currSbFrame = 0;
            _currSbDuration = _titleWnds[0].AppearanceSbDuration.TotalMilliseconds;
            _bStarted = true;
        }

        protected override bool StopInternal()
        {
            // Disappearance is queued rather than forced, so steps already queued play first; when
            // Idle is current, Next switches to it on the next frame.
            lock (_sbQueue)
                _sbQueue.Enqueue(new[] { TitleWindowStoryboardTypes.DisappearanceSb });
            _bStarted = false;
            return true;
        }

        protected override void AbortInternal()
        {
            _bStarted = false;
        }

        /// <summary>
        /// Renders one frame with the latest data, then reschedules itself on this thread's
        /// dispatcher until the title has stopped (as 006 does).
        /// </summary>
        protected override void AnimationThread(int threadNum)
        {
            // Width-by-height buffer with _bpps bytes per pixel; rows are copied at a stride of
            // _width * _bpps bytes.
            Int32Rect sourceRect = new Int32Rect(0, 0, (int)_width, (int)_height - 1);
            uint bufSize = _width * _height * _bpps;

            // Next advances the shared sequence; a null buffer means no frame is produced on this
            // call.
            Next(out TitleWindowStoryboardTypes[] sbTypes, out int frameNum, out QueuedStoryboard4LP lp, out int lpFrame, out int globalShot, out byte[] buffer);
            if (buffer != null)
            {
                GoalTitleWindow2 wnd = _titleWnds[threadNum];
                m_renderTargerBMPs[threadNum].Clear();
                // Values are copied under _stateLock so one frame never mixes two update rounds.
                lock (_stateLock)
                {
                    wnd.Team1Goals = _team1Goals;
                    wnd.Team2Goals = _team2Goals;
                    wnd.PeriodTimer = _timer;
                    wnd.TimerMM = _timerMM;
                    wnd.TimerSS = _timerSS;
                    wnd.PeriodNum = _period;
                    wnd.LocalTime = DateTime.Now.ToString("HH:mm");
                    wnd.NonStopTimer = _nonStopTimer;
                    wnd.Team1Delete1Time = PenaltyText(_penalties.OwnTeamTimes[0]);
                    wnd.Team1Delete2Time = PenaltyText(_penalties.OwnTeamTimes[1]);
                    wnd.Team2Delete1Time = PenaltyText(_penalties.GstTeamTimes[0]);
                    wnd.Team2Delete2Time = PenaltyText(_penalties.GstTeamTimes[1]);
                    wnd.Team1PenDesc = _penalties.OwnPlusPlayer > 0 ? string.Format("+{0}", _penalties.OwnPlusPlayer) : string.Empty;
                    wnd.Team2PenDesc = _penalties.GstPlusPlayer > 0 ? string.Format("+{0}", _penalties.GstPlusPlayer) : string.Empty;
                    // Two penalty slots per team, team index 0 for the own team and 1 for the
                    // guest team.
                    for (int penalty = 0; penalty < 2; penalty++)
                    {
                        wnd.UpdatePlayerPenaltyInfo(0, penalty, _penalties.OwnTeamNumber[penalty], _players);
                        wnd.UpdatePlayerPenaltyInfo(1, penalty, _penalties.GstTeamNumber[penalty], _players);
                    }
                    // The last player's details are looked up only when the window reports a
                    // player other than the one it shows, not on every frame. A player missing
                    // from the team list passes null parameters.
                    if (lp.SbType != TitleWindowStoryboardTypes4LP.LastPlayerNone && wnd.IsAnotherLastPlayer(lp.TeamId, lp.PlayerId))
                    {
                        _reader.Players.GetPlayerInfo(lp.TeamId, lp.PlayerId, out int score, out int fouls, out int foulsTotal);
                        TablesManager.PlayerDesc player = null;
                        if (_players.TryGetValue(lp.TeamId.ToString(), out List<TablesManager.PlayerDesc> teamPlayers))
                            player = teamPlayers.Find(p => p.Number == lp.PlayerId.ToString());
                        wnd.SetLastPlayerParams(lp.TeamId, lp.PlayerId, score, fouls, foulsTotal, player?.KeyValueDict, null);
                    }
                }

                wnd.SetAnimationFrame(sbTypes, frameNum);
                wnd.SetAnimationFrame4LP(lp.SbType, lpFrame);

                m_titleWndCtrls[threadNum].UpdateLayout();
                m_renderTargerBMPs[threadNum].Render(m_titleWndCtrls[threadNum]);
                unsafe
                {
                    fixed (byte* pBuf = buffer)
                    {
                        // The frame is copied straight into the FIFO buffer, then handed back with
                        // its global frame number so the FIFO keeps frame order across threads.
                        m_renderTargerBMPs[threadNum].CopyPixels(sourceRect, new IntPtr(pBuf), (int)bufSize, (int)(_width * _bpps));
                    }
                }
                m_regionFifo.AddReadyBuffer(buffer, globalShot);
            }

            // Rescheduling through the dispatcher instead of looping lets the dispatcher run its
            // other work between frames; the chain ends once the sequence is Stopped or the stop
            // event is set.
            if (sbTypes[0] != TitleWindowStoryboardTypes.Stopped && !m_animationStopEvent.WaitOne(0))
            {
                Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Normal, (SendOrPostCallback)delegate (object arg) { AnimationThread(threadNum); }, null);
            }
        }

        double GetDuration(TitleWindowStoryboardTypes[] sbTypes)
        {
            // A step lasts as long as its longest storyboard.
            return sbTypes.Max(t => _titleWnds[0].GetStoryboardDuration(t).TotalMilliseconds);
        }

        /// <summary>
        /// Moves the shared storyboard sequence on by one frame: Appearance, then Idle with the
        /// queued goal, penalty and notice storyboards in turn, then Disappearance and Stopped.
        /// The last-player corner runs its own queue beside it. Storyboard lengths are rounded up
        /// to whole pairs of frames.
        /// </summary>
        void Next(out TitleWindowStoryboardTypes[] sbTypes, out int frameNum, out QueuedStoryboard4LP lp, out int lpFrame, out int globalShot, out byte[] buffer)
        {
            double frameDuration = Constants.s_frameDuration;
            // The region FIFO lock makes every animation thread see one ordered sequence: each
            // call takes exactly one frame number.
            lock (m_regionFifo)
            {
                buffer = null;
                if (!m_animationStopEvent.WaitOne(0) && _currSbTypes[0] != TitleWindowStoryboardTypes.Stopped)
                {
                    // Frame 0 of a step: its length is raised to at least two frames and rounded
                    // up to a whole pair of frames. With a 40 ms frame, 1000 ms leaves 1000 % 80 =
                    // 40 and becomes 1040 ms, 13 pairs. The host is told that the title appears,
                    // runs or disappears.
                    if (_currSbFrame == 0)
                    {
                        _currSbDuration = Math.Max(_currSbDuration, 2 * frameDuration);
                        int rem = (int)_currSbDuration % (2 * (int)frameDuration);
                        if (rem != 0)
                            _currSbDuration += 2 * frameDuration - rem;

                        if (_currSbTypes[0] == TitleWindowStoryboardTypes.AppearanceSb)
                            RaiseTitleAnimationRunning();
                        else if (_currSbTypes[0] == TitleWindowStoryboardTypes.DisappearanceSb)
                            RaiseTitleAnimationStopping();
                        else if (_currSbTypes[0] == TitleWindowStoryboardTypes.IdleSb)
                            RaiseTitleAnimationRun();
                    }

                    lock (_sbQueue)
                    {
                        // A step ends when its time is used up. Idle also gives way at once to
                        // anything queued.
                        if (_currSbFrame * frameDuration >= _currSbDuration ||
                            (_currSbTypes[0] == TitleWindowStoryboardTypes.IdleSb && _sbQueue.Count > 0))
                        {
                            if (_currSbTypes[0] == TitleWindowStoryboardTypes.DisappearanceSb)
                            {
                                _currSbTypes = new[] { TitleWindowStoryboardTypes.Stopped };
                                // The player stops at an even frame two or three frames back:
                                // frame 101 gives 98 and frame 100 gives 98.
                                _fifoPlayer?.StopAtFrame((_globalShot % 2) == 0 ? _globalShot - 2 : _globalShot - 3);
                                _bStarted = false;
                            }
                            else
                            {
                                // The FIFO is released for output only once the appearance has
                                // played through.
                                if (_currSbTypes[0] == TitleWindowStoryboardTypes.AppearanceSb)
                                    m_regionFifo.ReadyToGoEvent.Set();
                                // With nothing queued, Idle starts again.
                                _currSbTypes = _sbQueue.Count > 0 ? _sbQueue.Dequeue() : new[] { TitleWindowStoryboardTypes.IdleSb };
                            }
                            _currSbDuration = GetDuration(_currSbTypes);
                            _currSbFrame = 0;
                        }
                        else
                        {
                            _currSbFrame++;
                        }

                        // The last-player corner: a queued player shows once the current one has
                        // played to its end; it then rests on LastPlayerIdle.
                        double lpDuration = _titleWnds[0].GetStoryboardDuration4LP(_curr4LP.SbType).TotalMilliseconds;
                        // A queued player replaces an empty or resting corner at once, or a
                        // playing entry once it has run its length. A finished entry with nothing
                        // queued rests on LastPlayerIdle, keeping the same team and player.
                        if (_sbQueue4LP.Count > 0 && (_curr4LP.SbType == TitleWindowStoryboardTypes4LP.LastPlayerNone ||
                            _curr4LP.SbType == TitleWindowStoryboardTypes4LP.LastPlayerIdle || _curr4LPFrame * frameDuration >= lpDuration))
                        {
                            _curr4LP = _sbQueue4LP.Dequeue();
                            _curr4LPFrame = 0;
                        }
                        else if (_curr4LP.SbType != TitleWindowStoryboardTypes4LP.LastPlayerNone && _curr4LP.SbType != TitleWindowStoryboardTypes4LP.LastPlayerIdle &&
                            _curr4LPFrame * frameDuration >= lpDuration)
                        {
                            _curr4LP = new QueuedStoryboard4LP(TitleWindowStoryboardTypes4LP.LastPlayerIdle, _curr4LP.TeamId, _curr4LP.PlayerId);
                            _curr4LPFrame = 0;
                        }
                        else
                        {
                            _curr4LPFrame++;
                        }
                    }

                    // Counts every frame produced, across all threads.
                    _globalShot++;
                    if (_currSbTypes[0] != TitleWindowStoryboardTypes.Stopped)
                    {
                        do
                        {
                            m_regionFifo.GetFreeBuffer(out buffer);
                            // Waits for a free buffer; if the stop event wakes the wait instead,
                            // it returns with no buffer.
                            if (buffer == null && WaitHandle.WaitAny(new WaitHandle[] { m_regionFifo.HasFreeEvent, m_animationStopEvent }) != 0)
                                break;
                        }
                        while (buffer == null);
                    }
                }

                sbTypes = _currSbTypes;
                frameNum = _currSbFrame;
                lp = _curr4LP;
                lpFrame = _curr4LPFrame;
                globalShot = _globalShot;
            }
        }

        #endregion

        #region Dialogs, save and load

        protected override void ShowConfigDialogInternal(Window owner, out bool bOk)
        {
            bOk = true;
            // Settings cannot change while the title runs; the call then reports success without
            // showing the dialog.
            if (_bStarted)
                return;

            // File paths are shown in full; on accept they are stored relative to the project
            // path.
            GoalTitlePluginConfigDialog dlg = new GoalTitlePluginConfigDialog
            {
                Owner = owner,
                Plugin = this,
                XamlFile = GetFullPath(_xamlFile),
                UseDefaultXaml = m_bUseDefaultFile,
                DatabaseAddr = m_dataBaseAddress,
                UseGroups = _useGroups,
                GroupsFile = GetFullPath(_groupsFile),
                UsePlayerSelection = _usePlayerSelection,
                SelectionTitle = _selectionTitle,
                MaxPlayersCount = _maxPlayersCount,
                UseGoalShortCuts = _useGoalShortCuts,
                ShowPenalty4KHL = _showPenalty4KHL,
                ShowNonStopTimer = _showNonStopTimer,
                NonStopLimitInMinutes = _nonStopLimitInMinutes,
                FifoSize = _nFifoSize,
                TimeShift = _timeShift,
                AlignTimeAnother = _alignTimeAnother,
                UseSQL = _useSQL,
                SQLConfigFile = GetFullPath(_sqlConfigFile)
            };

            bOk = dlg.ShowDialog() ?? false;
            if (!bOk)
                return;

            _xamlFile = MakeRelativePath(m_projectPath, dlg.XamlFile);
            m_bUseDefaultFile = dlg.UseDefaultXaml;
            m_dataBaseAddress = dlg.DatabaseAddr;
            _useGroups = dlg.UseGroups;
            _groupsFile = MakeRelativePath(m_projectPath, dlg.GroupsFile);
            _usePlayerSelection = dlg.UsePlayerSelection;
            _selectionTitle = dlg.SelectionTitle;
            _maxPlayersCount = dlg.MaxPlayersCount;
            _useGoalShortCuts = dlg.UseGoalShortCuts;
            _showPenalty4KHL = dlg.ShowPenalty4KHL;
            _showNonStopTimer = dlg.ShowNonStopTimer;
            _nonStopLimitInMinutes = dlg.NonStopLimitInMinutes;
            // Clamped on accept to 4..10.
            _nFifoSize = Math.Min(s_maxFifoSize, Math.Max(s_minFifoSize, dlg.FifoSize));
            _timeShift = dlg.TimeShift;
            _alignTimeAnother = dlg.AlignTimeAnother;
            _useSQL = dlg.UseSQL;
            _sqlConfigFile = MakeRelativePath(m_projectPath, dlg.SQLConfigFile);
        }

        /// <summary>On start the dialog is shown only when "Show on start" is set.</summary>
        protected override void ShowRunTimeConfigDialogInternal(Window owner, bool bOnStart, out bool bOk)
        {
            bOk = true;
            // With bOnStart set, the dialog appears only when "Show on start" is on; otherwise the
            // call succeeds at once.
            if (bOnStart && !_showOnStart)
                return;

            RunTimeConfigDialog dlg = new RunTimeConfigDialog { Owner = owner, ShowOnStart = _showOnStart, ShowFastDelete = _showFastDelete };
            bOk = dlg.ShowDialog() ?? false;
            if (bOk)
            {
                _showOnStart = dlg.ShowOnStart;
                _showFastDelete = dlg.ShowFastDelete;
            }
        }

        /// <summary>
        /// Booleans are written as "True" or "False", which LoadBool's TryParse reads back.
        /// </summary>
        protected override void SaveInternal(XmlElement element)
        {
            element.SetAttribute(s_xmlFieldUseDefault, m_bUseDefaultFile.ToString());
            element.SetAttribute(s_xmlGroups, _useGroups.ToString());
            element.SetAttribute(s_xmlGroupsFile, _groupsFile);
            element.SetAttribute(s_xmlPlayerSelection, _usePlayerSelection.ToString());
            element.SetAttribute(s_xmlSelectionTitle, _selectionTitle);
            element.SetAttribute(s_xmlMaxPlayers, _maxPlayersCount.ToString());
            element.SetAttribute(s_xmlGoalShortCuts, _useGoalShortCuts.ToString());
            element.SetAttribute(s_xmlShowPenalty, _showPenalty4KHL.ToString());
            element.SetAttribute(s_xmlNonStop, _showNonStopTimer.ToString());
            element.SetAttribute(s_xmlNonStopLimit, _nonStopLimitInMinutes.ToString());
            element.SetAttribute(s_xmlFifoSize, _nFifoSize.ToString());
            element.SetAttribute(s_xmlTimeShift, _timeShift.ToString());
            element.SetAttribute(s_xmlAlignTime, _alignTimeAnother.ToString());
            element.SetAttribute(s_xmlUseSQL, _useSQL.ToString());
            element.SetAttribute(s_xmlSQLConfig, _sqlConfigFile);
            element.SetAttribute(s_xmlShowOnStart, _showOnStart.ToString());
            element.SetAttribute(s_xmlFastDelete, _showFastDelete.ToString());
        }

        /// <summary>A missing or bad attribute keeps the current value.</summary>
        protected override void LoadInternal(XmlElement element)
        {
            // The default database address is used only when none is set yet.
            if (string.IsNullOrEmpty(m_dataBaseAddress))
                m_dataBaseAddress = TablesManager.s_databaseAddrDefault;
            // Unlike LoadBool, a missing or bad value here sets the flag to false, since TryParse
            // writes false on failure.
            bool.TryParse(element.GetAttribute(s_xmlFieldUseDefault), out m_bUseDefaultFile);
            LoadBool(element, s_xmlGroups, ref _useGroups);
            LoadString(element, s_xmlGroupsFile, ref _groupsFile);
            LoadBool(element, s_xmlPlayerSelection, ref _usePlayerSelection);
            LoadString(element, s_xmlSelectionTitle, ref _selectionTitle);
            LoadInt(element, s_xmlMaxPlayers, ref _maxPlayersCount);
            LoadBool(element, s_xmlGoalShortCuts, ref _useGoalShortCuts);
            LoadBool(element, s_xmlShowPenalty, ref _showPenalty4KHL);
            LoadBool(element, s_xmlNonStop, ref _showNonStopTimer);
            LoadInt(element, s_xmlNonStopLimit, ref _nonStopLimitInMinutes);
            // Not clamped here; InitializeTitleWndInternal clamps it when a window is set up.
            LoadInt(element, s_xmlFifoSize, ref _nFifoSize);
            LoadInt(element, s_xmlTimeShift, ref _timeShift);
            LoadBool(element, s_xmlAlignTime, ref _alignTimeAnother);
            LoadBool(element, s_xmlUseSQL, ref _useSQL);
            LoadString(element, s_xmlSQLConfig, ref _sqlConfigFile);
            LoadBool(element, s_xmlShowOnStart, ref _showOnStart);
            LoadBool(element, s_xmlFastDelete, ref _showFastDelete);
        }

        static void LoadBool(XmlElement element, string name, ref bool value)
        {
            if (bool.TryParse(element.GetAttribute(name), out bool parsed))
                value = parsed;
        }

        static void LoadInt(XmlElement element, string name, ref int value)
        {
            if (int.TryParse(element.GetAttribute(name), out int parsed))
                value = parsed;
        }

        static void LoadString(XmlElement element, string name, ref string value)
        {
            // HasAttribute tells a missing attribute, which keeps the value, from an empty one,
            // which sets an empty string.
            if (element.HasAttribute(name))
                value = element.GetAttribute(name);
        }

        public object Clone()
        {
            // Copies settings only, by saving them to a scratch element and loading them into a
            // new instance. The project path is set before Load runs. Windows, timer, data object
            // and selection id are not copied.
            GoalTitlePlugin clone = new GoalTitlePlugin();
            XmlElement settings = new XmlDocument().CreateElement("Plugin");
            Save(settings);
            clone.m_projectPath = m_projectPath;
            clone.Load(settings);
            return clone;
        }

        #endregion

        #region XAML check, timer and data objects, shortcuts

        public void CheckXAML(string fileName, List<AbsentElementDesc> elements, out PluginState state)
        {
            if (elements == null)
                throw new ArgumentNullException(nameof(elements));
            // Checks with a new window, never one that is rendering.
            new GoalTitleWindow2(this).CheckXaml(fileName, elements, out state);
        }

        public void CheckXAML(List<AbsentElementDesc> elements, out PluginState state)
        {
            CheckXAML(GetFullPath(_xamlFile), elements, out state);
        }

        public void SetTimerObject([In, MarshalAs(UnmanagedType.IUnknown)] object timerObj)
        {
            // The timer object cannot be swapped while an update thread exists.
            if (_updateThread != null)
                throw new InvalidOperationException();
            _timerObj = timerObj;
        }

        /// <summary>
        /// With groups and player selection on, the data object offers this title's own player
        /// selection, named SelectionTitle, of at most MaxPlayersCount players.
        /// </summary>
        public void SetDataObject(ITitleDataObject obj)
        {
            _titleDataObject = obj;
            // Registration uses the settings current at call time, and the same _selectionTypeId
            // that StartDataUpdating later asks for selected players.
            if (_useGroups && _usePlayerSelection)
            {
                _titleDataObject?.RegisterType(new TypeDesc
                {
                    FriendlyName = _selectionTitle,
                    Type = typeof(GoalTitlePlugin),
                    MaxSelectedPlayers = _maxPlayersCount,
                    TypeId = _selectionTypeId
                });
            }
        }

        public void GetSupportedShortCuts(List<Tuple<string, ShortCutKey>> keys)
        {
            if (!_useGoalShortCuts)
                return;
            keys.Add(Tuple.Create("Goal of team 1", s_goal1Key));
            keys.Add(Tuple.Create("Goal of team 2", s_goal2Key));
        }

        /// <summary>With goal shortcuts on, a goal storyboard plays on its key, not on a score change.</summary>
        public void ProcessShortCut(ShortCutKey key)
        {
            // Keys are ignored while the title is not started; other keys are ignored too.
            if (!_useGoalShortCuts || !_bStarted)
                return;
            lock (_sbQueue)
            {
                if (s_goal1Key.Equals(key))
                    _sbQueue.Enqueue(new[] { TitleWindowStoryboardTypes.Goal1Sb });
                else if (s_goal2Key.Equals(key))
                    _sbQueue.Enqueue(new[] { TitleWindowStoryboardTypes.Goal2Sb });
            }
        }

        #endregion
    }
}
