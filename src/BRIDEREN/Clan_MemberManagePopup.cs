/*
 * Manages a clan's members in one popup with four tabs: the member list, leaving the clan, pending
 * requests and invites, and an invite search. Open stores the clan snapshot, OnFirstShow wires the
 * NGUI controls once, and OnShow resets the lists and selects the first tab, which fetches the
 * members. Each server action runs as a coroutine that raises Loading, waits for its request to
 * reach a final state, and stops early on failure. On success it edits the local lists and
 * reassigns them to a DataHolder so the scroll panel redraws. All three lists share one create and
 * one render callback, which branch on currentTab.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Valvador;
using BRIDEREN;
using UnityEngine;
namespace BRIDEREN
{
    public class Clan_MemberManagePopup : Valvador.NGUIPopup // 클랜 멤버 관리
    {
        private const int gridSpace = 6;

        /// <summary>
        /// Enum order must match the tab button indices, because OnSelectedTap casts the selected
        /// index straight to TabPages. OnRender_Member activates the item child named
        /// currentTab.ToString(), so each member name must also match a child object of the list
        /// item.
        /// </summary>
        enum TabPages
        {
            MEMBERS,
            LEAVE,
            REQUEST,
            INVITE,
        }

        /// <summary>
        /// Assigning Data on these holders is how a list reaches its scroll panel. Each holder is
        /// looked up at the same path as the matching DataScrollPanel in membersDataScrollView and
        /// its siblings.
        /// </summary>
        DataHolder membersHolder;
        DataHolder searchMembersHolder;
        DataHolder requestMembersHolder;

        DataScrollPanel membersDataScrollView;
        DataScrollPanel searchMembersDataScrollView;
        DataScrollPanel requestMembersDataScrollView;

        UIPopupList sortPopupList;

        UIInput searchIdInput;
        UIInput searchTeamNameInput;

        /// <summary>
        /// GetClanMembers replaces this list with the server response, which may be null.
        /// RenderMembersTopUI, CheckSubMasterCount and the sort paths after a fetch test for null.
        /// </summary>
        List<ClanMember> members = new List<ClanMember>();
        List<ClanMember> searchMembers = new List<ClanMember>();
        List<ClanMember> requestMembers = new List<ClanMember>();

        ClanMemberSortType currentSortType = ClanMemberSortType.GRADE_DESCENDING;
        /// <summary>
        /// Filled in OnFirstShow. Maps each sort option's localization key, which is the value the
        /// sort popup list reports, to its sort type.
        /// </summary>
        Dictionary<string, ClanMemberSortType> memberSortTypeDic = new Dictionary<string, ClanMemberSortType>();
        string selectedSortKey = "Clan_ClanList_SortingTxt02";

        TabButtonController tabControl;

        TabPages currentTab;

        ClanTop myClanTop;

        private Vector2 MASTER_BUTTON_SIZE
        {
            get { return new Vector2(110, 42); }
        }

        private Vector2 OTHERMEMBER_BUTTON_SIZE
        {
            get { return new Vector2(130, 42); }
        }

        /// <summary>
        /// Cleared by InitSearchUI. Set by CheckFirstFindSearchTeam so the INVITE empty placeholder
        /// is hidden only on the first successful search after each reset.
        /// </summary>
        bool isFirstFindSearchList = false;

        /// <summary>
        /// Set by CheckSubMasterCount. OnRender_Member reads it to hide the Promote button once the
        /// clan holds its sub-master limit.
        /// </summary>
        bool isMaxSubMasterCount = false;

        /// <summary>
        /// Stores the clan snapshot before showing, since the show handlers and every server action
        /// read myClanTop. OnClick_ClosePopup puts the same object, or null after leaving, into the
        /// popup state's ResultParam.
        /// </summary>
        public PopupState<ClanTop> Open(ClanTop myClanTop)
        {
            this.myClanTop = myClanTop;
            return ShowPopup<ClanTop>();
        }

        /// <summary>
        /// Runs once per popup instance. It wires the tab, sort, search, close and leave controls,
        /// and sets the shared item callbacks on all three scroll panels.
        /// </summary>
        protected override void OnFirstShow()
        {
            tabControl = Find<TabButtonController>("Info/TabBtns");
            tabControl.onSelected = OnSelectedTap;

            membersHolder = Find<DataHolder>("Info/MEMBERS/List/ScrollView/Data");
            searchMembersHolder = Find<DataHolder>("Info/INVITE/List/ScrollView/Data");
            requestMembersHolder = Find<DataHolder>("Info/REQUEST/List/ScrollView/Data");

            membersDataScrollView = Find<DataScrollPanel>("Info/MEMBERS/List/ScrollView/Data");
            searchMembersDataScrollView = Find<DataScrollPanel>("Info/INVITE/List/ScrollView/Data");
            requestMembersDataScrollView = Find<DataScrollPanel>("Info/REQUEST/List/ScrollView/Data");

            searchIdInput = Find<UIInput>("Info/INVITE/SearchIdBtn");
            searchTeamNameInput = Find<UIInput>("Info/INVITE/SearchTeamNameBtn");

            sortPopupList = Find<UIPopupList>("Info/MEMBERS/SortBtn");
            EventDelegate.Add(sortPopupList.onChange, OnChange_SortPopupList);
            // Casts the values 1 through 6 to ClanMemberSortType and keys each one by its
            // localization key. OnChange_SortPopupList indexes this map with sortPopupList.value,
            // so an option whose value is not one of these keys throws KeyNotFoundException. Two
            // types sharing a key would make Add throw here.
            for (int i = 1; i < 7; i++)
            {
                memberSortTypeDic.Add(((ClanMemberSortType)i).GetLocalizationKey(), ((ClanMemberSortType)i));
            }

            // Each search field object carries both a UIButton and a UIInput. A click marks that
            // field and clears both fields, a submit runs the search, and typed characters pass
            // through UnicodeUtils.ValidateInput.
            EventDelegate.Add(Find<UIButton>("Info/INVITE/SearchIdBtn").onClick, OnClick_SearchId);
            EventDelegate.Add(Find<UIInput>("Info/INVITE/SearchIdBtn").onSubmit, OnSubmit_SearchId);
            Find<UIInput>("Info/INVITE/SearchIdBtn").onValidate = UnicodeUtils.ValidateInput;

            EventDelegate.Add(Find<UIButton>("Info/INVITE/SearchTeamNameBtn").onClick, OnClick_SearchTeamName);
            EventDelegate.Add(Find<UIInput>("Info/INVITE/SearchTeamNameBtn").onSubmit, OnSubmit_SearchTeamName);
            Find<UIInput>("Info/INVITE/SearchTeamNameBtn").onValidate = UnicodeUtils.ValidateInput;

            EventDelegate.Add(Find<UIButton>("Info/CloseBtn").onClick, OnClick_ClosePopup);
            EventDelegate.Add(Find<UIButton>("Info/LEAVE/LeaveBtn").onClick, OnClick_LeaveBtn);

            // All three panels share the same create and render callbacks. The render decides from
            // currentTab which section of an item to show, so the callbacks depend on currentTab
            // being set before a list is rebound.
            Find<DataScrollPanel>("Info/MEMBERS/List/ScrollView/Data").OnCreateItem = OnCreate_Member;
            Find<DataScrollPanel>("Info/MEMBERS/List/ScrollView/Data").RenderItem = OnRender_Member;

            Find<DataScrollPanel>("Info/INVITE/List/ScrollView/Data").OnCreateItem = OnCreate_Member;
            Find<DataScrollPanel>("Info/INVITE/List/ScrollView/Data").RenderItem = OnRender_Member;

            Find<DataScrollPanel>("Info/REQUEST/List/ScrollView/Data").OnCreateItem = OnCreate_Member;
            Find<DataScrollPanel>("Info/REQUEST/List/ScrollView/Data").RenderItem = OnRender_Member;
        }

        /// <summary>
        /// Runs on every show. It resets state, fills the leave tab from myClanTop, and then
        /// selects the first tab, which triggers the member fetch.
        /// </summary>
        protected override void OnShow()
        {
            InitPopup();

            RenderLeaveUI();

            tabControl.SelectIndex = 0;
        }

        /// <summary>
        /// Resets the sort to grade descending and shows it in the popup list. If Set notifies
        /// onChange, OnChange_SortPopupList sees an unchanged type and returns. The search and
        /// request lists are emptied and rebound so rows from a previous showing disappear. The
        /// member list is not cleared here; it is refetched when tab 0 is selected.
        /// </summary>
        void InitPopup()
        {
            currentSortType = ClanMemberSortType.GRADE_DESCENDING;
            sortPopupList.Set(currentSortType.GetLocalizationKey(), true);

            searchMembers.Clear();
            searchMembersHolder.Data = searchMembers;

            requestMembers.Clear();
            requestMembersHolder.Data = requestMembers;

            InitSearchUI();
            InitTabBtn();
        }

        /// <summary>
        /// Only a MASTER sees the REQUEST and INVITE tabs. PostDelegateMember calls this again
        /// after the local grade drops to MEMBER, which hides both tabs.
        /// </summary>
        void InitTabBtn()
        {
            Find("Info/TabBtns/REQUEST").SetActive(myClanTop.myGrade == ClanMemberGrade.MASTER);
            Find("Info/TabBtns/INVITE").SetActive(myClanTop.myGrade == ClanMemberGrade.MASTER);
        }

        /// <summary>
        /// Looks up the new sort type and re-sorts only when it differs from the current one.
        /// Sorting works in place on members and rebinds the holder, so rows redraw in the new
        /// order.
        /// </summary>
        void OnChange_SortPopupList()
        {
            string sortKey = sortPopupList.value;

            // 기존 값과 비교해서 다를 때만 갱신
            if (currentSortType.Equals(memberSortTypeDic[sortPopupList.value]))
            {
                return;
            }
            currentSortType = memberSortTypeDic[sortKey];

            if (members != null)
                SortMembers(memberSortTypeDic[sortKey], membersHolder, members);
        }

        /// <summary>
        /// currentTab is set before any fetch so the rows drawn afterwards show the new tab's
        /// section. The MEMBERS and REQUEST tabs refetch from the server each time they are
        /// selected. LEAVE and INVITE reuse what is already on screen.
        /// </summary>
        void OnSelectedTap(int selectedIndex)
        {
            currentTab = (TabPages)selectedIndex;

            switch (selectedIndex)
            {
                case 0:
                    StartCoroutine("GetClanMembers");
                    break;
                case 1:
                    break;
                case 2:
                    StartCoroutine("GetRequestMembers");
                    break;
                case 3:
                    break;
            }
        }

        void RenderMembersTopUI()
        {
            // Shows "-" when the last fetch returned no list.
            Find<UILabel>("Info/MEMBERS/MemberCount").text = members != null ? members.Count.ToString() : "-";
        }

        /// <summary>
        /// Fetches the full member list for the clan. The using block disposes the request on both
        /// the failure path and the success path. On failure the previous list and count stay on
        /// screen.
        /// </summary>
        IEnumerator GetClanMembers()
        {
            Loading = true;
            using (var req = HttpApi.GetSearchClanMembers(myClanTop.clan.clanId))
            {
                yield return new WaitWhile(() => req.State.IsFinal() == false);

                if (req.ResultState.IsOK() == false)
                {
                    Loading = false;
                    yield break;
                }

                // The response may be null. CheckSubMasterCount handles that, and sorting is
                // skipped in that case.
                members = HttpApiUtils.GetResponse<List<ClanMember>>(req);
                // The sub-master count is refreshed before the holder is rebound by the sort, so
                // rows render with the current Promote visibility.
                CheckSubMasterCount();
                if (members != null)
                    SortMembers(currentSortType, membersHolder, members);
                RenderMembersTopUI();
            }
            Loading = false;
        }

        /// <summary>
        /// Counts SUB_MASTER entries and sets isMaxSubMasterCount only when the count is exactly 2.
        /// For example, one sub-master gives false and shows Promote on eligible rows, while two
        /// give true and hide it. A null list gives false.
        /// </summary>
        private void CheckSubMasterCount()
        {
            if (members != null)
            {
                int count = 0;

                for (int i = 0; i < members.Count; i++)
                {
                    if (members[i].grade == ClanMemberGrade.SUB_MASTER)
                    {
                        count++;
                    }
                }

                if (count == 2)
                {
                    isMaxSubMasterCount = true;
                }
                else
                {
                    isMaxSubMasterCount = false;
                }
            }
            else
            {
                isMaxSubMasterCount = false;
            }
        }

        /// <summary>
        /// A null response keeps the previous request list bound, which InitPopup has emptied
        /// earlier in this showing. The empty placeholder is shown when the response is null or has
        /// no entries.
        /// </summary>
        IEnumerator GetRequestMembers()
        {
            Loading = true;
            using (var req = HttpApi.GetRequestClanMembers())
            {
                yield return new WaitWhile(() => req.State.IsFinal() == false);

                if (req.ResultState.IsOK() == false)
                {
                    Loading = false;
                    yield break;
                }

                List<ClanMember> _requestMembers = HttpApiUtils.GetResponse<List<ClanMember>>(req);

                if (_requestMembers != null)
                {
                    requestMembers = _requestMembers;
                    requestMembersHolder.Data = requestMembers;
                }

                Find("Info/REQUEST/List/Empty").SetActive(_requestMembers == null || _requestMembers.Count == 0);

            }
            Loading = false;
        }

        /// <summary>
        /// Wraps the single member in a new list and binds that list to the search holder.
        /// searchMembers itself is left unchanged.
        /// </summary>
        IEnumerator GetSearchClan_Id(long teamId)
        {
            Loading = true;
            using (var req = HttpApi.GetSearchClan_Id(teamId))
            {
                yield return new WaitWhile(() => req.State.IsFinal() == false);

                if (req.ResultState.IsOK() == false)
                {
                    Loading = false;
                    yield break;
                }

                List<ClanMember> tempMembers = new List<ClanMember>();

                tempMembers.Add(HttpApiUtils.GetResponse<ClanMember>(req));
                searchMembersHolder.Data = tempMembers;

            }
            Loading = false;
        }

        /// <summary>
        /// Replaces searchMembers with the response, which may be null, and binds it as it is.
        /// </summary>
        IEnumerator GetSearchClan_Name(string name)
        {
            Loading = true;
            using (var req = HttpApi.GetSearchClan_Name(name))
            {
                yield return new WaitWhile(() => req.State.IsFinal() == false);

                if (req.ResultState.IsOK() == false)
                {
                    Loading = false;
                    yield break;
                }

                searchMembers = HttpApiUtils.GetResponse<List<ClanMember>>(req);
                searchMembersHolder.Data = searchMembers;
            }
            Loading = false;
        }

        /// <summary>
        /// Wires every action button on a list item once, when the item is created. Each handler
        /// reads the member from the item's DataHolder at click time rather than capturing it here.
        /// A reused item therefore acts on whatever member it currently shows.
        /// </summary>
        void OnCreate_Member(GameObject go)
        {
            EventDelegate.Add(go.Find<UIButton>("TeamInfoBtn").onClick, () =>
            {
                OnClick_TeamInfoBtn(go);
            });

            EventDelegate.Add(go.Find<UIButton>("MEMBERS/Buttons/DemoteBtn").onClick, () =>
            {
                OnClick_DemoteBtn(go);
            });

            EventDelegate.Add(go.Find<UIButton>("MEMBERS/Buttons/KickBtn").onClick, () =>
            {
                OnClick_KickBtn(go);
            });

            EventDelegate.Add(go.Find<UIButton>("MEMBERS/Buttons/DelegateBtn").onClick, () =>
            {
                OnClick_DelegateBtn(go);
            });

            EventDelegate.Add(go.Find<UIButton>("MEMBERS/Buttons/PromoteBtn").onClick, () =>
            {
                OnClick_PromoteBtn(go);
            });

            EventDelegate.Add(go.Find<UIButton>("REQUEST/AcceptBtn").onClick, () =>
            {
                OnClick_AcceptBtn(go);
            });

            EventDelegate.Add(go.Find<UIButton>("REQUEST/RejectBtn").onClick, () =>
            {
                OnClick_RejectBtn(go);
            });

            EventDelegate.Add(go.Find<UIButton>("REQUEST/CancelBtn").onClick, () =>
            {
                OnClick_InviteCancelBtn(go);
            });

            EventDelegate.Add(go.Find<UIButton>("INVITE/InviteBtn").onClick, () =>
            {
                OnClick_InviteBtn(go);
            });
        }

        void OnClick_TeamInfoBtn(GameObject go)
        {
            // Opens the lineup view for the row's teamId with fixed view arguments.
            ClanMember member = (ClanMember)go.GetComponent<DataHolder>().Data;
            UIManager.Instance.Popup<LineupInfoPopup>().Open(member.teamId, false, LineupType.STAR_CHALLENGE, 0);
        }

        /// <summary>
        /// Asks for confirmation first. The member is read when the button is clicked and captured
        /// for the coroutine that runs on OK.
        /// </summary>
        void OnClick_KickBtn(GameObject go)
        {
            ClanMember member = (ClanMember)go.GetComponent<DataHolder>().Data;
            OnClickAPI_Action(() =>
            {
                StartCoroutine(PostKickMember(member));
            },
            Localization.Get("Clan_ClanMembersList_BtnTxt03"),
            Localization.Get("Clan_ClanMembersList_Popup_Txt01")
            );
        }

        /// <summary>
        /// On success the member is removed locally instead of refetching. memberCount is
        /// decremented so the leave tab text and the 30-member checks stay in step. Sub-masters are
        /// recounted, the leave UI is redrawn, and the list is rebound. A KICK system message then
        /// goes to the clan's open chat channel.
        /// </summary>
        IEnumerator PostKickMember(ClanMember member)
        {
            Loading = true;
            using (var req = HttpApi.PostKickClanMember(member.teamId))
            {
                yield return new WaitWhile(() => req.State.IsFinal() == false);

                if (req.ResultState.IsOK() == false)
                {
                    Loading = false;
                    yield break;
                }
                members.Remove(member);
                myClanTop.clan.memberCount--;
                CheckSubMasterCount();
                RenderLeaveUI();
                CheckIsSortType();
                ChatManager.Instance.SendSystemOpenChannelMessage(member.teamId, string.Format(Localization.Get("Clan_ChatSystem_Msg03"), member.teamName), myClanTop.clan, ChatSystemType.KICK);
            }
            Loading = false;
        }

        void OnClick_DemoteBtn(GameObject go)
        {
            ClanMember member = (ClanMember)go.GetComponent<DataHolder>().Data;
            OnClickAPI_Action(() =>
            {
                StartCoroutine(PostDemoteMember(member));
            },
            Localization.Get("Clan_ClanMembersList_BtnTxt05"),
            Localization.Get("Clan_ClanMembersList_Popup_Txt09")
            );
        }

        /// <summary>
        /// Matches the row by teamId, sets that member to MEMBER, and recounts so Promote can
        /// reappear. The list is re-sorted through CheckIsSortType, because a grade change can move
        /// the row under a grade sort.
        /// </summary>
        IEnumerator PostDemoteMember(ClanMember member)
        {
            Loading = true;
            using (var req = HttpApi.PostDemoteClanMember(member.teamId))
            {
                yield return new WaitWhile(() => req.State.IsFinal() == false);

                if (req.ResultState.IsOK() == false)
                {
                    Loading = false;
                    yield break;
                }
                members.Find(p => p.teamId == member.teamId).grade = ClanMemberGrade.MEMBER;
                CheckSubMasterCount();
                CheckIsSortType();
            }
            Loading = false;
        }

        void OnClick_DelegateBtn(GameObject go)
        {
            ClanMember member = (ClanMember)go.GetComponent<DataHolder>().Data;
            OnClickAPI_Action(() =>
            {
                StartCoroutine(PostDelegateMember(member));
            },
            Localization.Get("Clan_ClanMembersList_BtnTxt01"),
            string.Format(Localization.Get("Clan_ClanMembersList_Popup_Txt02"), member.teamName)
            );
        }

        /// <summary>
        /// Swaps grades locally after a successful transfer. The entry whose teamId equals
        /// CommonData.team.userId, and myClanTop.myGrade, become MEMBER. The target becomes MASTER.
        /// The loop stops once both entries are found. InitTabBtn then hides the REQUEST and INVITE
        /// tabs. Because myGrade is no longer MASTER, every row redraws with all action buttons
        /// hidden.
        /// </summary>
        IEnumerator PostDelegateMember(ClanMember member)
        {
            Loading = true;
            using (var req = HttpApi.PostDelegateClanMember(member.teamId))
            {
                yield return new WaitWhile(() => req.State.IsFinal() == false);

                if (req.ResultState.IsOK() == false)
                {
                    Loading = false;
                    yield break;
                }

                bool findMaster = false;
                bool findMember = false;

                for (int i = 0; i < members.Count; i++)
                {
                    if (members[i].teamId == CommonData.team.userId)
                    {
                        myClanTop.myGrade = ClanMemberGrade.MEMBER;
                        members[i].grade = ClanMemberGrade.MEMBER;
                        findMaster = true;
                    }

                    if (members[i].teamId == member.teamId)
                    {
                        members[i].grade = ClanMemberGrade.MASTER;
                        findMember = true;
                    }

                    if (findMaster && findMember)
                        break;
                }
                CheckSubMasterCount();
                CheckIsSortType();
                InitTabBtn();
            }
            Loading = false;
        }

        void OnClick_PromoteBtn(GameObject go)
        {
            ClanMember member = (ClanMember)go.GetComponent<DataHolder>().Data;
            OnClickAPI_Action(() =>
            {
                StartCoroutine(PostPromoteMember(member));
            },
            Localization.Get("Clan_ClanMembersList_BtnTxt02"),
            Localization.Get("Clan_ClanMembersList_Popup_Txt10")
            );
        }

        /// <summary>
        /// Raises the matched member to SUB_MASTER and recounts. The list is rebound directly, so
        /// rows redraw with the new grade and Promote visibility while the current order is kept.
        /// </summary>
        IEnumerator PostPromoteMember(ClanMember member)
        {
            Loading = true;
            using (var req = HttpApi.PostPromoteClanMember(member.teamId))
            {
                yield return new WaitWhile(() => req.State.IsFinal() == false);

                if (req.ResultState.IsOK() == false)
                {
                    Loading = false;
                    yield break;
                }

                members.Find(p => p.teamId == member.teamId).grade = ClanMemberGrade.SUB_MASTER;
                CheckSubMasterCount();
                membersHolder.Data = members;
            }
            Loading = false;
        }

        void OnClick_AcceptBtn(GameObject go)
        {
            ClanMember member = (ClanMember)go.GetComponent<DataHolder>().Data;

            // The 30-member cap is checked against the local memberCount. At exactly 30 a toast
            // replaces the confirmation and no request is sent.
            if (myClanTop.clan.memberCount == 30)
            {
                NPBUIManager.Instance.Popup<ToastMessagePopup>().Open("Clan_MembersList_Toast08");
            }
            else
            {

                OnClickAPI_Action(() =>
                {
                    StartCoroutine(PostAcceptRequestMember(member));
                },
                Localization.Get("Clan_ClanMembersList_BtnTxt07"),
                Localization.Get("Clan_ClanMembersList_Popup_Txt11")
                );
            }
        }

        /// <summary>
        /// On success the row leaves the request list and memberCount goes up by one. A JOIN system
        /// message is sent to the clan channel. The member list itself is only refreshed when tab 0
        /// is selected again, because OnSelectedTap refetches it.
        /// </summary>
        IEnumerator PostAcceptRequestMember(ClanMember member)
        {
            Loading = true;
            using (var req = HttpApi.PostRequestAcceptClanMember(member.teamId))
            {
                yield return new WaitWhile(() => req.State.IsFinal() == false);

                if (req.ResultState.IsOK() == false)
                {
                    Loading = false;
                    yield break;
                }

                requestMembers.Remove(member);
                requestMembersHolder.Data = requestMembers;
                myClanTop.clan.memberCount++;
                ChatManager.Instance.SendSystemOpenChannelMessage(member.teamId, string.Format(Localization.Get("Clan_ChatSystem_Msg01"), member.teamName), myClanTop.clan, ChatSystemType.JOIN);
            }
            Loading = false;
        }

        void OnClick_RejectBtn(GameObject go)
        {
            ClanMember member = (ClanMember)go.GetComponent<DataHolder>().Data;
            OnClickAPI_Action(() =>
            {
                StartCoroutine(PostRejectRequestMember(member));
            },
            Localization.Get("Clan_ClanMembersList_BtnTxt06"),
            Localization.Get("Clan_ClanMembersList_Popup_Txt12")
            );
        }

        /// <summary>
        /// Removes the rejected request from the request list and rebinds it. memberCount is not
        /// changed.
        /// </summary>
        IEnumerator PostRejectRequestMember(ClanMember member)
        {
            Loading = true;
            using (var req = HttpApi.PostRequestRejectClanMember(member.teamId))
            {
                yield return new WaitWhile(() => req.State.IsFinal() == false);

                if (req.ResultState.IsOK() == false)
                {
                    Loading = false;
                    yield break;
                }

                requestMembers.Remove(member);
                requestMembersHolder.Data = requestMembers;
            }
            Loading = false;
        }

        /// <summary>
        /// Shown on INVITE-grade rows of the request list, which holds both incoming requests and
        /// invites this clan has sent.
        /// </summary>
        void OnClick_InviteCancelBtn(GameObject go)
        {
            ClanMember member = (ClanMember)go.GetComponent<DataHolder>().Data;
            OnClickAPI_Action(() =>
            {
                StartCoroutine(PostInviteCancelRequestMember(member));
            },
            Localization.Get("friends_friends_send_button01"),
            Localization.Get("Clan_ClanMembersList_Popup_Txt13")
            );
        }

        /// <summary>
        /// On success the invite row is removed from the request list and the list is rebound.
        /// </summary>
        IEnumerator PostInviteCancelRequestMember(ClanMember member)
        {
            Loading = true;
            using (var req = HttpApi.PostInviteCancelClanMember(member.teamId))
            {
                yield return new WaitWhile(() => req.State.IsFinal() == false);

                if (req.ResultState.IsOK() == false)
                {
                    Loading = false;
                    yield break;
                }

                requestMembers.Remove(member);
                requestMembersHolder.Data = requestMembers;
            }
            Loading = false;
        }

        void OnClick_InviteBtn(GameObject go)
        {
            ClanMember member = (ClanMember)go.GetComponent<DataHolder>().Data;

            // The same 30-member cap as accepting, with its own toast. It is checked before the
            // invitable flag.
            if (myClanTop.clan.memberCount == 30)
            {
                NPBUIManager.Instance.Popup<ToastMessagePopup>().Open("Clan_MembersList_Toast10");
                return;
            }

            // When the member cannot be invited, the toast depends on the member's grade. Any
            // grade that is already in a clan shares one toast. A pending request or invite uses a
            // separate toast when it belongs to this clan (the clanId matches) and a
            // grade-specific toast otherwise. Grades not listed here show nothing.
            if (!member.invitable)
            {
                switch (member.grade)
                {
                    case ClanMemberGrade.MASTER:
                    case ClanMemberGrade.SUB_MASTER:
                    case ClanMemberGrade.MEMBER:
                        NPBUIManager.Instance.Popup<ToastMessagePopup>().Open("Clan_MembersList_Toast01");
                        break;
                    case ClanMemberGrade.REQUEST:
                        if (member.clanId == myClanTop.clan.clanId)
                        {
                            NPBUIManager.Instance.Popup<ToastMessagePopup>().Open("Clan_MembersList_Toast05");
                        }
                        else
                        {
                            NPBUIManager.Instance.Popup<ToastMessagePopup>().Open("Clan_MembersList_Toast02");
                        }
                        break;
                    case ClanMemberGrade.INVITE:
                        if (member.clanId == myClanTop.clan.clanId)
                        {
                            NPBUIManager.Instance.Popup<ToastMessagePopup>().Open("Clan_MembersList_Toast05");
                        }
                        else
                        {
                            NPBUIManager.Instance.Popup<ToastMessagePopup>().Open("Clan_MembersList_Toast03");
                        }
                        break;
                }
            }
            else
            {
                OnClickAPI_Action(() =>
                {
                    StartCoroutine(PostInviteMember(member));
                },
                Localization.Get("Clan_ClanMembersList_TabTxt03"),
                string.Format(Localization.Get("Clan_ClanMembersList_Popup_Txt03"), myClanTop.clan.name)
                );
            }
        }

        /// <summary>
        /// On success the invited member is removed from searchMembers and the list is rebound.
        /// InitSearchUI then shows the empty placeholder again, resets the first-find flag and
        /// clears both inputs.
        /// </summary>
        IEnumerator PostInviteMember(ClanMember member)
        {
            Loading = true;
            using (var req = HttpApi.PostInviteClanMember(member.teamId))
            {
                yield return new WaitWhile(() => req.State.IsFinal() == false);

                if (req.ResultState.IsOK() == false)
                {
                    Loading = false;
                    yield break;
                }
                searchMembers.Remove(member);
                searchMembersHolder.Data = searchMembers;
                InitSearchUI();
            }
            Loading = false;
        }

        /// <summary>
        /// Shared OK/Cancel confirmation. The action runs only from the OK callback; Cancel does
        /// nothing. A null action is tolerated.
        /// </summary>
        void OnClickAPI_Action(Action onOk, string title, string message)
        {
            var popup = UIManager.Instance.Popup<MessagePopup>().Open
                        (
                            message,
                            PopupResults.OK | PopupResults.Cancel,
                            title,
                            string.Empty
                        );


            popup.OnOK = p =>
            {
                if (onOk != null)
                    onOk();
            };
        }

        /// <summary>
        /// Hides all four sections first so a reused item never keeps the section from another tab.
        /// It then fills the fields common to every tab and configures only the section for
        /// currentTab before activating it.
        /// </summary>
        void OnRender_Member(GameObject go, object value)
        {
            ClanMember _clanMember = (ClanMember)value;

            go.Find("MEMBERS").SetActive(false);
            go.Find("LEAVE").SetActive(false);
            go.Find("REQUEST").SetActive(false);
            go.Find("INVITE").SetActive(false);

            SpriteStyles.SmallTeamLogo(go.Find<UISprite>("Logo"), _clanMember.preferedTeam, false);
            go.Find<UILabel>("Name").text = _clanMember.teamName;
            go.Find<UILabel>("Level").Text("Lv.{0}", _clanMember.level);
            go.Find<UILabel>("TeamPower").text = _clanMember.teamPower.ToString("N0");
            TextureStyles.EmblemTexture(go.Find<UITexture>("Emblem"), _clanMember.emblemId);

            // The sprite name is assigned only for grades that show an icon. The icon object's
            // visibility is then set from the same check.
            if (ClanMemberGradeExtensions.IsShowIcon(_clanMember.grade))
            {
                go.Find<UISprite>("IconMemberGrade").spriteName = _clanMember.grade.GetIconSpriteName();
            }

            go.Find("IconMemberGrade").SetActive(_clanMember.grade.IsShowIcon());

            if (currentTab == TabPages.MEMBERS)
            {
                go.Find<UILabel>("MEMBERS/LoginTime").text = UpdateClanMemberLoginTime(go, _clanMember);

                // Button matrix for a master viewer. For example, a SUB_MASTER row shows Demote
                // and Delegate. A MEMBER row shows Kick, Delegate and Promote, with Promote hidden
                // while isMaxSubMasterCount is true. The master's own row shows none. Non-masters
                // see no buttons.
                if (myClanTop.myGrade == ClanMemberGrade.MASTER)
                {
                    go.Find("MEMBERS/Buttons/DemoteBtn").SetActive(_clanMember.grade == ClanMemberGrade.SUB_MASTER); // 임명 해제
                    go.Find("MEMBERS/Buttons/KickBtn").SetActive(_clanMember.grade != ClanMemberGrade.SUB_MASTER && _clanMember.grade != ClanMemberGrade.MASTER); // 추방
                    go.Find("MEMBERS/Buttons/DelegateBtn").SetActive(_clanMember.grade != ClanMemberGrade.MASTER); // 양도
                    go.Find("MEMBERS/Buttons/PromoteBtn").SetActive(_clanMember.grade != ClanMemberGrade.SUB_MASTER && _clanMember.grade != ClanMemberGrade.MASTER && !isMaxSubMasterCount); //임명
                }
                else
                {
                    go.Find("MEMBERS/Buttons/DemoteBtn").SetActive(false); // 임명 해제
                    go.Find("MEMBERS/Buttons/KickBtn").SetActive(false); // 추방
                    go.Find("MEMBERS/Buttons/DelegateBtn").SetActive(false); // 양도
                    go.Find("MEMBERS/Buttons/PromoteBtn").SetActive(false); //임명
                }
                // Repositions the grid so the visible buttons close the gaps left by hidden ones.
                go.Find<UIGrid>("MEMBERS/Buttons").Reposition();
            }
            else if (currentTab == TabPages.LEAVE)
            {

            }
            else if (currentTab == TabPages.REQUEST)
            {
                go.Find("REQUEST/AcceptBtn").SetActive(_clanMember.grade == ClanMemberGrade.REQUEST);
                go.Find("REQUEST/RejectBtn").SetActive(_clanMember.grade == ClanMemberGrade.REQUEST);
                go.Find("REQUEST/CancelBtn").SetActive(_clanMember.grade == ClanMemberGrade.INVITE);
            }
            else
            {
                go.Find("INVITE/InviteBtn").SetActive(true);
            }
            go.Find(currentTab.ToString()).SetActive(true);
        }

        /// <summary>
        /// Buckets the time since the last visit. Null gives a status text, and more than 30 days
        /// gives a fixed text. Under a day, more than 60 minutes gives floored hours and otherwise
        /// floored minutes; anything else gives floored days. For example, 90 minutes gives 1 hour,
        /// exactly 60 minutes gives 60 minutes, and 26.5 hours (1.10 days) gives 1 day.
        /// </summary>
        string UpdateClanMemberLoginTime(GameObject memberObj, ClanMember clanMember)
        {
            string loginTime;

            if (clanMember.lastClanVisitDtm == null)
            {
                loginTime = Localization.Get("Clan_ClanMembersList_StatusTxt04");
            }
            else
            {
                TimeSpan loginDate = DateTime.Now - clanMember.lastClanVisitDtm.Value;

                if (loginDate.TotalDays > 30.0d)
                {
                    loginTime = Localization.Get("friends_connect_time04");
                }
                else if (loginDate.TotalDays < 1.0d)
                {
                    if (loginDate.TotalMinutes > 60.0d)
                    {
                        loginTime = string.Format(Localization.Get("friends_connect_time02"), Mathf.FloorToInt((float)loginDate.TotalHours));
                    }
                    else
                    {
                        loginTime = string.Format(Localization.Get("friends_connect_time01"), Mathf.FloorToInt((float)loginDate.TotalMinutes));
                    }
                }
                else
                {
                    loginTime = string.Format(Localization.Get("friends_connect_time03"), Mathf.FloorToInt((float)loginDate.TotalDays));
                }
            }
            return loginTime;
        }

        /// <summary>
        /// Only the grade sorts are re-applied after a grade or membership change, because a grade
        /// change can reorder rows only under those sorts. Other sorts just rebind the list so rows
        /// redraw with their new data.
        /// </summary>
        private void CheckIsSortType()
        {
            // 리스트 다시 정렬
            if (currentSortType == ClanMemberSortType.GRADE_DESCENDING || currentSortType == ClanMemberSortType.GRADE_ASCENDING)
            {
                SortMembers(currentSortType, membersHolder, members);
            }
            else
            {
                membersHolder.Data = members;
            }
        }

        #region Member 정렬관련

        /// <summary>
        /// Sorts the given list in place and returns the same instance. List.Sort is not stable, so
        /// rows that compare equal may swap places between sorts.
        /// </summary>
        public static List<ClanMember> Sort(ClanMemberSortType sortType, List<ClanMember> list)
        {
            list.Sort((A, B) =>
                {
                    // 등급순
                    if (sortType == ClanMemberSortType.GRADE_DESCENDING || sortType == ClanMemberSortType.GRADE_ASCENDING)
                    {
                        // GRADE_DESCENDING returns 1 when A's grade value is larger, so smaller
                        // enum values come first. For example, grades with values 1 and 3 sort as
                        // 1 then 3, and GRADE_ASCENDING reverses that.
                        if (A.grade > B.grade)
                        {
                            return sortType == ClanMemberSortType.GRADE_DESCENDING ? 1 : -1;
                        }
                        else if (A.grade < B.grade)
                        {
                            return sortType == ClanMemberSortType.GRADE_DESCENDING ? -1 : 1;
                        }
                        else
                        {
                            return 0;
                        }
                    }
                    else if (sortType == ClanMemberSortType.TEAMLEVEL_DESCENDING || sortType == ClanMemberSortType.TEAMLEVEL_ASCENDING)
                    {
                        // TEAMLEVEL_DESCENDING puts higher levels first, for example level 40
                        // before level 12.
                        if (A.level > B.level)
                        {
                            return sortType == ClanMemberSortType.TEAMLEVEL_DESCENDING ? -1 : 1;
                        }
                        else if (A.level < B.level)
                        {
                            return sortType == ClanMemberSortType.TEAMLEVEL_DESCENDING ? 1 : -1;
                        }
                        else
                        {
                            return 0;
                        }
                    }
                    else
                    {
                        // Every other sort type orders by last visit time. Members with a visit
                        // time always come before those without, whatever the direction.
                        // LASTATTENDANCE_DESCENDING puts later times first.
                        if (A.lastClanVisitDtm != null && B.lastClanVisitDtm == null)
                        {
                            return -1;
                        }
                        else if (A.lastClanVisitDtm == null && B.lastClanVisitDtm != null)
                        {
                            return 1;
                        }
                        else if (A.lastClanVisitDtm == null && B.lastClanVisitDtm == null)
                        {
                            return 0;
                        }
                        else//null이 없는 경우
                        {
                            if (A.lastClanVisitDtm > B.lastClanVisitDtm)
                            {
                                return sortType == ClanMemberSortType.LASTATTENDANCE_DESCENDING ? -1 : 1;
                            }
                            else if (A.lastClanVisitDtm < B.lastClanVisitDtm)
                            {
                                return sortType == ClanMemberSortType.LASTATTENDANCE_DESCENDING ? 1 : -1;
                            }
                            else
                            {
                                return 0;
                            }
                        }
                    }
                });

            return list;
        }

        void SortMembers(ClanMemberSortType sortType, DataHolder holder, List<ClanMember> sortMembers)
        {
            // Sorts the passed list in place and binds it to the holder, which redraws the scroll
            // panel.
            holder.Data = Sort(sortType, sortMembers);
        }
        #endregion

        /// <summary>
        /// Fills the leave tab from myClanTop. The LeaveText condition reads as (myGrade == MASTER)
        /// == false, so it is the exact opposite of ClanDestroyText. Only a master who is the sole
        /// member sees the destroy text and the destroy label on the button.
        /// </summary>
        void RenderLeaveUI()
        {
            TextureStyles.ClanMarkTexture(Find<UITexture>("Info/LEAVE/Mark"), myClanTop.clan.clanMark, false);
            Find<UILabel>("Info/LEAVE/Level").text = myClanTop.clan.clanLevel.ToString();
            Find<UILabel>("Info/LEAVE/ClanName").text = myClanTop.clan.name;

            Find("Info/LEAVE/LeaveText").SetActive(myClanTop.myGrade == ClanMemberGrade.MASTER == false || (myClanTop.myGrade == ClanMemberGrade.MASTER && myClanTop.clan.memberCount != 1));
            Find("Info/LEAVE/ClanDestroyText").SetActive(myClanTop.myGrade == ClanMemberGrade.MASTER && myClanTop.clan.memberCount == 1);
            Find<UILabel>("Info/LEAVE/LeaveBtn/Label").text = (myClanTop.myGrade == ClanMemberGrade.MASTER && myClanTop.clan.memberCount == 1) ? Localization.Get("Clan_ClanMembersList_BtnTxt08") : Localization.Get("Clan_ClanMembersList_TabTxt04");
        }

        /// <summary>
        /// A master cannot leave while other members remain and gets a toast instead. A master who
        /// is the only member goes through the destroy flow with isDestroy set. Every other grade
        /// gets a leave confirmation that names the clan.
        /// </summary>
        void OnClick_LeaveBtn()
        {
            if (myClanTop.myGrade == ClanMemberGrade.MASTER)
            {
                if (myClanTop.clan.memberCount == 1)
                {
                    StartLeaveClanProgress("Clan_ClanMembersList_BtnTxt08", "Clan_ClanMembersList_TableTxt02", true);
                }
                else
                {
                    NPBUIManager.Instance.Popup<ToastMessagePopup>().Open("Clan_MembersList_Toast06");
                }
            }
            else
            {
                StartLeaveClanProgress("Clan_ClanMembersList_Popup_Title05", string.Format(Localization.Get("Clan_ClanMembersList_Popup_Txt05"), myClanTop.clan.name));
            }
        }

        /// <summary>
        /// Shows the confirmation. Only OK starts PostLeaveClan, passing isDestroy through.
        /// </summary>
        void StartLeaveClanProgress(string titleMsg, string discriptionMsg, bool isDestroy = false)
        {
            var popup = UIManager.Instance.Popup<MessagePopup>().Open
                        (
                            discriptionMsg,
                            PopupResults.OK | PopupResults.Cancel,
                            titleMsg,
                            string.Empty
                        );


            popup.OnOK = p =>
            {
                StartCoroutine(PostLeaveClan(isDestroy));
            };
        }

        /// <summary>
        /// After a destroy, a toast is shown and the clan's open chat channel is deleted. After a
        /// plain leave, a LEAVE system message is posted instead. myClanTop is set to null before
        /// closing, so OnClick_ClosePopup returns null as the popup result.
        /// </summary>
        IEnumerator PostLeaveClan(bool isDestroy)
        {
            Loading = true;
            using (var req = HttpApi.PostLeaveClan())
            {
                yield return new WaitWhile(() => req.State.IsFinal() == false);

                if (req.ResultState.IsOK() == false)
                {
                    Loading = false;
                    yield break;
                }

                if (isDestroy)
                {
                    UIManager.Instance.Popup<ToastMessagePopup>().Open("Clan_MembersList_Toast09");
                    ChatManager.Instance.DeleteOpenChannel(myClanTop.clan.chatUrl);
                }
                else
                {
                    ChatManager.Instance.SendSystemOpenChannelMessage(CommonData.user.id, string.Format(Localization.Get("Clan_ChatSystem_Msg02"), CommonData.team.name), myClanTop.clan, ChatSystemType.LEAVE);
                }
                myClanTop = null;
                OnClick_ClosePopup();
            }
            Loading = false;
        }

        /// <summary>
        /// Restores the INVITE tab to its starting state: the placeholder shown, the first-find
        /// flag cleared and both search fields empty.
        /// </summary>
        void InitSearchUI()
        {
            Find("Info/INVITE/List/Empty").SetActive(true);

            isFirstFindSearchList = false;

            ResetSearchInputs();
        }

        /// <summary>
        /// Marks the ID field as the active search field and clears both fields.
        /// OnClick_SearchTeamName does the same for the team-name field, so only one field is
        /// marked at a time.
        /// </summary>
        void OnClick_SearchId()
        {
            Find("Info/INVITE/SearchIdBtn/CrossOn").SetActive(true);
            Find("Info/INVITE/SearchTeamNameBtn/CrossOn").SetActive(false);

            Find<UIInput>("Info/INVITE/SearchIdBtn").value = string.Empty;
            Find<UIInput>("Info/INVITE/SearchTeamNameBtn").value = string.Empty;
        }

        void OnClick_SearchTeamName()
        {
            Find("Info/INVITE/SearchIdBtn/CrossOn").SetActive(false);
            Find("Info/INVITE/SearchTeamNameBtn/CrossOn").SetActive(true);

            Find<UIInput>("Info/INVITE/SearchIdBtn").value = string.Empty;
            Find<UIInput>("Info/INVITE/SearchTeamNameBtn").value = string.Empty;
        }

        /// <summary>
        /// An empty submit only resets both inputs. searchIdInput is the same object that
        /// OnFirstShow looks up at this path.
        /// </summary>
        void OnSubmit_SearchId()
        {
            if (!string.IsNullOrEmpty(searchIdInput.value))
            {
                StartCoroutine(PostSearchId(searchIdInput.value));
            }
            else
            {
                ResetSearchInputs();
            }
        }

        void OnSubmit_SearchTeamName()
        {
            if (!string.IsNullOrEmpty(searchTeamNameInput.value))
            {
                StartCoroutine(PostSearchTeamName(searchTeamNameInput.value));
            }
            else
            {
                ResetSearchInputs();
            }
        }

        void ResetSearchInputs()
        {
            Find("Info/INVITE/SearchIdBtn/CrossOn").SetActive(false);
            Find("Info/INVITE/SearchTeamNameBtn/CrossOn").SetActive(false);

            Find<UIInput>("Info/INVITE/SearchIdBtn").value = string.Empty;
            Find<UIInput>("Info/INVITE/SearchTeamNameBtn").value = string.Empty;
        }

        /// <summary>
        /// Appends the result to searchMembers, so repeated ID searches add up in the list, and
        /// searching the same ID twice adds it twice. A null result shows the not-found toast and
        /// leaves the list unchanged.
        /// </summary>
        IEnumerator PostSearchId(string authId)
        {
            Loading = true;
            using (var req = HttpApi.PostSearchClan_AuthId(authId))
            {
                yield return new WaitWhile(() => req.State.IsFinal() == false);

                if (req.ResultState.IsOK() == false)
                {
                    Loading = false;
                    yield break;
                }

                ClanMember searchMember = HttpApiUtils.GetResponse<ClanMember>(req);

                if (searchMember == null)
                {
                    NPBUIManager.Instance.Popup<ToastMessagePopup>().Open("Clan_MembersList_Toast07");
                }
                else
                {
                    searchMembers.Add(searchMember);
                    searchMembersHolder.Data = searchMembers;

                    CheckFirstFindSearchTeam();
                }
            }
            Loading = false;
        }

        /// <summary>
        /// Unlike an ID search, a result here replaces searchMembers. A null or empty response
        /// shows the not-found toast and keeps the previous results.
        /// </summary>
        IEnumerator PostSearchTeamName(string teamName)
        {
            Loading = true;
            using (var req = HttpApi.PostSearchClan_TeamName(teamName))
            {
                yield return new WaitWhile(() => req.State.IsFinal() == false);

                if (req.ResultState.IsOK() == false)
                {
                    Loading = false;
                    yield break;
                }

                List<ClanMember> tempSearchMembers = HttpApiUtils.GetResponse<List<ClanMember>>(req);

                if (tempSearchMembers == null || tempSearchMembers.Count == 0)
                {
                    NPBUIManager.Instance.Popup<ToastMessagePopup>().Open("Clan_MembersList_Toast07");
                }
                else
                {
                    searchMembers = tempSearchMembers;
                    searchMembersHolder.Data = searchMembers;

                    CheckFirstFindSearchTeam();
                }
            }
            Loading = false;
        }

        /// <summary>
        /// Hides the empty placeholder only once per reset cycle. The flag is cleared again by
        /// InitSearchUI.
        /// </summary>
        void CheckFirstFindSearchTeam()
        {
            if (!isFirstFindSearchList)
            {
                Find("Info/INVITE/List/Empty").SetActive(false);
                isFirstFindSearchList = true;
            }
        }

        /// <summary>
        /// Hands the current clan snapshot, or null after leaving, back as the result and closes
        /// the popup.
        /// </summary>
        void OnClick_ClosePopup()
        {
            state.ResultParam = myClanTop;
            OnResult(PopupResults.Close);
        }
    }
}
