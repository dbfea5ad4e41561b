/*
 * Wraps the app's third-party SDKs in one persistent singleton: Firebase sign-in with guest,
 * Google and Twitter credentials and account linking, Adjust event and revenue tracking, Tapjoy
 * push and purchase tracking, Google Play Games achievements, Android runtime permissions and
 * invite deep links. InitializeSdk must run once before the auth methods, because it fills the
 * auth field and subscribes AuthStateChanged to Firebase. Login and LinkAccount store caller
 * callbacks in shared fields that the async continuations invoke later, so only the most recent
 * caller's callbacks are live. Each successful sign-in or link first forces a fresh Firebase ID
 * token and then reports. Permission checks and deep links go through the Android activity.
 */
using System;
using UnityEngine;
using Firebase;
using Firebase.Auth;
using System.Threading.Tasks;
using Valvador;
using System.Collections.Generic;
using Google;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using System.Text.RegularExpressions;
using TapjoyUnity;
using com.adjust.sdk;

namespace BRIDEREN
{
    public class SdkManager : SingletonMonoBehaviour<SdkManager>
    {
        /// <summary>
        /// Bit flags so GetLoginTypeState can combine providers. NONE is a real bit (1), not zero,
        /// so a value can carry NONE together with GOOGLE or TWITTER, and callers must test bits
        /// with masks rather than compare for equality.
        /// </summary>
        [System.FlagsAttribute]
        public enum LoginType
        {
            NONE = 1 << 0,
            GUEST = 1 << 1,
            EMAIL = 1 << 2,
            GOOGLE = 1 << 3,
            TWITTER = 1 << 4,
        }
        
        #region Member

        /// <summary>
        /// Firebase auth instance. It stays null until InitializeSdk or Login assigns it, and
        /// methods such as GetUserToken and Logout depend on that.
        /// </summary>
        private FirebaseAuth auth;

        /// <summary>
        /// Cached copy of the Firebase current user, kept up to date by AuthStateChanged.
        /// GetLoginTypeState reads this field rather than auth.CurrentUser.
        /// </summary>
        private FirebaseUser user;

        private bool fetchingToken;

        /// <summary>
        /// Success callback for the pending Google or Twitter account link. It is set by
        /// LinkAccount_Google or LinkAccount_Twitter and invoked only after the link and a token
        /// refresh both succeed.
        /// </summary>
        private System.Action linkSuccessCallback;

        /// <summary>
        /// Android activity used for native calls. It is non-null only on Android after
        /// OnAwakeSingleton.
        /// </summary>
        private AndroidJavaObject activity;

        /// <summary>
        /// Auth id taken from an "invite" deep link. An empty string means none was received, and
        /// Logout resets it to that.
        /// </summary>
        private string openUrlAuthId = string.Empty;

        /// <summary>
        /// Google Sign-In settings for the Firebase login and link flows. Each entry point assigns
        /// this object and then sets UseGameSignIn and RequestIdToken explicitly, so the settings
        /// left by the previous entry point do not matter.
        /// </summary>
        private GoogleSignInConfiguration configuration = new GoogleSignInConfiguration()
        {
            WebClientId = "YOUR_WEB_CLIENT_ID.apps.googleusercontent.com",
            RequestIdToken = true
        };

        // 以下権限はAndroidManifest.xmlに申請すること。

        // 権限チェックのリスト
        private List<string> permissionList = new List<string>()
        {
            "android.permission.WRITE_EXTERNAL_STORAGE",   // 保存・キャプチャ用
            "android.permission.RECORD_AUDIO",             // 録画・キャプチャ用
        };

        // 拒否された確認済み権限のリスト
        // ユーザには拒否済みであることを通知
        private List<string> deniedPermissionList = new List<string>();

        #endregion Member

        public string InviteEventUrl
        {
            get
            {
                // Fills the {0} slot of the phase-dependent template with the current user's
                // authId. For an authId of "abc" the result ends in "invite?auth=abc".
                return string.Format(inviteEventUrl, CommonData.user.authId);
            }
        }

        public string GetUserId()
        {
            if (this.user != null) return this.user.UserId;
            return null;
        }

        /// <summary>
        /// True once OnActionDeepLink has stored a non-empty invite parameter.
        /// </summary>
        public bool HasOpenUrlAuthId { get { return openUrlAuthId == string.Empty ? false : true; } }
        

        public string GetOpenUrlAuthId()
        {
            return openUrlAuthId;
        }

        #region MonoBehaviour

        private void ResetOpenUrlAuthId()
        {
            openUrlAuthId = string.Empty;
        }

        /// <summary>
        /// Runs when the singleton awakes. On Android it fetches the current activity through
        /// UnityPlayer before calling GetOpenUrl, because GetOpenUrl does nothing while activity is
        /// null.
        /// </summary>
        protected override void OnAwakeSingleton()
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                AndroidJavaClass up = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                this.activity = up.GetStatic<AndroidJavaObject>("currentActivity");

                GetOpenUrl();
            }

