/*
 * Checks one competition lineup condition against a list of lineup players. Matches clears the
 * three result lists and then picks a helper by conditionType. The helper looks up each player's
 * origin in CommonData and files the player ID as a match or a penalty, or it gathers the players'
 * distinct teams. IsMatch and GetMatchStateText only read those lists, so they reflect the most
 * recent Matches call and report no matches before the first call. conditionValue1 is read as a
 * PlayerGrade and conditionValue2 as a required player count.
 */
using System;
using System.Collections.Generic;
using Valvador.LitJson;
using UnityEngine;

namespace BRIDEREN
{
    public class CompetitionLineupCondition
    {
        /// <summary>
        /// Chooses both the matching helper and the pass test that IsMatch applies.
        /// </summary>
        [JsonProperty("cte")]
        public CompetitionEventConditionType conditionType;
        [JsonProperty("cv1")]
        public int conditionValue1;
        [JsonProperty("cv2")]
        public int conditionValue2;
        [JsonProperty("dsc")]
        public string description;
        /// <summary>
        /// Filled by Matches with the IDs of players who meet the condition; read by IsMatch and
        /// the state text.
        /// </summary>
        private List<long> matchPlayerIds = new List<long>();
        public List<long> MatchPlayerIds { get { return matchPlayerIds; } }
        /// <summary>
        /// IDs of players who fail the condition, kept for callers that mark penalties.
        /// </summary>
        private List<long> penaltyPlayerIds = new List<long>();
        public List<long> PenaltyPlayerIds { get { return penaltyPlayerIds; } }
        /// <summary>
        /// Distinct teams in the lineup; only filled for TEAM12_PLAYERS_IN_ORDER.
        /// </summary>
        private List<TeamOrigin> matchTeams = new List<TeamOrigin>();

        /// <summary>
        /// Compares the match count from the last Matches call with conditionValue2. For example,
        /// with conditionValue2 = 3 and four matched players, GRADE_ABOVE passes, EQUAL_GRADE_COUNT
        /// fails and GRADE_PLAYER_BELOW fails. Condition types without a case return false.
        /// </summary>
        public bool IsMatch()
        {
            var isMatch = false;

            switch (conditionType)
            {
                case CompetitionEventConditionType.GRADE_ABOVE :
                case CompetitionEventConditionType.GRADE_BELOW :
                case CompetitionEventConditionType.GRADE_PLAYER_ABOVE :
                    // GRADE_PLAYER_ABOVE counts players of exactly the grade, since Matches sends
                    // it to the equality helper, and needs at least conditionValue2 of them.
                    isMatch = matchPlayerIds.Count >= conditionValue2;
                    break;
                case CompetitionEventConditionType.EQUAL_GRADE_COUNT :
                    isMatch = matchPlayerIds.Count == conditionValue2;
                    break;
                case CompetitionEventConditionType.GRADE_PLAYER_BELOW :
                    isMatch = matchPlayerIds.Count <= conditionValue2;
                    break;
                case CompetitionEventConditionType.TEAM12_PLAYERS_IN_ORDER :
                    isMatch = matchTeams.Count == 12;
                    break;
            }

            return isMatch;
        }

        /// <summary>
        /// Builds progress text such as "2/3" (matched over required) or "7/12" (distinct teams
        /// over twelve).
        /// </summary>
        public string GetMatchStateText()
        {
            var matchState = string.Empty;

            switch (conditionType)
            {
                case CompetitionEventConditionType.TEAM12_PLAYERS_IN_ORDER :
                    matchState = String.Format("{0}/12", matchTeams.Count);
                    break;
                default :
                    matchState = String.Format("{0}/{1}", matchPlayerIds.Count, conditionValue2);
                    break;
            }

            return matchState;
        }

