/*
 * Renders WPF user controls on dedicated STA threads and feeds the results into a region FIFO that
 * a FIFO player consumes, leaving data loading, window content and config dialogs to derived
 * classes through abstract hooks. Initialize sizes the per-window arrays to the processor count
 * and creates its own Fifo unless a FifoPool was set; in pool mode the Fifo is borrowed later.
 * Start creates an animation thread for each empty window slot. Each thread builds its window,
 * initializes the shared FIFO, signals a countdown event, waits for first data, then runs its own
 * dispatcher loop. Abort shuts those dispatchers down and joins the threads, and Deinitialize
 * aborts before the FIFO is released, with _fifoLock guarding the FIFO state shared by the
 * animation threads and the caller.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Xml;
using TitlePluginsInterfaces.Events;
using TitlePluginsInterfaces.Interfaces;

namespace TitlePluginsInterfaces
{
    public abstract class TitlePluginBase : TitlePluginsInterfaces.Interfaces.ITitlePluginExt, TitlePluginsInterfaces.Interfaces.IAnimator, IFifoPoolUser, ITitlePluginWithLogger, IPathManager
    {
        #region Fields

        /// <summary>
        /// Attribute name that Save writes to and Load reads from the plug-in XML element, as is
        /// s_xmlFieldDatabaseAddr.
        /// </summary>
        protected static readonly string s_xmlFieldXAML = "XamlFile";
        protected static readonly string s_xmlFieldUseDefault = "UseDefaultFile";
        protected static readonly string s_xmlFieldDatabaseAddr = "DataBaseAddr";
        /// <summary>
        /// Milliseconds each animation thread waits on _firstTimeDataUpdated before throwing
        /// TimeoutException; Start's finally block sets that event, so the wait normally ends when
        /// Start returns or fails.
        /// </summary>
        protected static readonly int s_dataBaseLoadTimeout = 8000;
        /// <summary>
        /// Applies to each Monitor.Wait in WaitForFifoInitialization; a pulse that does not satisfy
        /// the loop starts a fresh wait, so the total can exceed 5000 ms.
        /// </summary>
        protected static readonly int s_fifoInitializationTimeout = 5000;
        /// <summary>
        /// StopUpdate joins the update thread for this many milliseconds before calling Abort on
        /// it.
        /// </summary>
        protected static readonly int s_updateThreadAbortTimeout = 5000;
        protected static readonly int s_animationThreadAbortTimeout = 5000;
        /// <summary>
        /// Start throws TimeoutException if not every animation thread has signalled the countdown
        /// within this many milliseconds.
        /// </summary>
        private static readonly int s_animationThreadStartingTimeout = 3000;

        protected IFifoPlayer _fifoPlayer;
        /// <summary>
        /// Created in Start with one count per window; each animation thread signals it once after
        /// building its window, and the using block disposes it when Start ends.
        /// </summary>
        protected CountdownEvent _threadStartedCountDownEvent;
        /// <summary>
        /// Frame counter that Start sets to 0 and passes to m_regionFifo.Reset.
        /// </summary>
        protected int _globalShot;
        /// <summary>
        /// In own-FIFO mode it is created by Initialize; in pool mode it is borrowed on the first
        /// InitializeFifo call and is null until then and after ReleaseFifo. It is read and written
        /// under _fifoLock.
        /// </summary>
        protected Fifo m_regionFifo;
        /// <summary>
        /// Per-window arrays indexed by window (thread) number and sized to processorsNum in
        /// Initialize; the animation thread with that number fills its slots.
        /// </summary>
        protected RenderTargetBitmap[] m_renderTargerBMPs;
        protected UserControl[] m_titleWndCtrls;
        private Thread[] _animationThreads;
        private Dispatcher[] _animationDispatchers;
        protected bool _bRunning;
        /// <summary>
        /// One flag per animation thread; IsAnimationFinishedByAllThreads is true only when every
        /// entry is true, and ResetAFT clears them all.
        /// </summary>
        protected bool[] _isAFT;
        protected FifoPool _fifoPool;
        protected Thread _updateThread;
        protected ILogger _logger;
        /// <summary>
        /// Set by Initialize and cleared by Deinitialize; SetFifoPool throws while it is true.
        /// </summary>
        private bool _bInitialized;

        /// <summary>
        /// Defaults only: ReadTitleWindowSize overwrites width and height with each window's
        /// control size before the FIFO is initialized.
        /// </summary>
        protected uint _width = 720u;
        protected uint _height = 576u;
        protected uint _bpps = 4u;
        protected int _fifoSize = 25;
        /// <summary>
        /// Reset by Start and set in Start's finally block; animation threads block on it after
        /// signalling the countdown and before queueing AnimationThread.
        /// </summary>
        private ManualResetEvent _firstTimeDataUpdated = new ManualResetEvent(false);
        /// <summary>
        /// Replaced by Load with the element's attribute and written back by Save.
        /// </summary>
        protected string m_dataBaseAddress = "net.tcp://localhost:4765/CallaLin/";
        protected bool m_bUseDefaultFile = true;
        protected string _xamlFile = string.Empty;
        protected string m_projectPath = string.Empty;
        /// <summary>
        /// Reset by Start and set by Abort; it is protected so derived animation code can observe a
        /// stop request.
        /// </summary>
        protected ManualResetEvent m_animationStopEvent = new ManualResetEvent(false);
        /// <summary>
        /// Replaced by Initialize with processorsNum; bounds the thread loops in Start and Abort.
        /// </summary>
        protected int m_titleWndsCount = 2;
        /// <summary>
        /// Guards m_regionFifo and _fifoPool; it is also the monitor that InitializeFifo pulses and
        /// WaitForFifoInitialization waits on.
        /// </summary>
        private readonly object _fifoLock = new object();
        /// <summary>
        /// StartUpdate resets it and StopUpdate sets it, so a derived UpdateThread can watch it to
        /// exit.
        /// </summary>
        protected ManualResetEvent _updateThreadStopEvent = new ManualResetEvent(false);
        /// <summary>
        /// Serializes Abort, which Deinitialize also calls, so thread shutdown and joins do not
        /// interleave.
        /// </summary>
        private readonly object _abortLock = new object();

        #endregion

        protected TitlePluginBase()
        {
        }

        #region Abstract and virtual members

        /// <summary>
        /// Start calls it after the FIFO and all animation threads are ready; Abort calls
        /// StopDataUpdating first of all.
        /// </summary>
        protected abstract void StartDataUpdating();

        protected abstract void StopDataUpdating();

        /// <summary>
        /// Runs on the animation thread before the window size is read, so it must put a control
        /// into m_titleWndCtrls[titleWndNum]; InitializeTitleWnd reads Width and Height from that
        /// slot right afterwards.
        /// </summary>
        protected abstract void InitializeTitleWndInternal(int titleWndNum);

        /// <summary>
        /// Called after the slot in m_titleWndCtrls has been set to null, so the control is no
        /// longer reachable through the array.
        /// </summary>
        protected abstract void DeinitializeTitleWndInternal(int titleWndNum);

        /// <summary>
        /// Body of the thread started by StartUpdate; StopUpdate sets _updateThreadStopEvent, waits
        /// s_updateThreadAbortTimeout, then aborts the thread if it is still running.
        /// </summary>
        protected abstract void UpdateThread();

        /// <summary>
        /// Runs as the first queued operation on the animation thread's own dispatcher, after the
        /// window and render target for threadNum exist and first data has been signalled.
        /// </summary>
        protected abstract void AnimationThread(int threadNum);

        /// <summary>
        /// Called last in Initialize, after all per-window arrays exist and the owned FIFO object
        /// (if any) has been created.
        /// </summary>
        protected abstract void InitializeInternal(int processorsNum, int fifoSize);

        protected abstract void DeinitializeInternal();

        protected abstract void StartInternal();

        /// <summary>
        /// Stop returns this result unchanged.
        /// </summary>
        protected abstract bool StopInternal();

        /// <summary>
        /// Called under the abort lock after StopDataUpdating and before the dispatchers are shut
        /// down and the threads joined.
        /// </summary>
        protected abstract void AbortInternal();

        protected abstract void ShowConfigDialogInternal(Window owner, out bool bOk);

        protected abstract void ShowRunTimeConfigDialogInternal(Window owner, bool bOnStart, out bool bOk);

        protected abstract void SaveInternal(XmlElement objElement);

        protected abstract void LoadInternal(XmlElement objElement);

        protected virtual void TakeInternal()
        {
        }

        protected virtual void OnSetLogger()
        {
        }

        protected virtual void OnFifoPlayerPaused()
        {
        }

        protected virtual void OnFifoPlayerUnpaused()
        {
        }

        public abstract string Name { get; }

        public abstract string Description { get; }

        public abstract bool FullScreenTitle { get; }

        public abstract bool SupportedMultithreading { get; }

        public abstract bool SupportedRunTimeConfig { get; }

        #endregion

        #region Properties

        /// <summary>
        /// The setter moves the Paused and Unpaused subscriptions from the old player to the new
        /// one, so only the current player's events reach OnFifoPlayerPaused and
        /// OnFifoPlayerUnpaused; Abort assigns null to detach them.
        /// </summary>
        protected IFifoPlayer FifoPlayer
        {
            get { return _fifoPlayer; }
            set
            {
                if (_fifoPlayer != null)
                {
                    _fifoPlayer.Paused -= _fifoPlayer_Paused;
                    _fifoPlayer.Unpaused -= _fifoPlayer_Unpaused;
                }

                _fifoPlayer = value;

                if (_fifoPlayer != null)
                {
                    _fifoPlayer.Paused += _fifoPlayer_Paused;
                    _fifoPlayer.Unpaused += _fifoPlayer_Unpaused;
                }
            }
        }

        protected string XamlFile
        {
            get { return _xamlFile; }
            set { _xamlFile = value; }
        }

        public string ProjectPath
        {
            get { return m_projectPath; }
            set { m_projectPath = value; }
        }

        #endregion

        #region Helpers

        private void _fifoPlayer_Unpaused(object sender, EventArgs e)
        {
            OnFifoPlayerUnpaused();
        }

        private void _fifoPlayer_Paused(object sender, TitleAnimationPausedEventArgs e)
        {
            OnFifoPlayerPaused();
        }

        /// <summary>
        /// Also true for an empty array; before Initialize the array is null and LINQ Contains
        /// throws ArgumentNullException.
        /// </summary>
        protected bool IsAnimationFinishedByAllThreads()
        {
            return !_isAFT.Contains(false);
        }

        protected void ResetAFT()
        {
            for (int i = 0; i < _isAFT.Length; i++)
            {
                _isAFT[i] = false;
            }
        }

        /// <summary>
        /// A separator is appended so the last folder of fromPath counts as a directory. For
        /// example, C:\Proj and C:\Proj\Media\a b.xaml give Media/a%20b.xaml, then Media/a b.xaml.
        /// Other escapes and the forward slashes remain, non-absolute paths make the Uri
        /// constructor throw, and an empty input returns toPath unchanged.
        /// </summary>
        public static string MakeRelativePath(string fromPath, string toPath)
        {
            if (string.IsNullOrEmpty(fromPath) || string.IsNullOrEmpty(toPath))
            {
                return toPath;
            }

            Uri fromUri = new Uri(fromPath + Path.DirectorySeparatorChar.ToString());
            Uri toUri = new Uri(toPath);
            return fromUri.MakeRelativeUri(toUri).ToString().Replace("%20", " ");
        }

        protected void RaiseTitleAnimationError(object errObj)
        {
            TitleAnimationError?.Invoke(this, new TitleAnimationErrorEventArgs(errObj));
        }

        protected void RaiseTitleAnimationStopped()
        {
            TitleAnimationStopped?.Invoke(this, EventArgs.Empty);
        }

        protected void RaiseTitleAnimationStopping()
        {
            TitleAnimationStopping?.Invoke(this, EventArgs.Empty);
        }

        protected void RaiseTitleAnimationRunning()
        {
            TitleAnimationRunning?.Invoke(this, EventArgs.Empty);
        }

        protected void RaiseTitleAnimationRun()
        {
            TitleAnimationRun?.Invoke(this, EventArgs.Empty);
        }

        protected void RaiseTitleAnimationNeedTake()
        {
            TitleAnimationNeedTake?.Invoke(this, EventArgs.Empty);
        }

        protected void RaiseTitleAnimationFIFOStop(bool reset, int rest_frames)
        {
            TitleAnimationFIFOStop?.Invoke(this, new TitleAnimationFIFOStopEventArgs(reset, rest_frames));
        }

        /// <summary>
        /// Entry point of each animation thread. If anything throws before the countdown is
        /// signalled, Start's wait times out. Dispatcher.Run blocks until Abort calls
        /// BeginInvokeShutdown, and after that the window is torn down. Any exception, including
        /// the data timeout, tears down the window, raises TitleAnimationError and is logged.
        /// </summary>
        private void AnimationThreadStart(int threadNum)
        {
            try
            {
                InitializeTitleWnd(threadNum);
                // The dispatcher is stored before signalling, so Abort can shut this thread's loop
                // down once Start has seen all threads signal.
                _animationDispatchers[threadNum] = Dispatcher.CurrentDispatcher;
                _threadStartedCountDownEvent.Signal();

                if (!_firstTimeDataUpdated.WaitOne(s_dataBaseLoadTimeout))
                {
                    throw new TimeoutException("Unable to load data.");
                }

                // Queued rather than called directly, so AnimationThread runs inside the
                // dispatcher loop started on the next line.
                Dispatcher.CurrentDispatcher.BeginInvoke(new Action(() => AnimationThread(threadNum)));
                Dispatcher.Run();
                DeinitializeTitleWnd(threadNum);
            }
            catch (Exception ex)
            {
                DeinitializeTitleWnd(threadNum);
                RaiseTitleAnimationError(ex);
                _logger?.LogException(ex);
            }
        }

        /// <summary>
        /// In pool mode nothing is created here, because InitializeFifo borrows from the pool.
        /// Otherwise any existing m_regionFifo reference is replaced.
        /// </summary>
        private void CreateFifoIfPoolNotSet()
        {
            lock (_fifoLock)
            {
                if (_fifoPool == null)
                {
                    m_regionFifo = new Fifo();
                }
            }
        }

        /// <summary>
        /// Every animation thread calls this. The first one borrows or initializes the FIFO using
        /// its own window's _width and _height, and later callers skip that step. So with windows
        /// of 720x576 and 1920x1080, whichever thread takes the lock first sets the FIFO size.
        /// PulseAll wakes Start in WaitForFifoInitialization, and each call hands the FIFO to the
        /// current player.
        /// </summary>
        private void InitializeFifo()
        {
            lock (_fifoLock)
            {
                if (_fifoPool != null)
                {
                    if (m_regionFifo == null)
                    {
                        _fifoPool.GetFifo(_width, _height, _fifoSize, out m_regionFifo);
                        Monitor.PulseAll(_fifoLock);
                    }
                }
                else if (!m_regionFifo.Initialized)
                {
                    m_regionFifo.Initialize(_fifoSize, _width, _height, _bpps);
                    Monitor.PulseAll(_fifoLock);
                }

                IFifoPlayer player = FifoPlayer;
                if (player == null)
                {
                    return;
                }

                player.SetFifo(m_regionFifo);
            }
        }

        /// <summary>
        /// Pool mode returns the FIFO through ReleaseFifo, which re-enters the same lock. Own mode
        /// deinitializes the FIFO but keeps the object. A player that is still set is then detached
        /// from it.
        /// </summary>
        private void DeinitializeFifo()
        {
            lock (_fifoLock)
            {
                if (_fifoPool != null)
                {
                    ReleaseFifo();
                }
                else if (m_regionFifo != null)
                {
                    m_regionFifo.Deinitialize();
                }

                IFifoPlayer player = FifoPlayer;
                if (player == null)
                {
                    return;
                }

                player.SetFifo(null);
            }
        }

        private void ReadTitleWindowSize(int wndNum)
        {
            // Control sizes are doubles and the casts truncate, so a width of 719.6 becomes 719.
            _width = (uint)m_titleWndCtrls[wndNum].Width;
            _height = (uint)m_titleWndCtrls[wndNum].Height;
        }

        /// <summary>
        /// The order matters: the derived hook creates the control, its size drives FIFO
        /// initialization, and Arrange plus UpdateLayout lay it out at that size. The 96 DPI render
        /// target then has one pixel per WPF unit.
        /// </summary>
        private void InitializeTitleWnd(int wndNum)
        {
            InitializeTitleWndInternal(wndNum);
            ReadTitleWindowSize(wndNum);
            InitializeFifo();
            m_titleWndCtrls[wndNum].Arrange(new Rect(0d, 0d, _width, _height));
            m_titleWndCtrls[wndNum].UpdateLayout();
            m_renderTargerBMPs[wndNum] = new RenderTargetBitmap((int)_width, (int)_height, 96d, 96d, PixelFormats.Pbgra32);
        }

        private void DeinitializeTitleWnd(int wndNum)
        {
            // Cleared before the derived hook runs. This happens on both normal exit and the
            // exception path of AnimationThreadStart.
            m_titleWndCtrls[wndNum] = null;
            DeinitializeTitleWndInternal(wndNum);

            if (m_renderTargerBMPs[wndNum] != null)
            {
                m_renderTargerBMPs[wndNum].Clear();
                m_renderTargerBMPs[wndNum] = null;
            }
        }

        /// <summary>
        /// No-op while an update thread exists. The stop event is reset before the new thread
        /// starts, so it does not see a stop left from the previous run.
        /// </summary>
        protected void StartUpdate()
        {
            if (_updateThread != null)
            {
                return;
            }

            _updateThreadStopEvent.Reset();
            _updateThread = new Thread(() => UpdateThread());
            _updateThread.Name = string.Format("'{0}' UpdateThread", Name);
            _updateThread.Start();
        }

        /// <summary>
        /// After the signal, the thread gets s_updateThreadAbortTimeout milliseconds to finish
        /// before Abort is called. The field is cleared so StartUpdate can start a new thread
        /// later.
        /// </summary>
        protected void StopUpdate()
        {
            if (_updateThread == null)
            {
                return;
            }

            _updateThreadStopEvent.Set();

            if (_updateThread != null && !_updateThread.Join(s_updateThreadAbortTimeout))
            {
                _updateThread.Abort();
            }

            _updateThread = null;
        }

        /// <summary>
        /// Called from Start while animation threads initialize the FIFO. Monitor.Wait releases
        /// _fifoLock so they can enter InitializeFifo. Pool mode waits for a borrowed FIFO, and own
        /// mode waits for Initialized on the FIFO that Initialize created. Each wait that runs out
        /// without a pulse throws TimeoutException out of Start.
        /// </summary>
        private void WaitForFifoInitialization()
        {
            lock (_fifoLock)
            {
                if (_fifoPool != null)
                {
                    while (m_regionFifo == null)
                    {
                        if (!Monitor.Wait(_fifoLock, s_fifoInitializationTimeout))
                        {
                            throw new TimeoutException("Unable to get region fifo from fifo pool");
                        }
                    }
                }
                else
                {
                    while (!m_regionFifo.Initialized)
                    {
                        if (!Monitor.Wait(_fifoLock, s_fifoInitializationTimeout))
                        {
                            throw new TimeoutException("Unable to initialize region fifo");
                        }
                    }
                }
            }
        }

        private void WaitForAnimationThreadStarted(CountdownEvent cde)
        {
            // All animation threads must have signalled within s_animationThreadStartingTimeout
            // milliseconds.
            if (!_threadStartedCountDownEvent.Wait(s_animationThreadStartingTimeout))
            {
                throw new TimeoutException("Unable to start animation threads");
            }
        }

        #endregion

        #region Plug-in control

        /// <summary>
        /// The pool is set first because SetFifoPool throws once _bInitialized is true.
        /// </summary>
        public void Initialize(int processorsNum, int fifoSize, FifoPool fifoPool)
        {
            SetFifoPool(fifoPool);
            Initialize(processorsNum, fifoSize);
        }

        /// <summary>
        /// Both counts must be positive or IndexOutOfRangeException is thrown. For example,
        /// processorsNum 4 gives four window slots, four thread slots and four flags, followed by
        /// FIFO creation (own mode only) and the derived hook.
        /// </summary>
        public void Initialize(int processorsNum, int fifoSize)
        {
            if (processorsNum <= 0)
            {
                throw new IndexOutOfRangeException("ProcessorsNum must be above 0.");
            }

            if (fifoSize <= 0)
            {
                throw new IndexOutOfRangeException("Fifo size must be above 0.");
            }

            m_titleWndsCount = processorsNum;
            _fifoSize = fifoSize;
            m_renderTargerBMPs = new RenderTargetBitmap[processorsNum];
            m_titleWndCtrls = new UserControl[processorsNum];
            _animationThreads = new Thread[processorsNum];
            _animationDispatchers = new Dispatcher[processorsNum];
            _isAFT = new bool[processorsNum];
            ResetAFT();
            CreateFifoIfPoolNotSet();
            InitializeInternal(processorsNum, fifoSize);
            _bInitialized = true;
        }

        /// <summary>
        /// Abort runs first, so animation threads are stopped and the player detached before the
        /// FIFO is released or deinitialized. m_regionFifo is then nulled, and in own mode a later
        /// Initialize creates a new one.
        /// </summary>
        public void Deinitialize()
        {
            Abort();
            DeinitializeInternal();
            DeinitializeFifo();
            m_regionFifo = null;
            _animationDispatchers = null;
            _animationThreads = null;
            m_titleWndCtrls = null;
            m_renderTargerBMPs = null;
            _bInitialized = false;
        }

        public void GetFifo(out Fifo fifo)
        {
            fifo = m_regionFifo;
        }

        public void GetXamlFile(out string fileName)
        {
            fileName = _xamlFile;
        }

        /// <summary>
        /// The player is assigned first so its pause events are hooked. The start events are reset
        /// and threads are created for empty slots only. Start then waits for the FIFO and for
        /// every thread's signal, resets the frame counter and starts data and derived work. The
        /// finally block releases the waiting threads even when Start throws.
        /// </summary>
        public void Start(IFifoPlayer fifoPlayer)
        {
            if (fifoPlayer == null)
            {
                throw new ArgumentNullException("fifoPlayer");
            }

            FifoPlayer = fifoPlayer;

            try
            {
                using (_threadStartedCountDownEvent = new CountdownEvent(m_titleWndsCount))
                {
                    _firstTimeDataUpdated.Reset();
                    m_animationStopEvent.Reset();
                    _bRunning = true;

                    for (int i = 0; i < m_titleWndsCount; i++)
                    {
                        if (_animationThreads[i] == null)
                        {
                            int threadNum = i;
                            _animationThreads[i] = new Thread(() => AnimationThreadStart(threadNum));
                            _animationThreads[i].Name = string.Format("'{0}' AnimationThread #{1}", Name, i + 1);
                            // WPF controls and dispatchers need a single-threaded apartment
                            // thread.
                            _animationThreads[i].SetApartmentState(ApartmentState.STA);
                            _animationThreads[i].Start();
                        }
                    }

                    WaitForFifoInitialization();
                    WaitForAnimationThreadStarted(_threadStartedCountDownEvent);
                    _globalShot = 0;
                    m_regionFifo.Reset(_globalShot);
                    StartDataUpdating();
                    StartInternal();
                }
            }
            finally
            {
                _firstTimeDataUpdated.Set();
            }
        }

        public bool Stop()
        {
            return StopInternal();
        }

        public void Take()
        {
            TakeInternal();
        }

        /// <summary>
        /// Callable before Start or repeatedly, because dispatcher and thread slots are
        /// null-checked. The derived hooks and the stop event come first so animation code can wind
        /// down. Each dispatcher loop is then shut down and its thread joined without a timeout,
        /// and finally the player is detached.
        /// </summary>
        public void Abort()
        {
            lock (_abortLock)
            {
                StopDataUpdating();
                AbortInternal();
                _bRunning = false;
                m_animationStopEvent.Set();

                if (_animationDispatchers != null)
                {
                    for (int i = 0; i < m_titleWndsCount; i++)
                    {
                        if (_animationDispatchers[i] != null)
                        {
                            _animationDispatchers[i].BeginInvokeShutdown(DispatcherPriority.Normal);
                            _animationDispatchers[i] = null;
                        }

                        if (_animationThreads[i] != null)
                        {
                            // An animation thread calling Abort would otherwise join itself and
                            // block forever.
                            if (_animationThreads[i] != Thread.CurrentThread)
                            {
                                _animationThreads[i].Join();
                            }

                            _animationThreads[i] = null;
                        }
                    }
                }

                FifoPlayer = null;
            }
        }

        public void ShowConfigDialog(Window owner, out bool bOk)
        {
            ShowConfigDialogInternal(owner, out bOk);
        }

        public void ShowRunTimeConfigDialog(Window owner, bool bOnStart, out bool bOk)
        {
            ShowRunTimeConfigDialogInternal(owner, bOnStart, out bOk);
        }

        /// <summary>
        /// A null element is ignored. The base attributes are written before SaveInternal adds the
        /// derived ones.
        /// </summary>
        public void Save(XmlElement pluginElement)
        {
            if (pluginElement == null)
            {
                return;
            }

            pluginElement.SetAttribute(s_xmlFieldXAML, _xamlFile);
            pluginElement.SetAttribute(s_xmlFieldDatabaseAddr, m_dataBaseAddress);
            SaveInternal(pluginElement);
        }

        public void Load(XmlElement pluginElement)
        {
            if (pluginElement == null)
            {
                return;
            }

            // XmlElement.GetAttribute returns an empty string for a missing attribute, so loading
            // an element without these attributes clears the values rather than keeping the
            // defaults.
            _xamlFile = pluginElement.GetAttribute(s_xmlFieldXAML);
            m_dataBaseAddress = pluginElement.GetAttribute(s_xmlFieldDatabaseAddr);
            LoadInternal(pluginElement);
        }

        /// <summary>
        /// Virtual so derived classes can react to a project change; the base only stores the path,
        /// as the ProjectPath setter does.
        /// </summary>
        public virtual void SetCurrentProjectPath(string projPath)
        {
            m_projectPath = projPath;
        }

        #endregion

        #region Events

        public event EventHandler<TitleAnimationErrorEventArgs> TitleAnimationError;
        
        public event EventHandler TitleAnimationStopped;

        public event EventHandler TitleAnimationStopping;

        public event EventHandler TitleAnimationRunning;

        public event EventHandler TitleAnimationRun;

        public event EventHandler TitleAnimationNeedTake;

        public event EventHandler<TitleAnimationFIFOStopEventArgs> TitleAnimationFIFOStop;

        /// <summary>
        /// Provides a flag, whether Title Plug-in works in regime of usage of FIFO pool.
        /// </summary>
        public bool UseFifoPool
        {
            get { return (_fifoPool != null); }
        }

        /// <summary>Sets fifo pool which object Fifo must borrow.</summary>
        /// <param name="fifoPool">Object of type ImageFifo</param>
        /// <exception cref="InvalidOperationException">If this titlePlugin object is in the wrong state.</exception>
        public void SetFifoPool(FifoPool fifoPool)
        {
            // Only the first non-null pool takes effect. An owned FIFO is deinitialized and
            // dropped, later calls change nothing, and passing null never clears an existing pool.
            if (_bInitialized)
            {
                throw new InvalidOperationException("Unable to set fifo pool because TitlePlugin object is in the wrong state.");
            }

            lock (_fifoLock)
            {
                if (_fifoPool == null && fifoPool != null)
                {
                    if (m_regionFifo != null)
                    {
                        m_regionFifo.Deinitialize();
                    }

                    m_regionFifo = null;
                    _fifoPool = fifoPool;
                }
            }
        }

        /// <summary>Gets object Fifo of type fifoPool.</summary>
        public void GetFifoPool(out FifoPool fifoPool)
        {
            fifoPool = _fifoPool;
        }

        /// <summary>Releases fifo buffer in fifoPool.</summary>
        public void ReleaseFifo()
        {
            // After this, in pool mode, the next InitializeFifo call borrows a fresh FIFO.
            lock (_fifoLock)
            {
                if (_fifoPool != null && m_regionFifo != null)
                {
                    _fifoPool.ReleaseFifo(m_regionFifo);
                    m_regionFifo = null;
                }
            }
        }

        #endregion

        #region Logger and paths

        public void SetLogger(ILogger logger)
        {
            // The field is set before OnSetLogger so an override sees the new logger.
            _logger = logger;
            OnSetLogger();
        }

        /// <summary>
        /// Returns empty if either path is empty, and returns rooted paths unchanged. Otherwise it
        /// converts separators and combines, so project C:\Proj with media/a.xaml gives
        /// C:\Proj\media\a.xaml on Windows.
        /// </summary>
        public string GetFullPath(string filePath)
        {
            if (string.IsNullOrEmpty(filePath) || string.IsNullOrEmpty(m_projectPath))
            {
                return string.Empty;
            }

            if (Path.IsPathRooted(filePath))
            {
                return filePath;
            }

            return Path.Combine(m_projectPath, filePath.Replace(Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar));
        }

        public string GetProjectPath()
        {
            return m_projectPath;
        }

        #endregion
    }
}
