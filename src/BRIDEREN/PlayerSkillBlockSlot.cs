using System;
using System.Collections.Generic;
using Valvador.LitJson;

namespace BRIDEREN {

	/// <summary>
	/// A block placed on a skill's grid: its shape, grade and the four cells it covers. Also the row
	/// of the DefaultBlockSlotSite table, which gives each shape's starting cells.
	/// </summary>
	[Serializable]
	[JsonAutoDetect(Property = false)]
	public class PlayerSkillBlockSlot {

		[JsonProperty("typ")]
		public PlayerSkillBlockType type;

		[JsonProperty("grd")]
		public PlayerSkillBlockGrade grade;

		[JsonProperty("ste")]
		public List<PlayerSkillBlockSite> site;

		// 編集中の選択状態
		[JsonIgnore]
		public bool Selected;

		// 他のブロックと重なっているか
		[JsonIgnore]
		public bool IsDuplication;
	}
}
