/*
 * Shows a popup listing the player's achievements in three tabbed lists and handles claiming their
 * rewards. The static Open fetches the achievement data from the server and passes it to the
 * instance Open. The instance Open splits the entries into game-mode, team and other lists, sorts
 * each, sets the tab notice icons and binds the lists to their grids. Tapping a row either claims
 * its reward, or opens a shortcut popup that links out or moves to a related screen. Reward claims
 * run as coroutines that post to the server, then update the lists, the tab icons and a static
 * queue of social achievements unlocked one at a time through the SDK.
 */
namespace BRIDEREN
{
	using Valvador;
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using UnityEngine;

	/// <summary>
	/// 実績
	/// </summary>
	public class AchievementPopup : Valvador.NGUIPopup
	{
		/// <summary>
		/// 実績条件関連コンテンツ開放タイプ
		/// </summary>
		private static class ContentCondition
		{
			/// <summary>
			/// Minimum team level that CheckUnLockContent requires before moving to NATIONAL_LEAGUE
			/// (2) or OFFICIAL_LEAGUE (3); a lower team gets the not-open message instead.
			/// </summary>
			public const int unLockLevel_NB = 2;
			public const int unLockLevel_OF = 3;
		}
		
		/// <summary>
		/// 実績列表示タイプ
		/// </summary>
		private enum AchievementType
		{
			/// <summary>
			/// Used only by the test button to pick the list that testIndex reads from; the tab
			/// lists themselves are split by category name strings.
			/// </summary>
			GAME_MODE = 0, // ゲームモード
			TEAM = 1, // チーム経営
			GENERAL = 2, // その他
		}
		
		/// <summary>
		/// メニュー制御
		/// </summary>
		private TabButtonController tabControl;

		/// <summary>
		/// インデックス
		/// </summary>
		private int currentTabIndex = 0;
		
		/// <summary>
		/// 実績データ
		/// </summary>
		private AchievementTop achievementTop;
		
		/// <summary>
		/// ゲームモードリスト
		/// </summary>
		private List<UserAchievement> gameModeList = new List<UserAchievement>();
		
		/// <summary>
		/// チーム経営リスト
		/// </summary>
		private List<UserAchievement> teamManagementList = new List<UserAchievement>();
		
		/// <summary>
		/// 一般リスト
		/// </summary>
		private List<UserAchievement> normalList = new List<UserAchievement>();
		
		/// <summary>
		/// 受取可能実績リスト
		/// </summary>
		private List<int> receivedPossibleIds = new List<int>();
		
		/// <summary>
		/// ソーシャル実績リスト
		/// </summary>
		private List<Achievement> receiveSocialAchievements = new List<Achievement>();

		/// <summary>
		/// ソーシャル実績キュー
		/// </summary>
		static Queue<Achievement> socialAchievementQueue = new Queue<Achievement>();
		
		/// <summary>
		/// テスト実施実績表示タイプ
		/// </summary>
		[SerializeField]
		private AchievementType testType;
		
		/// <summary>
		/// テスト実施実績IDインデックス
		/// </summary>
		[SerializeField]
		private int testIndex = 1;
		
		/// <summary>
		/// ソーシャル実績処理状態
		/// </summary>
		private bool isProcessSocialAchievement = false;
		
		/// <summary>
		/// 実績データ取得後にポップアップを開く
		/// </summary>
		public static void Open()
		{
			// The popup opens only after the achievement-top response arrives, and the callback
			// hands that result to the instance Open.
			UIManager.Instance.WaitForResponse<AchievementTop>(HttpApi.GetAchievementTop(), delegate (AchievementTop res)
				{
					UIManager.Instance.Popup<AchievementPopup>().Open(res);
				}
			);
		}

		/// <summary>
		/// ポップアップ
		/// </summary>
		public PopupState Open(AchievementTop achievementTop)
		{
			// Each open starts on the first tab; OnShow applies currentTabIndex to the tab
			// control.
			this.currentTabIndex = 0;
			this.achievementTop = achievementTop;
			InitScroll();
			// The lists must be built before the notice icons and the grid binding below, and this
			// call refills the social queue before CheckSocialAchievement starts draining it.
			SeparationAchievementList();
			CheckSocialAchievement();
			SetTabNoticeIcon();
			// The grids get their data only after ShowPopup; their create, render and click
			// callbacks are assigned in OnFirstShow.
			ShowPopup();
			SetAchievementList();
			return this.state;
		}
		
