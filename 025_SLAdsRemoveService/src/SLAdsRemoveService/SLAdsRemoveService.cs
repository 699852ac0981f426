/*
 * Runs as a Windows service that keeps a shared list of Player objects and lets clients configure
 * and watch them through the ISLAdsRemove methods. OnServiceStart checks that the needed COM
 * components can be created, keeps one movie creator, and rebuilds players from the
 * SLAdsRemoveService registry key. SetConfig and SetState change players and then rewrite that
 * key, so the next start can restore them. OnServiceStop switches players to Bypass, disposes them
 * and releases the creator. The m_Players list also serves as the lock for the whole set, while
 * each Player is locked for calls on that player alone.
 */
using System;
using System.Collections.Generic; // List
using System.ComponentModel; // RunInstaller
using System.Configuration.Install; // Installer
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;// ComVisible
using System.ServiceModel;
using System.ServiceProcess; // ServiceBase

using CalroZo;
using MovieListLibraryLib;
using FDExtSrvdLib;
using SLAdsRemoveInstanceLib;
using SLRegServiceLib;
using SLTMPlaybackLib;

namespace SLAdsRemoveService
{
    /// <summary>
    /// All context is static, so every SLAdsRemove instance shares one player list, init flag,
    /// error text and movie creator.
    /// </summary>
    public class SLAdsRemove : ISLAdsRemove
    {
        // static context
        static bool m_bInited = false;
        /// <summary>
        /// Returned by GetError when the service is not inited or no player ID is given;
        /// OnServiceStart sets it to the first component that failed, or to "No errors".
        /// </summary>
        static string m_szErrorInfo = "ERROR";
        /// <summary>
        /// Holds the players and is also the monitor for the set; code that needs both locks takes
        /// this one first and then the player's.
        /// </summary>
        static List<Player> m_Players = new List<Player>();
        /// <summary>
        /// GetState indexes this with the player's state cast to int, so the entries must stay in
        /// the order of the enum's numeric values.
        /// </summary>
        static string[] szStateName = { "None", "Bypass", "Live", "Task", "Error" };
        /// <summary>
        /// Created in OnServiceStart and kept for the service's lifetime; GetSettings reads file
        /// filters from it and GetPreview passes it to Player.GetImage.
        /// </summary>
        static ISLTMMovieCreator m_MLCreator = null;

        public SLAdsRemove()
        {
        }


        //////////////////////////////////////////////////////////////////////////

