 /*
  * Holds one match's scoreboard data: an enumGameState value, four score strings kept as text,
  * which team is feeding, and a separate UseFeeding switch. Reset returns the state to Normal, the
  * scores to empty strings and feeding to team 1, and leaves UseFeeding unchanged.
  */
 namespace TalroVio
{
    public enum enumGameState
    {
        Normal,
        Team1SetPoint,
        Team2SetPoint,
        Team1MatchPoint,
        Team2MatchPoint,
        Team1Timeout,
        Team2Timeout,
        TechnicalTimeout,
        ChallengeSystem
    };

    internal class GameState
    {
        bool _bTeam1Feeding = true;
        bool _bTeam2Feeding = false;
        bool _bUseFeeding = false;

        public enumGameState State { get; set; }
        public string Team1Score { get; set; }
        public string Team2Score { get; set; }
        public string Team1ScoreInGames { get; set; }
        public string Team2ScoreInGames { get; set; }
        /// <summary>
        /// Each feeding setter also writes the other flag as its negation, so the two flags stay
        /// opposite; setting IsTeam2Feeding to false makes team 1 feed.
        /// </summary>
        public bool IsTeam1Feeding { get { return _bTeam1Feeding; } set { _bTeam1Feeding = value; _bTeam2Feeding = !value; } }
        public bool IsTeam2Feeding { get { return _bTeam2Feeding; } set { _bTeam2Feeding = value; _bTeam1Feeding = !value; } }
        public bool UseFeeding { get { return _bUseFeeding; } set { _bUseFeeding = value; } }

        public void Reset() {
            State = enumGameState.Normal;
            Team1Score = string.Empty;
            Team2Score = string.Empty;
            Team1ScoreInGames = string.Empty;
            Team2ScoreInGames = string.Empty;
            IsTeam1Feeding = true;
        }
    }
}
