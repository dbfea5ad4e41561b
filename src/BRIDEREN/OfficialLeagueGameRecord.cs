/*
 * JSON-mapped record of one official league game: home and away line scores, game stats, a hero
 * player with a batter flag, and batter and pitcher results.
 */
using Valvador.LitJson;

namespace BRIDEREN
{
public class OfficialLeagueGameRecord
{
    [JsonProperty("hls")]
    public LineScore homeLineScore;

    [JsonProperty("als")]
    public LineScore awayLineScore;

    [JsonProperty("gst")]
    public OfficialLeagueGameStat gameStat;

    [JsonProperty("hpl")]
    public Player heroPlayer;

    [JsonProperty("hbt")]
    public bool heroBatter;

    [JsonProperty("hbr")]
    public IngameBatterResult batterResult;

    [JsonProperty("hpr")]
    public IngamePitcherResult pitcherResult;
}
}