        internal bool OnServiceStart()
        {
            // The whole start runs under the list lock, so concurrent calls cannot probe twice;
            // once m_bInited is set, later calls return true at once.
            lock (m_Players)
            { // Mutex-1
                if (m_bInited)
                    return true;

                // check FDExtSrvd
                try
                {
                    Trace.WriteLine("SLAdsRemoveService::Check FDExtMgr");
                    // Each probe creates a COM object only to prove it can be instantiated and
                    // releases it at once; an exception leaves the service uninited, with the
                    // error naming the component.
                    FDExtMgr pFDExtMgr = new FDExtMgr();
                    if (Marshal.IsComObject(pFDExtMgr))
                        Marshal.ReleaseComObject(pFDExtMgr);
                }
                catch (Exception x)
                {
                    Trace.WriteLine(string.Format("SLAdsRemoveService::Check FDExtMgr exception: {0}", x.Message));
                    m_szErrorInfo = "No FDExtMgr";
                    return false;
                }

                // check SLTMVideoPlayer4TE_OEM
                try
                {
                    Trace.WriteLine("SLAdsRemoveService::Check SLTMVideoPlayer4TE_OEM");
                    SLTMVideoPlayer4TE_OEM pPlayer = new SLTMVideoPlayer4TE_OEM();
                    if (Marshal.IsComObject(pPlayer))
                        Marshal.ReleaseComObject(pPlayer);
                }
                catch (Exception x)
                {
                    Trace.WriteLine(string.Format("SLAdsRemoveService::Check SLTMVideoPlayer4TE_OEM exception: {0}", x.Message));
                    m_szErrorInfo = "No SLTMVideoPlayer4TE_OEM";
                    return false;
                }

                // check serial lpt port interface
                try
                {
                    Trace.WriteLine("SLAdsRemoveService::Check SLGPIMgr");
                    SLGPIMgr pGPIMgr = new SLGPIMgr();
                    if (Marshal.IsComObject(pGPIMgr))
                        Marshal.ReleaseComObject(pGPIMgr);
                }
                catch (Exception x)
                {
                    Trace.WriteLine(string.Format("SLAdsRemoveService::Check SLGPIMgr exception: {0}", x.Message));
                    m_szErrorInfo = "No SLGPIMgr";
                    return false;
                }

                // check media list creator
                try
                {
                    Trace.WriteLine("SLAdsRemoveService::Check SLTMMovieCreator");
                    // Unlike the probes, this instance is kept in m_MLCreator rather than
                    // released.
                    m_MLCreator = new SLTMMovieCreator();
                }
                catch (Exception x)
                {
                    Trace.WriteLine(string.Format("SLAdsRemoveService::Check SLTMMovieCreator exception: {0}", x.Message));
                    m_szErrorInfo = "No SLTMMovieCreator";
                    return false;
                }

                m_szErrorInfo = "No errors";
                // The flag is set before restoring, so GetState reports OK even when restoring
                // adds no players.
                m_bInited = true;

                // restore from persistence saved
                Trace.WriteLine("SLAdsRemoveService::Restore player's state");
                // The result is ignored, so start succeeds even if the registry key cannot be
                // opened; RestorePlayers adds to m_Players directly because this lock is already
                // held.
                RestorePlayers();

                return true;
            } // Mutex-1 !
        }
        
        internal void OnServiceStop()
        {
            lock (m_Players)
            { // Mutex-2
                foreach (Player ThePlayer in m_Players)
                {
                    // Nothing is saved here, so the registry keeps the states written by the last
                    // SetConfig or SetState for the next RestorePlayers.
                    ThePlayer.SetState(enumSLAdsRemoverState.Bypass);
                    ThePlayer.Dispose();
                }
                m_Players.Clear();

                // After release the field is null, so a later GetPreview passes null to GetImage.
                if (m_MLCreator != null && Marshal.IsComObject(m_MLCreator))
                {
                    Marshal.ReleaseComObject(m_MLCreator);
                    m_MLCreator = null;
                }
            } // Mutex-2 !
        }

        //////////////////////////////////////////////////////////////////////////

        private Player FindPlayer(string szPlayerID)
        {
            // Compares IDs with exact, case-sensitive equality and returns the first match, or
            // null.
            lock (m_Players)
            { // Mutex-1
                foreach (Player player in m_Players)
                {
                    if (player.PlayerID() == szPlayerID)
                        return player;
                }
                return null;
            } // Mutex-1 !
        }

        private bool FindTheSameDevice(Player ThePlayer)
        {
            // The player itself is skipped by reference, so this works whether ThePlayer is
            // already in the list or not; true means another player reports the same device name.
            string szDeviceName = ThePlayer.DeviceName();
            lock (m_Players)
            { // Mutex-1
                foreach (Player player in m_Players)
                {
                    if (player != ThePlayer && szDeviceName == player.DeviceName())
                        return true;
                }
                return false;
            } // Mutex-1 !
        }


