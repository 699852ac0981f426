using TitlePluginsInterfaces;
using TitlePluginsInterfaces.DynamicInfoSources;

namespace TalroVio
{
    /// <summary>
    /// Passes the scores (table manager source) and the serve (VHL source) on to the game-state
    /// controller, both on a full load and on each live change.
    /// </summary>
    internal class DynamiInfoUpdater : IDynamicInfoVisitor
    {
        static readonly string s_feeding = "Feeding";
        static readonly string s_scoreInPeriod = "ScoreInPeriod";
        static readonly string s_scoreInGame = "ScoreInGame";

        readonly IGameStateController _controller;

        public DynamiInfoUpdater(IGameStateController controller)
        {
            _controller = controller;
        }

        public void Visit(DynamicInfo info)
        {
            bool bUseFeeding;
            if (info.Name == s_feeding && bool.TryParse(info.Value, out bUseFeeding))
                _controller.SetUseFeeding(bUseFeeding);
        }

        public void Visit(TeamDynamicInfo info)
        {
            bool bTeam1 = info.TeamId == Constants.s_team1XamlId;
            if (!bTeam1 && info.TeamId != Constants.s_team2XamlId)
                return;

            if (info.Name == s_scoreInPeriod)
            {
                if (bTeam1)
                    _controller.SetTeam1ScoreInPeriod(info.Value);
                else
                    _controller.SetTeam2ScoreInPeriod(info.Value);
            }
            else if (info.Name == s_scoreInGame)
            {
                if (bTeam1)
                    _controller.SetTeam1ScoreInGames(info.Value);
                else
                    _controller.SetTeam2ScoreInGames(info.Value);
            }
            else if (info.Name == s_feeding)
            {
                // Only the serving team's "True" moves the indicator; the other team's "False"
                // follows from it.
                bool bFeeding;
                if (!bool.TryParse(info.Value, out bFeeding) || !bFeeding)
                    return;
                if (bTeam1)
                    _controller.SetTeam1Feeding();
                else
                    _controller.SetTeam2Feeding();
            }
        }

        public void Visit(PlayerDynamicInfo info)
        {
            // The title has no player fields.
        }
    }
}
