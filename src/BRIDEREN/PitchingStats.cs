/*
 * Pitching totals reached through PlayerStats.ps. Besides the raw fields, GetWalk adds bb and hb,
 * and IP formats ip3 as a whole number plus a thirds fraction.
 */
namespace BRIDEREN
{
	public class PitchingStats
	{
		[Valvador.LitJson.JsonProperty("era")]
		public double era;

		[Valvador.LitJson.JsonProperty("w")]
		public int w;

		[Valvador.LitJson.JsonProperty("l")]
		public int l;

		[Valvador.LitJson.JsonProperty("wr")]
		public double wr;

		[Valvador.LitJson.JsonProperty("hld")]
		public int hld;

		[Valvador.LitJson.JsonProperty("hldp")]
		public int hldp;

		[Valvador.LitJson.JsonProperty("sv")]
		public int sv;

		[Valvador.LitJson.JsonProperty("bs")]
		public int bs;

		[Valvador.LitJson.JsonProperty("cg")]
		public int cg;

		[Valvador.LitJson.JsonProperty("sho")]
		public int sho;

		[Valvador.LitJson.JsonProperty("wwowh")]
		public int wwowh;

		/// <summary>
		/// IP formats only ip3 and never reads this double.
		/// </summary>
		[Valvador.LitJson.JsonProperty("ip")]
		public double ip;

		[Valvador.LitJson.JsonProperty("ip3")]
		public int ip3;

		[Valvador.LitJson.JsonProperty("h")]
		public int h;

		[Valvador.LitJson.JsonProperty("hr")]
		public int hr;

		[Valvador.LitJson.JsonProperty("k")]
		public int k;

		[Valvador.LitJson.JsonProperty("bb")]
		public int bb;

		[Valvador.LitJson.JsonProperty("hb")]
		public int hb;

		[Valvador.LitJson.JsonProperty("wp")]
		public int wp;

		[Valvador.LitJson.JsonProperty("er")]
		public int er;

		[Valvador.LitJson.JsonProperty("r")]
		public int r;

		[Valvador.LitJson.JsonProperty("qs")]
		public int qs;

		[Valvador.LitJson.JsonProperty("whip")]
		public double whip;

		/// <summary>
		/// Adds bb and hb into a single count.
		/// </summary>
		public int GetWalk()
		{
			return bb + hb;
		}

		public string IP {
			get
			{
				// ip3 % 3 picks the fraction: e.g. 20 gives 20 / 3 = 6 with remainder 2, so "6 ⅔",
				// while 18 gives "6".
				switch (ip3 % 3)
				{
				case 0:
					return (ip3 / 3).ToString();
				case 1:
					return string.Format("{0} ⅓", ip3 / 3);
				case 2:
					return string.Format("{0} ⅔", ip3 / 3);
				// Reached only for a negative ip3, since the C# remainder keeps the sign; e.g. -1
				// % 3 is -1 and yields an empty string.
				default:
					return string.Empty;
				}
			}
		}
	}
}
