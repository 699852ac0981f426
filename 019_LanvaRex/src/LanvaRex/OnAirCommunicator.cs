/*
 * Links the application to a remote on-air host through the SLMessageQueue2 COM library and
 * exposes the link's state as WPF dependency properties. initialize or Load opens a connection and
 * creates a local queue. run then starts two worker threads: one resends every queued request to
 * the host every half second, and the other polls the local queue every 100 ms and posts matching
 * reply bodies to OnFromOnAirCmd on the dispatcher, where onFromOnAirCmd turns mirror-listen
 * settings into IsReadOnly. Errors from either direction go through communicationErrorHandler.
 * stop ends both threads, and deinitialize releases the COM objects but does nothing while
 * running.
 */
using System;
using System.Collections.Generic;
using System.Windows.Threading;
using System.Windows;
using SLMessageQueue2Lib;
using System.Threading;
using System.Runtime.InteropServices;
using System.Xml;

namespace LanvaRex
{
    /// <summary>
    /// State is shared between the UI thread and the two workers. The request list is guarded by
    /// locking the list itself. The dependency properties are reached from workers only through the
    /// dispatcher. The last error and result codes are simply overwritten by whichever call ran
    /// last.
    /// </summary>
    public class OnAirCommunicator : DependencyObject
    {
        public delegate void FromOnAirCommandHandler(string cmd);
        public delegate void OnErrorStateStrChangedHandler();
        public delegate void OnFromOnAirErrorHandler(string error, SLMSErrorCode errorCode, int resultCode);
        public delegate void OnIsReadOnlyChangedHandler();
        /// <summary>
        /// These delegate fields are never invoked inline; each is posted with
        /// _dispatcher.BeginInvoke, so handlers run later on the dispatcher thread.
        /// </summary>
        public OnErrorStateStrChangedHandler OnErrorStateStrChanged;
        public OnErrorStateStrChangedHandler OnIsReadOnlyChanged;
        public OnFromOnAirErrorHandler OnFromOnAirError;
        public FromOnAirCommandHandler OnFromOnAirCmd;
        /// <summary>
        /// A change of IsReadOnly runs OnIsReadOnlyChangedCallback, which posts
        /// OnIsReadOnlyChanged.
        /// </summary>
        public static readonly DependencyProperty IsReadOnlyProperty = DependencyProperty.Register("IsReadOnly", typeof(bool), typeof(OnAirCommunicator), new PropertyMetadata(false, OnIsReadOnlyChangedCallback));
        
