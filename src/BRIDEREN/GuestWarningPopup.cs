using Valvador;
using System;
using UnityEngine;
using Object = UnityEngine.Object;

namespace BRIDEREN {
    /// <summary>
    /// Warning popup for guest accounts, whose data can be lost.
    /// </summary>
    public class GuestWarningPopup : NGUIPopup {
        // 게스트 계정 데이터 손실 방지 팝업 화면
        #region public func
        public PopupState Open() {
            return ShowPopup();
        }
        #endregion

        #region unity func
        protected override void OnFirstShow() {
        }

        protected override void OnShow() {
        }
        #endregion
    }
}
