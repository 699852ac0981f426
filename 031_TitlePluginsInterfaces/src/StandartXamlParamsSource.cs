/*
 * Turns team, game and player table data from TablesManager into named XAML parameters, adding
 * each one through TitleWindowHelper.AddXamlParam. LoadAndPrepareParams reloads team and game info
 * and writes 'Team_' and 'Game_' keys, skipping keys already present.
 * LoadAndPrepareSelectedPlayerParams reloads players and fills per-team slot maps from group
 * descriptions before writing player keys. Team 1 and team 2 are always processed, and the
 * selected team is processed again under the teamN xaml id when one is given.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using TablesManagerNS;

namespace TitlePluginsInterfaces
{
    public class StandartXamlParamsSource
    {
        /// <summary>
        /// Keys are built by string.Format. A team's field 'Name' becomes 'Team_{xamlId}_Name', the
        /// game field 'Score' becomes 'Game_Score', and the 'Number' of player slot 2 becomes
        /// 'Team_{xamlId}_Player_2_Number'.
        /// </summary>
        public static readonly string s_teamParamTemplate = "Team_{0}_{1}";
        public static readonly string s_gameParamTemplate = "Game_{0}";
        public static readonly string s_playerParamTemplate = "Team_{0}_Player_{1}_{2}";

        /// <summary>
        /// Set only for the duration of LoadAndPrepareParams, so the team and game helpers can pass
        /// it to AddXamlParam; the finally block resets it to null afterwards.
        /// </summary>
        IUIElementsContainer _uiElementsContainer = null;

        public TablesManager TableManager { get; private set; }
        public IPathManager PathMgr { get; private set; }

        public StandartXamlParamsSource(TablesManager tableManager, IPathManager pathMgr)
        {
            if (tableManager == null)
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
                _uiElementsContainer = uiElementsContainer;
                // Team keys go in before game keys. Since both helpers skip existing keys, entries
                // the caller already put in xamlParams are kept.
                LoadAndPrepareTeamParams(selectedTeamId, xamlParams);
                LoadAndPrepareGameParams(xamlParams);
            }
            finally
            {
                _uiElementsContainer = null;
            }
        }
        
        /// <summary>
        /// Projects the players each group selects into "Team_{xamlId}_Player_{slot}_{field}" params,
        /// for both teams and, under "N", for the selected team. A group takes the team's players
        /// whose ColumnName value is wholly matched by the ColumnValue pattern (all players without
        /// one); a sorted group orders them (ascending above 0, descending below; by SortByInt,
        /// SortByStr or its column as a number) and starts at SortedStartPos. They fill slots Min to
        /// Max, and a slot an earlier group filled stays. With selectedPlayers (the plugin's player
        /// selection), only the players in it are taken.
        /// </summary>
        public void LoadAndPrepareSelectedPlayerParams(List<GroupDesc> groups, IUIElementsContainer uiElementsContainer, string selectedTeamId, Dictionary<string, string> xamlParams,
            List<PlayerDesc> selectedPlayers = null)
        {
            if (xamlParams == null)
            {
                throw new ArgumentNullException("xamlParams");
            }

            Dictionary<string, List<TablesManager.PlayerDesc>> allPlayers = new Dictionary<string, List<TablesManager.PlayerDesc>>();
            // Players are reloaded on every call before being grouped by team id into allPlayers.
            TableManager.LoadPlayersInfo();
            TableManager.GetPlayersWithTeamIds(allPlayers);
            // Each team gets a fresh slot map in AddGroupsParams4Xaml, so slots filled for team 1
            // do not block team 2 or the selected team.
            AddGroupsParams4Xaml(Constants.s_team1BaseId, Constants.s_team1XamlId, groups, allPlayers, selectedPlayers, uiElementsContainer, xamlParams);
            AddGroupsParams4Xaml(Constants.s_team2BaseId, Constants.s_team2XamlId, groups, allPlayers, selectedPlayers, uiElementsContainer, xamlParams);
            if (!string.IsNullOrEmpty(selectedTeamId))
            {
                AddGroupsParams4Xaml(selectedTeamId, Constants.s_teamNXamlId, groups, allPlayers, selectedPlayers, uiElementsContainer, xamlParams);
            }
        }

        private void AddGroupsParams4Xaml(string teamBaseId, string teamXamlId, List<GroupDesc> groups, Dictionary<string, List<TablesManager.PlayerDesc>> allPlayers,
            List<PlayerDesc> selectedPlayers, IUIElementsContainer uiElementsContainer, Dictionary<string, string> xamlParams)
        {
            // Groups run in list order, so an earlier group keeps any slot a later one also
            // targets; groups must not be null.
            Dictionary<int, TablesManager.PlayerDesc> slots = new Dictionary<int, TablesManager.PlayerDesc>();
            foreach (GroupDesc group in groups)
            {
                CreateTeamPlayersProjection4Group(teamBaseId, group, allPlayers, selectedPlayers, slots);
            }

            foreach (var slot in slots)
            {
                // Every column of a slotted player becomes one parameter. Unlike the team and game
                // helpers there is no ContainsKey check here, and this path passes the container
                // argument rather than the field.
                foreach (var field in slot.Value.KeyValueDict)
                {
                    TitleWindowHelper.AddXamlParam(PathMgr, uiElementsContainer, xamlParams, string.Format(s_playerParamTemplate, teamXamlId, slot.Key, field.Key), field.Value);
                }
            }
        }

        public static void CreateTeamPlayersProjection4Group(string teamBaseId, GroupDesc group, Dictionary<string, List<TablesManager.PlayerDesc>> allPlayers, 
            List<PlayerDesc> selectedPlayers4CurrentPlugin, Dictionary<int, TablesManager.PlayerDesc> projectedPlayers)
        {
            // A team id absent from allPlayers adds nothing.
            if (allPlayers.TryGetValue(teamBaseId, out var teamPlayers))
            {
                var players = GetGroupPlayers(teamBaseId, teamPlayers, selectedPlayers4CurrentPlugin, group);

                // The counter starts at Min and is tested before it is incremented, so slots Min
                // through Max inclusive are used: Min 1 and Max 3 fill slots 1, 2 and 3, then
                // stop. If Min exceeds Max, one player lands at Min. A player whose slot is
                // already taken is dropped, not moved: with slot 2 taken, the second player is
                // skipped and the third still goes to slot 3.
                int projectedPlayersCount = group.Min;
                // SortedStartPos applies only to sorted groups; unsorted groups start from the
                // first matching player.
                foreach (var player in (group.Sorted == 0) ? players : players.Skip(group.SortedStartPos))
                {
                    if (projectedPlayers.ContainsKey(projectedPlayersCount) == false)
                    {
                        projectedPlayers.Add(projectedPlayersCount, player);
                    }
                    if (projectedPlayersCount++ >= group.Max)
                    {
                        break;
                    }
                }
            }
        }

        static IEnumerable<TablesManager.PlayerDesc> GetGroupPlayers(string teamBaseId, List<TablesManager.PlayerDesc> teamPlayers,
            List<PlayerDesc> selectedPlayers, GroupDesc group)
        {
            // The result is a lazy query, evaluated when the projection enumerates it; the regex
            // filter builds a new Regex for each player.
            IEnumerable<TablesManager.PlayerDesc> players = null;

            if (!string.IsNullOrEmpty(group.ColumnValue))
            {
                players = teamPlayers.Where(p =>
                {
                    if (p.KeyValueDict.TryGetValue(group.ColumnName, out string value))
                    {
                        var reg = new Regex(group.ColumnValue);

                        var m = reg.Match(value);
                        // Only a first match covering the whole value counts. Pattern '1' finds
                        // '1' in '12', but '1' differs from '12', so that player is excluded;
                        // players without the column are excluded as well.
                        if (m.Success && m.Value == value)
                        {
                            return true;
                        }
                    }

                    return false;
                });
            }
            else
            {
                players = teamPlayers;
            }

            if (group.Sorted != 0)
            {
                string sortName;
                bool bIntType;
                // An empty SortByInt or SortByStr means unset; with neither set, the group's
                // filter column is sorted numerically.
                if (group.SortByInt != "")
                {
                    bIntType = true;
                    sortName = group.SortByInt;
                }
                else if (group.SortByStr != "")
                {
                    bIntType = false;
                    sortName = group.SortByStr;
                }
                else
                {
                    bIntType = true;
                    sortName = group.ColumnName;
                }

                if (bIntType)
                {
                    // A missing or non-numeric value sorts as 0, so ascending values '7', 'x' and
                    // '3' order as 'x', '3', '7'.
                    Func<TablesManager.PlayerDesc, int> keySelector =
                        pd =>
                        {
                            pd.KeyValueDict.TryGetValue(sortName, out string sortValue);
                            int.TryParse(sortValue, out int sorI);
                            return sorI;
                        };

                    players = (group.Sorted > 0) ? players.OrderBy(keySelector) : players.OrderByDescending(keySelector);
                }
                else
                {
                    // A missing value sorts as null, which the default string comparer places
                    // before any text in ascending order.
                    Func<TablesManager.PlayerDesc, string> keySelector = pd =>
                    {
                        pd.KeyValueDict.TryGetValue(sortName, out string sorI);
                        return sorI;
                    };

                    players = (group.Sorted > 0) ? players.OrderBy(keySelector) : players.OrderByDescending(keySelector);
                }
            }

            // The selection filter is applied after sorting, so selected players keep the group's
            // sort order. A player matches on team id and number compared as strings.
            // selectedPlayers is null when the plugin does not use its player selection.
            if (selectedPlayers != null)
            {
                // Team id and number are compared as text, so a table number '07' does not match a
                // selected player number 7, whose text is '7'.
                players = players.Where(p => selectedPlayers.Find(sp => sp.TeamId.ToString() == teamBaseId && sp.PlayerNumber.ToString() == p.Number) != null);
            }

            return players;
        }

        /// <summary>
        /// Team info is reloaded from the tables on every call.
        /// </summary>
        private void LoadAndPrepareTeamParams(string selectedTeamId, Dictionary<string, string> xamlParams)
        {
            Dictionary<string, Dictionary<string, string>> teams = new Dictionary<string, Dictionary<string, string>>();
            TableManager.LoadTeamInfo();
            TableManager.GetTeamsInfoWithIDs(teams);
            PrepareTeamsParams4Xaml(selectedTeamId, teams, xamlParams);
        }

        /// <summary>
        /// Team 1, team 2 and then the selected team are written, so the selected team's fields are
        /// repeated under the teamN xaml id.
        /// </summary>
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
            // An unknown team id adds nothing, and a key already present in the params keeps its
            // value.
            if (allTeams.TryGetValue(teamBaseId, out team))
            {
                foreach (var tIt in team)
                {
                    string key = string.Format(s_teamParamTemplate, teamXamlId, tIt.Key);
                    if (!xamlTeamsParams.ContainsKey(key))
                    {
                        TitleWindowHelper.AddXamlParam(PathMgr, _uiElementsContainer, xamlTeamsParams, key, tIt.Value);
                    }
                }
            }
        }

        private void LoadAndPrepareGameParams(Dictionary<string, string> xamlParams)
        {
            TableManager.LoadGameInfo(false);
            PrepareGameParams4Xaml(TableManager.GameInfoDict, xamlParams);
        }

        private void PrepareGameParams4Xaml(Dictionary<string, string> gameParams, Dictionary<string, string> xamlGameParams)
        {
            foreach (KeyValuePair<string, string> gPair in gameParams)
            {
                // Each game field becomes 'Game_{field}', and a key already present is left
                // unchanged.
                string key = string.Format(s_gameParamTemplate, gPair.Key);
                if (!xamlGameParams.ContainsKey(key))
                {
                    TitleWindowHelper.AddXamlParam(PathMgr, _uiElementsContainer, xamlGameParams, key, gPair.Value);
                }
            }
        }
    }
}
