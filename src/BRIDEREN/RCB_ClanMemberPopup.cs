/*
 * Lists clan members other than the current user in a sortable scroll list, and returns the member
 * whose Invite button is pressed as the popup result. Open filters the list, shows its count and
 * hands it to a DataHolder. The DataScrollPanel then calls OnCreate_Member on each item object and
 * OnRender_Member to draw each member. The sort dropdown's value is matched against each
 * ClanMemberSortType's localization key to pick a sort, and changing the dropdown re-sorts the
 * list already stored in the DataHolder. The Team Info button opens a lineup popup for that
 * member's team without setting a result.
 */
using System.Collections.Generic;
using UnityEngine;
using Valvador;

namespace BRIDEREN
{
    public class RCB_ClanMemberPopup : Valvador.NGUIPopup
    {
        /// <summary>
        /// Null until OnFirstShow assigns it; OnShow and SetClanMemberList both read it.
        /// </summary>
        private UIPopupList sortList;

        public Valvador.PopupState<ClanMember> Open(List<ClanMember> clanMembers)
        {
            var ret = ShowPopup<ClanMember>();

            // Members whose teamId equals the current user's id are dropped, so the count and the
            // list cover only the other members.
            RenderPopup(clanMembers.FindAll(x => x.teamId != CommonData.user.id));

            return ret;
        }

        protected override void OnFirstShow()
        {
            sortList = Find<UIPopupList>("Info/MEMBERS/SortBtn");

            EventDelegate.Add(Find<UIButton>("Info/CloseBtn").onClick, Close);
            Find<Valvador.DataScrollPanel>("Info/MEMBERS/List/ScrollView/Data").OnCreateItem = OnCreate_Member;
            Find<Valvador.DataScrollPanel>("Info/MEMBERS/List/ScrollView/Data").RenderItem = OnRender_Member;

            EventDelegate.Add(sortList.onChange, OnChange_SortPopupList);
        }


        private void RenderPopup(List<ClanMember> clanMembers)
        {
            SetClanMemberCount(clanMembers.Count);
            SetClanMemberList(clanMembers);
        }

        protected override void OnShow()
        {
            // Each show resets the dropdown to its first item, so a sort chosen during an earlier
            // opening does not carry over.
            sortList.value = sortList.items[0];
        }

        private void SetClanMemberCount(int count)
        {
            Find<UILabel>("Info/MEMBERS/MemberCount").text = count.ToString();
        }

        private void SetClanMemberList(List<ClanMember> clanMembers)
        {
            if (clanMembers != null)
            {
                // The dropdown value is compared with each sort type's localization key, and the
                // first match is passed to Clan_MemberManagePopup.Sort together with the list. If
                // no key matches, the order is left as it is.
                foreach (ClanMemberSortType sortType in System.Enum.GetValues(typeof(ClanMemberSortType)))
                {
                    if (sortType.GetLocalizationKey() == sortList.value)
                    {
                        Clan_MemberManagePopup.Sort(sortType, clanMembers);
                        break;
                    }
                }
            }

            // Assigning Data hands the rows to the scroll panel, even when RefreshList passes back
            // the same list. A null list skips sorting but is still assigned.
            Find<Valvador.DataHolder>("Info/MEMBERS/List/ScrollView/Data").Data = clanMembers;
        }

        private void RefreshList()
        {
            // Reads back the list last stored in the DataHolder, so re-sorting works on the
            // already filtered members without fetching them again.
            SetClanMemberList((List<ClanMember>)Find<Valvador.DataHolder>("Info/MEMBERS/List/ScrollView/Data").Data);
        }

        private void OnChange_SortPopupList()
        {
            RefreshList();
        }

        private void OnCreate_Member(GameObject go)
        {
            // The handlers capture only the item object and read its DataHolder when clicked, so
            // they act on whichever member the row currently shows.
            EventDelegate.Add(go.Find<UIButton>("InviteBtn").onClick, () => OnClick_MemberInviteBtn(go));
            EventDelegate.Add(go.Find<UIButton>("TeamInfoBtn").onClick, () => OnClick_MemberTeamInfoBtn(go));
        }

