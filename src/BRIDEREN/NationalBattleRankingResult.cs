/*
 * A ranking list paired with the player's own rank. Neither field carries a JsonProperty key.
 */
using System.Collections.Generic;

namespace BRIDEREN
{
public class NationalBattleRankingResult
{
    public List<NationalBattleRanking> rankings;
    public int myRank;
}
}
