using System;
using System.Linq;
using System.Threading;
using System.Windows;

namespace LorriTix
{
    /// <summary>
    /// Wrapper for GPIMgr PrivaDor-NSK library
    /// </summary>
    public class GPIMgr
    {
        /// <summary>
        /// The StartClicked event handler delegate
        /// </summary>
        /// <remarks/>
        public delegate void StartClickedHandler();

        /// <summary>
        /// The StartClicked event handler
        /// </summary>
        public event StartClickedHandler StartClicked;

        /// <summary>
        /// Invokes the StartClicked event handler
        /// </summary>
        private void OnStartClicked()
        {
            // Raised on the GPI polling thread, not the UI thread, so handlers that touch WPF
            // objects must marshal through the Dispatcher.
            if (StartClicked != null)
            {
                StartClicked();
            }
        }

        /// <summary>
        /// The StopClicked event handler delegate
        /// </summary>
        /// <remarks/>
        public delegate void StopClickedHandler();

        /// <summary>
        /// The StopClicked event handler
        /// </summary>
        public event StopClickedHandler StopClicked;

        /// <summary>
        /// Invokes the StopClicked event handler
        /// </summary>
        private void OnStopClicked()
        {
            // Like StartClicked, this is raised on the polling thread.
            if (StopClicked != null)
            {
                StopClicked();
            }
        }


        /// <summary>
        /// Wrapper for GPIMgr library
        /// </summary>
        public CalroZo.SLGPIMgr GpiMgr
        {
            // Null when creating the library object failed; see Initialized.
            get { return _gpiMgr; }
        }
        private CalroZo.SLGPIMgr _gpiMgr;

        /// <summary>
        /// Initialized or not
        /// </summary>
        public bool Initialized
        {
            get { return _bInitialized; }
        }

        private Settings _settings;
        private Thread _gpiThread;
        private ManualResetEvent _timeUpdateThreadStopEvent = new ManualResetEvent(false);  //!< Signals the GPI thread to stop
        private bool _bInitialized;

        /// <summary>
        /// Initializes GPIMgr object
        /// </summary>
        public GPIMgr(Settings settings)
        {
            _settings = settings;
            // The library object is created once here. If creation throws, Initialized stays false
            // and Start does nothing.
            InitGPI();
        }

        /// <summary>
        /// Starts GPI listener
        /// </summary>
        public void Start()
        {
            if (!_bInitialized)
            {
                return;
            }

            // Only one polling thread runs at a time. Stop and InternalStop clear this field so
            // that Start can run again.
            if (_gpiThread != null)
            {
                return;
            }

            // Set GPI thread to run
            _timeUpdateThreadStopEvent.Reset();

            // Create GPI thread
            _gpiThread = new Thread(GPIThreadStart);
            // The stop event is reset first; otherwise an earlier Stop would end the new loop at
            // its first wait. The instance is passed as the thread argument because the static
            // start routine has no this.
            _gpiThread.Start(this);
        }

        /// <summary>
        /// Stops GPI listener
        /// </summary>
        public void Stop()
        {
            // Signal update time thread to stop
            _timeUpdateThreadStopEvent.Set();

            // Wait
            if (_gpiThread != null && true != _gpiThread.Join(Helper.AbortThreadTimeout))
            {
                // Join waits up to Helper.AbortThreadTimeout (5000 ms) for the loop to see the
                // stop event, which it checks every 500 ms. The thread is aborted only after that
                // wait runs out.
                _gpiThread.Abort();
            }
            // Cleared so that a later Start can create a new thread.
            _gpiThread = null;
        }

        /// <summary>
        /// Stops GPI listener from the GPI thread
        /// </summary>
        private void InternalStop()
        {
            // Signal update time thread to stop
            _timeUpdateThreadStopEvent.Set();

            // This runs on the polling thread itself, so it must not Join; a thread joining itself
            // would never return.
            _gpiThread = null;
        }

