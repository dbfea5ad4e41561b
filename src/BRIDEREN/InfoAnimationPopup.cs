using System.Collections;
using Valvador;
using UnityEngine;

namespace BRIDEREN
{
    /// <summary>
    /// 특정 정보를 알려줄 때 사용하는 팝업 애니메이션 클래스.
    /// </summary>
    public class InfoAnimationPopup : NGUIPopup
    {
        /// <summary>
        /// 보여줄 때 사용하는 커브.
        /// </summary>
        [SerializeField]
        private AnimationCurve showCurve;

        /// <summary>
        /// 숨길 때 사용하는 커브.
        /// </summary>
        [SerializeField]
        private AnimationCurve hideCurve;

        #region Public 메소드

        /// <summary>
        /// 팝업 애니메이션 열기.
        /// </summary>
        /// <param name="text">텍스트</param>
        /// <returns>상태</returns>
        public PopupState Open(string text)
        {
            ResetAnimation(text);
            ShowAnimation();

            // The tween starts before ShowPopup; it begins from the off-screen position set in
            // ResetAnimation.
            return ShowPopup();
        }
        #endregion

        #region private 메소드

        /// <summary>
        /// 텍스트 설정 후 왼쪽 화면 밖 위치로 초기화.
        /// </summary>
        /// <param name="text">텍스트</param>
        private void ResetAnimation(string text)
        {
            Find<UILabel>("MoveObj/Text").text = text;
            // Starts 1440 units to the left of center so the banner enters from outside the view.
            Find<Transform>("MoveObj").localPosition = new Vector3(-1440, 0, 0);
        }

        /// <summary>
        /// 왼쪽에서 가운데로 이동.
        /// </summary>
        private void ShowAnimation()
        {
            TweenPosition tp = TweenPosition.Begin(Find("MoveObj"), 0.75f, Vector3.zero);
            tp.animationCurve = showCurve;
            tp.from = new Vector3(-1440, 0, 0);
            tp.to = Vector3.zero;
            tp.eventReceiver = this.gameObject;
            // NGUI calls this method by its string name through the eventReceiver, so renaming
            // HideAnimation breaks the chain silently.
            tp.callWhenFinished = "HideAnimation";
        }

        /// <summary>
        /// 감추기 애니메이션 비동기 시작.
        /// </summary>
        private void HideAnimation()
        {
            // Started by name so that it can also be stopped by name if needed.
            StartCoroutine("DelayAnimation");
        }

        /// <summary>
        /// 1초 대기 후 가운데에서 오른쪽으로 이동.
        /// </summary>
        /// <returns>IEnumerator</returns>
        private IEnumerator DelayAnimation()
        {
            // The banner stays centered for 1 second, then slides out to the right; the whole
            // cycle takes 0.75 + 1 + 0.75 seconds.
            yield return new WaitForSeconds(1f);

            TweenPosition tp = TweenPosition.Begin(Find("MoveObj"), 0.75f, new Vector3(1440, 0, 0));
            tp.animationCurve = hideCurve;
            tp.from = Vector3.zero;
            tp.to = new Vector3(1440, 0, 0);
            tp.eventReceiver = this.gameObject;
            // When the exit tween ends, the popup closes itself by this name callback.
            tp.callWhenFinished = "FinishAnimation";
        }

        /// <summary>
        /// 마지막 출력 후 종료.
        /// </summary>
        private void FinishAnimation()
        {
            Close();
        }
        #endregion
    }
}
