using System.Collections.Generic;
using Valvador.LitJson;

namespace BRIDEREN {

	/// <summary>
	/// Hall of fame reward of one player grade (GET /hallOfFame/rewards).
	/// </summary>
	public class HallOfFameReward {

		[JsonProperty("grd")]
		public PlayerGrade grade;

		[JsonProperty("rwd")]
		public List<Item> rewards;
	}
}
