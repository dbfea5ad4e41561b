/*
 * JSON-mapped rank reward for a season's total ranking: a rank range, the rank, and the reward
 * items.
 */
using System.Collections.Generic;
using Valvador;
using Valvador.LitJson;

namespace BRIDEREN
{
public class NationalBattleTotalRankReward
{
    [JsonProperty("frk")]
    public int fromRank;
    [JsonProperty("trk")]
    public int toRank;
    [JsonProperty("rnk")]
    public int rank;
    [JsonProperty("rws")]
    public List<Item> rewards;
}
}
