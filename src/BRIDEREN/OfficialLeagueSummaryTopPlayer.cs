/*
 * One entry of a team's top players list: player id, stat type and the stat's value as a double.
 */
using Valvador.LitJson;

namespace BRIDEREN
{
    public class OfficialLeagueSummaryTopPlayer
    {
        [JsonProperty("pid")] public long playerId;
        [JsonProperty("stt")] public PlayerStatType statType;
        [JsonProperty("vlu")] public double value;
    }
}
