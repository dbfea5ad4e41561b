/*
 * Defines the reward items for one rank within a league type and group, with a flag for advancing
 * to the next series.
 */
using System.Collections.Generic;
using Valvador.LitJson;

namespace BRIDEREN
{
    public class OfficialLeagueTeamRankReward
    {
        [JsonProperty("ltp")]
        public OfficialLeagueType leagueType;

        [JsonProperty("lgr")]
        public OfficialLeagueGroup leagueGroup;

        [JsonProperty("rnk")]
        public int rank;

        [JsonProperty("ans")]
        public bool advancedNextSeries;

        [JsonProperty("rws")]
        public List<Item> rewards;
    }
}
