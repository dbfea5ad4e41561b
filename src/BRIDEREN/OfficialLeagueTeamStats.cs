/*
 * Extends TeamStats with the owning user, team name, preferred team origin, current and final
 * rank, games behind as a double, and an ai flag.
 */
using Valvador.LitJson;

namespace BRIDEREN
{
	public class OfficialLeagueTeamStats : TeamStats
	{

		[JsonProperty("uid")]
		public long userId;

		[JsonProperty("tnm")]
		public string teamName;

		[JsonProperty("ptm")]
		public TeamOrigin preferedTeam;

		[JsonProperty("rnk")]
		public int rank;

		[JsonProperty("frn")]
		public int finalRank;

		[JsonProperty("gbh")]
		public double gameBehind;

		[JsonProperty("ai")]
		public bool ai;

	};
}
