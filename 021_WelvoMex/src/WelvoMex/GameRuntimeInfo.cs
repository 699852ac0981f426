/*
 * Holds an in-memory copy of per-player scores, period fouls and total fouls for two teams,
 * numbered 0 and 1, in six parallel arrays that SetPlayersNumber sizes together. Setters write one
 * player at a time after a bounds check. SetLastPlayer records which team and player changed last,
 * and GetLastPlayerInfo reads that entry back. CreateDynamicInfo flattens the whole table into
 * PlayerDynamicInfo entries. The four version properties are kept here for a caller to compare
 * against its source, and nothing in this class changes them.
 */
using System;
using System.Collections.Generic;
using TitlePluginsInterfaces.DynamicInfoSources;

namespace WelvoMex
{
    class GameRuntimeInfo
    {
        /// <summary>
        /// Last seen change counters from the source, one per team and kind of data; they start at
        /// 0 and SetPlayersNumber does not reset them.
        /// </summary>
        public uint Team1ScoresInfoVersion { get; set; }
        public uint Team1FoulsInfoVersion { get; set; }
        public uint Team2ScoresInfoVersion { get; set; }
        public uint Team2FoulsInfoVersion { get; set; }

        /// <summary>
        /// Names of the three values each player has, used as the third argument of every
        /// PlayerDynamicInfo built here and by callers.
        /// </summary>
        public static readonly string s_score = "Score";
        public static readonly string s_foulsPeriod = "Fouls";
        public static readonly string s_foulsTotal = "FoulsTotal";

        private int[] _team1PlayersScores;
        private int[] _team1PlayersFouls;
        private int[] _team1PlayersFoulsTotal;

        private int[] _team2PlayersScores;
        private int[] _team2PlayersFouls;
        private int[] _team2PlayersFoulsTotal;

        /// <summary>
        /// Both are set together by SetLastPlayer and are 0 until it is first called, so
        /// GetLastPlayerInfo then reports team 0, player 0.
        /// </summary>
        private int LastPlayer { get; set; }
        private int LastTeam { get; set; }

        public int PlayersNumber
        {
            get
            {
                // Before SetPlayersNumber the arrays are null, so the count is 0; team 1 scores
                // stand for all six arrays because they are always allocated together.
                if (_team1PlayersScores == null) return 0;

                return _team1PlayersScores.Length;
            }
        }

        //------------------------------------------------------------------------
        public List<DynamicInfo> CreateDynamicInfo()
        {
            List<DynamicInfo> list = new List<DynamicInfo>();

            // Each player yields six entries, three for team "0" and then three for team "1"; with
            // 2 players the list has 12 entries, and with no arrays it is empty.
            for (int i = 0; i < PlayersNumber; i++)
            {
                string playerId = i.ToString();

                list.Add(new PlayerDynamicInfo("0", playerId, s_score, _team1PlayersScores[i].ToString()));
                list.Add(new PlayerDynamicInfo("0", playerId, s_foulsPeriod, _team1PlayersFouls[i].ToString()));
                list.Add(new PlayerDynamicInfo("0", playerId, s_foulsTotal, _team1PlayersFoulsTotal[i].ToString()));

                list.Add(new PlayerDynamicInfo("1", playerId, s_score, _team2PlayersScores[i].ToString()));
                list.Add(new PlayerDynamicInfo("1", playerId, s_foulsPeriod, _team2PlayersFouls[i].ToString()));
                list.Add(new PlayerDynamicInfo("1", playerId, s_foulsTotal, _team2PlayersFoulsTotal[i].ToString()));
            }

            return list;
        }

        //------------------------------------------------------------------------
        public void SetPlayersNumber(int num)
        {
            // Every array is replaced by a zeroed one of the new size, so all earlier values are
            // lost; a negative num makes the array creation throw.
            _team1PlayersScores = new int[num];
            _team1PlayersFouls = new int[num];
            _team1PlayersFoulsTotal = new int[num];

            _team2PlayersScores = new int[num];
            _team2PlayersFouls = new int[num];
            _team2PlayersFoulsTotal = new int[num];
        }

        //------------------------------------------------------------------------   
        public void SetLastPlayer(int team, int player)
        {
            // Only teams 0 and 1 are accepted here, while GetPlayerInfo returns zeros for any
            // other team.
            if(team != 0 && team != 1)
            {
                throw new ArgumentException(string.Format("unknown team. team = {0}", team));
            }

            if (player >= PlayersNumber)
            {
                throw new IndexOutOfRangeException(string.Format("player id = {0} from ralleniaplayerinfo is out of range", player));
            }

            LastPlayer = player;
            LastTeam = team;
        }

        //------------------------------------------------------------------------
        public void GetLastPlayerInfo(out int team, out int player, out int score, out int fouls, out int foulsTotal)
        {
            team = LastTeam;
            player = this.LastPlayer;
            GetPlayerInfo(team, player, out score, out fouls, out foulsTotal);
        }

        //------------------------------------------------------------------------
        public void GetPlayerInfo(int team, int player, out int score, out int fouls, out int foulsTotal)
        {
            // Team 0 reads the first set of arrays and team 1 the second; a player index outside
            // the arrays makes the array access throw.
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

        //------------------------------------------------------------------------
        public void SetTeam1PlayerScore(int player, int score)
        {
            // The check runs before the write, so a player past the end fails with a message
            // naming the id.
            CheckPlayerIdInRange(player);
            _team1PlayersScores[player] = score;
        }

        //------------------------------------------------------------------------
        public void SetTeam2PlayerScore(int player, int score)
        {
            CheckPlayerIdInRange(player);
            _team2PlayersScores[player] = score;
        }

        //------------------------------------------------------------------------
        public void SetTeam1PlayerFoul(int player, int fouls, int foulsTotal)
        {
            // Period and total fouls are always stored together for the same player.
            CheckPlayerIdInRange(player);

            _team1PlayersFouls[player] = fouls;
            _team1PlayersFoulsTotal[player] = foulsTotal;
        }

        //------------------------------------------------------------------------
        public void SetTeam2PlayerFoul(int player, int fouls, int foulsTotal)
        {
            CheckPlayerIdInRange(player);

            _team2PlayersFouls[player] = fouls;
            _team2PlayersFoulsTotal[player] = foulsTotal;
        }

        //------------------------------------------------------------------------
        private void CheckPlayerIdInRange(int player)
        {
            // With no arrays allocated, PlayersNumber is 0, so every non-negative id fails here.
            if (player >= PlayersNumber)
            {
                throw new IndexOutOfRangeException(string.Format("player id = {0} from ralleniaplayerinfo is out of range", player));
            }
        }
    }
}