		/// <summary>
		/// 最初の表示時の呼び出し
		/// </summary>
		protected override void OnFirstShow()
		{
			this.tabControl = Find<TabButtonController>("Info/TabBtns");
			// Tab selections go to OnSelectedTap, which only records the index.
			tabControl.onSelected = OnSelectedTap;
			
			#region 各ページの初期化処理 ================================================
			// ゲームモード
			Find<DataGridPanel>("Info/GameMode/Scroll/Data").OnCreateItem = this.OnCreate_AchievementItem;
			Find<DataGridPanel>("Info/GameMode/Scroll/Data").RenderItem = this.OnRender_AchievementItem;
			// Existing child listeners are removed first so this grid ends up with only the
			// OnClick_Achievement handler.
			Find<DataGridPanel>("Info/GameMode/Scroll/Data").RemoveAllChildEventListener();
			Find<DataGridPanel>("Info/GameMode/Scroll/Data").AddChildEventListener(new DataEvents()
			{
				OnClick = OnClick_Achievement
			});
			// チーム経営
			Find<DataGridPanel>("Info/TeamManagement/Scroll/Data").OnCreateItem = this.OnCreate_AchievementItem;
			Find<DataGridPanel>("Info/TeamManagement/Scroll/Data").RenderItem = this.OnRender_AchievementItem;
			Find<DataGridPanel>("Info/TeamManagement/Scroll/Data").RemoveAllChildEventListener();
			Find<DataGridPanel>("Info/TeamManagement/Scroll/Data").AddChildEventListener(new DataEvents()
			{
				OnClick = OnClick_Achievement
			});
			// 一般
			Find<DataGridPanel>("Info/Normal/Scroll/Data").OnCreateItem = this.OnCreate_AchievementItem;
			Find<DataGridPanel>("Info/Normal/Scroll/Data").RenderItem = this.OnRender_AchievementItem;
			Find<DataGridPanel>("Info/Normal/Scroll/Data").RemoveAllChildEventListener();
			Find<DataGridPanel>("Info/Normal/Scroll/Data").AddChildEventListener(new DataEvents()
			{
				OnClick = OnClick_Achievement
			});
			// 全て受け取るボタン
			EventDelegate.Add(Find<UIButton>("Info/ReceiveAllBtn").onClick, OnClick_ReceiveAllBtn);
			// 各ページの初期化処理 ================================================
			#endregion
			// 閉じるボタン
			EventDelegate.Add(Find<UIButton>("Info/Frame/CloseBtn").onClick, this.OnClick_Close);
			// The test button runs TestApi against the entry chosen by the serialized testType and
			// testIndex.
			EventDelegate.Add(Find<UIButton>("Info/Frame/TestBtn").onClick, OnClick_DevTestBtn);
		}
		
		/// <summary>
		/// テストボタン押下
		/// </summary>
		private void OnClick_DevTestBtn()
		{
			StartCoroutine(TestApi());
		}
		
		/// <summary>
		/// テスト実施実績表示タイプからIDを取得しテスト実績APIを実行
		/// </summary>
		private IEnumerator TestApi()
		{
			try
			{
				this.Loading = true;
				// 表示タイプに応じてリスト取得
				var list = new List<UserAchievement>();
				// testIndex is 1-based, so the default of 1 reads the first entry of the already
				// sorted list.
				if(this.testType == AchievementType.GAME_MODE) list = gameModeList;
				else if(this.testType == AchievementType.TEAM) list = teamManagementList;
				else list = normalList;
				int testId = 0;
				// The test API receives the entry's detail category id, not its achievement id.
				if(list[testIndex-1] != null) testId = list[testIndex-1].achievement.achievementDetailCategory.id;
				else yield break;
				// API実行
				using (var req = HttpApi.PostTestUpdateAchievement(testId))
				{
					// The coroutine waits one frame per pass until the request reaches a final
					// state; on failure it stops with nothing changed.
					while (req.State.IsFinal() == false)
					{
						yield return null;
					}

					if (req.ResultState.IsOK() == false)
					{
						yield break;
					}
				}
			}
			finally
			{
				// Runs on every exit, including the early yield break, so the loading state is
				// always cleared.
				this.Loading = false;
			}
		}
		
