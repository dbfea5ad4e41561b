/*
 * Shows one clan's details and lets the player request to join it, withdraw a pending request, or
 * browse its members. The one-argument Open gives a read-only view with only a Close button, while
 * the two-argument Open uses the ClanListModel's requestClanId to decide which join buttons
 * appear. Each join or cancel click asks for confirmation in a MessagePopup and then runs an HTTP
 * coroutine that holds Loading for its whole run. On success the coroutine fills the shared
 * resultParam and reports OK, which attaches resultParam to the popup state. A successful join
 * that returned a ClanTop also waits for the chat channel and posts a join announcement.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Valvador;

namespace BRIDEREN
{
    public class Clan_InfoPopup : NGUIPopup
    {
        private Clan selectedClan;
        private ClanListModel clanListModel;
        /// <summary>
        /// True after the one-argument Open; SetButtonState then shows only Close and never reads
        /// clanListModel, which stays unset on that path.
        /// </summary>
        private bool isAnonymousState;

        /// <summary>
        /// A single instance is reused for every opening; OnShow resets it and OnResult attaches it
        /// to the state only for an OK result.
        /// </summary>
        private ClanInfoPopupResultParam resultParam = new ClanInfoPopupResultParam();

        /// <summary>
        /// Fields and buttons are rendered before ShowPopup, and the returned state carries no
        /// typed result.
        /// </summary>
        public PopupState Open(Clan clan)
        {
            selectedClan = clan;
            isAnonymousState = true;

            RenderPopup();

            return ShowPopup();
        }

        /// <summary>
        /// Variant whose state can return a ClanInfoPopupResultParam, for callers that need to
        /// learn whether a join or cancel went through.
        /// </summary>
        public PopupState<ClanInfoPopupResultParam> Open(Clan clan, ClanListModel clanListModel)
        {
            selectedClan = clan;
            this.clanListModel = clanListModel;
            isAnonymousState = false;

            RenderPopup();

            return ShowPopup<ClanInfoPopupResultParam>();
        }

        /// <summary>
        /// The three button handlers are registered once, on the first showing only.
        /// </summary>
        protected override void OnFirstShow()
        {
            EventDelegate.Add(Find<UIButton>("Info/ClanMembersBtn").onClick, OnClick_ClanMembersBtn);
            EventDelegate.Add(Find<UIButton>("Info/JoinBtn").onClick, OnClick_JoinBtn);
            EventDelegate.Add(Find<UIButton>("Info/JoinCancelBtn").onClick, OnClick_JoinCancelBtn);
        }

        /// <summary>
        /// Resets the result for each showing so that a ClanTop from an earlier join does not carry
        /// over into this one.
        /// </summary>
        protected override void OnShow()
        {
            resultParam.clanTop = null;
            resultParam.state = ClanInfoPopupResultState.REQUEST;
        }

        private void RenderPopup()
        {
            TextureStyles.ClanMarkTexture(
                Find<UITexture>("Info/ClanMark"),
                selectedClan.clanMark,
                false);

            Find<UILabel>("Info/ClanName").text = selectedClan.name;
            Find<UILabel>("Info/ClanLevel").text = selectedClan.clanLevel.ToString();
            // A null or empty intro is replaced by the default localized introduction.
            Find<UILabel>("Info/ClanInfo").text =
                string.IsNullOrEmpty(selectedClan.intro)
                    ? Localization.Get("ClanIntroduceText_Default")
                    : selectedClan.intro;
            // memberCount and the constant 30 are both passed as format arguments to the localized
            // member-status text.
            NGUIUtils.Text(Find<UILabel>("Info/MemberStatus"), Localization.Get("Clan_ClanInfo_Txt01"), selectedClan.memberCount, 30);
            Find<UILabel>("Info/CreateDate").text = selectedClan.createDtm.ToString("yyyy/MM/dd");
            Find<UILabel>("Info/ApplyStatus").text = selectedClan.autoJoin
                ? Localization.Get("Clan_ClanList_Signup_TypeTxt01")
                : Localization.Get("Clan_ClanList_Signup_TypeTxt02");

            // Every button is hidden first, so SetButtonState only has to switch on the ones the
            // current case needs.
            HideAllBtn();

            SetButtonState();
        }

        /// <summary>
        /// 가입 신청 버튼 상태 설정
        /// </summary>
        private void SetButtonState()
        {
            if (isAnonymousState)
            {
                Find("Info/Close").SetActive(true);
            }
            else
            {
                // Example: requestClanId -1 means no pending request, so Join is enabled. If it
                // equals this clan's id (say 42 == 42), only Cancel Request shows. Any other id
                // means a request is pending elsewhere, so Join shows but is disabled.
                if (clanListModel.requestClanId == -1)
                {
                    Find<UIButton>("Info/JoinBtn").isEnabled = true;
                    Find("Info/JoinBtn").SetActive(true);
                    Find("Info/JoinCancelBtn").SetActive(false);
                }
                else if (clanListModel.requestClanId == selectedClan.clanId)
                {
                    Find("Info/JoinBtn").SetActive(false);
                    Find("Info/JoinCancelBtn").SetActive(true);
                }
                else
                {
                    Find<UIButton>("Info/JoinBtn").isEnabled = false;
                    Find("Info/JoinBtn").SetActive(true);
                    Find("Info/JoinCancelBtn").SetActive(false);
                }

                Find("Info/Cancel").SetActive(true);
            }
        }

        private void HideAllBtn()
        {
            Find("Info/Close").SetActive(false);
            Find("Info/Cancel").SetActive(false);
            Find("Info/JoinBtn").SetActive(false);
            Find("Info/JoinCancelBtn").SetActive(false);
        }

        /// <summary>
        /// 가입 신청 버튼 클릭
        /// </summary>
        private void OnClick_JoinBtn()
        {
            // The join request is only sent if the player confirms with OK.
            PopupState state = UIManager.Instance.Popup<MessagePopup>().Open(
                string.Format(Localization.Get("Clan_ClanList_Popup_Text07"), selectedClan.name),
                    PopupResults.OK | PopupResults.Cancel,
                    Localization.Get("Clan_ClanInfo_BtnTxt01"),
                    string.Empty);

            state.OnOK = (p) =>
            {
                StartCoroutine(PostJoinClan());
            };
        }

        private IEnumerator PostJoinClan()
        {
            try
            {
                // The finally block clears Loading on every exit, including the early yield break
                // on a failed request.
                Loading = true;

                using (HttpRequest req = HttpApi.PostJoinClan(selectedClan.clanId))
                {
                    // Polls once per frame until the request reaches a final state.
                    while (req.State.IsFinal() == false)
                        yield return null;

                    // On failure the coroutine ends with no result reported, so the popup stays
                    // open and resultParam is unchanged.
                    if (req.ResultState.IsOK() == false)
                        yield break;

                    resultParam.clanTop = HttpApiUtils.GetResponse<ClanTop>(req);

                    resultParam.state = ClanInfoPopupResultState.REQUEST;

                    // Reports OK before the chat step, so the caller receives the result without
                    // waiting for the chat channel.
                    OnResult(PopupResults.OK);

                    if (resultParam.clanTop != null)
                    {
                        // Runs on UIManager rather than this popup, so the wait does not depend on
                        // this popup's object staying active.
                        UIManager.Instance.StartCoroutine(WaitEnterChat());
                    }
                }
            }
            finally
            {
                Loading = false;
            }
        }

        /// <summary>
        /// Checks OpenChannelUrl every 0.1 s and gives up after about 10 s of accumulated waits,
        /// roughly 100 checks. Once the URL is set, it posts a JOIN system message naming the
        /// player's team and the clan from the join response.
        /// </summary>
        private IEnumerator WaitEnterChat()
        {
            float waitingTime = 0f;

            while (string.IsNullOrEmpty(ChatManager.Instance.OpenChannelUrl))
            {
                yield return new WaitForSeconds(0.1f);

                waitingTime += 0.1f;

                if (waitingTime >= 10f)
                    yield break;
            }

            ChatManager.Instance.SendSystemOpenChannelMessage(
                CommonData.user.id,
                string.Format(Localization.Get("Clan_ChatSystem_Msg01"), CommonData.team.name),
                resultParam.clanTop.clan,
                ChatSystemType.JOIN);
        }

        /// <summary>
        /// 가입 신청 취소 버튼 클릭
        /// </summary>
        private void OnClick_JoinCancelBtn()
        {
            PopupState state = UIManager.Instance.Popup<MessagePopup>().Open(
                string.Format(Localization.Get("Clan_ClanList_Popup_Text08"), selectedClan.name),
                    PopupResults.OK | PopupResults.Cancel,
                    Localization.Get("Clan_ClanInfo_BtnTxt02"),
                    string.Empty);

            state.OnOK = (p) =>
            {
                StartCoroutine(PostJoinClanCancel());
            };
        }

        /// <summary>
        /// Same request pattern as PostJoinClan, but it reads no response body and marks the result
        /// as CANCEL.
        /// </summary>
        private IEnumerator PostJoinClanCancel()
        {
            try
            {
                Loading = true;

                using (HttpRequest req = HttpApi.PostJoinClanCancel(selectedClan.clanId))
                {
                    while (req.State.IsFinal() == false)
                        yield return null;

                    if (req.ResultState.IsOK() == false)
                        yield break;

                    resultParam.state = ClanInfoPopupResultState.CANCEL;

                    OnResult(PopupResults.OK);
                }
            }
            finally
            {
                Loading = false;
            }
        }

        /// <summary>
        /// 클랜원 보기 버튼 클릭
        /// </summary>
        private void OnClick_ClanMembersBtn()
        {
            // Members are fetched first, then shown in Clan_MemberListPopup on top of this popup,
            // which stays open.
            StartCoroutine("GetClanMembers");
        }

        private IEnumerator GetClanMembers()
        {
            try
            {
                Loading = true;

                using (HttpRequest req = HttpApi.GetSearchClanMembers(selectedClan.clanId))
                {
                    while (req.State.IsFinal() == false)
                        yield return null;

                    if (req.ResultState.IsOK() == false)
                        yield break;

                    UIManager.Instance.Popup<Clan_MemberListPopup>().Open(
                    HttpApiUtils.GetResponse<List<ClanMember>>(req));
                }
            }
            finally
            {
                Loading = false;
            }
        }

        /// <summary>
        /// Only an OK result attaches resultParam; any other result leaves the state's result
        /// parameter untouched.
        /// </summary>
        protected override void OnResult(PopupResults result)
        {
            if (result == PopupResults.OK)
            {
                state.ResultParam = resultParam;
            }

            base.OnResult(result);
        }
    }
}
