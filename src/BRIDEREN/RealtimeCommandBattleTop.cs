using Valvador;
using Valvador.LitJson;

namespace BRIDEREN {

	/// <summary>
	/// Reply of GET /realtimebattle/top: the user's clan and the rooms of a pending invitation and
	/// of a game still being played (null when there is none).
	/// </summary>
	public class RealtimeCommandBattleTop {

		[JsonProperty("cid")]
		public long clanId;

		[JsonProperty("imr")]
		public MatchRoomInfo invitedMatchRoomInfo;

		[JsonProperty("pmr")]
		public MatchRoomInfo playingGameMatchRoomInfo;
	}
}
