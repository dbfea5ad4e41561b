/*
 * Shows the game mode selection screen. It gets a ModeBridge response from the server, builds
 * event badge lists for the StarChallenge and NationalChallenge entries, and plays the lock and
 * unlock states of the entries. CheckUnLock sets the RealtimeCommandBattle entry at once, then
 * runs the NB and OF unlock coroutines side by side; each sets its own bShowUnLockEnd flag when
 * done. Most click handlers do nothing until both flags are true, and the tutorial check runs only
 * after that. Whether the unlock animation has been seen is kept in PlayerPrefs for each authId.
 */
using System.Collections;
using UnityEngine;
using Valvador;

namespace BRIDEREN
{
	public class GameModeBridgeView : UIView
	{
		/// <summary>
		/// Team level at which the NB entry unlocks. At the default 2, a level 1 team sees the
		/// locked entry, and level 2 gets the unlock animation the first time.
		/// </summary>
		[SerializeField] int unLockLevel_NB = 2;		// NationalBattle

		[SerializeField] int unLockLevel_OF = 3;		// OfficialLeague

		/// <summary>
		/// Seconds the unlock effect plays before the entry becomes clickable. The 0.5 s lead-in
		/// comes first, so with the default a first unlock takes 3.0 s.
		/// </summary>
		[SerializeField] float unLockEffectTime = 2.5f;

		/// <summary>
		/// Tint used while an entry is locked or during its unlock animation; it is set back to
		/// white once the entry unlocks.
		/// </summary>
		[SerializeField] Color unLockColor = Color.white;



		/// <summary>
		/// Each flag is set true when its CheckUnLock coroutine ends. The click handlers need both
		/// to be true, so presses made while an animation plays are ignored.
		/// </summary>
		bool bShowUnLockEnd_NB = false;
		bool bShowUnLockEnd_OF = false;
		/// <summary>
		/// Latest server response. Init_EventInfo and CheckUnLock_RCB read it, so it must be set
		/// before they run.
		/// </summary>
		ModeBridge modeBridge;


		public GameModeBridgeView() : base()
		{ }



		// event
		
		public void Show()
		{
			// The callback passes the response on to Show_View; callers that already hold a
			// ModeBridge can call Show_View directly.
			UIManager.Instance.WaitForResponse(HttpApi.GetModeBridge(), (ModeBridge res) => {
				Show_View(res);
			});
		}

		public void Show_View(ModeBridge modeBridge)
		{
			SoundManager.Instance.PlayBgm(BgmKey, false);
			// Stored before Init_EventInfo and CheckUnLock, which both read the field.
			this.modeBridge = modeBridge;

			ShowLayer();
			Init_EventInfo();

			StartCoroutine(CheckUnLock());
		}

		protected override void OnFirstShow()
		{
			EventDelegate.Add(Find<UIButton>("List/Scroll/Data/StarChallenge").onClick, OnClick_StarChallenge);
			EventDelegate.Add(Find<UIButton>("List/Scroll/Data/NationalChallenge").onClick, OnClick_NationalChallenge);
			EventDelegate.Add(Find<UIButton>("List/Scroll/Data/OfficialLeague").onClick, OnClick_OfficialLeague);
			EventDelegate.Add(Find<UIButton>("List/Scroll/Data/RealtimeCommandBattle").onClick, OnClick_RealtimeCommandBattle);

			EventDelegate.Add(Find<UIButton>("List/Scroll/Data/StarChallenge/HelpBtn").onClick, OnClick_StarChallengeHelpBtn);
			EventDelegate.Add(Find<UIButton>("List/Scroll/Data/NationalChallenge/HelpBtn").onClick, OnClick_NationalChallengeHelpBtn);
			EventDelegate.Add(Find<UIButton>("List/Scroll/Data/OfficialLeague/HelpBtn").onClick, OnClick_OfficialLeagueHelpBtn);

			// Badge presses on both grids go to the shared NPBUIManager handler.
			Find<DataGridPanel>("List/Scroll/Data/StarChallenge/Data").AddChildEventListener(new DataEvents() { OnPress = NPBUIManager.Instance.OnPress_EventBadge, });
			Find<DataGridPanel>("List/Scroll/Data/NationalChallenge/Data").AddChildEventListener(new DataEvents() { OnPress = NPBUIManager.Instance.OnPress_EventBadge, });

			// Each badge is drawn by OnRender_EventBadge from the ModeBrigeEventInfo items that
			// Init_EventInfo puts in the lists.
			Find<DataGridPanel>("List/Scroll/Data/StarChallenge/Data").RenderItem = OnRender_EventBadge;
			Find<DataGridPanel>("List/Scroll/Data/NationalChallenge/Data").RenderItem = OnRender_EventBadge;
		}