		/// <summary>
		/// 表示されたときの呼び出し
		/// </summary>
		protected override void OnShow()
		{
			this.tabControl.SelectIndex = currentTabIndex;
		}

		#region 表示実績関連で使用する処理 ============================================
		/// <summary>
		/// ソーシャル実績チェック
		/// </summary>	
		private void CheckSocialAchievement()
		{
			// Each call handles one queued entry, and the next call comes from the SDK callback
			// after a successful unlock, so the unlocks run one after another.
			if(socialAchievementQueue != null && socialAchievementQueue.Count > 0)
			{
				var a = socialAchievementQueue.Dequeue();
				// Marks the queue as being drained so the claim paths do not start a second chain.
				this.isProcessSocialAchievement = true;
            	// Entries that lack the google flag or an id are dequeued without an SDK call.
            	if (a != null && a.googleAchievement && a.googleAchievementId != string.Empty)
				{
					SdkManager.Instance.UnlockAchievement(a.googleAchievementId, delegate(bool res){
						if(res) CheckSocialAchievement();
						// The processing flag goes back to false only when a callback finds the
						// queue empty.
						if(socialAchievementQueue.Count == 0) this.isProcessSocialAchievement = false;
					});
				}
			}
		}
		
#endregion ============================================
		
		#region 初期化 ============================================
		/// <summary>
		/// スクロール初期化
		/// </summary>
		private void InitScroll()
		{
			// Each scroll view's transform and clip offset are reset together so every list shows
			// from its start when the popup opens.
			Find<Transform>("Info/GameMode/Scroll").localPosition = Vector3.zero;
			Find<UIPanel>("Info/GameMode/Scroll").clipOffset = Vector2.zero;
			Find<Transform>("Info/TeamManagement/Scroll").localPosition = Vector3.zero;
			Find<UIPanel>("Info/TeamManagement/Scroll").clipOffset = Vector2.zero;
			Find<Transform>("Info/Normal/Scroll").localPosition = Vector3.zero;
			Find<UIPanel>("Info/Normal/Scroll").clipOffset = Vector2.zero;
		}
		#endregion ============================================
		
		#region データリスト作成およびソート ============================================
		/// <summary>
		/// 0:ゲームモードリスト / 1:チーム編成リスト / 2:その他リスト へ分別
		/// </summary>
		private void SeparationAchievementList()
		{
			// Every list, including the static social queue, is cleared first so a rebuild after
			// receive-all does not duplicate entries.
			gameModeList.Clear ();
			teamManagementList.Clear ();
			normalList.Clear ();
			receivedPossibleIds.Clear ();
			receiveSocialAchievements.Clear ();
			socialAchievementQueue.Clear ();
			for(int i=0; i<achievementTop.achievement.Count; i++)
			{
				// Entries are routed by category name; anything other than GAME_MODE or TEAM goes
				// to the other list.
				if(achievementTop.achievement[i].achievement.category.name == "GAME_MODE") gameModeList.Add(achievementTop.achievement[i]);
				else if(achievementTop.achievement[i].achievement.category.name == "TEAM") teamManagementList.Add(achievementTop.achievement[i]);
				else normalList.Add(achievementTop.achievement[i]);
				
				// An entry is claimable when it is achieved and has no reward time; it then goes
				// into both the receive-all id list and receiveSocialAchievements, which the
				// receive-all path later filters for google achievements.
				if(achievementTop.achievement[i].achieved && !achievementTop.achievement[i].rewardDtm.HasValue)
				{	
					receiveSocialAchievements.Add(achievementTop.achievement[i].achievement);
					// 受取可能実績IDリスト
					receivedPossibleIds.Add(achievementTop.achievement[i].achievement.id);
				}
				
			}
			// ソーシャル実績
			for(int i=0 ; i < achievementTop.achievementSns.Count ; i++)
			{
				// Each id in achievementSns becomes a google-flagged Achievement with only that id
				// set, queued for CheckSocialAchievement.
				var achi = new Achievement();
				achi.googleAchievement = true;
				achi.googleAchievementId = achievementTop.achievementSns[i];
				socialAchievementQueue.Enqueue(achi);
			}
			// それぞれのリストをソート
			SortAchievementList(gameModeList);
			SortAchievementList(teamManagementList);
			SortAchievementList(normalList);
		}
		
