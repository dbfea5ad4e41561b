/*
 * Keeps an editable working lineup. It takes a source Lineup's slots, the Player objects placed in
 * them and its competition settings, then recomputes lineup skills, position penalties and team
 * power as slots change. Each swap and SubstitutePlayer edits the LineupPlayer slots directly and
 * then calls Refresh. Refresh renews the ability cache, rebuilds skills from each game-data skill
 * condition through CreateOrderSkill, and reapplies penalties. The players list is the lookup
 * table for slot ids, so GetPlayer, GetTeamPower and skill building only see players held in it.
 */
using Valvador;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace BRIDEREN
{

    /// <summary>
    /// Derives from Lineup so a builder can be passed wherever a Lineup is expected, as the copy
    /// constructor does when it hands itself in as the source.
    /// </summary>
    public class LineupBuilder : Lineup
    {

        public TeamOrigin preferedTeam;
        /// <summary>
        /// Player objects for the slots, searched by id; SubstitutePlayer adds and removes entries
        /// and RefreshPlayers reloads the whole list.
        /// </summary>
        public List<Player> players;
        /// <summary>
        /// Either the skill list handed to the constructor or, when none was given or after any
        /// Refresh, a copy of the freshly computed skills.
        /// </summary>
        public List<LineupSkill> allLineupSkills;
        private LineupAbilityCache lineupAbilityCache;

        /// <summary>
        /// Copies another builder; its allLineupSkills is never null, so the copy keeps the
        /// source's skills instead of recomputing them.
        /// </summary>
        public LineupBuilder(LineupBuilder lineupBuilder) : this(lineupBuilder.preferedTeam, lineupBuilder.lineupType,
                            lineupBuilder, lineupBuilder.players, lineupBuilder.allLineupSkills)
        {
        }

        /// <summary>
        /// Builds from a holder's stored lineup; when that lineup has no skills list, the main
        /// constructor recomputes them.
        /// </summary>
        public LineupBuilder(LineupDataHolder dataHolder, Lineup lineup) : this(dataHolder.Team.preferedTeam.Value, dataHolder.LineupType, lineup,
          CommonData.FindPlayers(lineup), lineup.skills)
        {
        }

        public LineupBuilder(TeamOrigin preferedTeam, LineupType lineupType, Lineup lineup, List<Player> players, List<LineupSkill> lineupSkills)
        {
            this.preferedTeam = preferedTeam;
            this.lineupType = lineupType;
            this.lineupPlayers = lineup.CopyLineupPlayers();
            this.skills = new List<LineupSkill>();
            this.players = lineup.CollectPlayers(players);

            competitionLineupConditions = lineup.competitionLineupConditions;
            aiTeamBuff = lineup.aiTeamBuff;
            lineupDebuffPercent = lineup.lineupDebuffPercent;

            LineupPlayer.FillEmptyLineupPlayers(lineupPlayers);

            if (lineup.skills != null)
                skills.AddRange(lineup.skills);

            allLineupSkills = new List<LineupSkill>();

            lineupAbilityCache = new LineupAbilityCache(this);

            // With no skill list given, the copied skills are thrown away and rebuilt from every
            // game-data condition, skipping conditions without skill data; otherwise the copied
            // skills stay and the given list becomes allLineupSkills as is.
            if (lineupSkills == null)
            {
                skills.Clear();
                foreach (var condition in CommonData.gameData.lineupSkillConditions)
                {
                    var skill = CreateOrderSkill(condition, lineupType, lineupPlayers, this.players);
                    if (skill != null)
                        skills.Add(skill);
                }
                allLineupSkills.AddRange(skills);
            }
            else
            {
                allLineupSkills.AddRange(lineupSkills);
            }

            // Runs last because it reads lineupType, lineupPlayers and the competition conditions
            // set above.
            SetLineupPlayerPenalty();
        }

        public int TeamPower { get { return GetTeamPower().Total; } }
        public int LineupSkillTeamPower { get { return GetAllApplyLineupSkillTP(); } }

        /// <summary>
        /// Builds one skill for one condition: it collects every slot whose player satisfies the
        /// condition, then marks the skill applied when enough slots qualify. It returns null when
        /// game data has no skill entry for the condition's code, and callers then leave that
        /// condition out.
        /// </summary>
        public static LineupSkill CreateOrderSkill(LineupSkillCondition condition, LineupType lineupType, List<LineupPlayer> lineupPlayers, List<Player> players)
        {
            var lineupSkill = new LineupSkill();
            LineupSkillData skillData;

            List<LineupPlayer> list = new List<LineupPlayer>();
            foreach (var lineupPlayer in lineupPlayers)
            {
                // A slot whose id is not in players passes a null player to Matches.
                Player player = players.Find(p => { return p.id == lineupPlayer.playerId; });
                if (condition.Matches(player, lineupType, lineupPlayer, false))
                    list.Add(lineupPlayer);
            }
            lineupSkill.skillCode = condition.code;
            if (CommonData.gameData.lineupSkillData.TryGetValue(lineupSkill.skillCode, out skillData))
            {
                lineupSkill.condition = skillData.condition;
            }
            else
            {
                return null;
            }

            // For single-team conditions only the largest group of matched slots from one team
            // origin counts. With 3 matched slots from one origin and 2 from another, 3 remain; on
            // a tie the origin earlier in enum order wins because the comparison is strict.
            if (condition.type == LineupSkillConditionType.SINGLE_TEAM)
            {
                var maxList = new List<LineupPlayer>();
                foreach (TeamOrigin origin in Enum.GetValues(typeof(TeamOrigin)))
                {
                    var ulist = list.FindAll(e => { return CommonData.FindPlayerOrigin(e.playerOriginId).teamOrigin == origin; });
                    if (ulist.Count > maxList.Count)
                        maxList = ulist;
                }
                list = maxList;
            }

            lineupSkill.effectedPlayerIds = list.ConvertAll(e => { return e.playerId; });
            // Applied once the affected count reaches the skill data's required count, e.g. a
            // requirement of 3 is met by 3 or more slots.
            lineupSkill.apply = lineupSkill.EffectedPlayerCount >= lineupSkill.condition;

            return lineupSkill;
        }

        private void ClearAbilities()
        {
            lineupAbilityCache = new LineupAbilityCache(this);
        }

        /// <summary>
        /// Recomputes everything that depends on the slot arrangement. Each swap method and
        /// SubstitutePlayer ends with it, and it discards any skill list handed to the constructor.
        /// </summary>
        private void Refresh()
        {
            ClearAbilities();
            skills.Clear();
            allLineupSkills.Clear();

            foreach (var condition in CommonData.gameData.lineupSkillConditions)
            {
                var skill = CreateOrderSkill(condition, lineupType, lineupPlayers, players);
                if (skill != null)
                    skills.Add(skill);
            }
            allLineupSkills.AddRange(skills);

            SetLineupPlayerPenalty();
        }

        public Player GetPlayer(long playerId)
        {
            return players.Find(p => { return p.id == playerId; });
        }

        /// <summary>
        /// Reloads players for the current slots and clears slots whose player is gone. It resets
        /// abilities but does not call Refresh, so skills and penalties keep their old values until
        /// the next edit.
        /// </summary>
        public void RefreshPlayers()
        {
            players = CommonData.FindPlayers(this);

            foreach (var lineupPlayer in lineupPlayers)
            {
                if (GetPlayer(lineupPlayer.playerId) == null)
                {
                    lineupPlayer.playerId = default;
                    lineupPlayer.playerOriginId = default;
                }
            }

            ClearAbilities();
        }

        /// <summary>
        /// Empty slots are skipped; only placed players whose slot position does not fit them are
        /// returned.
        /// </summary>
        public List<LineupPlayer> FindInvalidPositionPlayer()
        {
            var list = new List<LineupPlayer>();
            foreach (var lineupPlayer in lineupPlayers)
            {
                var player = GetPlayer(lineupPlayer.playerId);
                if (player != null && !LineupPositionUtils.IsFit(lineupPlayer.lineupPosition, player))
                    list.Add(lineupPlayer);
            }
            return list;
        }

        // 다른 위치로 옮긴 뒤 자리바꿈
        public void SwapLineupPlayer(LineupPlayer lineupPlayer1, LineupPlayer lineupPlayer2)
        {
            // Both position and batting order move, so the two players trade slots completely
            // while each LineupPlayer keeps its player id.
            var pos = lineupPlayer1.lineupPosition;
            var order = lineupPlayer1.lineupOrder;
            lineupPlayer1.lineupPosition = lineupPlayer2.lineupPosition;
            lineupPlayer2.lineupPosition = pos;
            lineupPlayer1.lineupOrder = lineupPlayer2.lineupOrder;
            lineupPlayer2.lineupOrder = order;

            Refresh();
        }

        // 타순을 서로 변경
        public void SwapLineupOrder(LineupPlayer lineupPlayer1, LineupPlayer lineupPlayer2)
        {
            var order = lineupPlayer1.lineupOrder;
            lineupPlayer1.lineupOrder = lineupPlayer2.lineupOrder;
            lineupPlayer2.lineupOrder = order;

            Refresh();
        }

        // 위치만 서로 변경
        public void SwapLineupPosition(LineupPlayer lineupPlayer1, LineupPlayer lineupPlayer2)
        {
            var pos = lineupPlayer1.lineupPosition;
            lineupPlayer1.lineupPosition = lineupPlayer2.lineupPosition;
            lineupPlayer2.lineupPosition = pos;

            Refresh();
        }

        // 라인업에 있는 플레이어와 인벤토리에 있는 플레이어 교체. 인벤토리 플레이어를 라인업 인덱스에 넣음.
        public void SubstitutePlayer(LineupPlayer lineupPlayer, Player inventoryPlayer)
        {
            // An empty slot taking a non-batter looks for another empty starter batter slot that
            // fits the incoming player's main position, then its sub position. If one is found,
            // the two slots swap positions so this slot takes the fitting position.
            var player = GetPlayer(lineupPlayer.playerId);
            if (player == null)
            {
                if (!inventoryPlayer.IsBatter)
                {
                    // The reference check keeps the slot being filled out of the candidates.
                    var emptyStarterBatterSlots = lineupPlayers.FindAll(lp => (object)lp != lineupPlayer && lp.playerId == default && lp.lineupOrder.IsBatter() && lp.lineupOrder.IsStarter());

                    var target = emptyStarterBatterSlots.Find(lp => LineupPositionUtils.IsFit(lp.lineupPosition, inventoryPlayer.PlayerOrigin.mainPosition));
                    if (target == null)
                    {
                        if (inventoryPlayer.PlayerOrigin.subPosition.HasValue)
                        {
                            target = emptyStarterBatterSlots.Find(lp => LineupPositionUtils.IsFit(lp.lineupPosition, inventoryPlayer.PlayerOrigin.subPosition.Value));
                        }
                    }
                    if (target != null)
                    {
                        var pos = lineupPlayer.lineupPosition;
                        lineupPlayer.lineupPosition = target.lineupPosition;
                        target.lineupPosition = pos;
                    }
                }
            }
            else
            {
                // The replaced player leaves players so the list keeps matching the slots.
                players.Remove(player);
            }

            lineupPlayer.playerId = inventoryPlayer.id;
            lineupPlayer.playerOriginId = inventoryPlayer.playerOriginId;
            players.Add(inventoryPlayer);

            Refresh();
        }

        public PlayerAbility GetDefaultAbility(Player player)
        {
            return lineupAbilityCache.GetDefaultAbility(player);
        }

        public PlayerAbility GetLineupAbility(Player player)
        {
            return lineupAbilityCache.GetLineupAbility(player);
        }

        public TeamPower GetTeamPower()
        {
            // Empty slots are skipped, and with no players at all only the buff and skill TP are
            // set.
            TeamPower teamPower = new TeamPower();
            if (players.Count > 0)
            {
                foreach (LineupPlayer lineupPlayer in lineupPlayers)
                {
                    Player player = players.Find(p => { return p.id == lineupPlayer.playerId; });
                    if (player == null)
                        continue;

                    teamPower.playersPP += player.GetPP(lineupPlayer.lineupPosition);
                    if (player.IsBatter)
                        teamPower.battersOriginPP += player.OriginPP;
                    else
                        teamPower.pitchersOriginPP += player.OriginPP;
                    teamPower.levelupPP += player.LevelupPP;
                    teamPower.trainingPowers += player.TrainingPP;
                    teamPower.limitBreakPowers += player.LimitBreakPP;

                    teamPower.positionPenalty += player.GetPenaltyPP(lineupPlayer.lineupPosition);
                }
            }
            teamPower.aiTeamBuff = aiTeamBuff;
            teamPower.lineupSkillPowers = GetAllApplyLineupSkillTP();
            teamPower.lineupDebuffPercent = 0;
            // The debuff is zero unless this is a ranking-competition lineup that fails its
            // conditions.
            if (lineupType == LineupType.COMPETITION_RANKING && !IsMatch_CompetitionLineupCondition())
            {
                teamPower.lineupDebuffPercent = lineupDebuffPercent;
            }

            return teamPower;
        }

        public bool EqualsLineup(List<LineupPlayer> lineupPlayers)
        {
            // Slots with a default player id are filtered out before comparing, so only the filled
            // slots of this builder are compared with the given list.
            return LineupPlayer.EqualsLineup(this.lineupPlayers.FindAll((lp) => { return lp.playerId != default; }), lineupPlayers);
        }

        public List<LineupSkill> GetLineupSkills(LineupSkillGrade grade)
        {
            return skills.FindAll((p) => { return p.GetSkillData().grade == grade; });
        }

        public int GetApplyLineupSkillCount(LineupSkillGrade grade)
        {
            return skills.FindAll((p) => { return p.apply && !p.GetSkillData().hidden && p.GetSkillData().grade == grade; }).Count;
        }

        /// <summary>
        /// 등급별로 추가 적용했을때 TP의 합
        /// </summary>
        public int GetAllApplyLineupSkillTP()
        {
            int total = 0;
            foreach (LineupSkillGrade grade in Enum.GetValues(typeof(LineupSkillGrade)))
            {
                total += GetApplyLineupSkillTP(grade);
            }
            return total;
        }

        /// <summary>
        /// 등급별로 추가 적용했을때 TP
        /// </summary>
        public int GetApplyLineupSkillTP(LineupSkillGrade grade)
        {
            var tp = 0;
            // Counts applied, non-hidden skills of the grade. Each game-data bonus row of that
            // grade whose count is reached adds its TP, so tiers stack: with rows of 2 for 10 TP
            // and 4 for 30 TP, 4 skills give 40 and 3 give 10.
            var list = skills.FindAll((p) => { return p.apply && !p.GetSkillData().hidden && p.GetSkillData().grade == grade; });
            if (list != null)
            {
                List<LineupSkillAddTPProperty> properties = CommonData.gameData.lineupSkillAddTpProperty.FindAll((p) => p.grade == grade);
                if (properties.Count > 0)
                {
                    foreach (var property in properties)
                    {
                        if (list.Count >= property.condition)
                            tp += property.addTP;
                    }
                }
            }
            return tp;
        }

        public bool IsApplyLineupSkillGrade(LineupSkillGrade grade, LineupSkillAddTPProperty property)
        {
            var list = skills.FindAll((p) => { return p.apply && !p.GetSkillData().hidden && p.GetSkillData().grade == grade; });
            if (list != null)
                return list.Count >= property.condition;
            return false;
        }

        private void SetLineupPlayerPenalty()
        {
            // With no competition conditions the penalty flags are left as they are.
            if (competitionLineupConditions == null)
                return;

            // A set, so a player flagged by several conditions is recorded once; each condition is
            // evaluated on the current slots before its PenaltyPlayerIds are read.
            var penaltyPlayerIds = new HashSet<long>();
            foreach (var competitionLineupCondition in competitionLineupConditions)
            {
                competitionLineupCondition.Matches(lineupPlayers);
                foreach (long playerId in competitionLineupCondition.PenaltyPlayerIds)
                {
                    penaltyPlayerIds.Add(playerId);
                }
            }

            // 랭킹대전 라인업만 페널티가 존재
            var matchLineup = IsMatch_CompetitionLineupCondition();
            foreach (LineupPlayer lineupPlayer in lineupPlayers)
            {
                if (lineupType == LineupType.COMPETITION_RANKING)
                {
                    // If the lineup meets all conditions nobody is penalized; otherwise only the
                    // flagged players are.
                    lineupPlayer.penalty = matchLineup ? false : penaltyPlayerIds.Contains(lineupPlayer.playerId);
                }
                else
                {
                    lineupPlayer.penalty = false;
                }
            }
        }

        public bool IsMatch_CompetitionLineupCondition()
        {
            // With no conditions, there is nothing to break, so the lineup counts as matching.
            // GetTeamPower then applies no lineupDebuffPercent.
            if (competitionLineupConditions == null)
                return true;

            // Each condition is evaluated on the current slots before IsMatch. The first failure
            // ends the check, and an empty list counts as matching.
            foreach (var competitionLineupCondition in competitionLineupConditions)
            {
                competitionLineupCondition.Matches(lineupPlayers);
                if (!competitionLineupCondition.IsMatch())
                    return false;
            }

            return true;
        }
    }
}
