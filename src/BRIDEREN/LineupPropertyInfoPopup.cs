/*
 * Shows which lineups a player belongs to and jumps to a lineup's view from a row. Open shows the
 * popup and starts a team-power fetch on the UIManager instance. SetInfo runs on show and again
 * after a successful fetch. It reads only the player's lineup membership, so every row's state
 * comes from IsInLineup. The fixed-lineup buttons are disabled when the player is not in that
 * lineup. The ranking row swaps its button for an Empty marker instead.
 */
using System.Collections;
using System.Collections.Generic;
using Valvador;
using SBObject;
using UnityEngine;

namespace BRIDEREN
{
    public class LineupPropertyInfoPopup : NGUIPopup
    {
        private Player player;
        /// <summary>
        /// Filled by the fetch coroutine; on success it is followed by a refresh through SetInfo.
        /// </summary>
        private Dictionary<LineupType, int> teamPowers;

        public LineupPropertyInfoPopup()
        {
        }

        /// <summary>
        /// The returned state comes from ShowPopup, and the fetch runs after the popup is already
        /// visible.
        /// </summary>
        public PopupState Open(Player player)
        {
            this.player = player;
            ShowPopup();
            UIManager.Instance.StartCoroutine(GetTeamPowers());
            return state;
        }

        protected override void OnFirstShow()
        {
            EventDelegate.Add(Find<UIButton>("Info/OrderList/StarChallenge/OrderBtn").onClick, OnClick_StarChallenge);
            EventDelegate.Add(Find<UIButton>("Info/OrderList/NationalBattle/OrderBtn").onClick, OnClick_NationalBattle);
            EventDelegate.Add(Find<UIButton>("Info/OrderList/LeagueWar/OrderBtn").onClick, OnClick_LeagueWar);
            EventDelegate.Add(Find<UIButton>("Info/OrderList/Ranking/OrderBtn").onClick, OnClick_Ranking);
            EventDelegate.Add(Find<UIButton>("Info/OrderList/EventOrder_2/OrderBtn").onClick, OnClick_EventOrder_2);
            EventDelegate.Add(Find<UIButton>("Info/OrderList/EventOrder_3/OrderBtn").onClick, OnClick_EventOrder_3);
        }

        protected override void OnShow()
        {
            SetInfo();
        }

        private void SetInfo()
        {
            Find<UIButton>("Info/OrderList/StarChallenge/OrderBtn").isEnabled = player.IsInLineup(LineupType.STAR_CHALLENGE);
            Find<UIButton>("Info/OrderList/NationalBattle/OrderBtn").isEnabled = player.IsInLineup(LineupType.NATIONAL_BATTLE);
            Find<UIButton>("Info/OrderList/LeagueWar/OrderBtn").isEnabled = player.IsInLineup(LineupType.OFFICIAL_LEAGUE);

            // The ranking row hides its button and shows Empty when the player is not in that
            // lineup, instead of showing a disabled button.
            Find("Info/OrderList/Ranking/OrderBtn").SetActive(player.IsInLineup(LineupType.COMPETITION_RANKING));
            Find("Info/OrderList/Ranking/Empty").SetActive(!player.IsInLineup(LineupType.COMPETITION_RANKING));

            // Both event rows always show Empty with the button hidden, whatever lineups the
            // player is in.
            Find("Info/OrderList/EventOrder_2/OrderBtn").SetActive(false);
            Find("Info/OrderList/EventOrder_2/Empty").SetActive(true);

            Find("Info/OrderList/EventOrder_3/OrderBtn").SetActive(false);
            Find("Info/OrderList/EventOrder_3/Empty").SetActive(true);
        }

        /// <summary>
        /// Loading is cleared in finally, so it resets on success, on failure and on early exit. A
        /// request error sends the player to home.
        /// </summary>
        private IEnumerator GetTeamPowers()
        {
            try
            {
                Loading = true;
                yield return null;

                using (var req = HttpApi.GetTeamPowers())
                {
                    HttpApiUtils.SetCustomErrorHandler(req, _ =>
                    {
                        NPBUIManager.Instance.GoToHome();
                    }, false);

                    while (!req.State.IsFinal())
                        yield return null;

                    if (!req.ResultState.IsOK())
                        yield break;

                    teamPowers = HttpApiUtils.GetResponse<Dictionary<LineupType, int>>(req);

                    SetInfo();
                }
            }
            finally
            {
                Loading = false;
            }
        }

        /// <summary>
        /// Each lineup button opens that lineup in the lineup view on the fielder tab. It records
        /// the player locker as the previous state so the view knows where it was opened from.
        /// </summary>
        private void OnClick_StarChallenge()
        {
            LineupView.ShowLineup(LineupType.STAR_CHALLENGE, LineupPrevState.PlayerLocker, LineupView_Lineup.Tab.Fielder);
        }

        private void OnClick_NationalBattle()
        {
            LineupView.ShowLineup(LineupType.NATIONAL_BATTLE, LineupPrevState.PlayerLocker, LineupView_Lineup.Tab.Fielder);
        }

        private void OnClick_LeagueWar()
        {
            LineupView.ShowLineup(LineupType.OFFICIAL_LEAGUE, LineupPrevState.PlayerLocker, LineupView_Lineup.Tab.Fielder);
        }

        private void OnClick_Ranking()
        {
            LineupView.ShowLineup(LineupType.COMPETITION_RANKING, LineupPrevState.PlayerLocker, LineupView_Lineup.Tab.Fielder);
        }

        private void OnClick_EventOrder_2()
        {
            NPBUIManager.Instance.Popup<ToastMessagePopup>().Open("common_preparing");
        }
        
        private void OnClick_EventOrder_3()
        {
            NPBUIManager.Instance.Popup<ToastMessagePopup>().Open("common_preparing");
        }
    }
}
