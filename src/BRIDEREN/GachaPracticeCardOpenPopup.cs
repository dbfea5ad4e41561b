/*
 * Plays the card-opening animation for one player origin won from a practice gacha, then shows its
 * large card until Next is pressed. The static Open posts the practice-gacha request and opens the
 * popup with the returned origin. The instance Open shows the layer and starts the Show_CardOpen
 * coroutine by name. That coroutine drives the sequence, while the Skip and SkipAll buttons and
 * the bNext flag let the user shorten it or move on. OnShow and the end of the sequence both call
 * Reset, which hides the buttons and the card and turns off the UI 3D camera.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Valvador;

namespace BRIDEREN
{
    public class GachaPracticeCardOpenPopup : NGUIPopup
    {
        [SerializeField]
        private GachaSpace cardOpen;

        private PlayerOrigin origin;

        public static void Open()
        {
            UIManager.Instance.WaitForResponse<PlayerOrigin>(HttpApi.PostPracticeGacha(), res =>
            {
                UIManager.Instance.Popup<GachaPracticeCardOpenPopup>().Open(res);
            });
        }

        public PopupState Open(PlayerOrigin origin)
        {
            this.origin = origin;

            ShowLayer();
            StartCoroutine("Show_CardOpen");
            return state;
        }

        protected override void OnFirstShow()
        {
            EventDelegate.Add(Find<UIButton>("Info/SkipBtn").onClick, OnClick_SkipBtn);
            EventDelegate.Add(Find<UIButton>("Info/SkipAllBtn").onClick, OnClick_SkipAllBtn);
            EventDelegate.Add(Find<UIButton>("Info/NextBtn").onClick, OnClick_NextBtn);
        }

        protected override void OnShow()
        {
            Reset();
        }

        /// <summary>
        /// Puts the popup back in its idle state so the next opening starts with nothing visible.
        /// </summary>
        private void Reset()
        {
            Find("Info/SkipBtn").SetActive(false);
            Find("Info/SkipAllBtn").SetActive(false);
            Find("Info/NextBtn").SetActive(false);
            Find("Info/Card").SetActive(false);

            NPBUIManager.Instance.SetActive_UI3DCamera(false, true);
        }

        /// <summary>
        /// Set by the Next button, and polled by Show_CardOpen to leave its final wait.
        /// </summary>
        private bool bNext;

        private IEnumerator Show_CardOpen()
        {
            bNext = false;
            // Starts downloading the big card texture before the animation, so it has time to load
            // before the card is shown.
            TextureCache.DefaultCache.Download(TextureStyles.GetBigCardUrl(origin.playerOriginId), 1f);

            yield return StartCoroutine(cardOpen.Init(origin));

            Find("Info/SkipBtn").SetActive(true);
            Find("Info/SkipAllBtn").SetActive(true);
            NPBUIManager.Instance.SetActive_UI3DCamera(true, true);
            cardOpen.CardOpen();
            // Waits one frame at a time until the card-opening animation reports its end, which a
            // skip can bring forward.
            while (!cardOpen.AnimationEnd)
            {
                yield return null;
            }

            // Exactly one effect is on for the grades named here: below SS_RARE, by enum order,
            // uses the default effect, SS_RARE uses SSR, and U_RARE uses UR. Any other grade at or
            // above SS_RARE shows none of the three.
            Find("Info/Card/Effect_Default").SetActive((int)origin.grade < (int)PlayerGrade.SS_RARE);
            Find("Info/Card/Effect_SSR").SetActive(origin.grade == PlayerGrade.SS_RARE);
            Find("Info/Card/Effect_UR").SetActive(origin.grade == PlayerGrade.U_RARE);
            TextureStyles.LargePlayerCard(Find<UITexture>("Info/Card"), origin);
            Find("Info/Card").SetActive(true);

            NPBUIManager.Instance.SetActive_UI3DCamera(false, true);
            Find("Info/SkipBtn").SetActive(false);
            Find("Info/SkipAllBtn").SetActive(false);
            Find("Info/NextBtn").SetActive(true);

            // The card stays up until Next sets bNext, after which the popup resets and closes
            // with Close.
            while (!bNext)
            {
                yield return null;
            }

            Reset();
            OnResult(PopupResults.Close);
        }

        private void OnClick_SkipBtn()
        {
            // Ignores taps while cardOpen reports the animation as not skippable.
            if (!cardOpen.Skippable)
                return;

            cardOpen.Skip();
            SoundManager.Instance.StopSFXSound();
        }

        private void OnClick_SkipAllBtn()
        {
            SoundManager.Instance.StopSFXSound();
            OnResult(PopupResults.Close);
        }

        private void OnClick_NextBtn()
        {
            bNext = true;
        }

        /// <summary>
        /// Escape acts like Skip All and closes at once.
        /// </summary>
        internal override void OnEscapePressed()
        {
            OnClick_SkipAllBtn();
        }
    }
}
