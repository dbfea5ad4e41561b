/*
 * Carries one pitch as a JSON record: pitch type, eye value, location and velocity, plus two flags
 * for HBP and WP instructions.
 */
using Valvador.LitJson;

namespace BRIDEREN {
    public class Pitch {
        [JsonProperty("p"), JsonEnum(Option = JsonEnumOptions.UseAlias)]
        public PitchType pitchType;             // 투 구종

        [JsonProperty("e")]
        public int eye;                         // 선구안

        [JsonProperty("l")]
        public PitchLocation location;          // 투 로케이션

        [JsonProperty("v")]
        public int velocity;                    // 구속

        [JsonProperty("hbp")]   public bool hbp;// HBP 지시
        [JsonProperty("wp")]    public bool wp; // WP 지시
    }
}
