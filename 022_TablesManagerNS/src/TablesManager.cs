/*
 * Keeps local copies of the Teams, Players and GameInfo tables fetched over a WCF net.tcp channel
 * to an IDataBaseManager service, and answers team and player lookups from those copies.
 * CreateDatabaseMgr must run first; every Load method does nothing while no channel exists. Each
 * load sends a SELECT, parses the XML reply into a new DataSet, checks the required columns and
 * renames the table. An empty reply or a table of the wrong shape throws InvalidDataException.
 * Service calls and channel setup are serialized on _wcfLock, while readers lock the current
 * DataSet instance, so they wait for a reload that is in progress. LoadDataBase chains the team,
 * player and game-info loads, and the chosen team's ID filters the players.
 */
using FensaZo;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.ServiceModel;
using System.Text;

namespace TablesManagerNS
{
    public class TablesManager
    {
        /// <summary>
        /// Column and table names used both in the SELECT statements and when indexing DataRows; a
        /// name missing from a loaded table makes the DataRow indexer throw.
        /// </summary>
        private static readonly string s_idColumnName = "ID";
        private static readonly string s_nameColumnName = "Name";
        private static readonly string s_shortNameColumnName = "ShortName";
        private static readonly string s_logoColumnName = "Logo";
        private static readonly string s_cityColumnName = "City";
        private static readonly string s_teamsTableName = "Teams";

        private static readonly string s_numberColumnName = "Number";
        private static readonly string s_posColumnName = "Pos";
        private static readonly string s_playersTableName = "Players";

        private static readonly string s_keyColumnName = "Key";
        private static readonly string s_valueColunmName = "Value";
        private static readonly string s_gameInfoTableName = "GameInfo";

        private static readonly string s_teamIdColumnName = "TeamId";
        private static readonly string s_goalsColumnName = "Goals";

        /// <summary>
        /// Goal count GetTeamsGoals reports for a team with no matching row, or for both teams when
        /// the service call fails with a communication error.
        /// </summary>
        private static readonly string s_goalsDefaultValue = "0";
        /// <summary>
        /// TeamId values GetTeamsGoals maps to its first and second out parameters; rows with any
        /// other TeamId are ignored.
        /// </summary>
        private static readonly string s_team1Id = "0";
        private static readonly string s_team2Id = "1";

        /// <summary>
        /// TeamID given by SetDefaultTeamParams, both at construction and when the loaded team
        /// table has no rows.
        /// </summary>
        private static readonly string s_teamIdDefault = "0";

        /// <summary>
        /// Column read from player rows when grouping them by team in GetPlayersWithTeamIds and
        /// when filtering the player SELECTs.
        /// </summary>
        private static readonly string s_playerTeamIdColumnName = "TeamID";

        /// <summary>
        /// Endpoint the constructor assigns to DataBaseAddress. CreateDatabaseMgr reads
        /// DataBaseAddress, so a later change only takes effect after another CreateDatabaseMgr
        /// call.
        /// </summary>
        public static readonly string s_databaseAddrDefault = "net.tcp://localhost:4765/CallaLin/";

        /// <summary>
        /// One player row as text: Number holds the Number column and KeyValueDict holds every
        /// column of the row, both filled by FillPlayerDescFromRow.
        /// </summary>
        public class PlayerDesc
        {
            public string Number = string.Empty;
            public Dictionary<string, string> KeyValueDict = new Dictionary<string, string>();
        }

        /// <summary>
        /// Key/Value pairs from the GameInfo table. FillGameInfoDictionary refills this instance in
        /// place, so the dictionary handed out by GameInfoDict stays current after reloads.
        /// </summary>
        private readonly Dictionary<string, string> _gameInfoDict = new Dictionary<string, string>();

        public Dictionary<string, string> GameInfoDict => _gameInfoDict;

        /// <summary>
        /// Guards the channel and factory and serializes every service call; it is held across each
        /// Load, so loads run one at a time.
        /// </summary>
        private object _wcfLock = new object();
        /// <summary>
        /// Each set is replaced by a fresh instance on reload. Readers lock whichever instance is
        /// in the field: either the old set, which the loader holds until it is done, or the new
        /// one, which the loader holds while filling it.
        /// </summary>
        private DataSet _teamsDataSet = new DataSet();
        private DataSet _playersDataSet = new DataSet();
        private DataSet _gameInfoDataSet = new DataSet();
        ChannelFactory<IDataBaseManager> _channelFactory;
        IDataBaseManager _dataBaseMgr;

