/*
 * Drives the player locker screen, which has three tabs over the same `CommonData.players` roster:
 * a main list with one selected player and the level-up and order-info actions, a lock list where
 * several players can be selected and locked or unlocked together, and a release list limited to
 * unlocked players who are not playing. Entry goes through `Show()`, which chains a server request
 * for a temporary guide reward (first visit only) and a storebox summary request before
 * `Show(summary, reward)` builds all three lists and selects tab 0. Each list's filter and sort
 * are kept in fields. `OnShow` clears them, and `OnSyncPlayers` saves them so a rebuild keeps the
 * user's view. Server calls for lock, unlock, locker expansion and storebox refresh run as
 * coroutines that hold `Loading` true until the request reaches a final state.
 */
using Valvador;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace BRIDEREN
{
    /// <summary>
    /// The screen's per-show state lives in fields shared by the entry methods, the tab handler and
    /// the sync callbacks. `selectLevelupPlayer` and `promoteGuideReward` change how the main tab
    /// picks its selected player, so they must be set before `OnSelectedTap` runs.
    /// </summary>
    public class PlayerLockerView : UIView
    {
        // 선수목록(메인)
        [SerializeField]
        private PlayerCardList list_Main;
        // 선수목록(보호)
        [SerializeField]
        private PlayerCardList list_Lock;
        // 선수목록(해제)
        [SerializeField]
        private PlayerCardList list_Release;
        // 슬라이드 네비게이터 (탭 컨트롤러)
        [SerializeField]
        private TabButtonController tabControl;

        // (편집 전용) 선택된 선수
        private Player selectPlayer_Main;
        // (편집 전용) 선수강화에서 코치선수가 강화에 사용될 선수
        private Player selectLevelupPlayer;
        // 현재 탭
        private Tabs currentTab = Tabs.Main;
        // 토글 버튼
        private ToggleButtonRenderer toggleBtn;

        // 선수목러: 선수필터
        private PlayerFilter filter_Main;
        // 선수보호: 선수필터
        private PlayerFilter filter_Lock;
        // 선수해제: 선수필터
        private PlayerFilter filter_Release;
        // 선수목록: 선수정렬
        private PlayerSortOption sort_Main;
        // 선수보호: 선수정렬
        private PlayerSortOption sort_Lock;
        // 선수해제: 선수정렬
        private PlayerSortOption sort_Release;
        // 선수창고 요약
        private StoreboxSummaryRespone storeboxSummaryRespone;
        // 경험치축적 이벤트 보상
        private PromoteGuideReward promoteGuideReward;

        #region 인터페이스

        /// <summary>
        /// 선수창고 화면을 표시합니다.
        /// </summary>
        public void Show()
        {
            // Cleared first so a level-up target left over from an earlier visit cannot reopen the
            // level-up popup.
            selectLevelupPlayer = null;
            // Until the stored-experience guide is marked done, the guide branch runs instead, and
            // any pending level-up player id is left untouched for a later visit.
            if (!CommonData.user.promoteGuideData.storedExp)
            {
                Show_PromotoGuide();
            }
            else
            {
                // The id is read once and reset to 0, so the automatic level-up popup opens on
                // this entry only. A value of 0 or less means no target.
                if (CommonData.selectedLevelupPlayerID > 0)
                {
                    // If the lookup fails, `selectLevelupPlayer` stays null and the screen opens
                    // normally.
                    selectLevelupPlayer = CommonData.FindPlayer(CommonData.selectedLevelupPlayerID);
                    CommonData.selectedLevelupPlayerID = 0;
                }

                this.Show_Default();
            }
        }

        /// <summary>
        /// (경험치축적) 튜토리얼
        /// </summary>
        public void Show_PromotoGuide()
        {
            // Asks the server for the temporary guide reward. Its `player[0]` is shown at the top
            // of the main list and passed to the level-up popup as a preview, and it is not added
            // to `CommonData.players`.
            UIManager.Instance.WaitForResponse(HttpApi.PostPromoteGuideTempReward(PromoteGuideType.STORED_EXP),
                (PromoteGuideReward res) =>
                {
                    this.Show_Default(res);
                });
        }

        /// <summary>
        /// 기본 동작 일 때
        /// </summary>
        public void Show_Default(PromoteGuideReward promoteGuideReward = null)
        {
            // Both entry paths end here. The storebox summary must arrive before the screen is
            // built, because `SetInfo_StoreBoxBtn` reads it without a null check.
            UIManager.Instance.WaitForResponse(HttpApi.PostStoreboxSummary(),
                (StoreboxSummaryRespone res) =>
                {
                    // Goes through `UIManager`'s registered view, not `this`, and passes the guide
                    // reward (or null) along with the summary.
                    UIManager.Instance.View<PlayerLockerView>().Show(res, promoteGuideReward);
                });
        }

        /// <summary>
        /// The final build step. It must run after `OnFirstShow` has wired the list callbacks, and
        /// the field assignments come before `SetInfo` and `OnSelectedTap` because both read them.
        /// </summary>
        public void Show(StoreboxSummaryRespone storeboxSummaryRespone, PromoteGuideReward promoteGuideReward = null)
        {
            SingletonMonoBehaviour<SoundManager>.Instance.PlayBgm(BgmKey, false);

            this.promoteGuideReward = promoteGuideReward;
            this.storeboxSummaryRespone = storeboxSummaryRespone;
            // The tab controller is reset to the first tab to match the explicit
            // `OnSelectedTap(0)` call below.
            tabControl.SelectIndex = 0;

            this.ShowLayer();
            this.SetInfo();
            // Called by hand because setting `SelectIndex` is not relied on to fire `onSelected`.
            // It picks the main selection, which may be a copy of `selectLevelupPlayer`.
            this.OnSelectedTap(0);

            //튜토리얼
            if (promoteGuideReward != null)
                Tutorial_PlayerLockerStoreExp();
            else if (selectLevelupPlayer != null)
            {
                // Runs after `OnSelectedTap(0)` so the popup receives the level-up player already
                // chosen as `selectPlayer_Main`. The field is cleared afterwards so later tab
                // switches fall back to the first listed player. The guide tutorial takes priority
                // over this branch.
                OnClick_LevelUpBtn();
                selectLevelupPlayer = null;
            }
        }

        #endregion

        /// <summary>
        /// One-time wiring. All three lists share the same render callback, whose selection test
        /// depends on `currentTab`, while each list has its own selection handler.
        /// </summary>
        protected override void OnFirstShow()
        {
            tabControl.onSelected = OnSelectedTap;
            list_Main.RenderItem = OnRender_Player;
            list_Lock.RenderItem = OnRender_Player;
            list_Release.RenderItem = OnRender_Player;
            list_Main.OnSelectionChange = OnClick_MianListPlayer;
            list_Lock.OnSelectionChange = OnClick_LockListPlayer;
            list_Release.OnSelectionChange = OnClick_ReleaseListPlayer;

            EventDelegate.Add(Find<UIButton>("HelpBtn").onClick, OnClick_HelpBtn);
            EventDelegate.Add(Find<UIButton>("Button/BackBtn").onClick, OnClick_BackBtn);
            EventDelegate.Add(Find<UIButton>("Main/Button/StoreBoxBtn").onClick, OnClick_StoreBoxBtn);
            EventDelegate.Add(Find<UIButton>("Main/LevelUpBtn").onClick, OnClick_LevelUpBtn);
            EventDelegate.Add(Find<UIButton>("Main/OrderInfoBtn").onClick, OnClick_OrderInfoBtn);
            EventDelegate.Add(Find<UIButton>("Main/PlayerList/Title/State/LockerAddBtn").onClick, OnClick_LockerAddBtn);
            EventDelegate.Add(Find<UIButton>("Lock/Button/LockBtn").onClick, OnClick_LockBtn);
            EventDelegate.Add(Find<UIButton>("Lock/Button/UnlockBtn").onClick, OnClick_UnlockBtn);
            EventDelegate.Add(Find<UIButton>("Release/Button/ReleaseBtn").onClick, OnClick_ReleaseBtn);
            EventDelegate.Add(Find<UIButton>("Release/Button/ReleaseAllBtn").onClick, OnClick_ReleaseAllBtn);

            this.toggleBtn = Find<ToggleButtonRenderer>("TabBtn/ToggleBtn");

            // The toggle button found above is handed to the selected player's info renderer, so
            // the `isEnabled` change in `OnSelectedTap` also reaches that renderer.
            PlayerInfoRenderer renderer = Find<BRIDEREN.PlayerDetail>("Main/SelectedPlayer").InfoRenderer;
            renderer.ToggleButton = this.toggleBtn;
        }

        protected override void OnShow()
        {
            // Loads the saved per-player prefs (used by the "New" marker) before the roster is
            // sorted and rendered.
            NPBUIManager.Instance.LoadCurrentPlayersPrefs();

            CommonData.players.Sort(new ComparePlayer_New());

            // Clearing every filter and sort means each visit starts unfiltered. Mid-visit
            // rebuilds keep them only through `OnSyncPlayers`.
            this.filter_Main = null;
            this.filter_Lock = null;
            this.filter_Release = null;
            this.sort_Main = null;
            this.sort_Lock = null;
            this.sort_Release = null;
            this.currentTab = Tabs.Main;
        }

        /// <summary>
        /// Saves the prefs loaded in `OnShow` and drops all selections, so a later show does not
        /// start with stale multi-selections.
        /// </summary>
        protected override void OnDisableLayer()
        {
            NPBUIManager.Instance.SaveCurrentPlayersPrefs();

            list_Main.ClearSelection();
            list_Lock.ClearSelection();
            list_Release.ClearSelection();
        }

        // 콘텐츠 내용을 표시합니다.
        private void SetInfo()
        {
            // 보유한 경험치
            Find<UILabel>("Saved_XP").text = CommonData.team.savedExp.ToString("N0");

            // 선수목록: 메인
            SetInfo_Main();
            // 선수목록: 보호
            SetInfo_Lock();
            // 선수목록: 해제
            SetInfo_Release();
        }

        /// <summary>
        /// The main list gets its own copy of the roster, so the guide reward player can be
        /// inserted without changing `CommonData.players`.
        /// </summary>
        private void SetInfo_Main()
        {
            // 선수목록
            List<Player> listPlayer = new List<Player>(CommonData.players);

            // 경험치축적 튜토리얼(선수 1명 추가)
            if (promoteGuideReward != null)
                listPlayer.Insert(0, promoteGuideReward.player[0]);

            // The header counts below still use `CommonData.players.Count`, so the inserted guide
            // player does not count against the locker size.
            list_Main.Init(listPlayer, PlayerFilterType.All, this.filter_Main, this.sort_Main, null, false, false);
            list_Main.ClearSelection();

            // The store-box badge is refreshed from the last stored summary without a new request.
            SetInfo_MainListCount();
            SetInfo_StoreBoxBtn();
        }

        /// <summary>
        /// Expansion is offered only when the user model allows more locker size. For example, 40
        /// players in a 50-slot locker shows "40" and "/50".
        /// </summary>
        private void SetInfo_MainListCount()
        {
            Find<UILabel>("Main/PlayerList/Title/State/Current").text = CommonData.players.Count.ToString();
            Find<UILabel>("Main/PlayerList/Title/State/Total").text = string.Format("/{0}", CommonData.user.playerLockerSize);
            Find<UIButton>("Main/PlayerList/Title/State/LockerAddBtn").isEnabled = CommonData.user.IsPossibleAddLockerSize;
        }

        /// <summary>
        /// "New" follows the summary flag. The count badge is hidden at 0, shows the exact number
        /// up to 99, and shows "99+" from 100 upward (for example, 150 becomes "99+").
        /// </summary>
        private void SetInfo_StoreBoxBtn()
        {
            Find("Main/Button/StoreBoxBtn/New").SetActive(storeboxSummaryRespone.newPlayer);
            Find("Main/Button/StoreBoxBtn/Num").SetActive(0 < storeboxSummaryRespone.storePlayerCount);
            if (0 < storeboxSummaryRespone.storePlayerCount)
                Find<UILabel>("Main/Button/StoreBoxBtn/Num").text = storeboxSummaryRespone.storePlayerCount <= 99 ? storeboxSummaryRespone.storePlayerCount.ToString() : "99+";
        }

        /// <summary>
        /// The lock tab lists every player, locked or not, because the same selection can be sent
        /// to either lock or unlock. The counter reads 0 right after `ClearSelection`.
        /// </summary>
        private void SetInfo_Lock()
        {
            list_Lock.Init(CommonData.players, PlayerFilterType.All, this.filter_Lock, this.sort_Lock, null, false, true);
            list_Lock.ClearSelection();
            Find<UILabel>("Lock/PlayerList/Title/State/Current").text = list_Lock.Selections.Count.ToString();

            SetState_LockBtns();
        }

        /// <summary>
        /// Only players who are neither locked nor playing can be released. If none qualify,
        /// Release All is disabled and the empty marker is shown.
        /// </summary>
        private void SetInfo_Release()
        {
            // 비보호된 선수목록
            var nonLockPlayers = CommonData.players.FindAll(p => p.locked == false && p.IsPlaying == false);

            list_Release.Init(nonLockPlayers, PlayerFilterType.All, this.filter_Release, this.sort_Release, null, false, true);
            list_Release.ClearSelection();
            Find<UILabel>("Release/PlayerList/Title/State/Current").text = list_Release.Selections.Count.ToString();
            Find<UIButton>("Release/Button/ReleaseAllBtn").isEnabled = nonLockPlayers.Count > 0;
            Find("Release/Empty").SetActive(nonLockPlayers.Count == 0);

            SetState_ReleaseBtns();
        }

        /// <summary>
        /// Both lock and unlock need at least one selected player. The state of the selected
        /// players is not checked here.
        /// </summary>
        private void SetState_LockBtns()
        {
            Find<UIButton>("Lock/Button/LockBtn").isEnabled = list_Lock.Selections.Count > 0;
            Find<UIButton>("Lock/Button/UnlockBtn").isEnabled = list_Lock.Selections.Count > 0;
        }

        private void SetState_ReleaseBtns()
        {
            Find<UIButton>("Release/Button/ReleaseBtn").isEnabled = list_Release.Selections.Count > 0;
        }

        /// <summary>
        /// Used by both render callbacks. On the main tab, selection is the single
        /// `selectPlayer_Main` matched by id. On the other tabs it is membership in that list's
        /// multi-selection, so with 3 players selected on the lock tab, each of those 3 ids returns
        /// true.
        /// </summary>
        private bool IsSelectedPlayer(long playerId)
        {
            bool selected = false;
            switch (currentTab)
            {
                case Tabs.Main:
                    selected = (this.selectPlayer_Main != null) ? (this.selectPlayer_Main.id == playerId) : false;
                    break;
                case Tabs.Lock:
                    selected = (list_Lock.Selections.Find(p => p.id == playerId) != null);
                    break;
                case Tabs.Release:
                    selected = (list_Release.Selections.Find(p => p.id == playerId) != null);
                    break;
            }
            return selected;
        }

        /// <summary>
        /// Rebuilds the main list from scratch after an outside change. The null filter and sort
        /// reset the user's main view, and the first player in the new order becomes the selection.
        /// </summary>
        public void RefreshLockerMain()
        {
            NPBUIManager.Instance.LoadCurrentPlayersPrefs();

            CommonData.players.Sort(new ComparePlayer_New());
            list_Main.Init(CommonData.players, PlayerFilterType.All, null, null, null, true, true);
            // The selection is looked up again in `CommonData` by id, so the detail panel shows
            // the roster's instance.
            selectPlayer_Main = CommonData.FindPlayer(list_Main.Players[0].id);
            list_Main.ClearSelection();
            list_Main.SelectPlayer(selectPlayer_Main);
            Find<DataHolder>("Main/SelectedPlayer").Data = selectPlayer_Main;
            Find("Main/OrderInfoBtn").SetActive((selectPlayer_Main != null) && selectPlayer_Main.IsPlaying);

            SetInfo_MainListCount();

            // The store-box badge is re-fetched from the server here, unlike `SetInfo_Main`, which
            // reuses the cached summary.
            StartCoroutine(PostStoreboxSummary());
        }

        // 보유한 경험치 정보가 변경되었을 때
        private void OnSyncTeam()
        {
            // 보유한 경험치
            Find<UILabel>("Saved_XP").text = CommonData.team.savedExp.ToString("N0");
        }

        // 사용자 정보가 변경되었을 때
        private void OnSyncUser()
        {
            // The locker size may have changed, for example after an expansion, so only the header
            // counts and the add button are redrawn.
            SetInfo_MainListCount();
        }

        // 선수목록이 변경되었을 때
        private void OnSyncPlayers()
        {
            // `SetInfo` re-initialises every list from these fields, so the current filter and
            // sort of each list are saved first. Without this step a roster change would reset the
            // user's view.
            filter_Main = list_Main.Filter;
            sort_Main = list_Main.SortOption;
            filter_Lock = list_Lock.Filter;
            sort_Lock = list_Lock.SortOption;
            filter_Release = list_Release.Filter;
            sort_Release = list_Release.SortOption;

            // Any roster change ends the guide preview. Clearing the reward removes the temporary
            // player from the next `SetInfo_Main`, and clearing the selection keeps the detail
            // panel from holding a player that is not in the roster.
            if (promoteGuideReward != null)
            {
                CommonData.players.Sort(new ComparePlayer_New());
                selectPlayer_Main = null;
                promoteGuideReward = null;
            }

            SetInfo();

            // Only the detail panel is refreshed, with the updated roster instance found by id.
            // The field itself keeps the older object.
            if (selectPlayer_Main != null)
            {
                Find<DataHolder>("Main/SelectedPlayer").Data = CommonData.FindPlayer(selectPlayer_Main.id);
            }
        }

        /// <summary>
        /// The try/finally clears `Loading` on every exit, including a failed request. Nothing here
        /// rebuilds the lists or clears the selection after the call.
        /// </summary>
        private IEnumerator PostPlayerLock()
        {
            try
            {
                this.Loading = true;

                // The ids are taken at request time, so selections made while the request is
                // running are not sent.
                List<long> selectedIDs = list_Lock.Selections.ConvertAll(p => p.id);
                using (var req = HttpApi.PostPlayerLock(selectedIDs.ToArray()))
                {
                    // Polls once per frame until the request reaches a final state, then disposes
                    // it through `using`.
                    while (req.State.IsFinal() == false)
                        yield return null;

                    if (req.ResultState.IsOK() == false)
                        yield break;
                }
            }
            finally
            {
                this.Loading = false;
            }
        }

        /// <summary>
        /// Mirrors `PostPlayerLock` with the same selected ids, sending them to the unlock
        /// endpoint.
        /// </summary>
        private IEnumerator PostPlayerUnLock()
        {
            try
            {
                this.Loading = true;

                List<long> selectedIDs = list_Lock.Selections.ConvertAll(p => p.id);
                using (var req = HttpApi.PostPlayerUnLock(selectedIDs.ToArray()))
                {
                    while (req.State.IsFinal() == false)
                        yield return null;

                    if (req.ResultState.IsOK() == false)
                        yield break;
                }
            }
            finally
            {
                this.Loading = false;
            }
        }

        /// <summary>
        /// Started from the expansion popup's OK handler. The success toast appears only when the
        /// result is OK.
        /// </summary>
        private IEnumerator PostLockerExpansion()
        {
            try
            {
                this.Loading = true;

                using (var req = HttpApi.PostLockerExpansion())
                {
                    while (req.State.IsFinal() == false)
                        yield return null;

                    if (req.ResultState.IsOK() == false)
                        yield break;

                    //성공메시지
                    NPBUIManager.Instance.Popup<ToastMessagePopup>().Open("Player_locker_extend_text02");
                }
            }
            finally
            {
                this.Loading = false;
            }
        }

        /// <summary>
        /// Replaces the cached summary only on success. On failure the badge keeps showing the
        /// previous values.
        /// </summary>
        private IEnumerator PostStoreboxSummary()
        {
            try
            {
                this.Loading = true;

                using (var req = HttpApi.PostStoreboxSummary())
                {
                    while (req.State.IsFinal() == false)
                        yield return null;

                    if (req.ResultState.IsOK() == false)
                        yield break;

                    storeboxSummaryRespone = HttpApiUtils.GetResponse<StoreboxSummaryRespone>(req);

                    SetInfo_StoreBoxBtn();
                }
            }
            finally
            {
                this.Loading = false;
            }
        }

        /// <summary>
        /// Full render of a card: binds the player, shows "New" from the prefs loaded in `OnShow`,
        /// and sets the highlight based on the current tab.
        /// </summary>
        private void OnRender_Player(GameObject go, object value)
        {
            Player player = (Player)value;

            UIUtils.Find<DataHolder>(go, string.Empty).Data = player;

            UIUtils.Find(go, "New").SetActive(NPBUIManager.Instance.IsNewLockerPlayer(player.id));

            PlayerCardSlot slot = go.GetComponent<PlayerCardSlot>();
            slot.Selected = IsSelectedPlayer(player.id);
        }

        /// <summary>
        /// A lighter pass used by `Redraw` that only updates the highlight and leaves the bound
        /// data alone.
        /// </summary>
        private void OnRedraw_Player(GameObject go, object value)
        {
            Player player = (Player)value;

            PlayerCardSlot slot = go.GetComponent<PlayerCardSlot>();
            slot.Selected = IsSelectedPlayer(player.id);
        }

        // => 선수 탭 변경
        private void OnSelectedTap(int selectedIndex)
        {
            // The index is cast directly, so the tab controller's button order must match the enum
            // order Main, Lock, Release.
            currentTab = (Tabs)selectedIndex;

            // The info toggle works only on the main tab, where a single player is shown in
            // detail.
            this.toggleBtn.GetComponent<UIButton>().isEnabled = currentTab == Tabs.Main;

            if( currentTab != Tabs.Main)
            {
                // Leaving the main tab drops its list selection, while `selectPlayer_Main` is
                // kept.
                this.list_Main.ClearSelection();
            }

            switch (currentTab)
            {
                case Tabs.Main:
                    // Priority order: a copy of the requested level-up player, then the guide
                    // reward player, then the first player in the main list's current order. The
                    // guide player is used directly because it is not in `CommonData.players`, so
                    // `FindPlayer` could not return it.
                    if (selectLevelupPlayer != null)
                        selectPlayer_Main = selectLevelupPlayer.Copy();
                    else
                        selectPlayer_Main = promoteGuideReward == null ? CommonData.FindPlayer(list_Main.Players[0].id) : promoteGuideReward.player[0];

                    Find<DataHolder>("Main/SelectedPlayer").Data = selectPlayer_Main;
                    // The order-info button appears only for a selected player whose `IsPlaying`
                    // is true.
                    Find("Main/OrderInfoBtn").SetActive((selectPlayer_Main != null) && selectPlayer_Main.IsPlaying);
                    list_Main.SelectPlayer(selectPlayer_Main);
                    break;

                case Tabs.Lock:
                    // Switching to the lock or release tab always starts with an empty
                    // multi-selection, and the redraw removes old highlights.
                    list_Lock.ClearSelection();
                    list_Lock.Redraw(OnRedraw_Player);
                    break;

                case Tabs.Release:
                    list_Release.ClearSelection();
                    list_Release.Redraw(OnRedraw_Player);
                    break;
            }
        }

        // => 선수선택이 변경되었을 때
        private void OnClick_MianListPlayer()
        {
            // An empty selection is ignored, so deselecting a card keeps the previous player in
            // the detail panel.
            if (list_Main.Selections.Count == 0)
                return;

            // The main list is treated as single-select, and only the first entry of `Selections`
            // is used.
            if (this.selectPlayer_Main == null)
            {
                this.selectPlayer_Main = list_Main.Selections[0];
            }
            else if( this.selectPlayer_Main.id != list_Main.Selections[0].id)
            {
                this.selectPlayer_Main = list_Main.Selections[0];
            }

            if (selectPlayer_Main != null)
            {
                Find<DataHolder>("Main/SelectedPlayer").Data = selectPlayer_Main;
                Find("Main/OrderInfoBtn").SetActive((selectPlayer_Main != null) && selectPlayer_Main.IsPlaying);
                // Redrawing moves the highlight, because `IsSelectedPlayer` now matches the new
                // id.
                list_Main.Redraw(OnRedraw_Player);
            }
        }

        // => 선수선택이 변경되었을 때
        private void OnClick_LockListPlayer()
        {
            // The counter, the highlights and the button states are refreshed together after every
            // selection change.
            Find<UILabel>("Lock/PlayerList/Title/State/Current").text = list_Lock.Selections.Count.ToString();
            list_Lock.Redraw(OnRedraw_Player);
            SetState_LockBtns();
        }

        // => 선수선택이 변경되었을 때
        private void OnClick_ReleaseListPlayer()
        {
            Find<UILabel>("Release/PlayerList/Title/State/Current").text = list_Release.Selections.Count.ToString();
            list_Release.Redraw(OnRedraw_Player);
            SetState_ReleaseBtns();
        }

        /// <summary>
        /// 도움말
        /// </summary>
        private void OnClick_HelpBtn()
        {
            // Each tab opens its own guide page.
            switch (currentTab)
            {
                case Tabs.Main:
                    UIManager.Instance.Popup<Tutorial_UIGuidePopup>().Open("PlayerLocker_A");
                    break;

                case Tabs.Lock:
                    UIManager.Instance.Popup<Tutorial_UIGuidePopup>().Open("PlayerLocker_B");
                    break;

                case Tabs.Release:
                    UIManager.Instance.Popup<Tutorial_UIGuidePopup>().Open("PlayerLocker_C");
                    break;
            }
        }

        /// <summary>
        /// 뒤로가기
        /// </summary>
        private void OnClick_BackBtn()
        {
            // 선수관리 화면으로 이동
            UIManager.Instance.View<PlayerManagementView>().Show();
        }

        /// <summary>
        /// The popup is opened through a static call rather than the `UIManager` popup stack used
        /// elsewhere.
        /// </summary>
        private void OnClick_StoreBoxBtn()
        {
            // 보관함 선수 팝업 오픈
            PlayerStoreBoxPopup.Open();
        }

        private void OnClick_LevelUpBtn()
        {
            // The guide reward is passed on, so during the tutorial the popup works with the
            // temporary player.
            PopupState p = UIManager.Instance.Popup<PlayerSavedExpUsePopup>().Open(this.selectPlayer_Main, promoteGuideReward);
            p.OnClose = (PopupState state) =>
            {
                // 강화 대상 선수가 변경됨
                long nextSelectedPlayerId = (long)state.ResultParam;
                // The popup returns the player id that became the level-up target. A value of 0 or
                // less leaves the current selection as it is, and a positive id moves the list
                // selection and detail panel to that player.
                if (nextSelectedPlayerId > 0)
                {
                    selectPlayer_Main = CommonData.FindPlayer(nextSelectedPlayerId);
                    this.list_Main.ClearSelection();
                    this.list_Main.SelectPlayer(selectPlayer_Main);
                    Find<DataHolder>("Main/SelectedPlayer").Data = selectPlayer_Main;
                    Find("Main/OrderInfoBtn").SetActive((selectPlayer_Main != null) && selectPlayer_Main.IsPlaying);
                }
            };
        }

        private void OnClick_OrderInfoBtn()
        {
            UIManager.Instance.Popup<LineupPropertyInfoPopup>().Open(this.selectPlayer_Main);
        }

        private void OnClick_LockerAddBtn()
        {
            // Expansion info is fetched first so the popup can show it. The actual expansion
            // request starts only when the user confirms with OK.
            UIManager.Instance.WaitForResponse(HttpApi.PostLockerExpansionInfo(false), (LockerExpansion r) =>
            {
                PopupState p = UIManager.Instance.Popup<PlayerLockerExtendPopup>().Open(false, r);
                p.OnOK = (PopupState state) =>
                {
                    StartCoroutine(PostLockerExpansion());
                };
            });
        }

        private void OnClick_LockBtn()
        {
            StartCoroutine(PostPlayerLock());
        }

        private void OnClick_UnlockBtn()
        {
            StartCoroutine(PostPlayerUnLock());
        }

        /// <summary>
        /// The release popup receives the current selection list; the release-all popup receives
        /// every player shown in the release list.
        /// </summary>
        private void OnClick_ReleaseBtn()
        {
            UIManager.Instance.Popup<PlayerReleaseConfirmPopup>().Open(list_Release.Selections);
        }

        private void OnClick_ReleaseAllBtn()
        {
            UIManager.Instance.Popup<PlayerReleaseAllPopup>().Open(list_Release.Players);
        }

        /// <summary>
        /// Escape routes through `NPBUIManager`, while the back button shows `PlayerManagementView`
        /// through `UIManager`.
        /// </summary>
        internal override void OnEscapePressed()
        {
            NPBUIManager.Instance.GoToPlayerManagement(null);
        }

        /// <summary>
        /// The order is significant because `OnSelectedTap` casts the tab index to this enum.
        /// </summary>
        private enum Tabs
        {
            Main,
            Lock,
            Release,
        }

        #region 튜토리얼

        /// <summary>
        /// 경험치 축척 : 선수 강화 - 해당 뷰에 최초 진입시 팝업 트리거 :  선수 강화하기 버튼 가이드
        /// </summary>
        private void Tutorial_PlayerLockerStoreExp()
        {
            // 가이드 처리팝업
            var scenarioPopup = UIManager.Instance.Popup<Tutorial_ScenarioPopup>();
            // The popup is opened first, and the steps added below play in the order they are
            // added.
            scenarioPopup.Open();

            // 나비가 설명해주는 멘트 하나
            Tutorial_MentData mentData;

            // Each of the four lines plays the talk animation once and then loops idle while the
            // text stays on screen.
            mentData = new Tutorial_MentData();
            mentData.type = TutorialMentType.Type_A;
            mentData.ment = "tutorial_locker_trigger_text01";
            mentData.naviDatas.Add(new Tutorial_SpineData() { ani_name = "NormalTalk", loop = false });
            mentData.naviDatas.Add(new Tutorial_SpineData() { ani_name = "Idle", loop = true });
            scenarioPopup.AddMent(mentData, false, null, null, null);

            mentData = new Tutorial_MentData();
            mentData.type = TutorialMentType.Type_A;
            mentData.ment = "tutorial_locker_trigger_text02";
            mentData.naviDatas.Add(new Tutorial_SpineData() { ani_name = "NormalTalk", loop = false });
            mentData.naviDatas.Add(new Tutorial_SpineData() { ani_name = "Idle", loop = true });
            scenarioPopup.AddMent(mentData, false, null, null, null);

            mentData = new Tutorial_MentData();
            mentData.type = TutorialMentType.Type_A;
            mentData.ment = "tutorial_locker_trigger_text03";
            mentData.naviDatas.Add(new Tutorial_SpineData() { ani_name = "NormalTalk", loop = false });
            mentData.naviDatas.Add(new Tutorial_SpineData() { ani_name = "Idle", loop = true });
            scenarioPopup.AddMent(mentData, false, null, null, null);

            mentData = new Tutorial_MentData();
            mentData.type = TutorialMentType.Type_A;
            mentData.ment = "tutorial_locker_trigger_text04";
            mentData.naviDatas.Add(new Tutorial_SpineData() { ani_name = "NormalTalk", loop = false });
            mentData.naviDatas.Add(new Tutorial_SpineData() { ani_name = "Idle", loop = true });
            scenarioPopup.AddMent(mentData, false, null, null, null);

            // After the four lines, the guide waits for a touch on the level-up button's collider,
            // then ends.
            scenarioPopup.AddTouch(Find<BoxCollider>("Main/LevelUpBtn"));
            scenarioPopup.AddEnd();
        }

        #endregion
    }
}
