/*
 * Display entry for a sub-skill, ordered by CompareSubSkillShowData on subSkill and bTriggered.
 */
namespace BRIDEREN
{
	public class SubSkillShowData
	{
		public bool bTriggered;

		public bool isBatter;

		public SubSkill subSkill;
	}
}