        /// <summary>
        /// True between a successful CreateDatabaseMgr and the next FreeDatabaseMgr.
        /// </summary>
        public bool Created => _dataBaseMgr != null;

        public string DataBaseAddress { get; set; }

        /// <summary>
        /// These four are resolved by LoadTeamInfoAndSetLegacyParamsIfTeamIdOrNameSet. A caller-set
        /// TeamName selects the team; when TeamName is empty, the TeamID left by construction or a
        /// previous load selects it.
        /// </summary>
        public string TeamID { get; private set; }
        public string TeamCity { get; private set; }
        public string TeamShortName { get; private set; }
        public string TeamName { get; set; }
        /// <summary>
        /// Matches TeamName case-insensitively against the Name column, so "hawks" finds a row
        /// named "Hawks"; returns an empty string when no team table or no rows are loaded.
        /// </summary>
        public string TeamLogo
        {
            get
            {
                // if teams table is not initialized
                if(_teamsDataSet.Tables.Count == 0)
                {
                    return string.Empty;
                }
                // nothing in
                DataTable dataTable = _teamsDataSet.Tables[0];
                if (dataTable.Rows.Count == 0)
                {
                    return string.Empty;
                }

                foreach (DataRow dr in dataTable.Rows)
                {
                    if (string.Compare(TeamName, dr[s_nameColumnName]?.ToString(), true) == 0)
                    {
                        return dr[s_logoColumnName]?.ToString();
                    }
                }

                // No row matched TeamName, so the first row's logo is returned instead.
                object res = dataTable.Rows[0][s_logoColumnName];
                return res?.ToString();
            }
        }

        /// <summary>
        /// Set only after a LoadGameInfo call passes every check; after that, LoadGameInfo calls
        /// without bReload return at once.
        /// </summary>
        public bool GameInfoLoaded { get; private set;  } = false;

        public TablesManager()
        {
            DataBaseAddress = s_databaseAddrDefault;
            // The name stays empty and the id stays at the default until a team table is loaded.
            SetDefaultTeamParams();
        }

        /// <summary>
        /// Builds the column list quoted in the InvalidDataException text when the Teams check
        /// fails, giving "ID, Name, ShortName, Logo, City.".
        /// </summary>
        private static string GetTeamTableNecessaryColumns()
        {
            StringBuilder requiredColumns = new StringBuilder();
            requiredColumns.AppendFormat("{0}, {1}, {2}, {3}, {4}.", s_idColumnName, s_nameColumnName, s_shortNameColumnName, s_logoColumnName, s_cityColumnName);

            return requiredColumns.ToString();
        }

        /// <summary>
        /// Gives "ID, Number" for the players error text.
        /// </summary>
        private static string GetPlayerTableNecessaryColumns()
        {
            StringBuilder requiredColumns = new StringBuilder();
            requiredColumns.AppendFormat($"{s_idColumnName}, {s_numberColumnName}");

            return requiredColumns.ToString();
        }

        /// <summary>
        /// Gives "Key, Value" for the GameInfo error text.
        /// </summary>
        private static string GetGameTableNecessaryColumns()
        {
            StringBuilder requiredColumns = new StringBuilder();
            requiredColumns.AppendFormat($"{s_keyColumnName}, {s_valueColunmName}");

            return requiredColumns.ToString();
        }

