/*
 * Popup comparing starting pitchers round by round between the player's team and an upcoming
 * ranking opponent. The static Open fetches both teams' starting pitchers by the opponent's user
 * id and opens the popup when the response arrives. The popup pairs the away and home lists by
 * index into rows, fills the team header and hands the rows to a scroll list. OnRenderEnemy draws
 * each row, showing the away pitcher as the player's and the home pitcher as the opponent's.
 */
using System.Collections.Generic;
using Valvador;
using UnityEngine;

namespace BRIDEREN
{
    /// <summary>차기 랭킹전 상대팀 선발 투수 비교</summary>
    public class Ranking_PitcherComparePopup : NGUIPopup
    {
        /// <summary> 오픈 </summary>
        public static void Open(CompetitionNormalTeam normalTeam)
        {
            UIManager.Instance.WaitForResponse(
                HttpApi.PostRankingPitcherCompare(normalTeam.opponentUserId)
                , (CompetitionStartPitchers res) =>
                {
                    UIManager.Instance.Popup<Ranking_PitcherComparePopup>().Open(res, normalTeam);
                });
        }

        /// <summary> 라인업 투수 </summary>
        private List<CompetitionLineupPitcher> lineupPitchers;

        /// <summary> 오픈 처리 </summary>
        /// <param name="startPitchers">라인업 선발투수 리스트</param>
        public PopupState Open(CompetitionStartPitchers startPitchers, CompetitionNormalTeam normalTeam)
        {
            SetLineupPitchers(startPitchers);

            RenderTopUI(normalTeam);
            
            ShowPopup();

            // Rows are assigned after ShowPopup, and the panel's row renderer is registered in
            // OnFirstShow at the same path.
            Find<DataHolder>("Info/PitcherList/ScrollView/Data").Data = lineupPitchers;

            return state;
        }

        protected override void OnFirstShow()
        {
            // Setting RenderItem on the DataScrollPanel at this path makes OnRenderEnemy draw each
            // assigned row.
            Find<DataScrollPanel>("Info/PitcherList/ScrollView/Data").RenderItem = OnRenderEnemy;
        }

        protected override void OnShow()
        {
        }

        /// <summary> 라인업 투수 소트 </summary>
        /// <param name="startPitchers">라인업 선발투수 리스트</param>
        private void SetLineupPitchers(CompetitionStartPitchers startPitchers)
        {
            if (lineupPitchers == null)
                lineupPitchers = new List<CompetitionLineupPitcher>();
            else
                lineupPitchers.Clear();

            // Pairs are formed by index with the away list driving the count, so the home list
            // needs at least as many entries. Three away pitchers give rounds 1, 2 and 3.
            for (int i = 0; i < startPitchers.awayLineupPlayers.Count; i++)
            {
                var lineupPitcher = new CompetitionLineupPitcher();
                lineupPitcher.awayPlayer = startPitchers.awayLineupPlayers[i];
                lineupPitcher.homePlayer = startPitchers.homeLineupPlayers[i];
                lineupPitcher.round = i + 1;
                lineupPitchers.Add(lineupPitcher);
            }
        }

        private void RenderTopUI(CompetitionNormalTeam normalTeam)
        {
            SpriteStyles.LargeTeamLogo(Find<UISprite>("Info/TopUI/MyLogo"), CommonData.team.preferedTeam.Value, new Vector3(0.5f, 0.5f, 1));
            SpriteStyles.LargeTeamLogo(Find<UISprite>("Info/TopUI/EnemyLogo"), normalTeam.preferedTeam, new Vector3(0.5f, 0.5f, 1));
            Find<UILabel>("Info/TopUI/MyTeamName").text = CommonData.team.name;
            Find<UILabel>("Info/TopUI/EnemyTeamName").text = normalTeam.opponentTeamName;
        }

        void OnRenderEnemy(GameObject go, object value)
        {
            var pitcher = ((CompetitionLineupPitcher)value);
            
            // The localized title is formatted with the 1-based round number.
            NGUIUtils.Text(UIUtils.Find<UILabel>(go, "Title"), Localization.Get("ranking_battle_sp_popup_text01"), pitcher.round);
            // The My columns read from the away player and the Enemy columns from the home player.
            // Each side shows player power and five pitching ability values.
            UIUtils.Find<UILabel>(go, "MyPP").text = pitcher.awayPlayer.player.playerPower.ToString();
            UIUtils.Find<UILabel>(go, "EnemyPP").text = pitcher.homePlayer.player.playerPower.ToString();
            UIUtils.Find<UILabel>(go, "MyControl").text = pitcher.awayPlayer.player.playerAbility.control.ToString();
            UIUtils.Find<UILabel>(go, "EnemyControl").text = pitcher.homePlayer.player.playerAbility.control.ToString();
            UIUtils.Find<UILabel>(go, "MyMovement").text = pitcher.awayPlayer.player.playerAbility.movement.ToString();
            UIUtils.Find<UILabel>(go, "EnemyMovement").text = pitcher.homePlayer.player.playerAbility.movement.ToString();
            UIUtils.Find<UILabel>(go, "MyOffSpeed").text = pitcher.awayPlayer.player.playerAbility.offspeed.ToString();
            UIUtils.Find<UILabel>(go, "EnemyOffSpeed").text = pitcher.homePlayer.player.playerAbility.offspeed.ToString();
            UIUtils.Find<UILabel>(go, "MyFielding").text = pitcher.awayPlayer.player.playerAbility.pitcherFielding.ToString();
            UIUtils.Find<UILabel>(go, "EnemyFielding").text = pitcher.homePlayer.player.playerAbility.pitcherFielding.ToString();
            UIUtils.Find<UILabel>(go, "MyStamina").text = pitcher.awayPlayer.player.playerAbility.stamina.ToString();
            UIUtils.Find<UILabel>(go, "EnemyStamina").text = pitcher.homePlayer.player.playerAbility.stamina.ToString();
            // The card widgets receive the player objects themselves for their own rendering.
            UIUtils.Find<DataHolder>(go, "MyCard").Data = pitcher.awayPlayer.player;
            UIUtils.Find<DataHolder>(go, "EnemyCard").Data = pitcher.homePlayer.player;
        }
    }
}
