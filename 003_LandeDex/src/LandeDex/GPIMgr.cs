/*
 * Watches two GPI inputs and turns changes in their counters into StartClicked and StopClicked
 * events. The constructor creates the CalroZo.SLGPIMgr object, and Start does nothing unless that
 * succeeded. Otherwise Start launches a background thread that opens the inputs named in
 * Settings.StartGPIDesc and Settings.StopGPIDesc and polls them every 500 ms. Each poll compares
 * the up or down counter, chosen by the descriptor's OnUp, with the last value seen and fires the
 * event when they differ. Stop signals the thread, waits up to Helper.AbortThreadTimeout and then
 * aborts it.
 */
using System;
using System.Linq;
using System.Threading;

namespace LandeDex
{
    public class GPIMgr
    {
        #region Constructors

        public GPIMgr(Settings settings)
        {
            _settings = settings;
            InitGPI();
        }
        #endregion // Constructors

        #region Events

        #region StartClicledEvent

        #region Event Delegate Handler
        public delegate void StartClickedHandler();
        #endregion 

        /// <summary>
        /// Raised on the polling thread, so handlers run there.
        /// </summary>
        public event StartClickedHandler StartClicked;
        private void OnStartClicked()
        {
            if (this.StartClicked != null)
            {
                this.StartClicked();
            }
        }

        #endregion // StartClicledEvent

        #region StopClickedEvent

        #region Event Delegate Handler
        public delegate void StopClickedHandler();
        #endregion 

        public event StopClickedHandler StopClicked;
        private void OnStopClicked()
        {
            if (this.StopClicked != null)
            {
                this.StopClicked();
            }
        }

        #endregion // StopClickedEvent


        #endregion // Events

        #region Properties

        #region GPI
        public CalroZo.SLGPIMgr GpiMgr
        {
            get
            {
                return _gpiMgr;
            }
        }
        #endregion // GPI
        #region Initialized
        public bool Initialized
        {
            get
            {
                return _bInitialized;
            }
        }
        #endregion
        #endregion // Properties

        #region Fields

        #region Settings
        private Settings _settings;
        #endregion // Settings

        #region GPIMgr
        private CalroZo.SLGPIMgr _gpiMgr = null;
        #endregion // GPIMgr

        #region GPIThread
        private Thread _gpiThread = null;
        #endregion // GPIThread

        #region TimeUpdateThreadStopEvent

        private ManualResetEvent _timeUpdateThreadStopEvent = new ManualResetEvent(false);

        #endregion // TimeUpdateThreadStopEvent

        #region Initialized
        private bool _bInitialized = false;
        #endregion // Initialized


        #endregion // Fields

        #region Operations

        #region InitGPI

        /// <summary>
        /// A failure to create the manager is swallowed; Initialized then stays false and Start
        /// returns without doing anything.
        /// </summary>
        private void InitGPI()
        {
            if (_gpiMgr == null)
            {
                try
                {
                    _gpiMgr = new CalroZo.SLGPIMgr();
                    _bInitialized = true;
                }
                catch (Exception)
                {
                }
            }
        }

        #endregion // InitGPI

        #region InitGPIEvents

        /// <summary>
        /// Each out value stays null when the manager is missing, the configured name is empty, or
        /// creation throws, and a null input is simply not polled. Names are read once per thread
        /// start, so a changed name takes effect only after Stop and Start.
        /// </summary>
        private void InitGPIEvents(out CalroZo.ISLInputGPI startGPI, out CalroZo.ISLInputGPI stopGPI)
        {
            startGPI = null;
            stopGPI = null;

            if (_gpiMgr != null)
            {
                if (!String.IsNullOrEmpty(_settings.StartGPIDesc.Name))
                {
                    try
                    {
                        object start;
                        _gpiMgr.CreateGPIByName(_settings.StartGPIDesc.Name, out start);
                        startGPI = start as CalroZo.ISLInputGPI;
                    }
                    catch
                    {
                    }
                }
                if (!String.IsNullOrEmpty(_settings.StopGPIDesc.Name))
                {
                    try
                    {
                        object stop;
                        _gpiMgr.CreateGPIByName(_settings.StopGPIDesc.Name, out stop);
                        stopGPI = stop as CalroZo.ISLInputGPI;
                    }
                    catch
                    {
                    }
                }
            }
        }

