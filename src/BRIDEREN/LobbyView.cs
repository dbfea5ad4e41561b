/*
 * Runs the lobby screen. OnFirstShow wires the menu buttons once. Show starts the music and the
 * navigation character, then either hands control to the current tutorial step or, once the
 * tutorial is finished, fetches lobby data. PostLobby stores the response in lobby and in the
 * static badge flags, then refreshes buttons, badges, league, banners and info text;
 * PreLoadProcess then walks a fixed chain of popups one at a time. Each request sets Loading and
 * clears it in a finally block, and most members that read lobby expect a successful request to
 * have run first.
 */
using System.Collections;
using Valvador;
using UnityEngine;

namespace BRIDEREN
{
    public class LobbyView : UIView
    {
        private Lobby lobby;

        private bool bDevShow;

        /// <summary>
        /// These are public statics, so the flags outlive this view and can be set from elsewhere.
        /// PostLobby overwrites all four from each successful response, and SetBadgeState copies
        /// them onto the Notice dots.
        /// </summary>
        public static bool mailNoticeBadge;
        public static bool missionNoticeBadge;
        public static bool achievementNoticeBadge;
        public static bool friendNoticeBadge = false;

        /// <summary>
        /// BGM, the layer and the navigation character start before the branch, so they run on both
        /// the tutorial path and the normal path.
        /// </summary>
        public void Show()
        {
            SingletonMonoBehaviour<SoundManager>.Instance.PlayBgm(BgmKey, false);

            ShowLayer();

            Find<LobbyNavCharacterObject>("LobbyNavCharacterObject").Play();

            // While the tutorial is unfinished, no lobby request is sent and lobby may still be
            // null, which is why UpdateEventBanner reads it with a null-conditional; CheckTutorial
            // then picks the scripted step. Once the step is FINISH, lobby data is fetched and the
            // preload popups follow.
            if (CommonData.user.tutorialStep != TutorialStep.FINISH)
            {
                UpdateEventBanner();
                CheckTutorial();
            }
            else
                StartCoroutine(SetLobbyInfo(true));
        }

        /// <summary>
        /// Runs only on the first show, so each click handler is registered a single time even
        /// though Show runs on every visit.
        /// </summary>
        protected override void OnFirstShow()
        {
            EventDelegate.Add(Find<UIButton>("MenuPanel/MenuListGrid/NoticeBtn").onClick, OnClick_NoticeBtn);
            EventDelegate.Add(Find<UIButton>("MenuPanel/MenuListGrid/MailBoxBtn").onClick, OnClick_MailBoxBtn);
            EventDelegate.Add(Find<UIButton>("MenuPanel/MenuListGrid/DailyMissionBtn").onClick, OnClick_DailyMissionBtn);
            EventDelegate.Add(Find<UIButton>("MenuPanel/MenuListGrid/AchievementBtn").onClick, OnClick_AchievementBtn);
            EventDelegate.Add(Find<UIButton>("MenuPanel/MenuListGrid/FriendsBtn").onClick, OnClick_FriendsBtn);
            EventDelegate.Add(Find<UIButton>("MenuPanel/MenuListGrid/ClanBtn").onClick, OnClickClanBtn);
            EventDelegate.Add(Find<UIButton>("MenuPanel/PlayerGuideBtn").onClick, OnClick_PlayerGuideBtn);
            EventDelegate.Add(Find<UIButton>("EventMode/IconBtn").onClick, OnClick_EventModeBtn);

            Find("LobbyOfficialLeagueObject").SetActive(false);
            Find("LobbyBannerObject").SetActive(false);
            // EventMode is switched back on only by SetButtonState, when a response has
            // eventModeActivated set.
            Find("EventMode").SetActive(false);

            // DevTools
            EventDelegate.Add(Find<UIButton>("Anchor_Left/DevAddMomeyBtn").onClick, OnClick_DevAddMomeyBtn);
            // Visibility of the dev money button comes from NPBUIManager.IsShowTestBtn; its click
            // handler is registered either way.
            Find("Anchor_Left/DevAddMomeyBtn").SetActive(NPBUIManager.Instance.IsShowTestBtn(false));
        }

