/*
 * Lets the player pick a saved lineup to import into the current lineup type, showing each
 * lineup's team power. Open shows the layer and starts a coroutine that fetches a map of lineup
 * type to team power. OnShow first hides every row, so nothing is listed until the response
 * arrives. SetInfo then fills the rows and reactivates only the four standard rows. A load button
 * stores the chosen type and closes with OK, and OnResult passes that type to the caller as the
 * result parameter.
 */
using System.Collections;
using System.Collections.Generic;
using Valvador;
using SBObject;
using UnityEngine;

namespace BRIDEREN
{
    public class LineupLoadPopup : NGUIPopup
    {
        /// <summary>
        /// Lineup being edited when the popup opened; its own row is shown as selected and its
        /// button disabled so it cannot be imported onto itself.
        /// </summary>
        private LineupType curLineupType;
        /// <summary>
        /// Type picked by a load button; null until a click, and reset to null on each Open so an
        /// earlier choice is not returned again.
        /// </summary>
        private LineupType? selectedLinupType;

        /// <summary>
        /// Team power per lineup type from the server, or null before the response arrives. A
        /// missing key and a value of 0 mean different things for the ranking row.
        /// </summary>
        private Dictionary<LineupType, int> teamPowers;

        public LineupLoadPopup()
        {
        }

        /// <summary>
        /// Uses ShowLayer rather than ShowPopup, then returns the same state object the caller
        /// waits on. The fetch coroutine runs on the UIManager instance, not on this popup.
        /// </summary>
        public PopupState Open(LineupType curLineupType)
        {
            this.curLineupType = curLineupType;
            selectedLinupType = null;

            ShowLayer();
            UIManager.Instance.StartCoroutine(GetTeamPowers());
            return state;
        }

        protected override void OnFirstShow()
        {
            EventDelegate.Add(Find<UIButton>("Info/OrderList/StarChallenge/LoadBtn").onClick, OnClick_StarChallenge);
            EventDelegate.Add(Find<UIButton>("Info/OrderList/NationalBattle/LoadBtn").onClick, OnClick_NationalBattle);
            EventDelegate.Add(Find<UIButton>("Info/OrderList/LeagueWar/LoadBtn").onClick, OnClick_LeagueWar);
            EventDelegate.Add(Find<UIButton>("Info/OrderList/Ranking/LoadBtn").onClick, OnClick_Ranking);
            EventDelegate.Add(Find<UIButton>("Info/OrderList/EventOrder_2/LoadBtn").onClick, OnClick_EventOrder_2);
            EventDelegate.Add(Find<UIButton>("Info/OrderList/EventOrder_3/LoadBtn").onClick, OnClick_EventOrder_3);
        }

        /// <summary>
        /// Hides all six rows so no stale or empty values show while loading. If the request fails,
        /// they stay hidden.
        /// </summary>
        protected override void OnShow()
        {
            Find("Info/OrderList/StarChallenge").SetActive(false);
            Find("Info/OrderList/NationalBattle").SetActive(false);
            Find("Info/OrderList/LeagueWar").SetActive(false);
            Find("Info/OrderList/Ranking").SetActive(false);
            Find("Info/OrderList/EventOrder_2").SetActive(false);
            Find("Info/OrderList/EventOrder_3").SetActive(false);
        }

