/*
 * Shows the star challenge result screen. A gauge charges toward the result score's share of the
 * three-star standing point, lights up each of three star rewards as its threshold is crossed, and
 * can then charge a second time to the total score. Init stores the match data, the nullable win
 * flag and the result, fills four reward slots, places the star slots by their threshold ratios
 * and shows the layer; Show then starts the animation. The Next button stays disabled until the
 * animation and any tutorials finish. After that, Next walks through the experience, item and
 * final-stage popups, records stage progress in PlayerPrefs and loads the star challenge scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Valvador;

namespace BRIDEREN
{
	public class Result_StarChallenge : UILayer
	{
		private GameStartDataParam startParam;
		private IngameState ingameState;
		/// <summary>
		/// Null when no outcome is given; only a true value can trigger the star tutorial.
		/// </summary>
		private bool? bMyWin;
		
		public bool ShowEnd { get; private set; }
		private GameObject pointInfoObj;
		private UIProgressBar gauge;
		/// <summary>
		/// Server result; thresholds, scores, rewards and tutorial flags are all read from it.
		/// </summary>
		private StarChallengeGameResult result;
		
		/// <summary>
		/// Duration a charge aims to take; t reaches 1 after this many seconds.
		/// </summary>
		[SerializeField] private float chargingTime = 0.5f;
		[SerializeField] private float checkTime = 2f;
		/// <summary>
		/// Start time of the current charge, or 0 when idle, so ElapsedTime reads 0 outside a
		/// charge.
		/// </summary>
		private float showTime = 0;
		public float ElapsedTime => (showTime > 0) ? Time.time - showTime : 0f;

		/// <summary>
		/// checkValues[i] is the gauge fraction for slot Item_{i+1}; bRenderEffects limits each
		/// slot's effect to one play across both charges.
		/// </summary>
		private float[] checkValues = new float[3];
		private bool[] bRenderEffects = new bool[3];
        
        public override UILayerTypes LayerType { get { return UILayerTypes.Default; } }
        
        public void Init(GameStartDataParam startParam, IngameState ingameState, bool? bMyWin
                       , StarChallengeGameResult result)
        {
            this.startParam    = startParam;
            this.ingameState   = ingameState;
            this.bMyWin        = bMyWin;
            this.result        = result;
            ShowEnd = false;

            InitInfo();
            ShowLayer();
        }

        protected override void OnFirstShow()
        {
            EventDelegate.Add(Find<UIButton>("NextBtn").onClick, OnClick_NextBtn);
            EventDelegate.Add(Find<UIButton>("RecordBtn").onClick, OnClick_RecordBtn);
            EventDelegate.Add(Find<UIButton>("PointInfo/GaugeInfo/DetailBtn").onClick, OnClick_DetailBtn);
        }
        
        public void Show()
        {
            StartCoroutine(ShowResult());
        }
        
        void InitInfo()
        {
            var gaugeInfo = Find("PointInfo/GaugeInfo");
            InitObject();
            
            // Four slots, Item_0 to Item_3, read gameRewardInfo entries 0 to 3; Item_0 has no
            // star, and slots 1 to 3 are the star rewards.
            for (int i = 0; i <= 3; i++)
            {
	            var itemData = result.gameRewardInfo[i];
	            var item = CommonData.gameData.GetItemData(itemData.id);
	            TextureStyles.ItemIcon(UIUtils.Find<UITexture>(gaugeInfo, "Item_{0}/Icon", i), item);
	            UIUtils.Find<UILabel>(gaugeInfo, "Item_{0}/Amount", i).text = itemData.amount.ToString("N0");
	            
	            // Star slots start dimmed, with the star at 0.3 alpha and the Dim overlay on; on
	            // the final stage the star icon is hidden.
	            if (i > 0)
	            {
		            UIUtils.Find(gaugeInfo, "Item_{0}/Star", i).SetActive(startParam.finalStage == false);
		            UIUtils.Find<UISprite>(gaugeInfo, "Item_{0}/Star", i).alpha = 0.3f;
		            UIUtils.Find(gaugeInfo, "Item_{0}/Dim", i).SetActive(true);
	            }
            }
            
            Find<UIButton>("PointInfo/GaugeInfo/DetailBtn").isEnabled = false;
            // Both buttons are re-enabled by ShowResult: Detail after charging, and Next after any
            // tutorials.
            Find<UIButton>("NextBtn").isEnabled = false;
        }
        
        void InitObject()
        {
            GameObject target = null;
            Vector3 xPosition = Vector3.zero;
            float powWidth = 0f;
            
            pointInfoObj = Find("PointInfo");
            gauge = UIUtils.Find<UIProgressBar>(pointInfoObj, "GaugeInfo");
            int width = UIUtils.Find<UISprite>(pointInfoObj, "GaugeInfo").width;

            // point icon
            target = UIUtils.Find(pointInfoObj, "GaugeInfo/Item_1");
            // Example: star points 100, 200 and 400 with width 800 give fractions 0.25 and 0.5, so
            // Item_1 sits at x 200, Item_2 at x 400, and Item_3 at the full 800.
            powWidth = (float)result.starOneStandingPoint / result.starThreeStandingPoint;
            xPosition = target.transform.localPosition;
            xPosition.x = width * powWidth;
            target.transform.localPosition = xPosition;
            checkValues[0] = powWidth;

            target = UIUtils.Find(pointInfoObj, "GaugeInfo/Item_2");
            powWidth = (float)result.starTwoStandingPoint / result.starThreeStandingPoint;
            xPosition = target.transform.localPosition;
            xPosition.x = width * powWidth;
            target.transform.localPosition = xPosition;
            checkValues[1] = powWidth;

            target = UIUtils.Find(pointInfoObj, "GaugeInfo/Item_3");
            powWidth = 1f;
            xPosition = target.transform.localPosition;
            xPosition.x = width * powWidth;    
            target.transform.localPosition = xPosition;
            checkValues[2] = powWidth;
            
            // tacticscore icon
            target = UIUtils.Find(pointInfoObj, "GaugeInfo/TacticScore");
            // Marks where the result score ends along the gauge; it stays hidden until ShowResult
            // pops it.
            powWidth = (float)result.ResultSocre / result.starThreeStandingPoint;
            xPosition = target.transform.localPosition;
            xPosition.x = width * powWidth;    
            target.transform.localPosition = xPosition;
            target.SetActive(false);
        }
        
        IEnumerator ShowResult()
        {
            // Fraction of the three-star point reached by the result score; ChargingExpGauge
            // clamps its target to 1.
            float to = (float)result.ResultSocre / result.starThreeStandingPoint;

            yield return new WaitForSeconds(1.0f);
            yield return StartCoroutine(ChargingExpGauge(0f, to));
            
            // The tactic phase plays only for a positive tactic score when the first fraction is
            // below 1.
            if (result.TacticScore > 0 && to < 1f)
            {
                yield return new WaitForSeconds(0.5f);
                var tween = Find<TweenScale>("PointInfo/GaugeInfo/TacticScore");
                tween.gameObject.SetActive(true);
                tween.ResetToBeginning();
                tween.PlayForward();
                yield return new WaitForSeconds(1.0f);
                
                tween.gameObject.SetActive(false);

                var from = to;
                // The second charge runs from the first fraction up to the total score fraction.
                to = (float)result.TotalScore / result.starThreeStandingPoint;
                
                yield return new WaitForSeconds(0.5f);
                yield return StartCoroutine(ChargingExpGauge(from, to));
            }

            ShowEnd = true;
            Find<UIButton>("PointInfo/GaugeInfo/DetailBtn").isEnabled = true;

            // The star tutorial plays once per user: it needs a win and a PlayerPrefs key that
            // does not yet hold the user's authId, which Tutorial_GetStar writes.
            if (bMyWin != null && bMyWin.Value && PlayerPrefs.GetString(string.Format("Tutorial_GetStar_{0}", CommonData.user.authId), string.Empty) != CommonData.user.authId)
            {
	            Tutorial_GetStar();
	            
	            while (Tutorial_ScenarioPopup.IsActive)
		            yield return null;
            }

            // LOSE_THREE_STAR_CHALLENGE and LOSE_JAPANESE_FIRST each open their own scenario, and
            // other values open none; the loop waits only while a scenario popup is active.
            if (result.tutorialResult != null)
            {
	            if (result.tutorialResult == TutorialType.LOSE_THREE_STAR_CHALLENGE)
	            {
		            Tutorial_Lose_3();
	            }
	            else if (result.tutorialResult == TutorialType.LOSE_JAPANESE_FIRST)
	            {
		            Tutorial_Lose_FinalStage();
	            }

	            while (Tutorial_ScenarioPopup.IsActive)
		            yield return null;
            }
            
            // Next becomes clickable only after charging and every tutorial wait above have
            // finished.
            Find<UIButton>("NextBtn").isEnabled = true;
        }
        
        private void CheckAquireStar()
        {
	        // Called on each charging frame. The first time the gauge reaches a threshold, the
	        // slot's effect plays, its star goes to full alpha, the Dim overlay hides and a sound
	        // plays; the star effect stays off on the final stage.
	        for (int i = 0; i < 3; i++)
	        {
		        if (!bRenderEffects[i] && gauge.value >= checkValues[i])
		        {
			        bRenderEffects[i] = true;
			        UIUtils.Find<EffectManager>(gauge.gameObject, "Item_{0}", i + 1).Set(true);
			        UIUtils.Find<EffectManager>(gauge.gameObject, "Item_{0}/Star/Effect", i + 1).Set(startParam.finalStage == false);
			        UIUtils.Find<UISprite>(gauge.gameObject, "Item_{0}/Star", i + 1).alpha = 1f;
			        UIUtils.Find(gauge.gameObject, "Item_{0}/Dim", i + 1).SetActive(false);
			        SoundManager.Instance.PlaySoundByKey("INGAME_RESULT_STAR");
		        }
	        }
        }
        
        private IEnumerator ChargingExpGauge(float from, float to)
        {
	        float t = 0;
	        if (to >= 1f)
		        to = 1f;

	        showTime = Time.time;
			
	        while (true)
	        {
		        // Mathf.Lerp clamps t to 0..1, so the gauge holds at the target once t passes 1.
		        t += Time.deltaTime / chargingTime;
		        gauge.value = Mathf.Lerp(from, to, t);
			
		        CheckAquireStar();

		        // Finishes once the target or chargingTime is reached, and snaps the gauge to the
		        // target.
		        if (gauge.value >= to || ElapsedTime > chargingTime)
		        {
			        gauge.value = to;
			        showTime = 0f;
			        yield break;
		        }

		        yield return null;

		        // Checked after the yield; this exit leaves the gauge where it is.
		        if (ElapsedTime >= checkTime)
		        {
			        showTime = 0f;
			        yield break;
		        }
	        }
        }

        IEnumerator NextProcess()
        {
	        // The experience popup gets my lineup, chosen by MyHomeAway, and the MVP found by
	        // heroPlayerId; each later step waits for the previous popup to close.
	        var mvpPlayer = startParam.simpleIngame.FindPlayer(result.heroPlayerId);
	        var expPopup = UIManager.Instance.Popup<GameAquireExpPopup>().Open((startParam.MyHomeAway == HomeAway.AWAY) ? ingameState.AwayLineup : ingameState.HomeLineup, mvpPlayer, result);

	        while (!expPopup.State.IsClosed())
		        yield return null;

	        // The item popup appears only for a non-empty reward list.
	        if (result.rewards != null 
		        && result.rewards.Count > 0)
	        {
		        var itemPopup = UIManager.Instance.Popup<GameAquirepItemPopup>().Open(result.rewards);
		        
		        while (!itemPopup.State.IsClosed())
			        yield return null;
	        }

	        // Final stage only. With final-stage rewards, the stored stage info is deleted, the
	        // clear event is sent with the league level and the victory popup is shown; without
	        // them, stage info is deleted only on a final-stage loss.
	        if (startParam.finalStage)
	        {
		        if (result.finalStageRewards != null 
		            && result.finalStageRewards.Count > 0)
		        {
			        PlayerPrefs.DeleteKey(string.Format("SC_StageInfos_{0}", CommonData.user.authId));
			        // 최종 스테이지 클리어 여부 기록.
			        PlayerPrefs.SetString(string.Format("SC_IsFinishLevel_{0}", startParam.leagueLevel), "True");
			        PlayerPrefs.Save();
			        
			        SdkManager.Instance.SendAdjustStarChallengeLevelClearEvent(startParam.leagueLevel);

			        var victoryPopup = UIManager.Instance.Popup<StarChallengeFinalStageVictoryPopup>().Open(result.finalStageRewards);
			        
			        while(!victoryPopup.State.IsClosed())
				        yield return null;
		        }
		        else
		        {
			        if (result.finalStageLoss)
				        PlayerPrefs.DeleteKey(string.Format("SC_StageInfos_{0}", CommonData.user.authId));
		        }
	        }

	        // The level tutorial plays once per user after the main tutorial has finished, guarded
	        // by the key that Tutorial_Level3 writes.
	        if (CommonData.user.tutorialStep == TutorialStep.FINISH
	            && PlayerPrefs.GetString(string.Format("Tutorial_StarChallengeResult_{0}", CommonData.user.authId), string.Empty) != CommonData.user.authId)
	        {
		        Tutorial_Level3();
		        while (Tutorial_ScenarioPopup.IsActive)
			        yield return null;
	        }

	        // The loading parameter is cleared, then recreated only to carry the final-stage loss
	        // flag into the StarChallenge scene.
	        CommonData.gameData.starChallengeLoadingParam = null;
	        
	        if (result.finalStageLoss)
	        {
		        CommonData.gameData.starChallengeLoadingParam = new LoadingParam_StarChallenge();
		        CommonData.gameData.starChallengeLoadingParam.finalStageLoss = true;
	        }
	        
	        UIManager.Instance.LoadLevel("StarChallenge", "StarChallengeView");
        }
        
        #region EVENT CALLBABK
        public void OnClick_NextBtn()
        {
	        // Ignores clicks while the button is disabled, that is, before ShowResult has
	        // finished.
	        if (Find<UIButton>("NextBtn").isEnabled == false)
		        return;
	        
	        StartCoroutine(NextProcess());
        }
        
        void OnClick_RecordBtn()
        {
            GameRecordData recordData = new GameRecordData();
            recordData.myTeam = startParam.MyTeam;
            recordData.otherTeam = startParam.OtherTeam;
            
            // When MyHomeAway is AWAY, my lineup is the away lineup and the opponent's is the home
            // lineup.
            recordData.myLineup = (startParam.MyHomeAway == HomeAway.AWAY) ? ingameState.AwayLineup : ingameState.HomeLineup;
            recordData.otherLineup = (startParam.MyHomeAway == HomeAway.AWAY) ? ingameState.HomeLineup : ingameState.AwayLineup;

            UIManager.Instance.Popup<IngameRecordPopup>().Open(recordData);
        }
        
        void OnClick_DetailBtn()
        {
	        // Shows the total score together with its standing point breakdown.
	        UIManager.Instance.Popup<StarChallengeStandingPointPopup>().Open(result.TotalScore, result.standingPoints);
        }
        #endregion
        
        private void Tutorial_GetStar()
        {
	        // Writing the authId first marks this tutorial as seen; the check in ShowResult
	        // compares against it.
	        PlayerPrefs.SetString(string.Format("Tutorial_GetStar_{0}", CommonData.user.authId), CommonData.user.authId);
	        var popup = UIManager.Instance.Popup<Tutorial_ScenarioPopup>();
	        popup.Open();
			
	        var mentData = new Tutorial_MentData();
	        mentData.type = TutorialMentType.Type_C;
	        mentData.ment = "tutorial_play_scenario_star_info_text01";
	        mentData.naviDatas.Add(new Tutorial_SpineData { ani_name = "HappyTalk", loop = false });
	        mentData.naviDatas.Add(new Tutorial_SpineData { ani_name = "HappyIdle", loop = true });
	        popup.AddMent(mentData);
	        
			mentData = new Tutorial_MentData();
	        mentData.type = TutorialMentType.Type_C;
	        mentData.ment = "tutorial_play_scenario_star_info_text02";
	        mentData.naviDatas.Add(new Tutorial_SpineData { ani_name = "CuriousTalk", loop = false });
	        mentData.naviDatas.Add(new Tutorial_SpineData { ani_name = "CuriousIdle", loop = true });
	        popup.AddMent(mentData);
			
	        mentData = new Tutorial_MentData();
	        mentData.type = TutorialMentType.Type_C;
	        mentData.ment = "tutorial_play_scenario_star_info_text03";
	        mentData.naviDatas.Add(new Tutorial_SpineData { ani_name = "CuriousTalk", loop = false });
	        mentData.naviDatas.Add(new Tutorial_SpineData { ani_name = "CuriousIdle", loop = true });
	        popup.AddMent(mentData);

	        // After the three lines, the scenario asks for a touch on the detail button and shows
	        // a toast; ShowResult has already enabled that button by then.
	        popup.AddTouch(Find<BoxCollider>("PointInfo/GaugeInfo/DetailBtn"));
	        popup.AddToastMsg("tutorial_help_text04");
			
	        popup.AddEnd();
        }
		
        private void Tutorial_Level3()
        {
	        // Marks the level tutorial as seen for this user before building its two-line
	        // scenario.
	        PlayerPrefs.SetString(string.Format("Tutorial_StarChallengeResult_{0}", CommonData.user.authId), CommonData.user.authId);
	        var popup = UIManager.Instance.Popup<Tutorial_ScenarioPopup>();
	        popup.Open();
			
	        var mentData = new Tutorial_MentData();
	        mentData.type = TutorialMentType.Type_A;
	        mentData.ment = "tutorial_scenario_NB_text01";
	        mentData.naviDatas.Add(new Tutorial_SpineData { ani_name = "NormalTalk", loop = false });
	        mentData.naviDatas.Add(new Tutorial_SpineData { ani_name = "Idle", loop = true });
	        popup.AddMent(mentData);
			
	        mentData = new Tutorial_MentData();
	        mentData.type = TutorialMentType.Type_A;
	        mentData.ment = "tutorial_scenario_NB_text02";
	        mentData.naviDatas.Add(new Tutorial_SpineData { ani_name = "NormalTalk", loop = false });
	        mentData.naviDatas.Add(new Tutorial_SpineData { ani_name = "Idle", loop = true });
	        popup.AddMent(mentData);
			
	        popup.AddEnd();
        }
        
        private void Tutorial_Lose_3()
        {
	        // Two-line scenario opened for LOSE_THREE_STAR_CHALLENGE; ShowResult waits until it
	        // closes.
	        var popup = UIManager.Instance.Popup<Tutorial_ScenarioPopup>();
	        popup.Open();
			
	        var mentData = new Tutorial_MentData();
	        mentData.type = TutorialMentType.Type_C;
	        mentData.ment = "tutorial_play_scenario_StarChallenge_text01";
	        mentData.naviDatas.Add(new Tutorial_SpineData { ani_name = "CuriousTalk", loop = false });
	        mentData.naviDatas.Add(new Tutorial_SpineData { ani_name = "CuriousIdle", loop = true });
	        popup.AddMent(mentData);
			
	        mentData = new Tutorial_MentData();
	        mentData.type = TutorialMentType.Type_C;
	        mentData.ment = "tutorial_play_scenario_StarChallenge_text02";
	        mentData.naviDatas.Add(new Tutorial_SpineData { ani_name = "CuriousTalk", loop = false });
	        mentData.naviDatas.Add(new Tutorial_SpineData { ani_name = "CuriousIdle", loop = true });
	        popup.AddMent(mentData);
			
	        popup.AddEnd();
        }
        
        private void Tutorial_Lose_FinalStage()
        {
	        // Three-line scenario opened for LOSE_JAPANESE_FIRST; ShowResult waits until it
	        // closes.
	        var popup = UIManager.Instance.Popup<Tutorial_ScenarioPopup>();
	        popup.Open();
			
	        var mentData = new Tutorial_MentData();
	        mentData.type = TutorialMentType.Type_C;
	        mentData.ment = "tutorial_play_scenario_StarChallenge_text03";
	        mentData.naviDatas.Add(new Tutorial_SpineData { ani_name = "CuriousTalk", loop = false });
	        mentData.naviDatas.Add(new Tutorial_SpineData { ani_name = "CuriousIdle", loop = true });
	        popup.AddMent(mentData);
			
	        mentData = new Tutorial_MentData();
	        mentData.type = TutorialMentType.Type_C;
	        mentData.ment = "tutorial_play_scenario_StarChallenge_text04";
	        mentData.naviDatas.Add(new Tutorial_SpineData { ani_name = "CuriousTalk", loop = false });
	        mentData.naviDatas.Add(new Tutorial_SpineData { ani_name = "CuriousIdle", loop = true });
	        popup.AddMent(mentData);
	        
	        mentData = new Tutorial_MentData();
	        mentData.type = TutorialMentType.Type_C;
	        mentData.ment = "tutorial_play_scenario_StarChallenge_text05";
	        mentData.naviDatas.Add(new Tutorial_SpineData { ani_name = "CuriousTalk", loop = false });
	        mentData.naviDatas.Add(new Tutorial_SpineData { ani_name = "CuriousIdle", loop = true });
	        popup.AddMent(mentData);
			
	        popup.AddEnd();
        }
	}
}
