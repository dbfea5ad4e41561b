/*
 * Maps an in-game buff from JSON, with its type read through an alias, its ability values and a
 * power. Helpers classify buff types by checking membership in two private arrays.
 */
using System;
using Valvador.LitJson;

namespace BRIDEREN {
    public class IngameBuff {
        [JsonProperty("t")]
        [JsonEnum(Option = JsonEnumOptions.UseAlias)]
        public IngameBuffType type;
        [JsonProperty("a")]
        public PlayerAbility ability;
        [JsonProperty("p")]
        public int power;
    }

    public static class IngameBuffTypeUtils {
        /// <summary>
        /// Order matters here: a type's index is its skill slot, so SKILL0 is slot 0 and SKILL9 is
        /// slot 9.
        /// </summary>
        private static IngameBuffType[] skillBuffs = new[] {
            IngameBuffType.SKILL0,
            IngameBuffType.SKILL1,
            IngameBuffType.SKILL2,
            IngameBuffType.SKILL3,
            IngameBuffType.SKILL4,
            IngameBuffType.SKILL5,
            IngameBuffType.SKILL6,
            IngameBuffType.SKILL7,
            IngameBuffType.SKILL8,
            IngameBuffType.SKILL9,
        };

        private static IngameBuffType[] tacticBuffs = new[] {
            IngameBuffType.MOUND_VISIT,
            IngameBuffType.LIGHT_BAT,
            IngameBuffType.HEAVY_BAT,
            IngameBuffType.PATIENT_BAT,
            IngameBuffType.BEST_PITCH,
            IngameBuffType.BEST_PITCH_O,
            IngameBuffType.BEST_PITCH_M,
            IngameBuffType.BEST_PITCH_C,
        };

        /// <summary>
        /// Returns -1 for any type that is not in skillBuffs, which IsSkillBuff relies on.
        /// </summary>
        public static int GetSkillSlot(this IngameBuffType buffType) {
            return Array.IndexOf(skillBuffs, buffType);
        }

        public static bool IsSkillBuff(this IngameBuffType buffType) {
            return buffType.GetSkillSlot() >= 0;
        }

        /// <summary>
        /// Tests membership in the eight tactic buff types; their order does not matter.
        /// </summary>
        public static bool IsTacticBuff(this IngameBuffType buffType) {
            return Array.IndexOf(tacticBuffs, buffType) >= 0;
        }
    }
}
