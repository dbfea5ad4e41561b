/*
 * Drives the national battle screen. It fetches the player's battle state from the server and
 * picks an opening path. A player with no state sees the intro, a player with a pending match goes
 * straight to game-ready, and any other player sees reward popups and a rise or fall animation
 * before one of the sub-views appears. The field nationalBattleTop holds the latest server state,
 * and the popup, animation and lobby steps read it, so it must be set before they run. Sub-views
 * call back in through JoinNationalBattle, SearchingPlayer and PlayNextPage, and each page switch
 * hides the sub-views while the map animation view stays up behind them.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Valvador;

namespace BRIDEREN
{
    public class NationalBattleView : Valvador.UIView
    {
        /// <summary>
        /// Selects the branch taken in PlayMapAnimation: only UP and DOWN use the finish callback,
        /// and only INTRO and JOIN wait a fixed time before opening a page.
        /// </summary>
        private enum MapAnimationType
        {
            INTRO,
            JOIN,
            DEFAULT,
            UP,
            DOWN
        }

        [SerializeField]
        private NationalBattleView_SelectRegion selectRegionView;
        [SerializeField]
        private NationalBattleView_MainLobby mainLobbyView;
        [SerializeField]
        private NationalBattleView_Searching searchingView;
        [SerializeField]
        private NationalBattleView_GameReady gameReadyView;
        [SerializeField]
        private NationalBattleView_MapAnimation mapAnimationView;

        // Temp data for showing searching & gameready
        private NationalBattleTop nationalBattleTop;

        /// <summary>
        /// Written on every page change; it starts at region selection, which the intro branch also
        /// sets itself because SetPage has no case that shows that view.
        /// </summary>
        private NationalBattlePage selectedPage = NationalBattlePage.SELECTREGION;

        /// <summary>
        /// The loading coroutine runs on the UIManager instance, not on this view, while the layer
        /// is shown at once with all sub-views hidden; the content fills in once the request
        /// completes.
        /// </summary>
        public void Show()
        {
            HideAll();
            mapAnimationView.Hide();

            UIManager.Instance.StartCoroutine(PostNationalLeagueTop());

            ShowLayer();
        }

        /// <summary>
        /// Runs once, on the first show, so the map animation view is initialized before any map
        /// animation is played.
        /// </summary>
        protected override void OnFirstShow()
        {
            mapAnimationView.Init();
        }

        protected override void OnShow()
        {
            SoundManager.Instance.PlayBgm(BgmKey, false);
        }

        /// <summary>
        /// Loads the top state and routes to the first page. A null response gets the intro. A
        /// matched player gets the default map, then a second request for the overview, then the
        /// game-ready page. Any other player goes through the loading-parameter and reward checks.
        /// </summary>
        private IEnumerator PostNationalLeagueTop()
        {
            Loading = true;
            yield return null;

            using (HttpRequest req = HttpApi.PostNationalBattleTop())
            {
                // On a request error the custom handler sends the player back to home.
                HttpApiUtils.SetCustomErrorHandler(req, (r) => {
                    NPBUIManager.Instance.GoToHome();
                }, false);
                while (req.State.IsFinal() == false)
                {
                    yield return null;
                }
                // A failed result stops here with only the loading flag cleared, so no sub-view is
                // shown.
                if (req.ResultState.IsOK() == false)
                {

                    Loading = false;
                    yield break;
                }


                // Once the top request succeeds, an empty string is written under a tutorial key
                // built from the user's authId.
                PlayerPrefs.SetString(string.Format("Tutorial_NationalBattle_{0}", CommonData.user.authId), string.Empty);

                mapAnimationView.Show();

                nationalBattleTop = HttpApiUtils.GetResponse<NationalBattleTop>(req);

                // Without server state there is no prefecture or level to place the map with, so
                // the intro uses fixed ones.
                if (nationalBattleTop == null)
                {
                    StartCoroutine(PlayMapAnimation(MapAnimationType.INTRO, Prefecture.AICHIKEN, NationalBattleLevel.EAST_WEST_1));
                }
                else
                {
                    mapAnimationView.InitPrefecture(nationalBattleTop.prefecture);

                    // The map is placed before the overview request, so it is already set while
                    // that request is pending; if the overview request fails, the screen keeps the
                    // map but opens no page.
                    if (nationalBattleTop.matched)
                    {
                        StartCoroutine(PlayMapAnimation(MapAnimationType.DEFAULT, nationalBattleTop.prefecture, nationalBattleTop.level));

                        using (HttpRequest overviewReq = HttpApi.GetNationalBattleOverview())
                        {
                            while (overviewReq.State.IsFinal() == false)
                            {
                                yield return null;
                            }
                            if (overviewReq.ResultState.IsOK() == false)
                            {
                                Loading = false;
                                yield break;
                            }
                            NationalBattleOverview overview = HttpApiUtils.GetResponse<NationalBattleOverview>(overviewReq);
                            SetPage(NationalBattlePage.GAMEREADY, overview);
                        }
                    }
                    else
                    {
                        CheckNationalBattleLoadingParam(nationalBattleTop);
                    }
                }
            }

            Loading = false;
        }

        /// <summary>
        /// Reads the level change stored in the shared game data. If the before and after levels
        /// differ, the rise or fall animation plays instead of the reward popups; otherwise the
        /// popups are checked as usual.
        /// </summary>
        private void CheckNationalBattleLoadingParam(NationalBattleTop nationalBattleTop)
        {
            if (CommonData.gameData.nationalBattleLoadingParam != null)
            {
                if (CommonData.gameData.nationalBattleLoadingParam.beforeLevel.Equals(CommonData.gameData.nationalBattleLoadingParam.afterLevel) == false)
                {
                    CheckPlayUpDownMapAnimation(CommonData.gameData.nationalBattleLoadingParam.beforeLevel, CommonData.gameData.nationalBattleLoadingParam.afterLevel);
                }
                else
                {
                    StartCoroutine(CheckNationBattlePopup());
                }

                // Cleared after use so that a later Show does not replay the same level change.
                CommonData.gameData.nationalBattleLoadingParam = null;
            }
            else
            {
                StartCoroutine(CheckNationBattlePopup());
            }
        }

        /// <summary>
        /// Shows up to two popups in order, each awaited until closed: last season's rank reward,
        /// then this season's starting level. With only the first, the lobby opens after it closes.
        /// With the second, its before and current levels decide the map animation. With neither,
        /// the default map and the lobby open at once.
        /// </summary>
        private IEnumerator CheckNationBattlePopup()
        {
            if (nationalBattleTop.beforeSeasonTotalRankReward != null || nationalBattleTop.currentSeasonStartLevelReward != null)
            {
                if (nationalBattleTop.beforeSeasonTotalRankReward != null)
                {
                    bool isNext = false;
                    // isNext is set by the popup's close callback, and the loop below polls it
                    // once per frame until then.
                    PopupState beforeSeasonPopup = UIManager.Instance.Popup<NB_WeeklyRewardPopup>().Open(nationalBattleTop.beforeSeasonTotalRankReward);
                    beforeSeasonPopup.OnClose = (p) => { isNext = true; };
                    while (isNext == false)
                    {
                        yield return null;
                    }

                    if (nationalBattleTop.currentSeasonStartLevelReward == null)
                    {
                        StartCoroutine(PlayMapAnimation(MapAnimationType.DEFAULT, nationalBattleTop.prefecture, nationalBattleTop.level));
                        SetPage(NationalBattlePage.MAINLOBBY);
                    }
                }

                if (nationalBattleTop.currentSeasonStartLevelReward != null)
                {
                    bool isNext = false;
                    PopupState currentSeasonPopup = UIManager.Instance.Popup<NB_ThisWeekLeagueLevelPopup>().Open(nationalBattleTop.currentSeasonStartLevelReward, nationalBattleTop.prefecture);
                    currentSeasonPopup.OnClose = (p) => { isNext = true; };
                    while (isNext == false)
                    {
                        yield return null;
                    }

                    CheckPlayUpDownMapAnimation(nationalBattleTop.currentSeasonStartLevelReward.beforeSeasonLevel, nationalBattleTop.currentSeasonStartLevelReward.level);
                }
            }
            else
            {
                StartCoroutine(PlayMapAnimation(MapAnimationType.DEFAULT, nationalBattleTop.prefecture, nationalBattleTop.level));
                SetPage(NationalBattlePage.MAINLOBBY);
            }
        }

        /// <summary>
        /// Picks the map animation for a move from beforeLevel to currentLevel. When
        /// IsPlayDownUpAnimation allows it, the map is first placed at beforeLevel and then
        /// animated, and the sign of the boundary-number difference picks the direction. For
        /// example, a boundary of 3 before and 4 now gives 4 - 3 = 1 &gt; 0, which plays DOWN.
        /// Otherwise the map is placed at the stored level and the lobby opens at once.
        /// </summary>
        private void CheckPlayUpDownMapAnimation(NationalBattleLevel beforeLevel, NationalBattleLevel currentLevel)
        {
            int beforeBoundaryNum = (int)beforeLevel;
            int currentBoundaryNum = (int)currentLevel;

            int distance = beforeBoundaryNum - currentBoundaryNum;

            if (NationalBattleLevelUtils.IsPlayDownUpAnimation(currentLevel, beforeLevel) == true)
            {
                // The DEFAULT branch of PlayMapAnimation has no yield, so StartCoroutine applies
                // this placement synchronously, ahead of the lift or descent started next.
                StartCoroutine(PlayMapAnimation(MapAnimationType.DEFAULT, nationalBattleTop.prefecture, beforeLevel));

                if (currentLevel.GetBoundaryNum() - beforeLevel.GetBoundaryNum() > 0)
                {
                    StartCoroutine(PlayMapAnimation(MapAnimationType.DOWN, nationalBattleTop.prefecture, beforeLevel, () =>
                    {
                        SetPage(NationalBattlePage.MAINLOBBY);
                    }));
                }
                else
                {
                    StartCoroutine(PlayMapAnimation(MapAnimationType.UP, nationalBattleTop.prefecture, beforeLevel, () =>
                    {
                        // After a lift to EAST_WEST_5 or NATIONAL_5, a tutorial flag is set on
                        // nationalBattleTop unless the per-user key already holds the user's
                        // authId; the lobby gets that object when SetPage opens it.
                        if (currentLevel.Equals(NationalBattleLevel.EAST_WEST_5))
                        {
                            // 현재동서5 < 초기동서5 튜토리얼 완료
                            if (PlayerPrefs.GetString(string.Format("Tutorial_NB_EastWest_{0}", CommonData.user.authId), string.Empty) != CommonData.user.authId)
                            {
                                nationalBattleTop.isShowEastWestTutorial = true;
                            }
                        }
                        else if (currentLevel.Equals(NationalBattleLevel.NATIONAL_5))
                        {
                            // 현재전국5 < 초기전국5 튜토리얼 완료
                            if (PlayerPrefs.GetString(string.Format("Tutorial_NB_National_{0}", CommonData.user.authId), string.Empty) != CommonData.user.authId)
                            {
                                nationalBattleTop.isShowNationalTutorial = true;
                            }
                        }
                        // The lobby opens only from the animation's finish callback, so it appears
                        // after the lift ends; the DOWN branch does the same.
                        SetPage(NationalBattlePage.MAINLOBBY);
                    }));
                }
            }
            else
            {
                StartCoroutine(PlayMapAnimation(MapAnimationType.DEFAULT, nationalBattleTop.prefecture, nationalBattleTop.level));
                SetPage(NationalBattlePage.MAINLOBBY);
            }
        }

        /// <summary>
        /// Joins with the chosen prefecture and replaces nationalBattleTop with the response, which
        /// the JOIN animation and the lobby it opens then read.
        /// </summary>
        private IEnumerator PostJoinNationalBattle(Prefecture prefecture)
        {
            Loading = true;
            yield return null;

            using (HttpRequest req = HttpApi.PostJoinNationalBattle(prefecture))
            {
                HttpApiUtils.SetCustomErrorHandler(req, (r) => {
                    NPBUIManager.Instance.GoToHome();
                }, false);
                while (req.State.IsFinal() == false)
                {
                    yield return null;
                }
                if (req.ResultState.IsOK() == false)
                {
                    Loading = false;
                    yield break;
                }
                nationalBattleTop = HttpApiUtils.GetResponse<NationalBattleTop>(req);

                StartCoroutine(PlayMapAnimation(MapAnimationType.JOIN, prefecture, nationalBattleTop.level));
            }

            Loading = false;
        }

        /// <summary>
        /// Requests a match and hands the resulting overview to SearchingProcess, which plays the
        /// search animation before the game-ready page.
        /// </summary>
        private IEnumerator PostNationalBattleGameMatch()
        {
            Loading = true;
            yield return null;

            using (HttpRequest req = HttpApi.PostNationalBattleGameMatch())
            {
                HttpApiUtils.SetCustomErrorHandler(req, (r) => {
                    NPBUIManager.Instance.GoToHome();
                }, false);
                while (req.State.IsFinal() == false)
                {
                    yield return null;
                }
                if (req.ResultState.IsOK() == false)
                {

                    Loading = false;
                    yield break;
                }
                NationalBattleOverview overview = HttpApiUtils.GetResponse<NationalBattleOverview>(req);
                StartCoroutine(SearchingProcess(overview));
            }

            Loading = false;
        }

        /// <summary>
        /// The shorter overloads pass a null overview and false; the lobby ignores the overview and
        /// reads nationalBattleTop, while the searching and game-ready pages get the overview
        /// passed in.
        /// </summary>
        private void SetPage(NationalBattlePage nextPage)
        {
            SetPage(nextPage, null);
        }

        private void SetPage(NationalBattlePage nextPage, NationalBattleOverview overview)
        {
            SetPage(nextPage, overview, false);
        }

        private void SetPage(NationalBattlePage nextPage, NationalBattleOverview overview, bool isMapAnimation)
        {
            HideAll();
            selectedPage = nextPage;

            switch (nextPage)
            {
                case NationalBattlePage.MAINLOBBY:
                    {
                        mainLobbyView.Show(nationalBattleTop);
                    }
                    break;
                case NationalBattlePage.SEARCHING:
                    {
                        searchingView.Show(overview);
                    }
                    break;
                case NationalBattlePage.GAMEREADY:
                    {
                        gameReadyView.Show(overview);
                    }
                    break;
                // MAP and SELECTREGION only hide the sub-views; the region view is opened by the
                // intro branch of PlayMapAnimation instead.
                case NationalBattlePage.MAP:
                    {
                    }
                    break;
                case NationalBattlePage.SELECTREGION:
                default:
                    break;
            }
        }

        /// <summary>
        /// Public entry points that start the join and match coroutines on this view.
        /// </summary>
        public void JoinNationalBattle(Prefecture prefecture)
        {
            StartCoroutine(PostJoinNationalBattle(prefecture));
        }

        public void SearchingPlayer()
        {
            StartCoroutine(PostNationalBattleGameMatch());
        }

        /// <summary>
        /// Fades the lobby out, then waits for the map view's searching animation to report through
        /// its callback before opening game-ready with the same overview.
        /// </summary>
        private IEnumerator SearchingProcess(NationalBattleOverview overview)
        {
            mainLobbyView.GetComponent<FadeInUIWidget>().FadeOut(1.0f, 0f, 0.5f, 0);
            bool isNext = false;
            mapAnimationView.PlaySearchingAnimation(overview, () =>
            {
                isNext = true;
            });

            while (isNext == false)
            {
                yield return null;
            }
            SetPage(NationalBattlePage.GAMEREADY, overview);
        }

        /// <summary>
        /// Lets other views switch pages; the overview defaults to null, and only the searching and
        /// game-ready pages read it.
        /// </summary>
        public void PlayNextPage(NationalBattlePage nextPage, NationalBattleOverview overview = null)
        {
            SetPage(nextPage, overview);
        }

        /// <summary>
        /// Maps a page to its sub-view's GameObject; MAP and any other value fall back to the
        /// region view.
        /// </summary>
        private GameObject GetSelectedPageObj(NationalBattlePage page)
        {
            GameObject obj = null;
            switch (page)
            {
                case NationalBattlePage.SELECTREGION:
                    {
                        obj = selectRegionView.gameObject;
                    }
                    break;
                case NationalBattlePage.MAINLOBBY:
                    {
                        obj = mainLobbyView.gameObject;
                    }
                    break;
                case NationalBattlePage.SEARCHING:
                    {
                        obj = searchingView.gameObject;
                    }
                    break;
                case NationalBattlePage.GAMEREADY:
                    {
                        obj = gameReadyView.gameObject;
                    }
                    break;
                default:
                    {
                        obj = selectRegionView.gameObject;
                    }
                    break;
            }
            return obj;
        }

        /// <summary>
        /// INTRO waits 6 seconds and JOIN 1.5 seconds before opening their page. DEFAULT only
        /// places the map and ends in the same frame without hiding views. UP and DOWN hide the
        /// views and pass onFinishMapAnimation to the map view, which decides when to call it.
        /// </summary>
        private IEnumerator PlayMapAnimation(MapAnimationType type, Prefecture prefecture, NationalBattleLevel currentLevel, Action onFinishMapAnimation = null)
        {
            if (type.Equals(MapAnimationType.INTRO))
            {
                HideAll();
                mapAnimationView.PlayIntroAnimation();
                yield return new WaitForSeconds(6.0f);
                // Set here directly because SetPage has no branch that shows the region view.
                selectedPage = NationalBattlePage.SELECTREGION;
                selectRegionView.Show();
            }
            else if (type.Equals(MapAnimationType.JOIN))
            {
                HideAll();
                mapAnimationView.PlayJoinMapAnimation(prefecture);
                yield return new WaitForSeconds(1.5f);
                SetPage(NationalBattlePage.MAINLOBBY);
            }
            else if (type.Equals(MapAnimationType.DEFAULT))
            {
                mapAnimationView.PlayDefaultMapSetting(prefecture, currentLevel);
            }
            else
            {
                HideAll();
                if (type.Equals(MapAnimationType.UP))
                {
                    mapAnimationView.PlayLiftAnimation(prefecture, onFinishMapAnimation);
                }
                else
                {
                    mapAnimationView.PlayDescentAnimation(prefecture, onFinishMapAnimation);
                }
            }
        }

        /// <summary>
        /// mapAnimationView is left alone, so the map stays visible under whichever page opens
        /// next.
        /// </summary>
        private void HideAll()
        {
            selectRegionView.Hide();
            mainLobbyView.Hide();
            searchingView.Hide();
            gameReadyView.Hide();
        }

        /// <summary>
        /// Back leaves the national battle screen for the game mode bridge, whatever page is
        /// showing.
        /// </summary>
        internal override void OnEscapePressed()
        {
            NPBUIManager.Instance.GoToGameModeBridge();
        }
    }
}
