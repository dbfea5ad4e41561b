using System.Collections.Generic;
using Valvador.LitJson;

namespace BRIDEREN {

	/// <summary>
	/// Reply of POST /players/{id}?action=transferCheck and action=transfer: the limit-pass count
	/// before and after, the gold cost, and what the material player's training and skills give
	/// back (skill rewards keyed by skill id).
	/// </summary>
	public class PlayerTransferInfo {

		[JsonProperty("blp")]
		public int beforeLimitPass;

		[JsonProperty("alp")]
		public int afterLimitPass;

		[JsonProperty("gdc")]
		public int goldCost;

		[JsonProperty("trw")]
		public Item trainingReward;

		[JsonProperty("srm")]
		public Dictionary<long, Item> skillRewardMap;
	}
}
