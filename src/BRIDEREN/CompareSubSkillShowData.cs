/*
 * Sorts entries that have a subSkill ahead of those without, then triggered ahead of untriggered;
 * returning 0 leaves ties to List.Sort, which is not stable.
 */
using System.Collections.Generic;

namespace BRIDEREN
{
	public class CompareSubSkillShowData : IComparer<SubSkillShowData>
	{
		public int Compare(SubSkillShowData a, SubSkillShowData b)
		{
			if (a.subSkill == null && b.subSkill != null)
			{
				return 1;
			}
			if (a.subSkill != null && b.subSkill == null)
			{
				return -1;
			}
			if (!a.bTriggered && b.bTriggered)
			{
				return 1;
			}
			if (a.bTriggered && !b.bTriggered)
			{
				return -1;
			}
			return 0;
		}
	}
}
