/*
 * Runs the clan lobby screen. Show stores a ClanTop snapshot that every render step reads from. It
 * then fills the labels, exp gauge, grade icon and notice dots, shows any pending popups, and
 * connects clan chat through ChatManager. Button handlers open popups, write their results back
 * into the shared clanTop and redraw only the parts those results touch. Chat connection retries
 * without limit until it succeeds. After the channel is entered, its URL is posted to the server.
 * Hide turns the object off and disables the chat controller.
 */
using Valvador;
using UnityEngine;

namespace BRIDEREN
{
    public class ClanView_Lobby : UILayer
    {
        public override UILayerTypes LayerType => UILayerTypes.Default;

        [SerializeField]
        private ClanChatController chatController;
        public ClanChatController ChatController => chatController;

        /// <summary>
        /// Parent ClanView, set in OnFirstShow. It is needed for the chat system-message callback,
        /// restarting the view and opening the chat page, so OnFirstShow must have run before
        /// RenderView or ConnectChatService dereferences null.
        /// </summary>
        private ClanView clanView;
        private ClanTop clanTop;

        /// <summary>
        /// clanTop is assigned before RenderView because every render step reads it.
        /// </summary>
        public void Show(ClanTop clanTop)
        {
            this.clanTop = clanTop;

            ShowLayer();

            RenderView();

            gameObject.SetActive(true);
        }

        protected override void OnFirstShow()
        {
            clanView = transform.parent.GetComponent<ClanView>();

            // 클랜원 관리
            EventDelegate.Add(Find<UIButton>("MemberManageBtn").onClick, OnClick_MemberManageBtn);
            // 클랜 목록
            EventDelegate.Add(Find<UIButton>("ClanListBtn").onClick, OnClick_ClanListBtn);
            // 공지사항 관리
            EventDelegate.Add(Find<UIButton>("Notice/NoticeManageBtn").onClick, OnClick_NoticeManageBtn);
            // 클랜 정보 관리
            EventDelegate.Add(Find<UIButton>("ClanInfo/ClanManageBtn").onClick, OnClick_ClanManageBtn);
            // 주간 임무 목록(출석)
            EventDelegate.Add(Find<UIButton>("DailyMissionBtn").onClick, OnClick_DailyMissionBtn);
            // 클랜상점
            EventDelegate.Add(Find<UIButton>("ClanShopBtn").onClick, OnClick_ClanShopBtn);
            //채팅 이동 버튼
            EventDelegate.Add(Find<UIButton>("ChatUI/ZoomBtn").onClick, OnClick_ZoomOutBtn);
        }

        /// <summary>
        /// Called on Show and again after the member-manage popup returns new data, so each step
        /// must tolerate running repeatedly, chat connection included.
        /// </summary>
        private void RenderView()
        {
            // 상단 라벨 UI
            RenderTopUI();
            // 클랜 정보 UI
            RenderClanInfoUI();
            // 관리 버튼 UI
            SetManageButtons();
            // 주간 임무 알림
            SetWeeklyMissionButtonNotice(clanTop.missionBadge);
            // 마스터 자동변경 알림
            CheckClanMasterAutoChange();
            //클랜챗 연결
            ConnectChatService();
            //클랜 출석보상
            CheckReceivedDailyReward();
        }

        //클랜 출석보상
        private void CheckReceivedDailyReward()
        {
            // A non-null list marks an unclaimed attendance reward. It is cleared when the popup
            // closes so a later RenderView does not show it again.
            if (clanTop.attendanceRewards != null)
            {
                UIManager.Instance.Popup<Clan_ItemRewardPopup>().Open(clanTop.attendanceRewards, clanTop.attendanceClanExp, string.Empty).OnClose = p => { clanTop.attendanceRewards = null; };
            }
        }

        private void ConnectChatService()
        {
            // Initialize runs on every render, before the connection check, so the controller is
            // bound to the current clan either way.
            chatController.Initialize(clanTop.clan, clanView.OnChatSystemMessageAction);

            // (최초 입장)채팅 서비스 연결 전 호출하여 메시지 쌓임 방지
            if (ChatManager.Instance.IsConnect == false)
            {
                chatController.DisableController();

                // On success it goes straight to the channel; on failure it hands off to the retry
                // coroutine instead of giving up.
                ChatManager.Instance.Connect(() =>
                {
                    // 채팅 서비스 연결 성공 했기에 바로 채널 연결
                    EnterClanChat();
                },
                () =>
                {
                    StartCoroutine(RetryChatConnectRoop());
                });
            }
            else
            {
                chatController.EnableController();
            }
        }

