/*
 * Extension methods that map a PlayerAbilityType to the matching PlayerAbility field, to its
 * display text and tooltip, and to its batter or pitcher side. The two static arrays are filled
 * once when the class is first used, from what BatterAttribute and PitcherAttribute select, and
 * AllAbilities and the IsBatterAbility and IsPitcherAbility checks all read them. GetValue,
 * SetValue and AddValue switch over the same ten types, so a new ability type needs a case in each
 * of them.
 */
using System;
using Valvador;

namespace BRIDEREN {
	public static class PlayerAbilityTypeUtils {
		public static readonly PlayerAbilityType[] BatterAbilities = BatterAttribute.Select<PlayerAbilityType>();
		public static readonly PlayerAbilityType[] PitcherAbilities = PitcherAttribute.Select<PlayerAbilityType>();

		/// <summary>
		/// Returns the shared static array itself, so a caller that writes into it changes the list
		/// for every later caller.
		/// </summary>
		public static PlayerAbilityType[] AllAbilities(Position position) {
			return PositionUtils.IsBatter(position) ? BatterAbilities : PitcherAbilities;
		}

		/**
		   * 野手アビリティかどうか
		   * 
		   * @return 野手アビリティならtrue
		   */
		public static bool IsBatterAbility(this PlayerAbilityType name) {
			// Linear search through the array; a type in neither list gives false from both
			// checks.
			return (Array.IndexOf(BatterAbilities, name) >= 0);
		}

		/**
		   * 投手アビリティかどうか
		   * 
		   * @return 投手アビリティならtrue
		   */
		public static bool IsPitcherAbility(this PlayerAbilityType name) {
			return (Array.IndexOf(PitcherAbilities, name) >= 0);
		}

		/// <summary>
		/// Display text comes from the TextAttribute on the enum member.
		/// </summary>
		public static string GetText(this PlayerAbilityType name) {
			return TextAttribute.GetText(name);
		}

		/**
		   * PlayerAbilityから、現在のアビリティ値を返す.
		   * 
		   * @param ability
		   * 
		   * @return 現在のアビリティの値
		   */
		public static int GetValue(this PlayerAbilityType name, PlayerAbility ability) {
			// A type without a case returns 0 rather than throwing.
			switch (name) {
			case PlayerAbilityType.CONTACT:
				return ability.contact;
			case PlayerAbilityType.POWER:
				return ability.power;
			case PlayerAbilityType.EYE:
				return ability.eye;
			case PlayerAbilityType.RUNNING:
				return ability.running;
			case PlayerAbilityType.B_FIELDING:
				return ability.batterFielding;
			case PlayerAbilityType.CONTROL:
				return ability.control;
			case PlayerAbilityType.MOVEMENT:
				return ability.movement;
			case PlayerAbilityType.OFFSPEED:
				return ability.offspeed;
			case PlayerAbilityType.P_FIELDING:
				return ability.pitcherFielding;
			case PlayerAbilityType.STAMINA:
				return ability.stamina;

			default:
				return 0;
			}
		}

		/**
		   * PlayerAbilityに、アビリティ値を設定する
		   * 
		   * @param ability
		   * @param value 設定するアビリティの値
		   */
		public static void SetValue(this PlayerAbilityType name, PlayerAbility ability, int value) {
			// A type without a case leaves the ability unchanged.
			switch (name) {
			case PlayerAbilityType.CONTACT:
				ability.contact = value;
				break;
			case PlayerAbilityType.POWER:
				ability.power = value;
				break;
			case PlayerAbilityType.EYE:
				ability.eye = value;
				break;
			case PlayerAbilityType.RUNNING:
				ability.running = value;
				break;
			case PlayerAbilityType.B_FIELDING:
				ability.batterFielding = value;
				break;
			case PlayerAbilityType.CONTROL:
				ability.control = value;
				break;
			case PlayerAbilityType.MOVEMENT:
				ability.movement = value;
				break;
			case PlayerAbilityType.OFFSPEED:
				ability.offspeed = value;
				break;
			case PlayerAbilityType.P_FIELDING:
				ability.pitcherFielding = value;
				break;
			case PlayerAbilityType.STAMINA:
				ability.stamina = value;
				break;
			}
		}

		/**
		   * PlayerAbilityに、アビリティ値を登録（加算）する
		   * 
		   * @param ability
		   * @param value
		   */
		public static void AddValue(this PlayerAbilityType name, PlayerAbility ability, int value) {
			// Adds to the current value; a type without a case is ignored, as in SetValue.
			switch (name) {
			case PlayerAbilityType.CONTACT:
				ability.contact += value;
				break;
			case PlayerAbilityType.POWER:
				ability.power += value;
				break;
			case PlayerAbilityType.EYE:
				ability.eye += value;
				break;
			case PlayerAbilityType.RUNNING:
				ability.running += value;
				break;
			case PlayerAbilityType.B_FIELDING:
				ability.batterFielding += value;
				break;
			case PlayerAbilityType.CONTROL:
				ability.control += value;
				break;
			case PlayerAbilityType.MOVEMENT:
				ability.movement += value;
				break;
			case PlayerAbilityType.OFFSPEED:
				ability.offspeed += value;
				break;
			case PlayerAbilityType.P_FIELDING:
				ability.pitcherFielding += value;
				break;
			case PlayerAbilityType.STAMINA:
				ability.stamina += value;
				break;
			}
		}

		public static int GetValue(this PlayerAbility ability, PlayerAbilityType name) {
			// Same lookup with the arguments reversed, for calls of the form
			// ability.GetValue(type).
			return name.GetValue(ability);
		}

		public static string GetTooltipDescription(this PlayerAbilityType name) {
			// Each case returns the localized text for its key; a type without a case gets an
			// empty string.
			switch (name) {
			case PlayerAbilityType.CONTACT:
				return Localization.Get("bigCard_ToolTip_batter_contact");
			case PlayerAbilityType.POWER:
				return Localization.Get("bigCard_ToolTip_batter_power");
			case PlayerAbilityType.EYE:
				return Localization.Get("bigCard_ToolTip_batter_eye");
			case PlayerAbilityType.RUNNING:
				return Localization.Get("bigCard_ToolTip_batter_running");
			case PlayerAbilityType.B_FIELDING:
				return Localization.Get("bigCard_ToolTip_batter_fielding");

			case PlayerAbilityType.CONTROL:
				return Localization.Get("bigCard_ToolTip_pitcher_control");
			case PlayerAbilityType.MOVEMENT:
				return Localization.Get("bigCard_ToolTip_pitcher_movement");
			case PlayerAbilityType.OFFSPEED:
				return Localization.Get("bigCard_ToolTip_pitcher_offSpeed");
			case PlayerAbilityType.P_FIELDING:
				return Localization.Get("bigCard_ToolTip_fielding");
			case PlayerAbilityType.STAMINA:
				return Localization.Get("bigCard_ToolTip_stamina");
			}
			return string.Empty;
		}
	}
}
