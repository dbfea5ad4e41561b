/*
 * Fills a skill list popup with the material player's skill data, showing the Empty marker when
 * there are none, and then shows it.
 */
using Valvador;
using UnityEngine;

namespace BRIDEREN
{
	public class PlayerTransferSkillDetailPopup : NGUIPopup
	{
		public PopupState Open(Player materialPlayer)
		{
			SetInfo_Skill(materialPlayer);
			return ShowPopup();
		}

		protected override void OnFirstShow()
		{
		}

		private void SetInfo_Skill(Player materialPlayer)
		{
			//스킬리스트
			var go = Find("Info/SkillList");
			var skillList = materialPlayer.GetPlayerSkillDatas();
			UIUtils.Find(go, "Empty").SetActive(skillList.Count == 0);
			UIUtils.Find<DataHolder>(go, "Scroll/Data").Data = skillList;
		}
	}
}
