/*
 * Snapshot of a user's league standing: the league type and season reward before and now, the
 * win-draw-loss record, the current series and day, and the rank thresholds for promotion, staying
 * and demotion. gameDataMap groups game data lists under an int key. Each list fits
 * OF_TacticsDataUtils.ConvertData(List<OfficialLeagueGameData>), which turns it into tactics
 * blocks. The eastern and western team lists and the changed team ranks complete the view.
 */
using System.Collections.Generic;
using Valvador.LitJson;

namespace BRIDEREN
{
	public class OfficialLeagueTop
	{

		[JsonProperty("lid")]
		public long leagueId;

		[JsonProperty("blt")]
		public OfficialLeagueType beforeLeagueType;

		[JsonProperty("clt")]
		public OfficialLeagueType currentLeagueType;

		[JsonProperty("brw")]
		public OfficialLeagueReward beforeSeasonReward;

		[JsonProperty("crw")]
		public OfficialLeagueReward currentSeasonReward;

		[JsonProperty("rnk")]
		public int rank;

		[JsonProperty("win")]
		public int win;

		[JsonProperty("drw")]
		public int draw;

		[JsonProperty("los")]
		public int lose;

		[JsonProperty("csr")]
		public OfficialLeagueSeries currentSeries;

		[JsonProperty("cda")]
		public int currentDay;

		/// <summary>
		/// Each list value can be handed straight to OF_TacticsDataUtils.ConvertData.
		/// </summary>
		[JsonProperty("gdm")]
		public Dictionary<int, List<OfficialLeagueGameData>> gameDataMap;

		/// <summary>
		/// The three rank fields below give the thresholds compared against rank.
		/// </summary>
		[JsonProperty("prr")]
		public int leaguePromotionRank;

		[JsonProperty("str")]
		public int leagueStayRank;

		[JsonProperty("dmr")]
		public int leagueDemotionRank;

		[JsonProperty("jsv")]
		public bool jsVictory;

		[JsonProperty("ets")]
		public List<Team> easternTeams;

		[JsonProperty("wts")]
		public List<Team> westernTeams;

		[JsonProperty("mlp")]
		public int maxLeaguePoint;

		[JsonProperty("lgu")]
		public OfficialLeagueGroup leagueGroup;

		[JsonProperty("ssn")]
		public int season;

		[JsonProperty("stk")]
		public int streak;

		[JsonProperty("trk")]
		public List<OfficialLeagueChangedTeamRank> teamRanks;

	}
}