		/// <summary>
		/// 分別したリストを表示
		/// </summary>
		private void SetAchievementList()
		{
			// Assigning Data to each grid's holder shows the lists; the receive-all button is
			// enabled only while receivedPossibleIds holds an id.
			Find<DataHolder>("Info/GameMode/Scroll/Data").Data = gameModeList;
			Find<DataHolder>("Info/TeamManagement/Scroll/Data").Data = teamManagementList;
			Find<DataHolder>("Info/Normal/Scroll/Data").Data = normalList;
			NGUIUtils.IsEnabled(Find<UIButton>("Info/ReceiveAllBtn"), receivedPossibleIds.Count > 0);
		}

		/// <summary>
		/// タブにNoticeIconを表示
		/// </summary>
		private void SetTabNoticeIcon()
		{
			// Category indices 0, 1 and 2 map to the game-mode, team and other tabs in that order,
			// so achievementCategory must hold at least three entries.
			Find("Info/TabBtns/GameMode/Notice").SetActive(achievementTop.achievementCategory[0].newAchieved);
			Find("Info/TabBtns/TeamManagement/Notice").SetActive(achievementTop.achievementCategory[1].newAchieved);
			Find("Info/TabBtns/Normal/Notice").SetActive(achievementTop.achievementCategory[2].newAchieved);
		}
		#endregion ============================================
		
		
		#region リストが生成された時の処理 ============================================
		private void OnCreate_AchievementItem(GameObject go)
		{
			// Each of the three state children has its own reward icon, so all three get the
			// long-press handler when a row is created.
			UIEventListener.Get(UIUtils.Find(go, "Ing/Reward")).onPress = this.OnPress_RewardIcon;
			UIEventListener.Get(UIUtils.Find(go, "Complete/Reward")).onPress = this.OnPress_RewardIcon;
			UIEventListener.Get(UIUtils.Find(go, "Clear/Reward")).onPress = this.OnPress_RewardIcon;
		}
		
		/// <summary>
		/// 報酬アイコン長押し
		/// </summary>
		private void OnPress_RewardIcon(GameObject go, bool isPressed)
		{
			// The icon sits two levels below the row (row/Ing/Reward), and the row's DataHolder
			// carries the UserAchievement.
			var reward = go.transform.parent.parent.GetComponent<DataHolder>().Data as UserAchievement;
			var type = reward.achievement.rewardItem;
			// Pressing opens the item tooltip and releasing closes it, so the tooltip shows only
			// while the icon is held.
			if(isPressed) UIManager.Instance.Popup<Tooltip_ItemPopup>().Open(type.id);
			else UIManager.Instance.Popup<Tooltip_ItemPopup>().Close();
		}
		#endregion ============================================
		
