/*
 * Sorts players by a chain of keys, each used only when all earlier keys tie: playing players
 * first (true before false), then higher grade, higher level and higher GetPP(), then lower
 * playerOriginId, then larger createDtm.
 */
using System.Collections.Generic;
using Valvador;

namespace BRIDEREN
{
    /// <summary>
    /// 기본 정렬 기준
    /// </summary>
    public class ComparePlayer_Default : IComparer<Player>
    {
        public int Compare(Player x, Player y)
        {
            int ret = y.IsPlaying.CompareTo(x.IsPlaying);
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
                            // This is the only ascending key, so x is compared with y here rather
                            // than y with x.
                            ret = x.playerOriginId.CompareTo(y.playerOriginId);
                            if (ret is 0)
                            {
                                ret = y.createDtm.CompareTo(x.createDtm);
                            }
                        }
                    }
                }
            }

            return ret;
        }
    }
}
