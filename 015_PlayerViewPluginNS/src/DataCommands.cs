namespace PlayerViewPluginNS {
    using System.Windows.Input;

    public static class DataCommands {
        /// <summary>Sent by a player's type check box; recounts the checked players of its column.</summary>
        public static readonly RoutedCommand Requery = new RoutedCommand("Requery", typeof(DataCommands));
    }
}
