/*
 * Per-pitcher record keyed by a long id, where era arrives as an int while PitchingStats holds era
 * as a double.
 */
namespace BRIDEREN
{
	public class PitcherRecord
	{
		// 選手ID
		[Valvador.LitJson.JsonProperty("id")]
		public long id;

		// 試合数
		[Valvador.LitJson.JsonProperty("g")]
		public int g;

		// 勝利
		[Valvador.LitJson.JsonProperty("w")]
		public int w;

		// 敗北
		[Valvador.LitJson.JsonProperty("l")]
		public int l;

		// セーブ
		[Valvador.LitJson.JsonProperty("sv")]
		public int sv;

		// 防御率
		[Valvador.LitJson.JsonProperty("era")]
		public int era;

		[Valvador.LitJson.JsonProperty("hp")]
		public int hp;
	}
}
