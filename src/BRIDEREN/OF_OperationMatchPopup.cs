using System.Collections.Generic;
using UnityEngine;
using Valvador;

namespace BRIDEREN
{
    public class OF_OperationMatchPopup : NGUIPopup
    {
        /// <summary>
        /// The enum order must match the tab indices of the tab controller, because the current tab
        /// is cast to int to select a tab.
        /// </summary>
        private enum Tab
        {
            Process,
            Operation,
        }

        private OfficialLeagueTacticsOverview overView;
        private Tab curTab;
        private TabButtonController tabControl;

        /// <summary>
        /// Fetches the tactics overview for the given games first and only opens the popup once the
        /// response arrives, so the popup always has data by the time it shows.
        /// </summary>
        public static void Open(List<long> gameIds)
        {
            UIManager.Instance.WaitForResponse<OfficialLeagueTacticsOverview>(HttpApi.PostOF_TacticsOverview(gameIds),
                                                                                                                (res) =>
                                                                                                                {
                                                                                                                    UIManager.Instance.Popup<OF_OperationMatchPopup>().Open(res);
                                                                                                                }
                                                                             );
        }

        public PopupState Open(OfficialLeagueTacticsOverview overView)
        {
            this.overView = overView;

            return ShowPopup();
        }

        protected override void OnFirstShow()
        {
            // Looked up once on the first show and reused, so SetLeagueInfo relies on OnFirstShow
            // having run before OnShow.
            tabControl = Find<TabButtonController>("Info/LeagueInfo/TabBtn");
        }

        protected override void OnShow()
        {
            SetTeamInfo();
            SetLeagueInfo();
        }

        #region clear code(좌측 정보) 영역 관련 함수

        /// <summary>
        /// 홈어웨이 정보 및 팀 이름, TP, 연승,연파 정보 설정
        /// </summary>
        private void SetTeamInfo()
        {
            GameObject teamInfoObj = Find("Info/TeamInfo");

            #region 내팀 정보 설정 
            // 홈어웨이 설정

            UIUtils.Find<UILabel>(teamInfoObj, "My/HomeAway/Label").text = HomeAwayUtils.ToLocalization(overView.MyTeamHomeAway);


            // 팀 로고 설정
            SpriteStyles.LargeTeamLogo(UIUtils.Find<UISprite>(teamInfoObj, "My/TeamLogo/Sprite"), overView.MyTeamOrigin, true);

            // TP 설정
            UIUtils.Find<UILabel>(teamInfoObj, "My/TP").text = overView.MyTeamTP;

            // 팀 이름 설정
            UIUtils.Find<UILabel>(teamInfoObj, "My/TeamName").text = overView.MyTeamName;

            // 연승 연파 정보 설정
            UIUtils.Find(teamInfoObj, "My/WinningStreak").SetActive(overView.MyTeamSteak > 1);
            // The streak is signed: positive for wins and negative for losses. A value of 1 or -1
            // shows neither badge, so a streak appears only from 2 games upward in either
            // direction.
            UIUtils.Find(teamInfoObj, "My/LosingStreak").SetActive(overView.MyTeamSteak < -1);

            // 숫자값 , 연속값이 1이상일때만 표시 해 주기 때문에 절대값 처리후 text에 표시
            UIUtils.Find<UILabel>(teamInfoObj, "My/WinningStreak/Label").text = string.Format(Localization.Get("LeagueOperationMatchPop_Text01"), Mathf.Abs(overView.MyTeamSteak));
            // Both labels are always filled with the absolute value, and only the active badge is
            // visible. A streak of -3 shows "3" under the losing badge.
            UIUtils.Find<UILabel>(teamInfoObj, "My/LosingStreak/Label").text = string.Format(Localization.Get("LeagueOperationMatchPop_Text02"), Mathf.Abs(overView.MyTeamSteak));
            #endregion

            #region 상대팀 정보 설정 
            // 홈어웨이 표시를 하는 LocalizationKlass에서는 popup Key값만 알수 잇어서
            // 사용하지 않고 HomeAwayUtils.ToLocalization 함수 이용
            UIUtils.Find<UILabel>(teamInfoObj, "Other/HomeAway/Label").text = HomeAwayUtils.ToLocalization(overView.OtherTeamHomeAway);

            // 팀 로고
            SpriteStyles.LargeTeamLogo(UIUtils.Find<UISprite>(teamInfoObj, "Other/TeamLogo/Sprite"), overView.OtherTeamOrigin, true);

            //TP 라벨
            UIUtils.Find<UILabel>(teamInfoObj, "Other/TP").text = overView.OtherTeamTP;

            //상대팀 이름 
            UIUtils.Find<UILabel>(teamInfoObj, "Other/TeamName").text = overView.OtherTeamName;

            //연승 연파
            UIUtils.Find(teamInfoObj, "Other/WinningStreak").SetActive(overView.OtherTeamSteak > 1);
            // This follows the same signed streak rule as the player's own team, with no badge for
            // values between -1 and 1.
            UIUtils.Find(teamInfoObj, "Other/LosingStreak").SetActive(overView.OtherTeamSteak < -1);

            // 숫자값 , 연속값이 1이상일때만 표시 해 주기 때문에 절대값 처리후 text에 표시
            UIUtils.Find<UILabel>(teamInfoObj, "Other/WinningStreak/Label").text = string.Format(Localization.Get("LeagueOperationMatchPop_Text01"), Mathf.Abs(overView.OtherTeamSteak));
            UIUtils.Find<UILabel>(teamInfoObj, "Other/LosingStreak/Label").text = string.Format(Localization.Get("LeagueOperationMatchPop_Text02"), Mathf.Abs(overView.OtherTeamSteak));
            #endregion
        }

