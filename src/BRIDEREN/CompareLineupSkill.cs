/*
 * Sorts lineup skills so applied ones come first, then those with a higher ConditionRate.
 */
using System;
using System.Collections.Generic;
using Valvador.LitJson;
using UnityEngine;

namespace BRIDEREN
{
    public class CompareLineupSkill : IComparer<LineupSkill>
    {
        public int Compare(LineupSkill x, LineupSkill y)
        {
            // 発動率で
            int result = y.apply.CompareTo(x.apply);
            if (result == 0)
            {
                // Ties are broken by the descending effected-player ratio.
                result = y.ConditionRate.CompareTo(x.ConditionRate);
            }
            return result;
        }
    }
}
