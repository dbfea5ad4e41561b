/*
 * Team totals read from JSON, each field named after its key; wr, ba and era are doubles and the
 * rest are integers.
 */
namespace BRIDEREN
{
	public class TeamStats
	{
		[Valvador.LitJson.JsonProperty("g")]
		public int g;

		[Valvador.LitJson.JsonProperty("w")]
		public int w;

		[Valvador.LitJson.JsonProperty("l")]
		public int l;

		[Valvador.LitJson.JsonProperty("d")]
		public int d;

		/// <summary>
		/// Stored as read; nothing here derives it from w, l or d.
		/// </summary>
		[Valvador.LitJson.JsonProperty("wr")]
		public double wr;

		[Valvador.LitJson.JsonProperty("r")]
		public int r;

		[Valvador.LitJson.JsonProperty("ra")]
		public int ra;

		[Valvador.LitJson.JsonProperty("hr")]
		public int hr;

		[Valvador.LitJson.JsonProperty("sb")]
		public int sb;

		[Valvador.LitJson.JsonProperty("ba")]
		public double ba;

		[Valvador.LitJson.JsonProperty("era")]
		public double era;
	}
}
