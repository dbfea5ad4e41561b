/*
 * Drives a four-tab friends screen: the friend list, a search tab that starts with recommended
 * teams, received requests and sent requests. The public Show fetches one FriendViewResponse from
 * the server, and the private Show overload stores and sorts it. OnShow then binds its four lists
 * to four scroll panels, which share one row-creation callback and one row-render callback. Each
 * row or bulk button starts a named coroutine. The coroutine sets Loading, polls its HttpRequest
 * until it is final, and on success edits friendViewData in place or swaps in a list from the
 * reply. It then rebinds the matching panel and calls UpdateButtonAndEmptyState, which rebuilds
 * counts, button states, empty labels and tab notices from friendViewData. Search results are
 * bound to the search panel without being written to friendViewData, so the recommended list can
 * be restored later.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Valvador;
using UnityEngine;

namespace BRIDEREN {
    /// <summary>
    /// Holds the last server response and the selected tab. Most refresh methods read
    /// friendViewData without a null check, so they expect the private Show to have stored a
    /// response first.
    /// </summary>
    public class FriendView : UIView {
        /// <summary>
        /// The one response shared by all four tabs. Coroutines mutate its lists in place or
        /// replace them with lists from server replies, and the panels are rebound from it.
        /// </summary>
        private FriendViewResponse friendViewData;

        /// <summary>
        /// Set only by SearchFriend, to true, and never reset in this class. While it is false,
        /// rows with NONE status show the recommendation icon.
        /// </summary>
        private bool searchListUsed;
        /// <summary>
        /// Starts on the friend list, which matches tab index 0 in OnSelectedTab. It picks both the
        /// subtitle counts and the help guide key.
        /// </summary>
        private FriendTab currentTab = FriendTab.FRIEND_LIST;

        /// <summary>
        /// Notice markers on tab 0 and tab 2. They are cached once in OnFirstShow and toggled by
        /// UpdateButtonAndEmptyState.
        /// </summary>
        private GameObject friendListTabNotice;
        private GameObject receivedRequestTabNotice;

        public FriendView() {
        }

        /// <summary>
        /// Runs once to wire handlers. Each search field lives on the same object as its button, so
        /// the same path is looked up both as a UIButton (clicks) and as a UIInput (submit, cancel,
        /// validation).
        /// </summary>
        protected override void OnFirstShow() {
            Find<TabButtonController>("TabBtn").onSelected = OnSelectedTab;

            friendListTabNotice = Find("TabBtn/Tab_0/Notice");
            receivedRequestTabNotice = Find("TabBtn/Tab_2/Notice");

            EventDelegate.Add(Find<UIButton>("TitleBar/HelpBtn").onClick,
                OnClick_HelpBtn);

            EventDelegate.Add(Find<UIButton>("FriendsList/Btn_ReceiveAll").onClick,
                OnClick_ReceiveAll);

            EventDelegate.Add(Find<UIButton>("FriendsList/Btn_SendAll").onClick,
                OnClick_SendAll);

            //검색 - 아이디 검색
            EventDelegate.Add(Find<UIButton>("Search/Btn_SearchId").onClick,
                OnClick_SearchId);

            // Submitting the ID field runs the search or resets the fields, depending on whether
            // text was entered.
            EventDelegate.Add(Find<UIInput>("Search/Btn_SearchId").onSubmit,
                OnSubmit_SearchId);
            //압박검색버튼 취소
            EventDelegate.Add(Find<UIInput>("Search/Btn_SearchId").onCanceled,
                OnCancel_SearchInput);
            //한글입력체크
            Find<UIInput>("Search/Btn_SearchId").onValidate = UnicodeUtils.ValidateInput;

            //검색 - 팀명 검색
            EventDelegate.Add(Find<UIButton>("Search/Btn_TeamName").onClick,
                OnClick_SearchTeamName);

            // Same submit and cancel wiring for the team name field, routed to the team name
            // search.
            EventDelegate.Add(Find<UIInput>("Search/Btn_TeamName").onSubmit,
                OnSubmit_SearchTeamName);

            EventDelegate.Add(Find<UIInput>("Search/Btn_TeamName").onCanceled,
                OnCancel_SearchInput);

            // Team name input uses the same validator as the ID input.
            Find<UIInput>("Search/Btn_TeamName").onValidate = UnicodeUtils.ValidateInput;

            EventDelegate.Add(Find<UIButton>("ReceivedRequest/Btn_RejectAll").onClick,
                OnClick_RejectAll);

            EventDelegate.Add(Find<UIButton>("SentRequest/Btn_CancelAll").onClick,
                OnClick_CancelAll);

            //검색창 취소 버튼 처리
            EventDelegate.Add(Find<UIButton>("Search/SearchCancelBtn").onClick,
            OnClick_SearchCancel);

            EventDelegate.Add(Find<UIButton>("Search/InviteEventBtn").onClick,
                OnClick_InviteEventBtn);

            // All four scroll panels share the same create and render callbacks. A row's visible
            // actions come from its FriendStatus, not from the panel it sits in.
            Find<DataScrollPanel>("FriendsList/ScrollView/Data").OnCreateItem =
                InitializeFriendListItem;
            Find<DataScrollPanel>("FriendsList/ScrollView/Data").RenderItem =
                UpdateFriendListItem;
            Find<DataScrollPanel>("Search/ScrollView/Data").OnCreateItem =
                InitializeFriendListItem;
            Find<DataScrollPanel>("Search/ScrollView/Data").RenderItem =
                UpdateFriendListItem;
            Find<DataScrollPanel>("ReceivedRequest/ScrollView/Data").OnCreateItem =
                InitializeFriendListItem;
            Find<DataScrollPanel>("ReceivedRequest/ScrollView/Data").RenderItem =
                UpdateFriendListItem;
            Find<DataScrollPanel>("SentRequest/ScrollView/Data").OnCreateItem =
                InitializeFriendListItem;
            Find<DataScrollPanel>("SentRequest/ScrollView/Data").RenderItem =
                UpdateFriendListItem;
        }

        /// <summary>
        /// Opens the invite event page whose address comes from the SDK manager. The button is
        /// visible only while invitedEventOpened is set.
        /// </summary>
        void OnClick_InviteEventBtn() {
            Application.OpenURL(SdkManager.Instance.InviteEventUrl);
        }

        /// <summary>
        /// Maps the tab index to currentTab. An index outside 0 to 3 leaves currentTab unchanged
        /// but still refreshes the subtitle.
        /// </summary>
        private void OnSelectedTab(int index) {
            switch (index) {
            case 0: currentTab = FriendTab.FRIEND_LIST; break;
            case 1: currentTab = FriendTab.FRIEND_SEARCH; break;
            case 2: currentTab = FriendTab.FRIEND_RECEIVE; break;
            case 3: currentTab = FriendTab.FRIEND_SEND; break;
            }

            // Only the subtitle changes on a tab switch; the panels keep the data they were bound
            // to.
            UpdateFriendCount();
        }

        /// <summary>
        /// Binds the four lists to their panels only when a response exists. A show before any data
        /// has arrived leaves the panels and buttons untouched.
        /// </summary>
        protected override void OnShow() {
            if (friendViewData != null) {
                Find<DataHolder>("FriendsList/ScrollView/Data").Data = friendViewData.friendList;
                Find<DataHolder>("Search/ScrollView/Data").Data = friendViewData.recommandList;
                Find<DataHolder>("ReceivedRequest/ScrollView/Data").Data = friendViewData.receivedList;
                Find<DataHolder>("SentRequest/ScrollView/Data").Data = friendViewData.sentList;

                UpdateButtonAndEmptyState();
            }

            return;
        }

        /// <summary>
        /// Tabs 0 and 1 both show the friend count against maxFriend. The request tabs show their
        /// list length against maxFriendRequest, with a null list shown as 0. For example, a sent
        /// list of 3 with a maxFriendRequest of 30 shows 3 and /30.
        /// </summary>
        private void UpdateFriendCount() {
            switch (currentTab) {
            case FriendTab.FRIEND_LIST:
            case FriendTab.FRIEND_SEARCH:
                Find<UILabel>("SubTitleBar/Label").text = Localization.Get("friends_text");
                Find<UILabel>("SubTitleBar/FriendCountLabel").text = friendViewData.friendCount.ToString();
                Find<UILabel>("SubTitleBar/FriendMaxLabel").text = string.Format("/{0}", friendViewData.maxFriend);
                break;

            case FriendTab.FRIEND_RECEIVE:
                Find<UILabel>("SubTitleBar/Label").text = Localization.Get("friends_main_tab03");
                Find<UILabel>("SubTitleBar/FriendCountLabel").text = friendViewData.receivedList != null ? friendViewData.receivedList.Count.ToString() : "0";
                Find<UILabel>("SubTitleBar/FriendMaxLabel").text = string.Format("/{0}", friendViewData.maxFriendRequest );
                break;

            case FriendTab.FRIEND_SEND:
                Find<UILabel>("SubTitleBar/Label").text = Localization.Get("friends_main_tab04");
                Find<UILabel>("SubTitleBar/FriendCountLabel").text = friendViewData.sentList != null ? friendViewData.sentList.Count.ToString() : "0";
                Find<UILabel>("SubTitleBar/FriendMaxLabel").text = string.Format("/{0}", friendViewData.maxFriendRequest);
                break;
            }
        }

        /// <summary>
        /// Recomputes every state that depends on friendViewData, starting with the subtitle.
        /// isTrue is always true, so each == isTrue test is equivalent to the plain flag.
        /// </summary>
        private void UpdateButtonAndEmptyState() {
            bool isTrue = true;

            UpdateFriendCount();

            // Send all is enabled when any friend is sendable, and receive all when any friend is
            // receivable. A null friend list disables both.
            Find<UIButton>("FriendsList/Btn_SendAll").isEnabled = friendViewData.friendList != null &&
                friendViewData.friendList.Exists(m => m.sendable == isTrue);
            Find<UIButton>("FriendsList/Btn_ReceiveAll").isEnabled = friendViewData.friendList != null &&
                friendViewData.friendList.Exists(m => m.receivable == isTrue);
            // Reject all and cancel all need at least one request in their list.
            Find<UIButton>("ReceivedRequest/Btn_RejectAll").isEnabled = friendViewData.receivedList != null &&
                friendViewData.receivedList.Count > 0;
            Find<UIButton>("SentRequest/Btn_CancelAll").isEnabled = friendViewData.sentList != null &&
                friendViewData.sentList.Count > 0;

            // The search empty label follows the stored recommended list, not the search results
            // that SearchFriend binds to the same panel.
            Find("Search/InviteEventBtn").SetActive(friendViewData.invitedEventOpened);
            Find("FriendsList/Label_FriendsEmpty").SetActive(friendViewData.friendList == null || friendViewData.friendList.Count == 0);
            Find("Search/Label_SearchEmpty").SetActive(friendViewData.recommandList == null || friendViewData.recommandList.Count == 0);
            Find("ReceivedRequest/Label_ReceiveEmpty").SetActive(friendViewData.receivedList == null || friendViewData.receivedList.Count == 0);
            Find("SentRequest/Label_SendEmpty").SetActive(friendViewData.sentList == null || friendViewData.sentList.Count == 0);

            //공/수 신호있을 시 팝업
            friendListTabNotice.SetActive(friendViewData.friendList != null &&
                friendViewData.friendList.Exists(m => m.receivable == isTrue) == isTrue);
            // The received tab notice shows whenever at least one request is pending. The friend
            // tab notice above shows only while some friend can be received from.
            receivedRequestTabNotice.SetActive(friendViewData.receivedList != null &&
                friendViewData.receivedList.Count > 0);
        }

        /// <summary>
        /// Requests data for all tabs at once. The callback passes the reply to the private
        /// overload on the FriendView that UIManager returns. SendFriendBall and ReceiveFriendBall
        /// also call this to reload after a failure.
        /// </summary>
        public void Show() {
            UIManager.Instance.WaitForResponse(HttpApi.GetFriendViewData(FriendTab.ALL), (FriendViewResponse res) => {
                UIManager.Instance.View<FriendView>().Show(res);
                });
        }

        /// <summary>
        /// Stores the response, sorts its lists in place, then calls ShowLayer. Because the sort is
        /// in place, the stored lists keep this order until a reply replaces them.
        /// </summary>
        private void Show(FriendViewResponse friendViewResponse) {
            friendViewData = friendViewResponse;

            if (friendViewData.recommandList != null) {
                // Recommended teams are ordered by lastLogin, most recent first. Received and sent
                // requests are ordered by requestDtm, newest first.
                friendViewData.recommandList.Sort((x, y) => { return SortFriendListItemByLoginTime(x, y); });
            }

            if (friendViewData.receivedList != null) {
                friendViewData.receivedList.Sort((x, y) => { return SortFriendListItemByRequestTime(x, y); });
            }

            if (friendViewData.sentList != null) {
                friendViewData.sentList.Sort((x, y) => { return SortFriendListItemByRequestTime(x, y); });
            }

            ShowLayer();
        }

        #region Button_Click_Event
        /// <summary>
        /// Opens the guide key that matches the current tab. Any other currentTab value opens
        /// nothing.
        /// </summary>
        private void OnClick_HelpBtn() {
            switch (currentTab) {
            case FriendTab.FRIEND_LIST: UIManager.Instance.Popup<Tutorial_UIGuidePopup>().Open("Friends_A"); break;
            case FriendTab.FRIEND_SEARCH: UIManager.Instance.Popup<Tutorial_UIGuidePopup>().Open("Friends_B"); break;
            case FriendTab.FRIEND_RECEIVE: UIManager.Instance.Popup<Tutorial_UIGuidePopup>().Open("Friends_C"); break;
            case FriendTab.FRIEND_SEND: UIManager.Instance.Popup<Tutorial_UIGuidePopup>().Open("Friends_D"); break;
            }
        }

        /// <summary>
        /// The closures capture the row object, not its data. Each click therefore reads whatever
        /// FriendData the row holds at the moment it is clicked.
        /// </summary>
        private void InitializeFriendListItem(GameObject go) {
            EventDelegate.Add(UIUtils.Find<UIButton>(go, "Btn_Info").onClick,
                () => { OnClick_TeamInfo(go); });
            EventDelegate.Add(UIUtils.Find<UIButton>(go, "ButtonGroup/FRIEND/Btn_Delete").onClick,
                () => { OnClick_Delete(go); });
            EventDelegate.Add(UIUtils.Find<UIButton>(go, "ButtonGroup/FRIEND/Btn_Send").onClick,
                () => { OnClick_SendBall(go); });
            EventDelegate.Add(UIUtils.Find<UIButton>(go, "ButtonGroup/FRIEND/Btn_Receive").onClick,
                () => { OnClick_ReceiveBall(go); });

            EventDelegate.Add(UIUtils.Find<UIButton>(go, "ButtonGroup/NONE/Btn_Request").onClick,
                () => { OnClick_Request(go); });

            EventDelegate.Add(UIUtils.Find<UIButton>(go, "ButtonGroup/RECEIVE/Btn_Accept").onClick,
                () => { OnClick_Accept(go); });
            EventDelegate.Add(UIUtils.Find<UIButton>(go, "ButtonGroup/RECEIVE/Btn_Reject").onClick,
                () => { OnClick_RejectRequest(go); });

            EventDelegate.Add(UIUtils.Find<UIButton>(go, "ButtonGroup/SEND/Btn_Cancel").onClick,
                () => { OnClick_CancelSentRequset(go); });
        }

        /// <summary>
        /// value must be a FriendData or the cast throws. N0 adds group separators and drops
        /// decimals, so 1234567 becomes 1,234,567 in an English culture.
        /// </summary>
        private void UpdateFriendListItem(GameObject go, object value) {
            FriendData friendData = (FriendData)value;

            UIUtils.Find<UILabel>(go, "TeamNameLabel").text = friendData.teamName;
            UIUtils.Find<UILabel>(go, "LevelLabel").text = string.Format("Lv.{0}", friendData.level);
            UIUtils.Find<UILabel>(go, "TPLabel").text = friendData.teamPower.ToString("N0");

            TextureStyles.EmblemTexture(UIUtils.Find<UITexture>(go, "EmblemTexture"), friendData.emblemId);
            SpriteStyles.SmallTeamLogo(UIUtils.Find<UISprite>(go, "TeamLogo"), friendData.preferedTeam, true);

            // Only the ButtonGroup child named after the row's status stays active, and the other
            // three are hidden. A group that the row lacks is skipped.
            GameObject btnGroup = UIUtils.Find(go, "ButtonGroup");
            GameObject btnGroupChild;

            btnGroupChild = UIUtils.Find(btnGroup, "FRIEND");
            if ((btnGroupChild != null)) {
                btnGroupChild.SetActive(friendData.status == FriendStatus.FRIEND);
            }

            btnGroupChild = UIUtils.Find(btnGroup, "NONE");
            if ((btnGroupChild != null)) {
                btnGroupChild.SetActive(friendData.status == FriendStatus.NONE);
            }

            btnGroupChild = UIUtils.Find(btnGroup, "RECEIVE");
            if ((btnGroupChild != null)) {
                btnGroupChild.SetActive(friendData.status == FriendStatus.RECEIVE);
            }

            btnGroupChild = UIUtils.Find(btnGroup, "SEND");
            if ((btnGroupChild != null)) {
                btnGroupChild.SetActive(friendData.status == FriendStatus.SEND);
            }

            // The icon is hidden first and turned back on below only for NONE rows, so a row
            // re-rendered with other data does not keep it.
            UIUtils.Find(go, "Icon_Recommend").SetActive(false);
            UIUtils.Find(go, "LoginTimeLabel").SetActive(true);

            UpdateFriendListItemLoginTime(go, friendData);

            // For friends, each action has an enabled and a disabled variant, and exactly one of
            // each pair is active. SEND and RECEIVE rows need no extra work beyond their group.
            switch (friendData.status) {
            case FriendStatus.FRIEND:
                UIUtils.Find(go, "ButtonGroup/FRIEND/Btn_Send").SetActive(friendData.sendable);
                UIUtils.Find(go, "ButtonGroup/FRIEND/Btn_Send_Disable").SetActive(!friendData.sendable);
                UIUtils.Find(go, "ButtonGroup/FRIEND/Btn_Receive").SetActive(friendData.receivable);
                UIUtils.Find(go, "ButtonGroup/FRIEND/Btn_Receive_Disable").SetActive(!friendData.receivable);
                break;
            case FriendStatus.NONE:
                // After any successful search, NONE rows in every panel stop showing the
                // recommendation icon.
                if (!searchListUsed)
                {
                    UIUtils.Find(go, "Icon_Recommend").SetActive(true);
                }
                break;
            }
        }

        /// <summary>
        /// Picks one of four texts from the time since lastLogin: over 30 days, under an hour,
        /// under a day, or a count of days. All counts are floored.
        /// </summary>
        private void UpdateFriendListItemLoginTime(GameObject friendListItem, FriendData friendData) {
            string loginTimeText;
            TimeSpan elapsedTime = DateTime.Now - friendData.lastLogin;

            // Over 30 days shows a fixed text with no number. Exactly 30.0 days is not greater, so
            // it falls through to the days branch.
            if (elapsedTime.TotalDays > 30.0) {
                loginTimeText = Localization.Get("friends_connect_time04");
            } else {
                if (elapsedTime.TotalDays < 1.0) {
                    // Over 60 minutes but under a day shows whole hours. For example, 2 h 45 min
                    // is 165 minutes, which gives 2.75 hours, floored to 2.
                    if (elapsedTime.TotalMinutes > 60.0) {
                        loginTimeText = string.Format(Localization.Get("friends_connect_time02"), Mathf.FloorToInt((float)elapsedTime.TotalHours));
                    } else {
                        // Up to and including 60 minutes shows floored minutes. A lastLogin later
                        // than now gives negative elapsed time, which Max clamps to 0.
                        loginTimeText = string.Format(Localization.Get("friends_connect_time01"), Mathf.Max(0, Mathf.FloorToInt((float)elapsedTime.TotalMinutes)));
                    }
                } else {
                    // From one day to 30 days shows floored days, so 3.9 days shows 3.
                    loginTimeText = string.Format(Localization.Get("friends_connect_time03"), Mathf.FloorToInt((float)elapsedTime.TotalDays));
                }
            }

            UIUtils.Find<UILabel>(friendListItem, "LoginTimeLabel").text = loginTimeText;
        }

        /// <summary>
        /// Comparing y to x reverses the usual order, so later requests come first: a 10:00 request
        /// sorts before a 09:00 one.
        /// </summary>
        private int SortFriendListItemByRequestTime(FriendData x, FriendData y) {
            return y.requestDtm.CompareTo(x.requestDtm);
        }

        /// <summary>
        /// Same reversed order on lastLogin: the most recently active team comes first.
        /// </summary>
        private int SortFriendListItemByLoginTime(FriendData x, FriendData y) {
            return y.lastLogin.CompareTo(x.lastLogin);
        }

        /// <summary>
        /// Reads the row's data straight from its DataHolder and opens that team's lineup with
        /// fixed arguments.
        /// </summary>
        void OnClick_TeamInfo(GameObject go) {
            FriendData friendData = (FriendData)go.GetComponent<DataHolder>().Data;

            UIManager.Instance.Popup<LineupInfoPopup>().Open(friendData.id, false, LineupType.OFFICIAL_LEAGUE);
        }

        /// <summary>
        /// The deletion request is sent only if the player confirms with OK. Cancel leaves
        /// everything unchanged.
        /// </summary>
        void OnClick_Delete(GameObject go) {
            PopupState state = NPBUIManager.Instance.MessagePopup.Open(
                "friends_friends_list_delete",
                PopupResults.OK | PopupResults.Cancel,
                string.Empty,
                string.Empty);

            state.OnOK = (m) =>{
                // The string form of StartCoroutine passes the row's FriendData as its single
                // argument.
                StartCoroutine("DeleteFriend", Valvador.DataHolderExtensions.GetData<FriendData>(go));
            };
        }

        /// <summary>
        /// Pattern shared by every coroutine below: set Loading, poll the request once per frame
        /// until its state is final, and let the using block dispose it. A failed result just stops
        /// here, and finally clears Loading on every exit, including yield break.
        /// </summary>
        IEnumerator DeleteFriend(FriendData friendData) {
            try {
                Loading = true;

                using (HttpRequest req = HttpApi.DeleteFriend(friendData.authId)) {
                    while (!req.State.IsFinal()) {
                        yield return null;
                    }

                    if (!req.ResultState.IsOK()) {
                        yield break;
                    }

                    // Removes every entry with the deleted authId, then hands the same list back
                    // to the panel's holder.
                    friendViewData.friendList.RemoveAll(m => m.authId == friendData.authId);
                    Find<DataHolder>("FriendsList/ScrollView/Data").Data = friendViewData.friendList;

                    UpdateButtonAndEmptyState();
                    // Loading is cleared before the toast opens; finally clears it again.
                    Loading = false;

                    NPBUIManager.Instance.Popup<ToastMessagePopup>().Open("friends_friends_list_delete_message");
                }
            }
            finally {
                Loading = false;
            }
        }

        void OnClick_SendBall(GameObject go) {
            StartCoroutine("SendFriendBall", Valvador.DataHolderExtensions.GetData<FriendData>(go));
        }

        /// <summary>
        /// Unlike delete, a failed send reloads the whole view through Show, so every list is
        /// refreshed from the server.
        /// </summary>
        IEnumerator SendFriendBall(FriendData friendData) {
            try {
                Loading = true;

                using (HttpRequest req = HttpApi.SendFriendBall(friendData.authId)) {
                    while (!req.State.IsFinal()) {
                        yield return null;
                    }

                    if (!req.ResultState.IsOK()) {
                        Show();
                        yield break;
                    }

                    // Only this row's flag changes locally. After the rebind, Btn_Send_Disable is
                    // shown instead of Btn_Send, and send all is disabled once no friend remains
                    // sendable.
                    friendData.sendable = false;
                    Find<DataHolder>("FriendsList/ScrollView/Data").Data = friendViewData.friendList;

                    UpdateButtonAndEmptyState();
                    Loading = false;

                    NPBUIManager.Instance.Popup<ToastMessagePopup>().Open("friends_friends_send_message");
                }
            }
            finally {
                Loading = false;
            }
        }

        void OnClick_ReceiveBall(GameObject go) {
            StartCoroutine("ReceiveFriendBall", Valvador.DataHolderExtensions.GetData<FriendData>(go));
        }

        /// <summary>
        /// Mirrors SendFriendBall: a failure reloads the view, and success clears receivable, which
        /// can also hide the friend tab notice.
        /// </summary>
        IEnumerator ReceiveFriendBall(FriendData friendData) {
            try {
                Loading = true;

                using (HttpRequest req = HttpApi.ReceiveFriendBall(friendData.authId)) {
                    while (!req.State.IsFinal()) {
                        yield return null;
                    }

                    if (!req.ResultState.IsOK()) {
                        Show();
                        yield break;
                    }


                    friendData.receivable = false;
                    Find<DataHolder>("FriendsList/ScrollView/Data").Data = friendViewData.friendList;

                    UpdateButtonAndEmptyState();
                    Loading = false;

                    NPBUIManager.Instance.Popup<ToastMessagePopup>().Open("friends_friends_receive_message");
                }
            }
            finally {
                Loading = false;
            }
        }

        void OnClick_Request(GameObject go) {
            StartCoroutine("SendFriendRequest", go.GetData<FriendData>());
        }

        /// <summary>
        /// On success the team leaves the recommended list, and sentList is replaced by the list
        /// the server returns.
        /// </summary>
        IEnumerator SendFriendRequest(FriendData friendData) {
            try {
                Loading = true;

                using (HttpRequest req = HttpApi.SendFriendRequest(friendData.authId)) {
                    while (!req.State.IsFinal()) {
                        yield return null;
                    }

                    if (!req.ResultState.IsOK()) {
                        yield break;
                    }

                    if (friendViewData.recommandList != null) {
                        friendViewData.recommandList.RemoveAll(m => m.authId == friendData.authId);
                    }
                    // The search panel gets the recommended list back, replacing any search
                    // results it was showing.
                    Find<DataHolder>("Search/ScrollView/Data").Data = friendViewData.recommandList;

                    // A null reply leaves sentList null. The check below and the checks in
                    // UpdateButtonAndEmptyState handle that case.
                    friendViewData.sentList = HttpApiUtils.GetResponse<List<FriendData>>(req);
                    if (friendViewData.sentList != null) {
                        friendViewData.sentList.Sort((x, y) => { return SortFriendListItemByRequestTime(x, y); });
                    }

                    Find<DataHolder>("SentRequest/ScrollView/Data").Data = friendViewData.sentList;

                    UpdateButtonAndEmptyState();
                    Loading = false;

                    // The toast is localized text with the team name inserted.
                    NPBUIManager.Instance.Popup<ToastMessagePopup>()
                        .Open(string.Format(Localization.Get("friends_friends_add_request"), friendData.teamName));
                }
            }
            finally {
                Loading = false;
            }
        }

        void OnClick_Accept(GameObject go) {
            StartCoroutine("AcceptFriendRequest", Valvador.DataHolderExtensions.GetData<FriendData>(go));
        }

        /// <summary>
        /// Unlike the other single actions, a failed accept still drops the request from the
        /// received list and refreshes, so the row disappears either way.
        /// </summary>
        IEnumerator AcceptFriendRequest(FriendData friendData) {
            try {
                Loading = true;

                using (HttpRequest req = HttpApi.AcceptFriendRequest(friendData.authId)) {
                    while (!req.State.IsFinal()) {
                        yield return null;
                    }

                    if (!req.ResultState.IsOK()) {
                        friendViewData.receivedList.RemoveAll(m => m.authId == friendData.authId);
                        Find<DataHolder>("ReceivedRequest/ScrollView/Data").Data = friendViewData.receivedList;

                        UpdateButtonAndEmptyState();

                        yield break;
                    }

                    friendViewData.receivedList.RemoveAll(m => m.authId == friendData.authId);
                    Find<DataHolder>("ReceivedRequest/ScrollView/Data").Data = friendViewData.receivedList;

                    // The reply replaces the whole friend list, so the new friend appears with the
                    // values the server sent.
                    friendViewData.friendList = HttpApiUtils.GetResponse<List<FriendData>>(req);
                    Find<DataHolder>("FriendsList/ScrollView/Data").Data = friendViewData.friendList;

                    UpdateButtonAndEmptyState();

                    NPBUIManager.Instance.Popup<ToastMessagePopup>().Open("friends_friends_receive_yes");
                }
            }
            finally {
                Loading = false;
            }
        }

        void OnClick_RejectRequest(GameObject go) {
            StartCoroutine("RejectFriendRequest", Valvador.DataHolderExtensions.GetData<FriendData>(go));
        }

        /// <summary>
        /// Rejection removes the request only after the server confirms it. On failure the row
        /// stays.
        /// </summary>
        IEnumerator RejectFriendRequest(FriendData friendData) {
            try {
                Loading = true;

                using (HttpRequest req = HttpApi.RejectFriendRequest(friendData.authId)) {
                    while (!req.State.IsFinal()) {
                        yield return null;
                    }

                    if (!req.ResultState.IsOK()) {
                        yield break;
                    }

                    friendViewData.receivedList.RemoveAll(m => m.authId == friendData.authId);
                    Find<DataHolder>("ReceivedRequest/ScrollView/Data").Data = friendViewData.receivedList;

                    UpdateButtonAndEmptyState();

                    NPBUIManager.Instance.Popup<ToastMessagePopup>().Open("friends_friends_receive_no");
                }
            }
            finally {
                Loading = false;
            }
        }

        void OnClick_CancelSentRequset(GameObject go) {
            StartCoroutine("CancelSentFriendRequest", Valvador.DataHolderExtensions.GetData<FriendData>(go));
        }

        /// <summary>
        /// Cancelling removes the sent request by authId only after the server confirms it.
        /// </summary>
        IEnumerator CancelSentFriendRequest(FriendData friendData) {
            try {
                Loading = true;

                using (HttpRequest req = HttpApi.CancelSentFriendRequest(friendData.authId)) {
                    while (!req.State.IsFinal()) {
                        yield return null;
                    }

                    if (!req.ResultState.IsOK()) {
                        yield break;
                    }

                    friendViewData.sentList.RemoveAll(m => m.authId == friendData.authId);
                    Find<DataHolder>("SentRequest/ScrollView/Data").Data = friendViewData.sentList;

                    UpdateButtonAndEmptyState();
                    Loading = false;

                    NPBUIManager.Instance.Popup<ToastMessagePopup>().Open("friends_friends_send_no");
                }
            }
            finally {
                Loading = false;
            }
        }

        void OnClick_ReceiveAll() {
            StartCoroutine("ReceiveAllFriendsBall");
        }

        /// <summary>
        /// The server returns the full friend list, which replaces the local one. Every receivable
        /// flag, and with it the notice and the receive all button, comes from the reply.
        /// </summary>
        IEnumerator ReceiveAllFriendsBall() {
            try {
                Loading = true;

                using (HttpRequest req = HttpApi.ReceiveAllFriendsBall()) {
                    while (!req.State.IsFinal()) {
                        yield return null;
                    }

                    if (!req.ResultState.IsOK()) {
                        yield break;
                    }

                    friendViewData.friendList = HttpApiUtils.GetResponse<List<FriendData>>(req);
                    Find<DataHolder>("FriendsList/ScrollView/Data").Data = friendViewData.friendList;

                    UpdateButtonAndEmptyState();
                    Loading = false;

                    NPBUIManager.Instance.Popup<ToastMessagePopup>().Open("friends_friends_all_receive_message");
                }
            }
            finally {
                Loading = false;
            }
        }

        void OnClick_SendAll() {
            StartCoroutine("SendAllFriendBall");
        }

        /// <summary>
        /// Same as ReceiveAllFriendsBall, but the refreshed sendable flags drive the send all
        /// button.
        /// </summary>
        IEnumerator SendAllFriendBall() {
            try {
                Loading = true;

                using (HttpRequest req = HttpApi.SendAllFriendBall()) {
                    while (!req.State.IsFinal()) {
                        yield return null;
                    }

                    if (!req.ResultState.IsOK()) {
                        yield break;
                    }

                    friendViewData.friendList = HttpApiUtils.GetResponse<List<FriendData>>(req);
                    Find<DataHolder>("FriendsList/ScrollView/Data").Data = friendViewData.friendList;

                    UpdateButtonAndEmptyState();
                    Loading = false;

                    NPBUIManager.Instance.Popup<ToastMessagePopup>().Open("friends_friends_all_send_message");
                }
            }
            finally {
                Loading = false;
            }
        }

        /// <summary>
        /// Rejecting all requests needs confirmation with OK.
        /// </summary>
        void OnClick_RejectAll() {
            PopupState state = NPBUIManager.Instance.MessagePopup.Open(
                "friends_friends_receive_no_all",
                PopupResults.OK | PopupResults.Cancel,
                string.Empty,
                string.Empty);

            state.OnOK = (m) => {
                StartCoroutine("RejectAllFriendRequest");
            };
        }

        /// <summary>
        /// Clear keeps the same list object, so friendViewData and the panel still share it. No
        /// toast follows.
        /// </summary>
        IEnumerator RejectAllFriendRequest() {
            try {
                Loading = true;

                using (HttpRequest req = HttpApi.RejectAllFriendRequest()) {
                    while (!req.State.IsFinal()) {
                        yield return null;
                    }

                    if (!req.ResultState.IsOK()) {
                        yield break;
                    }

                    friendViewData.receivedList.Clear();
                    Find<DataHolder>("ReceivedRequest/ScrollView/Data").Data = friendViewData.receivedList;

                    UpdateButtonAndEmptyState();
                }
            }
            finally {
                Loading = false;
            }
        }

        /// <summary>
        /// Cancelling all sent requests needs confirmation with OK.
        /// </summary>
        void OnClick_CancelAll() {
            PopupState state = NPBUIManager.Instance.MessagePopup.Open(
                "friends_friends_send_no_all",
                PopupResults.OK | PopupResults.Cancel,
                string.Empty,
                string.Empty);

            state.OnOK = (m) => {
                StartCoroutine("CancelAllSentRequest");
            };
        }

        /// <summary>
        /// Same as RejectAllFriendRequest but for the sent list.
        /// </summary>
        IEnumerator CancelAllSentRequest() {
            try {
                Loading = true;

                using (HttpRequest req = HttpApi.CancelAllSentRequest()) {
                    while (!req.State.IsFinal()) {
                        yield return null;
                    }

                    if (!req.ResultState.IsOK()) {
                        yield break;
                    }

                    friendViewData.sentList.Clear();
                    Find<DataHolder>("SentRequest/ScrollView/Data").Data = friendViewData.sentList;

                    UpdateButtonAndEmptyState();
                }
            }
            finally {
                Loading = false;
            }
        }

        /// <summary>
        /// Marks ID search as the active mode and clears both fields, so only one mode's marker
        /// shows at a time.
        /// </summary>
        void OnClick_SearchId() {
            Find("Search/Btn_SearchId/CrossOn").SetActive(true);
            Find("Search/Btn_TeamName/CrossOn").SetActive(false);

            Find<UIInput>("Search/Btn_SearchId").value = string.Empty;
            Find<UIInput>("Search/Btn_TeamName").value = string.Empty;
        }

        /// <summary>
        /// Marks team name search as the active mode, again clearing both fields.
        /// </summary>
        void OnClick_SearchTeamName() {
            Find("Search/Btn_SearchId/CrossOn").SetActive(false);
            Find("Search/Btn_TeamName/CrossOn").SetActive(true);

            Find<UIInput>("Search/Btn_SearchId").value = string.Empty;
            Find<UIInput>("Search/Btn_TeamName").value = string.Empty;
        }

        /// <summary>
        /// A non-empty ID starts the search. An empty submit resets both markers and fields, just
        /// as OnCancel_SearchInput does.
        /// </summary>
        void OnSubmit_SearchId() {
            if (!string.IsNullOrEmpty(Find<UIInput>("Search/Btn_SearchId").value)) {
                StartCoroutine("SearchFriend", FriendSearchType.ID);
            } else {
                Find("Search/Btn_SearchId/CrossOn").SetActive(false);
                Find("Search/Btn_TeamName/CrossOn").SetActive(false);

                Find<UIInput>("Search/Btn_SearchId").value = string.Empty;
                Find<UIInput>("Search/Btn_TeamName").value = string.Empty;
            }
        }

        /// <summary>
        /// Same rule for the team name field.
        /// </summary>
        void OnSubmit_SearchTeamName() {
            if (!string.IsNullOrEmpty(Find<UIInput>("Search/Btn_TeamName").value)) {
                StartCoroutine("SearchFriend", FriendSearchType.TEAM_NAME);
            } else {
                Find("Search/Btn_SearchId/CrossOn").SetActive(false);
                Find("Search/Btn_TeamName/CrossOn").SetActive(false);

                Find<UIInput>("Search/Btn_SearchId").value = string.Empty;
                Find<UIInput>("Search/Btn_TeamName").value = string.Empty;
            }
        }

        /// <summary>
        /// The keyword comes from whichever input matches searchType. The server reply is shown in
        /// the search panel only.
        /// </summary>
        IEnumerator SearchFriend(FriendSearchType searchType) {
            try {
                Loading = true;
                FriendSearchParam searchParam = new FriendSearchParam();
                searchParam.friendSearchType = searchType;
                searchParam.keyword = searchType == FriendSearchType.ID ? Find<UIInput>("Search/Btn_SearchId").value : Find<UIInput>("Search/Btn_TeamName").value;

				using (HttpRequest req = HttpApi.SearchFriend(searchParam)) 
				{
					while (!req.State.IsFinal()) {
                        yield return null;
                    }

                    if (!req.ResultState.IsOK()) 
					{
                        yield break;
                    }
                    // Set before the results are checked, so even an empty result counts as a
                    // search.
                    searchListUsed = true;
                    var recommandList = HttpApiUtils.GetResponse<List<FriendData>>(req);

                    // With no results, a toast is shown and OnClick_SearchCancel restores the
                    // recommended list. Otherwise the results go to the panel and the cancel
                    // button appears, while friendViewData.recommandList stays intact for that
                    // restore.
                    if (recommandList == null || recommandList.Count == 0) {
                        UIManager.Instance.Popup<ToastMessagePopup>().Open("Clan_MembersList_Toast07");
                        OnClick_SearchCancel();
                    }
                    else{
                        Find<DataHolder>("Search/ScrollView/Data").Data = recommandList;
                        SetSearchCancelButton(true);
                    }

                    UpdateButtonAndEmptyState();
                }
            }
            finally {
                Loading = false;
            }
        }

        /// <summary>
        /// Restores the recommended list, clears inputs and markers, hides the cancel button and
        /// removes focus from both inputs.
        /// </summary>
        void OnClick_SearchCancel() {
            Find<DataHolder>("Search/ScrollView/Data").Data = friendViewData.recommandList;
            OnCancel_SearchInput();
            SetSearchCancelButton(false);

            Find<UIInput>("Search/Btn_SearchId").RemoveFocus();
            Find<UIInput>("Search/Btn_TeamName").RemoveFocus();
        }

        /// <summary>
        /// The cancel button is shown only while search results replace the recommended list.
        /// </summary>
        void SetSearchCancelButton(bool isEnable) {
            Find("Search/SearchCancelBtn").SetActive(isEnable);
        }

        /// <summary>
        /// Resets both search modes. It is also wired to each input's cancel event and reused by
        /// OnClick_SearchCancel.
        /// </summary>
        void OnCancel_SearchInput() {
            Find("Search/Btn_SearchId/CrossOn").SetActive(false);
            Find("Search/Btn_TeamName/CrossOn").SetActive(false);

            Find<UIInput>("Search/Btn_SearchId").value = string.Empty;
            Find<UIInput>("Search/Btn_TeamName").value = string.Empty;
        }
        #endregion
    }
}
