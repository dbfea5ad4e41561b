/*
 * JSON-mapped national battle mission: its display text, a condition value, a count and a view
 * flag.
 */
using Valvador;
using Valvador.JSON;
using Valvador.LitJson;

namespace BRIDEREN
{
public class NationalBattleMission
{
    [JsonProperty("mtt")]
    public string missionText;
    [JsonProperty("cdt")]
    public int condition;
    [JsonProperty("cnt")]
    public int count;
    [JsonProperty("cvi")]
    public bool clearView;
}
}
