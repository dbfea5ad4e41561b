/*
 * Renders the national battle main lobby from one NationalBattleTop snapshot: region and rank,
 * fame and record, the game-point gauge with three claimable gifts, daily missions and the
 * prefecture buff, and then queues tutorials. Show must run first, since every render method and
 * click handler reads the nationalBattleTop field it stores. Gift claims go to the server through
 * Post_NB_GetGPReward, which writes the claim flags back into the same snapshot, and resets the
 * gauge once all three gifts are claimed. Tutorial coroutines share Tutorial_ScenarioPopup and
 * wait on its IsActive flag so scenarios play one after another. League tutorials are remembered
 * per user in PlayerPrefs.
 */
using System.Collections;
using Valvador;
using UnityEngine;

namespace BRIDEREN
{
    public class NationalBattleView_MainLobby : UILayer
    {
        /// <summary>
        /// Parent view set in the inspector; the search button hands off to it.
        /// </summary>
        [SerializeField]
        private NationalBattleView nationalBattleView;

        /// <summary>
        /// Snapshot passed to Show. The lobby reads it, and also writes back into it the gift claim
        /// flags, the tutorial flags and the reset game point.
        /// </summary>
        private NationalBattleTop nationalBattleTop;

        public override UILayerTypes LayerType => UILayerTypes.Default;

        public void Show(NationalBattleTop nationalBattleTop)
        {
            // Stored before any render call, because each renderer and every later click handler
            // dereferences it.
            this.nationalBattleTop = nationalBattleTop;
            // Content is filled in before ShowLayer, so the layer appears already populated.
            CheckMissionReward();
            RenderRegionRankInfo();
            RenderHonorInfo();
            RenderBuff();
            SetGamePoint();
            RenderDailyMission();
            // Activate View
            ShowLayer();
            // Started on UIManager's instance rather than on this layer, so the coroutine belongs
            // to that object. The tutorials it spawns are started on this layer.
            UIManager.Instance.StartCoroutine(CheckMainLobbyFlow());
        }

        protected override void OnFirstShow()
        {
            EventDelegate.Add(Find<UIButton>("SearchBtn").onClick, OnClickSearchingBtn);
            EventDelegate.Add(Find<UIButton>("OrderBtn").onClick, OnClickOrderBtn);
            EventDelegate.Add(Find<UIButton>("TopBtn/ExplainBtn").onClick, OnClickExplainBtn);
            EventDelegate.Add(Find<UIButton>("TopBtn/RewardBtn").onClick, OnClickRewardInfoBtn);
            EventDelegate.Add(Find<UIButton>("TopBtn/RankingBtn").onClick, OnClickRankingBtn);
            EventDelegate.Add(Find<UIButton>("FameInfo/FameDetailInfoBtn").onClick, OnClickFameDetailInfoBtn);
            EventDelegate.Add(Find<UIButton>("RegionRankInfo/AvailableGetPlayerBtn").onClick, OnClickAvailableGetPlayerBtn);

            // Gift buttons pass 1-based sequence numbers that match the GiftInfo/Gift{n} object
            // names and the seq sent to the server.
            EventDelegate.Add(Find<UIButton>("GiftInfo/Gift1").onClick, () => OnClickGetRewardBtn(1));
            EventDelegate.Add(Find<UIButton>("GiftInfo/Gift2").onClick, () => OnClickGetRewardBtn(2));
            EventDelegate.Add(Find<UIButton>("GiftInfo/Gift3").onClick, () => OnClickGetRewardBtn(3));

            // Uses onPress rather than onClick, so the tooltip stays open while the button is held
            // and closes on release (see OnHelpInfoBtn).
            UIEventListener.Get(Find("Buff/HelpBtn")).onPress = OnHelpInfoBtn;
        }