		#region リストが表示された時の呼び出し処理 ============================================		
		/// <summary>
		/// 実績アイテム
		/// </summary>
		private void OnRender_AchievementItem(GameObject go, object value)
		{
			var userAchievement = (UserAchievement)value;
			GameObject modechild = null;
			// All three state children are hidden first so a row rendered earlier in another state
			// does not keep its old child visible; one of them is shown again at the end.
			UIUtils.Find(go, "Ing").SetActive(false);
			UIUtils.Find(go, "Clear").SetActive(false);
			UIUtils.Find(go, "Complete").SetActive(false);
			// 達成 報酬受取アイテム／報酬受取可
			if(userAchievement.achieved)
			{
				// 報酬受取アイテム
				if(userAchievement.rewardDtm.HasValue) modechild = UIUtils.Find(go, "Clear");
				// 報酬受取可
				else modechild = UIUtils.Find(go, "Complete");
			}
			// 未達成
			else
			{
				modechild = UIUtils.Find(go, "Ing");
			}
			// 値反映
			var itemData = CommonData.gameData.GetItemData(userAchievement.achievement.rewardItem.id);
			// The reward amount, icon and description are set only when the reward item exists in
			// game data; otherwise those labels keep their previous contents.
			if(itemData != null)
			{
				// N0 adds group separators and no decimals, so 12000 shows as 12,000 in a culture
				// that uses commas.
				NGUIUtils.Text(UIUtils.Find<UILabel>(modechild, "Reward/Amount"), userAchievement.achievement.rewardItem.amount.ToString("N0"));
				TextureStyles.ItemIcon(UIUtils.Find<UITexture>(modechild, "Reward"), itemData);
				NGUIUtils.Text(UIUtils.Find<UILabel>(modechild, "RewardDesc"), Localization.Get("Achieve_RewardDesc"), itemData.Name);
			}
			UIUtils.Find<UILabel>(modechild, "Name").text = userAchievement.achievement.contentText;
			UIUtils.Find<UILabel>(modechild, "Name/Shadow").text = userAchievement.achievement.contentText;
			UIUtils.Find<UILabel>(modechild, "Desc").text = userAchievement.achievement.title;
			NGUIUtils.Text(UIUtils.Find<UILabel>(modechild, "Progress/Count"), "{0}/{1}", userAchievement.value, userAchievement.achievement.achieveValue);
			// For example 3 of 4 gives 0.75 and a width of 334 (446 × 0.75 = 334.5, truncated); a
			// ratio of 1 or more is capped at the full 446.
			var num = (float)userAchievement.value / (float)userAchievement.achievement.achieveValue;
			// 446 = 達成進捗バー画像の横幅
			UIUtils.Find<UISprite>(modechild, "Progress/ProgressBar").width = num >= 1f ? 446 : (int)(446f * num);
			modechild.SetActive(true);
		}

		/// <summary>
		/// 実績ソート
		/// </summary>
		private void SortAchievementList(List<UserAchievement> list)
		{
			// 達成 報酬受取可
			var achievementAchievedReceivableList = list.FindAll(p => p.achieved && !p.rewardDtm.HasValue);
			// 未達成 途中経過で達成数が0以上
			var achievementNotAchievedProceedingList = list.FindAll(p => !p.achieved && p.value > 0);
			// 未達成 達成数が0
			var achievementNotAchievedNotStartedList = list.FindAll(p => !p.achieved && p.value == 0);
			// 達成 報酬受取済
			var achievementAchievedReceivedList = list.FindAll(p => p.achieved && p.rewardDtm.HasValue);
			// 実績項目テーブルID昇順でソート
			achievementAchievedReceivableList.Sort(delegate (UserAchievement x, UserAchievement y) { return x.achievement.id.CompareTo(y.achievement.id); });
			achievementNotAchievedProceedingList.Sort(delegate (UserAchievement x, UserAchievement y) { return x.achievement.id.CompareTo(y.achievement.id); });
			achievementNotAchievedNotStartedList.Sort(delegate (UserAchievement x, UserAchievement y) { return x.achievement.id.CompareTo(y.achievement.id); });
			achievementAchievedReceivedList.Sort(delegate (UserAchievement x, UserAchievement y) { return x.achievement.id.CompareTo(y.achievement.id); });
			// ソート後のリスト
			list.Clear();
			// The rebuilt order is claimable, in progress (value above 0), not started (value 0),
			// then already claimed, each group by achievement id ascending; a claimed id 1, an
			// in-progress id 5 and a claimable id 9 come out as 9, 5, 1.
			list.AddRange(achievementAchievedReceivableList);
			list.AddRange(achievementNotAchievedProceedingList);
			list.AddRange(achievementNotAchievedNotStartedList);
			list.AddRange(achievementAchievedReceivedList);
		}
		#endregion ============================================

