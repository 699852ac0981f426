namespace PlayerViewPluginNS {
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Windows.Controls;

    /// <summary>
    /// A team's player list. Per registered type it keeps whether more players may be checked,
    /// whether the operator blocked the column, and how many players are checked (keyed by TypeId).
    /// </summary>
    public class PlayerListView : ListView {
        public ObservableCollection<bool> FreePlayers { get; } = new ObservableCollection<bool>();
        public ObservableCollection<bool> BlockColumn { get; } = new ObservableCollection<bool>();
        public Dictionary<string, int> SelectedPlayersCount { get; } = new Dictionary<string, int>();
    }
}
