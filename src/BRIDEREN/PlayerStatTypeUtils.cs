/*
 * Extension methods that return the attribute values of each PlayerStatType, repeating the
 * reflection lookup on every call; each one requires the enum field to carry
 * PlayerStatTypeInfoAttribute.
 */
namespace BRIDEREN
{
	public static class PlayerStatTypeUtils
	{
		public static int GetPage(this PlayerStatType type)
		{
			return PlayerStatTypeInfoAttribute.GetAttribute(type).page;
		}

		public static bool IsBatter(this PlayerStatType type)
		{
			return PlayerStatTypeInfoAttribute.GetAttribute(type).isBatter;
		}

		public static string GetFieldName(this PlayerStatType type)
		{
			return PlayerStatTypeInfoAttribute.GetAttribute(type).fieldName;
		}
	}
}