        /// <summary>
        /// Initializes GPI
        /// </summary>
        private void InitGPI()
        {
            // Create a shortcut to GPI-manager library object
            if (_gpiMgr == null)
            {
                // Any exception leaves _gpiMgr null and _bInitialized false.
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

        /// <summary>
        /// Initializes GPI events
        /// </summary>
        private void InitGPIEvents(out CalroZo.ISLInputGPI startGPI, out CalroZo.ISLInputGPI stopGPI)
        {
            startGPI = null;
            stopGPI = null;

            if (_gpiMgr != null)
            {
                // A null or empty name means that input is not configured. Its out value stays
                // null and the loop skips it.
                if (!String.IsNullOrEmpty(_settings.StartGPIDesc.Name))
                {
                    // Create a shortcut to start GPI
                    try
                    {
                        object obj;
                        _gpiMgr.CreateGPIByName(_settings.StartGPIDesc.Name, out obj);
                        // A created object that does not implement ISLInputGPI also yields null.
                        startGPI = obj as CalroZo.ISLInputGPI;
                    }
                    catch { }
                }

                if (!String.IsNullOrEmpty(_settings.StopGPIDesc.Name))
                {
                    // Create a shortcut to stop GPI
                    try
                    {
                        object obj;
                        _gpiMgr.CreateGPIByName(_settings.StopGPIDesc.Name, out obj);
                        stopGPI = obj as CalroZo.ISLInputGPI;
                    }
                    catch { }
                }
            }
        }

        /// <summary>
        /// Thread
        /// </summary>
        private void GPIThread()
        {
            CalroZo.ISLInputGPI startGPI = null;
            CalroZo.ISLInputGPI stopGPI = null;
            int nPrevStartUpCounter = 0;    // The counter which is used to determine the GPI button press event
            bool bStartBaselineSet = false;    // Whether the start counter baseline has been read
            int nPrevStopUpCounter = 0;    // The counter which is used to determine the GPI button press event
            bool bStopBaselineSet = false;    // Whether the stop counter baseline has been read

            // Inputs are resolved once per thread start, so changed input names take effect only
            // after Stop and Start.
            InitGPIEvents(out startGPI, out stopGPI);

            // WaitOne returns true when the stop event is set, which ends the loop. Otherwise it
            // times out after 500 ms and the inputs are polled again.
            do
            {
                int dummy;  // not used

                if (startGPI != null)
                {
                    // We need to determine whether the start button was pressed
                    {
                        int nUpCounter;
                        int nDownCounter;
                        startGPI.GetStats(out nUpCounter, out nDownCounter, out dummy);

                        // The trigger mode is read on every poll and selects which library counter
                        // is watched. The same previous value tracks whichever counter is
                        // selected.
                        if (_settings.StartGPIDesc.OnUp == (int)GPIOnTrig.UpTrig)
                        {
                            // The first reading becomes the baseline, so presses counted before
                            // polling began raise no event.
                            if (!bStartBaselineSet)
                            {
                                // First execution
                                nPrevStartUpCounter = nUpCounter;
                                bStartBaselineSet = true;
                            }

                            // Any change raises one event: if the counter goes from 7 to 9 between
                            // two polls, StartClicked is raised once, not twice.
                            if (nUpCounter != nPrevStartUpCounter)
                            {
                                OnStartClicked();
                            }
                            nPrevStartUpCounter = nUpCounter;
                        }
                        else
                        {
                            if (!bStartBaselineSet)
                            {
                                // First execution
                                nPrevStartUpCounter = nDownCounter;
                                bStartBaselineSet = true;
                            }

                            if (nDownCounter != nPrevStartUpCounter)
                            {
                                OnStartClicked();
                            }
                            nPrevStartUpCounter = nDownCounter;
                        }
                    }
                }

                if (stopGPI != null)
                {
                    // We need to determine whether the stop button was pressed
                    {
                        int nUpCounter;
                        int nDownCounter;
                        stopGPI.GetStats(out nUpCounter, out nDownCounter, out dummy);

                        // Same edge detection as the start input, with its own baseline.
                        if (_settings.StopGPIDesc.OnUp == (int)GPIOnTrig.UpTrig)
                        {
                            if (!bStopBaselineSet)
                            {
                                // First execution
                                nPrevStopUpCounter = nUpCounter;
                                bStopBaselineSet = true;
                            }

                            if (nUpCounter != nPrevStopUpCounter)
                            {
                                OnStopClicked();
                            }
                            nPrevStopUpCounter = nUpCounter;
                        }
                        else
                        {
                            if (!bStopBaselineSet)
                            {
                                // First execution
                                nPrevStopUpCounter = nDownCounter;
                                bStopBaselineSet = true;
                            }

                            if (nDownCounter != nPrevStopUpCounter)
                            {
                                OnStopClicked();
                            }
                            nPrevStopUpCounter = nDownCounter;
                        }
                    }
                }

                // We check the signal every 500 millisecs
            } while (false == _timeUpdateThreadStopEvent.WaitOne(500));
        }


        /// <summary>
        /// GPI thread start routine
        /// </summary>
        private static void GPIThreadStart(Object obj)
        {
            GPIMgr gpiMgr = obj as GPIMgr;

            // Any exception other than an abort ends polling through InternalStop, which lets a
            // later Start create a new thread.
            try
            {
                if (gpiMgr != null)
                {
                    gpiMgr.GPIThread();
                }
            }
            catch (ThreadAbortException)
            {
                // proceed abort of the thread...
            }
            catch
            {
                // invoke Abort from the thread  
                gpiMgr.InternalStop();
            }
        }
    }
}
