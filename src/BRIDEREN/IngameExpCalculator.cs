/*
 * Keeps a player's experience data next to the in-game player it belongs to, and sorts such
 * entries into lineup display order. ComparePlayerExpData puts batters before pitchers and
 * starters before substitutes within each group. Otherwise it orders by the value
 * LineupOrderUtils.GetOrder returns, smaller first.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace BRIDEREN
{
    // 경험치 데이터
    public class PlayerExpData
    {
        public IncreasedPlayerExp data;
        /// <summary>
        /// Defaults to a fresh IngamePlayer, so player is not null unless something assigns null.
        /// </summary>
        public BRIDEREN.IngamePlayer player = new BRIDEREN.IngamePlayer();

        public PlayerExpData Copy()
        {
            // MemberwiseClone is shallow: the copy shares the same data and player objects as the
            // original.
            return (PlayerExpData)this.MemberwiseClone();
        }
    }


    /// <summary>
    /// 경험치 데이터를 라인업 순서로 정렬하는 비교자입니다.
    /// </summary>
    public class ComparePlayerExpData : IComparer<PlayerExpData>
    {
        /// <summary>
        /// 라인업 순서를 비교합니다.
        /// </summary>
        public int Compare(PlayerExpData a, PlayerExpData b)
        {
            // 타자 투수 순
            if (BRIDEREN.LineupOrderUtils.IsPitcher(a.player.lineupOrder) && BRIDEREN.LineupOrderUtils.IsBatter(b.player.lineupOrder))
            {
                // Results follow IComparer: negative sorts a first and positive sorts b first. A
                // pitcher compared with a batter returns 1, so batters come first.
                return 1;
            }

            if (BRIDEREN.LineupOrderUtils.IsBatter(a.player.lineupOrder) && BRIDEREN.LineupOrderUtils.IsPitcher(b.player.lineupOrder))
            {
                return -1;
            }

            // 타자
            if (BRIDEREN.LineupOrderUtils.IsBatter(a.player.lineupOrder) && BRIDEREN.LineupOrderUtils.IsBatter(b.player.lineupOrder))
            {
                // 교체타자(TBH), 교체타자(PBH) 순
                if (BRIDEREN.LineupOrderUtils.IsBenchHitter(a.player.lineupOrder) && BRIDEREN.LineupOrderUtils.IsStarter(b.player.lineupOrder))
                {
                    // Among batters, a bench hitter sorts after a starter.
                    return 1;
                }

                if (BRIDEREN.LineupOrderUtils.IsStarter(a.player.lineupOrder) && BRIDEREN.LineupOrderUtils.IsBenchHitter(b.player.lineupOrder))
                {
                    return -1;
                }

                // 선발자, 4,3,2,1
                if (BRIDEREN.LineupOrderUtils.GetOrder(a.player.lineupOrder) < BRIDEREN.LineupOrderUtils.GetOrder(b.player.lineupOrder))
                {
                    // Otherwise, including two bench hitters, the smaller order sorts first;
                    // orders 2 and 5 return -1, putting the 2 ahead.
                    return -1;
                }

                if (BRIDEREN.LineupOrderUtils.GetOrder(a.player.lineupOrder) > BRIDEREN.LineupOrderUtils.GetOrder(b.player.lineupOrder))
                {
                    return 1;
                }
            }
            // 투수
            else if (BRIDEREN.LineupOrderUtils.IsPitcher(a.player.lineupOrder) && BRIDEREN.LineupOrderUtils.IsPitcher(b.player.lineupOrder))
            {
                // 교체투수, 선발자 순
                if (BRIDEREN.LineupOrderUtils.IsBullpenPitcher(a.player.lineupOrder) && BRIDEREN.LineupOrderUtils.IsStarter(b.player.lineupOrder))
                {
                    // Among pitchers, bullpen pitchers sort after starters.
                    return 1;
                }

                if (BRIDEREN.LineupOrderUtils.IsStarter(a.player.lineupOrder) && BRIDEREN.LineupOrderUtils.IsBullpenPitcher(b.player.lineupOrder))
                {
                    return -1;
                }

                // 선발투수 4,3,2,1
                if (BRIDEREN.LineupOrderUtils.IsStarter(a.player.lineupOrder) && BRIDEREN.LineupOrderUtils.IsStarter(b.player.lineupOrder))
                {
                    // Two starting pitchers are ordered by ascending order value.
                    if (BRIDEREN.LineupOrderUtils.GetOrder(a.player.lineupOrder) < BRIDEREN.LineupOrderUtils.GetOrder(b.player.lineupOrder))
                    {
                        return -1;
                    }

                    if (BRIDEREN.LineupOrderUtils.GetOrder(a.player.lineupOrder) > BRIDEREN.LineupOrderUtils.GetOrder(b.player.lineupOrder))
                    {
                        return 1;
                    }
                }
                // 교체투수
                else if (BRIDEREN.LineupOrderUtils.IsBullpenPitcher(a.player.lineupOrder) && BRIDEREN.LineupOrderUtils.IsBullpenPitcher(b.player.lineupOrder))
                {
                    // Between two bullpen pitchers the closing pitcher goes last, and the rest
                    // follow ascending order value.
                    if (BRIDEREN.LineupOrderUtils.IsClosingPitcher(a.player.lineupOrder) && !BRIDEREN.LineupOrderUtils.IsClosingPitcher(b.player.lineupOrder))
                    {
                        return 1;
                    }

                    if (!BRIDEREN.LineupOrderUtils.IsClosingPitcher(a.player.lineupOrder) && BRIDEREN.LineupOrderUtils.IsClosingPitcher(b.player.lineupOrder))
                    {
                        return -1;
                    }

                    if (BRIDEREN.LineupOrderUtils.GetOrder(a.player.lineupOrder) < BRIDEREN.LineupOrderUtils.GetOrder(b.player.lineupOrder))
                    {
                        return -1;
                    }

                    if (BRIDEREN.LineupOrderUtils.GetOrder(a.player.lineupOrder) > BRIDEREN.LineupOrderUtils.GetOrder(b.player.lineupOrder))
                    {
                        return 1;
                    }
                }
            }

            // Equal orders count as equal, and so does any pair not matched above, such as a
            // player who is neither batter nor pitcher.
            return 0;
        }
    }
}