        /// <summary>
        /// Accepts a Teams table only if it has at least two rows and all five columns ID, Name,
        /// ShortName, Logo and City; a one-row table fails even when its columns are right.
        /// </summary>
        private static bool CheckTeamTableFormat(DataTable table)
        {
            // should have at least two rows
            if (table.Rows.Count < 2)
            {
                return false;
            }

            if (!table.Columns.Contains(s_idColumnName) ||
                !table.Columns.Contains(s_nameColumnName) ||
                !table.Columns.Contains(s_shortNameColumnName) ||
                !table.Columns.Contains(s_logoColumnName) ||
                !table.Columns.Contains(s_cityColumnName))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Requires only ID and Number. GetPlayersByPos and GetPlayersWithTeamIds also need Pos and
        /// TeamID to exist in the table, and those columns are not checked here.
        /// </summary>
        private static bool CheckPlayerTableFormat(DataTable table)
        {
            if (!table.Columns.Contains(s_idColumnName) ||
                !table.Columns.Contains(s_numberColumnName))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Requires the Key and Value columns that FillGameInfoDictionary reads.
        /// </summary>
        private static bool CheckGameInfoTableFormat(DataTable gameInfoTable)
        {
            if (
                !gameInfoTable.Columns.Contains(s_keyColumnName) ||
                !gameInfoTable.Columns.Contains(s_valueColunmName))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Drops any existing channel first, then builds a net.tcp channel to DataBaseAddress. A
        /// malformed or non-absolute address makes the Uri constructor throw after the old channel
        /// is freed, which leaves Created false.
        /// </summary>
        public void CreateDatabaseMgr()
        {
            lock (_wcfLock)
            {
                FreeDatabaseMgr();

                Uri teamListServiceAddr = new Uri(DataBaseAddress);
                NetTcpBinding myNetTcpBinding = new NetTcpBinding();
                // Raises the string-content, message and buffer limits to 1,000,000 so large table
                // XML replies fit; a bigger reply makes the call fail.
                myNetTcpBinding.ReaderQuotas.MaxStringContentLength = 1000000;
                myNetTcpBinding.MaxReceivedMessageSize = 1000000;
                myNetTcpBinding.MaxBufferSize = 1000000;

                _channelFactory = new ChannelFactory<IDataBaseManager>(myNetTcpBinding, new EndpointAddress(teamListServiceAddr));

                // Open the ChannelFactory and create the channel.
                _channelFactory.Open();
                // The factory must be open before CreateChannel; the channel itself opens on its
                // first call.
                _dataBaseMgr = _channelFactory.CreateChannel();
            }
        }

        /// <summary>
        /// Closes the channel and then its factory through WCFHelper. The finally clears both
        /// fields even if closing throws, so afterwards Created reads false and the Load methods do
        /// nothing.
        /// </summary>
        public void FreeDatabaseMgr()
        {
            lock (_wcfLock)
            {
                try
                {
                    WCFHelper.CloseCommunicationObject(_dataBaseMgr as ICommunicationObject);
                    WCFHelper.CloseCommunicationObject(_channelFactory);
                }
                finally
                {
                    _dataBaseMgr = null;
                    _channelFactory = null;
                }
            }
        }

        /// <summary>
        /// Compares Number as exact text, so "7" does not match "07". When numbers repeat, the last
        /// matching row is the one returned. playerDesc stays null if the number is empty, no
        /// players are loaded or nothing matches.
        /// </summary>
        public void GetPlayerByNumber(string number, out PlayerDesc playerDesc)
        {
            playerDesc = null;
            if(string.IsNullOrEmpty(number))
            {
                return;
            }

            lock (_playersDataSet)
            {
                if (_playersDataSet.Tables.Count == 0)
                {
                    return;
                }

                foreach (DataRow dr in _playersDataSet.Tables[0].Rows)
                {
                    string drString = dr[s_numberColumnName]?.ToString();

                    if (number == drString)
                    {
                        playerDesc = new PlayerDesc();
                        FillPlayerDescFromRow(dr, playerDesc);
                    }
                }
            }
        }

        /// <summary>
        /// Clears players, then adds each row whose Pos text equals pos.ToString(); pos 2 matches
        /// "2" but not "02".
        /// </summary>
        public void GetPlayersByPos(int pos, List<PlayerDesc> players)
        {
            if(players == null)
            {
                throw new ArgumentNullException("players");
            }

            players.Clear();

            lock (_playersDataSet)
            {
                if(_playersDataSet.Tables.Count == 0)
                {
                    return;
                }

                foreach (DataRow dr in _playersDataSet.Tables[0].Rows)
                {
                    string drString = dr[s_posColumnName].ToString();

                    if (drString == pos.ToString())
                    {
                        PlayerDesc player = new PlayerDesc();
                        FillPlayerDescFromRow(dr, player);
                        players.Add(player);
                    }
                }
            }
        }

        /// <summary>
        /// Copies every loaded player row into players, in table order, after clearing the list.
        /// </summary>
        public void GetPlayers(List<PlayerDesc> players)
        {
            if(players == null)
            {
                throw new ArgumentNullException("players");
            }

            players.Clear();

            lock (_playersDataSet)
            {
                if (_playersDataSet.Tables.Count == 0)
                {
                    return;
                }

                foreach (DataRow dr in _playersDataSet.Tables[0].Rows)
                {
                    PlayerDesc player = new PlayerDesc();
                    FillPlayerDescFromRow(dr, player);
                    players.Add(player);
                }
            }
        }

        /// <summary>
        /// Groups all player rows by their TeamID text and keeps row order within each list; rows
        /// with TeamID 0, 1, 0 give two keys, holding two players and one player.
        /// </summary>
        public void GetPlayersWithTeamIds(Dictionary<string, List<PlayerDesc>> playersDict)
        {
            if (playersDict == null)
            {
                throw new ArgumentNullException("players");
            }

            playersDict.Clear();

            lock (_playersDataSet)
            {
                // Like the other readers, this one checks Tables.Count. It returns nothing before
                // any players have been loaded.
                if (_playersDataSet.Tables.Count == 0)
                {
                    return;
                }

                foreach (DataRow dr in _playersDataSet.Tables[0].Rows)
                {
                    // try add if we didn't
                    string teamID = dr[s_playerTeamIdColumnName].ToString();
                    List<PlayerDesc> teamPlayers;
                    if (!playersDict.TryGetValue(teamID, out teamPlayers))
                    {
                        teamPlayers = new List<PlayerDesc>();
                        playersDict.Add(teamID, teamPlayers);
                    }

                    PlayerDesc player = new PlayerDesc();
                    FillPlayerDescFromRow(dr, player);
                    teamPlayers.Add(player);
                }
            }
        }

        /// <summary>
        /// Fills teams with each row's Name in table order, after clearing the list.
        /// </summary>
        public void GetTeams(List<string> teams)
        {
            if(teams == null)
            {
                throw new ArgumentNullException("teams");
            }

            teams.Clear();

            lock (_teamsDataSet)
            {
                if(_teamsDataSet.Tables.Count == 0)
                {
                    return;
                }

                foreach (DataRow dr in _teamsDataSet.Tables[0].Rows)
                {
                    string drString = dr[s_nameColumnName]?.ToString();
                    if(drString != null)
                    {
                        teams.Add(drString);
                    }
                }
            }
        }

        /// <summary>
        /// Maps each row's ID to a dictionary of all its columns as text. When two rows share an
        /// ID, their columns merge into one entry and the first row's values are kept.
        /// </summary>
        public void GetTeamsInfoWithIDs(Dictionary<string, Dictionary<string, string>> teamsInfo)
        {
            if (teamsInfo == null)
            {
                throw new ArgumentNullException("teamsInfo");
            }

            teamsInfo.Clear();

            lock (_teamsDataSet)
            {
                // Like the name and id lookups below, this returns nothing until LoadTeamInfo has
                // filled the set.
                if (_teamsDataSet.Tables.Count == 0)
                {
                    return;
                }

                DataTable dataTable = _teamsDataSet.Tables[0];
                foreach (DataRow dr in dataTable.Rows)
                {
                    string id = dr[s_idColumnName]?.ToString();
                    if(id != null)
                    {
                        Dictionary<string, string> keyValuePairs;
                        if(!teamsInfo.TryGetValue(id, out keyValuePairs))
                        {
                            keyValuePairs = new Dictionary<string, string>();
                            teamsInfo.Add(id, keyValuePairs);
                        }

                        foreach (DataColumn dc in dataTable.Columns)
                        {
                            if(!keyValuePairs.ContainsKey(dc.ColumnName))
                            {
                                keyValuePairs.Add(dc.ColumnName, dr[dc.ColumnName]?.ToString());
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Takes the first row whose Name equals teamName exactly, case included, unlike TeamLogo's
        /// case-insensitive match. Fills the outs and copies every column into keyValueDict.
        /// Returns false with empty outs and a cleared dictionary when the name is empty, nothing
        /// is loaded or no row matches.
        /// </summary>
        public bool GetTeamInfoByName(string teamName, out string shortName, out string id, out string logo, out string city, Dictionary<string, string> keyValueDict)
        {
            if(keyValueDict == null)
            {
                throw new ArgumentNullException("keyValueDict");
            }

            id = string.Empty;
            logo = string.Empty;
            city = string.Empty;
            shortName = string.Empty;
            keyValueDict.Clear();
            
            if(string.IsNullOrEmpty(teamName))
            {
                return false;
            }

            lock(_teamsDataSet)
            {
                if (_teamsDataSet.Tables.Count == 0)
                {
                    return false;
                }

                DataTable dataTable = _teamsDataSet.Tables[0];
                foreach (DataRow dr in dataTable.Rows)
                {
                    string drString = dr[s_nameColumnName]?.ToString();

                    if (teamName == drString)
                    {
                        shortName = dr[s_shortNameColumnName]?.ToString();
                        id = dr[s_idColumnName]?.ToString();
                        city = dr[s_cityColumnName]?.ToString();
                        logo = dr[s_logoColumnName]?.ToString();

                        foreach (DataColumn dc in dataTable.Columns)
                        {
                            if (!keyValueDict.ContainsKey(dc.ColumnName))
                            {
                                keyValueDict.Add(dc.ColumnName, dr[dc.ColumnName]?.ToString());
                            }
                        }

                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Works like GetTeamInfoByName but is keyed on the ID column, compared as exact text.
        /// </summary>
        public bool GetTeamInfoById(string id, out string name, out string shortName, out string logo, out string city, Dictionary<string, string> keyValueDict)
        {
            if (keyValueDict == null)
            {
                throw new ArgumentNullException("keyValueDict");
            }

            name = string.Empty;
            logo = string.Empty;
            city = string.Empty;
            shortName = string.Empty;
            keyValueDict.Clear();

            if (string.IsNullOrEmpty(id))
            {
                return false;
            }

            lock (_teamsDataSet)
            {
                if (_teamsDataSet.Tables.Count == 0)
                {
                    return false;
                }

                DataTable dataTable = _teamsDataSet.Tables[0];
                foreach (DataRow dr in dataTable.Rows)
                {
                    if (id == dr[s_idColumnName].ToString())
                    {
                        name = dr[s_nameColumnName]?.ToString();
                        shortName = dr[s_shortNameColumnName]?.ToString();
                        city = dr[s_cityColumnName]?.ToString();
                        logo = dr[s_logoColumnName]?.ToString();

                        foreach (DataColumn dc in dataTable.Columns)
                        {
                            if (!keyValueDict.ContainsKey(dc.ColumnName))
                            {
                                keyValueDict.Add(dc.ColumnName, dr[dc.ColumnName]?.ToString());
                            }
                        }

                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Without a channel it returns and leaves the current teams untouched. On success the new
        /// set holds one table renamed Teams, with at least two rows and the five checked columns.
        /// </summary>
        public void LoadTeamInfo()
        {
            lock (_wcfLock)
            {
                if (_dataBaseMgr != null)
                {
                    // Holding the old set keeps readers that already locked it waiting until the
                    // new set is filled. If the load throws, the set left behind is empty or
                    // unchecked.
                    lock (_teamsDataSet)
                    {
                        // The field is replaced before the inner lock, so readers that arrive now
                        // lock the new, still-empty set and wait for the loader to release it.
                        _teamsDataSet = new DataSet();

                        lock (_teamsDataSet)
                        {
                            // An empty reply means the SELECT gave nothing usable, and the load
                            // aborts.
                            string teamsDataSetXML = _dataBaseMgr.executeSelectCommand($"SELECT * FROM {s_teamsTableName}");
                            if (string.IsNullOrEmpty(teamsDataSetXML))
                            {
                                throw new InvalidDataException($"Wrong database file. Unable to SELECT * FROM {s_teamsTableName}. Please reconfigure and restart hockey database service.");
                            }

                            StringReader stringReader = new StringReader(teamsDataSetXML);
                            _teamsDataSet.ReadXml(stringReader);

                            if (_teamsDataSet.Tables.Count == 0)
                            {
                                throw new InvalidDataException($"Wrong database file. No one column in table {s_teamsTableName}. Please reconfigure and restart hockey database service.");
                            }

                            if (!CheckTeamTableFormat(_teamsDataSet.Tables[0]))
                            {
                                throw new InvalidDataException($"Wrong database file. Team table {s_teamsTableName} must have columns: {GetTeamTableNecessaryColumns()}");
                            }

                            // Renames the table to Teams, whatever name the XML gave it.
                            _teamsDataSet.Tables[0].TableName = s_teamsTableName;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Replaces the players set with every row of the Players table; parsing and checks are
        /// shared with the other player loads through LoadPlayersFromXml.
        /// </summary>
        public void LoadPlayersInfo()
        {
            lock (_wcfLock)
            {
                if (_dataBaseMgr != null)
                {
                    // Holding the old set keeps readers that already locked it waiting until the
                    // new set is filled.
                    lock (_playersDataSet)
                    {
                        _playersDataSet = new DataSet();

                        lock (_playersDataSet)
                        {
                            string playersDataSetXML = _dataBaseMgr.executeSelectCommand($"SELECT * FROM {s_playersTableName}");
                            LoadPlayersFromXml(playersDataSetXML);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only numeric text reaches the SQL, because teamId is parsed as a long first. "12" loads
        /// team 12's players, while null, "" or "abc" return without touching the current set.
        /// </summary>
        public void LoadPlayersInfoByTeamId(string teamId)
        {
            long parsedTeamId;
            if (string.IsNullOrEmpty(teamId) || !long.TryParse(teamId, out parsedTeamId))
            {
                return;
            }

            lock (_wcfLock)
            {
                if (_dataBaseMgr != null)
                {
                    lock (_playersDataSet)
                    {
                        _playersDataSet = new DataSet();

                        lock (_playersDataSet)
                        {
                            string playersDataSetXML = _dataBaseMgr.executeSelectCommand($"SELECT * FROM {s_playersTableName} WHERE Players.TeamID = {parsedTeamId}");
                            LoadPlayersFromXml(playersDataSetXML);
                        }
                    }

                }
            }
        }

        /// <summary>
        /// Reads per-team goal counts from the service without touching the cached sets. On every
        /// normal return both outs are non-null, including after a swallowed communication error.
        /// </summary>
        public void GetTeamsGoals(out string team1GoalStr, out string team2GoalStr)
        {
            team1GoalStr = null;
            team2GoalStr = null;

            lock (_wcfLock)
            {
                try
                {
                    if (_dataBaseMgr != null)
                    {
                        string goalInfoDataSetXML = _dataBaseMgr.executeSelectCommand($"SELECT e.Player2 as Goals, p.TeamID as TeamId FROM GameEvent e JOIN Players p WHERE e.Type = 1 AND e.Player1 = p.TeamID GROUP BY p.TeamID");
                        if (string.IsNullOrEmpty(goalInfoDataSetXML))
                        {
                            return;
                        }

                        StringReader stringReader = new StringReader(goalInfoDataSetXML);

                        DataSet goalInfoDataSet = new DataSet();
                        goalInfoDataSet.ReadXml(stringReader);

                        if (goalInfoDataSet.Tables.Count == 0)
                        {
                            return;
                        }

                        // A later row with the same TeamId overwrites the earlier value.
                        foreach (DataRow dr in goalInfoDataSet.Tables[0].Rows)
                        {
                            if (dr[s_teamIdColumnName]?.ToString() == s_team1Id)
                            {
                                team1GoalStr = dr[s_goalsColumnName]?.ToString();
                            }
                            else if (dr[s_teamIdColumnName]?.ToString() == s_team2Id)
                            {
                                team2GoalStr = dr[s_goalsColumnName]?.ToString();
                            }
                        }
                    }
                }
                catch (CommunicationObjectFaultedException)
                {
                    // do nothing
                    return;
                }
                catch (CommunicationException)
                {
                    // do nothing
                    return;
                }
                finally
                {
                    // A team absent from the reply, or both teams after an empty reply or a
                    // communication error, reads "0".
                    team1GoalStr = team1GoalStr ?? s_goalsDefaultValue;
                    team2GoalStr = team2GoalStr ?? s_goalsDefaultValue;
                }
            }
        }

        /// <summary>
        /// Order matters: the team load sets TeamID, the player query filters on that TeamID, and
        /// game info loads last. LoadGameInfo is called without bReload, so once loaded it is not
        /// refreshed here. An exception in any step stops the steps after it.
        /// </summary>
        public void LoadDataBase()
        {
            LoadTeamInfoAndSetLegacyParamsIfTeamIdOrNameSet();
            LoadPlayersInfoUsingLegacyTeamIdParam();
            LoadGameInfo();
        }

        /// <summary>
        /// Loads teams, then resolves the team: a non-empty TeamName is matched case-insensitively
        /// against Name, and an empty TeamName is matched through TeamID against ID. When nothing
        /// matches, the first row supplies all four values. For example, TeamName "" and TeamID "3"
        /// picks the row whose ID is 3. Entering _wcfLock again inside LoadTeamInfo works because
        /// Monitor locks are reentrant.
        /// </summary>
        public void LoadTeamInfoAndSetLegacyParamsIfTeamIdOrNameSet()
        {
            lock (_wcfLock)
            {
                if (_dataBaseMgr != null)
                {
                    LoadTeamInfo();

                    if (_teamsDataSet.Tables.Count == 0)
                    {
                        SetDefaultTeamParams();
                        return;
                    }

                    DataTable dataTable = _teamsDataSet.Tables[0];
                    if (dataTable.Rows.Count == 0)
                    {
                        SetDefaultTeamParams();
                        return;
                    }

                    foreach (DataRow dr in dataTable.Rows)
                    {
                        // first we try to find by name
                        if(!string.IsNullOrEmpty(TeamName))
                        {
                            // A name match keeps the caller's TeamName text and overwrites the
                            // other three properties.
                            if (string.Compare(TeamName, dr[s_nameColumnName]?.ToString(), true) == 0)
                            {
                                TeamID = dr[s_idColumnName]?.ToString();
                                TeamShortName = dr[s_shortNameColumnName]?.ToString();
                                TeamCity = dr[s_cityColumnName]?.ToString();
                                return;
                            }
                        }

                        // then try by id
                        if (string.IsNullOrEmpty(TeamName) && !string.IsNullOrEmpty(TeamID))
                        {
                            // break when find
                            if (string.Compare(TeamID, dr[s_idColumnName]?.ToString(), true) == 0)
                            {
                                TeamName = dr[s_nameColumnName]?.ToString();
                                TeamShortName = dr[s_shortNameColumnName]?.ToString();
                                TeamCity = dr[s_cityColumnName]?.ToString();
                                return;
                            }
                        }
                    }

                    // who cares - just pick up one
                    TeamName = dataTable.Rows[0][s_nameColumnName]?.ToString();
                    TeamShortName = dataTable.Rows[0][s_shortNameColumnName]?.ToString();
                    TeamCity = dataTable.Rows[0][s_cityColumnName]?.ToString();
                    TeamID = dataTable.Rows[0][s_idColumnName]?.ToString();
                }
            }
        }

        /// <summary>
        /// bReload forces a fresh read; otherwise the call returns once GameInfoLoaded is set. The
        /// dictionary is refilled only after every check passes, so a throw leaves the previous
        /// entries and GameInfoLoaded unchanged.
        /// </summary>
        public void LoadGameInfo(bool bReload = false)
        {
            if (GameInfoLoaded && !bReload)
            {
                return;
            }

            lock (_wcfLock)
            {
                if (_dataBaseMgr != null)
                {
                    _gameInfoDataSet = new DataSet();

                    lock (_gameInfoDataSet)
                    {
                        string gameInfoDataSetXML = _dataBaseMgr.executeSelectCommand($"SELECT * FROM {s_gameInfoTableName}");
                        if (string.IsNullOrEmpty(gameInfoDataSetXML))
                        {
                            throw new InvalidDataException($"Wrong database file. Unable to LoadGameInfo. Please reconfigure and restart hockey database service.");
                        }

                        StringReader stringReader = new StringReader(gameInfoDataSetXML);                        
                        _gameInfoDataSet.ReadXml(stringReader);

                        if (_gameInfoDataSet.Tables.Count == 0)
                        {
                            throw new InvalidDataException("Wrong database file. Unable to LoadGameInfo. Please reconfigure and restart hockey database service.");
                        }

                        if (!CheckGameInfoTableFormat(_gameInfoDataSet.Tables[0]))
                        {
                            throw new InvalidDataException($"Wrong database file. Game info table must have columns: {GetGameTableNecessaryColumns()}");
                        }

                        _gameInfoDataSet.Tables[0].TableName = s_gameInfoTableName;
                        FillGameInfoDictionary();

                        GameInfoLoaded = true;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the column names of the loaded players table in table order, or an empty list
        /// before any load.
        /// </summary>
        public List<string> GetPlayersColumns()
        {
            List<string> ret = new List<string>();

            if (_playersDataSet == null || _playersDataSet.Tables == null || _playersDataSet.Tables.Count == 0)
            {
                return ret;
            }

            foreach(DataColumn dc in _playersDataSet.Tables[0].Columns )
            {
                ret.Add(dc.ColumnName);
            }

            return ret;
        }

        /// <summary>
        /// Fills the current _playersDataSet from the XML reply; each caller has just replaced the
        /// set and holds its lock. Throws InvalidDataException for an empty reply, a reply with no
        /// table, or a table lacking ID or Number.
        /// </summary>
        private void LoadPlayersFromXml(string playersDataSetXML)
        {
            if (string.IsNullOrEmpty(playersDataSetXML))
            {
                throw new InvalidDataException("Wrong database file. Unable to load players. Please reconfigure and restart hockey database service.");
            }

            StringReader stringReader = new StringReader(playersDataSetXML);
            _playersDataSet.ReadXml(stringReader);

            if (_playersDataSet.Tables.Count == 0)
            {
                throw new InvalidDataException("Wrong database file. Unable to load players. Please reconfigure and restart hockey database service.");
            }

            if (!CheckPlayerTableFormat(_playersDataSet.Tables[0]))
            {
                throw new InvalidDataException($"Wrong database file. Players table must have columns: {GetPlayerTableNecessaryColumns()}");
            }

            _playersDataSet.Tables[0].TableName = s_playersTableName;
        }

        /// <summary>
        /// Loads only the players whose TeamID equals the current TeamID property, which
        /// LoadDataBase sets from the team load just before.
        /// </summary>
        private void LoadPlayersInfoUsingLegacyTeamIdParam()
        {
            lock (_wcfLock)
            {
                if (_dataBaseMgr != null)
                {
                    lock (_playersDataSet)
                    {
                        _playersDataSet = new DataSet();

                        lock (_playersDataSet)
                        {
                            string playersDataSetXML = _dataBaseMgr.executeSelectCommand($"SELECT * FROM {s_playersTableName} WHERE Players.TeamID = {TeamID}");
                            LoadPlayersFromXml(playersDataSetXML);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Copies the Key/Value rows into _gameInfoDict, keeping the first value when a key
        /// repeats.
        /// </summary>
        private void FillGameInfoDictionary()
        {
            _gameInfoDict.Clear();
            foreach (DataRow dr in _gameInfoDataSet.Tables[0].Rows)
            {
                string drKey = dr[s_keyColumnName]?.ToString();
                string drVal = dr[s_valueColunmName]?.ToString();

                if (drKey != null && !_gameInfoDict.ContainsKey(drKey))
                {
                    _gameInfoDict.Add(drKey, drVal);
                }
            }
        }

        /// <summary>
        /// Copies every column of the row as text into KeyValueDict after clearing it, then takes
        /// Number from the Number column; a DBNull cell becomes an empty string.
        /// </summary>
        private void FillPlayerDescFromRow(DataRow row, PlayerDesc playerDesc)
        {
            playerDesc.KeyValueDict.Clear();
            foreach (DataColumn dc in row.Table.Columns)
            {
                if (!playerDesc.KeyValueDict.ContainsKey(dc.ColumnName))
                {
                    playerDesc.KeyValueDict.Add(dc.ColumnName, row[dc.ColumnName].ToString());
                }
            }

            playerDesc.Number = row[s_numberColumnName]?.ToString();
        }

        /// <summary>
        /// Resets the team properties to empty text and the default id.
        /// </summary>
        private void SetDefaultTeamParams()
        {
            TeamShortName = string.Empty;
            TeamName = string.Empty;
            TeamCity = string.Empty;
            TeamID = s_teamIdDefault;
        }
    }
}
