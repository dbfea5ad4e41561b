/*
 * JSON-mapped reward entry: a level, season fame points, a rank range with a rank and a percent,
 * and the reward items.
 */
using System.Collections.Generic;
using Valvador;
using Valvador.JSON;
using Valvador.LitJson;

namespace BRIDEREN
{
public class NationalBattleRewardData 
{
    [JsonProperty("lvl")]
    public NationalBattleLevel level;
    [JsonProperty("bsf")]
    public int beforeSeasonFamePoint;
    [JsonProperty("csf")]
    public int currentSeasonFamePoint;
    [JsonProperty("frk")]
    public int fromRank;
    [JsonProperty("trk")]
    public int toRank;
    [JsonProperty("rnk")]
    public int rank;
    [JsonProperty("pct")]
    public int percent;
    [JsonProperty("rws")]
    public List<Item> rewards;
}
}
