/*
 * Maps defensive tactic values to localized labels and descriptions, and groups some of them into
 * public arrays used for membership tests. ToLocalization and GetDescription each switch on the
 * value and pick a localization key. For the seven characteristic tactics, the special flag
 * selects the second key of each pair (02, 04, …, 14) instead of the first (01, 03, …, 13). Values
 * that no case lists fall through to the enum name, with "(S)" appended when special is true. The
 * IngameState overload of GetDescription builds the format arguments from the game setting's bonus
 * point or buff for the tactic, or else from the player's display name, and then calls the
 * parameter-array overload. IsCharacteristicTactic and IsPitcherSubstitution scan the public
 * arrays on every call, so reassigning those fields changes both tests.
 */
using System;

namespace BRIDEREN
{
    public static class DefensiveTacticsUtils
    {
        /// <summary>
        /// The seven pitching-style choices, which are the only tactics whose label and description
        /// keys depend on special. Membership is tested with Array.IndexOf, so order does not
        /// affect IsCharacteristicTactic.
        /// </summary>
        public static DefensiveTactics[] CharacteristicTactics = new[]
        {
            DefensiveTactics.CONTROL,
            DefensiveTactics.MOVEMENT,
            DefensiveTactics.OFFSPEED,
            DefensiveTactics.K,
            DefensiveTactics.HEAVY_BALL,
            DefensiveTactics.GROUND_BALL,
            DefensiveTactics.FLY_BALL,
        };

        /// <summary>
        /// The six reliever choices tested by IsPitcherSubstitution. Their labels are the only ones
        /// that format the param argument of ToLocalization.
        /// </summary>
        public static DefensiveTactics[] RelieverTactics = new[]
        {
            DefensiveTactics.RELIEVER_RELIEF_1,
            DefensiveTactics.RELIEVER_RELIEF_2,
            DefensiveTactics.RELIEVER_RELIEF_3,
            DefensiveTactics.RELIEVER_RELIEF_4,
            DefensiveTactics.RELIEVER_RELIEF_5,
            DefensiveTactics.RELIEVER_CL,
        };

        /// <summary>
        /// Eight fielder-change choices, in the same C, 1B, 2B, 3B, SS, LF, CF, RF order as
        /// IngamePositionUtils.Fielders. No case in ToLocalization or GetDescription lists them, so
        /// both methods return their enum name.
        /// </summary>
        public static DefensiveTactics[] FielderChangeTactics =
        {
            DefensiveTactics.FIELDER_CHANGE_C,
            DefensiveTactics.FIELDER_CHANGE_1B,
            DefensiveTactics.FIELDER_CHANGE_2B,
            DefensiveTactics.FIELDER_CHANGE_3B,
            DefensiveTactics.FIELDER_CHANGE_SS,
            DefensiveTactics.FIELDER_CHANGE_LF,
            DefensiveTactics.FIELDER_CHANGE_CF,
            DefensiveTactics.FIELDER_CHANGE_RF,
        };

