using System;
using Valvador.LitJson;

namespace BRIDEREN {

	/// <summary>
	/// One choice of block mixing: how many material blocks, and whether that many can give a block
	/// of the grade above.
	/// </summary>
	[Serializable]
	public class PlayerSkillBlockMixInfo {

		[JsonProperty("mtc")]
		public int material;

		[JsonProperty("ugf")]
		public bool upperGradeFactor;
	}
}