        /// <summary>
        /// 양팀의 리그 정보 설정
        /// </summary>
        private void SetLeagueInfo()
        {
            // 내팀 정보 설정 
            GameObject leagueInfoObj = Find("Info/LeagueInfo");

            #region 진행 결과
            // 랭킹 정보 설정
            UIUtils.Find<UILabel>(leagueInfoObj, "Process/My/Rank").text = overView.MyTeamRank;
            // 승 무 패 기록 정보
            UIUtils.Find<UILabel>(leagueInfoObj, "Process/My/Result").text = overView.MyTeamResult;
            // BA RBI 정보
            UIUtils.Find<UILabel>(leagueInfoObj, "Process/My/TeamBa").text = overView.MyTeamBA;
            // ERA 정보
            UIUtils.Find<UILabel>(leagueInfoObj, "Process/My/TeamEra").text = overView.MyTeamERA;

            #region 상대팀 정보 설정 

            // 랭킹 정보
            UIUtils.Find<UILabel>(leagueInfoObj, "Process/Other/Rank").text = overView.OtherTeamRank;
            // 승 무 패 기록 설정
            UIUtils.Find<UILabel>(leagueInfoObj, "Process/Other/Result").text = overView.OtherTeamResult;
            // BA / RBI 설정
            UIUtils.Find<UILabel>(leagueInfoObj, "Process/Other/TeamBa").text = overView.OtherTeamBA;
            // ERA 
            UIUtils.Find<UILabel>(leagueInfoObj, "Process/Other/TeamEra").text = overView.OtherTeamERA;
            #endregion
            #endregion

            #region 상대전적
            // 랭킹 정보 설정
            UIUtils.Find<UILabel>(leagueInfoObj, "Against/My/Rank").text = overView.MyTeamRank;
            // 승 무 패 기록 정보
            UIUtils.Find<UILabel>(leagueInfoObj, "Against/My/Result").text = overView.MyTeamAgainstResult;
            // BA RBI 정보
            UIUtils.Find<UILabel>(leagueInfoObj, "Against/My/TeamBa").text = overView.MyTeamAgainstBA;
            // ERA 정보
            UIUtils.Find<UILabel>(leagueInfoObj, "Against/My/TeamEra").text = overView.MyTeamAgainstERA;

            #region 상대팀 정보 설정
            // 랭킹 정보 설정 - 관련 text 표시 됨
            UIUtils.Find<UILabel>(leagueInfoObj, "Against/Other/Rank").text = overView.OtherTeamRank;
            // 승 무 패 기록 설정 -
            UIUtils.Find<UILabel>(leagueInfoObj, "Against/Other/Result").text = overView.OtherTeamAgainstResult;
            // BA / RBI 설정 -
            UIUtils.Find<UILabel>(leagueInfoObj, "Against/Other/TeamBa").text = overView.OtherTeamAgainstBA;
            // ERA -
            UIUtils.Find<UILabel>(leagueInfoObj, "Against/Other/TeamEra").text = overView.OtherTeamAgainstERA;
            #endregion
            #endregion

            // curTab is never reassigned here, so every show opens on the tab that curTab
            // currently holds, which is Process by default.
            tabControl.SelectIndex = (int)curTab;
        }
        #endregion
    }
}
