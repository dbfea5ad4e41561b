/*
 * Tags ClanSortType enum fields with a localization key. GetLocalizationKey finds the field named
 * by the value through reflection and returns its attribute's key. A field without the attribute
 * makes attr null, so reading the key throws.
 */
using System;

namespace BRIDEREN
{
	[AttributeUsage(AttributeTargets.Field)]
	public class ClanSortTypeAttribute : Attribute
	{
		public string localizationKey;
		public int localizationLastIndexIntValue;
	}

	public static class ClanSortTypeExtensions
	{
		static ClanSortTypeAttribute GetAttribute(ClanSortType sortType)
		{
			return System.Attribute.GetCustomAttribute(typeof(ClanSortType).GetField(sortType.ToString()), typeof(ClanSortTypeAttribute)) as ClanSortTypeAttribute;
		}

		public static string GetLocalizationKey(this ClanSortType sortType)
		{
			ClanSortTypeAttribute attr = GetAttribute(sortType);
			return attr.localizationKey;
		}
	}
}