		#region 実績アイテムタップ時の処理 ============================================		
		/// <summary>
		/// 実績タップ
		/// </summary>
		private void OnClick_Achievement(DataEventSource source)
		{
			var holder = source as DataHolder;
			// The tapped row's DataHolder carries the UserAchievement.
			var a = (UserAchievement)holder.Data;
			if(a.achieved)
			{
				// A claimed row does nothing; an achieved but unclaimed row claims its reward at
				// once, with no confirmation popup.
				if(a.rewardDtm.HasValue) return;
				this.StartCoroutine(PostReceiveAchievementReward(a));
			}
			else
			{
				// An unachieved row opens the shortcut popup, and its OK handler does the link-out
				// or the move.
				var popupState = UIManager.Instance.Popup<AchievementShortcutPopup>().Open(a);
				popupState.OnOK = (p) => {
					// OUTLINK achievements are completed through PostAchievementSNS; other content
					// types close the menu popup and move to their screen.
					if(a.achievement.contentType == "OUTLINK")
					{
						this.StartCoroutine(this.PostAchievementSNS(a));
					}
					else
					{
						CloseMenuPopup();
						// CheckUnLockContent returns true only for content types it does not
						// handle itself, so this line moves only for those.
						if(this.CheckUnLockContent(a.achievement.contentType)) CloseNMoveLinkTarget(a.achievement.contentType);
					}
				};
			}
		}

		/// <summary>
		/// 外部リンクAPI
		/// </summary>
		private IEnumerator PostAchievementSNS(UserAchievement userAchievement)
		{
			try
			{
				this.Loading = true;
				using (var req = HttpApi.PostAchievementSNS((AchievementSns)userAchievement.achievement.id))
				{
					while (req.State.IsFinal() == false)
					{
						yield return null;
					}

					if (req.ResultState.IsOK() == false)
					{
						yield break;
					}
					// The URL opens only after the server accepts the call; the entry is then
					// marked achieved locally with value 1 and the other tab's notice flag is set,
					// with no refetch.
					Application.OpenURL(userAchievement.achievement.linkUrl);
					userAchievement.achieved = true;
					userAchievement.value = 1;
					achievementTop.achievementCategory[2].newAchieved = true;
					// 該当実績アイテムを再ソート
					SortAchievementList(normalList);
					SetAchievementList();
					SetTabNoticeIcon();
				}
			}
			finally
			{
				this.Loading = false;
			}
		}
		#region 外部リンク 移動可否チェック
		/// <summary>
		/// 画面を閉じてリンク先へ移動
		/// </summary>
		private void CloseNMoveLinkTarget(string contentType)
		{
			// This popup closes before the move to the target screen.
			Close();
			NPBUIManager.Instance.MoveLinkTarget(contentType);
		}

