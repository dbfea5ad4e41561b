/*
 * Serializable counts of teams that move up, stay and move down in one league type, with rank
 * cutoffs summed from those counts.
 */
namespace BRIDEREN
{
    using System;
    using UnityEngine;

    [Serializable]
    public class OF_LeagueUpDownInfo
    {
        public OfficialLeagueType type;
        public int upTeamCount;
        public int stayTeamCount;
        public int downTeamCount;

        public int UpRank =>
            this.upTeamCount;

        public int StayRank =>
            (this.upTeamCount + this.stayTeamCount);
    }
}
