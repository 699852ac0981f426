/*
 * Mirrors a remote database into a local DataSet and reads and writes per-team score rows in it,
 * reaching the database over a WCF NetTcp channel. StartDataBaseUpdateThread opens the channel and
 * starts a background thread. Once a second that thread reloads the Teams and Players tables,
 * takes the first two Teams rows as team 1 and team 2, and raises DataUpdated and StatusChanged;
 * after a failed pass it drops the channel and reopens it on a later tick. CreateScores,
 * LoadScores and UpdateScores use the team keys found that way to delete, insert, read and update
 * GameEvent rows. Each of them locks the shared VhlInfoInternal, and LoadScores also locks the
 * DataSet that the thread refills. StopDataBaseUpdateThread signals the thread, waits for it and
 * closes the channel.
 */
using System;
using System.Linq;
using System.Windows;
using System.ServiceModel;
using System.Threading;
using System.Data;
using System.IO;

namespace LandeDex
{
    /// <summary>
    /// Both events are raised only from the background update thread, never from the caller of
    /// StartDataBaseUpdateThread, so a handler that touches UI objects has to marshal back to the
    /// UI thread itself.
    /// </summary>
    public class DatabaseMgr
    {
        #region Constructors

        /// <summary>
        /// Only stores the settings; no connection is made until StartDataBaseUpdateThread, and a
        /// null settings object surfaces there as ArgumentNullException from Initialize.
        /// </summary>
        public DatabaseMgr(Settings settings)
        {
            _settings = settings;
        }

        #endregion // Constructors

        #region Events

        #region StatusChangedEvent

        /// <summary>
        /// Receives true after the first successful pass following a start or a reconnect, and
        /// false after a failed pass that followed a success, and also when the thread ends other
        /// than by Abort.
        /// </summary>
        public delegate void StatusChangedHandler(bool bConnected);

        public event StatusChangedHandler StatusChanged;
        private void OnStatusChanged(bool bConnected)
        {
            if (this.StatusChanged != null)
            {
                this.StatusChanged(bConnected);
            }
        }

        #endregion // StatusChangedEvent

        #region DataUpdatedEvent

        /// <summary>
        /// Carries the Name column of the first two Teams rows; it is raised after every pass that
        /// finds at least two rows, even when nothing has changed, and once more when the thread
        /// stops.
        /// </summary>
        public delegate void DataUpdatedHandler(string team1Name, string team2Name);

        public event DataUpdatedHandler DataUpdated;
        private void OnDataUpdated(string team1Name, string team2Name)
        {
            if (this.DataUpdated != null)
            {
                this.DataUpdated(team1Name, team2Name);
            }
        }

        #endregion // DataUpdatedEvent

        #endregion // Events

        #region Properties

        #region Team1TableRowDesc

        /// <summary>
        /// Stays null until a pass finds at least two Teams rows; after that the same object is
        /// updated in place, so a reference kept by a caller sees later key and name changes.
        /// </summary>
        public TableRowDesc Team1TableRowDesc
        {
            get
            {
                return _team1TableRowDesc;
            }
        }

        #endregion // Team1TableRowDesc

        #region Team2TableRowDesc

        public TableRowDesc Team2TableRowDesc
        {
            get
            {
                return _team2TableRowDesc;
            }
        }

        #endregion // Team2TableRowDesc

        #region Initialized

        /// <summary>
        /// True only between a successful Initialize and the next Deinitialize, so it reads false
        /// while the thread is waiting to reconnect after a failed pass.
        /// </summary>
        public bool Initialized
        {
            get
            {
                return _bInitialized;
            }
        }

        #endregion // Initialized

        #endregion // Properties

        #region Fields

        #region Settings

        private Settings _settings;

        #endregion // Settings

        #region DataBaseMgr

        /// <summary>
        /// The channel proxy; the update thread takes null to mean disconnected and tries to
        /// reconnect on its next tick.
        /// </summary>
        private FensaZo.IDataBaseManager _dataBaseMgr = null;
        private ChannelFactory<FensaZo.IDataBaseManager> _databaseChannelFactory = null;

        #endregion // DataBaseMgr

        #region DataBaseSet

