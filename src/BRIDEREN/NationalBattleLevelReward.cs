/*
 * JSON-mapped level reward comparing the previous season's level and fame points with the current
 * ones, plus the reward items.
 */
using System.Collections.Generic;
using Valvador;
using Valvador.LitJson;

namespace BRIDEREN
{
public class NationalBattleLevelReward 
{
    [JsonProperty("bsl")]
    public NationalBattleLevel beforeSeasonLevel;
    [JsonProperty("lvl")]
    public NationalBattleLevel level;
    [JsonProperty("bsf")]
    public int beforeSeasonFamePoint;
    [JsonProperty("csf")]
    public int currentSeasonFamePoint;
    [JsonProperty("rws")]
    public List<Item> rewards;
}
}
