/*
 * Level metadata and extension methods that turn a NationalBattleLevel and a Prefecture into
 * effect, animation and title names. Each method casts the level to int and picks one of four
 * bands: 1-5, 6-10, 11-15, and everything else. The 6-10 band is split again by GetEastNWest, and
 * the 11-15 band uses the neighbor league index. IsPlayDownUpAnimation compares the boundary
 * numbers of two levels.
 */
using System;
using UnityEngine;

namespace BRIDEREN
{
	[AttributeUsage(AttributeTargets.Field)]
	public class NationalBattleLevelAttribute : Attribute
	{
		public string textureName;

		public int department;

		public int boundaryNum;
	}

	public class NationalBattleLevelInfo
	{
		[Valvador.LitJson.JsonProperty("lvl")]
		public NationalBattleLevel level;

		[Valvador.LitJson.JsonProperty("mpc")]
		public int minPointCondition;

		[Valvador.LitJson.JsonProperty("mgc")]
		public int minGameCount;

		[Valvador.LitJson.JsonProperty("mwr")]
		public int minWinRate;
	}

	public static class NationalBattleLevelUtils
	{
		public static string GetSearchEffectName(this NationalBattleLevel level, Prefecture prefecture)
		{
			int num = (int)level;
			string text = string.Empty;
			if (num >= 1 && num <= 5)
			{
				text = "fx_nb_national";
			}
			else if (num >= 6 && num <= 10)
			{
				// A GetEastNWest result of 0 selects the east name; any other value selects west.
				text = ((PrefectureExtensions.GetEastNWest(prefecture) != 0) ? "fx_nb_west" : "fx_nb_east");
			}
			else if (num >= 11 && num <= 15)
			{
				// e.g. level 12 with neighbor index 3 gives fx_nb_neighbor_3.
				text = string.Format("fx_nb_neighbor_{0}", PrefectureExtensions.GetNeighborLeagueIndex(prefecture));
			}
			else
			{
				// Levels below 1 or above 15 land here and use the lowercased province enum name.
				text = string.Format("fx_nb_{0}", PrefectureExtensions.GetProvince(prefecture).ToString().ToLower());
			}
			return text;
		}

		public static string GetDefaultAnimationName(this NationalBattleLevel level, Prefecture prefecture)
		{
			int num = (int)level;
			string text = string.Empty;
			if (num >= 1 && num <= 5)
			{
				text = "National";
			}
			else if (num >= 6 && num <= 10)
			{
				text = ((PrefectureExtensions.GetEastNWest(prefecture) != 0) ? "West" : "East");
			}
			else if (num >= 11 && num <= 15)
			{
				text = string.Format("Neighbor {0}", PrefectureExtensions.GetNeighborLeagueIndex(prefecture));
			}
			else
			{
				// Same band rules as GetSearchEffectName, returning plain names instead of effect
				// names.
				text = PrefectureExtensions.GetProvince(prefecture).ToString().ToLower();
			}
			return text;
		}

		public static string GetTitleName(this NationalBattleLevel level, Prefecture prefecture)
		{
			int num = (int)level;
			string text = string.Empty;
			if (num >= 1 && num <= 5)
			{
				// Each band fills a different localized template with the level's department
				// number.
				text = string.Format(Localization.Get("national_level04"), level.GetDepartment());
			}
			else if (num >= 6 && num <= 10)
			{
				text = ((PrefectureExtensions.GetEastNWest(prefecture) != 0) ? string.Format(Localization.Get("national_level03_2"), level.GetDepartment()) : string.Format(Localization.Get("national_level03_1"), level.GetDepartment()));
			}
			else if (num >= 11 && num <= 15)
			{
				text = string.Format(Localization.Get("national_level02"), level.GetDepartment());
			}
			else
			{
				text = string.Format(Localization.Get("national_level01"), level.GetDepartment());
			}
			return text;
		}

		public static bool IsPlayDownUpAnimation(this NationalBattleLevel level, NationalBattleLevel targetLevel)
		{
			// Returns true when the two boundary numbers differ and false when they are equal.
			return !level.GetBoundaryNum().Equals(targetLevel.GetBoundaryNum());
		}
	}
}
