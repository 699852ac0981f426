/*
 * Keeps a WCF channel to a remote database service open while a background thread polls it, and
 * writes and reads per-team period scores in a GameEvent table through that channel.
 * StartDataBaseUpdateThread opens the channel and starts the thread, which once a second reloads
 * the Teams and Players tables as XML into a shared DataSet, takes the first two Teams rows as
 * team 1 and team 2, and raises DataUpdated with their names. The score methods depend on those
 * team keys: they skip a team, or do nothing, while its key is -1, which Deinitialize restores on
 * stop or failure. The polling thread and LoadScoresFromDatabase lock the shared DataSet, each
 * score method also locks the VhlInfoInternal it is given, and the channel is created and closed
 * under a separate lock.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using FensaZo;

namespace LorriTix
{
  public class DatabaseMgr
  {
    #region Settings
    private readonly Settings _settings;
    #endregion // Settings

    #region Update
    #region Handlers
    public delegate void StatusChangedHandler(bool bConnected);
    /// <summary>
    /// Raised with true from the polling thread after its first pass that finds an open channel,
    /// and with false whenever that thread ends, whether stopped, aborted or failed.
    /// </summary>
    public event StatusChangedHandler StatusChanged;
    private void OnStatusChanged(bool bConnected)
    {
      // Copying the delegate to a local keeps a concurrent unsubscribe from nulling it between the
      // check and the call.
      StatusChangedHandler handler = StatusChanged;
      if (handler != null) handler(bConnected);
    }

    public delegate void DataUpdatedHandler(string team1Name, string team2Name);
    /// <summary>
    /// Raised from the polling thread each time the Teams table yields two rows, passing the names
    /// of its first and second rows, so handlers run on that thread.
    /// </summary>
    public event DataUpdatedHandler DataUpdated;
    private void OnDataUpdated(string team1Name, string team2Name)
    {
      DataUpdatedHandler handler = DataUpdated;
      if (handler != null) handler(team1Name, team2Name);
    }
    #endregion // Handlers

    #region Game Teams
    /// <summary>
    /// A key of -1 means no team is known, before the Teams table yields two rows or after the
    /// channel is closed; every score method skips that team.
    /// </summary>
    private int Team1Pk { get; set; }
    private string Team1Name { get; set; }

    private int Team2Pk { get; set; }
    private string Team2Name { get; set; }
    #endregion // Game Teams

    #region Database
    private IDataBaseManager _dataBaseMgr;
    private ChannelFactory<IDataBaseManager> _databaseChannelFactory;
    /// <summary>
    /// Last score strings sent by UpdateScoresInDatabase; a score is written only when it differs,
    /// and Deinitialize nulls both so the first update after a restart is always sent.
    /// </summary>
    private string _team1OldScoreString;
    private string _team2OldScoreString;
    #endregion // Database

    #region Database
    /// <summary>
    /// Guards creating and closing the channel factory and channel.
    /// </summary>
    private readonly object _wcfLock = new object();
    /// <summary>
    /// Local cache of the Teams, Players and GameEvent tables read back as XML; the polling thread
    /// and LoadScoresFromDatabase lock on it while refilling it.
    /// </summary>
    private readonly DataSet _dataBaseSet = new DataSet();
    /// <summary>
    /// Set to stop the polling loop; waiting on it also serves as the loop's one-second pause.
    /// </summary>
    private readonly ManualResetEvent _dataBaseUpdateThreadEvent = new ManualResetEvent(false);
    /// <summary>
    /// Non-null while the polling thread is running; IsStarted checks this.
    /// </summary>
    private Thread _dataBaseUpdateThread;
    #endregion // Database

    #region Creation
    public DatabaseMgr(Settings settings)
    {
      if (settings == null)
        throw new ArgumentNullException("settings");
      // Both teams are unknown until the first poll reads two Teams rows.
      Team1Pk = s_defaultPk;
      Team2Pk = s_defaultPk;
      _settings = settings;
    }
    #endregion // Creation

    #region Control
    public void StartDataBaseUpdateThread()
    {
      if (IsStarted)
        throw new InvalidOperationException("Database manager has been already started");

      // Opens the channel before the thread starts so the first poll has one to use; a bad address
      // or a failed open throws here, before any thread exists.
      Initialize();
      // The event may still be set from a previous stop; without clearing it the new loop would
      // exit after one pass.
      _dataBaseUpdateThreadEvent.Reset();
      _dataBaseUpdateThread = new Thread(() => { DataBaseUpdateThread(); });
      _dataBaseUpdateThread.Start();
    }

    public void StopDataBaseUpdateThread()
    {
      _dataBaseUpdateThreadEvent.Set();
      if (_dataBaseUpdateThread != null)
      {
        // Gives the thread Helper.AbortThreadTimeout to finish its current pass, then aborts it.
        if (!_dataBaseUpdateThread.Join(Helper.AbortThreadTimeout)) _dataBaseUpdateThread.Abort();
      }
      _dataBaseUpdateThread = null;
      // Closes the channel and resets both team keys to -1, so score calls after this skip both
      // teams.
      Deinitialize();
    }
    #endregion // Control

    #region Method
    /// <summary>
    /// For each known team, deletes its GameEvent rows and inserts one row with Player1 set to the
    /// team key, Player2 to its score string from Helper.CreateScoreString, Type 1, the clock as
    /// 'MM:SS' and the current period.
    /// </summary>
    public void CreateScoresInDatabase(VhlInfoInternal vhlInfoInternal)
    {
      // Just in case if LoadScoresFromDatabase() is running
      lock (vhlInfoInternal)
      {
        // Time is cast to whole seconds; for example 754 gives 12 minutes 34 seconds, written
        // below as '12:34'.
        var time = new TimeSpan(0, 0, (int)vhlInfoInternal.Time);
        if (Team1Pk != -1)
        {
          _dataBaseMgr.executeInsertCommand(string.Format("DELETE FROM GameEvent WHERE Player1 = {0}", Team1Pk));
          _dataBaseMgr.executeInsertCommand(string.Format("INSERT INTO GameEvent ({0}, {1}, Type, Time, Period) " +
                                                          "VALUES({2},{3},1,{4},{5})",
                                                          s_gameEventColumn1Name,
                                                          s_gameEventColumn2Name,
                                                          Team1Pk, Helper.CreateScoreString(vhlInfoInternal.Team1PeriodsScore),
                                                          "'" + time.Minutes.ToString("00") + ":" + time.Seconds.ToString("00") + "'",
                                                          vhlInfoInternal.Period));
        }
        if (Team2Pk != -1)
        {
          _dataBaseMgr.executeInsertCommand(string.Format("DELETE FROM GameEvent WHERE Player1 = {0}", Team2Pk));
          _dataBaseMgr.executeInsertCommand(string.Format("INSERT INTO GameEvent ({0}, {1}, Type, Time, Period) " +
                                                          "VALUES({2},{3},1,{4},{5})",
                                                          s_gameEventColumn1Name,
                                                          s_gameEventColumn2Name,
                                                          Team2Pk, Helper.CreateScoreString(vhlInfoInternal.Team2PeriodsScore),
                                                          "'" + time.Minutes.ToString("00") + ":" + time.Seconds.ToString("00") + "'",
                                                          vhlInfoInternal.Period));
        }
      }
    }

    /// <summary>
    /// Reads the GameEvent table back and applies the first two rows' scores and period to
    /// vhlInfoInternal; any exception while reading or parsing is swallowed.
    /// </summary>
    public void LoadScoresFromDatabase(VhlInfoInternal vhlInfoInternal)
    {
      // Both keys are needed, since rows are matched to teams by key.
      if ((Team1Pk == -1) || (Team2Pk == -1)) return;

      // Just in case if other score operations are running or _dataBaseSet is currently doing something
      lock (vhlInfoInternal)
      {
        // Also held by the polling thread while it clears and refills the set, so the merge below
        // cannot interleave with that refill.
        lock (_dataBaseSet)
        {
          try
          {
            DataTable gameEventTable = LoadFromDatabaseAndMergeGameEventTable();
            // False when the select returned no table, or the cached table lacks a Player2 or
            // Period column or has fewer than two rows.
            GameEventTableExists = gameEventTable != null;
            if (GameEventTableExists)
            {
              // Let it be only one version of data.
              int periodWrk = -1;
              var scoresTeam1 = new List<int>();
              var scoresTeam2 = new List<int>();
              // Exactly the first two rows are read, which IsGameEventTableFine guarantees exist;
              // further rows are ignored.
              for (int i = 0; i < 2; i++)
              {
                DataRow rowWrk = gameEventTable.Rows[i];
                // The period comes from the first of the two rows whose Period parses as an
                // integer; if neither does, -1 is passed on.
                if (periodWrk == -1)
                {
                  int periodWrkNew;
                  if (int.TryParse(Convert.ToString(rowWrk[s_gameEventPeriodColumnName]), out periodWrkNew))
                    periodWrk = periodWrkNew;
                }
                int playerPk;
                // The second column holds the player key; an unparsable value becomes 0, which
                // matches a team only if that team's key is also 0.
                if (!int.TryParse(rowWrk.ItemArray[1].ToString(), out playerPk)) playerPk = 0;
                // A row whose key matches neither team is skipped, so a team without a matching
                // row passes an empty list.
                if (Team1Pk == playerPk)
                {
                  Helper.ParseScoreString(Convert.ToString(rowWrk[s_gameEventColumn2Name]), scoresTeam1);
                }
                else
                if (Team2Pk == playerPk)
                {
                  Helper.ParseScoreString(Convert.ToString(rowWrk[s_gameEventColumn2Name]), scoresTeam2);
                }
              }
              // There is something in the table, so try to apply it
              vhlInfoInternal.SetTeamsPeriodsScores(periodWrk, scoresTeam1, scoresTeam2);
            }
          }
          catch
          {}
        }
      }
    }

    /// <summary>
    /// Fetches GameEvent as XML, renames its first table so it merges into the cache under the
    /// GameEvent name, and returns the cached table only if it passes IsGameEventTableFine,
    /// otherwise null.
    /// </summary>
    private DataTable LoadFromDatabaseAndMergeGameEventTable()
    {
      var dataSetWrk = new DataSet();
      dataSetWrk.ReadXml(new StringReader(_dataBaseMgr.executeSelectCommand(string.Format("SELECT * FROM GameEvent"))));
      if (dataSetWrk.Tables.Count > 0)
      {
        dataSetWrk.Tables[0].TableName = s_gameEventTableName;
        _dataBaseSet.Merge(dataSetWrk);
      }
      if (_dataBaseSet.Tables.Count == 0) return null;
      if (!_dataBaseSet.Tables.Contains(s_gameEventTableName)) return null;

      DataTable gameEventTable = _dataBaseSet.Tables[s_gameEventTableName];
      if (!IsGameEventTableFine(gameEventTable)) return null;
      return gameEventTable;
    }

    /// <summary>
    /// A usable table needs Player2 and Period columns and at least two rows, because
    /// LoadScoresFromDatabase indexes rows 0 and 1.
    /// </summary>
    private bool IsGameEventTableFine(DataTable gameEventTable)
    {
      if (!gameEventTable.Columns.Contains(s_gameEventColumn2Name)) return false;
      if (!gameEventTable.Columns.Contains(s_gameEventPeriodColumnName)) return false;
      if (gameEventTable.Rows.Count < 2) return false;
      return true;
    }

    /// <summary>
    /// Sends an UPDATE for a team only when its score string changed since the last send, so
    /// repeated calls with unchanged scores make no service call.
    /// </summary>
    public void UpdateScoresInDatabase(VhlInfoInternal vhlInfoInternal)
    {
      // Just in case if LoadScoresFromDatabase() is running
      lock (vhlInfoInternal)
      {
        if (Team1Pk != -1)
        {
          var team1ScoreString = Helper.CreateScoreString(vhlInfoInternal.Team1PeriodsScore);
          if (team1ScoreString != _team1OldScoreString)
          {
            // Targets the row CreateScoresInDatabase inserted for this team, matched by its
            // Player1 key.
            _dataBaseMgr.executeInsertCommand(string.Format("UPDATE GameEvent Set {0} = {1} Where {2} = '{3}'",
                                                            s_gameEventColumn2Name,
                                                            team1ScoreString,
                                                            s_gameEventColumn1Name,
                                                            Team1Pk));
            // Cached only after the call returns, so a send that throws is attempted again on the
            // next call.
            _team1OldScoreString = team1ScoreString;
          }
        }

        if (Team2Pk != -1)
        {
          var team2ScoreString = Helper.CreateScoreString(vhlInfoInternal.Team2PeriodsScore);
          if (team2ScoreString != _team2OldScoreString)
          {
            _dataBaseMgr.executeInsertCommand(string.Format("UPDATE GameEvent Set {0} = {1} Where {2} = '{3}'",
                                                            s_gameEventColumn2Name,
                                                            team2ScoreString,
                                                            s_gameEventColumn1Name,
                                                            Team2Pk));
            _team2OldScoreString = team2ScoreString;
          }
        }
      }
    }
    #endregion // Method
    #region Accessor
    public bool GameEventTableExists { get; private set; }
    public bool IsStarted 
    {
      get { return _dataBaseUpdateThread != null; }
    }
    #endregion // Accessors
    #region WCF
    private void Initialize()
    {
      // Closes any previous channel and resets team state first, so calling this again replaces
      // the factory instead of adding a second one.
      Deinitialize();

      lock (_wcfLock)
      {
        var uri = new Uri(_settings.DatabaseAddr);
        var binding = new NetTcpBinding();
        // Raises the string and message limits to 1,000,000 so whole tables returned as one XML
        // string fit; a larger reply makes the call throw.
        binding.ReaderQuotas.MaxStringContentLength = 1000000;
        binding.MaxReceivedMessageSize = 1000000;
        binding.MaxBufferSize = 1000000;
        _databaseChannelFactory = new ChannelFactory<IDataBaseManager>(binding, new EndpointAddress(uri));
        _databaseChannelFactory.Open();
        _dataBaseMgr = _databaseChannelFactory.CreateChannel();
      }
    }

    private void Deinitialize()
    {
      // Back to -1 so score methods skip both teams until a new poll reads Teams again.
      Team1Pk = s_defaultPk;
      Team2Pk = s_defaultPk;
      lock (_wcfLock)
      {
        try
        {
          // The finally nulls both fields even if closing throws, so the next Initialize starts
          // from nothing.
          WCFHelper.CloseCommunicationObject(_dataBaseMgr as ICommunicationObject);
          WCFHelper.CloseCommunicationObject(_databaseChannelFactory);
        }
        finally
        {
          _dataBaseMgr = null;
          _databaseChannelFactory = null;
        }
      }
      _team1OldScoreString = null;
      _team2OldScoreString = null;
    }

    /// <summary>
    /// Takes the first two Teams rows, in table order, as team 1 and team 2, and does nothing while
    /// the cache lacks a Teams table with a Name column and at least two rows.
    /// </summary>
    private void UpdateTeamsRows()
    {
      if (_dataBaseSet.Tables.Count == 0) return;
      if (!_dataBaseSet.Tables.Contains(s_teamsTableName)) return;
      DataTable teamsTable = _dataBaseSet.Tables[s_teamsTableName];
      if (!teamsTable.Columns.Contains(s_nameColumn)) return;
      if (teamsTable.Rows.Count < 2) return;

      SetTeam1Params(teamsTable.Rows[0]);
      SetTeam2Params(teamsTable.Rows[1]);

      OnDataUpdated(Team1Name, Team2Name);
    }

    private void SetTeam1Params(DataRow row)
    {
      int wrkInt;
      // The first column is the key; an unparsable value falls back to 0 here and to 1 for team 2,
      // so the two fallback keys differ.
      if (!int.TryParse(row.ItemArray[0].ToString(), out wrkInt)) wrkInt = 0;

      Team1Name = Convert.ToString(row[s_nameColumn]);
      Team1Pk = wrkInt;
    }

    private void SetTeam2Params(DataRow row)
    {
      int wrkInt;
      if (!int.TryParse(row.ItemArray[0].ToString(), out wrkInt)) wrkInt = 1;

      Team2Name = Convert.ToString(row[s_nameColumn]);
      Team2Pk = wrkInt;
    }

    /// <summary>
    /// Used by the polling thread on failure: it cannot join itself, so it only signals, drops its
    /// reference and closes the channel.
    /// </summary>
    private void StopDataBaseUpdateThreadInternal()
    {
      _dataBaseUpdateThreadEvent.Set();
      _dataBaseUpdateThread = null;
      Deinitialize();
    }

    /// <summary>
    /// Each pass, when a channel exists, clears the cache and reloads Teams and Players under the
    /// cache lock, then updates team keys and names outside it.
    /// </summary>
    private void DataBaseUpdateThread()
    {
      try
      {
        bool bInitialized = true;
        do
        {
          if (_dataBaseMgr != null)
          {
            lock (_dataBaseSet)
            {
              // Clear empties the rows of every cached table, GameEvent included, before the
              // reload.
              _dataBaseSet.Clear();

              var ds = new DataSet();
              ds.ReadXml(new StringReader(_dataBaseMgr.executeSelectCommand("SELECT * FROM Teams")));
              if (ds.Tables.Count > 0)
              {
                ds.Tables[0].TableName = s_teamsTableName;
                _dataBaseSet.Merge(ds);
              }

              var ds1 = new DataSet();
              ds1.ReadXml(new StringReader(_dataBaseMgr.executeSelectCommand("SELECT * FROM Players")));
              if (ds1.Tables.Count > 0)
              {
                ds1.Tables[0].TableName = s_playersTableName;
                _dataBaseSet.Merge(ds1);
              }
            }
            UpdateTeamsRows();

            // StatusChanged(true) is raised once, after the first pass that had a channel.
            if (bInitialized)
            {
              bInitialized = false;
              OnStatusChanged(true);
            }
          }
        }
        while (!_dataBaseUpdateThreadEvent.WaitOne(1000));
        // After the stop signal the cached Teams rows are applied once more, which raises
        // DataUpdated again.
        UpdateTeamsRows();
      }
      catch (ThreadAbortException)
      {
        // Do nothing
      }
      catch
      {
        // Any other failure, such as a service call throwing, stops polling and resets the teams;
        // StatusChanged(false) still follows from the finally.
        StopDataBaseUpdateThreadInternal();
      }
      finally
      {
        OnStatusChanged(false);
      }
    }

    /// <summary>
    /// Selected tables are renamed to these names when merged; in GameEvent rows Player1 holds a
    /// team key and Player2 a score string.
    /// </summary>
    private static readonly string s_teamsTableName = "Teams";
    private static readonly string s_playersTableName = "Players";
    private static readonly string s_gameEventTableName = "GameEvent";
    private static readonly string s_nameColumn= "Name";
    private static readonly string s_gameEventColumn1Name = "Player1";
    private static readonly string s_gameEventColumn2Name = "Player2";
    private static readonly string s_gameEventPeriodColumnName = "Period";
    private static readonly int s_defaultPk = -1;
    #endregion // WCF
    #endregion // Update
  }
}