        private void EnterClanChat()
        {
            // Joins using the stored chat URL and clan id. On success it enables chat and posts
            // whatever URL ChatManager ended up on, so the server keeps the current channel URL.
            ChatManager.Instance.EnterOpenChannel(clanTop.clan.chatUrl, clanTop.clan.clanId, () =>
            {
                chatController.EnableController();

                StartCoroutine(PostModifyClanChatUrl(ChatManager.Instance.OpenChannelUrl));
            });
        }

        /// <summary>
        /// Each outer pass calls Connect once and then polls every 0.1 s until a callback fires.
        /// Failure ends the inner loop and the outer loop retries at once, with no attempt limit.
        /// Success enters the channel and ends both loops.
        /// </summary>
        private System.Collections.IEnumerator RetryChatConnectRoop()
        {
            var isRoop = true;

            var isConnect = false;

            var isFailed = false;

            while (!isConnect)
            {
                // Flags are reset before each attempt so a failure from the previous pass does not
                // end the new poll immediately.
                isRoop = true;
                isFailed = false;

                ChatManager.Instance.Connect(() =>   //클랜채팅 서비스 재시도
                {
                    EnterClanChat();
                    isRoop = false;
                    isConnect = true;
                }, () =>
                {
                    isFailed = true;
                });

                while (isRoop)
                {
                    if (isFailed)
                    {
                        isRoop = false;
                    }

                    yield return new WaitForSeconds(0.1f);
                }
            }
        }

        private void CheckClanMasterAutoChange()
        {
            if (clanTop.clanMasterAutoChange)
            {
                // The message is formatted with the clan name and the player's team name. The flag
                // is then cleared so the popup appears only once per clanTop.
                UIManager.Instance.Popup<MessagePopup>().Open(string.Format(Localization.Get("Clan_ClanNoti_Popup_Txt01"), clanTop.clan.name, CommonData.team.name));
                clanTop.clanMasterAutoChange = false;
            }
        }

        private void RenderTopUI()
        {
            // 클랜원 수
            SetClanMemberCount(clanTop.clan.memberCount);
            // 공지사항
            SetClanNotice(clanTop.clan.notice);
        }

        private void RenderClanInfoUI()
        {
            // 클랜마크
            TextureStyles.ClanMarkTexture(Find<UITexture>("ClanInfo/ClanMark"), clanTop.clan.clanMark);
            // 클랜명
            Find<UILabel>("ClanInfo/ClanName").text = clanTop.clan.name;
            // 레벨
            Find<UILabel>("ClanInfo/Level").Text("Lv.{0}", clanTop.clan.clanLevel);
            // 경험치
            SetClanExpGauge(clanTop.clan.currentExp, clanTop.clan.maxExp);
            // 아이콘
            SetClanGradeIcon(clanTop.myGrade);
        }

        private void SetClanExpGauge(int currentExp, int maxExp)
        {
            // 클랜 경험치 게이지
            Find<UIProgressBar>("ClanInfo/Exp").value = (float)currentExp / (float)maxExp;

            // 현재 클랜 경험치
            Find<UILabel>("ClanInfo/Exp/Cur").text = currentExp.ToString("N0");

            // 최대 클랜 경험치
            Find<UILabel>("ClanInfo/Exp/Max").Text("/{0:#,###}", maxExp);
        }

        private void SetClanGradeIcon(ClanMemberGrade grade)
        {
            var isActive = false;
            var iconName = string.Empty;

            // Only MASTER and SUB_MASTER get an icon; every other grade hides the icon object.
            switch (grade)
            {
                case ClanMemberGrade.MASTER:
                    isActive = true;
                    iconName = "icon_ClanPresident";
                    break;

                case ClanMemberGrade.SUB_MASTER:
                    isActive = true;
                    iconName = "icon_ClanVicePresident";
                    break;

                default:
                    isActive = false;
                    break;
            }
            Find("ClanInfo/IconMemberGrade").SetActive(isActive);

            // The sprite is set only when a grade chose a name, so the hidden icon keeps its
            // previous sprite.
            if (iconName != string.Empty)
                Find<UISprite>("ClanInfo/IconMemberGrade").spriteName = iconName;
        }

        private void SetManageButtons()
        {
            // Only the master sees the notice-edit button; the other grades have it hidden.
            Find("Notice/NoticeManageBtn").SetActive(clanTop.myGrade.Equals(ClanMemberGrade.MASTER));
        }

