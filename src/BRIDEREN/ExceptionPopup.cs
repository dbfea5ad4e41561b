using System;
using Valvador;
using UnityEngine;

namespace BRIDEREN
{
    /// <summary>
    /// 에러 팝업.
    /// </summary>
    public class ExceptionPopup : NGUIPopup
    {
        /// <summary>
        /// 에러 메시지 출력.
        /// </summary>
        [SerializeField]
        private UILabel MessageLabel;

        /// <summary>
        /// Kept for one show only; OnShow clears it after the first call.
        /// </summary>
        private Action<ExceptionPopup> onShow;

        #region Public 메소드

        /// <summary>
        /// 화면을 여는 명령을 요청한다.
        /// </summary>
        /// <returns>창의 상태</returns>
        public PopupState Open()
        {
            ShowPopup();
            return this.state;
        }

        /// <summary>
        /// 화면을 여는 명령을 요청한다.
        /// </summary>
        /// <param name="message">팝업 메시지</param>
        /// <returns>창의 상태</returns>
        public PopupState Open(string message)
        {
            // The message is set only when a label is assigned; otherwise the popup opens with its
            // existing text.
            if (MessageLabel != null)
            {
                MessageLabel.text = message;
            }
            return Open();
        }

        /// <summary>
        /// show 이벤트 시에 호출할 콜백 메소드를 지정하며 창을 연다.
        /// </summary>
        /// <param name="onShow">show 이벤트 시 호출하려는 콜백 메소드</param>
        /// <returns>창의 상태</returns>
        public PopupState Open(Action<ExceptionPopup> onShow)
        {
            this.onShow = onShow;
            return Open();
        }

        /// <summary>
        /// show 이벤트 시 지정된 콜백을 한 번 호출.
        /// </summary>
        protected override void OnShow()
        {
            if (this.onShow != null)
            {
                this.onShow(this);
                // Cleared after it runs so that a later Open() without a callback does not run it
                // again.
                this.onShow = null;
            }
        }
        #endregion
    }
}