        /// <summary>
        /// The local cache, and also the lock object shared by the update thread's refill and
        /// LoadScores.
        /// </summary>
        private DataSet _dataBaseSet = new DataSet();

        #endregion // DataBaseSet

        #region Constants

        private const string _cTeamsTableName = "Teams";
        private const string _cPlayersTableName = "Players";
        private const string _cGameEventTableName = "GameEvent";
        
        #endregion // Constants

        #region Team1TableRowDesc

        private TableRowDesc _team1TableRowDesc = null;

        #endregion // Team1TableRowDesc

        #region Team2TableRowDesc

        private TableRowDesc _team2TableRowDesc = null;

        #endregion // Team2TableRowDesc

        #region DataBaseUpdateThread

        private Thread _dataBaseUpdateThread = null;
        private bool _bInitialized = false;

        #endregion // DataBaseUpdateThread

        #region DataBaseUpdateThreadEvent

        /// <summary>
        /// Stop signal for the update thread; it also serves as the thread's one-second wait
        /// between passes.
        /// </summary>
        private ManualResetEvent _dataBaseUpdateThreadEvent = new ManualResetEvent(false);

        #endregion // DataBaseUpdateThreadEvent

        #region DataBaseFirstUpdateEvent

        /// <summary>
        /// Set after the first successful pass, when the loop ends, or when the thread dies from an
        /// exception, so it is signalled whether or not a pass ever succeeded.
        /// </summary>
        private ManualResetEvent _dataBaseFirstUpdateEvent = new ManualResetEvent(false);

        #endregion // DataBaseFirstUpdateEvent

        #region DatabaseColumns

        private const string _cNameColumn = "Name";
        private const string _cGameEventColumn1Name = "Player1";
        private const string _cGameEventColumn2Name = "Player2";
        private const string _cGameEventPeriodColumnName = "Period";

        #endregion // DatabaseColumns

        #endregion // Fields

        #region Operations

        #region Initialize()

        /// <summary>
        /// Builds a fresh channel from Settings.DatabaseAddr. Exceptions from the Uri constructor
        /// or from Open propagate to the caller and leave _bInitialized false.
        /// </summary>
        private void Initialize()
        {
            if (_settings == null)
            {
                throw new ArgumentNullException("_settings");
            }

            // Drops any previous channel first, so the repeated calls from Start and from the
            // thread's reconnects replace the channel.
            this.Deinitialize();
            Uri dataBaseEndPointAddress = new Uri(_settings.DatabaseAddr);
            NetTcpBinding dataBaseBinding = new NetTcpBinding();
            // Raises the string-content, message and buffer limits to 1,000,000 so that
            // whole-table XML select results fit; a larger reply makes the pass fail.
            dataBaseBinding.ReaderQuotas.MaxStringContentLength = 1000000;
            dataBaseBinding.MaxReceivedMessageSize = 1000000;
            dataBaseBinding.MaxBufferSize = 1000000;
            _databaseChannelFactory = new ChannelFactory<FensaZo.IDataBaseManager>(
                dataBaseBinding, new EndpointAddress(dataBaseEndPointAddress));
            _databaseChannelFactory.Open();
            _dataBaseMgr = _databaseChannelFactory.CreateChannel();
            // Set only after the channel exists, so an exception anywhere above leaves the manager
            // marked uninitialized.
            _bInitialized = true;
        }
        #endregion // Initialize()

        #region Deinitialize()

        /// <summary>
        /// Closes the factory only when the channel is neither Faulted nor Closed, because closing
        /// a faulted communication object throws; the fields are cleared in every case.
        /// </summary>
        private void Deinitialize()
        {
            ICommunicationObject iObject = _dataBaseMgr as ICommunicationObject;
            if (iObject != null)
            {
                if (iObject.State != CommunicationState.Faulted && iObject.State != CommunicationState.Closed)
                {
                    _databaseChannelFactory.Close();
                }
            }
            _dataBaseMgr = null;
            _databaseChannelFactory = null;
            _bInitialized = false;
        }

        #endregion // Deinitialize()

        #region UpdateTeamsRows()

