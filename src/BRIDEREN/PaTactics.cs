/*
 * Represents one tactic choice, offensive or defensive, with an optional target player, special
 * flag and category, and offers list searches, text and description lookups and derived variants.
 * Text and description calls resolve the target player from the offense or defense lineup of the
 * IngameState and pass it to the matching utils class. GetDownLevelTactics builds fallback copies
 * through GetNonSpecialTactics, and equality compares only the tactic, player and special fields.
 */
using System.Collections.Generic;
using Valvador.LitJson;

namespace BRIDEREN {
    public class PaTactics {
        [JsonProperty("o"), JsonEnum(Option = JsonEnumOptions.UseAlias)]
        public OffensiveTactics? offensiveTactic;       // 공격 전술

        [JsonProperty("d"), JsonEnum(Option = JsonEnumOptions.UseAlias)]
        public DefensiveTactics? defensiveTactic;       // 수비 전술

        [JsonProperty("pid")]
        public long? playerId;                          // 대상 선수 ID

        [JsonProperty("s")]
        public bool special;                            // Special 여부

        [JsonProperty("u")]
        public bool unavailable;                        // 사용 불가 여부 (전술 미보유)

        [JsonProperty("tpt")]
        public int tacticPoint;                         // 전술 포인트

        [JsonProperty("tc"), JsonEnum(Option = JsonEnumOptions.UseAlias)]
        public TacticCategory? tacticCategory;          // 전술 카테고리

        // 빈 전술 체크
        [JsonIgnore]
        public bool IsEmpty => offensiveTactic == null && defensiveTactic == null;
        /// <summary>
        /// &amp;&amp; binds tighter than ||, so this is true for an offensive pinch substitution or
        /// for a defensive tactic that DefensiveTacticsUtils treats as a pitcher substitution.
        /// </summary>
        [JsonIgnore]
        public bool IsSubstitution => offensiveTactic.HasValue && offensiveTactic.Value.IsSubstitution()
            || defensiveTactic.HasValue && DefensiveTacticsUtils.IsPitcherSubstitution(defensiveTactic.Value);

        // 전술 탐색
        public static bool Contains(List<PaTactics> tactics, OffensiveTactics offensiveTactic) => tactics == null ? false :
            tactics.FindIndex(t => t.offensiveTactic == offensiveTactic) >= 0;
        public static bool Contains(List<PaTactics> tactics, DefensiveTactics defensiveTactic) => tactics == null ? false :
            tactics.FindIndex(t => t.defensiveTactic == defensiveTactic) >= 0;
        /// <summary>
        /// Matches when any entry's tactic appears in the given set; entries with a null tactic are
        /// skipped, and a null list gives false.
        /// </summary>
        public static bool ContainsOneOf(List<PaTactics> tactics, params OffensiveTactics[] offensiveTactics) => tactics == null ? false :
            tactics.FindIndex(t => t.offensiveTactic != null && System.Array.IndexOf(offensiveTactics, t.offensiveTactic.Value) >= 0) >= 0;
        public static bool ContainsOneOf(List<PaTactics> tactics, params DefensiveTactics[] defensiveTactics) => tactics == null ? false :
            tactics.FindIndex(t => t.defensiveTactic != null && System.Array.IndexOf(defensiveTactics, t.defensiveTactic.Value) >= 0) >= 0;
        public static bool ContainsBattingTactics(List<PaTactics> tactics) =>
            ContainsOneOf(tactics, OffensiveTactics.SACRIFICE_FLY, OffensiveTactics.HIT_AND_RUN, OffensiveTactics.BUNT, OffensiveTactics.SQUEEZE_BUNT);
        public static bool ContainsSbTactics(List<PaTactics> tactics) =>
            ContainsOneOf(tactics, OffensiveTactics.B2_SB, OffensiveTactics.B3_SB, OffensiveTactics.HOME_SB, OffensiveTactics.DOUBLE_SB);

        // 전술명
        public string GetText(IngameState ingameState, string sep = "\n") {
            // 전술명에 대상 선수 이름을 포함
            string name = string.Empty;
            // The player name is filled only when playerId is set and the player is found in the
            // lineup of the side the tactic belongs to; otherwise name stays empty.
            if (playerId != null) {
                IngamePlayer player = null;
                if (offensiveTactic != null) {
                    player = ingameState.OffenseLineup.FindPlayer(playerId.Value);
                } else if (defensiveTactic != null) {
                    player = ingameState.DefenseLineup.FindPlayer(playerId.Value);
                }
                if (player != null) {
                    name = player.DisplayName;
                }
            }

            // 전술 카테고리명
            if (offensiveTactic != null) {
                // name is passed as the format argument; among offensive tactics only the pinch
                // hitter keys use it.
                return offensiveTactic.Value.ToLocalization(special, name);
            } else if (defensiveTactic != null) {
                return DefensiveTacticsUtils.ToLocalization(defensiveTactic.Value, special, name);
            }

            return string.Empty;
        }

