/*
 * Plays the mixing result animation, showing the cards that were combined and the resulting
 * player's large card, then reveals the OK and detail buttons when the animation ends. Open stores
 * the players and optional reward, shows the layer and calls SetInfo, which hides the buttons,
 * fills three, four or five source slots and restarts the "MixerResult" clip.
 * PlayerMixerAnimationEnd receives OnCloseAction through Init in OnFirstShow and runs it when
 * MixerResultAniEnd is called. That callback shows the buttons again and, if a promote-guide
 * reward was passed, queues two tutorial messages. Escape closes the popup only after the buttons
 * are visible.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Valvador;
using UnityEngine;


namespace BRIDEREN
{
	/// <summary>
	/// Holds one callback, set by Init, and runs it when MixerResultAniEnd is called; the popup
	/// below passes its OnCloseAction here.
	/// </summary>
	public class PlayerMixerAnimationEnd : MonoBehaviour
	{
		Action action;

		public void Init(Action action)
		{
			this.action = action;
		}

		/// <summary>
		/// Does nothing if Init was never called, because action is still null.
		/// </summary>
		public void MixerResultAniEnd()
		{
			if(action != null)
			{
				action();
			}
		}

		/// <summary>
		/// Forwards the key unchanged to the shared SoundManager instance.
		/// </summary>
		public void PlaySound(string soundKey)
		{
			SoundManager.Instance.PlaySoundByKey(soundKey);
		}
	}

	public class PlayerMixerResultPopup : NGUIPopup
	{
		[SerializeField] Animator animator;
		[SerializeField] PlayerMixerAnimationEnd mixerAnimationEnd;

		List<Player> selectedPlayers;
		Player resultPlayer;
		GameObject okBtn;
		PromoteGuideReward promoteGuideReward;

		/// <summary>
		/// SetInfo reads all three fields, so they are stored before it runs; it also uses okBtn,
		/// which OnFirstShow assigns, so it relies on ShowLayer having run that first.
		/// </summary>
		public PopupState Open(Player resultPlayer, List<Player> selectedPlayers, PromoteGuideReward promoteGuideReward = null)
		{
			this.selectedPlayers = selectedPlayers;
			this.resultPlayer = resultPlayer;
			this.promoteGuideReward = promoteGuideReward;

			ShowLayer();
			SetInfo();
			return state;
		}

		/// <summary>
		/// The end-of-animation callback is wired once here, not on every Open.
		/// </summary>
		protected override void OnFirstShow()
		{
			okBtn = Find("OK");
			EventDelegate.Add(Find<UIButton>("DetailBtn").onClick, OnClick_DetailBtn);
			mixerAnimationEnd.Init(OnCloseAction);
		}

		/// <summary>
		/// Slot layout by count: 3 uses left, center and right; 4 uses top, left, right and bottom
		/// with center hidden; any other count fills all five slots and reads indices 0 to 4, so it
		/// needs at least five players. With four players, selectedPlayers[0] goes to the top slot
		/// and [3] to the bottom.
		/// </summary>
		void SetInfo()
		{
			GameObject sourceCardAni = Find("SourceCardAni");
			// Both buttons stay hidden until OnCloseAction turns them back on at the end of the
			// clip.
			okBtn.SetActive(false);
			Find("DetailBtn").SetActive(false);
			if(selectedPlayers.Count == 3)
			{
				sourceCardAni.Find("Slot_Left/Card").SetActive(true);
				sourceCardAni.Find("Slot_Center/Card").SetActive(true);
				sourceCardAni.Find("Slot_Right/Card").SetActive(true);
				sourceCardAni.Find("Slot_Top/Card").SetActive(false);
				sourceCardAni.Find("Slot_Bottm/Card").SetActive(false);

				sourceCardAni.Find<DataHolder>("Slot_Left/Card").Data = selectedPlayers[0];
				sourceCardAni.Find<DataHolder>("Slot_Center/Card").Data = selectedPlayers[1];
				sourceCardAni.Find<DataHolder>("Slot_Right/Card").Data = selectedPlayers[2];
			}
			else if(selectedPlayers.Count == 4)
			{
				sourceCardAni.Find("Slot_Left/Card").SetActive(true);
				sourceCardAni.Find("Slot_Center/Card").SetActive(false);
				sourceCardAni.Find("Slot_Right/Card").SetActive(true);
				sourceCardAni.Find("Slot_Top/Card").SetActive(true);
				sourceCardAni.Find("Slot_Bottm/Card").SetActive(true);

				sourceCardAni.Find<DataHolder>("Slot_Top/Card").Data = selectedPlayers[0];
				sourceCardAni.Find<DataHolder>("Slot_Left/Card").Data = selectedPlayers[1];
				sourceCardAni.Find<DataHolder>("Slot_Right/Card").Data = selectedPlayers[2];
				sourceCardAni.Find<DataHolder>("Slot_Bottm/Card").Data = selectedPlayers[3];
			}
			else
			{
				sourceCardAni.Find("Slot_Top/Card").SetActive(true);
				sourceCardAni.Find("Slot_Left/Card").SetActive(true);
				sourceCardAni.Find("Slot_Center/Card").SetActive(true);
				sourceCardAni.Find("Slot_Right/Card").SetActive(true);
				sourceCardAni.Find("Slot_Bottm/Card").SetActive(true);

				sourceCardAni.Find<DataHolder>("Slot_Top/Card").Data = selectedPlayers[0];
				sourceCardAni.Find<DataHolder>("Slot_Left/Card").Data = selectedPlayers[1];
				sourceCardAni.Find<DataHolder>("Slot_Center/Card").Data = selectedPlayers[2];
				sourceCardAni.Find<DataHolder>("Slot_Right/Card").Data = selectedPlayers[3];
				sourceCardAni.Find<DataHolder>("Slot_Bottm/Card").Data = selectedPlayers[4];
			}

			TextureStyles.LargePlayerCard(sourceCardAni.Find<UITexture>("BigCard"), resultPlayer);
			// Layer 0 from normalized time 0, so each Open restarts the clip rather than resuming
			// it.
			animator.Play("MixerResult", 0, 0);
		}

		void OnClick_DetailBtn()
		{
			UIManager.Instance.Popup<PlayerBigCardPopup>().Open(resultPlayer);
		}

		/// <summary>
		/// Reached through PlayerMixerAnimationEnd.MixerResultAniEnd when the result animation
		/// finishes.
		/// </summary>
		void OnCloseAction()
		{
			okBtn.SetActive(true);
			Find("DetailBtn").SetActive(true);

			if(promoteGuideReward != null)
            {
				StartCoroutine(Tutorial_MixerEnd());
			}
		}

		/// <summary>
		/// While the animation plays okBtn is inactive, so Escape is ignored until OnCloseAction
		/// has run.
		/// </summary>
		internal override void OnEscapePressed()
		{
			if (okBtn.activeInHierarchy)
			{
				OnResult(PopupResults.OK);
			}
		}

		/// <summary>
		/// Waits each frame while another scenario popup is active, then opens one, queues two
		/// happy-talk messages and finishes the sequence with AddEnd.
		/// </summary>
		IEnumerator Tutorial_MixerEnd()
		{
			while (Tutorial_ScenarioPopup.IsActive)
			{
				yield return null;
			}

			var tutorial = UIManager.Instance.Popup<Tutorial_ScenarioPopup>();
			tutorial.Open();

			Tutorial_MentData ment = new Tutorial_MentData();
			ment.type = TutorialMentType.Type_C;
			ment.ment = "tutorial_mixer_trigger_text08";
			ment.naviDatas.Add(new Tutorial_SpineData() { ani_name = "HappyTalk", loop = false });
			ment.naviDatas.Add(new Tutorial_SpineData() { ani_name = "HappyIdle", loop = true });
			tutorial.AddMent(ment);

			ment = new Tutorial_MentData();
			ment.type = TutorialMentType.Type_C;
			ment.ment = "tutorial_mixer_trigger_text09";
			ment.naviDatas.Add(new Tutorial_SpineData() { ani_name = "HappyTalk", loop = false });
			ment.naviDatas.Add(new Tutorial_SpineData() { ani_name = "HappyIdle", loop = true });
			tutorial.AddMent(ment);

			tutorial.AddEnd();
		}
	}
}
