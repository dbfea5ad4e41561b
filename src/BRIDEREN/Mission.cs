/*
 * Holds one mission record read from or written to JSON under short keys, and maps a mission
 * difficulty to the name of its icon sprite.
 */
using Valvador.LitJson;

namespace BRIDEREN {
    public class Mission {
        [JsonProperty("typ"), JsonEnum(Option = JsonEnumOptions.UseAlias)]
        public MissionType type;                // 미션 타입

        [JsonProperty("d")]
        public MissionDifficulty difficulty;    // 미션 난이도

        [JsonProperty("p")]
        public int paNumber;                    // 타석 번호

        [JsonProperty("t")]
        public int target;                      // 목표 수치

        [JsonProperty("r")]
        public int run;                         // 수행 수치

        [JsonProperty("j")]
        public bool rejected;                   // 발행 거절 여부
    }

    public static class MissionDifficultyUtils {
        /// <summary>
        /// Returns the icon sprite name for EASY, NORMAL or HARD; any other difficulty value yields
        /// an empty string, so callers get no icon name in that case.
        /// </summary>
        public static string GetSpriteName(this MissionDifficulty diff) {
            switch (diff) {
            case MissionDifficulty.EASY:
                return "easy_icon";
            case MissionDifficulty.NORMAL:
                return "normal_icon";
            case MissionDifficulty.HARD:
                return "hard_icon";
            default:
                return string.Empty;
            }
        }
    }
}
