/*
 * Holds result data for league games as read from JSON. A game report carries the round and series
 * bounds, the win, draw and loss counts gained, and the item rewards. Per-game stats name the win,
 * loss and save pitchers and list the home run batters with their per-inning results. Each field
 * is bound to a short key by JsonProperty, so the key strings, not the field names, must match the
 * payload.
 */
using Valvador.LitJson;
using System.Collections.Generic;

namespace BRIDEREN
{
    public class OfficialLeagueGameReport
    {
        [JsonProperty("frd")] public int fromRound;
        [JsonProperty("trd")] public int toRound;

        [JsonProperty("fsr")] public OfficialLeagueSeries fromSeries;
        [JsonProperty("tsr")] public OfficialLeagueSeries toSeries;

        [JsonProperty("win")] public int win;        // 獲得勝利数
        [JsonProperty("drw")] public int draw;        // 獲得引分数
        [JsonProperty("los")] public int lose;        // 獲得敗北数
        [JsonProperty("grw")] public List<Item> gameRewards;
    }

    public class OfficialLeagueGameStat
    {
        /// <summary>
        /// Nothing in these classes initializes the object or list fields, so code reading them
        /// must allow for null when the payload omits them.
        /// </summary>
        [JsonProperty("wp")] public OfficialLeagueGamePitcherStat winPitcher;       // 勝利投手
        [JsonProperty("lp")] public OfficialLeagueGamePitcherStat lossPitcher;      // 敗戦投手
        [JsonProperty("sp")] public OfficialLeagueGamePitcherStat savePitcher;      // セーブ投手

        [JsonProperty("hrbs")] public List<OfficialLeagueGameBatterStat> hrBatters; // ホームラン達成打者リスト
    }

    public class OfficialLeagueGamePitcherStat
    {
        [JsonProperty("pid")] public long playerId;     // プレイヤーID
        [JsonProperty("nme")] public string name;       // プレイヤー名
        [JsonProperty("haw")] public HomeAway homeAway; // チームの先攻後攻

        [JsonProperty("w")] public int w;               // 勝利数
        [JsonProperty("l")] public int l;               // 敗北数
        [JsonProperty("sv")] public int sv;             // セーブ数
    }

    public class OfficialLeagueGameBatterStat
    {
        [JsonProperty("pid")] public long playerId;     // プレイヤーID
        [JsonProperty("nme")] public string name;       // プレイヤー名
        [JsonProperty("haw")] public HomeAway homeAway; // チームの先攻後攻

        /// <summary>
        /// Each entry is one inning for this batter, so a batter who homered twice in different
        /// innings has two entries.
        /// </summary>
        [JsonProperty("results")] public List<OfficialLeagueGameBatterResult> results; // 各イニングの結果
    }
    public class OfficialLeagueGameBatterResult
    {
        [JsonProperty("i")] public int inning;      // イニング
        [JsonProperty("hr")] public int hr;         // 本塁打数
        [JsonProperty("rbi")] public int rbi;       // 打点
    }
}