        /// <summary>
        /// Each key includes the user's authId. A tutorial counts as seen only when the stored
        /// value equals that authId.
        /// </summary>
        private IEnumerator CheckMainLobbyFlow()
        {
            if (PlayerPrefs.GetString(string.Format("Tutorial_NB_FirstJoin_{0}", CommonData.user.authId), string.Empty) != CommonData.user.authId)
            {
                StartCoroutine(Tutorial_FirstJoinLobby());
            }

            // Waits until no scenario popup is active before choosing a league tutorial.
            while (Tutorial_ScenarioPopup.IsActive)
            {
                yield return null;
            }

            // East-west takes precedence. If both flags are set, only its tutorial is considered
            // here and the national flag stays set for a later Show.
            if (nationalBattleTop.isShowEastWestTutorial)
            {
                if (PlayerPrefs.GetString(string.Format("Tutorial_NB_EastWest_{0}", CommonData.user.authId), string.Empty) != CommonData.user.authId)
                {
                    StartCoroutine(Tutorial_FirstUpEastWestLeague());
                }
                // The flag is cleared whether or not the tutorial was started, so each promotion
                // tutorial is considered at most once per snapshot.
                nationalBattleTop.isShowEastWestTutorial = false;
            }
            else if (nationalBattleTop.isShowNationalTutorial)
            {
                if (PlayerPrefs.GetString(string.Format("Tutorial_NB_National_{0}", CommonData.user.authId), string.Empty) != CommonData.user.authId)
                {
                    StartCoroutine(Tutorial_FirstUpNationalLeague());
                }
                nationalBattleTop.isShowNationalTutorial = false;
            }

            // Keeps this coroutine running until no scenario popup is active.
            while (Tutorial_ScenarioPopup.IsActive)
            {
                yield return null;
            }
        }

        /// <summary>
        /// Plays two first-visit lines, then asks the user to touch the order button's collider.
        /// </summary>
        private IEnumerator Tutorial_FirstJoinLobby()
        {
            while (Tutorial_ScenarioPopup.IsActive)
            {
                yield return null;
            }

            var tutorial = UIManager.Instance.Popup<Tutorial_ScenarioPopup>();
            tutorial.Open();

            var lobby_data01 = new Tutorial_MentData();
            lobby_data01.type = TutorialMentType.Type_A;
            lobby_data01.ment = "tutorial_scenario_NB_text09";
            lobby_data01.naviDatas.Add(new Tutorial_SpineData() { ani_name = "NormalTalk", loop = false });
            lobby_data01.naviDatas.Add(new Tutorial_SpineData() { ani_name = "Idle", loop = true });

            tutorial.AddMent(lobby_data01);

            var lobby_data02 = new Tutorial_MentData();
            lobby_data02.type = TutorialMentType.Type_A;
            lobby_data02.ment = "tutorial_scenario_NB_text10";
            lobby_data02.naviDatas.Add(new Tutorial_SpineData() { ani_name = "NormalTalk", loop = false });
            lobby_data02.naviDatas.Add(new Tutorial_SpineData() { ani_name = "Idle", loop = true });

            tutorial.AddMent(lobby_data02);
            tutorial.AddTouch(Find<BoxCollider>("OrderBtn"));

            tutorial.AddEnd();
        }

        private IEnumerator Tutorial_FirstUpEastWestLeague()
        {
            while (Tutorial_ScenarioPopup.IsActive)
            {
                yield return null;
            }

            // The seen marker is written before the popup opens, so the tutorial is not offered
            // again even if it is interrupted.
            PlayerPrefs.SetString(string.Format("Tutorial_NB_EastWest_{0}", CommonData.user.authId), CommonData.user.authId);

            var tutorial = UIManager.Instance.Popup<Tutorial_ScenarioPopup>();
            tutorial.Open();

            var league_data01 = new Tutorial_MentData();
            league_data01.type = TutorialMentType.Type_C;
            league_data01.ment = "tutorial_play_scenario_NB_text04";
            league_data01.naviDatas.Add(new Tutorial_SpineData() { ani_name = "HappyTalk", loop = false });
            league_data01.naviDatas.Add(new Tutorial_SpineData() { ani_name = "HappyIdle", loop = true });

            tutorial.AddMent(league_data01);

            var league_data02 = new Tutorial_MentData();
            league_data02.type = TutorialMentType.Type_C;
            league_data02.ment = "tutorial_play_scenario_NB_text05";
            league_data02.naviDatas.Add(new Tutorial_SpineData() { ani_name = "HappyTalk", loop = false });
            league_data02.naviDatas.Add(new Tutorial_SpineData() { ani_name = "HappyIdle", loop = true });

            tutorial.AddMent(league_data02);
            tutorial.AddEnd();
        }

