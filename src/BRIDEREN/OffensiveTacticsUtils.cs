/*
 * Turns offensive tactic codes into localized display names and descriptions, and sorts codes into
 * groups by membership in three fixed arrays. Text lookups go through Localization.Get, and the
 * helper F formats a localized string with arguments. The ingame overload of GetDescription takes
 * those arguments from the game setting's bonus points and buffs, or from a player, then hands
 * them to the plain overload. Codes with no mapped key fall back to the enum name, with an "(S)"
 * suffix when special is set.
 */
using UnityEngine;

namespace BRIDEREN
{
    public static class OffensiveTacticsUtils
    {
        /// <summary>
        /// Tactics checked by IsCharacteristicTactic; adding a code here changes that check and,
        /// through PaTactics.IsCharacteristicTactics, every caller relying on it.
        /// </summary>
        public static OffensiveTactics[] CharacteristicTactics = new OffensiveTactics[]
        {
            OffensiveTactics.CONTACT,
            OffensiveTactics.POWER,
            OffensiveTactics.EYE,
            OffensiveTactics.HR,
            OffensiveTactics.PATIENCE
        };

        /// <summary>
        /// Tactics treated as pinch hitter substitutions by IsPinchHitter and, through it, by
        /// IsSubstitution.
        /// </summary>
        public static OffensiveTactics[] PinchHitterTactics = new OffensiveTactics[]
        {
            OffensiveTactics.PINCH_HITTER_BENCH_1,
            OffensiveTactics.PINCH_HITTER_BENCH_2,
            OffensiveTactics.PINCH_HITTER_BENCH_3,
            OffensiveTactics.PINCH_HITTER_BENCH_4
        };

        /// <summary>
        /// Tactics treated as pinch runner substitutions by IsPinchRunner and IsSubstitution.
        /// </summary>
        public static OffensiveTactics[] PinchRunnerTactics = new OffensiveTactics[]
        {
            OffensiveTactics.PINCH_RUNNER_1B,
            OffensiveTactics.PINCH_RUNNER_2B,
            OffensiveTactics.PINCH_RUNNER_3B
        };

        /// <summary>
        /// Returns the localized display name; where a case has two keys, special selects the
        /// second. param is used only by the pinch hitter cases, where it fills the localized
        /// format string through F; every other case ignores it, and NONE ignores special too.
        /// </summary>
        public static string ToLocalization(this OffensiveTactics code, bool special, object param) {
            switch (code) {
            case OffensiveTactics.NONE:                 return Localization.Get("ingame_Choice_random");
            case OffensiveTactics.CONTACT:              return Localization.Get(special ? "ingame_batter_choicetext02" : "ingame_batter_choicetext01");
            case OffensiveTactics.POWER:                return Localization.Get(special ? "ingame_batter_choicetext04" : "ingame_batter_choicetext03");
            case OffensiveTactics.EYE:                  return Localization.Get(special ? "ingame_batter_choicetext06" : "ingame_batter_choicetext05");
            case OffensiveTactics.HR:                   return Localization.Get(special ? "ingame_batter_choicetext11" : "ingame_batter_choicetext10");
            case OffensiveTactics.PATIENCE:             return Localization.Get(special ? "ingame_batter_choicetext13" : "ingame_batter_choicetext12");
            case OffensiveTactics.LIGHT_BAT:            return Localization.Get("ingame_Choice_LITGHT_BAT");
            case OffensiveTactics.HEAVY_BAT:            return Localization.Get("ingame_Choice_HEAVY_BAT");
            case OffensiveTactics.PATIENT_BAT:          return Localization.Get("ingame_Choice_WATCH");
            case OffensiveTactics.SACRIFICE_FLY:        return Localization.Get(special ? "ingame_batter_choicetext09" : "ingame_Choice_sf");
            case OffensiveTactics.HIT_AND_RUN:          return Localization.Get(special ? "ingame_batter_choicetext08" : "ingame_Choice_hitandrun");
            case OffensiveTactics.BUNT:                 return Localization.Get(special ? "ingame_batter_choicetext07" : "ingame_Choice_bunt");
            case OffensiveTactics.SQUEEZE_BUNT:         return Localization.Get("ingame_Choice_squeeze_bunt");
            case OffensiveTactics.B2_SB:                return Localization.Get("ingame_Choice_sb2");
            case OffensiveTactics.B3_SB:                return Localization.Get("ingame_Choice_sb3");
            case OffensiveTactics.HOME_SB:              return Localization.Get("ingame_Choice_sbh");
            case OffensiveTactics.DOUBLE_SB:            return Localization.Get("ingame_Choice_dsb");
            case OffensiveTactics.PINCH_HITTER_BENCH_1: return F("ingame_Choice_pinchhitter1", param);
            case OffensiveTactics.PINCH_HITTER_BENCH_2: return F("ingame_Choice_pinchhitter2", param);
            case OffensiveTactics.PINCH_HITTER_BENCH_3: return F("ingame_Choice_pinchhitter3", param);
            case OffensiveTactics.PINCH_HITTER_BENCH_4: return F("ingame_Choice_pinchhitter4", param);
            case OffensiveTactics.PINCH_RUNNER_1B:      return Localization.Get("ingame_Choice_pinchrunner1");
            case OffensiveTactics.PINCH_RUNNER_2B:      return Localization.Get("ingame_Choice_pinchrunner2");
            case OffensiveTactics.PINCH_RUNNER_3B:      return Localization.Get("ingame_Choice_pinchrunner3");
            }

            // Reached by codes without a case. For example, an unmapped code named X gives "X"
            // normally and "X(S)" when special is true.
            return string.Format("{0}{1}", code, special ? "(S)" : string.Empty);
        }