        /// <summary>
        /// Needs a non-null lobby; it is called only right after a response has been stored. The
        /// guide button appears whenever the response carries a promoteGuide.
        /// </summary>
        private void SetButtonState()
        {
            Find("EventMode").SetActive(lobby.eventModeActivated);
            Find("MenuPanel/PlayerGuideBtn").SetActive(lobby.promoteGuide != null);
        }

        /// <summary>
        /// Reads only the static flags, so it reflects whatever was last written to them, which
        /// need not be the current lobby.
        /// </summary>
        public void SetBadgeState()
        {
            Find("MenuPanel/MenuListGrid/FriendsBtn/Notice").SetActive(friendNoticeBadge);
            Find("MenuPanel/MenuListGrid/AchievementBtn/Notice").SetActive(achievementNoticeBadge);
            Find("MenuPanel/MenuListGrid/DailyMissionBtn/Notice").SetActive(missionNoticeBadge);
            Find("MenuPanel/MenuListGrid/MailBoxBtn/Notice").SetActive(mailNoticeBadge);
        }

        void UpdateOfficialLeagueObject()
        {
            var officialLeagueObject = Find<LobbyOfficialLeagueObject>("LobbyOfficialLeagueObject");
            officialLeagueObject.UpdateObject(lobby.officialLeagueSummary);
        }

        private void UpdateEventBanner()
        {
            var bannerObject = Find<LobbyBannerObject>("LobbyBannerObject");
            // On the tutorial path no response exists yet, so this passes null to the banner.
            bannerObject.UpdateBanner(lobby?.eventBanners);
        }
        private void UpdateInfoBanner()
        {
            // The notice strip is hidden for a null or empty eventText. The label is still
            // assigned, so it holds the latest text even while hidden.
            Find("NoticeInfo").SetActive(!string.IsNullOrEmpty(lobby.eventText));
            Find<UILabel>("NoticeInfo/InfoLabel").text = lobby.eventText;
        }

        private IEnumerator SetLobbyInfo(bool preload)
        {
            // The lobby response must arrive first, since every step of the preload reads fields
            // of lobby; if PostLobby fails, lobby is not replaced and the preload is skipped.
            var previousLobby = lobby;
            yield return StartCoroutine(PostLobby());
            if(preload && lobby != null && !ReferenceEquals(lobby, previousLobby))
                yield return StartCoroutine(PreLoadProcess());
        }

        /// <summary>
        /// Development variant: asks for the lobby with day set to 5, then runs the preload without
        /// the checks SetLobbyInfo applies.
        /// </summary>
        private IEnumerator SetLobbyInfo_Dev()
        {
            yield return StartCoroutine(PostLobbyDev(5));
            yield return StartCoroutine(PreLoadProcess());
        }

