/*
 * Attribute for enum fields that carries a page, a batter flag and a field name; GetAttribute
 * reads it back through the field named by the value's ToString.
 */
using System;
using System.Reflection;

namespace BRIDEREN
{
	[AttributeUsage(AttributeTargets.Field)]
	public class PlayerStatTypeInfoAttribute : Attribute
	{
		public int page;
		public bool isBatter;
		public string fieldName;

		public static PlayerStatTypeInfoAttribute GetAttribute<T>(T enumValue)
		{
			// Returns null when the field has no such attribute.
			return Attribute.GetCustomAttribute(typeof(T).GetField(enumValue.ToString()), typeof(PlayerStatTypeInfoAttribute)) as PlayerStatTypeInfoAttribute;
		}
	}
}
