/*
 * Extension methods that give a PlayerGrade's code, text and limits from the attributes on its
 * enum member. The three limit getters dereference the attribute directly, so any grade they are
 * called for must carry a PlayerGradeInfoAttribute, or the call throws NullReferenceException.
 */
using Valvador;

namespace BRIDEREN {
	public static class PlayerGradeUtils {
		public static string GetCode(this PlayerGrade grade) {
			return CodeAttribute.GetCode(grade);
		}

		public static string GetText(this PlayerGrade grade) {
			return TextAttribute.GetText(grade);
		}

		public static int GetMaxLevel(this PlayerGrade grade) {
			return PlayerGradeInfoAttribute.GetAttribute<PlayerGrade>(grade).MaxLevel;
		}

		public static int GetMaxSkillSlot(this PlayerGrade grade) {
			return PlayerGradeInfoAttribute.GetAttribute<PlayerGrade>(grade).MaxSkillSlot;
		}

		public static int GetMaxLimitBreakCount(this PlayerGrade grade) {
			return PlayerGradeInfoAttribute.GetAttribute<PlayerGrade>(grade).MaxLimitBreak;
		}
	}
}
