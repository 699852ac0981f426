namespace LorriTix
{
    /// <summary>
    /// Info types of ISLSportTimeEx.GetInfo that TimeMgr reads from the board.
    /// </summary>
    public enum BoardScoreInfo
    {
        Team1Score = 5,
        Team2Score = 6
    }

    public enum BoardFoulInfo
    {
        Team1Foul = 9,
        Team2Foul = 10
    }

    /// <summary>
    /// GPIDesc.OnUp: UpTrig watches the up counter of the input, any other value the down counter.
    /// </summary>
    public enum GPIOnTrig
    {
        DownTrig = 0,
        UpTrig = 1
    }
}