        /// <summary>
        /// Reads the first two Teams rows as team 1 and team 2. It returns without raising anything
        /// when the table, the Name column or a second row is missing, and then the previous
        /// descriptors stay as they were.
        /// </summary>
        private void UpdateTeamsRows()
        {
            if (_dataBaseSet.Tables.Count == 0)
            {
                return;
            }
            if (!(_dataBaseSet.Tables.Contains(_cTeamsTableName)))
            {
                return;
            }

            DataTable table = _dataBaseSet.Tables[_cTeamsTableName];

            if (!(table.Columns.Contains(_cNameColumn)))
            {
                return;
            }

            if (table.Rows.Count < 2)
            {
                return;
            }

            DataRow row = table.Rows[0];
            int primaryKey = 0;
            // The key is taken by position from the first column, not by name: "7" gives 7, while
            // an unparsable "abc" gives the fallback 0.
            if (!int.TryParse((row.ItemArray[0]).ToString(), out primaryKey))
            {
                primaryKey = 0;
            }
            // The descriptor is created once and updated in place on later passes.
            if (_team1TableRowDesc == null)
            {
                _team1TableRowDesc = new TableRowDesc(System.Convert.ToString(row[_cNameColumn]), primaryKey);
            }
            else
            {
                _team1TableRowDesc.PrimaryKey = primaryKey;
                _team1TableRowDesc.Name = System.Convert.ToString(row[_cNameColumn]);
            }

            row = table.Rows[1];
            if (!int.TryParse((row.ItemArray[0]).ToString(), out primaryKey))
            {
                // The second row falls back to 1 instead of 0, so when both keys fail to parse the
                // teams still get distinct keys, 0 and 1.
                primaryKey = 1;
            }
            if (_team2TableRowDesc == null)
            {
                _team2TableRowDesc = new TableRowDesc(System.Convert.ToString(row[_cNameColumn]), primaryKey);
            }
            else
            {
                _team2TableRowDesc.PrimaryKey = primaryKey;
                _team2TableRowDesc.Name = System.Convert.ToString(row[_cNameColumn]);
            }

            this.OnDataUpdated(_team1TableRowDesc.Name, _team2TableRowDesc.Name);
        }

        #endregion // UpdateTeamsRows()

        #region StartDataBaseUpdateThread()

        /// <summary>
        /// Initialize runs on the caller's thread, so a connection failure throws here and no
        /// thread is started. Both events are reset before the thread starts, and this instance is
        /// passed because the start method is static.
        /// </summary>
        public void StartDataBaseUpdateThread()
        {
            this.Initialize();
            _dataBaseUpdateThreadEvent.Reset();
            _dataBaseFirstUpdateEvent.Reset();
            _dataBaseUpdateThread = new Thread(DataBaseUpdateThreadStart);
            _dataBaseUpdateThread.Start(this);
        }

        #endregion // StartDataBaseUpdateThread()

        #region StopDataBaseUpdateThread()

        /// <summary>
        /// Signals the thread, waits up to Helper.AbortThreadTimeout for it to finish, aborts it if
        /// it has not, and then closes the channel.
        /// </summary>
        public void StopDataBaseUpdateThread()
        {
            _dataBaseUpdateThreadEvent.Set();
            if (_dataBaseUpdateThread != null)
            {
                if (!_dataBaseUpdateThread.Join(Helper.AbortThreadTimeout))
                {
                    _dataBaseUpdateThread.Abort();
                }
            }
            _dataBaseUpdateThread = null;
            this.Deinitialize();
        }
        /// <summary>
        /// Called from the update thread itself after an unhandled exception; a thread cannot join
        /// itself, so this only signals, clears the reference and drops the channel.
        /// </summary>
        private void StopDataBaseUpdateThreadInternal()
        {
            _dataBaseUpdateThreadEvent.Set();
            _dataBaseUpdateThread = null;
            this.Deinitialize();
        }

        #endregion // StopDataBaseUpdateThread()

        #region DataBaseUpdateThread()

