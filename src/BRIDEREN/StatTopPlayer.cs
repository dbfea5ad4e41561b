/*
 * Identifies the leader of one stat by team, player and player-origin id, with the stat value as a
 * double, the player and the team name.
 */
using Valvador.LitJson;

namespace BRIDEREN
{
    public class StatTopPlayer
    {

        [JsonProperty("tid")]
        public long teamId;

        [JsonProperty("pid")]
        public long playerId;

        [JsonProperty("poi")]
        public long playerOriginId;

        [JsonProperty("vle")]
        public double value;

        [JsonProperty("plr")]
        public Player player;

        [JsonProperty("tnm")]
        public string teamName;
    }
}
