using System;
using System.Collections.Generic;

namespace StaticInfoPlugin
{
    /// <summary>
    /// What the appearance-type selection script sees: the columns of the selected player, of the
    /// two teams and of the game. It is copied into the script's AppDomain, so it is serializable.
    /// </summary>
    [Serializable]
    public class GameModel
    {
        public Dictionary<string, string> Player { get; private set; }
        public Dictionary<string, string> Team1 { get; private set; }
        public Dictionary<string, string> Team2 { get; private set; }
        public Dictionary<string, string> Game { get; private set; }

        public GameModel(Dictionary<string, string> player, Dictionary<string, string> team1, Dictionary<string, string> team2, Dictionary<string, string> game)
        {
            Player = player;
            Team1 = team1;
            Team2 = team2;
            Game = game;
        }
    }
}
