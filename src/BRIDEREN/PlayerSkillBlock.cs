using System;
using Valvador.LitJson;

namespace BRIDEREN {

	/// <summary>
	/// Skill blocks of one shape and grade held in the inventory.
	/// </summary>
	[Serializable]
	public class PlayerSkillBlock {

		[JsonProperty("typ")]
		public PlayerSkillBlockType type;

		[JsonProperty("grd")]
		public PlayerSkillBlockGrade grade;

		[JsonProperty("qty")]
		public int quantity;
	}
}
