/*
 * Lets the player type a coupon code and redeem it over HTTP. The confirm button starts a
 * coroutine that posts the code, waits until the request reaches a final state, then shows the
 * server's text as a toast. Loading stays set for the whole request.
 */
using System.Collections;
using UnityEngine;
using Valvador;

namespace BRIDEREN
{
    public class CouponPopup : NGUIPopup
    {
        public PopupState Open()
        {
            return ShowPopup();
        }

        protected override void OnFirstShow()
        {
            EventDelegate.Add(this.Find<UIButton>("Info/ConfirmBtn").onClick, OnClick_Confirm);
        }

        protected override void OnShow()
        {
            // The validator is set on each show and the field is reset to its default text, so
            // input from an earlier show is not kept.
            this.Find<UIInput>("Info/Input").onValidate = UnicodeUtils.ValidateInput;
            this.Find<UIInput>("Info/Input").value = "COUPON";
        }

        void OnClick_Confirm()
        {
            // The coroutine is started by name, so renaming SendCouponCode breaks this call at
            // runtime rather than at compile time.
            StartCoroutine("SendCouponCode");
        }

        IEnumerator SendCouponCode()
        {
            var couponCode = this.Find<UIInput>("Info/Input").value;
            // An empty code does nothing: no request is sent and Loading is never set.
            if (!string.IsNullOrEmpty(couponCode)) 
            {
                try {
                    Loading = true;

                    using (var req = HttpApi.PostCouponCode(couponCode)) {
                        while (!req.State.IsFinal()) {
                            yield return null;
                        }
                        // A failed result leaves the popup open; the using block still disposes
                        // the request and the finally block still clears Loading.
                        if (!req.ResultState.IsOK())
                            yield break;

                        var couponResult = HttpApiUtils.GetResponse<CouponRedeemResult>(req);
                        // Non-empty server text is shown and the popup stays open; empty text
                        // closes the popup and shows the error message key instead.
                        if (!string.IsNullOrEmpty(couponResult.text)) {
                            NPBUIManager.Instance.Popup<ToastMessagePopup>().Open(couponResult.text);
                        } else {
                            Close();
                            NPBUIManager.Instance.Popup<ToastMessagePopup>().Open("coupon_toast_error_message_01");
                        }
                    }//HttpRequest req
                } finally {
                    Loading = false;
                }
            }//string.IsNullOrEmpty(couponCode)
        }//Enumerator
    }
}
