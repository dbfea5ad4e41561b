using System;
using System.Reflection;

namespace BRIDEREN
{
	/// <summary>
	/// 클랜 멤버 정렬 타입의 속성을 정의하는 속성 클래스.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field)]
	public class ClanMemberSortTypeAttribute : Attribute
	{
		/// <summary>
		/// 로컬리제이션 키.
		/// </summary>
		public string localizationKey;
	}

	/// <summary>
	/// ClanMemberSortType을 확장한 정적 ClanMemberSortExtensions 클래스.
	/// </summary>
	public static class ClanMemberSortExtensions
	{
		/// <summary>
		/// 정렬 타입을 통해 ClanMemberSortTypeAttribute 객체 반환.
		/// </summary>
		/// <param name="sortType">클랜 멤버 정렬 타입.</param>
		/// <returns>ClanMemberSortTypeAttribute 객체</returns>
		private static ClanMemberSortTypeAttribute GetAttribute(ClanMemberSortType sortType)
		{
			// The lookup goes by the enum member's name, so a value that is not a declared member
			// (a cast integer or a combined flag) finds no field.
			var fieldInfo = typeof(ClanMemberSortType).GetField(sortType.ToString());
			return Attribute.GetCustomAttribute(fieldInfo, typeof(ClanMemberSortTypeAttribute)) as ClanMemberSortTypeAttribute;
		}

		/// <summary>
		/// 로컬리제이션 키 반환.
		/// </summary>
		/// <param name="sortType">클랜 멤버 정렬 타입.</param>
		/// <returns>로컬리제이션 키 문자열.</returns>
		public static string GetLocalizationKey(this ClanMemberSortType sortType)
		{
			// Every sort type used here must carry ClanMemberSortTypeAttribute; without it attr is
			// null and reading the key throws.
			var attr = GetAttribute(sortType);
			return attr.localizationKey;
		}
	}
}
