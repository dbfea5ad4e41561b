/*
 * Splits growth types into batter and pitcher sets, selected once into static arrays, and maps
 * each type to its ability type. GetPlayerAbilityType calls .Value, so a type without the
 * attribute throws InvalidOperationException.
 */
using System;
using Valvador;

namespace BRIDEREN {
	public static class PlayerGrowthTypeUtils {
		public static readonly PlayerGrowthType[] BatterGrowthTypes = BatterAttribute.Select<PlayerGrowthType>();
		public static readonly PlayerGrowthType[] PitcherGrowthTypes = PitcherAttribute.Select<PlayerGrowthType>();

		public static bool IsBatterGrowthType(this PlayerGrowthType type) {
			return (Array.IndexOf(BatterGrowthTypes, type) >= 0);
		}

		public static bool IsPitcherGrowthType(this PlayerGrowthType type) {
			return (Array.IndexOf(PitcherGrowthTypes, type) >= 0);
		}

		public static PlayerAbilityType GetPlayerAbilityType(this PlayerGrowthType type) {
			return PlayerAbilityTypeAttribute.GetPlayerAbilityType(type).Value;
		}
	}
}