        /// <summary>
        /// Same sequence as the east-west tutorial, with the national-league text keys and its own
        /// PlayerPrefs key.
        /// </summary>
        private IEnumerator Tutorial_FirstUpNationalLeague()
        {
            while (Tutorial_ScenarioPopup.IsActive)
            {
                yield return null;
            }

            PlayerPrefs.SetString(string.Format("Tutorial_NB_National_{0}", CommonData.user.authId), CommonData.user.authId);

            var tutorial = UIManager.Instance.Popup<Tutorial_ScenarioPopup>();
            tutorial.Open();

            var league_data01 = new Tutorial_MentData();
            league_data01.type = TutorialMentType.Type_C;
            league_data01.ment = "tutorial_play_scenario_NB_text06";
            league_data01.naviDatas.Add(new Tutorial_SpineData() { ani_name = "HappyTalk", loop = false });
            league_data01.naviDatas.Add(new Tutorial_SpineData() { ani_name = "HappyIdle", loop = true });

            tutorial.AddMent(league_data01);

            var league_data02 = new Tutorial_MentData();
            league_data02.type = TutorialMentType.Type_C;
            league_data02.ment = "tutorial_play_scenario_NB_text07";
            league_data02.naviDatas.Add(new Tutorial_SpineData() { ani_name = "HappyTalk", loop = false });
            league_data02.naviDatas.Add(new Tutorial_SpineData() { ani_name = "HappyIdle", loop = true });

            tutorial.AddMent(league_data02);
            tutorial.AddEnd();
        }

        private void CheckMissionReward()
        {
            // The mission-clear popup appears only when rewards exist and the snapshot marks them
            // as received.
            if (nationalBattleTop.missionClearRewards != null
                && nationalBattleTop.recieveMissionRewards)
            {
                UIManager.Instance.Popup<CommonItemRewardPopup>().Open(
                    nationalBattleTop.missionClearRewards,
                    Localization.Get("RewardInfo_Pop_MissionOfToday"));
            }
        }

        private void RenderRegionRankInfo()
        {
            Find<UILabel>("RegionRankInfo/Region").text = I18nUtils.ToLocalizedString(nationalBattleTop.prefecture);
            Find<UILabel>("RegionRankInfo/RankRegionLabel").text = I18nUtils.ToLocalizedString(nationalBattleTop.prefecture.GetProvince());

            // A regionRank of 0 means unranked: the number label is hidden and the NoneRank
            // placeholder is shown.
            if (nationalBattleTop.regionRank == 0)
            {
                Find("RegionRankInfo/RegionRank").SetActive(false);
                Find("RegionRankInfo/NoneRank").SetActive(true);
            }
            else
            {
                Find<UILabel>("RegionRankInfo/RegionRank").text = nationalBattleTop.regionRank == 0 ? Localization.Get("common_rankMatch_notEntry") : nationalBattleTop.regionRank.ToString();
                Find("RegionRankInfo/RegionRank").SetActive(true);
                Find("RegionRankInfo/NoneRank").SetActive(false);
            }

            var level = nationalBattleTop.level;
            var levelIndex = (int) level;
            Find<UITexture>("RegionStep/Step").mainTexture = ResourceLoader.Instance.LoadFrom<Texture>("common", level.GetTextureName());
            // The localized string serves as a format pattern for the department value. The result
            // is a texture name in the common bundle.
            Find<UITexture>("RegionStep/Step/Num").mainTexture = ResourceLoader.Instance.LoadFrom<Texture>("common", string.Format(Localization.Get("txtNB_regionNum_{0}"), level.GetDepartment()));

            // Level indices 6 through 10 get an East or West badge chosen from the user's
            // prefecture. Every other level hides the badge.
            if (levelIndex >= 6 && levelIndex <= 10)
            {
                Find<UITexture>("RegionStep/Step/EastWest").mainTexture = ResourceLoader.Instance.LoadFrom<Texture>("common", (nationalBattleTop.prefecture.GetEastNWest() == EastNWest.EAST ? "iconNB_Title_Step3_East" : "iconNB_Title_Step3_West"));
                Find("RegionStep/Step/EastWest").SetActive(true);
            }
            else
            {
                Find("RegionStep/Step/EastWest").SetActive(false);
            }
        }

