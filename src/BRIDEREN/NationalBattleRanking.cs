/*
 * JSON-mapped row of the national battle ranking, giving a team's identity, prefecture, power,
 * rank, fame points and emblem id.
 */
using System;
using Valvador.LitJson;

namespace BRIDEREN
{
public class NationalBattleRanking
{
    /// <summary>
    /// Read from the "tid" key even though the field is named userId.
    /// </summary>
    [JsonProperty("tid")]
    public Int64 userId;
    [JsonProperty("tog")]
    public TeamOrigin teamOrigin;
    [JsonProperty("tlv")]
    public int teamLevel;
    [JsonProperty("tnm")]
    public string teamName;
    [JsonProperty("tpw")]
    public int teamPower;
    [JsonProperty("rnk")]
    public int rank;
    [JsonProperty("prf")]
    public Prefecture prefecture;
    [JsonProperty("fpt")]
    public int famePoint;
    [JsonProperty("tei")]
    public long teamEmblemId;
}
}
