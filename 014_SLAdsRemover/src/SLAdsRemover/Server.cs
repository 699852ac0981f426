/*
 * Holds the client's model of one server: its settings, reported state, license config, device and
 * signal lists, and its processes keyed by id. SetInfo merges each polled ServerInfo into this
 * model. New processes are created for ids seen for the first time, and processes that were being
 * stopped and are no longer reported are dropped. New and Deleted describe only the latest merge.
 * CreateProcess and RemoveProcess keep the Processes dictionary and Sets.Processes in step, so the
 * two collections must always be changed together.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Runtime.Serialization.Json;
using SLAppWork;
using SLCommonWork;

namespace SLAdsRemover
{
    public class Server
    {
        public Dictionary<string, Process> Processes;
        public ServerSettings Sets;
        public ServerInfo Info;
        public ServerConfig Config;
        public bool Connected;
        public bool NeedPreview;
        public string ErrorText;
        public List<Process> New;
        public List<Process> Deleted;
        public NamePairList Devices;
        public NamePairList Signals;

        public Server(ServerSettings sets)
        {
            Sets = sets;
            Info = new ServerInfo();
            Config = new ServerConfig();
            Processes = new Dictionary<string, Process>();
            New = new List<Process>();
            Deleted = new List<Process>();
            Devices = new NamePairList();
            Signals = new NamePairList();
            // At start-up the processes come from saved settings, keyed by their settings name,
            // before any poll has arrived.
            foreach (ProcessSettings pset in Sets.Processes)
                Processes.Add(pset.Str, new Process { Server = this, Sets = pset, Config = pset.Config });
        }

        public bool IsError
        {
            get { return Info.State == ServerStateEnum.Error; }
        }

        public void SetInfo(ServerInfo info)
        {
            // These are cleared first so that callers see only the processes added or removed by
            // this poll.
            New.Clear();
            Deleted.Clear();
            Info = info;
            ErrorText = info.ErrorText;
            Config.ConfigString = info.Config;
            Devices.InfoString = info.Devices;
            Signals.InfoString = info.Signals;
            // InServer is reset only when the server reports OK. After a poll that reports an
            // error, processes keep their earlier flags and are not treated as gone.
            if (Info.State == ServerStateEnum.OK)
                foreach (Process process in Processes.Values)
                    process.InServer = false;
            foreach (ProcessInfo pinfo in info.Processes)
            {
                string id = pinfo.StateInfo.ProcessId;
                // A report line without a process id cannot be matched to anything, so it is
                // skipped.
                if (id.IsEmpty())
                    continue;
                Process process = null;
                if (!Processes.TryGetValue(id, out process))
                {
                    // For a process first seen on the server, FindOrCreate reuses saved settings
                    // with that id when present, otherwise new settings are created for it.
                    process = new Process { Server = this, Sets = Sets.Processes.FindOrCreate(id) };
                    Processes.Add(id, process);
                    New.Add(process);
                }
                process.SetInfo(pinfo);
            }

            foreach (Process process in Processes.Values)
            {
                // A process is removed only if it was asked to stop and this poll did not report
                // it. A process that vanished without a stop request stays listed as not in the
                // server.
                if (process.Stopping && !process.InServer)
                    Deleted.Add(process);
            }

            foreach (Process process in Deleted)
            {
                Sets.Processes.Remove(process.Sets);
                Processes.Remove(process.Info.StateInfo.ProcessId);
            }
        }

        public Process CreateProcess()
        {
            // The name found by FreeName is both the settings name and the dictionary key, and
            // RemoveProcess later removes the process by that same Sets.Str.
            string name = Sets.Processes.FreeName("Process1", Incrementor.None);
            ProcessSettings sets = new ProcessSettings { Str = name };
            Sets.Processes.Add(sets);
            Process process = new Process { Server = this, Sets = sets };
            Processes.Add(name, process);
            return process;
        }

        public void RemoveProcess(Process process)
        {
            Processes.Remove(process.Sets.Str);
            Sets.Processes.Remove(process.Sets);
        }

        public string StateText
        {
            get 
            {
                if (!Connected) return "Not connected";
                return Info.State.ToString();
            }
        }

        public string StateError
        {
            // Error text is shown only while disconnected or in the Error state; otherwise this
            // returns null, which hides the error box.
            get { return !Connected || Info.State == ServerStateEnum.Error ? ErrorText : null; }
        }

        public System.Windows.Media.Brush StateBrush
        {
            get { return !Connected || Info.State == ServerStateEnum.Error ? System.Windows.Media.Brushes.Orange : null; }
        }

        public string DeviceUsed(string device, Process omit)
        {
            // Each process other than omit whose configured device matches adds its config name
            // after a SepLine separator. If no process matches, the result stays empty.
            SM sm = SM.New;
            foreach (Process p in Processes.Values)
                if (p != omit)
                    if (p.Config.Device == device)
                        sm = sm.SepLine() + p.Config.Name;
            return sm;
        }

        public string SignalUsed(string signal, Process omit)
        {
            SM sm = SM.New;
            foreach (Process p in Processes.Values)
                if (p != omit)
                    if (p.Config.StartSignals.Contains(signal) || p.Config.StopSignals.Contains(signal))
                        sm = sm.SepLine() + p.Config.Name;
            return sm;
        }
    }
}
