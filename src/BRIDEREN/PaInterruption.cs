/*
 * Holds the tactics recorded at a plate appearance interruption, with its index and tactic point,
 * serialized under short JSON keys.
 */
using System.Collections.Generic;
using Valvador.LitJson;

namespace BRIDEREN {
    [JsonAutoDetect(Property = false)]
    public class PaInterruption {
        [JsonProperty("i")]
        public int index;               // 타석 카운트

        [JsonProperty("p")]
        public int tacticPoint;         // 전술 포인트
        public bool IsEmpty => tactics == null || tactics.Count == 0;

        [JsonProperty("t")]
        public List<PaTactics> tactics; // 전술
    }
}
