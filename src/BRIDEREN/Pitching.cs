/*
 * Holds one pitcher's counts, used health, pitch and chosen defensive tactic for LitJson under
 * short JSON keys; tactic is nullable and is written as its enum alias.
 */
using Valvador.LitJson;

namespace BRIDEREN
{
    public class Pitching
    {
        [JsonProperty("pid")]
        public long playerId;

        [JsonProperty("p")]
        public int pitches;

        [JsonProperty("b")]
        public int balls;

        [JsonProperty("s")]
        public int strikes;

        [JsonProperty("uhp")]
        public double usedHealthPct;

        [JsonProperty("pit")]
        public Pitch pitch;

        [JsonProperty("t")]
        [JsonEnum(Option=JsonEnumOptions.UseAlias)]
        public DefensiveTactics? tactic;

        [JsonProperty("st")]
        public bool specialTactic;
    }
}
