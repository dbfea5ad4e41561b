/*
 * Shows the league tactics screen: the player picks tactics for upcoming official league games,
 * spending league points. Show fetches the game list from the server, and ShowInfo converts it
 * into one tactics entry per page. For the page in view, the layer keeps two deep copies: an
 * editable working copy and a baseline. Edits change only the working copy and a local point
 * budget until Save posts the selection. The static activeInstance lets other screens ask
 * ConfirmDiscard before leaving while unsaved changes exist.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Valvador;

namespace BRIDEREN
{
	public class OfficialLeagueView_Tactics : UILayer
	{
		[SerializeField]
		private OfficialLeagueView officialLeagueView = null;

		/// <summary>
		/// Raw server games; the first entry is flagged as the next match before conversion.
		/// </summary>
		List<OfficialLeagueGameData> gameDatas = null;
		/// <summary>
		/// One tactics entry per page, indexed by curIndex; a slot is replaced only after a
		/// successful save.
		/// </summary>
		List<OF_TacticsData> tacticsDatas = null;
		/// <summary>
		/// Working copy that apply, cancel and reset edit; compared with curTacticsData_init to
		/// enable Refresh and Save.
		/// </summary>
		OF_TacticsData curTacticsData = null;
		OF_TacticsData curTacticsData_init = null;
		int curIndex = 0;
		
		/// <summary>
		/// Local point budget shown on screen: lowered by each apply and raised by each removal,
		/// then reloaded from the user data on paging or refresh.
		/// </summary>
		int leaguePoint = 0;

		/// <summary>
		/// Set once the user confirms discarding, so a repeated ConfirmDiscard call lets the action
		/// go through.
		/// </summary>
		bool discarded = false;

		/// <summary>
		/// Set while the layer is enabled, so ConfirmDiscard sees only a visible screen.
		/// </summary>
		private static OfficialLeagueView_Tactics activeInstance = null;

		public override UILayerTypes LayerType => UILayerTypes.Default;

		public void Show()
		{
			// Runs on the UIManager, not on this layer, so the fetch can start before ShowLayer
			// activates it.
			UIManager.Instance.StartCoroutine(GetOF_Tactics());
		}

		private void ShowInfo()
		{
			discarded = false;
			curIndex = 0;
			leaguePoint = CommonData.user.leaguePoint;
			
			// With no games, tacticsDatas is left as it is.
			if(gameDatas != null && gameDatas.Count > 0)
			{
				gameDatas[0].NextMatch = true;
				tacticsDatas = OF_TacticsDataUtils.ConvertData(gameDatas);
			}
			
			
			ShowLayer();
			SetTacticsData();
			SetInfo();

			// The stored value equals the authId only after the first visit, so the tutorial opens
			// once per account on this device.
			if (PlayerPrefs.GetString(string.Format("TutorialGuide_OF_Tactics_{0}", CommonData.user.authId), string.Empty) != CommonData.user.authId)
			{
				PlayerPrefs.SetString(string.Format("TutorialGuide_OF_Tactics_{0}", CommonData.user.authId), CommonData.user.authId);
				NPBUIManager.Instance.TutorialGuide_OF_Tactics();
			}
		}

		protected override void OnEnableLayer()
		{
			activeInstance = this;
		}

		protected override void OnDisableLayer()
		{
			// Clearing the instance makes ConfirmDiscard return false once the screen is hidden;
			// both panels stay hidden until SetInfo runs again.
			activeInstance = null;
			Find("Info").SetActive(false);
			Find("Empty").SetActive(false);
		}

		protected override void OnFirstShow()
		{
			EventDelegate.Add(Find<UIButton>("Info/LP/InfoBtn").onClick, OnClick_LPInfoBtn);

			EventDelegate.Add(Find<UIButton>("Info/TeamData/Page/PrevBtn").onClick, OnClick_PrevBtn);
			EventDelegate.Add(Find<UIButton>("Info/TeamData/Page/NextBtn").onClick, OnClick_NextBtn);
			EventDelegate.Add(Find<UIButton>("Info/TeamData/TeamInfoBtn").onClick, OnClick_TeamInfoBtn);

			EventDelegate.Add(Find<UIButton>("Info/Buttons/ResetAllBtn").onClick, OnClick_ResetAllBtn);
			EventDelegate.Add(Find<UIButton>("Info/Buttons/RefreshBtn").onClick, OnClick_RefreshBtn);
			EventDelegate.Add(Find<UIButton>("Info/Buttons/SaveBtn").onClick, OnClick_SaveBtn);
			EventDelegate.Add(Find<UIButton>("Info/Buttons/BackBtn").onClick, OnClick_BackBtn);

			// Items are created once with button handlers and rendered with the current data on
			// each refresh.
			Find<DataScrollPanel>("Info/List/Scroll/Data").OnCreateItem = OnCreate_Tactics;
			Find<DataScrollPanel>("Info/List/Scroll/Data").RenderItem = OnRender_Tactics;

			Find<DataScrollPanel>("Info/ApplyTacticList/Scroll/Data").RenderItem = OnRender_ApplyTactics;
			Find<DataScrollPanel>("Info/ApplyTacticList/Scroll/Data").AddChildEventListener(new DataEvents
			{
				OnClick = OnClick_ApplyTacticsList,
			});
		}

		private void SetInfo()
		{
			// With no tactics data only the Empty panel shows, though the list refresh and button
			// update below still run.
			Find("Info").SetActive(curTacticsData != null);
			Find("Empty").SetActive(curTacticsData == null);

			SetInfo_TacticList();
			SetInfo_ApplyTacticList();
			

			SetState_Buttons();
		}

		private void SetInfo_TacticList()
		{
			if(curTacticsData != null)
			{
				Find<UILabel>("Info/LP").text = leaguePoint.ToString("N0");

				Find("Info/TeamData/Date/Match").SetActive(curTacticsData.series == OfficialLeagueSeries.REGULAR);
				Find<UILabel>("Info/TeamData/Date/Match").text = curTacticsData.MatchText;
				Find<UILabel>("Info/TeamData/Date/Round").text = curTacticsData.series == OfficialLeagueSeries.REGULAR ?
					string.Format(Localization.Get("League_gameInfo_text01"), curTacticsData.round) : I18nUtils.ToLocalizedString(curTacticsData.series);
				Find<UILabel>("Info/TeamData/Date/Time").text = curTacticsData.Time;

				Find<UILabel>("Info/TeamData/TP").text = curTacticsData.otherTP.ToString("N0");
				Find<UILabel>("Info/TeamData/Rank").text = curTacticsData.otherRank.ToString("N0");
				SpriteStyles.LargeTeamLogo(Find<UISprite>("Info/TeamData/Logo/Sprite"), curTacticsData.otherTeamOrigin, true);
				Find<UILabel>("Info/TeamData/Name").text = curTacticsData.otherTeamName;

				Find("Info/TeamData/NextMatch").SetActive(curTacticsData.nextMatch);

				Find<DataHolder>("Info/List/Scroll/Data").Data = curTacticsData.propertyInfos;
			}
			
			Find<ResetScrollPosition>("Info/List/Scroll").Reset();
		}

		private void SetInfo_ApplyTacticList()
		{
			// Applied tactics appear in a second list, and tapping one of its entries removes it.
			Find<DataHolder>("Info/ApplyTacticList/Scroll/Data").Data = (curTacticsData != null) ? curTacticsData.GetApplyTacticsPropertyInfos() : null;
			Find("Info/ApplyTacticList/Empty").SetActive(curTacticsData != null && curTacticsData.applyTactics.Count == 0);

			if(curTacticsData != null && curTacticsData.applyTactics.Count > 0)
			{
				// Scrolls to the last applied entry so the newest addition is visible.
				Find<DataScrollPanel>("Info/ApplyTacticList/Scroll/Data").EnsureItemVisible(curTacticsData.applyTactics.Count - 1);
			}
		}

		private void SetState_Buttons()
		{
			if(curTacticsData == null) return;

			// Refresh and Save are enabled only while the working copy differs from the baseline.
			Find<UIButton>("Info/Buttons/RefreshBtn").isEnabled = !IsSameTactics();
			Find<UIButton>("Info/Buttons/SaveBtn").isEnabled = !IsSameTactics();
		}

		private void SetTacticsData()
		{
			if(tacticsDatas != null)
			{
				// Two separate clones: edits to the working copy must not touch the baseline or
				// the stored list entry.
				curTacticsData = tacticsDatas[curIndex].DeepClone();
				curTacticsData_init = tacticsDatas[curIndex].DeepClone();

				// Paging buttons appear only when there is more than one entry to switch between.
				Find("Info/TeamData/Page/PrevBtn").SetActive(tacticsDatas.Count > 1);
				Find("Info/TeamData/Page/NextBtn").SetActive(tacticsDatas.Count > 1);
			}
			else
			{
				curTacticsData = null;
				curTacticsData_init = null;
			}
		}

		/// <summary>
		/// Assumes curTacticsData is not null; callers check this first.
		/// </summary>
		public bool IsSameTactics()
		{
			return curTacticsData.IsSameTactics(curTacticsData_init);
		}

		/// <summary>
		/// Refunds the tactic's costLP only if it was applied, e.g. budget 70 with cost 30 goes
		/// back to 100.
		/// </summary>
		void RemoveApplyTactics(OF_TacticsPropertyInfo info)
		{
			int cost = info.property.costLP;

			if(curTacticsData.IsApplyTactics(info.property.id))
			{
				curTacticsData.RemoveTactics(info.property.id);

				leaguePoint += cost;
				Find<UILabel>("Info/LP").text = leaguePoint.ToString("N0");

				// Redraws the rows in place without rebinding data, so each row's apply/cancel
				// state follows the new selection.
				Find<DataScrollPanel>("Info/List/Scroll/Data").Redraw(OnRedraw_Tactics);
				SetInfo_ApplyTacticList();
			}

			SetState_Buttons();
		}

		/// <summary>
		/// Returns true when a Yes/No popup was opened; the caller must then stop. On Yes,
		/// discarded is set and action runs again, and this time it returns false. It also returns
		/// false with no active screen, no data or no unsaved change.
		/// </summary>
		public static bool ConfirmDiscard(Action action)
		{
			if(activeInstance != null)
			{
				if(activeInstance.curTacticsData == null)
				{
					return false;
				}

				bool bit = !activeInstance.IsSameTactics();
				if(bit && !activeInstance.discarded)
				{
					PopupState state = NPBUIManager.Instance.MessagePopup.Open(
						"OF_CommonPop_NoticeDesc_01",
						PopupResults.Yes | PopupResults.No,
						"LeagueOperation_Title01",
						string.Empty
					);

					state.OnYes = p =>
					{
						activeInstance.discarded = true;
						action();
					};

					return true;
				}
			}
			return false;
		}

		private void OnSyncUser()
		{
			leaguePoint = CommonData.user.leaguePoint;

			Find<UILabel>("Info/LP").text = leaguePoint.ToString("N0");
		}

		private IEnumerator GetOF_Tactics()
		{
			try
			{
				Loading = true;
				using(var req = HttpApi.GetOF_Tactics())
				{
					// Any server error sends the user home, and a non-OK result ends the coroutine
					// without showing anything; the finally block still clears Loading.
					HttpApiUtils.SetCustomErrorHandler(req, _ => NPBUIManager.Instance.GoToHome(), false);
					while(!req.State.IsFinal()) yield return null;
					if(!req.ResultState.IsOK()) yield break;

					gameDatas = HttpApiUtils.GetResponse<List<OfficialLeagueGameData>>(req);

					ShowInfo();
				}
			}
			finally
			{
				Loading = false;
			}
		}

		private IEnumerator PostOF_ApplyTactics()
		{
			try
			{
				Loading = true;

				var param = new OfficialLeagueTacticsParam();
				// Sends the game ids of this page together with the working copy's applied tactic
				// ids.
				param.gameIds = curTacticsData.gameIds;
				param.tactics = curTacticsData.applyTactics;

				using(var req = HttpApi.PostOF_ApplyTactics(param))
				{
					HttpApiUtils.SetCustomErrorHandler(req, _ => NPBUIManager.Instance.GoToHome(), false);
					while(!req.State.IsFinal()) yield return null;
					if(!req.ResultState.IsOK()) yield break;

					// The server reply becomes the applied list; a null reply becomes an empty
					// list so Count checks keep working.
					curTacticsData.applyTactics = HttpApiUtils.GetResponse<List<int>>(req);

					if(curTacticsData.applyTactics == null)
					{
						curTacticsData.applyTactics = new List<int>();
					}

					// The saved state becomes both the new baseline and the stored list entry,
					// each as its own clone, so Refresh and Save turn disabled.
					curTacticsData_init =curTacticsData.DeepClone();
					tacticsDatas[curIndex] = curTacticsData.DeepClone();

					SetInfo();
					NPBUIManager.Instance.Popup<ToastMessagePopup>().Open("OF_Toast_OperationSave");
				}
			}
			finally
			{
				Loading = false;
			}
		}

		private void OnCreate_Tactics(GameObject go)
		{
			// Handlers read the row's DataHolder at click time, so a recycled row acts on the data
			// it currently shows.
			go.Find<UICustomButton>("ApplyBtn").IgnoreDragging = true;
			EventDelegate.Set(go.Find<UIButton>("ApplyBtn").onClick, () => OnClick_TacticsApplyBtn(go));
			EventDelegate.Set(go.Find<UIButton>("CancelBtn").onClick, () => OnClick_TacticsCancelBtn(go));
		}

		private void OnRender_Tactics(GameObject go, object value)
		{
			OF_TacticsPropertyInfo info = (OF_TacticsPropertyInfo)value;
			go.Find("RS_Badge").SetActive(info.property.FindOfficialLeagueSeries(OfficialLeagueSeries.REGULAR));
			go.Find("PS_Badge").SetActive(info.property.FindOfficialLeagueSeries(OfficialLeagueSeries.PO));
			go.Find<UILabel>("Name").text = info.property.Name;
			go.Find<UILabel>("Condition").text = info.property.Condition;
			go.Find<UILabel>("Effect").text = info.property.EffectDesc;
			go.Find<UILabel>("ApplyBtn/Cost").text = info.property.costLP.ToString("N0");

			OnRedraw_Tactics(go, value);
		}

		/// <summary>
		/// Four states from usable × applied: usable and free shows an enabled Apply; usable and
		/// applied shows Cancel and Selected; applied but not usable shows Cancel and Unabled;
		/// neither shows a disabled Apply with Disabled.
		/// </summary>
		private void OnRedraw_Tactics(GameObject go, object value)
		{
			OF_TacticsPropertyInfo info = (OF_TacticsPropertyInfo)value;
			bool isApply = curTacticsData.IsApplyTactics(info.property.id);

			go.Find("Selected").SetActive(false);
			go.Find("Unabled").SetActive(false);
			go.Find("Disabled").SetActive(false);

			if(info.bUsable && !isApply)
			{
				go.Find("ApplyBtn").SetActive(true);
				go.Find<UIButton>("ApplyBtn").isEnabled = true;
				go.Find("CancelBtn").SetActive(false);
			}
			else if(info.bUsable && isApply)
			{
				go.Find("ApplyBtn").SetActive(false);
				go.Find("CancelBtn").SetActive(true);
				go.Find("Selected").SetActive(true);
			}
			else if(!info.bUsable && isApply)
			{
				go.Find("ApplyBtn").SetActive(false);
				go.Find("CancelBtn").SetActive(true);
				go.Find("Unabled").SetActive(true);
			}
			else if(!info.bUsable && !isApply)
			{
				go.Find("ApplyBtn").SetActive(true);

				go.Find<UIButton>("ApplyBtn").isEnabled = false;

				go.Find("CancelBtn").SetActive(false);
				go.Find("Disabled").SetActive(true);
			}
		}

		private void OnRender_ApplyTactics(GameObject go, object value)
		{
			OF_TacticsPropertyInfo info = (OF_TacticsPropertyInfo)value;
			go.Find<UILabel>("Name").text = info.property.Name;

			go.Find("Unabled").SetActive(!info.bUsable);
		}

		#region UIButton OnClick Event

		private void OnClick_LPInfoBtn()
		{
			UIManager.Instance.Popup<OF_LPInfoPopup>().Open();
		}

		private void OnClick_PrevBtn()
		{
			leaguePoint = CommonData.user.leaguePoint;

			// Wraps around: with 3 entries, Prev at index 0 goes to 2.
			if(curIndex == 0)
			{
				curIndex = tacticsDatas.Count > 0 ? tacticsDatas.Count - 1 : 0;
			}
			else
			{
				curIndex--;
			}

			Find<FadeInUIWidget>("Info").FadeIn();

			// Switching pages drops unsaved edits without asking, because both copies are rebuilt
			// from the stored entry.
			SetTacticsData();
			SetInfo();
		}

		private void OnClick_NextBtn()
		{
			leaguePoint = CommonData.user.leaguePoint;

			// Wraps around: with 3 entries, Next at index 2 goes back to 0.
			if(curIndex == tacticsDatas.Count - 1)
			{
				curIndex = 0;
			}
			else
			{
				curIndex++;
			}

			Find<FadeInUIWidget>("Info").FadeIn();

			SetTacticsData();
			SetInfo();
		}

		private void OnClick_TeamInfoBtn()
		{
			OF_OperationMatchPopup.Open(curTacticsData.gameIds);
		}

		private void OnClick_ResetAllBtn()
		{
			if(curTacticsData.applyTactics.Count > 0)
			{
				// The refund is looked up per id in the game data cost table, not taken from the
				// row's costLP.
				foreach(int val in curTacticsData.applyTactics)
				{
					leaguePoint += CommonData.gameData.GetOfficialLeagueTacticsCost(val);
				}
			}
			
			curTacticsData.applyTactics.Clear();

			Find<UILabel>("Info/LP").text = leaguePoint.ToString("N0");

			Find<DataScrollPanel>("Info/List/Scroll/Data").Redraw(OnRedraw_Tactics);
			SetInfo_ApplyTacticList();

			SetState_Buttons();

			NPBUIManager.Instance.Popup<ToastMessagePopup>().Open("OF_Toast_OperationClear");
		}

		private void OnClick_RefreshBtn()
		{
			// Restores the baseline and reloads the budget from the user data.
			curTacticsData = curTacticsData_init.DeepClone();

			leaguePoint = CommonData.user.leaguePoint;

			SetInfo();
		}

		private void OnClick_SaveBtn()
		{
			StartCoroutine(PostOF_ApplyTactics());
		}

		private void OnClick_TacticsApplyBtn(GameObject go)
		{
			OF_TacticsPropertyInfo info = (OF_TacticsPropertyInfo)go.GetComponent<DataHolder>().Data;
			int cost = info.property.costLP;

			if(!curTacticsData.IsApplyTactics(info.property.id))
			{
				// Applies only if the budget covers the cost, e.g. 100 with cost 30 leaves 70;
				// otherwise a toast is shown and nothing changes.
				if(leaguePoint >= cost)
				{
					curTacticsData.AddTactics(info.property.id);

					leaguePoint -= cost;
					Find<UILabel>("Info/LP").text = leaguePoint.ToString("N0");

					Find<DataScrollPanel>("Info/List/Scroll/Data").Redraw(OnRedraw_Tactics);
					SetInfo_ApplyTacticList();
				}
				else
				{
					NPBUIManager.Instance.Popup<ToastMessagePopup>().Open("OF_Toast_CannotTaticDesc");
				}
			}

			SetState_Buttons();
		}

		private void OnClick_TacticsCancelBtn(GameObject go)
		{
			OF_TacticsPropertyInfo info = (OF_TacticsPropertyInfo)go.GetComponent<DataHolder>().Data;

			RemoveApplyTactics(info);
		}

		private void OnClick_ApplyTacticsList(DataEventSource source)
		{
			DataHolder holder = source as DataHolder;

			RemoveApplyTactics((OF_TacticsPropertyInfo)holder.Data);
		}

		private void OnClick_BackBtn()
		{
			// Passes itself as the retry action, so confirming the discard runs this handler again
			// and it reaches GotoPrevState.
			if(ConfirmDiscard(OnClick_BackBtn)) return;

			officialLeagueView.GotoPrevState();
		}

		#endregion
	}
}
