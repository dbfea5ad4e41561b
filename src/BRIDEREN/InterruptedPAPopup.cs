/*
 * Shown when a plate appearance is interrupted. It presents the player's card and, when there is a
 * mission, animates the mission banner before fading in the buttons. OnShow hides the mission and
 * buttons and turns on a loading cover, and SetInfo waits for the card texture download before
 * removing the cover and starting ShowTween. Play asks the server for tactics for this game and
 * plate appearance and closes with OK and a PaInterruption result, while Skip closes with Cancel.
 */
using System.Collections;
using Valvador;
using UnityEngine;

namespace BRIDEREN
{
    public class InterruptedPAPopup : NGUIPopup
    {
        private IngamePlayer player;
        private Mission mission;
        private long gameId;
        private int numberOfPA;

        /// <summary>
        /// Easing curve applied to the mission description as it slides in.
        /// </summary>
        [SerializeField] private AnimationCurve curve_Desc;
        /// <summary>
        /// The banner fades in over this time and fades out over half of it.
        /// </summary>
        [SerializeField] private float duration_Panel = .5f;
        [SerializeField] private float duration_Desc = .5f;
        [SerializeField] private float delay = 1f;


        public PopupState<PaInterruption> Open(IngamePlayer player, Mission mission, long gameId, int numberOfPA)
        {
            this.player = player;
            this.mission = mission;
            this.gameId = gameId;
            this.numberOfPA = numberOfPA;

            // The popup is shown first so that OnShow hides the parts before the SetInfo coroutine
            // fills and animates them.
            var ret = ShowPopup<PaInterruption>();
            StartCoroutine(SetInfo());

            return ret;
        }

        protected override void OnFirstShow()
        {
            EventDelegate.Add(Find<UIButton>("Buttons/PlayBtn").onClick, OnClick_PlayBtn);
            EventDelegate.Add(Find<UIButton>("Buttons/SkipBtn").onClick, OnClick_SkipBtn);
        }

        protected override void OnShow()
        {
            Find<EffectManager>("LoadingCoverEffect").Set(true);

            Find<UIWidget>("Buttons").alpha = 0f;

            Find<UIWidget>("Mission").alpha = 0f;
            // The description starts off to the left, and ShowTween slides it back to the origin.
            Find<Transform>("Mission/Desc").localPosition = new Vector3(-1000, 0, 0);
        }

        IEnumerator SetInfo()
        {
            TextureStyles.LargePlayerCard(Find<UITexture>("Card/Texture"), player);

            // Without a mission the banner stays hidden, and ShowTween goes straight to the
            // buttons.
            if(mission != null)
            {
                Find<UILabel>("Mission/Desc").text = I18nUtils.ToLocalizedString(mission.type);
                Find<UISprite>("Mission/Diff").spriteName = MissionDifficultyUtils.GetSpriteName(mission.difficulty);
                Find<UISprite>("Mission/Diff").MakePixelPerfect();
            }

            TextureLoader loader = Find<TextureLoader>("Card/Texture");
            // The loading cover stays on until the card texture has finished downloading.
            while(loader.IsDownloading)
            {
                yield return null;
            }

            Find<EffectManager>("LoadingCoverEffect").Set(false);

            StartCoroutine(ShowTween());
        }

        IEnumerator ShowTween()
        {
            if(mission != null)
            {
                // alpha: 0 -> 1
                TweenAlpha.Begin(Find("Mission"), duration_Panel, 1f, 0f);
                // With the defaults, the fade-in ends at 0.5 s, the slide ends at 1.0 s, and the
                // fade-out starts at 2.0 s and lasts 0.25 s, with the buttons starting to fade in
                // at that same 2.0 s.
                yield return new WaitForSeconds(duration_Panel);

                var tweenDesc = TweenPosition.Begin(Find("Mission/Desc"), duration_Desc, new Vector3(0, 0, 0));
                tweenDesc.animationCurve = curve_Desc;
                SoundManager.Instance.PlaySoundByKey("INGAME_MISSIONSTART");
                yield return new WaitForSeconds(duration_Desc);

                yield return new WaitForSeconds(delay);

                // alpha: 1 -> 0
                TweenAlpha.Begin(Find("Mission"), duration_Panel * .5f, 0f, 0f);
            }

            Find<FadeInUIWidget>("Buttons").FadeIn();
        }


        /// <summary>
        /// Loading is set while the request runs and cleared in finally once the request finishes,
        /// whatever the result. On a non-OK result the popup stays open so the player can try
        /// again.
        /// </summary>
        IEnumerator GetTactics()
        {
            try
            {
                Loading = true;
                using(var req = HttpApi.GetTactics(gameId, numberOfPA))
                {
                    while(!req.State.IsFinal()) yield return null;
                    if(req.ResultState.IsOK())
                    {
                        // The response is stored as the state's result parameter before OnResult,
                        // so the caller receives it along with OK.
                        state.ResultParam = HttpApiUtils.GetResponse<PaInterruption>(req);
                        OnResult(PopupResults.OK);
                    }
                }
            }
            finally
            {
                Loading = false;
            }
        }

        void OnClick_PlayBtn()
        {
            StartCoroutine(GetTactics());
        }

        void OnClick_SkipBtn()
        {
            // Closes with Cancel and without setting a result parameter.
            OnResult(PopupResults.Cancel);
        }
    }
}