        /// <summary>
        /// 전술 대상 선수 찾기 (NPC대결의 경우 대상 선수 ID가 없으므로 Base로 찾아낸다)
        /// </summary>
        public IngamePlayer GetTacticPlayer(IngameState ingameState) {
            // 전술 대상 선수 존재할 경우
            if (playerId != null) {
                // With a playerId, the lookup result is returned as is, even when null, without
                // trying the base fallback below.
                if (offensiveTactic != null) {
                    return ingameState.OffenseLineup.FindPlayer(playerId.Value);
                } else if (defensiveTactic != null) {
                    return ingameState.DefenseLineup.FindPlayer(playerId.Value);
                }
            }

            // 전술 대상 선수 찾기 (NPC대결의 경우 ID가 주어지지 않는다)
            if (offensiveTactic != null) {
                // Without a playerId, stealing tactics target the runner on the base they start
                // from. DOUBLE_SB picks the runner on third when there is one, otherwise the
                // runner on second. Other tactics give null.
                switch (offensiveTactic.Value) {
                case OffensiveTactics.B2_SB: return ingameState.GetRunner(Base.B1);
                case OffensiveTactics.B3_SB: return ingameState.GetRunner(Base.B2);
                case OffensiveTactics.HOME_SB: return ingameState.GetRunner(Base.B3);
                case OffensiveTactics.DOUBLE_SB:
                if (RunnersUtils.IsRunnerExists(ingameState.Runners, Runner.B3)) {
                    return ingameState.GetRunner(Base.B3);
                } else {
                    return ingameState.GetRunner(Base.B2);
                }
                }
            }

            return null;
        }

        // 전술 설명
        public string GetDescription(IngameState ingameState) {
            // 대상 선수
            var name = GetTacticPlayer(ingameState);

            // 전술 설명
            if (offensiveTactic != null) {
                // The player found by GetTacticPlayer is passed on; the offensive overload uses
                // its display name only when no bonus point or buff applies.
                return offensiveTactic.Value.GetDescription(ingameState, special, name);
            } else if (defensiveTactic != null) {
                return DefensiveTacticsUtils.GetDescription(defensiveTactic.Value, ingameState, special, name);
            }

            return string.Empty;
        }

        public string GetTacticsName(bool isOffense, bool special) {
            return string.Empty;
        }

        // 특질 전술 확인
        [JsonIgnore]
        public bool IsCharacteristicTactics {
            get {
                // The offensive tactic takes precedence when both are set; with neither set the
                // result is false.
                return offensiveTactic != null ? offensiveTactic.Value.IsCharacteristicTactic() : defensiveTactic != null ?
                    DefensiveTacticsUtils.IsCharacteristicTactic(defensiveTactic.Value) : false;
            }
        }

        // Special 전술 제거 버전
        public PaTactics GetNonSpecialTactics() {
            // Copies every serialized field except special, which is forced to false.
            return new PaTactics {
                offensiveTactic = offensiveTactic,
                defensiveTactic = defensiveTactic,
                playerId = playerId,
                special = false,
                unavailable = unavailable,
                tacticPoint = tacticPoint,
                tacticCategory = tacticCategory
            };
        }

        /// <summary>
        /// Replaces only the offensive tactic, so any defensive tactic, player, point and category
        /// of the source stay on the copy.
        /// </summary>
        public PaTactics GetNonSpecialTactics(OffensiveTactics offensiveTactic) {
            var t = GetNonSpecialTactics();
            t.offensiveTactic = offensiveTactic;

            return t;
        }

        public PaTactics GetNonSpecialTactics(DefensiveTactics defensiveTactic) {
            var t = GetNonSpecialTactics();
            t.defensiveTactic = defensiveTactic;

            return t;
        }

        // 한 단계 하위 베이스 전술 구하기
        // 주의 : 최하급 전술은 Special이어도 Special이 아닌 버전으로 보여지며 NPC대결시 상대팀은 일반 전술만 사용함으로 구분하지 않는다
        public PaTactics GetDownLevelTactics(int downLevel) {
            // A special tactic at level 1 drops only the special flag. Any other case maps the
            // category to a base tactic, whatever the downLevel value: for example, a special
            // CONTACT offensive tactic with downLevel 2, or a plain one with downLevel 1, both
            // become a non-special LIGHT_BAT.
            if (special && downLevel == 1) {
                return GetNonSpecialTactics();
            }

            // 전술 카테고리로부터 대응 베이스 전술을 계산한다.
            if (tacticCategory != null) {
                // 공격 측 : 컨택 - 가벼운 배트, 파워 - 무거운 배트, 선구안 - 기다리는 배트
                if (offensiveTactic != null) {
                    // Categories other than CONTACT, POWER and EYE fall through to null, as does a
                    // tactic with no category.
                    switch (tacticCategory.Value) {
                    case TacticCategory.CONTACT:    return GetNonSpecialTactics(OffensiveTactics.LIGHT_BAT);
                    case TacticCategory.POWER:      return GetNonSpecialTactics(OffensiveTactics.HEAVY_BAT);
                    case TacticCategory.EYE:        return GetNonSpecialTactics(OffensiveTactics.PATIENT_BAT);
                    }
                    // 수비 측 : 컨택 - 베스트 피치 O, 파워 - 베스트 피치 M, 선구안 - 베스트 피치 C
                } else if (defensiveTactic != null) {
                    switch (tacticCategory.Value) {
                    case TacticCategory.CONTACT:    return GetNonSpecialTactics(DefensiveTactics.BEST_PITCH_O);
                    case TacticCategory.POWER:      return GetNonSpecialTactics(DefensiveTactics.BEST_PITCH_M);
                    case TacticCategory.EYE:        return GetNonSpecialTactics(DefensiveTactics.BEST_PITCH_C);
                    }
                }
            }

            return null;
        }

        // 같은 전술인지 판정
        public bool EqualsTactics(PaTactics other) {
            // unavailable, tacticPoint and tacticCategory are ignored; nullable fields compare
            // equal when both are null. other must not be null.
            return offensiveTactic == other.offensiveTactic && defensiveTactic == other.defensiveTactic
                && playerId == other.playerId && special == other.special;
        }

        /// <summary>
        /// Null-tolerant form: two nulls are equal, and one null against a non-null tactic is not.
        /// </summary>
        public static bool EqualsTactic(PaTactics t1, PaTactics t2) {
            if (t1 == null) {
                return t2 == null;
            } else if (t2 == null) {
                return false;
            }

            return t1.EqualsTactics(t2);
        }
    }
}
