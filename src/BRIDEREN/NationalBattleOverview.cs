/*
 * JSON-mapped pre-match overview for a national battle. It holds the match type, the player's
 * level, prefecture and region rank, the opponent's profile and team stats, rematch and buff
 * costs, and mode events. Everything is filled from the short keys given in each JsonProperty
 * attribute.
 */
using System;
using System.Collections.Generic;
using Valvador.LitJson;

namespace BRIDEREN
{
public class NationalBattleOverview
{
    [JsonProperty("mtp")]
    public NationalBattleMatchType matchType;
    [JsonProperty("lvl")]
    public NationalBattleLevel myLevel;
    [JsonProperty("mpf")]
    public Prefecture myPrefecture;
    [JsonProperty("mrr")]
    public int myRegionRank;
    [JsonProperty("oti")]
    public Int64 opponentTeamId;
    [JsonProperty("opf")]
    public Prefecture opponentPrefecture;
    [JsonProperty("orr")]
    public int opponentRegionRank;
    [JsonProperty("oto")]
    public TeamOrigin opponentTeamOrigin;
    [JsonProperty("otl")]
    public int opponentTeamLevel;
    [JsonProperty("otn")]
    public string opponentTeamName;
    [JsonProperty("otp")]
    public int opponentTeamPower;
    [JsonProperty("otf")]
    public int opponentTeamFame;
    [JsonProperty("ota")]
    public bool opponentTeamAi;
    [JsonProperty("ote")]
    public long opponentTeamEmblemId;
    /// <summary>
    /// Rematch count and gold cost are plain values from the payload; the class applies no limit or
    /// check to them.
    /// </summary>
    [JsonProperty("rrc")]
    public Int32 remainRematchCount;
    [JsonProperty("rgc")]
    public Int32 rematchGoldCost;
    [JsonProperty("bcs")]
    public int ballCost;
    [JsonProperty("gbc")]
    public int gameBuffCost;
    [JsonProperty("gbt")]
    public int gameBuffTeamPower;
    [JsonProperty("pbf")]
    public double pointBuffFactor;    
    /// <summary>
    /// Nullable, so an absent or null value can stay null rather than 0; callers must test HasValue
    /// before use.
    /// </summary>
    [JsonProperty("bpt")]
    public int? bingoPoint;
    [JsonProperty("mev")]
    public List<ModeEvent> modeEvents;

}
}
