/*
 * Carries the result code of a mission under a short JSON key.
 */
using Valvador.LitJson;

namespace BRIDEREN {
    public class MissionResult {
        [JsonProperty("c")]
        public MissionResultCode code;          // 미션 결과 코드
    }
}
