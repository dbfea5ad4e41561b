using Valvador.LitJson;

namespace BRIDEREN {

	/// <summary>
	/// A card's real-life record of the season before its own (GET /playerOrigins/record/{id}):
	/// batting columns for batters, pitching columns for pitchers.
	/// </summary>
	public class PlayerRecord {

		[JsonProperty("g")]
		public int game;

		// 打者
		[JsonProperty("avg")]
		public double battingAverage;

		[JsonProperty("h")]
		public int hits;

		[JsonProperty("hr")]
		public int homeruns;

		[JsonProperty("rbi")]
		public int runBattedIn;

		[JsonProperty("sb")]
		public int stolenBase;

		[JsonProperty("obp")]
		public double onBasePercentage;

		[JsonProperty("slg")]
		public double sluggingAverage;

		// 投手
		[JsonProperty("era")]
		public double earnedRunAverage;

		// 投球回 (例 "123.1")
		[JsonProperty("ip")]
		public string IP;

		[JsonProperty("w")]
		public int win;

		[JsonProperty("l")]
		public int loss;

		[JsonProperty("hp")]
		public int holdPoints;

		[JsonProperty("sv")]
		public int save;

		[JsonProperty("so")]
		public int strikeout;
	}
}
