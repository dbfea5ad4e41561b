/*
 * Lists an owned player's max-level extension buffs under the extended current and total max
 * level. Each row is drawn in its applied or not-applied form.
 */
using System.Collections.Generic;
using Valvador;

namespace BRIDEREN
{
	public class PlayerLevelExpandMissionPopup : NGUIPopup
	{
		#region Variables
		private Player player;
		#endregion

		#region Public
		/// <summary>
		/// OnShow reads this player directly, so it must be non-null.
		/// </summary>
		public PopupState Open(Player player)
		{
			this.player = player;

			return ShowPopup();
		}
		#endregion

		#region UI Events
		protected override void OnFirstShow()
		{
			this.Find<DataGridPanel>("Info/List/Scroll/Data").RenderItem = OnRedner_Mission;
		}

		protected override void OnShow()
		{
			SpriteStyles.PlayerGradeMark(this.Find<UISprite>("Info/Grade"), this.player.PlayerOrigin);
			this.Find<UILabel>("Info/CurLevel").text = this.player.GetCurrentExtendMaxLevel().ToString();
			this.Find<UILabel>("Info/MaxLevel").text = string.Format("/{0}", this.player.GetTotalExtendMaxLevel());

			this.Find<DataHolder>("Info/List/Scroll/Data").Data = this.player.maxLevelBuffs;
		}

		/// <summary>
		/// Both On and Off variants get the same text, and only one is shown depending on the
		/// buff's apply flag.
		/// </summary>
		void OnRedner_Mission(UnityEngine.GameObject go, object value)
		{
			PlayerMaxLevelBuffInfo playerMaxLevelBuffInfo = (PlayerMaxLevelBuffInfo)value;

			go.Find<UILabel>("On/Desc").text = playerMaxLevelBuffInfo.Desc;
			go.Find<UILabel>("On/AddLevel").text = string.Format("+{0}", playerMaxLevelBuffInfo.addMaxLevel);

			go.Find<UILabel>("Off/Desc").text = playerMaxLevelBuffInfo.Desc;
			go.Find<UILabel>("Off/AddLevel").text = string.Format("+{0}", playerMaxLevelBuffInfo.addMaxLevel);

			go.Find("On").SetActive(playerMaxLevelBuffInfo.apply);
			go.Find("Off").SetActive(!playerMaxLevelBuffInfo.apply);
		}
		#endregion
	}
}
