/*
 * Holds the stat leaders per stat type for batters and for pitchers, with a separate reward item
 * list for each group.
 */
using System.Collections.Generic;
using Valvador.LitJson;

namespace BRIDEREN
{
	public class OfficialLeagueTopPlayerReward
	{

		[JsonProperty("bts")]
		public Dictionary<PlayerStatType, StatTopPlayer> batters;

		[JsonProperty("pts")]
		public Dictionary<PlayerStatType, StatTopPlayer> pitchers;

		[JsonProperty("brw")]
		public List<Item> batterRewards;

		[JsonProperty("prw")]
		public List<Item> pitcherRewards;

	}
}
