/*
 * Per-player record keyed by a long id, where ba, obp and slg arrive as integers rather than the
 * doubles used in BattingStats.
 */
namespace BRIDEREN
{
	public class BatterRecord
	{
		[Valvador.LitJson.JsonProperty("id")]
		public long id;

		[Valvador.LitJson.JsonProperty("g")]
		public int g;

		[Valvador.LitJson.JsonProperty("ba")]
		public int ba;

		[Valvador.LitJson.JsonProperty("obp")]
		public int obp;

		[Valvador.LitJson.JsonProperty("slg")]
		public int slg;
	}
}
