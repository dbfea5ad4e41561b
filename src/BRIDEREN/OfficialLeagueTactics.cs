/*
 * Pairs a tactic id with the position group it applies to, as read from JSON.
 */
using Valvador.LitJson;

namespace BRIDEREN
{
    public class OfficialLeagueTactics
    {
        [JsonProperty("id")] public int id;
        [JsonProperty("app")] public PositionGroup applyPlayerType;
    }
}
