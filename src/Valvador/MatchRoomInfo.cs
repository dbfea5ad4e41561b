using BRIDEREN;

namespace Valvador
{
	/// <summary>
	/// A realtime match room: the match server that holds it and, once the game starts, its sync.
	/// </summary>
	public class MatchRoomInfo
	{
		public string serverUrl;
		public long roomId;
		public long gameId;
		public string hostTeamName;
		public SimpleIngameSync sync;
	}

	/// <summary>The options a host opens its room with.</summary>
	public class PvPGameOptions
	{
		public bool testGame;
	}
}