        private void RenderHonorInfo()
        {
            Find<UILabel>("FameInfo/FamePoint").text = nationalBattleTop.famePoint.ToString("N0");
            // Win rate is wins over wins plus losses, ignoring draws. For example, 6 wins, 4
            // losses and 2 draws give 6/10 = 0.600. With no wins or losses the literal "0.000"
            // avoids dividing by zero.
            Find<UILabel>("FameInfo/ScoreLabel").Text(Localization.Get("NB_mainLobby_text07"),
                nationalBattleTop.win,
                nationalBattleTop.lose,
                nationalBattleTop.draw,
                nationalBattleTop.win + nationalBattleTop.lose == 0 ? "0.000" : (((float)nationalBattleTop.win) / (nationalBattleTop.win + nationalBattleTop.lose)).ToString("N3"));

            // A value of -1 means there is no next level. The remaining-points text is filled only
            // for other values, and exactly one of UpLevelLabel and MaxLevelLabel is shown.
            if (nationalBattleTop.getRemainNextLevelFamePoint != -1)
            {
                Find<UILabel>("FameInfo/UpLevelLabel").Text(Localization.Get("NB_mainLobby_UpLevelTxt"), nationalBattleTop.getRemainNextLevelFamePoint);
            }
            Find("FameInfo/UpLevelLabel").SetActive(nationalBattleTop.getRemainNextLevelFamePoint != -1);
            Find("FameInfo/MaxLevelLabel").SetActive(nationalBattleTop.getRemainNextLevelFamePoint == -1);
        }

        private void SetGamePoint()
        {
            // The gauge and the gift icons both derive from gamePoint, so they are redrawn
            // together here.
            RenderGamePointGauge();
            RenderGift();
        }

        /// <summary>
        /// Starts a new game-point cycle after all three gifts are claimed. Points and claim flags
        /// reset in the snapshot, and the gauge and gifts redraw from the reset values.
        /// </summary>
        private void ClearGamePointData()
        {
            nationalBattleTop.gamePoint = 0;
            nationalBattleTop.firstGamePointRewarded = false;
            nationalBattleTop.secondGamePointRewarded = false;
            nationalBattleTop.thirdGamePointRewarded = false;
            SetGamePoint();
        }

        private void RenderGamePointGauge()
        {
            // Example: 30 of 120 points gives 0.25, shown as 25.0 with a 157-pixel bar out of the
            // full 628. Progress of 1 or more fills the bar exactly.
            var progress = (float)nationalBattleTop.gamePoint / nationalBattleTop.maxGamePoint;

            Find<UILabel>("GiftInfo/ProgressNum").Text(Localization.Get("NB_mainLobby_text08"),
                (progress * 100).ToString("N1"));
            Find<UISprite>("GiftInfo/ProgressBar").width = progress >= 1 ? 628 : (int) (628 * progress);
        }

        private void RenderGift()
        {
            // Each gift is DISABLEGET below its threshold, otherwise ALREADYGET or ENABLEGET
            // depending on its claim flag. With thresholds 10, 20 and 30 and 25 points, gifts 1
            // and 2 unlock and gift 3 stays disabled.
            if (nationalBattleTop.gamePoint >= nationalBattleTop.firstGamePointRewardPoint)
            {
                SetGiftIcon(Find("GiftInfo/Gift1"), nationalBattleTop.firstGamePointRewarded ? GiftState.ALREADYGET : GiftState.ENABLEGET);
            }
            else
            {
                SetGiftIcon(Find("GiftInfo/Gift1"), GiftState.DISABLEGET);
            }

            if (nationalBattleTop.gamePoint >= nationalBattleTop.secondGamePointRewardPoint)
            {
                SetGiftIcon(Find("GiftInfo/Gift2"), nationalBattleTop.secondGamePointRewarded ? GiftState.ALREADYGET : GiftState.ENABLEGET);
            }
            else
            {
                SetGiftIcon(Find("GiftInfo/Gift2"), GiftState.DISABLEGET);
            }

            if (nationalBattleTop.gamePoint >= nationalBattleTop.thirdGamePointRewardPoint)
            {
                SetGiftIcon(Find("GiftInfo/Gift3"), nationalBattleTop.thirdGamePointRewarded ? GiftState.ALREADYGET : GiftState.ENABLEGET);
            }
            else
            {
                SetGiftIcon(Find("GiftInfo/Gift3"), GiftState.DISABLEGET);
            }
        }

