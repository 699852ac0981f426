/*
 * Connects the UI to remote servers that run processes. Each ServerConnection owns a ServerThread
 * that talks to one server through Com_SLAdsRemoveClient; the thread's callbacks pass connection
 * changes, new state and browse results up to the connection and on to ServersManager.
 * ServersManager.Tick drives polling: each tick asks every thread for fresh state, which is stored
 * with Server.SetInfo and then raises Changed, where the manager merges added and removed
 * processes into its flat Processes list and times out pending starts and stops. Commands such as
 * SetConfig and SetState go down the same path to the server.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Imaging;

using SLCommonWork;
using SLAppWork;

namespace SLAdsRemover
{
    // main connection with server
    public class ServerConnection : Server
    {
        /// <summary>
        /// Link to the server, created in the constructor and shut down by Close.
        /// </summary>
        ServerThread Thread;
        public Action<ServerConnection> Changed;
        public Action<BrowseInfo> BrowseResult;

        public ServerConnection(ServerSettings sets) : base(sets)
        {
            Thread = new ServerThread(this);
            Thread.ConnectionChanged = ConnectChanged;
            Thread.ChangeInfo = InfoChanged;
            Thread.BrowseResult = OnBrowseResult;
        }

        void OnBrowseResult(BrowseInfo info)
        {
            if (BrowseResult != null)
                BrowseResult(info);
        }

        /// <summary>
        /// Only a lost connection is handled here; Connected becomes true again in InfoChanged once
        /// the first state after reconnecting arrives.
        /// </summary>
        void ConnectChanged()
        {
            if (Thread.Connected)
                return;
            Connected = false;
            ErrorText = Thread.ErrorText;
            Log.Mess(this, "Connection lost: " + ErrorText);
            OnChanged();
        }

        /// <summary>
        /// Each received state marks the server connected and raises Changed; Connected is logged
        /// only on the change from false.
        /// </summary>
        void InfoChanged()
        {
            if (!Connected)
                Log.Mess(this, "Connected");
            Connected = true;
            OnChanged();
        }

        void OnChanged()
        {
            if (Changed != null)
                Changed(this);
        }

        public void Close()
        {
            Thread.Exit();
        }

        public void Tick()
        {
            Thread.Tick();
        }

        public void SetConfigToServer(Process process)
        {
            string conf = process.Config.ConfigString;
            Thread.SetConfig(process.Sets.Str, conf);
            Log.Mess(process, "Set config: \n" + conf);
        }

        public void SetStateToServer(Process process, ProcessStateEnum state)
        {
            Thread.SetState(process.Sets.Str, state);
            Log.Mess(process, "Set state: " + state);
        }

        /// <summary>
        /// Removal is requested by sending a null config; Stopping and the timestamp let
        /// ServersManager report a stop failure if the process is still on the server 5 seconds
        /// later.
        /// </summary>
        public void QueryRemoveProcess(Process process)
        {
            process.Stopping = true;
            process.StartStopTime = DateTime.UtcNow;
            Thread.SetConfig(process.Sets.Str, null);
            Log.Mess(process, "Set config: null");
        }
        
        /// <summary>
        /// Starting and the timestamp let ServersManager report a start failure if the process has
        /// not appeared on the server within 5 seconds.
        /// </summary>
        public void QueryStartProcess(Process process)
        {
            process.Starting = true;
            process.StartStopTime = DateTime.UtcNow;
            SetConfigToServer(process);
        }

        /// <summary>
        /// Stamps the request with this connection so replies can be matched to the server that
        /// produced them.
        /// </summary>
        public void Browse(BrowseInfo info)
        {
            info.Server = this;
            Thread.Browse(info);
        }
    }

    // set of servers
    public class ServersManager
    {
        public Action<ServerConnection> ServerChanged;
        public Action<Process> ProcessChanged;
        public Action<BrowseInfo> BrowseResult;
        public Action ProcessesChanged;
        /// <summary>
        /// Kept so servers added later get the same preview setting as existing ones.
        /// </summary>
        bool NeedPreview;

        public void SetNeedPreview(bool need)
        {
            NeedPreview = need;
            foreach (var s in Servers)
                s.NeedPreview = need;
        }

        public List<ServerConnection> Servers = new List<ServerConnection>();
        public List<Process> Processes = new List<Process>();

        static Settings Sets = Settings.Instance;
        public static ServersManager Instance = new ServersManager();

        /// <summary>
        /// Writes the new positions into ViewOrder so the swap survives the next SortProcesses.
        /// </summary>
        public void SwapProcesses(int a, int b)
        {
            Process p = Processes[a];
            Processes[a] = Processes[b];
            Processes[b] = p;
            Processes[a].Sets.ViewOrder.Val = a;
            Processes[b].Sets.ViewOrder.Val = b;
        }

        /// <summary>
        /// Sorts by stored ViewOrder, then renumbers from 0. Example: values 1000, 4 and 2 sort to
        /// 2, 4, 1000 and become 0, 1, 2, so a new process with the default 1000 lands after all
        /// renumbered ones while there are fewer than 1000.
        /// </summary>
        public void SortProcesses()
        {
            Processes.InsertionSortBy(p => p.Sets.ViewOrder.Val);
            for (int i = 0; i < Processes.Count; i++)
                Processes[i].Sets.ViewOrder.Val = i;
        }

        public void Exit()
        {
            foreach (var s in Servers)
                s.Close();
        }

        public void Init()
        {
            foreach (var s in Sets.Servers)
            {
                AddServer(s);
            }
            SortProcesses();
        }
        
        /// <summary>
        /// Runs after each state update from a server. Removed and added processes are applied
        /// first, then each process is checked: one still on the server more than 5 seconds after a
        /// stop request, or still absent more than 5 seconds after a start request, has its pending
        /// flag cleared and the failure logged. Example: started at t and absent at t plus 6
        /// seconds gives Start failed.
        /// </summary>
        void OnServerChanged(ServerConnection server)
        {
            foreach (var d in server.Deleted)
            {
                Processes.Remove(d);
                Log.Mess(d, "Deleted on server");
            }
            foreach (var n in server.New)
            {
                Processes.Add(n);
                Log.Mess(n, "Added from server");
            }
            var now = DateTime.UtcNow;
            foreach (var p in Processes)
            {
                if (p.InServer)
                {
                    if (p.Info.ConfigChanged)
                        Log.Mess(p, "Config changed: \n" + p.Config.ConfigString);
                    if (p.Info.StateChanged)
                        Log.Mess(p, "State changed to " + p.Info.StateInfo.State);
                    if (p.Stopping && (now - p.StartStopTime) > TimeSpan.FromSeconds(5))
                    {
                        p.Stopping = false;
                        Log.Mess(p, "Stop failed");
                    }
                }
                else
                {
                    if (p.Starting && (now - p.StartStopTime) > TimeSpan.FromSeconds(5))
                    {
                        p.Starting = false;
                        Log.Mess(p, "Start failed");
                    }
                }
            }
            // Re-sorts and notifies only when membership changed; ServerChanged is raised every
            // time.
            if (server.Deleted.Count > 0 || server.New.Count > 0)
            {
                OnProcessesChanged();
            }
            if (ServerChanged != null) ServerChanged(server);
        }
        
        public void OnProcessChanged(Process process)
        {
            if (ProcessChanged != null) ProcessChanged(process);
        }
        
        void OnBrowseResult(BrowseInfo info)
        {
            if (BrowseResult != null)
                BrowseResult(info);
        }
        
        public void OnProcessesChanged()
        {
            SortProcesses();
            if (ProcessesChanged != null) ProcessesChanged();
        }

        /// <summary>
        /// Processes the server already holds are listed at once; callbacks are attached after
        /// that.
        /// </summary>
        ServerConnection AddServer(ServerSettings sets)
        {
            var srv = new ServerConnection(sets) { NeedPreview = NeedPreview };
            Servers.Add(srv);
            AddProcesses(srv);
            srv.Changed = OnServerChanged;
            srv.BrowseResult = OnBrowseResult;
            return srv;
        }

        void AddProcesses(Server server)       
        {
            foreach (var p in server.Processes.Values)
                Processes.Add(p);
        }

        /// <summary>
        /// Server names are compared without regard to case.
        /// </summary>
        public bool IsNameExist(string name)
        {
            foreach (var srv in Servers)
            {
                if (name.EqualsNoCase(srv.Sets.Str))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Also adds the settings to the saved server list, which RemoveServer undoes.
        /// </summary>
        public ServerConnection AddServer(string name)
        {
            ServerSettings sets = new ServerSettings() { Str = name };
            Sets.Servers.Add(sets);
            return AddServer(sets);
        }

        public Process AddProcess(ServerConnection server)
        {
            var process = server.CreateProcess();
            Processes.Add(process);
            return process;
        }

        /// <summary>
        /// Drops the server from the live and saved lists, removes its processes from the flat list
        /// and stops its thread.
        /// </summary>
        public void RemoveServer(ServerConnection server)
        {
            Servers.Remove(server);
            Sets.Servers.Remove(server.Sets);
            foreach (var p in server.Processes.Values)
                Processes.Remove(p);
            server.Close();
        }

        public void RemoveProcess(Process process)
        {
            process.Server.RemoveProcess(process);
            Processes.Remove(process);
        }

        public void Tick()
        {
            foreach (var server in Servers)
                server.Tick();
        }
    }

    // browse request to a server and its result
    public class BrowseInfo
    {
        /// <summary>
        /// Set by ServerConnection.Browse; the dialog matches replies on Server and Folder.
        /// </summary>
        public Server Server;
        public string Folder;
        /// <summary>
        /// Empty for a folder listing; otherwise the file pattern for a file listing.
        /// </summary>
        public string Filter;
        /// <summary>
        /// Filled by ServerThread.Browse; the dialog reads it as one name per line.
        /// </summary>
        public string Result;
    }

    // server thread class
    public class ServerThread : ConnectionThread
    {
        Com_SLAdsRemoveClient IServer;
        Server Server;
        /// <summary>
        /// Previous process state list, passed to SetInfoString with each new state; replaced with
        /// an empty list on every successful connect.
        /// </summary>
        ProcessStateInfoList OldList = new ProcessStateInfoList();
        /// <summary>
        /// Time of the last settings, devices and signals fetch; MinValue forces a fetch on the
        /// first poll after connecting.
        /// </summary>
        DateTime LastNames;
        public Action ChangeInfo;
        public Action<BrowseInfo> BrowseResult;

        public ServerThread(Server server)
            : base("Server thread " + server.Sets.Str, System.Threading.ThreadPriority.BelowNormal)
        {
            this.Server = server;
            Active = true;
        }

        void OnChangeInfo()
        {
            if (ChangeInfo != null)
                ChangeInfo();
        }

        void OnBrowseResult(BrowseInfo info)
        {
            if (BrowseResult != null)
                BrowseResult(info);
        }

        /// <summary>
        /// A valid client restarts state tracking, so the first poll compares against an empty list
        /// and fetches all names.
        /// </summary>
        protected override SLCommonWork.ComWrappers.IErrInfo Connect()
        {
            IServer = new Com_SLAdsRemoveClient(Server.Sets.Str);
            if (IServer.Valid)
            {
                OldList = new ProcessStateInfoList();
                LastNames = DateTime.MinValue;
            }
            return IServer;
        }

        protected override void Disconnect()
        {
            IServer.Close();
        }
                
        /// <summary>
        /// The first delegate asks the server for the listing, the second passes the filled request
        /// up through BrowseResult.
        /// </summary>
        public void Browse(BrowseInfo info)
        {
            Call("Browse", () =>
            {
                info.Result = IServer.Browse(info.Folder, info.Filter);
            }, () =>
            {
                OnBrowseResult(info);
            }, false);
        }
       
        /// <summary>
        /// Carries the result of the query delegate to the completion delegate.
        /// </summary>
        class InfoValue
        {
            public ServerInfo Info;
        }

        /// <summary>
        /// GetInfo returns null after any failed call, and the completion step then does nothing,
        /// so a failed poll leaves the last known state in place.
        /// </summary>
        public void Tick()
        {
            InfoValue value = new InfoValue();
            Call("GetInfo", () =>
            {
                value.Info = GetInfo();
            }, () =>
            {
                if (value.Info == null)
                    return;
                Server.SetInfo(value.Info);
                NotifyInfo();
            }, true);
        }
        
        /// <summary>
        /// Each call is followed by a LastError check that abandons the whole snapshot. An error
        /// state fetches only the error text; otherwise settings, devices and signals are refetched
        /// at most every 5 seconds, and each process gets its error text, its config and logo when
        /// the config changed, and input and output previews when the frame changed and previews
        /// are wanted.
        /// </summary>
        ServerInfo GetInfo()
        {
            string state = IServer.GetState();
            if (IServer.LastError) return null;
            ServerInfo sinfo = new ServerInfo();
            sinfo.SetInfoString(state, OldList);
            if (sinfo.IsError)
            {
                sinfo.ErrorText = IServer.GetError(sinfo.ServerId);
                if (IServer.LastError) return null;
            }
            else
            {
                DateTime now = DateTime.UtcNow;
                if ((now - LastNames) > TimeSpan.FromSeconds(5))
                {
                    LastNames = now;
                    string config = IServer.GetSettings();
                    if (IServer.LastError) return null;
                    sinfo.Config = config;
                    string devs = IServer.GetDevices(0);
                    if (IServer.LastError) return null;
                    sinfo.Devices = devs;
                    string signs = IServer.GetSignals(0);
                    if (IServer.LastError) return null;
                    sinfo.Signals = signs;
                }
                foreach (var pi in sinfo.Processes)
                {
                    string id = pi.StateInfo.ProcessId;
                    if (pi.IsError)
                    {
                        pi.ErrorText = IServer.GetError(id);
                        if (IServer.LastError) return null;
                    }
                    if (pi.ConfigChanged)
                    {
                        string conf = IServer.GetConfig(id);
                        if (IServer.LastError) return null;
                        pi.Config = new ProcessConfig() { ConfigString = conf };
                        int len = 0;
                        var logo = IServer.GetPreview(id, 0, ref len);
                        if (IServer.LastError) return null;
                        BitmapSource src;
                        if (Decompress(logo, out src))
                            pi.Logo = src;
                    }
                    if (pi.PreviewFrameChanged && Server.NeedPreview)
                    {
                        int frame = 0;
                        BitmapSource src;
                        var img = IServer.GetPreview(id, 1, ref frame);
                        if (IServer.LastError) return null;
                        // An empty image clears the preview; an image that fails to decode leaves
                        // the property unchanged.
                        if (img == null || img.Length == 0)
                        {
                            pi.InputPreview = null;
                        }
                        else if (Decompress(img, out src))
                        {
                            pi.InputPreview = src;
                        }
                        img = IServer.GetPreview(id, 2, ref frame);
                        if (IServer.LastError) return null;
                        if (img == null || img.Length == 0)
                            pi.OutputPreview = null;
                        else if (Decompress(img, out src))
                            pi.OutputPreview = src;
                    }
                }
            }
            return sinfo;
        }

        void NotifyInfo()
        {
            OnChangeInfo();
        }

        /// <summary>
        /// Decodes the first JPEG frame and freezes it so other threads, such as the UI thread, can
        /// read it; any decoding error returns false with src null.
        /// </summary>
        bool Decompress(byte[] image, out BitmapSource src)
        {
            try
            {
                System.IO.MemoryStream stream = new System.IO.MemoryStream(image, false);
                JpegBitmapDecoder decoder = new JpegBitmapDecoder(stream, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
                src = decoder.Frames[0];
                src.Freeze();
                return true;
            }
            catch (Exception e)
            {
                string s = e.Message;
                s.IsEmpty();
                src = null;
                return false;
            }
        }

        public void SetConfig(string processid, string config)
        {
            Call("SetConfig", () =>
            {
                IServer.SetConfig(processid, config);
            }, null, false);
        }
        
        public void SetState(string processid, ProcessStateEnum state)
        {
            // The cast maps by numeric value, so both enums must keep matching values.
            var st = (SLAdsRemoveService.enumSLAdsRemoverState)state;
            Call("SetState", () =>
            {
                IServer.SetState(processid, st);
            }, null, false);
        }
    }
}
