/*
 * Shows the national battle result screen. A gauge charges from zero toward the result score's
 * share of the three-star standing point, marks each of three honor-point thresholds as it passes
 * them, and can then charge a second time up to the total score. Init stores the start data,
 * in-game state and server response, places the threshold icons by the same ratios and shows the
 * layer. Show must be called afterwards to start the animation. ShowEnd turns true and the detail
 * button is enabled only after the animation finishes, and the Next button opens the experience
 * popup and then the result popup.
 */
using System.Linq;
using Valvador;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace BRIDEREN
{
    public class Result_NationalBattle : UILayer
    {
        private GameStartDataParam startParam;
        private IngameState ingameState;
        /// <summary>
        /// Server response; every gauge ratio, label and popup below reads its gameResult.
        /// </summary>
        private NationalBattleGameResultRespone respone;
        
        /// <summary>
        /// Set to true by ShowResult once all gauge charging is done, and reset to false by Init.
        /// </summary>
        public bool ShowEnd { get; private set; }
        private GameObject pointInfoObj;
        private UIProgressBar gauge;
        
        /// <summary>
        /// Seconds a single charge aims to take: t grows by deltaTime divided by this, so t reaches
        /// 1 after chargingTime seconds.
        /// </summary>
        [SerializeField] private float chargingTime = 0.5f;
        /// <summary>
        /// Upper limit in seconds, checked after each frame's yield; a charge still running by then
        /// stops wherever the gauge is.
        /// </summary>
        [SerializeField] private float checkTime = 2f;
        /// <summary>
        /// Time.time at the start of the current charge, or 0 when no charge runs, which makes
        /// ElapsedTime read 0.
        /// </summary>
        private float showTime = 0;
        public float ElapsedTime => (showTime > 0) ? Time.time - showTime : 0f;

        /// <summary>
        /// Gauge fractions at which the three honor points are reached, filled by InitObject;
        /// bRenderEffects records which ones have already played, so each fires once across both
        /// charges.
        /// </summary>
        private float[] checkValues = new float[3];
        private bool[] bRenderEffects = new bool[3];
        
        public override UILayerTypes LayerType { get { return UILayerTypes.Default; } }
        
        public void Init(GameStartDataParam startParam, IngameState ingameState
                       , NationalBattleGameResultRespone respone)
        {
            this.startParam    = startParam;
            this.ingameState   = ingameState;
            this.respone       = respone;
            ShowEnd = false;

            // InitInfo runs before ShowLayer so the icons are placed and labelled before the layer
            // appears.
            InitInfo();
            ShowLayer();
        }

        protected override void OnFirstShow()
        {
            // Handlers are attached once, on the layer's first show.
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

            // All three honor labels show the same per-star value; for example, pointPerStar 5
            // gives +5 on each.
            for (int i = 0; i < 3; i++)
                UIUtils.Find<UILabel>(gaugeInfo, "HonorPoint_{0}", i).text = string.Format("+{0}", respone.gameResult.pointPerStar);
            
            // Stays disabled until ShowResult finishes charging.
            Find<UIButton>("PointInfo/GaugeInfo/DetailBtn").isEnabled = false; 
        }
        
        void InitObject()
        {
            GameObject target = null;
            Vector3 xPosition = Vector3.zero;
            float powWidth = 0f;
            
            pointInfoObj = Find("PointInfo");
            gauge = UIUtils.Find<UIProgressBar>(pointInfoObj, "GaugeInfo");
            // Each icon's x position is this sprite width scaled by a fraction of the three-star
            // standing point.
            int width = UIUtils.Find<UISprite>(pointInfoObj, "GaugeInfo").width;

            // point icon
            target = UIUtils.Find(pointInfoObj, "GaugeInfo/HonorPoint_0");
            // Example: standing points 100, 200 and 300 with width 600 give fractions 1/3 and 2/3,
            // which place HonorPoint_0 at x 200 and HonorPoint_1 at x 400; HonorPoint_2 always
            // sits at the full width.
            powWidth = (float)respone.gameResult.starOneStandingPoint / respone.gameResult.starThreeStandingPoint;
            xPosition = target.transform.localPosition;
            xPosition.x = width * powWidth;
            target.transform.localPosition = xPosition;
            checkValues[0] = powWidth;

            target = UIUtils.Find(pointInfoObj, "GaugeInfo/HonorPoint_1");
            powWidth = (float)respone.gameResult.starTwoStandingPoint / respone.gameResult.starThreeStandingPoint;
            xPosition = target.transform.localPosition;
            xPosition.x = width * powWidth;
            target.transform.localPosition = xPosition;
            checkValues[1] = powWidth;

            target = UIUtils.Find(pointInfoObj, "GaugeInfo/HonorPoint_2");
            powWidth = 1f;
            xPosition = target.transform.localPosition;
            xPosition.x = width * powWidth;    
            target.transform.localPosition = xPosition;
            checkValues[2] = powWidth;
            
            // tacticscore icon
            target = UIUtils.Find(pointInfoObj, "GaugeInfo/TacticScore");
            // The TacticScore icon marks where the result score ends, clamped to the gauge end; it
            // stays hidden until ShowResult pops it.
            powWidth = (float)respone.gameResult.ResultSocre / respone.gameResult.starThreeStandingPoint;
            if (powWidth > 1f) powWidth = 1f;
            xPosition = target.transform.localPosition;
            xPosition.x = width * powWidth;    
            target.transform.localPosition = xPosition;
            target.SetActive(false);
        }

        IEnumerator ShowResult()
        {
            // First target is the result score's share of the three-star point, clamped to 1; for
            // example, 250 of 300 gives 0.833, which passes the first two thresholds.
            float to = (float)respone.gameResult.ResultSocre / respone.gameResult.starThreeStandingPoint;
            if (to > 1f) to = 1f;

            yield return new WaitForSeconds(1.0f);
            yield return StartCoroutine(ChargingExpGauge(0f, to));
            
            // The tactic phase plays only when there is a tactic score and the first charge left
            // room on the gauge.
            if (respone.gameResult.TacticScore > 0 && to < 1f)
            {
                yield return new WaitForSeconds(0.5f);
                var tween = Find<TweenScale>("PointInfo/GaugeInfo/TacticScore");
                tween.gameObject.SetActive(true);
                tween.ResetToBeginning();
                tween.PlayForward();
                yield return new WaitForSeconds(1.0f);
                
                tween.gameObject.SetActive(false);

                var from = to;
                // Second target is the total score fraction, also clamped; the gauge continues
                // from where the first charge stopped.
                to = (float)respone.gameResult.TotalScore / respone.gameResult.starThreeStandingPoint;

                if (to > 1f)
                    to = 1f;

                yield return new WaitForSeconds(0.5f);
                yield return StartCoroutine(ChargingExpGauge(from, to));
            }
            
            ShowEnd = true;

            Find<UIButton>("PointInfo/GaugeInfo/DetailBtn").isEnabled = true;

            // A scenario plays only when the response names a tutorial: LOSE_THREE_NATIONAL opens
            // the lose scenario, and the coroutine then waits while any scenario popup is active.
            if (respone.gameResult.tutorialResult != null)
            {
                if (respone.gameResult.tutorialResult == TutorialType.LOSE_THREE_NATIONAL)
                {
                    Tutorial_Lose_3();
                }

                while (Tutorial_ScenarioPopup.IsActive)
                    yield return null;
            }
        }
        
        private void CheckHonorPoint()
        {
            // Called on every charging frame. The first time the gauge reaches a threshold, that
            // point's effect plays, its label turns green and a sound plays.
            for (int i = 0; i < 3; i++)
            {
                if (!bRenderEffects[i] && gauge.value >= checkValues[i])
                {
                    bRenderEffects[i] = true;
                    UIUtils.Find<EffectManager>(gauge.gameObject, "HonorPoint_{0}/Texture", i).Set(true);
                    UIUtils.Find<UILabel>(gauge.gameObject, "HonorPoint_{0}", i).color = new Color32(0x60, 0xff, 0x00, 0xff);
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
			    // t is not clamped here; Mathf.Lerp clamps it to 0..1, so the gauge holds at the
			    // target once t passes 1.
			    t += Time.deltaTime / chargingTime;
			    gauge.value = Mathf.Lerp(from, to, t);
			
			    CheckHonorPoint();

			    // Finishes when the target is reached or chargingTime has elapsed, and snaps the
			    // gauge exactly to the target.
			    if (gauge.value >= to || ElapsedTime > chargingTime)
			    {
				    gauge.value = to;
				    showTime = 0f;
				    yield break;
			    }

			    yield return null;

			    // Checked after the frame yield; this exit leaves the gauge value as it was.
			    if (ElapsedTime >= checkTime)
			    {
				    showTime = 0f;
				    yield break;
			    }
		    }
	    }

        IEnumerator NextProcess()
        {
            // The MVP is found by the response's hero player id, and my lineup is chosen by
            // MyHomeAway, with the away side using AwayLineup.
            var mvpPlayer = startParam.simpleIngame.FindPlayer(respone.gameResult.heroPlayerId);
            var expPopup = UIManager.Instance.Popup<GameAquireExpPopup>().Open((startParam.MyHomeAway == HomeAway.AWAY) ? ingameState.AwayLineup : ingameState.HomeLineup, mvpPlayer, respone.gameResult);

            // The result popup opens only after the experience popup reports closed.
            while (!expPopup.State.IsClosed())
                yield return null;
            
            var resultPopup = UIManager.Instance.Popup<NB_GameResultPopup>().Open(respone);
        }
        
        private void Tutorial_Lose_3()
        {
            // Queues three lines of the lose scenario, each a talk animation followed by a looping
            // idle, then ends the sequence; ShowResult waits on Tutorial_ScenarioPopup.IsActive.
            var popup = UIManager.Instance.Popup<Tutorial_ScenarioPopup>();
            popup.Open();
			
            var mentData = new Tutorial_MentData();
            mentData.type = TutorialMentType.Type_C;
            mentData.ment = "tutorial_play_scenario_NB_text01";
            mentData.naviDatas.Add(new Tutorial_SpineData { ani_name = "CuriousTalk", loop = false });
            mentData.naviDatas.Add(new Tutorial_SpineData { ani_name = "CuriousIdle", loop = true });
            popup.AddMent(mentData);
			
            mentData = new Tutorial_MentData();
            mentData.type = TutorialMentType.Type_C;
            mentData.ment = "tutorial_play_scenario_NB_text02";
            mentData.naviDatas.Add(new Tutorial_SpineData { ani_name = "CuriousTalk", loop = false });
            mentData.naviDatas.Add(new Tutorial_SpineData { ani_name = "CuriousIdle", loop = true });
            popup.AddMent(mentData);
			
            mentData = new Tutorial_MentData();
            mentData.type = TutorialMentType.Type_C;
            mentData.ment = "tutorial_play_scenario_NB_text03";
            mentData.naviDatas.Add(new Tutorial_SpineData { ani_name = "CuriousTalk", loop = false });
            mentData.naviDatas.Add(new Tutorial_SpineData { ani_name = "CuriousIdle", loop = true });
            popup.AddMent(mentData);
			
            popup.AddEnd();
        }
        
        #region EVENT CALLBABK
        public void OnClick_NextBtn()
        {
            StartCoroutine(NextProcess());
        }
        
        void OnClick_RecordBtn()
        {
            GameRecordData recordData = new GameRecordData();
            recordData.myTeam = startParam.MyTeam;
            recordData.otherTeam = startParam.OtherTeam;
            
            // Lineups are picked by MyHomeAway: when away, my lineup is the away lineup and the
            // opponent's is the home lineup.
            recordData.myLineup = (startParam.MyHomeAway == HomeAway.AWAY) ? ingameState.AwayLineup : ingameState.HomeLineup;
            recordData.otherLineup = (startParam.MyHomeAway == HomeAway.AWAY) ? ingameState.HomeLineup : ingameState.AwayLineup;

            UIManager.Instance.Popup<IngameRecordPopup>().Open(recordData);
        }
        
        void OnClick_DetailBtn()
        {
            // Opens the standing point breakdown for this result; the button is enabled only after
            // the gauge animation ends.
            UIManager.Instance.Popup<NB_StandingPointPopup>().Open(respone.gameResult);
        }
        #endregion
    }
}