        private void OnClick_MemberInviteBtn(GameObject go)
        {
            // The clicked member becomes the result parameter reported with OK, so the caller of
            // Open receives it through the PopupState<ClanMember>.
            state.ResultParam = go.GetComponent<Valvador.DataHolder>().Data;
            OnResult(Valvador.PopupResults.OK);
        }

        private void OnClick_MemberTeamInfoBtn(GameObject go)
        {
            ClanMember member = (ClanMember)go.GetComponent<Valvador.DataHolder>().Data;

            Valvador.UIManager.Instance.Popup<LineupInfoPopup>().Open(member.teamId, false, LineupType.NATIONAL_BATTLE, 0);
        }

        private void OnRender_Member(GameObject go, object value)
        {
            var member = (ClanMember)value;

            SpriteStyles.SmallTeamLogo(go.Find<UISprite>("Logo"), member.preferedTeam, false);
            go.Find<UILabel>("Name").text = member.teamName;
            NGUIUtils.Text(go.Find<UILabel>("Level"), "Lv.{0}", member.level);
            TextureStyles.EmblemTexture(go.Find<UITexture>("Emblem"), member.emblemId);
            go.Find<UILabel>("MEMBERS/LoginTime").text = UpdateClanMemberLoginTime(go, member);
            // N0 adds digit grouping and no decimals in the current culture, so 1234567 may read
            // 1,234,567.
            go.Find<UILabel>("TeamPower").text = member.teamPower.ToString("N0");

            SetClanGradeIcon(go.Find<UISprite>("IconMemberGrade"), member.grade);
        }

        /// <summary>
        /// Sorts the time since lastClanVisitDtm into buckets. A null time gives the StatusTxt04
        /// text, more than 30 days gives a fixed text, less than a day gives whole hours or whole
        /// minutes, and anything else gives whole days. For example, 2 h 30 min is 150 minutes,
        /// which is over 60, so the hours floor to 2. A gap of 45 minutes shows 45, exactly 60
        /// minutes still uses the minutes text, and 3.7 days shows 3.
        /// </summary>
        private string UpdateClanMemberLoginTime(GameObject memberObj, ClanMember clanMember)
        {
            if (clanMember.lastClanVisitDtm == null)
            {
                return Localization.Get("Clan_ClanMembersList_StatusTxt04");
            }

            string conLogTxt;
            System.TimeSpan cpsTimeGap = (System.DateTime.Now - (System.DateTime)clanMember.lastClanVisitDtm);
            if (cpsTimeGap.TotalDays > 30)
            {
                conLogTxt = Localization.Get("friends_connect_time04");
            }
            else if (cpsTimeGap.TotalDays < 1)
            {
                if (cpsTimeGap.TotalMinutes > 60)
                {
                    conLogTxt = string.Format(Localization.Get("friends_connect_time02"), Mathf.FloorToInt((float)cpsTimeGap.TotalHours));
                }
                else
                {
                    conLogTxt = string.Format(Localization.Get("friends_connect_time01"), Mathf.FloorToInt((float)cpsTimeGap.TotalMinutes));
                }
            }
            else
            {
                conLogTxt = string.Format(Localization.Get("friends_connect_time03"), Mathf.FloorToInt((float)cpsTimeGap.TotalDays));
            }

            return conLogTxt;
        }

        /// <summary>
        /// Only MASTER and SUB_MASTER show an icon. Other grades hide the sprite and leave its
        /// spriteName untouched.
        /// </summary>
        private void SetClanGradeIcon(UISprite sprite, ClanMemberGrade grade)
        {
            bool isShowIcon = false;
            string iconSpriteName = string.Empty;

            switch (grade)
            {
                case ClanMemberGrade.MASTER:
                    isShowIcon = true;
                    iconSpriteName = "icon_ClanPresident";
                    break;

                case ClanMemberGrade.SUB_MASTER:
                    isShowIcon = true;
                    iconSpriteName = "icon_ClanVicePresident";
                    break;

                default:
                    isShowIcon = false;
                    break;
            }

            sprite.gameObject.SetActive(isShowIcon);

            if (iconSpriteName != string.Empty)
            {
                sprite.spriteName = iconSpriteName;
            }
        }
    }
}
