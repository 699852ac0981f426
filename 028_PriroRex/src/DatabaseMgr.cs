/*
 * Keeps a WCF net.tcp client to a remote database service and polls its Teams and Players tables
 * on a background thread into one shared DataSet. From the first two Teams rows it keeps two
 * TableRowDesc objects and raises DataUpdated with their names after each poll that finds them.
 * StatusChanged reports true after the first successful poll and false when the poller thread
 * ends, except when it is aborted. CreateScores, UpdateScores and LoadScores write and read one
 * GameEvent row per team, keyed by the team primary key, so they depend on a poll having filled
 * the team descriptors. The channel fields are replaced under _wcfLock, and the DataSet is filled
 * and read under a lock on itself.
 */
using System;
using System.IO;
using System.Data;
using System.ServiceModel;
using System.Threading;
using FensaZo;

namespace PriroRex
{
    public class DatabaseMgr
    {

        /// <summary>
        /// Supplies DatabaseAddr, read on every Initialize, so a changed address takes effect at
        /// the next reconnect.
        /// </summary>
        private Settings _settings;

        /// <summary>
        /// Channel proxy to the service; it is null while no connection is open, which is what
        /// makes the poll loop try to reconnect.
        /// </summary>
        private IDataBaseManager _dataBaseMgr;
        /// <summary>
        /// Factory that owns the channel; Deinitialize closes both and nulls both.
        /// </summary>
        private ChannelFactory<IDataBaseManager> _databaseChannelFactory;

        private const string _cTeamsTableName = "Teams";
        private const string _cPlayersTableName = "Players";
        private const string _cGameEventTableName = "GameEvent";

        /// <summary>
        /// Null until a poll finds at least two Teams rows with a Name column; after that the same
        /// instances are updated in place, so references taken from the properties see later polls.
        /// </summary>
        private TableRowDesc _team1TableRowDesc;
        private TableRowDesc _team2TableRowDesc;

        /// <summary>
        /// Poller thread, or null while none is running.
        /// </summary>
        private Thread _dataBaseUpdateThread;

        private const string _cNameColumn = "Name";
        private const string _cGameEventColumn1Name = "Player1";
        private const string _cGameEventColumn2Name = "Player2";
        private const string _cGameEventPeriodColumnName = "Period";

        /// <summary>
        /// Last score strings sent by UpdateScores; Initialize resets them to null so the first
        /// UpdateScores after any reconnect always writes.
        /// </summary>
        private string _team1OldScore;
        private string _team2OldScore;

        /// <summary>
        /// Raised on the poller thread, not on the caller's thread.
        /// </summary>
        public delegate void StatusChangedHandler(bool bConnected);
        public event StatusChangedHandler StatusChanged;

        private void OnStatusChanged(bool bConnected)
        {
            StatusChanged?.Invoke(bConnected);
        }

        /// <summary>
        /// Raised on the poller thread after every poll that yields two team rows, even when the
        /// names have not changed.
        /// </summary>
        public delegate void DataUpdatedHandler(string team1Name, string team2Name);
        public event DataUpdatedHandler DataUpdated;

        private void OnDataUpdated(string team1Name, string team2Name)
        {
            DataUpdated?.Invoke(team1Name, team2Name);
        }

        public TableRowDesc Team1TableRowDesc
        {
            get
            {
                return _team1TableRowDesc;
            }
        }

        public TableRowDesc Team2TableRowDesc
        {
            get
            {
                return _team2TableRowDesc;
            }
        }

        /// <summary>
        /// Serializes opening and closing of the channel between the poller and
        /// StopDataBaseUpdateThread.
        /// </summary>
        private readonly object _wcfLock = new object();
        /// <summary>
        /// Holds the latest polled Teams and Players rows, plus GameEvent rows merged in by
        /// LoadScores.
        /// </summary>
        private DataSet _dataBaseSet = new DataSet();
        /// <summary>
        /// Stop signal; the poll loop also waits on it for its one second pause, so setting it ends
        /// the wait early.
        /// </summary>
        private ManualResetEvent _dataBaseUpdateThreadEvent = new ManualResetEvent(false);
        /// <summary>
        /// Set after the first successful poll and again whenever the poller ends, so it ends up
        /// signaled whether or not any poll succeeded.
        /// </summary>
        private ManualResetEvent _dataBaseFirstUpdateEvent = new ManualResetEvent(false);