		protected override void OnShow()
		{
		}



		// method

		void Init_EventInfo()
		{
			// The bingo badge is made from a ModeEvent with only its type set and is appended
			// after the server events. For example, two events plus starChallengeBingoEvent give
			// three badges, with bingo last.
			var starChallengeEventInfoList = ModeBrigeEventInfoUtils.ConvertData(modeBridge.starChallengeModeEvents, LeagueType.StarChallenge);
			if (modeBridge.starChallengeBingoEvent)
			{
				var bingoEvent = new ModeEvent()
				{
					type = ModeEventType.BINGO,
				};
				starChallengeEventInfoList.Add(ModeBrigeEventInfoUtils.ConvertData(bingoEvent, LeagueType.StarChallenge));
			}

			var nationalBattleEventInfoList = ModeBrigeEventInfoUtils.ConvertData(modeBridge.nationalBattleModeEvents, LeagueType.NationalBattle);
			if (modeBridge.nationalBattleBingoEvent)
			{
				var bingoEvent = new ModeEvent()
				{
					type = ModeEventType.BINGO,
				};
				nationalBattleEventInfoList.Add(ModeBrigeEventInfoUtils.ConvertData(bingoEvent, LeagueType.NationalBattle));
			}


			// The lists go to the DataHolder found at the same path as each DataGridPanel set up
			// in OnFirstShow.
			Find<DataHolder>("List/Scroll/Data/StarChallenge/Data").Data = starChallengeEventInfoList;
			Find<DataHolder>("List/Scroll/Data/NationalChallenge/Data").Data = nationalBattleEventInfoList;
		}

		IEnumerator CheckUnLock()
		{
			// Runs synchronously with no animation, so the RCB entry is ready before either flag
			// is set.
			CheckUnLock_RCB();

			// Both coroutines start in the same frame and run at the same time; the loop below
			// checks the two flags once per frame.
			StartCoroutine(CheckUnLock_NB());

			StartCoroutine(CheckUnLock_OF());


			while (!bShowUnLockEnd_NB || !bShowUnLockEnd_OF)
			{
				yield return null;
			}

			// Runs only after both unlock states are final, so a tutorial popup never opens over a
			// running unlock animation.
			CheckTutorial();
		}

		IEnumerator CheckUnLock_NB()
		{
			// Reset here so the click gate closes again each time the view is shown again.
			bShowUnLockEnd_NB = false;
			// Takes one of three paths: still locked, unlocked but the animation not yet seen by
			// this authId, or already seen.
			if (CommonData.team.level < unLockLevel_NB)
			{
				Find<UITexture>("List/Scroll/Data/NationalChallenge").color = unLockColor;
				Find<UIButton>("List/Scroll/Data/NationalChallenge").isEnabled = false;
				Find<EffectManager>("List/Scroll/Data/NationalChallenge").Set(false);
				Find("List/Scroll/Data/NationalChallenge/Lock").SetActive(true);
				Find("List/Scroll/Data/NationalChallenge/Effect_UnLock").SetActive(false);
			}
			else if (PlayerPrefs.GetString(string.Format("UnLock_NationalChallenge_{0}", CommonData.user.authId), string.Empty) != CommonData.user.authId)
			{
				// The key contains the authId and the stored value is the authId, so the animation
				// plays once per account. The key is written before the animation, so leaving
				// mid-animation does not replay it.
				PlayerPrefs.SetString(string.Format("UnLock_NationalChallenge_{0}", CommonData.user.authId), CommonData.user.authId);

				// Starts from the locked look so the effect plays over a locked entry.
				Find<UITexture>("List/Scroll/Data/NationalChallenge").color = unLockColor;
				Find<UIButton>("List/Scroll/Data/NationalChallenge").isEnabled = false;
				Find<EffectManager>("List/Scroll/Data/NationalChallenge").Set(false);
				Find("List/Scroll/Data/NationalChallenge/Lock").SetActive(true);
				Find("List/Scroll/Data/NationalChallenge/Effect_UnLock").SetActive(false);

				// Half a second passes before the effect and sound start; the entry becomes
				// enabled only after unLockEffectTime more. Effect_UnLock stays active afterwards.
				yield return new WaitForSeconds(0.5f);
				Find("List/Scroll/Data/NationalChallenge/Effect_UnLock").SetActive(true);
				Find<EffectManager>("List/Scroll/Data/NationalChallenge/Effect_UnLock").Set(true);

				SoundManager.Instance.PlaySoundByKey("MODE_RELEASE");
				yield return new WaitForSeconds(unLockEffectTime);
				Find<UITexture>("List/Scroll/Data/NationalChallenge").color = Color.white;
				Find<UIButton>("List/Scroll/Data/NationalChallenge").isEnabled = true;
				Find<EffectManager>("List/Scroll/Data/NationalChallenge").Set(true);
				Find("List/Scroll/Data/NationalChallenge/Lock").SetActive(false);
			}
			else
			{
				Find<UITexture>("List/Scroll/Data/NationalChallenge").color = Color.white;
				Find<UIButton>("List/Scroll/Data/NationalChallenge").isEnabled = true;
				Find<EffectManager>("List/Scroll/Data/NationalChallenge").Set(true);
				Find("List/Scroll/Data/NationalChallenge/Lock").SetActive(false);
				Find("List/Scroll/Data/NationalChallenge/Effect_UnLock").SetActive(false);
			}
			// Reached on every path; on the locked and already-seen paths this happens in the
			// first frame.
			bShowUnLockEnd_NB = true;
		}

