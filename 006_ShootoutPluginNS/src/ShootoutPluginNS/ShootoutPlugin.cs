/*
 * Draws an animated shootout scoreboard into frame buffers. A polling update thread reads each
 * team's shot states and goal totals. It turns every state change into an Init, Hit or Miss
 * storyboard descriptor on a shared queue. Animation threads call Next under the region FIFO lock
 * to move through Appearance, Idle, the queued events, Disappearance and finally Stopped. Each
 * frame is rendered from a ShootoutWindow into a free FIFO buffer. StartDataUpdating must run
 * before animation so the table data and scores exist, StartInternal resets the queue and selects
 * Appearance, and StopInternal queues Disappearance.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Xml;
using TablesManagerNS;
using TitlePluginsInterfaces;
using TitlePluginsInterfaces.Interfaces;
using SLGetVHLInfoNS;

namespace ShootoutPluginNS
{
    [ IsTitlePlugin ]
    public class ShootoutPlugin : TitlePluginBase, ICloneable, IXamlChecker, ITimerUser
    {
        #region Private members

        /// <summary>
        /// FIFO size bounds: a configured size is clamped into 4..10 both when title windows are
        /// initialized and when the config dialog is accepted.
        /// </summary>
        private static readonly Int32 s_nMinFifoSize = 4;
        private static readonly Int32 s_nMaxFifoSize = 10;
        private static readonly Int32 s_nDefFifoSize = 4;

        /// <summary>
        /// XML attribute name under which the configured FIFO size is saved and loaded; it is a
        /// string despite its prefix.
        /// </summary>
        private static readonly string s_nFifoSize = "FifoSize";

        // Minimal delay (in milliseconds) between two frames in one storyboard
        private readonly double _frameDuration = 20.0;
        /// <summary>
        /// Built in the constructor over _tableManager, and used by LoadDataBase to fill XAML
        /// parameters for the windows.
        /// </summary>
        private readonly StandartXamlParamsSource _paramsSource;

        /// <summary>
        /// Set only by SetTimerObject; while null, UpdateShootoutState returns at once and no Init,
        /// Hit or Miss storyboards are ever queued.
        /// </summary>
        private ISLVHLSportShootouts            _sportShootouts;

        /// <summary>
        /// Raw configured size, possibly out of range; the clamped value is copied into _fifoSize
        /// in InitializeTitleWndInternal.
        /// </summary>
        private Int32                           _nFifoSize = s_nDefFifoSize;

        // First use to check duration of appearance and disappearance
        private ShootoutWindow[]                _titleWnds = new ShootoutWindow[2];

        private TablesManager                   _tableManager = new TablesManager();

        /// <summary>
        /// True from StartInternal until StopInternal, AbortInternal or the end of Disappearance in
        /// Next; while true the config dialog is not shown.
        /// </summary>
        private Boolean                         _bStarted;
        /// <summary>
        /// Filled by the update thread (Init, Hit, Miss) and by StopInternal (Disappearance),
        /// drained by Next; every access is made under the m_regionFifo lock.
        /// </summary>
        private Queue<StoryboardDesc>           _storyboardQueue = new Queue<StoryboardDesc>();

        /// <summary>
        /// Shared descriptors reused on every pass, unlike the per-shot Init, Hit and Miss
        /// descriptors that are created fresh.
        /// </summary>
        private readonly StoryboardDesc         _appearanceSbDesc =     new StoryboardDesc(ShootoutWindow.StoryboardType.Appearance);
        private readonly StoryboardDesc         _disappearnaceSbDesc =  new StoryboardDesc(ShootoutWindow.StoryboardType.Disappearance);
        private readonly StoryboardDesc         _idleSbDesc =           new StoryboardDesc(ShootoutWindow.StoryboardType.Idle);
        private readonly StoryboardDesc         _stoppedSbDesc =        new StoryboardDesc(ShootoutWindow.StoryboardType.Stopped);

        /// <summary>
        /// Playback cursor: current storyboard, frame index within it and its duration in
        /// milliseconds, advanced only inside Next (and reset by StartInternal).
        /// </summary>
        private StoryboardDesc                  _currSbDesc;
        private Int32                           _currSbFrame;
        private Double                          _currSbDuration;

        /// <summary>
        /// Last known state per team and shot, indexed nTeam * 5 + nShoot, so team 1 shot 2 is slot
        /// 7; it holds at most five shots for each of two teams.
        /// </summary>
        private ShootoutState[]                 _currShootoutState = new ShootoutState[5 * 2]
                                                                    {
                                                                        ShootoutState.Initial, ShootoutState.Initial, ShootoutState.Initial, 
                                                                        ShootoutState.Initial, ShootoutState.Initial, ShootoutState.Initial, 
                                                                        ShootoutState.Initial, ShootoutState.Initial, ShootoutState.Initial,
                                                                        ShootoutState.Initial
                                                                    };
        private DataSet                         m_dataBaseSet = new DataSet();

        /// <summary>
        /// Holds the latest goal totals and the _globalShot value at which each one changed;
        /// written by the update thread and read by animation threads.
        /// </summary>
        private ShootoutWindow.TitleWindowChangingParam _titleWindowParams = new ShootoutWindow.TitleWindowChangingParam();

        #endregion


        #region Constructors & destructors

        public ShootoutPlugin()
        {
            _paramsSource = new StandartXamlParamsSource(_tableManager, this);
        }

        #endregion


        #region Public properties

        public override String Description
        {
            get
            {
                return "This plug-in shows shootouts";
            }
        }

        public override Boolean FullScreenTitle
        {
            get
            {
                return false;
            }
        }

        public override Boolean SupportedMultithreading
        {
            get
            {
                return true;
            }
        }

        public override Boolean SupportedRunTimeConfig
        {
            get
            {
                return false;
            }
        }

        public override String Name
        {
            get
            {
                return "Shootouts title plug-in";
            }
        }

        #endregion


        #region Private methods

        /// <summary>
        /// Runs after the database manager is created, so the first render already has parameters
        /// and totals. Shot states are reset first, so every state read afterwards counts as a
        /// change.
        /// </summary>
        private void LoadDataBase()
        {
            ResetShootoutState();

            Dictionary<String, String> dicParams = new Dictionary<String, String>();

            // Parameters are prepared against the first window only, then pushed to every window
            // by SetXamlParams.
            _paramsSource.LoadAndPrepareParams(_titleWnds[0], null, dicParams);

            SetXamlParams(dicParams);

            UpdateScores();
        }

        /// <summary>
        /// Splits on '_' and sums every part that parses as an integer, skipping the rest: "1_0_1"
        /// gives "2", "1_x_2" gives "3", and null or empty gives "0".
        /// </summary>
        private string GetTotalScore(string scoreStr)
        {
            if (string.IsNullOrEmpty(scoreStr))
            {
                return "0";
            }

            string[] scoreParts = scoreStr.Split(new char[] { '_' });

            int totalScore = 0;

            foreach (var part in scoreParts)
            {
                int currScore = 0;
                if (int.TryParse(part, out currScore))
                {
                    totalScore += currScore;
                }
            }

            return totalScore.ToString();
        }

        /// <summary>
        /// Polls both teams' goal strings and stores a new total only when it differs. It also
        /// stamps the current _globalShot, so the window can tell at which frame the score changed.
        /// </summary>
        private void UpdateScores()
        {
            string team1, team2;
            _tableManager.GetTeamsGoals(out team1, out team2);

            string totalStr1 = GetTotalScore(team1);
            if(totalStr1 != _titleWindowParams.Team1Goals)
            {
                _titleWindowParams.Team1Goals = totalStr1;
                _titleWindowParams.Team1GoalChangedShot = _globalShot;
            }

            string totalStr2 = GetTotalScore(team2);
            if (totalStr2 != _titleWindowParams.Team2Goals)
            {
                _titleWindowParams.Team2Goals = totalStr2;
                _titleWindowParams.Team2GoalChangedShot = _globalShot;
            }
        }

        /// <summary>
        /// Null-conditional because a window slot can be cleared by DeinitializeTitleWndInternal.
        /// </summary>
        private void SetXamlParams(Dictionary<string, string> xamlParams)
        {
            foreach (var wnd in _titleWnds)
            {
                wnd?.SetSeveralParams(xamlParams);
            }
        }

        private void ResetShootoutState()
        {
            for (int i = 0; i < _currShootoutState.Length; i++)
            { 
                _currShootoutState[i] = ShootoutState.Initial;
            }
        }

        /// <summary>
        /// Compares every team's shot states with the cached ones and queues storyboards for the
        /// differences, using the first window's shot count as the upper limit.
        /// </summary>
        private void UpdateShootoutState()
        {
            if (_sportShootouts == null)
            {
                return;
            }

            // The window's shot count is passed in by reference; the source may replace it with
            // its own maximum.
            UInt32 nShootCnt = (UInt32)(_titleWnds[0].ShootoutCount);

            _sportShootouts.GetMaxShootoutsCount(ref nShootCnt);

            // Clamped back to the window's count so no shot index goes past what the XAML shows.
            if (nShootCnt > _titleWnds[0].ShootoutCount)
            {
                nShootCnt = (UInt32)(_titleWnds[0].ShootoutCount);
            }

            ShootoutState state = default(ShootoutState);
            
            for (int nTeam = 0; nTeam < 2; nTeam++)
            {
                for (int nShoot = 0; nShoot < nShootCnt; nShoot++)
                {
                    _sportShootouts.GetShootoutState((UInt32)nTeam, (UInt32)nShoot, ref state);
                    // Only changed slots are handled, so a state that repeats on later polls
                    // queues nothing more.
                    if(_currShootoutState[nTeam * 5 + nShoot] != state)
                    { 
                        // A return to Init queues a reset animation. Hit and Miss are queued only
                        // on a transition into that state, and the new state is recorded either
                        // way. The queue is filled under the FIFO lock that Next dequeues under.
                        lock (m_regionFifo)
                        {
                            if (state == ShootoutState.Initial)
                            {
                                _storyboardQueue.Enqueue(new StoryboardDesc(ShootoutWindow.StoryboardType.Init, nTeam, nShoot));
                            }

                            if (_currShootoutState[nTeam * 5 + nShoot] != ShootoutState.Hit && state == ShootoutState.Hit)
                            {
                                _storyboardQueue.Enqueue(new StoryboardDesc(ShootoutWindow.StoryboardType.Hit, nTeam, nShoot));
                            }

                            if (_currShootoutState[nTeam * 5 + nShoot] != ShootoutState.Miss && state == ShootoutState.Miss)
                            {
                                _storyboardQueue.Enqueue(new StoryboardDesc(ShootoutWindow.StoryboardType.Miss, nTeam, nShoot));
                            }
                        }

                        // Recorded outside the lock; only this thread reads or writes
                        // _currShootoutState after start.
                        _currShootoutState[nTeam * 5 + nShoot] = state;
                    }
                }
            }
        }

        #endregion

        #region Protected members

        /// <summary>
        /// Only clears the started flag; the queue and playback cursor are left as they are.
        /// </summary>
        protected override void AbortInternal()
        {
            _bStarted = false;
        }

        /// <summary>
        /// Renders one frame per call and then reposts itself to the current dispatcher. The
        /// dispatcher queue, not a loop, keeps the thread animating. The chain ends when Next
        /// reports the Stopped storyboard or the stop event is set.
        /// </summary>
        protected override void AnimationThread(Int32 threadNum)
        {
            Int32Rect sourceRect = new Int32Rect(0, 0, (int)_width, (int)_height - 1);

            // Byte size of one frame: width × height × _bpps, e.g. 1920 × 1080 × 4 = 8,294,400.
            UInt32 nBufSize = _width * _height * _bpps;
            byte[] buffer;

            StoryboardDesc storyboardDesc;
            Int32 frameNum;
            Int32 shotNum;
            Next(out storyboardDesc, out frameNum, out shotNum, out buffer);

            if (buffer != null) // buffer == null - playing of storyboard must be stopped now
            {
                m_renderTargerBMPs[threadNum].Clear();

                // Goals are copied into this thread's window only when they are empty or differ
                // ignoring case, which avoids setting an unchanged value every frame.
                if (string.IsNullOrEmpty(_titleWnds[threadNum].Team1Goals) || string.Compare(_titleWnds[threadNum].Team1Goals, _titleWindowParams.Team1Goals, true) != 0)
                {
                    _titleWnds[threadNum].Team1Goals = _titleWindowParams.Team1Goals;
                }

                if (string.IsNullOrEmpty(_titleWnds[threadNum].Team2Goals) || string.Compare(_titleWnds[threadNum].Team2Goals, _titleWindowParams.Team2Goals, true) != 0)
                {
                    _titleWnds[threadNum].Team2Goals = _titleWindowParams.Team2Goals;
                }

                // Positions the window's storyboard at the frame chosen by Next before layout and
                // rendering.
                _titleWnds[threadNum].SetAnimationFrame(storyboardDesc, frameNum);

                m_titleWndCtrls[threadNum].UpdateLayout();
                m_renderTargerBMPs[threadNum].Render(m_titleWndCtrls[threadNum]);

                // The buffer is pinned so CopyPixels writes straight into it, with a stride of one
                // row of width × _bpps bytes.
                unsafe
                {
                    fixed (Byte* pBuf = buffer)
                    {
                        m_renderTargerBMPs[threadNum].CopyPixels(sourceRect,
                                                                    new IntPtr((Byte*)pBuf),
                                                                    (int)nBufSize,
                                                                    (int)(_width * _bpps));
                    }
                }

                // The frame is handed to the FIFO tagged with the global frame counter returned by
                // Next.
                m_regionFifo.AddReadyBuffer(buffer, shotNum);
            }

            if (storyboardDesc.SbType != ShootoutWindow.StoryboardType.Stopped)
            {
                // Zero timeout makes this a non-blocking check of the stop event.
                bool bRes = m_animationStopEvent.WaitOne(0);

                if (!bRes) // shutdown doesn't requested
                {
                    Dispatcher _dispatcher = Dispatcher.CurrentDispatcher;
                    _dispatcher.BeginInvoke(  DispatcherPriority.Normal, (SendOrPostCallback)
                                                                        delegate (object arg)
                                                                        {
                                                                            AnimationThread(threadNum);
                                                                        }, null);
                }
            }
        }

        protected override void DeinitializeInternal()
        {
            _titleWnds = null;
        }

        protected override void DeinitializeTitleWndInternal(Int32 titleWndNum)
        {
            _titleWnds[titleWndNum] = null;
        }

        /// <summary>
        /// One window slot per processor thread; _fifoSize starts at 10 here and
        /// InitializeTitleWndInternal replaces it with the clamped configured size.
        /// </summary>
        protected override void InitializeInternal(Int32 processorsNum, Int32 fifoSize)
        {
            _titleWnds = new ShootoutWindow[processorsNum];
            _fifoSize = 10;
        }

        /// <summary>
        /// Creates the window for one slot, loads the selected XAML into it and takes its user
        /// control for rendering. An empty XAML path, or a window without a control, throws instead
        /// of leaving a half-built slot.
        /// </summary>
        protected override void InitializeTitleWndInternal(Int32 titleWndNum)
        {
            if ((titleWndNum < 0) || (titleWndNum >= m_titleWndsCount))
            {
                throw new IndexOutOfRangeException(String.Format("ShootoutPlugin::InitializeTitleWndInternal titleWndNum out of range ({0})",
                    titleWndNum));
            }

            _titleWnds[titleWndNum] = new ShootoutWindow(this);
            if (_titleWnds[titleWndNum] == null)
            {
                throw new OutOfMemoryException("ShootoutPlugin::InitializeTitleWndInternal Unable to allocate title window");
            }

            _titleWnds[titleWndNum].SetLogger(_logger);

            String strFullXamlPath = GetFullPath(_xamlFile);
            if (String.IsNullOrEmpty(strFullXamlPath))
            {
                throw new NullReferenceException("ShootoutPlugin::InitializeTitleWndInternalXaml file isn't selected");
            }

            if (_titleWnds[titleWndNum] == null)
            {
                throw new NullReferenceException("ShootoutPlugin::InitializeTitleWndInternal Unable to load xaml file");
            }
            _titleWnds[titleWndNum].LoadXaml(strFullXamlPath);

            // m_titleWndCtrls receives the control that AnimationThread lays out and renders for
            // this slot.
            _titleWnds[titleWndNum].GetUserControl(out m_titleWndCtrls[titleWndNum]);
            if (m_titleWndCtrls[titleWndNum] == null)
            {
                throw new NullReferenceException("ShootoutPlugin::InitializeTitleWndInternal Unable to initialize title window in shootout plug-in.");
            }

            // Clamp example: a configured 12 becomes 10, 2 becomes 4, and 6 stays 6.
            if (_nFifoSize < s_nMinFifoSize)
            {
                _fifoSize = s_nMinFifoSize;
            }
            else if (_nFifoSize > s_nMaxFifoSize)
            {
                _fifoSize = s_nMaxFifoSize;
            }
            else 
            {
                _fifoSize = _nFifoSize;
            }
        }

        protected override void LoadInternal(XmlElement pluginElement)
        {
            if (pluginElement == null)
            {
                return;
            }

            _tableManager.DataBaseAddress = pluginElement.GetAttribute(s_xmlFieldDatabaseAddr);

            // A missing or non-numeric attribute makes TryParse store 0, which is later clamped up
            // to 4.
            Int32.TryParse(pluginElement.GetAttribute(ShootoutPlugin.s_nFifoSize), out _nFifoSize);
        }

        protected override void SaveInternal(XmlElement pluginElement)
        {
            if (pluginElement == null)
            {
                return;
            }

            pluginElement.SetAttribute(s_xmlFieldDatabaseAddr, _tableManager.DataBaseAddress);

            pluginElement.SetAttribute(ShootoutPlugin.s_nFifoSize, _nFifoSize.ToString());
        }

        /// <summary>
        /// When the title is running, the dialog is skipped and bOk stays true; a null dialog
        /// result counts as cancel.
        /// </summary>
        protected override void ShowConfigDialogInternal(Window owner, out bool bOk)
        {
            bOk = true;

            if (_bStarted)
            {
                return;
            }

            PluginConfigDialog configDialog = new PluginConfigDialog();

            configDialog.XamlFile = GetFullPath(_xamlFile);
            configDialog.UseDefaultXaml = m_bUseDefaultFile;
            configDialog.DatabaseAddr = _tableManager.DataBaseAddress;
            configDialog.FifoSize = _nFifoSize;
            configDialog.Owner = owner;
            configDialog.Plugin = this;

            bOk = configDialog.ShowDialog() ?? false;

            if (bOk)
            {
                // The XAML path is stored relative to the project path.
                _xamlFile = MakeRelativePath(m_projectPath, configDialog.XamlFile);

                m_bUseDefaultFile = configDialog.UseDefaultXaml;

                _tableManager.DataBaseAddress = configDialog.DatabaseAddr;

                if (configDialog.FifoSize < s_nMinFifoSize)
                {
                    _nFifoSize = s_nMinFifoSize;
                }
                else if (configDialog.FifoSize > s_nMaxFifoSize)
                {
                    _nFifoSize = s_nMaxFifoSize;
                }
                else
                {
                    _nFifoSize = configDialog.FifoSize;
                }
            }
        }

        protected override void ShowRunTimeConfigDialogInternal(Window owner, bool bOnStart, out bool bOk)
        {
            bOk = true;
        }

        /// <summary>
        /// The database manager must exist before LoadDataBase reads from it, and polling starts
        /// only after the initial load.
        /// </summary>
        protected override void StartDataUpdating()
        {
            _tableManager.CreateDatabaseMgr();
            LoadDataBase();

            StartUpdate();
        }

        /// <summary>
        /// Selects Appearance from frame 0; when the first window is missing, the previous
        /// storyboard and duration are kept.
        /// </summary>
        protected override void StartInternal()
        {
            // The update thread is already polling, so the queue is cleared under the FIFO lock
            // that it enqueues under.
            lock (m_regionFifo)
            {
                _storyboardQueue.Clear();
            }

            if (_titleWnds[0] != null) 
            {
                _currSbDesc = _appearanceSbDesc;

                _currSbFrame = 0;
                _currSbDuration = _titleWnds[0].AppearanceSbDuration.TotalMilliseconds;
            }

            _bStarted = true;
        }

        /// <summary>
        /// Exceptions are swallowed, so stopping continues even if the update thread or database
        /// manager fails to stop.
        /// </summary>
        protected override void StopDataUpdating()
        {
            try
            {
                StopUpdate();

                _tableManager.FreeDatabaseMgr();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Disappearance is queued rather than switched to, so Next plays it after the current
        /// storyboard or at once if Idle.
        /// </summary>
        protected override Boolean StopInternal()
        {
            lock (m_regionFifo)
            {
                _storyboardQueue.Enqueue(_disappearnaceSbDesc);
            }

            _bStarted = false;
            return true;
        }

        /// <summary>
        /// Polls shot states and scores every 100 ms until the stop event is set; a poll that
        /// throws does not end the thread.
        /// </summary>
        protected override void UpdateThread()
        {
            do
            {
                try
                {

                    UpdateShootoutState();
                    UpdateScores();

                    if (_updateThreadStopEvent.WaitOne(100))
                    {
                        break;
                    }

                }
                catch
                {
                    // A failed poll waits out the same 100 ms before the next try.
                    if (_updateThreadStopEvent.WaitOne(100))
                    {
                        break;
                    }
                }
            }
            while (true);
        }

        #endregion


        #region Members of ICloneable

        /// <summary>
        /// Copies only configuration (XAML file, default-file flag, database address, team name,
        /// project path) into a fresh plugin; no runtime state is shared.
        /// </summary>
        public object Clone()
        {
            ShootoutPlugin newShootoutPlugin = new ShootoutPlugin();
            newShootoutPlugin.XamlFile = XamlFile;
            newShootoutPlugin.m_bUseDefaultFile = m_bUseDefaultFile;

            newShootoutPlugin._tableManager.DataBaseAddress = _tableManager.DataBaseAddress;
            newShootoutPlugin._tableManager.TeamName = _tableManager.TeamName;

            newShootoutPlugin.m_projectPath = m_projectPath;

            return newShootoutPlugin;
        }

        #endregion

        #region IXamlChecker members

        /// <summary>
        /// A throwaway window checks the file, so the live title windows are not touched.
        /// </summary>
        public void CheckXAML(String fileName, List<AbsentElementDesc> elements, out PluginState state)
        {
            state = PluginState.Ok;

            if (elements == null)
            {
                throw new ArgumentNullException();
            }

            ShootoutWindow checkWnd = new ShootoutWindow(this);
            checkWnd.CheckXaml(fileName, elements, out state);
        }

        public void CheckXAML(List<AbsentElementDesc> elementDescs, out PluginState state)
        {
            String fileName = GetFullPath(_xamlFile);
            CheckXAML(fileName, elementDescs, out state);
        }

        /// <summary>
        /// Picks the storyboard and frame to render next, and the buffer to render into, all under
        /// the FIFO lock. A null buffer tells the caller not to render.
        /// </summary>
        public void Next(out StoryboardDesc sbDesc, out int frameNum, out int globalShot, out byte[] buffer)
        {
            lock (m_regionFifo)
            {
                buffer = null;
                bool bRes = m_animationStopEvent.WaitOne(0);
                if (!bRes)
                {
                    // On the first frame of a storyboard its duration is rounded up to a multiple
                    // of 40 ms, with a minimum of 40. A 90 ms storyboard gets rem 10 and becomes
                    // 120 ms, so it switches when the frame index reaches 6 (6 × 20 ms).
                    if (_currSbFrame == 0)
                    {
                        if (_currSbDuration < (2 * _frameDuration))
                        {
                            _currSbDuration = (2 * _frameDuration);
                        }
                        int rem = ((int)_currSbDuration) % (2 * (int)_frameDuration);
                        if (rem != 0)
                        {
                            _currSbDuration += (2 * _frameDuration - rem);
                        }

                        // The title events fire once per storyboard at its first frame.
                        // Disappearance signals stopping only when the Idle storyboard is longer
                        // than 40 ms.
                        if (_currSbDesc.SbType == ShootoutWindow.StoryboardType.Appearance)
                        {
                            RaiseTitleAnimationRunning();
                        }
                        else if (_currSbDesc.SbType == ShootoutWindow.StoryboardType.Disappearance)
                        { 
                            if (_titleWnds[0].IdleSbDuration.TotalMilliseconds > (2 * _frameDuration))
                            {
                                RaiseTitleAnimationStopping();
                            }
                        }
                        else if (_currSbDesc.SbType == ShootoutWindow.StoryboardType.Idle)
                        {
                            RaiseTitleAnimationRun();
                        }
                    }

                    // Stopped never advances the frame or takes a buffer, so the returned buffer
                    // stays null.
                    if (_currSbDesc.SbType != ShootoutWindow.StoryboardType.Stopped)
                    {
                        // A storyboard ends when its time is used up, but Idle also ends at once
                        // when events are waiting.
                        if ((_currSbFrame * _frameDuration >= _currSbDuration) ||
                            (_currSbDesc.SbType == ShootoutWindow.StoryboardType.Idle && _storyboardQueue.Count > 0))
                        {
                            // Idle is the fallback when nothing is queued, and a queued entry
                            // below can still replace it.
                            if (_storyboardQueue.Count == 0 && _currSbDesc.SbType != ShootoutWindow.StoryboardType.Disappearance)
                            {
                                _currSbDesc = _idleSbDesc;
                            }
                            else if (_currSbDesc.SbType == ShootoutWindow.StoryboardType.Disappearance)
                            {
                                // After Disappearance the title enters Stopped. The player stops
                                // at an even frame two or three behind the counter: 101 gives 98,
                                // and 100 also gives 98.
                                _currSbDesc = _stoppedSbDesc;
                                if (_fifoPlayer != null)
                                { 
                                    _fifoPlayer.StopAtFrame((_globalShot % 2) == 0 ? _globalShot - 2 : _globalShot - 3);
                                }
                                _bStarted = false;
                            }
                            else if (_currSbDesc.SbType == ShootoutWindow.StoryboardType.Appearance)
                            {
                                // The FIFO is told it may start output only when the Appearance
                                // storyboard has finished.
                                m_regionFifo.ReadyToGoEvent.Set(); // if appearance storyboard has ended we can start report concerned with playing of shootout
                            }

                            // A queued entry takes precedence over whatever was chosen above.
                            if (_storyboardQueue.Count > 0)
                            {
                                _currSbDesc = _storyboardQueue.Dequeue();
                            }

                            // Durations come from the first window; Init, Miss and Hit use the
                            // first entry of their duration arrays, and Stopped reuses the
                            // Appearance duration.
                            switch (_currSbDesc.SbType)
                            {
                                case ShootoutWindow.StoryboardType.Appearance:
                                    _currSbDuration = _titleWnds[0].AppearanceSbDuration.TotalMilliseconds;
                                    break;
                                case ShootoutWindow.StoryboardType.Disappearance:
                                    _currSbDuration = _titleWnds[0].DisappearanceSbDuration.TotalMilliseconds;
                                    break;
                                case ShootoutWindow.StoryboardType.Idle:
                                    _currSbDuration = _titleWnds[0].IdleSbDuration.TotalMilliseconds;
                                    break;
                                case ShootoutWindow.StoryboardType.Stopped:
                                    _currSbDuration = _titleWnds[0].AppearanceSbDuration.TotalMilliseconds;
                                    break;
                                case ShootoutWindow.StoryboardType.Init:
                                    _currSbDuration = _titleWnds[0].InitSbDuration[0].TotalMilliseconds;
                                    break;
                                case ShootoutWindow.StoryboardType.Miss:
                                    _currSbDuration = _titleWnds[0].MissSbDuration[0].TotalMilliseconds;
                                    break;
                                case ShootoutWindow.StoryboardType.Hit:
                                    _currSbDuration = _titleWnds[0].HitSbDuration[0].TotalMilliseconds;
                                    break;
                            }

                            _currSbFrame = 0;
                        }
                        else
                        {
                            _currSbFrame++;
                        }

                        // Global frame counter across all storyboards, incremented for every
                        // non-Stopped call and returned as the buffer's shot number.
                        _globalShot++;

                        if (_currSbDesc.SbType != ShootoutWindow.StoryboardType.Stopped)
                        {
                            // Waits for a free buffer or the stop event. A non-zero WaitAny index
                            // means stop, which leaves the buffer null. The wait holds the FIFO
                            // lock, so other callers of Next and the update thread's enqueues
                            // block meanwhile.
                            do
                            {
                                m_regionFifo.GetFreeBuffer(out buffer);

                                if (buffer == null &&
                                    WaitHandle.WaitAny(new WaitHandle[] { m_regionFifo.HasFreeEvent, m_animationStopEvent }) != 0)
                                {
                                    break;
                                }
                            }
                            while (buffer == null);
                        }
                    }
                }

                // Outputs are copied inside the lock, so the frame, shot number and descriptor
                // belong to the same step.
                frameNum = _currSbFrame;
                globalShot = _globalShot;
                sbDesc = _currSbDesc;
            }
        }

        #endregion


        /// <summary>
        /// Must be called before the update thread exists, otherwise it throws. An object that
        /// lacks the shootout interface leaves _sportShootouts null, and no shot states are polled.
        /// </summary>
        public void SetTimerObject([In, MarshalAs(UnmanagedType.IUnknown)] object timerObj)
        {
            if (_updateThread != null)
            {
                throw new InvalidOperationException();
            }

            _sportShootouts = timerObj as ISLVHLSportShootouts;
        }

    }
}
