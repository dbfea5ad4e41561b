/*
 * Holds a lineup with the skills and team power from before it, plus player stats keyed by player
 * ID.
 */
using System.Collections.Generic;

namespace BRIDEREN
{
    public class LineupRespone
	{
        public Lineup lineup;
		public List<LineupSkill> beforeLineupSkills;
		public int beforeTeamPower;
        public Dictionary<long, PlayerStats> playerStats;
    }
}
