/*
 * Offers the login choices and reports the chosen type through a callback given to Open.
 * OnFirstShow maps each login type to its button and wires the clicks. OnShow hides the non-guest
 * buttons and the bottom description when SdkManager.isCbt is true, then repositions the grid.
 * Guest login goes through a warning popup first, while the others call the callback straight
 * away.
 */
using System;
using System.Collections.Generic;
using Valvador;

namespace BRIDEREN
{
    public class SelectLoginPopup : NGUIPopup
    {
        /// <summary>
        /// May be null. Each handler checks it, so with no callback the login buttons do nothing
        /// beyond the guest warning.
        /// </summary>
        Action<SdkManager.LoginType> loginCallback;

        /// <summary>
        /// Filled once in OnFirstShow. Dictionary.Add throws on a duplicate key, so that method
        /// must run only once per instance.
        /// </summary>
        readonly Dictionary<SdkManager.LoginType, UIButton> loginButtonDic = new Dictionary<SdkManager.LoginType, UIButton>();

        public PopupState Open(Action<SdkManager.LoginType> callback = null)
        {
            loginCallback = callback;
            //Title AnimationStartTimeBug Fix
            Find("BG").SetActive(false);
            // Whether the dev login button is visible is decided on every Open, before the popup
            // is shown.
            Find("Info/DevLoginBtn").SetActive(NPBUIManager.Instance.IsShowTestBtn(true));
            return ShowPopup();
        }

        protected override void OnFirstShow()
        {
            loginButtonDic.Add (SdkManager.LoginType.GUEST,    this.Find<UIButton>("Info/ButtonGrid/GuestLoginBtn"));
            loginButtonDic.Add (SdkManager.LoginType.GOOGLE,   this.Find<UIButton>("Info/ButtonGrid/GoogleLoginBtn"));
            loginButtonDic.Add (SdkManager.LoginType.TWITTER,  this.Find<UIButton>("Info/ButtonGrid/TwitterLoginBtn"));
            
            EventDelegate.Add(loginButtonDic [SdkManager.LoginType.GUEST].onClick,   OnClick_GuestLoginBtn);
            EventDelegate.Add(loginButtonDic [SdkManager.LoginType.GOOGLE].onClick,  OnClick_GoogleLoginBtn);
            EventDelegate.Add(loginButtonDic [SdkManager.LoginType.TWITTER].onClick, OnClick_TwitterLoginBtn);
            
            EventDelegate.Add(this.Find<UIButton>("Info/CloseBtn").onClick, OnClick_Close);
            EventDelegate.Add(this.Find<UIButton>("Info/DevLoginBtn").onClick, OnClick_DevLoginBtn);
        }

        protected override void OnShow()
        {
            //CBT 버젼만 게스트 계정만 허용 한다.
            (loginButtonDic [SdkManager.LoginType.GOOGLE]).gameObject.SetActive(!SdkManager.isCbt);
            (loginButtonDic [SdkManager.LoginType.TWITTER]).gameObject.SetActive(!SdkManager.isCbt);
            Find("Info/Frame/BottomDescLabel").SetActive(!SdkManager.isCbt);
            // Repositions the grid so the buttons that are still visible close the gaps left by
            // the hidden ones.
            this.Find<UIGrid>("Info/ButtonGrid").Reposition();
        }

        void OnClick_GuestLoginBtn()
        {
            var res = NPBUIManager.Instance.Popup<GuestWarningPopup>().Open();
            // The callback fires only when the warning is confirmed with OK; nothing here handles
            // any other answer.
            res.OnOK = delegate {
                if (loginCallback != null) {
                    loginCallback(SdkManager.LoginType.GUEST);
                }
            };
        }

        void OnClick_GoogleLoginBtn()
        {
            if (loginCallback != null)
                loginCallback(SdkManager.LoginType.GOOGLE);
        }

        void OnClick_TwitterLoginBtn()
        {
            if (loginCallback != null)
                loginCallback(SdkManager.LoginType.TWITTER);
        }

        void OnClick_DevLoginBtn()
        {
            NPBUIManager.Instance.Popup<DevLoginPopup>().Open();
        }

        void OnClick_Close()
        {
            // Closing does not invoke the callback.
            Close();
        }
    }
}
