/*
 * Sorts players like the default comparer, but adds a first key ahead of all the others: players
 * with the greater IsNewLockerPlayer result come first. Ties then fall through playing state,
 * grade, level, GetPP(), ascending playerOriginId and descending createDtm.
 */
using System;
using System.Collections.Generic;
using Valvador;

namespace BRIDEREN
{
    /// <summary>
    /// 신규 Player중에서 더 우선 순위인 Player를 비교할 때 기준이 되는 Class.
    /// </summary>
    public class ComparePlayer_New : IComparer<Player>
    {
        public int Compare(Player x, Player y)
        {
            int ret;

            // This queries the singleton twice per comparison, so the singleton must exist and its
            // answers must stay fixed while a sort runs to keep the ordering consistent.
            ret = NPBUIManager.Instance.IsNewLockerPlayer(y.id).CompareTo(NPBUIManager.Instance.IsNewLockerPlayer(x.id));
            if (ret is 0)
            {
                ret = y.IsPlaying.CompareTo(x.IsPlaying);
                if (ret is 0)
                {
                    ret = y.PlayerOrigin.grade.CompareTo(x.PlayerOrigin.grade);
                    if (ret is 0)
                    {
                        ret = y.level.CompareTo(x.level);
                        if (ret is 0)
                        {
                            ret = y.GetPP().CompareTo(x.GetPP());
                            if (ret is 0)
                            {
                                ret = x.playerOriginId.CompareTo(y.playerOriginId);
                                if (ret is 0)
                                {
                                    ret = y.createDtm.CompareTo(x.createDtm);
                                }
                            }
                        }
                    }
                }
            }

            return ret;
        }
    }
}
