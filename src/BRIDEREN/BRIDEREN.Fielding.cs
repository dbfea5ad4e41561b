/*
 * Maps one fielding involvement from JSON and carries per-record tallies. Static helpers sum the
 * error and putout tallies over a list.
 */
using System.Collections.Generic;
using Valvador.LitJson;

namespace BRIDEREN {
    public class Fielding {
        [JsonProperty("pid")]
        public long playerId;
        [JsonProperty("pos")]
        public IngamePosition position;
        [JsonProperty("act")]
        public FieldingAction action; // 捕球action
        [JsonProperty("b")]
        public Base? fieldingBase; // 野手に行った場合

        // 集計用フィールド
        public int a; // assist
        public int po; // putout
        public int e; // error
        public int pb; // passed ball

        public Fielding() {
        }

        /// <summary>
        /// Adds up e across the list. Both a null list and an empty list give 0.
        /// </summary>
        public static int CountE(List<Fielding> fieldings) {
            var e = 0;
            if (fieldings != null) {
                foreach (var f in fieldings) {
                    e += f.e;
                }
            }
            return e;
        }

        /// <summary>
        /// Works like CountE but adds up po.
        /// </summary>
        public static int CountPO(List<Fielding> fieldings) {
            var po = 0;
            if (fieldings != null) {
                foreach (var f in fieldings) {
                    po += f.po;
                }
            }
            return po;
        }
    }
}
