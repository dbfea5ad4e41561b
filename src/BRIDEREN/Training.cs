using System;
using Valvador.LitJson;

namespace BRIDEREN {

	/// <summary>
	/// One step of a player's special training. A step that has not been trained yet has no
	/// ability type.
	/// </summary>
	[Serializable]
	public class Training {

		[JsonProperty("stp")]
		public int step;

		[JsonProperty("abt")]
		public PlayerAbilityType? abilityType;

		[JsonProperty("abv")]
		public int abilityValue;

		// 再トレーニングのダイヤ
		[JsonProperty("cst")]
		public int cost;

		[JsonProperty("rtc")]
		public int retrainingTicketCost;

		public bool IsEmpty() {
			return this.abilityType == null;
		}
	}
}
