/*
 * One max-level extension buff as sent in JSON; Desc localizes the buff type together with its
 * condition value for display.
 */
using Valvador;
using Valvador.LitJson;

namespace BRIDEREN {
	public class PlayerMaxLevelBuffInfo {

		// バフタイプ種別
		[JsonProperty("bte")]
		public PlayerMaxLevelDataType buffType;

		// 条件値
		[JsonProperty("cdn")]
		public int condition;
		
		// 加算する拡張MAXレベル
		[JsonProperty("aml")]
		public int addMaxLevel;
		
		// 現在のバフの適用状態がTRUEかどうか
		[JsonProperty("apy")]
		public bool apply;

		public string Desc {
			get { return I18nUtils.ToLocalizedString(this.buffType, this.condition); }
		}
	}
}
