using System;

namespace BRIDEREN {
	public static class PositionUtils {
		/// <summary>
		/// Built from the Batter and Pitcher tags of Position, in declaration order.
		/// </summary>
		public static readonly Position[] Batters = BatterAttribute.Select<Position>();
		public static readonly Position[] Pitchers = PitcherAttribute.Select<Position>();
		public static readonly Position[] StartingPitchers = { Position.SP };
		public static readonly Position[] ReliefPitchers = { Position.RP, Position.CL };

		public static bool IsBatter(this Position position) {
			return Array.IndexOf(Batters, position) >= 0;
		}

		public static bool IsPitcher(this Position position) {
			return Array.IndexOf(Pitchers, position) >= 0;
		}
	}
}
