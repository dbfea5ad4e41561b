namespace BRIDEREN {

	/// <summary>
	/// A sub-skill shown in a SubSkillShowData row. No caller reads a member.
	/// </summary>
	public class SubSkill {
	}
}
