/*
 * Manages a clan's settings. A master can change the join type, mark and intro and send them;
 * other members only see the join type. Open stores the clan and the caller's grade, shows the
 * matching UI and copies the clan's mark, intro and autoJoin into managementParam. Edits change
 * only managementParam and the labels on screen, never the clan object. On confirm the param is
 * posted, and if the server accepts it, the popup returns it as its result.
 */
using Valvador;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace BRIDEREN
{
    public class Clan_ClanManagePopup : NGUIPopup
    {
        private Clan clan;
        private List<UIToggle> toggles = new List<UIToggle>();
        /// <summary>
        /// Reused across openings; Open overwrites its mark, intro and autoJoin each time.
        /// </summary>
        private ClanManagementParam managementParam = new ClanManagementParam();
        private ClanMemberGrade myGrade = ClanMemberGrade.MASTER;

        public Clan_ClanManagePopup()
        {
        }

        public PopupState<ClanManagementParam> Open(Clan clan, ClanMemberGrade myGrade)
        {
            this.clan = clan;
            this.myGrade = myGrade;
            InitMemberGradeUI();
            InitManagementParam(clan);
            return ShowPopup<ClanManagementParam>();
        }

        protected override void OnFirstShow()
        {
            // Index 0 is the manual-accept box and index 1 the auto-join box;
            // OnChange_JoinTypeToggle depends on this order.
            toggles.Add(Find<UIToggle>("Info/MasterUI/JoinType/AcceptBox"));
            toggles.Add(Find<UIToggle>("Info/MasterUI/JoinType/AutoBox"));

            EventDelegate.Add(toggles[0].onChange, OnChange_JoinTypeToggle);
            EventDelegate.Add(toggles[1].onChange, OnChange_JoinTypeToggle);
            EventDelegate.Add(Find<UIButton>("Info/MasterUI/MarkChangeBtn").onClick, OnClick_MarkChangeBtn);
            EventDelegate.Add(Find<UIButton>("Info/MasterUI/IntroChangeBtn").onClick, OnClick_IntroChangeBtn);
            EventDelegate.Add(Find<UIButton>("Info/MasterUI/ConfirmBtn").onClick, OnClick_ConfirmBtn);
        }

        protected override void OnShow()
        {
            RenderPopup();
        }

        #region Method
        private void InitMemberGradeUI()
        {
            Find("Info/MasterUI").SetActive(myGrade == ClanMemberGrade.MASTER);
            Find("Info/MemberUI").SetActive(myGrade != ClanMemberGrade.MASTER);
        }

        private void InitManagementParam(Clan clan)
        {
            managementParam.clanMark = clan.clanMark;
            managementParam.intro = clan.intro;
            managementParam.autoJoin = clan.autoJoin;
        }

        private void RenderPopup()
        {
            TextureStyles.ClanMarkTexture(Find<UITexture>("Info/Mark"), clan.clanMark);
            Find<UILabel>("Info/Name").text = clan.name;
            Find<UILabel>("Info/Intro").text = string.IsNullOrEmpty(clan.intro) ? Localization.Get("ClanIntroduceText_Default") : clan.intro;
            if(myGrade == ClanMemberGrade.MASTER)
            {
                // Both toggles are set so that only one is on and matches clan.autoJoin, in line
                // with the value copied into managementParam.
                toggles[0].Set(!clan.autoJoin, true);
                toggles[1].Set(clan.autoJoin, true);
            }
            else
            {
                Find<UILabel>("Info/MemberUI/JoinTypeText").text = clan.autoJoin == true ? Localization.Get("Clan_ClanList_Signup_TypeTxt01") : Localization.Get("Clan_ClanList_Signup_TypeTxt02");
            }
        }

        private void OnChange_JoinTypeToggle()
        {
            UIToggle toggle = UIToggle.current;
            // A switch turns one toggle off and another on; the off event is ignored, so only the
            // newly checked toggle writes, e.g. checking AutoBox sets autoJoin to true.
            if (!toggle.value)
            {
                return;
            }
            managementParam.autoJoin = toggle.Equals(toggles[0]) ? false : true;
        }

        private void OnClick_MarkChangeBtn()
        {
            var markChangePopup = UIManager.Instance.Popup<Clan_MarkChangePopup>().Open();
            // The chosen mark is applied only on OK, both to the param that gets posted and to the
            // preview texture.
            markChangePopup.OnOK = delegate (PopupState p)
            {
                managementParam.clanMark = markChangePopup.ResultParam.GetClanMarkId();
                TextureStyles.ClanMarkTexture(Find<UITexture>("Info/Mark"), markChangePopup.ResultParam.GetClanMarkId());
            };
        }

        private void OnClick_IntroChangeBtn()
        {
            // The current param intro is passed in, so a second edit starts from the first edit
            // and not from the clan's saved intro.
            var introChangePopup = UIManager.Instance.Popup<Clan_IntroChangePopup>().Open(ClanIntroPopupType.INTRO, managementParam.intro);
            introChangePopup.OnOK = delegate (PopupState p)
            {
                managementParam.intro = introChangePopup.ResultParam;
                Find<UILabel>("Info/Intro").text = string.IsNullOrEmpty(introChangePopup.ResultParam) ? Localization.Get("ClanIntroduceText_Default") : introChangePopup.ResultParam;
            };
        }

        private void OnClick_ConfirmBtn()
        {
            StartCoroutine(PostManagementClan());
        }

        private IEnumerator PostManagementClan()
        {
            try
            {
                Loading = true;
                using (var req = HttpApi.PostManagementClan(managementParam))
                {
                    while (!req.State.IsFinal())
                    {
                        yield return null;
                    }
                    // If the request fails, the popup stays open with its edits, so the user can
                    // confirm again.
                    if (req.ResultState.IsOK())
                    {
                        OnResult(PopupResults.OK);
                    }
                }
            }
            finally
            {
                Loading = false;
            }
        }

        /// <summary>
        /// Stores managementParam as the result only for OK, then lets the base class finish the
        /// result.
        /// </summary>
        private void OnResult(PopupResults result)
        {
            if (result == PopupResults.OK)
            {
                state.ResultParam = managementParam;
            }
            base.OnResult(result);
        }
        #endregion
    }
}
