/*
 * Carries the league summary for the user's team as read from JSON. It covers organization flags
 * and time, the next game's series, round and time, and the league type and group. It also holds
 * standing and record, training points, operation remainders, league points and the team's top
 * players list.
 */
using Valvador.LitJson;
using System.Collections.Generic;

namespace BRIDEREN
{
    public class OfficialLeagueSummary
    {
        [JsonProperty("ogn")] public bool organize;
        [JsonProperty("ogt")] public long organizeDtm;
        [JsonProperty("nrr")] public int notReceivedGameRewardRound;
        [JsonProperty("ngs")] public OfficialLeagueSeries nextGameSeries;
        [JsonProperty("ngr")] public int nextGameRound;
        [JsonProperty("ngt")] public long nextGameDtm;
        [JsonProperty("clt")] public OfficialLeagueType leagueType;
        [JsonProperty("olg")] public OfficialLeagueGroup officialLeagueGroup;
        [JsonProperty("smp")] public bool simulationProcessing;
        [JsonProperty("rnk")] public int rank;
        [JsonProperty("win")] public int win;
        [JsonProperty("drw")] public int draw;
        [JsonProperty("los")] public int loss;
        [JsonProperty("prr")] public bool promotionRank;
        [JsonProperty("dmr")] public bool demotionRank;
        [JsonProperty("btp")] public int batterTrainingAblePoint;
        [JsonProperty("ptp")] public int pitcherTrainingAblePoint;
        /// <summary>
        /// These match OfficialLeagueOperation's round fields by name but are bound to keys rfr and
        /// rlr instead of afr and ilr.
        /// </summary>
        [JsonProperty("rfr")] public int remainAddFacilityRound;
        [JsonProperty("rlr")] public int remainImproveLockerRound;
        [JsonProperty("lol")] public int leagueOperationLevel;
        /// <summary>
        /// Key lpt here carries an int league point, whereas OfficialLeagueOperation binds the same
        /// key to a remaining time in seconds.
        /// </summary>
        [JsonProperty("lpt")] public int leaguePoint;



        [JsonProperty("noc")] public bool needOperationChange;
        [JsonProperty("ilp")] public int initLeaguePoint;
        [JsonProperty("ttr")] public bool tutorialResult;

        [JsonProperty("mtp")] public List<OfficialLeagueSummaryTopPlayer> myTopPlayers;
    }
}
