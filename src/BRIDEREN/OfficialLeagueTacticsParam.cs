/*
 * Holds a list of game ids and a list of tactic ids under keys gid and tct.
 */
using Valvador.LitJson;
using System.Collections.Generic;

namespace BRIDEREN
{
    public class OfficialLeagueTacticsParam
    {
        [JsonProperty("gid")] public List<long> gameIds;
        [JsonProperty("tct")] public List<int> tactics;
    }
}
