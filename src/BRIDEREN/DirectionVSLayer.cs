/*
 * Plays a two-stage display that sets the tactic chosen by the user's team against the opposing
 * team's tactic for the current plate appearance. Init must supply the IngameState before Play,
 * because every step reads the current plate appearance, the user's side and the players from it.
 * Play shows the object and starts DoPlay. DoPlay fills both panels through SetTactic, waits
 * vsEffectTime, then overlays each outcome through SetEffect and picks a sound from those results.
 * After duration the object hides itself, while Stop ends the sequence early and hides it at once.
 */
using System;
using System.Collections;
using UnityEngine;

namespace BRIDEREN
{
    public class DirectionVSLayer : Valvador.UILayer
    {
        public DirectionVSLayer() { }
        public override Valvador.UILayerTypes LayerType
        {
            get
            {
                return Valvador.UILayerTypes.Default;
            }
        }
        /// <summary>
        /// Seconds between filling both panels and revealing the tactic outcomes.
        /// </summary>
        [SerializeField]
        private float vsEffectTime = 1.1f;
        /// <summary>
        /// Seconds the outcome effects stay on screen before the layer hides itself.
        /// </summary>
        [SerializeField]
        private float duration = 2.5f;
        private IngameState ingameState;
        public void Init(IngameState ingameState)
        {
            this.ingameState = ingameState;
        }
        /// <summary>
        /// The sprite depends on two flags: yellow when IsCharacteristicTactics and special are
        /// both true, green when exactly one is, plain when neither is. The Special and Normal
        /// markers follow the same split through AND and XOR, so at most one of them is active.
        /// </summary>
        private void SetTacticButton(string n, PaTactics tactics)
        {
            var isSpecial = tactics.IsCharacteristicTactics;
            var text = tactics.GetText(ingameState, "\n");
            var isBig = text.Contains("\n");

            var item = Find<UISprite>("{0}/TacticsItem", n);
            var label = Find<UILabel>("{0}/TacticsItem/Label", n);
            if (isSpecial && tactics.special)
            {
                item.spriteName = "ingame_plan_btn_yellow_on";
            }
            else if (isSpecial || tactics.special)
            {
                item.spriteName = "ingame_plan_btn_green_on";
            }
            else
            {
                item.spriteName = "ingame_plan_btn_on";
            }
            // Text that wraps onto a second line gets a taller label, so a font size of 20 gives a
            // height of 30 instead of 20.
            label.height = Mathf.RoundToInt(label.fontSize * (isBig ? 1.5f : 1.0f));
            label.text = text;
            Find("{0}/TacticsItem/Special", n).SetActive(isSpecial && tactics.special);
            Find("{0}/TacticsItem/Normal", n).SetActive(isSpecial ^ tactics.special);
        }
        /// <summary>
        /// Returns true only when the team has a tactic whose result is not CANCEL, and that value
        /// decides whether the VS effect is shown.
        /// </summary>
        private bool SetTactic(string n, HomeAway team)
        {
            var tactics = ingameState.CurrentPA.GetTactics(team);
            var result = ingameState.CurrentPA.result.GetTacticResult(team);

            var player = tactics == null ? null : tactics.GetTacticPlayer(ingameState);
            var isCancel = result != null && result.status == TacticStatus.CANCEL;
            var block = Find<UITexture>("{0}/PersonalityBlock", n);
            var effect = Find<Transform>("{0}/Effect", n);
            // Hides every outcome effect and the cover so that nothing from a previous play stays
            // visible before SetEffect runs.
            foreach (Transform e in effect)
            {
                e.gameObject.SetActive(false);
            }
            effect.gameObject.SetActive(false);
            Find("{0}/DisableCover", n).SetActive(false);

            if (player == null)
            {
                // With no tactic player, the panel shows the pitcher for the defending team and
                // the batter otherwise.
                player = team == ingameState.Defense ? ingameState.Pitcher : ingameState.Batter;
            }

            Find<Valvador.DataHolder>("{0}/Player/Card", n).Data = player;
            Find<UILabel>("{0}/Player/Name", n).text = player.DisplayName;
            Find<UITexture>("{0}/Player/Rarity", n).mainTexture = Valvador.ResourceLoader.Instance.LoadFrom<Texture>("ingame", string.Format("ingame_gradepanel_{0}", PlayerGradeUtils.GetCode(player.PlayerOrigin.grade)));
            if (tactics != null && !isCancel)
            {
                SetTacticButton(n, tactics);
                TextureStyles.TacticBlock(block, tactics.tacticCategory, false);
                block.gameObject.SetActive(true);

                Find("{0}/TacticsItem", n).SetActive(true);
                Find<UILabel>("{0}/TacticsDescLabel", n).text = tactics.GetDescription(ingameState);
                Find("{0}/StatusLabel", n).SetActive(false);
                return true;
            }
            else
            {
                Find("{0}/TacticsItem", n).SetActive(false);
                block.gameObject.SetActive(false);
                Find<UILabel>("{0}/TacticsDescLabel", n).text = string.Empty;
                // A cancelled tactic and a team that picked none get different localized status
                // texts.
                Valvador.NGUIUtils.LocalizedText(Find<UILabel>("{0}/StatusLabel", n), isCancel ? "Ingame_DirectionVS_Cancel" : "Ingame_DirectionVS_Unselect");
                Valvador.NGUIUtils.LocalizedText(Find<UILabel>("{0}/StatusLabel/Desc", n), isCancel ? "Ingame_DirectionVS_Cancel_Desc" : "Ingame_DirectionVS_Unselect_Desc");
                Find("{0}/StatusLabel", n).SetActive(true);
                return false;
            }
        }
        /// <summary>
        /// Returns false for a missing or cancelled result. Any status not listed below keeps
        /// TacticDestroy, which shows the disabling cover and also returns false.
        /// </summary>
        private bool SetEffect(string n, HomeAway team)
        {
            var tactics = ingameState.CurrentPA.GetTactics(team);
            var result = ingameState.CurrentPA.result.GetTacticResult(team);
            if (result == null || result.status == TacticStatus.CANCEL)
            {
                return false;
            }
            var effectName = "TacticDestroy";
            switch (result.status)
            {
                case TacticStatus.NORMAL:
                    effectName = "TacticPlay";
                    break;
                case TacticStatus.WIN_POWER_UP:
                case TacticStatus.WIN:
                    effectName = "TacticWin";
                    break;
                case TacticStatus.WIN_DOWN1:
                    // A lowered win redraws the button with the tactic taken one or two levels
                    // down before playing the lose effect.
                    SetTacticButton(n, tactics.GetDownLevelTactics(1));
                    effectName = "TacticLose";
                    break;
                case TacticStatus.WIN_DOWN2:
                    SetTacticButton(n, tactics.GetDownLevelTactics(2));
                    effectName = "TacticLose";
                    break;
            }
            Find("{0}/Effect/{1}", n, effectName).SetActive(true);
            Find("{0}/Effect", n).SetActive(true);
            Find("{0}/DisableCover", n).SetActive(effectName == "TacticDestroy");
            return effectName != "TacticDestroy";
        }
        private IEnumerator DoPlay()
        {
            var my = SetTactic("MyTeam", ingameState.User);
            var other = SetTactic("OtherTeam", HomeAwayUtils.Other(ingameState.User));
            SoundManager.Instance.PlaySoundByKey("INGAME_PERSONALITY_CARD");
            // The VS effect appears only when both teams have an active tactic.
            Find("VsEffect/Effect").SetActive(my && other);

            yield return new WaitForSeconds(vsEffectTime);
            var my_active = SetEffect("MyTeam", ingameState.User);
            var other_active = SetEffect("OtherTeam", HomeAwayUtils.Other(ingameState.User));
            // If either side kept its tactic, the activation sound plays, otherwise the offset
            // sound plays.
            if (my_active || other_active)
            {
                SoundManager.Instance.PlaySoundByKey("INGAME_PERSONALITY_ACTIVE");
            }
            else
            {
                SoundManager.Instance.PlaySoundByKey("INGAME_PERSONALITY_OFFSET");
            }

            yield return new WaitForSeconds(duration);
            gameObject.SetActive(false);
        }
        public YieldInstruction Play()
        {
            gameObject.SetActive(true);
            // Starting the coroutine by name lets Stop end it with StopCoroutine using the same
            // name. The returned Coroutine lets a caller yield until DoPlay finishes.
            return StartCoroutine("DoPlay");
        }
        public void Stop()
        {
            StopCoroutine("DoPlay");
            gameObject.SetActive(false);
        }
    }
}
