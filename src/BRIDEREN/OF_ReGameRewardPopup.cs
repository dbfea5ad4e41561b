/*
 * Replays a range of league rounds as an animated results board and then reveals the rewards. Open
 * stores the per-day game lists and the report, resets every round icon, shows the popup and
 * starts PlayRewardEffect. That coroutine runs in a fixed order: PlayRoundEffect colours each
 * round from fromRound to toRound by its game results, PlayRoundResultEffect swaps the zeroed
 * totals for the report's win, lose and draw counts, and SetRoundReward fades and scales in the
 * reward grid. The close button stays hidden until the sequence ends.
 */
namespace BRIDEREN
{
    using Valvador;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;

    public class OF_ReGameRewardPopup : NGUIPopup
    {
        /// <summary>
        /// Tweens on the reward panel, played by SetRoundReward and rewound by OnDisable.
        /// </summary>
        [SerializeField]
        private TweenAlpha tweenAlpha;
        [SerializeField]
        private TweenScale tweenScale;
        private OfficialLeagueGameReport gameReport;
        /// <summary>
        /// Keys 1 and 2 hold the game lists for rounds 1–12 and 13 onward; PlayRoundEffect reads
        /// both.
        /// </summary>
        private Dictionary<int, List<OfficialLeagueGameData>> gameDataMap;

        public OF_ReGameRewardPopup()
        {
        }

        /// <summary>
        /// InitPopup runs before ShowPopup, so icons and totals are already reset when the popup
        /// first appears; the state is read after the coroutine starts rather than taken from
        /// ShowPopup.
        /// </summary>
        public PopupState Open(Dictionary<int, List<OfficialLeagueGameData>> gameDataMap, OfficialLeagueGameReport gameReport)
        {
            this.gameDataMap = gameDataMap;
            this.gameReport = gameReport;
            this.InitPopup();
            this.ShowPopup();
            base.StartCoroutine(this.PlayRewardEffect());
            return base.state;
        }

        protected override void OnFirstShow()
        {
            // Pressing a reward cell is routed to the shared item-info handler; the two day labels
            // format the same localized text with 1 and 2.
            this.Find<DataGridPanel>("Reward").RenderItem = new DataPanel.RenderItemDelegate(this.OnRender_Item);
            this.Find<DataGridPanel>("Reward").AddChildEventListener(new DataEvents { OnPress = new Action<DataEventSource, bool>(NPBUIManager.Instance.OnPress_ItemInfo) });
            NGUIUtils.Text(this.Find<UILabel>("Frame/Day1"), Localization.Get("League_checkGame_text02"), new object[] { 1 });
            NGUIUtils.Text(this.Find<UILabel>("Frame/Day2"), Localization.Get("League_checkGame_text02"), new object[] { 2 });
        }

        protected override void OnShow()
        {
        }

        private void OnClickCloseBtn()
        {
            this.Close();
        }

        /// <summary>
        /// Hides the close button and reward grid until the animation finishes, then sets rounds 1
        /// through 23: with fromRound 5 and toRound 8, rounds 1–4 become END, 5–8 REWARDED and 9–23
        /// NONE. Each round's effect is switched off and the totals show zeros.
        /// </summary>
        private void InitPopup()
        {
            this.Find("Frame/Close").SetActive(false);
            this.Find("Reward").SetActive(false);
            RoundIconState iconState = RoundIconState.NONE;
            for (int i = 1; i < 0x18; i++)
            {
                if (this.gameReport.fromRound > i)
                {
                    iconState = RoundIconState.END;
                }
                else if ((this.gameReport.fromRound <= i) && (this.gameReport.toRound >= i))
                {
                    iconState = RoundIconState.REWARDED;
                }
                else
                {
                    iconState = RoundIconState.NONE;
                }
                this.SetRoundIcon(iconState, i);
                this.Find<EffectManager>("Day/Round{0}", new object[] { i }).Set(false);
            }
            this.SetRoundResult(true);
        }

        /// <summary>
        /// The close button is re-enabled in the finally block, so it reappears once the iterator
        /// finishes or is disposed.
        /// </summary>
        private IEnumerator PlayRewardEffect()
        {
            try
            {
                yield return new WaitForSeconds(1f);
                yield return this.StartCoroutine(this.PlayRoundEffect());
                yield return new WaitForSeconds(0.5f);
                yield return this.StartCoroutine(this.PlayRoundResultEffect());
                yield return new WaitForSeconds(0.5f);
                this.SetRoundReward();
                yield return new WaitForSeconds(0.3f);
            }
            finally
            {
                this.Find("Frame/Close").SetActive(true);
            }
        }

