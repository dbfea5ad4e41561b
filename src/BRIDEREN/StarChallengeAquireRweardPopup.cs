/*
 * Shows the items earned for a star challenge reward, with a fade and scale intro. After the
 * intro, the item icons' effects are switched on. The first time an account gets a stage-perfect
 * or round-star reward, a short tutorial scenario is queued. A PlayerPrefs key holding that
 * account's authId marks the tutorial as already seen. FinalStage rewards never trigger a tutorial
 * here.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Valvador;

namespace BRIDEREN
{
	public class StarChallengeAquireRweardPopup : NGUIPopup
	{
		[SerializeField]private TweenAlpha	tweenAlpha;
		[SerializeField]private TweenScale	tweenScale;
		/// <summary>
		/// This one value sets both tween lengths and the wait before the icon effects turn on.
		/// </summary>
		[SerializeField]private float				duration = 0.5f;

		private StarChallengeRewardType rewardType;
		private List<Item>	rewards;

		public PopupState Open(StarChallengeRewardType rewardType, List<Item> rewards)
		{
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySoundByKey("STAR_REWARD_POPUP");
			
			this.rewardType	= rewardType;
			this.rewards = rewards;
			
			ShowPopup();
			
			// A missing key reads as an empty string, which never equals authId, so each tutorial
			// runs once per account on a device. At most one tutorial runs per open.
			if (rewardType == StarChallengeRewardType.StagePerfect && PlayerPrefs.GetString(string.Format("Tutorial_StagePerfect_{0}", CommonData.user.authId), string.Empty) != CommonData.user.authId)
			{
				// 스테이지 퍼펙트 튜토리얼
				Tutorial_StagePerfect();
			}
			else if (rewardType == StarChallengeRewardType.RoundGetStar && PlayerPrefs.GetString(string.Format("Tutorial_RoundStar_{0}", CommonData.user.authId), string.Empty) != CommonData.user.authId)
			{
				// 라운드 별 보너스 튜토리얼
				Tutorial_RoundStar();
			}

			StartCoroutine(SetInfo());
			
			return state;
		}

		protected override void OnFirstShow()
		{
			// The render callback and press listener are attached once, on first show, so
			// reopening does not add duplicate listeners.
			Find<DataGridPanel>("Info/List/Scroll/Data").RenderItem = OnRender_Item;
			Find<DataGridPanel>("Info/List/Scroll/Data").AddChildEventListener(new DataEvents { OnPress = NPBUIManager.Instance.OnPress_ItemInfo});
		}
		
		/// <summary>
		/// Resets the tweens whenever the popup is hidden, so the next open plays the intro from
		/// the start.
		/// </summary>
		private void OnDisable()
		{
			tweenAlpha.ResetToBeginning();
			tweenScale.ResetToBeginning();
		}

		/// <summary>
		/// Sets the title and binds the rewards, then restarts both tweens with the shared
		/// duration. It waits that same duration before redrawing, so with duration 0.5 the icon
		/// effects come on half a second after the intro starts.
		/// </summary>
		private IEnumerator SetInfo()
		{
			Find<UILabel>("Info/RewardType").text = GetRewardTypeName();
			
			Find<DataHolder>("Info/List/Scroll/Data").Data = rewards;
			
			tweenAlpha.ResetToBeginning();
			tweenScale.ResetToBeginning();
			
			tweenAlpha.duration = duration;
			tweenScale.duration = duration;
			
			tweenAlpha.PlayForward();
			tweenScale.PlayForward();
			
			yield return new WaitForSeconds(duration);

			Find<DataGridPanel>("Info/List/Scroll/Data").Redraw(OnRedraw_Item);
		}

		/// <summary>
		/// Any reward type not listed here gets an empty title.
		/// </summary>
		private string GetRewardTypeName()
		{
			switch (rewardType)
			{
				case StarChallengeRewardType.FinalStage:
						return Localization.Get("StarChallenge_Reward_popup_text03");
					case StarChallengeRewardType.RoundGetStar:
						return Localization.Get("StarChallenge_Reward_popup_text02");
					case StarChallengeRewardType.StagePerfect:
						return Localization.Get("StarChallenge_Reward_popup_text01");
			}

			return string.Empty;
		}

		/// <summary>
		/// Rows whose item id has no ItemData are left unfilled. The amount uses N0 grouping, so
		/// 12000 shows as 12,000 under an English culture.
		/// </summary>
		private void OnRender_Item(GameObject go, object value)
		{
			Item item = (Item) value;
			ItemData itemdata = CommonData.gameData.GetItemData(item.id);

			if (itemdata != null)
			{
				UIUtils.Find<UILabel>(go, "Amount").text = item.amount.ToString("N0");
				UIUtils.Find(go, "Amount/Label").SetActive(false);
				TextureStyles.ItemIcon(UIUtils.Find<UITexture>(go, "Icon"), itemdata);
				UIUtils.Find<UILabel>(go, "Name").text = itemdata.Name;
			}
		}
		
		private void OnRedraw_Item(GameObject go, object value)
		{
			UIUtils.Find<EffectManager>(go, "Icon/Effect").Set(true);
		}

		/// <summary>
		/// The tutorial is marked as seen before it opens, so it won't repeat even if it is left
		/// partway. It queues two lines, each playing a one-shot talk animation and then a looping
		/// idle, and AddEnd closes the script.
		/// </summary>
		private void Tutorial_StagePerfect()
		{
			PlayerPrefs.SetString(string.Format("Tutorial_StagePerfect_{0}", CommonData.user.authId), CommonData.user.authId);

			Tutorial_ScenarioPopup popup = UIManager.Instance.Popup<Tutorial_ScenarioPopup>();

			popup.Open();
			
			Tutorial_MentData mentData = new Tutorial_MentData();
			{
				mentData.type = TutorialMentType.Type_C;
				mentData.ment = "tutorial_play_scenario_stage_perfect_text01";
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
				mentData.ment = "tutorial_play_scenario_stage_perfect_text02";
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

		/// <summary>
		/// Same pattern as the stage-perfect tutorial, with its own PlayerPrefs key and the
		/// round-star text keys.
		/// </summary>
		private void Tutorial_RoundStar()
		{
			PlayerPrefs.SetString(string.Format("Tutorial_RoundStar_{0}", CommonData.user.authId), CommonData.user.authId);
			
			Tutorial_ScenarioPopup popup = UIManager.Instance.Popup<Tutorial_ScenarioPopup>();

			popup.Open();
			
			Tutorial_MentData mentData = new Tutorial_MentData();
			{
				mentData.type = TutorialMentType.Type_C;
				mentData.ment = "tutorial_play_scenario_round_star_text01";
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
				mentData.ment = "tutorial_play_scenario_round_star_text02";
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
