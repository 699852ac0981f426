namespace SLBasketballFIBAReferee.Models
{
    /// <summary>
    /// The special buttons the program offers; the time controls register their commands under these names.
    /// </summary>
    public static class SpecialButtonsHelper
    {
        public static readonly string s_addTeam1Score1 = "Team1 +1";
        public static readonly string s_addTeam2Score1 = "Team2 +1";

        public static void FillSpecBtnsRepository(SpecialButtonsRepository repository)
        {
            repository.Add(new SpecialButtonModel(s_addTeam1Score1));
            repository.Add(new SpecialButtonModel(s_addTeam2Score1));
        }
    }
}
