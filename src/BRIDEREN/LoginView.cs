/*
 * Runs the login screen. On first show it creates a LoginSceneManager bound to this view, logs out
 * the ticker and user-sync singletons, and wires the buttons. A login click starts a coroutine
 * that waits for terms agreement. It then either lets the player pick a login type or fetches an
 * ID token for the current session. Both paths reach SuccessLogin, which turns the login flags
 * into auth providers for CallLoginApi. CallLoginApi posts the login, stores the returned Team in
 * CommonData.team and tells LoginSceneManager whether the team was null.
 */
namespace BRIDEREN
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using Valvador;
	using UnityEngine;

	public class LoginView : Valvador.UIView
	{
		/// <summary>
		/// Written by CheckTermsAgreement from PlayerPrefs or by the terms popup's OK handler, and
		/// polled by CheckTermsAndLogin.
		/// </summary>
		bool termsAgree = false;

		protected override void OnFirstShow()
		{
			GameObject loginSceneManagerStObj = new GameObject("LoginSceneManager");
			loginSceneManagerStObj.AddComponent<LoginSceneManager> ();
			// Initialize receives this view; CallLoginApi later reaches the same manager through
			// LoginSceneManager.instance.
			loginSceneManagerStObj.GetComponent<LoginSceneManager> ().Initialize(this);

			SoundManager.Instance.PlayBgm (BgmKey, false);
			TickerClient.Instance.OnLogout ();
			UserSync.Instance.OnLogout ();
			UserSync.DestroySingleton ();
			// Keeps the device screen from sleeping while this view is in use.
			Screen.sleepTimeout = SleepTimeout.NeverSleep;

            EventDelegate.Add (Find<UIButton> ("LoginBtn").onClick, OnClick_Login);
            // All three login-state buttons open the same logout confirmation.
            EventDelegate.Add(Find<UIButton>("LoginState/TwitterBtn").onClick, OnClick_Logout);
            EventDelegate.Add(Find<UIButton>("LoginState/GoogleBtn").onClick, OnClick_Logout);
            EventDelegate.Add(Find<UIButton>("LoginState/GuestBtn").onClick, OnClick_Logout);
            EventDelegate.Add (Find<UIPopupList> ("LanguageSelect").onChange, OnChange_Language);

            // StartBtn and LoginBtn both start the same login flow.
            EventDelegate.Add (Find<UIButton>("StartBtn").onClick, OnClick_Login);
            NGUIUtils.Text(Find<UILabel>("Version"), "Ver {0}", BuildPhaseSetting.Instance.appVersion);
            Find("BuildPhase").SetActive(false);
            // The BuildPhase label is hidden first and shown with the phase name only when the
            // phase is not "PROD".
            if(BuildPhaseSetting.Instance.phase != "PROD")
            {
                Find("BuildPhase").SetActive(true);
                Find<UILabel>("BuildPhase").text = BuildPhaseSetting.Instance.phase;
            }
        }

        protected override void OnShow()
        {
			// The language dropdown is synced to the saved "Language" value (default "japan") and
			// shown only when IsShowTestBtn(false) is true.
			if (NPBUIManager.Instance.IsShowTestBtn (false)) {
	            Find<UIPopupList> ("LanguageSelect").Set (PlayerPrefs.GetString ("Language", "japan"), true);
			}
            Find("LanguageSelect").SetActive(NPBUIManager.Instance.IsShowTestBtn(false));
            // The login-state buttons and LoginBtn are hidden on every show until UpdateAuthState
            // reveals them.
            Find("LoginState/TwitterBtn").SetActive(false);
            Find("LoginState/GoogleBtn").SetActive(false);
            Find("LoginState/GuestBtn").SetActive(false);
            Find("LoginBtn").SetActive(false);
			SoundManager.Instance.PlayBgm (BgmKey, false);
		}

		/// <summary>
		/// LoginBtn is shown on every call. The flag checks run as separate ifs in the order GUEST,
		/// GOOGLE, TWITTER, so the last match wins: for GOOGLE|TWITTER only TwitterBtn stays
		/// visible.
		/// </summary>
		public void UpdateAuthState(SdkManager.LoginType loginType) {
			Find("LoginBtn").SetActive (true);
			if ((loginType & SdkManager.LoginType.NONE) == SdkManager.LoginType.NONE) {
				Debug.LogWarning ("Update state login Default");
				Find ("LoginState/TwitterBtn").SetActive (false);
				Find ("LoginState/GoogleBtn").SetActive (false);
				Find ("LoginState/GuestBtn").SetActive (false);
			} else {
				if ((loginType & SdkManager.LoginType.GUEST) == SdkManager.LoginType.GUEST) {
					Debug.LogWarning("Update state login guest");
					Find ("LoginState/TwitterBtn").SetActive (false);
					Find ("LoginState/GoogleBtn").SetActive (false);
					Find ("LoginState/GuestBtn").SetActive (true);
				}

				if ((loginType & SdkManager.LoginType.GOOGLE) == SdkManager.LoginType.GOOGLE) {
					Debug.LogWarning("Update state login google");
					Find ("LoginState/TwitterBtn").SetActive (false);
					Find ("LoginState/GoogleBtn").SetActive (true);
					Find ("LoginState/GuestBtn").SetActive (false);
				}

				if ((loginType & SdkManager.LoginType.TWITTER) == SdkManager.LoginType.TWITTER) {
					Debug.LogWarning("Update state login twitter");
					Find ("LoginState/TwitterBtn").SetActive (true);
					Find ("LoginState/GoogleBtn").SetActive (false);
					Find ("LoginState/GuestBtn").SetActive (false);
				}
			}
		}

		public void Show()
        {
            ShowLayer();
        }
        void CheckTermsAgreement(){
			// Convert.ToBoolean accepts "true" or "false" in any letter case and throws
			// FormatException for other stored strings.
			termsAgree = Convert.ToBoolean(PlayerPrefs.GetString ("termsAgree", "false"));
			if(!termsAgree){
				// The popup opens only when agreement isn't stored yet; its OK handler saves the
				// agreement so later launches skip it.
				var ps = NPBUIManager.Instance.Popup<TermsAndConditionsAgreementPopup> ().Open ();
				ps.OnOK = (s) => {
					PlayerPrefs.SetString ("termsAgree", "true");
					termsAgree = true;
				};
			}
        }

		/// <summary>
		/// Passed to SelectLoginPopup. The SDK login then ends in SuccessLogin or FailLogin.
		/// </summary>
		void SelectLoginCallback(SdkManager.LoginType loginType)
        {
            this.Loading = true;
            SdkManager.Instance.Login(loginType, SuccessLogin, FailLogin);
        }

        void OnClick_Login()
        {
            // Stopping the coroutine by name before restarting it keeps repeated clicks from
            // leaving two waiting coroutines.
            StopCoroutine("CheckTermsAndLogin");
            StartCoroutine("CheckTermsAndLogin");

            // This event is sent on every click, before the terms are accepted.
            SdkManager.Instance.SendAdjustEvent(SdkManager.AdjustEventKey_Game_Start);
        }

        IEnumerator CheckTermsAndLogin()
		{
			CheckTermsAgreement ();
			// Polled once per frame until the terms popup's OK handler sets termsAgree. If the
			// popup is closed without OK, this coroutine keeps waiting until a later click stops it
			// and starts a new one.
			while (!termsAgree) {
				yield return null;
			}

            // With no login state the player picks a type. Otherwise the existing session is
            // reused by fetching an ID token and passing the current state and user id.
            if ((SdkManager.Instance.GetLoginTypeState() & SdkManager.LoginType.NONE) == SdkManager.LoginType.NONE) {
                NPBUIManager.Instance.Popup<SelectLoginPopup>().Open(SelectLoginCallback);
            }
            else {
                this.Loading = true;

                SdkManager.Instance.GetIdTokenAsync((t) => {
                    SuccessLogin(SdkManager.Instance.GetLoginTypeState(), SdkManager.Instance.GetUserId(), t);
                }, FailLogin);
            }
        }

        void SuccessLogin(SdkManager.LoginType loginType, string id, string token)
        {
            List<AuthProvider> authProvider = new List<AuthProvider>();
            
            // GUEST returns early, so only GUEST is sent even if other flags are also set.
            if ((loginType & SdkManager.LoginType.GUEST) == SdkManager.LoginType.GUEST) {
                authProvider.Add(AuthProvider.GUEST);

                SuccessLogin(authProvider, id, token);
                return;
            }
            
            if ((loginType & SdkManager.LoginType.GOOGLE) == SdkManager.LoginType.GOOGLE) {
                authProvider.Add(AuthProvider.GOOGLE);
                // Google Play Games sign-in is tried only when DISABLE_GPGS is "false" (the
                // default) and the Social local user isn't authenticated; its result is ignored.
                if (PlayerPrefs.GetString("DISABLE_GPGS", "false") == "false" && !UnityEngine.Social.localUser.authenticated)
                    SdkManager.Instance.SignInGooglePlayService((r) => { });
            }
            
            // For GOOGLE|TWITTER the list ends as [GOOGLE, TWITTER].
            if ((loginType & SdkManager.LoginType.TWITTER) == SdkManager.LoginType.TWITTER) {
                authProvider.Add(AuthProvider.TWITTER);
            }
            SuccessLogin(authProvider, id, token);
        }

		void SuccessLogin(List<AuthProvider> authProviders, string id, string token)
		{
			Debug.LogError(string.Format("LoginSuccess\nuid:{0}", id));
			
			LoginParam param = new LoginParam();
			param.sn = id;
			param.token = token;
			param.model = SystemInfo.deviceModel;
			param.osVersion = SystemInfo.operatingSystem;
			param.pushToken = "TODO";
			param.authProviders = authProviders;

			// Started by name so the coroutine takes the parameter as its single argument.
			StartCoroutine("CallLoginApi", param);
		}

		IEnumerator CallLoginApi(LoginParam param)
		{
			try
			{
				// The finally block clears Loading both on the early exit after a non-OK result
				// and after a normal finish.
				Loading = true;

				using(var req = HttpApi.PostLogin(param))
				{
					// The request is polled once per frame until it reaches a final state.
					while(!req.State.IsFinal())
						yield return null;

					// A non-OK result ends the coroutine with no team update or scene change.
					if(!req.ResultState.IsOK())
						yield break;
						
					SdkManager.Instance.TabjoySetUserID();
					CommonData.team = HttpApiUtils.GetResponse<Team>(req);
				}
				SdkManager.Instance.ReleaseAuthChangeListener();
				// A null team is treated as a first login: the tutorial event is sent and
				// LoginSuccess receives true.
				if (CommonData.team == null)
				{
					SdkManager.Instance.SendAdjustEvent(SdkManager.AdjustEventKey_Tutorial_Start_First_Login);
				}
				LoginSceneManager.instance.LoginSuccess(CommonData.team == null);
                ChatManager.Instance.Disconnect();
			}
			finally
			{
				Loading = false;
			}
            SdkManager.Instance.ReleaseAuthChangeListener();
		}

        void OnClick_Logout()
        {
            // This is an exact equality test, so GUEST combined with other flags gets the general
            // logout text.
            string message = SdkManager.Instance.GetLoginTypeState() == SdkManager.LoginType.GUEST ? Localization.Get("Intro_Logout_Guest") : Localization.Get("Intro_Logout");
            NPBUIManager.Instance.MessagePopup.Open(
                message, PopupResults.OK|PopupResults.Cancel,
				"settings_logout_title01")
            .OnOK = (ps) => {
				SdkManager.Instance.firstShowedPlugNotice = false;
                SdkManager.Instance.Logout();
            };
        }

		void FailLogin()
		{
			Debug.LogError ("Login Fail");
			Loading = false;
			// Resets the buttons to the no-login layout; the OK button on the "Login_Fail" popup
			// calls GoToDownload.
			UpdateAuthState(SdkManager.LoginType.NONE);
			var ps = NPBUIManager.Instance.MessagePopup.Open ("Login_Fail", false, false);
			ps.OnOK = (p) => {
				NPBUIManager.Instance.GoToDownload ();
			};
		}
		void OnChange_Language()
		{
			var selectedLang = this.Find<UIPopupList>("LanguageSelect").value;
			var language = PlayerPrefs.GetString ("Language", "japan");
			// Only the live Localization language changes here; the saved "Language" pref is not
			// written.
			if (language != selectedLang) {
				Localization.language = selectedLang;
			}
		}

		internal override void OnEscapePressed()
		{
			// Escape or back quits the application from this screen.
			NPBUIManager.Instance.ApplicationQuit ();
		}

    }
}