		/// <summary>
		/// Works like CheckUnLock_NB, using unLockLevel_OF and its own PlayerPrefs key.
		/// </summary>
		IEnumerator CheckUnLock_OF()
		{
			bShowUnLockEnd_OF = false;
			if (CommonData.team.level < unLockLevel_OF)
			{
				Find<UITexture>("List/Scroll/Data/OfficialLeague").color = unLockColor;
				Find<UIButton>("List/Scroll/Data/OfficialLeague").isEnabled = false;
				Find<EffectManager>("List/Scroll/Data/OfficialLeague").Set(false);
				Find("List/Scroll/Data/OfficialLeague/Lock").SetActive(true);
				Find("List/Scroll/Data/OfficialLeague/Effect_UnLock").SetActive(false);
			}
			else if (PlayerPrefs.GetString(string.Format("UnLock_OfficialLeague_{0}", CommonData.user.authId), string.Empty) != CommonData.user.authId)
			{
				PlayerPrefs.SetString(string.Format("UnLock_OfficialLeague_{0}", CommonData.user.authId), CommonData.user.authId);

				Find<UITexture>("List/Scroll/Data/OfficialLeague").color = unLockColor;
				Find<UIButton>("List/Scroll/Data/OfficialLeague").isEnabled = false;
				Find<EffectManager>("List/Scroll/Data/OfficialLeague").Set(false);
				Find("List/Scroll/Data/OfficialLeague/Lock").SetActive(true);
				Find("List/Scroll/Data/OfficialLeague/Effect_UnLock").SetActive(false);

				yield return new WaitForSeconds(0.5f);
				Find("List/Scroll/Data/OfficialLeague/Effect_UnLock").SetActive(true);
				Find<EffectManager>("List/Scroll/Data/OfficialLeague/Effect_UnLock").Set(false);
				Find<EffectManager>("List/Scroll/Data/OfficialLeague/Effect_UnLock").Set(true);

				SoundManager.Instance.PlaySoundByKey("MODE_RELEASE");
				yield return new WaitForSeconds(unLockEffectTime);
				Find<UITexture>("List/Scroll/Data/OfficialLeague").color = Color.white;
				Find<UIButton>("List/Scroll/Data/OfficialLeague").isEnabled = true;
				Find<EffectManager>("List/Scroll/Data/OfficialLeague").Set(true);
				Find("List/Scroll/Data/OfficialLeague/Lock").SetActive(false);
			}
			else
			{
				Find<UITexture>("List/Scroll/Data/OfficialLeague").color = Color.white;
				Find<UIButton>("List/Scroll/Data/OfficialLeague").isEnabled = true;
				Find<EffectManager>("List/Scroll/Data/OfficialLeague").Set(true);
				Find("List/Scroll/Data/OfficialLeague/Lock").SetActive(false);
				Find("List/Scroll/Data/OfficialLeague/Effect_UnLock").SetActive(false);
			}
			bShowUnLockEnd_OF = true;
		}

		void CheckUnLock_RCB()
		{
			// Depends only on server fields, not on team level or PlayerPrefs. The admin notice
			// object is shown only when the notice is non-empty.
			Find("List/Scroll/Data/RealtimeCommandBattle/Lock").SetActive(!modeBridge.realTimeCommandBattleOpen);
			Find("List/Scroll/Data/RealtimeCommandBattle/AdminText").SetActive(!string.IsNullOrEmpty(modeBridge.realTimeCommandBattleNotice));

			Find<EffectManager>("List/Scroll/Data/RealtimeCommandBattle/Text/Effect").Set(modeBridge.realTimeCommandBattleOpen);
			Find<UIButton>("List/Scroll/Data/RealtimeCommandBattle").isEnabled = modeBridge.realTimeCommandBattleOpen;
			Find<UILabel>("List/Scroll/Data/RealtimeCommandBattle/AdminText").text = modeBridge.realTimeCommandBattleNotice;
		}

