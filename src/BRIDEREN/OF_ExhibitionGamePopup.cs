/*
 * Lists exhibition opponents for an official league and starts a match against the one the player
 * picks. The static Open fetches an ExhibitionTop from the server and passes it, with the league
 * id, to the instance Open. That method stores both, draws the group logo and challenge count, and
 * shows the popup; OnShow then hands the users to the scroll list. Row buttons are wired once per
 * created row and read the row's ExhibitionUser from its DataHolder at click time. Starting a game
 * posts a request, waits for it to finish, and loads the loading scene with the response.
 */
using Valvador;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace BRIDEREN
{
	public class OF_ExhibitionGamePopup : NGUIPopup {
				
		/// <summary>
		/// Response data kept between Open and OnShow, which reads its users list.
		/// </summary>
		private ExhibitionTop exhibitionTop;
		/// <summary>
		/// Holds -1 until Open stores the caller's id; GameStart sends it with the start request.
		/// </summary>
		private long leagueId = -1;

        public static void Open(long leagueId)
        {
            // The popup opens only in the response callback, so nothing is shown until the top
            // data arrives.
            UIManager.Instance.WaitForResponse<ExhibitionTop>(HttpApi.GetOF_ExhibitionGameTop(), (res) =>
            {
                UIManager.Instance.Popup<OF_ExhibitionGamePopup>().Open(res, leagueId);
            });
        }

        public PopupState Open(ExhibitionTop exhibitionTop, long leagueId)
        {
            this.exhibitionTop = exhibitionTop;
            this.leagueId = leagueId;
            RenderTitleUI();
            return ShowPopup();
        }

        /// <summary>
        /// Assigns the list callbacks once: OnCreateExhibitionGame runs per row object and
        /// OnRenderExhibitionGame per data item.
        /// </summary>
        protected override void OnFirstShow()
        {
            Find<DataScrollPanel>("Info/GameList/Scroll/Data").OnCreateItem = OnCreateExhibitionGame;
            Find<DataScrollPanel>("Info/GameList/Scroll/Data").RenderItem = OnRenderExhibitionGame;
        }

        protected override void OnShow()
        {
            Find<DataHolder>("Info/GameList/Scroll/Data").Data = exhibitionTop.users;
        }

        /// <summary>
        /// 타이틀 UI를 렌더링합니다.
        /// </summary>
        private void RenderTitleUI()
        {
            Find<UISprite>("Info/LeagueGroup").spriteName = exhibitionTop.group == OfficialLeagueGroup.EASTERN ? "main_team_logo_east" : "main_team_logo_west";
            // Shows currentChances over allChances; for example, 2 and 5 display as 2/5.
            NGUIUtils.Text(Find<UILabel>("Info/ChallengeCount"), "{0}/{1}", exhibitionTop.currentChances, exhibitionTop.allChances);
        }

        /// <summary>
        /// 엑시비션 리스트를 생성합니다.
        /// </summary>
        private void OnCreateExhibitionGame(GameObject go)
        {
            EventDelegate.Add(UIUtils.Find<UIButton>(go, "StartBtn").onClick, () =>
            {
                OnClickGameStartBtn(go.GetComponent<DataHolder>().Data as ExhibitionUser);
            });

            EventDelegate.Add(UIUtils.Find<UIButton>(go, "TeamInfoBtn").onClick, () =>
            {
                OnClickTeamInfoBtn(go.GetComponent<DataHolder>().Data as ExhibitionUser);
            });

            // Pressing the reward icon opens the item tooltip, and releasing it closes the
            // tooltip.
            UIEventListener.Get(UIUtils.Find(go, "Reward/Icon")).onPress = OnPressRewardItem;
        }

        /// <summary>
        /// 보상 아이템을 노출합니다.
        /// </summary>
        private void OnPressRewardItem(GameObject go, bool isPressed)
        {
            // The icon's parent is Reward, whose parent is the row holding the ExhibitionUser, so
            // Reward/Icon must stay exactly two levels below the row.
            ExhibitionUser userData = go.transform.parent.parent.GetComponent<DataHolder>().Data as ExhibitionUser;

            if (isPressed)
            {
                UIManager.Instance.Popup<Tooltip_ItemPopup>().Open(userData.rewardItem.id);
            }
            else
            {
                UIManager.Instance.Popup<Tooltip_ItemPopup>().Close();
            }
        }

        /// <summary>
        /// 엑시비션 리스트를 렌더링합니다.
        /// </summary>
        private void OnRenderExhibitionGame(GameObject go, object value)
        {
            ExhibitionUser exhibitionUser = (ExhibitionUser)value;
            SpriteStyles.LargeTeamLogo(UIUtils.Find<UISprite>(go, "Emblem"), exhibitionUser.teamOrigin, false);
            UIUtils.Find<UILabel>(go, "TeamName").text = exhibitionUser.teamName;
            UIUtils.Find<UILabel>(go, "TP").text = exhibitionUser.teamPoint.ToString("N0");

            // A level of -1 is displayed as 1; OnClickTeamInfoBtn passes the same -1 check as a
            // flag to the team info popup.
            UIUtils.Find<UILabel>(go, "Level").text = exhibitionUser.level == -1 ? "1" : exhibitionUser.level.ToString();

            // Ranks below 4 use a sprite named after the rank (rank 2 gives iconNB_rank2); ranks
            // of 4 and above show the number as text.
            if (exhibitionUser.rank < 4)
            {
                UIUtils.Find<UISprite>(go, "TopRank").spriteName = string.Format("iconNB_rank{0}", exhibitionUser.rank);
            }
            else
            {
                UIUtils.Find<UILabel>(go, "NormalRank").text = exhibitionUser.rank.ToString();
            }

            ItemData itemData = CommonData.gameData.GetItemData(exhibitionUser.rewardItem.id);
            TextureStyles.ItemIcon(UIUtils.Find<UITexture>(go, "Reward/Icon"), itemData);
            UIUtils.Find<UILabel>(go, "Reward/Amount").text = exhibitionUser.rewardItem.amount.ToString();
            // For a cleared opponent, the start button is disabled, its label switches to the
            // other text, and the Get mark appears on the reward.
            UIUtils.Find<UIButton>(go, "StartBtn").isEnabled = !exhibitionUser.isCleared;
            UIUtils.Find<UILabel>(go, "StartBtn/Label").text = exhibitionUser.isCleared ? Localization.Get("LeagueExhibitionGamePop_Text02") : Localization.Get("LeagueExhibitionGamePop_Text03");
            UIUtils.Find(go, "Reward/Get").SetActive(exhibitionUser.isCleared);
            UIUtils.Find(go, "TopRank").SetActive(exhibitionUser.rank < 4);
            UIUtils.Find(go, "NormalRank").SetActive(exhibitionUser.rank >= 4);
            UIUtils.Find(go, "Emblem").SetActive(true);
        }

        /// <summary>
        /// 팀 정보 보기 버튼을 클릭합니다.
        /// </summary>
        private void OnClickTeamInfoBtn(ExhibitionUser exhibitionUser)
        {
            // The second argument is true only when level is -1.
            UIManager.Instance.Popup<LineupInfoPopup>().Open(exhibitionUser.userId, exhibitionUser.level == -1 ? true : false, LineupType.OFFICIAL_LEAGUE, 0);
        }

        /// <summary>
        /// 시작하기 버튼을 클릭하면 게임을 시작합니다.
        /// </summary>
        private void OnClickGameStartBtn(ExhibitionUser exhibitionUser)
        {
            // The coroutine runs on this popup, so it stops if the popup's GameObject is
            // deactivated.
            StartCoroutine(GameStart(exhibitionUser));
        }

        /// <summary>
        /// 엑시비션 접속 처리
        /// </summary>
        private IEnumerator GameStart(ExhibitionUser exhibitionUser)
        {
            try
            {
                // Loading stays true for the whole request and is reset in finally, including when
                // the coroutine exits early on a failed result.
                Loading = true;

                GameStartParam param = new GameStartParam();

                // The using block disposes the request once the coroutine leaves it, whether it
                // finishes or exits through yield break.
                using (HttpRequest req = HttpApi.PostOF_ExhibitionGameStart(exhibitionUser.userId, leagueId))
                {
                    // Polls once per frame until the request reaches a final state.
                    while (!req.State.IsFinal())
                    {
                        yield return null;
                    }

                    // A result that is not OK ends the coroutine without loading the game.
                    if (!req.ResultState.IsOK())
                    {
                        yield break;
                    }

                    GameStartDataParam startParam = new GameStartDataParam();
                    startParam.simpleIngame = HttpApiUtils.GetResponse<SimpleIngame>(req);
                    startParam.playType = GamePlayingType.Playing;
                    startParam.viewName = "GameEntryView";
                    startParam.type = LeagueType.Exhibition;

                    // Waits one second before switching to LoadingScene, which receives the start
                    // data.
                    yield return new WaitForSeconds(1);

                    UIManager.Instance.LoadLevel("LoadingScene", startParam);
                }
            }
            finally
            {
                Loading = false;
            }
        }
    }
}
