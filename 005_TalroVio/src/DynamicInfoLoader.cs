using System.Collections.Generic;
using TitlePluginsInterfaces;
using TitlePluginsInterfaces.DynamicInfoSources;

namespace TalroVio
{
    /// <summary>
    /// Turns the infos of a full load into XAML params: game values as "Game_&lt;Name&gt;", team
    /// values as "Team_&lt;id&gt;_&lt;Name&gt;", the period as "PeriodNum" plus "Period_&lt;suffix&gt;" for
    /// each period text block of the layout, named from game info keys "Period_&lt;n&gt;_&lt;suffix&gt;".
    /// </summary>
    internal class DynamicInfoLoader : IDynamicInfoVisitor
    {
        static readonly string s_period = "Period";
        static readonly string s_periodNum = "PeriodNum";
        static readonly string s_basePeriodTemplate = "Period_{0}_{1}";
        static readonly string s_xamlPeriodTemplate = "Period_{0}";

        Dictionary<string, string> _gameInfo = new Dictionary<string, string>();
        readonly List<string> _periodNames = new List<string>();

        public Dictionary<string, string> DynInfoParams { get; } = new Dictionary<string, string>();

        public void SetGameInfo(Dictionary<string, string> gameInfo)
        {
            _gameInfo = gameInfo ?? new Dictionary<string, string>();
        }

        public void SetPeriodsNames(IList<string> periodNames)
        {
            _periodNames.Clear();
            _periodNames.AddRange(periodNames);
        }

        public void Reset()
        {
            DynInfoParams.Clear();
            _gameInfo = new Dictionary<string, string>();
            _periodNames.Clear();
        }

        public void Visit(DynamicInfo info)
        {
            if (info.Name != s_period)
            {
                DynInfoParams[string.Format(StandartXamlParamsSource.s_gameParamTemplate, info.Name)] = info.Value;
                return;
            }

            DynInfoParams[s_periodNum] = info.Value;
            foreach (var sfx in _periodNames)
            {
                string name;
                if (_gameInfo.TryGetValue(string.Format(s_basePeriodTemplate, info.Value, sfx), out name))
                    DynInfoParams[string.Format(s_xamlPeriodTemplate, sfx)] = name;
            }
        }

        public void Visit(TeamDynamicInfo info)
        {
            DynInfoParams[string.Format(StandartXamlParamsSource.s_teamParamTemplate, info.TeamId, info.Name)] = info.Value;
        }

        public void Visit(PlayerDynamicInfo info)
        {
            // The title has no player fields.
        }
    }
}