        /// <summary>
        /// Returns the short label for a tactic. param is used only by the six reliever cases and
        /// is ignored everywhere else. special matters only for the characteristic tactics and for
        /// the fallback. For example, CONTROL with special set reads "ingame_pitcher_choicetext02",
        /// and without it reads "...01".
        /// </summary>
        public static string ToLocalization(this DefensiveTactics code, bool special, object param)
        {
            switch (code)
            {
                case DefensiveTactics.NONE:
                    return Localization.Get("ingame_Choice_random");
                case DefensiveTactics.CONTROL:
                    return Localization.Get(special ? "ingame_pitcher_choicetext02" : "ingame_pitcher_choicetext01");
                case DefensiveTactics.MOVEMENT:
                    return Localization.Get(special ? "ingame_pitcher_choicetext04" : "ingame_pitcher_choicetext03");
                case DefensiveTactics.OFFSPEED:
                    return Localization.Get(special ? "ingame_pitcher_choicetext06" : "ingame_pitcher_choicetext05");
                case DefensiveTactics.K:
                    return Localization.Get(special ? "ingame_pitcher_choicetext08" : "ingame_pitcher_choicetext07");
                case DefensiveTactics.HEAVY_BALL:
                    return Localization.Get(special ? "ingame_pitcher_choicetext10" : "ingame_pitcher_choicetext09");
                case DefensiveTactics.GROUND_BALL:
                    return Localization.Get(special ? "ingame_pitcher_choicetext12" : "ingame_pitcher_choicetext11");
                case DefensiveTactics.FLY_BALL:
                    return Localization.Get(special ? "ingame_pitcher_choicetext14" : "ingame_pitcher_choicetext13");
                case DefensiveTactics.INTENTIONAL_BB:
                    return Localization.Get("ingame_Choice_IB");
                case DefensiveTactics.BEST_PITCH:
                    return Localization.Get("ingame_Choice_BEST_PITCH");
                case DefensiveTactics.BEST_PITCH_O:
                    return Localization.Get("ingame_Choice_offspeed_UP");
                case DefensiveTactics.BEST_PITCH_M:
                    return Localization.Get("ingame_Choice_movement_UP");
                case DefensiveTactics.BEST_PITCH_C:
                    return Localization.Get("ingame_Choice_control_UP");
                case DefensiveTactics.PICKOFF_1B:
                    return Localization.Get("ingame_Choice_basecheck_1B");
                case DefensiveTactics.PICKOFF_2B:
                    return Localization.Get("ingame_Choice_basecheck_2B");
                case DefensiveTactics.PICKOFF_3B:
                    return Localization.Get("ingame_Choice_basecheck_3B");
                case DefensiveTactics.FIELD_BUNT_SHIFT:
                    return Localization.Get("ingame_Choice_buntshift");
                case DefensiveTactics.MOUND_VISIT:
                    return Localization.Get("ingame_Choice_Mv");
                case DefensiveTactics.RELIEVER_RELIEF_1:
                    // Because param has static type object, C# wraps it in a one-element argument
                    // array, so the localized reliever text sees it as {0}. A null param is passed
                    // as a single null element.
                    return F("ingame_Choice_RELIEF_1", param);
                case DefensiveTactics.RELIEVER_RELIEF_2:
                    return F("ingame_Choice_RELIEF_2", param);
                case DefensiveTactics.RELIEVER_RELIEF_3:
                    return F("ingame_Choice_RELIEF_3", param);
                case DefensiveTactics.RELIEVER_RELIEF_4:
                    return F("ingame_Choice_RELIEF_4", param);
                case DefensiveTactics.RELIEVER_RELIEF_5:
                    return F("ingame_Choice_RELIEF_5", param);
                case DefensiveTactics.RELIEVER_CL:
                    return F("ingame_Choice_CL", param);
            }
            // This is the fallback for unlisted values, including every fielder change. For
            // example, FIELDER_CHANGE_C with special set gives "FIELDER_CHANGE_C(S)".
            return String.Format("{0}{1}", code, special ? "(S)" : String.Empty);
        }

        /// <summary>
        /// Array.IndexOf returns -1 when the value is absent, so any non-negative index means the
        /// value is a member.
        /// </summary>
        public static bool IsCharacteristicTactic(this DefensiveTactics code)
        {
            return Array.IndexOf(CharacteristicTactics, code) >= 0;
        }

        public static bool IsPitcherSubstitution(this DefensiveTactics code)
        {
            return Array.IndexOf(RelieverTactics, code) >= 0;
        }

        /// <summary>
        /// Looks up the localized format string and fills it with args. args must supply every
        /// placeholder the localized text uses, or String.Format throws FormatException.
        /// </summary>
        private static string F(string format, params object[] args) {
            return String.Format(Localization.Get(format), args);
        }