        /// <summary>
        /// Fills the rows from teamPowers. Run it only after the fetch succeeds, because it is what
        /// makes the rows visible again.
        /// </summary>
        private void SetInfo()
        {
            GameObject go = Find("Info/OrderList");

            bool existTP = false;
            int tp = 0;

            // The first three rows always show a number, because GetTeamPower returns 0 for a
            // missing entry. With a comma-grouping culture, 12345 renders as "12,345".
            tp = GetTeamPower(LineupType.STAR_CHALLENGE);
            UIUtils.Find<UILabel>(go, "StarChallenge/LoadBtn/TP").text = tp.ToString("N0");
            // For the current lineup, the button shows the select text, gets a green tint and is
            // disabled. Other rows show the import text on a white sprite.
            UIUtils.Find<UILabel>(go, "StarChallenge/LoadBtn/Label").text = Localization.Get(curLineupType != LineupType.STAR_CHALLENGE ? "OrderImportPop_import" : "Card_select_text");
            UIUtils.Find<UISprite>(go, "StarChallenge/LoadBtn/SpriteOn").color =
                curLineupType == LineupType.STAR_CHALLENGE ? new Color32(96, 255, 0, 255) : new Color32(255, 255, 255, 255);
            UIUtils.Find<UIButton>(go, "StarChallenge/LoadBtn").isEnabled = curLineupType != LineupType.STAR_CHALLENGE;

            tp = GetTeamPower(LineupType.NATIONAL_BATTLE);
            UIUtils.Find<UILabel>(go, "NationalBattle/LoadBtn/TP").text = tp.ToString("N0");
            UIUtils.Find<UILabel>(go, "NationalBattle/LoadBtn/Label").text = Localization.Get(curLineupType != LineupType.NATIONAL_BATTLE ? "OrderImportPop_import" : "Card_select_text");
            UIUtils.Find<UISprite>(go, "NationalBattle/LoadBtn/SpriteOn").color =
                curLineupType == LineupType.NATIONAL_BATTLE ? new Color32(96, 255, 0, 255) : new Color32(255, 255, 255, 255);
            UIUtils.Find<UIButton>(go, "NationalBattle/LoadBtn").isEnabled = curLineupType != LineupType.NATIONAL_BATTLE;

            tp = GetTeamPower(LineupType.OFFICIAL_LEAGUE);
            UIUtils.Find<UILabel>(go, "LeagueWar/LoadBtn/TP").text = tp.ToString("N0");
            UIUtils.Find<UILabel>(go, "LeagueWar/LoadBtn/Label").text = Localization.Get(curLineupType != LineupType.OFFICIAL_LEAGUE ? "OrderImportPop_import" : "Card_select_text");
            UIUtils.Find<UISprite>(go, "LeagueWar/LoadBtn/SpriteOn").color =
                curLineupType == LineupType.OFFICIAL_LEAGUE ? new Color32(96, 255, 0, 255) : new Color32(255, 255, 255, 255);
            UIUtils.Find<UIButton>(go, "LeagueWar/LoadBtn").isEnabled = curLineupType != LineupType.OFFICIAL_LEAGUE;

            // The ranking row has three cases. With no key, the button is hidden and Empty is
            // shown. A key with 0 shows a disabled button with SpriteOff, NoRegisted and a grey
            // name. A key with 1500 shows SpriteOn and "1,500", and the button is enabled unless
            // ranking is the current lineup.
            tp = GetTeamPower(LineupType.COMPETITION_RANKING);
            existTP = ExistLineupTP(LineupType.COMPETITION_RANKING);
            UIUtils.Find(go, "Ranking/LoadBtn").SetActive(existTP);
            UIUtils.Find<UILabel>(go, "Ranking/LoadBtn/Label").text = Localization.Get(curLineupType != LineupType.COMPETITION_RANKING ? "OrderImportPop_import" : "Card_select_text");
            UIUtils.Find(go, "Ranking/LoadBtn/SpriteOn").SetActive(existTP && tp > 0);
            UIUtils.Find(go, "Ranking/LoadBtn/SpriteOff").SetActive(existTP && tp == 0);
            UIUtils.Find<UISprite>(go, "Ranking/LoadBtn/SpriteOn").color =
                existTP && tp > 0 && curLineupType == LineupType.COMPETITION_RANKING ? new Color32(96, 255, 0, 255) : new Color32(255, 255, 255, 255);
            UIUtils.Find<UIButton>(go, "Ranking/LoadBtn").isEnabled = existTP && tp > 0 ? curLineupType != LineupType.COMPETITION_RANKING : false;
            UIUtils.Find(go, "Ranking/LoadBtn/TP").SetActive(existTP && tp > 0);
            UIUtils.Find<UILabel>(go, "Ranking/LoadBtn/TP").text = tp.ToString("N0");
            UIUtils.Find<UILabel>(go, "Ranking/LoadBtn/Name").color = existTP && tp > 0 ? new Color32(255, 255, 255, 255) : new Color32(128, 128, 128, 255);
            UIUtils.Find(go, "Ranking/LoadBtn/NoRegisted").SetActive(existTP && tp == 0);
            UIUtils.Find(go, "Ranking/Empty").SetActive(!existTP);

            {
                // Both event rows are fixed to the "no lineup" case: the load button is hidden and
                // Empty is shown. They are also never reactivated below, so they stay hidden after
                // OnShow.
                tp = 0;
                existTP = false;
                UIUtils.Find(go, "EventOrder_2/LoadBtn").SetActive(existTP);
                UIUtils.Find<UIButton>(go, "EventOrder_2/LoadBtn").isEnabled = existTP && tp > 0;
                UIUtils.Find(go, "EventOrder_2/LoadBtn/TP").SetActive(existTP && tp > 0);
                UIUtils.Find<UILabel>(go, "EventOrder_2/LoadBtn/TP").text = tp.ToString("N0");
                UIUtils.Find<UILabel>(go, "EventOrder_2/LoadBtn/Name").color = existTP && tp > 0 ? new Color32(255, 255, 255, 255) : new Color32(128, 128, 128, 255);
                UIUtils.Find(go, "EventOrder_2/LoadBtn/NoRegisted").SetActive(existTP && tp == 0);
                UIUtils.Find(go, "EventOrder_2/Empty").SetActive(!existTP);
            }

            {
                tp = 0;
                existTP = false;
                UIUtils.Find(go, "EventOrder_3/LoadBtn").SetActive(existTP);
                UIUtils.Find<UIButton>(go, "EventOrder_3/LoadBtn").isEnabled = existTP && tp > 0;
                UIUtils.Find(go, "EventOrder_3/LoadBtn/TP").SetActive(existTP && tp > 0);
                UIUtils.Find<UILabel>(go, "EventOrder_3/LoadBtn/TP").text = tp.ToString("N0");
                UIUtils.Find<UILabel>(go, "EventOrder_3/LoadBtn/Name").color = existTP && tp > 0 ? new Color32(255, 255, 255, 255) : new Color32(128, 128, 128, 255);
                UIUtils.Find(go, "EventOrder_3/LoadBtn/NoRegisted").SetActive(existTP && tp == 0);
                UIUtils.Find(go, "EventOrder_3/Empty").SetActive(!existTP);
            }


            Find("Info/OrderList/StarChallenge").SetActive(true);
            Find("Info/OrderList/NationalBattle").SetActive(true);
            Find("Info/OrderList/LeagueWar").SetActive(true);
            Find("Info/OrderList/Ranking").SetActive(true);
        }