        /// <summary>
        /// Shows the post-login popups strictly one after another; each step polls every frame
        /// until its popup reports closed before the next begins. Order: PLUG notice, login event
        /// rewards, attendance rewards, on-time events, clan invite, promotion banners, store
        /// review. Reads lobby throughout, so it must follow a successful lobby request.
        /// </summary>
        IEnumerator PreLoadProcess()
        {
            // 네이버 PLUG 알림 한번만노출
            if (!SingletonMonoBehaviour<SdkManager>.Instance.firstShowedPlugNotice)
            {
                // The flag is set before the SDK is shown, so later preloads skip this step for as
                // long as the SdkManager instance keeps the flag, even if the first display was
                // cut short.
                SingletonMonoBehaviour<SdkManager>.Instance.firstShowedPlugNotice = true;
                SingletonMonoBehaviour<SdkManager>.Instance.ShowPlugSdk(0);
                // Resumes on the first frame where plugSdkfocus is false.
                while (SingletonMonoBehaviour<SdkManager>.Instance.plugSdkfocus)
                    yield return null;
            }

            if (lobby.loginEventRewardsList != null)
            {
                if (lobby.loginEventRewardsList.Count > 0)
                {
                    // One popup per entry, each opened only after the previous one closes; with
                    // two entries the player sees two popups back to back.
                    foreach (var rewards in lobby.loginEventRewardsList)
                    {
                        var popup = UIManager.Instance.Popup<DailyLoginEventPopup>().Open(rewards);
                        while (!popup.State.IsClosed())
                            yield return null;
                    }
                }
            }


            if (lobby.attendanceRewards != null)
            {
                var popup = UIManager.Instance.Popup<DailyLoginPopup>().Open(lobby.attendanceRewards);

                while (!popup.State.IsClosed())
                    yield return null;
            }

            if (lobby.ontimeEvents != null)
            {
                var castingCeremonies = lobby.ontimeEvents;
                // Same one-at-a-time pattern as the login rewards, with one OntimeEventPopup per
                // event.
                foreach (var ceremony in castingCeremonies)
                {
                    var popup = UIManager.Instance.Popup<OntimeEventPopup>().Open(ceremony);
                    while (!popup.State.IsClosed())
                        yield return null;
                }
            }

            if (lobby.inviteClan != null)
            {
                var isInviteAccept = false;

                var confirmPopup = UIManager.Instance.Popup<MessagePopup>().Open(string.Format(Localization.Get("Clan_ClanMembersList_Popup_Txt06"), lobby.inviteClan.name),
                    PopupResults.OK | PopupResults.No, Localization.Get("Clan_ClanMembersList_Popup_Title06"));
                // Acceptance starts false and only OK sets it true, so closing the popup any way
                // other than OK sends the reject request.
                confirmPopup.OnOK = p => { isInviteAccept = true; };
                confirmPopup.OnNo = p => { isInviteAccept = false; };

                while (!confirmPopup.State.IsClosed())
                    yield return null;

                try
                {
                    Loading = true;

                    // The request is chosen from the answer. The using block disposes it, and the
                    // finally block clears Loading even when the coroutine leaves early.
                    using (var req = isInviteAccept ? HttpApi.PostInviteAcceptClanMember() : HttpApi.PostInviteRejectClanMember())
                    {
                        while (!req.State.IsFinal())
                            yield return null;

                        // A failed request ends the whole coroutine, not just this step, so the
                        // promotion and store review popups are skipped.
                        if (!req.ResultState.IsOK())
                            yield break;

                        if (isInviteAccept)
                        {
                            // This popup is not waited on: the preload moves on to the banner step
                            // while it is open, and OK goes to the clan screen.
                            var popup = UIManager.Instance.Popup<MessagePopup>().Open(string.Format(Localization.Get("Clan_ClanMembersList_Popup_Txt07"), lobby.inviteClan.name),
                                PopupResults.OK | PopupResults.Cancel, Localization.Get("Clan_ClanMembersList_Popup_Title07"));

                            popup.OnOK = p =>
                            {
                                NPBUIManager.Instance.GoToClan();
                            };

                            // Announces the join on the invited clan's open channel with the
                            // player's id and a localized message built from the team name.
                            SingletonMonoBehaviour<ChatManager>.Instance.SendSystemOpenChannelMessage(CommonData.user.id, string.Format(Localization.Get("Clan_ChatSystem_Msg01"), CommonData.team.name), lobby.inviteClan, ChatSystemType.JOIN);
                        }
                        else
                        {
                            UIManager.Instance.Popup<ToastMessagePopup>().Open("Clan_ClanMembersList_Popup_Txt08");
                        }
                    }
                }
                finally
                {
                    Loading = false;
                }
            }

            if (lobby.eventBanners != null)
            {
                // Opens only when ShowableBannerExist finds a banner to show; a non-null list with
                // nothing showable is skipped.
                if (PromotionPopup.ShowableBannerExist(lobby.eventBanners))
                {
                    var popup = UIManager.Instance.Popup<PromotionPopup>().Open(lobby.eventBanners);
                    while (!popup.State.IsClosed())
                        yield return null;
                }
            }

            if (lobby.needMarketReview == true)
            {
                // OK opens the market URL from BuildPhaseSetting; any other result does nothing.
                var popup = UIManager.Instance.Popup<MessagePopup>().Open("StoreReview_popup_text01", PopupResults.OK | PopupResults.No, "StoreReview_popup_title01", "StoreReview_popup_text02");
                popup.OnOK = p =>
                {
                    Application.OpenURL(BuildPhaseSetting.Instance.marketUrl);
                };
                // Waits only 0.1 seconds rather than for the popup to close. This is the last
                // step, so the coroutine ends while the prompt may still be open.
                yield return new WaitForSeconds(0.1f);
            }
        }

