/*
 * JSON-mapped team rank change in the official league. It pairs current rank and final rank with
 * their earlier values, so a caller can compute the movement by subtracting.
 */
using System;
using Valvador.LitJson;

namespace BRIDEREN
{
public class OfficialLeagueChangedTeamRank
{
    [JsonProperty("tid")]
    public Int64 teamId;
    [JsonProperty("tnm")]
    public string teamName;
    [JsonProperty("pft")]
    public TeamOrigin preferedTeam;
    [JsonProperty("tpw")]
    public int teamPower;
    [JsonProperty("rnk")]
    public int rank;
    [JsonProperty("frk")]
    public int finalRank;
    [JsonProperty("ai")]
    public bool ai;
    [JsonProperty("brk")]
    public int beforeRank;
    [JsonProperty("bfr")]
    public int beforeFinalRank;
}
}
