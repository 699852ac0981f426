/*
 * Loads teams and players through TablesManager and keeps them in _players and _teams. Each
 * registered type is a check-box column, and a type's index in _registeredTypes is the same index
 * in every player's UsedForPlugins. The lock on _players also guards _registeredTypes. View work
 * goes through InView on the view's dispatcher and is skipped until GetView has created the view.
 * Save and Load persist the database address and the column settings.
 */
namespace PlayerViewPluginNS {
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Xml;
    using TablesManagerNS;
    using TitlePluginsInterfaces;

    /// <summary>
    /// The operator's player panel: lists the players of both teams from the database service,
    /// with one check-box column per title plugin type registered through ITitleDataObject, and
    /// hands the players chosen there to the title plugins.
    /// </summary>
    [IsTitleViewPlugin]
    public class PlayerViewPlugin : ITitleViewPlugin, ITitleDataObject {
        /// <summary>
        /// Attribute and element names of the saved XML; Save and Load must agree on them.
        /// </summary>
        private static readonly string s_xmlFieldDatabaseAddr = "DataBaseAddr";
        private static readonly string s_xmlColumn = "Column";
        private static readonly string s_xmlFieldUse = "Use";
        private static readonly string s_xmlFieldName = "Name";
        private static readonly string s_xmlFieldDatabaseColumn = "DatabaseColumn";

        /// <summary>
        /// A database manager is created for each FillView and freed right after the loads.
        /// </summary>
        private readonly TablesManager _tableManager = new TablesManager();
        /// <summary>
        /// Position here is the check-box index in each player's UsedForPlugins; read and changed
        /// only under the _players lock.
        /// </summary>
        private readonly List<TypeDesc> _registeredTypes = new List<TypeDesc>();
        private readonly List<PlayerInfo> _players = new List<PlayerInfo>();
        private readonly List<TeamInfo> _teams = new List<TeamInfo>();
        /// <summary>
        /// Replaced as a whole when the configuration dialog returns OK.
        /// </summary>
        private PlayerViewPluginModel _model = new PlayerViewPluginModel();
        /// <summary>
        /// Null until GetView; until then InView does nothing.
        /// </summary>
        private PlayerViewWindow _view;
        private string _projectPath;

        public string Name {
            get {
                return "Player view plug-in";
            }
        }

        public string Description {
            get {
                return "selects the players of both teams for the title plug-ins";
            }
        }

        public void SetCurrentProjectPath(string projPath) {
            this._projectPath = projPath;
        }

        /// <summary>
        /// Empty when either path is unset; a rooted path is returned as is. Otherwise forward
        /// slashes become the platform separator, so on Windows "img/a.png" under "C:\P" gives
        /// "C:\P\img\a.png".
        /// </summary>
        public string GetFullPath(string filePath) {
            if (string.IsNullOrEmpty(filePath) || string.IsNullOrEmpty(this._projectPath)) {
                return string.Empty;
            }
            if (Path.IsPathRooted(filePath)) {
                return filePath;
            }
            return Path.Combine(this._projectPath, filePath.Replace(Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar));
        }

