/*
 * Plays the final stage victory sequence. A celebration effect runs for two seconds. On an
 * account's first final-stage clear, a three-line tutorial then runs, and the code waits for it to
 * close. Next, the reward popup opens, and the Next button shows only after that popup closes.
 * Next, or Escape once allowed, loads the StarChallenge level with its StarChallengeView.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Valvador;

namespace BRIDEREN
{
	public class StarChallengeFinalStageVictoryPopup : NGUIPopup
	{
		private List<Item>	rewards;
		/// <summary>
		/// Set only after the reward popup closes. Until then, Escape does nothing.
		/// </summary>
		private bool bShowEnd;
		public PopupState Open(List<Item> rewards)
		{
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySoundByKey("LEAGUE_SEASON_CHAMPIONSHIP");
			
			this.rewards = rewards;
			bShowEnd = false;
			ShowPopup();
			
			StartCoroutine(SetInfo());
			
			return state;
		}

		protected override void OnFirstShow()
		{
			EventDelegate.Add(Find<UIButton>("NextBtn").onClick, OnClick_NextBtn);	
		}

		protected override void OnShow()
		{
			// The effect is cleared on show, and SetInfo switches it back on for the celebration.
			Find<EffectManager>("Effect").Set(false);
		}

		private IEnumerator SetInfo()
		{
			Find<EffectManager>("Effect").Set(true);
			// Next stays hidden until the reward popup closes, so the player can't leave before
			// seeing the rewards.
			Find("NextBtn").SetActive(false);
			
			yield return new WaitForSeconds(2f);
			
			if (PlayerPrefs.GetString(string.Format("Tutorial_FinalStageClear_{0}", CommonData.user.authId), string.Empty) != CommonData.user.authId)
			{
				Tutorial_FinalStageClear();
				
				// The code polls each frame while any tutorial scenario is active, so the reward
				// popup never opens on top of it.
				while (Tutorial_ScenarioPopup.IsActive)
				{
					yield return null;
				}
			}
			
			PopupState popup = UIManager.Instance.Popup<StarChallengeAquireRweardPopup>().Open(StarChallengeRewardType.FinalStage, rewards);
			
			popup.OnClose = (p) =>
			{
				Find("NextBtn").SetActive(true);
				bShowEnd = true;

			};
		}

		private void OnClick_NextBtn()
		{
			LoadingParam_StarChallenge starChallengeLoadingParam = new LoadingParam_StarChallenge();
			starChallengeLoadingParam.viewName = "StarChallengeView";

			UIManager.Instance.LoadLevel("StarChallenge", starChallengeLoadingParam.viewName, starChallengeLoadingParam);
		}

		internal override void OnEscapePressed()
		{
			if ( bShowEnd == true )
				OnClick_NextBtn();
		}
		/// <summary>
		/// The tutorial is marked as seen before it opens, so it runs once per account on a device.
		/// It queues three lines: the first uses the happy animations, the other two the curious
		/// ones, each a one-shot talk followed by a looping idle.
		/// </summary>
		private void Tutorial_FinalStageClear()
		{
			PlayerPrefs.SetString(string.Format("Tutorial_FinalStageClear_{0}", CommonData.user.authId), CommonData.user.authId);

			Tutorial_ScenarioPopup popup = UIManager.Instance.Popup<Tutorial_ScenarioPopup>();

			popup.Open();
			
			Tutorial_MentData mentData = new Tutorial_MentData();
			{
				mentData.type = TutorialMentType.Type_C;
				mentData.ment = "tutorial_play_scenario_boss_clear_text01";
				mentData.naviDatas.Add( new Tutorial_SpineData()
				{
					ani_name	=	"HappyTalk",
					loop		=	false
				});
				
				mentData.naviDatas.Add( new Tutorial_SpineData()
				{
					ani_name	=	"HappyIdle",
					loop		=	true
				});

				popup.AddMent(mentData);
			}
			mentData = new Tutorial_MentData();
			{
				mentData.type = TutorialMentType.Type_C;
				mentData.ment = "tutorial_play_scenario_boss_clear_text02";
				mentData.naviDatas.Add( new Tutorial_SpineData()
				{
					ani_name	=	"CuriousTalk",
					loop		=	false
				});
				
				mentData.naviDatas.Add( new Tutorial_SpineData()
				{
					ani_name	=	"CuriousIdle",
					loop		=	true
				});

				popup.AddMent(mentData);
			}
			mentData = new Tutorial_MentData();
			{
				mentData.type = TutorialMentType.Type_C;
				mentData.ment = "tutorial_play_scenario_boss_clear_text03";
				mentData.naviDatas.Add( new Tutorial_SpineData()
				{
					ani_name	=	"CuriousTalk",
					loop		=	false
				});
				
				mentData.naviDatas.Add( new Tutorial_SpineData()
				{
					ani_name	=	"CuriousIdle",
					loop		=	true
				});

				popup.AddMent(mentData);
			}

			popup.AddEnd();
		}
	}
}
