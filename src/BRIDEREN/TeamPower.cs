/*
 * Breakdown of a team's power into its parts. Total applies the lineup debuff to the sum of
 * player, skill and AI buff power. AddedTeamPower sums the bonus parts and subtracts the position
 * penalty.
 */
using Valvador.LitJson;
using UnityEngine;

namespace BRIDEREN
{
    public class TeamPower
    {
        public int playersPP;
        public int battersOriginPP;
        public int pitchersOriginPP;
        public int levelupPP;
        public int lineupSkillPowers;
        public int positionPenalty;
		public int trainingPowers;
		public int limitBreakPowers;
		public int aiTeamBuff;
		public float lineupDebuffPercent;

        public int Total
        {
            get
            {
                int total = playersPP + lineupSkillPowers + aiTeamBuff;

                // A total of 1000 with a 0.1 debuff gives 900; the cast drops any fraction.
                return (int)(total * (1.0f - lineupDebuffPercent));
            }
        }

        public int AddedTeamPower
        {
            get
            {
                // Excludes playersPP and the debuff, and subtracts positionPenalty.
                return levelupPP + lineupSkillPowers + trainingPowers + limitBreakPowers + aiTeamBuff - positionPenalty;
            }
        }
    }
}
