namespace BRIDEREN {

	/// <summary>
	/// The plays the simulation test screens can stage; PitchPopup parses its button names into it.
	/// </summary>
	public enum TestCommand {
		Hit,
		Looking,
		HBP,
		Swing,
		LookingSO,
		BB,
		Foul,
		Bunt,
		BuntMiss,
		BuntFoul,
		BuntB,
		SB,
	}
}
