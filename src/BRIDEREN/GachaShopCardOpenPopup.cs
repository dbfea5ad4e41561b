/*
 * Plays the card-opening sequence for each purchased player in turn, showing each large card until
 * Next is pressed, and closes after the last one. Open stores the list, shows the layer and starts
 * the Show_CardOpen coroutine by name. The loop downloads the current big card, prepares the
 * animation, and fetches the next player's silhouette ahead of time. It runs the opening and waits
 * for its end or a skip, then shows the card with a grade effect and waits for Next. Reset clears
 * the buttons, the card and the 3D camera between cards, and Skip All closes at any point.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Valvador;

namespace BRIDEREN
{
    public class GachaShopCardOpenPopup : NGUIPopup
    {
        [SerializeField]
        private GachaSpace cardOpen;

        /// <summary>
        /// Open always replaces this list, so the empty list only covers the time before the first
        /// opening.
        /// </summary>
        private List<Player> players = new List<Player>();

        public PopupState Open(List<Player> players)
        {
            this.players = players;
            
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

        private void Reset()
        {
            Find("Info/SkipBtn").SetActive(false);
            Find("Info/SkipAllBtn").SetActive(false);
            Find("Info/NextBtn").SetActive(false);
            Find("Info/Card").SetActive(false);

            NPBUIManager.Instance.SetActive_UI3DCamera(false, true);
        }

        /// <summary>
        /// Cleared at the start of each card and set by Next, so every card needs its own press.
        /// </summary>
        private bool bNext;

        private IEnumerator Show_CardOpen()
        {
            // With an empty list the loop never runs and the popup closes straight away.
            for (int i = 0; i < players.Count; ++i)
            {
                bNext = false;
                TextureCache.DefaultCache.Download(TextureStyles.GetBigCardUrl(players[i]), 1f);

                // The animation is prepared from the player's origin, while the large card below
                // is drawn from the Player itself.
                yield return StartCoroutine(cardOpen.Init(players[i].PlayerOrigin));

                // Prefetches the next player's silhouette while this card plays. For example, with
                // 3 players it runs at i = 0 and 1 but not at i = 2, which keeps i + 1 in range.
                if(i < players.Count - 1)
                {
                    TextureCache.DefaultCache.Download(TextureStyles.GetGachaSilhouetteUrl(players[i + 1].PlayerOrigin), 1f);
                }

                Find("Info/SkipBtn").SetActive(true);
                Find("Info/SkipAllBtn").SetActive(true);
                NPBUIManager.Instance.SetActive_UI3DCamera(true, true);
                cardOpen.CardOpen();
                while (!cardOpen.AnimationEnd)
                {
                    yield return null;
                }

                // Uses the same grade-to-effect rule as the practice popup: below SS_RARE gets the
                // default effect, SS_RARE gets SSR, and U_RARE gets UR.
                Find("Info/Card/Effect_Default").SetActive((int)players[i].PlayerOrigin.grade < (int)PlayerGrade.SS_RARE);
                Find("Info/Card/Effect_SSR").SetActive(players[i].PlayerOrigin.grade == PlayerGrade.SS_RARE);
                Find("Info/Card/Effect_UR").SetActive(players[i].PlayerOrigin.grade == PlayerGrade.U_RARE);
                TextureStyles.LargePlayerCard(Find<UITexture>("Info/Card"), players[i]);
                Find("Info/Card").SetActive(true);

                NPBUIManager.Instance.SetActive_UI3DCamera(false, true);
                Find("Info/SkipBtn").SetActive(false);
                Find("Info/SkipAllBtn").SetActive(false);
                Find("Info/NextBtn").SetActive(true);

                while (!bNext)
                {
                    yield return null;
                }
                // Hides the card and buttons before the next iteration starts a new animation.
                Reset();
            }

            // Reached only after Next has been pressed on the last card.
            OnResult(PopupResults.Close);
        }

        private void OnClick_SkipBtn()
        {
            if (!cardOpen.Skippable)
                return;

            cardOpen.Skip();
            SoundManager.Instance.StopSFXSound();
            // After a skip, a short parade sound replaces the stopped effects: the first key for
            // grades below SS_RARE, and the second for SS_RARE and above.
            SoundManager.Instance.PlaySoundByKey(cardOpen.Grade < PlayerGrade.SS_RARE ? "GACHA_PARADE_SHORT_01" : "GACHA_PARADE_SHORT_02");
        }

        private void OnClick_SkipAllBtn()
        {
            SoundManager.Instance.StopSFXSound();
            // Closes at once without waiting for the remaining cards.
            OnResult(PopupResults.Close);
        }

        private void OnClick_NextBtn()
        {
            bNext = true;
        }

        internal override void OnEscapePressed()
        {
            OnClick_SkipAllBtn();
        }
    }
}
