/*
 * Turns league game data into tactics blocks for display and editing. For the REGULAR series, one
 * game data makes two blocks of three games each. For any other series, it makes a single block
 * that covers every game summary. Opponent details, home tactics and the usable flags all come
 * from the first summary of each block. Property entries are built from the shared catalogue in
 * CommonData.gameData.officialLeagueTacticsProperties.
 */
using System.Collections.Generic;

namespace BRIDEREN
{
    public static class OF_TacticsDataUtils
    {


        /// <summary>
        /// A REGULAR series needs at least six gamesummaries, because indices 0 to 5 are read; any
        /// other series needs at least one. Fewer than that throws ArgumentOutOfRangeException.
        /// </summary>
        public static List<OF_TacticsData> ConvertData(OfficialLeagueGameData gameData)
        {
            List<OF_TacticsData> list = new List<OF_TacticsData>();
            OF_TacticsData of_TacticsData = null;
            // If the summaries carry rounds 1 to 6, the first block spans 1–3 with the game ids of
            // summaries 0, 1 and 2, and the second block spans 4–6 with summaries 3, 4 and 5.
            if (gameData.series == OfficialLeagueSeries.REGULAR)
            {
                of_TacticsData = new OF_TacticsData();
                of_TacticsData.series = gameData.series;
                of_TacticsData.round = gameData.round;
                of_TacticsData.hour = gameData.hour;
                of_TacticsData.minute = gameData.minute;
                of_TacticsData.round = gameData.round;
                of_TacticsData.nextMatch = gameData.NextMatch;
                of_TacticsData.gameIds = new List<long>();
                // The block's range runs from the round of its first summary to the round of its
                // third.
                of_TacticsData.matchFrom = gameData.gamesummaries[0].round;
                of_TacticsData.matchTo = gameData.gamesummaries[2].round;
                of_TacticsData.otherTeamName = gameData.gamesummaries[0].TeamName_Other;
                of_TacticsData.otherTP = gameData.gamesummaries[0].TP_Other;
                of_TacticsData.otherRank = gameData.gamesummaries[0].Rank_Other;
                of_TacticsData.otherTeamOrigin = gameData.gamesummaries[0].TeamOrigin_Other;
                // applyTactics gets a new list, so later edits through AddTactics or RemoveTactics
                // do not change Tactics_Home on the summary.
                of_TacticsData.applyTactics = new List<int>();
                of_TacticsData.applyTactics.AddRange(gameData.gamesummaries[0].Tactics_Home);
                of_TacticsData.gameIds.Add(gameData.gamesummaries[0].gameId);
                of_TacticsData.gameIds.Add(gameData.gamesummaries[1].gameId);
                of_TacticsData.gameIds.Add(gameData.gamesummaries[2].gameId);
                of_TacticsData.propertyInfos = new List<OF_TacticsPropertyInfo>();
                // Every catalogue property is listed, and it is flagged usable only if the block's
                // first summary allows its id.
                foreach (OfficialLeagueTacticsProperty orig in CommonData.gameData.officialLeagueTacticsProperties)
                {
                    OF_TacticsPropertyInfo of_TacticsPropertyInfo = new OF_TacticsPropertyInfo();
                    of_TacticsPropertyInfo.bUsable = gameData.gamesummaries[0].IsUsableTactics(orig.id);
                    // The catalogue entry goes through ObjectCopy.DeepClone before it is stored on
                    // the block.
                    of_TacticsPropertyInfo.property = ObjectCopy.DeepClone<OfficialLeagueTacticsProperty>(orig);
                    of_TacticsData.propertyInfos.Add(of_TacticsPropertyInfo);
                }
                list.Add(of_TacticsData);
                // The second block repeats the same steps, using summary 3 for its opponent, its
                // tactics and its usable flags.
                of_TacticsData = new OF_TacticsData();
                of_TacticsData.series = gameData.series;
                of_TacticsData.round = gameData.round;
                of_TacticsData.hour = gameData.hour;
                of_TacticsData.minute = gameData.minute;
                of_TacticsData.round = gameData.round;
                of_TacticsData.nextMatch = gameData.NextMatch;
                of_TacticsData.gameIds = new List<long>();
                // The range runs from summary 3 to summary 5; any summaries after index 5 are not
                // read.
                of_TacticsData.matchFrom = gameData.gamesummaries[3].round;
                of_TacticsData.matchTo = gameData.gamesummaries[5].round;
                of_TacticsData.otherTeamName = gameData.gamesummaries[3].TeamName_Other;
                of_TacticsData.otherTP = gameData.gamesummaries[3].TP_Other;
                of_TacticsData.otherRank = gameData.gamesummaries[3].Rank_Other;
                of_TacticsData.otherTeamOrigin = gameData.gamesummaries[3].TeamOrigin_Other;
                of_TacticsData.applyTactics = new List<int>();
                of_TacticsData.applyTactics.AddRange(gameData.gamesummaries[3].Tactics_Home);
                of_TacticsData.gameIds.Add(gameData.gamesummaries[3].gameId);
                of_TacticsData.gameIds.Add(gameData.gamesummaries[4].gameId);
                of_TacticsData.gameIds.Add(gameData.gamesummaries[5].gameId);
                of_TacticsData.propertyInfos = new List<OF_TacticsPropertyInfo>();
                foreach (OfficialLeagueTacticsProperty orig2 in CommonData.gameData.officialLeagueTacticsProperties)
                {
                    OF_TacticsPropertyInfo of_TacticsPropertyInfo2 = new OF_TacticsPropertyInfo();
                    of_TacticsPropertyInfo2.bUsable = gameData.gamesummaries[3].IsUsableTactics(orig2.id);
                    of_TacticsPropertyInfo2.property = ObjectCopy.DeepClone<OfficialLeagueTacticsProperty>(orig2);
                    of_TacticsData.propertyInfos.Add(of_TacticsPropertyInfo2);
                }
                list.Add(of_TacticsData);
            }
            else
            {
                of_TacticsData = new OF_TacticsData();
                of_TacticsData.series = gameData.series;
                of_TacticsData.round = gameData.round;
                of_TacticsData.hour = gameData.hour;
                of_TacticsData.minute = gameData.minute;
                of_TacticsData.round = gameData.round;
                of_TacticsData.nextMatch = gameData.NextMatch;
                of_TacticsData.gameIds = new List<long>();
                of_TacticsData.matchFrom = gameData.gamesummaries[0].round;
                // The range ends at the last summary, so a list of four summaries runs from the
                // round at index 0 to the round at index 3.
                of_TacticsData.matchTo = gameData.gamesummaries[gameData.gamesummaries.Count - 1].round;
                of_TacticsData.otherTeamName = gameData.gamesummaries[0].TeamName_Other;
                of_TacticsData.otherTP = gameData.gamesummaries[0].TP_Other;
                of_TacticsData.otherRank = gameData.gamesummaries[0].Rank_Other;
                of_TacticsData.otherTeamOrigin = gameData.gamesummaries[0].TeamOrigin_Other;
                of_TacticsData.applyTactics = new List<int>();
                of_TacticsData.applyTactics.AddRange(gameData.gamesummaries[0].Tactics_Home);
                // Every summary's gameId is collected in list order.
                of_TacticsData.gameIds.AddRange(gameData.gamesummaries.ConvertAll<long>((OfficialLeagueGameSummary p) => p.gameId));

                of_TacticsData.propertyInfos = new List<OF_TacticsPropertyInfo>();
                foreach (OfficialLeagueTacticsProperty officialLeagueTacticsProperty in CommonData.gameData.officialLeagueTacticsProperties)
                {
                    // Only catalogue entries for which
                    // FindOfficialLeagueSeries(OfficialLeagueSeries.PO) returns true are offered
                    // outside the regular series.
                    if (officialLeagueTacticsProperty.FindOfficialLeagueSeries(OfficialLeagueSeries.PO))
                    {
                        OF_TacticsPropertyInfo of_TacticsPropertyInfo3 = new OF_TacticsPropertyInfo();
                        of_TacticsPropertyInfo3.bUsable = gameData.gamesummaries[0].IsUsableTactics(officialLeagueTacticsProperty.id);
                        of_TacticsPropertyInfo3.property = ObjectCopy.DeepClone<OfficialLeagueTacticsProperty>(officialLeagueTacticsProperty);
                        of_TacticsData.propertyInfos.Add(of_TacticsPropertyInfo3);
                    }
                }
                list.Add(of_TacticsData);
            }
            return list;
        }

        /// <summary>
        /// Flattens many game datas in input order: each REGULAR entry adds two blocks and each
        /// other entry adds one, so two regular entries and one other give five blocks.
        /// </summary>
        public static List<OF_TacticsData> ConvertData(List<OfficialLeagueGameData> gameDatas)
        {
            List<OF_TacticsData> list = new List<OF_TacticsData>();
            foreach (OfficialLeagueGameData gameData in gameDatas)
            {
                list.AddRange(OF_TacticsDataUtils.ConvertData(gameData));
            }
            return list;
        }
    }
}
