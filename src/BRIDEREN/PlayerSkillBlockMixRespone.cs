using System.Collections.Generic;
using Valvador.LitJson;

namespace BRIDEREN {

	/// <summary>
	/// Reply of POST /players/skills/blocks?action=mix: the block made and the blocks now held.
	/// </summary>
	public class PlayerSkillBlockMixRespone {

		[JsonProperty("blk")]
		public PlayerSkillBlock block;

		[JsonProperty("sts")]
		public List<PlayerSkillBlockStatus> status;
	}
}
