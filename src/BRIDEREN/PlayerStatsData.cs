/*
 * Holds a player with an optional lineup entry and stats, and gives a sort order for lists of
 * them. Compare puts entries that have a lineup entry first, then orders pairs of lineup players
 * by position and batting order.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace BRIDEREN
{
    public class PlayerStatsData
    {
        public Player player;
        public LineupPlayer lineupPlayer;
        public PlayerStats playerStats;
    }

    public class ComparePlayerStatsData : IComparer<PlayerStatsData>
    {
        public int Compare(PlayerStatsData a, PlayerStatsData b)
        {
            if (a.lineupPlayer != null)
            {
                if (b.lineupPlayer != null)
                {
                    // Whether the batter or pitcher rule applies is decided from a's player alone.
                    if (a.player.IsBatter)
                    {
                        // For batters, any non-BP position sorts ahead of BP; otherwise the result
                        // is the comparison of their GetOrder values.
                        if (a.lineupPlayer.lineupPosition != LineupPosition.BP && b.lineupPlayer.lineupPosition == LineupPosition.BP)
                        {
                            return -1;
                        }
                        else if (a.lineupPlayer.lineupPosition == LineupPosition.BP && b.lineupPlayer.lineupPosition != LineupPosition.BP)
                        {
                            return 1;
                        }
                        else
                        {
                            return LineupOrderUtils.GetOrder(a.lineupPlayer.lineupOrder).CompareTo(LineupOrderUtils.GetOrder(b.lineupPlayer.lineupOrder));
                        }
                    }
                    else
                    {
                        // Others sort by the numeric order of the position enum, with GetOrder
                        // breaking ties.
                        int value = a.lineupPlayer.lineupPosition.CompareTo(b.lineupPlayer.lineupPosition);
                        if (value == 0)
                        {
                            value = LineupOrderUtils.GetOrder(a.lineupPlayer.lineupOrder).CompareTo(LineupOrderUtils.GetOrder(b.lineupPlayer.lineupOrder));
                        }
                        return value;
                    }
                }
                else
                {
                    // A lineup entry sorts ahead of a missing one; the reverse case below returns
                    // 1, and two missing entries compare equal.
                    return -1;
                }
            }
            else if (b.lineupPlayer != null)
            {
                return 1;
            }
            else
            {
                return 0;
            }
        }

    }
}