		/// <summary>
		/// 条件チェック 移動可否
		/// </summary>
		private bool CheckUnLockContent(string contentType)
		{
			// bFlg stays false for both league types, locked or not, since those branches already
			// show a message or start the move.
			var bFlg = false;
			switch (contentType)
			{
				case "NATIONAL_LEAGUE":
					// A team at level 1 is below 2 and gets the not-open message; level 2 or
					// higher moves to NATIONAL_LEAGUE.
					if (CommonData.team.level < ContentCondition.unLockLevel_NB)
					{
						UIManager.Instance.Popup<MessagePopup>().Open("common_text_notopen", false);
					}
					else
					{
						CloseNMoveLinkTarget(contentType);
					}
					break;
				case "OFFICIAL_LEAGUE":
					if (CommonData.team.level < ContentCondition.unLockLevel_OF)
					{
						UIManager.Instance.Popup<MessagePopup>().Open("common_text_notopen", false);
					}
					else
					{
						// Started by method name, so renaming PostCheckOfficialLeagueJoin breaks
						// this call; that coroutine asks the server before moving.
						StartCoroutine("PostCheckOfficialLeagueJoin");
					}
					break;
				default:
					bFlg = true;
					break;
			}
			return bFlg;
		}
		/// <summary>
		/// 外部リンク 移動可否チェック API
		/// </summary>
		private IEnumerator PostCheckOfficialLeagueJoin()
		{
			try
			{
				this.Loading = true;
				using (var req = HttpApi.PostOF_BridgePageInfo())
				{
					while (req.State.IsFinal() == false)
					{
						yield return null;
					}
					if (req.ResultState.IsOK() == false)
					{
						yield break;
					}
					var summary = HttpApiUtils.GetResponse<OfficialLeagueSummary>(req);
					// A null summary shows the not-open message instead of moving.
					if (summary == null)
					{
						UIManager.Instance.Popup<MessagePopup>().Open("common_text_notopen", false);
					}
					else
					{
						CloseNMoveLinkTarget("OFFICIAL_LEAGUE");
					}
				}
			}
			finally
			{
				this.Loading = false;
			}
		}
		#endregion 
		#region Menu Popup 閉じる処理
		private void CloseMenuPopup()
		{
			// Only the first MenuPopup found among the open popups is closed.
			for (int i = 0; i < UIManager.Instance.CurrentPopups.Count; i++)
			{
				if (UIManager.Instance.CurrentPopups[i] is MenuPopup)
				{
					var popup = UIManager.Instance.CurrentPopups[i] as MenuPopup;
					// 処理対象発見時にポップアップ処理終了
					popup.Close();
					break;
				}
			}
		}
		#endregion

		private void OnClick_ReciveBtn(GameObject go)
		{
			// Reads the UserAchievement from the DataHolder on the passed object itself and starts
			// the same claim coroutine as a row tap.
			var achie = go.GetComponent<DataHolder>().Data as UserAchievement;
			this.StartCoroutine(PostReceiveAchievementReward(achie));
		}
		
		/// <summary>
		/// 実績報酬受取API
		/// </summary>
		private IEnumerator PostReceiveAchievementReward(UserAchievement userAchievement)
		{
			try
			{
				this.Loading = true;
				using (var req = HttpApi.PostReceiveAchievementReward(userAchievement.achievement.id))
				{
					while (req.State.IsFinal() == false)
					{
						yield return null;
					}

					if (req.ResultState.IsOK() == false)
					{
						yield break;
					}
					var result = HttpApiUtils.GetResponse<AchievementRewardResult>(req);
					UIManager.Instance.Popup<CommonItemRewardPopup>().Open(result.userAchievement.achievement.rewardItem);
					SoundManager.Instance.PlaySoundByKey("STAR_REWARD_POPUP");

					if(userAchievement.achievement.category.name == "GAME_MODE")
					{
						// The claimed entry is replaced by the next achievement in its chain when
						// the server returns one, otherwise by the updated claimed entry; the
						// re-sort then moves it to its new group.
						ChangeAchievementListElement(gameModeList, result.userAchievement, result.userNextAchievement == null ? result.userAchievement : result.userNextAchievement);
						SortAchievementList(gameModeList);
					}
					else if(userAchievement.achievement.category.name == "TEAM")
					{
						ChangeAchievementListElement(teamManagementList, result.userAchievement, result.userNextAchievement == null ? result.userAchievement : result.userNextAchievement);
						SortAchievementList(teamManagementList);
					}
					else
					{
						ChangeAchievementListElement(normalList, result.userAchievement, result.userNextAchievement == null ? result.userAchievement : result.userNextAchievement);
						SortAchievementList(normalList);
					}
					// Category notice flags come from the server result, so the tab icons reflect
					// it after rebinding.
					achievementTop.achievementCategory = result.achievementCategory;
					SetAchievementList();
					SetTabNoticeIcon();
					// A claimed google achievement is queued, and a new unlock chain starts only
					// if none is running.
					if(userAchievement.achievement.googleAchievement && userAchievement.achievement.googleAchievementId != string.Empty)
					{
						socialAchievementQueue.Enqueue(userAchievement.achievement);
						if(socialAchievementQueue.Count > 0)
						{
							if(!this.isProcessSocialAchievement)
							{
								CheckSocialAchievement();
							}
						}
					}
				}
			}
			finally
			{
				this.Loading = false;
			}
		}

