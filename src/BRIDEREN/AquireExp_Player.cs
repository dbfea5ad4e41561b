/*
 * Shows one player's experience gain after a game. SetInfo caches the child widgets, fills the
 * player card and batting-order label, and records the starting level and experience. ShowGameExp
 * and then ShowEventExp run as coroutines. Each passes its amount to SetExp, which animates a
 * gauge through ChargingExpGauge and rolls over one level each time the per-level requirement is
 * reached. currentLevel and currentExp are shared between these passes, so a later pass starts
 * from where the earlier one left them. The bShow...End flags let a caller poll for completion,
 * and SetInfo must run before anything else.
 */
using System.Collections;
using Valvador;
using UnityEngine;

namespace BRIDEREN
{
    public class AquireExp_Player : UILayer
	{
        /// <summary>
        /// Returns the level as advanced by SetExp during the animation, not the level stored on
        /// the player.
        /// </summary>
        public int GetCurrLevel
        {
            get { return currentLevel; }
        }

        public PlayerExpData Info
        {
            get
            {
                return info;
            }
        }

        /// <summary>
        /// True when the player's origin has a non-empty alias; SetInfo then skips all level and
        /// experience setup.
        /// </summary>
        public bool IsAlias
        {
            get;
            private set;
        }

        public bool IsLevelupReward
        {
            get;
            private set;
        }

        public override UILayerTypes LayerType
        {
            get
            {
                return UILayerTypes.Default;
            }
        }

        /// <summary>
        /// Looks up child widgets by hierarchy path. Only SetInfo calls this, so every other method
        /// needs SetInfo to have run first.
        /// </summary>
        void InitObject()
        {
            order        = Find<UILabel>("Order");
			card         = Find<DataHolder>("Card");
			grade        = Find<UISprite>("Grade/Sprite");
			position     = Find<UILabel>("Position/Label");
			playerName   = Find<UILabel>("Name");
            curLevel     = Find<UILabel>("CurLevel");
            maxLevel     = Find<UILabel>("MaxLevel");
            expAmount    = Find<UILabel>("GaugeBG/ExpAmount");
            aquireExp    = Find<UILabel>("GaugeBG/AddExp");
            aquireEventExp = Find<UILabel>("GaugeBG/AddEventExp");
            max          = Find("GaugeBG/Max");
        }

		public void SetInfo(PlayerExpData info)
		{
            this.info = info;

			InitObject();
            IsLevelupReward = false;
            // For alias players currentLevel, currentExp and the name, position and exp labels are
            // left untouched, and ShowDefaultExp is not called.
            IsAlias = !string.IsNullOrEmpty(info.player.PlayerOrigin.alias);
            // The looked-up Player supplies maxLevel, which every method here uses as the level
            // cap.
            player = CommonData.FindPlayer(info.player.playerId);

            max.SetActive(false);
            card.Data = info.player;
            SpriteStyles.PlayerGradeMark(grade, info.player.PlayerOrigin);
            // Starters show their numeric batting order. Otherwise the label is a localized
            // abbreviation: pinch hitter, then closer, with reliever as the fallback.
            if (info.player.lineupOrder.IsStarter()) { 
                order.text = info.player.lineupOrder.GetOrder().ToString();
            } else if (info.player.lineupOrder.IsBenchHitter()) { 
                order.text = Localization.Get("common_position_batter_pinchhitter_abbr");
            } else if (info.player.lineupOrder.IsClosingPitcher()) { 
                order.text = Localization.Get("common_position_pitcher_closing_abbr");
            } else { 
                order.text = Localization.Get("common_position_pitcher_reliever_abbr");
            }
            if (!IsAlias) {
                currentLevel = info.player.level;
                int maxExp = CommonData.gameData.GetPlayerLevelExp(currentLevel);
                // beforeExp is progress within the current level, so the gauge fraction is
                // beforeExp / GetPlayerLevelExp(level).
                currentExp = info.data.beforeExp;

                position.text = info.player.lineupPosition.ToLocalizedString(true) ?? "-";
                playerName.text = info.player.DisplayName;
                expAmount.text = string.Format("{0:N0}/{1:N0}", currentExp, maxExp);
                
                ShowDefaultExp();
            }
        }

