/*
 * Maps a special tactic definition from JSON, holding Japanese and Korean texts and an optional
 * offensive or defensive choice. It returns the text for the current language.
 */
using Valvador.LitJson;
using BRIDEREN.Extension;
using UnityEngine;

namespace BRIDEREN {
    public class SpecialTacticsProperty {
        [JsonProperty("id")]
        public int id; // ID
        [JsonProperty("nmj")]
        public string namejp; // 名称(jp)
        [JsonProperty("dej")]
        public string descjp; // 説明文(jp)
        [JsonProperty("nmk")]
        public string nameko; // 名称(ko)
        [JsonProperty("dek")]
        public string descko; // 説明文(ko)
        [JsonProperty("offen")]
        public OffensiveTactics? offensive; // 攻撃チョイス
        [JsonProperty("defen")]
        public DefensiveTactics? defensive; // 守備チョイス

        /// <summary>
        /// Returns the Japanese name only when the stored Language preference is "japan", which is
        /// also the default when none is stored. Any other value returns the Korean name.
        /// </summary>
        public string TacticsName {
            get { return PlayerPrefs.GetString("Language", "japan") == "japan" ? namejp : nameko; }
        }


        /// <summary>
        /// Uses the same language rule as TacticsName, choosing between the two descriptions.
        /// </summary>
        public string Descrition {
            get { return PlayerPrefs.GetString("Language", "japan") == "japan" ? descjp : descko; }
        }
    }
}