        public DatabaseMgr(Settings settings)
        {
            _settings = settings;
        }

        /// <summary>
        /// Closes any previous channel first, so at most one channel is open; the Uri constructor
        /// or Open can throw, in which case _dataBaseMgr stays null.
        /// </summary>
        private void Initialize()
        {
            Deinitialize();

            lock (_wcfLock)
            {
                Uri uri = new Uri(_settings.DatabaseAddr);

                NetTcpBinding binding = new NetTcpBinding();
                // Raised to 1,000,000 above the WCF defaults so that large XML select results are
                // not rejected.
                binding.ReaderQuotas.MaxStringContentLength = 1000000;
                binding.MaxReceivedMessageSize = 1000000;
                binding.MaxBufferSize = 1000000;

                _databaseChannelFactory = new ChannelFactory<IDataBaseManager>(binding, new EndpointAddress(uri));
                _databaseChannelFactory.Open();

                _dataBaseMgr = _databaseChannelFactory.CreateChannel();

                _team1OldScore = null;
                _team2OldScore = null;
            }
        }

        /// <summary>
        /// The finally block nulls both fields even when closing throws, so the poll loop always
        /// treats the connection as gone and reopens it next pass.
        /// </summary>
        private void Deinitialize()
        {
            lock (_wcfLock)
            {
                try
                {
                    WCFHelper.CloseCommunicationObject(_dataBaseMgr as ICommunicationObject);
                    WCFHelper.CloseCommunicationObject(_databaseChannelFactory);
                }
                finally
                {
                    _dataBaseMgr = null;
                    _databaseChannelFactory = null;
                }
            }
        }

        /// <summary>
        /// Takes team 1 from Teams row 0 and team 2 from row 1, with the key from the first column
        /// and the name from Name; if any check fails it returns without touching the descriptors
        /// or raising DataUpdated.
        /// </summary>
        private void UpdateTeamsRows()
        {
            if (_dataBaseSet.Tables.Count == 0)
            {
                return;
            }

            if (!_dataBaseSet.Tables.Contains(_cTeamsTableName))
            {
                return;
            }

            //check if table "Teams" contains the name column
            DataTable table = _dataBaseSet.Tables[_cTeamsTableName];
            if (!table.Columns.Contains(_cNameColumn))
            {
                return;
            }

            if (table.Rows.Count < 2)
            {
                return;
            }

            //team 1

            DataRow dataRow = table.Rows[0];

            int primaryKey;
            // The key is parsed from the text of the first column; for example "7" gives 7, while
            // a non-numeric value falls back to 0.
            if (!Int32.TryParse(dataRow.ItemArray[0].ToString(), out primaryKey))
            {
                primaryKey = 0;
            }

            if (_team1TableRowDesc == null)
            {
                _team1TableRowDesc = new TableRowDesc(Convert.ToString(dataRow[_cNameColumn]), primaryKey);
            }
            else
            {
                _team1TableRowDesc.PrimaryKey = primaryKey;
                _team1TableRowDesc.Name = Convert.ToString(dataRow[_cNameColumn]);
            }

            //team 2

            dataRow = table.Rows[1];

            // The fallback for the second team is 1, so two unparsable keys still yield different
            // keys 0 and 1.
            if (!Int32.TryParse(dataRow.ItemArray[0].ToString(), out primaryKey))
            {
                primaryKey = 1;
            }

            if (_team2TableRowDesc == null)
            {
                _team2TableRowDesc = new TableRowDesc(Convert.ToString(dataRow[_cNameColumn]), primaryKey);
            }
            else
            {
                _team2TableRowDesc.PrimaryKey = primaryKey;
                _team2TableRowDesc.Name = Convert.ToString(dataRow[_cNameColumn]);
            }

            OnDataUpdated(_team1TableRowDesc.Name, _team2TableRowDesc.Name);
        }

