/*
 * Drives the in-game scoreboard: team names, logos, scores, the current batters and pitcher,
 * tactic points, and the interruption, auto-interruption, speed and pause controls. Init must run
 * before the refresh methods because they all read ingameState and userTurn. InitCallback binds
 * the buttons to handlers that flip properties, and the property setters keep each On/Off button
 * pair in sync. Panels are addressed as "My" and "Other" relative to the user's side, chosen by
 * comparing Offense or Defense with User. Gauges, health bars, score effects and panel tweens run
 * as coroutines. ChangeTurn and SetInterruptionMode return theirs so callers can yield on them.
 */
using System.Collections;
using Valvador;
using UnityEngine;

namespace BRIDEREN
{
    public class TeamInfoLayer : UILayer
    {
        public override UILayerTypes LayerType
        {
            get
            {
                return UILayerTypes.Default;
            }
        }
        /// <summary>
        /// The setter shows exactly one of the pair: OnBtn while interrupt is true, OffBtn
        /// otherwise.
        /// </summary>
        public bool Interrupt
        {
            get
            {
                return this.interrupt;
            }
            set
            {
                this.interrupt = value;
                this.Find("Button/OffBtn").SetActive(!this.interrupt);
                this.Find("Button/OnBtn").SetActive(this.interrupt);
            }
        }
        /// <summary>
        /// Same pairing as Interrupt, using the Auto buttons.
        /// </summary>
        public bool AutoInterrupt
        {
            get
            {
                return this.autoInterrupt;
            }
            set
            {
                this.autoInterrupt = value;
                this.Find("Button/AutoOffBtn").SetActive(!this.autoInterrupt);
                this.Find("Button/AutoOnBtn").SetActive(this.autoInterrupt);
            }
        }
        /// <summary>
        /// Rounds the value and clamps it to 1..maxPlaySpeed: 2.6 → 3 and 0.4 → 1. The result
        /// becomes Time.timeScale, so the whole game, including this layer's time-scaled
        /// animations, runs at that speed.
        /// </summary>
        public float PlaySpeed
        {
            get
            {
                return this.playSpeed;
            }
            set
            {
                this.playSpeed = Mathf.Clamp(Mathf.Round(value), 1f, this.maxPlaySpeed);
                this.Find<UILabel>("SpeedBtn/Speed").text = this.playSpeed.ToString();
                Time.timeScale = this.playSpeed;
            }
        }
        /// <summary>
        /// OnPausedChange fires only on a real change, so setting the same value twice is a no-op.
        /// </summary>
        public bool Paused
        {
            get
            {
                return this.paused;
            }
            set
            {
                if (this.paused != value)
                {
                    this.paused = value;
                    if (this.OnPausedChange != null)
                    {
                        this.OnPausedChange();
                    }
                }
            }
        }
        public bool InterruptionMode { get; private set;}
        /// <summary>
        /// EventDelegate.Set replaces any existing click handlers, so calling this again does not
        /// stack duplicates.
        /// </summary>
        public void InitCallback()
        {
            EventDelegate.Set(this.Find<UIButton>("Button/OnBtn").onClick, new EventDelegate.Callback(this.OnClickOnBtn));
            EventDelegate.Set(this.Find<UIButton>("Button/OffBtn").onClick, new EventDelegate.Callback(this.OnClickOffBtn));
            EventDelegate.Set(this.Find<UIButton>("Button/AutoOnBtn").onClick, new EventDelegate.Callback(this.OnClickAutoOnBtn));
            EventDelegate.Set(this.Find<UIButton>("Button/AutoOffBtn").onClick, new EventDelegate.Callback(this.OnClickAutoOffBtn));
            EventDelegate.Set(this.Find<UIButton>("SpeedBtn").onClick, new EventDelegate.Callback(this.OnClickSpeedBtn));
            EventDelegate.Set(this.Find<UIButton>("PauseBtn").onClick, new EventDelegate.Callback(this.OnClickPauseBtn));
        }
        /// <summary>
        /// Only deltaBottom is applied. It shifts the current position and both TweenPosition
        /// endpoints by the same amount, so later tweens play relative to the new place.
        /// </summary>
        public void FixPosition(Vector3 deltaTop, Vector3 deltaBottom)
        {
            TweenPosition component = base.transform.GetComponent<TweenPosition>();
            base.transform.localPosition -= deltaBottom;
            component.from -= deltaBottom;
            component.to -= deltaBottom;
        }
        /// <summary>
        /// ingameState is stored first because RefreshTeams and RefreshTacticPoints read it. Saved
        /// speed and auto-interrupt settings are restored only in manual-interruption games that
        /// are not PvP. Other games run at max speed with auto-interrupt off.
        /// </summary>
        public void Init(IngameState ingameState)
        {
            this.ingameState = ingameState;
            this.userTurn = ingameState.User;
            this.Find("TacticGauge").SetActive(ingameState.IsManualInterruption);
            this.RefreshTeams();
            this.RefreshTacticPoints(0);
            if (ingameState.IsManualInterruption && !ingameState.IsPvP)
            {
                this.PlaySpeed = PlayerPrefs.GetFloat("IngamePlaySpeed", 1f);
                // Stored as an int where any positive value means on; the default of 1 turns it on
                // when nothing has been saved.
                this.AutoInterrupt = (PlayerPrefs.GetInt("IngameAutoInterrupt", 1) > 0);
            }
            else
            {
                this.PlaySpeed = this.maxPlaySpeed;
                this.AutoInterrupt = false;
            }
            this.SetInterruptButtonEnabled(ingameState.IsManualInterruption);
            this.SetPvPMode(ingameState.IsPvP);
        }
        /// <summary>
        /// Converts a gauge fraction back to points: 0.5 with MaxTacticPoint 10 gives "5".
        /// </summary>
        private string ToTacticPointText(float value)
        {
            return Mathf.RoundToInt(value * (float)this.ingameState.MaxTacticPoint).ToString();
        }
        /// <summary>
        /// Sets the gauge and label immediately, with no animation.
        /// </summary>
        public void InitTacticPoints(UISprite sprite, UILabel label)
        {
            int tacticPoint = this.ingameState.TacticPoint;
            sprite.fillAmount = Mathf.Clamp01((float)tacticPoint / (float)this.ingameState.MaxTacticPoint);
            label.text = tacticPoint.ToString();
        }
        /// <summary>
        /// deltaPoints lets a caller show points before the state changes. The fill is clamped to
        /// 0..1, so 7 + 5 with a max of 10 gives 1.0. Nothing updates unless the game uses manual
        /// interruption.
        /// </summary>
        public void RefreshTacticPoints(UISprite sprite, UILabel label, int deltaPoints = 0)
        {
            int num = this.ingameState.TacticPoint + deltaPoints;
            float fillAmount = Mathf.Clamp01((float)num / (float)this.ingameState.MaxTacticPoint);
            if (this.ingameState.IsManualInterruption)
            {
                base.StartCoroutine(this.SetGauge(sprite, label, fillAmount, new System.Func<float, string>(this.ToTacticPointText)));
            }
        }
        public void RefreshTacticPoints(int deltaPoints = 0)
        {
            UISprite sprite = this.Find<UISprite>("TacticGauge/Gauge");
            UILabel label = this.Find<UILabel>("TacticGauge/Value");
            this.RefreshTacticPoints(sprite, label, deltaPoints);
        }
        /// <summary>
        /// commanded is indexed by the HomeAway value cast to int. The "direction complete" markers
        /// appear only in interruption mode.
        /// </summary>
        private void RefreshCommanded()
        {
            this.Find("My/DirectionComplete").SetActive(this.InterruptionMode && this.commanded[(int)this.userTurn]);
            this.Find("Other/DirectionComplete").SetActive(this.InterruptionMode && this.commanded[(int)this.userTurn.Other()]);
        }
        public void OnIngameSync(SimpleIngameSync sync)
        {
            // A sync without a commanded array keeps the previous one.
            if (sync.commanded != null)
            {
                this.commanded = sync.commanded;
                this.RefreshCommanded();
            }
        }
        /// <summary>
        /// Does nothing when the fill already matches. Otherwise it restarts the TweenFill toward
        /// the target and writes the label from the tween's value each frame until the tweener
        /// disables itself, then writes the final value.
        /// </summary>
        private IEnumerator SetGauge(UISprite sprite, UILabel label, float fillAmount, System.Func<float, string> func)
        {
            if (sprite.fillAmount != fillAmount)
            {
                TweenFill tweener = sprite.GetComponent<TweenFill>();
                TweenFill.Begin(sprite.gameObject, tweener.duration, fillAmount);
                while (tweener.enabled)
                {
                    label.text = func(tweener.value);
                    yield return null;
                }
                label.text = func(tweener.value);
            }
            yield break;
        }
        /// <summary>
        /// s is "My" or "Other". The batter list shows for the side on offense and the pitcher
        /// panel for the defending side. Offense/Defense badges are toggled only on the user's
        /// panel.
        /// </summary>
        private void RefreshTeam(string s, Team team, bool isOffense, bool user)
        {
            this.Find<UILabel>("{0}/Name", new object[]
{
    s
}).text = team.name;
            SpriteStyles.LargeTeamLogo(this.Find<UISprite>("{0}/Logo", new object[]
{
    s
}), team.preferedTeam.Value, false);
            this.Find("{0}/Players/Batters", new object[]
{
    s
}).SetActive(isOffense);
            this.Find("{0}/Players/Pitcher", new object[]
{
    s
}).SetActive(!isOffense);
            if (user)
            {
                this.Find("{0}/Offense", new object[]
{
    s
}).SetActive(isOffense);
                this.Find("{0}/Defense", new object[]
{
    s
}).SetActive(!isOffense);
            }
        }
        /// <summary>
        /// Drains health toward the target at a per-frame step of (gap × 10 clamped to 0.5..5) ×
        /// 0.01, scaled by timeScale. For example, 0.9 → 0.6 gives 0.03 per frame, about 10 frames
        /// at speed 1. If something else changes the bar between frames, this coroutine stops so
        /// the newer writer wins. A rise clamps straight to the target on the first frame.
        /// </summary>
        private IEnumerator SetHealth(Transform t, float health, bool starter)
        {
            UIProgressBar progress = t.Find<UIProgressBar>("Health");
            UILabel label = t.Find<UILabel>("Health/Label");
            float speed = Mathf.Clamp((progress.value - health) * 10f, 0.5f, 5f) * 0.01f;
            float last = progress.value;
            do
            {
                yield return null;
                if (last != progress.value)
                {
                    yield break;
                }
                // Clamping to health as the floor keeps the bar from overshooting the target.
                float curr = Mathf.Clamp(last - speed * Time.timeScale, health, 1f);
                last = curr;
                progress.value = curr;
                label.text = string.Format("{0}%", Mathf.RoundToInt(curr * 100f));
                LableStyles.HealthColor(label, curr, starter);
            }            
            while (last > health);
            yield break;
        }
        /// <summary>
        /// The pitch count is written at once, while health is animated.
        /// </summary>
        private void RefreshPitcherHealthAndPitches(Transform t, IngamePlayer player)
        {
            t.Find<UILabel>("PIT/Label").text = player.PitcherStat.PIT.ToString();
            base.StartCoroutine(this.SetHealth(t, this.ingameState.Pitcher.Health, player.IsStarter));
        }
        private void RefreshPitcher(Transform t, IngamePlayer player, bool isUser)
        {
            IngamePitcherStat pitcherStat = player.PitcherStat;
            float health = this.ingameState.Pitcher.Health;
            t.Find<UILabel>("Pos").text = I18nUtils.ToLocalizedString(player.lineupPosition, true);
            t.Find<UILabel>("Name").text = player.DisplayName;
            t.Find<UISprite>("Rarity").spriteName = string.Format("rarity_{0}", player.PlayerOrigin.grade.GetCode());
            t.Find<UIProgressBar>("Health").value = health;
            t.Find<UILabel>("Health/Label").HealthColor(health, player.IsStarter).Text("{0}%", Mathf.RoundToInt(health * 100f));
            t.Find<UILabel>("IP/Label").text = pitcherStat.IP;
            t.Find<UILabel>("B/Label").text = pitcherStat.B.ToString();
            t.Find<UILabel>("PIT/Label").text = pitcherStat.PIT.ToString();
            t.Find<UILabel>("HR/Label").text = pitcherStat.HR.ToString();
            t.Find<UILabel>("K/Label").text = pitcherStat.SO.ToString();
            t.Find<UILabel>("RA/Label").text = pitcherStat.RA.ToString();
            if (isUser)
            {
                // The low-health warning appears only for the user's own pitcher, below 20%.
                t.Find("Warning").SetActive((health < 0.2f));
            }
        }
        private void RefreshBatter(Transform t, IngamePlayer player)
        {
            // Fills three result slots, leaving missing ones blank. Results with RBIs are colored
            // orange, otherwise results positive for the offense are green, and the rest are
            // white. Blank slots keep whatever color they had.
            System.Collections.Generic.List<PaResult> lastThreeResult = player.BatterStat.LastThreeResult;
            t.Find<UILabel>("Order").text = player.BattingOrder.ToString();
            t.Find<UILabel>("Name").text = player.DisplayName;
            t.Find<UISprite>("Rarity").spriteName = string.Format("rarity_{0}", player.PlayerOrigin.grade.GetCode());
            for (int i = 0; i < 3; i++)
            {
                UILabel uiLabel = t.Find<UILabel>("Result{0}", new object[]
                {
                    i
                });
                string text = (i >= lastThreeResult.Count) ? string.Empty : lastThreeResult[i].Text.ToLocalizedString(false);
                uiLabel.text = text;
                if (text.Length > 0)
                {
                    if (lastThreeResult[i].RBI > 0)
                    {
                        uiLabel.color = new Color32(byte.MaxValue, 200, 0, byte.MaxValue);
                    }
                    else if (lastThreeResult[i].code.IsPositiveToOffensePlayView())
                    {
                        uiLabel.color = new Color32(96, byte.MaxValue, 0, byte.MaxValue);
                    }
                    else
                    {
                        uiLabel.color = Color.white;
                    }
                }
            }
        }

