/*
 * JSON-mapped overview of an official league game that holds stats for both home and away.
 * Read-only properties turn this into "my team" and "other team" views. Each property compares
 * awayTeamId with CommonData.user.id: on a match the player is away, and in every other case the
 * player is taken as home. So the mapping holds only when a team id equals the user id. Properties
 * that return strings format numbers for display and use localized templates for records.
 */
using System;
using System.Collections.Generic;
using Valvador.LitJson;
using UnityEngine;

namespace BRIDEREN
{
public class OfficialLeagueGameOverview
{
    /// <summary>
    /// A flag for whether head-to-head records exist; the Against fields below use negative
    /// averages to mark missing values.
    /// </summary>
    [JsonProperty("harcds")]
    public bool havingAgainstRecords;
    [JsonProperty("hti")]
    public Int64 homeTeamId;
    [JsonProperty("htn")]
    public string homeTeamName;
    [JsonProperty("hpt")]
    public TeamOrigin homePreferedTeam;
    [JsonProperty("htp")]
    public int homeTeamPower;
    [JsonProperty("hwn")]
    public int homeWin;
    [JsonProperty("hdr")]
    public int homeDraw;
    [JsonProperty("hls")]
    public int homeLoss;
    [JsonProperty("hba")]
    public double homeBa;
    [JsonProperty("her")]
    public double homeEra;
    [JsonProperty("hrk")]
    public int homeRank;
    [JsonProperty("hai")]
    public bool homeAi;
    [JsonProperty("hawn")]
    public int homeAgainstWin;
    [JsonProperty("hadr")]
    public int homeAgainstDraw;
    [JsonProperty("hals")]
    public int homeAgainstLose;
    [JsonProperty("haba")]
    public double homeAgainstBa;
    [JsonProperty("haer")]
    public double homeAgainstEra;
    [JsonProperty("hts")]
    public List<int> homeTactics;
    [JsonProperty("ati")]
    public Int64 awayTeamId;
    [JsonProperty("atn")]
    public string awayTeamName;
    [JsonProperty("apt")]
    public TeamOrigin awayPreferedTeam;
    [JsonProperty("atp")]
    public int awayTeamPower;
    [JsonProperty("awn")]
    public int awayWin;
    [JsonProperty("adr")]
    public int awayDraw;
    [JsonProperty("als")]
    public int awayLoss;
    [JsonProperty("aba")]
    public double awayBa;
    [JsonProperty("aer")]
    public double awayEra;
    [JsonProperty("ark")]
    public int awayRank;
    [JsonProperty("aai")]
    public bool awayAi;
    [JsonProperty("aawn")]
    public int awayAgainstWin;
    [JsonProperty("aadr")]
    public int awayAgainstDraw;
    [JsonProperty("aals")]
    public int awayAgainstLose;
    [JsonProperty("aaba")]
    public double awayAgainstBa;
    [JsonProperty("aaer")]
    public double awayAgainstEra;
    [JsonProperty("ats")]
    public List<int> awayTactics;

    [JsonProperty("pol")]
    public List<OfficialLeaguePitcherOverview> pitcherOverviewList;

    /// <summary>
    /// The round range covered by this overview, as sent in the payload.
    /// </summary>
    [JsonProperty("frd")]
    public int fromRound;
    [JsonProperty("trd")]
    public int toRound;

    /// <summary>
    /// If neither team id matches the user, the result is HOME, so every My property then shows
    /// home data.
    /// </summary>
    public HomeAway MyTeamHomeAway { get { return this.awayTeamId == CommonData.user.id ? HomeAway.AWAY : HomeAway.HOME; } }
    public HomeAway OtherTeamHomeAway { get { return MyTeamHomeAway.Other(); } }

