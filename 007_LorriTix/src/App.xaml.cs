using System.Windows;

namespace LorriTix
{
    /// <summary>
    /// Command line: /GameDesc:&lt;name&gt; loads &lt;name&gt;.xml beside the executable instead of the
    /// executable's own .xml; /Volleyball starts the volleyball console instead of the basketball one.
    /// </summary>
    public partial class App : Application
    {
        private static readonly string s_gameDescKey = "/GameDesc:";
        private static readonly string s_volleyballKey = "/Volleyball";

        public string GameDescFileName { get; private set; } = string.Empty;

        public bool BasketballGame { get; private set; } = true;

        protected override void OnStartup(StartupEventArgs e)
        {
            foreach (string arg in e.Args)
            {
                if (arg.StartsWith(s_gameDescKey, System.StringComparison.OrdinalIgnoreCase))
                    GameDescFileName = arg.Substring(s_gameDescKey.Length);
                else if (string.Compare(arg, s_volleyballKey, true) == 0)
                    BasketballGame = false;
            }
            base.OnStartup(e);
        }
    }
}