        /// <summary>
        /// Linear search over CharacteristicTactics; IndexOf returns -1 when the code is absent.
        /// </summary>
        public static bool IsCharacteristicTactic(this OffensiveTactics code) {
            return System.Array.IndexOf(CharacteristicTactics, code) >= 0;
        }

        public static bool IsPinchHitter(this OffensiveTactics code) {
            return System.Array.IndexOf(PinchHitterTactics, code) >= 0;
        }

        public static bool IsPinchRunner(this OffensiveTactics code) {
            return System.Array.IndexOf(PinchRunnerTactics, code) >= 0;
        }

        /// <summary>
        /// True for any code in either PinchHitterTactics or PinchRunnerTactics.
        /// </summary>
        public static bool IsSubstitution(this OffensiveTactics code) {
            return IsPinchHitter(code) || IsPinchRunner(code);
        }

        /// <summary>
        /// Looks up the localized format string by key and fills its placeholders with p. A single
        /// object argument arrives as a one-element array, while an object[] argument is passed
        /// through as the array itself.
        /// </summary>
        private static string F(string format, params object[] p) {
            return string.Format(Localization.Get(format), p);
        }

        /// <summary>
        /// Returns the localized description, formatting every key through F with param, so the
        /// placeholders a key contains decide which arguments appear. NONE gives an empty string,
        /// and all four pinch hitter codes share one description key.
        /// </summary>
        public static string GetDescription(this OffensiveTactics code, bool special, params object[] param) {
            switch (code) {
            case OffensiveTactics.NONE:                 return string.Empty;
            case OffensiveTactics.CONTACT:              return F(special ? "ingame_batter_choicedesctext02" : "ingame_batter_choicedesctext01", param);
            case OffensiveTactics.POWER:                return F(special ? "ingame_batter_choicedesctext04" : "ingame_batter_choicedesctext03", param);
            case OffensiveTactics.EYE:                  return F(special ? "ingame_batter_choicedesctext06" : "ingame_batter_choicedesctext05", param);
            case OffensiveTactics.HR:                   return F(special ? "ingame_batter_choicedesctext08" : "ingame_batter_choicedesctext07", param);
            case OffensiveTactics.PATIENCE:             return F(special ? "ingame_batter_choicedesctext10" : "ingame_batter_choicedesctext09", param);
            case OffensiveTactics.LIGHT_BAT:            return F("ingame_batter_choicedesctext11", param);
            case OffensiveTactics.HEAVY_BAT:            return F("ingame_batter_choicedesctext30", param);
            case OffensiveTactics.PATIENT_BAT:          return F("ingame_batter_choicedesctext31", param);
            case OffensiveTactics.SACRIFICE_FLY:        return F(special ? "ingame_batter_choicedesctext15" : "ingame_batter_choicedesctext14", param);
            case OffensiveTactics.HIT_AND_RUN:          return F(special ? "ingame_batter_choicedesctext13" : "ingame_batter_choicedesctext12", param);
            case OffensiveTactics.BUNT:                 return F(special ? "ingame_batter_choicedesctext18" : "ingame_batter_choicedesctext16", param);
            case OffensiveTactics.SQUEEZE_BUNT:         return F("ingame_batter_choicedesctext17", param);
            case OffensiveTactics.B2_SB:                return F("ingame_batter_choicedesctext23", param);
            case OffensiveTactics.B3_SB:                return F("ingame_batter_choicedesctext24", param);
            case OffensiveTactics.HOME_SB:              return F("ingame_batter_choicedesctext20", param);
            case OffensiveTactics.DOUBLE_SB:            return F("ingame_batter_choicedesctext21", param);
            case OffensiveTactics.PINCH_HITTER_BENCH_1: return F("ingame_batter_choicedesctext22", param);
            case OffensiveTactics.PINCH_HITTER_BENCH_2: return F("ingame_batter_choicedesctext22", param);
            case OffensiveTactics.PINCH_HITTER_BENCH_3: return F("ingame_batter_choicedesctext22", param);
            case OffensiveTactics.PINCH_HITTER_BENCH_4: return F("ingame_batter_choicedesctext22", param);
            case OffensiveTactics.PINCH_RUNNER_1B:      return F("ingame_batter_choicedesctext25", param);
            case OffensiveTactics.PINCH_RUNNER_2B:      return F("ingame_batter_choicedesctext26", param);
            case OffensiveTactics.PINCH_RUNNER_3B:      return F("ingame_batter_choicedesctext27", param);
            }

            return string.Format("{0}{1}", code, special ? "(S)" : string.Empty);
        }

