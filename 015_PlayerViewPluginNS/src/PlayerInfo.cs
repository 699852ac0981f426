namespace PlayerViewPluginNS {
    using System.Collections.Generic;
    using System.Collections.ObjectModel;

    /// <summary>
    /// One row of the player lists: the player's table values, and one check box per registered
    /// title plugin type.
    /// </summary>
    public class PlayerInfo {
        public string TeamId { get; set; }
        public string Number { get; set; }
        public Dictionary<string, string> Params { get; } = new Dictionary<string, string>();
        public ObservableCollection<bool> UsedForPlugins { get; } = new ObservableCollection<bool>();

        /// <summary>
        /// Grows or shrinks the check boxes to one per registered type; kept checks stay.
        /// </summary>
        public int PluginCount {
            get {
                return this.UsedForPlugins.Count;
            }
            set {
                while (this.UsedForPlugins.Count < value) {
                    this.UsedForPlugins.Add(false);
                }
                while (this.UsedForPlugins.Count > value) {
                    this.UsedForPlugins.RemoveAt(this.UsedForPlugins.Count - 1);
                }
            }
        }
    }
}
