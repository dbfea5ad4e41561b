/*
 * Confirms a rarity upgrade by showing the current player beside the origin it would become, with
 * PP and five abilities each shown before and after. Open looks up that origin from the player's
 * gradeupId before SetInfo and SetPlayerStats read it.
 */
using Valvador;
using UnityEngine;

namespace BRIDEREN
{
	public class PlayerRarityUpConfirmPopup : NGUIPopup
	{
		Player targetPlayer;
		PlayerOrigin gradeUpOrigin;

		public PopupState Open(Player targetPlayer)
		{
			this.targetPlayer = targetPlayer;
			gradeUpOrigin = CommonData.FindPlayerOrigin(targetPlayer.PlayerOrigin.gradeupId);
			ShowLayer();
			SetInfo();
			return state;
		}

		protected override void OnFirstShow()
		{
			
		}

		void SetInfo()
		{
			Find<DataHolder>("Info/BeforeCard").Data = targetPlayer;
			Find<DataHolder>("Info/ReusltCard").Data = gradeUpOrigin;
			SetPlayerStats();
		}

		/// <summary>
		/// Main labels show the upgraded origin's values and their Prev children show the current
		/// player's, both formatted with thousands separators.
		/// </summary>
		void SetPlayerStats()
		{
			GameObject obj = Find("Info/PlayerStats");
			obj.Find<UILabel>("NextPP").text = gradeUpOrigin.GetPP().ToString("N0");
			obj.Find<UILabel>("NextPP/PrevPP").text = targetPlayer.GetPP().ToString("N0");

			var abilityTypes = PlayerAbilityTypeUtils.AllAbilities(gradeUpOrigin.mainPosition);
			// Only the first five abilities are shown, ordered for the target origin's main
			// position, so that list must hold at least five entries.
			for (int index = 0; index < 5; index++)
			{
				PlayerAbilityType type = abilityTypes[index];
				var prevAbility = PlayerAbilityTypeUtils.GetValue(type, targetPlayer.playerAbility);
				var nextAbility = PlayerAbilityTypeUtils.GetValue(type, gradeUpOrigin.defaultAbility);

				obj.Find<UILabel>("Ability_{0}/Name", index).text = I18nUtils.ToLocalizedString(type);
				obj.Find<UILabel>("Ability_{0}", index).text = nextAbility.ToString("N0");
				obj.Find<UILabel>("Ability_{0}/PrevStat", index).text = prevAbility.ToString("N0");
			}
		}
	}
}