        private void SetGiftIcon(GameObject giftObj, GiftState giftState)
        {
            // "On" shows for both unlocked states and "Off" only for the locked one. The
            // AlreadyGet overlay marks claimed gifts.
            UIUtils.Find(giftObj, "On").SetActive(giftState != GiftState.DISABLEGET);
            UIUtils.Find(giftObj, "Off").SetActive(giftState == GiftState.DISABLEGET);
            UIUtils.Find(giftObj, "AlreadyGet").SetActive(giftState == GiftState.ALREADYGET);
            // The effect and the collider are enabled only for ENABLEGET, so only an unlocked,
            // unclaimed gift glows and accepts taps.
            UIUtils.Find<EffectManager>(giftObj, string.Empty).Set(giftState == GiftState.ENABLEGET);
            UIUtils.Find<BoxCollider>(giftObj, string.Empty).enabled = giftState == GiftState.ENABLEGET;
        }

        private void RenderDailyMission()
        {
            // Mission rows are 1-based in the hierarchy, so missions[0] fills Mission1.
            for (var i = 0; i < nationalBattleTop.missions.Count; i++)
            {
                Find<UILabel>("DailyMission/Mission{0}/MissionName", i + 1).text = nationalBattleTop.missions[i].missionText;
                // The shown count is capped at the condition: 7 done against a condition of 5
                // reads 5/5.
                Find<UILabel>("DailyMission/Mission{0}/MissionPlayNum", i + 1).Text("{0}/{1}",
                    nationalBattleTop.missions[i].count > nationalBattleTop.missions[i].condition ? nationalBattleTop.missions[i].condition : nationalBattleTop.missions[i].count,
                    nationalBattleTop.missions[i].condition);

                if (nationalBattleTop.missions[i].count >= nationalBattleTop.missions[i].condition)
                {
                    Find("DailyMission/Mission{0}/Disable", i + 1).SetActive(false);
                    Find("DailyMission/Mission{0}/Stamp", i + 1).SetActive(true);
                    // The stamp effect, its tweens and the sound run only while clearView is
                    // false. This method does not set clearView, so each Show replays them until
                    // the snapshot changes.
                    Find<EffectManager>("DailyMission/Mission{0}/Stamp", i + 1).Set(!nationalBattleTop.missions[i].clearView);
                    Find<TweenScale>("DailyMission/Mission{0}/Stamp", i + 1).enabled = !nationalBattleTop.missions[i].clearView;
                    Find<TweenAlpha>("DailyMission/Mission{0}/Stamp", i + 1).enabled = !nationalBattleTop.missions[i].clearView;
                    if (!nationalBattleTop.missions[i].clearView)
                    {
                        SoundManager.Instance.PlaySoundByKey("NATIONALBATTLE_05");
                    }
				}
                else
                {
                    Find("DailyMission/Mission{0}/Disable", i + 1).SetActive(true);
                    Find("DailyMission/Mission{0}/Stamp", i + 1).SetActive(false);
                }
            }
            // The reward line shows only the first mission-clear reward's item name and amount.
            var item = CommonData.gameData.GetItemData(nationalBattleTop.missionClearRewards[0].id);
            Find<UILabel>("DailyMission/RewardInfo/RewardCount").Text("{0} {1}", item.Name, nationalBattleTop.missionClearRewards[0].amount.ToString("N0"));
        }

        private void RenderBuff()
        {
            // The buff panel appears only when prefectureBuff is positive, and it names last
            // week's winning prefecture.
            if (nationalBattleTop.prefectureBuff > 0)
            {
                Find<UILabel>("Buff/BuffRegion").text = I18nUtils.ToLocalizedString(nationalBattleTop.lastWeekWinner);
                Find("Buff").SetActive(true);
            }
            else
            {
                Find("Buff").SetActive(false);
            }
        }

        private void OnClickGetRewardBtn(int seq)
        {
            StartCoroutine(Post_NB_GetGPReward(seq));
        }

