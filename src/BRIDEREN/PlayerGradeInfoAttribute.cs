/*
 * Per-grade limits attached to enum members; GetAttribute reads them by the member name of the
 * value and gives null when the member has none.
 */
using System;

namespace BRIDEREN {
	[AttributeUsage(AttributeTargets.Field)]
	public class PlayerGradeInfoAttribute : Attribute {
		public int MaxLevel;
		public int MaxSkillSlot;
		public int MaxLimitBreak;

		public static PlayerGradeInfoAttribute GetAttribute<T>(T enumValue) {
			return Attribute.GetCustomAttribute(typeof(T).GetField(enumValue.ToString()), typeof(PlayerGradeInfoAttribute)) as PlayerGradeInfoAttribute;
		}
	}
}
