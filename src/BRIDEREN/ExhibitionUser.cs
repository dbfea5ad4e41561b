/*
 * JSON-mapped entry for one exhibition user, listed by ExhibitionTop: team identity, rank, level,
 * reward item and a cleared flag.
 */
using System;
using Valvador.LitJson;

namespace BRIDEREN
{
public class ExhibitionUser
{
    [JsonProperty("uid")]
    public Int64 userId;
    [JsonProperty("tpt")]
    public int teamPoint;
    [JsonProperty("rnk")]
    public int rank;
    [JsonProperty("lvl")]
    public int level;
    [JsonProperty("tog")]
    public TeamOrigin teamOrigin;
    [JsonProperty("tnm")]
    public string teamName;
    [JsonProperty("rit")]
    public Item rewardItem;
    [JsonProperty("icl")]
    public bool isCleared;
}
}
