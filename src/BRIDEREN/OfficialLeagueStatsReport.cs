/*
 * Holds a team's league stats report read from JSON. It gives the group, rank, win, draw and loss
 * totals, game gap and the latest round's results. Six batting and pitching measures follow, each
 * given three times: the team's own value, the league average and the top value. Keys are short
 * strings bound by JsonProperty, so the keys, not the field names, must match the payload.
 */
using Valvador.LitJson;

namespace BRIDEREN
{
    public class OfficialLeagueStatsReport
    {
        [JsonProperty("lgp")] public OfficialLeagueGroup leagueGroup;        // リーググループ(ペナントレース、ポストシーズン)
        [JsonProperty("rnk")] public int rank;              // ランク
        [JsonProperty("win")] public int win;               // 勝利数
        [JsonProperty("drw")] public int draw;              // 引分数
        [JsonProperty("los")] public int lose;              // 敗北数
        [JsonProperty("gbh")] public double gameBehind;     // ゲーム差

        /// <summary>
        /// These three count only the most recent round, apart from the season totals above.
        /// </summary>
        [JsonProperty("lrw")] public int lastRoundWin;      // 直近ラウンド勝利数
        [JsonProperty("lrd")] public int lastRoundDraw;     // 直近ラウンド引分数
        [JsonProperty("lrl")] public int lastRoundLose;     // 直近ラウンド敗北数

        /// <summary>
        /// Each measure in this block is read as a double, counts such as home runs and steals
        /// included, so callers comparing or displaying them work with doubles.
        /// </summary>
        [JsonProperty("myr")] public double myR;            // 自身のチームの総得点
        [JsonProperty("lgr")] public double leagueR;        // リーグの平均総得点
        [JsonProperty("tpr")] public double topR;           // トップの総得点
        [JsonProperty("mra")] public double myRa;           // 自身のチームの総失点
        [JsonProperty("lra")] public double leagueRa;       // リーグの平均総失点
        [JsonProperty("tra")] public double topRa;          // トップの総失点
        [JsonProperty("mhr")] public double myHr;           // 自身のチームのホームラン数
        [JsonProperty("lhr")] public double leagueHr;       // リーグの平均ホームラン数
        [JsonProperty("thr")] public double topHr;          // トップのホームラン数
        [JsonProperty("mba")] public double myBa;           // 自身のチームの打率
        [JsonProperty("lba")] public double leagueBa;       // リーグの平均打率
        [JsonProperty("tba")] public double topBa;          // トップの打率
        [JsonProperty("mer")] public double myEra;          // 自身のチームの防御率
        [JsonProperty("ler")] public double leagueEra;      // リーグの平均防御率
        [JsonProperty("ter")] public double topEra;         // トップの防御率
        [JsonProperty("msb")] public double mySb;           // 自身のチームの盗塁数
        [JsonProperty("lsb")] public double leagueSb;       // リーグの平均盗塁数
        [JsonProperty("tsb")] public double topSb;          // トップの盗塁数
    }
}
