/*
 * Batting totals for one player, reached through PlayerStats.bs, with every field read from the
 * JSON key named in its attribute.
 */
namespace BRIDEREN
{
	public class BattingStats
	{
		/// <summary>
		/// ba, obp, slg and basp are the only doubles in this class; every other field is an
		/// integer count.
		/// </summary>
		[Valvador.LitJson.JsonProperty("ba")]
		public double ba;

		[Valvador.LitJson.JsonProperty("pa")]
		public int pa;

		[Valvador.LitJson.JsonProperty("ab")]
		public int ab;

		[Valvador.LitJson.JsonProperty("h")]
		public int h;

		/// <summary>
		/// h2 and h3 use their JSON keys as field names, as every field in this class does.
		/// </summary>
		[Valvador.LitJson.JsonProperty("h2")]
		public int h2;

		[Valvador.LitJson.JsonProperty("h3")]
		public int h3;

		[Valvador.LitJson.JsonProperty("hr")]
		public int hr;

		[Valvador.LitJson.JsonProperty("r")]
		public int r;

		[Valvador.LitJson.JsonProperty("rbi")]
		public int rbi;

		[Valvador.LitJson.JsonProperty("so")]
		public int so;

		[Valvador.LitJson.JsonProperty("bb")]
		public int bb;

		[Valvador.LitJson.JsonProperty("hbp")]
		public int hbp;

		[Valvador.LitJson.JsonProperty("sh")]
		public int sh;

		[Valvador.LitJson.JsonProperty("obp")]
		public double obp;

		[Valvador.LitJson.JsonProperty("slg")]
		public double slg;

		[Valvador.LitJson.JsonProperty("basp")]
		public double basp;

		[Valvador.LitJson.JsonProperty("gdp")]
		public int gdp;
	}
}
