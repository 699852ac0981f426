/*
 * Holds the current game values as name-to-string pairs filled by the query requests. UpdateInfo
 * stores a value only when it is new or changed, and raises InfoChanged only when asked to, which
 * lets an initial load fill values silently. CreateDynamicInfo returns a fresh list copy of all
 * pairs. Both writes and snapshots happen under the owning plugin's lock.
 */
using System;
using System.Collections.Generic;
using TitlePluginsInterfaces.DynamicInfoSources;
using System.Diagnostics;

namespace ExtSQLDynamicInfoSource
{
/// <summary>
/// Класс для хранения и обработки набора данных о состоянии игры
/// </summary>
    class GameRuntimeInfo
    {
        /// <summary>
        /// Later writes to an existing name overwrite it; entries are never removed.
        /// </summary>
        private Dictionary<string, string> _pairs = new Dictionary<string, string>();

        /// <summary>
        /// Создает набор данных для выходного интерфейса
        /// </summary>
        public List<DynamicInfo> CreateDynamicInfo()
        {
            var infos = new List<DynamicInfo>();
            foreach ( var pair in _pairs )
                infos.Add(new DynamicInfo(pair.Key, pair.Value));
            return infos;
        }

        public event EventHandler<DynamicInfoChangedEventArgs<TitlePluginsInterfaces.DynamicInfoSources.DynamicInfo>> InfoChanged;

        /// <summary>
        /// Обновляет информацию по ключ-значение
        /// </summary>
        public void UpdateInfo(string name, string value, bool update)
        {
            string oldValue;
            // An unchanged value causes no write, trace or event. Example: storing "3" over "3"
            // does nothing; "4" over "3" replaces it.
            if ( !_pairs.TryGetValue(name, out oldValue) || oldValue != value )
            {
                _pairs[name] = value;
                Trace.WriteLine("+++++++++++++++ ExtSQL::SQL DATA[" + name + "]='" + value + "' +++++++++++++++");
                // During a load pass update is false, so values are stored without per-value
                // events.
                if ( update )
                {
                    OnInfoChanged(new DynamicInfo(name, value));
                }
            }
        }

        protected void OnInfoChanged(DynamicInfo info)
        {
            // Copied to a local so a subscriber removed between the check and the call cannot
            // cause a null call.
            var handler = InfoChanged;
            if ( handler != null )
            {
                handler(this, new DynamicInfoChangedEventArgs<DynamicInfo>(info));
            }
        }
    };
}
