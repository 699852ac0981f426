/*
 * Reads shot events from a statistics XML file and answers per-team and per-player queries over
 * them. LoadStatistic walks the ACTION elements under the root's ACTIONS element and keeps those
 * whose ShortName is exactly shot. It turns each one into a ShotDesc through GetShotDescFromAction
 * and silently drops actions that fail to parse. The loaded shots live in one list that each load
 * replaces, and the query methods filter it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

using TitlePluginsInterfaces;

namespace PlayerShotsPlugin
{
    /// <summary>
    /// One parsed shot: team and player as raw text, whether it was made, and integer X and Y taken
    /// from the Coordinates parameter.
    /// </summary>
    class ShotDesc
    {
        public string TeamId { get; set; }
        public string PlayerNumber { get; set; }
        public bool IsMade { get; set; }
        public int X { get; set; }
        public int Y { get; set; }
    }

    class StatsSuitLoader
    {
        static readonly string s_actions    = "ACTIONS";
        static readonly string s_action     = "ACTION";
        static readonly string s_shot       = "shot";

        static readonly string s_shortName  = "ShortName";

        static readonly string s_param      = "PARAM";
        static readonly string s_data       = "Data";
        static readonly string s_name       = "Name";
        static readonly string s_team       = "Team";
        static readonly string s_player     = "Player";
        static readonly string s_coordinates = "Coordinates";
        static readonly string s_made       = "Made";

        static readonly char[] s_coordSeparators = new [] { '+' };

        readonly List<ShotDesc> _shots = new List<ShotDesc>();

        public StatsSuitLoader()
        {
        }

        public void LoadStatistic(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
                throw new ArgumentException("fileName");

            // Cleared before loading, so a file that fails to load or has no ACTIONS element
            // leaves no shots from an earlier load.
            _shots.Clear();

            var doc = XDocument.Load(fileName);

            // The null-conditional turns a missing ACTIONS element into null instead of an
            // exception.
            var actions = doc.Root.Element(s_actions)?.Elements(s_action);

            if (actions == null)
                return;

            foreach(var action in actions)
            {
                var shortName = action.Attribute(s_shortName);

                if (shortName == null)
                    continue;

                if (shortName.Value != s_shot)
                    continue;

                var shot = GetShotDescFromAction(action);

                if (shot != null)
                    _shots.Add(shot);
            }
        }

        /// <summary>
        /// Both queries use ordinal string equality and return a new list, which is empty when
        /// nothing matches.
        /// </summary>
        public List<ShotDesc> GetPlayerShots(string teamId, string playerNumber)
        {
            return _shots.Where(s => (s.PlayerNumber == playerNumber) && (s.TeamId == teamId)).ToList();
        }

        public List<ShotDesc> GetTeamShots(string teamId)
        {
            return _shots.Where(s => s.TeamId == teamId).ToList();
        }

        /// <summary>
        /// Builds a shot from the PARAM children. Any PARAM without a Name or Data attribute
        /// rejects the whole action, and unrecognised names are ignored. The result is kept only
        /// when the recognised parameters have raised the count to exactly four.
        /// </summary>
        ShotDesc GetShotDescFromAction(XElement action)
        {
            var shot = new ShotDesc();
            int count = 0;

            var paramEleme = action.Elements(s_param);

            foreach (var param in paramEleme)
            {
                var name = param.Attribute(s_name);

                if (name == null) return null;

                var data = param.Attribute(s_data);

                if (data == null) return null;

                if (name.Value == s_team)
                {
                    shot.TeamId = data.Value;
                    count++;
                }
                else if (name.Value == s_player)
                {
                    shot.PlayerNumber = data.Value;
                    count++;
                }
                else if (name.Value == s_coordinates)
                {
                    // Example: 120+45 gives X 120 and Y 45. 1+2+3 splits into three parts and
                    // rejects the shot. 12+ab keeps the shot with Y 0, because a failed TryParse
                    // yields 0.
                    string[] ss = data.Value.Split(s_coordSeparators);

                    if (ss.Length != 2) return null;

                    int intVal;
                    int.TryParse(ss[0], out intVal);

                    shot.X = intVal;

                    int.TryParse(ss[1], out intVal);

                    shot.Y = intVal;

                    count++;
                }
                else if (name.Value == s_made)
                {
                    // Only the exact text 1 counts as made; anything else, including true, is
                    // stored as a miss.
                    shot.IsMade = (data.Value == "1");
                    count++;
                }
            }

            return (count == 4) ? shot : null;
        }
    }
}