        /// <summary>
        /// Returns the longer explanation for a tactic. NONE gives an empty string, and every other
        /// listed case formats through F with param as the placeholder values. The key numbers do
        /// not follow the enum order: INTENTIONAL_BB uses 16, BEST_PITCH uses 15, and MOUND_VISIT
        /// uses 17.
        /// </summary>
        public static string GetDescription(this DefensiveTactics code, bool special, params object[] param)
        {
            switch (code)
            {
                case DefensiveTactics.NONE:
                    return string.Empty;
                case DefensiveTactics.CONTROL:
                    return F(special ? "ingame_pitcher_choicedesctext02" : "ingame_pitcher_choicedesctext01", param);
                case DefensiveTactics.MOVEMENT:
                    return F(special ? "ingame_pitcher_choicedesctext04" : "ingame_pitcher_choicedesctext03", param);
                case DefensiveTactics.OFFSPEED:
                    return F(special ? "ingame_pitcher_choicedesctext06" : "ingame_pitcher_choicedesctext05", param);
                case DefensiveTactics.K:
                    return F(special ? "ingame_pitcher_choicedesctext08" : "ingame_pitcher_choicedesctext07", param);
                case DefensiveTactics.HEAVY_BALL:
                    return F(special ? "ingame_pitcher_choicedesctext10" : "ingame_pitcher_choicedesctext09", param);
                case DefensiveTactics.GROUND_BALL:
                    return F(special ? "ingame_pitcher_choicedesctext12" : "ingame_pitcher_choicedesctext11", param);
                case DefensiveTactics.FLY_BALL:
                    return F(special ? "ingame_pitcher_choicedesctext14" : "ingame_pitcher_choicedesctext13", param);
                case DefensiveTactics.INTENTIONAL_BB:
                    return F("ingame_pitcher_choicedesctext16", param);
                case DefensiveTactics.BEST_PITCH:
                    return F("ingame_pitcher_choicedesctext15", param);
                case DefensiveTactics.BEST_PITCH_O:
                    return F("ingame_pitcher_choicedesctext19", param);
                case DefensiveTactics.BEST_PITCH_M:
                    return F("ingame_pitcher_choicedesctext20", param);
                case DefensiveTactics.BEST_PITCH_C:
                    return F("ingame_pitcher_choicedesctext21", param);
                case DefensiveTactics.PICKOFF_1B:
                    return F("ingame_pitcher_choicedesctext22", param);
                case DefensiveTactics.PICKOFF_2B:
                    return F("ingame_pitcher_choicedesctext23", param);
                case DefensiveTactics.PICKOFF_3B:
                    return F("ingame_pitcher_choicedesctext24", param);
                case DefensiveTactics.FIELD_BUNT_SHIFT:
                    return F("ingame_pitcher_choicedesctext25", param);
                case DefensiveTactics.MOUND_VISIT:
                    return F("ingame_pitcher_choicedesctext17", param);
                case DefensiveTactics.RELIEVER_RELIEF_1:
                case DefensiveTactics.RELIEVER_RELIEF_2:
                case DefensiveTactics.RELIEVER_RELIEF_3:
                case DefensiveTactics.RELIEVER_RELIEF_4:
                case DefensiveTactics.RELIEVER_RELIEF_5:
                case DefensiveTactics.RELIEVER_CL:
                    // All six reliever choices share one description key.
                    return F("ingame_pitcher_choicedesctext18", param);
            }
            // Unlisted values get the same enum-name fallback as ToLocalization.
            return String.Format("{0}{1}", code, special ? "(S)" : string.Empty);
        }

        /// <summary>
        /// Chooses the placeholder values for the description by precedence. A positive bonus point
        /// becomes {0}. Otherwise, a buff supplies its largest and smallest stat as {0} and {1}.
        /// Otherwise, a non-null player supplies its display name as {0}. If none of these applies,
        /// both values stay null.
        /// </summary>
        public static string GetDescription(this DefensiveTactics tactics, IngameState ingameState, bool special,
            IngamePlayer player)
        {
            var buff = ingameState.GameSetting.GetTacticBuff(tactics);
            var bonusPoint = ingameState.GameSetting.GetTacticBonusPoint(tactics);

            object max = null;
            object min = null;
            // A bonus of zero or less is skipped, so a positive bonus wins even when a buff also
            // exists, and min then stays null.
            if (bonusPoint > 0)
            {
                max = bonusPoint;
            }
            else if (buff != null)
            {
                // The largest and smallest of the five buff stats are picked first, and only then
                // is the absolute value taken, so the sign is dropped. For example, offspeed 5,
                // movement 3, control -2, stamina 0 and pitcherFielding 1 give max 5 and min 2.
                max = Math.Abs(Math.Max(buff.offspeed, Math.Max(buff.movement, Math.Max(buff.control,
                    Math.Max(buff.stamina, buff.pitcherFielding)))));
                min = Math.Abs(Math.Min(buff.offspeed, Math.Min(buff.movement, Math.Min(buff.control,
                    Math.Min(buff.stamina, buff.pitcherFielding)))));
            }
            else if (player != null)
            {
                // Reached only when there is no positive bonus and no buff; min stays null.
                max = player.DisplayName;
            }

            // max and min travel as a two-element parameter array, so the localized description
            // sees them as {0} and {1}.
            return tactics.GetDescription(special, max, min);
        }
    }
}