        public void RefreshAdvise()
        {
            // The advise button shows only with fewer than three outs and when the next plate
            // appearance is flagged for auto-interrupt.
            Find("Button/Advise").SetActive(ingameState.Outs < 3 && ingameState.IsAutoInterruptNextPA);
        }

        public void HideAdvise()
        {
            Find("Button/Advise").SetActive(false);
        }
        
        private void RefreshTeams()
        {
            // For the opponent, isOffense is true when the user is defending.
            this.RefreshTeam("My", this.ingameState.GetLineup(this.userTurn).Team, this.ingameState.Offense == this.ingameState.User, true);
            this.RefreshTeam("Other", this.ingameState.GetLineup(this.userTurn.Other()).Team, this.ingameState.Defense == this.ingameState.User, false);
        }
        public void RefreshPitcherHealth()
        {
            string s = (this.ingameState.Defense == this.ingameState.User) ? "My" : "Other";
            this.RefreshPitcherHealthAndPitches(this.Find<Transform>("{0}/Players/Pitcher", new object[]
{
    s
}), this.ingameState.Pitcher);
        }
        public void RefreshPlayers()
        {
            string s = (this.ingameState.Offense == this.ingameState.User) ? "My" : "Other";
            string s2 = (this.ingameState.Defense == this.ingameState.User) ? "My" : "Other";
            for (int i = 0; i < 3; i++)
            {
                // Lists the current batter and the next two, wrapping within 1..9: batting order 8
                // gives 8, 9, 1.
                int num = (this.ingameState.Batter.BattingOrder + i - 1) % 9 + 1;
                IngamePlayer batter = this.ingameState.OffenseLineup.GetBatter(num);
                this.RefreshBatter(this.Find<Transform>("{0}/Players/Batters/Batter{1}", new object[]
{
    s,
    i
}), batter);
            }
            this.RefreshPitcher(this.Find<Transform>("{0}/Players/Pitcher", new object[]
{
    s2
}), this.ingameState.Pitcher, this.ingameState.Defense == this.ingameState.User);
        }
        private IEnumerator PlayEffect(GameObject go)
        {
            go.SetActive(true);
            float seconds = ObjectPool.GetEffectDuration(go);
            // Falls back to one second when the effect reports no duration.
            if (seconds == 0f)
            {
                seconds = 1f;
            }
            yield return new WaitForSeconds(seconds);
            go.SetActive(false);
            yield break;
        }
        private void RefreshScore(string s, int score)
        {
            UILabel uilabel = this.Find<UILabel>("{0}/Score", new object[]
{
    s
});
            // The effect plays only when a positive score actually changes the label; a repeat
            // value or zero just sets the text.
            bool flag = score > 0 && score.ToString() != uilabel.text;
            uilabel.text = score.ToString();
            if (flag)
            {
                base.StartCoroutine("PlayEffect", this.Find(string.Format("{0}/Score/Effect", s)));
            }
        }
        public void RefreshScore()
        {
            this.RefreshScore("My", this.ingameState.GetLineScore(this.userTurn).r);
            this.RefreshScore("Other", this.ingameState.GetLineScore(this.userTurn.Other()).r);
        }
        private IEnumerator DoChangeTurn(bool beginning)
        {
            // Mid-game, the player panels' tweeners play with false, and the refresh waits for
            // their returned duration. At the beginning the teams refresh at once. In both cases
            // the tweeners then play with true.
            if (!beginning)
            {
                float time = NGUIUtils.PlayAllTweeners(false, new GameObject[]
                {
                    this.Find("My/Players"),
                    this.Find("Other/Players")
                });
                yield return new WaitForSeconds(time);
            }
            this.RefreshTeams();
            NGUIUtils.PlayAllTweeners(true, new GameObject[]
            {
                this.Find("My/Players"),
                this.Find("Other/Players")
            });
            yield break;
        }
        public YieldInstruction ChangeTurn(bool beginning)
        {
            return base.StartCoroutine("DoChangeTurn", beginning);
        }
        /// <summary>
        /// Both panels are activated so their tweens can run. The player panels and the whole layer
        /// tween with opposite flags. After the longer of the two durations, the panels stay active
        /// only outside interruption mode.
        /// </summary>
        private IEnumerator DoSetInterruptionMode(bool interruptionMode)
        {
            GameObject my = this.Find("My/Players");
            GameObject other = this.Find("Other/Players");
            this.RefreshCommanded();
            my.SetActive(true);
            other.SetActive(true);
            float tweenDuration = Mathf.Max(NGUIUtils.PlayAllTweeners(!interruptionMode, new GameObject[]
            {
                my,
                other
            }), NGUIUtils.PlayAllTweeners(interruptionMode, new GameObject[]
            {
                base.gameObject
            }));
            yield return new WaitForSeconds(tweenDuration);
            my.SetActive(!interruptionMode);
            other.SetActive(!interruptionMode);
            yield break;
        }
        public YieldInstruction SetInterruptionMode(bool interruptionMode)
        {
            // Set before the coroutine starts because its RefreshCommanded call reads
            // InterruptionMode.
            this.InterruptionMode = interruptionMode;
            return base.StartCoroutine("DoSetInterruptionMode", interruptionMode);
        }
        public void SetInterruptButtonEnabled(bool isEnabled)
        {
            this.Find<UIButton>("Button/OnBtn").isEnabled = isEnabled;
            this.Find<UIButton>("Button/OffBtn").isEnabled = isEnabled;
            this.Find<UIButton>("Button/AutoOnBtn").isEnabled = isEnabled;
            this.Find<UIButton>("Button/AutoOffBtn").isEnabled = isEnabled;
        }
        public void SetAllButtonEnabled(bool isEnabled)
        {
            this.SetInterruptButtonEnabled(isEnabled);
            this.Find<UIButton>("SpeedBtn").isEnabled = isEnabled;
            this.Find<UIButton>("PauseBtn").isEnabled = isEnabled;
        }
        /// <summary>
        /// PvP games show a cover and hide every control group.
        /// </summary>
        private void SetPvPMode(bool isPvP)
        {
            this.Find("PvPCover").SetActive(isPvP);
            this.Find("Button").SetActive(!isPvP);
            this.Find("SpeedBtn").SetActive(!isPvP);
            this.Find("PauseBtn").SetActive(!isPvP);
        }
        /// <summary>
        /// OnBtn is visible while Interrupt is true, so pressing it turns interruption off; the Off
        /// handlers do the reverse.
        /// </summary>
        private void OnClickOnBtn()
        {
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySoundByKey("INGAME_INTERVENTION_BTN_02");
            this.Interrupt = false;
        }
        private void OnClickOffBtn()
        {
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySoundByKey("INGAME_INTERVENTION_BTN_01");
            this.Interrupt = true;
        }
        private void OnClickAutoOnBtn()
        {
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySoundByKey("INGAME_INTERVENTION_BTN_02");
            this.AutoInterrupt = false;
        }
        private void OnClickAutoOffBtn()
        {
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySoundByKey("INGAME_INTERVENTION_BTN_01");
            this.AutoInterrupt = true;
        }
        /// <summary>
        /// Ignored once the game has ended. This handler only ever sets Paused to true.
        /// </summary>
        private void OnClickPauseBtn()
        {
            if (!this.ingameState.CheckEndOfGame())
            {
                SingletonMonoBehaviour<SoundManager>.Instance.PlaySoundByKey("COMMON_RADIO_BTN");
                this.Paused = true;
            }
        }
        /// <summary>
        /// Cycles the speed 1 → 2 → 3 → 1 with the default max of 3; it is ignored after the game
        /// ends.
        /// </summary>
        private void OnClickSpeedBtn()
        {
            if (!this.ingameState.CheckEndOfGame())
            {
                SingletonMonoBehaviour<SoundManager>.Instance.PlaySoundByKey("COMMON_RADIO_BTN");
                if (this.PlaySpeed >= this.maxPlaySpeed)
                {
                    this.PlaySpeed = 1f;
                    return;
                }
                this.PlaySpeed += 1f;
            }
        }
        private IngameState ingameState;
        
        private HomeAway userTurn;
        
        private bool interrupt;
        
        private bool autoInterrupt;
        
        /// <summary>
        /// One entry per side, indexed by HomeAway.
        /// </summary>
        private bool[] commanded = new bool[2];
        
        private float playSpeed = 1f;
        
        private float maxPlaySpeed = 3f;
        
        private bool paused;
        
        /// <summary>
        /// Invoked from the Paused setter whenever the pause state changes.
        /// </summary>
        public System.Action OnPausedChange;
    }
}
