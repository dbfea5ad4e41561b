/*
 * Plays the result screen for a finished limit break. Open takes the pre-break player, looks up
 * the current record by id, and starts loading the card art. Once the download ends, the "Result"
 * animation plays. A call to AniEvent_LimitBreakResult then runs NextStep, which stamps the title,
 * reveals the stat rows one at a time and finally shows the Next button. LB_ResultData pairs a
 * before and after Player.
 */
using UnityEngine;
using System.Collections;
using Valvador;

namespace BRIDEREN
{
    public class LB_ResultData
    {
        public Player beforePlayer;
        public Player player;
    }

    public class PlayerLimitBreakResultPopup : NGUIPopup
    {
        [SerializeField]
        Animator animator;
        [SerializeField]
        AnimationCurve curve_Stamp;
        [SerializeField]
        UIGrid grid;

        Player beforePlayer;
        Player player;

        /// <summary>
        /// Property for the player's current break count, used for the added ability text.
        /// </summary>
        LimitBreakProperty currentProperty;

        GameObject nextBtn;
        PromoteGuideReward promoteGuideReward;
        /// <summary>
        /// Seconds the title scale tween takes.
        /// </summary>
        [SerializeField]
        float durationStamp = 0.5f;
        /// <summary>
        /// Seconds between reveal phases and between stat rows.
        /// </summary>
        [SerializeField]
        float delay = 0.3f;
        public PlayerLimitBreakResultPopup()
        {
        }

        public PopupState Open(Player beforePlayer, PromoteGuideReward promoteGuideReward = null)
        {
            this.beforePlayer = beforePlayer;
            this.promoteGuideReward = promoteGuideReward;
            // beforePlayer is the snapshot from before the break; the lookup by id gives the
            // updated record to compare with it.
            player = CommonData.FindPlayer(beforePlayer.id);
            // Looked up with the new count, e.g. a break from 2 to 3 reads the entry for 3.
            currentProperty = CommonData.gameData.GetLimitBreakProperty(player.limitPassCount, player.PlayerOrigin.grade);

            ShowPopup();
            StartCoroutine(Step_1());

            return state;
        }

        protected override void OnFirstShow()
        {
            nextBtn = Find("NextBtn");

            EventDelegate.Add(this.Find<UIButton>("NextBtn").onClick, OnClick_NextBtn);
        }

        protected override void OnShow()
        {
            // Reset turns all effects off; the loading cover is then switched back on to hide the
            // card until its texture has downloaded.
            Reset();

            this.Find<EffectManager>("Card/LoadingCoverEffect").Set(true);
        }

        void Reset()
        {
            // A title scale of zero keeps it invisible until NextStep stamps it in.
            this.Find<Transform>("Title").localScale = new Vector3(0, 0, 1);
            this.Find<Transform>("Card").localScale = Vector3.one;
            this.Find<Transform>("Card").localPosition = Vector3.zero;
            // Hiding Next also blocks OnEscapePressed until the sequence ends.
            nextBtn.SetActive(false);

            this.Find<EffectManager>("Card/LoadingCoverEffect").Set(false);
            this.Find<EffectManager>("Card/ResultBomEffect").Set(false);
            this.Find<EffectManager>("Card/ResultLoopEffect").Set(false);
            Find("List/Data/LimitPass").SetActive(false);
            Find("List/Data/Ability").SetActive(false);
            Find("List/Data/MaxLevel").SetActive(false);
            Find("List/Data/PP").SetActive(false);
        }

        IEnumerator Step_1()
        {
            UITexture texture = this.Find<UITexture>("Card/Texture");
            TextureStyles.LargePlayerCard(texture, player);

            TextureLoader loader = texture.GetComponent<TextureLoader>();
            // The card is not revealed until the texture loader reports the download is finished.
            while (loader.IsDownloading)
            {
                yield return null;
            }

            this.Find<EffectManager>("Card/LoadingCoverEffect").Set(false);

            // Plays from normalized time 0 on layer 0, so the clip restarts on every open.
            animator.Play("Result", 0, 0);
            this.Find<EffectManager>("Card/ResultBomEffect").Set(true);
            SoundManager.Instance.PlaySoundByKey("INVEN_LIMIT_BREAK_SUCCESS");
        }