        /// <summary>
        /// Returns 0 when the map has not arrived yet or has no entry for the type.
        /// </summary>
        private int GetTeamPower(LineupType type)
        {
            return teamPowers != null && teamPowers.TryGetValue(type, out var tp) ? tp : 0;
        }

        /// <summary>
        /// Tells a lineup that is absent from the response apart from one that is present with zero
        /// power.
        /// </summary>
        private bool ExistLineupTP(LineupType type)
        {
            return teamPowers != null ? teamPowers.ContainsKey(type) : false;
        }

        /// <summary>
        /// Loading stays on from the first frame until the coroutine ends, including on failure or
        /// early exit, because it is reset in finally.
        /// </summary>
        private IEnumerator GetTeamPowers()
        {
            try
            {
                Loading = true;
                yield return null;

                using (var req = HttpApi.GetTeamPowers())
                {
                    // Any request error sends the player back to home instead of leaving the popup
                    // open with hidden rows.
                    HttpApiUtils.SetCustomErrorHandler(req, _ =>
                    {
                        NPBUIManager.Instance.GoToHome();
                    }, false);

                    // Polls once per frame until the request reaches a final state.
                    while (!req.State.IsFinal())
                        yield return null;

                    // On a non-OK result, the rows stay hidden and teamPowers keeps its old value.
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
        /// On OK, the selected type becomes the result parameter. Other results leave it unset.
        /// </summary>
        protected override void OnResult(PopupResults result)
        {
            if (result == PopupResults.OK)
            {
                state.ResultParam = selectedLinupType;
            }

            base.OnResult(result);
        }

        private void OnClick_StarChallenge()
        {
            selectedLinupType = LineupType.STAR_CHALLENGE;
            OnResult(PopupResults.OK);
        }

        private void OnClick_NationalBattle()
        {
            selectedLinupType = LineupType.NATIONAL_BATTLE;
            OnResult(PopupResults.OK);
        }

        private void OnClick_LeagueWar()
        {
            selectedLinupType = LineupType.OFFICIAL_LEAGUE;
            OnResult(PopupResults.OK);
        }

        private void OnClick_Ranking()
        {
            selectedLinupType = LineupType.COMPETITION_RANKING;
            OnResult(PopupResults.OK);
        }
        
        /// <summary>
        /// The event rows only show a toast from a localization key and do not close the popup.
        /// </summary>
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
