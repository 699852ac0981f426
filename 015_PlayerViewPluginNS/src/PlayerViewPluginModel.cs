namespace PlayerViewPluginNS {
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;

    /// <summary>
    /// The plugin's settings: which player table columns the lists show, and under which header.
    /// </summary>
    public class PlayerViewPluginModel {
        public ObservableCollection<PlayerViewColumn> Columns { get; } = new ObservableCollection<PlayerViewColumn>();

        /// <summary>
        /// Adds an unused column for each database column the model does not know yet.
        /// </summary>
        public void AddDatabaseColumns(IEnumerable<string> databaseColumns) {
            foreach (string name in databaseColumns) {
                if (!this.Columns.Any(c => c.DatabaseColumnName == name)) {
                    this.Columns.Add(new PlayerViewColumn() { GUIColumnName = name, DatabaseColumnName = name });
                }
            }
        }

        public PlayerViewPluginModel Clone() {
            PlayerViewPluginModel model = new PlayerViewPluginModel();
            foreach (var c in this.Columns) {
                model.Columns.Add(new PlayerViewColumn() { UseColumn = c.UseColumn, GUIColumnName = c.GUIColumnName, DatabaseColumnName = c.DatabaseColumnName });
            }
            return model;
        }
    }

    public class PlayerViewColumn {
        public bool UseColumn { get; set; }
        public string GUIColumnName { get; set; }
        public string DatabaseColumnName { get; set; }
    }
}