        /// <summary>
        /// Each pass clears and refills the cache under the _dataBaseSet lock, so LoadScores never
        /// sees a half-loaded set. Query errors are swallowed, and the loop retries on the next
        /// one-second tick over a new channel.
        /// </summary>
        private void DataBaseUpdateThread()
        {
            // True while the connected state has not yet been reported. A failure after a success
            // sets it back to true, so the next success raises StatusChanged(true) again.
            bool bFirstTick = true;
            do
            {
                if (_dataBaseMgr == null)
                {
                    // A channel dropped after a failed pass is opened again; while the service is
                    // unreachable this fails and is retried on the next tick.
                    try
                    {
                        this.Initialize();
                    }
                    catch
                    {
                    }
                }
                if (_dataBaseMgr != null)
                {
                    try
                    {
                        lock (_dataBaseSet)
                        {
                            // DataSet.Clear empties the rows but keeps the tables and their
                            // columns, so the merges below refill the existing Teams and Players
                            // tables, and a GameEvent table merged by LoadScores also loses its
                            // rows here.
                            _dataBaseSet.Clear();

                            // The reply is XML text parsed by ReadXml. Its first table is renamed
                            // so that the cache always uses the Teams name, whatever name the XML
                            // carries.
                            string team1Select = _dataBaseMgr.executeSelectCommand("SELECT * FROM Teams");
                            DataSet teamSet = new DataSet();
                            teamSet.ReadXml(new StringReader(team1Select));
                            // An empty reply yields no tables and nothing is merged, so Teams
                            // stays cleared and UpdateTeamsRows returns early.
                            if (teamSet.Tables.Count > 0)
                            {
                                teamSet.Tables[0].TableName = _cTeamsTableName;
                                _dataBaseSet.Merge(teamSet);
                            }

                            string playerSelect = _dataBaseMgr.executeSelectCommand("SELECT * FROM Players");
                            DataSet playerSet = new DataSet();
                            playerSet.ReadXml(new StringReader(playerSelect));
                            if (playerSet.Tables.Count > 0)
                            {
                                playerSet.Tables[0].TableName = _cPlayersTableName;
                                _dataBaseSet.Merge(playerSet);
                            }
                        }

                        this.UpdateTeamsRows();

                        // The first-update event and the connected status are raised only after
                        // the first successful pass, and again after a reconnect, not merely
                        // after the thread starts.
                        if (bFirstTick)
                        {
                            _dataBaseFirstUpdateEvent.Set();
                            bFirstTick = false;
                            this.OnStatusChanged(true);
                        }
                    }
                    catch
                    {
                        // A channel that failed cannot be trusted (under Mono a broken one still
                        // reads as opened): the disconnect is reported and the channel dropped.
                        if (!bFirstTick)
                        {
                            this.OnStatusChanged(false);
                            bFirstTick = true;
                        }
                        // Abort tears the factory down without a graceful close. Deinitialize then
                        // clears the fields so that the next tick reconnects.
                        _databaseChannelFactory.Abort();
                        this.Deinitialize();
                    }
                }
            }
            while (!_dataBaseUpdateThreadEvent.WaitOne(1000));
            // After a stop, the descriptors are refreshed once more from the cached data and
            // waiters on the first-update event are released.
            this.UpdateTeamsRows();
            _dataBaseFirstUpdateEvent.Set();
        }

        #endregion // DataBaseUpdateThread()

        #region DataBaseUpdateThreadStart()

        /// <summary>
        /// After an Abort from StopDataBaseUpdateThread, it releases the first-update event and
        /// returns without raising StatusChanged(false). Any other exception stops the thread
        /// internally, and both that path and a normal exit report a disconnect.
        /// </summary>
        static private void DataBaseUpdateThreadStart(object obj)
        {
            DatabaseMgr databaseMgr = obj as DatabaseMgr;

            try
            {
                if (databaseMgr != null)
                {
                    databaseMgr.DataBaseUpdateThread();
                }
            }
            catch (ThreadAbortException)
            {
                if (databaseMgr != null) databaseMgr._dataBaseFirstUpdateEvent.Set();
                return;
            }
            catch (Exception)
            {
                if (databaseMgr != null)
                {
                    databaseMgr._dataBaseFirstUpdateEvent.Set();
                    databaseMgr.StopDataBaseUpdateThreadInternal();
                }
            }

            if (databaseMgr != null)
            {
                databaseMgr.OnStatusChanged(false);
            }
        }