        /// <summary>
        /// Reloads teams and players from the database service. Players still in the table keep
        /// their checks.
        /// </summary>
        public void FillView() {
            // If a load throws, finally still frees the manager, the exception propagates, and
            // players and teams keep their previous contents.
            this._tableManager.CreateDatabaseMgr();
            try {
                this._tableManager.LoadTeamInfo();
                this._tableManager.LoadPlayersInfo();
            }
            finally {
                this._tableManager.FreeDatabaseMgr();
            }
            var teamsInfo = new Dictionary<string, Dictionary<string, string>>();
            this._tableManager.GetTeamsInfoWithIDs(teamsInfo);
            var teamPlayers = new Dictionary<string, List<TablesManager.PlayerDesc>>();
            this._tableManager.GetPlayersWithTeamIds(teamPlayers);
            // Database columns the model does not know yet are added as unused columns.
            this._model.AddDatabaseColumns(this._tableManager.GetPlayersColumns());

            lock (this._players) {
                // The new list is filled before the swap, so code holding the lock never sees a
                // half-filled list.
                var players = new List<PlayerInfo>();
                foreach (var team in teamPlayers) {
                    foreach (var p in team.Value) {
                        // One unchecked box per type registered right now.
                        PlayerInfo player = new PlayerInfo() { TeamId = team.Key, Number = p.Number, PluginCount = this._registeredTypes.Count };
                        foreach (var param in p.KeyValueDict) {
                            player.Params[param.Key] = param.Value;
                        }
                        // An old row is matched by team id and number; if the number changed in
                        // the database, that player's checks are lost.
                        PlayerInfo old = this._players.Find(o => o.TeamId == player.TeamId && o.Number == player.Number);
                        // Copies the checks box by box, by column index.
                        for (int i = 0; old != null && i < player.PluginCount; ++i) {
                            player.UsedForPlugins[i] = old.UsedForPlugins[i];
                        }
                        players.Add(player);
                    }
                }
                this._players.Clear();
                this._players.AddRange(players);
            }
            // Teams are rebuilt outside the lock.
            this._teams.Clear();
            foreach (var team in teamsInfo) {
                TeamInfo teamInfo = new TeamInfo(team.Key);
                teamInfo.FromParams(team.Value, this);
                this._teams.Add(teamInfo);
            }
            // Runs synchronously on the dispatcher; it does nothing while no view exists.
            this.InView(this.ShowPlayers);
        }

        public void GetView(out UserControl ctrl) {
            // The view is created once; later calls return the same instance.
            if (this._view == null) {
                this._view = new PlayerViewWindow() { Plugin = this };
                this.ShowPlayers();
                this.ShowTypes();
            }
            ctrl = this._view;
        }

        public void ShowConfigDialog(Window owner, out bool bOk) {
            // The dialog edits a clone, so Cancel leaves _model untouched.
            PluginConfigDialog dlg = new PluginConfigDialog(this._model.Clone()) { Owner = owner };
            bOk = dlg.ShowDialog() == true;
            if (bOk) {
                this._model = dlg.ViewModel;
                // Changed columns clear all checks and reapply the types to the view.
                this.ResetChecks();
            }
        }

        public void Save(XmlElement objElement) {
            if (objElement == null) {
                throw new ArgumentNullException("objElement");
            }
            objElement.SetAttribute(s_xmlFieldDatabaseAddr, this._tableManager.DataBaseAddress);
            foreach (var column in this._model.Columns) {
                XmlElement columnElement = objElement.OwnerDocument.CreateElement(s_xmlColumn);
                // bool.ToString writes "True" or "False", which bool.TryParse in Load reads back.
                columnElement.SetAttribute(s_xmlFieldUse, column.UseColumn.ToString());
                columnElement.SetAttribute(s_xmlFieldName, column.GUIColumnName);
                columnElement.SetAttribute(s_xmlFieldDatabaseColumn, column.DatabaseColumnName);
                objElement.AppendChild(columnElement);
            }
        }

        public void Load(XmlElement objElement) {
            if (objElement == null) {
                throw new ArgumentNullException("objElement");
            }
            string dataBaseAddress = objElement.GetAttribute(s_xmlFieldDatabaseAddr);
            // A missing or empty attribute keeps the current address.
            if (!string.IsNullOrEmpty(dataBaseAddress)) {
                this._tableManager.DataBaseAddress = dataBaseAddress;
            }
            // The saved column list replaces the model's columns and keeps their saved order.
            this._model.Columns.Clear();
            foreach (XmlElement columnElement in objElement.SelectNodes(s_xmlColumn)) {
                bool use;
                // A missing or unparsable Use value leaves use false.
                bool.TryParse(columnElement.GetAttribute(s_xmlFieldUse), out use);
                this._model.Columns.Add(new PlayerViewColumn() {
                    UseColumn = use,
                    GUIColumnName = columnElement.GetAttribute(s_xmlFieldName),
                    DatabaseColumnName = columnElement.GetAttribute(s_xmlFieldDatabaseColumn)
                });
            }
            this.InView(this.ShowTypes);
        }