        public void ShowDefaultExp()
        { 
            curLevel.text = currentLevel.ToString();
            maxLevel.text = "/" + player.maxLevel;
			expAmount.gameObject.SetActive(currentLevel < player.maxLevel);
			// At or above the cap the "+n" text is blank because no experience can be added.
			aquireExp.text = (currentLevel >= player.maxLevel)? string.Empty :  string.Format("+{0}", info.data.gameExp);
			aquireEventExp.text = string.Empty;
            max.SetActive(currentLevel >= player.maxLevel);

            UIProgressBar gauge = Find<UIProgressBar>("GaugeBG/Gauge");
            // At the cap the gauge is full and the max marker replaces the exp amount. Below the
            // cap the fraction is, for example, 300 / 1000 → 0.3.
            if (currentLevel >= player.maxLevel)
            {
                gauge.value = 1f;
                expAmount.gameObject.SetActive(false);
                max.SetActive(true);
            }
            else if (currentExp == 0)
                gauge.value = 0f;
            else
                gauge.value = (float)(currentExp) / (float)CommonData.gameData.GetPlayerLevelExp(currentLevel);
        }

        /// <summary>
        /// Clears bShowGameExpEnd and sets it only after SetExp has finished animating the main
        /// gauge.
        /// </summary>
        public IEnumerator ShowGameExp()
        {
            bShowGameExpEnd = false;
            aquireExp.text = (currentLevel >= player.maxLevel)? string.Empty :  string.Format("+{0}", info.data.gameExp);
            aquireEventExp.text = string.Empty;

            yield return StartCoroutine(SetExp(Find<UIProgressBar>("GaugeBG/Gauge"), info.data.gameExp));

            bShowGameExpEnd = true;
        }
        
        public IEnumerator ShowEventExp()
        { 
            // With no positive event experience nothing animates and the flag is set at once.
            // Otherwise SetExp animates the separate EventGauge, starting from currentExp as left
            // by the earlier pass.
            if (info.data.eventExp > 0) {
                bShowEventExpEnd = false;
                aquireEventExp.text = (currentLevel >= player.maxLevel)? string.Empty : string.Format("+{0}", info.data.eventExp);
                yield return StartCoroutine(SetExp(Find<UIProgressBar>("GaugeBG/EventGauge"), info.data.eventExp));
            }
            
            bShowEventExpEnd = true;
        }

        /// <summary>
        /// Lerps the bar from `from` to `to`, with `to` clamped to 1, over chargingTime seconds.
        /// The label shows the bar value times propertyExp: 0.45 × 1000 gives "450/1,000". The loop
        /// stops when the target is reached or chargingTime has elapsed, then snaps the bar exactly
        /// to the target.
        /// </summary>
        private IEnumerator ChargingExpGauge(UIProgressBar expBar, float from, float to, int propertyExp)
        {
            float showTime = Time.time;
            float t = 0f;
            if (to >= 1)
                to = 1;
         while(true)
             {
                 t += Time.deltaTime / chargingTime;
                 expBar.value = Mathf.Lerp(from, to, t);
                 expAmount.text = string.Format("{0:N0}/{1:N0}", Mathf.RoundToInt(propertyExp * expBar.value), propertyExp);
                 if (expBar.value >= to || Time.time - showTime > chargingTime)
                 {
                     expBar.value = to;
                     break;
                 }
                 yield return null;
             }
         yield break;
        }