        private IEnumerator Post_NB_GetGPReward(int seq)
        {
            try
            {
                // Loading is raised before the request and lowered in finally, so every exit
                // clears it, including the early break on a failed result.
                Loading = true;
                yield return null;
                using (var req = HttpApi.Post_NB_GetGPReward(seq))
                {
                    // On an error, the custom handler sends the user back to home.
                    HttpApiUtils.SetCustomErrorHandler(req, r => NPBUIManager.Instance.GoToHome(), false);
                    // Polls once per frame until the request reaches a final state.
                    while (!req.State.IsFinal())
                        yield return null;

                    // A non-OK result leaves the gift icons and claim flags untouched.
                    if (!req.ResultState.IsOK())
                        yield break;

                    var rewards = HttpApiUtils.GetResponse<System.Collections.Generic.List<Item>>(req);
                    UIManager.Instance.Popup<CommonItemRewardPopup>().Open(rewards, Localization.Get("NB_Reward_GamePT"));
                    // Only the claimed gift's icon is updated here; RenderGift is not rerun.
                    SetGiftIcon(Find("GiftInfo/Gift{0}", seq), GiftState.ALREADYGET);
                    SetGamePointRewarded(seq);
                    // Once all three flags are set, the cycle resets through ClearGamePointData.
                    if (nationalBattleTop.firstGamePointRewarded && nationalBattleTop.secondGamePointRewarded && nationalBattleTop.thirdGamePointRewarded)
                    {
                        ClearGamePointData();
                    }
                }
            }
            finally
            {
                Loading = false;
            }
        }

        private void SetGamePointRewarded(int seq)
        {
            // Any seq other than 1 or 2 marks the third gift.
            if (seq == 1)
            {
                nationalBattleTop.firstGamePointRewarded = true;
            }
            else if (seq == 2)
            {
                nationalBattleTop.secondGamePointRewarded = true;
            }
            else
            {
                nationalBattleTop.thirdGamePointRewarded = true;
            }
        }

        private void OnClickExplainBtn()
        {
            UIManager.Instance.Popup<Tutorial_ModeGuidePopup>().Open(TutorialModeGuideType.NationalBattle);
        }

        private void OnClickSearchingBtn()
        {
            nationalBattleView.SearchingPlayer();
        }

        private void OnClickAvailableGetPlayerBtn()
        {
            NB_GettablePlayerListPopup.Open(nationalBattleTop.prefecture);
        }

        private void OnClickOrderBtn()
        {
            // When RemoveEventLineup returns true for this handler, the lineup is not opened.
            if (NPBUIManager.Instance.RemoveEventLineup(OnClickOrderBtn)) return;

            LineupView.ShowLineup(LineupType.NATIONAL_BATTLE, LineupPrevState.NationalBattle, LineupView_Lineup.Tab.Fielder);
        }

        private void OnClickRewardInfoBtn()
        {
            UIManager.Instance.Popup<NB_RewardInfoPopup>().Open();
        }

        private void OnClickRankingBtn()
        {
            UIManager.Instance.Popup<NB_RankInfoPopup>().Open(nationalBattleTop.prefecture.GetProvince());
        }

        private void OnHelpInfoBtn(GameObject sender, bool state)
        {
            // Pressing shows the region tooltip; releasing closes it.
            if (state)
            {
                UIManager.Instance.Popup<Tooltip_MessagePopup>()
                    .Open(Localization.Get("NB_mainLobby_RegionTooltip_title"), Localization.Get("NB_mainLobby_text18"));
            }
            else
            {
                UIManager.Instance.Popup<Tooltip_MessagePopup>().Close();
            }
        }

        private void OnClickFameDetailInfoBtn()
        {
            NPBUIManager.Instance.Popup<NB_LevelDetailInfoPopup>().Open();
        }

        /// <summary>
        /// Deactivates the GameObject directly rather than going through the layer's own methods.
        /// </summary>
        public void Hide()
        {
            this.gameObject.SetActive(false);
        }

        /// <summary>
        /// Display states of a game-point gift, chosen in RenderGift and applied by SetGiftIcon.
        /// </summary>
        private enum GiftState
        {
            ALREADYGET,
            ENABLEGET,
            DISABLEGET
        }
    }
}
