/*
 * An order skill attached to a lineup: its code, the players it affects, the player count its
 * condition needs, and whether it is applied. Its data record is fetched from CommonData on first
 * use and cached per instance. ConditionRate feeds the skill ordering in CompareLineupSkill.
 */
using System;
using System.Collections.Generic;
using Valvador.LitJson;
using UnityEngine;

namespace BRIDEREN
{
    [JsonAutoDetect(Property = false)]
    public class LineupSkill
    {
        /// <summary>
        /// A static and writable field, so one value is shared by every instance.
        /// </summary>
        public static int maxPlayerSkill = 7;

        [JsonProperty("scd")]
        public int skillCode;
        [JsonProperty("epi")]
        public List<long> effectedPlayerIds;
        [JsonProperty("cdt")]
        public int condition;
        [JsonProperty("apl")]
        public bool apply;

        /// <summary>
        /// Cache filled by GetSkillData.
        /// </summary>
        private LineupSkillData skillData = null;
        public bool isSameSkill = false;

        public int EffectedPlayerCount
        {
            get
            {
                return effectedPlayerIds != null ? effectedPlayerIds.Count : 0;
            }
        }

        public static List<LineupSkill> FindPlayersLineupSkill(List<LineupSkill> lineupSkills, long playerId)
        {
            if (lineupSkills != null)
            {
                // Returns the skills whose effected list contains the player; a null skill list
                // gives an empty list.
                return lineupSkills.FindAll(lineupSkill => lineupSkill.effectedPlayerIds.Contains(playerId));
            }
            return new List<LineupSkill>();
        }

        /// <summary>
        /// The first call looks the skill up by skillCode and later calls reuse it. A null lookup
        /// result is not cached, so it is looked up again.
        /// </summary>
        public LineupSkillData GetSkillData()
        {
            if (skillData == null)
            {
                skillData = CommonData.gameData.GetLineupSkillData(skillCode);
            }

            return skillData;
        }

        /// <summary>
        /// The share of needed players present: 3 effected with condition 4 gives 0.75. Float
        /// division, so condition 0 gives Infinity, or NaN when the count is also 0.
        /// </summary>
        public float ConditionRate
        {
            get
            {
                return (float)EffectedPlayerCount / condition;
            }
        }
    }

    public class LineupSkillDetail
    {
        public ConditionType type;
        public List<object> value;
        public int? min;
        public int? max;
    }
}