        public bool IsReadOnly
        {
            get
            {
                // From another thread the getter blocks in Dispatcher.Invoke until the UI thread
                // serves it. The setter from another thread is only queued, so a read right after
                // it may still return the old value.
                if (!this.Dispatcher.CheckAccess()) return (bool)this.Dispatcher.Invoke(DispatcherPriority.Normal,
                    new Func<bool>(() => { return (bool)GetValue(IsReadOnlyProperty); }));
                else return (bool)GetValue(IsReadOnlyProperty);
            }
            set
            {
                if (!this.Dispatcher.CheckAccess())
                    this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, 
                        new Action(() => { SetValue(IsReadOnlyProperty, value); }));
                else SetValue(IsReadOnlyProperty, value);
            }
        }
        /// <summary>
        /// Initialized and RunState have no public setter and are changed only by SetValue inside
        /// this class. Because DependencyObject.SetValue must run on the object's own thread,
        /// initialize, deinitialize, Load, run and stop must be called there.
        /// </summary>
        public static readonly DependencyProperty InitializedProperty = DependencyProperty.Register("Initialized", typeof(bool), typeof(OnAirCommunicator), new PropertyMetadata(false));
        public bool Initialized
        {
            get
            {
                if (!this.Dispatcher.CheckAccess()) return (bool)this.Dispatcher.Invoke(DispatcherPriority.Normal,
                    new Func<bool>(() => { return (bool)GetValue(InitializedProperty); }));
                else return (bool)GetValue(InitializedProperty);
            }
        }
        /// <summary>
        /// RunState is true from run until stop, and it blocks initialize, deinitialize and
        /// createNewQueue. Until run, it also makes the send methods return without sending.
        /// </summary>
        public static readonly DependencyProperty RunStateProperty = DependencyProperty.Register("RunState", typeof(bool), typeof(OnAirCommunicator), new PropertyMetadata(false));
        public bool RunState
        {
            get
            {
                if (!this.Dispatcher.CheckAccess()) return (bool)this.Dispatcher.Invoke(DispatcherPriority.Normal,
                    new Func<bool>(() => { return (bool)GetValue(RunStateProperty); }));
                else return (bool)GetValue(RunStateProperty);
            }
        }
        public static readonly DependencyProperty ErrorStateStrProperty = DependencyProperty.Register("ErrorStateStr", typeof(string), typeof(OnAirCommunicator), new PropertyMetadata(string.Empty, OnErrorStateStrChangedCallback));
        public string ErrorStateStr
        {
            get
            {
                try
                {
                    // This getter always goes through the dispatcher, even when called on the UI
                    // thread. Any exception, such as a dispatcher that has shut down, yields the
                    // default empty string.
                    return (string)this.Dispatcher.Invoke(DispatcherPriority.Normal, new DispatcherOperationCallback(delegate { return GetValue(ErrorStateStrProperty); }), ErrorStateStrProperty);
                }
                catch (Exception) { return (string)ErrorStateStrProperty.DefaultMetadata.DefaultValue; }
            }
            set
            {
                // The setter is always queued, even on the UI thread, so a read on the UI thread
                // straight after an assignment still returns the previous text.
                this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new SendOrPostCallback(delegate { SetValue(ErrorStateStrProperty, value); }), value);
            }
        }

        public static void OnErrorStateStrChangedCallback(DependencyObject d,
           DependencyPropertyChangedEventArgs e)
        {
            OnAirCommunicator communicator = d as OnAirCommunicator;
            if (communicator == null) return;
            if (communicator.OnErrorStateStrChanged != null)
                communicator._dispatcher.BeginInvoke(communicator.OnErrorStateStrChanged);
        }
        public enum enum_ConnectionStatus { Ok = 0, Pending, Error }
        /// <summary>
        /// This property reuses OnErrorStateStrChangedCallback, so every ConnectionStatus change
        /// also raises OnErrorStateStrChanged.
        /// </summary>
        public static readonly DependencyProperty ConnectionStatusProperty = DependencyProperty.Register("ConnectionStatus", typeof(enum_ConnectionStatus), typeof(OnAirCommunicator), new PropertyMetadata(enum_ConnectionStatus.Ok, OnErrorStateStrChangedCallback));
        /// <summary>
        /// This uses the same dispatcher pattern as ErrorStateStr: reads are synchronous and fall
        /// back to Ok on an exception, and writes are queued.
        /// </summary>
        public enum_ConnectionStatus ConnectionStatus
        {
            get
            {
                try
                {
                    return (enum_ConnectionStatus)this.Dispatcher.Invoke(DispatcherPriority.Normal, new DispatcherOperationCallback(delegate { return GetValue(ConnectionStatusProperty); }), ConnectionStatusProperty);
                }
                catch (Exception) { return (enum_ConnectionStatus)ConnectionStatusProperty.DefaultMetadata.DefaultValue; }
            }
            set
            {
                this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new SendOrPostCallback(delegate { SetValue(ConnectionStatusProperty, value); }), value);
            }
        }
        public static void OnIsReadOnlyChangedCallback(DependencyObject d,
           DependencyPropertyChangedEventArgs e)
        {
            OnAirCommunicator communicator = d as OnAirCommunicator;
            if (communicator == null) return;
            if (communicator.OnIsReadOnlyChanged != null)
                communicator._dispatcher.BeginInvoke(communicator.OnIsReadOnlyChanged);
        }

        public OnAirSettings OnAirSettings { get { return _onAirSettings; } }
        public SLMSErrorCode LastErrorCode { get { return _lastErrorCode; } }
        public int LastResultCode { get { return _lastResultCode; } }

        /// <summary>
        /// This buffer is refilled by every ParseCmd call and then read by onFromOnAirCmd.
        /// </summary>
        private List<string> _parsedCmdLst = new List<string>();
        /// <summary>
        /// Both stop signals are manual-reset events, so they stay set after stop until run resets
        /// them.
        /// </summary>
        private ManualResetEvent _updateThreadStopEvent = new ManualResetEvent(false);
        private ManualResetEvent _fromThreadStopEvent = new ManualResetEvent(false);
        /// <summary>
        /// Every entry is resent on each pass of the update thread. The list object itself is the
        /// lock shared with that thread.
        /// </summary>
        private List<String> _requestsLst = new List<string>();

        /// <summary>
        /// Posted callbacks go to this dispatcher. The parameterless constructor uses the object's
        /// own dispatcher.
        /// </summary>
        private Dispatcher _dispatcher = null;
        /// <summary>
        /// This settings object is kept for the communicator's lifetime. initialize and Load fill
        /// it through Copy or Load rather than replacing it.
        /// </summary>
        private OnAirSettings _onAirSettings = new OnAirSettings(-1);
        /// <summary>
        /// This is the wait between the reader thread's polls of the local queue.
        /// </summary>
        public static int _sOnAirReplyTimeout = 100; // millisec
        /// <summary>
        /// This is the wait between passes of the request-resending thread.
        /// </summary>
        public static int _sOnAirUpdateTimeout = 500; // millisec
        /// <summary>
        /// stop waits this long for each worker before aborting it.
        /// </summary>
        public static int _sThreadWaitTime = 1000; // millisec
        public static int _sPendingMaxValue = 100;
        private static uint _sRemoteOnAirSoftwareId = 12324;
        /// <summary>
        /// After any handled error other than a queue error, this text is posted to OnFromOnAirCmd.
        /// </summary>
        public static string _sStopCmd = "Stop";

        private ISLMSConnection _msConnecton = null;

        private ISLMSQueue _msQueue = null;
        private SLMSErrorCode _lastErrorCode = SLMSErrorCode.mcSuccess;
        private Thread _fromOnAirThread = null;
        private Thread _onAirUpdateThread = null;
        private int _lastResultCode = 0;
        private static String _sSeparatorStr = "\n";

        /// <summary>
        /// Only this constructor subscribes onFromOnAirCmd to reply bodies. With the other
        /// constructor, OnFromOnAirCmd starts empty.
        /// </summary>
        public OnAirCommunicator()
        {
            _dispatcher = this.Dispatcher;
            this.OnFromOnAirCmd += new FromOnAirCommandHandler(onFromOnAirCmd);
        }

        public OnAirCommunicator(Dispatcher dispatcher)
        {
            _dispatcher = dispatcher;
        }

        /// <summary>
        /// Splits on newline. Text after the last separator is kept as a final entry, so
        /// "a\nb" yields "a" and "b". Text with no separator is kept whole. cmd must not be null.
        /// </summary>
        private void ParseCmd(string cmd)
        {
            int start = 0, end = 0;
            _parsedCmdLst.Clear();
            if (cmd.Contains(_sSeparatorStr))
            {
                while ((end = cmd.IndexOf(_sSeparatorStr, start)) != -1)
                {
                    _parsedCmdLst.Add(cmd.Substring(start, end - start));
                    start = end + _sSeparatorStr.Length;
                }
                // A trailing separator adds no empty entry, so "a\n" yields only "a". A leading or
                // doubled separator does add empty entries, so "\na" yields "" and "a".
                if (start < cmd.Length)
                    _parsedCmdLst.Add(cmd.Substring(start));
            }
            else
                _parsedCmdLst.Add(cmd);
        }

        /// <summary>
        /// Example: the body "Setting.MirrorListen 1\nSetting.MirrorListenDisable 1" makes the
        /// first loop set IsReadOnly false and isMirrorListing true, and the second loop then sets
        /// IsReadOnly true. With "Setting.MirrorListen 0", IsReadOnly becomes true and any Disable
        /// line is ignored. The posted "Stop" text matches neither setting, so it changes nothing.
        /// </summary>
        public void onFromOnAirCmd(string cmd)
        {
            ParseCmd(cmd);
            bool hasMirrorListing = false;
            bool hasMirrorListingDisable = false;
            bool isMirrorListing = false;
            foreach (string currCmd in _parsedCmdLst)
            {
                // The text "Setting.MirrorListenDisable" also contains "Setting.MirrorListen", so
                // Disable lines are excluded from the MirrorListen entry.
                if (!hasMirrorListing && currCmd.Contains("Setting.MirrorListen") && !currCmd.Contains("Setting.MirrorListenDisable"))
                {
                    string[] subs = currCmd.Split(' ');
                    // Only a line that splits on single spaces into exactly two parts is applied.
                    // "Setting.MirrorListen  1", with a doubled space, gives three parts and is
                    // skipped.
                    if (subs.Length == 2)
                    {
                        // Any value other than "0" or "1" leaves IsReadOnly false and mirror
                        // listening off.
                        this.IsReadOnly =  subs[1] == "0";
                        isMirrorListing = subs[1] == "1";
                    }
                    // The first MirrorListen line is marked handled even when malformed, so later
                    // MirrorListen lines are never read.
                    hasMirrorListing = true;
                }
            }
            foreach (string currCmd in _parsedCmdLst)
            {
                // MirrorListenDisable is used only when mirror-listen is on, wherever its line
                // stands. There, "1" makes the client read-only.
                if (isMirrorListing && !hasMirrorListingDisable && currCmd.Contains("Setting.MirrorListenDisable"))
                {
                    string[] subs = currCmd.Split(' ');
                    if (subs.Length == 2)
                    {
                        this.IsReadOnly =  subs[1] == "1";
                    }
                    hasMirrorListingDisable = true;
                }
            }
        }

        /// <summary>
        /// This returns false for an exact duplicate, so each request text is held at most once.
        /// </summary>
        public bool addRequest(string request)
        {
            if (_requestsLst == null || _requestsLst.Contains(request))
                return false;
            lock (_requestsLst)
            {
                _requestsLst.Add(request);
            }
            return true;
        }

        /// <summary>
        /// This matches by substring, not equality: containCmd("Foo") is true when "Foo.Bar 1" is
        /// queued.
        /// </summary>
        public bool containCmd(string cmd)
        {
            lock (_requestsLst)
            {
                foreach (string str in _requestsLst)
                {
                    if (str.Contains(cmd))
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// This removes only an exact match and returns whether one was found.
        /// </summary>
        public bool removeRequest(string request)
        {
            if (_requestsLst == null)
                return false;
            lock (_requestsLst)
            {
                return _requestsLst.Remove(request);
            }
        }

        /// <summary>
        /// Clears under the same lock as the update thread's loop over the list.
        /// </summary>
        public void clearRequestedStates()
        {
            if (_requestsLst != null)
                lock (_requestsLst)
                {
                    _requestsLst.Clear();
                }
        }

        public bool initialize(OnAirSettings onAirSettings)
        {
            if (onAirSettings == null)
                return false;
            // The error text is cleared before any early return, so even a refused call resets it.
            ErrorStateStr = string.Empty;
            // A running communicator is never reconfigured. Only the last codes are reset, and the
            // call reports false.
            if (RunState)
            {
                _lastErrorCode = SLMSErrorCode.mcSuccess;
                _lastResultCode = 0;
                return false;
            }
            // Compares against the new QueueName, the name the local queue is created with here
            // and in Load.
            if (string.Compare(_onAirSettings.QueueName, onAirSettings.QueueName, true) == 0 && Initialized)
            {
                // When the queue name matches, ignoring case, the open connection and queue are
                // kept and only the other settings are taken over.
                _onAirSettings.Copy(onAirSettings);
                return true;
            }

            // deinitialize releases any earlier connection and queue before new ones are created.
            this.deinitialize();

            try
            {
                _msConnecton = new SLMSConnection();
            }
            catch (COMException e)
            {
                _msConnecton = null;
                // A failure to create the COM connection reaches the caller as OnAirException, not
                // as a false return.
                throw new OnAirException(e.Message);
            }

            // On queue failure the error text is also set, so bound UI shows it as well as the
            // thrown exception.
            if (!createNewQueue(onAirSettings.QueueName))
            {
                _msConnecton = null;
                string err = string.Format(Helper.ResolveString("CallaTo:Strings:Err_Queue_CreationFail"), onAirSettings.QueueName);
                ErrorStateStr = err;
                throw new OnAirException(err);
            }
            // The settings are copied only after both COM objects exist, so a failed call leaves
            // them at the defaults set by deinitialize.
            _onAirSettings.Copy(onAirSettings);
            SetValue(InitializedProperty, true);
            return true;
        }

        public void deinitialize()
        {
            // While running, the threads still use the connection and queue, so nothing is
            // released.
            if (RunState)
                return;
            if (_msConnecton != null)
            {
                if (Marshal.IsComObject(_msConnecton))
                    Marshal.ReleaseComObject(_msConnecton);
                _msConnecton = null;
            }
            if (_msQueue != null)
            {
                if (Marshal.IsComObject(_msQueue))
                    Marshal.ReleaseComObject(_msQueue);
                _msQueue = null;
            }
            // Resetting the settings here makes a later initialize with the same queue name
            // rebuild everything, because Initialized is now false.
            _onAirSettings.SetDefault();
            SetValue(InitializedProperty, false);
        }

        /// <summary>
        /// This returns true only when the connection also implements ISLRemoteSecurity and
        /// CheckSoftwareId reports a non-zero state. A null connection, a missing interface or any
        /// exception gives false.
        /// </summary>
        private bool checkSoftwareID()
        {
            try
            {
                if (_msConnecton == null)
                    return false;
                ISLRemoteSecurity lpSecurity = _msConnecton as ISLRemoteSecurity;
                if (lpSecurity == null)
                    return false;
                int lpState = 0;
                lpSecurity.CheckSoftwareId(this.OnAirSettings.HostName, _sRemoteOnAirSoftwareId, out lpState);
                if (lpState == 0)
                    return false;
                return true;
            }
            catch
            { 
            }//Fail to invoke CheckSoftwareId
            return false;

        }

        public bool run()
        {
            // A communicator must be initialized and stopped before it can run.
            if (!Initialized || RunState)
                return false;
            // Both stop events are still set from the previous stop, so without these resets each
            // thread's WaitOne would return at once and the loops would end after one pass.
            _updateThreadStopEvent.Reset();
            _fromThreadStopEvent.Reset();
            ErrorStateStr = string.Empty;
            // Messages already in the local queue are read and dropped, up to the peek count
            // reported at this moment, so the reader thread does not treat them as fresh replies.
            getAllMessages();
            // The status stays Pending until the reader accepts its first reply and sets it to Ok.
            ConnectionStatus = enum_ConnectionStatus.Pending;
            _fromOnAirThread = new Thread(new ParameterizedThreadStart(fromOnAirThreadStart));
            _fromOnAirThread.Start(this);

            _onAirUpdateThread = new Thread(new ParameterizedThreadStart(onAirUpdateThreadStart));
            _onAirUpdateThread.Start(this);
            SetValue(RunStateProperty, true);
            return true;
        }

        private void stopFromOnAirThread()
        {
            _fromThreadStopEvent.Set();
            // Join waits up to _sThreadWaitTime, then the worker is aborted, so a worker blocked
            // on the UI thread cannot hang a caller on that thread.
            if (_fromOnAirThread != null && !_fromOnAirThread.Join(_sThreadWaitTime))
            {
                // The worker is aborted after the wait, so a worker blocked in Dispatcher.Invoke
                // cannot deadlock a stop called on the UI thread.
                _fromOnAirThread.Abort();
            }
            this._fromOnAirThread = null;
            // The status is set to Ok after stopping, so a stopped communicator shows Ok rather
            // than Pending.
            ConnectionStatus = enum_ConnectionStatus.Ok;
        }

        private void stopUpdateOnAirThread()
        {
            _updateThreadStopEvent.Set();
            if (_onAirUpdateThread != null && !_onAirUpdateThread.Join(_sThreadWaitTime))
            {
                _onAirUpdateThread.Abort();
            }
            this._onAirUpdateThread = null;
        }

        public bool stop()
        {
            if (!RunState)
                return false;
            // The request sender is stopped before the reader.
            stopUpdateOnAirThread();
            stopFromOnAirThread();
            SetValue(RunStateProperty, false);
            return true;
        }

        /// <summary>
        /// This sends through the connection with Subject, unlike sendRequestMsg, which goes
        /// through the local queue with SubjectQuery. Any error or non-zero result code is stored
        /// and passed to communicationErrorHandler.
        /// </summary>
        public void sendMessage(string body)
        {
            if (!RunState)
                return;
            if (_msConnecton != null)
            {
                string name = _onAirSettings.HostName;
                SLMSErrorCode errorCode;
                int resultCode;
                _msConnecton.SendMessage(out errorCode, out resultCode, 1, 0, _onAirSettings.HostName,
                    _onAirSettings.OnAirQueueName, _onAirSettings.Subject, body);
                _lastErrorCode = errorCode;
                _lastResultCode = resultCode;
                if (errorCode != SLMSErrorCode.mcSuccess || resultCode != 0)
                    communicationErrorHandler(errorCode, resultCode);
            }
        }

        public void sendRequestMsg(string request)
        {
            if (!RunState)
                return;
            if (_msQueue != null)
            {
                string name = _onAirSettings.HostName;
                SLMSErrorCode errorCode;
                int resultCode;
                
                _msQueue.SendMessage(out errorCode, out resultCode, 0, 0, 0, name,
                    _onAirSettings.OnAirQueueName, _onAirSettings.SubjectQuery, request);

                _lastErrorCode = errorCode;
                _lastResultCode = resultCode;
                if (errorCode != SLMSErrorCode.mcSuccess || resultCode != 0)
                    communicationErrorHandler(errorCode, resultCode);
            }
        }

        private bool createNewQueue(string name)
        {
            // This refuses when there is no connection, while running, or when the name is null or
            // empty.
            if (_msConnecton == null || RunState || string.IsNullOrEmpty(name))
                return false;
            if (_msQueue != null)
            {
                if (Marshal.IsComObject(_msQueue))
                    Marshal.ReleaseComObject(_msQueue);
                _msQueue = null;
            }
            object lpQueue = null;
            // CreateQueue writes straight into the last error and result codes. Success is judged
            // only by whether the returned object is an SLMSQueue.
            _msConnecton.CreateQueue(out _lastErrorCode, out _lastResultCode, name, 0, 0, 0, 0, out lpQueue);

            _msQueue = lpQueue as SLMSQueue;
            if (_msQueue == null)
                return false;
            return true;
        }

        private void getAllMessages()
        {
            if (_msQueue != null)
            {
                int peek_count = 0;
                int read_count = 0;
                _msQueue.GetCounts(out peek_count, out read_count);
                for (int i = 0; i < peek_count; i++)
                {
                    SLMSMessageType type;
                    int param1 =0, param2 = 0, param3 = 0, param4 = 0;
                    string lpName, lpLabel, lpBody, lpCreationTime;
                    _msQueue.GetMessage(out _lastErrorCode, out _lastResultCode,out type, out param1, out param2, out param3, out param4,
                        out lpName, out lpLabel, out lpCreationTime, out lpBody);
                }
            }  
        }

        private void communicationErrorHandler(SLMSErrorCode errorCode, int resultCode)
        {
            // Machine and no-queue errors name the host or the remote queue in the message text.
            if (errorCode == SLMSErrorCode.mcMachineError)
                ErrorStateStr = string.Format(Helper.ResolveString("CallaTo:Strings:Err_OnAir_MachineError"), this.OnAirSettings.HostName);
            else if (errorCode == SLMSErrorCode.mcQueueError)
            {
                // A queue error only moves the status to Pending. It sets no text, leaves
                // IsReadOnly alone and posts no events, and the loops keep retrying.
                if (ConnectionStatus != enum_ConnectionStatus.Pending)
                {
                    ConnectionStatus = enum_ConnectionStatus.Pending;
                }
                return;
            }
            else if (errorCode == SLMSErrorCode.mcNoQueue)
                ErrorStateStr = string.Format(Helper.ResolveString("CallaTo:Strings:Err_OnAir_NoQueue"), this.OnAirSettings.OnAirQueueName);
            else
            {
                // Among the remaining codes, one whose numeric value is zero gets the COM-error
                // text; any other gets the generic text.
                if ((int)errorCode == 0)
                    ErrorStateStr = Helper.ResolveString("CallaTo:Strings:Err_OnAir_UnknownCOMError");
                else
                    ErrorStateStr = Helper.ResolveString("CallaTo:Strings:Err_OnAir_UnknownError");
            }
            // Every error except a queue error also drops read-only mode.
            ConnectionStatus = enum_ConnectionStatus.Pending;
            IsReadOnly = false;

            // OnFromOnAirError and the "Stop" command are posted to the dispatcher rather than
            // called inline, because this handler also runs on worker threads.
            if (OnFromOnAirError != null)
                _dispatcher.BeginInvoke(OnFromOnAirError, ErrorStateStr, errorCode, resultCode);
            if (OnFromOnAirCmd != null)
                _dispatcher.BeginInvoke(OnFromOnAirCmd, _sStopCmd);
        }

        /// <summary>
        /// The thread entry swallows every exception, including the abort from stop, so a failing
        /// COM call ends the worker quietly.
        /// </summary>
        private static void onAirUpdateThreadStart(Object obj)
        {
            OnAirCommunicator onAirCommunicator = (obj as OnAirCommunicator);
            try
            {
                if (onAirCommunicator != null)
                    onAirCommunicator.onAirUpdateThread();
            }
            catch (ThreadAbortException) { }
            catch { }
        }

        private void onAirUpdateThread()
        {
            // The host name is read once, so a settings change while running is not seen until the
            // next run.
            string hostname = _onAirSettings.HostName;
            int msgCount;
            SLMSErrorCode errorCode = SLMSErrorCode.mcSuccess;
            int resultCode = 0;
            do
            {
                msgCount = 0;
                bool failed = false;
                if (_msQueue != null && _requestsLst != null)
                {
                    lock (_requestsLst)
                    {
                        foreach (string req in _requestsLst)
                        {
                            // msgCount numbers the requests 0, 1, 2 and so on within each pass and
                            // restarts at zero on the next pass.
                            _msQueue.SendMessage(out errorCode, out resultCode, msgCount++, 0, 0, hostname,
                                _onAirSettings.OnAirQueueName, _onAirSettings.SubjectQuery, req);

                            _lastErrorCode = errorCode;
                            _lastResultCode = resultCode;
                            if (errorCode != SLMSErrorCode.mcSuccess || resultCode != 0)
                            {
                                failed = true;
                                break;
                            }
                        }
                    }
                    // The handler runs after the lock is released. It can wait on the UI thread
                    // through the ConnectionStatus getter, and the UI thread may itself be waiting
                    // for this lock in clearRequestedStates or removeRequest.
                    if (failed)
                        communicationErrorHandler(errorCode, resultCode);
                }
            } while (!_updateThreadStopEvent.WaitOne(_sOnAirUpdateTimeout, false));
        }

        private static void fromOnAirThreadStart(Object obj)
        {
            OnAirCommunicator onAirCommunicator = (obj as OnAirCommunicator);
            try
            {
                if (onAirCommunicator != null)
                    onAirCommunicator.fromOnAirThread();
            }
            catch (ThreadAbortException) { }
            catch { }
        }

        private void fromOnAirThread()
        {
            string lpHostName = _onAirSettings.HostName;
            do
            {
                if (_msQueue != null)
                {
                    int peek_count = 0;
                    int read_count = 0;
                    // Each pass reads at most the peek count reported at its start.
                    _msQueue.GetCounts(out peek_count, out read_count);
                    for (int i = 0; i < peek_count; i++)
                    {
                        SLMSMessageType type;
                        int param1 = 0, param2 = 0, param3 = 0, param4 = 0;

                        SLMSErrorCode errorCode;
                        int resultCode;
                        string lpName, lpLabel, lpBody, lpCreationTime;
                        _msQueue.GetMessage(out errorCode, out resultCode,out type, out param1, out param2, out param3, out param4, 
                            out lpCreationTime, out lpLabel, out lpName, out lpBody);
                        _lastErrorCode = errorCode;
                        _lastResultCode = resultCode;

                        if (resultCode == 0 && errorCode == SLMSErrorCode.mcSuccess)
                        {
                            // A reply is accepted only when it is a plain message whose label
                            // equals OnAirQueueName, matching case, and whose name equals
                            // SubjectAnswer, ignoring case. Other successful reads are consumed
                            // and dropped.
                            if (type == SLMSMessageType.mtMessage &&
                                string.Compare(lpLabel, _onAirSettings.OnAirQueueName) == 0 &&
                                string.Compare(lpName, _onAirSettings.SubjectAnswer, true) == 0)
                            {
                                ErrorStateStr = string.Empty;
                                ConnectionStatus = enum_ConnectionStatus.Ok;

                                if (OnFromOnAirCmd != null)
                                    _dispatcher.BeginInvoke(OnFromOnAirCmd, lpBody);
                            }
                        }
                        else
                        {
                            communicationErrorHandler(errorCode, resultCode);
                            // After an error the rest of this pass is skipped, and reading resumes
                            // on the next poll.
                            break;
                        }
                    }
                }
            } while (!_fromThreadStopEvent.WaitOne(_sOnAirReplyTimeout, false));
        }

        /// <summary>
        /// Unlike initialize, this reports every failure by returning false instead of throwing.
        /// The settings are loaded before the connection is made, so after a failure they stay
        /// loaded while Initialized is false.
        /// </summary>
        public bool Load(XmlElement currElement)
        {
            if (currElement == null)
                return false;
            // This reads the "OnAirInfo" child written by Save.
            XmlElement tempElement = currElement.SelectSingleNode("OnAirInfo") as XmlElement;
            if (tempElement == null)
                return false;
            this.deinitialize();
            _onAirSettings.Load(tempElement);
            try
            {
                _msConnecton = new SLMSConnection();
            }
            catch (COMException)
            {
                _msConnecton = null;
                return false;
            }    
            if (!createNewQueue(this._onAirSettings.QueueName))
            {
                if (Marshal.IsComObject(_msConnecton))
                    Marshal.ReleaseComObject(_msConnecton);
                _msConnecton = null;
                string err = string.Format(Helper.ResolveString("CallaTo:Strings:Err_Queue_CreationFail"), _onAirSettings.QueueName);
                this.ErrorStateStr = err;
                return false;
            }
            this._onAirSettings.Copy(this._onAirSettings);
            SetValue(InitializedProperty, true);
            return true;
        }

        /// <summary>
        /// Null arguments throw here. Otherwise one "OnAirInfo" element holding the settings is
        /// appended for Load to find.
        /// </summary>
        public void Save(XmlElement currElement, XmlDocument doc)
        {
            if (currElement == null || doc == null)
                throw (new ArgumentNullException());
            XmlElement saveElement = doc.CreateElement("OnAirInfo");
            _onAirSettings.Save(saveElement, doc);
            currElement.AppendChild(saveElement);
        }
    }

    /// <summary>
    /// This exception carries only a message. initialize throws it for connection and
    /// queue-creation failures.
    /// </summary>
    class OnAirException : Exception
    {
        public OnAirException(string message)
            : base(message)
        { }
    }
}