        IEnumerator NextStep()
        {
            yield return new WaitForSeconds(0.5f);
            // The title starts at three times size and shrinks to normal over durationStamp,
            // following curve_Stamp.
            this.Find<Transform>("Title").localScale = new Vector3(3, 3, 1);
            TweenScale tweenVS = TweenScale.Begin(Find("Title"), durationStamp, Vector3.one);
            tweenVS.animationCurve = curve_Stamp;
            SoundManager.Instance.PlaySoundByKey("INGAME_VS");

            this.Find<EffectManager>("Card/ResultLoopEffect").Set(true);

            yield return new WaitForSeconds(delay);
            // Waiting on the nested coroutine keeps the Next button hidden until all rows are
            // shown.
            yield return StartCoroutine(SetInfo_LimitBreakEffect());

            yield return new WaitForSeconds(delay);
            nextBtn.SetActive(true);
            // The closing tutorial starts only after Next is visible.
            if(promoteGuideReward != null)
            {
                StartCoroutine(Tutorial_LimitBreakEnd());
            }
        }

        IEnumerator SetInfo_LimitBreakEffect()
        {
            GameObject go = Find("List/Data");

            // Limit pass and max level show before and after values; ability and PP show only the
            // added amount.
            go.Find<UILabel>("LimitPass/Prev").text = beforePlayer.limitPassCount.ToString();
            go.Find<UILabel>("LimitPass/Cur").text = player.limitPassCount.ToString();
            go.Find<UILabel>("Ability/Cur").text = string.Format("+{0}", currentProperty.addAbility);
            go.Find<UILabel>("MaxLevel/Prev").text = beforePlayer.maxLevel.ToString();
            go.Find<UILabel>("MaxLevel/Cur").text = player.maxLevel.ToString();
            go.Find<UILabel>("PP/Cur").text = string.Format("+{0}", CommonData.gameData.ppProperty.limitpass);

            go.Find("LimitPass").SetActive(true);
            // The grid is repositioned after each row turns on, so visible rows stay laid out
            // without gaps.
            grid.repositionNow = true;
            SoundManager.Instance.PlaySoundByKey("INVEN_LIMIT_BREAK_SUCCESS_RESULT");

            // With delay 0.3, rows appear at 0, 0.3, 0.6 and 0.9 seconds, and the coroutine ends
            // at 1.2 seconds.
            yield return new WaitForSeconds(delay);
            go.Find("Ability").SetActive(true);
            grid.repositionNow = true;
            SoundManager.Instance.PlaySoundByKey("INVEN_LIMIT_BREAK_SUCCESS_RESULT");

            yield return new WaitForSeconds(delay);
            go.Find("MaxLevel").SetActive(true);
            grid.repositionNow = true;
            SoundManager.Instance.PlaySoundByKey("INVEN_LIMIT_BREAK_SUCCESS_RESULT");

            yield return new WaitForSeconds(delay);
            go.Find("PP").SetActive(true);
            grid.repositionNow = true;
            SoundManager.Instance.PlaySoundByKey("INVEN_LIMIT_BREAK_SUCCESS_RESULT");

            yield return new WaitForSeconds(delay);
        }

        /// <summary>
        /// NextStep starts only when this method is called, not from Step_1.
        /// </summary>
        public void AniEvent_LimitBreakResult()
        {
            StartCoroutine(NextStep());
        }

        void OnClick_NextBtn()
        {
            Close();
        }

        internal override void OnEscapePressed()
        {
            // Escape closes the popup only after the Next button is showing.
            if (nextBtn.activeInHierarchy)
            {
                OnClick_NextBtn();
            }
        }

        /// <summary>
        /// Two happy messages with no touch step, so the player closes the screen freely
        /// afterwards.
        /// </summary>
        IEnumerator Tutorial_LimitBreakEnd()
        {
            while (Tutorial_ScenarioPopup.IsActive) yield return null;

            Tutorial_ScenarioPopup tutorial = UIManager.Instance.Popup<Tutorial_ScenarioPopup>();
            tutorial.Open();

            Tutorial_MentData data = new Tutorial_MentData();
            data.type = TutorialMentType.Type_C;
            data.ment = "tutorial_breakLimit_trigger_text08";
            data.naviDatas.Add(new Tutorial_SpineData { ani_name = "HappyTalk", loop = false });
            data.naviDatas.Add(new Tutorial_SpineData { ani_name = "HappyIdle", loop = true });
            tutorial.AddMent(data);
            data = new Tutorial_MentData();
            data.type = TutorialMentType.Type_C;
            data.ment = "tutorial_breakLimit_trigger_text09";
            data.naviDatas.Add(new Tutorial_SpineData { ani_name = "HappyTalk", loop = false });
            data.naviDatas.Add(new Tutorial_SpineData { ani_name = "HappyIdle", loop = true });
            tutorial.AddMent(data);
            tutorial.AddEnd();
        }
    }
}