            // Keeps this object, its callbacks and its Firebase subscription alive across scene
            // loads.
            DontDestroyOnLoad(this);
        }

        protected override void OnDestroySingleton()
        {
            if (auth != null)
            {
                // Unsubscribes so Firebase stops calling AuthStateChanged on a destroyed object.
                auth.StateChanged -= AuthStateChanged;
            }
            this.auth = null;
        }

        #endregion MonoBehaviour


        public static readonly bool isCbt = false;

        /// <summary>
        /// Adjust event tokens used with SendAdjustEvent. TrackPurchase sends the buy-product token
        /// through SendAdjustEventIAP so that revenue is attached.
        /// </summary>
        public static readonly string AdjustEventKey_First_Pay = "u9c20e";
        public static readonly string AdjustEventKey_Buy_Product = "fxznlz";
        public static readonly string AdjustEventKey_Player_Id = "of2gez";
        public static readonly string AdjustEventKey_Game_Start = "hydocp";
        public static readonly string AdjustEventKey_Tutorial_Start_First_Login = "eb0rz9";
        public static readonly string AdjustEventKey_Tutorial_Select_Logo = "q0plfj";
        public static readonly string AdjustEventKey_Tutorial_Select_Logo_Decision = "laotzc";
        public static readonly string AdjustEventKey_Tutorial_Download = "6irqn9";
        public static readonly string AdjustEventKey_Tutorial_Step1 = "oyf66j";
        public static readonly string AdjustEventKey_Tutorial_Step2 = "8u0bn9";
        public static readonly string AdjustEventKey_Tutorial_Step2_Finish = "6azc9c";
        public static readonly string AdjustEventKey_Tutorial_Gacha = "pbzedd";
        public static readonly string AdjustEventKey_Tutorial_Gacha_Result = "p7sj4i";
        public static readonly string AdjustEventKey_Tutorial_Order = "7me8wu";
        public static readonly string AdjustEventKey_Tutorial_StarChallenge_Level1 = "ir5tnr";
        public static readonly string AdjustEventKey_Tutorial_Finish = "g7g0wp";
        public static readonly string AdjustEventKey_National_Battle_Start = "ugabsc";
        public static readonly string AdjustEventKey_National_Battle_Home_Select = "8z6ty3";
        public static readonly string AdjustEventKey_League_Entry = "t5xs7r";
        public static readonly string AdjustEventKey_Release_Gacha = "eluu8i";

        /// <summary>
        /// Template for the invite link, filled by InviteEventUrl. Builds whose phase contains DEV
        /// or STAGE get the dev host, and all others get the production host. The choice is made
        /// once, when the static field is initialised.
        /// </summary>
        static string inviteEventUrl = BuildPhaseSetting.Instance.phase.Contains("DEV") || BuildPhaseSetting.Instance.phase.Contains("STAGE") ? "https://invite-dev.example/invite?auth={0}" : "http://invite.example/invite?auth={0}";

        /// <summary>
        /// Adjust tokens keyed by team level. Only the listed levels send an event: reaching level
        /// 20 sends one, while level 11 or 2 sends nothing.
        /// </summary>
        public static readonly Dictionary<int, string> adjustTeamLevelKeyDictionary = new Dictionary<int, string>()
        {
            {3, "7cujbn"},
            {4, "3ufbp6"},
            {5, "qo0c65"},
            {6, "p9b23b"},
            {7, "2flw2r"},
            {8, "jjlxye"},
            {9, "nt4vwp"},
            {10, "c9k4kp"},
            {20, "1cg0fx"},
            {30, "afsub5"},
            {40, "3qu414"},
            {50, "mqcq3e"},
            {60, "lum43b"},
            {70, "ji0p0n"},
            {80, "ealgai"},
            {90, "wcup1y"},
            {100, "bx8bt5"},
        };

        /// <summary>
        /// Adjust tokens for clearing star challenge levels 1 to 10. Any other level is ignored by
        /// SendAdjustStarChallengeLevelClearEvent.
        /// </summary>
        public static readonly Dictionary<int, string> adjustStarChallengeLevelClearKeyDictionary = new Dictionary<int, string>()
        {
            {1, "xu99kt"},
            {2, "q1dj7h"},
            {3, "qkvksx"},
            {4, "wwvv17"},
            {5, "6urefl"},
            {6, "oz8sju"},
            {7, "qfc0wt"},
            {8, "wk3hz0"},
            {9, "xxm4du"},
            {10, "485g7s"},
        };

        /// <summary>
        /// Adjust tokens for national battle levels 1 to 4. Any other level is ignored.
        /// </summary>
        public static readonly Dictionary<int, string> adjustNationalBattleLevelKeyDictionary = new Dictionary<int, string>()
        {
            {1, "jqc3xf"},
            {2, "s9ye72"},
            {3, "eovlpm"},
            {4, "l9ys5f"},
        };

        /// <summary>
        /// Idempotent through the initialized flag, which is set only at the end. Adjust starts in
        /// Sandbox when the build phase contains DEV or STAGE and in Production otherwise. After
        /// subscribing to Firebase, it calls AuthStateChanged once by hand so the listener learns
        /// the state that existed before the subscription. Tapjoy connects only when it is not
        /// already connected.
        /// </summary>
        public void InitializeSdk()
        {
            if (this.initialized)
            {
                return;
            }

            // GooglePlayService
            this.InitGooglePlayService();

            // Adjust
            if (BuildPhaseSetting.Instance.phase.Contains("DEV") || BuildPhaseSetting.Instance.phase.Contains("STAGE"))
            {
                AdjustConfig config = new AdjustConfig("YOUR_ADJUST_APP_TOKEN", AdjustEnvironment.Sandbox);
                Adjust.start(config);
            }
            else
            {
                AdjustConfig config = new AdjustConfig("YOUR_ADJUST_APP_TOKEN", AdjustEnvironment.Production);
                Adjust.start(config);
            }

            // Firebase auth 初始化
            this.auth = FirebaseAuth.DefaultInstance;
            this.auth.StateChanged += AuthStateChanged;
            AuthStateChanged(this, null);

            // Tapjoy ready
            if(!Tapjoy.IsConnected)
            {
                Tapjoy.OnConnectSuccess += delegate ()
                {
                    UnityEngine.Debug.LogWarning("Tapjoy Connect Success");
                };
                Tapjoy.Connect("YOUR_TAPJOY_SDK_KEY");
            }
            
            // Clears the Plug SDK flags so a fresh session starts with the notice unshown and no
            // Plug screen focused.
            this.firstShowedPlugNotice = false;
            this.plugSdkfocus = false;

            this.initialized = true;
        }

        private bool initialized = false;

        /// <summary>
        /// Listener set by SetAuthChangeListener and invoked on every AuthStateChanged call. Only
        /// one listener is held, and each new call replaces the old one.
        /// </summary>
        System.Action<LoginType> authStateChanged;
        /// <summary>
        /// Login callbacks stored by Login. The success callback receives the login type, the
        /// Firebase uid and a freshly forced ID token. LinkAccount also overwrites
        /// failLoginCallback.
        /// </summary>
        System.Action<LoginType, string, string> successLoginCallback;
        System.Action failLoginCallback;

        public void SetAuthChangeListener(System.Action<LoginType> stateChanged)
        {
            this.authStateChanged = stateChanged;
        }

        public void ReleaseAuthChangeListener()
        {
            this.authStateChanged = null;
        }

        /// <summary>
        /// Syncs the cached user with auth.CurrentUser and notifies the listener. A sign-out clears
        /// the cache, and a sign-in or user switch stores the new user. The listener receives the
        /// provider state only on a sign-in. Sign-outs, and calls where the user did not change,
        /// pass NONE.
        /// </summary>
        private void AuthStateChanged(object sender, System.EventArgs eventArgs)
        {
            UnityEngine.Debug.LogWarning("AuthStateChanged Called");
            var loginType = LoginType.NONE;
            if (this.auth.CurrentUser != this.user)
            {
                // True only when Firebase now holds a different, non-null user.
                bool signedIn = this.user != this.auth.CurrentUser && this.auth.CurrentUser != null;
                if (!signedIn && this.user != null)
                {
                    UnityEngine.Debug.LogWarning("Signed out " + this.user.UserId);
                    this.user = null;
                }
                else
                {
                    this.user = this.auth.CurrentUser;
                }

                if (signedIn)
                {
                    UnityEngine.Debug.LogWarning("Signed in " + this.user.UserId);
                    loginType = GetLoginTypeState();
                }
            }


            if (this.authStateChanged != null)
                this.authStateChanged.Invoke(loginType);
        }

        /// <summary>
        /// Returns true only for a task that finished without cancel or fault. The canceled and
        /// faulted checks must come first, because IsCompleted is also true for those tasks. For
        /// each inner exception of a fault, the Firebase AuthError name is logged when the
        /// exception is a FirebaseException.
        /// </summary>
        bool LogTaskCompletion(Task task, string operation)
        {
            bool complete = false;
            if (task.IsCanceled)
            {
                UnityEngine.Debug.LogWarning(operation + " canceled.");
            }
            else if (task.IsFaulted)
            {
                UnityEngine.Debug.LogWarning(operation + " encounted an error.");
                foreach (Exception excep in task.Exception.Flatten().InnerExceptions)
                {
                    string authErrorCode = "";
                    FirebaseException firebaseEx = excep as FirebaseException;
                    if (firebaseEx != null)
                    {
                        authErrorCode = String.Format("AuthError.{0}: ",
                            ((AuthError)firebaseEx.ErrorCode).ToString());
                    }
                    UnityEngine.Debug.LogWarning(authErrorCode + excep.ToString());
                }
            }
            else if (task.IsCompleted)
            {
                UnityEngine.Debug.LogWarning(operation + " completed");
                complete = true;
            }
            return complete;
        }

        /// <summary>
        /// Requests the current ID token without forcing a refresh, and does nothing when no one is
        /// signed in. fetchingToken stays true until the continuation runs. The token itself is
        /// only logged as fetched and is not stored.
        /// </summary>
        public void GetUserToken()
        {
            if (auth.CurrentUser == null)
            {
                UnityEngine.Debug.LogWarning("Not signed in, unable to get token.");
                return;
            }
            UnityEngine.Debug.LogWarning("Fetching user token");
            this.fetchingToken = true;
            auth.CurrentUser.TokenAsync(false).ContinueWith(task =>
            {
                this.fetchingToken = false;
                if (LogTaskCompletion(task, "User token fetch"))
                {
                    UnityEngine.Debug.LogWarning("Token fetched");
                }
            });
        }

        /// <summary>
        /// Reloads the signed-in user's profile from Firebase and, on success, logs the details at
        /// indent level 1.
        /// </summary>
        public void ReloadUser()
        {
            if (auth.CurrentUser == null)
            {
                UnityEngine.Debug.LogWarning("Not signed in, unable to reload user.");
                return;
            }
            UnityEngine.Debug.LogWarning("Reload User Data");
            auth.CurrentUser.ReloadAsync().ContinueWith(task =>
            {
                if (LogTaskCompletion(task, "Reload"))
                {
                    DisplayDetailedUserInfo(auth.CurrentUser, 1);
                }
            });
        }

        /// <summary>
        /// Logs each non-empty profile field, indented by two spaces per level. Level 1 gives "
        /// Email: ...". Null or empty fields, including a missing photo URL, are skipped.
        /// </summary>
        void DisplayUserInfo(IUserInfo userInfo, int indentLevel)
        {
            string indent = new String(' ', indentLevel * 2);
            var userProperties = new Dictionary<string, string>
        {
            {"Display Name", userInfo.DisplayName},
            {"Email", userInfo.Email},
            {"Photo URL", userInfo.PhotoUrl != null ? userInfo.PhotoUrl.ToString() : null},
            {"Provider ID", userInfo.ProviderId},
            {"User ID", userInfo.UserId}
        };
            foreach (var property in userProperties)
            {
                if (!String.IsNullOrEmpty(property.Value))
                {
                    UnityEngine.Debug.LogWarning(String.Format("{0}{1}: {2}", indent, property.Key, property.Value));
                }
            }
        }

        /// <summary>
        /// Logs the base profile, then the anonymous, verified and phone fields, then each linked
        /// provider's profile two levels deeper. At level 1, provider entries are indented six
        /// spaces.
        /// </summary>
        void DisplayDetailedUserInfo(FirebaseUser user, int indentLevel)
        {
            string indent = new String(' ', indentLevel * 2);
            DisplayUserInfo(user, indentLevel);
            UnityEngine.Debug.LogWarning(String.Format("{0}Anonymous: {1}", indent, user.IsAnonymous));
            UnityEngine.Debug.LogWarning(String.Format("{0}Email Verified: {1}", indent, user.IsEmailVerified));
            UnityEngine.Debug.LogWarning(String.Format("{0}Phone Number: {1}", indent, user.PhoneNumber));
            var providerDataList = new List<IUserInfo>(user.ProviderData);
            var numberOfProviders = providerDataList.Count;
            if (numberOfProviders > 0)
            {
                for (int i = 0; i < numberOfProviders; ++i)
                {
                    UnityEngine.Debug.LogWarning(String.Format("{0}Provider Data: {1}", indent, i));
                    DisplayUserInfo(providerDataList[i], indentLevel + 2);
                }
            }
        }

        /// <summary>
        /// Maps a Firebase provider id to a LoginType. Any id other than google.com or twitter.com,
        /// including the anonymous or password providers, maps to NONE.
        /// </summary>
        LoginType GetLoginType(string providerId)
        {
            UnityEngine.Debug.LogWarning("providerId : " + providerId);
            switch(providerId)
            {
                case "google.com": return LoginType.GOOGLE;
                case "twitter.com": return LoginType.TWITTER;
                default: return LoginType.NONE;
            }
        }

        /// <summary>
        /// Folds the cached user's providers into flags. While the running value still has the NONE
        /// bit, the next provider replaces it; after that, providers are ORed in. So google.com
        /// then twitter.com gives GOOGLE|TWITTER, and password then google.com gives GOOGLE. An
        /// anonymous user always yields GUEST, whatever the providers. With no cached user the
        /// result is NONE.
        /// </summary>
        public LoginType GetLoginTypeState()
        {
            LoginType returnState = LoginType.NONE;
            if (user != null)
            {
                foreach (var p in user.ProviderData)
                {
                    if ((returnState & LoginType.NONE) == LoginType.NONE)
                        returnState = GetLoginType(p.ProviderId);
                    else
                        returnState |= GetLoginType(p.ProviderId);
                }

                if(user.IsAnonymous)
                    returnState = LoginType.GUEST;
            }

            return returnState;
        }

        /// <summary>
        /// Converts the login state into AuthProvider entries. GUEST is exclusive and returns at
        /// once. Otherwise GOOGLE and TWITTER are each added when their bit is set, so a NONE-only
        /// state gives an empty list.
        /// </summary>
        public List<AuthProvider> GetAuthProviders()
        {
            List<AuthProvider> authProviders = new List<AuthProvider>();

            SdkManager.LoginType type = SingletonMonoBehaviour<SdkManager>.Instance.GetLoginTypeState();

            if ((type & SdkManager.LoginType.GUEST) == SdkManager.LoginType.GUEST)
            {
                authProviders.Add(AuthProvider.GUEST);
                return authProviders;
            }

            if ((type & SdkManager.LoginType.GOOGLE) == SdkManager.LoginType.GOOGLE)
                authProviders.Add(AuthProvider.GOOGLE);

            if((type & SdkManager.LoginType.TWITTER) == SdkManager.LoginType.TWITTER)
                authProviders.Add(AuthProvider.TWITTER);

            return authProviders;
        }


        /// <summary>
        /// Stores the callbacks, which replaces those of any earlier pending login, and re-reads
        /// the Firebase default instance so Login works even before InitializeSdk. Only the
        /// single-flag values GUEST, EMAIL, GOOGLE and TWITTER start a flow. NONE or combined flags
        /// do nothing and invoke neither callback.
        /// </summary>
        public void Login(LoginType loginType, System.Action<LoginType, string, string> successLogin, System.Action failLogin)
        {
            UnityEngine.Debug.LogWarning("Try to Login : " + loginType.ToString());

            this.successLoginCallback = successLogin;
            this.failLoginCallback = failLogin;

            this.auth = FirebaseAuth.DefaultInstance;

            switch (loginType)
            {
                case LoginType.GUEST:
                    LoginGuest();
                    break;
                case LoginType.EMAIL:
                    LoginEmail();
                    break;
                case LoginType.GOOGLE:
                    LoginGoogle();
                    break;
                case LoginType.TWITTER:
                    LoginTwitter();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Signs in anonymously. On success it forces a fresh ID token before calling the success
        /// callback with the uid, so a token failure reaches failLoginCallback instead. If no
        /// success callback was stored, a successful sign-in reports nothing.
        /// </summary>
        private void LoginGuest()
        {
            this.auth.SignInAnonymouslyAsync().ContinueWith(task =>
            {
                if (task.IsCompleted && !task.IsCanceled && !task.IsFaulted)
                {
                    var newUser = task.Result;
                    
                    if (this.successLoginCallback != null)
                    {
                        GetIdTokenAsync((token) =>
                        {
                            UnityEngine.Debug.LogWarning(string.Format("Firebase uid:{0}", newUser.UserId));
                            // The login type comes from the cached user maintained by
                            // AuthStateChanged, while the uid comes from the task result.
                            this.successLoginCallback.Invoke(GetLoginTypeState(), newUser.UserId, token);
                        }, this.failLoginCallback);
                    }
                }
                else
                {
                    UnityEngine.Debug.LogWarning("failed login guest");
                    if (this.failLoginCallback != null)
                    {
                        this.failLoginCallback.Invoke();
                    }
                }
            });
        }

        private void LoginEmail()
        {
            this.auth.SignInWithEmailAndPasswordAsync("email", "password").ContinueWith(task =>
            {

            });
        }

        /// <summary>
        /// Forces a token refresh. Requires a signed-in user, since CurrentUser is used without a
        /// check. On cancel or fault, only failCallback runs, and the success callback is not
        /// called.
        /// </summary>
        public void GetIdTokenAsync(System.Action<string> callback, System.Action failCallback = null)
        {
            // The token is taken from whatever user is current when the method runs, so after a
            // sign-in or link it belongs to the user that operation produced.
            FirebaseUser user = this.auth.CurrentUser;

            // Passing true forces a server refresh instead of returning a cached token.
            user.TokenAsync(true).ContinueWith(task => {
                if (task.IsCanceled)
                {
                    UnityEngine.Debug.LogWarning("TokenAsync was canceled.");
                    if (failCallback != null)
                        failCallback.Invoke();
                }

                if (task.IsFaulted)
                {
                    UnityEngine.Debug.LogWarning("TokenAsync encountered an error: " + task.Exception);
                    if (failCallback != null)
                        failCallback.Invoke();
                }

                if (callback != null && !task.IsCanceled && !task.IsFaulted)
                {
                    callback.Invoke(task.Result);
                }
            });
        }

        // UserのLink先選択画面を開く
        public void LinkAccount(LoginType linkTargetType, System.Action successLink, System.Action failLogin)
        {
            // Only the failure callback is stored here. The success callback goes to the
            // provider-specific link method, which keeps it in linkSuccessCallback.
            this.failLoginCallback = failLogin;

            switch (linkTargetType)
            {
                case LoginType.EMAIL:
                    LoginEmail();
                    UnityEngine.Debug.LogWarning("Link to Email");
                    break;
                case LoginType.GOOGLE:
                    LinkAccount_Google(successLink);
                    UnityEngine.Debug.LogWarning("Link to Google");
                    break;
                case LoginType.TWITTER:
                    LinkAccount_Twitter(successLink);
                    UnityEngine.Debug.LogWarning("Link to Twitter");
                    break;
                default:
                    UnityEngine.Debug.LogWarning("Unsupport LinkLoginType : " + linkTargetType);
                    break;
            }
        }

        /// <summary>
        /// Signs out of Firebase, which raises StateChanged, and forgets the invite id. The Google
        /// and Play Games sessions are not touched.
        /// </summary>
        public void Logout()
        {
            if (this.auth != null)
            {
                this.auth.SignOut();
                this.ResetOpenUrlAuthId();
            }
        }

        /// <summary>
        /// Unity calls this with true when the app goes to the background and false when it
        /// returns. Returning also clears plugSdkfocus, which ShowPlugSdk set before opening the
        /// Plug screen.
        /// </summary>
        void OnApplicationPause(bool pause)
        {
            LocalPushManager.UpdateLocalPush(pause);
            if (!pause) this.plugSdkfocus = false;
        }

        void OnApplicationQuit()
        {
            LocalPushManager.UpdateLocalPush(true);
        }

        public void PushEnable(bool enable)
        {
            // Tapjoy takes a "disabled" flag, so the enable value is inverted.
            Tapjoy.SetPushNotificationDisabled(!enable);
        }

        /// <summary>
        /// Applies the stored server-push preference to Tapjoy, then initialises local
        /// notifications.
        /// </summary>
        public void InitializePush()
        {
            //Tapjoy
            this.PushEnable(new GameSetting().serverPushEnable);

            //LocalPush
            LocalPushManager.InitNotification();
        }

        public void TabjoySetUserID()
        {
            // Passes the Firebase uid, which is null when no user is cached.
            Tapjoy.SetUserID(this.GetUserId());
        }

        // Tapjoy
        public void TrackPurchase(PurchaseManager.IAPReceipt receipt, Product product)
        {
            // Without a Product, the price is parsed from the receipt's display string. The regex
            // takes the first numeric run and the commas are removed, so "¥1,200" becomes "1200"
            // and then 1200.0, and "$4.99" becomes 4.99. When nothing parses, TryParse leaves
            // price at 0.
            double price = 0.0;
            if (product == null)
            {
                try
                {
                    Regex expression = new Regex(@"[0-9]*\,*[0-9]*\.*[0-9]+");
                    var match = expression.Match(receipt.price);
                    string value = match.Value;
                    value = value.Replace(",", string.Empty);

                    double.TryParse(value, out price);
                }
                catch (Exception)
                {
                }
            }
            else
            {
                price = product.price;
            }
            
            // The same price and currency go to Tapjoy and, as Adjust revenue, under the
            // buy-product event.
            Tapjoy.TrackPurchase(receipt.iapProductId, receipt.currency, price, null);
            
            // Adjust
            SendAdjustEventIAP(SdkManager.AdjustEventKey_Buy_Product, receipt.currency, price);
        }

        #region DeepLink

        public void OnDeepUrl(string arg)
        {
            UnityEngine.Debug.LogError("DeepLink Url : " + arg);

            string[] urlArray = arg.Split(new string[] { "://" }, StringSplitOptions.RemoveEmptyEntries);
            string valueStr = string.Empty;
            int index = urlArray[1].IndexOf('?');

            if (index + 1 > urlArray[1].Length)
                valueStr = string.Empty;
            else
                valueStr = urlArray[1].Substring(index + 1);

            this.OnActionDeepLink(index == -1 ? string.Empty : urlArray[1].Substring(0, index), valueStr);
        }

        /// <summary>
        /// Only the "invite" key is handled. It stores the parameter value as openUrlAuthId, which
        /// HasOpenUrlAuthId and GetOpenUrlAuthId then expose.
        /// </summary>
        private void OnActionDeepLink(string key, string value)
        {
            switch (key)
            {
                case "invite":
                    this.openUrlAuthId = GetDeepLinkParameter(value);
                    UnityEngine.Debug.LogError(string.Format("InviteAuthId : {0}", this.openUrlAuthId));
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Returns the text after the first '='. "auth=abc" gives "abc" and "a=b=c" gives "b=c". A
        /// string without '=' is returned whole, because IndexOf yields -1 and Substring starts at
        /// 0.
        /// </summary>
        private string GetDeepLinkParameter(string valueStr)
        {
            int index = valueStr.IndexOf('=');
            string returnValue = string.Empty;

            if (index + 1 > valueStr.Length)
                returnValue = string.Empty;
            else
                returnValue = valueStr.Substring(index + 1);

            return returnValue;
        }

        // ディープリンクを取得する。
        public void GetOpenUrl()
        {
            UnityEngine.Debug.LogError("GetOpenUrl");

            if (this.activity != null && Application.platform == RuntimePlatform.Android)
            {
                // Asks the native activity for the launch URL. The call works only on Android with
                // an activity captured in OnAwakeSingleton.
                this.activity.Call("GetOpenUrl");
            }
        }

        #endregion

        #region PermissionCheck

        /// <summary>
        /// True while a permission pass is running. It is cleared when the queue and the denied
        /// list are both empty, when RequestPermissions has nothing to ask for, or when
        /// OnFinishPermissionCheck arrives.
        /// </summary>
        public bool permissionChecking = false;

        /// <summary>
        /// Steps through permissionList one entry at a time, asking the activity about the first
        /// item. The grant and deny handlers remove that item and call back here. Once the queue is
        /// empty, any denied permissions trigger an explanation popup, which leads to
        /// RequestPermissions.
        /// </summary>
        public void CheckPermission()
        {
            if (permissionList != null && permissionList.Count > 0)
            {
                this.permissionChecking = true;

                if (this.activity != null && Application.platform == RuntimePlatform.Android)
                {
                    UnityEngine.Debug.LogError("CheckPermission : " + permissionList[0]);
                    this.activity.Call("CheckPermission", permissionList[0]);
                }
            }
            else if (deniedPermissionList != null && deniedPermissionList.Count > 0)
            {
                this.ShowPermissionPopup(null);
            }
            else
            {
                this.permissionChecking = false;
            }
        }

        /// <summary>
        /// A granted permission leaves the queue and the next one is checked. The argument must
        /// match the list entry exactly for Remove to take it out.
        /// </summary>
        void OnGrantedPermission(string arg)
        {
            if (permissionList != null && permissionList.Count > 0)
            {
                UnityEngine.Debug.LogError("OnGrantedPermission : " + arg);
                permissionList.Remove(arg);

                this.CheckPermission();
            }
        }

        /// <summary>
        /// A denied permission moves from the queue to deniedPermissionList so it can be requested
        /// again after the popup.
        /// </summary>
        void OnDeniedPermission(string arg)
        {
            if (this.activity != null && Application.platform == RuntimePlatform.Android)
            {
                UnityEngine.Debug.LogError("OnDeniedPermission : " + arg);

                permissionList.Remove(arg);
                deniedPermissionList.Add(arg);
                this.CheckPermission();
            }
        }

        /// <summary>
        /// Re-requests every denied permission in one native call, passing the whole list as an
        /// array.
        /// </summary>
        private void RequestPermissions()
        {
            if (deniedPermissionList != null && deniedPermissionList.Count > 0)
            {
                if (this.activity != null && Application.platform == RuntimePlatform.Android)
                {
                    this.activity.Call("RequestPermissions", deniedPermissionList.ToArray());
                }
            }
            else
            {
                this.permissionChecking = false;
            }
        }

        private void ShowPermissionPopup(string arg)
        {
            // Requests start only when the popup closes, so the user sees the explanation first.
            var popupState = NPBUIManager.Instance.MessagePopup.Open("Permission_Explain", false, false, string.Empty, string.Empty);

            popupState.OnClose = (p) =>
            {
                this.RequestPermissions();
            };
        }
        /// <summary>
        /// Native signal that the permission flow has ended, which clears permissionChecking.
        /// </summary>
        void OnFinishPermissionCheck(string arg)
        {
            UnityEngine.Debug.LogError("OnFinishPermissionCheck");
            this.permissionChecking = false;
        }

        #endregion PermissionCheck


        #region Adjust

        /// <summary>
        /// Sends a plain Adjust event with the given token and no revenue or parameters.
        /// </summary>
        public void SendAdjustEvent(string eventKey)
        {
            UnityEngine.Debug.Log("Adjust Event : " + eventKey);

            AdjustEvent adjustEvent = new AdjustEvent(eventKey);
            Adjust.trackEvent(adjustEvent);
        }

        /// <summary>
        /// Sends an event only for team levels present in adjustTeamLevelKeyDictionary, using that
        /// level's token.
        /// </summary>
        public void SendAdjustTeamLevelUpEvent(int teamLevel)
        {
            if(adjustTeamLevelKeyDictionary.ContainsKey(teamLevel))
            {
                UnityEngine.Debug.Log("Adjust TeamLevelUp Event : " + teamLevel.ToString());

                AdjustEvent adjustEvent = new AdjustEvent(adjustTeamLevelKeyDictionary[teamLevel]);
                Adjust.trackEvent(adjustEvent);
            }
        }

        public void SendAdjustStarChallengeLevelClearEvent(int level)
        {
            if (adjustStarChallengeLevelClearKeyDictionary.ContainsKey(level))
            {
                UnityEngine.Debug.Log("Adjust StarChallengeLevelClear Event : " + level.ToString());

                AdjustEvent adjustEvent = new AdjustEvent(adjustStarChallengeLevelClearKeyDictionary[level]);
                Adjust.trackEvent(adjustEvent);
            }
        }

        public void SendAdjustNationalBattleLevelChangeEvent(int level)
        {
            if (adjustNationalBattleLevelKeyDictionary.ContainsKey(level))
            {
                UnityEngine.Debug.Log("Adjust NationalBattleLevelChange Event : " + level.ToString());

                AdjustEvent adjustEvent = new AdjustEvent(adjustNationalBattleLevelKeyDictionary[level]);
                Adjust.trackEvent(adjustEvent);
            }
        }

        /// <summary>
        /// Despite the parameter name, TrackPurchase passes the buy-product event token here. The
        /// price and currency are attached as revenue.
        /// </summary>
        public void SendAdjustEventIAP(string eventKey_iapProductId, string currency, double price)
        {
            AdjustEvent adjustEvent = new AdjustEvent(eventKey_iapProductId);
            adjustEvent.setRevenue(price, currency);
            Adjust.trackEvent(adjustEvent);
        }

        #endregion

        #region Google Login

        /// <summary>
        /// Interactive Google sign-in that asks for an ID token, which OnAuthenticationFinished
        /// turns into a Firebase credential.
        /// </summary>
        private void LoginGoogle()
        {
            GoogleSignIn.Configuration = this.configuration;
            GoogleSignIn.Configuration.UseGameSignIn = false;
            GoogleSignIn.Configuration.RequestIdToken = true;

            GoogleSignIn.DefaultInstance.SignIn().ContinueWith(OnAuthenticationFinished);
        }

        private void OnSignOut()
        {
            GoogleSignIn.DefaultInstance.SignOut();
        }

        private void OnDisconnect()
        {
            GoogleSignIn.DefaultInstance.Disconnect();
        }

        /// <summary>
        /// Shared completion handler for LoginGoogle, OnSignInSilently and OnGamesSignIn. A fault
        /// logs the first inner exception as a SignInException, and both a fault and a cancel
        /// invoke failLoginCallback. On success, the Google ID token becomes a Firebase credential
        /// with no access token. After the Firebase sign-in, a forced token refresh runs before
        /// successLoginCallback receives the type, uid and token.
        /// </summary>
        private void OnAuthenticationFinished(Task<GoogleSignInUser> task)
        {
            if (task.IsFaulted)
            {
                using (IEnumerator<System.Exception> enumerator = task.Exception.InnerExceptions.GetEnumerator())
                {
                    if (enumerator.MoveNext())
                    {
                        GoogleSignIn.SignInException error =
                            (GoogleSignIn.SignInException)enumerator.Current;
                        UnityEngine.Debug.LogWarning("Got Error: " + error.Status + " " + error.Message);
                    }
                    else
                    {
                        UnityEngine.Debug.LogWarning("Got Unexpected Exception?!?" + task.Exception);
                    }

                    if (this.failLoginCallback != null)
                    {
                        this.failLoginCallback.Invoke();
                    }
                }
            }
            else if (task.IsCanceled)
            {
                UnityEngine.Debug.LogWarning("Canceled");

                if (this.failLoginCallback != null)
                {
                    this.failLoginCallback.Invoke();
                }
            }
            else
            {
                UnityEngine.Debug.LogWarning("Welcome: " + task.Result.DisplayName + "!");
                string accessToken = task.Result.IdToken;
                Credential credential = GoogleAuthProvider.GetCredential(accessToken, null);

                // Google-Firebase連携待受
                this.auth.SignInWithCredentialAsync(credential).ContinueWith(t =>
                {
                    if (t.IsCompleted && !t.IsCanceled && !t.IsFaulted)
                    {
                        var newUser = t.Result;

                        if (this.successLoginCallback != null)
                        {
                            GetIdTokenAsync((token) =>
                            {
                                UnityEngine.Debug.LogWarning(string.Format("Firebase uid:{0}", newUser.UserId));
                                this.successLoginCallback.Invoke(GetLoginTypeState(), newUser.UserId, token);
                            }, this.failLoginCallback);
                        }
                    }
                    else
                    {
                        if (this.failLoginCallback != null)
                        {
                            this.failLoginCallback.Invoke();
                        }
                    }
                });
            }
        }

        /// <summary>
        /// Signs in to Google without UI using the same settings as LoginGoogle, and reports
        /// through the same handler.
        /// </summary>
        private void OnSignInSilently()
        {
            GoogleSignIn.Configuration = this.configuration;
            GoogleSignIn.Configuration.UseGameSignIn = false;
            GoogleSignIn.Configuration.RequestIdToken = true;

            UnityEngine.Debug.LogWarning("Calling SignIn Silently");
            GoogleSignIn.DefaultInstance.SignInSilently().ContinueWith(OnAuthenticationFinished);
        }

        /// <summary>
        /// Play Games variant. It turns on game sign-in and does not request an ID token, yet it
        /// reports through the same handler, which reads IdToken.
        /// </summary>
        public void OnGamesSignIn()
        {
            GoogleSignIn.Configuration = this.configuration;
            GoogleSignIn.Configuration.UseGameSignIn = true;
            GoogleSignIn.Configuration.RequestIdToken = false;

            GoogleSignIn.DefaultInstance.SignIn().ContinueWith(OnAuthenticationFinished);
        }

        #endregion Google Login

        #region Google GamePlay Service

        bool googlePlayInitialized = false;
        /// <summary>
        /// Runs once, guarded by googlePlayInitialized, which is set before any work. Play Games is
        /// configured to request an ID token and then activated. If an earlier session saved "true"
        /// under GPGS_Login, sign-in is retried with a callback that ignores the result. The stored
        /// text must parse as a boolean for Convert.ToBoolean.
        /// </summary>
        public void InitGooglePlayService()
        {
            if(!this.googlePlayInitialized)
            {
                this.googlePlayInitialized = true;
                
                PlayGamesClientConfiguration config =
                    new PlayGamesClientConfiguration.Builder().RequestIdToken().Build();
                PlayGamesPlatform.InitializeInstance(config);
                
                // recommended for debugging:
                PlayGamesPlatform.DebugLogEnabled = true;
                // Activate the Google Play Games platform
                PlayGamesPlatform.Activate();

                var isLogin = System.Convert.ToBoolean(PlayerPrefs.GetString("GPGS_Login", "false"));

                if (isLogin == true)
                {
                    this.SignInGooglePlayService((result) => { });
                }
            }
        }

        /// <summary>
        /// Authenticates through Unity's Social API, which PlayGamesPlatform backs after
        /// InitGooglePlayService has activated it.
        /// </summary>
        public void SignInGooglePlayService(System.Action<bool> callback)
        {
            Social.localUser.Authenticate(callback);
        }

        public void SignOutGooglePlayService()
        {
            PlayGamesPlatform.Instance.SignOut();
        }

        public void UnlockAchievement(string achievementId, System.Action<bool> callback)
        {
            // Reports 100 percent progress, which unlocks the achievement.
            PlayGamesPlatform.Instance.ReportProgress(achievementId, 100, callback);
        }

        /// <summary>
        /// When the local user is not signed in, authentication runs first and the achievements UI
        /// opens only if it succeeds. Otherwise the UI opens at once.
        /// </summary>
        public void ShowAchievement()
        {
            if(!Social.localUser.authenticated)
            {
                Social.localUser.Authenticate(success =>
                {
                    if(success)
                        Social.ShowAchievementsUI();
                });

                return;
            }

            Social.ShowAchievementsUI();
        }

        #endregion

        #region Link Account

        /// <summary>
        /// Starts a Google sign-in for linking, not logging in. It keeps the success callback and
        /// sends the result to the link handler.
        /// </summary>
        private void LinkAccount_Google(System.Action successLink)
        {
            this.linkSuccessCallback = successLink;

            GoogleSignIn.Configuration = this.configuration;
            GoogleSignIn.Configuration.UseGameSignIn = false;
            GoogleSignIn.Configuration.RequestIdToken = true;

            GoogleSignIn.DefaultInstance.SignIn().ContinueWith(OnAuthenticationFinishedForLinkAccount);
        }

        /// <summary>
        /// Handles faults and cancels the same way as OnAuthenticationFinished. On success it
        /// attaches the Google credential to the signed-in Firebase user, so the uid stays the
        /// same. That user must exist, because CurrentUser is dereferenced. After linking, it
        /// forces a token refresh before invoking linkSuccessCallback. The token is only used to
        /// confirm the refresh and is not passed on.
        /// </summary>
        private void OnAuthenticationFinishedForLinkAccount(Task<GoogleSignInUser> task)
        {
            if (task.IsFaulted)
            {
                using (IEnumerator<System.Exception> enumerator = task.Exception.InnerExceptions.GetEnumerator())
                {
                    if (enumerator.MoveNext())
                    {
                        GoogleSignIn.SignInException error =
                            (GoogleSignIn.SignInException)enumerator.Current;
                        UnityEngine.Debug.LogWarning("Got Error: " + error.Status + " " + error.Message);
                    }
                    else
                    {
                        UnityEngine.Debug.LogWarning("Got Unexpected Exception?!?" + task.Exception);
                    }

                    if (this.failLoginCallback != null)
                    {
                        this.failLoginCallback.Invoke();
                    }
                }
            }
            else if (task.IsCanceled)
            {
                UnityEngine.Debug.LogWarning("Canceled");

                if (this.failLoginCallback != null)
                {
                    this.failLoginCallback.Invoke();
                }
            }
            else
            {
                string accessToken = task.Result.IdToken;
                UnityEngine.Debug.LogWarning("Google Token received");
                Credential credential = GoogleAuthProvider.GetCredential(accessToken, null);

                // Firebaseの機能を利用してGoogleアカウントにLinkする
                // サーバー側でFirebase認証もやらないと行けないのはこの時点では保障できないので、
                // メッセージングサーバー連携は別メソッドにしていする処理保存
                // Client->Server->Firebase->Server->Client

                auth.CurrentUser.LinkWithCredentialAsync(credential).ContinueWith(t =>
                {
                    if (t.IsCanceled)
                    {
                        UnityEngine.Debug.LogWarning("LinkWithCredentialAsync was canceled.");
                        if (this.failLoginCallback != null)
                        {
                            this.failLoginCallback.Invoke();
                        }
                        return;
                    }

                    if (t.IsFaulted)
                    {
                        UnityEngine.Debug.LogWarning("LinkWithCredentialAsync encountered an error: " + t.Exception);
                        if (this.failLoginCallback != null)
                        {
                            this.failLoginCallback.Invoke();
                        }
                        return;
                    }

                    if (linkSuccessCallback != null)
                    {
                        GetIdTokenAsync((token) =>
                        {
                            // The uid logged here comes from the cached user field, not from the
                            // link result.
                            UnityEngine.Debug.LogWarning(string.Format("Firebase uid:{0}", user.UserId));
                            linkSuccessCallback.Invoke();
                        }, this.failLoginCallback);
                    }
                });
            }
        }

        #endregion Link Account

        #region Plug SDK

        /// <summary>
        /// Plug article ids for ShowPlugSdk. The privacy id never reaches the Plug SDK, because
        /// ShowPlugSdk opens a web page for it.
        /// </summary>
        public readonly static int PlugArticleId_Contents = 845234;
        public readonly static int PlugArticleId_Privacy = 845243;
        public readonly static int PlugArticleId_Purchase = 845241;
        public readonly static int PlugArticleId_TradeLaw = 846051;

        /// <summary>
        /// Public Plug state. firstShowedPlugNotice is reset by InitializeSdk. plugSdkfocus is true
        /// from ShowPlugSdk until the app next resumes from pause.
        /// </summary>
        public bool firstShowedPlugNotice;
        public bool plugSdkfocus;

        /// <summary>
        /// An articleId of 0 or below opens the Plug home screen, and a positive id opens that
        /// article. The privacy id returns before plugSdkfocus is set.
        /// </summary>
        public void ShowPlugSdk(int articleId = 0)
        {
            if (articleId == PlugArticleId_Privacy)
            {
                //個人情報は外部リンクに飛ばす
                Application.OpenURL("https://games.example/ja/help/privacy-policy");
                return;
            }

            this.plugSdkfocus = true;
            if (articleId > 0)
            {
                GLink.sharedInstance().executeArticle(articleId);
            }
            else
            {
                GLink.sharedInstance().executeHome();
            }
        }

        /// <summary>
        /// Same as ShowPlugSdk but opens a menu. It does not set plugSdkfocus, and a menuId of 0 or
        /// below opens home.
        /// </summary>
        public void ShowPlugSdkMenu(int menuId = 0)
        {
            if (menuId > 0)
            {
                GLink.sharedInstance().executeMenu(menuId);
            }
            else
            {
                GLink.sharedInstance().executeHome();
            }
        }

        /// <summary>
        /// Reports an article write to the game server. The response handler is empty, so the
        /// result is ignored.
        /// </summary>
        public void SendPlugArticleWriteEvent(int menuId)
        {
            UIManager.Instance.WaitForResponse<object>(HttpApi.PostPlugArticleWrite(menuId), (res) =>
            {
            });
        }

        public void SendPlugCommentWriteEvent(int articleId)
        {
            UIManager.Instance.WaitForResponse<object>(HttpApi.PostPlugCommentWrite(articleId), (res) =>
            {
            });
        }
        #endregion


        #region Twitter

        /// <summary>
        /// Selects the branch in TwitterLoginComplete: true means link to the current Firebase
        /// user, false means sign in. It is set by LinkAccount_Twitter and cleared when the link
        /// task finishes or the Twitter login fails.
        /// </summary>
        bool doingLinkTwitter = false;

        /// <summary>
        /// Initialises Twitter Kit before every login. A Twitter-side error invokes
        /// failLoginCallback directly, without involving Firebase.
        /// </summary>
        private void LoginTwitter()
        {
            TwitterKit.Unity.Twitter.AwakeInit();
            TwitterKit.Unity.Twitter.Init();
            TwitterKit.Unity.Twitter.LogIn( TwitterLoginComplete, (error) => 
            {
                UnityEngine.Debug.Log(error.message);
                if(this.failLoginCallback != null)
                {
                    this.failLoginCallback.Invoke();
                }
            });
        }

        /// <summary>
        /// Turns the Twitter session's token and secret into a Firebase credential. Linking
        /// attaches it to the current user and then calls linkSuccessCallback. Signing in creates
        /// or restores the user and then calls successLoginCallback with the type, uid and a forced
        /// fresh token. In both branches a cancel or fault invokes failLoginCallback and returns
        /// early.
        /// </summary>
        public void TwitterLoginComplete(TwitterKit.Unity.TwitterSession session)
        {
            UnityEngine.Debug.LogWarning("Success Login Twitter. Start process Firebase login...");
            Credential credential = TwitterAuthProvider.GetCredential(session.authToken.token, session.authToken.secret);

            if(doingLinkTwitter)
            {
                auth.CurrentUser.LinkWithCredentialAsync(credential).ContinueWith(task =>
                {
                    // Cleared as soon as the link task ends, whatever its outcome, so a later link
                    // can start.
                    doingLinkTwitter = false;
                    if (task.IsCanceled)
                    {
                        UnityEngine.Debug.LogWarning("LinkWithCredentialAsync was canceled.");
                        if (this.failLoginCallback != null)
                        {
                            this.failLoginCallback.Invoke();
                        }
                        return;
                    }

                    if (task.IsFaulted)
                    {
                        UnityEngine.Debug.LogWarning("LinkWithCredentialAsync encountered an error: " + task.Exception);
                        if (this.failLoginCallback != null)
                        {
                            this.failLoginCallback.Invoke();
                        }
                        return;
                    }

                    if (linkSuccessCallback != null)
                    {
                        GetIdTokenAsync((token) =>
                        {
                            UnityEngine.Debug.LogWarning(string.Format("Firebase uid:{0}", user.UserId));
                            linkSuccessCallback.Invoke();
                        }, this.failLoginCallback);
                    }
                });
            }
            else
            {
                auth.SignInWithCredentialAsync(credential).ContinueWith(task =>
                {
                    if (task.IsCanceled)
                    {
                        UnityEngine.Debug.LogWarning("SignInWithCredentialAsync was canceled.");
                        if (this.failLoginCallback != null)
                        {
                            this.failLoginCallback.Invoke();
                        }
                        return;
                    }

                    if (task.IsFaulted)
                    {
                        UnityEngine.Debug.LogWarning("SignInWithCredentialAsync encountered an error: " + task.Exception);
                        if (this.failLoginCallback != null)
                        {
                            this.failLoginCallback.Invoke();
                        }
                        return;
                    }

                    var newUser = task.Result;

                    if (this.successLoginCallback != null)
                    {
                        GetIdTokenAsync((token) =>
                        {
                            UnityEngine.Debug.LogWarning(string.Format("Firebase uid:{0}", newUser.UserId));
                            this.successLoginCallback.Invoke(GetLoginTypeState(), newUser.UserId, token);
                        }, this.failLoginCallback);
                    }
                });
            }
        }

        /// <summary>
        /// Ignored while a Twitter link is already pending, so the first caller's success callback
        /// is kept. LinkAccount has already replaced failLoginCallback before this runs.
        /// </summary>
        private void LinkAccount_Twitter(System.Action successLink)
        {
            if (doingLinkTwitter == false)
            {
                doingLinkTwitter = true;
                this.linkSuccessCallback = successLink;
                TwitterKit.Unity.Twitter.AwakeInit();
                TwitterKit.Unity.Twitter.Init();
                TwitterKit.Unity.Twitter.LogIn(TwitterLoginComplete, (error) =>
                {
                    UnityEngine.Debug.Log(error.message);
                    if (this.failLoginCallback != null)
                    {
                        doingLinkTwitter = false;
                        this.failLoginCallback.Invoke();
                    }
                });
            }
        }
        #endregion
    }
}
