/*
 * Holds one side's players, starting pitcher order and user flag, mapped from short JSON keys.
 */
using System.Collections.Generic;
using Valvador.LitJson;

namespace BRIDEREN
{
	[JsonAutoDetect( Property=false )]	// JsonPropertyアトリビュートが付いたopt関数のみデータ出力
	public class SimpleIngameLineup
	{
		[JsonProperty("pls")]
		public List<IngamePlayer> players;

		[JsonProperty("stp")]
		public LineupOrder startingPitcher;

		[JsonProperty("usr")]
		public bool user;

		// プレイヤーを検索します。
		public IngamePlayer FindPlayer( long playerId )
		{
			// Returns the first player with the id, or null when none matches.
			return players.Find( ( p ) => p.playerId == playerId );
		}
	}
}