		/// <summary>
		/// リストの要素を置き換える
		/// </summary>
		private void ChangeAchievementListElement(List<UserAchievement> list, UserAchievement beforeElement, UserAchievement afterElement)
		{
			for(int i=0; i<list.Count; i++)
			{
				if(list[i].achievement.id == beforeElement.achievement.id)
				{
					// Only the first entry with that achievement id is replaced; its id also
					// leaves receivedPossibleIds, so the receive-all button turns off once none
					// are left.
					list[i] = afterElement;
					if(receivedPossibleIds.Contains(beforeElement.achievement.id)) receivedPossibleIds.Remove(beforeElement.achievement.id);
					break;
				}
			}
		}
		#endregion ============================================

		#region タブタップ時の呼び出し処理 ============================================
		private void OnSelectedTap(int selectedIndex)
		{
			// The index is kept so OnShow can select this tab again when the popup is shown.
			currentTabIndex = selectedIndex;
		}
		#endregion ============================================

		#region 全て受け取るボタンをタップ時の呼び出し処理 ============================================
		private void OnClick_ReceiveAllBtn()
		{
			// Started by method name; renaming PostReceiveAchievementRewardAll breaks this call.
			this.StartCoroutine ("PostReceiveAchievementRewardAll");
		}
		
		/// <summary>
		/// 全ての実績報酬受取API
		/// </summary>
		private IEnumerator PostReceiveAchievementRewardAll()
		{
			try
			{
				this.Loading = true;
				using (var req = HttpApi.PostReceiveAchievementRewardAll(receivedPossibleIds))
				{
					while (req.State.IsFinal() == false)
					{
						yield return null;
					}

					if (req.ResultState.IsOK() == false)
					{
						yield break;
					}
					var result = HttpApiUtils.GetResponse<AchievementReceivedAllResult>(req);
					// The server's full achievement list and categories replace the local copy,
					// and the tab lists are rebuilt from it.
					achievementTop.achievement = result.achievement;
					achievementTop.achievementCategory = result.achievementCategory;
					UIManager.Instance.Popup<CommonItemRewardPopup>().Open(result.achievedItems);
					SoundManager.Instance.PlaySoundByKey("STAR_REWARD_POPUP");
					// Copied first because SeparationAchievementList clears
					// receiveSocialAchievements and the static queue, then refills the queue from
					// achievementSns.
					var claimedSocialAchievements = new List<Achievement>(receiveSocialAchievements);
					SeparationAchievementList();
					SetTabNoticeIcon();
					SetAchievementList();
					// 外部用実績
					for(var i=0; i < claimedSocialAchievements.Count; i++)
					{
						// Of the entries that were claimable before the call, only google ones
						// with an id are queued.
						if(claimedSocialAchievements[i].googleAchievement && claimedSocialAchievements[i].googleAchievementId != string.Empty)
						{
							socialAchievementQueue.Enqueue(claimedSocialAchievements[i]);
							if(socialAchievementQueue.Count > 0)
							{
								if(!this.isProcessSocialAchievement)
								{
									CheckSocialAchievement();
								}
							}
						}
					}
				}
			}
			finally
			{
				this.Loading = false;
			}
		}
		#endregion ============================================

		#region 閉じるボタンをタップ時の呼び出し処理 ============================================
		private void OnClick_Close()
		{
			// 全ての項目が受取済みか
			if(NPBUIManager.Instance.IsViewLoaded<LobbyView>())
			{
				// The lobby badge stays on while any list still holds an achieved, unclaimed
				// entry; it is updated only when the lobby view is loaded.
				LobbyView.achievementNoticeBadge = (gameModeList.Exists(m => m.achieved && !m.rewardDtm.HasValue) || teamManagementList.Exists(m => m.achieved && !m.rewardDtm.HasValue) || normalList.Exists(m => m.achieved && !m.rewardDtm.HasValue));
				NPBUIManager.Instance.View<LobbyView>().SetBadgeState();
			}
			Close();
		}
		#endregion ============================================
	}
}
