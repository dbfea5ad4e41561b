/*
 * Plays the closing lines of the scenario tutorial, then advances the tutorial step. Open shows
 * the layer, starts SetInfo and sends the tutorial-finish Adjust event. SetInfo queues two lines
 * in Tutorial_ScenarioPopup and waits until that popup is no longer active. It then posts the next
 * step and only afterwards reveals the close button, which OnShow hides.
 */
using System.Collections;
using System.Collections.Generic;
using Valvador;
using UnityEngine;

namespace BRIDEREN
{
	public class Tutorial_ScenarioCompletePopup : NGUIPopup
	{
		public PopupState Open()
		{
			ShowLayer();

			StartCoroutine(SetInfo());

			SingletonMonoBehaviour<SdkManager>.Instance.SendAdjustEvent(SdkManager.AdjustEventKey_Tutorial_Finish);

			return state;
		}

		protected override void OnShow()
		{
			Find("Info/Close").SetActive(false);
		}

		private IEnumerator SetInfo()
		{
			Tutorial_ScenarioPopup tutorial = UIManager.Instance.Popup<Tutorial_ScenarioPopup>();
			tutorial.Open();

			Tutorial_MentData mentData = new Tutorial_MentData();
			mentData.type = TutorialMentType.Type_B;
			mentData.ment = "tutorial_scenario_Reward_text01";
			// Each line plays SmileTalk once, then settles into a looping SmileIdle.
			mentData.naviDatas.Add(new Tutorial_SpineData() { ani_name = "SmileTalk", loop = false });
			mentData.naviDatas.Add(new Tutorial_SpineData() { ani_name = "SmileIdle", loop = true });
			tutorial.AddMent(mentData);

			mentData = new Tutorial_MentData();
			mentData.type = TutorialMentType.Type_B;
			mentData.ment = "tutorial_scenario_Reward_text02";
			mentData.naviDatas.Add(new Tutorial_SpineData() { ani_name = "SmileTalk", loop = false });
			mentData.naviDatas.Add(new Tutorial_SpineData() { ani_name = "SmileIdle", loop = true });
			tutorial.AddMent(mentData);

			tutorial.AddEnd();

			while (Tutorial_ScenarioPopup.IsActive)
			{
				yield return null;
			}

			yield return StartCoroutine(NPBUIManager.Instance.PostNextTutorialStep(null));

			Find("Info/Close").SetActive(true);
		}
	}
}