        /// <summary>The player highlighted in the active team's list.</summary>
        public void GetSelectedPlayers(List<PlayerDesc> players) {
            PlayerInfo selected = null;
            // Read on the view's thread; without a view, or with nothing highlighted, nothing is
            // added.
            this.InView(() => selected = this._view.SelectedListView?.SelectedItem as PlayerInfo);
            if (selected != null) {
                players.Add(ToPlayerDesc(selected));
            }
        }

        /// <summary>The players checked in any column of the type.</summary>
        public void GetSelectedPlayers(List<PlayerDesc> players, Type type) {
            this.GetCheckedPlayers(players, t => t.Type == type);
        }

        /// <summary>The players checked in the column of the type with that id.</summary>
        public void GetSelectedPlayers(List<PlayerDesc> players, Type type, Guid typeId) {
            this.GetCheckedPlayers(players, t => t.Type == type && t.TypeId == typeId);
        }

        public void RegisterType(TypeDesc type) {
            lock (this._players) {
                // Re-registering a TypeId replaces the old entry and moves it to the end, which
                // shifts the column indexes.
                this._registeredTypes.RemoveAll(t => t.TypeId == type.TypeId);
                this._registeredTypes.Add(type);
            }
            // Because indexes may have shifted, all checks are cleared.
            this.ResetChecks();
        }

        public void UnregisterType(TypeDesc type) {
            lock (this._players) {
                this._registeredTypes.RemoveAll(t => t.TypeId == type.TypeId);
            }
            this.ResetChecks();
        }

        public void UnregisterAllTypes() {
            lock (this._players) {
                this._registeredTypes.Clear();
            }
            this.ResetChecks();
        }

        private static PlayerDesc ToPlayerDesc(PlayerInfo player) {
            int number, teamId;
            // A number or team id that is not an integer becomes 0.
            int.TryParse(player.Number, out number);
            int.TryParse(player.TeamId, out teamId);
            return new PlayerDesc() { PlayerNumber = number, TeamId = teamId };
        }

        private void GetCheckedPlayers(List<PlayerDesc> players, Func<TypeDesc, bool> columnMatch) {
            lock (this._players) {
                // i indexes both _registeredTypes and each player's UsedForPlugins.
                for (int i = 0; i < this._registeredTypes.Count; ++i) {
                    if (!columnMatch(this._registeredTypes[i])) {
                        continue;
                    }
                    // The i < PluginCount test guards rows with fewer boxes than types.
                    foreach (var player in this._players.Where(p => i < p.PluginCount && p.UsedForPlugins[i])) {
                        PlayerDesc desc = ToPlayerDesc(player);
                        // A player checked in two matching columns, or already in the caller's
                        // list, is added once, compared by number and team id.
                        if (!players.Any(d => d.PlayerNumber == desc.PlayerNumber && d.TeamId == desc.TeamId)) {
                            players.Add(desc);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The check-box columns are rebuilt with their counts at zero, so the checks start anew
        /// with one box per registered type.
        /// </summary>
        private void ResetChecks() {
            lock (this._players) {
                foreach (var player in this._players) {
                    // Clearing first and then growing refills every box with false, so all start
                    // unchecked.
                    player.UsedForPlugins.Clear();
                    player.PluginCount = this._registeredTypes.Count;
                }
            }
            this.InView(this.ShowTypes);
        }

        private void InView(Action action) {
            // Invoke blocks until the action has run on the view's thread.
            this._view?.Dispatcher.Invoke(action);
        }

        private void ShowPlayers() {
            this._view.Players.Clear();
            this._view.Teams.Clear();
            lock (this._players) {
                // The rows are copied under the lock, so a concurrent FillView cannot swap the
                // list mid-copy.
                this._players.ForEach(this._view.Players.Add);
            }
            this._teams.ForEach(this._view.Teams.Add);
            this._view.SelecteItems();
        }

        private void ShowTypes() {
            List<TypeDesc> types;
            lock (this._players) {
                // A snapshot taken under the lock; the view call runs outside it.
                types = this._registeredTypes.ToList();
            }
            this._view.SetViewsParameters(types, this._model);
        }
    }
}
