/*
 * Shows the team's experience gain after a game on a gauge. Init fills the logo, name, level and
 * starting gauge from an IncreasedTeamExp. ShowTeamExp then animates the game experience on the
 * main gauge, and ShowEventTeamExp animates the event experience on a second gauge. Both run the
 * SetTeamExpInfo coroutine, which carries level and experience forward in shared fields, steps
 * through level-ups and sets ShowTeamExpEnd when it finishes, so the event call should come only
 * after that flag is true. A null IncreasedTeamExp shows the team at its maximum level with
 * nothing to animate, and HomerunData pairs a team origin with a home-run plate appearance for the
 * result screen.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace BRIDEREN
{
    public class AquireExp_Team : Valvador.UILayer
    {
        private IncreasedTeamExp increasedTeamExp;
        /// <summary>
        /// Set false when an animation starts and true when it ends or when there is nothing to
        /// animate; callers can poll it to learn when the gauge work is done.
        /// </summary>
        public bool ShowTeamExpEnd { get; set; }
        [SerializeField]
        private float chargingTime = 0.5f;
        [SerializeField]
        private float checkTime = 2f;

        private UILabel expText;
        /// <summary>
        /// Time.time at the start of the current sweep, or 0 when no sweep is running, which makes
        /// ElapsedTime read 0.
        /// </summary>
        private float showTime;
        /// <summary>
        /// Level and experience carried from one animation to the next, seeded from beforeLevel and
        /// beforeExp; addExp is the amount the running animation adds.
        /// </summary>
        private int currentLevel;
        private int currentExp;
        private int addExp;

        public float ElapsedTime
        {
            get { return showTime > 0f ? Time.time - showTime : 0f; }
        }

        public override Valvador.UILayerTypes LayerType
        {
            get { return Valvador.UILayerTypes.Default; }
        }

        // 뷰 초기화 (로직전에 초기화완료)
        public void Init(IncreasedTeamExp increasedTeamExp)
        {
            this.increasedTeamExp = increasedTeamExp;
            ShowTeamExpEnd = false;
            // Must run before either Show method, because it assigns expText and seeds
            // currentLevel and currentExp.
            SetInitTeamExpInfo();
        }


        // 팀정보 셋팅
        private void SetInitTeamExpInfo()
        {
            expText = Find<UILabel>("GaugeBG/ExpAmount");
            // 정보 설정
            SpriteStyles.SmallTeamLogo(Find<UISprite>("Logo"), CommonData.team.preferedTeam.Value, true);
            Find<UILabel>("Name").text = CommonData.team.name;
            // With no experience data the number text is hidden and the Max marker is shown
            // instead.
            expText.gameObject.SetActive(increasedTeamExp != null);
            Find("GaugeBG/Max").SetActive(increasedTeamExp == null);
            // The event gauge and its label start empty; ShowEventTeamExp fills them later.
            Find<UIProgressBar>("GaugeBG/EventGauge").value = 0f;
            Find<UILabel>("GaugeBG/AddEventExp").text = string.Empty;

            // 초기값 설정
            UIProgressBar expBar = Find<UIProgressBar>("GaugeBG/Gauge");
            if (increasedTeamExp != null)
            {
                currentLevel = increasedTeamExp.beforeLevel;
                currentExp = increasedTeamExp.beforeExp;

                int propertyExp = CommonData.gameData.GetTeamLevelExp(currentLevel);

                if (currentLevel < CommonData.team.maxTeamLevel)
                {
                    // Fraction of this level's requirement already earned; for example, 300 of
                    // 1,200 gives 0.25.
                    expBar.value = (float)currentExp / (float)propertyExp;
                    Find<UILabel>("Level").text = string.Format("Lv.{0}", currentLevel);
                    expText.text = string.Format("{0:N0}/{1:N0}", currentExp, propertyExp);
                    Find<UILabel>("GaugeBG/AddExp").text = string.Format("+{0:N0}", increasedTeamExp.gameExp);
                }
                else
                {
                    // At or above the maximum level the gauge is drawn full, and no numbers or
                    // gain are shown.
                    expBar.value = 1f;
                    Find<UILabel>("Level").text = string.Format("Lv.{0}", CommonData.team.maxTeamLevel);
                    expText.text = string.Empty;
                    Find<UILabel>("GaugeBG/AddExp").text = string.Empty;
                }
            }
            else
            {
                expBar.value = 1f;
                Find<UILabel>("Level").text = string.Format("Lv.{0}", CommonData.team.maxTeamLevel);
                expText.text = string.Empty;
                Find<UILabel>("GaugeBG/AddExp").text = string.Empty;
            }
        }



        // 팀경험치 올리기
        public void ShowTeamExp()
        {
            UIProgressBar expBar = Find<UIProgressBar>("GaugeBG/Gauge");
            ShowTeamExpEnd = false;

            if (increasedTeamExp != null)
            {
                addExp = increasedTeamExp.gameExp;
                Find<UILabel>("GaugeBG/AddExp").text = string.Format("+{0:N0}", addExp);

                // The coroutine reads addExp and the shared level fields, and sets ShowTeamExpEnd
                // when it is done.
                StartCoroutine(SetTeamExpInfo(expBar));
            }
            else
            {
                // With no data, the max-level state is shown at once and the end is reported
                // without animation.
                Find<UILabel>("Level").text = string.Format("Lv.{0}", CommonData.team.maxTeamLevel);
                expText.text = string.Empty;
                Find<UILabel>("GaugeBG/AddExp").text = string.Empty;
                Find<UILabel>("GaugeBG/AddEventExp").text = string.Empty;
                expBar.value = 1f;
                Find<UIProgressBar>("GaugeBG/EventGauge").value = 0f;
                ShowTeamExpEnd = true;
            }
        }


        // 승리팀 경험치 올리기
        public void ShowEventTeamExp()
        {
            UIProgressBar expBar = Find<UIProgressBar>("GaugeBG/EventGauge");
            ShowTeamExpEnd = false;

            if (increasedTeamExp != null)
            {
                // Continues from the currentLevel and currentExp the normal animation left, so the
                // event gain stacks on top of it.
                addExp = increasedTeamExp.eventExp;
                Find<UILabel>("GaugeBG/AddEventExp").text = string.Format("+{0:N0}", addExp);

                StartCoroutine(SetTeamExpInfo(expBar));
            }
            else
            {
                ShowTeamExpEnd = true;
            }
        }


        // 경험치 설정
        private IEnumerator SetTeamExpInfo(UIProgressBar expBar)
        {
            float toValue = 0f;
            int propertyExp = CommonData.gameData.GetTeamLevelExp(currentLevel);
            // The bar first jumps to the current fill, so the sweep starts from the carried
            // experience.
            expBar.value = (float)currentExp / (float)propertyExp;

            Find<UILabel>("Level").text = string.Format("Lv.{0}", currentLevel);
            expText.text = string.Format("{0:N0}/{1:N0}", currentExp, propertyExp);

            // Example: 300 held, 500 added and 1,200 needed gives 800, which is below the
            // requirement. The bar sweeps from 0.25 to about 0.667 and currentExp becomes 800.
            if (currentExp + addExp < propertyExp)
            {
                // 누적 : 경험치 적용후 최대 경험치에 도달하지 못함
                toValue = (float)(currentExp + addExp) / (float)propertyExp;

                yield return StartCoroutine(ChargingExpGauge(expBar, expBar.value, toValue, propertyExp));
                yield return new WaitForSeconds(chargingTime);
                
                currentExp += addExp;
            }
            else
            {
                // 단계 상승
                int checkExp = currentExp + addExp;

                // Each pass fills the bar, plays the level-up sound and effects, and moves the
                // leftover into the next level. Example: 1,000 held, 500 added and 1,200 needed
                // leaves 300; if the next level needs 1,500, the bar sweeps from 0 to 0.2 and the
                // loop ends. If the leftover still covers the next level, the bar stays full and
                // the next pass only repeats the level-up effects.
                while (checkExp >= propertyExp)
                {
                    toValue = 1f;
                    yield return StartCoroutine(ChargingExpGauge(expBar, expBar.value, toValue, propertyExp));
                    yield return new WaitForSeconds(chargingTime);

                    Valvador.SingletonMonoBehaviour<SoundManager>.Instance.PlaySoundByKey("INGAME_TEAMLEVER_UP");
                    Find<EffectManager>("Effect_LevelupText").Set(true);
                    Find<EffectManager>("Effect_LevelupGauge").Set(true);

                    yield return new WaitForSeconds(chargingTime);
                    
                    checkExp -= propertyExp;
                    currentLevel++;

                    // 만렙 체크
                    if (currentLevel >= CommonData.team.maxTeamLevel)
                    {
                        // Reaching the maximum level zeroes the leftover so the loop ends, and
                        // shows the gauge full with the last requirement as both numbers.
                        checkExp = 0;
                        currentExp = propertyExp;
                        expText.text = string.Format("{0:N0}/{1:N0}", propertyExp, propertyExp);
                        Find<UILabel>("Level").text = string.Format("Lv.{0}", CommonData.team.maxTeamLevel);
                    }
                    else
                    {
                        // 상승된 레밸 경험치 조정
                        propertyExp = CommonData.gameData.GetTeamLevelExp(currentLevel);
                        
                        currentExp = checkExp;
                        Find<UILabel>("Level").text = string.Format("Lv.{0}", currentLevel);
                        // The text starts at 0 for the new level and counts up during the
                        // following sweep.
                        expText.text = string.Format("{0:N0}/{1:N0}", 0, propertyExp);

                        toValue = (float)checkExp / (float)propertyExp;

                        if (toValue < 1f)
                        {
                            yield return StartCoroutine(ChargingExpGauge(expBar, 0f, toValue, propertyExp));
                            yield return new WaitForSeconds(chargingTime);
                        }
                    }
                }
            }

            // The final text shows the stored experience, wherever the last sweep left the label.
            expText.text = string.Format("{0:N0}/{1:N0}", currentExp, propertyExp);
            ShowTeamExpEnd = true;
        }


        // 경험치게이지 상승
        private IEnumerator ChargingExpGauge(UIProgressBar expBar, float from, float to, int propertyExp)
        {
            float t = 0f;

            // Targets above 1 are clamped, since a full bar is the most one sweep can show.
            if (to >= 1f)
            {
                to = 1f;
            }
            showTime = Time.time;
            
            while (true)
            {
                // t grows so that one full sweep takes about chargingTime seconds. Mathf.Lerp
                // clamps t to 0..1, so once t reaches 1 the bar sits at the target.
                t += (Time.deltaTime / chargingTime);
                expBar.value = Mathf.Lerp(from, to, t);
                // The count follows the bar; for example, a value of 0.5 with 1,200 needed shows
                // 600/1,200.
                expText.text = string.Format("{0:N0}/{1:N0}", Mathf.RoundToInt(propertyExp * expBar.value), propertyExp);

                // Ends when the bar reaches its target or the sweep has run longer than
                // chargingTime, snapping the bar to the target and clearing showTime.
                if (expBar.value >= to || ElapsedTime > chargingTime)
                {
                    expBar.value = to;
                    showTime = 0f;
                    break;
                }

                yield return null;
                // Checked after the frame yield as a backstop: once checkTime has passed, the
                // sweep stops without snapping the bar.
                if (ElapsedTime >= checkTime)
                {
                    showTime = 0f;
                    break;
                }
            }
        }
    }

    public class HomerunData
    {
        /// <summary>
        /// True after SetEmptyData and false after SetData; a new instance starts false with both
        /// fields null.
        /// </summary>
        public bool isEmpty;

        public TeamOrigin? teamOrigin;
        public PlateAppearance hr;

        public HomerunData()
        {

        }

        /// <summary>
        /// Fills the entry with the side that hit the home run and its plate appearance.
        /// </summary>
        public void SetData(TeamOrigin? teamOrigin, PlateAppearance hr)
        {
            this.isEmpty = false;

            this.teamOrigin = teamOrigin;
            this.hr = hr;
        }


        public void SetEmptyData()
        {
            this.isEmpty = true;

            this.teamOrigin = null;
            this.hr = null;
        }

    }
}
