namespace BRIDEREN {

	/// <summary>
	/// The game modes with a guide; the keys of the TutorialModeGuideProperty table.
	/// </summary>
	public enum TutorialModeGuideType {
		StarChallenge,
		NationalBattle,
		League,
		RankingBattle,
		Bingo,
	}
}