        #endregion // InitGPIEvents

        #region Start()

        /// <summary>
        /// A second call while the thread reference is set is ignored, so only one polling thread
        /// runs.
        /// </summary>
        public void Start()
        {
            if (!_bInitialized)
            {
                return;
            }
            if (_gpiThread != null)
            {
                return;
            }
            _timeUpdateThreadStopEvent.Reset();
            _gpiThread = new Thread(GPIThreadStart);
            _gpiThread.Start(this);
        }

        #endregion // Start()

        #region Stop()

        public void Stop()
        {
            _timeUpdateThreadStopEvent.Set();
            if (_gpiThread != null)
            {
                if (!_gpiThread.Join(Helper.AbortThreadTimeout))
                {
                    _gpiThread.Abort();
                }
            }
            _gpiThread = null;
        }

        /// <summary>
        /// Called from the polling thread after an unhandled exception; clearing the reference lets
        /// a later Start create a new thread.
        /// </summary>
        private void InternalStop()
        {
            _timeUpdateThreadStopEvent.Set();
            _gpiThread = null;
        }


        #endregion // Stop()

        #region GPIThread()

        private void GPIThread()
        {
            CalroZo.ISLInputGPI startGPI;
            CalroZo.ISLInputGPI stopGPI;

            int startCounter = -1;
            int stopCounter = -1;

            InitGPIEvents(out startGPI, out stopGPI);

            do
            {
                int dummy;

                if (startGPI != null)
                {
                    int startOnUp, startOnDown;
                    startGPI.GetStats(out startOnUp, out startOnDown, out dummy);
                    if (_settings.StartGPIDesc.OnUp == 1)
                    {
                        // A counter of -1 means no baseline yet, so the first reading is taken as
                        // the baseline without firing.
                        if (startCounter == -1) startCounter = startOnUp;
                        // Baseline 4 and reading 5 raise one event and move the baseline to 5; a
                        // jump from 4 to 7 between two polls still raises only one event.
                        if (startOnUp != startCounter)
                        {
                            OnStartClicked();
                            startCounter = startOnUp;
                        }
                    }
                    else
                    {
                        if (startCounter == -1) startCounter = startOnDown;
                        if (startOnDown != startCounter)
                        {
                            OnStartClicked();
                            startCounter = startOnDown;
                        }
                    }

                }
                if (stopGPI != null)
                {
                    int stopOnUp, stopOnDown;
                    stopGPI.GetStats(out stopOnUp, out stopOnDown, out dummy);
                    // OnUp is read on every poll, so it selects the counter to compare each time.
                    if (_settings.StopGPIDesc.OnUp == 1)
                    {
                        if (stopCounter == -1) stopCounter = stopOnUp;
                        if (stopOnUp != stopCounter)
                        {
                            OnStopClicked();
                            stopCounter = stopOnUp;
                        }
                    }
                    else
                    {
                        if (stopCounter == -1) stopCounter = stopOnDown;
                        if (stopOnDown != stopCounter)
                        {
                            OnStopClicked();
                            stopCounter = stopOnDown;
                        }
                    }

                }

            }
            while (!_timeUpdateThreadStopEvent.WaitOne(500));
        }

        #endregion // GPIThread()

        #region GPIThreadStart()

        /// <summary>
        /// An Abort from Stop just ends the thread; any other exception clears the thread reference
        /// through InternalStop.
        /// </summary>
        static private void GPIThreadStart(object obj)
        {
            GPIMgr gpiMgr = obj as GPIMgr;

            try
            {
                if (gpiMgr != null)
                {
                    gpiMgr.GPIThread();
                }
            }
            catch (ThreadAbortException)
            {
                return;
            }
            catch
            {
                gpiMgr.InternalStop();
            }
        }

        #endregion // GPIThreadStart

        #endregion // Operations


    }
}
