/*
 * JSON-mapped schedule entry for an official league game: series, round, day, hour and minute,
 * plus game summaries.
 */
using System.Collections.Generic;
using Valvador.LitJson;

namespace BRIDEREN
{
public class OfficialLeagueGameData
{
    [JsonProperty("srs")]
    public OfficialLeagueSeries series;
    [JsonProperty("rud")]
    public int round;
    [JsonProperty("day")]
    public int day;
    [JsonProperty("hou")]
    public int hour;
    [JsonProperty("min")]
    public int minute;
    [JsonProperty("gsm")]
    public List<OfficialLeagueGameSummary> gamesummaries;

    /// <summary>
    /// JsonIgnore keeps this out of serialization, so it always starts false and only client code
    /// sets it.
    /// </summary>
    [JsonIgnore]
    public bool NextMatch { get; set; }
}
}