        /// <summary>
        /// Initialize runs on the caller's thread, so an unreachable or malformed address throws
        /// here and no thread is started.
        /// </summary>
        public void StartDataBaseUpdateThread()
        {
            Initialize();

            _dataBaseUpdateThreadEvent.Reset();
            _dataBaseFirstUpdateEvent.Reset();

            _dataBaseUpdateThread = new Thread(new ParameterizedThreadStart(DataBaseUpdateThreadStart));
            // The instance is passed as the start argument because the entry method is static.
            _dataBaseUpdateThread.Start(this);
        }

        /// <summary>
        /// Waits up to Helper.AbortThreadTimeout for the loop to notice the stop signal, which can
        /// take a full poll plus one second, and aborts the thread only if it is still running.
        /// </summary>
        public void StopDataBaseUpdateThread()
        {
            _dataBaseUpdateThreadEvent.Set();

            if (_dataBaseUpdateThread != null && !_dataBaseUpdateThread.Join(Helper.AbortThreadTimeout))
            {
                _dataBaseUpdateThread.Abort();
            }

            _dataBaseUpdateThread = null;

            Deinitialize();
        }

        /// <summary>
        /// Used from the poller thread itself after an unexpected exception, so it does not join,
        /// since a thread cannot join itself.
        /// </summary>
        private void StopDataBaseUpdateThreadInternal()
        {
            _dataBaseUpdateThreadEvent.Set();

            _dataBaseUpdateThread = null;

            Deinitialize();
        }

        /// <summary>
        /// Polls the Teams and Players tables about once a second until the stop event is set. A
        /// failed poll is swallowed and retried on the next pass over a new channel, so a dropped
        /// connection never ends the loop by itself.
        /// </summary>
        private void DataBaseUpdateThread()
        {
            bool firstUpdate = true;

            do
            {
                if (_dataBaseMgr == null)
                {
                    // A channel dropped after a failed poll is opened again; while the service is
                    // unreachable this fails and is retried on the next pass.
                    try
                    {
                        Initialize();
                    }
                    catch
                    {
                    }
                }

                if (_dataBaseMgr != null)
                {
                    try
                    {
                        // Locking while the DataSet is cleared and refilled keeps LoadScores from
                        // seeing it half filled.
                        lock (_dataBaseSet)
                        {
                            // Clear removes the rows but keeps the tables and their columns, so
                            // each poll replaces the previous rows rather than adding to them.
                            _dataBaseSet.Clear();

                            // The service returns DataSet XML; the first table is renamed so the
                            // rows merge into the "Teams" table whatever name the service gave it.
                            string teamsResult = _dataBaseMgr.executeSelectCommand("SELECT * FROM Teams");

                            DataSet teamsDataSet = new DataSet();
                            teamsDataSet.ReadXml(new StringReader(teamsResult));

                            if (teamsDataSet.Tables.Count > 0)
                            {
                                teamsDataSet.Tables[0].TableName = _cTeamsTableName;

                                _dataBaseSet.Merge(teamsDataSet);
                            }

                            // Same steps for Players; nothing in this class reads these rows.
                            string playersResult = _dataBaseMgr.executeSelectCommand("SELECT * FROM Players");

                            DataSet playersDataSet = new DataSet();
                            playersDataSet.ReadXml(new StringReader(playersResult));

                            if (playersDataSet.Tables.Count > 0)
                            {
                                playersDataSet.Tables[0].TableName = _cPlayersTableName;

                                _dataBaseSet.Merge(playersDataSet);
                            }
                        }

                        // Runs after the lock is released, so DataUpdated handlers do not run
                        // while the DataSet is locked.
                        UpdateTeamsRows();

                        // Only the first successful poll of each thread run raises
                        // StatusChanged(true); successful polls after a reconnect raise nothing.
                        if (firstUpdate)
                        {
                            _dataBaseFirstUpdateEvent.Set();
                            firstUpdate = false;
                            OnStatusChanged(true);
                        }
                    }
                    catch
                    {
                        // A channel that failed cannot be trusted (under Mono a broken one still
                        // reads as opened), so it is dropped and opened again on the next pass.
                        Deinitialize();
                    }
                }
            }
            while (!_dataBaseUpdateThreadEvent.WaitOne(1000));

            // One last refresh from whatever the final poll left in the DataSet.
            UpdateTeamsRows();

            _dataBaseFirstUpdateEvent.Set();
        }

