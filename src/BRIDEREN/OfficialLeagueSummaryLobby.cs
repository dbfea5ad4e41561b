/*
 * League summary for the lobby read from JSON: current rank, promotion and demotion flags, the
 * next game's round and series, the league type and a round-unchecked flag.
 */
using System;

namespace BRIDEREN
{
	[Serializable]
	public class OfficialLeagueSummaryLobby
	{
		[Valvador.LitJson.JsonProperty("rnk")]
		public int rank;

		[Valvador.LitJson.JsonProperty("prr")]
		public bool promotionRank;

		[Valvador.LitJson.JsonProperty("dmr")]
		public bool demotionRank;

		[Valvador.LitJson.JsonProperty("ngr")]
		public int nextGameRound;

		[Valvador.LitJson.JsonProperty("ngs")]
		public OfficialLeagueSeries nextGameSeries;

		[Valvador.LitJson.JsonProperty("clt")]
		public OfficialLeagueType leagueType;

		[Valvador.LitJson.JsonProperty("ruc")]
		public bool roundUnchecked;
	}
}
