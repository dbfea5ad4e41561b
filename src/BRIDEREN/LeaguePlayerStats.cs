namespace BRIDEREN
{
	/// <summary>
	/// Stats for one player in a league, keyed by both the player id and the origin id.
	/// </summary>
	public class LeaguePlayerStats
	{
		[Valvador.LitJson.JsonProperty("pid")]
		public long playerId;

		[Valvador.LitJson.JsonProperty("poi")]
		public long playerOriginId;

		[Valvador.LitJson.JsonProperty("pst")]
		public PlayerStats playerStats;
	}
}