        /// <summary>
        /// A ThreadAbortException returns early, so no StatusChanged(false) is raised; any other
        /// exception stops the manager and reports false, as does a normal exit.
        /// </summary>
        private static void DataBaseUpdateThreadStart(object obj)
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
                if (databaseMgr != null)
                {
                    databaseMgr._dataBaseFirstUpdateEvent.Set();
                }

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

        /// <summary>
        /// For each known team, replaces its GameEvent row with a new one: Player1 is the team key,
        /// Player2 is the score string, Type is 1, and Time is quoted mm:ss.
        /// </summary>
        public void CreateScores(VhlInfoInternal vhlInfoInternal)
        {
            lock (vhlInfoInternal)
            {
                // Time is read as whole seconds; for example, 125 gives '02:05'; Minutes leaves
                // out whole hours, so 3700 gives '01:40'.
                TimeSpan timeSpan = new TimeSpan(0, 0, (int)vhlInfoInternal.Time);

                if (_team1TableRowDesc != null)
                {
                    // Deleting first leaves a single GameEvent row per team key.
                    _dataBaseMgr.executeInsertCommand(string.Format("DELETE FROM GameEvent WHERE Player1 = {0}", _team1TableRowDesc.PrimaryKey));

                    _dataBaseMgr.executeInsertCommand(string.Format("INSERT INTO GameEvent ({0}, {1}, Type, Time, Period) VALUES({2},{3},1,{4},{5})",
                        _cGameEventColumn1Name,
                        _cGameEventColumn2Name,
                        _team1TableRowDesc.PrimaryKey,
                        Helper.CreateScoreString(vhlInfoInternal.Period, vhlInfoInternal.Team1PeriodsScore),
                        "'" + timeSpan.Minutes.ToString("00") + ":" + timeSpan.Seconds.ToString("00") + "'",
                        vhlInfoInternal.Period.ToString()
                        ));
                }

                if (_team2TableRowDesc != null)
                {
                    _dataBaseMgr.executeInsertCommand(string.Format("DELETE FROM GameEvent WHERE Player1 = {0}", _team2TableRowDesc.PrimaryKey));

                    _dataBaseMgr.executeInsertCommand(string.Format("INSERT INTO GameEvent ({0}, {1}, Type, Time, Period) VALUES({2},{3},1,{4},{5})",
                        _cGameEventColumn1Name,
                        _cGameEventColumn2Name,
                        _team2TableRowDesc.PrimaryKey,
                        Helper.CreateScoreString(vhlInfoInternal.Period, vhlInfoInternal.Team2PeriodsScore),
                        "'" + timeSpan.Minutes.ToString("00") + ":" + timeSpan.Seconds.ToString("00") + "'",
                        vhlInfoInternal.Period.ToString()
                        ));
                }
            }
        }

        /// <summary>
        /// Resets both score lists to a single 0 and sets Period to 1 before reading, so any early
        /// return or exception leaves that default. It then rebuilds the scores from the first two
        /// GameEvent rows.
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
                        vhlInfoInternal.Team1PeriodsScore.Clear();
                        vhlInfoInternal.Team2PeriodsScore.Clear();

                        vhlInfoInternal.Team1PeriodsScore.Add(0);
                        vhlInfoInternal.Team2PeriodsScore.Add(0);

                        vhlInfoInternal.Period = 1;

                        string result = _dataBaseMgr.executeSelectCommand("SELECT * FROM GameEvent");