		void CheckTutorial()
		{
			// The StarChallenge tutorial comes first. Otherwise the OF tutorial runs once per
			// authId after the team reaches unLockLevel_OF.
			if (CommonData.user.tutorialStep == TutorialStep.STAR_CHALLENGE)
			{
				StartCoroutine(Tutorial_Starchallenge());
			}
			else if (CommonData.team.level >= unLockLevel_OF && PlayerPrefs.GetString(string.Format("Tutorial_OfficialLeague_{0}", CommonData.user.authId), string.Empty) != CommonData.user.authId)
			{
				StartCoroutine(Tutorial_OfficialLeague());
			}
		}

		IEnumerator Tutorial_Starchallenge()
		{
			// Waits until any scenario popup already open has closed, so two tutorials never
			// stack.
			while (Tutorial_ScenarioPopup.IsActive)
			{
				yield return null;
			}

			var popup = UIManager.Instance.Popup<Tutorial_ScenarioPopup>();
			popup.Open();
			// Registers the StarChallenge entry's collider as the touch target. No PlayerPrefs key
			// is written here; the tutorial is tied to tutorialStep alone.
			popup.AddTouch(Find<BoxCollider>("List/Scroll/Data/StarChallenge"));
			popup.AddEnd();
		}

		IEnumerator Tutorial_NationalChallenge()
		{
			while (Tutorial_ScenarioPopup.IsActive)
			{
				yield return null;
			}

			// The key is written before the popup opens, so the tutorial counts as seen even if it
			// is cut short.
			PlayerPrefs.SetString(string.Format("Tutorial_NationalChallenge_{0}", CommonData.user.authId), CommonData.user.authId);
			var popup = UIManager.Instance.Popup<Tutorial_ScenarioPopup>();
			popup.Open();

			// Each line of text is a text key with two animations: NormalTalk played once, then
			// Idle looping.
			var data = new Tutorial_MentData();
			data.type = TutorialMentType.Type_A;
			data.ment = "tutorial_scenario_NB_text01";
			data.naviDatas.Add(new Tutorial_SpineData()
			{
				ani_name = "NormalTalk",
				loop = false,
			});
			data.naviDatas.Add(new Tutorial_SpineData()
			{
				ani_name = "Idle",
				loop = true,
			});
			popup.AddMent(data, false);

			data = new Tutorial_MentData();
			data.type = TutorialMentType.Type_A;
			data.ment = "tutorial_scenario_NB_text02";
			data.naviDatas.Add(new Tutorial_SpineData()
			{
				ani_name = "NormalTalk",
				loop = false,
			});
			data.naviDatas.Add(new Tutorial_SpineData()
			{
				ani_name = "Idle",
				loop = true,
			});
			popup.AddMent(data, false);

			popup.AddEnd();
		}

		IEnumerator Tutorial_OfficialLeague()
		{
			while (Tutorial_ScenarioPopup.IsActive)
			{
				yield return null;
			}

			// Written before the popup opens, which matches the key that CheckTutorial checks, so
			// this runs once per authId.
			PlayerPrefs.SetString(string.Format("Tutorial_OfficialLeague_{0}", CommonData.user.authId), CommonData.user.authId);
			var popup = UIManager.Instance.Popup<Tutorial_ScenarioPopup>();
			popup.Open();

			// Three talk steps, each built with the same NormalTalk then looping Idle pair.
			var data = new Tutorial_MentData();
			data.type = TutorialMentType.Type_A;
			data.ment = "tutorial_scenario_League_text01";
			data.naviDatas.Add(new Tutorial_SpineData()
			{
				ani_name = "NormalTalk",
				loop = false,
			});
			data.naviDatas.Add(new Tutorial_SpineData()
			{
				ani_name = "Idle",
				loop = true,
			});
			popup.AddMent(data, false);

			data = new Tutorial_MentData();
			data.type = TutorialMentType.Type_A;
			data.ment = "tutorial_scenario_League_text02";
			data.naviDatas.Add(new Tutorial_SpineData()
			{
				ani_name = "NormalTalk",
				loop = false,
			});
			data.naviDatas.Add(new Tutorial_SpineData()
			{
				ani_name = "Idle",
				loop = true,
			});
			popup.AddMent(data, false);

			data = new Tutorial_MentData();
			data.type = TutorialMentType.Type_A;
			data.ment = "tutorial_scenario_League_text03";
			data.naviDatas.Add(new Tutorial_SpineData()
			{
				ani_name = "NormalTalk",
				loop = false,
			});
			data.naviDatas.Add(new Tutorial_SpineData()
			{
				ani_name = "Idle",
				loop = true,
			});
			popup.AddMent(data, false);

			popup.AddEnd();
		}


