using System.Collections;
using Valvador;
using UnityEngine;

namespace BRIDEREN
{
    /// <summary>
    /// 팝업, 게임 화면에서 뒷배경 음영 처리 담당.
    /// </summary>
    public class FadePopup : NGUIPopup
    {
        /// <summary>
        /// 음영 효과.
        /// </summary>
        public UISprite Background;

        /// <summary>
        /// 음영 투명값 조절 애니메이션 시간.
        /// </summary>
        private const float TweenDuration = 0.2f;

        /// <summary>
        /// 음영 투명값 애니메이션.
        /// </summary>
        private TweenAlpha tweenAlpha;

        /// <summary>
        /// FadePopup을 사용하고 있는 컨텐츠 수.
        /// </summary>
        private int showCount;

        /// <summary>
        /// 화면 덮개 감추기.
        /// </summary>    
        public void Hide()
        {
            // A count of 0 means the overlay is not held by anyone, so extra Hide calls never drop
            // the count below 0.
            if (this.showCount > 0)
            {
                if (--this.showCount == 0)
                {
                    HideLayer();
                }
            }
        }

        /// <summary>
        /// 전체 View 덮어씀.
        /// </summary>
        public void OnShowView()
        {
            // Fades from 0.8 down to almost fully clear; hide is true, so when the fade ends it
            // releases its hold on the overlay.
            Tween(0.8f, 0.003921569f, true);
        }

        /// <summary>
        /// 전체 View 감추기.
        /// </summary>
        /// <returns>코루틴</returns>    
        public Coroutine OnHideView()
        {
            // Fades in to 0.8 and keeps the overlay held, so the caller must call Hide later to
            // remove it.
            return Tween(0.003921569f, 0.8f, false);
        }

        /// <summary>
        /// 팝업 덮어씀.
        /// </summary>
        public void OnShowPopup()
        {
            Tween(0.5f, 0.003921569f, true);
        }

        /// <summary>
        /// 팝업 감추기.
        /// </summary>
        /// <returns>코루틴</returns>    
        public Coroutine OnHidePopup()
        {
            return Tween(0.003921569f, 0.5f, false);
        }

        /// <summary>
        /// Unity가 매 프레임 Update 로직 수행하는 메소드.
        /// </summary>
        private void Update()
        {
            // Once any tween has finished, the overlay is hidden and the count is reset on the
            // next frame, whatever the count was.
            if (this.tweenAlpha != null && this.tweenAlpha.enabled == false)
            {
                this.showCount = 0;
                this.HideLayer();
            }
        }

        /// <summary>
        /// 특정 음영 어둡기 애니메이션.
        /// </summary>
        /// <param name="from">애니메이션 시작</param>
        /// <param name="to">애니메이션 종료</param>
        /// <param name="hide">감추기</param>
        /// <returns>코루틴</returns>    
        private Coroutine Tween(float from, float to, bool hide)
        {
            Background.alpha = from;
            ShowLayer();
            // The Max with 1 keeps the count at least 1 even if it had somehow gone negative.
            this.showCount = Mathf.Max(this.showCount + 1, 1);
            return StartCoroutine(Tween(to, hide));
        }

        /// <summary>
        /// 애니메이션이 끝날때까지 코루틴으로 대기.
        /// </summary>
        /// <param name="to">애니메이션 종료</param>
        /// <param name="hide">감추기</param>
        /// <returns>IEnumerator</returns>
        private IEnumerator Tween(float to, bool hide)
        {
            // TweenAlpha.Begin uses the Background's current alpha, which the caller has just set,
            // as its starting value.
            this.tweenAlpha = TweenAlpha.Begin(this.Background.gameObject, TweenDuration, to, 0f);
            // Waits the same 0.2 seconds the tween lasts before releasing, so the hide happens
            // after the fade has finished.
            yield return new WaitForSeconds(TweenDuration);
            if (hide)
            {
                this.Hide();
            }
        }
    }
}
