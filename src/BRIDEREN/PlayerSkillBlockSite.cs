using System;
using Valvador.LitJson;

namespace BRIDEREN {

	/// <summary>
	/// One cell of a skill block on the 4x4 grid; x and y run from 0 to 3.
	/// </summary>
	[Serializable]
	public class PlayerSkillBlockSite {

		[JsonProperty("x")]
		public int x;

		[JsonProperty("y")]
		public int y;

		/// <summary>
		/// The grid cell's number, 0 to 15 row by row, as the grid's children are named.
		/// </summary>
		public int BlockRenderIndex {
			get { return this.y * PlayerSkill.GridSize + this.x; }
		}
	}
}