        /// <summary>
        /// Steps not listed here match no case, so the lobby stays shown with neither a tutorial
        /// nor a lobby request.
        /// </summary>
        private void CheckTutorial()
        {
            switch (CommonData.user.tutorialStep)
            {
                case TutorialStep.LOBBY_BASIC:
                    Tutorial_Lobby();
                    break;
                case TutorialStep.GACHA:
                    Tutorial_GotoGacha();
                    break;
                // Both line-up steps open the line-up view with LineupPrevState.None.
                case TutorialStep.LINE_UP:
                case TutorialStep.LINE_UP_TEAM_RULE:
                    LineupView.ShowLineup(LineupPrevState.None);
                    break;
                case TutorialStep.STAR_CHALLENGE:
                    NPBUIManager.Instance.GoToGameModeBridge();
                    break;
                case TutorialStep.STAR_CHALLENGE_FINISHED:
                    var popup = UIManager.Instance.Popup<Tutorial_ScenarioCompletePopup>().Open();
                    // Home is reached only after the completion popup closes.
                    popup.OnClose = p =>
                    {
                        NPBUIManager.Instance.GoToHome();
                    };
                    break;
            }
        }

        /// <summary>
        /// Queues the whole lobby tour into one scenario popup. It adds three lobby lines: the
        /// second highlights the common header, and the third highlights the common footer with a y
        /// offset of 95. Then come the three gacha lines, a forced touch on the footer Gacha
        /// button, an Adjust event callback and AddEnd. Every line plays NormalTalk once and then
        /// loops Idle.
        /// </summary>
        private  void Tutorial_Lobby()
        {
            var popup = UIManager.Instance.Popup<Tutorial_ScenarioPopup>();
            popup.Open();

            var ment = new Tutorial_MentData() { type = TutorialMentType.Type_B };
            ment.ment = "tutorial_scenario_Lobby_text01";
            ment.naviDatas.Add(new Tutorial_SpineData() { ani_name = "NormalTalk", loop = false });
            ment.naviDatas.Add(new Tutorial_SpineData() { ani_name = "Idle", loop = true });
            popup.AddMent(ment);

            var highLightWidgets = new System.Collections.Generic.List<UIWidget>();
            var comHeader = UIManager.Instance.Header<CommonHeader>();
            highLightWidgets.Add(comHeader.gameObject.Find<UIWidget>("Widget/HighLightWidget"));

            ment = new Tutorial_MentData() { type = TutorialMentType.Type_B };
            ment.ment = "tutorial_scenario_Lobby_text02";
            ment.naviDatas.Add(new Tutorial_SpineData() { ani_name = "NormalTalk", loop = false });
            ment.naviDatas.Add(new Tutorial_SpineData() { ani_name = "Idle", loop = true });
            popup.AddMent(ment, false, highLightWidgets);

            highLightWidgets = new System.Collections.Generic.List<UIWidget>();
            var comButtons = UIManager.Instance.Footer<CommonButtons>();
            highLightWidgets.Add(comButtons.gameObject.Find<UIWidget>("Widget/HighLightWidget"));

            ment = new Tutorial_MentData() { type = TutorialMentType.Type_B };
            ment.ment = "tutorial_scenario_Lobby_text03";
            ment.naviDatas.Add(new Tutorial_SpineData() { ani_name = "NormalTalk", loop = false });
            ment.naviDatas.Add(new Tutorial_SpineData() { ani_name = "Idle", loop = true });
            popup.AddMent(ment, false, highLightWidgets, new Vector3(0,95, 0));

            ment = new Tutorial_MentData() { type = TutorialMentType.Type_B };
            ment.ment = "tutorial_scenario_Gacha_text01";
            ment.naviDatas.Add(new Tutorial_SpineData() { ani_name = "NormalTalk", loop = false });
            ment.naviDatas.Add(new Tutorial_SpineData() { ani_name = "Idle", loop = true });
            popup.AddMent(ment);

            ment = new Tutorial_MentData() { type = TutorialMentType.Type_B };
            ment.ment = "tutorial_scenario_Gacha_text02";
            ment.naviDatas.Add(new Tutorial_SpineData() { ani_name = "NormalTalk", loop = false });
            ment.naviDatas.Add(new Tutorial_SpineData() { ani_name = "Idle", loop = true });
            popup.AddMent(ment);

            ment = new Tutorial_MentData() { type = TutorialMentType.Type_B };
            ment.ment = "tutorial_scenario_Gacha_text03";
            ment.naviDatas.Add(new Tutorial_SpineData() { ani_name = "NormalTalk", loop = false });
            ment.naviDatas.Add(new Tutorial_SpineData() { ani_name = "Idle", loop = true });
            popup.AddMent(ment);

            popup.AddTouch(comButtons.gameObject.Find<BoxCollider>("Widget/Gacha"));

            popup.AddCallback(() =>
            {
                SingletonMonoBehaviour<SdkManager>.Instance.SendAdjustEvent(SdkManager.AdjustEventKey_Tutorial_Gacha);
            });

            popup.AddEnd();
        }