        /// <summary>
        /// A null or empty config closes the player; any other config changes an existing player or
        /// creates a new one. For example, ("P1", "") removes and disposes P1, and returns false if
        /// P1 is unknown.
        /// </summary>
        private bool SetConfigLocal(string szPlayerID, string szConfig)
        {
            if (szPlayerID == null || szPlayerID == "")
                return false;


            if (szConfig == null || szConfig == "")
            { // close
                Player ThePlayer = FindPlayer(szPlayerID);
                if (ThePlayer == null)
                    return false;

                // The player leaves the list before Dispose, so FindPlayer no longer returns it;
                // disposing under the player's lock waits for any call that holds that lock.
                lock (m_Players)
                    m_Players.Remove(ThePlayer);

                lock (ThePlayer)
                    ThePlayer.Dispose();
                return true;
            }
            else
            { // create or change
                Player ThePlayer = FindPlayer(szPlayerID);
                if (ThePlayer != null)
                {
                    lock (m_Players)
                    lock (ThePlayer)
                    { // Mutex-2
                        // ChangeConfig is tried first; if it fails, the same object is set up
                        // again with InitPlayer, and only if that fails too is a device clash with
                        // another player reported. The player stays in the list either way, so
                        // GetError can still report its failure.
                        if (ThePlayer.ChangeConfig(szConfig))
                            return true;

                        if (ThePlayer.InitPlayer(szPlayerID, szConfig))
                            return true;

                        if (FindTheSameDevice(ThePlayer))
                            ThePlayer.SetErrorDeviceBusy();

                        return false;
                    } // Mutex-2 !
                }
                else
                { // create player
                    // The new player is set up outside the list lock and is added even when
                    // InitPlayer fails, so GetState and GetError can report it; the caller
                    // receives bInit.
                    ThePlayer = new Player();
                    bool bInit = ThePlayer.InitPlayer(szPlayerID, szConfig);

                    if (!bInit && FindTheSameDevice(ThePlayer))
                        ThePlayer.SetErrorDeviceBusy();


                    lock (m_Players)
                    { // Mutex-2
                        m_Players.Add(ThePlayer);
                        return bInit;
                    } // Mutex-2 !
                }
            }
        }

