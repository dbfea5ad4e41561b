/*
 * Keeps a team's league operation state: the operation level, league point values, two effects
 * counted in rounds and three counted in seconds. Each timed property turns the seconds received
 * from JSON into a local deadline in its setter. Its getter recomputes the seconds left from the
 * clock, so the value falls on its own between payloads. IsApplyOperation and GetApplyState read
 * these remainders to decide whether an effect is running and to build its status text.
 * GetApplyState and GetCostLP look up the current level's effect rule through CommonData.gameData.
 */
using Valvador.LitJson;
using System;
using UnityEngine;

namespace BRIDEREN
{
    public class OfficialLeagueOperation
    {
        [JsonProperty("opl")] public int operationLevel;
        [JsonProperty("ccr")] public int currentCumulativeRound;
        [JsonProperty("clp")] public int cumulativeLeaguePoint;
        [JsonProperty("lp")] public int leaguePoint;
        [JsonProperty("mlp")] public int maxLeaguePoint;
        [JsonProperty("afr")] public int remainAddFacilityRound;
        [JsonProperty("ilr")] public int remainImproveLockerRound;

        /// <summary>
        /// The getter returns -1 when no deadline is set, otherwise the seconds left rounded up and
        /// never below 0. For example, setting 90 and reading 30.2 s later gives ceil(59.8) = 60,
        /// and reading after 95 s gives 0.
        /// </summary>
        [JsonProperty("lpt")]
        public long remainLeaderPresentTime
        {
            get
            {
                if (remainTime_LeaderPresent == null)
                {
                    return -1;
                }
                return Mathf.Max(Mathf.CeilToInt((float)((DateTime)remainTime_LeaderPresent - DateTime.Now).TotalSeconds), 0);
            }
            set
            {
                // A negative value clears the deadline so the getter reports -1; zero stores a
                // deadline of now, which reads back as 0 and counts as inactive in
                // IsApplyOperation.
                if (value >= 0)
                {
                    remainTime_LeaderPresent = DateTime.Now.AddSeconds(value);
                }
                else
                {
                    remainTime_LeaderPresent = null;
                }
            }
        }
        /// <summary>
        /// Uses the same deadline scheme as remainLeaderPresentTime, backed by
        /// remainTime_ConcentrationTraining.
        /// </summary>
        [JsonProperty("ctt")]
        public long remainConcentrationTrainingTime
        {
            get
            {
                if (remainTime_ConcentrationTraining == null)
                {
                    return -1;
                }
                return Mathf.Max(Mathf.CeilToInt((float)((DateTime)remainTime_ConcentrationTraining - DateTime.Now).TotalSeconds), 0);
            }
            set
            {
                if (value >= 0)
                {
                    remainTime_ConcentrationTraining = DateTime.Now.AddSeconds(value);
                }
                else
                {
                    remainTime_ConcentrationTraining = null;
                }
            }
        }
        /// <summary>
        /// Uses the same deadline scheme, backed by remainTime_NightTraining.
        /// </summary>
        [JsonProperty("ntt")]
        public long remainNightTrainingTime
        {
            get
            {
                if (remainTime_NightTraining == null)
                {
                    return -1;
                }
                return Mathf.Max(Mathf.CeilToInt((float)((DateTime)remainTime_NightTraining - DateTime.Now).TotalSeconds), 0);
            }
            set
            {
                if (value >= 0)
                {
                    remainTime_NightTraining = DateTime.Now.AddSeconds(value);
                }
                else
                {
                    remainTime_NightTraining = null;
                }
            }
        }

        /// <summary>
        /// Absolute local deadlines written only by the setters above; null means no deadline is
        /// set.
        /// </summary>
        private DateTime? remainTime_LeaderPresent;
        private DateTime? remainTime_ConcentrationTraining;
        private DateTime? remainTime_NightTraining;

        /// <summary>
        /// Round-based effects are active while their round count is positive, and timed ones while
        /// the recomputed seconds are positive; a type not listed returns false.
        /// </summary>
        public bool IsApplyOperation(LeagueOperationType type)
        {
            switch (type)
            {
                case LeagueOperationType.ADD_FACILITY:
                    return remainAddFacilityRound > 0;
                case LeagueOperationType.IMPROVE_ROCKER:
                    return remainImproveLockerRound > 0;
                case LeagueOperationType.LEADER_PRESENT:
                    return remainLeaderPresentTime > 0;
                case LeagueOperationType.CONCENTRATION_TRAINING:
                    return remainConcentrationTrainingTime > 0;
                case LeagueOperationType.NIGHT_TRAINING:
                    return remainNightTrainingTime > 0;
            }
            return false;
        }

        /// <summary>
        /// Returns an empty string when the effect is inactive. For the two round-based effects it
        /// also returns an empty string when the current level has no rule; otherwise those two
        /// format the rule's effectValue and the rounds left into localized text. The timed effects
        /// use fixed localized text.
        /// </summary>
        public string GetApplyState(LeagueOperationType type)
        {
            string ret = string.Empty;
            switch (type)
            {
                case LeagueOperationType.ADD_FACILITY:
                    if (remainAddFacilityRound > 0)
                    {
                        var effectProperty = CommonData.gameData.GetOF_OperationEffectProperty(operationLevel, type);
                        if (effectProperty != null)
                        {
                            ret = string.Format(Localization.Get("League_manage_text14"), effectProperty.effectValue, remainAddFacilityRound);
                        }
                    }
                    break;
                case LeagueOperationType.IMPROVE_ROCKER:
                    if (remainImproveLockerRound > 0)
                    {
                        var effectProperty = CommonData.gameData.GetOF_OperationEffectProperty(operationLevel, type);
                        if (effectProperty != null)
                        {
                            ret = string.Format(Localization.Get("League_manage_text15"), effectProperty.effectValue, remainImproveLockerRound);
                        }
                    }
                    break;
                case LeagueOperationType.NIGHT_TRAINING:
                    if (remainNightTrainingTime > 0)
                    {
                        ret = Localization.Get("League_manage_text16");
                    }
                    break;
                case LeagueOperationType.CONCENTRATION_TRAINING:
                    if (remainConcentrationTrainingTime > 0)
                    {
                        ret = Localization.Get("League_manage_text17");
                    }
                    break;
                case LeagueOperationType.LEADER_PRESENT:
                    if (remainLeaderPresentTime > 0)
                    {
                        ret = Localization.Get("League_manage_text18");
                    }
                    break;
            }
            return ret;
        }

        /// <summary>
        /// Returns the LP cost from the rule for the current operationLevel and type, or 0 when no
        /// rule is found.
        /// </summary>
        public int GetCostLP(LeagueOperationType type)
        {
            var rule = CommonData.gameData.GetOF_OperationEffectProperty(operationLevel, type);
            if (rule != null)
            {
                return rule.costLP;
            }
            return 0;
        }
    }
}
