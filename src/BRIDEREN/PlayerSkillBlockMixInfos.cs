using System;
using System.Collections.Generic;
using Valvador.LitJson;

namespace BRIDEREN {

	/// <summary>
	/// Reply of GET /players/skills/blocks/mixInfo: the blocks held, and per grade the mixing
	/// choices and the gold a mix costs.
	/// </summary>
	[Serializable]
	public class PlayerSkillBlockMixInfos {

		[JsonProperty("sts")]
		public List<PlayerSkillBlockStatus> status;

		[JsonProperty("mif")]
		public Dictionary<PlayerSkillBlockGrade, List<PlayerSkillBlockMixInfo>> mixInfos;

		[JsonProperty("mxc")]
		public Dictionary<PlayerSkillBlockGrade, int> mixCosts;

		/// <summary>
		/// Null when the grade cannot be mixed.
		/// </summary>
		public List<PlayerSkillBlockMixInfo> GetMixInfo(PlayerSkillBlockGrade grade) {
			List<PlayerSkillBlockMixInfo> list;
			if (this.mixInfos != null && this.mixInfos.TryGetValue(grade, out list)) {
				return list;
			}
			return null;
		}

		/// <summary>
		/// 0 for a grade with no cost.
		/// </summary>
		public int GetMixCost(PlayerSkillBlockGrade grade) {
			int cost;
			if (this.mixCosts != null && this.mixCosts.TryGetValue(grade, out cost)) {
				return cost;
			}
			return 0;
		}
	}
}
