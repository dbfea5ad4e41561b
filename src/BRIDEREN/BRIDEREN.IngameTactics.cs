/*
 * Maps a chosen tactic and a give-up flag from JSON.
 */
using Valvador.LitJson;

namespace BRIDEREN {
    public class IngameTactics {
        [JsonProperty("tac")]
        public PaTactics tactics;
        [JsonProperty("gup")]
        public bool giveup;
    }
}