        /// <summary>
        /// Must run before IsMatch or GetMatchStateText. Clearing first means a rerun on a changed
        /// lineup never keeps stale IDs.
        /// </summary>
        public void Matches(List<LineupPlayer> lineupPlayers)
        {
            matchPlayerIds.Clear();
            penaltyPlayerIds.Clear();
            matchTeams.Clear();

            switch (conditionType)
            {
                case CompetitionEventConditionType.GRADE_ABOVE:
                    Matches_GradeAbove(lineupPlayers);
                    break;
                case CompetitionEventConditionType.GRADE_BELOW:
                    Matches_GradeBelow(lineupPlayers);
                    break;
                case CompetitionEventConditionType.EQUAL_GRADE_COUNT:
                case CompetitionEventConditionType.GRADE_PLAYER_ABOVE:
                case CompetitionEventConditionType.GRADE_PLAYER_BELOW:
                    Matches_GradeEqual(lineupPlayers);
                    break;
                case CompetitionEventConditionType.TEAM12_PLAYERS_IN_ORDER:
                    Matches_Team12InLineup(lineupPlayers);
                    break;
            }
        }

        /// <summary>
        /// Grades are compared as enum values, so "above" means a numerically greater or equal
        /// PlayerGrade. Players whose origin is not found go into neither list.
        /// </summary>
        private void Matches_GradeAbove(List<LineupPlayer> lineupPlayers)
        {
            var grade = (PlayerGrade)conditionValue1;

            foreach (var lineupPlayer in lineupPlayers)
            {
                var playerOrigin = CommonData.FindPlayerOrigin(lineupPlayer.playerOriginId);
                if (playerOrigin != null)
                {
                    if (playerOrigin.grade >= grade)
                    {
                        matchPlayerIds.Add(lineupPlayer.playerId);
                    }
                    else
                    {
                        penaltyPlayerIds.Add(lineupPlayer.playerId);
                    }
                }
            }
        }

        /// <summary>
        /// Mirror of the grade-above helper: a grade numerically at or below conditionValue1 counts
        /// as a match.
        /// </summary>
        private void Matches_GradeBelow(List<LineupPlayer> lineupPlayers)
        {
            var grade = (PlayerGrade)conditionValue1;

            foreach (var lineupPlayer in lineupPlayers)
            {
                var playerOrigin = CommonData.FindPlayerOrigin(lineupPlayer.playerOriginId);
                if (playerOrigin != null)
                {
                    if (playerOrigin.grade <= grade)
                    {
                        matchPlayerIds.Add(lineupPlayer.playerId);
                    }
                    else
                    {
                        penaltyPlayerIds.Add(lineupPlayer.playerId);
                    }
                }
            }
        }

        /// <summary>
        /// Used by three condition types. Only an exact grade match counts, and IsMatch then
        /// applies a different count test to each type.
        /// </summary>
        private void Matches_GradeEqual(List<LineupPlayer> lineupPlayers)
        {
            var grade = (PlayerGrade)conditionValue1;

            foreach (var lineupPlayer in lineupPlayers)
            {
                var playerOrigin = CommonData.FindPlayerOrigin(lineupPlayer.playerOriginId);
                if (playerOrigin != null)
                {
                    if (playerOrigin.grade == grade)
                    {
                        matchPlayerIds.Add(lineupPlayer.playerId);
                    }
                    else
                    {
                        penaltyPlayerIds.Add(lineupPlayer.playerId);
                    }
                }
            }
        }

        /// <summary>
        /// All-or-nothing: once the distinct teams are counted, every lineup player goes into the
        /// match list or into the penalty list, including players whose origin is not found.
        /// </summary>
        private void Matches_Team12InLineup(List<LineupPlayer> lineupPlayers)
        {
            foreach (var lineupPlayer in lineupPlayers)
            {
                var origin = CommonData.FindPlayerOrigin(lineupPlayer.playerOriginId);
                if (origin != null)
                {
                    // Contains keeps each team once, so two players from one team count as one.
                    if (!matchTeams.Contains(origin.teamOrigin))
                    {
                        matchTeams.Add(origin.teamOrigin);
                    }
                }
            }

            // IsMatch is called here, after matchTeams is filled, to decide which list receives
            // the whole lineup.
            if (IsMatch())
            {
                matchPlayerIds.AddRange(lineupPlayers.ConvertAll(p => p.playerId));
            }
            else
            {
                penaltyPlayerIds.AddRange(lineupPlayers.ConvertAll(p => p.playerId));
            }
        }
    }
}
