/*
 * Confirms a training and shows its cost, or "FREE" when it is opened with a guide reward. In the
 * guide case, Open also starts a tutorial coroutine. It waits for any scenario popup that is
 * already open, queues one message, and then makes the user touch OK.
 */
using System.Collections.Generic;
using Valvador;
using System.Collections;

namespace BRIDEREN
{
    public class PlayerTrainingConfirmPopup : NGUIPopup
    {
		private int amount;
		/// <summary>
		/// Non-null only in the tutorial case. It switches the cost label to FREE.
		/// </summary>
		private PromoteGuideReward promoteGuideReward;

	    public PlayerTrainingConfirmPopup()
	    {
	    }

	    public PopupState Open(int amount, PromoteGuideReward promoteGuideReward = null)
	    {
		    this.amount = amount;
		    this.promoteGuideReward = promoteGuideReward;

            ShowLayer();

		    if (promoteGuideReward != null)
		    {
				StartCoroutine(Tutorial_Training());			    
		    }

		    return this.state;
		}

		protected override void OnShow()
		{
			// N0 adds group separators and drops decimals, so 12000 shows as "12,000" in a culture
			// that groups with commas.
			this.Find<UILabel>("Info/Amount").text = this.promoteGuideReward == null ? amount.ToString("N0") : "FREE";
		}

		private IEnumerator Tutorial_Training()
		{
			while (Tutorial_ScenarioPopup.IsActive)
			{
				yield return null;
			}

			Tutorial_ScenarioPopup tutorial = UIManager.Instance.Popup<Tutorial_ScenarioPopup>();
			tutorial.Open();

			Tutorial_MentData data = new Tutorial_MentData();
			data.type = TutorialMentType.Type_A;
			data.ment = "tutorial_playerTraining_trigger_text09";
			data.naviDatas.Add(new Tutorial_SpineData { ani_name = "NormalTalk", loop = false });
			data.naviDatas.Add(new Tutorial_SpineData { ani_name = "Idle", loop = true });
			tutorial.AddMent(data);

			// The tutorial step waits for a touch on the OK button's collider.
			tutorial.AddTouch(this.Find<UnityEngine.BoxCollider>("Info/Frame/OK"));

			tutorial.AddEnd();
		}
	}
}