        /// <summary>
        /// Builds the description arguments for a tactic and passes them as the pair (positive,
        /// negative) to the plain overload. A bonus point above zero wins and leaves negative null;
        /// otherwise a buff from the game setting supplies both values; otherwise the player's
        /// display name becomes positive. When none of these applies, both arguments are null.
        /// </summary>
        public static string GetDescription(
            this OffensiveTactics tactics, IngameState ingameState, bool special, IngamePlayer player
            ) {
            PlayerAbility tacticBuff = ingameState.GameSetting.GetTacticBuff(tactics);
            int tacticBonusPoint = ingameState.GameSetting.GetTacticBonusPoint(tactics);
            object positive = null, negative = null;

            if (tacticBonusPoint > 0) {
                positive = tacticBonusPoint;
            } else if (tacticBuff != null) {
                // positive is the magnitude of the largest of the five buff stats and negative the
                // magnitude of the smallest. For example, contact 5, power -3 and the rest 0 give
                // positive 5 and negative 3; if all five are positive, negative is the smallest
                // gain rather than a loss.
                positive = Mathf.Abs(Mathf.Max(tacticBuff.contact, tacticBuff.power, tacticBuff.eye, tacticBuff.running, tacticBuff.batterFielding));
                negative = Mathf.Abs(Mathf.Min(tacticBuff.contact, tacticBuff.power, tacticBuff.eye, tacticBuff.running, tacticBuff.batterFielding));
            } else if (player != null) {
                positive = player.DisplayName;
            }

            return GetDescription(tactics, special, positive, negative);
        }
    }
}