        /// <summary>
        /// For round i, the games come from day 1 at index i-1 when i is below 13, else from day 2
        /// at index i-13 (round 15 reads day 2, index 2). Both keys must exist and each list must
        /// reach that index.
        /// </summary>
        private IEnumerator PlayRoundEffect()
        {
            for (int i = this.gameReport.fromRound; i < (this.gameReport.toRound + 1); i++)
            {
                this.Find<EffectManager>("Day/Round{0}", new object[] { i }).Set(true);
                SingletonMonoBehaviour<SoundManager>.Instance.PlaySoundByKey("LEAGUE_ROUND_CHECK_NUMBER");
                yield return new WaitForSeconds(0.1f);
                RoundIconState iconState = RoundIconState.NONE;
                List<OfficialLeagueGameData> gameDatas = null;
                if (i < 13)
                {
                    gameDatas = this.gameDataMap[1];
                }
                else
                {
                    gameDatas = this.gameDataMap[2];
                }
                int win = 0;
                int lose = 0;
                int draw = 0;
                int gameDataIndex = i - 1;
                if (i >= 13)
                {
                    gameDataIndex += -12;
                }
                // Each game summary is a win, loss or draw by comparing MineORHomeScore with
                // EnemyORAwayScore; two wins and one loss give WIN, and an empty summary list
                // gives DRAW.
                for (int j = 0; j < gameDatas[gameDataIndex].gamesummaries.Count; j++)
                {
                    if (gameDatas[gameDataIndex].gamesummaries[j].MineORHomeScore > gameDatas[gameDataIndex].gamesummaries[j].EnemyORAwayScore)
                    {
                        win++;
                    }
                    else if (gameDatas[gameDataIndex].gamesummaries[j].MineORHomeScore < gameDatas[gameDataIndex].gamesummaries[j].EnemyORAwayScore)
                    {
                        lose++;
                    }
                    else
                    {
                        draw++;
                    }
                }
                if (win > lose)
                {
                    iconState = RoundIconState.WIN;
                }
                else if (win < lose)
                {
                    iconState = RoundIconState.LOSE;
                }
                else
                {
                    iconState = RoundIconState.DRAW;
                }
                this.SetRoundIcon(iconState, i);
                // The 0.1-second pause before the icon changes, plus 0.05 seconds after, sets the
                // pace per round.
                yield return new WaitForSeconds(0.05f);
            }
        }

        /// <summary>
        /// The effect attached to the lose total plays first; after 0.2 seconds the labels switch
        /// from zeros to the report's totals.
        /// </summary>
        private IEnumerator PlayRoundResultEffect()
        {
            this.Find<EffectManager>("Result/Lose").Set(true);
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySoundByKey("LEAGUE_ROUND_CHECK_VL");
            yield return new WaitForSeconds(0.2f);
            this.SetRoundResult(false);
        }

        private void SetRoundReward()
        {
            // Data is assigned before the grid is activated, and both tweens are rewound so each
            // reveal runs from the start over half a second.
            this.Find<DataHolder>("Reward").Data = this.gameReport.gameRewards;
            this.Find("Reward").SetActive(true);
            this.tweenAlpha.ResetToBeginning();
            this.tweenScale.ResetToBeginning();
            this.tweenAlpha.duration = 0.5f;
            this.tweenScale.duration = 0.5f;
            this.tweenAlpha.PlayForward();
            this.tweenScale.PlayForward();
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySoundByKey("LEAGUE_ROUND_CHECK_REWARD");
        }

