/*
 * JSON-mapped league award winner: the stat field, player ids, and the recorded value as a float.
 */
using System;
using Valvador.LitJson;

namespace BRIDEREN
{
public class OfficialLeagueAwardWinner
{
    [JsonProperty("fld")]
    public PlayerStatType field;
    [JsonProperty("pid")]
    public Int64 playerId;
    [JsonProperty("poi")]
    public Int64 playerOriginId;
    /// <summary>
    /// Read from the "vlu" key and stored as a float, whatever stat type the field names.
    /// </summary>
    [JsonProperty("vlu")]
    public float record;
}
}
