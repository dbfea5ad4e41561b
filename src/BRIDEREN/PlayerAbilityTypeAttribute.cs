/*
 * Tags enum members with a PlayerAbilityType; GetPlayerAbilityType reads the tag by reflecting on
 * the member named by the value and returns null for an untagged member.
 */
using System;
using Valvador;

namespace BRIDEREN {
	[AttributeUsage(AttributeTargets.Field)]

	public class PlayerAbilityTypeAttribute : Attribute {
		public PlayerAbilityTypeAttribute(PlayerAbilityType abilityName) {
			AbilityType = abilityName;
		}

		public PlayerAbilityType AbilityType {
			get;
			private set;
		}

		public static PlayerAbilityType? GetPlayerAbilityType<T>(T enumValue) {
			var attribute = Attribute.GetCustomAttribute(typeof(T).GetField(enumValue.ToString()), typeof(PlayerAbilityTypeAttribute)) as PlayerAbilityTypeAttribute;
			if (attribute == null) return null;
			return attribute.AbilityType;
		}
	}
}
