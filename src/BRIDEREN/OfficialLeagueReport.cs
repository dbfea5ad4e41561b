/*
 * Groups a league report read from JSON: the stats report, the list of rank movements, and the
 * changed team ranks for the western and eastern sides, each bound to a short key.
 */
using Valvador.LitJson;
using System.Collections.Generic;

namespace BRIDEREN
{
    public class OfficialLeagueReport
    {

        [JsonProperty("srp")] public OfficialLeagueStatsReport statsReport;                              // スタッツレポート
        [JsonProperty("rmv")] public List<OfficialLeagueRankMovement> rankMovements;             // 順位移動リスト
        [JsonProperty("wtr")] public List<OfficialLeagueChangedTeamRank> westernTeamRanks;       // すでに反映済の西軍チームランク（リーグ報酬の場合は全チーム来ます）
        [JsonProperty("etr")] public List<OfficialLeagueChangedTeamRank> easternTeamRanks;       // すでに反映済の東軍チームランク（リーグ報酬の場合は全チーム来ます）
    }
}