        /// <summary>
        /// Used for the GACHA step. Its lines, touch target and Adjust event match the end of
        /// Tutorial_Lobby, so edits to one tour usually need the same change in the other.
        /// </summary>
        private void Tutorial_GotoGacha()
        {
            var popup = UIManager.Instance.Popup<Tutorial_ScenarioPopup>();
            popup.Open();

            var ment = new Tutorial_MentData() { type = TutorialMentType.Type_B };
            ment.ment = "tutorial_scenario_Gacha_text01";
            ment.naviDatas.Add(new Tutorial_SpineData() { ani_name = "NormalTalk", loop = false });
            ment.naviDatas.Add(new Tutorial_SpineData() { ani_name = "Idle", loop = true });
            popup.AddMent(ment);

            ment = new Tutorial_MentData() { type = TutorialMentType.Type_B };
            ment.ment = "tutorial_scenario_Gacha_text02";
            ment.naviDatas.Add(new Tutorial_SpineData() { ani_name = "NormalTalk", loop = false });
            ment.naviDatas.Add(new Tutorial_SpineData() { ani_name = "Idle", loop = true });
            popup.AddMent(ment);

            ment = new Tutorial_MentData() { type = TutorialMentType.Type_B };
            ment.ment = "tutorial_scenario_Gacha_text03";
            ment.naviDatas.Add(new Tutorial_SpineData() { ani_name = "NormalTalk", loop = false });
            ment.naviDatas.Add(new Tutorial_SpineData() { ani_name = "Idle", loop = true });
            popup.AddMent(ment);

            var comButtons = UIManager.Instance.Footer<CommonButtons>();
            popup.AddTouch(comButtons.gameObject.Find<BoxCollider>("Widget/Gacha"));

            popup.AddCallback(() =>
            {
                SingletonMonoBehaviour<SdkManager>.Instance.SendAdjustEvent(SdkManager.AdjustEventKey_Tutorial_Gacha);
            });

            popup.AddEnd();
        }

        /// <summary>
        /// Sends the lobby request and waits for it to finish. Only on an OK result does it replace
        /// lobby, copy the four badge flags and refresh the view. A failed result leaves the
        /// previous lobby and badges untouched. The finally block clears Loading on success, on
        /// failure and on early exit alike.
        /// </summary>
        IEnumerator PostLobby()
        {
            try
            {
                Loading = true;
                using (var req = HttpApi.PostLobby())
                {
                    while (!req.State.IsFinal())
                        yield return null;

                    if (!req.ResultState.IsOK())
                        yield break;

                    lobby = HttpApiUtils.GetResponse<Lobby>(req);
                    friendNoticeBadge = lobby.friendBadge;
                    mailNoticeBadge = lobby.mailBadge;
                    missionNoticeBadge = lobby.missionBadge;
                    achievementNoticeBadge = lobby.achievementBadge;

                    SetButtonState();
                    SetBadgeState();
                    UpdateOfficialLeagueObject();
                    UpdateEventBanner();
                    UpdateInfoBanner();

                    // Pending purchases are checked only after a successful lobby refresh.
                    SingletonMonoBehaviour<PurchaseManager>.Instance.CheckIncompletePurchase();
                }
            }
            finally
            {
                Loading = false;
            }
        }