		IEnumerator PostCheckOfficialLeague()
		{
			try
			{
				// The finally block clears Loading on every exit, including the yield break on
				// failure.
				Loading = true;

				// The using block disposes the request on every exit path, including the early
				// yield break.
				using (var req = HttpApi.PostOF_BridgePageInfo())
				{
					while (!req.State.IsFinal()) yield return null;

					if (!req.ResultState.IsOK())
						yield break;

					var summary = HttpApiUtils.GetResponse<OfficialLeagueSummary>(req);
					// A null summary opens the join popup; otherwise the OfficialLeagueView opens
					// directly.
					if (summary == null)
					{
						var popup = UIManager.Instance.Popup<OF_LeagueJoinPopup>().Open();
						popup.OnOK = (p) =>
						{
							// Started on UIManager rather than on this view, so the join request
							// goes on even if this view is hidden.
							UIManager.Instance.StartCoroutine(PostJoinOfficialLeague());
						};
					}
					else
					{
						UIManager.Instance.View<OfficialLeagueView>().Show();
					}
				}
			}
			finally
			{
				Loading = false;
			}
		}

		/// <summary>
		/// A failed join only clears Loading; the view opens only on an OK result.
		/// </summary>
		IEnumerator PostJoinOfficialLeague()
		{
			try
			{
				Loading = true;

				using (var req = HttpApi.PostOF_Join())
				{
					while (!req.State.IsFinal()) yield return null;

					if (!req.ResultState.IsOK())
						yield break;

					UIManager.Instance.View<OfficialLeagueView>().Show();
				}
			}
			finally
			{
				Loading = false;
			}
		}

		void OnRender_EventBadge(GameObject go, object value)
		{
			// The cast expects the ModeBrigeEventInfo items set in Init_EventInfo; any other item
			// type throws InvalidCastException.
			var eventInfo = (ModeBrigeEventInfo)value;
			go.Find<UISprite>(string.Empty).spriteName = eventInfo.badgeSprite;
		}
		
		
		private void OnClick_NationalChallenge()
		{
			// Ignores the click until both unlock coroutines have finished.
			if (!bShowUnLockEnd_NB || !bShowUnLockEnd_OF) return;

			// Analytics
			SdkManager.Instance.SendAdjustEvent(SdkManager.AdjustEventKey_National_Battle_Start);

			UIManager.Instance.View<NationalBattleView>().Show();
		}

		private void OnClick_StarChallenge()
		{
			if (!bShowUnLockEnd_NB || !bShowUnLockEnd_OF) return;

			UIManager.Instance.LoadLevel("StarChallenge", null);
		}

		void OnClick_OfficialLeague()
		{
			if (!bShowUnLockEnd_NB || !bShowUnLockEnd_OF) return;

			// Analytics
			SdkManager.Instance.SendAdjustEvent(SdkManager.AdjustEventKey_League_Entry);

			// Run on UIManager so the request does not depend on this view's coroutines.
			UIManager.Instance.StartCoroutine(PostCheckOfficialLeague());
		}


		void OnClick_StarChallengeHelpBtn()
		{
			if (!bShowUnLockEnd_NB || !bShowUnLockEnd_OF) return;

			UIManager.Instance.Popup<Tutorial_ModeGuidePopup>().Open(TutorialModeGuideType.StarChallenge);
		}

		void OnClick_NationalChallengeHelpBtn()
		{
			if (!bShowUnLockEnd_NB || !bShowUnLockEnd_OF) return;

			UIManager.Instance.Popup<Tutorial_ModeGuidePopup>().Open(TutorialModeGuideType.NationalBattle);
		}

		void OnClick_OfficialLeagueHelpBtn()
		{
			if (!bShowUnLockEnd_NB || !bShowUnLockEnd_OF) return;

			UIManager.Instance.Popup<Tutorial_ModeGuidePopup>().Open(TutorialModeGuideType.League);
		}

		/// <summary>
		/// Not gated by the unlock flags; CheckUnLock_RCB disables this button when the server
		/// reports the mode closed.
		/// </summary>
		void OnClick_RealtimeCommandBattle()
		{
			UIManager.Instance.View<RealtimeCommandBattleView>().Show();
		}
	}
}
