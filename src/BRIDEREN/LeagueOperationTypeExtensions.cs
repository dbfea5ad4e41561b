namespace BRIDEREN {
	public static class LeagueOperationTypeExtensions {
		/// <summary>
		/// The TextAttribute of the type (its icon key).
		/// </summary>
		public static string GetText(this LeagueOperationType type) {
			return TextAttribute.GetText(type);
		}
	}
}
