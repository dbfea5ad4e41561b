/*
 * Pairs of competition lineup players for two teams: full home and away lists, and one away/home
 * player pair per round.
 */
using System;
using System.Collections.Generic;
using Valvador.LitJson;

namespace BRIDEREN
{
	[Serializable]
	public class CompetitionStartPitchers
	{
		public List<CompetitionLineupPlayer> homeLineupPlayers;
		public List<CompetitionLineupPlayer> awayLineupPlayers;
	}

	[Serializable]
	public class CompetitionLineupPitcher
	{
		public CompetitionLineupPlayer awayPlayer;
		public CompetitionLineupPlayer homePlayer;
		public int round;
	}
}
