/*
 * Drives the stage map of a seven-stage challenge level: two rounds of three stages laid out on a
 * vertical bridge, plus a final stage, each round with three star-count reward milestones. Data
 * arrives either from the caller or from a server request. SetStageData then renders every stage,
 * gauge, star total and reward icon, and picks which reveal animation or hand-off to the game view
 * to run. Which reveal effects have already played is kept per level and per stage number in a
 * JSON string in PlayerPrefs. LoadStarChallengeStagePlayerPrefs must run after starChallengeTop is
 * set and before SetStageData, because the effect check reads the loaded records.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Valvador;
using Valvador.LitJson;
using UnityEngine;

namespace BRIDEREN
{
	public class StarChallengeView_Stage : UILayer
	{
		/// <summary>
		/// The view shown again when the player backs out of this screen or the level is abandoned.
		/// </summary>
		[SerializeField]
        private StarChallengeView_LevelSelect levelSelectView;
        /// <summary>
        /// The per-stage game view; it is hidden whenever this map is shown, and shown with a stage
        /// when the map hands off to it.
        /// </summary>
        [SerializeField]
        private StarChallengeView_Game gameView;

		/// <summary>
		/// Easing used both for scrolling the bridge to the next section and for sliding the
		/// advance banner label in.
		/// </summary>
		[SerializeField]
        AnimationCurve roundMoveCurve = null;

        #region PlayerPrefs paramter
        /// <summary>
        /// Level number mapped to a dictionary of stage number (1-based) to whether that stage's
        /// reveal effect has already played; serialized whole into the "SC_EffectRecord" key.
        /// </summary>
        private Dictionary<int, Dictionary<int, bool>> prefs_SCEffectRecords;

        /// <summary>
        /// The inner dictionary for the current level, held by the outer dictionary as the same
        /// instance, so writes to it show up in the serialized data on the next save.
        /// </summary>
        private Dictionary<int, bool> stageRecord;
        #endregion

        /// <summary>
        /// The last snapshot received for the current level; almost every method indexes its stages
        /// list (indices 0 to 6) and its rewardRoundHistories list (indices 0 to 5) directly.
        /// </summary>
        private StarChallengeTop starChallengeTop;

		public override UILayerTypes LayerType
		{
			get
			{
				return UILayerTypes.Default;
			}
		}

		protected override void OnFirstShow()
		{

		}


		/// <summary>
		/// Wires the button handlers once. Stage objects are named by their global index, so Round1
		/// holds children 0 to 2 and Round2 holds 3 to 5; each locked overlay shares one popup
		/// handler.
		/// </summary>
		public void Initialize()
		{
            for (int i = 0; i < 3; i++)
            {
                // The loop variable is copied so each lambda captures its own stage index rather
                // than the shared counter.
                int index = i;
                EventDelegate.Add(UIUtils.Find<UIButton>(gameObject, "StageMap/ScrollView/Bridge/Round1/{0}/Emblem", i).onClick, () => {OnClickStage(index);});
                EventDelegate.Add(UIUtils.Find<UIButton>(gameObject, "StageMap/ScrollView/Bridge/Round1/{0}/Locked", i).onClick, OnClickStageLocked);
            }
            for (int i = 3; i < 6; i++)
            {
                int index = i;
                EventDelegate.Add(UIUtils.Find<UIButton>(gameObject, "StageMap/ScrollView/Bridge/Round2/{0}/Emblem", i).onClick, () => {OnClickStage(index);});
                EventDelegate.Add(UIUtils.Find<UIButton>(gameObject, "StageMap/ScrollView/Bridge/Round2/{0}/Locked", i).onClick, OnClickStageLocked);
            }
            // The final stage has no per-index lambda; its handler always opens the last entry of
            // the stages list.
            EventDelegate.Add(UIUtils.Find<UIButton>(gameObject, "StageMap/ScrollView/Bridge/FinalStage/Data/Bg").onClick, OnClickFinalStage);

            EventDelegate.Add(UIUtils.Find<UIButton>(gameObject, "StageMap/ScrollView/Bridge/FinalStage/Data/Locked").onClick, OnClickStageLocked);

			EventDelegate.Add(Find<UIButton>("Button/BackBtn").onClick, OnClick_BackBtn);
            EventDelegate.Add(Find<UIButton>("Button/RewardInfoBtn").onClick, OnClick_RewardInfoBtn);
            EventDelegate.Add(Find<UIButton>("Title/StopBtn").onClick, OnClick_LeagueStopBtn);
		}

		/// <summary>
		/// Hides the game view before activating this map, so only one of the two views is visible.
		/// </summary>
		private void Show()
		{
            gameView.Hide();

			gameObject.SetActive(true);
		}

		/// <summary>
		/// Fetches the level from the server. The coroutine is started on UIManager, so it can run
		/// while this object is still inactive, because Unity cannot start coroutines on an
		/// inactive GameObject.
		/// </summary>
		public void Show(int level)
		{
            UIManager.Instance.StartCoroutine(GetStarChallengeTop(level));
		}

		/// <summary>
		/// Entry point for callers that already have the level data. A non-null param routes
		/// CheckNextEffect to the final-defeat popup.
		/// </summary>
		public void Show(StarChallengeTop starChallengeTop, LoadingParam_StarChallenge param = null)
		{
            this.starChallengeTop = starChallengeTop;
            LoadStarChallengeStagePlayerPrefs();
			SetStageData(this.starChallengeTop.stages, param);
        }

        /// <summary>
        /// Same as the previous overload, but with an option to skip the effect check entirely, so
        /// no reveal animation, reward popup or hand-off to the game view happens.
        /// </summary>
        public void Show(StarChallengeTop starChallengeTop, bool isSkipEffect)
        {
            this.starChallengeTop = starChallengeTop;
            LoadStarChallengeStagePlayerPrefs();
			SetStageData(this.starChallengeTop.stages, null, isSkipEffect);
		}
        
        #region http
        /// <summary>
        /// Sets the loading flag, yields one frame, then polls the request until it reaches a final
        /// state. The finally block clears the loading flag even on the early exit.
        /// </summary>
        private IEnumerator GetStarChallengeTop(int level)
        {
            try
            {
                Loading = true;
                yield return null;
                using (var req = HttpApi.PostStarChallengeTop(level))
                {
                    // A request error sends the player home. A non-OK result then simply ends the
                    // coroutine without rendering.
                    req.SetCustomErrorHandler(r => NPBUIManager.Instance.GoToHome(), false);
                    while (!req.State.IsFinal())
                    {
                        yield return null;
                    }
                    if (!req.ResultState.IsOK())
                    {
                        yield break;
                    }

                    StarChallengeTopRespone respone = req.GetResponse<StarChallengeTopRespone>();
                    this.starChallengeTop = respone.top;
                    LoadStarChallengeStagePlayerPrefs();
                    // When the level's first game has not ended yet and the stored finish flag for
                    // this level reads "True", the level is treated as started again. Every
                    // in-memory effect record is cleared so the reveal effects play again from
                    // stage 1.
                    if (this.starChallengeTop.stages[0].gameSummaries[0].endedGame == false && IsRestartLevel())
                    {
                        PlayerPrefs.DeleteKey(string.Format("SC_StageInfos_{0}", CommonData.user.authId));

                        // stageRecord keys run from 1 to stages.Count, so index i maps to key i +
                        // 1. The cleared values are written to PlayerPrefs only on the next
                        // SaveStageRecordData call.
                        for (int i = 0; i < stageRecord.Count; i++)
                        {
                            stageRecord[i + 1] = false;
                        }
                    }
                    
                    SetStageData(this.starChallengeTop.stages, null);
                }
            }
            finally
            {
                Loading = false;
            }
        }

        /// <summary>
        /// Abandons the current level on the server. On success it removes the stored stage info
        /// for this user and returns to level selection; on failure it stays on this screen.
        /// </summary>
        private IEnumerator PostAbandonLeague()
        {
            try
            {
                Loading = true;
                yield return null;
                using (var req = HttpApi.PostAbandonLeague(starChallengeTop.level))
                {
                    req.SetCustomErrorHandler(r => NPBUIManager.Instance.GoToHome(), false);
                    while (!req.State.IsFinal())
                    {
                        yield return null;
                    }

                    if (!req.ResultState.IsOK())
                    {
                        yield break;
                    }

                    PlayerPrefs.DeleteKey(string.Format("SC_StageInfos_{0}", CommonData.user.authId));

                    Hide();
                    levelSelectView.Show(null);
                }
            }
            finally
            {
                Loading = false;
            }
        }

        /// <summary>
        /// Claims one round milestone reward. The server's updated history replaces the local entry
        /// that matches on both round and star count, and the icons are then redrawn.
        /// </summary>
        private IEnumerator PostReceiveRoundReward(ChallengeRewardParams param)
        {
            try
            {
                Loading = true;
                yield return null;
                using (var req = HttpApi.PostReceiveRoundReward(param))
                {
                    req.SetCustomErrorHandler(r => NPBUIManager.Instance.GoToHome(), false);
                    while (!req.State.IsFinal())
                    {
                        yield return null;
                    }

                    if (!req.ResultState.IsOK())
                    {
                        yield break;
                    }

                    StarChallengeRoundRewardInfo info = req.GetResponse<StarChallengeRoundRewardInfo>();
                    int index = starChallengeTop.rewardRoundHistories.FindIndex(p => 
                                                p.starCount == param.starCount && 
                                                p.round == param.round);

                    // If no local entry matches, nothing is redrawn and no popup opens, although
                    // the request succeeded.
                    if (index != -1)
                    {
                        starChallengeTop.rewardRoundHistories[index] = info.rewardRoundHistory;
                        RenderRoundData();
                        List<Item> item = new List<Item>();
                        item.Add(info.reward);
                        UIManager.Instance.Popup<StarChallengeAquireRweardPopup>().Open(StarChallengeRewardType.RoundGetStar, item);
                    }
                }
            }
            finally
            {
                Loading = false;
            }
        }
        #endregion

        #region UI
        /// <summary>
        /// Recomputes each round's star total from the stages and redraws both rounds' milestone
        /// icons and gauges. It is called again after each claimed reward.
        /// </summary>
        void RenderRoundData()
        {
            int firstRoundStarCount = GetEachStar(1);
            int secondRoundStarCount = GetEachStar(2);

            NGUIUtils.Text(Find<UILabel>("StageMap/ScrollView/Bridge/Round1/Round/Round"), Localization.Get("StarChallenge_Stage_text02"), 1);
            NGUIUtils.Text(Find<UILabel>("StageMap/ScrollView/Bridge/Round2/Round/Round"), Localization.Get("StarChallenge_Stage_text02"), 2);

            RenderHistoryReward(1, firstRoundStarCount);
            RenderHistoryReward(2, secondRoundStarCount);
        }

        /// <summary>
        /// Round 1 uses histories 0 to 2 and round 2 uses histories 3 to 5. UI suffixes are i + 1,
        /// so round 2's widgets are named StarRadio4 to StarRadio6 and so on.
        /// </summary>
        void RenderHistoryReward(int round, int getStar)
        {
            for (int i = round == 1 ? 0 : 3; i < (round == 1 ? 3 : 6); i++)
            {
                // Declared inside the loop, so each click lambda below captures the state of its
                // own milestone.
                RoundRewardHistoryState buttonState = RoundRewardHistoryState.NONE;
                var history = starChallengeTop.rewardRoundHistories[i];
                bool isPossibleGetReward = getStar >= history.starCount;

                var obj = Find("StageMap/ScrollView/Bridge/Round{0}/Round", round);
                // Only the x position is kept; the branches below set y to 41 for a small icon or
                // 48 for the enlarged, claimable one.
                var tmpVec = UIUtils.Find<Transform>(obj, "RewardIcon{0}", i + 1).localPosition.x;
                Find<UILabel>("StageMap/ScrollView/Bridge/Round{0}/Round/StarPivot{1}", round, i + 1).text = history.starCount.ToString();
                Find<UISprite>("StageMap/ScrollView/Bridge/Round{0}/Round/StarRadio{1}", round, i + 1).spriteName = history.starCount <= getStar ? "radio_btn_yellow_on" : "radio_btn_off";
                Find<UIButton>("StageMap/ScrollView/Bridge/Round{0}/Round/StarRadio{1}", round, i + 1).normalSprite = history.starCount <= getStar ? "radio_btn_yellow_on" : "radio_btn_off";
                Find("StageMap/ScrollView/Bridge/Round{0}/Round/GetIcon{1}", round, i + 1).SetActive(false);

                // Three icon states: grey and small when the milestone is not yet reached; yellow,
                // enlarged and animated when it is reached but not yet claimed (claimable); blue
                // with the got-mark once claimed, whatever the current star total.
                if (history.isObtainReward == false && isPossibleGetReward == false)
                {
                    UIUtils.Find<UISprite>(obj, "RewardIcon{0}", i + 1).spriteName = "package_off";
                    UIUtils.Find<Transform>(obj, "RewardIcon{0}", i + 1).localScale = new Vector3(0.5f, 0.5f, 1f);
                    UIUtils.Find<Transform>(obj, "RewardIcon{0}", i + 1).localPosition = new Vector3(tmpVec, 41f, 0f);
                    UIUtils.Find<EffectManager>(obj, "RewardIcon{0}", i + 1).Set(false);
                }
                else if (history.isObtainReward == false && isPossibleGetReward)
                {
                    UIUtils.Find<UISprite>(obj, "RewardIcon{0}", i + 1).spriteName = "package_yellow_on";
                    UIUtils.Find<Transform>(obj, "RewardIcon{0}", i + 1).localScale = new Vector3(0.8f, 0.8f, 1f);
                    UIUtils.Find<Transform>(obj, "RewardIcon{0}", i + 1).localPosition = new Vector3(tmpVec, 48f, 0f);
                    UIUtils.Find<EffectManager>(obj, "RewardIcon{0}", i + 1).Set(true);
                    buttonState = RoundRewardHistoryState.POSSIBLE;
                }
                else
                {
                    UIUtils.Find<UISprite>(obj, "RewardIcon{0}", i + 1).spriteName = "package_blue_on";
                    UIUtils.Find<Transform>(obj, "RewardIcon{0}", i + 1).localScale = new Vector3(0.5f, 0.5f, 1f);
                    UIUtils.Find<Transform>(obj, "RewardIcon{0}", i + 1).localPosition = new Vector3(tmpVec, 41f, 0f);
                    UIUtils.Find<EffectManager>(obj, "RewardIcon{0}", i + 1).Set(false);
                    UIUtils.Find(obj, "GetIcon{0}", i + 1).SetActive(true);
                    buttonState = RoundRewardHistoryState.GET;
                }

                // The radio object's name carries the milestone number as its last character,
                // which OnClick_RoundRewardIcon parses back into a history index.
                string iconName = UIUtils.Find(obj, "StarRadio{0}", i + 1).name;
                // Existing handlers are cleared first because this method runs again after every
                // reward claim; without the clear, each redraw would stack another handler.
                UIUtils.Find<UIButton>(obj, "StarRadio{0}", i + 1).onClick.Clear();
                EventDelegate.Add(UIUtils.Find<UIButton>(obj, "StarRadio{0}", i + 1).onClick, () => 
                {
                    OnClick_RoundRewardIcon(iconName, buttonState);
                });
            }

            // bar
            float result = 0f;
            // The gauge fills in segments. Reaching the first milestone fills it to 0.27; for
            // example, with a first milestone of 5 and 3 stars, the fill is 3 / 5 * 0.27 = 0.162.
            if (getStar < starChallengeTop.rewardRoundHistories[round == 1 ? 0 : 3].starCount)
            {
                result = ((float)getStar / (float)starChallengeTop.rewardRoundHistories[round == 1 ? 0 : 3].starCount) * 0.27f;
            }
            else if (getStar >= starChallengeTop.rewardRoundHistories[round == 1 ? 0 : 3].starCount &&
                    getStar < starChallengeTop.rewardRoundHistories[round == 1 ? 2 : 5].starCount)
            {
                // From the first milestone on, the fill adds 0.3 of progress across the
                // first-to-second milestone span. For example, with milestones 5 and 10 and 7
                // stars, the fill is (7 - 5) / (10 - 5) * 0.3 + 0.27 = 0.39.
                int tmpStarCount = starChallengeTop.rewardRoundHistories[round == 1 ? 1 : 4].starCount - starChallengeTop.rewardRoundHistories[round == 1 ? 0 : 3].starCount;
                int tmpGetStarCount = getStar - starChallengeTop.rewardRoundHistories[round == 1 ? 0 : 3].starCount;

                result = ((float)tmpGetStarCount / (float)tmpStarCount) * 0.3f;
                result += 0.27f;
            }
            else
            {
                int tmpStarCount = starChallengeTop.rewardRoundHistories[round == 1 ? 1 : 4].starCount - starChallengeTop.rewardRoundHistories[round == 1 ? 0 : 3].starCount;
                int tmpGetStarCount = getStar - starChallengeTop.rewardRoundHistories[round == 1 ? 0 : 3].starCount;

                result = ((float)tmpGetStarCount / (float)tmpStarCount) * 0.3f;
                result += 0.6f;
            }

            // The x scale is clamped to 1 so the gauge never overdraws its frame.
            Find<Transform>("StageMap/ScrollView/Bridge/Round{0}/Round/Gauge", round).localScale = new Vector3(result >= 1f ? 1f : result, 1f, 1f);
        }

        /// <summary>
        /// Sums maxStar over every stage except the last one, so the final stage's stars do not
        /// count toward the title's denominator. For example, six stages of 3 stars each give 18.
        /// </summary>
        int GetMaxStarCount()
        {
            int result = 0;
            for (int i = 0; i < starChallengeTop.stages.Count - 1; i++)
            {
                result += starChallengeTop.stages[i].maxStar;
            }
            return result;
        }

        private void SetTitleLevel()
        {
			NGUIUtils.Text(Find<UILabel>("Title/Level"), Localization.Get("StarChallenge_LevelChoice_level"), starChallengeTop.level);
        }

		private void SetStarCount(int starCount)
		{
			NGUIUtils.Text(Find<UILabel>("Title/StarCount"), Localization.Get("StarChallenge_Stage_text03"), starCount, GetMaxStarCount());
		}

        /// <summary>
        /// Full render pipeline. It expects at least seven stages: indices 0 to 5 are the round
        /// stages and index 6 is the final stage. The map is activated before the effect check,
        /// which may hide it again at once to open the game view.
        /// </summary>
        private void SetStageData(List<StarChallengeStage> stages, LoadingParam_StarChallenge param, bool isSkipEffect = false)
        {
            // Puts the advance banner back to its hidden start state, so a reveal animation left
            // half-played on a previous visit does not show.
            ResetStageEffectObject();

            for (int i = 0; i < 3; i++)
            {
                RenderStage(UIUtils.Find(gameObject, "StageMap/ScrollView/Bridge/Round1/{0}", i), stages[i]);
            }
            for (int i = 3; i < 6; i++)
            {
                RenderStage(UIUtils.Find(gameObject, "StageMap/ScrollView/Bridge/Round2/{0}", i), stages[i]);
            }

            var finalStage = stages[6];
            RenderFinalStage(UIUtils.Find(gameObject, "StageMap/ScrollView/Bridge/FinalStage/Data"), finalStage);

            SetBridgeGauge();
            SetTitleLevel();
            SetStarCount(starChallengeTop.star);
            RenderRoundData();
            Show();

            if (!isSkipEffect)
            {
                CheckNextEffect(param);
            }

            // Picks the bridge section to scroll to. Stages 1 to 3 mean round 1, stages 4 to 6
            // mean round 2, and 0 means round 1. Anything above 6 means the final. Stage 3 or 6
            // moves one section further only when the last game of that stage was won and is the
            // game that was last played.
            NowRoundState nowRound;
            if (starChallengeTop.lastPlayStage > 0 && starChallengeTop.lastPlayStage < 4) 
            {
                if (starChallengeTop.lastPlayStage == 3) 
                {
                    // With lastPlayStage 3, this reads the last game summary of stage index 2. If
                    // winCount is 1 and its gameId equals lastPlayGameId, the round 1 finale was
                    // just won, so the view starts at round 2.
                    if (stages[starChallengeTop.lastPlayStage - 1].gameSummaries[stages[starChallengeTop.lastPlayStage - 1].gameSummaries.Count - 1].winCount == 1
                        && starChallengeTop.lastPlayGameId == stages[starChallengeTop.lastPlayStage - 1].gameSummaries[stages[starChallengeTop.lastPlayStage - 1].gameSummaries.Count - 1].gameId) 
                    {
                        nowRound = NowRoundState.ROUND2;
                    } 
                    else 
                    {
                        nowRound = NowRoundState.ROUND1;
                    }
                }
                else 
                {
                    nowRound = NowRoundState.ROUND1;
                }
            } 
            else if (starChallengeTop.lastPlayStage > 3 && starChallengeTop.lastPlayStage < 7)
            {
                if (starChallengeTop.lastPlayStage == 6) 
                {
                    // With the usual seven stages, stages.Count - 2 is index 5, the sixth stage,
                    // so this applies the same just-won check before starting at the final
                    // section.
                    if (stages[stages.Count - 2].gameSummaries[stages[stages.Count - 2].gameSummaries.Count - 1].winCount == 1
                        && starChallengeTop.lastPlayGameId == stages[stages.Count - 2].gameSummaries[stages[stages.Count - 2].gameSummaries.Count - 1].gameId) 
                    {
                        nowRound = NowRoundState.FINAL;
                    } 
                    else 
                    {
                        nowRound = NowRoundState.ROUND2;
                    }
                }
                else 
                {
                    nowRound = NowRoundState.ROUND2;
                }
            } 
            else if (starChallengeTop.lastPlayStage == 0) 
            {
                nowRound = NowRoundState.ROUND1;
            } 
            else 
            {
                nowRound = NowRoundState.FINAL;
            }
            // The scroll is set after CheckNextEffect, so a reveal tween that scrolls the bridge
            // starts from this position on its next frame.
            SetLastGameScroll(nowRound);

            // During the challenge tutorial step, a guided touch on the first stage is queued
            // after any scenario popup already open has closed.
            if (CommonData.user.tutorialStep == TutorialStep.STAR_CHALLENGE)
            {
                StartCoroutine(Tutorial());
            }
        }

        /// <summary>
        /// Returns the stageNumber of the last open stage in list order, or 1 when no stage is
        /// open.
        /// </summary>
        int GetBestClearStage()
        {
            int result = 1;

            for (int i = 0; i < starChallengeTop.stages.Count; i++)
            {
                if (starChallengeTop.stages[i].open == true)
                {
                    result = starChallengeTop.stages[i].stageNumber;
                }
            }
            return result;
        }

        /// <summary>
        /// Shows the bridge segment under each stage according to whether that stage is open. The
        /// segment under the last played stage is left as is unless a later stage is already open,
        /// because the reveal effect turns it on during playback. The segment under the first stage
        /// is never touched here.
        /// </summary>
        void SetBridgeGauge()
        {
            int bestClearStage = GetBestClearStage();

            for (int i = 0; i < 3; i++)
            {
                if (i != starChallengeTop.lastPlayStage - 1 && i != 0)
                {
                    UIUtils.Find(gameObject, "StageMap/ScrollView/Bridge/Round1/{0}/BridgeGauge", i).SetActive(starChallengeTop.stages[i].open);
                }
                else
                {
                    // Example: with lastPlayStage 2 and best open stage 3, index 1's segment
                    // follows stages[1].open. With best open stage 2, it keeps its current state.
                    if (i == starChallengeTop.lastPlayStage - 1 && starChallengeTop.lastPlayStage < bestClearStage && i != 0)
                    {
                        UIUtils.Find(gameObject, "StageMap/ScrollView/Bridge/Round1/{0}/BridgeGauge", i).SetActive(starChallengeTop.stages[i].open);
                    }
                }
            }
            for (int i = 3; i < 6; i++)
            {
                if (i != starChallengeTop.lastPlayStage - 1)
                {
                    UIUtils.Find(gameObject, "StageMap/ScrollView/Bridge/Round2/{0}/BridgeGauge", i).SetActive(starChallengeTop.stages[i].open);
                }
                else
                {
                    if (i == starChallengeTop.lastPlayStage - 1 && starChallengeTop.lastPlayStage < bestClearStage)
                    {
                        UIUtils.Find(gameObject, "StageMap/ScrollView/Bridge/Round2/{0}/BridgeGauge", i).SetActive(starChallengeTop.stages[i].open);
                    }
                }
            }
            // The final stage's segment follows the open flag of the last stage, except when that
            // stage was the one just played.
            if (starChallengeTop.lastPlayStage - 1 != 6)
            {
                UIUtils.Find(gameObject, "StageMap/ScrollView/Bridge/FinalStage/Data/BridgeGauge").SetActive(starChallengeTop.stages[starChallengeTop.stages.Count - 1].open);
            }
            else
            {
                if (starChallengeTop.lastPlayStage < bestClearStage - 1)
                {
                    UIUtils.Find(gameObject, "StageMap/ScrollView/Bridge/FinalStage/Data/BridgeGauge").SetActive(starChallengeTop.stages[starChallengeTop.stages.Count - 1].open);
                }
            }
        }

        /// <summary>
        /// Fills one stage tile with its title, its star total over its maximum, the opponent
        /// emblem (also set as the button's normal sprite, so it stays the same while pressed), the
        /// lock overlay and the result band.
        /// </summary>
        private void RenderStage(GameObject obj, StarChallengeStage stage)
        {
            NGUIUtils.Text(UIUtils.Find<UILabel>(obj, "Title"), Localization.Get("StarChallenge_Stage_text01"), stage.stageNumber);
			NGUIUtils.Text(UIUtils.Find<UILabel>(obj, "Star"), Localization.Get("StarChallenge_Stage_text03"), stage.star, stage.maxStar);

            SpriteStyles.LargeTeamLogo(UIUtils.Find<UISprite>(obj, "Emblem"), stage.opponentTeamOrigin, true);
            UIUtils.Find<UIButton>(obj, "Emblem").normalSprite   = string.Format("Emblem_{0}", stage.opponentTeamOrigin.GetSpriteName());
			UIUtils.Find<Transform>(obj, "Emblem").localScale = new Vector3(0.6f, 0.6f);

            UIUtils.Find(obj, "Locked").SetActive(!stage.open);     // GetStarChallengeTopのレスポンスより
            SetStageBandData(obj, stage);
        }

        /// <summary>
        /// Counts wins, losses and draws by comparing scores of ended games only; games still in
        /// progress are ignored.
        /// </summary>
        private void SetStageBandData(GameObject obj, StarChallengeStage stage)
        {
            Color32 bandColor;
            int win       = 0;
            int lose      = 0;
            int draw      = 0;
            for (int i = 0; i < stage.gameSummaries.Count; i++)
            {
                if (stage.gameSummaries[i].endedGame == true)
                {
                    if (stage.gameSummaries[i].MyScore > stage.gameSummaries[i].OtherScore)
                    {
                        win++;
                    }
                    else if (stage.gameSummaries[i].MyScore < stage.gameSummaries[i].OtherScore)
                    {
                        lose++;
                    }
                    else
                    {
                        draw++;
                    }
                }
            }
            
            // The band color is chosen from the opponent; any opponent not listed gets white.
            switch(stage.opponentTeamOrigin) {
                case TeamOrigin.CHIBA_LOTTE_MARINES :
                    bandColor = new Color32(60, 60, 60, 255);
                    break;
                case TeamOrigin.CHUNICHI_DRAGONS :
                    bandColor = new Color32(0, 72, 255, 255);
                    break;
                case TeamOrigin.FUKUOKA_SOFTBANK_HAWKS :
                    bandColor = new Color32(232, 180, 0, 255);
                    break;
                case TeamOrigin.HANSHIN_TIGERS :
                    bandColor = new Color32(236, 200, 0, 255);
                    break;
                case TeamOrigin.HIROSHIMA_TOYO_CARP :
                    bandColor = new Color32(248, 0, 0, 255);
                    break;
                case TeamOrigin.HOKKAIDO_NIPPONHAM_FIGHTERS :
                    bandColor = new Color32(24, 136, 180, 255);
                    break;
                case TeamOrigin.ORIX_BUFFALOES :
                    bandColor = new Color32(52, 0, 160, 255);
                    break;
                case TeamOrigin.SAITAMA_SEIBU_LIONS :
                    bandColor = new Color32(8, 40, 148, 255);
                    break;
                case TeamOrigin.TOHOKU_RAKUTEN_GOLDEN_EAGLES :
                    bandColor = new Color32(180, 12, 0, 255);
                    break;
                case TeamOrigin.TOKYO_YAKULT_SWALLOWS :
                    bandColor = new Color32(72, 0, 220, 255);
                    break;
                case TeamOrigin.YOKOHAMA_DENA_BAYSTARS :
                    bandColor = new Color32(24, 136, 255, 255);
                    break;
                case TeamOrigin.YOMIURI_GIANTS :
                    bandColor = new Color32(255, 84, 0, 255);
                    break;
                default :
                    bandColor = new Color32(255, 255, 255, 255);
                    break;
            };

            // Locked stages show an empty result line rather than 0-0-0.
            UIUtils.Find<UILabel>(obj, "Result").text = stage.open ? string.Format(Localization.Get("StarChallenge_Stage_text04"), win, lose, draw) : string.Empty;
            UIUtils.Find<UISprite>(obj, "Band").color = bandColor;
        }

        /// <summary>
        /// The final tile has no title or star line; its crown is dimmed to half alpha while
        /// locked.
        /// </summary>
        private void RenderFinalStage(GameObject obj, StarChallengeStage finalStage)
        {
            SpriteStyles.LargeTeamLogo(UIUtils.Find<UISprite>(obj, "Emblem"), finalStage.opponentTeamOrigin, true);
            UIUtils.Find<Transform>(obj, "Emblem").localScale = new Vector3(0.6f, 0.6f);
            UIUtils.Find(obj, "Locked").SetActive(!finalStage.open);
            UIUtils.Find<UITexture>(obj, "Crown").alpha = finalStage.open ? 1.0f : 0.5f;

            SetStageBandData(obj, finalStage);
        }

        /// <summary>
        /// Resets the scroll view's position, clip offset and transform first, so that only the
        /// bridge offset decides what is visible. Each section is 1050 units tall, so round 2 sits
        /// at -1050 and the final at -2100.
        /// </summary>
        private void SetLastGameScroll(NowRoundState state)
        {
            UIUtils.Find<UIScrollView>(gameObject, "StageMap/ScrollView").ResetPosition();
            UIUtils.Find<UIPanel>(gameObject, "StageMap/ScrollView").clipOffset = Vector2.zero;
            UIUtils.Find<Transform>(gameObject, "StageMap/ScrollView").localPosition = Vector3.zero;
            
            switch (state) 
            {
                case NowRoundState.ROUND1:
                    UIUtils.Find<Transform>(gameObject, "StageMap/ScrollView/Bridge").localPosition = Vector3.zero;
                    break;
                case NowRoundState.ROUND2:
                    UIUtils.Find<Transform>(gameObject, "StageMap/ScrollView/Bridge").localPosition = new Vector3(0, -1050f, 0);
                    break;
                default:
                    UIUtils.Find<Transform>(gameObject, "StageMap/ScrollView/Bridge").localPosition = new Vector3(0, -2100f, 0);
                    break;
            }
        }
        #endregion

        #region effect
        /// <summary>
        /// Decides what to play on arrival. A reveal of the next stage, a round or final banner, or
        /// an immediate hand-off to the game view. A pending final-defeat param takes priority over
        /// all of these.
        /// </summary>
        private void CheckNextEffect(LoadingParam_StarChallenge param)
        {
            var lastPlayStage = starChallengeTop.lastPlayStage;
            AdvanceState advanceState = AdvanceState.NONE;

            // On a fresh level (nothing played yet), the first stage's reveal plays only if its
            // record is still unset.
            if (lastPlayStage == 0)
            {
                if (!stageRecord[1])
                {
                    advanceState = AdvanceState.FIRSTSTAGE;
                }
                else
                {
                    advanceState = AdvanceState.NONE;
                    
                }     
            }
            else if (lastPlayStage >= starChallengeTop.stages.Count)
            {
                advanceState = AdvanceState.GAMEVIEW;
            }
            else if (starChallengeTop.stages[lastPlayStage].open && !stageRecord[lastPlayStage + 1])
            {
                // After stage 3 the next stage begins round 2, so the round banner plays. After
                // stage 6 the next stage is the final. Any other stage gets a plain stage reveal.
                if (lastPlayStage == 3)
                {
                    advanceState = AdvanceState.ROUND;
                    if (starChallengeTop.stages[lastPlayStage - 1] != null)
                    {
                        gameView.LoadAndSavePlayerPrefs(starChallengeTop.level, starChallengeTop.stages[lastPlayStage - 1]);
                    }                    
                }
                else if (lastPlayStage == 6)
                {
                    advanceState = AdvanceState.JAPAN;
                }
                else
                {
                    advanceState = AdvanceState.STAGE;

                    if (starChallengeTop.stages[lastPlayStage - 1] != null)
                    {
                        gameView.LoadAndSavePlayerPrefs(starChallengeTop.level, starChallengeTop.stages[lastPlayStage - 1]);
                    }
                }
            }
            else
            {
                // Otherwise, nothing new opened. If the stage before the final was just won, the
                // map stays put; any other result returns to the game view of the stage just
                // played.
                List<StarChallengeStage> stages = starChallengeTop.stages;
                if (stages[stages.Count - 2].gameSummaries[stages[stages.Count - 2].gameSummaries.Count - 1].winCount == 1
                    && starChallengeTop.lastPlayGameId == stages[stages.Count - 2].gameSummaries[stages[stages.Count - 2].gameSummaries.Count - 1].gameId)
                {
                    advanceState = AdvanceState.NONE;
                }
                else 
                {
                    advanceState = AdvanceState.GAMEVIEW;                    
                }
            }

            // The param comes from the global loading state and is cleared after use, so the
            // defeat popup appears only once. Confirming it reopens the game view for the stage
            // just played.
            if (param != null)
            {
                PopupState ps = UIManager.Instance.Popup<SC_FinalLosePopup>().Open();
                ps.OnOK = (p) => 
                {
                    Hide();
                    gameView.LoadAndSavePlayerPrefs(starChallengeTop.level, starChallengeTop.stages[lastPlayStage - 1]);
                    gameView.Show(starChallengeTop.level, starChallengeTop, starChallengeTop.stages[lastPlayStage - 1], starChallengeTop.stagePerfectRewards);
                };
                CommonData.gameData.starChallengeLoadingParam = null;
            }
            else if (advanceState == AdvanceState.GAMEVIEW)
            {
                Hide();
                gameView.Show(starChallengeTop.level, starChallengeTop, starChallengeTop.stages[lastPlayStage - 1], starChallengeTop.stagePerfectRewards);
            }
            else
            {
                // Perfect-clear rewards are shown first, and the reveal effect waits until that
                // popup closes.
                if (starChallengeTop.stagePerfectRewards != null)
                {
                    PopupState ps = UIManager.Instance.Popup<StarChallengeAquireRweardPopup>().Open(StarChallengeRewardType.StagePerfect, starChallengeTop.stagePerfectRewards);
                    ps.OnClose = (p) => 
                    {
                        ShowStageViewEffect(lastPlayStage, advanceState);
                    };
                }
                else
                {
                    ShowStageViewEffect(lastPlayStage, advanceState);
                }
            }
        }

        /// <summary>
        /// Each branch saves the record for the stage it reveals, so the check in CheckNextEffect
        /// skips it next time. The record is stage 1 for the first stage, 4 for round 2 and 7 for
        /// the final.
        /// </summary>
        private void ShowStageViewEffect(int lastPlayStage, AdvanceState state)
        {
            if (state == AdvanceState.FIRSTSTAGE)
            {
                SaveStageRecordData(1);
                UIUtils.Find<EffectManager>(gameObject, "StageMap/ScrollView/Bridge/Round1/0").Set(true);
            }
            else if (state == AdvanceState.STAGE)
            {
				// lastPlayStage doubles as the zero-based index of the next stage's object. For
				// example, lastPlayStage 2 finds Round1/2, the third stage, and lastPlayStage 4
				// finds Round2/4, the fifth stage.
				var round = lastPlayStage < 3 ? 1 : 2;
                var effectObj = UIUtils.Find(gameObject, "StageMap/ScrollView/Bridge/Round{0}/{1}", round, lastPlayStage);
                PlayNextStageOpenEffect(effectObj);                
            }
            else if (state == AdvanceState.ROUND)
            {
                SetAdvanceObj(true);

                // 次のラウンドがあることを文字で表示
                NGUIUtils.Text(UIUtils.Find<UILabel>(gameObject, "AdvanceObj/RoundText"), Localization.Get("StarChallenge_Stage_advance_text01"), 2);
                StartCoroutine(TweenAdvanceObj(UIUtils.Find(gameObject, "StageMap/ScrollView/Bridge/Round2/3"), false));

                SaveStageRecordData(4);
            }
            else if (state == AdvanceState.JAPAN)
            {
                SetAdvanceObj(false);
                StartCoroutine(TweenAdvanceObj(UIUtils.Find(gameObject, "StageMap/ScrollView/Bridge/FinalStage/Data"), true));
                SaveStageRecordData(7);
            }
        }

        /// <summary>
        /// Shows exactly one of the two banner labels and fills in its text.
        /// </summary>
        void SetAdvanceObj(bool isRoundText)
        {
            UIUtils.Find(gameObject, "AdvanceObj/RoundText").SetActive(isRoundText);
            UIUtils.Find(gameObject, "AdvanceObj/FinalText").SetActive(!isRoundText);
            if (isRoundText)
            {
                NGUIUtils.Text(UIUtils.Find<UILabel>(gameObject, "AdvanceObj/RoundText"), Localization.Get("StarChallenge_Stage_advance_text01"), 2);
            }
            else
            {
                UIUtils.Find<UILabel>(gameObject, "AdvanceObj/FinalText").text = Localization.Get("StarChallenge_Stage_advance_text02");
            }
        }

        /// <summary>
        /// Turns the object's name back into a stage index and adds 1 to get its 1-based stage
        /// number. For example, "2" records stage 3.
        /// </summary>
        private void PlayNextStageOpenEffect(GameObject effectObj)
        {
            int index = Int32.Parse(effectObj.name);
            index++;
            
            effectObj.GetComponent<EffectManager>().Set(true);
            SoundManager.Instance.PlaySoundByKey("STAR_STAGE_OPEN");
            UIUtils.Find(effectObj, "BridgeGauge").SetActive(true);
            SaveStageRecordData(index);
        }

        /// <summary>
        /// Marks the stage as revealed, makes sure the current level's dictionary is stored in the
        /// outer one, then writes the whole record set to PlayerPrefs.
        /// </summary>
        private void SaveStageRecordData(int stage)
        {
            if (!stageRecord.ContainsKey(stage))
            {
                stageRecord.Add(stage, true);
            }
            else  
            {
                stageRecord[stage] = true;
            }
            if (!prefs_SCEffectRecords.ContainsKey(starChallengeTop.level))
            {
                prefs_SCEffectRecords.Add(starChallengeTop.level, stageRecord);
            }
            else
            {
                prefs_SCEffectRecords[starChallengeTop.level] = stageRecord;
            }

            SaveStarChallengeStagePlayerPrefs();
            // Revealing stage 1 marks the level as started, so the restart check in
            // GetStarChallengeTop reads false until the flag is set elsewhere.
            if (stage == 1)
            {
                PlayerPrefs.SetString(string.Format("SC_IsFinishLevel_{0}", starChallengeTop.level), "False");
                PlayerPrefs.Save();
            }
        }

        /// <summary>
        /// Timeline: at 0 s the bridge scrolls one section down over 0.75 s and the banner fades in
        /// over 0.5 s. At 0.5 s the label slides in from x = -1100. At 1.5 s the banner fades out.
        /// At 2.5 s the target stage's effect, sound and bridge segment turn on.
        /// </summary>
        private IEnumerator TweenAdvanceObj(GameObject effectObj, bool isFinalStage)
        {
            var roundTweenPosition = TweenPosition.Begin(
                UIUtils.Find(gameObject, "StageMap/ScrollView/Bridge"), 
                0.75f, 
                Vector3.zero
                );
            roundTweenPosition.animationCurve = roundMoveCurve;
            // from and to are set after Begin, so the tween runs between fixed section offsets,
            // not from wherever the bridge currently sits.
            roundTweenPosition.from = isFinalStage ? new Vector3(0, -1050f, 0) : Vector3.zero;
            roundTweenPosition.to = new Vector3(0, isFinalStage ? -2100f : -1050f, 0);
            SoundManager.Instance.PlaySoundByKey("STAR_START_SCROLL");

            UIUtils.Find(gameObject, "AdvanceObj").SetActive(true);

            var panelTweenAlpha = TweenAlpha.Begin(
                UIUtils.Find(gameObject, "AdvanceObj"), 
                0.5f,
                1.0f,
                0f
                );
            panelTweenAlpha.from = 0;
            panelTweenAlpha.to = 1.0f;

            yield return new WaitForSeconds(0.5f);

            var advanceLabelTweenPosition = TweenPosition.Begin(
                UIUtils.Find(gameObject, "AdvanceObj/{0}", isFinalStage ? "FinalText" : "RoundText"),
                0.75f,
                Vector3.zero
            );
            advanceLabelTweenPosition.animationCurve = roundMoveCurve;
            advanceLabelTweenPosition.from = new Vector3(-1100f, 0f, 0f);
            advanceLabelTweenPosition.to = Vector3.zero;
            SoundManager.Instance.PlaySoundByKey(isFinalStage ? "STAR_PANEL_BOSS" : "STAR_PANEL_STAGE");
            yield return new WaitForSeconds(1.0f);
            
            panelTweenAlpha = TweenAlpha.Begin(
                UIUtils.Find(gameObject, "AdvanceObj"), 
                0.75f,
                0f,
                0f
            );
            panelTweenAlpha.from = 1.0f;
            panelTweenAlpha.to = 0f;

            yield return new WaitForSeconds(1.0f);

            effectObj.GetComponent<EffectManager>().Set(true);
            SoundManager.Instance.PlaySoundByKey(isFinalStage ? "STAR_STAGE_BOSS_OPEN" : "STAR_STAGE_OPEN");
            UIUtils.Find(effectObj, "BridgeGauge").SetActive(true);
        }
        #endregion

        /// <summary>
        /// Sums the stars earned in one round's three stages: indices 0 to 2 for round 1, 3 to 5
        /// for round 2.
        /// </summary>
        int GetEachStar(int round)
        {
            int result = 0;

            for (int i = round == 1 ? 0 : 3; i < (round == 1 ? 3 : 6); i++)
            {
                result += starChallengeTop.stages[i].star;
            }

            return result;
        }

        /// <summary>
        /// True when any of the six milestones is reached but not yet claimed. The final-stage and
        /// abandon popups receive this value.
        /// </summary>
        bool IsPossibleObtainRoundReward()
        {
            bool result = false;

            for (int i = 0; i < 3; i++)
            {
                var history = starChallengeTop.rewardRoundHistories[i];
                bool isPossibleGetReward = GetEachStar(1) >= history.starCount && !history.isObtainReward;
                if (isPossibleGetReward == true)
                {
                    result = true;
                }
            }

            for (int i = 3; i < 6; i++)
            {
                var history = starChallengeTop.rewardRoundHistories[i];
                bool isPossibleGetReward = GetEachStar(2) >= history.starCount && !history.isObtainReward;
                if (isPossibleGetReward == true)
                {
                    result = true;
                }   
            }

            return result;
        }

        #region Event
        /// <summary>
        /// The index comes from the last character of the radio's name. For example, "StarRadio5"
        /// gives 5 - 1 = 4, the second milestone of round 2. Only claimable milestones send a
        /// request.
        /// </summary>
        void OnClick_RoundRewardIcon(string name, RoundRewardHistoryState buttonState)
        {
            int index = Int32.Parse(name.ToCharArray()[name.ToCharArray().Length - 1].ToString()) - 1;

            if (buttonState == RoundRewardHistoryState.GET || buttonState == RoundRewardHistoryState.NONE)
            {
                return;
            }

            ChallengeRewardParams param = new ChallengeRewardParams();
            param.level = starChallengeTop.level;
            param.round = starChallengeTop.rewardRoundHistories[index].round;
            param.starCount = starChallengeTop.rewardRoundHistories[index].starCount;
            StartCoroutine(PostReceiveRoundReward(param));
            SoundManager.Instance.PlaySoundByKey("STAR_STAGE_ROUND_REWARD");
        }

        /// <summary>
        /// Opens the game view for the tapped stage without the perfect-reward list.
        /// </summary>
        void OnClickStage(int index)
        {
            Hide();
            gameView.Show(starChallengeTop.level, starChallengeTop, starChallengeTop.stages[index]);
        }

        /// <summary>
        /// Entering the final goes through a warning popup first; the game view opens only if the
        /// player confirms.
        /// </summary>
        void OnClickFinalStage()
        {
            PopupState ps = UIManager.Instance.Popup<SC_FinalWarningPopup>().Open(IsPossibleObtainRoundReward());
			ps.OnOK = (p) => 
            {
                Hide();
                gameView.Show(starChallengeTop.level, starChallengeTop, starChallengeTop.stages[starChallengeTop.stages.Count - 1]);
            };
        }

        void OnClickStageLocked()
		{
            UIManager.Instance.Popup<SC_StageLockPopup>().Open();
		}

        /// <summary>
        /// Abandoning also goes through a confirmation popup; the server call runs only after OK.
        /// </summary>
        void OnClick_LeagueStopBtn()
        {
            PopupState ps = UIManager.Instance.Popup<SC_LevelAbandonPopup>().Open(IsPossibleObtainRoundReward());

            ps.OnOK = (p) => 
            {
                StartCoroutine(PostAbandonLeague());
            };  
        }

		public void OnClick_BackBtn()
		{
            Hide();
            levelSelectView.Show(null);
        }

        void OnClick_RewardInfoBtn()
        {
            UIManager.Instance.Popup<StarChallengeRewardNoticePopup>().Open(starChallengeTop.level);
        }
        #endregion

        /// <summary>
        /// Stops every stage's effect and the scroll spring before deactivating, so nothing keeps
        /// animating while hidden or plays again on the next Show.
        /// </summary>
        public void Hide()
        {
            for (int i = 0; i < 3; i++)
            {
                Find<EffectManager>("StageMap/ScrollView/Bridge/Round1/{0}", i).Set(false);
            }
            for (int i = 3; i < 6; i++)
            {
                Find<EffectManager>("StageMap/ScrollView/Bridge/Round2/{0}", i).Set(false);
            }
            Find<EffectManager>("StageMap/ScrollView/Bridge/FinalStage/Data").Set(false);

            UIUtils.Find<UIScrollView>(gameObject, "StageMap/ScrollView").DisableSpring();

            gameObject.SetActive(false);
        }

        #region Effect Record
		/// <summary>
		/// The outcome of CheckNextEffect, consumed by ShowStageViewEffect and by the hand-off
		/// logic.
		/// </summary>
		private enum AdvanceState : int
		{
			FIRSTSTAGE = 0,
			STAGE,
			ROUND,
            JAPAN,
			GAMEVIEW,
			NONE
		}

        /// <summary>
        /// Which bridge section SetLastGameScroll scrolls to.
        /// </summary>
        private enum NowRoundState : int
        {
            ROUND1,
            ROUND2,
            FINAL
        }

        /// <summary>
        /// The state of a milestone icon; only POSSIBLE lets a click send a claim request.
        /// </summary>
        private enum RoundRewardHistoryState
        {
            GET,
            POSSIBLE,
            NONE
        }
        
        /// <summary>
        /// Rebuilds both record fields from the stored JSON. A level seen for the first time gets
        /// an entry for every stage, all set to false. A known level gets any missing stage keys
        /// added, so later lookups by stage number cannot miss.
        /// </summary>
        private void LoadStarChallengeStagePlayerPrefs()
        {
            string stageInfos = PlayerPrefs.GetString("SC_EffectRecord", string.Empty);

            // The old dictionaries are cleared before being replaced; stageRecord is the same
            // instance held inside the previous outer dictionary.
            if (prefs_SCEffectRecords != null)
            {
                prefs_SCEffectRecords.Clear();
            }
            if (stageRecord != null)
            {
                stageRecord.Clear();
            }

            if (stageInfos != string.Empty)
            {
                prefs_SCEffectRecords = JsonMapper.ToObject<Dictionary<int, Dictionary<int, bool>>>(stageInfos);

                if (!prefs_SCEffectRecords.ContainsKey(starChallengeTop.level))
                {
                    stageRecord = new Dictionary<int, bool>();

                    for (int i = 0; i < starChallengeTop.stages.Count; i++)
                    {
                        stageRecord.Add(i+1, false);
                    }

                    prefs_SCEffectRecords.Add(starChallengeTop.level, stageRecord);
                }
                else
                {
                    stageRecord = prefs_SCEffectRecords[starChallengeTop.level];

                    for (int i = 0; i < starChallengeTop.stages.Count; i++)
                    {
                        if (!stageRecord.ContainsKey(i + 1))
                        {
                            stageRecord.Add(i + 1, false);
                        }
                    }
                }                
            }
            else
            {
                prefs_SCEffectRecords = new Dictionary<int, Dictionary<int, bool>>();
                stageRecord = new Dictionary<int, bool>();

                for (int i = 0; i < starChallengeTop.stages.Count; i++)
                {
                    stageRecord.Add(i + 1, false);
                }

                prefs_SCEffectRecords.Add(starChallengeTop.level, stageRecord);
            }
        }

        /// <summary>
        /// Serializes records for every level, not just the current one, and saves immediately.
        /// </summary>
        private void SaveStarChallengeStagePlayerPrefs()
        {
            string stageInfo = JsonMapper.ToJson(prefs_SCEffectRecords);
            PlayerPrefs.SetString("SC_EffectRecord", stageInfo);
            PlayerPrefs.Save();
        }

        /// <summary>
        /// Reads the per-level finish flag, which defaults to "False" when unset. bool.Parse
        /// accepts only "True" or "False", ignoring case.
        /// </summary>
        private bool IsRestartLevel()
        {
            string isFinishLevel = PlayerPrefs.GetString(string.Format("SC_IsFinishLevel_{0}", starChallengeTop.level), "False");
            bool isFinish = false;

            isFinish = bool.Parse(isFinishLevel);

            return isFinish;
        }
        #endregion

        #region Reset Effect Object
        private void ResetStageEffectObject()
        {
            ResetAdvanceObj();
        }

        /// <summary>
        /// Restores the banner's hidden start state that TweenAdvanceObj animates from: inactive,
        /// fully transparent and both labels off-screen at x = -1100.
        /// </summary>
        private void ResetAdvanceObj()
        {
            Find("AdvanceObj").SetActive(false);
            Find<UIPanel>("AdvanceObj").alpha = 0f;
            Find<Transform>("AdvanceObj/RoundText").localPosition = new Vector3(-1100f, 0f, 0f);
            Find<Transform>("AdvanceObj/FinalText").localPosition = new Vector3(-1100f, 0f, 0f);
        }
        #endregion

        void Update()
        {
            if (Input.GetKeyDown(KeyCode.R))
            {
                PlayerPrefs.DeleteKey("SC_EffectRecord");
            }
        }

        /// <summary>
        /// Waits for any open scenario popup to close, then opens one that directs a touch at the
        /// first stage's emblem.
        /// </summary>
        private IEnumerator Tutorial()
        {
            while(Tutorial_ScenarioPopup.IsActive)
            {
                yield return null;
            }
            var tutorial = UIManager.Instance.Popup<Tutorial_ScenarioPopup>();
            tutorial.Open();
            tutorial.AddTouch(Find<BoxCollider>("StageMap/ScrollView/Bridge/Round1/0/Emblem"));
            tutorial.AddEnd();
        }
	}
}
