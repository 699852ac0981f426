namespace TitlePluginsInterfaces
{
    /// <summary>
    /// Class holds constants
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// Animation frame duration
        /// </summary>
        public static readonly int s_frameDuration = 20;
        /// <summary>
        /// Base IDs count from 0 while the XAML IDs for the same teams count from 1. Keep the two
        /// schemes apart when mapping between them.
        /// </summary>
        public static readonly string s_team1BaseId = "0"; // team 1 base ID
        public static readonly string s_team2BaseId = "1"; // team 2 base ID
        public static readonly string s_team1XamlId = "1"; // team 1 XAML ID
        public static readonly string s_team2XamlId = "2"; // team 2 XAML ID
        public static readonly string s_teamNXamlId = "N"; // team N XAML ID
        public static readonly string s_databaseAddrDefault = "net.tcp://localhost:4765/CallaLin/";
    }
}
