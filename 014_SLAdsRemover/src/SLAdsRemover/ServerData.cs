/*
 * Turns the server's text status reports into data objects and tracks what changed between polls.
 * ServerInfo.SetInfoString reads a multi-line report: the first non-empty line gives the server
 * state and each further line gives one process state. Each ProcessInfo compares its state with
 * the previous poll through a shared ProcessStateInfoList to set its change flags, and Swap then
 * makes this poll the baseline for the next one. Process uses those flags to replace its config
 * and previews only when they changed. ServerConfig and NamePairList keep the last raw string,
 * reparse only when it differs, and report Changed until Same is called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Runtime.Serialization.Json;
using SLAppWork;
using SLCommonWork;

namespace SLAdsRemover
{
    public class ProcessStateInfo
    {
        public string ProcessId;
        public ProcessStateEnum State;
        /// <summary>
        /// The -1 defaults make a process with no previous entry compare as changed. For example, a
        /// first report with ConfigCount=0 differs from -1, so ConfigChanged is true.
        /// </summary>
        public int ConfigCount = -1;
        public int PreviewFrame = -1;
        public int Timeout;

        public ProcessStateInfo()
        {
        }

        public ProcessStateInfo(string value) : this()
        {
            // Parameters are separated by semicolons. For example,
            // "PlayerID=p1;State=Live;ConfigCount=3" yields ProcessId p1, State Live and
            // ConfigCount 3. Unknown names and parts without a name-value split are ignored, and
            // an unreadable State becomes None.
            foreach (string para in value.Split(';'))
            {
                string name, val;
                if (!para.NameValueSplit(out name, out val))
                    continue;
                if (name == "PlayerID")
                    ProcessId = val;
                else if (name == "State")
                    State = val.ToEnum<ProcessStateEnum>(ProcessStateEnum.None);
                else if (name == "ConfigCount")
                    ConfigCount = val.ToIInt(0);
                else if (name == "PreviewFrame")
                    PreviewFrame = val.ToIInt(0);
                else if (name == "Timeout")
                    Timeout = val.ToIInt(0);
            }
        }
    }

    /// <summary>
    /// Keeps two generations of process states, the previous poll (OldList) and the one being read
    /// (NewList), so each new state can be compared with its predecessor by process id.
    /// </summary>
    public class ProcessStateInfoList
    {
        List<ProcessStateInfo> OldList = new List<ProcessStateInfo>();
        List<ProcessStateInfo> NewList = new List<ProcessStateInfo>();

        public ProcessStateInfo Update(ProcessStateInfo info)
        {
            NewList.Add(info);
            // If no earlier entry has this id, a fresh default is returned, whose -1 counters make
            // every change flag true.
            return OldList.FirstOrDefault(t => t.ProcessId == info.ProcessId) ?? new ProcessStateInfo();
        }

        /// <summary>
        /// This must run once after all lines of a poll have been passed to Update. Without it,
        /// later comparisons would keep using an older poll, and NewList would keep growing.
        /// </summary>
        public void Swap()
        {
            OldList = NewList;
            NewList = new List<ProcessStateInfo>();
        }
    }

    public class ProcessConfig
    {
        public string Name;
        public string Logo;
        public string Device;
        public string Task;
        public int Timeout;
        public int PreviewRate;
        public int ConfigCount;
        public List<string> StartSignals;
        public List<string> StopSignals;

        /// <summary>
        /// The signal lists start out empty, so ConfigString and the Contains checks in Server
        /// never see null on a new config.
        /// </summary>
        public ProcessConfig()
        {
            StartSignals = new List<string>();
            StopSignals = new List<string>();
            Name = "Not named";
            PreviewRate = 1;
        }

        /// <summary>
        /// A config can be applied only when it has a name, a device and a task; logo and signals
        /// are optional.
        /// </summary>
        public bool CanApply
        {
            get { return !Name.IsEmpty() && !Device.IsEmpty() && !Task.IsEmpty(); }
        }

        public string ConfigString
        {
            get
            {
                // The config is written as newline-separated Name=value lines in a fixed order,
                // followed by one line per signal. For example, start signals a and b give
                // "Start=a" and "Start=b". The setter reads the same format back.
                SM sm = SM.New
                    + "Name=" + Name
                    + "\nLogo=" + Logo
                    + "\nDevice=" + Device
                    + "\nTask=" + Task
                    + "\nTimeout=" + Timeout
                    + "\nPreviewRate=" + PreviewRate
                    + "\nConfigCount=" + ConfigCount;
                if (StartSignals != null)
                    foreach (string s in StartSignals)
                        sm += "\nStart=" + s;
                if (StopSignals != null)
                    foreach (string s in StopSignals)
                        sm += "\nStop=" + s;
                return sm;
            }
            set 
            {
                // Only the signal lists are reset. Any scalar field missing from the text keeps
                // its previous value.
                StartSignals = new List<string>();
                StopSignals = new List<string>();
                foreach (string line in value.SplitLines())
                {
                    string name, val;
                    if (!line.NameValueSplit(out name, out val))
                        continue;
                    if (name == "Name")
                        Name = val;
                    else if (name == "Logo")
                        Logo = val;
                    else if (name == "Device")
                        Device = val;
                    else if (name == "Task")
                        Task = val;
                    else if (name == "Timeout")
                        Timeout = val.ToIInt(0);
                    else if (name == "PreviewRate")
                        PreviewRate = val.ToIInt(0);
                    else if (name == "ConfigCount")
                        ConfigCount = val.ToIInt(0);
                    else if (name == "Start")
                        StartSignals.Include(val);
                    else if (name == "Stop")
                        StopSignals.Include(val);
                }
            }
        }
    }

    public class ProcessInfo
    {
        public bool StateChanged;
        public bool ConfigChanged;
        public bool PreviewFrameChanged;
        public ProcessStateInfo StateInfo;
        public ProcessConfig Config;
        public BitmapSource InputPreview, OutputPreview, Logo;
        public string ErrorText;
        public bool IsError;

        public ProcessInfo()
        {
            StateInfo = new ProcessStateInfo();
        }

        /// <summary>
        /// This constructor sets only the parsed state and the change flags. Config, the bitmaps
        /// and ErrorText stay at their defaults here.
        /// </summary>
        public ProcessInfo(string info, ProcessStateInfoList oldlist)
        {
            StateInfo = new ProcessStateInfo(info);
            // This registers the state for the current poll and fetches the previous one, so it
            // must happen before the list's Swap for this poll.
            ProcessStateInfo last = oldlist.Update(StateInfo);
            IsError = StateInfo.State == ProcessStateEnum.Error;
            StateChanged = StateInfo.State != last.State;
            // For example, a previous ConfigCount of 3 and a current one of 4 make ConfigChanged
            // true; equal counts leave it false.
            ConfigChanged = StateInfo.ConfigCount != last.ConfigCount;
            PreviewFrameChanged = StateInfo.PreviewFrame != last.PreviewFrame;
        }
    }

    public class Process
    {
        public Server Server;
        public ProcessSettings Sets;
        public ProcessInfo Info;
        public ProcessConfig Config;
        public string ErrorText;
        public BitmapSource InputPreview, OutputPreview, Logo;
        public bool InServer;
        public bool Starting;
        public bool Stopping;
        public DateTime StartStopTime;

        public Process()
        {
            Info = new ProcessInfo();
            Config = new ProcessConfig();
        }

        /// <summary>
        /// Being reported by the server marks the process as running and ends any pending start.
        /// Config and logo are replaced only when the config counter moved, and previews only when
        /// the frame counter moved. Otherwise the earlier objects are kept.
        /// </summary>
        public void SetInfo(ProcessInfo info)
        {
            Info = info;
            ErrorText = info.ErrorText;
            InServer = true;
            Starting = false;
            if (info.ConfigChanged)
            {
                Config = Info.Config;
                Logo = Info.Logo;
            }
            if (info.PreviewFrameChanged)
            {
                InputPreview = Info.InputPreview;
                OutputPreview = Info.OutputPreview;
            }
        }

        public void SetConfig(string config)
        {
            Config.ConfigString = config;
            // The settings hold the same Config object, so later changes to Config are also
            // visible through Sets.
            Sets.Config = Config;
        }

        public bool CanRemove
        {
            get { return Server.Connected && !Starting && !Stopping; }
        }

        /// <summary>
        /// A process can be started only when it is connected, not in a start or stop transition,
        /// and not already running on the server.
        /// </summary>
        public bool CanStart
        {
            get { return CanRemove && !InServer; }
        }

        /// <summary>
        /// Commands are allowed only for a process the server currently reports as running.
        /// </summary>
        public bool CanCommand
        {
            get { return CanRemove && InServer; }
        }

        public string StateText
        {
            get 
            {
                // The checks are ordered from the most general to the most specific: disconnected,
                // then a transition, then not started. Only a running process shows the
                // server-reported state.
                if (!Server.Connected) return "Not connected";
                else if (Starting) return "Starting";
                else if (Stopping) return "Stopping";
                else if (!InServer) return "Not Started";
                else return Info.StateInfo.State.ToString();
            }
        }

        public string StateError
        {
            get { return Server.Connected && !Starting && !Stopping && InServer && Info.IsError ? ErrorText : null; }
        }

        public System.Windows.Media.Brush StateBrush
        {
            get
            {
                // Disconnected gives no colour, a start or stop in progress gives LightCoral, and
                // a process that is not started gives White. A running process is coloured by its
                // reported state.
                if (!Server.Connected)
                    return null;
                else if (Starting || Stopping)
                    return System.Windows.Media.Brushes.LightCoral;
                else if (Starting || Stopping || !InServer)
                    return System.Windows.Media.Brushes.White;
                else switch (Info.StateInfo.State)
                    {
                        case ProcessStateEnum.Bypass:
                            return System.Windows.Media.Brushes.Cyan;
                        case ProcessStateEnum.Live:
                            return System.Windows.Media.Brushes.Lime;
                        case ProcessStateEnum.Task:
                            return System.Windows.Media.Brushes.Yellow;
                        case ProcessStateEnum.Error:
                            return System.Windows.Media.Brushes.Orange;
                    }
                // Any state without its own colour, such as None, gets no background.
                return null;
            }
        }
    }

    public class ServerInfo
    {
        public string ServerId;
        public ServerStateEnum State;
        public string ErrorText;
        public string Config;
        public string Devices;
        public string Signals;
        public List<ProcessInfo> Processes;

        public ServerInfo()
        {
            Processes = new List<ProcessInfo>();
        }

        /// <summary>
        /// Only PlayerID and State are read from the first report line, and an unreadable State
        /// falls back to OK.
        /// </summary>
        void SetStateString(string value)
        {
            foreach (string para in value.Split(';'))
            {
                string name, val;
                if (!para.NameValueSplit(out name, out val))
                    continue;
                if (name == "PlayerID")
                    ServerId = val;
                else if (name == "State")
                    State = val.ToEnum<ServerStateEnum>(ServerStateEnum.OK);
            }
        }

        /// <summary>
        /// Lines are trimmed and empty ones skipped. For example, "PlayerID=s;State=OK" followed by
        /// "PlayerID=p1;State=Live" sets the server state and adds one ProcessInfo for p1.
        /// </summary>
        public void SetInfoString(string info, ProcessStateInfoList oldlist)
        {
            bool first = true;
            foreach (string il in info.SplitLines())
            {
                string line = il.Trim();
                if (line.IsEmpty())
                    continue;
                if (first)
                {
                    first = false;
                    SetStateString(line);
                }
                else
                {
                    Processes.Add(new ProcessInfo(line, oldlist));
                }
            }
            // Swap runs after every process line, making this poll the baseline for the next
            // report.
            oldlist.Swap();
        }

        public bool IsError
        {
            get { return State == ServerStateEnum.Error; }
        }
    }

    public class ServerConfig
    {
        public string LogoFilters;
        public string TaskFilters;
        public int LicTotal;
        public int LicFree;
        public int LicUsed;

        string _ConfigString;
        bool _Changed;

        public bool Changed
        {
            get { return _Changed; }
        }

        public void Same()
        {
            _Changed = false;
        }

        public ServerConfig()
        {
            LogoFilters = "*.*";
            TaskFilters = "*.*";
        }

        public string ConfigString
        {
            get
            {
                return _ConfigString;
            }
            set 
            { 
                // Changed is true only for a non-null string that differs from the last one.
                // Assigning the same text again clears the flag and skips parsing, and null never
                // changes anything.
                _Changed = value != null && value != _ConfigString;
                if (!_Changed)
                    return;
                _ConfigString = value;
                foreach (string line in value.SplitLines())
                {
                    string name, val;
                    if (!line.NameValueSplit(out name, out val))
                        continue;
                    // Keys not present in the text keep their previous values, including the *.*
                    // filter defaults.
                    if (name == "LogoFilters")
                        LogoFilters = val;
                    else if (name == "TaskFilters")
                        TaskFilters = val;
                    else if (name == "LicTotal")
                        LicTotal = val.ToIInt(0);
                    else if (name == "LicFree")
                        LicFree = val.ToIInt(0);
                    else if (name == "LicUsed")
                        LicUsed = val.ToIInt(0);
                }
            }
        }
    }

    /// <summary>
    /// Holds a list of pairs of an internal unique name and a user-facing name, rebuilt from a text
    /// with one tab-separated pair per line, and tracks whether that text changed on its last
    /// assignment.
    /// </summary>
    public class NamePairList : List<NamePair>
    {
        string _InfoString;
        bool _Changed;

        public bool Changed
        {
            get { return _Changed; }
        }

        public void Same()
        {
            _Changed = false;
        }

        public string InfoString
        {
            get
            {
                return _InfoString;
            }
            set 
            { 
                // This uses the same rule as ServerConfig: only a new non-null string rebuilds the
                // list, so Changed tells PropServer whether to redraw.
                _Changed = value != null && value != _InfoString;
                if (!_Changed)
                    return;
                _InfoString = value;
                Clear();
                foreach (string line in value.SplitLines())
                    if (!line.IsEmpty())
                    {
                        // For example, the line "dev1\tCamera 1" becomes Unique "dev1" and User
                        // "Camera 1".
                        string[] pair = line.PairSplit('\t');
                        Add(new NamePair { Unique = pair[0], User = pair[1] });
                    }
            }
        }

        public string GetUnique(string user)
        {
            // The first pair with a matching user name wins, and null is returned when none
            // matches.
            foreach (NamePair pair in this)
                if (pair.User == user)
                    return pair.Unique;
            return null;
        }

        public string GetUser(string unique)
        {
            foreach (NamePair pair in this)
                if (pair.Unique == unique)
                    return pair.User;
            // An unknown unique name is returned unchanged, so callers always get a displayable
            // string.
            return unique;
        }
    }
}
