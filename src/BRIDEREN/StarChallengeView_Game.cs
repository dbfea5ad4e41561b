/*
 * Drives a screen that lists the games of one star-challenge stage. The screen animates what
 * changed since the player last saw the stage, then lets them open a game, go back, change the
 * lineup or abandon the level. `Show` stores the stage data, picks the first unfinished game as
 * the current one and reads a per-user JSON snapshot of stages from PlayerPrefs. Items are first
 * drawn from that snapshot, and `ShowListEffect` then animates new wins and stars against the live
 * data before writing the live stage back as the new snapshot. The snapshot is also saved before
 * leaving through Back or opening a game, and it is deleted when the level is abandoned.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BRIDEREN;
using UnityEngine;
using Valvador;

namespace BRIDEREN
{
    public class StarChallengeView_Game : Valvador.UILayer
    {
        /// <summary>
        /// Screen opened after a successful abandon.
        /// </summary>
        [SerializeField]
        private StarChallengeView_LevelSelect levelSelectView;
        /// <summary>
        /// Screen returned to by the Back button, which receives the same `starChallengeTop` this
        /// view holds.
        /// </summary>
        [SerializeField]
        private StarChallengeView_Stage stageView;
        /// <summary>
        /// Template cloned once per slot by `Init_ListItem`.
        /// </summary>
        [SerializeField]
        private GameObject prefab_GameItem;

        /// <summary>
        /// Fade-in time per item, used only when the stage's first game is still unplayed.
        /// </summary>
        [SerializeField]
        private float duration = 0.5f;
        /// <summary>
        /// Gap between item fades in that same first-visit case.
        /// </summary>
        [SerializeField]
        private float delay = 0.3f;
        /// <summary>
        /// Number of item slots built. Slots past the stage's game count are hidden, and
        /// `OnDisable` resets this many slots.
        /// </summary>
        [SerializeField]
        private int maxGameCount = 7;
        /// <summary>
        /// Pause after a newly won stamp animates, before the next item is handled.
        /// </summary>
        [SerializeField]
        private float duration_stamp = 0.3f;
        /// <summary>
        /// Pause between each newly gained star lighting up.
        /// </summary>
        [SerializeField]
        private float duration_star = 0.1f;

        private int level = 0;
        private StarChallengeTop starChallengeTop = null;
        private StarChallengeStage stageInfo = null;
        /// <summary>
        /// First summary whose game has not ended; null once every game has ended. Unended games
        /// with a later round than this one are shown and treated as locked.
        /// </summary>
        private StarChallengeGameSummary currentGame;
        /// <summary>
        /// Saved snapshot keyed by level, each entry a list of stages. It is persisted as JSON
        /// under "SC_StageInfos_" plus the user's authId and acts as the baseline of what the
        /// player last saw.
        /// </summary>
        private Dictionary<int, List<StarChallengeStage>> prefs_stageInfos;
        /// <summary>
        /// Item objects in slot order; index i matches `gameSummaries[i]`.
        /// </summary>
        private List<GameObject> itemList = new List<GameObject>();
        /// <summary>
        /// Rewards for a perfect stage, shown in a popup by `SetInfo` when non-null.
        /// </summary>
        private List<Item> stagePerfectRewards;
        private GameObject backBtn;

        public override Valvador.UILayerTypes LayerType
        {
            get { return Valvador.UILayerTypes.Default; }
        }

        /// <summary>
        /// The snapshot must be loaded before `SetInfo` runs, because `SetInfo_PrefsGame` and
        /// `ShowListEffect` read it to draw the previous state.
        /// </summary>
        public void Show(int level, StarChallengeTop starChallengeTop, StarChallengeStage stageInfo, List<Item> stagePerfectRewards = null)
        {
            this.level = level;
            this.starChallengeTop = starChallengeTop;
            this.stageInfo = stageInfo;
            this.stagePerfectRewards = stagePerfectRewards;

            gameObject.SetActive(true);

            // `Find` returns the first match in list order, or null if all games have ended.
            currentGame = this.stageInfo.gameSummaries.Find(p => p.endedGame == false);

            LoadStarChallengeStagePlayerPrefs();
            // Builds the item slots only on the first call; later calls reuse them.
            Init_ListItem();
            ShowLayer();
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        protected override void OnFirstShow()
        {
            EventDelegate.Add(Find<UIButton>("StageDetailInfo/StarTipBtn").onClick, OnClick_StarTipBtn);
            EventDelegate.Add(Find<UIButton>("Button/BackBtn").onClick, OnClick_BackBtn);
            EventDelegate.Add(Find<UIButton>("Button/OrderBtn").onClick, OnClick_OrderBtn);
            EventDelegate.Add(Find<UIButton>("TitleBar/StopBtn").onClick, OnClick_LeagueStopBtn);
            EventDelegate.Add(Find<UIButton>("Button/DevGameLoopBtn").onClick, OnClick_DevGameLoopBtn);

            backBtn = Find("Button/BackBtn");
        }

        protected override void OnShow()
        {
            Find("Button/DevGameLoopBtn").SetActive(Valvador.NPBUIManager.Instance.IsShowTestBtn(false) && !stageInfo.finalStage);
            SetInfo();
        }

        /// <summary>
        /// Puts every slot back to its hidden, effect-free start, so the next show fades in and
        /// replays effects from scratch.
        /// </summary>
        private void OnDisable()
        {
            // Nothing to reset if the slots were never built.
            if (itemList.Count == 0)
            {
                return;
            }

            for (int i = 0; i < maxGameCount; ++i)
            {
                itemList[i].GetComponent<TweenAlpha>().ResetToBeginning();
                Valvador.UIUtils.Find<EffectManager>(itemList[i], "Star/AllStarEffect").Set(false);
                Valvador.UIUtils.Find<EffectManager>(itemList[i], "Played/Stamp/Effect").Set(false);
                // Each item has three star positions, 0 to 2.
                for (int j = 0; j < 3; ++j)
                {
                    Valvador.UIUtils.Find<EffectManager>(itemList[i], "Star/{0}", j).Set(false);
                }
            }
        }
        private void Init_ListItem()
        {
            if (itemList.Count > 0)
            {
                return;
            }

            // The click delegate binds the method by the name "OnClick_Game" and passes the slot
            // index as its int parameter. Renaming that method or changing its signature breaks
            // item clicks.
            for (int i = 0; i < maxGameCount; ++i)
            {
                GameObject item = Valvador.UIUtils.Instantiate(prefab_GameItem, Find("List/Scroll/Data").transform, string.Format("item_{0}", i));
                if (item != null)
                {
                    var eventDelegate = new EventDelegate(this, "OnClick_Game");
                    var param = new EventDelegate.Parameter();
                    param.value = i;
                    param.expectedType = typeof(int);
                    eventDelegate.parameters[0] = param;

                    EventDelegate.Add(Valvador.UIUtils.Find<UIButton>(item, "BG").onClick, eventDelegate);
                    // The retry button shares the delegate, so it behaves exactly like tapping the
                    // item.
                    EventDelegate.Add(Valvador.UIUtils.Find<UIButton>(item, "Played/RetryBtn").onClick, eventDelegate);

                    item.GetComponent<TweenAlpha>().ResetToBeginning();
                    // Lets a drag that starts on an item scroll the list instead of being
                    // swallowed by the item's button.
                    Valvador.UIUtils.Find<UIDragScrollView>(item, "BG").scrollView = Find<UIScrollView>("List/Scroll");
                    itemList.Add(item);
                }
            }

            Find<UIGrid>("List/Scroll/Data").repositionNow = true;
        }
        private void SetInfo()
        {
            // Regular stages can always be left with Back; on the boss stage Back is offered only
            // while round 1 is current.
            if (!stageInfo.finalStage)
            {
                backBtn.SetActive(true);

                // In the star-challenge tutorial step, the player is pointed at the first game.
                // When that step is finished, the completion popup sends them home on close.
                if (CommonData.user.tutorialStep == TutorialStep.STAR_CHALLENGE)
                {
                    StartCoroutine(Tutorial_GameSelect());
                }
                else if (CommonData.user.tutorialStep == TutorialStep.STAR_CHALLENGE_FINISHED)
                {
                    Valvador.PopupState ps = Valvador.UIManager.Instance.Popup<Tutorial_ScenarioCompletePopup>().Open();
                    ps.OnClose = p =>
                    {
                        Valvador.NPBUIManager.Instance.GoToHome();
                    };
                }
            }
            else
            {
                if (currentGame != null && currentGame.round == 1)
                {
                    backBtn.SetActive(true);
                }
                else
                {
                    backBtn.SetActive(false);
                }

                // The boss tutorial marker stores the authId as its value, so the tutorial plays
                // once per user on this device.
                if (PlayerPrefs.GetString(string.Format("Tutorial_FinalStage_{0}", CommonData.user.authId), string.Empty) != CommonData.user.authId)
                {
                    Tutorial_FinalStage();
                }
            }

            //stageInfo => detail info
            Find<UILabel>("TitleBar/Level").text = string.Format(Localization.Get("StarChallenge_LevelChoice_level"), level);
            SetInfo_StageDetail();
            //stageInfo => StarChallengeGameSummary => item data
            SetInfo_PrefsGame();
            // Both coroutines start in the same frame, so the stamp and star animations run while
            // items are still fading in.
            StartCoroutine(ShowList());
            StartCoroutine(ShowListEffect());

            if (stagePerfectRewards != null)
            {
                // The list's effect camera is reset and switched off while the reward popup is
                // open, and switched back on when it closes.
                Find<Valvador.ScrollViewEffectCamera>("List").ResetCamera();
                Find<Valvador.ScrollViewEffectCamera>("List").IsEnabled = false;
                Valvador.PopupState ps = Valvador.UIManager.Instance.Popup<StarChallengeAquireRweardPopup>().Open(StarChallengeRewardType.StagePerfect, stagePerfectRewards);
                ps.OnClose = p =>
                {
                    Find<Valvador.ScrollViewEffectCamera>("List").IsEnabled = true;
                };
            }
        }
        private void SetInfo_StageDetail()
        {
            GameObject detail = Find("StageDetailInfo");
            SpriteStyles.LargeTeamLogo(Valvador.UIUtils.Find<UISprite>(detail, "TeamLogo/Sprite"), stageInfo.opponentTeamOrigin, true);
            Valvador.UIUtils.Find<UILabel>(detail, "TeamName").text = stageInfo.opponentTeamName;
            // The boss stage shows a boss marker instead of a stage-number label and hides the
            // star totals.
            Valvador.UIUtils.Find<UILabel>(detail, "Stage/Label").text = !stageInfo.finalStage ? string.Format(Localization.Get("StarChallenge_Match_text01"), stageInfo.stageNumber) : string.Empty;
            Valvador.UIUtils.Find(detail, "Stage/Boss").SetActive(stageInfo.finalStage);
            Valvador.UIUtils.Find(detail, "StarInfo").SetActive(!stageInfo.finalStage);
            Valvador.UIUtils.Find<UILabel>(detail, "StarInfo/Cur").text = stageInfo.star.ToString();
            Valvador.UIUtils.Find<UILabel>(detail, "StarInfo/Max").text = string.Format("/{0}", stageInfo.maxStar);
        }
        /// <summary>
        /// Fills visible slots from the saved snapshot rather than the live stage, so the screen
        /// starts at the old state. Indexing assumes the snapshot stage holds at least as many
        /// summaries as the live stage.
        /// </summary>
        private void SetInfo_PrefsGame()
        {
            List<StarChallengeGameSummary> pref_gameSummarys = GetPrefsGameSummary(level, stageInfo.stageNumber);
            for (int i = 0; i < maxGameCount; ++i)
            {
                if (i < stageInfo.gameSummaries.Count)
                {
                    SetGameData(itemList[i], pref_gameSummarys[i]);
                }
                else
                {
                    itemList[i].SetActive(false);
                }
            }
            Find<UIGrid>("List/Scroll/Data").repositionNow = true;
        }
        /// <summary>
        /// Renders one game card from a summary: opponent starting pitcher, grade, round, team
        /// power, stars, and either a lock state or a result stamp with score.
        /// </summary>
        private void SetGameData(GameObject go, StarChallengeGameSummary gameSummary)
        {
            go.SetActive(true);
            PlayerOrigin player = CommonData.FindPlayerOrigin(gameSummary.opponentStartPitcherPlayerOriginId);
            Valvador.UIUtils.Find<Valvador.DataHolder>(go, "Card").Data = player;

            SpriteStyles.PlayerGradeMark(Valvador.UIUtils.Find<UISprite>(go, "Grade/Sprite"), player);
            Valvador.UIUtils.Find(go, "Playing/Lock").SetActive(!gameSummary.endedGame);
            Valvador.UIUtils.Find(go, "Played").SetActive(gameSummary.endedGame);
            Valvador.UIUtils.Find(go, "Star").SetActive(!stageInfo.finalStage);
            Valvador.UIUtils.Find<UILabel>(go, "Playing/GameCount").text = string.Format(Localization.Get("StarChallenge_Match_text03"), gameSummary.round);
            Valvador.UIUtils.Find<UILabel>(go, "Playing/PitcherName").text = player.DisplayName;
            Valvador.UIUtils.Find<UILabel>(go, "Playing/TP").text = gameSummary.OtherTeamPower.ToString("N0");

            if (!stageInfo.finalStage)
            {
                // Star slot i is bright when i is below the earned count, dim (alpha 0.3) when
                // below the maximum, and hidden otherwise. Example: star 1 and maxStar 2 give
                // bright, dim, hidden.
                for (int i = 0; i < 3; i++)
                {
                    Valvador.UIUtils.Find(go, "Star/{0}/Aquire", i).SetActive(false);
                    if (i < gameSummary.star)
                    {
                        Valvador.UIUtils.Find(go, "Star/{0}/Aquire", i).SetActive(true);
                        Valvador.UIUtils.Find<UIWidget>(go, "Star/{0}/Aquire", i).alpha = 1f;
                    }
                    else if (i < gameSummary.maxStar)
                    {
                        Valvador.UIUtils.Find(go, "Star/{0}/Aquire", i).SetActive(true);
                        Valvador.UIUtils.Find<UIWidget>(go, "Star/{0}/Aquire", i).alpha = 0.3f;
                    }
                }
            }

            if (gameSummary.endedGame == false)
            {
                // Locked when a current game exists and this game's round is later. Example:
                // current round 2 locks round 3 but not round 2.
                bool isLock = currentGame != null ? currentGame.round < gameSummary.round : false;
                Valvador.UIUtils.Find(go, "Playing/Lock").SetActive(isLock);
            }
            else
            {
                // null marks a draw; only a win turns the stamp effect on.
                bool? isWin = default(bool?);
                string spriteName = string.Empty;
                if (gameSummary.MyScore > gameSummary.OtherScore)
                {
                    isWin = true;
                    spriteName = "win_stamp";
                }
                else if (gameSummary.MyScore < gameSummary.OtherScore)
                {
                    isWin = false;
                    spriteName = "lose_stamp";
                }
                else
                {
                    isWin = null;
                    spriteName = "draw_stamp";
                }

                Valvador.UIUtils.Find<UISprite>(go, "Played/Stamp/Sprite").spriteName = spriteName;
                Valvador.UIUtils.Find<UISprite>(go, "Played/Stamp/Sprite").MakePixelPerfect();
                // 0.7 is the resting stamp scale, also applied in `ShowListEffect` for results
                // that are not newly won.
                Valvador.UIUtils.Find<Transform>(go, "Played/Stamp").localScale = new Vector3(0.7f, 0.7f, 1f);
                Valvador.UIUtils.Find<EffectManager>(go, "Played/Stamp/Effect").Set(isWin.HasValue && isWin.Value == true);
                Valvador.UIUtils.Find(go, "Played/Score").SetActive(!stageInfo.finalStage);
                Valvador.UIUtils.Find(go, "Played/FinalStageScore").SetActive(stageInfo.finalStage);
                Valvador.UIUtils.Find(go, "Played/RetryBtn").SetActive(!stageInfo.finalStage);

                if (!stageInfo.finalStage)
                {
                    Valvador.UIUtils.Find<UILabel>(go, "Played/Score/Label").text = string.Format("{0}  -  {1}", gameSummary.MyScore, gameSummary.OtherScore);
                }
                else
                {
                    Valvador.UIUtils.Find<UILabel>(go, "Played/FinalStageScore/Label").text = string.Format("{0}  -  {1}", gameSummary.MyScore, gameSummary.OtherScore);
                }
            }
        }
        /// <summary>
        /// Fades the items in. On a first visit (game 0 not ended) each fades over `duration` with
        /// `delay` between starts. Example: 7 games at 0.3s means the last one starts after 1.8s.
        /// Otherwise all appear at once with zero duration and no waits.
        /// </summary>
        private IEnumerator ShowList()
        {
            bool bFirstGamePlay = !stageInfo.gameSummaries[0].endedGame;

            for (int i = 0; i < stageInfo.gameSummaries.Count; ++i)
            {
                itemList[i].GetComponent<TweenAlpha>().ResetToBeginning();
                itemList[i].GetComponent<TweenAlpha>().duration = bFirstGamePlay ? duration : 0f;
                itemList[i].GetComponent<TweenAlpha>().PlayForward();

                if (bFirstGamePlay)
                {
                    yield return new WaitForSeconds(delay);
                }
            }
        }
        /// <summary>
        /// Compares each live summary with its snapshot entry and animates only what changed, then
        /// saves the live stage as the new baseline. On a first visit the snapshot entry can be the
        /// live stage object itself, so nothing differs and nothing animates.
        /// </summary>
        private IEnumerator ShowListEffect()
        {
            List<StarChallengeGameSummary> pref_gameSummarys = GetPrefsGameSummary(level, stageInfo.stageNumber);
            StarChallengeGameSummary gameSummary = null;
            StarChallengeGameSummary prefs = null;
            var spriteName = string.Empty;

            for (int i = 0; i < stageInfo.gameSummaries.Count; ++i)
            {
                gameSummary = stageInfo.gameSummaries[i];
                prefs = pref_gameSummarys[i];
                Valvador.UIUtils.Find(itemList[i], "Star").SetActive(!stageInfo.finalStage);
                Valvador.UIUtils.Find(itemList[i], "Played").SetActive(gameSummary.endedGame);
                Valvador.UIUtils.Find(itemList[i], "Played/Score").SetActive(!stageInfo.finalStage);
                Valvador.UIUtils.Find(itemList[i], "Played/FinalStageScore").SetActive(stageInfo.finalStage);
                Valvador.UIUtils.Find(itemList[i], "Played/RetryBtn").SetActive(!stageInfo.finalStage);

                if (!stageInfo.finalStage)
                {
                    Valvador.UIUtils.Find<UILabel>(itemList[i], "Played/Score/Label").text = string.Format("{0}  -  {1}", gameSummary.MyScore, gameSummary.OtherScore);
                }
                else
                {
                    Valvador.UIUtils.Find<UILabel>(itemList[i], "Played/FinalStageScore/Label").text = string.Format("{0}  -  {1}", gameSummary.MyScore, gameSummary.OtherScore);
                }

                // Only a game that turned into a win since the snapshot gets the stamp animation,
                // sound and pause. Other ended games get a static stamp chosen by score.
                if (prefs.Win == false && gameSummary.Win == true)
                {
                    Valvador.UIUtils.Find<UISprite>(itemList[i], "Played/Stamp/Sprite").spriteName = "win_stamp";
                    Valvador.UIUtils.Find<EffectManager>(itemList[i], "Played/Stamp/Effect").Set(true);
                    Valvador.UIUtils.Find<UITweener>(itemList[i], "Played/Stamp").ResetToBeginning();
                    Valvador.UIUtils.Find<UITweener>(itemList[i], "Played/Stamp").PlayForward();
                    Valvador.SingletonMonoBehaviour<SoundManager>.Instance.PlaySoundByKey("STAR_WIN_STEMP");

                    yield return new WaitForSeconds(duration_stamp);
                }
                else if (gameSummary.endedGame)
                {
                    if (gameSummary.MyScore > gameSummary.OtherScore)
                    {
                        spriteName = "win_stamp";
                    }
                    else if (gameSummary.MyScore < gameSummary.OtherScore)
                    {
                        spriteName = "lose_stamp";
                    }
                    else
                    {
                        spriteName = "draw_stamp";
                    }

                    Valvador.UIUtils.Find<UISprite>(itemList[i], "Played/Stamp/Sprite").spriteName = spriteName;
                    Valvador.UIUtils.Find<Transform>(itemList[i], "Played/Stamp").localScale = new Vector3(0.7f, 0.7f, 1f);
                }
                
                // Stars animate only when the live count exceeds the snapshot count. Each earned
                // star that is still hidden or dim plays its effect and sound, waits
                // `duration_star`, then is shown at full alpha.
                if (!stageInfo.finalStage && gameSummary.star > prefs.star)
                {
                    for (int j = 0; j < 3; ++j)
                    {
                        if (j < gameSummary.star)
                        {
                            var star = Valvador.UIUtils.Find<UIWidget>(itemList[i], "Star/{0}/Aquire", j);
                            if (star.gameObject.activeInHierarchy == false || star.alpha != 1f)
                            {
                                Valvador.UIUtils.Find<EffectManager>(itemList[i], "Star/{0}", j).Set(true);
                                Valvador.SingletonMonoBehaviour<SoundManager>.Instance.PlaySoundByKey("STAR_STAGE_STAR_TAKE");
                                yield return new WaitForSeconds(duration_star);

                                star.gameObject.SetActive(true);
                                star.alpha = 1f;

                                // Reaching the third star of a three-star game also fires the
                                // all-star effect.
                                if (j == 2 && gameSummary.star == 3)
                                {
                                    Valvador.UIUtils.Find<EffectManager>(itemList[i], "Star/AllStarEffect").Set(true);
                                    Valvador.SingletonMonoBehaviour<SoundManager>.Instance.PlaySoundByKey("STAR_STAGE_STAR_PANEL");
                                }
                                
                            }
                        }
                    }
                }
            }

            // Saving here makes the current result the baseline, so these animations do not replay
            // next time.
            SaveStarChallengeStagePlayerPrefs();
        }

        /// <summary>
        /// Reports whether any round reward is reachable but not yet collected. History entries 0–2
        /// compare against round 1's star total and entries 3–5 against round 2's. Example: stage
        /// stars 3, 2, 1 give 6, so an uncollected entry needing 5 yields true. The result is
        /// passed to the abandon popup.
        /// </summary>
        private bool IsPossibleObtainRoundReward()
        {
            bool bRet = false;

            for (int i = 0; i < 3; ++i)
            {
                var rewardRoundHistory = starChallengeTop.rewardRoundHistories[i];

                if (GetEachStar(1) >= rewardRoundHistory.starCount && rewardRoundHistory.isObtainReward == false)
                {
                    bRet = true;
                }
            }

            for (int i = 3; i < 6; ++i)
            {
                var rewardRoundHistory = starChallengeTop.rewardRoundHistories[i];

                if (GetEachStar(2) >= rewardRoundHistory.starCount && rewardRoundHistory.isObtainReward == false)
                {
                    bRet = true;
                }
            }

            return bRet;
        }
        /// <summary>
        /// Sums stars of stages 0–2 for round 1; any other round value sums stages 3–5.
        /// </summary>
        private int GetEachStar(int round)
        {
            int star = 0;
            for (int i = round == 1 ? 0 : 3; i < (round == 1 ? 3 : 6); ++i)
            {
                star += starChallengeTop.stages[i].star;
            }
            return star;
        }
        /// <summary>
        /// Plays every game of the stage one after another by posting start then end to the server.
        /// It then returns to the challenge view. Its button appears only when test buttons are
        /// enabled and the stage is not the boss stage.
        /// </summary>
        private IEnumerator DevGameLoop()
        {
            for (int i = 0; i < maxGameCount; ++i)
            {
                if (i < stageInfo.gameSummaries.Count)
                {
                    yield return StartCoroutine(PostGameStart_Dev(stageInfo.gameSummaries[i].gameId));
                    yield return StartCoroutine(PostEndGame_Dev(stageInfo.gameSummaries[i].gameId));
                }
            }

            Valvador.UIManager.Instance.View<StarChallengeView>().Show();
        }
        /// <summary>
        /// Fetches the game overview and opens the game-ready screen. `Loading` is cleared in
        /// `finally`, which also runs on the early `yield break` after a failed request.
        /// </summary>
        private IEnumerator GetStarChallengeGameOverView(StarChallengeGameSummary selectSummary)
        {
            try
            {
                Loading = true;
                using (var req = HttpApi.GetStarChallengeGameOverView(selectSummary.gameId))
                {
                    // Polls once per frame until the request reaches a final state.
                    while (req.State.IsFinal() == false)
                    {
                        yield return null;
                    }

                    if (req.ResultState.IsOK() == false)
                    {
                        yield break;
                    }

                    GameStartDataParam param = new GameStartDataParam();
                    param.gameId = selectSummary.gameId;
                    param.leagueLevel = level;
                    param.finalStage = stageInfo.finalStage;
                    param.type = LeagueType.StarChallenge;

                    // Snapshot is saved before leaving, so returning from the game animates only
                    // newer changes.
                    SaveStarChallengeStagePlayerPrefs();
                    Valvador.UIManager.Instance.View<GameReadyView>().Show(HttpApiUtils.GetResponse<GameOverview>(req), param, stageInfo.stageNumber, selectSummary);
                }
            }
            finally
            {
                Loading = false;
            }
        }
        private IEnumerator PostAbandonLeague()
        {
            try
            {
                Loading = true;
                yield return null;
                using (var req = HttpApi.PostAbandonLeague(starChallengeTop.level))
                {
                    // Any error during the abandon request sends the player home instead of
                    // staying on this screen.
                    HttpApiUtils.SetCustomErrorHandler(req, r =>
                    {
                        Valvador.NPBUIManager.Instance.GoToHome();
                    }, false);
                    while (req.State.IsFinal() == false)
                    {
                        yield return null;
                    }

                    if (req.ResultState.IsOK() == false)
                    {
                        yield break;
                    }

                    // Abandoning drops this user's whole saved snapshot, covering every level, not
                    // only this stage.
                    PlayerPrefs.DeleteKey(string.Format("SC_StageInfos_{0}", CommonData.user.authId));
                    Hide();
                    levelSelectView.Show(null, null);
                }
            }
            finally
            {
                Loading = false;
            }
        }
        /// <summary>
        /// Starts a game with `interruption` false; used only by the dev loop.
        /// </summary>
        private IEnumerator PostGameStart_Dev(long gameId)
        {
            try
            {
                Loading = true;
                GameStartParam param = new GameStartParam();
                param.interruption = false;
                using (var req = HttpApi.PostGameStart(gameId, param))
                {
                    while (req.State.IsFinal() == false)
                    {
                        yield return null;
                    }

                    if (req.ResultState.IsOK() == false)
                    {
                        yield break;
                    }
                }
            }
            finally
            {
                Loading = false;
            }
        }
        /// <summary>
        /// Ends a game on the server; used only by the dev loop.
        /// </summary>
        private IEnumerator PostEndGame_Dev(long gameId)
        {
            try
            {
                Loading = true;
                using (var req = HttpApi.Post_SC_GameEnd(gameId))
                {
                    while (req.State.IsFinal() == false)
                    {
                        yield return null;
                    }

                    if (req.ResultState.IsOK() == false)
                    {
                        yield break;
                    }
                }
            }
            finally
            {
                Loading = false;
            }
        }
        private void OnClick_StarTipBtn()
        {
            Valvador.UIManager.Instance.Popup<StarChallengeAquireStarNoticePopup>().Open();
        }
        /// <summary>
        /// Ignores finished boss-stage games and games in a later round than the current one.
        /// Otherwise it plays a click sound and loads the chosen game.
        /// </summary>
        private void OnClick_Game(int index)
        {
            if (stageInfo.finalStage &&
                stageInfo.gameSummaries[index].endedGame)
            {
                return;
            }

            if (index < stageInfo.gameSummaries.Count)
            {
                bool isLock = currentGame != null ? currentGame.round < stageInfo.gameSummaries[index].round : false;
                if (isLock)
                {
                    return;
                }

                Valvador.SingletonMonoBehaviour<SoundManager>.Instance.PlaySoundByKey("COMMON_RADIO_BTN");
                StartCoroutine(GetStarChallengeGameOverView(stageInfo.gameSummaries[index]));
            }
        }
        /// <summary>
        /// Public and guarded by the button's visibility, so a caller cannot leave while Back is
        /// hidden, as on the boss stage after round 1.
        /// </summary>
        public void OnClick_BackBtn()
        {
            if (backBtn.activeInHierarchy == false)
            {
                return;
            }

            SaveStarChallengeStagePlayerPrefs();
            stageView.Show(starChallengeTop, true);
        }
        private void OnClick_OrderBtn()
        {
            // When this call returns true, the lineup view is not opened.
            if (Valvador.NPBUIManager.Instance.RemoveEventLineup(OnClick_OrderBtn) == true)
                return;

            LineupView.ShowLineup(LineupType.STAR_CHALLENGE, LineupPrevState.StarChallenge, LineupView_Lineup.Tab.Fielder);
        }
        /// <summary>
        /// The popup's OK callback performs the abandon request.
        /// </summary>
        private void OnClick_LeagueStopBtn()
        {
            Valvador.PopupState ps = Valvador.UIManager.Instance.Popup<SC_LevelAbandonPopup>().Open(IsPossibleObtainRoundReward());
            ps.OnOK = p =>
            {
                StartCoroutine(PostAbandonLeague());
            };
        }

        private void OnClick_DevGameLoopBtn()
        {
            StartCoroutine(DevGameLoop());
        }
        /// <summary>
        /// Writes a given stage into the saved snapshot for a level, replacing any entry with the
        /// same stage number. Stage number 7 is never written.
        /// </summary>
        public void LoadAndSavePlayerPrefs(int saveLevel, StarChallengeStage saveStageInfo)
        {
            if (saveStageInfo.stageNumber == 7)
            {
                return;
            }

            // Reloads from PlayerPrefs first, so the write is based on the stored JSON rather than
            // this view's in-memory copy.
            LoadStarChallengeStagePlayerPrefs();

            // `GetPrefsStage` creates the level's list if missing, so the indexing below cannot
            // miss the key. It may also insert this view's own `stageInfo` into that list.
            StarChallengeStage stage = GetPrefsStage(saveLevel, saveStageInfo.stageNumber);
            if (stage != null)
            {
                prefs_stageInfos[saveLevel].RemoveAt(prefs_stageInfos[saveLevel].FindIndex(p => p.stageNumber == stage.stageNumber));
                prefs_stageInfos[saveLevel].Add(saveStageInfo);
            }
            else
            {
                prefs_stageInfos[saveLevel].Add(saveStageInfo);
            }

            string saveJson = Valvador.LitJson.JsonMapper.ToJson(prefs_stageInfos);
            PlayerPrefs.SetString(string.Format("SC_StageInfos_{0}", CommonData.user.authId), saveJson);
        }
        /// <summary>
        /// An empty or missing key starts a fresh snapshot holding only the current level with the
        /// live stage.
        /// </summary>
        private void LoadStarChallengeStagePlayerPrefs()
        {
            string json = PlayerPrefs.GetString(string.Format("SC_StageInfos_{0}", CommonData.user.authId), string.Empty);
            Debug.Log("json = " + json);
            if (json != string.Empty)
            {
                prefs_stageInfos = Valvador.LitJson.JsonMapper.ToObject<Dictionary<int, List<StarChallengeStage>>>(json);
            }
            else
            {
                prefs_stageInfos = new Dictionary<int, List<StarChallengeStage>>();
                List<StarChallengeStage> stageInfos = new List<StarChallengeStage>();
                stageInfos.Add(stageInfo);
                prefs_stageInfos.Add(level, stageInfos);
            }
        }
        /// <summary>
        /// Removes the stored entry for the current stage, then adds the live stage, keeping one
        /// entry per stage number even when the found entry is the live object itself.
        /// </summary>
        private void SaveStarChallengeStagePlayerPrefs()
        {
            StarChallengeStage stage = GetPrefsStage(level, stageInfo.stageNumber);
            if (stage != null)
            {
                prefs_stageInfos[level].Remove(stage);
            }

            prefs_stageInfos[level].Add(stageInfo);

            string saveJson = Valvador.LitJson.JsonMapper.ToJson(prefs_stageInfos);
            PlayerPrefs.SetString(string.Format("SC_StageInfos_{0}", CommonData.user.authId), saveJson);
        }
        /// <summary>
        /// Looks up a stage by number in a level's list. A missing level gets an empty list, and
        /// the recursive call then takes the first branch. A missing stage causes this view's live
        /// `stageInfo` to be appended before searching again, so the result is null only when
        /// `stageInfo` is null or has a different stage number.
        /// </summary>
        private StarChallengeStage GetPrefsStage(int level, int stageNum)
        {
            List<StarChallengeStage> stageInfos = null;
            if (prefs_stageInfos.TryGetValue(level, out stageInfos))
            {
                StarChallengeStage stage = stageInfos.Find(p => p.stageNumber == stageNum);
                if (stage == null && stageInfo != null)
                {
                    stageInfos.Add(stageInfo);
                    return stageInfos.Find(p => p.stageNumber == stageNum);
                }
                return stage;
            }
            else
            {
                prefs_stageInfos.Add(level, new List<StarChallengeStage>());
                return GetPrefsStage(level, stageNum);
            }
        }
        /// <summary>
        /// Returns null when no stage is found; callers index the result directly.
        /// </summary>
        private List<StarChallengeGameSummary> GetPrefsGameSummary(int level, int stageNum)
        {
            StarChallengeStage stage = GetPrefsStage(level, stageNum);
            if (stage != null)
            {
                return stage.gameSummaries;
            }
            return null;
        }
        private void Update()
        {
            // Pressing R clears this user's saved snapshot and logs the now-empty read-back.
            if (Input.GetKeyDown(KeyCode.R))
            {
                PlayerPrefs.DeleteKey(string.Format("SC_StageInfos_{0}", CommonData.user.authId));
                string json = PlayerPrefs.GetString(string.Format("SC_StageInfos_{0}", CommonData.user.authId), string.Empty);
                Debug.Log("SC_StageInfos_ :: " + json);
            }
        }
        /// <summary>
        /// Waits until no scenario popup is open, then opens one that highlights the first game
        /// card as the only touch target.
        /// </summary>
        private IEnumerator Tutorial_GameSelect()
        {
            while (Tutorial_ScenarioPopup.IsActive)
            {
                yield return null;
            }

            Tutorial_ScenarioPopup tutorial = Valvador.UIManager.Instance.Popup<Tutorial_ScenarioPopup>();
            tutorial.Open();
            tutorial.AddTouch(Find<BoxCollider>("List/Scroll/Data/item_0/BG"));
            tutorial.AddEnd();
        }
        /// <summary>
        /// The marker is written before the popup opens, so the boss tutorial is not offered again
        /// even if it is closed early.
        /// </summary>
        private void Tutorial_FinalStage()
        {
            PlayerPrefs.SetString(string.Format("Tutorial_FinalStage_{0}", CommonData.user.authId), CommonData.user.authId);
            Tutorial_ScenarioPopup tutorial = Valvador.UIManager.Instance.Popup<Tutorial_ScenarioPopup>();
            tutorial.Open();

            // Three lines are queued in order, each with a talk animation played once followed by
            // a looping idle.
            Tutorial_MentData md = new Tutorial_MentData();
            md.type = TutorialMentType.Type_C;
            md.ment = "tutorial_play_scenario_boss_text01";
            md.naviDatas.Add(new Tutorial_SpineData { ani_name = "HappyTalk", loop = false });
            md.naviDatas.Add(new Tutorial_SpineData { ani_name = "HappyIdle", loop = true });
            tutorial.AddMent(md);

            md = new Tutorial_MentData();
            md.type = TutorialMentType.Type_C;
            md.ment = "tutorial_play_scenario_boss_text02";
            md.naviDatas.Add(new Tutorial_SpineData { ani_name = "CuriousTalk", loop = false });
            md.naviDatas.Add(new Tutorial_SpineData { ani_name = "CuriousIdle", loop = true });
            tutorial.AddMent(md);


            md = new Tutorial_MentData();
            md.type = TutorialMentType.Type_C;
            md.ment = "tutorial_play_scenario_boss_text03";
            md.naviDatas.Add(new Tutorial_SpineData { ani_name = "CuriousTalk", loop = false });
            md.naviDatas.Add(new Tutorial_SpineData { ani_name = "CuriousIdle", loop = true });
            tutorial.AddMent(md);

            tutorial.AddEnd();
        }
    }
}
