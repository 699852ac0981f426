/*
 * Keeps each player's score, current fouls and foul total for two teams in six parallel arrays,
 * which SetPlayersNumber sizes together. Values are read or updated by zero-based player index.
 * Every read and write checks that index against PlayersNumber, which is the length of the team 1
 * score array, so all six arrays must stay the same length. The setters report whether the new
 * value is higher than the stored one, letting callers react only to increases. The four version
 * counters are plain properties that this class never changes.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace GoalTitlePluginNS
{
    public class GameRuntimeInfo
    {
        private Int32[] _team1PlayersScores;
        private Int32[] _team1PlayersFouls;
        private Int32[] _team1PlayersFoulsTotal;

        private Int32[] _team2PlayersScores;
        private Int32[] _team2PlayersFouls;
        private Int32[] _team2PlayersFoulsTotal;

        public UInt32 Team1ScoresInfoVersion { get; set; }
        public UInt32 Team1FoulsInfoVersion { get; set; }
        public UInt32 Team2ScoresInfoVersion { get; set; }
        public UInt32 Team2FoulsInfoVersion { get; set; }


        public Int32 PlayersNumber
        {
            get
            {
                // Until SetPlayersNumber is first called the arrays are null, so the count is 0
                // and every index check in the getter and setters fails.
                if (_team1PlayersScores == null) return 0;

                return _team1PlayersScores.Length;
            }
        }

        public void SetPlayersNumber(Int32 num)
        {
            // Counts below 1 are raised to 1. Each call replaces all six arrays with new
            // zero-filled ones, discarding any stored values.
            if (num < 1 )
            {
                num = 1;
            }

            _team1PlayersScores = new Int32[num];
            _team1PlayersFouls = new Int32[num];
            _team1PlayersFoulsTotal = new Int32[num];

            _team2PlayersScores = new Int32[num];
            _team2PlayersFouls = new Int32[num];
            _team2PlayersFoulsTotal = new Int32[num];
        }

        /// <summary>
        /// Team 0 maps to the team 1 arrays and team 1 to the team 2 arrays. Any other team number
        /// or an out-of-range player yields zeros for all three outputs.
        /// </summary>
        public void GetPlayerInfo(Int32 team, Int32 player, out Int32 score, out Int32 fouls, out Int32 foulsTotal)
        {
            if (player >= 0 && player < PlayersNumber)
            {
                switch (team)
                {
                    case 0:
                        score = _team1PlayersScores[player];
                        fouls = _team1PlayersFouls[player];
                        foulsTotal = _team1PlayersFoulsTotal[player];
                        break;
                    case 1:
                        score = _team2PlayersScores[player];
                        fouls = _team2PlayersFouls[player];
                        foulsTotal = _team2PlayersFoulsTotal[player];
                        break;
                    default:
                        score = 0;
                        fouls = 0;
                        foulsTotal = 0;
                        break;
                }
            }
            else
            {
                score = 0;
                fouls = 0;
                foulsTotal = 0;
            }
        }

        /// <returns>true - score is increased</returns>
        public Boolean SetTeam1PlayerScore(Int32 player, Int32 score)
        {
            if (player < 0 || player >= PlayersNumber)
                return false;

            // The comparison happens before the write: storing 3 over 2 returns true, while
            // storing 2 over 3 or 3 over 3 returns false but still stores the value.
            Boolean bResult = score > _team1PlayersScores[player];

            _team1PlayersScores[player] = score;

            return bResult;
        }

        public Boolean SetTeam2PlayerScore(Int32 player, Int32 score)
        {
            if (player < 0 || player >= PlayersNumber)
                return false;

            Boolean bResult = score > _team2PlayersScores[player];

            _team2PlayersScores[player] = score;

            return bResult;
        }

        public Boolean SetTeam1PlayerFoul(Int32 player, Int32 fouls, Int32 foulsTotal)
        {
            if (player < 0 || player >= PlayersNumber)
                return false;

            // Only foulsTotal decides the result, so a change to fouls alone with an unchanged
            // total returns false.
            Boolean bResult = foulsTotal > _team1PlayersFoulsTotal[player];

            _team1PlayersFouls[player] = fouls;
            _team1PlayersFoulsTotal[player] = foulsTotal;

            return bResult;
        }

        public Boolean SetTeam2PlayerFoul(Int32 player, Int32 fouls, Int32 foulsTotal)
        {
            if (player < 0 || player >= PlayersNumber)
                return false;

            Boolean bResult = foulsTotal > _team2PlayersFoulsTotal[player];

            _team2PlayersFouls[player] = fouls;
            _team2PlayersFoulsTotal[player] = foulsTotal;

            return bResult;
        }
    }
}
