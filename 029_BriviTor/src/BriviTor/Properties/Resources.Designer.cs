namespace BriviTor.Properties
{
    using System.Drawing;
    using System.Globalization;
    using System.Resources;

    /// <summary>
    /// Strings of the UI (Resources.resx, Russian in Resources.ru.resx) read in the current UI culture.
    /// The three status LED images are blank placeholders.
    /// </summary>
    internal static class Resources
    {
        static ResourceManager resourceMan;

        internal static ResourceManager ResourceManager =>
            resourceMan ?? (resourceMan = new ResourceManager("BriviTor.Properties.Resources", typeof(Resources).Assembly));

        internal static CultureInfo Culture { get; set; }

        static string Get(string name) => ResourceManager.GetString(name, Culture);

        internal static string AppDescription => Get("AppDescription");
        internal static string CreateNew => Get("CreateNew");
        internal static string DataNotSaved => Get("DataNotSaved");
        internal static string DataWasBeChanged => Get("DataWasBeChanged");
        internal static string Exit => Get("Exit");
        internal static string ExportGameInfo => Get("ExportGameInfo");
        internal static string ExportFirstTeamInfo => Get("ExportFirstTeamInfo");
        internal static string ExportSecondTeamInfo => Get("ExportSecondTeamInfo");
        internal static string ExportFPlayers => Get("ExportFPlayers");
        internal static string ExportSPlayers => Get("ExportSPlayers");
        internal static string ExportTranslate => Get("ExportTranslate");
        internal static string OpenGameInfo => Get("OpenGameInfo");
        internal static string OpenFirstTeamInfo => Get("OpenFirstTeamInfo");
        internal static string OpenSecondTeamInfo => Get("OpenSecondTeamInfo");
        internal static string OpenFPlayers => Get("OpenFPlayers");
        internal static string OpenSPlayers => Get("OpenSPlayers");
        internal static string OpenTranslate => Get("OpenTranslate");
        internal static string MastDBPath => Get("MastDBPath");
        internal static string OpenTitleDatabase => Get("OpenTitleDatabase");
        internal static string SaveFilterDB => Get("SaveFilterDB");
        internal static string SaveTitleDatabase => Get("SaveTitleDatabase");

        internal static Bitmap ledgreen => new Bitmap(16, 16);
        internal static Bitmap ledoff => new Bitmap(16, 16);
        internal static Bitmap ledred => new Bitmap(16, 16);
    }
}
