/*
 * Displays a clan member list supplied by the caller. It shows the member count, sorts the members
 * by grade, and binds them to a scroll panel. Each row shows logo, name, level, team power, emblem
 * and a grade icon, and its info button opens LineupInfoPopup for that member's team.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Valvador;

namespace BRIDEREN
{
    public class Clan_MemberListPopup : NGUIPopup
    {
        public PopupState Open(List<ClanMember> clanMembers)
        {
            // Data is bound after ShowPopup, once OnFirstShow has registered the row create and
            // render callbacks.
            ShowPopup();

            RenderPopup(clanMembers);

            return state;
        }

        protected override void OnFirstShow()
        {
            Find<DataScrollPanel>("Info/MemberList/ScrollView/Data").OnCreateItem = OnCreate_Member;
            Find<DataScrollPanel>("Info/MemberList/ScrollView/Data").RenderItem = OnRender_Member;
        }

        private void RenderPopup(List<ClanMember> clanMembers)
        {
            SetClanMemberCount(clanMembers.Count);
            SetClanMemberList(clanMembers);
        }

        /// <summary>
        /// 클랜원 수
        /// </summary>
        /// <param name="count">클랜원 수</param>
        private void SetClanMemberCount(int count)
        {
            Find<UILabel>("Info/ClanMember/Current").text = count.ToString();
        }

        /// <summary>
        /// 리스트 정렬 후 데이터 셋팅
        /// </summary>
        /// <param name="clanMembers">클랜원 리스트</param>
        private void SetClanMemberList(List<ClanMember> clanMembers)
        {
            // Sorts the caller's list in place by ascending grade enum value. List.Sort is not
            // stable, so the order among members with equal grades is not fixed.
            clanMembers.Sort((x, y) => x.grade.CompareTo(y.grade));

            Find<DataHolder>("Info/MemberList/ScrollView/Data").Data = clanMembers;
        }

        /// <summary>
        /// 클랜원 - 프리팹 생성
        /// </summary>
        /// <param name="go">Item 게임 오브젝트</param>
        private void OnCreate_Member(GameObject go)
        {
            EventDelegate.Add(go.Find<UIButton>("InfoBtn").onClick, () => OnClick_MemberInfoBtn(go));
        }

        /// <summary>
        /// 팀 정보 버튼 클릭
        /// </summary>
        /// <param name="go"></param>
        private void OnClick_MemberInfoBtn(GameObject go)
        {
            // Each row reads back its member from the DataHolder that the panel filled for that
            // row.
            ClanMember clanMember = (ClanMember)go.GetComponent<DataHolder>().Data;

            UIManager.Instance.Popup<LineupInfoPopup>().Open(clanMember.teamId, false, LineupType.STAR_CHALLENGE, 0);
        }

        /// <summary>
        /// 클랜원 - 값 설정
        /// </summary>
        /// <param name="go">Item 게임 오브젝트</param>
        /// <param name="value">넘겨받은 데이터</param>
        private void OnRender_Member(GameObject go, object value)
        {
            ClanMember clanMember = (ClanMember)value;

            SpriteStyles.SmallTeamLogo(go.Find<UISprite>("Logo"), clanMember.preferedTeam, false);

            go.Find<UILabel>("Name").text = clanMember.teamName;

            NGUIUtils.Text(go.Find<UILabel>("Level"), "Lv.{0}", clanMember.level);

            go.Find<UILabel>("TeamPower").text = clanMember.teamPower.ToString("N0");

            TextureStyles.EmblemTexture(go.Find<UITexture>("Emblem"), clanMember.emblemId);

            SetClanGradeIcon(go.Find<UISprite>("IconMemberGrade"), clanMember.grade);
        }

        /// <summary>
        /// 클랜원 등급 아이콘 설정
        /// </summary>
        /// <param name="sprite">클랜원 등급 아이콘 스프라이트</param>
        /// <param name="grade">클랜원 등급</param>
        private void SetClanGradeIcon(UISprite sprite, ClanMemberGrade grade)
        {
            // Only MASTER and SUB_MASTER show an icon. Any other grade hides the sprite and keeps
            // its previous sprite name, because an empty name is never assigned.
            var isActive = false;
            var spriteName = string.Empty;

            switch (grade)
            {
                case ClanMemberGrade.MASTER:
                    isActive = true;
                    spriteName = "icon_ClanPresident";
                    break;
                case ClanMemberGrade.SUB_MASTER:
                    isActive = true;
                    spriteName = "icon_ClanVicePresident";
                    break;
                default:
                    isActive = false;
                    break;
            }

            sprite.gameObject.SetActive(isActive);

            if (spriteName != string.Empty)
            {
                sprite.spriteName = spriteName;
            }
        }
    }
}