        /// <summary>
        /// Writes PlayerCnt and then Player{n}_ID, Player{n}_Config and Player{n}_State with n
        /// counted from 1; with two players that is PlayerCnt=2 and six further values. All errors
        /// are swallowed.
        /// </summary>
        private void SavePlayers()
        {
            try
            {
                SLLocalMachineKey key = new SLLocalMachineKey();
                key.Create("SLAdsRemoveService");
                lock (m_Players)
                { // Mutex-1
                    // Entries past the new count from an earlier save stay in the key, but
                    // RestorePlayers reads only PlayerCnt entries, so they are ignored.
                    key.SetDWORDValue("PlayerCnt", (uint)m_Players.Count);
                    for (int i = 0; i < m_Players.Count; i++)
                    {
                        lock (m_Players[i])
                            try
                            {
                                double timeout = 0;
                                Player player = m_Players[i];
                                string szConfig = player.GetConfig();
                                // The timeout is read only because GetState requires the out
                                // argument; only the state is stored.
                                enumSLAdsRemoverState state = player.GetState(out timeout);

                                key.SetStringValue(string.Format("Player{0}_ID", i + 1), player.PlayerID(), 1u);
                                key.SetStringValue(string.Format("Player{0}_Config", i + 1), szConfig, 1u);
                                // If one player throws, its slot may be partly written while
                                // PlayerCnt still counts it.
                                key.SetDWORDValue(string.Format("Player{0}_State", i + 1), (uint)state);
                            }
                            catch
                            {
                            }
                    }
                } // Mutex-1 !
                key.Close();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Reads the layout written by SavePlayers and returns false only if the key cannot be
        /// created or opened; a failing entry is skipped without stopping the loop.
        /// </summary>
        private bool RestorePlayers()
        {
            try
            {
                SLLocalMachineKey key = new SLLocalMachineKey();
                key.Open("SLAdsRemoveService", 0x20019u); // KEY_READ
                try
                {
                    uint cnt = 0;
                    key.QueryDWORDValue("PlayerCnt", out cnt);
                    for (uint i = 0; i < cnt; i++)
                    {
                        try
                        {
                            string szPlayerID = null;
                            string szConfig = null;
                            uint state = 0;

                            key.QueryStringValue(string.Format("Player{0}_ID", i + 1), out szPlayerID);
                            key.QueryStringValue(string.Format("Player{0}_Config", i + 1), out szConfig);
                            key.QueryDWORDValue(string.Format("Player{0}_State", i + 1), out state);

                            // Entries with an empty ID or config are skipped, and so is an ID
                            // already in the list, so a repeated ID creates only one player.
                            if (szPlayerID != null && szPlayerID != ""
                             && szConfig != null && szConfig != ""
                             && FindPlayer(szPlayerID) == null
                                )
                            { // crete player instance
                                Player player = new Player();
                                // As in SetConfigLocal, a failed player is still added and is
                                // marked device busy when another player already uses its device.
                                if (!player.InitPlayer(szPlayerID, szConfig) && FindTheSameDevice(player))
                                    player.SetErrorDeviceBusy();

                                m_Players.Add(player);

                                // Saved Live and Task states both restart as Live; for example, a
                                // saved Task comes back as Live. Any other saved state leaves the
                                // player as InitPlayer left it.
                                if (state == (uint)enumSLAdsRemoverState.Live || state == (uint)enumSLAdsRemoverState.Task)
                                    player.SetState(enumSLAdsRemoverState.Live); // start with live

                            }
                        }
                        catch
                        {
                        }
                    }
                }
                catch
                {
                }
                key.Close();
                return true;
            }
            catch
            {
                return false;
            }
        }

        //////////////////////////////////////////////////////////////////////////

        public string GetDevices(int lcid)
        {
            string szDevices = "";
            try
            {
                FDExtMgr pFDExtMgr = new FDExtMgr();

                // get_NextValidFDObjectInfo advances idx by ref, so the loop ends when idx reaches
                // the count or when a call throws.
                int cnt = pFDExtMgr.FDObjectsCount;
                int idx = 0;
                while (idx < cnt)
                {
                    try
                    {
                        CFDObjType ObjType = CFDObjType.FDObjType_TitleTarget;
                        CFDObjectInfo r1 = pFDExtMgr.get_NextValidFDObjectInfo(ref idx, ObjType);
                        CFDObjectInfo r2 = r1;
                        pFDExtMgr.TranslateFDObjectInfo((uint)lcid, ref r2);

                        // Each line holds the board and registry names from r1, a tab, then the
                        // board and friendly names from r2 after translation for lcid.
                        szDevices += string.Format("{0} {1}\t{2} {3}\n", 
                                                    Player.wchar2string(r1.m_BoardName), Player.wchar2string(r1.m_FDObjRegName),
                                                    Player.wchar2string(r2.m_BoardName), Player.wchar2string(r2.m_FDObjFriendlyName));
                    }
                    catch
                    { 
                        break;
                    }
                }
                if (Marshal.IsComObject(pFDExtMgr))
                    Marshal.ReleaseComObject(pFDExtMgr);
            }
            catch { }

            return szDevices;
        }

        public string GetSignals(int lcid)
        {
            string szSignals = "";
            try
            {
                SLGPIMgr pGPIMgr = new SLGPIMgr();

                const int nSignalGroup = 4098;

                // Each GPI line repeats the name on both sides of a tab; the loop stops at the
                // count or at the first empty name, and any exception returns the lines built so
                // far.
                pGPIMgr.Rescan(nSignalGroup);

                int nCountOfGPIs;
                pGPIMgr.GetCountOfGPIs(out nCountOfGPIs);
                int iGPI = 0;
                while (iGPI < nCountOfGPIs)
                {
                    string szGPIName = null;
                    CGPITypes GPIType = CGPITypes.GPIT_TotalTypes;

                    pGPIMgr.GetNextValidGPIInfo(ref iGPI, out szGPIName, out GPIType);
                    if (szGPIName == null || szGPIName == "")
                        break;

                    szSignals += string.Format("{0}\t{0}\n", szGPIName); 
                }
                if (Marshal.IsComObject(pGPIMgr))
                    Marshal.ReleaseComObject(pGPIMgr);
            }
            catch { }
            return szSignals;
        }

        public string GetSettings()
        {
            string szSettings = "";
            try
            {
                ISLTMMovieTypes pMLCreator = m_MLCreator as ISLTMMovieTypes;
                // Each filter string is split on '|' and element 1 is used; if GetFilter returned
                // "Images|*.bmp;*.png", LogoFilters would be "*.bmp;*.png".
                string[] pLogoFilters = pMLCreator.GetFilter(SLTMMovieType.eMovieType_AllImages).Split('|');
                string[] pTaskFilters = pMLCreator.GetFilter(SLTMMovieType.eMovieType_Film).Split('|');

                // TaskFilters joins the logo filters, the film filters and *.SLBlock with ';'. If
                // this block throws, szSettings stays empty, but the license lines below are still
                // appended.
                szSettings = string.Format("LogoFilters={0}\nTaskFilters={0};{1};*.SLBlock\n", pLogoFilters[1], pTaskFilters[1]);
            }
            catch { }


            // --------------------------------------------------------
            int nTotal = 0;
            int nFree = 0;
            int nUsed = 0;

            Player UsedPlayer = null;
            
            // License counts come from the first player if there is one; otherwise a temporary
            // SLAdsRemPlayer is created, and if that fails all three counts stay 0.
            lock (m_Players)
            { // Mutex-1
                if (m_Players.Count > 0)
                    UsedPlayer = m_Players[0];
            } // Mutex-1 !

            if (UsedPlayer != null)
            {
                UsedPlayer.GetLicInfo(out nTotal, out nFree, out nUsed);
            }
            else
            {
                try
                { // fake player instance
                    ISLAdsRemPlayer pFakePlayer = new SLAdsRemPlayer();
                    if (pFakePlayer != null)
                    {
                        pFakePlayer.GetLicInfo(out nTotal, out nFree, out nUsed);

                        if (Marshal.IsComObject(pFakePlayer))
                            Marshal.ReleaseComObject(pFakePlayer);
                    }
                }
                catch
                {
                }
            }
            szSettings += string.Format("LicTotal={0}\nLicFree={1}\nLicUsed={2}\n", nTotal, nFree, nUsed);
            return szSettings;
        }

        /// <summary>
        /// An empty path lists the drive roots, and Replace turns a root such as "C:\" into "C:"
        /// plus a newline. With a path and no filter it lists subdirectory names; with a filter it
        /// lists the matching file names. Any exception returns what was collected so far.
        /// </summary>
        public string Browse(string path, string filter)
        {
            string szFind = "";
            try
            {
                if (path == null || path == "")
                {
                    string[] drives = System.IO.Directory.GetLogicalDrives();
                    for (int i = 0; i < drives.Count(); i++)
                        szFind += drives[i].Replace('\\', '\n');
                }
                else
                {
                    if (filter == null || filter == "")
                    {
                        string[] dirs = System.IO.Directory.GetDirectories(path + "\\");
                        for (int i = 0; i < dirs.Count(); i++)
                            szFind = szFind + System.IO.Path.GetFileName(dirs[i]) + '\n';
                    }
                    else
                    {
                        char[] splitter = { ';' };
                        string[] filters = filter.Split(splitter);
                        // Each ';'-separated pattern is reduced to its extension, so "*.avi"
                        // becomes ".avi", and file extensions are then compared
                        // case-insensitively, so "clip.AVI" matches.
                        for (int i = 0; i < filters.Count(); i++)
                            filters[i] = System.IO.Path.GetExtension(filters[i]);

                        string[] files = System.IO.Directory.GetFiles(path + "\\");
                        for (int i = 0; i < files.Count(); i++)
                        {
                            string ext = System.IO.Path.GetExtension(files[i]);
                            for (int j = 0; j < filters.Count(); j++)
                            {
                                if (string.Compare(filters[j], ext, true) == 0)
                                {
                                    szFind = szFind + System.IO.Path.GetFileName(files[i]) + '\n';
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            catch { }
            return szFind;
        }

        //////////////////////////////////////////////////////////////////////////

        public bool SetConfig(string szPlayerID, string szConfig)
        {
            // The full list is saved after every call, including failed ones and closes, so the
            // registry follows the list.
            bool bResult = SetConfigLocal(szPlayerID, szConfig);

            SavePlayers(); // make Persistence

            return bResult;
        }

        public string GetConfig(string szPlayerID)
        {
            // An unknown ID gives an empty string rather than null.
            Player ThePlayer = FindPlayer(szPlayerID);
            if (ThePlayer != null)
                lock (ThePlayer)
                    return ThePlayer.GetConfig();

            return "";
        }

        public bool SetState(string szPlayerID, enumSLAdsRemoverState nState)
        {
            bool bResult = false;
            // An unknown ID returns false, but the list is still saved.
            Player ThePlayer = FindPlayer(szPlayerID);
            if (ThePlayer != null)
                lock (ThePlayer)
                    bResult = ThePlayer.SetState(nState);

            SavePlayers(); // make Persistence

            return bResult;
        }

        public string GetState()
        {
            // A service line comes first, and if init has not finished it is the only line. Player
            // lines are built under the list lock only; Timeout uses F0, so 12.6 prints as 13, and
            // ConfigCount comes from Version().
            lock (m_Players)
            { // Mutex-1
                if (!m_bInited)
                    return "PlayerID=Service;State=Error\n";

                string szState = "PlayerID=Service;State=OK\n";
                foreach (Player ThePlayer in m_Players)
                {
                    double TimeOut = 0.0;
                    int nSTate = (int)ThePlayer.GetState(out TimeOut);
                    szState += string.Format("PlayerID={0};State={1};PreviewFrame={2};Timeout={3};ConfigCount={4}\n", ThePlayer.PlayerID(), szStateName[nSTate], ThePlayer.PreviewFrameNumber(), TimeOut.ToString("F0"), ThePlayer.Version());
                }
                return szState;
            } // Mutex-1 !
        }

        public string GetError(string szPlayerID)
        {
            // Without init or an ID the service error text is returned; an unknown ID gets the
            // fixed text below.
            if (!m_bInited || szPlayerID == null || szPlayerID == "")
                return m_szErrorInfo;

            Player ThePlayer = FindPlayer(szPlayerID);
            if (ThePlayer != null)
                lock (ThePlayer)
                    return ThePlayer.GetError();

            return "Wrang player ID";
        }

        public byte[] GetPreview(string szPlayerID, int nSourceType, ref uint nFrameIndex)
        {
            // Unlike GetConfig, GetImage is called without the player's lock; nFrameIndex goes by
            // ref to GetImage, and an unknown ID returns null.
            Player ThePlayer = FindPlayer(szPlayerID);
            byte[] FrameData = null;
            if (ThePlayer != null)
            {
                FrameData = ThePlayer.GetImage(m_MLCreator, nSourceType, ref nFrameIndex);
            }

            return FrameData;
        }
    }

	//////////////////////////////////////////////////////////////////////////
	[RunInstaller(true)]
	public class SLARInstaller : Installer
	{
		ServiceInstaller serviceInstaller;
		ServiceProcessInstaller processInstaller;

		public SLARInstaller()
		{
			this.processInstaller = new ServiceProcessInstaller();
			this.serviceInstaller = new ServiceInstaller();

			// The service runs under the LocalSystem account and starts automatically with
			// Windows.
			this.processInstaller.Account = ServiceAccount.LocalSystem;
			this.serviceInstaller.StartType = ServiceStartMode.Automatic;
			this.serviceInstaller.ServiceName = "SLAdsRemoveService";

			this.Installers.Add(serviceInstaller);
			this.Installers.Add(processInstaller);
		}
	}
}