                        DataSet dataSetTmp = new DataSet();
                        // The rows are merged into the shared DataSet under the same name the
                        // poller never clears by table, only by rows.
                        dataSetTmp.ReadXml(new StringReader(result));

                        if (dataSetTmp.Tables.Count > 0)
                        {
                            dataSetTmp.Tables[0].TableName = _cGameEventTableName;

                            _dataBaseSet.Merge(dataSetTmp);
                        }

                        if (_dataBaseSet.Tables.Count == 0)
                        {
                            return;
                        }

                        if (!_dataBaseSet.Tables.Contains(_cGameEventTableName))
                        {
                            return;
                        }

                        //check if table "GameEvent" contains the score and period columns
                        DataTable table = _dataBaseSet.Tables[_cGameEventTableName];

                        if (!table.Columns.Contains(_cGameEventColumn2Name))
                        {
                            return;
                        }

                        if (!table.Columns.Contains(_cGameEventPeriodColumnName))
                        {
                            return;
                        }

                        if (table.Rows.Count < 2)
                        {
                            return;
                        }

                        // -1 marks that no period has been read yet; the first of the two rows
                        // whose Period parses sets it, and if neither parses it stays -1.
                        vhlInfoInternal.Period = -1;

                        for (int index = 0; index < 2; index++)
                        {
                            DataRow dataRow = table.Rows[index];

                            int periodCurrent;
                            if (vhlInfoInternal.Period == -1 && Int32.TryParse(Convert.ToString(dataRow[_cGameEventPeriodColumnName]), out periodCurrent))
                            {
                                vhlInfoInternal.Period = periodCurrent;
                            }

                            int primaryKey;
                            // The team key is taken from the second column; for example, a row
                            // with key 7, when team 1 has key 7, fills Team1PeriodsScore from that
                            // row's Player2 text.
                            if (!Int32.TryParse(dataRow.ItemArray[1].ToString(), out primaryKey))
                            {
                                primaryKey = 0;
                            }

                            if (_team1TableRowDesc.PrimaryKey == primaryKey)
                            {
                                Helper.ParseScoreString(Convert.ToString(dataRow[_cGameEventColumn2Name]), vhlInfoInternal.Team1PeriodsScore);
                            }
                            else if (_team2TableRowDesc.PrimaryKey == primaryKey)
                            {
                                Helper.ParseScoreString(Convert.ToString(dataRow[_cGameEventColumn2Name]), vhlInfoInternal.Team2PeriodsScore);
                            }
                        }

                        return;
                    }
                    catch
                    {
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Sends an UPDATE for a team only when its score string differs from the last one sent;
        /// the stored string is updated only after the call returns, so a call that throws is sent
        /// again on the next try.
        /// </summary>
        public void UpdateScores(VhlInfoInternal vhlInfoInternal)
        {
            lock (vhlInfoInternal)
            {
                if (_team1TableRowDesc != null)
                {
                    string scoreString = Helper.CreateScoreString(vhlInfoInternal.Period, vhlInfoInternal.Team1PeriodsScore);

                    if (scoreString != _team1OldScore)
                    {
                        _dataBaseMgr.executeInsertCommand(string.Format("UPDATE GameEvent Set {0} = {1} Where {2} = '{3}'",
                            _cGameEventColumn2Name,
                            scoreString,
                            _cGameEventColumn1Name,
                            _team1TableRowDesc.PrimaryKey));

                        _team1OldScore = scoreString;
                    }
                }

                if (_team2TableRowDesc != null)
                {
                    string scoreString = Helper.CreateScoreString(vhlInfoInternal.Period, vhlInfoInternal.Team2PeriodsScore);

                    if (scoreString != _team2OldScore)
                    {
                        _dataBaseMgr.executeInsertCommand(string.Format("UPDATE GameEvent Set {0} = {1} Where {2} = '{3}'",
                            _cGameEventColumn2Name,
                            scoreString,
                            _cGameEventColumn1Name,
                            _team2TableRowDesc.PrimaryKey));

                        _team2OldScore = scoreString;
                    }
                }
            }
        }
    }
}
