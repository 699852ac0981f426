namespace TalroVio
{
    /// <summary>
    /// Drives the volleyball title at run time: game-state overlays (set point, match point,
    /// timeouts, challenge), the scores and the serving indicator. ObvaRio implements it; the info
    /// sources reach it through DynamiInfoUpdater, and a controller of the host may call it directly.
    /// </summary>
    public interface IGameStateController
    {
        void SetState(enumGameState state, bool bCanChangeStateAfter = true);
        void GetState(out enumGameState state);
        void SetTeam1ScoreInPeriod(string score);
        void SetTeam2ScoreInPeriod(string score);
        void SetTeam1ScoreInGames(string score);
        void SetTeam2ScoreInGames(string score);
        void SetTeam1Feeding();
        void SetTeam2Feeding();
        void SetUseFeeding(bool bUseFeeding);
        bool IsUseFeeding();
    }
}