        /// <summary>
        /// Mirrors PostLobby with a day argument, but skips the info banner and the purchase check.
        /// </summary>
        IEnumerator PostLobbyDev(int day)
        {
            try
            {
                Loading = true;
                using (var req = HttpApi.PostLobbyDev(day))
                {
                    while (!req.State.IsFinal())
                        yield return null;

                    if (!req.ResultState.IsOK())
                        yield break;

                    lobby = HttpApiUtils.GetResponse<Lobby>(req);
                    friendNoticeBadge = lobby.friendBadge;
                    mailNoticeBadge = lobby.mailBadge;
                    missionNoticeBadge = lobby.missionBadge;
                    achievementNoticeBadge = lobby.achievementBadge;

                    SetButtonState();
                    SetBadgeState();
                    UpdateOfficialLeagueObject();
                    UpdateEventBanner();
                }
            }
            finally
            {
                Loading = false;
            }
        }

        /// <summary>
        /// Only the request outcome is awaited; nothing from the response is read or refreshed
        /// here.
        /// </summary>
        IEnumerator PostDevAddMoney()
        {
            try
            {
                Loading = true;
                using (var req = HttpApi.PostDevAddMoney())
                {
                    while (!req.State.IsFinal())
                        yield return null;

                    if (!req.ResultState.IsOK())
                        yield break;
                }
            }
            finally
            {
                Loading = false;
            }
        }

        private void OnClick_FriendsBtn()
        {
            NPBUIManager.Instance.GoToFriend();
        }

        private void OnClickClanBtn()
        {
            NPBUIManager.Instance.GoToClan();
        }

        private void OnClick_PlayerGuideBtn()
        {
            var popup = UIManager.Instance.Popup<PlayerGrowthGuidePopup>().Open(lobby.promoteGuide);

            // The result decides what follows. A PromoteGuideType is stored on the footer, and a
            // one-step tutorial forces a touch on its Management button. Any other non-null result
            // must be a PromoteGuide, or the cast throws; a cleared guide hides the lobby's guide
            // button. A null result changes nothing.
            popup.OnClose = p =>
            {
                var comButtons = UIManager.Instance.Footer<CommonButtons>(); 
                if (p.ResultParam != null)
                {
                    if ((p.ResultParam) is PromoteGuideType)
                    {
                        comButtons.SelectedPromoteGuideType = (PromoteGuideType)p.ResultParam;
                        var tutorialPopup = UIManager.Instance.Popup<Tutorial_ScenarioPopup>();
                        tutorialPopup.Open();
                        tutorialPopup.AddTouch(comButtons.gameObject.Find<BoxCollider>("Widget/Management"));
                        tutorialPopup.AddEnd();
                    }
                    else
                    {
                        comButtons.SelectedPromoteGuideType = null;
                        var result = (PromoteGuide)p.ResultParam;
                        if (result.State_Clear)
                        {
                            Find("MenuPanel/PlayerGuideBtn").SetActive(false);
                        }
                    }
                }
            };
        }

        private void OnClick_AchievementBtn()
        {
            AchievementPopup.Open();
        }

        private void OnClick_DailyMissionBtn()
        {
            UIManager.Instance.Popup<DailyMissionPopup>().Open();
        }

        private void OnClick_NoticeBtn()
        {
            SingletonMonoBehaviour<SdkManager>.Instance.ShowPlugSdkMenu(558);
        }

        private void OnClick_MailBoxBtn()
        {
            NPBUIManager.Instance.GoToMailBox();
        }

        /// <summary>
        /// In the lobby, the back key quits the application instead of navigating back.
        /// </summary>
        internal override void OnEscapePressed()
        {
            NPBUIManager.Instance.ApplicationQuit();
        }

        private void OnClick_DevAddMomeyBtn()
        {
            StartCoroutine(PostDevAddMoney());
        }

        private void OnClick_EventModeBtn()
        {
            EventModeBridgePopup.Open();
        }
    }
}
