/*
 * Turns two underscore-separated per-period score strings into team score values, and raises a
 * change event for each value that differs from its last value. SetTeam1Score and SetTeam2Score
 * parse their string and set the total and the last period's score. They then pass the period list
 * to a setter that either updates entries in place or replaces the list, and that setter
 * recomputes periods won for both teams. CreateDynamicInfo builds a full snapshot of the same
 * values plus winner codes. Both teams' setters and the games-won count share the period lists, so
 * each calculation uses whatever the other team last received.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using TitlePluginsInterfaces.DynamicInfoSources;

namespace TableManagerDynamicInfoSource
{
    class GameRuntimeInfo
    {
        /// <summary>
        /// Keys used both in change events and in CreateDynamicInfo. The period key takes a
        /// one-based period number, so period index 0 becomes "Period_1_Score".
        /// </summary>
        public static readonly string s_score = "Score";
        public static readonly string s_scoreInPeriod = "ScoreInPeriod";
        public static readonly string s_scoreInGame = "ScoreInGame";
        public static readonly string s_periodScoreTemplate = "Period_{0}_Score";

        public static readonly string s_team1Id = "1";
        public static readonly string s_team2Id = "2";

        private static readonly char[] s_scoreSepartors = new[] { '_' };

        private int _team1ScoreInGame;
        /// <summary>
        /// Periods won by team 1. SetTeamsScoreInGames writes it after each period-list update, and
        /// it raises an event only when the value actually changes.
        /// </summary>
        public int Team1ScoreInGame
        {
            get => _team1ScoreInGame;
            set
            {
                if (_team1ScoreInGame != value)
                {
                    _team1ScoreInGame = value;
                    OnInfoChanged(new TeamDynamicInfo(s_team1Id, s_scoreInGame, value.ToString()));
                }
            }
        }

        private int _team2ScoreInGame;
        public int Team2ScoreInGame
        {
            get => _team2ScoreInGame;
            set
            {
                if (_team2ScoreInGame != value)
                {
                    _team2ScoreInGame = value;
                    OnInfoChanged(new TeamDynamicInfo(s_team2Id, s_scoreInGame, value.ToString()));
                }
            }
        }

        private List<int> _team1PeriodsScore = new List<int>();
        /// <summary>
        /// When the length is unchanged, the setter keeps the existing list and copies and
        /// announces only the changed entries. When the length differs, it adopts the new list and
        /// announces every period. In both cases the periods won are then recomputed for both
        /// teams. Null is rejected.
        /// </summary>
        public List<int> Team1PeriodsScore
        {
            get => _team1PeriodsScore;
            private set
            {
                if (value == null) throw new InvalidOperationException();

                // With equal lengths, CopyOnChanges writes into the existing list, so anyone
                // holding that list reference sees the new values.
                if (value.Count == _team1PeriodsScore.Count)
                    CopyOnChanges(s_team1Id, _team1PeriodsScore, value);
                else
                {
                    _team1PeriodsScore = value;
                    OnPeriodsScoreChanged(s_team1Id, _team1PeriodsScore);
                }

                SetTeamsScoreInGames();
            }
        }

        private List<int> _team2PeriodsScore = new List<int>();
        /// <summary>
        /// Mirrors Team1PeriodsScore for team 2, sharing the same games-won recalculation.
        /// </summary>
        public List<int> Team2PeriodsScore
        {
            get => _team2PeriodsScore;
            private set
            {
                if (value == null) throw new InvalidOperationException();

                if (value.Count == _team2PeriodsScore.Count)
                    CopyOnChanges(s_team2Id, _team2PeriodsScore, value);
                else
                {
                    _team2PeriodsScore = value;
                    OnPeriodsScoreChanged(s_team2Id, _team2PeriodsScore);
                }

                SetTeamsScoreInGames();
            }
        }

        private int _team1ScoreInPeriod;
        public int Team1ScoreInPeriod
        {
            get => _team1ScoreInPeriod;
            private set
            {
                if (_team1ScoreInPeriod != value)
                {
                    _team1ScoreInPeriod = value;
                    OnInfoChanged(new TeamDynamicInfo(s_team1Id, s_scoreInPeriod, value.ToString()));
                }
            }
        }

        private int _team2ScoreInPeriod;
        public int Team2ScoreInPeriod
        {
            get => _team2ScoreInPeriod;
            private set
            {
                if (_team2ScoreInPeriod != value)
                {
                    _team2ScoreInPeriod = value;
                    OnInfoChanged(new TeamDynamicInfo(s_team2Id, s_scoreInPeriod, value.ToString()));
                }
            }
        }

        private int _team1TotalScore;
        /// <summary>
        /// Sum of all of team 1's period scores, written only by SetTeam1Score.
        /// </summary>
        public int Team1TotalScore
        {
            get => _team1TotalScore;
            private set
            {
                if (_team1TotalScore != value)
                {
                    OnInfoChanged(new TeamDynamicInfo(s_team1Id, s_score, value.ToString()));
                }
                _team1TotalScore = value;
            }
        }

        private int _team2TotalScore;
        public int Team2TotalScore
        {
            get => _team2TotalScore;
            private set
            {
                if (_team2TotalScore != value)
                {
                    OnInfoChanged(new TeamDynamicInfo(s_team2Id, s_score, value.ToString()));
                }
                _team2TotalScore = value;
            }
        }

        public event EventHandler<DynamicInfoChangedEventArgs<DynamicInfo>> InfoChanged;

        /// <summary>
        /// Each '_'-separated piece is parsed with int.TryParse, so a piece that is not a number
        /// counts as 0. For example, "3_5_2" gives total 10, current period 2 and periods [3,5,2],
        /// and an empty string gives one period of 0. The query is lazy, so Sum, LastOrDefault and
        /// ToList each split and parse the string again.
        /// </summary>
        public void SetTeam1Score(string scoreStr)
        {
            IEnumerable<int> scoreList = scoreStr.Split(s_scoreSepartors).Select(s=>
            {
                int.TryParse(s, out int si);
                return si;
            });

            // The period list is set last. Its setter recomputes games won for both teams, using
            // team 2's list as it stood after the previous SetTeam2Score call.
            Team1TotalScore = scoreList.Sum();
            Team1ScoreInPeriod = scoreList.LastOrDefault();
            Team1PeriodsScore = scoreList.ToList();
        }

        /// <summary>
        /// Parses the same way as SetTeam1Score, for team 2. Calling it after SetTeam1Score brings
        /// games won up to date with both new lists.
        /// </summary>
        public void SetTeam2Score(string scoreStr)
        {
            IEnumerable<int> scoreList = scoreStr.Split(s_scoreSepartors).Select(s =>
            {
                int.TryParse(s, out int si);
                return si;
            });

            Team2TotalScore = scoreList.Sum();
            Team2ScoreInPeriod = scoreList.LastOrDefault();
            Team2PeriodsScore = scoreList.ToList();
        }

        /// <summary>
        /// Builds a new list on each call: totals, current-period scores and games won for both
        /// teams, then per-period scores, then winner entries that carry no team. maxCount holds
        /// the smaller of the two period counts, so periods that only one team has are left out.
        /// </summary>
        public List<DynamicInfo> CreateDynamicInfo()
        {
            List<DynamicInfo> infos = new List<DynamicInfo>();

            infos.Add(new TeamDynamicInfo(s_team1Id, s_score, Team1TotalScore.ToString()));
            infos.Add(new TeamDynamicInfo(s_team2Id, s_score, Team2TotalScore.ToString()));
            infos.Add(new TeamDynamicInfo(s_team1Id, s_scoreInPeriod, Team1ScoreInPeriod.ToString()));
            infos.Add(new TeamDynamicInfo(s_team2Id, s_scoreInPeriod, Team2ScoreInPeriod.ToString()));
            infos.Add(new TeamDynamicInfo(s_team1Id, s_scoreInGame, Team1ScoreInGame.ToString()));
            infos.Add(new TeamDynamicInfo(s_team2Id, s_scoreInGame, Team2ScoreInGame.ToString()));

            var maxCount = Team1PeriodsScore.Count < Team2PeriodsScore.Count
                ? Team1PeriodsScore.Count
                : Team2PeriodsScore.Count;
            for (var cnt = 0; cnt < maxCount; cnt++)
            {
                infos.Add(new TeamDynamicInfo(s_team1Id, string.Format(s_periodScoreTemplate, cnt + 1),
                    Team1PeriodsScore[cnt].ToString()));
            }

            for (var cnt = 0; cnt < maxCount; cnt++)
            {
                infos.Add(new TeamDynamicInfo(s_team2Id, string.Format(s_periodScoreTemplate, cnt + 1),
                    Team2PeriodsScore[cnt].ToString()));
            }

            // Winner code: "1" or "2" for the side with the higher value, "-1" when both are 0,
            // and "0" for any other tie. For example, 3 to 3 gives "0" and 0 to 0 gives "-1". The
            // same rule is repeated below for the period, the game and each period.
            string winStr;
            if (Team1TotalScore > Team2TotalScore)
                winStr = "1";
            else if (Team1TotalScore < Team2TotalScore)
                winStr = "2";
            else if (Team1TotalScore == 0)
                winStr = "-1";
            else
                winStr = "0";
            infos.Add(new DynamicInfo(s_score, winStr));

            if (Team1ScoreInPeriod > Team2ScoreInPeriod)
                winStr = "1";
            else if (Team1ScoreInPeriod < Team2ScoreInPeriod)
                winStr = "2";
            else if (Team1ScoreInPeriod == 0)
                winStr = "-1";
            else
                winStr = "0";
            infos.Add(new DynamicInfo(s_scoreInPeriod, winStr));

            if (Team1ScoreInGame > Team2ScoreInGame)
                winStr = "1";
            else if (Team1ScoreInGame < Team2ScoreInGame)
                winStr = "2";
            else if (Team1ScoreInGame == 0)
                winStr = "-1";
            else 
                winStr = "0";
            infos.Add(new DynamicInfo(s_scoreInGame, winStr));

            // Adds one winner entry per period that both teams have, keyed by the period key with
            // no team.
            for (var cnt = 0; cnt < maxCount; cnt++)
            {
                if (Team1PeriodsScore[cnt] > Team2PeriodsScore[cnt])
                    winStr = "1";
                else if (Team1PeriodsScore[cnt] < Team2PeriodsScore[cnt])
                    winStr = "2";
                else if (Team1PeriodsScore[cnt] == 0)
                    winStr = "-1";
                else
                    winStr = "0";
                infos.Add(new DynamicInfo(string.Format(s_periodScoreTemplate, cnt + 1), winStr));
            }

            return infos;
        }

        /// <summary>
        /// Raised synchronously from the setters, so handlers run before the setter returns and
        /// before the remaining assignments of a SetTeam call.
        /// </summary>
        protected void OnInfoChanged(DynamicInfo info)
        {
            InfoChanged?.Invoke(this, new DynamicInfoChangedEventArgs<DynamicInfo>(info));
        }

        /// <summary>
        /// Counts periods won over all but the last period both teams have, treating that last one
        /// as in progress. Any period that team 1 does not win outright counts for team 2. A team
        /// whose list is exactly one period longer gets one more. Example: team 1 [25,20,10] and
        /// team 2 [20,25,8] loop over the first two periods, give 1 each, and add nothing since the
        /// lengths match.
        /// </summary>
        private void SetTeamsScoreInGames()
        {
            int newTeam1ScoreInGame = 0;
            int newTeam2ScoreInGame = 0;
            var maxPeriodCount = _team1PeriodsScore.Count < _team2PeriodsScore.Count
                ? _team1PeriodsScore.Count
                : _team2PeriodsScore.Count;
            // The bound is the smaller count minus 1, so with zero or one period the loop does not
            // run.
            for (int cnt = 0; cnt < maxPeriodCount - 1; cnt++)
            {
                if (_team1PeriodsScore[cnt] > _team2PeriodsScore[cnt])
                    newTeam1ScoreInGame++;
                else
                    newTeam2ScoreInGame++;
            }

            // Example: team 1 [3,5,2] and team 2 [4,1]. The loop sees only period 1, which team 2
            // wins, and team 1's extra period then adds one, giving 1 to 1.
            if (_team1PeriodsScore.Count == (_team2PeriodsScore.Count + 1))
                newTeam1ScoreInGame++;
            else if (_team2PeriodsScore.Count == (_team1PeriodsScore.Count + 1))
                newTeam2ScoreInGame++;


            Team1ScoreInGame = newTeam1ScoreInGame;
            Team2ScoreInGame = newTeam2ScoreInGame;
        }

        /// <summary>
        /// Expects newScore to be at least as long as score; the setters call it only when the
        /// lengths are equal. Announces each changed period under its one-based key.
        /// </summary>
        private void CopyOnChanges(string teamId, List<int> score, List<int> newScore)
        {
            for (int cnt = 0; cnt < score.Count; cnt++)
            {
                if(score[cnt] != newScore[cnt])
                {
                    score[cnt] = newScore[cnt];
                    OnInfoChanged(new TeamDynamicInfo(teamId, string.Format(s_periodScoreTemplate, cnt+1), score[cnt].ToString()));
                }
            }
        }

        /// <summary>
        /// Announces every period of a newly adopted list, whether or not its value changed. A null
        /// list announces nothing.
        /// </summary>
        private void OnPeriodsScoreChanged(string teamId, List<int> scores)
        {
            for (int cnt = 0; cnt < (scores?.Count ?? 0); cnt++)
            {
                OnInfoChanged(new TeamDynamicInfo(teamId, string.Format(s_periodScoreTemplate, cnt + 1), scores[cnt].ToString()));
            }
        }
    }
}
