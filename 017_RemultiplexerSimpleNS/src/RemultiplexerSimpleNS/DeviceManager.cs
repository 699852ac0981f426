/*
 * Runs one remultiplexer instance, chosen by App.s_remuxerInd, against a graph scheduler. A base
 * graph holds a demultiplexer input device and a multiplexer output device. Each demultiplexed
 * program reaches the multiplexer either directly or through a per-program send device and receive
 * device. Programs on the indirect path get side graphs, either an NR graph plus a VP graph or one
 * splicer graph, and parameters are copied between those graphs and the per-program devices.
 * LoadGraph sets up or adopts the base graph, base-graph edits sit between BeginConfigure and
 * EndConfigure, and a background thread polls the base task into IsRun and StateString.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using Microsoft.Win32;
using SLGraphClient;
using System.Reflection;
using System.Xml;
using RemultiplexerSimple;
using PropertiesWindow = DradaTia.PropertiesWindow;

namespace RemultiplexerSimpleNS
{
    /// <summary>
    /// Derives from DependencyObject so that IsEditMode, IsConnect, IsRun, WorkingServerName and
    /// StateString can be WPF dependency properties the UI binds to. Such values belong to the
    /// thread that created the object. That is why the three the state thread touches marshal
    /// through Dispatcher.
    /// </summary>
    public class DeviceManager
        : DependencyObject
    {
        #region constants

        /// <summary>
        /// Transport kind of the demultiplexer and the multiplexer. Save writes it to the registry
        /// and Load turns the stored text back into a value: "ASI" gives ASI, and any other text
        /// gives NET.
        /// </summary>
        public enum eMuxDemuxType
        {
            ASI = 0,
            NET = 1
        }

        /// <summary>
        /// First PID for the subtitle streams CreateVPGraphInternal appends to the VP graph
        /// template, one per subtitle substream. With two subtitle substreams, they get 900 and
        /// 901.
        /// </summary>
        public const int c_SubtitlePIDBase = 900;
        /// <summary>
        /// First PID for the extra audio streams CreateVPGraphInternal appends. It adds
        /// audioStreamsCount − 1 of them, so three audio substreams give PIDs 701 and 702.
        /// </summary>
        public const int c_AudioPIDBase = 701;
        /// <summary>
        /// Graph template files, loaded from the folder of the executing assembly. When one fails
        /// to load, the matching Create*Internal method shows a message box and creates no graph.
        /// </summary>
        private static string c_NRGraphTemplateFileName = "NRGraphTemplate.xml";
        private static string c_VPGraphTemplateFileName = "VPGraphTemplate.xml";
        private static string c_SplicerGraphTemplateFileName = "SplicerGraphTemplate.xml";


        /// <summary>
        /// Registry value names under which Save and Load keep the display names of the multiplexer
        /// and demultiplexer device types.
        /// </summary>
        private static string c_muxNameReg = "MuxName";
        private static string c_demuxNameReg = "DemuxName";

        // Mux/Demux Type
        #region

        private eMuxDemuxType _muxType = eMuxDemuxType.ASI;
        private eMuxDemuxType _demuxType = eMuxDemuxType.ASI;

        /// <summary>
        /// Read-only from outside; within this class only Load and SelectMuxType change the stored
        /// types.
        /// </summary>
        public eMuxDemuxType MuxType { get { return _muxType; } }
        public eMuxDemuxType DemuxType { get { return _demuxType; } }


        /// <summary>
        /// Display name of the multiplexer device type. GetMuxerDeviceType picks the server type
        /// with this name, and GetMuxDevice finds the device in a graph by it, both
        /// case-sensitively. A graph whose multiplexer was made under another name therefore fails
        /// CheckWorkingGraph and gets rebuilt by LoadGraph.
        /// </summary>
        private string _muxName = string.Empty;
        public string MuxName { get { return _muxName; } set { _muxName = value; } }

        private string[] _intputASIDemuxDevicesNames = new string[] {"FD422 Ch1 Board 1: ASI (MPTS to SPTS)","FD422 Ch2 Board 1: ASI (MPTS to SPTS)",
                                                                    "FD422 Ch1 Board 2: ASI (MPTS to SPTS)","FD422 Ch2 Board 2: ASI (MPTS to SPTS)"};

        /// <summary>
        /// Type and subtype codes are compared as text against SLGDeviceType.DeviceType and
        /// DeviceSubtype. The name constants are matched against DisplayName or used as device
        /// names inside processing graphs.
        /// </summary>
        public const string _cInputUDPDeviceType = "2";
        public const string _cOutputUDPDeviceType = "5";
        public const string _cInputVideoprocessorType = "0";
        public const string _cOutputNamedRegionType = "3";

        public const string _cInputUDPDeviceName = "SL UDP/RTP";
        public const string _cOutputUDPDeviceName = "SL RTP/UDP";
        /// <summary>
        /// Name of the input device inside the VP graph; SetVPGraphDefaultConfiguration and
        /// ConfigureProcessingVPGraph look it up by this exact name.
        /// </summary>
        public const string _cInputVideoprocessorName = "Videoprocessor";
        public const string _cOutputNamedRegionName = "SL FDExt Region";

        /// <summary>
        /// Raw TS input device type: IsInputRawTsDeviceType requires type, subtype and display name
        /// to all match, ignoring case. The per-program receive device is created from this type.
        /// </summary>
        public const string _cInputRawTsDeviceType = "7";
        public const string _cInputRawTsDeviceSubtype = "7";
        public const string _cInputRawTsDeviceName = "SL UDP/RTP (Raw TS)";

        public const string _cOutputRawTsDeviceType = "8";
        public const string _cOutputRawTsDeviceSubtype = "8";
        public const string _cOutputRawTsDeviceName = "SL RTP/UDP (Raw TS)";

        /// <summary>
        /// The demultiplexer type shares type code "7" with the raw TS input and is told apart by
        /// subtype. IsInputASINETDemuxDeviceType checks only type and subtype, so every
        /// demultiplexer variant is listed. The display name in use comes from _demuxName at run
        /// time.
        /// </summary>
        public const string _cInputDemuxDeviceType = "7";
        public const string _cInputDemuxDeviceSubtype = "11";
        public const string _cInputASIDemuxDeviceName = "FD422 Ch1 Board 1: ASI (MPTS to SPTS)";
        public const string _cInputNETDemuxDeviceName = "SL UDP/RTP (MPTS to SPTS)";

        /// <summary>
        /// The multiplexer type shares type code "8" with the raw TS output and is told apart by
        /// subtype. IsOutputASINETMuxDeviceType matches it on type and subtype alone.
        /// </summary>
        public const string _cOutputMuxDeviceType = "8";
        public const string _cOutputMuxDeviceSubtype = "13";
        public const string _cOutputASIMuxDeviceName = "FD422 Ch1 Board 1: ASI (SPTS to MPTS)";
        public const string _cOutputNETMuxDeviceName = "SL RTP/UDP (SPTS to MPTS)";

        #endregion

        /// <summary>
        /// Display name of the demultiplexer device type. GetDemuxerDeviceType matches it ignoring
        /// case, but GetDemuxDevice matches the device in a graph case-sensitively. The saved text
        /// must keep the server's exact casing for an existing demultiplexer to be found again.
        /// </summary>
        private string _demuxName = string.Empty;
        public string DemuxName { get { return _demuxName; } set { _demuxName = value; } }

        private string[] _outputASIMuxDevicesNames = new string[] {"FD422 Ch1 Board 1: ASI (SPTS to MPTS)","FD422 Ch2 Board 1: ASI (SPTS to MPTS)",
                                                                    "FD422 Ch1 Board 2: ASI (SPTS to MPTS)","FD422 Ch2 Board 2: ASI (SPTS to MPTS)"};

        // Graph prefix for graph name. Pid will be add after this prefix in graph name.
        private const string _cGraphPrefix = "SLMultiplexer";
        /// <summary>
        /// Per-program devices of the base graph are named prefix + "_" + program index, for
        /// example "RemultInDev_5" and "RemultOutDev_5" for program 5. Every later lookup, removal
        /// and parameter copy finds them by these names.
        /// </summary>
        private const string _cInputDevicePrefix = "RemultInDev";
        private const string _cOutputDevicePrefix = "RemultOutDev";

        /// <summary>
        /// Processing graph and task names are _cGraphPrefix + App.s_remuxerInd + this infix +
        /// program index, e.g. "SLMultiplexer0_NR_3". The "delete all", "start all" and "stop all"
        /// methods find them by prefix, index and infix.
        /// </summary>
        private const string _cNRPrefix = "_NR_";
        private const string _cVPPrefix = "_VP_";
        private const string _cSplicerPrefix = "_SPL_";
        /// <summary>
        /// Milliseconds used twice: as the state thread's poll interval and as how long
        /// StopStateUpdate waits for that thread before aborting it. It is static, so a change
        /// applies to every instance.
        /// </summary>
        public static int s_stateThreadTimeout = 1000;

        #endregion

        #region fields

        /// <summary>
        /// Thread running StateThread. It is null before StartStateUpdate and after
        /// StopStateUpdate.
        /// </summary>
        private Thread _stateThread = null;
        /// <summary>
        /// Tells the state thread to leave its loop. As a manual-reset event it stays set after
        /// StopStateUpdate until StartStateUpdate resets it.
        /// </summary>
        private ManualResetEvent _stopStateThreadEvent = new ManualResetEvent(false);

        /// <summary>
        /// True from a BeginConfigure that opened _workingGraph until the matching EndConfigure.
        /// AddDemuxer, AddMuxer, the per-program device methods and the program rebuilds require it
        /// through CheckConfigurationOperationValidity.
        /// </summary>
        public readonly DependencyProperty IsEditModeProperty =
            DependencyProperty.Register("IsEditMode", typeof(bool), typeof(DeviceManager),
                                         new PropertyMetadata(false));

        public readonly DependencyProperty IsConnectProperty =
            DependencyProperty.Register("IsConnect", typeof(bool), typeof(DeviceManager),
                                         new PropertyMetadata(false));

        /// <summary>
        /// StateThread writes this from its own thread through the marshalling setter of IsRun.
        /// </summary>
        public readonly DependencyProperty IsRunProperty =
            DependencyProperty.Register("IsRun", typeof(bool), typeof(DeviceManager),
                                         new PropertyMetadata(false));

        /// <summary>
        /// Device types of the working server that this class can use. UpdateInputDeviceTypes and
        /// UpdateOutputDeviceTypes refill them and Disconnect empties them. The demultiplexer,
        /// multiplexer and per-program device lookups search only these lists, so they must be
        /// filled first.
        /// </summary>
        private ObservableCollection<SLGDeviceType> _outputDeviceTypes = new ObservableCollection<SLGDeviceType>();
        private ObservableCollection<SLGDeviceType> _inputDeviceTypes = new ObservableCollection<SLGDeviceType>();

        /// <summary>
        /// One InputProgram per demultiplexer program, rebuilt from scratch by UpdatePrograms,
        /// UpdateProgramsOnWorkingGraph and LoadCurrentConfiguration. AddInputProgramDevices finds
        /// entries here by Pid to seed and store device configurations.
        /// </summary>
        private ObservableCollection<InputProgram> _programs = new ObservableCollection<InputProgram>();
        /// <summary>
        /// Server names filled by FillServersList; LoadGraph takes the first one when no working
        /// server is set.
        /// </summary>
        private ObservableCollection<string> _serverNames = new ObservableCollection<string>();

        /// <summary>
        /// Server that every scheduler lookup in this class targets. An empty value makes
        /// CheckOperationValidity throw and makes StateThread skip its passes.
        /// </summary>
        public readonly DependencyProperty WorkingServerNameProperty =
            DependencyProperty.Register("WorkingServerName", typeof(string), typeof(DeviceManager),
                                         new PropertyMetadata(string.Empty));

        /// <summary>
        /// Text of the base task's state as StateThread last reported it, such as the Stopped state
        /// name when the task isn't scheduled.
        /// </summary>
        public readonly DependencyProperty StateStringProperty =
            DependencyProperty.Register("StateString", typeof(string), typeof(DeviceManager),
                                         new PropertyMetadata(string.Empty));

        /// <summary>
        /// Set to "SLMultiplexer{index}_Graph" by CreateWorkingGraph or GetWorkingGraph, and reset
        /// to null when GetWorkingGraph finds no such graph. The base task uses the same name.
        /// </summary>
        private string _workingGraphName = null; // name of graph to work with.
        /// <summary>
        /// Scheduler connection; every server and task lookup in this class goes through its
        /// Scheduler.
        /// </summary>
        private SchedulerDesc _schedulerDesc = new SchedulerDesc(true);
        /// <summary>
        /// Base graph object used by the configuration methods. GetWorkingGraph and BeginConfigure
        /// fill it, CreateWorkingGraph does not, so after a graph is created BeginConfigure must
        /// run before any method that edits it.
        /// </summary>
        private SLGGraph _workingGraph = null; // graph to work with.

        #endregion

        #region properties

        public bool IsEditMode
        {
            get { return (bool)GetValue(IsEditModeProperty); }
            set { SetValue(IsEditModeProperty, value); }
        }

        public bool IsConnect
        {
            get { return (bool)GetValue(IsConnectProperty); }
            set { SetValue(IsConnectProperty, value); }
        }

        public bool IsRun
        {
            get {
                // A read from another thread, such as the state thread, runs GetValue on the
                // dispatcher at Background priority and blocks until that finishes.
                if(!Dispatcher.CheckAccess())
                {
                    return (bool)(Dispatcher.Invoke(DispatcherPriority.Background,
                                                          new DispatcherOperationCallback(delegate
                                                          {
                                                              return (bool)GetValue(IsRunProperty);
                                                          }), WorkingServerNameProperty));
                }

                return (bool)GetValue(IsRunProperty);
            }
            set
            {
                if (!Dispatcher.CheckAccess())
                {
                    // A write from another thread is queued with BeginInvoke and the setter
                    // returns at once. The value is captured in the delegate, so the property
                    // changes later on the dispatcher thread.
                    Dispatcher.BeginInvoke(DispatcherPriority.Background,
                                                           new SendOrPostCallback(delegate(object e)
                                                                           {
                                                                               SetValue(IsRunProperty, value);
                                                                           }), value);
                    return;
                }

                SetValue(IsRunProperty, value);
            }
        }

        public ObservableCollection<SLGDeviceType> OutputDeviceTypes { get { return _outputDeviceTypes; } }

        public ObservableCollection<SLGDeviceType> InputDeviceTypes { get { return _inputDeviceTypes; } }

        public ObservableCollection<InputProgram> Programs { get { return _programs; } set { _programs = value; } }

        public ObservableCollection<string> ServerNames { get { return _serverNames; } }

        public string WorkingServerName
        {
            get {
                if (!Dispatcher.CheckAccess())
                {
                    return (string)(Dispatcher.Invoke(DispatcherPriority.Background,
                                                          new DispatcherOperationCallback(delegate
                                                          {
                                                              return (string)GetValue(WorkingServerNameProperty);
                                                          }), WorkingServerNameProperty));
                }

                return (string)GetValue(WorkingServerNameProperty);
            }
            set
            {
                if (!Dispatcher.CheckAccess())
                {
                    Dispatcher.BeginInvoke(DispatcherPriority.Background,
                                                           new SendOrPostCallback(delegate(object e)
                                                                           {
                                                                               SetValue(WorkingServerNameProperty, value);
                                                                           }), value);
                    return;
                }

                SetValue(WorkingServerNameProperty, value);
            }
        }

        public string StateString
        {
            get {
                // Same dispatcher handling as IsRun and WorkingServerName, since StateThread sets
                // this value from its own thread.
                if (!Dispatcher.CheckAccess())
                {
                    return (string)(Dispatcher.Invoke(DispatcherPriority.Background,
                                                          new DispatcherOperationCallback(delegate
                                                          {
                                                              return (string)GetValue(StateStringProperty);
                                                          }), StateStringProperty));
                }

                return (string)GetValue(StateStringProperty);
            }
            set
            {
                if (!Dispatcher.CheckAccess())
                {
                    Dispatcher.BeginInvoke(DispatcherPriority.Background,
                                                           new SendOrPostCallback(delegate(object e)
                                                           {
                                                               SetValue(StateStringProperty, value);
                                                           }), value);
                    return;
                }

                SetValue(StateStringProperty, value);
            }
        }

        /// <summary>
        /// Reads the plain field without the dispatcher, so StateThread and the lookup helpers can
        /// use it from any thread.
        /// </summary>
        public string WorkingGraphName { get { return _workingGraphName; } }

        /// <summary>
        /// Replacing the descriptor moves every later scheduler call to the new one; StateThread
        /// reads this field again on each pass.
        /// </summary>
        public SchedulerDesc SchedulerDesc { get { return _schedulerDesc; } set { _schedulerDesc = value; } }
        #endregion

        #region constructors

        public DeviceManager()
        {
        }

        #endregion

        #region methods

        /// <summary>
        /// Writes the four settings under a per-instance key "DeviceManager{App.s_remuxerInd}" in
        /// HKCU, so several remultiplexer instances keep separate choices. Any registry error is
        /// swallowed.
        /// </summary>
        public void Save()
        {
            try
            {
                using (RegistryKey key = Registry.CurrentUser.
                    CreateSubKey(string.Format("Software\\BelnoTia\\RemultiplexerSimple\\DeviceManager{0}", App.s_remuxerInd)))
                {
                    // The enum values are boxed objects that aren't Int32, so RegistryKey.SetValue
                    // stores them as their names, "ASI" or "NET". Load compares against that text.
                    key.SetValue("MuxType", _muxType);
                    key.SetValue("DemuxType", _demuxType);

                    key.SetValue(c_muxNameReg, _muxName);
                    key.SetValue(c_demuxNameReg, _demuxName);
                }
            }
            catch
            { }
        }

        public void Load()
        {
            try
            {
                // OpenSubKey returns null when nothing was saved yet. Using that null throws
                // inside the try, the catch swallows it, and all four fields keep their current
                // values.
                using (RegistryKey key = Registry.CurrentUser.
                    OpenSubKey(string.Format("Software\\BelnoTia\\RemultiplexerSimple\\DeviceManager{0}", App.s_remuxerInd)))
                {
                    // Only the exact stored text "ASI" maps to ASI; "NET" or any other text maps
                    // to NET.
                    _muxType = key.GetValue("MuxType", "ASI").ToString() == "ASI" ? eMuxDemuxType.ASI : eMuxDemuxType.NET;
                    _demuxType = key.GetValue("DemuxType", "ASI").ToString() == "ASI" ? eMuxDemuxType.ASI : eMuxDemuxType.NET;

                    // A missing name value comes back as an empty string. GetMuxDevice and
                    // GetDemuxDevice then find nothing in an existing graph, so LoadGraph rebuilds
                    // it.
                    _muxName = key.GetValue(c_muxNameReg, string.Empty).ToString();
                    _demuxName = key.GetValue(c_demuxNameReg, string.Empty).ToString();
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// The stop event is reset first because StopStateUpdate leaves it set. Without the reset,
        /// a restarted thread would leave its loop right after its first pass.
        /// </summary>
        public void StartStateUpdate()
        {
            // start thread for streams state update
            _stopStateThreadEvent.Reset();
            // The instance travels as the thread argument because the entry point is static.
            _stateThread = new Thread(StateThreadStart);
            _stateThread.Start(this);
        }

        /// <summary>
        /// Sets the stop event, then waits up to s_stateThreadTimeout ms for the thread to finish
        /// its current pass; a thread still running after that is aborted. Calling this when no
        /// thread was started only sets the event.
        /// </summary>
        public void StopStateUpdate()
        {
            _stopStateThreadEvent.Set();
            if (_stateThread != null)
            {
                if (!_stateThread.Join(s_stateThreadTimeout))
                {
                    _stateThread.Abort();
                }
            }
            _stateThread = null;
        }

        /// <summary>
        /// Static entry point of the state thread. Any exception, including the abort from
        /// StopStateUpdate, ends the thread quietly. A scheduler error therefore stops state
        /// polling without reaching the UI, and nothing restarts it until StartStateUpdate runs
        /// again.
        /// </summary>
        static private void StateThreadStart(object obj)
        {
            DeviceManager deviceManager = obj as DeviceManager;
            try
            {
                if (deviceManager != null)
                    deviceManager.StateThread();
            }
            catch (ThreadAbortException)
            {
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Polls about once every s_stateThreadTimeout ms. Apart from the schedule check, a task
        /// counts as running only when its name appears in the scheduler's schedule. A missing
        /// graph, task or schedule entry reports Stopped. When the scheduler is not connected, no
        /// server is selected or the server is not found, IsRun and StateString are left unchanged.
        /// </summary>
        private void StateThread()
        {
            // The body runs once straight away. WaitOne returns false after each timeout, which
            // starts another pass, and returns true once StopStateUpdate sets the event, which
            // ends the loop.
            do
            {
                if (_schedulerDesc.Scheduler.IsConnected && !string.IsNullOrEmpty(WorkingServerName))
                {
                    // The task list and the schedule are refreshed before the lookups so this pass
                    // sees the scheduler's present state rather than cached lists.
                    _schedulerDesc.Scheduler.UpdateTaskList();
                    _schedulerDesc.Scheduler.Schedule.Update();
                    SLGServer server;
                    // The server name is read through the property, which means a synchronous
                    // Dispatcher.Invoke from this thread on every pass.
                    _schedulerDesc.Scheduler.GetServer(WorkingServerName, out server);
                    if (server != null)
                    {
                        server.UpdateGraphs();
                        SLGGraph graph;
                        // The base graph and its task share WorkingGraphName, so this one name
                        // serves for both lookups.
                        server.GetGraphByName(WorkingGraphName, out graph);
                        if (graph != null)
                        {
                            _schedulerDesc.Scheduler.UpdateTaskList();
                            SLGTask task;
                            _schedulerDesc.Scheduler.GetTask(WorkingGraphName, out task);
                            if (task != null)
                            {
                                // The running state comes from the schedule entry's task, not from
                                // the SLGTask found above. That task only supplies the name to
                                // match.
                                IEnumerator<SLGScheduleTask> taskEnum = _schedulerDesc.Scheduler.Schedule.GetTaskEnumerator();
                                if (taskEnum != null)
                                {
                                    taskEnum.Reset();
                                    bool taskFound = false;
                                    while (taskEnum.MoveNext())
                                    {
                                        if (taskEnum.Current != null)
                                            if (taskEnum.Current.Task.Name == task.Name)
                                            {
                                                taskFound = true;
                                                // Both values go through the marshalling setters, so
                                                // they reach the UI on the dispatcher thread a
                                                // little later.
                                                IsRun = (taskEnum.Current.Task.State == SLGTaskState.Running);
                                                StateString = taskEnum.Current.Task.State.ToString();
                                                break;
                                            }
                                    }
                                    if (!taskFound)
                                    {
                                        IsRun = false;
                                        StateString = SLGTaskState.Stopped.ToString();
                                    }
                                }
                            }
                            else
                            {
                                IsRun = false;
                                StateString = SLGTaskState.Stopped.ToString();
                            }
                        }
                        else
                        {
                            IsRun = false;
                            StateString = SLGTaskState.Stopped.ToString();
                        }
                    }
                }
            }
            while (!_stopStateThreadEvent.WaitOne(s_stateThreadTimeout, false));
        }

        private void CheckOperationValidity()
        {
            // Preconditions for every server operation, checked in order: a connected scheduler, a
            // working server name, then a working graph name. The graph name is only set by
            // CreateWorkingGraph or GetWorkingGraph.
            if (!_schedulerDesc.Scheduler.IsConnected)
            {
                throw new InvalidOperationException(StringResources.DeviceManager_NotConnected);
            }
            if (string.IsNullOrEmpty(WorkingServerName))
            {
                throw new InvalidOperationException("string.IsNullOrEmpty(this.WorkingServerName)");
            }
            if (string.IsNullOrEmpty(WorkingGraphName))
            {
                throw new InvalidOperationException("string.IsNullOrEmpty(this.WorkingGraphName)");
            }
        }

        /// <summary>
        /// Runs exactly the checks of CheckOperationValidity, without the _workingGraph and
        /// edit-mode checks of CheckConfigurationOperationValidity. Processing graphs and tasks can
        /// therefore be handled while the base graph isn't open for configuration.
        /// </summary>
        private void CheckProcessingGraphConfigurationOperationValidity()
        {
            CheckOperationValidity();
        }

        /// <summary>
        /// Preconditions for changing the base graph itself. Besides the server checks,
        /// _workingGraph must be loaded and BeginConfigure must have set IsEditMode.
        /// </summary>
        private void CheckConfigurationOperationValidity()
        {
            CheckOperationValidity();
            if (_workingGraph == null)
            {
                throw new InvalidOperationException("Unable to configure because _workingGraph == null");
            }
            if (!IsEditMode)
            {
                throw new InvalidOperationException("Unable to configure because graph isn't in configuration mode.");
            }
        }

        /// <summary>
        /// Looks up a fresh graph object by WorkingGraphName after refreshing the server's graph
        /// list. The graph stays null when the server or graph is missing, and _workingGraph isn't
        /// touched.
        /// </summary>
        private void GetWorkingGraph(out SLGGraph graph)
        {
            graph = null;
            CheckOperationValidity();
            SLGServer server;
            _schedulerDesc.Scheduler.GetServer(WorkingServerName, out server);
            if (server != null)
            {
                server.UpdateGraphs();
                server.GetGraphByName(WorkingGraphName, out graph);
            }
        }

        /// <summary>
        /// Finds the first Param element anywhere in the document whose ParamID equals guid,
        /// ignoring case, and returns its Value in val. Returns true when such a Param exists even
        /// without a Value, in which case val is empty. Returns false for a null document or no
        /// match.
        /// </summary>
        private bool GetParamValueByGUID(XmlDocument xmlDoc, string guid, out string val)
        {
            val = string.Empty;
            if (xmlDoc == null)
            {
                return false;
            }
            // The "//Param" search covers the whole document, so a Param nested at any depth under
            // the <Config> wrapper is found.
            XmlNodeList nodes = xmlDoc.DocumentElement.SelectNodes("//Param");
            foreach (XmlNode node in nodes)
            {
                XmlAttribute attr = XmlHelper.GetAttributeByName(node, "ParamID");
                if (attr != null && string.Compare(attr.Value, guid, true) == 0)
                {
                    attr = XmlHelper.GetAttributeByName(node, "Value");
                    if (attr != null)
                    {
                        val = attr.Value;
                    }
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Writes val into the Value attribute of the first Param whose ParamID equals guid,
        /// ignoring case, through XmlHelper.AppendAttribute. Returns false and leaves the document
        /// unchanged when it is null or no Param matches.
        /// </summary>
        private bool SetParamValueByGUID(XmlDocument xmlDoc, string guid, string val)
        {
            if (xmlDoc == null)
            {
                return false;
            }
            XmlNodeList nodes = xmlDoc.DocumentElement.SelectNodes("//Param");
            foreach (XmlNode node in nodes)
            {
                XmlAttribute attr = XmlHelper.GetAttributeByName(node, "ParamID");
                if (attr != null && string.Compare(attr.Value, guid, true) == 0)
                {
                    XmlHelper.AppendAttribute(xmlDoc, node, "Value", val);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Copies the demultiplexer's measured rate into the multiplexer's output rate. It reads
        /// the "Data Rate [stream time]" entry of the demux statistics group named "Demultiplexer"
        /// and writes it to the "Output DataRate" entry of the mux configuration group named
        /// "Multiplexer". Both devices must exist in _workingGraph.
        /// </summary>
        private void SetMuxDataRate()
        {
            SLGInputDevice demuxDevice;
            GetDemuxDevice(_workingGraph, out demuxDevice);
            string config;
            demuxDevice.GetStatistics(out config);
            // A device's statistics or configuration text is wrapped in a single <Config> root, so
            // it parses as one XML document even when it has several top-level elements. The same
            // wrapping recurs throughout this class.
            config = string.Format("<Config>{0}</Config>", config);
            // Stays 0 when the statistics have no such entry, and 0 is then what the multiplexer's
            // Output DataRate receives.
            uint dataRate = 0;
            
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(config);
            foreach (XmlNode node in xmlDoc.DocumentElement.SelectNodes("Statistics"))
            {
                XmlAttribute attr = XmlHelper.GetAttributeByName(node, "Name");
                if (attr != null && string.Compare(attr.Value, "Demultiplexer", true) == 0)
                {
                    foreach (XmlNode valueNode in node.ChildNodes)
                    {
                        if (string.Compare(XmlHelper.GetAttributeByName(valueNode, "Name").Value,
                            "Data Rate [stream time]", true) == 0)
                        {
                            // Example: a Value of "38000000" sets dataRate to 38000000, which is
                            // written unchanged as the multiplexer's Output DataRate. A value that
                            // doesn't parse leaves whatever XmlHelper.GetUintAttribute puts there.
                            XmlHelper.GetUintAttribute(valueNode, "Value", out dataRate);
                            break;
                        }
                    }
                    break;
                }
            }

            SLGOutputDevice muxDevice;
            GetMuxDevice(_workingGraph, out muxDevice);
            muxDevice.GetConfiguration(out config);
            config = string.Format("<Config>{0}</Config>", config);
            // The same XmlDocument is reused; LoadXml replaces the statistics content with the
            // multiplexer configuration.
            xmlDoc.LoadXml(config);
            foreach (XmlNode node in xmlDoc.DocumentElement.ChildNodes)
            {
                XmlAttribute attr = XmlHelper.GetAttributeByName(node, "Name");
                if (attr != null && string.Compare(attr.Value, "Multiplexer", true) == 0)
                {
                    foreach (XmlNode valueNode in node.ChildNodes)
                    {
                        attr = XmlHelper.GetAttributeByName(valueNode, "Name");
                        if (attr != null && string.Compare(attr.Value,
                            "Output DataRate", true) == 0)
                        {
                            XmlHelper.AppendAttribute(xmlDoc, valueNode, "Value", dataRate.ToString());
                            // GetFormattedConfig cuts the edited document back to its Settings
                            // element before it is applied. The method returns after the first
                            // "Multiplexer" group whether or not the entry was found.
                            muxDevice.SetConfiguration(muxDevice.Name, muxDevice.DeviceType, GetFormattedConfig(xmlDoc));
                            return;
                        }
                    }
                    return;
                }
            }
        }

        /// <summary>
        /// Serializes the document and keeps the text from the first "&lt;Settings" up to and
        /// including the last "&lt;/Settings&gt;"; the + 11 is that closing tag's length.
        /// "&lt;Config&gt;&lt;Settings&gt;&lt;P/&gt;&lt;/Settings&gt;&lt;/Config&gt;" becomes
        /// "&lt;Settings&gt;&lt;P/&gt;&lt;/Settings&gt;". Searching "&lt;Settings" without "&gt;"
        /// keeps any attributes on the Settings tag.
        /// </summary>
        private string  GetFormattedConfig(XmlDocument xmlDoc)
        {
            string respondStr = XmlHelper.WriteToString(xmlDoc);
            respondStr = respondStr.Substring(respondStr.IndexOf("<Settings"));
            respondStr = respondStr.Substring(0, respondStr.LastIndexOf("</Settings>") + 11);
            return respondStr;
        }

        /// <summary>
        /// Tells whether program pid's processing graphs are present as a usable set. No graph
        /// gives false, and NR without VP or VP without NR gives false. NR with VP, or the splicer
        /// graph without either, gives true. bSplicing becomes true only on a true return with the
        /// splicer graph present, so every false return leaves it false.
        /// </summary>
        private bool ContainsProcessingGraphs(uint pid, out bool bSplicing)
        {
            string nrGraph = string.Format("{0}{1}{2}{3}", _cGraphPrefix, App.s_remuxerInd, _cNRPrefix, pid);
            string vpGraph = string.Format("{0}{1}{2}{3}", _cGraphPrefix, App.s_remuxerInd, _cVPPrefix, pid);
            string spGraph = string.Format("{0}{1}{2}{3}", _cGraphPrefix, App.s_remuxerInd, _cSplicerPrefix, pid);
            bSplicing = false;
            SLGServer server;
            _schedulerDesc.Scheduler.GetServer(WorkingServerName, out server);
            if (server != null)
            {
                server.UpdateGraphs();
                SLGGraph vpGraphObj, nrGraphObj;
                server.GetGraphByName(nrGraph, out nrGraphObj);
                server.GetGraphByName(vpGraph, out vpGraphObj);
                SLGGraph spGraphObj = null;
                server.GetGraphByName(spGraph, out spGraphObj);
                // Returns false when none of the three graphs exists.
                if (nrGraphObj == null && vpGraphObj == null && spGraphObj == null)
                {
                    return false;
                }
                else
                {
                    if ((nrGraphObj != null && vpGraphObj == null)
                        || (nrGraphObj == null && vpGraphObj != null))
                    {
                        return false;
                    }
                    if (spGraphObj != null)
                    {
                        bSplicing = true;
                    }
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Points the splicer graph of program pid at the base graph's per-program devices. The
        /// parameter pair of the base send device RemultOutDev_pid goes into the splicer's "Input:
        /// IP", and that of the base receive device RemultInDev_pid into its "Output: IP". Nothing
        /// happens when the server or the splicer graph is missing or BeginConfigure fails.
        /// </summary>
        private void SetSplGraphDefaultConfiguration(uint pid)
        {
            string inputDeviceStr = string.Empty;
            uint inputProgramPid = 0;
            string outputDeviceName = string.Format("{0}_{1}", _cOutputDevicePrefix, pid);
            SLGOutputDevice outdeviceObj;
            GetOutputDeviceByName(_workingGraphName, outputDeviceName, out outdeviceObj);
            string outputConfiguration;
            outdeviceObj.GetConfiguration(out outputConfiguration);
            outputConfiguration = string.Format("<Config>{0}</Config>", outputConfiguration);
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(outputConfiguration);

            // The GUIDs pair up across devices. On output-type devices the code reads and writes
            // {16A8…} and {D820…}, on input-type devices {ED45…} and {756B…}, and each copy moves
            // one pair into the other.
            GetParamValueByGUID(xmlDoc, "{16A8E6D3-6A4A-4b26-8677-125BC1EFF983}", out inputDeviceStr);
            string propString;
            if (GetParamValueByGUID(xmlDoc, "{D8202100-0F52-49a7-A033-14E4F1BB896A}", out propString))
            {
                // A missing or non-numeric value leaves inputProgramPid at 0, and "0" is then
                // written into the splicer.
                uint.TryParse(propString, out inputProgramPid);
            }
            string outputDeviceStr = string.Empty;
            uint outputProgramPid = 0;

            string inputDeviceName = string.Format("{0}_{1}", _cInputDevicePrefix, pid);
            SLGInputDevice inputDevice;
            GetInputDeviceByName(_workingGraphName, inputDeviceName, out inputDevice);
            // The out variable named outputConfiguration is reused for the base receive device's
            // configuration here, and later for the splicer's own devices.
            inputDevice.GetConfiguration(out outputConfiguration);
            outputConfiguration = string.Format("<Config>{0}</Config>", outputConfiguration);
            xmlDoc.LoadXml(outputConfiguration);

            GetParamValueByGUID(xmlDoc, "{ED452CD2-D540-4555-B58E-9F2AF67BA21C}", out outputDeviceStr);
            if (GetParamValueByGUID(xmlDoc, "{756BB21C-4732-4eb5-99B6-35D67E95073A}", out propString))
            {
                uint.TryParse(propString, out outputProgramPid);
            }
            string splicerGraphName = string.Format("{0}{1}{2}{3}", _cGraphPrefix, App.s_remuxerInd, _cSplicerPrefix, pid);
            SLGServer server;
            _schedulerDesc.Scheduler.GetServer(WorkingServerName, out server);
            if (server != null)
            {
                server.UpdateGraphs();
                SLGGraph splicerGraphObj;
                server.GetGraphByName(splicerGraphName, out splicerGraphObj);
                if (splicerGraphObj != null)
                {
                    // All edits to the splicer graph happen inside one configuration session.
                    // EndConfigure(true) commits them, and any exception ends the session with
                    // EndConfigure(false).
                    if (splicerGraphObj.BeginConfigure() == HR.S_OK)
                    {
                        try
                        {
                            SLGInputDevice splicerInputDevice = null;
                            SLGOutputDevice splicerOutputDevice = null;
                            GetInputDeviceByName(splicerGraphName, "Input: IP", out splicerInputDevice);
                            splicerInputDevice.GetConfiguration(out outputConfiguration);
                            outputConfiguration = string.Format("<Config>{0}</Config>", outputConfiguration);
                            xmlDoc.LoadXml(outputConfiguration);
                            SetParamValueByGUID(xmlDoc, "{ED452CD2-D540-4555-B58E-9F2AF67BA21C}", inputDeviceStr);
                            SetParamValueByGUID(xmlDoc, "{756BB21C-4732-4eb5-99B6-35D67E95073A}", inputProgramPid.ToString());
                            // For the Settings child named "Interface", the Value of its first
                            // child that has a non-empty Value is copied onto the Interface node
                            // itself, so the node ends up with that choice as its value.
                            XmlNode settingsNode = XmlHelper.GetFirtsElementByName(xmlDoc.DocumentElement.ChildNodes, "Settings");
                            foreach (XmlNode node in settingsNode.ChildNodes)
                            {
                                XmlAttribute attr = XmlHelper.GetAttributeByName(node, "Name");
                                if (attr != null && string.Compare(attr.Value, "Interface", true) == 0)
                                {
                                    foreach (XmlNode choiceNode in node.ChildNodes)
                                    {
                                        attr = XmlHelper.GetAttributeByName(choiceNode, "Value");
                                        if (attr != null && !string.IsNullOrEmpty(attr.Value))
                                        {
                                            XmlHelper.AppendAttribute(xmlDoc, node, "Value", attr.Value);
                                            break;
                                        }
                                    }
                                }
                            }
                            // Only the Settings part is sent back, keeping the device's name and
                            // type unchanged.
                            splicerInputDevice.SetConfiguration(splicerInputDevice.Name, splicerInputDevice.DeviceType, GetFormattedConfig(xmlDoc));

                            GetOutputDeviceByName(splicerGraphName, "Output: IP", out splicerOutputDevice);
                            splicerOutputDevice.GetConfiguration(out outputConfiguration);
                            outputConfiguration = string.Format("<Config>{0}</Config>", outputConfiguration);
                            xmlDoc.LoadXml(outputConfiguration);
                            SetParamValueByGUID(xmlDoc, "{16A8E6D3-6A4A-4b26-8677-125BC1EFF983}", outputDeviceStr);
                            SetParamValueByGUID(xmlDoc, "{D8202100-0F52-49a7-A033-14E4F1BB896A}", outputProgramPid.ToString());
                            settingsNode = XmlHelper.GetFirtsElementByName(xmlDoc.DocumentElement.ChildNodes, "Settings");
                            foreach (XmlNode node in settingsNode.ChildNodes)
                            {
                                XmlAttribute attr = XmlHelper.GetAttributeByName(node, "Name");
                                if (attr != null && string.Compare(attr.Value, "Interface", true) == 0)
                                {
                                    foreach (XmlNode choiceNode in node.ChildNodes)
                                    {
                                        attr = XmlHelper.GetAttributeByName(choiceNode, "Value");
                                        if (attr != null && !string.IsNullOrEmpty(attr.Value))
                                        {
                                            XmlHelper.AppendAttribute(xmlDoc, node, "Value", attr.Value);
                                            break;
                                        }
                                    }
                                }
                            }
                            splicerOutputDevice.SetConfiguration(splicerOutputDevice.Name, splicerOutputDevice.DeviceType, GetFormattedConfig(xmlDoc));

                            splicerGraphObj.EndConfigure(true);
                        }
                        catch
                        {
                            splicerGraphObj.EndConfigure(false);
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Wires the NR graph of program pid. The parameter pair of the base send device
        /// RemultOutDev_pid is copied into the NR graph's "Input: IP". Its "NR" output device gets
        /// the NR graph's own name and the program index. Everything runs in one session that
        /// commits on success and ends with EndConfigure(false) on any exception.
        /// </summary>
        private void SetNRGraphDefaultConfiguration(uint pid)
        {
            string inputDeviceStr = string.Empty;
            uint inputProgramPid = 0;
            string outputDeviceName = string.Format("{0}_{1}", _cOutputDevicePrefix, pid);
            SLGOutputDevice outdeviceObj;
            GetOutputDeviceByName(_workingGraphName, outputDeviceName, out outdeviceObj);
            string outputConfiguration;
            outdeviceObj.GetConfiguration(out outputConfiguration);
            outputConfiguration = string.Format("<Config>{0}</Config>", outputConfiguration);
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(outputConfiguration);

            // The pair is read from the base graph before the NR graph is opened, so a missing
            // base device throws before any NR session starts.
            GetParamValueByGUID(xmlDoc, "{16A8E6D3-6A4A-4b26-8677-125BC1EFF983}", out inputDeviceStr);
            string propString;
            if (GetParamValueByGUID(xmlDoc, "{D8202100-0F52-49a7-A033-14E4F1BB896A}", out propString))
            {
                uint.TryParse(propString, out inputProgramPid);
            }

            string nrGraphName = string.Format("{0}{1}{2}{3}", _cGraphPrefix, App.s_remuxerInd, _cNRPrefix, pid);
            SLGServer server;
            _schedulerDesc.Scheduler.GetServer(WorkingServerName, out server);
            if (server != null)
            {
                server.UpdateGraphs();
                SLGGraph nrGraphObj;
                server.GetGraphByName(nrGraphName, out nrGraphObj);
                if (nrGraphObj != null)
                {
                    if (nrGraphObj.BeginConfigure() == HR.S_OK)
                    {
                        try
                        {
                            SLGInputDevice nrInputDevice = null;
                            SLGOutputDevice nrOutputDevice = null;
                            GetInputDeviceByName(nrGraphName, "Input: IP", out nrInputDevice);
                            nrInputDevice.GetConfiguration(out outputConfiguration);
                            outputConfiguration = string.Format("<Config>{0}</Config>", outputConfiguration);
                            xmlDoc.LoadXml(outputConfiguration);
                            SetParamValueByGUID(xmlDoc, "{ED452CD2-D540-4555-B58E-9F2AF67BA21C}", inputDeviceStr);
                            SetParamValueByGUID(xmlDoc, "{756BB21C-4732-4eb5-99B6-35D67E95073A}", inputProgramPid.ToString());
                            XmlNode settingsNode = XmlHelper.GetFirtsElementByName(xmlDoc.DocumentElement.ChildNodes, "Settings");
                            foreach (XmlNode node in settingsNode.ChildNodes)
                            {
                                XmlAttribute attr = XmlHelper.GetAttributeByName(node, "Name");
                                if (attr != null && string.Compare(attr.Value, "Interface", true) == 0)
                                {
                                    foreach (XmlNode choiceNode in node.ChildNodes)
                                    {
                                        attr = XmlHelper.GetAttributeByName(choiceNode, "Value");
                                        if (attr != null && !string.IsNullOrEmpty(attr.Value))
                                        {
                                            XmlHelper.AppendAttribute(xmlDoc, node, "Value", attr.Value);
                                            break;
                                        }
                                    }
                                }
                            }
                            nrInputDevice.SetConfiguration(nrInputDevice.Name, nrInputDevice.DeviceType, GetFormattedConfig(xmlDoc));

                            GetOutputDeviceByName(nrGraphName, "NR", out nrOutputDevice);
                            nrOutputDevice.GetConfiguration(out outputConfiguration);
                            outputConfiguration = string.Format("<Config>{0}</Config>", outputConfiguration);
                            xmlDoc.LoadXml(outputConfiguration);
                            // With remuxer index 0 and program 3, the two NR parameters receive
                            // "SLMultiplexer0_NR_3" and "3".
                            SetParamValueByGUID(xmlDoc, "{078E7344-F6BE-4b04-A2D7-BF3135FBE8BC}", string.Format("{0}{1}{2}{3}", _cGraphPrefix, App.s_remuxerInd, _cNRPrefix, pid));
                            SetParamValueByGUID(xmlDoc, "{E5AA3C6D-3734-4bc9-AC8A-30C77117D9DD}", pid.ToString());
                            nrOutputDevice.SetConfiguration(nrOutputDevice.Name, nrOutputDevice.DeviceType, GetFormattedConfig(xmlDoc));

                            nrGraphObj.EndConfigure(true);
                        }
                        catch
                        {
                            nrGraphObj.EndConfigure(false);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Wires the VP graph of program pid. The parameter pair of the base receive device
        /// RemultInDev_pid is copied into the VP graph's "Output: IP". The "Videoprocessor" input
        /// device receives the subtitle count, the audio count and pid, all inside one session of
        /// the VP graph.
        /// </summary>
        private void SetVPGraphDefaultConfiguration(uint pid, int subtitleStreamsCount, int audioStreamsCount)
        {
            string inputDeviceStr = string.Empty;
            uint inputProgramPid = 0;
            string inputDeviceName = string.Format("{0}_{1}", _cInputDevicePrefix, pid);
            SLGInputDevice inputDevice;
            GetInputDeviceByName(_workingGraphName, inputDeviceName, out inputDevice);
            string inputConfiguration;
            inputDevice.GetConfiguration(out inputConfiguration);
            inputConfiguration = string.Format("<Config>{0}</Config>", inputConfiguration);
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(inputConfiguration);

            // This reads the input-side pair of the base receive device, which is written below as
            // the output-side pair of the VP graph.
            GetParamValueByGUID(xmlDoc, "{ED452CD2-D540-4555-B58E-9F2AF67BA21C}", out inputDeviceStr);
            string propString;
            if (GetParamValueByGUID(xmlDoc, "{756BB21C-4732-4eb5-99B6-35D67E95073A}", out propString))
            {
                uint.TryParse(propString, out inputProgramPid);
            }

            string vpGraphName = string.Format("{0}{1}{2}{3}", _cGraphPrefix, App.s_remuxerInd, _cVPPrefix, pid);
            SLGServer server;
            _schedulerDesc.Scheduler.GetServer(WorkingServerName, out server);
            if (server != null)
            {
                server.UpdateGraphs();
                SLGGraph vpGraphObj;
                server.GetGraphByName(vpGraphName, out vpGraphObj);
                if (vpGraphObj != null)
                {
                    if (vpGraphObj.BeginConfigure() == HR.S_OK)
                    {
                        try
                        {
                            SLGOutputDevice vpOutputDevice = null;
                            SLGInputDevice vpInputDevice = null;
                            GetOutputDeviceByName(vpGraphName, "Output: IP", out vpOutputDevice);
                            vpOutputDevice.GetConfiguration(out inputConfiguration);
                            inputConfiguration = string.Format("<Config>{0}</Config>", inputConfiguration);
                            xmlDoc.LoadXml(inputConfiguration);
                            SetParamValueByGUID(xmlDoc, "{16A8E6D3-6A4A-4b26-8677-125BC1EFF983}", inputDeviceStr);
                            SetParamValueByGUID(xmlDoc, "{D8202100-0F52-49a7-A033-14E4F1BB896A}", inputProgramPid.ToString());
                            XmlNode settingsNode = XmlHelper.GetFirtsElementByName(xmlDoc.DocumentElement.ChildNodes, "Settings");
                            foreach (XmlNode node in settingsNode.ChildNodes)
                            {
                                XmlAttribute attr = XmlHelper.GetAttributeByName(node, "Name");
                                if (attr != null && string.Compare(attr.Value, "Interface", true) == 0)
                                {
                                    foreach (XmlNode choiceNode in node.ChildNodes)
                                    {
                                        attr = XmlHelper.GetAttributeByName(choiceNode, "Value");
                                        if (attr != null && !string.IsNullOrEmpty(attr.Value))
                                        {
                                            XmlHelper.AppendAttribute(xmlDoc, node, "Value", attr.Value);
                                            break;
                                        }
                                    }
                                }
                            }
                            vpOutputDevice.SetConfiguration(vpOutputDevice.Name, vpOutputDevice.DeviceType, GetFormattedConfig(xmlDoc));

                            GetInputDeviceByName(vpGraphName, _cInputVideoprocessorName, out vpInputDevice);
                            vpInputDevice.GetConfiguration(out inputConfiguration);
                            inputConfiguration = string.Format("<Config>{0}</Config>", inputConfiguration);
                            xmlDoc.LoadXml(inputConfiguration);
                            // Example: program 3 with two subtitle and three audio substreams
                            // writes "2", "3" and "3" into these three parameters.
                            SetParamValueByGUID(xmlDoc, "{EE07181F-CE67-4b2d-B41A-1B111C75022B}", subtitleStreamsCount.ToString());
                            SetParamValueByGUID(xmlDoc, "{4A572754-614D-4764-809C-9038D8A6891D}", audioStreamsCount.ToString());
                            SetParamValueByGUID(xmlDoc, "{6FFC0311-4509-41c3-A475-4C3A5303C5C2}", pid.ToString());
                            vpInputDevice.SetConfiguration(vpInputDevice.Name, vpInputDevice.DeviceType, GetFormattedConfig(xmlDoc));

                            vpGraphObj.EndConfigure(true);
                        }
                        catch
                        {
                            vpGraphObj.EndConfigure(false);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Creates the splicer graph for program pid when it doesn't exist yet. The template gets
        /// the graph name and one Stream element per kept substream, the server loads it, and the
        /// splicer and its output program are then set. SetSplGraphDefaultConfiguration wires its
        /// devices last. An existing graph is left unchanged.
        /// </summary>
        private void CreateSplGraphInternal(uint pid)
        {
            string graphName = string.Format("{0}{1}{2}{3}", _cGraphPrefix, App.s_remuxerInd, _cSplicerPrefix, pid);
            List<uint> spids = null;
            List<int> streamInfos = null;
            List<string> streamLangs = null;
            int audioStreamsCount = 0;
            uint outputProgramPid = 0;
            // Template paths are built from the assembly's folder, not the working directory.
            string thisPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            SLGServer server;
            _schedulerDesc.Scheduler.GetServer(WorkingServerName, out server);
            if (server != null)
            {
                server.UpdateGraphs();
                SLGGraph graph;
                server.GetGraphByName(graphName, out graph);
                if (graph == null)
                {
                    SLGGraphTemplate graphTemplate = new SLGGraphTemplate();
                    if (graphTemplate.Load(string.Format("{0}\\{1}", thisPath, c_SplicerGraphTemplateFileName)) == HR.S_OK)
                    {
                        XmlDocument xmlDoc = new XmlDocument();
                        xmlDoc.LoadXml(graphTemplate.Configuration);
                        XmlNode graphNode = XmlHelper.GetFirtsElementByName(xmlDoc.ChildNodes, "Graph");
                        XmlHelper.AppendAttribute(xmlDoc, graphNode, "Name", graphName);

                        // _workingGraph must already be loaded, because the source streams come
                        // from the base graph's program list.
                        IEnumerator<SLGProgram> programEnum = _workingGraph.GetProgramsEnumerator();
                        SLGInputDevice demuxDevice;
                        GetDemuxDevice(_workingGraph, out demuxDevice);
                        programEnum.Reset();
                        while (programEnum.MoveNext())
                        {
                            SLGProgram curProgram = programEnum.Current;
                            // Only the demultiplexer's program with index pid is used. The
                            // substreams of its first stream supply the PIDs, stream infos and
                            // languages, kept in three lists with matching indexes.
                            if (curProgram.InputDevice.Name == demuxDevice.Name &&
                                curProgram.Index == pid)
                            {
                                IEnumerator<SLGStream> streamEnum = curProgram.GetStreamsEnumerator();
                                streamEnum.Reset();
                                spids = new List<uint>();
                                streamInfos = new List<int>();
                                streamLangs = new List<string>();
                                if (streamEnum.MoveNext())
                                {
                                    IEnumerator<SLGSubstream> substreamEnum = streamEnum.Current.GetSubstreamsEnumerator();
                                    while (substreamEnum.MoveNext())
                                    {
                                        // Substreams whose StreamInfo high byte is 0x02 or 0x01
                                        // are left out; the NR graph labels 0x01xx values as
                                        // subtitles. Example: 0x0103 is skipped, 0x001B is kept.
                                        if ((substreamEnum.Current.StreamInfo & 0xFF00) != 0x0200 &&
                                            (substreamEnum.Current.StreamInfo & 0xFF00) != 0x0100)
                                        {
                                            spids.Add(substreamEnum.Current.PID);
                                            streamInfos.Add(substreamEnum.Current.StreamInfo);
                                            streamLangs.Add(substreamEnum.Current.Language);
                                        }
                                    }
                                    // The PID of the program's first stream becomes
                                    // outputProgramPid, which is passed to the output program's
                                    // SetConfiguration beside pid.
                                    outputProgramPid = streamEnum.Current.PID;
                                }
                                break;
                            }
                        }

                        // In the template, the OutputDevice element sits inside
                        // InputDevice/Program. New Stream elements are appended to that Program
                        // node.
                        XmlNode inDeviceNode = XmlHelper.GetFirtsElementByName(
                            XmlHelper.GetFirtsElementByName(graphNode.ChildNodes, "InputDevice").ChildNodes,
                            "Program");
                        XmlNode outDeviceNode = XmlHelper.GetFirtsElementByName(
                            inDeviceNode.ChildNodes,
                            "OutputDevice");
                        for (int i = 0; spids != null && i < spids.Count; i++)
                        {
                            if ((streamInfos[i] & 0xFF00) != 0x0200 &&
                                (streamInfos[i] & 0xFF00) != 0x0100)
                            {
                                XmlNode streamNode = inDeviceNode.AppendChild(xmlDoc.CreateElement("Stream"));
                                XmlHelper.AppendAttribute(xmlDoc, streamNode, "PID", spids[i].ToString());
                                // Type labels follow the code's own mapping: 0x86 is "SCTE35",
                                // 0x02 and 0x1B are "Video", and any other kept value is "Audio".
                                if (streamInfos[i] == 0x86)
                                {
                                    XmlHelper.AppendAttribute(xmlDoc, streamNode, "Type", "SCTE35");
                                }
                                else
                                {
                                    XmlHelper.AppendAttribute(xmlDoc, streamNode, "Type",
                                        streamInfos[i] == 0x02 || streamInfos[i] == 0x1B ? "Video" : "Audio");
                                }
                                XmlHelper.AppendAttribute(xmlDoc, streamNode, "Language", streamLangs[i]);
                                XmlHelper.AppendAttribute(xmlDoc, streamNode, "Use", "1");
                            }
                            if (streamInfos != null)
                            {
                                if (streamInfos[i] == 0x03 || streamInfos[i] == 0x04 ||
                                    streamInfos[i] == 0x0F)
                                {
                                    audioStreamsCount++;
                                }
                            }
                        }
                        // The OutputDevice's Number attribute receives the program index.
                        XmlHelper.AppendAttribute(xmlDoc, outDeviceNode, "Number", pid.ToString());
                        // The server builds the graph from the edited XML. A failure throws out
                        // through CreateProcessingGraphs to its caller.
                        if (server.LoadGraph(XmlHelper.WriteToString(xmlDoc), out graph) != HR.S_OK)
                        {
                            throw new InvalidOperationException(
                                string.Format(StringResources.DeviceManager_Graph_UnableToCreateProcessing, graphName));
                        }
                        // Update refreshes the new graph object before its devices and splicer are
                        // enumerated.
                        graph.Update();

                        if (graph.BeginConfigure() == HR.S_OK)
                        {
                            try
                            {
                                IEnumerator<SLGInputDevice> splGraphInputDeviceEnum = graph.GetInputDevicesEnumerator();
                                if (splGraphInputDeviceEnum.MoveNext())
                                {
                                    IEnumerator<SLGInputProgram> splGraphInputProgramEnum =
                                        splGraphInputDeviceEnum.Current.GetInputProgramsEnumerator();
                                    if (splGraphInputProgramEnum.MoveNext())
                                    {
                                        // Only the first input device, its first input program and
                                        // that program's first splicer are configured.
                                        SLGInputProgram exportInputProgram = splGraphInputProgramEnum.Current;
                                        IEnumerator<SLGSplicer> splicerEnum = exportInputProgram.GetSplicersEnumerator();
                                        if (splicerEnum.MoveNext())
                                        {
                                            string splicerConfig;
                                            splicerEnum.Current.GetConfiguration(out splicerConfig);
                                            splicerConfig = string.Format("<Config>{0}</Config>", splicerConfig);
                                            XmlDocument splicerConfigXmlDoc = new XmlDocument();
                                            splicerConfigXmlDoc.LoadXml(splicerConfig);
                                            // The splicer's configuration is read, wrapped, edited
                                            // and written back in Settings form. A missing
                                            // Settings or Param element leaves it as it was.
                                            XmlNode splicerSettingsNode = XmlHelper.GetFirtsElementByName(
                                                splicerConfigXmlDoc.DocumentElement.ChildNodes,
                                                "Settings");
                                            if (splicerSettingsNode != null)
                                            {
                                                XmlNode splicerPIDNode = XmlHelper.GetFirtsElementByName(
                                                splicerSettingsNode.ChildNodes,
                                                "Param");
                                                if (splicerPIDNode != null)
                                                {
                                                    // The splicer's first Param receives the program
                                                    // index.
                                                    XmlHelper.AppendAttribute(splicerConfigXmlDoc, splicerPIDNode, "Value", pid.ToString());
                                                    splicerEnum.Current.SetConfiguration(GetFormattedConfig(splicerConfigXmlDoc));
                                                }
                                            }

                                            // setup output program
                                            IEnumerator<SLGOutputProgram> exportOutputProgramEnum = splicerEnum.Current.GetOutputProgramsEnumerator();
                                            if (exportOutputProgramEnum.MoveNext())
                                            {
                                                SLGOutputProgram exportOutputProgram = exportOutputProgramEnum.Current;
                                                // The splicer graph's input streams are paired with
                                                // the source lists by position. Stream k takes
                                                // streamLangs[k] unless streamInfos[k] is 0x02 or
                                                // 0x1B, and streams beyond the lists keep their
                                                // language.
                                                IEnumerator<SLGStream> streamEnum = exportInputProgram.GetStreamsEnumerator();
                                                List<uint> pidsEx = new List<uint>();
                                                int index = 0;
                                                while (streamEnum.MoveNext())
                                                {
                                                    SLGStream curStream = streamEnum.Current;
                                                    pidsEx.Add(curStream.PID);
                                                    if (index < streamInfos.Count)
                                                    {
                                                        if (streamInfos[index] != 0x02 &&
                                                            streamInfos[index] != 0x1B)
                                                        {
                                                            curStream.Language = streamLangs[index];
                                                        }
                                                    }
                                                    index++;
                                                }
                                                // The output program is named "Program{pid}" and
                                                // given pid and outputProgramPid. pidsEx holds the
                                                // splicer graph's stream PIDs and spids the source
                                                // PIDs, in the same order.
                                                exportOutputProgram.SetConfiguration(string.Format("Program{0}", pid), string.Empty, pid, outputProgramPid, pidsEx.ToArray(), spids.ToArray());
                                            }
                                        }
                                    }
                                }

                                graph.EndConfigure(true);
                                // SetSplGraphDefaultConfiguration opens its own session on this
                                // graph, so it runs only after this one has been committed.
                                SetSplGraphDefaultConfiguration(pid);
                            }
                            catch
                            {
                                graph.EndConfigure(false);
                            }
                        }
                    }
                    else
                    {
                        MessageBox.Show(string.Format("Unable to load graph template from file '{0}'",
                            c_SplicerGraphTemplateFileName),
                            "RemultiplexerSimple", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
            }
        }

        /// <summary>
        /// Creates the NR graph for program pid and returns what CreateVPGraphInternal needs. That
        /// is four lists with matching indexes (kept PIDs, stream infos, languages, encode
        /// settings), the subtitle and audio counts, and the first stream's PID. All outputs stay
        /// null or 0 when the server is missing, the graph already exists or the template fails to
        /// load, and CreateVPGraphInternal then does nothing.
        /// </summary>
        private void CreateNRGraphInternal(uint pid, out List<uint> pids, out List<int> streamInfos, out List<string> streamLangs,
            out int subtitleStreamsCount, out int audioStreamsCount, out uint outputProgramPid,
            out List<string> streamEncoderConfigs)
        {
            pids = null;
            streamInfos = null;
            streamLangs = null;
            streamEncoderConfigs = null;
            subtitleStreamsCount = 0;
            audioStreamsCount = 0;
            outputProgramPid = 0;
            string graphName = string.Format("{0}{1}{2}{3}", _cGraphPrefix, App.s_remuxerInd, _cNRPrefix, pid);
            string thisPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            SLGServer server;
            _schedulerDesc.Scheduler.GetServer(WorkingServerName, out server);
            if (server != null)
            {
                server.UpdateGraphs();
                SLGGraph graph;
                server.GetGraphByName(graphName, out graph);
                if (graph == null)
                {
                    SLGGraphTemplate graphTemplate = new SLGGraphTemplate();
                    if (graphTemplate.Load(string.Format("{0}\\{1}", thisPath, c_NRGraphTemplateFileName)) == HR.S_OK)
                    {
                        XmlDocument xmlDoc = new XmlDocument();
                        xmlDoc.LoadXml(graphTemplate.Configuration);
                        XmlNode graphNode = XmlHelper.GetFirtsElementByName(xmlDoc.ChildNodes, "Graph");
                        XmlHelper.AppendAttribute(xmlDoc, graphNode, "Name", graphName);

                        // Same source as the splicer graph: the demultiplexer's program with index
                        // pid in _workingGraph, first stream only.
                        IEnumerator<SLGProgram> programEnum = _workingGraph.GetProgramsEnumerator();
                        SLGInputDevice demuxDevice;
                        GetDemuxDevice(_workingGraph, out demuxDevice);
                        programEnum.Reset();
                        while (programEnum.MoveNext())
                        {
                            SLGProgram curProgram = programEnum.Current;
                            if (curProgram.InputDevice.Name == demuxDevice.Name &&
                                curProgram.Index == pid)
                            {
                                IEnumerator<SLGStream> streamEnum = curProgram.GetStreamsEnumerator();
                                streamEnum.Reset();
                                pids = new List<uint>();
                                streamInfos = new List<int>();
                                streamLangs = new List<string>();
                                streamEncoderConfigs = new List<string>();
                                if (streamEnum.MoveNext())
                                {
                                    IEnumerator<SLGSubstream> substreamEnum = streamEnum.Current.GetSubstreamsEnumerator();
                                    while (substreamEnum.MoveNext())
                                    {
                                        // Only substreams with StreamInfo high byte 0x02 are
                                        // dropped here; subtitles, with high byte 0x01, stay,
                                        // unlike in the splicer graph.
                                        if ((substreamEnum.Current.StreamInfo & 0xFF00) != 0x0200)
                                        {
                                            pids.Add(substreamEnum.Current.PID);
                                            streamInfos.Add(substreamEnum.Current.StreamInfo);
                                            streamLangs.Add(substreamEnum.Current.Language);
                                            // An empty Settings element ("<Settings />") counts as no encode config.
                                            if (!string.IsNullOrEmpty(substreamEnum.Current.EncodeConfig) && substreamEnum.Current.EncodeConfig.Contains("<Settings>"))
                                            {
                                                // Keeps only the text between the first "<Settings>"
                                                // and the last "</Settings>"; 10 is the opening
                                                // tag's length. "<E><Settings><P/></Settings></E>"
                                                // becomes "<P/>".
                                                string encodeSettingsString = substreamEnum.Current.EncodeConfig;
                                                encodeSettingsString = encodeSettingsString.Substring(encodeSettingsString.IndexOf("<Settings>") + 10);
                                                encodeSettingsString = encodeSettingsString.Substring(0, encodeSettingsString.LastIndexOf("</Settings>"));
                                                streamEncoderConfigs.Add(encodeSettingsString);
                                            }
                                            else
                                            {
                                                streamEncoderConfigs.Add(string.Empty);
                                            }
                                        }
                                    }
                                    // The PID of the program's first stream, returned as
                                    // outputProgramPid for the VP graph's output program.
                                    outputProgramPid = streamEnum.Current.PID;
                                }
                                break;
                            }
                        }

                        XmlNode inDeviceNode = XmlHelper.GetFirtsElementByName(
                            XmlHelper.GetFirtsElementByName(graphNode.ChildNodes, "InputDevice").ChildNodes,
                            "Program");
                        XmlNode outDeviceNode = XmlHelper.GetFirtsElementByName(
                            inDeviceNode.ChildNodes,
                            "OutputDevice");
                        for (int i = 0; pids != null && i < pids.Count; i++)
                        {
                            if ((streamInfos[i] & 0xFF00) != 0x0200)
                            {
                                XmlNode streamNode = inDeviceNode.AppendChild(xmlDoc.CreateElement("Stream"));
                                XmlHelper.AppendAttribute(xmlDoc, streamNode, "PID", pids[i].ToString());
                                // High byte 0x01 is labelled "Subtitles"; otherwise 0x02 and 0x1B
                                // are "Video" and the rest "Audio".
                                if ((streamInfos[i] & 0xFF00) == 0x0100)
                                {
                                    XmlHelper.AppendAttribute(xmlDoc, streamNode, "Type", "Subtitles");
                                }
                                else
                                {
                                    XmlHelper.AppendAttribute(xmlDoc, streamNode, "Type",
                                    streamInfos[i] == 0x02 || streamInfos[i] == 0x1B ? "Video" : "Audio");
                                }
                                XmlHelper.AppendAttribute(xmlDoc, streamNode, "Language", streamLangs[i]);
                                XmlHelper.AppendAttribute(xmlDoc, streamNode, "Use", "1");
                            }
                            if (streamInfos != null)
                            {
                                // The counts feed the VP graph: subtitles by high byte 0x01, audio
                                // by the exact values 0x03, 0x04 and 0x0F. Example: infos 0x1B,
                                // 0x0F, 0x03, 0x0106 give audioStreamsCount 2 and
                                // subtitleStreamsCount 1.
                                if ((streamInfos[i] & 0xFF00) == 0x0100)
                                {
                                    subtitleStreamsCount++;
                                }
                            }
                            if (streamInfos != null)
                            {
                                if (streamInfos[i] == 0x03 || streamInfos[i] == 0x04 ||
                                    streamInfos[i] == 0x0F)
                                {
                                    audioStreamsCount++;
                                }
                            }
                        }
                        // As in the splicer template, the OutputDevice's Number attribute receives
                        // the program index.
                        XmlHelper.AppendAttribute(xmlDoc, outDeviceNode, "Number", pid.ToString());
                        if (server.LoadGraph(XmlHelper.WriteToString(xmlDoc), out graph) != HR.S_OK)
                        {
                            throw new InvalidOperationException(
                                string.Format(StringResources.DeviceManager_Graph_UnableToCreateProcessing, graphName));
                        }
                        graph.Update();

                        // The base send device's parameters reach the new graph in a separate
                        // session, which SetNRGraphDefaultConfiguration opens.
                        SetNRGraphDefaultConfiguration(pid);

                    }
                    else
                    {
                        MessageBox.Show(string.Format("Unable to load graph template from file '{0}'",
                            c_NRGraphTemplateFileName),
                            "RemultiplexerSimple", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
            }
        }

        /// <summary>
        /// streamEncoderConfigs has one entry per kept substream, empty when it has no encode
        /// config, so its indexes match streamInfos. An empty entry, or a failed lookup, falls back
        /// to the encoder type defaults.
        /// </summary>
        private void CreateVPGraphInternal(uint pid, List<uint> outputPids, List<int> streamInfos, List<string> streamLangs,
            int subtitleStreamsCount, int audioStreamsCount, uint outputProgramPid,
            List<string> streamEncoderConfigs)
        {
            // Null lists mean CreateNRGraphInternal made no graph, because the server was missing,
            // the graph already existed or the template was missing, so no VP graph is made
            // either.
            if (outputPids == null || streamInfos == null || streamLangs == null)
            {
                return;
            }
            // The VP graph name differs from the NR name only by its "_VP_" infix; the program
            // index stays the same.
            string graphName = string.Format("{0}{1}{2}{3}", _cGraphPrefix, App.s_remuxerInd, _cVPPrefix, pid);
            string thisPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            SLGServer server;
            _schedulerDesc.Scheduler.GetServer(WorkingServerName, out server);
            if (server != null)
            {
                server.UpdateGraphs();
                server.UpdateEncodersTypes();
                IEnumerator<SLGEncoderType> encoderTypeEnum = server.GetEncodersTypesEnumenator();
                while (encoderTypeEnum.MoveNext())
                {
                    SLGEncoderType encoderType = encoderTypeEnum.Current;
                }

                SLGGraph graph;
                server.GetGraphByName(graphName, out graph);
                if (graph == null)
                {
                    SLGGraphTemplate graphTemplate = new SLGGraphTemplate();
                    if (graphTemplate.Load(string.Format("{0}\\{1}", thisPath, c_VPGraphTemplateFileName)) == HR.S_OK)
                    {
                        XmlDocument xmlDoc = new XmlDocument();
                        xmlDoc.LoadXml(graphTemplate.Configuration);
                        XmlNode graphNode = XmlHelper.GetFirtsElementByName(xmlDoc.ChildNodes, "Graph");
                        XmlHelper.AppendAttribute(xmlDoc, graphNode, "Name", graphName);
                        #region setup input video processor
                        // Fills in the template's InputDevice/Program. Audio streams already in
                        // the template take the language at their position, then audioStreamsCount
                        // − 1 audio streams and subtitleStreamsCount subtitle streams are
                        // appended.
                        XmlNode programNode = xmlDoc.SelectSingleNode("Graph/InputDevice/Program");
                        if (programNode != null)
                        {
                            XmlNodeList nodes = programNode.SelectNodes("Stream");
                            int index = 0;
                            foreach (XmlNode streamNode in nodes)
                            {
                                // index counts every template Stream, not only Audio ones, so the
                                // template's stream order must match streamLangs. Example: a
                                // template of Video then Audio gives that Audio streamLangs[1].
                                if (string.Compare(XmlHelper.GetAttributeByName(streamNode, "Type").Value, "Audio", true) == 0)
                                {
                                    XmlHelper.AppendAttribute(xmlDoc, streamNode, "Language", streamLangs[index]);
                                }
                                index++;
                            }
                            // Example with three audio and two subtitle substreams after a
                            // template Video and Audio: index starts at 2. The loop adds PIDs 701
                            // and 702 with streamLangs[2] and streamLangs[3], leaving index at 4.
                            for (int j = 0; j < audioStreamsCount - 1; j++)
                            {
                                XmlNode streamNode = programNode.AppendChild(xmlDoc.CreateElement("Stream"));
                                XmlHelper.AppendAttribute(xmlDoc, streamNode, "PID",
                                    string.Format("{0}", c_AudioPIDBase + j));
                                XmlHelper.AppendAttribute(xmlDoc, streamNode, "Use", "1");
                                XmlHelper.AppendAttribute(xmlDoc, streamNode, "Type", "Audio");
                                XmlHelper.AppendAttribute(xmlDoc, streamNode, "Language", streamLangs[index]);
                                index++;
                            }
                            // Continuing the example, subtitles get PIDs 900 and 901 with
                            // streamLangs[4] and streamLangs[5]. index isn't advanced here; the
                            // offset j is added to it.
                            for (int j = 0; j < subtitleStreamsCount; j++)
                            {
                                XmlNode streamNode = programNode.AppendChild(xmlDoc.CreateElement("Stream"));
                                XmlHelper.AppendAttribute(xmlDoc, streamNode, "PID",
                                    string.Format("{0}", c_SubtitlePIDBase + j));
                                XmlHelper.AppendAttribute(xmlDoc, streamNode, "Use", "1");
                                XmlHelper.AppendAttribute(xmlDoc, streamNode, "Type", "Subtitles");
                                XmlHelper.AppendAttribute(xmlDoc, streamNode, "Language", streamLangs[index + j]);
                            }
                        }
                        #endregion

                        // As with the other graphs, a load failure throws to the caller of
                        // CreateProcessingGraphs.
                        if (server.LoadGraph(XmlHelper.WriteToString(xmlDoc), out graph) != HR.S_OK)
                        {
                            throw new InvalidOperationException(
                                string.Format(StringResources.DeviceManager_Graph_UnableToCreateProcessing, graphName));
                        }
                        graph.Update();

                        if (graph.BeginConfigure() == HR.S_OK)
                        {
                            try
                            {
                                IEnumerator<SLGInputDevice> VPGraphInputDeviceEnum = graph.GetInputDevicesEnumerator();

                                // Only the first input device and its first input program are
                                // configured; the encoder is that program's first encoder.
                                if (VPGraphInputDeviceEnum.MoveNext())
                                {
                                    // VideoProcessor program                                                     
                                    IEnumerator<SLGInputProgram> exportInputProgramEnum =
                                        VPGraphInputDeviceEnum.Current.GetInputProgramsEnumerator();
                                    if (exportInputProgramEnum.MoveNext())
                                    {
                                        SLGInputProgram exportInputProgram = exportInputProgramEnum.Current;

                                        #region setup encoders
                                        IEnumerator<SLGEncoder> encoderEnum =
                                            exportInputProgram.GetEncodersEnumerator();
                                        if (encoderEnum.MoveNext())
                                        {
                                            SLGEncoder nrEncoder = encoderEnum.Current;
                                            SLGEncoderType encoderTypeVideo = null;
                                            SLGEncoderPreset encodePresetVideo = null;
                                            SLGEncoderType encoderTypeAudio = null;
                                            SLGEncoderPreset encodePresetAudio = null;
                                            int indexVideo = 0;
                                            int indexAudio = 0;

                                            // Scans the infos once and keeps the first audio
                                            // stream and the first video stream. 0x03 or 0x04
                                            // picks MPEG1, 0x0F picks AAC, 0x02 picks MPEG2 and
                                            // 0x1B picks AVC, with their positions stored in
                                            // indexAudio and indexVideo. Example: 0x1B, 0x03, 0x0F
                                            // gives AVC at 0 and MPEG1 at 1, and the later 0x0F is
                                            // ignored.
                                            for (int i = 0; i < streamInfos.Count; i++)
                                            {
                                                int streamInfo = streamInfos[i];
                                                if (encoderTypeAudio == null)
                                                {
                                                    if (streamInfo == 0x03 || streamInfo == 0x04)
                                                    {
                                                        encoderTypeAudio = server.GetEncoderTypeById("MPEG1");
                                                        indexAudio = i;
                                                    }
                                                    else if (streamInfo == 0x0F)
                                                    {
                                                        encoderTypeAudio = server.GetEncoderTypeById("AAC");
                                                        indexAudio = i;
                                                    }
                                                }
                                                if (encoderTypeVideo == null)
                                                {
                                                    if (streamInfo == 0x02)
                                                    {
                                                        encoderTypeVideo = server.GetEncoderTypeById("MPEG2");
                                                        indexVideo = i;
                                                    }
                                                    else if (streamInfo == 0x1B)
                                                    {
                                                        encoderTypeVideo = server.GetEncoderTypeById("AVC");
                                                        indexVideo = i;
                                                    }
                                                }
                                            }
                                            // SetConfiguration is called only when both a video
                                            // type and an audio type were found; presets stay null
                                            // in either call.
                                            if (encoderTypeVideo != null)
                                            {
                                                if (encoderTypeAudio != null)
                                                {
                                                    try
                                                    {
                                                        string videoConfiguration = streamEncoderConfigs[indexVideo];
                                                        string audioConfiguration = streamEncoderConfigs[indexAudio];
                                                        if (string.IsNullOrEmpty(videoConfiguration))
                                                        {
                                                            videoConfiguration = encoderTypeVideo.Configuration;
                                                        }
                                                        if (string.IsNullOrEmpty(audioConfiguration))
                                                        {
                                                            audioConfiguration = encoderTypeAudio.Configuration;
                                                        }
                                                        nrEncoder.SetConfiguration(encoderTypeVideo, encodePresetVideo, videoConfiguration,
                                                            encoderTypeAudio, encodePresetAudio, audioConfiguration);
                                                    }
                                                    catch
                                                    {
                                                        nrEncoder.SetConfiguration(encoderTypeVideo, encodePresetVideo, 
                                                            encoderTypeVideo.Configuration,
                                                            encoderTypeAudio, encodePresetAudio, 
                                                            encoderTypeAudio.Configuration);
                                                    }
                                                }
                                            }
                                            // setup output program
                                            IEnumerator<SLGOutputProgram> exportOutputProgramEnum = encoderEnum.Current.GetOutputProgramsEnumerator();
                                            if (exportOutputProgramEnum.MoveNext())
                                            {
                                                SLGOutputProgram exportOutputProgram = exportOutputProgramEnum.Current;
                                                // Same positional language mapping as in the splicer
                                                // graph: the VP input program's stream k takes
                                                // streamLangs[k] unless it is video.
                                                IEnumerator<SLGStream> streamEnum = exportInputProgram.GetStreamsEnumerator();
                                                List<uint> pidsEx = new List<uint>();
                                                int index = 0;
                                                while (streamEnum.MoveNext())
                                                {
                                                    SLGStream curStream = streamEnum.Current;
                                                    pidsEx.Add(curStream.PID);
                                                    if (index < streamInfos.Count)
                                                    {
                                                        if (streamInfos[index] != 0x02 &&
                                                            streamInfos[index] != 0x1B)
                                                        {
                                                            curStream.Language = streamLangs[index];
                                                        }
                                                    }
                                                    index++;
                                                }
                                                // outputPids are the source substream PIDs kept by
                                                // CreateNRGraphInternal, paired position by position
                                                // with the VP graph's own stream PIDs in pidsEx.
                                                exportOutputProgram.SetConfiguration(string.Format("Program{0}", pid), string.Empty,
                                                    pid, outputProgramPid, pidsEx.ToArray(), outputPids.ToArray());
                                            }
                                        }
                                        #endregion
                                    }
                                }
                                // Committing ends this session before
                                // SetVPGraphDefaultConfiguration opens its own. That call runs
                                // after the try whether the edits were committed or dropped, as
                                // long as BeginConfigure succeeded.
                                graph.EndConfigure(true);

                            }
                            catch
                            {
                                graph.EndConfigure(false);
                            }
                            
                            // configure 
                            SetVPGraphDefaultConfiguration(pid, subtitleStreamsCount, audioStreamsCount);

                        }
                    }
                    else
                    {
                        MessageBox.Show(string.Format("Unable to load graph template from file '{0}'",
                            c_VPGraphTemplateFileName),
                            "RemultiplexerSimple", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
            }
        }

        /// <summary>
        /// Creates program pid's processing graphs. Without splicing, the NR graph comes first and
        /// its stream lists feed the VP graph; with splicing, only the splicer graph is made.
        /// Graphs that already exist are left unchanged.
        /// </summary>
        public void CreateProcessingGraphs(bool bSplicing, uint pid)
        {
            CheckProcessingGraphConfigurationOperationValidity();
            if (!bSplicing)
            {
                List<uint> videoPids;
                List<int> streamInfos;
                List<string> streamLangs;
                List<string> streamEncoderConfigs;
                int subtitleStreamsCount = 0;
                int audioStreamsCount = 0;
                uint outputProgramPid = 0;
                CreateNRGraphInternal(pid, out videoPids, out streamInfos, out streamLangs, out subtitleStreamsCount,
                    out audioStreamsCount, out outputProgramPid, out streamEncoderConfigs);
                CreateVPGraphInternal(pid, videoPids, streamInfos, streamLangs, subtitleStreamsCount,
                    audioStreamsCount, outputProgramPid, streamEncoderConfigs);
            }
            else
            {
                CreateSplGraphInternal(pid);
            }
        }

        /// <summary>
        /// Deletes all three possible processing graphs of pid after refreshing the list. Names
        /// that don't exist are passed to DeleteGraph as well. Tasks aren't touched here;
        /// LoadCurrentConfiguration calls DeleteProcessingTask before this.
        /// </summary>
        public void DeleteProcessingGraphs(uint pid)
        {
            CheckProcessingGraphConfigurationOperationValidity();
            string nrGraph = string.Format("{0}{1}{2}{3}", _cGraphPrefix, App.s_remuxerInd, _cNRPrefix, pid);
            string vpGraph = string.Format("{0}{1}{2}{3}", _cGraphPrefix, App.s_remuxerInd, _cVPPrefix, pid);
            string spGraph = string.Format("{0}{1}{2}{3}", _cGraphPrefix, App.s_remuxerInd, _cSplicerPrefix, pid);
            SLGServer server;
            _schedulerDesc.Scheduler.GetServer(WorkingServerName, out server);
            if (server != null)
            {
                server.UpdateGraphs();
                server.DeleteGraph(nrGraph);
                server.DeleteGraph(vpGraph);
                server.DeleteGraph(spGraph);
            }
        }

        /// <summary>
        /// Makes a scheduler task named like the graph and adds the graph to it, but only when the
        /// graph exists and no task of that name does. If AddGraph fails, the new task is deleted
        /// before throwing, so no empty task remains.
        /// </summary>
        private void CreateProcessingTaskInternal(SLGServer server, string taskName)
        {
            if (server == null || string.IsNullOrEmpty(taskName))
            {
                return;
            }

            SLGGraph graph;
            server.GetGraphByName(taskName, out graph);
            if (graph != null)
            {
                _schedulerDesc.Scheduler.UpdateTaskList();
                SLGTask task;
                _schedulerDesc.Scheduler.GetTask(taskName, out task);
                if (task == null)
                {
                    _schedulerDesc.Scheduler.CreateTask(taskName, out task);
                    if (task != null && task.AddGraph(graph) != HR.S_OK)
                    {
                        _schedulerDesc.Scheduler.DeleteTask(taskName);
                        throw new InvalidOperationException("CreateProcessingTask");
                    }
                }
            }
        }


        /// <summary>
        /// Creates tasks for the graphs the program uses: NR and VP without splicing, the splicer
        /// graph with it. Each one is skipped when its graph is missing or its task already exists.
        /// </summary>
        public void CreateProcessingTask(bool bSplicing, uint pid)
        {
            CheckProcessingGraphConfigurationOperationValidity();
            string nrGraph = string.Format("{0}{1}{2}{3}", _cGraphPrefix, App.s_remuxerInd, _cNRPrefix, pid);
            string vpGraph = string.Format("{0}{1}{2}{3}", _cGraphPrefix, App.s_remuxerInd, _cVPPrefix, pid);
            string spGraph = string.Format("{0}{1}{2}{3}", _cGraphPrefix, App.s_remuxerInd, _cSplicerPrefix, pid);
            SLGServer server;
            _schedulerDesc.Scheduler.GetServer(WorkingServerName, out server);
            if (server != null)
            {
                server.UpdateGraphs();
                if (!bSplicing)
                {
                    CreateProcessingTaskInternal(server, nrGraph);
                    CreateProcessingTaskInternal(server, vpGraph);
                }
                else
                {
                    CreateProcessingTaskInternal(server, spGraph);
                }
            }
        }

        /// <summary>
        /// Unschedules all of pid's processing tasks through StopProcessingTask, then deletes the
        /// task named graphName. Nothing happens when that graph doesn't exist.
        /// </summary>
        private void DeleteProcessingTaskInternal(SLGServer server, uint pid, string graphName)
        {
            if (server == null || string.IsNullOrEmpty(graphName))
            {
                return;
            }

            SLGGraph graph;
            server.GetGraphByName(graphName, out graph);
            if (graph != null)
            {
                _schedulerDesc.Scheduler.UpdateTaskList();
                // StopProcessingTask covers all three task names of pid, so the NR, VP and splicer
                // tasks leave the schedule on every call here.
                StopProcessingTask(pid);
                _schedulerDesc.Scheduler.DeleteTask(graphName);
            }
        }

        /// <summary>
        /// Deletes the NR, VP and splicer tasks of pid; each is taken out of the schedule before it
        /// is deleted. Unlike CreateProcessingTask, this runs the plain CheckOperationValidity.
        /// </summary>
        public void DeleteProcessingTask(uint pid)
        {
            CheckOperationValidity();
            string nrGraph = string.Format("{0}{1}{2}{3}", _cGraphPrefix, App.s_remuxerInd, _cNRPrefix, pid);
            string vpGraph = string.Format("{0}{1}{2}{3}", _cGraphPrefix, App.s_remuxerInd, _cVPPrefix, pid);
            string spGraph = string.Format("{0}{1}{2}{3}", _cGraphPrefix, App.s_remuxerInd, _cSplicerPrefix, pid);

            SLGServer server;
            _schedulerDesc.Scheduler.GetServer(WorkingServerName, out server);
            if (server != null)
            {
                server.UpdateGraphs();
                DeleteProcessingTaskInternal(server, pid, nrGraph);
                DeleteProcessingTaskInternal(server, pid, vpGraph);
                DeleteProcessingTaskInternal(server, pid, spGraph);
            }
        }

        /// <summary>
        /// Deletes every NR, VP and splicer graph of this remuxer instance, whatever its program
        /// index. It needs no working graph name, so LoadGraph can call it before the base graph
        /// exists.
        /// </summary>
        public void DeleteAllProcessingGraphs()
        {
            if (!_schedulerDesc.Scheduler.IsConnected)
            {
                throw new InvalidOperationException(StringResources.DeviceManager_NotConnected);
            }
            if (string.IsNullOrEmpty(WorkingServerName))
            {
                throw new InvalidOperationException("string.IsNullOrEmpty(this.WorkingServerName)");
            }
            SLGServer server;
            _schedulerDesc.Scheduler.GetServer(WorkingServerName, out server);
            if (server != null)
            {
                server.UpdateGraphs();
                IEnumerator<SLGGraph> graphsEnum = server.GetGraphsEnumerator();
                // Names are gathered first and deleted after the walk, so the enumerated graph
                // list isn't changed mid-enumeration.
                List<string> deletedGraphNames = new List<string>();
                while (graphsEnum.MoveNext())
                {
                    // Matches only graphs of this remuxer instance.
                    if (graphsEnum.Current.Name.StartsWith(string.Format("{0}{1}{2}", _cGraphPrefix, App.s_remuxerInd, _cNRPrefix)) ||
                        graphsEnum.Current.Name.StartsWith(string.Format("{0}{1}{2}", _cGraphPrefix, App.s_remuxerInd, _cVPPrefix)) ||
                        graphsEnum.Current.Name.StartsWith(string.Format("{0}{1}{2}", _cGraphPrefix, App.s_remuxerInd, _cSplicerPrefix)))
                    {
                        deletedGraphNames.Add(graphsEnum.Current.Name);
                    }
                }

                foreach (string graphName in deletedGraphNames)
                {
                    server.DeleteGraph(graphName);
                }
            }
        }

        /// <summary>
        /// Unschedules and deletes every processing task of this instance; the base graph's task is
        /// kept because its name doesn't start with any of the three prefixes.
        /// </summary>
        public void DeleteAllProcessingTasks()
        {
            if (!_schedulerDesc.Scheduler.IsConnected)
            {
                throw new InvalidOperationException(StringResources.DeviceManager_NotConnected);
            }
            if (string.IsNullOrEmpty(WorkingServerName))
            {
                throw new InvalidOperationException("string.IsNullOrEmpty(this.WorkingServerName)");
            }

            List<string> deletedNames = new List<string>();
            _schedulerDesc.Scheduler.UpdateTaskList();
            IEnumerator<SLGTask> taskEnum = _schedulerDesc.Scheduler.GetTasksEnumerator();
            while (taskEnum.MoveNext())
            {
                // Each infix starts with "_", so instance 1 matches "SLMultiplexer1_NR_" and not
                // "SLMultiplexer10_NR_4". Instance 10's tasks are left alone, and so is the base
                // task "SLMultiplexer1_Graph".
                if (taskEnum.Current.Name.StartsWith(string.Format("{0}{1}{2}", _cGraphPrefix, App.s_remuxerInd, _cNRPrefix)) ||
                    taskEnum.Current.Name.StartsWith(string.Format("{0}{1}{2}", _cGraphPrefix, App.s_remuxerInd, _cVPPrefix)) ||
                    taskEnum.Current.Name.StartsWith(string.Format("{0}{1}{2}", _cGraphPrefix, App.s_remuxerInd, _cSplicerPrefix)))
                {
                    deletedNames.Add(taskEnum.Current.Name);
                }
            }
            foreach (string taskName in deletedNames)
            {
                // StopTaskInternal needs the task's graph to exist. A task whose graph is already
                // gone is deleted without being unscheduled first.
                StopTaskInternal(taskName);
                _schedulerDesc.Scheduler.DeleteTask(taskName);
            }
        }

        /// <summary>
        /// Schedules every processing task of this instance. Tasks already in the schedule are
        /// skipped inside StartTaskInternal, so calling this twice adds nothing.
        /// </summary>
        public void StartAllProcessingTasks()
        {
            if (!_schedulerDesc.Scheduler.IsConnected)
            {
                throw new InvalidOperationException(StringResources.DeviceManager_NotConnected);
            }
            if (string.IsNullOrEmpty(WorkingServerName))
            {
                throw new InvalidOperationException("string.IsNullOrEmpty(this.WorkingServerName)");
            }

            List<string> deletedNames = new List<string>();
            _schedulerDesc.Scheduler.UpdateTaskList();
            IEnumerator<SLGTask> taskEnum = _schedulerDesc.Scheduler.GetTasksEnumerator();
            while (taskEnum.MoveNext())
            {
                if (taskEnum.Current.Name.StartsWith(string.Format("{0}{1}{2}", _cGraphPrefix, App.s_remuxerInd, _cNRPrefix)) ||
                    taskEnum.Current.Name.StartsWith(string.Format("{0}{1}{2}", _cGraphPrefix, App.s_remuxerInd, _cVPPrefix)) ||
                    taskEnum.Current.Name.StartsWith(string.Format("{0}{1}{2}", _cGraphPrefix, App.s_remuxerInd, _cSplicerPrefix)))
                {
                    deletedNames.Add(taskEnum.Current.Name);
                }
            }
            foreach (string taskName in deletedNames)
            {
                StartTaskInternal(taskName);
            }
        }

        /// <summary>
        /// Takes every processing task of this instance out of the schedule without deleting the
        /// tasks, so StartAllProcessingTasks can schedule them again.
        /// </summary>
        public void StopAllProcessingTasks()
        {
            if (!_schedulerDesc.Scheduler.IsConnected)
            {
                throw new InvalidOperationException(StringResources.DeviceManager_NotConnected);
            }
            if (string.IsNullOrEmpty(WorkingServerName))
            {
                throw new InvalidOperationException("string.IsNullOrEmpty(this.WorkingServerName)");
            }

            List<string> deletedNames = new List<string>();
            _schedulerDesc.Scheduler.UpdateTaskList();
            IEnumerator<SLGTask> taskEnum = _schedulerDesc.Scheduler.GetTasksEnumerator();
            while (taskEnum.MoveNext())
            {
                if (taskEnum.Current.Name.StartsWith(string.Format("{0}{1}{2}", _cGraphPrefix, App.s_remuxerInd, _cNRPrefix)) ||
                    taskEnum.Current.Name.StartsWith(string.Format("{0}{1}{2}", _cGraphPrefix, App.s_remuxerInd, _cVPPrefix)) ||
                    taskEnum.Current.Name.StartsWith(string.Format("{0}{1}{2}", _cGraphPrefix, App.s_remuxerInd, _cSplicerPrefix)))
                {
                    deletedNames.Add(taskEnum.Current.Name);
                }
            }
            foreach (string taskName in deletedNames)
            {
                StopTaskInternal(taskName);
            }
        }

        /// <summary>
        /// Schedules the NR, VP and splicer tasks of pid. StartTaskInternal skips names whose graph
        /// doesn't exist, so a splicing program starts only its splicer task. The connection checks
        /// happen inside StartTaskInternal.
        /// </summary>
        public void StartProcessingTask(uint pid)
        {
            string nrGraph = string.Format("{0}{1}{2}{3}", _cGraphPrefix, App.s_remuxerInd, _cNRPrefix, pid);
            string vpGraph = string.Format("{0}{1}{2}{3}", _cGraphPrefix, App.s_remuxerInd, _cVPPrefix, pid);
            string spGraph = string.Format("{0}{1}{2}{3}", _cGraphPrefix, App.s_remuxerInd, _cSplicerPrefix, pid);
            StartTaskInternal(nrGraph);
            StartTaskInternal(vpGraph);
            StartTaskInternal(spGraph);
        }

        /// <summary>
        /// Unschedules the three possible tasks of pid; missing graphs, tasks or schedule entries
        /// are skipped quietly.
        /// </summary>
        public void StopProcessingTask(uint pid)
        {
            string nrGraph = string.Format("{0}{1}{2}{3}", _cGraphPrefix, App.s_remuxerInd, _cNRPrefix, pid);
            string vpGraph = string.Format("{0}{1}{2}{3}", _cGraphPrefix, App.s_remuxerInd, _cVPPrefix, pid);
            string spGraph = string.Format("{0}{1}{2}{3}", _cGraphPrefix, App.s_remuxerInd, _cSplicerPrefix, pid);
            StopTaskInternal(nrGraph);
            StopTaskInternal(vpGraph);
            StopTaskInternal(spGraph);
        }

        /// <summary>
        /// Moves program pid to the indirect path inside an open session of the base graph. It adds
        /// the receive device RemultInDev_pid and the send device RemultOutDev_pid, each through a
        /// dialog, then connects the receive device to the multiplexer and the demultiplexer to the
        /// send device. Returns false when a dialog isn't accepted, a device type is missing or
        /// connecting throws.
        /// </summary>
        public bool AddInputProgramDevices(uint pid)
        {
            CheckConfigurationOperationValidity();

            string inputDeviceName = string.Format("{0}_{1}", _cInputDevicePrefix, pid);
            string outputDeviceName = string.Format("{0}_{1}", _cOutputDevicePrefix, pid);

            // programObj stays null when _programs has no entry for pid. The device dialogs then
            // start from the type defaults and no configuration is stored.
            InputProgram programObj = null;
            foreach (InputProgram ip in _programs)
            {
                if (ip.Pid == pid)
                {
                    programObj = ip;
                    break;
                }
            }

            // The receive device comes first. A device that already exists counts as success, so a
            // retry after a refused send-device dialog doesn't ask again.
            if (!AddInputProgramInputDevice(inputDeviceName, programObj))
            {
                return false;
            }

            if (!AddInputProgramOutputDevice(outputDeviceName, programObj))
            {
                return false;
            }

            // Connecting throws, among other cases, when a program has no streams, because pids[0]
            // is used; any exception turns into false.
            try
            {
                ConnectInputProgramInputDevice(pid);
                ConnectInputProgramOutputDevice(pid);
            }
            catch
            {
                return false;
            }

            // Configurations already kept on the InputProgram aren't overwritten; both are read
            // from the devices only when either one is empty.
            if (programObj != null)
            {
                if (string.IsNullOrEmpty(programObj.InputDeviceConfig) || 
                    string.IsNullOrEmpty(programObj.OutputDeviceConfig))
                {
                    string inputDeviceConfig, outputDeviceConfig;
                    GetInputProgramDevicesConfig(pid, out inputDeviceConfig, out outputDeviceConfig);
                    programObj.InputDeviceConfig = inputDeviceConfig;
                    programObj.OutputDeviceConfig = outputDeviceConfig;
                }
            }
            return true;
        }

        /// <summary>
        /// Undoes AddInputProgramDevices for pid. It removes whichever of the two per-program
        /// devices exists, then the demultiplexer's input program with that index. An open session
        /// is required.
        /// </summary>
        public void RemoveInputProgramDevices(uint pid)
        {
            CheckConfigurationOperationValidity();

            string inputDeviceName = string.Format("{0}_{1}", _cInputDevicePrefix, pid);
            SLGInputDevice inputDevice;
            GetInputDeviceByName(_workingGraphName, inputDeviceName, out inputDevice);

            string outputDeviceName = string.Format("{0}_{1}", _cOutputDevicePrefix, pid);
            SLGOutputDevice outputDevice;
            GetOutputDeviceByName(_workingGraphName, outputDeviceName, out outputDevice);

            if (inputDevice != null)
            {
                _workingGraph.RemoveInputDevice(inputDevice);
            }

            if (outputDevice != null)
            {
                _workingGraph.RemoveOutputDevice(outputDevice);
            }

            // The demultiplexer's input program for pid is removed last, so a later ConnectDirect
            // can add it again for the direct path.
            RemoveInputProgram(pid);
        }

        /// <summary>
        /// Removes the demultiplexer's input program whose Index equals pid, if there is one.
        /// Throws when _workingGraph has no demultiplexer or the device returns no enumerator.
        /// </summary>
        public void RemoveInputProgram(uint pid)
        {
            CheckConfigurationOperationValidity();
            SLGInputDevice inputDevice;
            GetDemuxDevice(_workingGraph, out inputDevice);
            if (inputDevice == null)
            {
                throw new InvalidOperationException();
            }

            IEnumerator<SLGInputProgram> programEnum = inputDevice.GetInputProgramsEnumerator();
            if (programEnum == null)
            {
                throw new NullReferenceException();
            }
            SLGInputProgram inputProgram = null;
            programEnum.Reset();
            while (programEnum.MoveNext())
            {
                if (programEnum.Current != null && programEnum.Current.Index == pid)
                {
                    inputProgram = programEnum.Current;
                    break;
                }
            }
            if (inputProgram != null)
            {
                inputDevice.RemoveInputProgram(inputProgram);
            }
        }

        /// <summary>
        /// Walks the user through the splicer graph of pid in three dialogs (input device, output
        /// device, splicer) inside one session of that graph. When all are accepted, it copies
        /// parameters back to the base per-program devices, applies the three configurations and
        /// commits. A refusal or failure ends the session with EndConfigure(false) and returns
        /// false, as does a missing server or graph.
        /// </summary>
        public bool ConfigureProcessingSplGraph(uint pid, out string inputDeviceConfiguration, out string outputDeviceConfiguration)
        {
            inputDeviceConfiguration = string.Empty;
            outputDeviceConfiguration = string.Empty;
            // spl
            string splGraph = string.Format("{0}{1}{2}{3}", _cGraphPrefix, App.s_remuxerInd, _cSplicerPrefix, pid);
            SLGServer server;
            _schedulerDesc.Scheduler.GetServer(WorkingServerName, out server);
            if (server != null)
            {
                server.UpdateGraphs();
                SLGGraph splGraphObj;
                server.GetGraphByName(splGraph, out splGraphObj);
                if(splGraphObj == null)
                {
                    return false;
                }
                // Splicers and the graph are refreshed so the dialogs show the server's current
                // configuration.
                server.UpdateSplicers();
                splGraphObj.Update();
                if (splGraphObj.BeginConfigure() == HR.S_OK)
                {
                    try
                    {
                        string splicerDefaultConfig = string.Empty;
                        // The server's splicer default configuration becomes the dialog's
                        // defaults. An empty one makes ConfigureSplicer use the configuration
                        // being shown instead.
                        splGraphObj.Server.GetSplicerConfiguration(out splicerDefaultConfig);
                        
                        SLGInputDevice splGraphInputDevice;
                        SLGOutputDevice splGraphOutputDevice;
                        string splGraphSplicerConfiguration = string.Empty;
                        SLGSplicer splGraphSplicer = null;
                        bool bSplicerOk = false;
                        // The nested loops form a wizard. A true result from a later dialog
                        // re-opens the one before it, and a true result from the input dialog
                        // abandons the run. The ref strings keep each dialog's last text, so
                        // stepping back shows what was entered.
                        do
                        {
                            if (!ConfigureNRVPGraphInputDevice(splGraphObj, "Input: IP",
                                out splGraphInputDevice, ref inputDeviceConfiguration))
                            {
                                splGraphObj.EndConfigure(false);
                                return false;
                            }
                            do
                            {
                                if (!ConfigureNRVPGraphOutputDevice(splGraphObj, "Output: IP",
                                    out splGraphOutputDevice, ref outputDeviceConfiguration))
                                {
                                    bSplicerOk = false;
                                    break;
                                }
                                bSplicerOk = true;
                            } while (!ConfigureSplicer(splGraphInputDevice, out splGraphSplicer, ref splGraphSplicerConfiguration, splicerDefaultConfig));
                        } while (!bSplicerOk);

                        // The splicer's output configuration feeds the base receive device, and
                        // its input configuration feeds the base send device. These base devices
                        // are changed before the splicer graph's own configurations are applied.
                        AutoConfigureBaseGraphInputDevice(pid, outputDeviceConfiguration);
                        AutoConfigureBaseGraphOutputDevice(pid, inputDeviceConfiguration);

                        // Each of the three SetConfiguration calls must return S_OK; the first
                        // failure ends the session without saving and returns false.
                        if (splGraphInputDevice == null || splGraphInputDevice.SetConfiguration(splGraphInputDevice.Name,
                            splGraphInputDevice.DeviceType, inputDeviceConfiguration) != HR.S_OK)
                        {
                            splGraphObj.EndConfigure(false);
                            return false;
                        }
                        if (splGraphOutputDevice == null || splGraphOutputDevice.SetConfiguration(splGraphOutputDevice.Name,
                            splGraphOutputDevice.DeviceType, outputDeviceConfiguration) != HR.S_OK)
                        {
                            splGraphObj.EndConfigure(false);
                            return false;
                        }
                        if (splGraphSplicer == null || splGraphSplicer.SetConfiguration(splGraphSplicerConfiguration) != HR.S_OK)
                        {
                            splGraphObj.EndConfigure(false);
                            return false;
                        }
                        splGraphObj.EndConfigure(true);
                        return true;
                    }
                    catch
                    {
                        splGraphObj.EndConfigure(false);
                    }
                    
                }
            }
            return false;
        }

        /// <summary>
        /// Shows the first splicer of the input device's first input program. Returns false when
        /// the dialog returns true, which makes the caller step back, and true otherwise. It also
        /// returns true, with splicer null, when there is no program or splicer; the caller then
        /// fails its null check.
        /// </summary>
        private bool ConfigureSplicer(SLGInputDevice inputDevice, out SLGSplicer splicer, ref string splicerConfiguration,
            string splicerDefaultConfiguration)
        {
            splicer = null;
            IEnumerator<SLGInputProgram> programEnum = inputDevice.GetInputProgramsEnumerator();
            if (programEnum.MoveNext())
            {
                IEnumerator<SLGSplicer> splicerEnum = programEnum.Current.GetSplicersEnumerator();
                if (splicerEnum.MoveNext())
                {
                    splicer = splicerEnum.Current;
                    splicer.UpdateConfiguration();
                    string configuration = string.Empty;
                    // A non-empty splicerConfiguration holds the text from an earlier pass and is
                    // shown again in place of the splicer's current configuration.
                    if (string.IsNullOrEmpty(splicerConfiguration))
                    {
                        configuration = splicer.Configuration;
                    }
                    else
                    {
                        configuration = splicerConfiguration;
                    }
                    // The assignment changes only this call's copy of the parameter; the caller's
                    // default string stays as passed.
                    if (string.IsNullOrEmpty(splicerDefaultConfiguration))
                    {
                        splicerDefaultConfiguration = configuration;
                    }
                    PropertiesWindow propertiesWindow = new PropertiesWindow(configuration, splicerDefaultConfiguration, false, true);
                    propertiesWindow.Title = "Splicer";
                    propertiesWindow.Owner = Application.Current.MainWindow;

                    // The dialog's text is kept in both branches, so stepping back and forward
                    // doesn't lose edits.
                    if (propertiesWindow.ShowDialog() == true)
                    {
                        splicerConfiguration = propertiesWindow.Configuration;
                        return false;
                    }
                    else
                    {
                        splicerConfiguration = propertiesWindow.Configuration;
                        return true;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Shows the video dialog and then the audio dialog for the first encoder of the first
        /// input program. A true result from the video dialog returns false so the caller steps
        /// back, and a true result from the audio dialog loops back to the video dialog. Returns
        /// true once the audio dialog closes otherwise, or when there is no program or encoder,
        /// leaving encoder null.
        /// </summary>
        private bool ConfigureVPEncoderVideo(SLGInputDevice inputDevice, out SLGEncoder encoder, ref string videoConfiguration, ref string audioConfiguration)
        {
            encoder = null;
            IEnumerator<SLGInputProgram> programEnum = inputDevice.GetInputProgramsEnumerator();
            if (programEnum.MoveNext())
            {
                IEnumerator<SLGEncoder> encoderEnum = programEnum.Current.GetEncodersEnumerator();
                if (encoderEnum.MoveNext())
                {
                    encoder = encoderEnum.Current;
                    encoder.UpdateConfiguration();
                    bool bSetPropertiesOk = true;
                    string configuration = string.Empty; ;
                    do
                    {
                        // A non-empty videoConfiguration from an earlier pass is shown again;
                        // otherwise the encoder's current video configuration is shown.
                        if (string.IsNullOrEmpty(videoConfiguration))
                        {
                            configuration = encoder.VideoConfiguration;
                        }
                        else
                        {
                            configuration = videoConfiguration;
                        }
                        PropertiesWindow propertiesWindow = 
                            new PropertiesWindow(configuration, encoder.VideoType.Configuration, false, true);
                        propertiesWindow.Title = "Encoder video";
                        propertiesWindow.Owner = Application.Current.MainWindow;

                        if (propertiesWindow.ShowDialog() == true)
                        {
                            videoConfiguration = propertiesWindow.Configuration;
                            return false;
                        }
                        videoConfiguration = propertiesWindow.Configuration;

                        if (string.IsNullOrEmpty(audioConfiguration))
                        {
                            configuration = encoder.AudioConfiguration;
                        }
                        else
                        {
                            configuration = audioConfiguration;
                        }
                        propertiesWindow = new PropertiesWindow(configuration, encoder.AudioType.Configuration, false, true);
                        propertiesWindow.Title = "Encoder audio";
                        propertiesWindow.Owner = Application.Current.MainWindow;

                        // Any result other than false, including true, repeats the loop and shows
                        // the video dialog again, with both texts preserved.
                        bSetPropertiesOk = propertiesWindow.ShowDialog() == false;
                        audioConfiguration = propertiesWindow.Configuration;
                    }
                    while (!bSetPropertiesOk);

                    return true;
                }
            }
            return true;
        }

        /// <summary>
        /// Runs the VP graph wizard: input device "Videoprocessor", output device "Output: IP",
        /// then the encoder's video and audio dialogs, stepping back on a true dialog result as
        /// ConfigureProcessingSplGraph does. On success it copies the VP output configuration into
        /// the base receive device, applies everything, commits and returns the receive device's
        /// new configuration; otherwise it returns an empty string.
        /// </summary>
        public string ConfigureProcessingVPGraph(uint pid)
        {
            string vpGraph = string.Format("{0}{1}{2}{3}", _cGraphPrefix, App.s_remuxerInd, _cVPPrefix, pid);
            SLGServer server;
            _schedulerDesc.Scheduler.GetServer(WorkingServerName, out server);
            if (server != null)
            {
                server.UpdateGraphs();
                SLGGraph vpGraphObj;
                server.GetGraphByName(vpGraph, out vpGraphObj);
                // Encoder types are refreshed before the dialogs, which take their defaults from
                // the encoder's VideoType and AudioType configurations.
                server.UpdateEncodersTypes();
                vpGraphObj.Update();
                if (vpGraphObj.BeginConfigure() == HR.S_OK)
                {
                    try
                    {
                        SLGInputDevice vpGraphInputDevice;
                        string vpGraphInputDeviceConfiguration = string.Empty;
                        SLGOutputDevice vpGraphOutputDevice;
                        string vpGraphOutputDeviceConfiguration = string.Empty;
                        string vpGraphVideoConfiguration = string.Empty;
                        string vpGraphAudioConfiguration = string.Empty;
                        SLGEncoder vpGraphEncoder = null;
                        bool bEncoderVideoOk = false;
                        do
                        {
                            if (!ConfigureNRVPGraphInputDevice(vpGraphObj, _cInputVideoprocessorName, out vpGraphInputDevice, ref vpGraphInputDeviceConfiguration))
                            {
                                vpGraphObj.EndConfigure(false);
                                return string.Empty;
                            }
                            do
                            {
                                if (!ConfigureNRVPGraphOutputDevice(vpGraphObj, "Output: IP", out vpGraphOutputDevice, ref vpGraphOutputDeviceConfiguration))
                                {
                                    bEncoderVideoOk = false;
                                    break;
                                }
                                bEncoderVideoOk = true;
                            } while (!ConfigureVPEncoderVideo(vpGraphInputDevice, out vpGraphEncoder, 
                                ref vpGraphVideoConfiguration, ref vpGraphAudioConfiguration));
                        } while (!bEncoderVideoOk);

                        // This runs before the VP devices are set, so the base receive device
                        // already holds the new values when a later SetConfiguration on the VP
                        // graph fails.
                        string inputDeviceConfigStr = AutoConfigureBaseGraphInputDevice(pid, vpGraphOutputDeviceConfiguration);

                        if (vpGraphInputDevice == null || vpGraphInputDevice.SetConfiguration(vpGraphInputDevice.Name,
                            vpGraphInputDevice.DeviceType, vpGraphInputDeviceConfiguration) != HR.S_OK)
                        {
                            vpGraphObj.EndConfigure(false);
                            return string.Empty;
                        }
                        if (vpGraphOutputDevice == null || vpGraphOutputDevice.SetConfiguration(vpGraphOutputDevice.Name,
                            vpGraphOutputDevice.DeviceType, vpGraphOutputDeviceConfiguration) != HR.S_OK)
                        {
                            vpGraphObj.EndConfigure(false);
                            return string.Empty;
                        }
                        // The encoder keeps its current types and presets; only the two
                        // configuration texts change.
                        if (vpGraphEncoder == null || vpGraphEncoder.SetConfiguration(vpGraphEncoder.VideoType, vpGraphEncoder.VideoPreset, vpGraphVideoConfiguration,
                                                                           vpGraphEncoder.AudioType, vpGraphEncoder.AudioPreset, vpGraphAudioConfiguration) != HR.S_OK)
                        {
                            vpGraphObj.EndConfigure(false);
                            return string.Empty;
                        }
                        vpGraphObj.EndConfigure(true);
                        return inputDeviceConfigStr;
                    }
                    catch
                    {
                        vpGraphObj.EndConfigure(false);
                    }
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Shows the named input device of a graph, with its type's default configuration as
        /// reference. Returns true (go on) when the dialog result is false, and false (step back or
        /// abandon) when it is true. In both cases inputDeviceConfiguration receives the dialog's
        /// text, and an empty one is first filled from the device.
        /// </summary>
        private bool ConfigureNRVPGraphInputDevice(SLGGraph graph, string inputDeviceName, out SLGInputDevice inputDevice, ref string inputDeviceConfiguration)
        {
            inputDevice = null; 
            GetInputDeviceByName(graph.Name, inputDeviceName, out inputDevice);
            inputDevice.UpdateConfiguration();
            if (inputDevice == null)
            {
                graph.EndConfigure(false);
                return false;
            }
            string defConfig;
            inputDevice.DeviceType.GetConfiguration(out defConfig);
            // A non-empty configuration from an earlier pass takes precedence over the device's
            // stored one, which keeps edits across stepping back.
            if (string.IsNullOrEmpty(inputDeviceConfiguration))
            {
                inputDevice.GetConfiguration(out inputDeviceConfiguration);
            }
            PropertiesWindow propertiesWindow = new PropertiesWindow(
                inputDeviceConfiguration,
                defConfig, false, true);
            propertiesWindow.Title = inputDeviceName;
            propertiesWindow.Owner = Application.Current.MainWindow;

            if (propertiesWindow.ShowDialog() == false)
            {
                inputDeviceConfiguration = propertiesWindow.Configuration;
                return true;
            }
            else
            {
                inputDeviceConfiguration = propertiesWindow.Configuration;
                return false;
            }
        }

        /// <summary>
        /// Output-device twin of ConfigureNRVPGraphInputDevice, with the same return convention and
        /// the same reuse of a non-empty configuration from an earlier pass. Returns false at once
        /// when the device is missing.
        /// </summary>
        private bool ConfigureNRVPGraphOutputDevice(SLGGraph graph, string outputDeviceName, out SLGOutputDevice outputDevice, ref string outputDeviceConfiguration)
        {
            outputDevice = null;
            GetOutputDeviceByName(graph.Name, outputDeviceName, out outputDevice);
            if (outputDevice == null)
            {
                return false;
            }
            outputDevice.UpdateConfiguration();
            string defConfig;
            outputDevice.DeviceType.GetConfiguration(out defConfig);
            if (string.IsNullOrEmpty(outputDeviceConfiguration))
            {
                outputDevice.GetConfiguration(out outputDeviceConfiguration);
            }
            PropertiesWindow propertiesWindow = new PropertiesWindow(
                outputDeviceConfiguration,
                defConfig, false, true);
            propertiesWindow.Title = outputDeviceName;
            propertiesWindow.Owner = Application.Current.MainWindow;

            if (propertiesWindow.ShowDialog() == false)
            {
                outputDeviceConfiguration = propertiesWindow.Configuration;
                return true;
            }
            else
            {
                outputDeviceConfiguration = propertiesWindow.Configuration;
                return false;
            }
        }

        /// <summary>
        /// NR graph wizard: the "Input: IP" dialog, then the "NR" output dialog, where a true
        /// result on the second re-opens the first. On success the NR input configuration is copied
        /// into the base send device, both NR devices are applied, the session is committed and the
        /// send device's new configuration is returned. Otherwise an empty string is returned.
        /// </summary>
        public string ConfigureProcessingNRGraph(uint pid)
        {
            string nrGraph = string.Format("{0}{1}{2}{3}", _cGraphPrefix, App.s_remuxerInd, _cNRPrefix, pid);
            SLGServer server;
            _schedulerDesc.Scheduler.GetServer(WorkingServerName, out server);
            if (server != null)
            {
                server.UpdateGraphs();
                SLGGraph nrGraphObj;
                server.GetGraphByName(nrGraph, out nrGraphObj);
                nrGraphObj.Update();
                if (nrGraphObj.BeginConfigure() == HR.S_OK)
                {
                    try
                    {
                        SLGInputDevice nrGraphInputDevice;
                        string nrGraphInputDeviceConfiguration = string.Empty;
                        SLGOutputDevice nrGraphOutputDevice;
                        string nrGraphOutputDeviceConfiguration = string.Empty;
                        do
                        {
                            if (!ConfigureNRVPGraphInputDevice(nrGraphObj, "Input: IP", out nrGraphInputDevice, ref nrGraphInputDeviceConfiguration))
                            {
                                nrGraphObj.EndConfigure(false);
                                return string.Empty;
                            }
                        }
                        while (!ConfigureNRVPGraphOutputDevice(nrGraphObj, "NR", out nrGraphOutputDevice, ref nrGraphOutputDeviceConfiguration));

                        // The returned text is the base send device's applied Settings
                        // configuration, despite the variable's name.
                        string inputDeviceConfigStr = AutoConfigureBaseGraphOutputDevice(pid, nrGraphInputDeviceConfiguration);

                        if (nrGraphInputDevice.SetConfiguration(nrGraphInputDevice.Name,
                            nrGraphInputDevice.DeviceType, nrGraphInputDeviceConfiguration) != HR.S_OK)
                        {
                            nrGraphObj.EndConfigure(false);
                            return string.Empty;
                        }
                        if (nrGraphOutputDevice.SetConfiguration(nrGraphOutputDevice.Name,
                            nrGraphOutputDevice.DeviceType, nrGraphOutputDeviceConfiguration) != HR.S_OK)
                        {
                            nrGraphObj.EndConfigure(false);
                            return string.Empty;
                        }
                        nrGraphObj.EndConfigure(true);
                        return inputDeviceConfigStr;
                    }
                    catch
                    {
                        nrGraphObj.EndConfigure(false);
                        return string.Empty;
                    }
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Edits the base receive device RemultInDev_pid, starting from the caller's configuration.
        /// Accepted text is first copied into the matching processing graph (the VP graph's output,
        /// or the splicer's output when splicing), then applied to the base device, and
        /// configuration returns it. Throws when the device is missing or can't be set.
        /// </summary>
        public void ConfigureInputProgramInputDevice(bool bSplicing, uint pid, ref string configuration)
        {
            string inputDeviceName = string.Format("{0}_{1}", _cInputDevicePrefix, pid);
            SLGInputDevice inputDevice;
            GetInputDeviceByName(_workingGraphName, inputDeviceName, out inputDevice);
            if (inputDevice == null)
            {
                throw new System.InvalidOperationException();
            }

            string defConfig;
            inputDevice.DeviceType.GetConfiguration(out defConfig);
            PropertiesWindow propertiesWindow = new PropertiesWindow(
                configuration,
                defConfig, false);
            propertiesWindow.Title = "Receive from";
            propertiesWindow.Owner = Application.Current.MainWindow;

            // Only a true dialog result changes anything. Otherwise configuration keeps the
            // caller's text and no graph is touched.
            if (propertiesWindow.ShowDialog() == true)
            {
                configuration = propertiesWindow.Configuration;
                if (!bSplicing)
                {
                    AutoConfigureVPGraph(pid, configuration);
                }
                else
                {
                    // The receive-device text goes in as the splicer's base input configuration;
                    // the empty string skips the splicer's input side.
                    AutoConfigureSplGraph(pid, configuration, string.Empty);
                }
                if (inputDevice.SetConfiguration(inputDeviceName, inputDevice.DeviceType, configuration) != HR.S_OK)
                {
                    throw new System.InvalidOperationException();
                }
            }
        }

        /// <summary>
        /// Edits the multiplexer of the open base graph in a dialog and applies the result when the
        /// dialog returns true. Throws without an open session, without a multiplexer or when
        /// applying fails.
        /// </summary>
        public void ConfigureMultiplexer()
        {
            CheckConfigurationOperationValidity();
            SLGOutputDevice outputDevice;
            GetMuxDevice(_workingGraph, out outputDevice);
            if (outputDevice == null)
            {
                throw new InvalidOperationException();
            }

            string configuration;
            outputDevice.GetConfiguration(out configuration);
            string defConfig;
            outputDevice.DeviceType.GetConfiguration(out defConfig);
            PropertiesWindow propertiesWindow = new PropertiesWindow(
                configuration,
                defConfig, false);
            propertiesWindow.Title = "Multiplexer";
            propertiesWindow.Owner = Application.Current.MainWindow;

            if (propertiesWindow.ShowDialog() == true)
            {
                configuration = propertiesWindow.Configuration;
                if (outputDevice.SetConfiguration(outputDevice.Name, outputDevice.DeviceType, configuration) != HR.S_OK)
                {
                    throw new InvalidOperationException();
                }
            }
        }

        /// <summary>
        /// Counterpart for the send device RemultOutDev_pid. Accepted text goes to the NR graph's
        /// input, or to the splicer's input when splicing, and then to the base device.
        /// </summary>
        public void ConfigureInputProgramOutputDevice(bool bSplicing, uint pid, ref string configuration)
        {
            string outputDeviceName = string.Format("{0}_{1}", _cOutputDevicePrefix, pid);
            SLGOutputDevice outputDevice;
            GetOutputDeviceByName(_workingGraphName, outputDeviceName, out outputDevice);
            if (outputDevice == null)
            {
                throw new System.InvalidOperationException();
            }

            string defConfig;
            outputDevice.DeviceType.GetConfiguration(out defConfig);
            PropertiesWindow propertiesWindow = new PropertiesWindow(
                configuration,
                defConfig, false);
            propertiesWindow.Title = "Send to";
            propertiesWindow.Owner = Application.Current.MainWindow;

            if (propertiesWindow.ShowDialog() == true)
            {
                configuration = propertiesWindow.Configuration;
                if (!bSplicing)
                {
                    AutoConfigureNRGraph(pid, configuration);
                }
                else
                {
                    AutoConfigureSplGraph(pid, string.Empty, configuration);
                }
                if (outputDevice.SetConfiguration(outputDeviceName, outputDevice.DeviceType, configuration) != HR.S_OK)
                {
                    throw new System.InvalidOperationException();
                }
            }
        }

        /// <summary>
        /// Connects the receive device RemultInDev_pid to the multiplexer. For every program listed
        /// on that device, an input program "Program{pid}" using all streams is added, with an
        /// output program "OutProgram{pid}" on the multiplexer that is given pid and the first
        /// stream's PID.
        /// </summary>
        private void ConnectInputProgramInputDevice(uint pid)
        {
            CheckConfigurationOperationValidity();
            string inputDeviceName = string.Format("{0}_{1}", _cInputDevicePrefix, pid);
            SLGInputDevice inputDevice = null;
            GetInputDeviceByName(_workingGraphName, inputDeviceName, out inputDevice);
            if (inputDevice == null)
            {
                throw new InvalidOperationException();
            }

            // get output device
            SLGOutputDevice outputDeviceObj;
            GetMuxDevice(_workingGraph, out outputDeviceObj);
            if (outputDeviceObj == null)
            {
                throw new NullReferenceException();
            }

            IEnumerator<SLGProgram> programEnum = _workingGraph.GetProgramsEnumerator();
            programEnum.Reset();
            while (programEnum.MoveNext())
            {
                SLGProgram curProgram = programEnum.Current;
                // Every program whose input device is the receive device is connected, not only
                // the one with index pid, and all of them get the name "Program{pid}".
                if (curProgram.InputDevice.Name == inputDevice.Name)
                {
                    // get program streams
                    IEnumerator<SLGStream> streamsEnum = curProgram.GetStreamsEnumerator();
                    streamsEnum.Reset();
                    List<uint> pids = new List<uint>();
                    List<bool> useStreams = new List<bool>();
                    while (streamsEnum.MoveNext())
                    {
                        pids.Add(streamsEnum.Current.PID);
                        useStreams.Add(true);
                    }
                    SLGInputProgram inputProg;
                    inputDevice.AddInputProgram(string.Format("Program{0}", pid), curProgram.Index,
                        pids.ToArray(), useStreams.ToArray(), out inputProg);
                    if (inputProg != null)
                    {
                        inputProg.UpdateStreamsInfo();
                        SLGOutputProgram outputProg;
                        // The same PID array is passed for both PID lists of the output program;
                        // pids[0] needs at least one stream.
                        inputProg.AddOutputProgram(outputDeviceObj, pid, pids[0],
                            string.Format("OutProgram{0}",pid), string.Empty,
                            pids.ToArray(), pids.ToArray(), out outputProg);
                    }
                }
            }
        }

        /// <summary>
        /// Connects the demultiplexer's program pid to the send device RemultOutDev_pid, the first
        /// leg of the indirect path. It adds an input program using all streams on the
        /// demultiplexer and an output program on the send device. Throws when either device is
        /// missing or no session is open.
        /// </summary>
        private void ConnectInputProgramOutputDevice(uint pid)
        {
            CheckConfigurationOperationValidity();
            string outputDeviceName = string.Format("{0}_{1}", _cOutputDevicePrefix, pid);
            SLGOutputDevice outputDevice = null;
            GetOutputDeviceByName(_workingGraphName, outputDeviceName, out outputDevice);
            if (outputDevice == null)
            {
                throw new InvalidOperationException();
            }
           
            // get input device
            SLGInputDevice inputDeviceObj;
            GetDemuxDevice(_workingGraph, out inputDeviceObj);
            if (inputDeviceObj == null)
            {
                throw new NullReferenceException();
            }

            IEnumerator<SLGProgram> programEnum = _workingGraph.GetProgramsEnumerator();
            programEnum.Reset();
            while (programEnum.MoveNext())
            {
                SLGProgram curProgram = programEnum.Current;
                // Unlike the receive side, only the demultiplexer program whose Index equals pid
                // is connected.
                if (curProgram.InputDevice.Name == inputDeviceObj.Name && pid == curProgram.Index)
                {
                    // get program streams
                    IEnumerator<SLGStream> streamsEnum = curProgram.GetStreamsEnumerator();
                    streamsEnum.Reset();
                    List<uint> pids = new List<uint>();
                    List<bool> useStreams = new List<bool>();
                    while (streamsEnum.MoveNext())
                    {
                        pids.Add(streamsEnum.Current.PID);
                        useStreams.Add(true);
                    }
                    SLGInputProgram inputProg;
                    inputDeviceObj.AddInputProgram(string.Format("Program{0}", pid), curProgram.Index,
                        pids.ToArray(), useStreams.ToArray(), out inputProg);
                    if (inputProg != null)
                    {
                        inputProg.UpdateStreamsInfo();
                        SLGOutputProgram outputProg;
                        inputProg.AddOutputProgram(outputDevice, curProgram.Index, pids[0],
                            string.Format("OutProgram{0}", pid), string.Empty,
                            pids.ToArray(), pids.ToArray(), out outputProg);
                    }
                }
            }
        }

        /// <summary>
        /// Opens _workingGraph for configuration and sets IsEditMode. Does nothing when already in
        /// edit mode, and also when the server or graph can't be found; IsEditMode then stays false
        /// and later configuration calls throw. The graph is fetched again and updated first, so
        /// _workingGraph is current.
        /// </summary>
        public void BeginConfigure()
        {
            CheckOperationValidity();
            if (!IsEditMode)
            {
                SLGServer server;
                _schedulerDesc.Scheduler.GetServer(WorkingServerName, out server);
                if (server != null)
                {
                    server.UpdateGraphs();
                    server.GetGraphByName(WorkingGraphName, out _workingGraph);
                    if (_workingGraph != null)
                    {
                        _workingGraph.Update();
                        if (_workingGraph.BeginConfigure() != HR.S_OK)
                        {
                            throw new InvalidOperationException("_workingGraph.BeginConfigure() != HR.S_OK");
                        }
                        IsEditMode = true;
                    }
                }
            }
        }

        /// <summary>
        /// Closes the session, saving when bSave is true. IsEditMode is cleared before throwing
        /// when the graph's EndConfigure fails, so a failed end still leaves edit mode. Without
        /// edit mode the call does nothing.
        /// </summary>
        public void EndConfigure(bool bSave)
        {
            if (IsEditMode)
            {
                CheckOperationValidity();
                if (_workingGraph.EndConfigure(bSave) != HR.S_OK)
                {
                    IsEditMode = false;
                    throw new InvalidOperationException("_workingGraph.EndConfigure(bSave) != HR.S_OK");
                }
                IsEditMode = false;
            }
        }

        /// <summary>
        /// Asks the server to parse the programs of the open base graph; any result other than S_OK
        /// throws.
        /// </summary>
        public void ParseProgram()
        {
            CheckConfigurationOperationValidity();
            if (_workingGraph.ParseProgram() != HR.S_OK)
            {
                throw new InvalidOperationException("Unable to parse program");
            }
        }

        public void Connect()
        {
            _schedulerDesc.Connect();
        }

        /// <summary>
        /// Clears the cached device types and programs, since they describe the connection that
        /// just ended.
        /// </summary>
        public void Disconnect()
        {
            _schedulerDesc.Disconnect();
            _inputDeviceTypes.Clear();
            _outputDeviceTypes.Clear();
            _programs.Clear();
        }

        /// <summary>
        /// Picks a server if needed, refreshes the device types, then adopts the existing base
        /// graph, rebuilds it when its multiplexer or demultiplexer doesn't match the saved names,
        /// or creates it. Rebuilding and creating ask for the device types, delete all processing
        /// graphs and tasks of this instance, and leave the graph open with IsEditMode true.
        /// Returns false when a device dialog is refused.
        /// </summary>
        public bool LoadGraph()
        {
            if (!_schedulerDesc.Scheduler.IsConnected)
            {
                throw new InvalidOperationException(StringResources.DeviceManager_NotConnected);
            }
            // Falls back to the first listed server; FillServersList must have run for this to
            // pick anything.
            if (string.IsNullOrEmpty(WorkingServerName) && _serverNames.Count > 0)
            {
                WorkingServerName = _serverNames[0];
            }

            // The device type lists must be filled before AddDemuxer, AddMuxer and the per-program
            // device methods, which search them.
            UpdateOutputDeviceTypes();
            UpdateInputDeviceTypes();

            // GetWorkingGraph also sets _workingGraphName and _workingGraph when the graph exists.
            if (GetWorkingGraph())
            {
                // the graph uses by remultiplexer exists, so check it, create task if necessary
                CreateWorkingTask();
                // CheckWorkingGraph looks for the multiplexer and demultiplexer under the saved
                // names; a graph that passes keeps its programs and configuration.
                if(CheckWorkingGraph())
                {
                    LoadCurrentConfiguration();
                }
                else
                {
                    // A rebuilt graph starts with no programs, so every processing graph and task
                    // of this instance is deleted after the types are chosen.
                    SelectMuxType();
                    DeleteAllProcessingGraphs();
                    DeleteAllProcessingTasks();

                    BeginConfigure();
                    // correct the graph
                    ClearWorkingGraph();
                    // After ClearWorkingGraph both devices are gone, so CorrectWorkingGraph asks
                    // for and adds both.
                    if (!CorrectWorkingGraph())
                    {
                        EndConfigure(false);
                        return false;
                    }
                    // The graph is refreshed and parsed again after the demultiplexer is added.
                    // The multiplexer rate is then copied from the demultiplexer's statistics, and
                    // the program list is rebuilt, which connects unconnected programs directly.
                    _workingGraph.Update();
                    _workingGraph.ParseProgram();
                    SetMuxDataRate();
                    UpdatePrograms();
                }
            }
            else
            {
                // create graph for remultiplexing
                SelectMuxType();
                DeleteAllProcessingGraphs();
                DeleteAllProcessingTasks();

                // Creating the graph sets _workingGraphName, the task is made for it, and
                // BeginConfigure then loads _workingGraph.
                CreateWorkingGraph();
                CreateWorkingTask();
                BeginConfigure();

                if (!AddDemuxer())
                {
                    EndConfigure(false);
                    return false;
                }

                if (!AddMuxer())
                {
                    EndConfigure(false);
                    return false;
                }

                // Programs must be parsed before ConnectInOutDevices lists and connects them;
                // every program starts on the direct path.
                ParseProgram();
                // by default - direct connection
                ConnectInOutDevices();
                // The data rate is copied after the programs are connected, and UpdatePrograms
                // then fills Programs for the UI.
                SetMuxDataRate();
                UpdatePrograms();

            }
            return true;
        }

        /// <summary>
        /// Refills ServerNames from the scheduler; entries that aren't SLGServer are skipped.
        /// Throws when not connected.
        /// </summary>
        public void FillServersList()
        {
            if (!_schedulerDesc.Scheduler.IsConnected)
            {
                throw new InvalidOperationException(StringResources.DeviceManager_NotConnected);
            }
            _serverNames.Clear();
            IEnumerator schedulerEnum;
            _schedulerDesc.Scheduler.GetServersEnumerator(out schedulerEnum);
            if (schedulerEnum != null)
            {
                schedulerEnum.Reset();
                while (schedulerEnum.MoveNext())
                {
                    SLGServer server = schedulerEnum.Current as SLGServer;
                    if (server != null)
                    {
                        _serverNames.Add(server.Name);
                    }
                }
            }
        }

        /// <summary>
        /// Makes sure the base graph has a task of the same name holding it. An existing task is
        /// kept; when AddGraph fails on a new task, that task is deleted and the call throws.
        /// </summary>
        public void CreateWorkingTask()
        {
            CheckOperationValidity();
            SLGServer server;
            _schedulerDesc.Scheduler.GetServer(WorkingServerName, out server);
            if (server != null)
            {
                server.UpdateGraphs();
                SLGGraph workingGraph;
                server.GetGraphByName(WorkingGraphName, out workingGraph);
                if (workingGraph != null)
                {
                    _schedulerDesc.Scheduler.UpdateTaskList();
                    SLGTask workingTask;
                    _schedulerDesc.Scheduler.GetTask(WorkingGraphName, out workingTask);
                    if (workingTask == null)
                    {
                        _schedulerDesc.Scheduler.CreateTask(WorkingGraphName, out workingTask);
                        if (workingTask != null && workingTask.AddGraph(workingGraph) != HR.S_OK)
                        {
                            _schedulerDesc.Scheduler.DeleteTask(WorkingGraphName);
                            throw new InvalidOperationException();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Unschedules and deletes the base task when the base graph exists; the graph itself
        /// stays.
        /// </summary>
        public void DeleteWorkingTask()
        {
            CheckOperationValidity();
            SLGServer server;
            _schedulerDesc.Scheduler.GetServer(WorkingServerName, out server);
            if (server != null)
            {
                server.UpdateGraphs();
                SLGGraph workingGraph;
                server.GetGraphByName(WorkingGraphName, out workingGraph);
                if (workingGraph != null)
                {
                    _schedulerDesc.Scheduler.UpdateTaskList();
                    StopWorkingTask();
                    _schedulerDesc.Scheduler.DeleteTask(WorkingGraphName);
                }
            }
        }

        public void StartWorkingTask()
        {
            StartTaskInternal(WorkingGraphName);
        }

        /// <summary>
        /// Schedules the task named taskName at most once. It does nothing when the graph is
        /// missing, throws when the graph exists without a task, and returns when the task is
        /// already scheduled. Otherwise it adds the task with DateTime.MinValue for both times, and
        /// StateThread then reports it from that schedule entry.
        /// </summary>
        private void StartTaskInternal(string taskName)
        {
            CheckOperationValidity();
            SLGServer server;
            _schedulerDesc.Scheduler.GetServer(WorkingServerName, out server);
            if (server != null)
            {
                server.UpdateGraphs();
                SLGGraph graph;
                server.GetGraphByName(taskName, out graph);
                if (graph != null)
                {
                    _schedulerDesc.Scheduler.UpdateTaskList();
                    SLGTask slgTask;
                    _schedulerDesc.Scheduler.GetTask(taskName, out slgTask);
                    if (slgTask == null)
                    {
                        throw new InvalidOperationException("Unable to start task");
                    }
                    IEnumerator<SLGScheduleTask> taskEnum = _schedulerDesc.Scheduler.Schedule.GetTaskEnumerator();
                    if (taskEnum == null)
                    {
                        throw new NullReferenceException();
                    }
                    taskEnum.Reset();
                    // The schedule is scanned by task name, so the same task is never added twice.
                    while (taskEnum.MoveNext())
                    {
                        if (taskEnum.Current != null)
                            if (taskEnum.Current.Task.Name == slgTask.Name)
                            {
                                return;
                            }
                    }
                    SLGScheduleTask scheduleTask;
                    if (_schedulerDesc.Scheduler.Schedule.AddTask(slgTask, DateTime.MinValue, DateTime.MinValue, false, out scheduleTask) != HR.S_OK)
                    {
                        throw new InvalidOperationException("Unable to add task into schedule");
                    }
                }
            }
        }

        /// <summary>
        /// Removes the named task's entry from the schedule. A missing graph, task, enumerator or
        /// entry makes it do nothing. It checks the connection and the server itself instead of
        /// calling CheckOperationValidity, so it needs no working graph name.
        /// </summary>
        private void StopTaskInternal(string taskName)
        {
            if (!_schedulerDesc.Scheduler.IsConnected)
            {
                throw new InvalidOperationException(StringResources.DeviceManager_NotConnected);
            }
            if (string.IsNullOrEmpty(WorkingServerName))
            {
                throw new InvalidOperationException("string.IsNullOrEmpty(this.WorkingServerName)");
            }
            SLGServer server;
            _schedulerDesc.Scheduler.GetServer(WorkingServerName, out server);
            if (server != null)
            {
                server.UpdateGraphs();
                SLGGraph graph;
                server.GetGraphByName(taskName, out graph);
                if (graph != null)
                {
                    _schedulerDesc.Scheduler.UpdateTaskList();
                    SLGTask slgTask;
                    _schedulerDesc.Scheduler.GetTask(taskName, out slgTask);
                    if (slgTask == null)
                    {
                        return;
                    }
                    IEnumerator<SLGScheduleTask> taskEnum = _schedulerDesc.Scheduler.Schedule.GetTaskEnumerator();
                    if (taskEnum == null)
                    {
                        return;
                    }
                    taskEnum.Reset();
                    SLGScheduleTask schedulerTask = null;
                    while (taskEnum.MoveNext())
                    {
                        if (taskEnum.Current != null)
                            if (taskEnum.Current.Task.Name == slgTask.Name)
                            {
                                schedulerTask = taskEnum.Current;
                                break;
                            }
                    }
                    if (schedulerTask != null)
                    {
                        _schedulerDesc.Scheduler.Schedule.RemoveTask(schedulerTask);
                    }
                }
            }
        }

        public void StopWorkingTask()
        {
            StopTaskInternal(WorkingGraphName);
        }

        /// <summary>
        /// Shows the type and name dialog. On a true result the four values are taken over;
        /// otherwise the current ones stay. Nothing is saved to the registry here.
        /// </summary>
        public void SelectMuxType()
        {
            MuxTypeWindow muxTypeWindow = new MuxTypeWindow(this);
            muxTypeWindow.Owner = Application.Current.MainWindow;
            if (muxTypeWindow.ShowDialog() == true)
            {
                _muxType = muxTypeWindow.MuxType;
                _demuxType = muxTypeWindow.DemuxType;
                _muxName = muxTypeWindow.MuxName;
                _demuxName = muxTypeWindow.DemuxName;
            }
        }

        /// <summary>
        /// Throws when not connected or no server is set. An existing graph of that name is reused,
        /// and a failed CreateGraph throws.
        /// </summary>
        public void CreateWorkingGraph()
        {
            if (!_schedulerDesc.Scheduler.IsConnected)
            {
                throw new InvalidOperationException(StringResources.DeviceManager_NotConnected);
            }
            if (string.IsNullOrEmpty(WorkingServerName))
            {
                throw new InvalidOperationException();
            }
            SLGServer server;
            _schedulerDesc.Scheduler.GetServer(WorkingServerName, out server);
            if (server != null)
            {
                // Gives "SLMultiplexer{index}_Graph". GetWorkingGraph finds it again by this
                // name.
                _workingGraphName = string.Format("{0}{1}_{2}", _cGraphPrefix, App.s_remuxerInd, "Graph");
                server.UpdateGraphs();
                SLGGraph workingGraph;
                server.GetGraphByName(_workingGraphName, out workingGraph);
                if (workingGraph != null)
                {
                    // An existing graph counts as success; _workingGraphName is already set, so
                    // the later lookups find it.
                    return;
                }
                if (server.CreateGraph(_workingGraphName, out workingGraph) != HR.S_OK)
                {
                    throw new InvalidOperationException();
                }
            }
        }

        /// <summary>
        /// Removes every input device from the open base graph. The list is copied first so the
        /// graph's device collection isn't changed while being enumerated.
        /// </summary>
        private void RemoveInputDevices()
        {
            CheckConfigurationOperationValidity();
            List<SLGInputDevice> objectsToDelete = new List<SLGInputDevice>();
            IEnumerator<SLGInputDevice> devicesEnum = _workingGraph.GetInputDevicesEnumerator();
            while (devicesEnum.MoveNext())
            {
                objectsToDelete.Add(devicesEnum.Current);
            }
            foreach (SLGInputDevice inputDevice in objectsToDelete)
            {
                _workingGraph.RemoveInputDevice(inputDevice);
            }
        }

        private void RemoveOutputDevices()
        {
            CheckConfigurationOperationValidity();
            List<SLGOutputDevice> objectsToDelete = new List<SLGOutputDevice>();
            IEnumerator<SLGOutputDevice> devicesEnum = _workingGraph.GetOutputDevicesEnumerator();
            while (devicesEnum.MoveNext())
            {
                objectsToDelete.Add(devicesEnum.Current);
            }
            foreach (SLGOutputDevice inputDevice in objectsToDelete)
            {
                _workingGraph.RemoveOutputDevice(inputDevice);
            }
        }

        /// <summary>
        /// Empties the open base graph of all devices, including any per-program devices. LoadGraph
        /// uses it before re-adding the demultiplexer and multiplexer.
        /// </summary>
        public void ClearWorkingGraph()
        {
            RemoveInputDevices();
            RemoveOutputDevices();
        }

        /// <summary>
        /// Adds a demultiplexer, then parses programs, and adds a multiplexer, each only where
        /// GetDemuxDevice or GetMuxDevice finds none. Returns false when an add is refused.
        /// </summary>
        public bool CorrectWorkingGraph()
        {
            CheckConfigurationOperationValidity();
            SLGInputDevice inputDevice;
            GetDemuxDevice(_workingGraph, out inputDevice);
            if (inputDevice == null)
            {
                if (!AddDemuxer())
                {
                    return false;
                }
                ParseProgram();
            }
            SLGOutputDevice ouputDevice;
            GetMuxDevice(_workingGraph, out ouputDevice);
            if (ouputDevice == null)
            {
                if (!AddMuxer())
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// True only when the base graph exists with a multiplexer and a demultiplexer whose type
        /// names equal _muxName and _demuxName. Throws when the server is missing. Unlike
        /// GetWorkingGraph, it doesn't refresh the server's graph list first.
        /// </summary>
        public bool CheckWorkingGraph()
        {
            CheckOperationValidity();
            SLGGraph graph;
            SLGServer server;
            _schedulerDesc.Scheduler.GetServer(WorkingServerName, out server);
            if (server == null)
            {
                throw new InvalidOperationException("server == null");
            }
            server.GetGraphByName(_workingGraphName, out graph);
            if (graph == null)
            {
                return false;
            }
            graph.Update();

            SLGOutputDevice muxDevice;
            GetMuxDevice(graph, out muxDevice);
            if (muxDevice == null)
            {
                return false;
            }

            SLGInputDevice demuxDevice;
            GetDemuxDevice(graph, out demuxDevice);
            if (demuxDevice == null)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Unschedules and deletes the base task before deleting the base graph.
        /// </summary>
        public void DeleteWorkingGraph()
        {
            CheckOperationValidity();
            DeleteWorkingTask();
            SLGServer server;
            _schedulerDesc.Scheduler.GetServer(WorkingServerName, out server);
            if (server != null)
            {
                server.UpdateGraphs();
                server.DeleteGraph(_workingGraphName);
            }
        }

        /// <summary>
        /// Finds the base graph by its exact name and caches it in _workingGraph and
        /// _workingGraphName. Returns false without throwing when no server is set. When nothing
        /// matches, _workingGraphName becomes null, so CheckOperationValidity fails until
        /// CreateWorkingGraph runs.
        /// </summary>
        public bool GetWorkingGraph()
        {
            if (!_schedulerDesc.Scheduler.IsConnected)
            {
                throw new InvalidOperationException(StringResources.DeviceManager_NotConnected);
            }
            if (string.IsNullOrEmpty(WorkingServerName))
            {
                return false;
            }
            SLGServer server;
            _schedulerDesc.Scheduler.GetServer(WorkingServerName, out server);
            if (server != null)
            {
                server.UpdateGraphs();
                IEnumerator graphEnum;
                if (server.GetGraphsEnumerator(out graphEnum) != HR.S_OK)
                {
                    throw new InvalidOperationException("server.GetGraphsEnumerator(out graphEnums) != HR.S_OK");
                }
                graphEnum.Reset();
                while (graphEnum.MoveNext())
                {
                    SLGGraph graph = graphEnum.Current as SLGGraph;
                    // Only the graph named as CreateWorkingGraph names it is taken.
                    if (graph != null && graph.Name == string.Format("{0}{1}_{2}", _cGraphPrefix, App.s_remuxerInd, "Graph"))
                    {
                        _workingGraphName = graph.Name;
                        _workingGraph = graph;
                        return true;
                    }
                }
            }

            _workingGraphName = null;

            return false;
        }

        /// <summary>
        /// Adds the demultiplexer of the saved type name to the open graph after a dialog seeded
        /// with the type's default configuration. GetDemuxDevice later finds it by its type's
        /// display name. Returns false when the type isn't listed, the dialog isn't accepted or
        /// adding fails.
        /// </summary>
        public bool AddDemuxer()
        {
            CheckConfigurationOperationValidity();
            SLGDeviceType inputDeviceType;
            GetDemuxerDeviceType(out inputDeviceType);
            if (inputDeviceType == null)
            {
                return false;
            }
            string configuration;
            inputDeviceType.GetConfiguration(out configuration);
            // The type's default configuration is passed as both the starting text and the
            // default.
            PropertiesWindow propertiesWindow = new PropertiesWindow(configuration, configuration, false);
            propertiesWindow.Title = "Demultiplexer";
            propertiesWindow.Owner = Application.Current.MainWindow;

            if (propertiesWindow.ShowDialog() == true)
            {
                configuration = propertiesWindow.Configuration;
                SLGInputDevice inputDevice;
                // The device is named after the type's display name.
                if (_workingGraph.AddInputDevice(inputDeviceType, inputDeviceType.DisplayName, configuration, out inputDevice) != HR.S_OK)
                {
                    return false;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Multiplexer counterpart of AddDemuxer, using _muxName and the output type list.
        /// </summary>
        public bool AddMuxer()
        {
            CheckConfigurationOperationValidity();
            SLGDeviceType outputDeviceType;
            GetMuxerDeviceType(out outputDeviceType);
            if (outputDeviceType == null)
            {
                return false;
            }
            string configuration;
            outputDeviceType.GetConfiguration(out configuration);
            PropertiesWindow propertiesWindow = new PropertiesWindow(configuration, configuration, false);
            propertiesWindow.Title = "Multiplexer";
            propertiesWindow.Owner = Application.Current.MainWindow;

            if (propertiesWindow.ShowDialog() == true)
            {
                configuration = propertiesWindow.Configuration;
                SLGOutputDevice outputDevice;
                if (_workingGraph.AddOutputDevice(outputDeviceType, outputDeviceType.DisplayName, configuration, out outputDevice) != HR.S_OK)
                {
                    return false;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Adds the send device deviceName from the raw TS output type unless a device of that name
        /// already exists, which counts as success. The dialog starts from the InputProgram's
        /// stored OutputDeviceConfig when there is one, else from the type's default, which is also
        /// passed as the default.
        /// </summary>
        private bool AddInputProgramOutputDevice(string deviceName, InputProgram inputProgram)
        {
            CheckConfigurationOperationValidity();
            SLGOutputDevice outputDeviceObj;
            GetOutputDeviceByName(_workingGraphName, deviceName, out outputDeviceObj);
            if (outputDeviceObj != null)
            {
                return true;
            }
            SLGDeviceType outputDeviceType = null;
            foreach (SLGDeviceType curDeviceType in OutputDeviceTypes)
            {
                // Type, subtype and display name must all match here, compared exactly, unlike the
                // case-insensitive IsOutputRawTsDeviceType.
                if (curDeviceType.DeviceType == _cOutputRawTsDeviceType && 
                    curDeviceType.DeviceSubtype == _cOutputRawTsDeviceSubtype && 
                    curDeviceType.DisplayName == _cOutputRawTsDeviceName)
                {
                    outputDeviceType = curDeviceType;
                    break;
                }
            }
            if (outputDeviceType == null)
            {
                return false;
            }
            string defConfiguration = null;
            outputDeviceType.GetConfiguration(out defConfiguration);
            string configuration = defConfiguration;
            if (inputProgram != null && !string.IsNullOrEmpty(inputProgram.OutputDeviceConfig))
            {
                configuration = inputProgram.OutputDeviceConfig;
            }
            PropertiesWindow propertiesWindow = new PropertiesWindow(configuration, defConfiguration, false);
            propertiesWindow.Title = "Send to";
            propertiesWindow.Owner = Application.Current.MainWindow;

            if (propertiesWindow.ShowDialog() == true)
            {
                configuration = propertiesWindow.Configuration;
                if (_workingGraph.AddOutputDevice(outputDeviceType, deviceName, configuration, out outputDeviceObj) != HR.S_OK)
                {
                    return false;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Receive-device counterpart of AddInputProgramOutputDevice, using the raw TS input type
        /// and InputDeviceConfig.
        /// </summary>
        private bool AddInputProgramInputDevice(string deviceName, InputProgram inputProgram)
        {
            CheckConfigurationOperationValidity();
            SLGInputDevice inputDeviceObj = null;
            GetInputDeviceByName(_workingGraphName, deviceName, out inputDeviceObj);
            if (inputDeviceObj != null)
            {
                return true;
            }
            SLGDeviceType inputDeviceType = null;
            foreach (SLGDeviceType curDeviceType in InputDeviceTypes)
            {
                if (IsInputRawTsDeviceType(curDeviceType))
                {
                    inputDeviceType = curDeviceType;
                    break;
                }
            }
            if (inputDeviceType == null)
            {
                return false;
            }
            string defConfiguration = null;
            inputDeviceType.GetConfiguration(out defConfiguration);
            string configuration = defConfiguration;
            if (inputProgram != null && !string.IsNullOrEmpty(inputProgram.InputDeviceConfig))
            {
                configuration = inputProgram.InputDeviceConfig;
            }
            PropertiesWindow propertiesWindow = new PropertiesWindow(configuration, defConfiguration, false);
            propertiesWindow.Title = "Receive from";
            propertiesWindow.Owner = Application.Current.MainWindow;

            if (propertiesWindow.ShowDialog() == true)
            {
                configuration = propertiesWindow.Configuration;
                if (_workingGraph != null)
                {
                    if (_workingGraph.AddInputDevice(inputDeviceType, deviceName, configuration, out inputDeviceObj) != HR.S_OK)
                    {
                        return false;
                    }
                    // ListProgram runs on the graph right after the device is added, before
                    // ConnectInputProgramInputDevice walks the graph's program list for programs
                    // on this device.
                    _workingGraph.ListProgram();
                    return true;
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// Finds the multiplexer type among the output types by type, subtype and display name
        /// exactly equal to _muxName. The out parameter stays null when none matches.
        /// </summary>
        private void GetMuxerDeviceType(out SLGDeviceType inputDeviceType)
        {
            inputDeviceType = null;
            string name = _muxName;
            foreach (SLGDeviceType curDeviceType in _outputDeviceTypes)
            {
                if (curDeviceType.DeviceType == _cOutputMuxDeviceType &&
                    curDeviceType.DeviceSubtype == _cOutputMuxDeviceSubtype &&
                    string.Compare(curDeviceType.DisplayName, name) == 0)
                {
                    inputDeviceType = curDeviceType;
                    break;
                }
            }
        }

        /// <summary>
        /// Demultiplexer counterpart; the display name comparison here ignores case.
        /// </summary>
        private void GetDemuxerDeviceType(out SLGDeviceType inputDeviceType)
        {
            inputDeviceType = null;
            string name = _demuxName;
            foreach (SLGDeviceType curDeviceType in _inputDeviceTypes)
            {
                if (curDeviceType.DeviceType == _cInputDemuxDeviceType &&
                    curDeviceType.DeviceSubtype == _cInputDemuxDeviceSubtype &&
                    string.Compare(curDeviceType.DisplayName, name, true) == 0)
                {
                    inputDeviceType = curDeviceType;
                    break;
                }
            }
        }

        /// <summary>
        /// Returns a device's current configuration and its type's default; both are null when the
        /// device isn't found.
        /// </summary>
        public void GetInputDeviceConfiguration(string graphName, string deviceName, out string configuration, out string defaultConfiguration)
        {
            defaultConfiguration = null;
            configuration = null;
            SLGInputDevice inputDevice;
            GetInputDeviceByName(graphName, deviceName, out inputDevice);
            if (inputDevice != null)
            {
                inputDevice.GetConfiguration(out configuration);
                inputDevice.DeviceType.GetConfiguration(out defaultConfiguration);
            }
        }

        /// <summary>
        /// Applies configuration to the named input device. A missing device is ignored, and a
        /// failed set throws.
        /// </summary>
        public void SetInputDeviceConfiguration(string graphName, string deviceName, string configuration)
        {
            SLGInputDevice inputDevice;
            GetInputDeviceByName(graphName, deviceName, out inputDevice);
            if (inputDevice != null)
            {
                if (inputDevice.SetConfiguration(inputDevice.Name, inputDevice.DeviceType, configuration) != HR.S_OK)
                {
                    throw new InvalidOperationException("Unable to set device configuration");
                }
            }
        }

        public void GetOutputDeviceConfiguration(string graphName, string deviceName, out string configuration, out string defaultConfiguration)
        {
            defaultConfiguration = null;
            configuration = null;
            SLGOutputDevice outputDevice;
            GetOutputDeviceByName(graphName, deviceName, out outputDevice);
            if (outputDevice != null)
            {
                outputDevice.GetConfiguration(out configuration);
                outputDevice.DeviceType.GetConfiguration(out defaultConfiguration);
            }
        }

        public void SetOutputDeviceConfiguration(string graphName, string deviceName, string configuration)
        {
            SLGOutputDevice outputDevice;
            GetOutputDeviceByName(graphName, deviceName, out outputDevice);
            if (outputDevice != null)
            {
                if (outputDevice.SetConfiguration(outputDevice.Name, outputDevice.DeviceType, configuration) != HR.S_OK)
                {
                    throw new InvalidOperationException("Unable to set device configuration");
                }
            }
        }

        /// <summary>
        /// Finds an input device by exact name in a graph of the working server. It uses the
        /// server's present graph list without refreshing it, and device stays null when the graph
        /// or device is missing. CheckOperationValidity must pass even when graphName names a
        /// processing graph.
        /// </summary>
        public void GetInputDeviceByName(string graphName, string deviceName, out SLGInputDevice device)
        {
            device = null;
            CheckOperationValidity();
            SLGServer server;
            this.SchedulerDesc.Scheduler.GetServer(WorkingServerName, out server);
            if (server != null)
            {
                SLGGraph graph;
                server.GetGraphByName(graphName, out graph);
                if (graph != null)
                {
                    IEnumerator deviceEnum;
                    if (graph.GetInputDevicesEnumerator(out deviceEnum) != HR.S_OK)
                    {
                        throw new InvalidOperationException();
                    }
                    deviceEnum.Reset();
                    while (deviceEnum.MoveNext())
                    {
                        SLGInputDevice inputDevice = deviceEnum.Current as SLGInputDevice;
                        if (inputDevice != null && inputDevice.Name == deviceName)
                        {
                            device = inputDevice;
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Output-device counterpart of GetInputDeviceByName, using the generic enumerator; it also
        /// leaves the server's graph list unrefreshed.
        /// </summary>
        public void GetOutputDeviceByName(string graphName, string deviceName, out SLGOutputDevice device)
        {
            device = null;
            CheckOperationValidity();
            SLGServer server;
            this.SchedulerDesc.Scheduler.GetServer(WorkingServerName, out server);
            if (server != null)
            {
                SLGGraph graph;
                server.GetGraphByName(graphName, out graph);
                if (graph != null)
                {
                    IEnumerator<SLGOutputDevice> deviceEnum = graph.GetOutputDevicesEnumerator();
                    deviceEnum.Reset();
                    while (deviceEnum.MoveNext())
                    {
                        if (deviceEnum.Current != null && deviceEnum.Current.Name == deviceName)
                        {
                            device = deviceEnum.Current;
                            return;
                        }
                    }
                }
            }
        }

        #region helpers

        /// <summary>
        /// Type and subtype alone decide, ignoring case; any display name passes, so every
        /// demultiplexer variant on the server is listed.
        /// </summary>
        private bool IsInputASINETDemuxDeviceType(SLGDeviceType deviceType)
        {
            if (deviceType == null	||
                string.Compare(deviceType.DeviceType, _cInputDemuxDeviceType, true) != 0 ||
                string.Compare(deviceType.DeviceSubtype, _cInputDemuxDeviceSubtype, true) != 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// All three parts must match, ignoring case, so only the one raw TS input type is taken.
        /// </summary>
        private bool IsInputRawTsDeviceType(SLGDeviceType deviceType)
        {
            if (deviceType != null &&
                string.Compare(deviceType.DeviceType, _cInputRawTsDeviceType, true) == 0 &&
                string.Compare(deviceType.DeviceSubtype, _cInputRawTsDeviceSubtype, true) == 0 &&
                string.Compare(deviceType.DisplayName, _cInputRawTsDeviceName, true) == 0)
            {
                return true;
            }
            return false;
        }

        #endregion

        /// <summary>
        /// Refills InputDeviceTypes with the server's raw TS input types and demultiplexer types.
        /// Throws when not connected, and returns without clearing the list when no server is set.
        /// </summary>
        public void UpdateInputDeviceTypes()
        {
            if (!_schedulerDesc.Scheduler.IsConnected)
            {
                throw new InvalidOperationException(StringResources.DeviceManager_NotConnected);
            }
            if (string.IsNullOrEmpty(WorkingServerName))
            {
                return;
            }
            _inputDeviceTypes.Clear();
            SLGServer server;
            _schedulerDesc.Scheduler.GetServer(WorkingServerName, out server);
            if (server != null)
            {
                server.UpdateInputDevices();
                server.UpdateGraphs();
                IEnumerator deviceEnum;
                if (server.GetInputDevicesEnumenator(out deviceEnum) != HR.S_OK)
                {
                    throw new InvalidOperationException();
                }
                deviceEnum.Reset();
                while (deviceEnum.MoveNext())
                {
                    SLGDeviceType deviceType = deviceEnum.Current as SLGDeviceType;
                    if (IsInputRawTsDeviceType(deviceType) ||
                        IsInputASINETDemuxDeviceType(deviceType))
                    {
                        _inputDeviceTypes.Add(deviceType);
                    }
                }
            }
        }

        /// <summary>
        /// Finds the input program with the given Index on a device; inputProgram stays null when
        /// there is none.
        /// </summary>
        private void GetInputProgramByIndex(SLGInputDevice inputDevice, uint index, out SLGInputProgram inputProgram)
        {
            inputProgram = null;
            IEnumerator<SLGInputProgram> programEnum = inputDevice.GetInputProgramsEnumerator();
            if (programEnum != null)
            {
                programEnum.Reset();
                while (programEnum.MoveNext())
                {
                    if (programEnum.Current != null)
                        if (programEnum.Current.Index == index)
                        {
                            inputProgram = programEnum.Current;
                            return;
                        }
                }
            }
        }

        /// <summary>
        /// Checks that both per-program devices of program.Index exist. When one is missing, both
        /// are removed together with the input program, the program is reconnected directly, and
        /// false is returned. An open session is required.
        /// </summary>
        private bool CheckIndirectConnection(SLGProgram program)
        {
            string inputDeviceName = string.Format("{0}_{1}", _cInputDevicePrefix, program.Index);
            string outputDeviceName = string.Format("{0}_{1}", _cOutputDevicePrefix, program.Index);
            SLGInputDevice inputDevice;
            GetInputDeviceByName(_workingGraphName, inputDeviceName, out inputDevice);
            if (inputDevice == null)
            {
                RemoveInputProgramDevices(program.Index);
                ConnectDirect(program);
                return false;
            }
            SLGOutputDevice outputDevice;
            GetOutputDeviceByName(_workingGraphName, outputDeviceName, out outputDevice);
            if (outputDevice == null)
            {
                RemoveInputProgramDevices(program.Index);
                ConnectDirect(program);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Read-only version: reports whether both per-program devices exist without changing
        /// anything, so it suits a running graph.
        /// </summary>
        private bool CheckIndirectConnection(SLGInputProgram program)
        {
            string inputDeviceName = string.Format("{0}_{1}", _cInputDevicePrefix, program.Index);
            string outputDeviceName = string.Format("{0}_{1}", _cOutputDevicePrefix, program.Index);
            SLGInputDevice inputDevice;
            GetInputDeviceByName(_workingGraphName, inputDeviceName, out inputDevice);
            if (inputDevice == null)
            {
                return false;
            }
            SLGOutputDevice outputDevice;
            GetOutputDeviceByName(_workingGraphName, outputDeviceName, out outputDevice);
            if (outputDevice == null)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Reads the current configurations of RemultInDev_pid and RemultOutDev_pid; each stays
        /// null when its device is missing.
        /// </summary>
        private void GetInputProgramDevicesConfig(uint pid, out string inputDeviceConfig, out string outputDeviceConfig)
        {
            inputDeviceConfig = null;
            outputDeviceConfig = null;
            inputDeviceConfig = null;
            outputDeviceConfig = null;
            string inputDeviceName = string.Format("{0}_{1}", _cInputDevicePrefix, pid);
            string outputDeviceName = string.Format("{0}_{1}", _cOutputDevicePrefix, pid);
            SLGInputDevice inputDevice;
            GetInputDeviceByName(_workingGraphName, inputDeviceName, out inputDevice);
            if (inputDevice != null)
            {
                inputDevice.GetConfiguration(out inputDeviceConfig);
            }
            SLGOutputDevice outputDevice;
            GetOutputDeviceByName(_workingGraphName, outputDeviceName, out outputDevice);
            if (outputDevice != null)
            {
                outputDevice.GetConfiguration(out outputDeviceConfig);
            }
        }

        /// <summary>
        /// Rebuilds Programs from the stored base graph. A running graph is read as it is. A
        /// stopped one is opened, parsed and scanned, and processing graphs and tasks are brought
        /// into line: direct programs lose theirs, and indirect ones with missing or incomplete
        /// graphs get them recreated. The session always ends with EndConfigure(false), and an
        /// exception stops the scan with the programs found so far.
        /// </summary>
        public void LoadCurrentConfiguration()
        {
            CheckOperationValidity();
            _programs.Clear();
            SLGGraph graphObj;
            SLGServer server;
            _schedulerDesc.Scheduler.GetServer(WorkingServerName, out server);
            if (server == null)
            {
                throw new InvalidOperationException();
            }
            server.GetGraphByName(_workingGraphName, out graphObj);
            if (graphObj == null)
            {
                throw new InvalidOperationException();
            }
            graphObj.Update();
            // A running graph goes through UpdateProgramsOnWorkingGraph, which needs IsEditMode
            // and _workingGraph to pass CheckConfigurationOperationValidity.
            if (graphObj.State == SLGGraphState.Running)
            {
                UpdateProgramsOnWorkingGraph();
            }
            else
            {
                // BeginConfigure is called on the graph object directly, so IsEditMode and
                // _workingGraph don't change.
                if (graphObj.BeginConfigure() == HR.S_OK)
                {
                    try
                    {
                        graphObj.ParseProgram();
                        SLGInputDevice demuxDevice;
                        GetDemuxDevice(graphObj, out demuxDevice);
                        SLGOutputDevice muxDevice;
                        GetMuxDevice(graphObj, out muxDevice);

                        IEnumerator<SLGInputProgram> programEnum = demuxDevice.GetInputProgramsEnumerator();
                        if (programEnum != null)
                        {
                            programEnum.Reset();
                            while (programEnum.MoveNext())
                            {
                                if (programEnum.Current != null)
                                {
                                    // Stream info is refreshed before InputProgram copies it from
                                    // the input program.
                                    programEnum.Current.UpdateStreamsInfo();
                                    InputProgram prog = new InputProgram(programEnum.Current);
                                    SLGOutputProgram outputProg = null;
                                    // An output program on the multiplexer with the same index
                                    // means the program is wired directly.
                                    programEnum.Current.GetOutputProgram(muxDevice, programEnum.Current.Index, out outputProg);
                                    if (outputProg != null)
                                    {
                                        prog.DirectConnect = true;
                                        prog.Connected = true;
                                        // Directly wired programs need no processing graphs, so
                                        // any left over from an earlier indirect setup are
                                        // unscheduled and deleted.
                                        DeleteProcessingTask(prog.Pid);
                                        DeleteProcessingGraphs(prog.Pid);
                                    }
                                    else
                                    {
                                        prog.DirectConnect = false;
                                        string inputDeviceStr, outputDeviceStr;
                                        GetInputProgramDevicesConfig(programEnum.Current.Index, out inputDeviceStr, out outputDeviceStr);
                                        prog.InputDeviceConfig = inputDeviceStr;
                                        prog.OutputDeviceConfig = outputDeviceStr;
                                        prog.Connected = true;
                                        bool bSplicing = false;
                                        // ContainsProcessingGraphs leaves bSplicing false on every
                                        // false return, so rebuilt programs always get the NR and
                                        // VP pair.
                                        if(!ContainsProcessingGraphs(prog.Pid, out bSplicing))
                                        {
                                            prog.IsSplicing = bSplicing;
                                            DeleteProcessingTask(prog.Pid);
                                            DeleteProcessingGraphs(prog.Pid);
                                            CreateProcessingGraphs(prog.IsSplicing, prog.Pid);
                                            CreateProcessingTask(prog.IsSplicing, prog.Pid);
                                        }
                                        // On a true return this records whether the splicer graph
                                        // is the one in use.
                                        prog.IsSplicing = bSplicing;
                                    }
                                    _programs.Add(prog);
                                }
                            }
                        }
                    }
                    catch
                    {
                    }
                    finally
                    { 
                        // Runs whether or not the scan threw, so the stopped base graph is never
                        // left open.
                        graphObj.EndConfigure(false);
                    }
                }
            }
        } 

        /// <summary>
        /// Rebuilds Programs from the demultiplexer's input programs without changing the graph. A
        /// program is direct when the multiplexer has an output program with the same index, and
        /// indirect when both per-program devices exist.
        /// </summary>
        public void UpdateProgramsOnWorkingGraph()
        {
            CheckConfigurationOperationValidity();
            _programs.Clear();
            SLGInputDevice inputDevice;
            GetDemuxDevice(_workingGraph, out inputDevice);
            SLGOutputDevice outputDevice;
            GetMuxDevice(_workingGraph, out outputDevice);

            IEnumerator<SLGInputProgram> programEnum = inputDevice.GetInputProgramsEnumerator();
            if (programEnum != null)
            {
                programEnum.Reset();
                while (programEnum.MoveNext())
                {
                    if (programEnum.Current != null)
                    {
                        InputProgram prog = new InputProgram(programEnum.Current);
                        SLGOutputProgram outputProg = null;
                        programEnum.Current.GetOutputProgram(outputDevice, programEnum.Current.Index, out outputProg);
                        if (outputProg != null)
                        {
                            prog.DirectConnect = true;
                            prog.Connected = true;
                        }
                        else
                        {
                            // With no output program on the multiplexer, the program counts as
                            // indirect only when both per-program devices exist; the splicing flag
                            // isn't read here.
                            prog.DirectConnect = !CheckIndirectConnection(programEnum.Current);
                            string inputDeviceStr, outputDeviceStr;
                            GetInputProgramDevicesConfig(programEnum.Current.Index, out inputDeviceStr, out outputDeviceStr);
                            prog.InputDeviceConfig = inputDeviceStr;
                            prog.OutputDeviceConfig = outputDeviceStr;
                            prog.Connected = true;
                        }
                        _programs.Add(prog);
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds Programs from the graph's program list and repairs connections on the way. A
        /// demultiplexer program without an input program is connected directly. A half-built
        /// indirect one is reset to direct by CheckIndirectConnection. A complete indirect one gets
        /// its splicing flag and device configurations. An open session is required.
        /// </summary>
        public void UpdatePrograms()
        {
            CheckConfigurationOperationValidity();
            _programs.Clear();
            SLGInputDevice inputDevice;
            GetDemuxDevice(_workingGraph, out inputDevice);
            SLGOutputDevice outputDevice;
            GetMuxDevice(_workingGraph, out outputDevice);

            IEnumerator<SLGProgram> programEnum = _workingGraph.GetProgramsEnumerator();
            if (programEnum != null)
            {
                programEnum.Reset();
                while (programEnum.MoveNext())
                {
                    if (programEnum.Current != null &&
                        programEnum.Current.InputDevice == inputDevice)
                    {
                        InputProgram prog = new InputProgram(programEnum.Current);
                        SLGInputProgram inputProg;
                        GetInputProgramByIndex(inputDevice, programEnum.Current.Index, out inputProg);
                        if (inputProg != null)
                        {
                            SLGOutputProgram outputProg = null;
                            inputProg.GetOutputProgram(outputDevice, programEnum.Current.Index, out outputProg);
                            if (outputProg != null)
                            {
                                prog.DirectConnect = true;
                                prog.Connected = true;
                            }
                            else
                            {
                                // For a complete indirect program, ContainsProcessingGraphs only
                                // supplies the splicing flag; its return value isn't used.
                                prog.DirectConnect = !CheckIndirectConnection(programEnum.Current);
                                string inputDeviceStr, outputDeviceStr;
                                if (prog.DirectConnect == false)
                                {
                                    bool bSplicing = false;
                                    ContainsProcessingGraphs(prog.Pid, out bSplicing);
                                    prog.IsSplicing = bSplicing;
                                }
                                GetInputProgramDevicesConfig(programEnum.Current.Index, out inputDeviceStr, out outputDeviceStr);
                                prog.InputDeviceConfig = inputDeviceStr;
                                prog.OutputDeviceConfig = outputDeviceStr;
                                prog.Connected = true;
                            }
                        }
                        else
                        {
                            // A program the demultiplexer hasn't got as an input program yet, as
                            // after ParseProgram on a rebuilt graph, is wired straight to the
                            // multiplexer.
                            ConnectDirect(programEnum.Current);
                            prog.DirectConnect = true;
                            prog.Connected = true;
                        }

                        _programs.Add(prog);
                    }
                }
            }
        }

        #region helpers
        /// <summary>
        /// Multiplexer check on type and subtype alone, ignoring case, so any multiplexer variant
        /// is listed.
        /// </summary>
        private bool IsOutputASINETMuxDeviceType(SLGDeviceType deviceType)
        {
            if (deviceType == null ||
                string.Compare(deviceType.DeviceType, _cOutputMuxDeviceType, true) != 0 ||
                string.Compare(deviceType.DeviceSubtype, _cOutputMuxDeviceSubtype, true) != 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Raw TS output check: type, subtype and display name must all match, ignoring case.
        /// </summary>
        private bool IsOutputRawTsDeviceType(SLGDeviceType deviceType)
        {
            if (deviceType != null &&
                string.Compare(deviceType.DeviceType, _cOutputRawTsDeviceType, true) == 0 &&
                string.Compare(deviceType.DeviceSubtype, _cOutputRawTsDeviceSubtype, true) == 0 &&
                string.Compare(deviceType.DisplayName, _cOutputRawTsDeviceName, true) == 0)
            {
                return true;
            }
            return false;
        }
        #endregion

        /// <summary>
        /// Refills OutputDeviceTypes with raw TS output and multiplexer types, under the same
        /// preconditions as UpdateInputDeviceTypes.
        /// </summary>
        public void UpdateOutputDeviceTypes()
        {
            if (!_schedulerDesc.Scheduler.IsConnected)
            {
                throw new InvalidOperationException(StringResources.DeviceManager_NotConnected);
            }
            if (string.IsNullOrEmpty(WorkingServerName))
            {
                return;
            }
            _outputDeviceTypes.Clear();
            SLGServer server;
            _schedulerDesc.Scheduler.GetServer(WorkingServerName, out server);
            if (server != null)
            {
                server.UpdateOutputDevices();
                server.UpdateGraphs();
                IEnumerator deviceEnum;
                if (server.GetOutputDevicesEnumenator(out deviceEnum) != HR.S_OK)
                {
                    throw new InvalidOperationException();
                }
                deviceEnum.Reset();
                while (deviceEnum.MoveNext())
                {
                    SLGDeviceType deviceType = deviceEnum.Current as SLGDeviceType;
                    if (IsOutputRawTsDeviceType(deviceType) ||
                        IsOutputASINETMuxDeviceType(deviceType))
                    {
                        _outputDeviceTypes.Add(deviceType);
                    }
                }
            }
        }

        /// <summary>
        /// Connects every program of a fresh graph directly. Throws if the demultiplexer already
        /// has input programs or the multiplexer has output programs, so it never runs over
        /// existing wiring. That check is skipped when either device is missing.
        /// </summary>
        public void ConnectInOutDevices()
        {
            CheckConfigurationOperationValidity();
            SLGInputDevice demuxDevice;
            GetDemuxDevice(_workingGraph, out demuxDevice);
            SLGOutputDevice muxDevice;
            GetMuxDevice(_workingGraph, out muxDevice);

            if (demuxDevice != null && muxDevice != null)
            {
                if (HasInputPrograms(demuxDevice) || HasOutputProgram(muxDevice))
                {
                    throw new InvalidOperationException();
                }
            }
            // ListProgram refreshes the graph's program list before the walk, so programs found by
            // ParseProgram are included.
            if (_workingGraph.ListProgram() != HR.S_OK)
            {
                throw new InvalidOperationException("Unable to list program");
            }
            IEnumerator<SLGProgram> programEnum = _workingGraph.GetProgramsEnumerator();
            programEnum.Reset();
            while (programEnum.MoveNext())
            {
                ConnectDirect(programEnum.Current);
            }
        }

        /// <summary>
        /// Wires one demultiplexer program straight to the multiplexer: an input program
        /// "Program{index}" using all streams, and an output program "OutProgram{index}" on the
        /// multiplexer with the same PID array for both lists. Programs of other input devices are
        /// ignored, and a program without streams throws at pids[0].
        /// </summary>
        private void ConnectDirect(SLGProgram program)
        {
            if (program == null)
            {
                throw new ArgumentNullException();
            }
            CheckConfigurationOperationValidity();

            SLGInputDevice demuxDevice;
            GetDemuxDevice(_workingGraph, out demuxDevice);
            SLGOutputDevice muxDevice;
            GetMuxDevice(_workingGraph, out muxDevice);

            if (program.InputDevice.Name == demuxDevice.Name)
            {
                // get program streams
                IEnumerator<SLGStream> streamsEnum = program.GetStreamsEnumerator();
                streamsEnum.Reset();
                List<uint> pids = new List<uint>();
                List<bool> useStreams = new List<bool>();
                while (streamsEnum.MoveNext())
                {
                    pids.Add(streamsEnum.Current.PID);
                    useStreams.Add(true);
                }
                SLGInputProgram inputProg;
                demuxDevice.AddInputProgram(string.Format("Program{0}", program.Index), program.Index,
                    pids.ToArray(), useStreams.ToArray(), out inputProg);
                if (inputProg != null)
                {
                    SLGOutputProgram outputProg;
                    inputProg.AddOutputProgram(muxDevice, program.Index, pids[0],
                        string.Format("OutProgram{0}", program.Index), string.Empty,
                        pids.ToArray(), pids.ToArray(), out outputProg);
                }
            }
        }

        /// <summary>
        /// Finds the demultiplexer's program with index pid and wires it directly; nothing happens
        /// when there is none.
        /// </summary>
        public void ConnectDirect(uint pid)
        {
            CheckConfigurationOperationValidity();
            SLGInputDevice demuxDevice;
            GetDemuxDevice(_workingGraph, out demuxDevice);

            IEnumerator<SLGProgram> programEnum = _workingGraph.GetProgramsEnumerator();
            programEnum.Reset();
            while (programEnum.MoveNext())
            {
                SLGProgram curProgram = programEnum.Current;
                if (curProgram.InputDevice.Name == demuxDevice.Name && curProgram.Index == pid)
                {
                    ConnectDirect(curProgram);
                    break;
                }
            }
        }

        /// <summary>
        /// Finds the demultiplexer in a graph: the first input device whose type has the
        /// demultiplexer's type and subtype codes and a display name exactly equal to _demuxName.
        /// Null for a null graph or no match.
        /// </summary>
        private void GetDemuxDevice(SLGGraph graph, out SLGInputDevice inputDevice)
        {
            inputDevice = null;
            if (graph != null)
            {
                IEnumerator<SLGInputDevice> deviceEnum = graph.GetInputDevicesEnumerator();
                deviceEnum.Reset();
                string name = _demuxName;
                while (deviceEnum.MoveNext())
                {
                    if (deviceEnum.Current.DeviceType != null &&
                        deviceEnum.Current.DeviceType.DeviceType == _cInputDemuxDeviceType &&
                        deviceEnum.Current.DeviceType.DeviceSubtype == _cInputDemuxDeviceSubtype &&
                        string.Compare(deviceEnum.Current.DeviceType.DisplayName, name) == 0)
                    {
                        inputDevice = deviceEnum.Current;
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Multiplexer counterpart, matching _muxName exactly.
        /// </summary>
        private void GetMuxDevice(SLGGraph graph, out SLGOutputDevice outputDevice)
        {
            outputDevice = null;
            if (graph != null)
            {
                IEnumerator<SLGOutputDevice> deviceEnum = graph.GetOutputDevicesEnumerator();
                deviceEnum.Reset();
                string name = _muxName;
                while (deviceEnum.MoveNext())
                {
                    if (deviceEnum.Current.DeviceType != null &&
                        deviceEnum.Current.DeviceType.DeviceType == _cOutputMuxDeviceType &&
                        deviceEnum.Current.DeviceType.DeviceSubtype == _cOutputMuxDeviceSubtype &&
                        string.Compare(deviceEnum.Current.DeviceType.DisplayName, name) == 0)
                    {
                        outputDevice = deviceEnum.Current;
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Refreshes the device's configuration first so the answer reflects the server, then
        /// reports whether it has any input program.
        /// </summary>
        private bool HasInputPrograms(SLGInputDevice inputDevice)
        {
            inputDevice.UpdateConfiguration();
            IEnumerator<SLGInputProgram> prograsmEnum = inputDevice.GetInputProgramsEnumerator();
            prograsmEnum.Reset();
            if (prograsmEnum.MoveNext())
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Same as HasInputPrograms for an output device's output programs.
        /// </summary>
        private bool HasOutputProgram(SLGOutputDevice outputDevice)
        {
            outputDevice.UpdateConfiguration();
            IEnumerator<SLGOutputProgram> prograsmEnum = outputDevice.GetOutputProgramsEnumerator();
            prograsmEnum.Reset();
            if (prograsmEnum.MoveNext())
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Copies the base devices' parameters into the splicer graph in one session. A non-empty
        /// receive-device configuration feeds the splicer's "Output: IP", and a non-empty
        /// send-device configuration feeds its "Input: IP"; either string may be empty to skip that
        /// side. Throws when the server or graph is missing, while failures inside end with
        /// EndConfigure(false) unreported.
        /// </summary>
        public void AutoConfigureSplGraph(uint pid, string baseInputDeviceConfiguration, string baseOutputDeviceConfiguration)
        {
            string splGraphName = string.Format("{0}{1}{2}{3}", _cGraphPrefix, App.s_remuxerInd, _cSplicerPrefix, pid);
            SLGGraph graphObj;
            SLGServer server;
            _schedulerDesc.Scheduler.GetServer(WorkingServerName, out server);
            if (server == null)
            {
                throw new InvalidOperationException("server == null");
            }
            server.GetGraphByName(splGraphName, out graphObj);
            if (graphObj == null)
            {
                throw new InvalidOperationException("graph == null");
            }
            graphObj.Update();
            if (graphObj.BeginConfigure() == HR.S_OK)
            {
                try
                {
                    SLGOutputDevice splGraphOutputDevice;
                    GetOutputDeviceByName(splGraphName, "Output: IP", out splGraphOutputDevice);
                    if (splGraphOutputDevice == null)
                    {
                        throw new InvalidOperationException("outputDeivce == null");
                    }
                    XmlDocument xmlDoc = new XmlDocument();
                    if (!string.IsNullOrEmpty(baseInputDeviceConfiguration))
                    {
                        // This text is parsed without a <Config> wrapper, so it must have a single
                        // root element, as the dialog text passed in from
                        // ConfigureInputProgramInputDevice is expected to have.
                        xmlDoc.LoadXml(baseInputDeviceConfiguration);
                        string inputDeviceStr;
                        GetParamValueByGUID(xmlDoc, "{ED452CD2-D540-4555-B58E-9F2AF67BA21C}", out inputDeviceStr);
                        string inputProgramPidStr;
                        GetParamValueByGUID(xmlDoc, "{756BB21C-4732-4eb5-99B6-35D67E95073A}", out inputProgramPidStr);

                        string configStr;
                        splGraphOutputDevice.GetConfiguration(out configStr);
                        configStr = string.Format("<Config>{0}</Config>", configStr);
                        xmlDoc.LoadXml(configStr);

                        SetParamValueByGUID(xmlDoc, "{16A8E6D3-6A4A-4b26-8677-125BC1EFF983}", inputDeviceStr);
                        SetParamValueByGUID(xmlDoc, "{D8202100-0F52-49a7-A033-14E4F1BB896A}", inputProgramPidStr);

                        if (splGraphOutputDevice.SetConfiguration(splGraphOutputDevice.Name, splGraphOutputDevice.DeviceType, GetFormattedConfig(xmlDoc)) != HR.S_OK)
                        {
                            throw new InvalidOperationException("outputDeivce.SetConfiguration(outputDeivce.Name, outputDeivce.DeviceType, GetFormattedConfig(xmlDoc)) != HR.S_OK");
                        }
                    }
                    SLGInputDevice splGraphInputDevice;
                    // The input device must exist even when baseOutputDeviceConfiguration is empty
                    // and it isn't changed.
                    GetInputDeviceByName(splGraphName, "Input: IP", out splGraphInputDevice);
                    if (splGraphInputDevice == null)
                    {
                        throw new InvalidOperationException("inputDeivce == null");
                    }
                    if (!string.IsNullOrEmpty(baseOutputDeviceConfiguration))
                    {
                        xmlDoc.LoadXml(baseOutputDeviceConfiguration);
                        string outputDeviceStr;
                        GetParamValueByGUID(xmlDoc, "{16A8E6D3-6A4A-4b26-8677-125BC1EFF983}", out outputDeviceStr);
                        string outputProgramPidStr;
                        GetParamValueByGUID(xmlDoc, "{D8202100-0F52-49a7-A033-14E4F1BB896A}", out outputProgramPidStr);

                        string configStr;
                        splGraphInputDevice.GetConfiguration(out configStr);
                        configStr = string.Format("<Config>{0}</Config>", configStr);
                        xmlDoc.LoadXml(configStr);

                        SetParamValueByGUID(xmlDoc, "{ED452CD2-D540-4555-B58E-9F2AF67BA21C}", outputDeviceStr);
                        SetParamValueByGUID(xmlDoc, "{756BB21C-4732-4eb5-99B6-35D67E95073A}", outputProgramPidStr);
                        if (splGraphInputDevice.SetConfiguration(splGraphInputDevice.Name, splGraphInputDevice.DeviceType, GetFormattedConfig(xmlDoc)) != HR.S_OK)
                        {
                            throw new InvalidOperationException("inputDeivce.SetConfiguration(inputDeivce.Name, inputDeivce.DeviceType, GetFormattedConfig(xmlDoc)) != HR.S_OK");
                        }
                    }
                    // Committing keeps both copied sides; the session ends with
                    // EndConfigure(false) instead if any step above threw.
                    graphObj.EndConfigure(true);
                }
                catch
                {
                    graphObj.EndConfigure(false);
                }
            }
        }

        /// <summary>
        /// Copies the send device's parameter pair from configuration into the NR graph's "Input:
        /// IP" in a session of its own. Errors inside end with EndConfigure(false) and are
        /// swallowed, while a missing server or graph throws.
        /// </summary>
        public void AutoConfigureNRGraph(uint pid, string configuration)
        {
            string nrGraphName = string.Format("{0}{1}{2}{3}", _cGraphPrefix, App.s_remuxerInd, _cNRPrefix, pid);
            SLGGraph graphObj;
            SLGServer server;
            _schedulerDesc.Scheduler.GetServer(WorkingServerName, out server);
            if (server == null)
            {
                throw new InvalidOperationException();
            }
            server.GetGraphByName(nrGraphName, out graphObj);
            if (graphObj == null)
            {
                throw new InvalidOperationException();
            }
            graphObj.Update();
            if (graphObj.BeginConfigure() == HR.S_OK)
            {
                try
                {
                    SLGInputDevice nrGraphInputDevice;
                    GetInputDeviceByName(nrGraphName, "Input: IP", out nrGraphInputDevice);
                    if (nrGraphInputDevice == null)
                    {
                        throw new InvalidOperationException();
                    }
                    XmlDocument xmlDoc = new XmlDocument();
                    // Parsed without a wrapper, so configuration must have a single root element.
                    xmlDoc.LoadXml(configuration);
                    string inputDeviceStr;
                    GetParamValueByGUID(xmlDoc, "{16A8E6D3-6A4A-4b26-8677-125BC1EFF983}", out inputDeviceStr);
                    string inputProgramPidStr;
                    GetParamValueByGUID(xmlDoc, "{D8202100-0F52-49a7-A033-14E4F1BB896A}", out inputProgramPidStr);

                    string configStr;
                    nrGraphInputDevice.GetConfiguration(out configStr);
                    configStr = string.Format("<Config>{0}</Config>", configStr);
                    xmlDoc.LoadXml(configStr);

                    SetParamValueByGUID(xmlDoc, "{ED452CD2-D540-4555-B58E-9F2AF67BA21C}", inputDeviceStr);
                    SetParamValueByGUID(xmlDoc, "{756BB21C-4732-4eb5-99B6-35D67E95073A}", inputProgramPidStr);

                    if (nrGraphInputDevice.SetConfiguration(nrGraphInputDevice.Name, nrGraphInputDevice.DeviceType, GetFormattedConfig(xmlDoc)) != HR.S_OK)
                    {
                        throw new InvalidOperationException();
                    }

                    graphObj.EndConfigure(true);
                }
                catch
                {
                    graphObj.EndConfigure(false);
                }
            }
        }

        /// <summary>
        /// Copies the {ED45…}/{756B…} values from a processing graph's input configuration into the
        /// base send device RemultOutDev_pid as {16A8…}/{D820…}. The result is applied at once and
        /// the applied Settings text is returned. Throws when the device is missing or can't be
        /// set.
        /// </summary>
        public string AutoConfigureBaseGraphOutputDevice(uint pid, string configuration)
        {
            string baseOutputDeviceName = string.Format("{0}_{1}", _cOutputDevicePrefix, pid);
            SLGOutputDevice outputDevice;
            GetOutputDeviceByName(_workingGraphName, baseOutputDeviceName, out outputDevice);
            if (outputDevice == null)
            {
                throw new InvalidOperationException();
            }
            XmlDocument xmlDoc = new XmlDocument();
            // Wrapped in <Config> so text with several top-level elements parses. A missing Param
            // yields an empty value, which is still written.
            configuration = string.Format("<Config>{0}</Config>", configuration);
            xmlDoc.LoadXml(configuration); string baseOutputDeviceStr;
            GetParamValueByGUID(xmlDoc, "{ED452CD2-D540-4555-B58E-9F2AF67BA21C}", out baseOutputDeviceStr);
            string baseOutputProgramPidStr;
            GetParamValueByGUID(xmlDoc, "{756BB21C-4732-4eb5-99B6-35D67E95073A}", out baseOutputProgramPidStr);

            string configStr;
            outputDevice.GetConfiguration(out configStr);
            configStr = string.Format("<Config>{0}</Config>", configStr);
            xmlDoc.LoadXml(configStr);
            SetParamValueByGUID(xmlDoc, "{16A8E6D3-6A4A-4b26-8677-125BC1EFF983}", baseOutputDeviceStr);
            SetParamValueByGUID(xmlDoc, "{D8202100-0F52-49a7-A033-14E4F1BB896A}", baseOutputProgramPidStr);
            // The applied text and the returned text are the same Settings string, so callers can
            // store it as the device's configuration.
            string respondStr = GetFormattedConfig(xmlDoc);
            if (outputDevice.SetConfiguration(outputDevice.Name, outputDevice.DeviceType, respondStr) != HR.S_OK)
            {
                throw new InvalidOperationException();
            }
            return respondStr;
        }

        /// <summary>
        /// Copies the receive device's parameter pair from configuration into the VP graph's
        /// "Output: IP" in a session of its own. Errors inside end with EndConfigure(false) and are
        /// swallowed, while a missing server or graph throws.
        /// </summary>
        public void AutoConfigureVPGraph(uint pid, string configuration)
        {
            string vpGraphName = string.Format("{0}{1}{2}{3}", _cGraphPrefix, App.s_remuxerInd, _cVPPrefix, pid);
            SLGGraph graphObj;
            SLGServer server;
            _schedulerDesc.Scheduler.GetServer(WorkingServerName, out server);
            if (server == null)
            {
                throw new InvalidOperationException();
            }
            server.GetGraphByName(vpGraphName, out graphObj);
            if (graphObj == null)
            {
                throw new InvalidOperationException();
            }
            graphObj.Update();
            if (graphObj.BeginConfigure() == HR.S_OK)
            {
                try
                {
                    SLGOutputDevice vpGraphOutputDevice;
                    GetOutputDeviceByName(vpGraphName, "Output: IP", out vpGraphOutputDevice);
                    if (vpGraphOutputDevice == null)
                    {
                        throw new InvalidOperationException();
                    }
                    XmlDocument xmlDoc = new XmlDocument();
                    // Parsed without a wrapper, so configuration must have a single root element.
                    xmlDoc.LoadXml(configuration);
                    string inputDeviceStr;
                    GetParamValueByGUID(xmlDoc, "{ED452CD2-D540-4555-B58E-9F2AF67BA21C}", out inputDeviceStr);
                    string inputProgramPidStr;
                    GetParamValueByGUID(xmlDoc, "{756BB21C-4732-4eb5-99B6-35D67E95073A}", out inputProgramPidStr);

                    string configStr;
                    vpGraphOutputDevice.GetConfiguration(out configStr);
                    configStr = string.Format("<Config>{0}</Config>", configStr);
                    xmlDoc.LoadXml(configStr);
                    
                    SetParamValueByGUID(xmlDoc, "{16A8E6D3-6A4A-4b26-8677-125BC1EFF983}", inputDeviceStr);
                    SetParamValueByGUID(xmlDoc, "{D8202100-0F52-49a7-A033-14E4F1BB896A}", inputProgramPidStr);

                    if (vpGraphOutputDevice.SetConfiguration(vpGraphOutputDevice.Name, vpGraphOutputDevice.DeviceType, GetFormattedConfig(xmlDoc)) != HR.S_OK)
                    {
                        throw new InvalidOperationException();
                    }

                    graphObj.EndConfigure(true);
                }
                catch
                {
                    graphObj.EndConfigure(false);
                }
            }
        }

        /// <summary>
        /// Reverse of AutoConfigureBaseGraphOutputDevice: a processing graph's output pair
        /// {16A8…}/{D820…} goes into the base receive device RemultInDev_pid as {ED45…}/{756B…}. It
        /// is applied at once, and the applied Settings text is returned.
        /// </summary>
        public string AutoConfigureBaseGraphInputDevice(uint pid, string configuration)
        {
            string baseInputDeviceName = string.Format("{0}_{1}", _cInputDevicePrefix, pid);
            SLGInputDevice inputDevice;
            GetInputDeviceByName(_workingGraphName, baseInputDeviceName, out inputDevice);
            if (inputDevice == null)
            {
                throw new InvalidOperationException();
            }
            XmlDocument xmlDoc = new XmlDocument();
            configuration = string.Format("<Config>{0}</Config>", configuration);
            xmlDoc.LoadXml(configuration);
            string baseInputDeviceStr;
            GetParamValueByGUID(xmlDoc, "{16A8E6D3-6A4A-4b26-8677-125BC1EFF983}", out baseInputDeviceStr);
            string baseInputProgramPidStr;
            GetParamValueByGUID(xmlDoc, "{D8202100-0F52-49a7-A033-14E4F1BB896A}", out baseInputProgramPidStr);

            string configStr;
            inputDevice.GetConfiguration(out configStr);
            configStr = string.Format("<Config>{0}</Config>", configStr);
            xmlDoc.LoadXml(configStr);
            SetParamValueByGUID(xmlDoc, "{ED452CD2-D540-4555-B58E-9F2AF67BA21C}", baseInputDeviceStr);
            SetParamValueByGUID(xmlDoc, "{756BB21C-4732-4eb5-99B6-35D67E95073A}", baseInputProgramPidStr);
            string respondStr = GetFormattedConfig(xmlDoc);
            // The base graph's device is changed directly, without a check for an open session of
            // the base graph.
            if (inputDevice.SetConfiguration(inputDevice.Name, inputDevice.DeviceType, respondStr) != HR.S_OK)
            {
                throw new InvalidOperationException();
            }
            return respondStr;
        }
        #endregion
    }
}
