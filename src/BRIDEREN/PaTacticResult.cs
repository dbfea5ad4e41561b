using Valvador.LitJson;

namespace BRIDEREN {
    /// <summary>
    /// Outcome of one side's tactic for a plate appearance; decision is nullable so it can be
    /// absent.
    /// </summary>
    public class PaTacticResult {
        [JsonProperty("t")]
        public PaTactics tactics;                       // 전술

        [JsonProperty("d"), JsonEnum(Option = JsonEnumOptions.UseAlias)]
        public TacticDecision? decision;                // 결과 코드

        [JsonProperty("u"), JsonEnum(Option = JsonEnumOptions.UseAlias)]
        public TacticStatus status;                     // 전술 상태

        [JsonProperty("s")]
        public int score;                               // 전술 포인트 계산 결과 점수

        [JsonProperty("b")]
        public int bonusPoint;                          // 보너스 포인트 갯수

        [JsonProperty("n")]
        public bool npc;                                // NPC팀 대결 여부
    }
}
