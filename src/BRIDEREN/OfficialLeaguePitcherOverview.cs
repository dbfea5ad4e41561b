/*
 * JSON-mapped starting pitcher data for one game round, with ids, ability, player and power for
 * each side. Helper methods take the viewer's HomeAway, such as
 * OfficialLeagueGameOverview.MyTeamHomeAway, and return the matching side's values.
 */
using Valvador.LitJson;

namespace BRIDEREN
{
public class OfficialLeaguePitcherOverview
{
    [JsonProperty("grd")]
    public int gameRound;

    [JsonProperty("hsi")]
    public long homeStartPitcherPlayerId;
    [JsonProperty("hso")]
    public long homeStartPitcherPlayerOriginId;
    [JsonProperty("hsa")]
    public PlayerAbility homeStartPitcherPlayerAbility;
    [JsonProperty("hsp")]
    public Player homeStartPitcher;
    [JsonProperty("hspp")]
    public int homeStartPitcherPower;

    [JsonProperty("asi")]
    public long awayStartPitcherPlayerId;
    [JsonProperty("aso")]
    public long awayStartPitcherPlayerOriginId;
    [JsonProperty("asa")]
    public PlayerAbility awayStartPitcherPlayerAbility;
    [JsonProperty("asp")]
    public Player awayStartPitcher;
    [JsonProperty("aspp")]
    public int awayStartPitcherPower;

    /// <summary>
    /// AWAY picks the away fields, and any other value, including HOME, picks the home fields. The
    /// My and Other helpers below use the same test.
    /// </summary>
    public PlayerAbility GetMyTeamStartPitcherAbility(HomeAway myHomeAway)
    {
        return (myHomeAway == HomeAway.AWAY) ? this.awayStartPitcherPlayerAbility : this.homeStartPitcherPlayerAbility;
    }

    public Player GetMyStartPitcher(HomeAway myHomeAway)
    {
        return (myHomeAway == HomeAway.AWAY) ? this.awayStartPitcher : this.homeStartPitcher;
    }

    /// <summary>
    /// If myHomeAway is AWAY, this returns awayStartPitcherPower and GetOtherStartPitcherPP returns
    /// homeStartPitcherPower. HOME swaps them.
    /// </summary>
    public int GetMyStartPitcherPP(HomeAway myHomeAway)
    {
        return (myHomeAway == HomeAway.AWAY) ? this.awayStartPitcherPower : this.homeStartPitcherPower;
    }

    /// <summary>
    /// Mirrors GetMyTeamStartPitcherAbility: AWAY returns the home side's ability, so a My and
    /// Other pair never return the same side.
    /// </summary>
    public PlayerAbility GetOtherTeamStartPitcherAbility(HomeAway myHomeAway)
    {
        return (myHomeAway == HomeAway.AWAY) ? this.homeStartPitcherPlayerAbility : this.awayStartPitcherPlayerAbility;
    }

    public Player GetOtherStartPitcher(HomeAway myHomeAway)
    {
        return (myHomeAway == HomeAway.AWAY) ? this.homeStartPitcher : this.awayStartPitcher;
    }

    /// <summary>
    /// Returns the opposite side from GetMyStartPitcherPP for the same argument.
    /// </summary>
    public int GetOtherStartPitcherPP(HomeAway myHomeAway)
    {
        return (myHomeAway == HomeAway.AWAY) ? this.homeStartPitcherPower : this.awayStartPitcherPower;
    }
}
}
