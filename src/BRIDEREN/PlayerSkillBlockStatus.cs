using System;
using System.Collections.Generic;
using Valvador.LitJson;

namespace BRIDEREN {

	/// <summary>
	/// The blocks of one grade held, counted per shape.
	/// </summary>
	[Serializable]
	public class PlayerSkillBlockStatus {

		[JsonProperty("grd")]
		public PlayerSkillBlockGrade grade;

		[JsonProperty("cnt")]
		public Dictionary<PlayerSkillBlockType, int> counts;

		/// <summary>
		/// 0 for a shape with no entry.
		/// </summary>
		public int GetBlockCount(PlayerSkillBlockType type) {
			int count;
			if (this.counts != null && this.counts.TryGetValue(type, out count)) {
				return count;
			}
			return 0;
		}
	}
}
