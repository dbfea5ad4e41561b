/*
 * JSON-mapped limit break entry for a player grade, holding gold costs, a ticket count, and
 * addAbility and addMaxLevel amounts.
 */
using Valvador;
using Valvador.LitJson;
using BRIDEREN;


public class LimitBreakProperty
{
    [JsonProperty("grd")]
    public PlayerGrade grade;
    [JsonProperty("mcg")]
    public int materialCostGold;
    [JsonProperty("tcg")]
    public int ticketCostGold;
    [JsonProperty("ct")]
    public int costTicket;
    [JsonProperty("aat")]
    public int addAbility;
    [JsonProperty("aml")]
    public int addMaxLevel;
}
