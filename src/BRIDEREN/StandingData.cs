/*
 * Standings payload with lists of team, batter and pitcher stats, and at most one top player for
 * each stat type.
 */
using System.Collections.Generic;
using Valvador.LitJson;

namespace BRIDEREN
{
    public class StandingData
    {
        [JsonProperty("sds")]
        public List<OfficialLeagueTeamStats> teamStats;

        [JsonProperty("brs")]
        public List<OfficialLeaguePlayerStats> batterStats;

        [JsonProperty("prs")]
        public List<OfficialLeaguePlayerStats> pitcherStats;

        [JsonProperty("pls")]
        public Dictionary<PlayerStatType, StatTopPlayer> topPlayers;
    }
}