        #endregion // DataBaseUpdateThreadStart

        #region CreateScores()

        /// <summary>
        /// For each known team, deletes the team's GameEvent rows (Player1 equal to its key) and
        /// inserts one new row. Player2 holds the Helper.CreateScoreString text and Type is 1. Time
        /// is written as mm:ss from whole seconds: 754.6 s becomes 754 s and "12:34", while 3700 s
        /// gives "01:40" because TimeSpan.Minutes drops the hours. Exceptions from the channel are
        /// not caught here.
        /// </summary>
        public void CreateScores(VhlInfoInternal vhlInfoInternal)
        {
            // Locks the same VhlInfoInternal that the other score methods and
            // VhlInfoMgr.PrepareVHLInfo lock, so period, time and scores are read together.
            lock (vhlInfoInternal)
            {
                TimeSpan timeSpan = new TimeSpan(0, 0, (int)vhlInfoInternal.Time);

                if (_team1TableRowDesc != null)
                {
                    _dataBaseMgr.executeInsertCommand(String.Format("DELETE FROM GameEvent WHERE Player1 = {0}",
                        _team1TableRowDesc.PrimaryKey));

                    _dataBaseMgr.executeInsertCommand(String.Format("INSERT INTO GameEvent ({0}, {1}, Type, Time, Period) VALUES({2},{3},1,{4},{5})",
                        _cGameEventColumn1Name, _cGameEventColumn2Name, _team1TableRowDesc.PrimaryKey,
                        Helper.CreateScoreString(vhlInfoInternal.Period, vhlInfoInternal.Team1PeriodsScore, vhlInfoInternal.CurrPeriodTeam1Score),
                        "'" + timeSpan.Minutes.ToString("00") + ":" + timeSpan.Seconds.ToString("00") + "'",
                        vhlInfoInternal.Period.ToString()));
                }
                if (_team2TableRowDesc != null)
                {
                    _dataBaseMgr.executeInsertCommand(String.Format("DELETE FROM GameEvent WHERE Player1 = {0}",
                        _team2TableRowDesc.PrimaryKey));

                    _dataBaseMgr.executeInsertCommand(String.Format("INSERT INTO GameEvent ({0}, {1}, Type, Time, Period) VALUES({2},{3},1,{4},{5})",
                        _cGameEventColumn1Name, _cGameEventColumn2Name, _team2TableRowDesc.PrimaryKey,
                        Helper.CreateScoreString(vhlInfoInternal.Period, vhlInfoInternal.Team2PeriodsScore, vhlInfoInternal.CurrPeriodTeam2Score),
                        "'" + timeSpan.Minutes.ToString("00") + ":" + timeSpan.Seconds.ToString("00") + "'",
                        vhlInfoInternal.Period.ToString()));
                }
            }
        }

        #endregion // CreateScores()

        #region LoadScores()

