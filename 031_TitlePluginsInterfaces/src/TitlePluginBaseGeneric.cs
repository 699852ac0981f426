/*
 * Provides the abstract base for WPF title plugins in which each of m_titleWndsCount animation
 * threads runs its own STA dispatcher, loads a title window from XAML, lays out its control and
 * renders into a RenderTargetBitmap while drawing frame buffers from one shared region Fifo. The
 * Fifo is either created here or taken from a FifoPool; access to it goes through _fifoLock, with
 * Monitor wait and pulse linking the animation threads to Start. The required order is SetFifoPool
 * (optional, before Initialize), Initialize, Start, then Abort or Deinitialize. Derived classes
 * supply the data updating, the per-thread animation loop and the start, stop and abort hooks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using TitlePluginsInterfaces.Events;
using TitlePluginsInterfaces.Helpers;

namespace TitlePluginsInterfaces
{
    /////////////// PLUGIN BASE ///////////////
    public abstract class TitlePluginBase<W, S> : ITitlePlugin, IXamlChecker, IFifoPoolUser, ITitlePluginWithLogger, IPathManager where W : TitleWindowBase<S>, new() where S : struct
    {
        #region Abstract methods
        protected abstract void StartDataUpdating();
        protected abstract void StopDataUpdating();
        protected abstract void UpdateThread();
        protected abstract void AnimationThread(int threadNum);
        protected abstract void StartInternal();
        protected abstract bool StopInternal();
        protected abstract void AbortInternal();
        #endregion

        #region Virtual members
        /// <summary>
        /// Runs on the animation thread, called through InitializeTitleWnd. It creates a fresh W,
        /// hands it the storyboard type count and logger, and loads the XAML resolved by
        /// GetFullPath, so an unset project path or XAML file throws here. It then fills this slot
        /// of m_titleWndCtrls, which ReadTitleWindowSize and the layout step read next.
        /// </summary>
        protected virtual void InitializeTitleWndInternal(int wndNum)
        {
            if (wndNum < 0 || wndNum >= m_titleWndsCount)
                throw new IndexOutOfRangeException($"InitializeTitleWndInternal {nameof(wndNum)} out of range ({wndNum})");
            _titleWnds[wndNum] = new W();
            _titleWnds[wndNum].SetSbTypesCounts(_sbTypesCount);
            if (_titleWnds[wndNum] == null)
                throw new OutOfMemoryException($"InitializeTitleWndInternal Unable to allocate title window");
            _titleWnds[wndNum].SetLogger(_logger);
            string xamlLongPath = GetFullPath(_xamlFile);
            if (string.IsNullOrEmpty(xamlLongPath))
                throw new InvalidOperationException("InitializeTitleWndInternal XAML file is empty");
            _titleWnds[wndNum].LoadXaml(xamlLongPath);
            _titleWnds[wndNum].GetUserControl(out m_titleWndCtrls[wndNum]);
            if (m_titleWndCtrls[wndNum] == null)
                throw new NullReferenceException($"InitializeTitleWndInternal Unable to initialize title window.");
        }

        protected virtual void DeinitializeTitleWndInternal(int titleWndNum)
        {
            _titleWnds[titleWndNum] = null;
        }

        /// <summary>
        /// Called at the end of Initialize, after the per-processor arrays exist. An override that
        /// skips the base call leaves _titleWnds null, and every InitializeTitleWndInternal would
        /// then throw.
        /// </summary>
        protected virtual void InitializeInternal(int processorsNum, int fifoSize)
        {
            _titleWnds = new W[processorsNum];
        }

        protected virtual void DeinitializeInternal()
        {
            _titleWnds = null;
        }

        public bool Paused
        {
            get { return _bPaused; }
            // OnPausedChanged runs on every assignment, even when the value is unchanged, so Start
            // triggers it each time it sets Paused to false.
            set
            {
                _bPaused = value;
                OnPausedChanged();
            }
        }

        protected virtual void OnPausedChanged()
        {
        }
        #endregion

        #region Fields
        protected W[] _titleWnds; //one per each title processor
        protected Queue<QueuedStoryboard<S>>[] _storyboardsQueues; //one per each storyboard type
        protected StoryboardState<S>[] _sbStates; //one per each storyboard type
        private uint _sbTypesCount; //storyboard types count
        private bool _bPaused;
        private readonly object _abortLock = new object();
        /// <summary>
        /// These are only defaults: each animation thread overwrites _width and _height from its
        /// control, and these values then size the fifo and the render bitmap.
        /// </summary>
        protected uint _width = 720, _height = 576, _bpps = 4;
        protected int _fifoSize = 25;
        /// <summary>
        /// Gate that new animation threads wait on before running AnimationThread; Start resets it
        /// and sets it again in its finally block, so waiting threads are released even when Start
        /// throws.
        /// </summary>
        private ManualResetEvent _firstTimeDataUpdated = new ManualResetEvent(false);
        private string _xamlFile = string.Empty; //relative path to XAML-file
        protected string m_projectPath = string.Empty; //project path
        /// <summary>
        /// Reset by Start and set by Abort; NextBuffer waits on it so that a thread blocked on a
        /// full fifo can give up.
        /// </summary>
        protected ManualResetEvent m_animationStopEvent = new ManualResetEvent(false);
        /// <summary>
        /// Replaced by processorsNum in Initialize; every per-thread array is sized from that
        /// value.
        /// </summary>
        protected int m_titleWndsCount = 2;
        protected Fifo m_regionFifo;
        protected RenderTargetBitmap[] m_renderTargerBMPs; //one per each title processor
        protected UserControl[] m_titleWndCtrls; //one per each title processor
        #endregion

        #region Properties
        public abstract string Name { get; }
        public abstract string Description { get; }
        public abstract bool FullScreenTitle { get; }
        public abstract bool SupportedMultithreading { get; }

        public abstract bool SupportedRunTimeConfig { get; }

        public string XamlFile
        {
            get
            {
                return _xamlFile;
            }
            set { _xamlFile = value; }
        }

        public string ProjectPath
        {
            get { return m_projectPath; }
            set { m_projectPath = value; }
        }
        #endregion

        #region Events

        public event EventHandler<TitleAnimationErrorEventArgs> TitleAnimationError;
        public event EventHandler TitleAnimationStopped;
        public event EventHandler TitleAnimationStopping;
        public event EventHandler TitleAnimationRunning;
        public event EventHandler TitleAnimationRun;
        public event EventHandler<TitleAnimationPausedEventArgs> TitleAnimationPaused;
        public event EventHandler<TitleAnimationStopAtFrameEventArgs> TitleAnimationStoppedAtFrame;
        #endregion

        #region Class members
        /// <summary>
        /// Timeouts in milliseconds, as used with WaitOne, Monitor.Wait, CountdownEvent.Wait and
        /// Thread.Join.
        /// </summary>
        protected readonly static int s_dataBaseLoadTimeout = 8000;
        protected readonly static int s_fifoInitializationTimeout = 5000;
        protected readonly static int s_updateThreadAbortTimeout = 5000;
        protected readonly static int s_animationThreadAbortTimeout = 5000;
        private readonly static int s_animationThreadStartingTimeout = 3000;
        #endregion

        #region Public methods
        public abstract void ShowConfigDialog(Window owner, out bool bOk);

        public abstract void ShowRunTimeConfigDialog(Window owner, bool bOnStart, out bool bOk);

        public void CheckXAML(List<AbsentElementDesc> elements, out PluginState state)
        {
            string file = GetFullPath(_xamlFile);
            CheckXAML(file, elements, out state);
        }

        /// <summary>
        /// state is set to Error before the null check so the out parameter has a value when the
        /// exception is thrown; the check itself runs on a new W instance, separate from any
        /// running window.
        /// </summary>
        public void CheckXAML(string fileName, List<AbsentElementDesc> elements, out PluginState state)
        {
            state = PluginState.Error;
            if (elements == null) {
                throw new ArgumentNullException();
            }
            W wnd = new W();
            wnd.CheckXaml(fileName, elements, out state);
        }

        public void GetXamlFile(out string fileName)
        {
            fileName = GetFullPath(_xamlFile);
        }

        public static string MakeRelativePath(string fromPath, string toPath)
        {
            // An empty base returns toPath unchanged; both paths must otherwise be absolute,
            // because the Uri constructor rejects relative strings.
            if (string.IsNullOrEmpty(fromPath)) return toPath;
            if (string.IsNullOrEmpty(toPath)) throw new ArgumentNullException("toPath");

            // The trailing separator makes the Uri treat fromPath as a directory; without it, the
            // last folder name would be dropped from the base.
            Uri fromUri = new Uri(fromPath + Path.DirectorySeparatorChar);
            Uri toUri = new Uri(toPath);

            // Only the escaped spaces are restored. For example, from C:\proj to C:\proj\titles\a
            // b.xaml gives titles/a b.xaml, with forward slashes.
            return fromUri.MakeRelativeUri(toUri).ToString().Replace("%20", " ");
        }
        #endregion

        #region Protected methods
        /// <summary>
        /// Each Raise method checks for subscribers and then invokes them on the calling thread,
        /// which for errors is the failing animation thread.
        /// </summary>
        protected void RaiseTitleAnimationError(object errObj)
        {
            if (TitleAnimationError != null)
                TitleAnimationError(this, new TitleAnimationErrorEventArgs(errObj));
        }

        protected void RaiseTitleAnimationStopped()
        {
            if (TitleAnimationStopped != null)
                TitleAnimationStopped(this, EventArgs.Empty);
        }

        protected void RaiseTitleAnimationStopping()
        {
            if (TitleAnimationStopping != null)
                TitleAnimationStopping(this, EventArgs.Empty);
        }

        protected void RaiseTitleAnimationRunning()
        {
            if (TitleAnimationRunning != null)
                TitleAnimationRunning(this, EventArgs.Empty);
        }

        protected void RaiseTitleAnimationRun()
        {
            if (TitleAnimationRun != null)
                TitleAnimationRun(this, EventArgs.Empty);
        }

        protected void RaiseTitleAnimationPaused(bool bPaused, int frameNumber)
        {
            if (TitleAnimationPaused != null)
                TitleAnimationPaused(this, new TitleAnimationPausedEventArgs(bPaused, frameNumber));
        }

        protected void RaiseTitleAnimationStoppedAtFrame(int frameNumber)
        {
            if (TitleAnimationStoppedAtFrame != null)
                TitleAnimationStoppedAtFrame(this, new TitleAnimationStopAtFrameEventArgs(frameNumber));
        }

        protected void NextBuffer(out int globalShot, out byte[] buffer)
        {
            // Locking on the fifo lets only one animation thread fetch a buffer and a frame number
            // at a time, so frame numbers are handed out in the same order as buffers.
            lock (m_regionFifo)
            {
                buffer = null;
                while (buffer == null)
                {
                    m_regionFifo.GetFreeBuffer(out buffer);
                    if (buffer == null)
                    {
                        // Index 0 means a buffer became free, so the loop retries; index 1 means
                        // Abort set the stop event, and buffer stays null.
                        var waitRes = WaitHandle.WaitAny(new WaitHandle[] { m_regionFifo.HasFreeEvent, m_animationStopEvent });
                        if (waitRes != 0)
                            break;
                    }
                }
                // The counter rises even when buffer is null after a stop, so callers must check
                // buffer. After Start resets the counter to 0, the first call returns frame 1.
                _globalShot++;
                globalShot = _globalShot;
            }
        }

        protected bool IsAnimationFinishedByAllThreads()
        {
            // Returns true only when every thread's flag is set, and also when the array is empty.
            return !_isAFT.Contains(false);
        }

        protected void ResetAFT()
        {
            for (int i = 0; i < _isAFT.Length; ++i)
                _isAFT[i] = false;
        }
        #endregion

        #region Members for multithread execution
        private readonly object _fifoLock = new object();
        protected bool _bRunning;
        protected bool[] _isAFT; //is AnimationFinishedThread. One per thread.
        #endregion

        #region Members for setting fifo from pool
        public bool UseFifoPool
        {
            get
            {
                return _fifoPool != null;
            }
        }

        /// <summary>
        /// Only allowed while not initialized. Only the first non-null pool is taken; later calls
        /// and null are ignored. Any fifo this plugin created itself is deinitialized and dropped,
        /// so the next Initialize creates none.
        /// </summary>
        public void SetFifoPool(FifoPool fifoPool)
        {
            if (_bInitialized)
                throw new InvalidOperationException("Unable to set fifo pool because TitlePlugin object is in the wrong state.");
            lock (_fifoLock)
            {
                if (_fifoPool == null && fifoPool != null)
                {
                    m_regionFifo?.Deinitialize();
                    m_regionFifo = null;
                    _fifoPool = fifoPool;
                }
            }
        }

        public void GetFifoPool(out FifoPool fifoPool)
        {
            fifoPool = _fifoPool;
        }

        /// <summary>
        /// Returns the fifo to the pool and does nothing without a pool. The lock is re-entrant, so
        /// DeinitializeFifo can call this while already holding _fifoLock.
        /// </summary>
        public void ReleaseFifo()
        {
            lock (_fifoLock)
            {
                if (_fifoPool != null && m_regionFifo != null)
                {
                    _fifoPool.ReleaseFifo(m_regionFifo);
                    m_regionFifo = null;
                }
            }
        }

        protected FifoPool _fifoPool;
        #endregion

        protected Thread _updateThread;
        protected ManualResetEvent _updateThreadStopEvent = new ManualResetEvent(false);
        private Thread[] _animationThreads; //Animation thread. One per 'm_titleWndsCount'.
        protected ILogger _logger; //one per plugin
        /// <summary>
        /// Set true at the end of Initialize and false at the end of Deinitialize; only SetFifoPool
        /// reads it.
        /// </summary>
        private bool _bInitialized; //Flag initialized  for extra checking.

        //CountdownEvent to wait until all animation threads will recieve fifo for use.
        protected CountdownEvent _threadStartedCountDownEvent;
        /// <summary>
        /// Frame counter, reset to 0 in Start and incremented under the fifo lock in NextBuffer.
        /// </summary>
        protected int _globalShot;

        #region Class constructors
        public TitlePluginBase(uint sbTypesCount)
        {
            // One queue per storyboard type; the same count is handed to every title window. A
            // count of 0 gives empty arrays.
            _storyboardsQueues = new Queue<QueuedStoryboard<S>>[sbTypesCount];
            for (int s = 0; s < sbTypesCount; s++)
            {
                _storyboardsQueues[s] = new Queue<QueuedStoryboard<S>>();
            }
            _sbStates = new StoryboardState<S>[sbTypesCount];
            _sbTypesCount = sbTypesCount;
        }

        #endregion

        #region IFifoPoolUser
        /// <summary>
        /// Gets fifo.
        /// </summary>
        /// <param name="fifo">Fifo for gets.</param>
        public void GetFifo(out Fifo fifo)
        {
            // The result is null before Initialize, and when a pool is used it stays null until
            // the first animation thread has received a fifo.
            fifo = m_regionFifo;
        }
        #endregion

        #region MultiThreading methods
        public void Start()
        {
            // Requires Initialize first, because the thread and dispatcher arrays are allocated
            // there.
            try
            {
                Paused = false;
                // The countdown expects one signal per slot: each new thread signals once its
                // window and fifo are ready.
                var countdown = _threadStartedCountDownEvent = new CountdownEvent(m_titleWndsCount);
                using (countdown)
                {
                    // Reset before any thread starts, so new threads block until this method
                    // finishes.
                    _firstTimeDataUpdated.Reset();
                    // Cleared so that NextBuffer does not stop at once because of an earlier
                    // Abort.
                    m_animationStopEvent.Reset();
                    _bRunning = true;
                    //Starting threads.
                    for (int i = 0; i < m_titleWndsCount; ++i)
                    {
                        // Only missing slots get a thread; a slot is cleared again only by Abort,
                        // so a second Start without Abort starts no new threads and counts the
                        // existing ones at once.
                        if (_animationThreads[i] == null)
                        {
                            // Copying the loop index gives each lambda its own value; capturing i
                            // directly would let threads see a later index.
                            int threadNum = i;
                            _animationThreads[i] = new Thread(() => AnimationThreadStart(threadNum));
                            _animationThreads[i].Name = string.Format("'{0}' AnimationThread #{1}", Name, i + 1);
                            // WPF controls and dispatchers need an STA thread.
                            _animationThreads[i].SetApartmentState(ApartmentState.STA);
                            _animationThreads[i].Start();
                        }
                        else
                            countdown.Signal();
                    }
                    // Waits for the fifo first and then for every slot to be counted; both waits
                    // throw TimeoutException when they run out.
                    WaitForFifoInitialization();
                    WaitForAnimationThreadStarted(countdown);
                    //After all threads received fifo buffers, reset global frame counter and start the plugin.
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

        private void WaitForFifoInitialization()
        {
            // Monitor.Wait releases _fifoLock, so an animation thread can enter InitializeFifo and
            // pulse. The loops recheck after each wake and throw if 5000 ms pass without a pulse.
            lock (_fifoLock)
            {
                //waiting for fifo
                if (_fifoPool != null)
                {
                    // With a pool, waits until some animation thread has obtained a fifo.
                    while (m_regionFifo == null)
                        if (!Monitor.Wait(_fifoLock, s_fifoInitializationTimeout))
                            throw new TimeoutException("Unable to get region fifo from fifo pool");
                    return;
                }
                //waiting for fifo initialize
                while (!m_regionFifo.Initialized)
                {
                    if (!Monitor.Wait(_fifoLock, s_fifoInitializationTimeout))
                        throw new TimeoutException("Unable to initialize region fifo");
                }
            }
        }

        private void WaitForAnimationThreadStarted(CountdownEvent cde)
        {
            // Waits up to 3000 ms for every slot to be counted.
            if (!_threadStartedCountDownEvent.Wait(s_animationThreadStartingTimeout))
                throw new TimeoutException("Unable to start animation threads");
        }

        public bool Stop()
        {
            // Only calls the derived stop; animation threads and dispatchers keep running until
            // Abort.
            return StopInternal();
        }

        public void Abort()
        {
            // Serialized so that concurrent aborts do not shut down and join the same threads
            // twice.
            lock (_abortLock)
            {
                StopDataUpdating();
                AbortInternal();

                _bRunning = false;
                // Releases any thread waiting in NextBuffer before the dispatchers are shut down.
                m_animationStopEvent.Set();
                //For each thread
                if (_animationDispatchers != null)
                {
                    for (int i = 0; i < m_titleWndsCount; ++i)
                    {
                        if (_animationDispatchers[i] != null)
                        {
                            // Shutting down the dispatcher makes Dispatcher.Run return in
                            // AnimationThreadStart, so the thread deinitializes its window and
                            // exits, which the Join then waits for.
                            _animationDispatchers[i].BeginInvokeShutdown(System.Windows.Threading.DispatcherPriority.Normal);
                            _animationDispatchers[i] = null;
                        }
                        if (_animationThreads[i] != null)
                        {
                            // Skipping the current thread avoids joining itself forever when Abort
                            // runs on an animation thread.
                            if (_animationThreads[i] != Thread.CurrentThread)
                                _animationThreads[i].Join();
                            _animationThreads[i] = null;
                        }
                    }
                }
            }
        }
        #endregion

        #region Private methods
        private void AnimationThreadStart(int threadNum)
        {
            try
            {
                InitializeTitleWnd(threadNum);
                // Stored so that Abort can later shut down this thread's dispatcher.
                _animationDispatchers[threadNum] = System.Windows.Threading.Dispatcher.CurrentDispatcher;

                // Signals only after the window, the fifo and the bitmap are ready, which is what
                // Start waits on.
                _threadStartedCountDownEvent.Signal();

                // Blocks until Start has finished starting data updating, for at most 8000 ms.
                if (!_firstTimeDataUpdated.WaitOne(s_dataBaseLoadTimeout))
                    throw new TimeoutException("Unable to load data.");

                // Queued rather than called, so AnimationThread runs inside the dispatcher loop
                // started next.
                System.Windows.Threading.Dispatcher.CurrentDispatcher.BeginInvoke(new Action(() => AnimationThread(threadNum)));

                // Pumps this thread's messages until Abort's BeginInvokeShutdown ends the loop.
                System.Windows.Threading.Dispatcher.Run();

                DeinitializeTitleWnd(threadNum);
            }
            catch (Exception e)
            {
                // Any failure, including the timeouts above, clears this slot, raises
                // TitleAnimationError on this thread and logs the exception if a logger is set.
                DeinitializeTitleWnd(threadNum);
                RaiseTitleAnimationError(e);
                _logger?.LogException(e);
            }
        }

        /// <summary>
        /// Called from Initialize. The Fifo object is created here but initialized later by
        /// InitializeFifo, because its size comes from the loaded control.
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

        private void InitializeFifo()
        {
            // Each animation thread calls this after reading its size. The first thread to arrive
            // gets or initializes the fifo with its own _width and _height; later threads find it
            // ready and skip, so their sizes never change it. PulseAll wakes
            // WaitForFifoInitialization in Start.
            lock (_fifoLock)
            {
                if (_fifoPool != null)
                {
                    //we should wait for region fifo from fifo pool but not creating
                    if (m_regionFifo == null)
                    {
                        _fifoPool.GetFifo(_width, _height, _fifoSize, out m_regionFifo);
                        Monitor.PulseAll(_fifoLock);
                    }
                }
                else
                {
                    if (!m_regionFifo.Initialized)
                    {
                        m_regionFifo.Initialize(_fifoSize, _width, _height, _bpps);
                        Monitor.PulseAll(_fifoLock);
                    }
                }
            }
        }

        private void DeinitializeFifo()
        {
            // A pooled fifo goes back to the pool; an owned one is deinitialized but kept, and
            // Deinitialize then drops the reference.
            lock (_fifoLock)
            {
                if (_fifoPool != null)
                {
                    ReleaseFifo();
                }
                else
                {
                    m_regionFifo?.Deinitialize();
                }
            }
        }

        private void ReadTitleWindowSize(int wndNum)
        {
            // Every animation thread overwrites the shared size with its control's Width and
            // Height, truncated to whole pixels; for example, 719.6 becomes 719.
            _width = (uint)m_titleWndCtrls[wndNum].Width;
            _height = (uint)m_titleWndCtrls[wndNum].Height;
        }

        private void InitializeTitleWnd(int wndNum)
        {
            // Order matters: the control must exist before its size is read, and the size must be
            // read before InitializeFifo uses it.
            InitializeTitleWndInternal(wndNum);
            ReadTitleWindowSize(wndNum);
            InitializeFifo();
            // Arranging at an explicit rectangle and updating layout gives the control a laid-out
            // visual without any parent window, so it can be rendered.
            m_titleWndCtrls[wndNum].Arrange(new Rect(0, 0, _width, _height));
            m_titleWndCtrls[wndNum].UpdateLayout();

            // At 96 DPI, one device-independent unit equals one pixel, so the bitmap matches the
            // fifo's width and height.
            m_renderTargerBMPs[wndNum] = new RenderTargetBitmap((int)_width, (int)_height, 96.0, 96.0, System.Windows.Media.PixelFormats.Pbgra32);
        }

        private void DeinitializeTitleWnd(int wndNum)
        {
            // Also used from the error path, so it tolerates a slot that was only partly
            // initialized.
            m_titleWndCtrls[wndNum] = null;
            DeinitializeTitleWndInternal(wndNum);
            if (m_renderTargerBMPs[wndNum] != null)
            {
                m_renderTargerBMPs[wndNum].Clear();
                m_renderTargerBMPs[wndNum] = null;
            }
        }

        //Update thread.
        protected void StartUpdate()
        {
            // Only one update thread exists at a time; a second call while one runs does nothing.
            if (_updateThread != null)
                return;
            // Cleared so that a stop signalled by an earlier StopUpdate does not end the new
            // thread at once.
            _updateThreadStopEvent.Reset();
            _updateThread = new Thread(() => UpdateThread());
            _updateThread.Name = "'" + Name + "' UpdateThread";
            _updateThread.Start();
        }

        protected void StopUpdate()
        {
            if (_updateThread == null)
                return;
            // Signals the thread, waits up to 5000 ms for it to end, and aborts it only if that
            // wait runs out.
            _updateThreadStopEvent.Set();
            if (_updateThread != null && !_updateThread.Join(s_updateThreadAbortTimeout))
            {
                _updateThread.Abort();
            }
            _updateThread = null;
        }
        #endregion

        #region IPathManager
        /// <summary>
        /// Gets full path of the file relative to the project path.
        /// </summary>
        /// <returns>full file path.</returns>
        public string GetFullPath(string filePath)
        {
            // Returns empty when either path is empty, even for a rooted filePath. For example,
            // project C:\proj with titles/a.xaml gives C:\proj\titles\a.xaml on Windows.
            if (string.IsNullOrEmpty(filePath) || string.IsNullOrEmpty(m_projectPath))
                return string.Empty;
            if (Path.IsPathRooted(filePath))
                return filePath;
            return Path.Combine(m_projectPath, filePath.Replace(Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar));
        }

        public string GetProjectPath()
        {
            return m_projectPath;
        }
        #endregion

        #region ITitlePlugin
        /// <param name="processorsNum">Processors count.</param>
        /// <param name="fifoSize">Fifo size.</param>
        public void Initialize(int processorsNum, int fifoSize)
        {
            // Zero or negative counts throw. Every per-thread array is sized here, so this must
            // run before Start and before any animation thread.
            if (processorsNum <= 0)
                throw new IndexOutOfRangeException($"ProcessorsNum must be above 0.");
            if (fifoSize <= 0)
                throw new IndexOutOfRangeException($"Fifo size must be above 0.");
            m_titleWndsCount = processorsNum;
            _fifoSize = fifoSize;

            m_renderTargerBMPs = new RenderTargetBitmap[processorsNum];
            m_titleWndCtrls = new UserControl[processorsNum];
            _animationThreads = new Thread[processorsNum];
            _animationDispatchers = new System.Windows.Threading.Dispatcher[processorsNum];

            _isAFT = new bool[processorsNum];
            ResetAFT();

            // An own fifo is created only when no pool was set beforehand.
            CreateFifoIfPoolNotSet();
            InitializeInternal(processorsNum, fifoSize);

            _bInitialized = true;
        }

        public void Deinitialize()
        {
            // Abort runs first so that every animation thread has ended before the fifo is
            // released or deinitialized.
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

        public virtual void Save(System.Xml.XmlElement pluginElement)
        {
        }

        public virtual void Load(System.Xml.XmlElement pluginElement)
        {
        }

        public virtual void SetTimerObject(object timerObj)
        {
        }

        public virtual void SetCurrentProjectPath(string projPath)
        {
            m_projectPath = projPath;
        }
        #endregion

        #region ITitlePluginWithLogger
        public virtual void SetLogger(ILogger logger)
        {
            // Windows receive the logger only when they are created in InitializeTitleWndInternal,
            // so it must be set before Start to reach them.
            _logger = logger;
        }
        #endregion

        /// <summary>
        /// One per animation thread; each thread fills its slot, and Abort reads and clears them.
        /// </summary>
        private System.Windows.Threading.Dispatcher[] _animationDispatchers;
    }
}