    /// <summary>
    /// The My properties all choose the away fields when awayTeamId equals the user id, and the
    /// home fields otherwise.
    /// </summary>
    public string MyTeamName { get { return (this.awayTeamId == CommonData.user.id) ? this.awayTeamName : this.homeTeamName; } }
    public TeamOrigin MyTeamOrigin { get { return (this.awayTeamId == CommonData.user.id) ? this.awayPreferedTeam : this.homePreferedTeam; } }
    /// <summary>
    /// "N0" rounds to a whole number with group separators, so 12345 shows as "12,345" under a
    /// culture that uses commas. string.Format with no arguments returns that text unchanged.
    /// </summary>
    public string MyTeamTP { get { return (this.awayTeamId == CommonData.user.id) ? string.Format(this.awayTeamPower.ToString("N0")) : string.Format(this.homeTeamPower.ToString("N0")); } }
    /// <summary>
    /// Fills the localized template with wins, losses and draws in that order. An away record of
    /// 5-3-1 passes (5, 3, 1).
    /// </summary>
    public string MyTeamResult { get { return (this.awayTeamId == CommonData.user.id) ? string.Format(Localization.Get("League_gameInfo_common_text02"), awayWin, awayLoss, awayDraw) : string.Format(Localization.Get("League_gameInfo_common_text02"), homeWin, homeLoss, homeDraw); } }
    /// <summary>
    /// "F3" keeps three decimals, so 0.2857 becomes "0.286".
    /// </summary>
    public string MyTeamBA { get { return (this.awayTeamId == CommonData.user.id) ? awayBa.ToString("F3") : homeBa.ToString("F3"); } }
    /// <summary>
    /// "F2" keeps two decimals, so 3.456 becomes "3.46".
    /// </summary>
    public string MyTeamERA { get { return (this.awayTeamId == CommonData.user.id) ? awayEra.ToString("F2") : homeEra.ToString("F2"); } }
    /// <summary>
    /// A rank of 0 or below shows as "1", so an unranked team still shows "1".
    /// </summary>
    public string MyTeamRank { get { return (this.awayTeamId == CommonData.user.id) ? (awayRank > 0 ? awayRank.ToString() : "1") : (homeRank > 0 ? homeRank.ToString() : "1"); } }
    public List<int> MyTeamTactics { get { return (this.awayTeamId == CommonData.user.id) ? this.awayTactics : this.homeTactics; } }
    /// <summary>
    /// Uses the same template and order as the season record (win, lose, draw) but with
    /// head-to-head counts.
    /// </summary>
    public string MyTeamAgainstResult { get { return (this.awayTeamId == CommonData.user.id) ? string.Format(Localization.Get("League_gameInfo_common_text02"), awayAgainstWin, awayAgainstLose, awayAgainstDraw) : string.Format(Localization.Get("League_gameInfo_common_text02"), homeAgainstWin, homeAgainstLose, homeAgainstDraw); } }
    /// <summary>
    /// A negative average shows as "-", so -1 becomes "-" while 0 becomes "0.000".
    /// </summary>
    public string MyTeamAgainstBA { get { return (this.awayTeamId == CommonData.user.id) ? (awayAgainstBa >= 0 ? awayAgainstBa.ToString("F3") : "-") : (homeAgainstBa >= 0 ? homeAgainstBa.ToString("F3") : "-"); } }
    public string MyTeamAgainstERA { get { return (this.awayTeamId == CommonData.user.id) ? (awayAgainstEra >= 0 ? awayAgainstEra.ToString("F2") : "-") : (homeAgainstEra >= 0 ? homeAgainstEra.ToString("F2") : "-"); } }

    /// <summary>
    /// The Other properties mirror the My properties: when the user is away they read the home
    /// fields, and otherwise the away fields.
    /// </summary>
    public Int64 OtherTeamID { get { return (this.awayTeamId == CommonData.user.id) ? this.homeTeamId : this.awayTeamId; } }
    /// <summary>
    /// Returns the opponent's AI flag; no matching My property exists.
    /// </summary>
    public bool OtherTeamAI { get { return (this.awayTeamId == CommonData.user.id) ? this.homeAi : this.awayAi; } }
    public string OtherTeamName { get { return (this.awayTeamId == CommonData.user.id) ? this.homeTeamName : this.awayTeamName; } }
    public TeamOrigin OtherTeamOrigin { get { return (this.awayTeamId == CommonData.user.id) ? this.homePreferedTeam : this.awayPreferedTeam; } }
    /// <summary>
    /// Same "N0" display as MyTeamTP, applied to the opposite side's power.
    /// </summary>
    public string OtherTeamTP { get { return (this.awayTeamId == CommonData.user.id) ? string.Format(this.homeTeamPower.ToString("N0")) : string.Format(this.awayTeamPower.ToString("N0")); } }
    public string OtherTeamResult { get { return (this.awayTeamId == CommonData.user.id) ? string.Format(Localization.Get("League_gameInfo_common_text02"), homeWin, homeLoss, homeDraw) : string.Format(Localization.Get("League_gameInfo_common_text02"), awayWin, awayLoss, awayDraw); } }
    public string OtherTeamBA { get { return (this.awayTeamId == CommonData.user.id) ? homeBa.ToString("F3") : awayBa.ToString("F3"); } }
    public string OtherTeamERA { get { return (this.awayTeamId == CommonData.user.id) ? homeEra.ToString("F2") : awayEra.ToString("F2"); } }
    /// <summary>
    /// Same rule as MyTeamRank: a rank of 0 or below shows as "1".
    /// </summary>
    public string OtherTeamRank { get { return (this.awayTeamId == CommonData.user.id) ? (homeRank > 0 ? homeRank.ToString() : "1") : (awayRank > 0 ? awayRank.ToString() : "1"); } }
    public List<int> OtherTeamTactics { get { return (this.awayTeamId == CommonData.user.id) ? this.homeTactics : this.awayTactics; } }
    public string OtherTeamAgainstResult { get { return (this.awayTeamId == CommonData.user.id) ? string.Format(Localization.Get("League_gameInfo_common_text02"), homeAgainstWin, homeAgainstLose, homeAgainstDraw) : string.Format(Localization.Get("League_gameInfo_common_text02"), awayAgainstWin, awayAgainstLose, awayAgainstDraw); } }
    /// <summary>
    /// Same "-" rule for negative head-to-head averages as on the My side.
    /// </summary>
    public string OtherTeamAgainstBA { get { return (this.awayTeamId == CommonData.user.id) ? (homeAgainstBa >= 0 ? homeAgainstBa.ToString("F3") : "-") : (awayAgainstBa >= 0 ? awayAgainstBa.ToString("F3") : "-"); } }
    public string OtherTeamAgainstERA { get { return (this.awayTeamId == CommonData.user.id) ? (homeAgainstEra >= 0 ? homeAgainstEra.ToString("F2") : "-") : (awayAgainstEra >= 0 ? awayAgainstEra.ToString("F2") : "-"); } }
}
}
