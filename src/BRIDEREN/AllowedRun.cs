/*
 * Holds a player id, keyed pid in JSON, with two integers.
 */
using Valvador.LitJson;
using BRIDEREN;

namespace BRIDEREN
{
    public class AllowedRun
    {
        [JsonProperty("pid")]
        public long playerId;

        public int ra;
        public int er;
    }
}
