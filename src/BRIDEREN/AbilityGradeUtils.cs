/*
 * Extension that gets an AbilityGrade's display text through a TextAttribute lookup.
 */
namespace BRIDEREN
{
	public static class AbilityGradeUtils
	{
		public static string GetText(this AbilityGrade abilityGrade)
		{
			return TextAttribute.GetText<AbilityGrade>(abilityGrade);
		}
	}
}