        /// <summary>
        /// Does nothing until both team descriptors exist. It fetches GameEvent and merges it into
        /// the cache under the cache lock, so the merge cannot interleave with the thread's Clear
        /// and refill. It then reads the period and each team's score string from the first two
        /// rows. Any exception is swallowed, and fields already written before it keep their new
        /// values.
        /// </summary>
        public void LoadScores(VhlInfoInternal vhlInfoInternal)
        {
            if (_team1TableRowDesc == null || _team2TableRowDesc == null)
            {
                return;
            }

            lock (vhlInfoInternal)
            {
                lock (_dataBaseSet)
                {
                    try
                    {
                        TimeSpan timeSpan = new TimeSpan(0, 0, (int)vhlInfoInternal.Time);

                        // Загружаем данные с сервера БД.
                        string gameEventSelect = _dataBaseMgr.executeSelectCommand(String.Format("SELECT * FROM {0}", "GameEvent"));
                        DataSet gameEventSet = new DataSet();
                        gameEventSet.ReadXml(new StringReader(gameEventSelect));
                        if (gameEventSet.Tables.Count > 0)
                        {
                            gameEventSet.Tables[0].TableName = _cGameEventTableName;
                            _dataBaseSet.Merge(gameEventSet);
                        }

                        if (_dataBaseSet.Tables.Count == 0)
                        {
                            return;
                        }
                        if (!(_dataBaseSet.Tables.Contains(_cGameEventTableName)))
                        {
                            return;
                        }

                        DataTable table = _dataBaseSet.Tables[_cGameEventTableName];

                        if (!(table.Columns.Contains(_cGameEventColumn2Name)))
                        {
                            return;
                        }
                        if (!(table.Columns.Contains(_cGameEventPeriodColumnName)))
                        {
                            return;
                        }

                        // Both teams' rows are needed, so fewer than two rows leaves
                        // vhlInfoInternal untouched.
                        if (table.Rows.Count < 2)
                        {
                            return;
                        }

                        // -1 marks that no period has been found yet, so only the first row whose
                        // Period parses sets it.
                        vhlInfoInternal.Period = -1;

                        for (int i = 0; i < 2; ++i)
                        {
                            DataRow row = table.Rows[i];
                            if (vhlInfoInternal.Period == -1)
                            {
                                int period;
                                if (int.TryParse(System.Convert.ToString(row[_cGameEventPeriodColumnName]), out period))
                                {
                                    vhlInfoInternal.Period = period;
                                }
                            }
                            
                            int primaryKey = 0;
                            // The team key is read by position from the second column and compared
                            // with both team keys; a row that matches neither team is ignored.
                            if (!int.TryParse((row.ItemArray[1]).ToString(), out primaryKey))
                            {
                                primaryKey = 0;
                            }

                            if (_team1TableRowDesc.PrimaryKey == primaryKey)
                            {
                                Helper.ParseScoreString(System.Convert.ToString(row[_cGameEventColumn2Name]), vhlInfoInternal.Team1PeriodsScore);
                                // Periods are 1-based and the score array is 0-based, so period 2
                                // takes element 1.
                                vhlInfoInternal.CurrPeriodTeam1Score = vhlInfoInternal.Team1PeriodsScore[vhlInfoInternal.Period - 1];
                            }
                            else if (_team2TableRowDesc.PrimaryKey == primaryKey)
                            {
                                Helper.ParseScoreString(System.Convert.ToString(row[_cGameEventColumn2Name]), vhlInfoInternal.Team2PeriodsScore);
                                vhlInfoInternal.CurrPeriodTeam2Score = vhlInfoInternal.Team2PeriodsScore[vhlInfoInternal.Period - 1];
                            }
                        }
                    }
                    catch
                    {
                    }
                }
            }
        }

        #endregion // LoadScores()

        #region UpdateScores()

        /// <summary>
        /// Rewrites only the Player2 score text of each team's GameEvent rows, matching Player1
        /// against the key as a quoted literal; time and period are not written, unlike
        /// CreateScores.
        /// </summary>
        public void UpdateScores(VhlInfoInternal vhlInfoInternal)
        {
            lock (vhlInfoInternal)
            {
                TimeSpan timeSpan = new TimeSpan(0, 0, (int)vhlInfoInternal.Time);

                if (_team1TableRowDesc != null)
                {
                    _dataBaseMgr.executeInsertCommand(String.Format("UPDATE GameEvent Set {0} = {1} Where {2} = '{3}'",
                        _cGameEventColumn2Name,
                        Helper.CreateScoreString(vhlInfoInternal.Period, vhlInfoInternal.Team1PeriodsScore, vhlInfoInternal.CurrPeriodTeam1Score),
                        _cGameEventColumn1Name,
                        _team1TableRowDesc.PrimaryKey));
                }
                if (_team2TableRowDesc != null)
                {
                    _dataBaseMgr.executeInsertCommand(String.Format("UPDATE GameEvent Set {0} = {1} Where {2} = '{3}'",
                        _cGameEventColumn2Name,
                        Helper.CreateScoreString(vhlInfoInternal.Period, vhlInfoInternal.Team2PeriodsScore, vhlInfoInternal.CurrPeriodTeam2Score),
                        _cGameEventColumn1Name,
                        _team2TableRowDesc.PrimaryKey));
                }
            }
        }

        #endregion // UpdateScores()


        #endregion // Operations
    }
}
