using System.Collections.Generic;
using TitlePluginsInterfaces;
using TitlePluginsInterfaces.DynamicInfoSources;

namespace TalroVio
{
    /// <summary>
    /// Passes the scores (table manager source), the serve and the game state (VHL source) on to
    /// the game-state controller, both on a full load and on each live change.
    /// </summary>
    internal class DynamiInfoUpdater : IDynamicInfoVisitor
    {
        static readonly string s_feeding = "Feeding";
        static readonly string s_scoreInPeriod = "ScoreInPeriod";
        static readonly string s_scoreInGame = "ScoreInGame";
        static readonly string s_timeouts = "Timeouts";
        static readonly string s_volleyballGameState = "VolleyballGameState";
        // The referee's state one point before a period or the game ends, by the name the VHL
        // source publishes; any other state (before the match, play) shows no overlay.
        static readonly Dictionary<string, enumGameState> s_gameStates = new Dictionary<string, enumGameState>
        {
            { "PeriodFinishedTeam1", enumGameState.Team1SetPoint }, { "PeriodFinishedTeam2", enumGameState.Team2SetPoint },
            { "GameFinishedTeam1", enumGameState.Team1MatchPoint }, { "GameFinishedTeam2", enumGameState.Team2MatchPoint },
        };

        enumGameState _gameState;
        // Last timeout count of each team; the first one seen (the load) starts no overlay.
        readonly int[] _timeouts = { int.MaxValue, int.MaxValue };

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
            else if (info.Name == s_volleyballGameState)
            {
                s_gameStates.TryGetValue(info.Value, out _gameState);
                _controller.SetState(_gameState);
            }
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
                // A point played ends a timeout.
                _controller.SetState(_gameState);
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
            else if (info.Name == s_timeouts)
            {
                // A team's count going up is a timeout taken.
                int count, team = bTeam1 ? 0 : 1;
                if (int.TryParse(info.Value, out count) && count > _timeouts[team])
                    _controller.SetState(bTeam1 ? enumGameState.Team1Timeout : enumGameState.Team2Timeout);
                _timeouts[team] = count;
            }
        }

        public void Visit(PlayerDynamicInfo info)
        {
            // The title has no player fields.
        }
    }
}
