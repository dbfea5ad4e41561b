namespace BRIDEREN {

	/// <summary>
	/// Reply of GET /players/{id}/skills/{id}/upgradeCost. No caller reads it, so it has no members.
	/// </summary>
	public class PlayerSkillCostContainer {
	}
}
