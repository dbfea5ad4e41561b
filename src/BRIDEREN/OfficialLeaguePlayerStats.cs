/*
 * Adds user, player and player-origin ids to PlayerStats under short JSON keys.
 */
using Valvador.LitJson;

namespace BRIDEREN
{
	public class OfficialLeaguePlayerStats : PlayerStats
	{
		[JsonProperty("uid")]
		public long userId;

		[JsonProperty("pid")]
		public long playerId;

		[JsonProperty("poi")]
		public long playerOriginId;
	}
}
