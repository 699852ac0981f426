using System;
using System.Collections.Generic;
using TablesManagerNS;

namespace TitlePluginsInterfaces
{
    /// <summary>
    /// Fills XAML parameters from stored team and game tables, using names like
    /// "Team_{xamlId}_{field}" and "Game_{field}".
    /// </summary>
    public class StandartXamlParamsSource
    {
        public static readonly string s_teamParamTemplate = "Team_{0}_{1}";
        public static readonly string s_gameParamTemplate = "Game_{0}";

        IUIElementsContainer _uiElementsContainer = null;

        public TablesManager TableManager { get; private set; }
        public IPathManager PathMgr { get; private set; }

        public StandartXamlParamsSource(TablesManager tableManager, IPathManager pathMgr)
        {
            if ((object)tableManager == null)
            {
                throw new ArgumentNullException("tableManager");
            }

            if (pathMgr == null)
            {
                throw new ArgumentNullException("pathMgr");
            }

            TableManager = tableManager;
            PathMgr = pathMgr;
        }

        public void LoadAndPrepareParams(IUIElementsContainer uiElementsContainer, string selectedTeamId, Dictionary<string, string> xamlParams)
        {
            if (xamlParams == null)
            {
                throw new ArgumentNullException("xamlParams");
            }

            try
            {
                // The container is only set for the duration of this call and is cleared even if
                // loading throws.
                _uiElementsContainer = uiElementsContainer;
                LoadAndPrepareTeamParams(selectedTeamId, xamlParams);
                LoadAndPrepareGameParams(xamlParams);
            }
            finally
            {
                _uiElementsContainer = null;
            }
        }
        
        public void LoadAndPrepareSelectedPlayerParams(List<GroupDesc> groups, IUIElementsContainer uiElementsContainer, string selectedTeamId, Dictionary<string, string> xamlParams)
        {
        }
        
        private void LoadAndPrepareTeamParams(string selectedTeamId, Dictionary<string, string> xamlParams)
        {
            Dictionary<string, Dictionary<string, string>> teams = new Dictionary<string, Dictionary<string, string>>();
            TableManager.LoadTeamInfo();
            TableManager.GetTeamsInfoWithIDs(teams);
            // The two fixed teams are added first, then the selected team under its own XAML id.
            PrepareTeamsParams4Xaml(selectedTeamId, teams, xamlParams);
        }

        private void PrepareTeamsParams4Xaml(string selectedTeamId, Dictionary<string, Dictionary<string, string>> allTeams, Dictionary<string, string> xamlTeamsParams)
        {
            // add teams parameters
            AddTeamParams4Xaml(Constants.s_team1BaseId, Constants.s_team1XamlId, allTeams, xamlTeamsParams);
            AddTeamParams4Xaml(Constants.s_team2BaseId, Constants.s_team2XamlId, allTeams, xamlTeamsParams);
            // fill teamN -> team parameters if teamN exists
            if (!string.IsNullOrEmpty(selectedTeamId))
            {
                AddTeamParams4Xaml(selectedTeamId, Constants.s_teamNXamlId, allTeams, xamlTeamsParams);
            }
        }

        private void AddTeamParams4Xaml(string teamBaseId, string teamXamlId, Dictionary<string, Dictionary<string, string>> allTeams, Dictionary<string, string> xamlTeamsParams)
        {
            Dictionary<string, string> team;
            if (allTeams.TryGetValue(teamBaseId, out team))
            {
                foreach (var tIt in team)
                {
                    string key = string.Format(s_teamParamTemplate, teamXamlId, tIt.Key);
                    // Keys already in the dictionary are never overwritten, so values supplied by
                    // the caller take precedence over table values.
                    if (!xamlTeamsParams.ContainsKey(key))
                    {
                        TitleWindowHelper.AddXamlParam(PathMgr, _uiElementsContainer, xamlTeamsParams, key, tIt.Value);
                    }
                }
            }
        }

        private void LoadAndPrepareGameParams(Dictionary<string, string> xamlParams)
        {
            // The game table is reloaded on every call before it is read.
            TableManager.LoadGameInfo(false);
            PrepareGameParams4Xaml(TableManager.GameInfoDict, xamlParams);
        }

        private void PrepareGameParams4Xaml(Dictionary<string, string> gameParams, Dictionary<string, string> xamlGameParams)
        {
            foreach (KeyValuePair<string, string> gPair in gameParams)
            {
                string key = string.Format(s_gameParamTemplate, gPair.Key);
                if (!xamlGameParams.ContainsKey(key))
                {
                    TitleWindowHelper.AddXamlParam(PathMgr, _uiElementsContainer, xamlGameParams, key, gPair.Value);
                }
            }
        }
    }
}
