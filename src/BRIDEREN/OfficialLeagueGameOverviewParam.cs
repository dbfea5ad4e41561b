/*
 * JSON-mapped request key for a league game overview: a series and a round.
 */
using Valvador.LitJson;

namespace BRIDEREN
{
public class OfficialLeagueGameOverviewParam
{
    [JsonProperty("srs")]
    public OfficialLeagueSeries series;
    [JsonProperty("rud")]
    public int round;
}
}
