/*
 * Groups the batting, baserunning, fielding and pitching stat objects for one player, together
 * with an integer g, as read from JSON.
 */
namespace BRIDEREN
{
	public class PlayerStats
	{
		[Valvador.LitJson.JsonProperty("g")]
		public int g;

		[Valvador.LitJson.JsonProperty("bs")]
		public BattingStats bs;

		[Valvador.LitJson.JsonProperty("rs")]
		public BaserunningStats rs;

		[Valvador.LitJson.JsonProperty("fs")]
		public FieldingStats fs;

		[Valvador.LitJson.JsonProperty("ps")]
		public PitchingStats ps;
	}
}