        /// <summary>
        /// Restyles one round cell; a missing cell makes this a no-op. END greys the label and
        /// shows the Disable overlay, REWARDED lights the box green, and WIN, LOSE and DRAW also
        /// tint both particle systems. NONE greys the cell without the overlay.
        /// </summary>
        private void SetRoundIcon(RoundIconState iconState, int index)
        {
            GameObject go = this.Find("Day/Round{0}", new object[] { index });
            GameObject effectObject = UIUtils.Find(go, "fx_Autoleague_RegularView");
            int _index = index;
            if (go == null)
            {
                return;
            }
            if (iconState == RoundIconState.END)
            {
                UIUtils.Find<UISprite>(go, "Box").spriteName = "round_check_off";
                UIUtils.Find<UILabel>(go, "Round").color = new Color32(0x67, 0x67, 0x67, 0xff);
                UIUtils.Find(go, "Disable").SetActive(true);
            }
            else if (iconState == RoundIconState.REWARDED)
            {
                UIUtils.Find<UISprite>(go, "Box").spriteName = "round_check_on";
                UIUtils.Find<UILabel>(go, "Round").color = new Color32(0x60, 0xff, 0, 0xff);
                UIUtils.Find(go, "Disable").SetActive(false);
            }
            else if (iconState == RoundIconState.WIN)
            {
                // MainModule is a struct, but its property setters write through to the particle
                // system, so changing the copy recolours the effect.
                UnityEngine.ParticleSystem.MainModule main = UIUtils.Find<ParticleSystem>(effectObject, "square").main;
                main.startColor = new ParticleSystem.MinMaxGradient(new Color32(96, 255, 0, 255));
                main = UIUtils.Find<ParticleSystem>(effectObject, "square_glow").main;
                main.startColor = new ParticleSystem.MinMaxGradient(new Color32(96, 255, 0, 255));
                UIUtils.Find<UISprite>(go, "Box").spriteName = "round_check_on";
                UIUtils.Find<UILabel>(go, "Round").color = new Color32(0xff, 0xe2, 0x3f, 0xff);
                UIUtils.Find(go, "Disable").SetActive(false);
            }
            else if (iconState == RoundIconState.LOSE)
            {
                UnityEngine.ParticleSystem.MainModule main2 = UIUtils.Find<ParticleSystem>(effectObject, "square").main;
                main2.startColor = new ParticleSystem.MinMaxGradient(new Color32(255, 64, 64, 255));
                main2 = UIUtils.Find<ParticleSystem>(effectObject, "square_glow").main;
                main2.startColor = new ParticleSystem.MinMaxGradient(new Color32(255, 64, 64, 255));
                UIUtils.Find<UISprite>(go, "Box").spriteName = "round_check_on";
                UIUtils.Find<UILabel>(go, "Round").color = new Color32(0xff, 0x40, 0x40, 0xff);
                UIUtils.Find(go, "Disable").SetActive(false);
            }
            else if (iconState == RoundIconState.DRAW)
            {
                UnityEngine.ParticleSystem.MainModule main3 = UIUtils.Find<ParticleSystem>(effectObject, "square").main;
                main3.startColor = new ParticleSystem.MinMaxGradient(new Color(255f, 255f, 255f, 255f));
                main3 = UIUtils.Find<ParticleSystem>(effectObject, "square_glow").main;
                main3.startColor = new ParticleSystem.MinMaxGradient(new Color(255f, 255f, 255f, 255f));
                UIUtils.Find<UISprite>(go, "Box").spriteName = "round_check_on";
                UIUtils.Find<UILabel>(go, "Round").color = new Color32(0xff, 0xff, 0xff, 0xff);
                UIUtils.Find(go, "Disable").SetActive(false);
            }
            else
            {
                UIUtils.Find<UISprite>(go, "Box").spriteName = "round_check_off";
                UIUtils.Find<UILabel>(go, "Round").color = new Color32(0x67, 0x67, 0x67, 0xff);
                UIUtils.Find(go, "Disable").SetActive(false);
            }
            // The label always ends up showing the round number, whatever the state.
            UIUtils.Find<UILabel>(go, "Round").text = _index.ToString();
        }

        /// <summary>
        /// With isInit true all three totals read "0"; otherwise they come from the report.
        /// </summary>
        private void SetRoundResult(bool isInit = false)
        {
            this.Find<UILabel>("Result/Win").text = isInit ? "0" : this.gameReport.win.ToString();
            this.Find<UILabel>("Result/Lose").text = isInit ? "0" : this.gameReport.lose.ToString();
            this.Find<UILabel>("Result/Draw").text = isInit ? "0" : this.gameReport.draw.ToString();
        }

        /// <summary>
        /// Items whose id has no game data leave the cell unchanged.
        /// </summary>
        private void OnRender_Item(GameObject go, object value)
        {
            Item itemDataValue = (Item) value;
            ItemData itemData = CommonData.gameData.GetItemData(itemDataValue.id);
            if (itemData != null)
            {
                NGUIUtils.Text(UIUtils.Find<UILabel>(go, "Amount"), itemDataValue.amount.ToString("N0"));
                TextureStyles.ItemIcon(UIUtils.Find<UITexture>(go, "Icon"), itemData);
            }
        }

        /// <summary>
        /// Turns off the result effect and rewinds the tweens, so the next opening does not start
        /// from the finished state.
        /// </summary>
        private void OnDisable()
        {
            this.Find<EffectManager>("Result/Lose").Set(false);
            this.tweenAlpha.ResetToBeginning();
            this.tweenScale.ResetToBeginning();
        }

        /// <summary>
        /// InitPopup sets END, REWARDED or NONE; PlayRoundEffect later replaces the replayed rounds
        /// with WIN, LOSE or DRAW.
        /// </summary>
        private enum RoundIconState
        {
            END,
            REWARDED,
            WIN,
            LOSE,
            DRAW,
            NONE
        }
    }
}
