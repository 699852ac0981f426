/*
 * Holds a participant's properties as a map of string keys to string values; the map is never
 * replaced.
 */
using System.Collections.Generic;

namespace CutoffTablePluginNS
{
    class RankingParticipantDesc
    {
        public Dictionary<string, string> PartPorperties => _partPorperties;

        readonly Dictionary<string, string> _partPorperties = new Dictionary<string, string>();
    }
}
