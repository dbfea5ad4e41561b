/*
 * JSON-mapped state for the national battle top screen. It holds the player's level, prefecture,
 * fame and game points, win, draw and loss counts, and three game point reward thresholds with
 * their claimed flags. It also carries missions and their rewards, last season's rank reward, the
 * current season's start level reward, and the fame points left to the next level. Three fields at
 * the end have no JSON key and are set on the client.
 */
using System;
using System.Collections.Generic;
using Valvador;
using Valvador.LitJson;

namespace BRIDEREN
{
public class NationalBattleTop
{
    [JsonProperty("lvl")]
    public NationalBattleLevel level;
    [JsonProperty("prf")]
    public Prefecture prefecture;
    [JsonProperty("fpt")]
    public int famePoint;
    [JsonProperty("gpt")]
    public int gamePoint;
    [JsonProperty("win")]
    public int win;
    [JsonProperty("drw")]
    public int draw;
    [JsonProperty("los")]
    public int lose;
    /// <summary>
    /// Three thresholds, each paired with a Rewarded flag below (first with fgr, second with sgr,
    /// third with tgr). The class does not check that they ascend or stay under maxGamePoint.
    /// </summary>
    [JsonProperty("fgp")]
    public Int32 firstGamePointRewardPoint;
    [JsonProperty("sgp")]
    public Int32 secondGamePointRewardPoint;
    [JsonProperty("tgp")]
    public Int32 thirdGamePointRewardPoint;
    [JsonProperty("mgp")]
    public Int32 maxGamePoint;
    [JsonProperty("fgr")]
    public bool firstGamePointRewarded;
    [JsonProperty("sgr")]
    public bool secondGamePointRewarded;
    [JsonProperty("tgr")]
    public bool thirdGamePointRewarded;
    [JsonProperty("rgr")]
    public int regionRank;
    [JsonProperty("lww")]
    public Prefecture lastWeekWinner;
    [JsonProperty("pfb")]
    public double prefectureBuff;
    [JsonProperty("mss")]
    public List<NationalBattleMission> missions;
    [JsonProperty("mch")]
    public bool matched;
    [JsonProperty("mcr")]
    public List<Item> missionClearRewards;
    [JsonProperty("rmr")]
    public bool recieveMissionRewards;
    /// <summary>
    /// Both reward objects may be absent from the payload and then stay null, so readers should
    /// check them first.
    /// </summary>
    [JsonProperty("brr")]
    public NationalBattleTotalRankReward beforeSeasonTotalRankReward;
    [JsonProperty("clr")]
    public NationalBattleLevelReward currentSeasonStartLevelReward;
    [JsonProperty("rfp")]
    public int getRemainNextLevelFamePoint;



    /// <summary>
    /// Unlike the fields above, these three carry no JsonProperty key. They hold popup and tutorial
    /// display state kept next to the server data.
    /// </summary>
    public LoadingParam_NationalBattle nationalBattlePopupParam;
    public bool isShowEastWestTutorial;
    public bool isShowNationalTutorial;
}
}
