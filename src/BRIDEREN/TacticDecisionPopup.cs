/*
 * Shows the outcome of a tactic prediction during a game. It picks one of six result effects and a
 * sound from CurrentTacticResult, shows the tactic gauge, and then adds any bonus tactic points to
 * it. Outside PvP it shows either a confirm pair or an end-of-game button, depending on outs or
 * game end; in PvP neither is shown and the popup closes itself after autoCloseTime. The
 * coroutines started in OnShow wait until a button collider is enabled before resetting the button
 * state or applying the bonus.
 */
using System.Collections;
using System.Linq;
using Valvador;
using UnityEngine;

namespace BRIDEREN
{
    public class TacticDecisionPopup : NGUIPopup
    {
        [SerializeField]
        float autoCloseTime = 2.0f;

        IngameState ingameState;
        TeamInfoLayer teamInfoLayer;

        public TacticDecisionPopup() : base()
        {
        }

        public PopupState Open(IngameState ingameState, TeamInfoLayer teamInfoLayer)
        {
            this.ingameState = ingameState;
            this.teamInfoLayer = teamInfoLayer;
            return ShowPopup();
        }

        protected override void OnShow()
        {
            var isPvP = ingameState.IsPvP;

            // Three or more outs, or a finished game, switch the non-PvP buttons to the
            // end-of-game set.
            var isLastOut = (ingameState.Outs >= 3 || ingameState.CheckEndOfGame());
            Find("Info/Confirm").SetActive(!isPvP && !isLastOut);
            Find("Info/EndOfGame").SetActive(!isPvP && isLastOut);

            var tacticInfo = Find("Info/TacticGauge");
            tacticInfo.SetActive(true);
            teamInfoLayer.InitTacticPoints(Find<UISprite>("Info/TacticGauge/Gauge"), Find<UILabel>("Info/TacticGauge/Value"));

            var result = ingameState.CurrentTacticResult;
            // soundIndex picks which TacticResult effect stays active: 0 no result, 1 BAD, 2
            // result with no decision or an unmatched one, 3 GOOD, 4 PERFECT, 5 CRAZY.
            int soundIndex = 2;
            string soundKey = "INGAME_PREDICTION_SUCCESS_01";
            if (result == null)
            {
                soundIndex = 0;
                soundKey = "INGAME_PREDICTION_FAIL";

                // The points shown are capped by the room left in the gauge, e.g. restTacticPoint
                // 3, MaxTacticPoint 10, TacticPoint 9 gives 1; at 0 the label is hidden.
                int restPoint = Mathf.Min(ingameState.GameSetting.restTacticPoint, ingameState.MaxTacticPoint - ingameState.TacticPoint);
                Find<UILabel>("Info/NoneDirectionLabel").text = Localization.Format("Ingame_NoneDirection_Result", restPoint);
                Find("Info/NoneDirectionLabel").SetActive(restPoint > 0);
            }
            else if (result.decision != null)
            {
                Find("Info/NoneDirectionLabel").SetActive(false);
                switch (result.decision)
                {
                    case TacticDecision.PERFECT:
                        soundIndex = 4;
                        soundKey = "INGAME_PREDICTION_SUCCESS_03";
                        break;

                    case TacticDecision.CRAZY:
                        soundIndex = 5;
                        soundKey = "INGAME_PREDICTION_SUCCESS_04";
                        break;

                    case TacticDecision.GOOD:
                        soundIndex = 3;
                        soundKey = "INGAME_PREDICTION_SUCCESS_02";
                        break;

                    case TacticDecision.BAD:
                        soundIndex = 1;
                        soundKey = "INGAME_PREDICTION_FAIL";
                        break;
                }
            }

            SingletonMonoBehaviour<SoundManager>.Instance.PlaySoundByKey(soundKey);

            for (int i = 0; i <= 5; i++)
            {
                Find("ResultEffects/TacticResult{0}", i).SetActive(i == soundIndex);
            }

            Find("ResultEffects").SetActive(true);
            // Each of these coroutines resets one button to its normal look once that button's
            // collider becomes enabled.
            StartCoroutineWhenActive("CheckButtonCollider", (object)"Info/Confirm/OK");
            StartCoroutineWhenActive("CheckButtonCollider", (object)"Info/Confirm/Cancel");
            StartCoroutineWhenActive("CheckButtonCollider", (object)"Info/EndOfGame/Cancel");

            StartCoroutineWhenActive("UpdateBonusTacticPoint");

            if (isPvP)
                StartCoroutineWhenActive("AutoClose");
        }
        void OnOK()
        {
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySoundByKey("COMMON_BTN_02");
        }
        void OnCancel()
        {
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySoundByKey("COMMON_CANCEL_BTN");
        }

        IEnumerator AutoClose()
        {
            yield return new WaitForSeconds(autoCloseTime);
            Close();
        }

        IEnumerator UpdateBonusTacticPoint()
        {
            var collider = Find<BoxCollider>("Info/Confirm/OK");

            yield return null;

            // Waits one frame, then keeps waiting until the OK collider is enabled, before any
            // gauge change is shown.
            while (!collider.enabled)
                yield return null;

            var bonusTacticPoint = 0;
            var result = ingameState.CurrentTacticResult;
            if (result != null)
            {
                bonusTacticPoint = result.bonusPoint;
            }
            else
            {
                // With no result, the bonus is NextTacticPoint minus TacticPoint, e.g. 7 - 5 gives
                // 2; zero or less skips the gauge update.
                bonusTacticPoint = ingameState.NextTacticPoint - ingameState.TacticPoint;
            }

            // 각성게이지 연출
            if (bonusTacticPoint > 0)
            {
                // The same bonus is applied to the team info layer's own gauge and to this popup's
                // gauge.
                teamInfoLayer.RefreshTacticPoints(bonusTacticPoint);
                teamInfoLayer.RefreshTacticPoints(Find<UISprite>("Info/TacticGauge/Gauge"), Find<UILabel>("Info/TacticGauge/Value"), bonusTacticPoint);
            }
        }

        IEnumerator CheckButtonCollider(string path)
        {
            var collider = Find<BoxCollider>(path);
            var button = Find<UICustomButton>(path);

            yield return null;

            while (!collider.enabled)
                yield return null;

            button.SetState(UIButtonColor.State.Normal, true);
        }

    }
}
