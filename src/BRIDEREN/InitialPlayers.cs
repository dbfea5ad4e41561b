/*
 * Groups starting players into batter, pitcher and main-player lists, and looks up a team's main
 * player by its team origin.
 */
using System;
using System.Collections.Generic;
using Valvador.LitJson;

namespace BRIDEREN
{

	[Obsolete]
	public class InitialPlayers
	{
        /// <summary>
        /// Returns the first entry in mainPlayers whose teamOrigin equals team, or null if none
        /// matches; mainPlayers must not be null.
        /// </summary>
        public InitialPlayer GetMainPlayer(TeamOrigin team)
        {
            return this.mainPlayers.Find((InitialPlayer p) => p.teamOrigin == team);
        }

        [JsonProperty("bps")]
		public List<InitialPlayer> batters;

		[JsonProperty("pps")]
		public List<InitialPlayer> pitchers;

		[JsonProperty("mps")]
		public List<InitialPlayer> mainPlayers;

	}
}
