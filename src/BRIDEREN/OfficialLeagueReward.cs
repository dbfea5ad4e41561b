/*
 * Bundles league rewards read from JSON: the game report and rank reward for the regular season
 * and for the post-season, plus the top player reward. OfficialLeagueGameReport is reused for both
 * game reports.
 */
using Valvador.LitJson;

namespace BRIDEREN
{
    public class OfficialLeagueReward
    {
        // レギュラーシーズンリワード
        [JsonProperty("rgr")] public OfficialLeagueGameReport regularGameReport;            // ペナントレースゲームレポート
        [JsonProperty("rrr")] public OfficialLeagueTeamRankReward regularSeasonRankReward;  // ペナントレース順位報酬

        [JsonProperty("tpr")] public OfficialLeagueTopPlayerReward topPlayerReward; // トッププレイヤー報酬


        // ポストシーズンリワード
        [JsonProperty("pgr")] public OfficialLeagueGameReport postSeasonGameReport;         // ポストシーズンゲームレポート
        [JsonProperty("prr")] public OfficialLeagueTeamRankReward postSeasonRankReward;     // ポストシーズン順位報酬
    }
}