        /// <summary>
        /// Handles three cases. At the cap the bar is filled. If the gain stays under this level's
        /// requirement, the bar animates once and the gain is added. Otherwise the loop below runs
        /// one level-up per pass.
        /// </summary>
        private IEnumerator SetExp(UIProgressBar expBar, int expValue)
        {
            float toValue = 0f;
            int propertyExp = CommonData.gameData.GetPlayerLevelExp(currentLevel);

            expAmount.gameObject.SetActive(currentLevel < player.maxLevel);
            max.SetActive(currentLevel >= player.maxLevel);

            if (currentLevel >= player.maxLevel)
            {
                expBar.value = 1f;
            }
            else if (currentExp + expValue < propertyExp)
            {
                toValue = (float)(currentExp + expValue) / (float)propertyExp;
                yield return StartCoroutine(ChargingExpGauge(expBar, expBar.value, toValue, propertyExp));
                currentExp += expValue;
            }
            else
            {
                // Example: currentExp 800, gain 500, requirement 1000 gives checkExp 1300. The bar
                // fills to 1, the level-up effects play, checkExp becomes 300 and the level goes
                // up. With a new requirement of, say, 1200, currentExp becomes 300 and the bar
                // animates 0 → 0.25. Then 300 < 1200 ends the loop.
                int checkExp = currentExp + expValue;
                while(checkExp >= propertyExp)
                {
                    yield return StartCoroutine(ChargingExpGauge(expBar, expBar.value, 1f, propertyExp));
                    SoundManager.Instance.PlaySoundByKey("INGAME_CARDLEVER_UP");
                    Find<EffectManager>("Effect_LevelupText").Set(true);
					Find<EffectManager>("Effect_LevelupGauge").Set(true);
                    yield return new WaitForSeconds(0.5f);
                    // Both gauges are reset after each level-up, whichever one is animating, so
                    // the game and event bars restart together on the new level.
                    Find<UIProgressBar>("GaugeBG/Gauge").value = 0f;
                    Find<UIProgressBar>("GaugeBG/EventGauge").value = 0f;
                    checkExp -= propertyExp;

                    currentLevel++;
                    curLevel.color = new Color32(0xFF, 0xD0, 0x54, 0xFF);
                    // On reaching the cap, exp is pinned to the last requirement and leftover exp
                    // is dropped by zeroing checkExp. The bar is filled and the loop exits.
                    if (currentLevel >= player.maxLevel)
                    {
                        curLevel.text = player.maxLevel.ToString();
                        maxLevel.text = "/" + player.maxLevel;
                        currentExp = propertyExp;
                        expAmount.gameObject.SetActive(false);
                        max.SetActive(true);
                        checkExp = 0;
                        expBar.value = 1f;
                        break;
                    }
                    curLevel.text = currentLevel.ToString();
                    maxLevel.text = "/" + player.maxLevel;
                    propertyExp = CommonData.gameData.GetPlayerLevelExp(currentLevel);

                    currentExp = checkExp;
                    expAmount.text = string.Format("{0:N0}/{1:N0}", currentExp, propertyExp);

                    toValue = (float)(currentExp) / (float)propertyExp;
                    // A fraction of 1 or more means the remainder still covers the new
                    // requirement. The loop then repeats and fills to 1, so only a partial
                    // remainder is animated here.
                    if (toValue < 1f)
                    {
                        yield return StartCoroutine(ChargingExpGauge(expBar, 0f, toValue, propertyExp));
                    }
                }
            }
            expAmount.text = string.Format("{0:N0}/{1:N0}", currentExp, propertyExp);
            // Holds for one chargingTime after the final label update before the coroutine
            // completes.
            yield return new WaitForSeconds(chargingTime);
        }

        protected UILabel order;
        protected DataHolder card;
        protected UISprite grade;
        protected UILabel position;
        protected UILabel playerName;
        protected UILabel curLevel;
        protected UILabel maxLevel;
        protected GameObject max;
        protected UILabel expAmount;
        protected UILabel aquireExp;
        protected UILabel aquireEventExp;

		private PlayerExpData info = null;

        protected int currentLevel = 0;
        protected int currentExp = 0;

        protected Player        player;

        public bool bShowGameExpEnd = false;
		public bool bShowIngameItemExpEnd = false;
		public bool bShowEventExpEnd = false;

        /// <summary>
        /// Seconds a single gauge fill takes, exposed to the inspector.
        /// </summary>
        [SerializeField]
        private float chargingTime = 0.3f;
	}
}
