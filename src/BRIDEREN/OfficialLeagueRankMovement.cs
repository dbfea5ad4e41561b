/*
 * Records one standing movement read from JSON: the season, league type, post-season and
 * regular-season ranks, and a flag bound to key dmy.
 */
using Valvador.LitJson;

namespace BRIDEREN
{
    public class OfficialLeagueRankMovement
    {
        [JsonProperty("ssn")] public int season;            // シーズン
        [JsonProperty("ltp")] public OfficialLeagueType leagueType;        // リーグ
        [JsonProperty("prk")] public int postSeasonRank;        // ポストシーズンランク
        [JsonProperty("rrk")] public int regularRank;           // レギュラーシーズンランク
        [JsonProperty("dmy")] public bool dummy;
    }
}
