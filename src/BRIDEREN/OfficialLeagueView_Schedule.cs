/*
 * Runs the official league schedule screen. Show or ShowNPlayExhibitionGame starts a coroutine on
 * UIManager that fetches the league top data from the server and stores it in `top`. It then
 * renders the team stats and opens the current day's page through OnClickDayBtn. A second
 * coroutine then shows the result, reward, exhibition and banner popups one at a time. Days 1 and
 * 2 fill the regular-season scroll list and day 3 fills the post-season list, and their render
 * callbacks, wired in OnFirstShow, all read `top` and `pageIndex`, so the fetch must finish before
 * any page is drawn.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Valvador;
using UnityEngine;

namespace BRIDEREN
{
    public class OfficialLeagueView_Schedule : UILayer
    {
        /// <summary>
        /// Parent view set in the inspector; used for page navigation, going back, and reading the
        /// league type and the shared league summary.
        /// </summary>
        [SerializeField] private OfficialLeagueView officialLeagueView;

        /// <summary>
        /// Server response kept for the life of the layer; every render, button and popup method
        /// reads it, so it must be set by PostOfficialLeagueSchedule before any of them run.
        /// </summary>
        private OfficialLeagueTop top;
        /// <summary>
        /// Selected day page, 1 to 3, and also the key into top.gameDataMap; 1 and 2 use
        /// REScrollView, 3 uses PSScrollView.
        /// </summary>
        private int pageIndex = 1;

        public override UILayerTypes LayerType
        {
            get { return UILayerTypes.Default; }
        }

        /// <summary>
        /// The coroutine runs on UIManager.Instance, so it does not depend on this layer's
        /// GameObject, which PostOfficialLeagueSchedule activates only after the data arrives.
        /// </summary>
        public void Show()
        {
            UIManager.Instance.StartCoroutine(PostOfficialLeagueSchedule());
            ShowLayer();
        }

        /// <summary>
        /// Same as Show, but the popup chain also fetches and opens the exhibition popup when the
        /// current league day is 3.
        /// </summary>
        public void ShowNPlayExhibitionGame()
        {
            UIManager.Instance.StartCoroutine(PostOfficialLeagueSchedule(true));
            ShowLayer();
        }

        /// <summary>
        /// Wires buttons and list callbacks once; handlers added here stay for the layer's
        /// lifetime, so running this again would add duplicates.
        /// </summary>
        protected override void OnFirstShow()
        {
            EventDelegate.Add(Find<UIButton>("Buttons/ExhibitionGameBtnArea/ExhibitionGameBtn").onClick, OnClickExhibitionGameBtn);
            EventDelegate.Add(Find<UIButton>("Buttons/BackBtn").onClick, OnClick_BackBtn);
            EventDelegate.Add(Find<UIButton>("Buttons/StandingBtn").onClick, OnClick_StandingBtn);
            EventDelegate.Add(Find<UIButton>("Buttons/OderRecordBtn").onClick, OnClick_OrderRecordBtn);
            EventDelegate.Add(Find<UIButton>("Buttons/PvpOrderBtn").onClick, OnClick_PvpOrderBtn);
            // onPress is assigned, not added, so the help tooltip opens while held and closes on
            // release.
            UIEventListener.Get(Find("Buttons/ExhibitionGameBtnArea/HelpBtn")).onPress = OnPressExhibitionHelpbtn;

            // Each day button passes a fixed page number, which becomes pageIndex and the
            // gameDataMap key.
            EventDelegate.Add(Find<UIButton>("DayPage/DayBtn/DayBtn_1").onClick, () => { OnClickDayBtn(1); });
            EventDelegate.Add(Find<UIButton>("DayPage/DayBtn/DayBtn_2").onClick, () => { OnClickDayBtn(2); });
            EventDelegate.Add(Find<UIButton>("DayPage/DayBtn/DayBtn_3").onClick, () => { OnClickDayBtn(3); });

            // OnCreateItem attaches click handlers once per created row; RenderItem fills a row
            // from one OfficialLeagueGameData each time it is shown, so handlers must read the
            // row's DataHolder at click time rather than capture data.
            Find<DataScrollPanel>("Schedules/REScrollView/Data").OnCreateItem = OnCreateSchedule;
            Find<DataScrollPanel>("Schedules/REScrollView/Data").RenderItem = OnRenderSchedule;
            Find<DataScrollPanel>("Schedules/PSScrollView/Data").OnCreateItem = OnCreatePSSchedule;
            Find<DataScrollPanel>("Schedules/PSScrollView/Data").RenderItem = OnRenderPSSchedule;
        }
        /// <summary>
        /// Stretches the post-season clip region to the full screen width, keeping the current
        /// final height, then widens the horizontal soft edge. Screen width 800 gives 960 − 800 =
        /// 160, result 120 − 80 = 40, softness 50; width 1280 or more gives result 120, softness
        /// 130.
        /// </summary>
        private void InitPSScrollViewOption()
        {
            Find<UIPanel>("Schedules/PSScrollView").baseClipRegion = new Vector4(0, 0, Screen.width, Find<UIPanel>("Schedules/PSScrollView").finalClipRegion.w);

            //　960(Width) とはUIPanel(PSScrollView)のファイナルクリップリージョンの横幅 PSScrollViewは1/2ぐらいのサイズの為
            float result = 0;
            // Only screens narrower than 960 shrink the soft edge, by half of the shortfall.
            if ((960f - Screen.width) > 0)
            {
                result = 120 - ((960f - Screen.width) / 2f);
            }
            else
            {
                result = 120;
            }
             Find<UIPanel>("Schedules/PSScrollView").clipSoftness = new Vector2(10 + result, 0);
        }
        

        /// <summary>
        /// Fetches the schedule top data, stores it, draws the team data and current day, then
        /// starts the popup chain. Loading is set inside try so the finally clears it both on the
        /// early yield break after a failed request and on normal completion.
        /// </summary>
        private IEnumerator PostOfficialLeagueSchedule(bool isExhibitionGame = false)
        {
            try
            {
                Loading = true;
                yield return null;
                using (HttpRequest req = HttpApi.PostOF_ScheduleTop())
                {
                    // On a server error the player is sent home; the ResultState check below then
                    // ends this coroutine, so nothing is rendered and the layer is not activated.
                    HttpApiUtils.SetCustomErrorHandler(req, (r) => { NPBUIManager.Instance.GoToHome(); });
                    while (!req.State.IsFinal())
                        yield return null;
                    if (!req.ResultState.IsOK())
                        yield break;

                    OfficialLeagueTopRespone respone = HttpApiUtils.GetResponse<OfficialLeagueTopRespone>(req);

                    // Order matters: top must be set before SetDayList, RenderTeamData and
                    // OnClickDayBtn, and SetDayList must run before OnClickDayBtn so the day-3
                    // lookups in RenderDayPage find a key.
                    top = respone.top;
                    // The page opens on the league's current day.
                    pageIndex = top.currentDay;
                    SetDayList();

                    RenderTeamData();

                    OnClickDayBtn(pageIndex);

                    // Popups run in their own coroutine, so this one ends and clears Loading while
                    // the player works through them.
                    UIManager.Instance.StartCoroutine(CheckOfficialLeaguePopup(isExhibitionGame, respone.banner));

                    gameObject.SetActive(true);
                }
            }
            finally
            {
                Loading = false;
            }
        }

        /// <summary>
        /// Shows each popup whose data is present, strictly one after another: isNext is cleared,
        /// the popup opens, its close callback sets isNext, and the loop yields frames until then.
        /// The order is previous season rewards, league start info, initial league points, current
        /// season results and ranks, the exhibition popup (only with the flag on day 3), then the
        /// banner.
        /// </summary>
        private IEnumerator CheckOfficialLeaguePopup(bool isExhibitionGame, EventBanner banner = null)
        {
            bool isNext = true;

            // Waits one frame before the first popup.
            yield return null;

            if (top.beforeSeasonReward != null)
            {
                if (top.beforeSeasonReward.regularGameReport != null)
                {
                    isNext = false;
                    var popup = UIManager.Instance.Popup<OF_RegularRewardPopup>().Open(top.beforeSeasonReward);
                    popup.OnClose = p => { isNext = true; };
                    while (!isNext)
                        yield return null;
                }
                if (top.beforeSeasonReward.postSeasonGameReport != null)
                {
                    isNext = false;
                    var popup = UIManager.Instance.Popup<OF_PostSeasonRewardPopup>().Open(top.beforeSeasonReward);
                    popup.OnClose = p => { isNext = true; };
                    while (!isNext)
                        yield return null;
                }
            }

            // Any non-zero previous league type shows the league start info popup with the whole
            // top data.
            if (top.beforeLeagueType != 0)
            {
                isNext = false;
                var popup = UIManager.Instance.Popup<OF_LeagueStartInfoPopup>().Open(top);
                popup.OnClose = p => { isNext = true; };
                while (!isNext)
                    yield return null;
            }

            // The summary is shared through officialLeagueView, so zeroing it here also affects
            // other readers of that summary.
            if (officialLeagueView.GetOfficialLeagueSummary().initLeaguePoint > 0)
            {
                isNext = false;
                var popup = UIManager.Instance.Popup<OF_GetLPInfoPopup>().Open(officialLeagueView.GetOfficialLeagueSummary().initLeaguePoint);
                // This popup continues the chain from OnOK, not OnClose.
                popup.OnOK = p => { isNext = true; };
                //初期ポイントはポップアップを出す際に　仕様上不必要の為　0に設定して　次回表示されないようにする
                officialLeagueView.GetOfficialLeagueSummary().initLeaguePoint = 0;
                while (!isNext)
                    yield return null;
            }

            if (top.currentSeasonReward != null)
            {
                if (top.currentSeasonReward.regularGameReport != null)
                {
                    isNext = false;
                    // gameDataMap is passed with the report, so this popup sees every day's games,
                    // including the day-3 key that SetDayList may have added as null.
                    var popup = UIManager.Instance.Popup<OF_ReGameRewardPopup>().Open(top.gameDataMap, top.currentSeasonReward.regularGameReport);
                    popup.OnClose = p => { isNext = true; };
                    while (!isNext)
                        yield return null;
                }
                if (top.currentSeasonReward.regularSeasonRankReward != null)
                {
                    isNext = false;
                    // The same popup type serves both rank rewards; the bool is true here for the
                    // regular-season ranking and false below for the post-season ranking.
                    var popup = UIManager.Instance.Popup<OF_AdvanceResultPopup>().Open(top.currentSeasonReward.regularSeasonRankReward, true);
                    popup.OnClose = p => { isNext = true; };
                    while (!isNext)
                        yield return null;
                }
                if (top.currentSeasonReward.topPlayerReward != null)
                {
                    isNext = false;
                    var popup = UIManager.Instance.Popup<OF_TopPlayerResultPopup>().Open(top.currentSeasonReward.topPlayerReward);
                    popup.OnClose = p => { isNext = true; };
                    while (!isNext)
                        yield return null;
                }
                if (top.currentSeasonReward.postSeasonGameReport != null)
                {
                    isNext = false;
                    var popup = UIManager.Instance.Popup<OF_PSGameRewardPopup>().Open(top.currentSeasonReward.postSeasonGameReport);
                    popup.OnClose = p => { isNext = true; };
                    while (!isNext)
                        yield return null;
                }
                if (top.currentSeasonReward.postSeasonRankReward != null)
                {
                    isNext = false;
                    var popup = UIManager.Instance.Popup<OF_AdvanceResultPopup>().Open(top.currentSeasonReward.postSeasonRankReward, false);
                    popup.OnClose = p => { isNext = true; };
                    while (!isNext)
                        yield return null;
                }

                // Team rank changes are only checked inside the current-season block, so they are
                // skipped when currentSeasonReward is null; the regular game report passed with
                // them may itself be null.
                if (top.teamRanks != null)
                {
                    isNext = false;
                    var popup = UIManager.Instance.Popup<OF_RankingChangePopup>().Open(top.teamRanks, top.currentSeasonReward.regularGameReport);
                    popup.OnClose = p => { isNext = true; };
                    while (!isNext)
                        yield return null;
                }
            }

            // プレーオフが終わった後に対抗戦ポップアップを表示する
            // そして対抗戦が終わった後にバナーポップアップを表示する
            if (isExhibitionGame && top.currentDay == 3)
            {
                // If this request fails, yield break ends the whole chain, so the banner popup is
                // skipped too; the finally still clears Loading.
                ExhibitionTop exhibitionTop = null;
                try
                {
                    Loading = true;
                    using (var req = HttpApi.GetOF_ExhibitionGameTop())
                    {
                        while (!req.State.IsFinal())
                            yield return null;
                        if (!req.ResultState.IsOK())
                            yield break;

                        exhibitionTop = HttpApiUtils.GetResponse<ExhibitionTop>(req);
                    }
                }
                finally
                {
                    Loading = false;
                }

                isNext = false;
                // The popup gets the fetched exhibition data together with the league id.
                var popup = UIManager.Instance.Popup<OF_ExhibitionGamePopup>().Open(exhibitionTop, top.leagueId);
                popup.OnClose = p => { isNext = true; };
                while (!isNext)
                    yield return null;
            }

            // The banner comes from the schedule response and is always the last popup.
            if (banner != null)
            {
                isNext = false;
                var popup = UIManager.Instance.Popup<PromotionPopup>().Open(banner);
                popup.OnClose = p => { isNext = true; };
                while (!isNext)
                    yield return null;
            }
        }

        /// <summary>
        /// Guarantees a day-3 key in gameDataMap. A null value stands for "no post-season data":
        /// RenderDayPage then shows the Empty view, GetDayGameResult returns zero counts and
        /// SetLateScheduleScrollIndex returns early. Days 1 and 2 are not padded.
        /// </summary>
        private void SetDayList()
        {
            if (!top.gameDataMap.ContainsKey(3))
                top.gameDataMap.Add(3, null);
        }

        private void RenderTeamData()
        {
            // Texture name comes from the league type's integer value; value 2 loads
            // "league_level_2" from the "common" bundle.
            Find<UITexture>("TeamData/League").mainTexture = SingletonMonoBehaviour<ResourceLoader>.Instance.LoadFrom<Texture>("common", string.Format("league_level_{0}", (int)top.currentLeagueType));
            Find<UILabel>("TeamData/Rank").text = top.rank == 0 ? "1" : top.rank.ToString();//ゲーム終了してない場合はランクは１を表示
            Find<UILabel>("TeamData/Result").Text(Localization.Get("League_progress_text02"), top.win, top.lose, top.draw);
            // Win rate ignores draws: 7 wins, 3 losses, 2 draws gives 7 / 10 = 0.700; with no wins
            // or losses it shows 0 instead of dividing by zero.
            Find<UILabel>("TeamData/Rate").Text(Localization.Get("League_progress_text03"), (top.win + top.lose == 0 ? 0f : (((float)top.win) / ((float)(top.win + top.lose)))).ToString("N3"));
            Find<UILabel>("TeamData/SeasonNum").text = top.season.ToString();

            // The streak label shows only from 3 in a row; 2 or less hides it.
            if (top.streak > 2)
            {
                Find<UILabel>("TeamData/Winning").Text(Localization.Get("LeagueWarSchedule_winning"), top.streak);
                Find("TeamData/Winning").SetActive(true);
            }
            else
            {
                Find("TeamData/Winning").SetActive(false);
            }
        }

        /// <summary>
        /// Shows the list for the selected page and points the shared UIDragScrollView on
        /// "Schedules" at it, so drags anywhere on that area scroll the visible list. On day 3 with
        /// no data, the Empty view replaces the list and the decorative sprite is hidden.
        /// </summary>
        private void RenderDayPage()
        {
            Find<UILabel>("DayPage/Result").text = GetDayGameResult(pageIndex);
            Find<UILabel>("DayPage/Result/Group").text = top.leagueGroup.ToLocalizedString();
            Find("Schedules/REScrollView").SetActive(pageIndex == 1 || pageIndex == 2);
            Find("Schedules/PSScrollView").SetActive(pageIndex == 3);
            if (pageIndex == 1 || pageIndex == 2)
            {
                Find<UIDragScrollView>("Schedules").scrollView = Find<UIScrollView>("Schedules/REScrollView");
                SetScheduleList();
                Find("Schedules/Sprite").SetActive(true);
            }
            else
            {
                Find<UIDragScrollView>("Schedules").scrollView = Find<UIScrollView>("Schedules/PSScrollView");
                Find("Schedules/PSScrollView/Data").SetActive(top.gameDataMap[3] != null);
                Find("Schedules/PSScrollView/Empty").SetActive(top.gameDataMap[3] == null);
                Find("Schedules/Sprite").SetActive(top.gameDataMap[3] != null);

                SetScheduleList();
            }
        }

        /// <summary>
        /// Tallies wins, losses and draws for one day from the player's own finished, non-cancelled
        /// games only. homeAway 0 means the player is away, so away 5 vs home 3 counts as a win;
        /// otherwise the home score is the player's. A null day returns the same format with 0, 0,
        /// 0.
        /// </summary>
        private string GetDayGameResult(int day)
        {
            string result = string.Format(Localization.Get("League_progress_text02"), 0, 0, 0);
            if (top.gameDataMap[day] == null)
                return result;

            int resultWin = 0;
            int resultLose = 0;
            int resultDraw = 0;

            for (int i = 0; i < top.gameDataMap[day].Count; i++)
            {
                OfficialLeagueGameData gameData = top.gameDataMap[day][i];
                if (gameData.gamesummaries != null)
                {
                    for (int j = 0; j < gameData.gamesummaries.Count; j++)
                    {
                        OfficialLeagueGameSummary gameSummary = gameData.gamesummaries[j];
                        if (gameSummary.endGame && gameSummary.myGame && !gameSummary.canceled)
                        {
                            if (gameSummary.homeAway == 0)
                            {
                                if (gameSummary.awayScore > gameSummary.homeScore)
                                    ++resultWin;
                                else if (gameSummary.awayScore < gameSummary.homeScore)
                                    ++resultLose;
                                else
                                    ++resultDraw;
                            }
                            else
                            {
                                if (gameSummary.awayScore < gameSummary.homeScore)
                                    ++resultWin;
                                else if (gameSummary.awayScore > gameSummary.homeScore)
                                    ++resultLose;
                                else
                                    ++resultDraw;
                            }
                        }
                    }
                }
            }

            return string.Format(Localization.Get("League_progress_text02"), resultWin, resultLose, resultDraw);
        }

        /// <summary>
        /// Hands the day's list to the matching scroll list, then positions it; on day 3 the list
        /// can be null.
        /// </summary>
        private void SetScheduleList()
        {
            if (pageIndex < 3)
                Find<DataHolder>("Schedules/REScrollView/Data").Data = top.gameDataMap[pageIndex];
            else
                Find<DataHolder>("Schedules/PSScrollView/Data").Data = top.gameDataMap[pageIndex];

            SetLateScheduleScrollIndex();
        }

        /// <summary>
        /// Scrolls the list so the latest finished entries are in view and marks the entry after
        /// each finished one as NextMatch. An entry counts as finished when its first summary has
        /// ended; entries with null summaries are skipped. REScrollView is reset first on every
        /// page, day 3 included.
        /// </summary>
        private void SetLateScheduleScrollIndex()
        {
            Find<UIScrollView>("Schedules/REScrollView").ResetPosition();

            List<OfficialLeagueGameData> list = top.gameDataMap[pageIndex];
            int lateIndex = 0;
            int playIndex = 0;
            if (list == null)
                return;

            // The regular-page check uses the previous lateIndex, so lateIndex stops at Count − 3.
            // With 10 entries and 0 to 8 finished, lateIndex reaches 7 and playIndex is 8.
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i].gamesummaries != null && list[i].gamesummaries[0].endGame)
                {
                    if (pageIndex < 3)
                    {
                        if (lateIndex < (list.Count - 3))
                        {
                            lateIndex = i;
                            if ((lateIndex + 1) < list.Count)
                                list[lateIndex + 1].NextMatch = true;
                        }
                        playIndex = i;
                    }
                    else
                    {
                        lateIndex = i;
                        if ((lateIndex + 1) < list.Count)
                            list[lateIndex + 1].NextMatch = true;
                    }
                }
            }

            if (pageIndex < 3)
            {
                // Each entry moves the view 264 units; the example gives 7 × 264 = 1848, and since
                // playIndex 8 ≥ 7 another 68 is added, giving 1916.
                float xIndex = lateIndex * 264f;

                if (playIndex >= (list.Count - 3))
                    xIndex += 68;

                // Moving the transform left and the clip offset right by the same amount scrolls
                // the content while the panel's visible area stays in place.
                Find<Transform>("Schedules/REScrollView").localPosition = new Vector3(-xIndex, 0, 0);
                Find<UIPanel>("Schedules/REScrollView").clipOffset = new Vector2(xIndex, 0);
            }
            else
            {
                Vector2 screenSize = NGUITools.screenSize;
                // Screen width scaled to a 1280-unit height; 1920×1080 gives ceil(1920 × 1280 /
                // 1080) = 2276.
                int screenWidthFixValue = Mathf.CeilToInt(screenSize.x * 1280 / screenSize.y);
                //スクロールビュー初期化　
                if (Find<UIPanel>("Schedules/PSScrollView").baseClipRegion.z < screenWidthFixValue)
                {
                    // When the clip region is narrower than that width, the post-season list is
                    // centred and dragging turns off if the content fits.
                    Find<Transform>("Schedules/PSScrollView").localPosition = Vector3.zero;
                    Find<UIPanel>("Schedules/PSScrollView").clipOffset = Vector2.zero;
                    Find<UIScrollView>("Schedules/PSScrollView").disableDragIfFits = true;
                }
                else
                {
                    // Otherwise lateIndex is the last finished day-3 entry: 0 nudges the list 34
                    // units right, 1 centres it, and any higher index nudges it 34 units left,
                    // with the clip offset moved the opposite way.
                    if (lateIndex != 1)
                    {
                        Find<Transform>("Schedules/PSScrollView").localPosition = new Vector3((lateIndex == 0 ? 34 : -34), 0, 0);
                        Find<UIPanel>("Schedules/PSScrollView").clipOffset = new Vector2((lateIndex == 0 ? -34 : 34), 0);
                    }
                    else
                    {
                        Find<Transform>("Schedules/PSScrollView").localPosition = Vector3.zero;
                        Find<UIPanel>("Schedules/PSScrollView").clipOffset = Vector2.zero;
                    }
                    Find<UIScrollView>("Schedules/PSScrollView").disableDragIfFits = false;
                }
            }
        }

        /// <summary>
        /// Both handlers read DataHolder.Data when clicked, so a reused row acts on its current
        /// data; the `as` cast yields null for data of another type.
        /// </summary>
        private void OnCreateSchedule(GameObject go)
        {
            EventDelegate.Add(UIUtils.Find<UIButton>(go, "OverViewBtn").onClick, () =>
                { OnClickScheduleOverViewBtn(go.GetComponent<DataHolder>().Data as OfficialLeagueGameData);});

            EventDelegate.Add(UIUtils.Find<UIButton>(go, "ResultBtn").onClick, () =>
                { OnClickScheduleResultBtn(go.GetComponent<DataHolder>().Data as OfficialLeagueGameData);});
        }

        /// <summary>
        /// Each post-season row has three series groups, each with its own buttons, and all of them
        /// route to the same two handlers.
        /// </summary>
        private void OnCreatePSSchedule(GameObject go)
        {
            EventDelegate.Add(UIUtils.Find<UIButton>(go, "SubPlayOff/OverViewBtn").onClick, () =>
                { OnClickScheduleOverViewBtn(go.GetComponent<DataHolder>().Data as OfficialLeagueGameData); });

            EventDelegate.Add(UIUtils.Find<UIButton>(go, "SubPlayOff/ResultBtn").onClick, () =>
                { OnClickScheduleResultBtn(go.GetComponent<DataHolder>().Data as OfficialLeagueGameData); });

            EventDelegate.Add(UIUtils.Find<UIButton>(go, "PlayOff/OverViewBtn").onClick, () =>
                { OnClickScheduleOverViewBtn(go.GetComponent<DataHolder>().Data as OfficialLeagueGameData); });

            EventDelegate.Add(UIUtils.Find<UIButton>(go, "PlayOff/ResultBtn").onClick, () =>
                { OnClickScheduleResultBtn(go.GetComponent<DataHolder>().Data as OfficialLeagueGameData); });

            EventDelegate.Add(UIUtils.Find<UIButton>(go, "JapanSeries/OverViewBtn").onClick, () =>
                { OnClickScheduleOverViewBtn(go.GetComponent<DataHolder>().Data as OfficialLeagueGameData); });

            EventDelegate.Add(UIUtils.Find<UIButton>(go, "JapanSeries/ResultBtn").onClick, () =>
                { OnClickScheduleResultBtn(go.GetComponent<DataHolder>().Data as OfficialLeagueGameData); });
        }

        private string GetScheduleStartTime(int hour, int minute)
        {
            // Pads to two digits, so 9 and 5 give "09:05".
            return string.Format("{0:D2}:{1:D2}", hour, minute);
        }

        /// <summary>
        /// Draws one regular-season row made of two series against different opponents: summaries
        /// 0–2 are the first series and 3 onward the second, so at least four summaries are needed.
        /// The row counts as finished only when its last summary has ended, which turns the glow
        /// green instead of yellow.
        /// </summary>
        private void OnRenderSchedule(GameObject go, object value)
        {
            OfficialLeagueGameData schedule = (OfficialLeagueGameData)value;
            bool isEnd = schedule.gamesummaries[schedule.gamesummaries.Count - 1].endGame;

            UIUtils.Find<UILabel>(go, "Time").text = GetScheduleStartTime(schedule.hour, schedule.minute);
            UIUtils.Find<UISprite>(go, "ResultGlow").color = isEnd ? new Color32(0x38, 0xFF, 0, 0xFF) : new Color32(0xFF, 0xF6, 0, 0xFF);

            SpriteStyles.LargeTeamLogo(UIUtils.Find<UISprite>(go, "FirstGame/Logo"),
                schedule.gamesummaries[0].opponentTeamOrigin, new Vector3(0.4f, 0.4f));
            UIUtils.Find<UILabel>(go, "FirstGame/TeamName").text = schedule.gamesummaries[0].opponentTeamName;
            // homeAway 0 means the player is away, matching GetDayGameResult and RenderGame.
            UIUtils.Find<UISprite>(go, "FirstGame/HA").spriteName = schedule.gamesummaries[0].homeAway == 0 ? "away_japan_icon" : "home_japan_icon";
            // "N0" adds thousands separators with no decimals.
            UIUtils.Find<UILabel>(go, "FirstGame/TP").text = schedule.gamesummaries[0].TP_Other.ToString("N0");
            UIUtils.Find<UILabel>(go, "FirstGame/Rank").Text(Localization.Get("ranking_battle_common_text01"), schedule.gamesummaries[0].Rank_Other);

            SpriteStyles.LargeTeamLogo(UIUtils.Find<UISprite>(go, "SecondGame/Logo"),
                schedule.gamesummaries[3].opponentTeamOrigin, new Vector3(0.4f, 0.4f));
            UIUtils.Find<UILabel>(go, "SecondGame/TeamName").text = schedule.gamesummaries[3].opponentTeamName;
            UIUtils.Find<UISprite>(go, "SecondGame/HA").spriteName = schedule.gamesummaries[3].homeAway == 0 ? "away_japan_icon" : "home_japan_icon";
            UIUtils.Find<UILabel>(go, "SecondGame/TP").text = schedule.gamesummaries[3].TP_Other.ToString("N0");
            UIUtils.Find<UILabel>(go, "SecondGame/Rank").Text(Localization.Get("ranking_battle_common_text01"), schedule.gamesummaries[3].Rank_Other);

            UIUtils.Find<UILabel>(go, "Round").text = string.Format("R{0}", schedule.round);

            UIUtils.Find(go, "FirstGame/TightMatch").SetActive(schedule.gamesummaries[0].tightMatch);
            UIUtils.Find(go, "SecondGame/TightMatch").SetActive(schedule.gamesummaries[3].tightMatch);

            UIUtils.Find(go, "FirstGame/MyOperation").SetActive(schedule.gamesummaries[0].Tactics_Home.Count > 0);
            UIUtils.Find(go, "FirstGame/OtherOperation").SetActive(schedule.gamesummaries[0].Tactics_Away.Count > 0);
            UIUtils.Find(go, "SecondGame/MyOperation").SetActive(schedule.gamesummaries[3].Tactics_Home.Count > 0);
            UIUtils.Find(go, "SecondGame/OtherOperation").SetActive(schedule.gamesummaries[3].Tactics_Away.Count > 0);

            UIUtils.Find(go, "NormalIcon").SetActive(!schedule.gamesummaries[0].interLeagueGame);
            UIUtils.Find(go, "InterLeagueIcon").SetActive(schedule.gamesummaries[0].interLeagueGame);

            // 確認ボタンを表示したら詳細ボタンを止める。またはその逆に。
            UIUtils.Find(go, "OverViewBtn").SetActive(!isEnd);
            UIUtils.Find(go, "ResultBtn").SetActive(isEnd);

            RenderRound(go, schedule);
        }

        /// <summary>
        /// Builds seven empty, unfinished summaries marked isTempData, with every team id 0, and
        /// stores them on index 2 of the day-3 list, whichever row triggered it. Later renders of
        /// that entry then take the placeholder branch again, and SetGameButton disables its
        /// overview button.
        /// </summary>
        private void CreateJSTempRound()
        {
            List<OfficialLeagueGameSummary> tempJSList = new List<OfficialLeagueGameSummary>();

            for (int count = 0; count < 7; count++)
            {
                OfficialLeagueGameSummary J_temp = new OfficialLeagueGameSummary();
                J_temp.awayTeamId = 0;
                J_temp.homeTeamId = 0;
                J_temp.opponentTeamId = 0;
                J_temp.endGame = false;
                J_temp.isTempData = true;
                tempJSList.Add(J_temp);
            }

            top.gameDataMap[3][2].gamesummaries = tempJSList;
        }

        /// <summary>
        /// isAway picks the "Away" or "Home" child names, so the paths become e.g.
        /// "OtherGame/AwayLogo"; the unknown emblem is scaled to 0.7 and the name comes from the
        /// localisation key.
        /// </summary>
        private void RenderOtherNoneRoundLogo(GameObject go, bool isAway, string localText)
        {
            string teamName = isAway ? "Away" : "Home";

            UIUtils.Find<UISprite>(go, "OtherGame/{0}Logo", teamName).spriteName = "Emblem_unknown";
            UIUtils.Find<Transform>(go, "OtherGame/{0}Logo", teamName).localScale = new Vector3(0.7f, 0.7f, 1.0f);

            UIUtils.Find<UILabel>(go, "OtherGame/{0}TeamName", teamName).text = Localization.Get(localText);
        }

        /// <summary>
        /// Draws one post-season row in one of three ways. Missing or placeholder summaries show
        /// both sides as unknown. The player's own series shows the MyGame panel, where opponent id
        /// 0 means the opponent is not yet decided. Any other series shows both teams, each either
        /// unknown or with logo and shortened name. Afterwards a Japan Series the player has
        /// finished gets the final badge, and every other row goes through RenderRound.
        /// </summary>
        private void OnRenderPSSchedule(GameObject go, object value)
        {
            OfficialLeagueGameData schedule = (OfficialLeagueGameData)value;
            UIUtils.Find<UILabel>(go, "Time").text = GetScheduleStartTime(schedule.hour, schedule.minute);
            if (schedule.gamesummaries == null || schedule.gamesummaries[0].isTempData)
            {
                RenderOtherNoneRoundLogo(go, true, "League_progress_text13");
                RenderOtherNoneRoundLogo(go, false, "League_progress_text13");

                UIUtils.Find<UISprite>(go, "ResultGlow").color = Color.white;
                UIUtils.Find(go, "OtherGame/NoneGame").SetActive(true);
                UIUtils.Find(go, "MyGame").SetActive(false);
                UIUtils.Find(go, "OtherGame").SetActive(true);
                // Called while rendering, so it changes the shared day-3 data.
                CreateJSTempRound();
            }
            else
            {
                bool isEnd = schedule.gamesummaries[schedule.gamesummaries.Count - 1].endGame;

                if (schedule.gamesummaries[0].myGame)
                {
                    UIUtils.Find<UISprite>(go, "ResultGlow").color = isEnd ? new Color32(0x38, 0xFF, 0, 0xFF) : new Color32(0xFF, 0xF6, 0, 0xFF);
                    // Opponent id 0 replaces the logo, name and TP with the unknown emblem, the
                    // text11 label and a hidden TP label.
                    if (schedule.gamesummaries[0].opponentTeamId == 0)
                        UIUtils.Find<UISprite>(go, "MyGame/Logo").spriteName = "Emblem_unknown";
                    else
                        SpriteStyles.LargeTeamLogo(UIUtils.Find<UISprite>(go, "MyGame/Logo"),
                            schedule.gamesummaries[0].opponentTeamOrigin, new Vector3(0.4f, 0.4f));
                    UIUtils.Find<UILabel>(go, "MyGame/TeamName").text = schedule.gamesummaries[0].opponentTeamId == 0 ?
                        Localization.Get("League_progress_text11") : schedule.gamesummaries[0].opponentTeamName;
                    UIUtils.Find<UISprite>(go, "MyGame/HA").spriteName = schedule.gamesummaries[0].homeAway == 0 ? "away_japan_icon" : "home_japan_icon";
                    if (schedule.gamesummaries[0].opponentTeamId != 0)
                    {
                        UIUtils.Find<UILabel>(go, "MyGame/TP").text = schedule.gamesummaries[0].TP_Other.ToString("N0");
                        UIUtils.Find(go, "MyGame/TP").SetActive(true);
                    }
                    else
                    {
                        UIUtils.Find(go, "MyGame/TP").SetActive(false);
                    }
                    UIUtils.Find(go, "MyGame/MyOperation").SetActive(schedule.gamesummaries[0].Tactics_Home.Count > 0);
                    UIUtils.Find(go, "MyGame/OtherOperation").SetActive(schedule.gamesummaries[0].Tactics_Away.Count > 0);
                }
                else
                {
                    UIUtils.Find<UISprite>(go, "ResultGlow").color = Color.white;
                    if (schedule.gamesummaries[0].awayTeamId == 0)
                    {
                        RenderOtherNoneRoundLogo(go, true, "League_progress_text11");
                    }
                    else
                    {
                        SpriteStyles.LargeTeamLogo(UIUtils.Find<UISprite>(go, "OtherGame/AwayLogo"),
                               schedule.gamesummaries[0].awayTeamOrigin, new Vector3(0.33f, 0.33f));
                        // Names longer than four characters are cut to fit, see
                        // GetLongToShortName.
                        UIUtils.Find<UILabel>(go, "OtherGame/AwayTeamName").text = GetLongToShortName(schedule.gamesummaries[0].awayTeamName);
                    }

                    if (schedule.gamesummaries[0].homeTeamId == 0)
                    {
                        RenderOtherNoneRoundLogo(go, false, "League_progress_text11");
                    }
                    else
                    {
                        SpriteStyles.LargeTeamLogo(UIUtils.Find<UISprite>(go, "OtherGame/HomeLogo"),
                               schedule.gamesummaries[0].homeTeamOrigin, new Vector3(0.33f, 0.33f));
                        UIUtils.Find<UILabel>(go, "OtherGame/HomeTeamName").text = GetLongToShortName(schedule.gamesummaries[0].homeTeamName);
                    }
                }

                // Exactly one of the two panels is visible, chosen by whether the first summary is
                // the player's game.
                UIUtils.Find(go, "MyGame").SetActive(schedule.gamesummaries[0].myGame);
                UIUtils.Find(go, "OtherGame").SetActive(!schedule.gamesummaries[0].myGame);
            }

            if (schedule.series == OfficialLeagueSeries.JS)
            {
                // A finished Japan Series of the player's own gets the badge instead of
                // RenderRound, so its rounds and Disable overlay are not redrawn here.
                if (schedule.gamesummaries[schedule.gamesummaries.Count - 1].endGame && schedule.gamesummaries[0].myGame)
                {
                    CheckMyFinalBadge(go, schedule);
                }
                else
                {
                    RenderRound(go, schedule);
                }
            }
            else
            {
                RenderRound(go, schedule);
            }
        }

        /// <summary>
        /// jsVictory picks the first-place or second-place badge and its matching effect; the
        /// JapanSeries group and badge are then forced visible and its buttons set for a finished
        /// series.
        /// </summary>
        private void CheckMyFinalBadge(GameObject go, OfficialLeagueGameData schedule)
        {
            if (top.jsVictory)
            {
                UIUtils.Find<UITexture>(go, "JapanSeries/BadgeBg/Badge").mainTexture = SingletonMonoBehaviour<ResourceLoader>.Instance.LoadFrom<Texture>("common", "js_firstplace_badge");
            }
            else
            {
                UIUtils.Find<UITexture>(go, "JapanSeries/BadgeBg/Badge").mainTexture = SingletonMonoBehaviour<ResourceLoader>.Instance.LoadFrom<Texture>("common", "js_secondplace_badge");
            }

            UIUtils.Find(go, "JapanSeries/BadgeBg/FinalEffect").SetActive(top.jsVictory);
            UIUtils.Find(go, "JapanSeries/BadgeBg/SecondEffect").SetActive(!top.jsVictory);
            UIUtils.Find(go, "JapanSeries").SetActive(true);
            UIUtils.Find(go, "JapanSeries/BadgeBg").SetActive(true);

            SetGameButton(UIUtils.Find(go, "JapanSeries"), schedule);
        }

        /// <summary>
        /// Regular rows: both Disable overlays stay on until the last summary ends, and summaries
        /// 0–2 fill FirstGame/Round1–3 while later ones fill SecondGame from Round4 on. Post-season
        /// rows: all three series groups are hidden, then the one matching the series is shown,
        /// where anything other than SPO or PO is treated as the Japan Series.
        /// </summary>
        private void RenderRound(GameObject go, OfficialLeagueGameData schedule)
        {
            string name = string.Empty;
            if (schedule.series == OfficialLeagueSeries.REGULAR)
            {
                UIUtils.Find(go, "FirstGame/Disable").SetActive(!schedule.gamesummaries[schedule.gamesummaries.Count - 1].endGame);
                UIUtils.Find(go, "SecondGame/Disable").SetActive(!schedule.gamesummaries[schedule.gamesummaries.Count - 1].endGame);
            }
            else
            {
                UIUtils.Find(go, "SubPlayOff").SetActive(false);
                UIUtils.Find(go, "PlayOff").SetActive(false);
                UIUtils.Find(go, "JapanSeries").SetActive(false);

                if (schedule.series == OfficialLeagueSeries.SPO)
                {
                    name = "SubPlayOff";
                    UIUtils.Find(go, "SubPlayOff").SetActive(true);
                }
                else if (schedule.series == OfficialLeagueSeries.PO)
                {
                    name = "PlayOff";
                    UIUtils.Find(go, "PlayOff").SetActive(true);
                }
                else
                {
                    name = "JapanSeries";
                    UIUtils.Find(go, "JapanSeries").SetActive(true);
                }

                UIUtils.Find(go, "{0}/Disable", name).SetActive(!schedule.gamesummaries[schedule.gamesummaries.Count - 1].endGame);
                SetGameButton(UIUtils.Find(go, "{0}", name), schedule);
            }

            int resultWin = 0;
            int resultLose = 0;

            for (int i = 0; i < schedule.gamesummaries.Count; ++i)
            {
                if (schedule.series == OfficialLeagueSeries.REGULAR)
                {
                    RenderGame(UIUtils.Find(go, "{0}/Round{1}", i < 3 ? "FirstGame" : "SecondGame", i + 1), schedule.gamesummaries[i]);
                }
                else
                {
                    // Post-season wins are counted by score side only, away above home as a win
                    // and home above away as a loss; ties and unplayed games add nothing.
                    if (schedule.gamesummaries[i].awayScore > schedule.gamesummaries[i].homeScore)
                        ++resultWin;
                    else if (schedule.gamesummaries[i].awayScore < schedule.gamesummaries[i].homeScore)
                        ++resultLose;

                    RenderGame(UIUtils.Find(go, "{0}/Round{1}", name, i + 1), schedule.gamesummaries[i], true);
                    // Shows home-side wins then away-side wins, e.g. away 2 wins and home 1 gives
                    // "1 - 2"; it is rewritten every pass, so the last pass holds the full tally.
                    UIUtils.Find<UILabel>(go, "OtherGame/SetScore", name).Text("{0} - {1}", resultLose, resultWin);
                }
            }
        }

        /// <summary>
        /// Placeholder or missing data shows a disabled overview button and no result button.
        /// Otherwise the overview is enabled only for the player's own series with a known
        /// opponent, and the overview and result buttons swap once the last summary ends.
        /// </summary>
        private void SetGameButton(GameObject seriesObj, OfficialLeagueGameData schedule)
        {
            if (schedule.gamesummaries == null || schedule.gamesummaries[0].isTempData)
            {
                UIUtils.Find(seriesObj, "OverViewBtn").SetActive(true);
                UIUtils.Find(seriesObj, "ResultBtn").SetActive(false);
                UIUtils.Find<UIButton>(seriesObj, "OverViewBtn").isEnabled = false;
            }
            else
            {
                bool isEnd = schedule.gamesummaries[schedule.gamesummaries.Count - 1].endGame;
                if (schedule.gamesummaries[0].myGame)
                {
                    UIUtils.Find<UICustomButton>(seriesObj, "OverViewBtn").isEnabled = schedule.gamesummaries[0].opponentTeamId != 0;
                }
                else
                {
                    UIUtils.Find<UICustomButton>(seriesObj, "OverViewBtn").isEnabled = false;
                }

                UIUtils.Find(seriesObj, "OverViewBtn").SetActive(!isEnd);
                UIUtils.Find(seriesObj, "ResultBtn").SetActive(isEnd);
            }
        }

        /// <summary>
        /// Sets one round cell to cancelled, finished or pending. For finished games result is 1,
        /// −1 or 0 from the player's side: with homeAway 0 (away) a higher away score is a win,
        /// otherwise a higher home score is. The frame shows on a win or draw, and the
        /// win/lose/draw icon only on the player's own games.
        /// </summary>
        private void RenderGame(GameObject gameObj, OfficialLeagueGameSummary summary, bool isPostSeason = false)
        {
            string spriteName = string.Empty;
            int result = 0;

            //進行ステタスを確認
            if (summary.canceled)
            {
                // Cancelled rounds clear both scores and show only the cancelled marker.
                UIUtils.Find<UILabel>(gameObj, "MineORHomeScore").text = string.Empty;
                UIUtils.Find<UILabel>(gameObj, "EnemyORAwayScore").text = string.Empty;
                UIUtils.Find(gameObj, "Result_Frame").SetActive(false);
                UIUtils.Find(gameObj, "Result").SetActive(false);
                UIUtils.Find(gameObj, "RoundNum").SetActive(false);
                UIUtils.Find(gameObj, "Canceled").SetActive(true);
            }
            else if (summary.endGame)
            {
                if (summary.homeAway == 0)
                {
                    if (summary.awayScore > summary.homeScore)
                        result = 1;
                    else if (summary.awayScore < summary.homeScore)
                        result = -1;
                    else
                        result = 0;
                }
                else
                {
                    if (summary.awayScore > summary.homeScore)
                        result = -1;
                    else if (summary.awayScore < summary.homeScore)
                        result = 1;
                    else
                        result = 0;
                }

                //勝敗に応じて　マーク付け
                if (result == 1)
                    spriteName = "round_win_icon";
                else if (result == -1)
                    spriteName = "round_lose_icon";
                else
                    spriteName = "round_draw_icon";


                UIUtils.Find<UILabel>(gameObj, "RoundNum").text = summary.round.ToString();
                UIUtils.Find<UILabel>(gameObj, "MineORHomeScore").text = summary.MineORHomeScore.ToString();
                UIUtils.Find<UILabel>(gameObj, "EnemyORAwayScore").text = summary.EnemyORAwayScore.ToString();
                UIUtils.Find(gameObj, "Result_Frame").SetActive(result == 1 || result == 0);
                UIUtils.Find<UISprite>(gameObj, "Result").spriteName = spriteName;
                UIUtils.Find(gameObj, "Result").SetActive(summary.myGame);
                UIUtils.Find(gameObj, "RoundNum").SetActive(true);
                UIUtils.Find(gameObj, "Canceled").SetActive(false);
            }
            else
            {
                // Pending rounds clear every score and marker.
                UIUtils.Find<UILabel>(gameObj, "MineORHomeScore").text = string.Empty;
                UIUtils.Find<UILabel>(gameObj, "EnemyORAwayScore").text = string.Empty;
                UIUtils.Find(gameObj, "Result_Frame").SetActive(false);
                UIUtils.Find(gameObj, "Result").SetActive(false);
                UIUtils.Find(gameObj, "RoundNum").SetActive(false);
                UIUtils.Find(gameObj, "Canceled").SetActive(false);
            }
        }

        /// <summary>
        /// Names over four characters keep the first four plus "..": "Abcdefg" becomes "Abcd..",
        /// while a name of exactly four stays whole.
        /// </summary>
        private string GetLongToShortName(string teamName)
        {
            string result = string.Empty;
            if (teamName.Length > 4)
            {
                for (int i = 0; i < 4; i++)
                {
                    result += teamName[i];
                }

                result += "..";
            }
            else
            {
                result = teamName;
            }

            return result;
        }

        private void OnClickScheduleResultBtn(OfficialLeagueGameData gameData)
        {
            // Opens the result popup for the clicked entry; the button is visible only once the
            // entry's last game has ended.
            OF_GameResultPopup.Open(gameData);
        }

        private void OnClickScheduleOverViewBtn(OfficialLeagueGameData gameData)
        {
            //詳細画面へ遷移する
            officialLeagueView.UpdateNextPage(OfficialLeaguePage.OVERVIEW, gameData);
        }

        /// <summary>
        /// Switches the visible day, redraws it, then highlights only the pressed day button. The
        /// exhibition area is hidden on pages 1 and 2; on page 3 its button is enabled only when
        /// the league's current day is 3.
        /// </summary>
        private void OnClickDayBtn(int day)
        {
            pageIndex = day;
            RenderDayPage();
            SetExhibitionGameBtn(pageIndex != 3, top.currentDay == 3);

            for (int i = 0; i < 3; i++)
                SetDayButton(Find<UIButton>("DayPage/DayBtn/DayBtn_{0}", i + 1), (i + 1) == day);
        }

        private void SetDayButton(UIButton button, bool isEnable)
        {
            // The pressed sprite is set both as the current sprite and as normalSprite so the
            // selected day stays highlighted after hover and press states reset.
            button.GetComponent<UISprite>().spriteName = isEnable ? "btnLeagueWar_A_Prs" : "btnLeagueWar_A_Nor";
            button.normalSprite = isEnable ? "btnLeagueWar_A_Prs" : "btnLeagueWar_A_Nor";
        }

        /// <summary>
        /// When not hidden, the badge is shown exactly while the exhibition button is disabled.
        /// </summary>
        private void SetExhibitionGameBtn(bool isHide, bool isEnable)
        {
            Find("Buttons/ExhibitionGameBtnArea").SetActive(!isHide);
            if (isHide)
                return;

            Find<UIButton>("Buttons/ExhibitionGameBtnArea/ExhibitionGameBtn").isEnabled = isEnable;
            Find("Buttons/ExhibitionGameBtnArea/Badge").SetActive(!isEnable);
        }

        private void OnClickExhibitionGameBtn()
        {
            // Opens the exhibition popup by league id alone, unlike the popup chain, which also
            // passes fetched data.
            OF_ExhibitionGamePopup.Open(top.leagueId);
        }

        private void OnPressExhibitionHelpbtn(GameObject go, bool isPressed)
        {
            // The tooltip lasts only while the help button is held down and closes on release.
            if (isPressed)
                UIManager.Instance.Popup<Tooltip_MessagePopup>().Open(Localization.Get("LeagueExhibitionGamePop_Tip_Text01"), Localization.Get("LeagueExhibitionGamePop_Tip_Text02"));
            else
                UIManager.Instance.Popup<Tooltip_MessagePopup>().Close();
        }

        private void OnClickBridgeBtn()
        {
            // Asks the parent view to switch to the lobby page.
            officialLeagueView.UpdateNextPage(OfficialLeaguePage.LOBBY);
        }

        private void OnClick_BackBtn()
        {
            officialLeagueView.GotoPrevState();
        }

        private void OnClick_StandingBtn()
        {
            // The standings popup reads the league type and group from the parent view's summary,
            // not from `top`.
            OF_StandingPopup.Open(officialLeagueView.GetOfficialLeagueType(), officialLeagueView.GetOfficialLeagueSummary().officialLeagueGroup);
        }

        private void OnClick_OrderRecordBtn()
        {
            OF_OrderRecordPopup.Open();
        }

        private void OnClick_PvpOrderBtn()
        {
            // If NPBUIManager.RemoveEventLineup returns true for this handler, the lineup view is
            // not opened on this click.
            if (NPBUIManager.Instance.RemoveEventLineup(OnClick_PvpOrderBtn))
                return;

            // Opens the lineup editor for the official league on the fielder tab, with the
            // official league as its previous state.
            LineupView.ShowLineup(LineupType.OFFICIAL_LEAGUE, LineupPrevState.OfficialLeague, LineupView_Lineup.Tab.Fielder);
        }
        /// <summary>
        /// Only deactivates the GameObject; coroutines started on UIManager, such as the popup
        /// chain, keep running.
        /// </summary>
        public void Hide()
        {
            this.gameObject.SetActive(false);
        }
    }
}
