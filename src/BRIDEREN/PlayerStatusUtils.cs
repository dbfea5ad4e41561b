namespace BRIDEREN {
	public static class PlayerStatusUtils {
		/// <summary>
		/// A player kept in the store box cannot be put in a lineup.
		/// </summary>
		public static bool CanBeMainLineup(this PlayerStatus status) {
			return status == PlayerStatus.NORMAL;
		}
	}
}