        private void SetClanMemberCount(int count)
        {
            Find<UILabel>("MemberCount").text = count.ToString();
        }

        private void SetClanNotice(string notice)
        {
            // An empty or null notice falls back to the localized default text, filled with the
            // clan name.
            Find<UILabel>("Notice/Text").text = string.IsNullOrEmpty(notice) ? string.Format(Localization.Get("ClanNoticeText_Default"), clanTop.clan.name) : notice;
        }

        private void OnClick_MemberManageBtn()
        {
            var popup = UIManager.Instance.Popup<Clan_MemberManagePopup>().Open(clanTop);
            popup.OnClose = p =>
            {
                // A null result means the popup returned no clan data, so the whole clan view is
                // restarted instead of redrawn.
                if (popup.ResultParam == null)
                {
                    clanView.RestartClanView();
                }
                else
                {
                    // New data replaces clanTop and the whole lobby is redrawn, which also reruns
                    // the chat connection and pending-popup checks.
                    clanTop = popup.ResultParam;
                    RenderView();
                    chatController.EnableController();
                }
            };
        }

        private void OnClick_ClanListBtn()
        {
            Clan_ClanListPopup.Open();
        }

        private void OnClick_NoticeManageBtn()
        {
            var popup = UIManager.Instance.Popup<Clan_IntroChangePopup>().Open(ClanIntroPopupType.NOTICE, clanTop.clan.notice);
            popup.OnOK = p =>
            {
                StartCoroutine(PostModifyClanNotice(popup.ResultParam));
            };
        }

        /// <summary>
        /// Loading stays true for the whole request; finally resets it on both the normal and the
        /// early-exit paths.
        /// </summary>
        private System.Collections.IEnumerator PostModifyClanNotice(string notice)
        {
            try
            {
                Loading = true;

                using (var req = HttpApi.PostModifyClanNotice(notice))
                {
                    while (req.State.IsFinal() == false)
                        yield return null;

                    // On a failed result the local notice is left untouched; it changes only after
                    // the server accepts it.
                    if (!req.ResultState.IsOK())
                        yield break;

                    clanTop.clan.notice = notice;
                    SetClanNotice(clanTop.clan.notice);
                }
            }
            finally
            {
                Loading = false;
            }
        }

        private void OnClick_ClanManageBtn()
        {
            var popup = UIManager.Instance.Popup<Clan_ClanManagePopup>().Open(clanTop.clan, clanTop.myGrade);
            popup.OnOK = p =>
            {
                // Only the mark, intro and auto-join fields are copied from the popup; the other
                // clan fields keep their values.
                clanTop.clan.clanMark = popup.ResultParam.clanMark;
                clanTop.clan.intro = popup.ResultParam.intro;
                clanTop.clan.autoJoin = popup.ResultParam.autoJoin;

                RenderClanInfoUI();
            };
        }

        private void OnClick_DailyMissionBtn()
        {
            var popup = UIManager.Instance.Popup<Clan_WeeklyMissionPopup>().Open();
            popup.OnClose = p =>
            {
                // The redraw happens only when the popup returns a clan. The notice dot is shown
                // while completed missions remain (isEmptyCompleteMission false).
                if (popup.ResultParam != null && popup.ResultParam.clan != null)
                {
                    clanTop.clan = popup.ResultParam.clan;
                    RenderClanInfoUI();
                    SetWeeklyMissionButtonNotice(!popup.ResultParam.isEmptyCompleteMission);
                }
            };
        }

        private void OnClick_ClanShopBtn()
        {
            Clan_ShopPopup.Open();
        }

        private void SetWeeklyMissionButtonNotice(bool hasNotice)
        {
            Find("DailyMissionBtn/Notice").SetActive(hasNotice);
        }

        private void OnClick_ZoomOutBtn()
        {
            clanView.ShowChatPage();
        }

        /// <summary>
        /// Only the request's completion matters here; nothing local changes on success or failure.
        /// </summary>
        private System.Collections.IEnumerator PostModifyClanChatUrl(string chatUrl)
        {
            try
            {
                using (var req = HttpApi.PostModifyClanChatUrl(chatUrl))
                {
                    while (!req.State.IsFinal())
                    {
                        yield return null;
                    }
                    if (!req.ResultState.IsOK())
                    {
                        yield break;
                    }
                }
            }
            finally
            {
            }
        }

        public void Hide()
        {
            // Disabling the controller alongside the object keeps chat inactive while the lobby is
            // hidden; Show reconnects or re-enables it.
            gameObject.SetActive(false);

            chatController.DisableController();
        }
    }
}
