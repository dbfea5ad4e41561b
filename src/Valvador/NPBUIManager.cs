/*
 * Extends the base UI manager with game-specific screen, popup, error and loading behavior. On
 * awake it sets up logging, the HTTP error subscription, the touch-effect pool and the hidden UI
 * 3D camera. On start it adds a letterbox on narrow screens. Popup show and hide hooks switch
 * scroll effect cameras and the 3D camera, and fadable popups are hidden through a coroutine that
 * waits for the fade before handing back to the base class. HTTP errors go from OnHttpError to
 * HandleHttpError, whose popup close callback runs either a per-request handler or
 * HandleErrorResult's navigation. Request coroutines share one pattern: set the current view's
 * Loading flag, poll each frame until the request is final, and clear the flag in finally.
 */
using System;
using System.Collections.Generic;
using Valvador;
using BRIDEREN;
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Threading;
using System.Collections;

namespace Valvador
{
	public class NPBUIManager : UIManager {
		/// <summary>
		/// Used only when no camera renders the UI_3D layer; CreateMissing_UI3DCamera then
		/// instantiates it as a child of this object.
		/// </summary>
		[SerializeField] private GameObject prefab_UI3DCamera;
		/// <summary>
		/// Per-instance opt-out checked in Start together with the build-wide setting; either one
		/// being true suppresses the letterbox.
		/// </summary>
		[SerializeField] private bool disableLetterBox;

		public static bool IsFirstCancelAllLocalPush
		{
			get
			{
				return isFirstCancelAllLocalPush;
			}
			set
			{
				isFirstCancelAllLocalPush = value;
			}
		}

		/// <summary>
		/// Compared against layer names in IsFadable, so the popup with this name never triggers
		/// the fade overlay.
		/// </summary>
		private static readonly string loadingPopupName = "LoadingPopup";
		private static bool isInitGamePlatform = false;
		private static bool isFirstCancelAllLocalPush = true;
		/// <summary>
		/// Holds a menu string received through OnReceiveAndroidStartMenu until GetStartMenuData
		/// consumes it; empty means nothing is pending.
		/// </summary>
		private static string START_MENU = string.Empty;

		/// <summary>
		/// Set by OnGameDataLoad at the end of LoadGameData; being static, it is shared by every
		/// instance of this manager.
		/// </summary>
		private static bool gameDataLoaded;
		/// <summary>
		/// Set only by OnLogin; OnHttpError requires it before a failed write request can trigger a
		/// user resync.
		/// </summary>
		private static bool loggedIn;

		public int toggleGroup = 0;
		/// <summary>
		/// Found or created by CreateMissing_UI3DCamera; the popup hooks disable this camera while
		/// a popup covers a view and enable it again when a view becomes the top layer.
		/// </summary>
		public Camera ui3DCamera;

		/// <summary>
		/// Each press handler opens its tooltip at most once per press and closes it on release
		/// only when its own flag says it opened one.
		/// </summary>
		private bool popup_Item;
		private bool popup_Skill;
		private bool popup_EventBadge;

		/// <summary>
		/// Uses an "as" cast on the base singleton, so this is null whenever the registered
		/// UIManager is not this subclass; every static helper below dereferences it.
		/// </summary>
		public static NPBUIManager Instance {
			get {
				return UIManager.Instance as NPBUIManager;
			}
		}

		/// <summary>
		/// Set to true only after EnableLetterBox(true) finds or creates the letterbox, and back to
		/// false only when an existing letterbox is disabled.
		/// </summary>
		public bool IsLetterBoxed { get; private set; }

		/// <summary>
		/// Exception reporting is wired only when reportException is set; OnDestroyUI checks the
		/// same flag so that the unsubscription matches the subscription.
		/// </summary>
		protected override void OnAwakeUI() {
			Debug.unityLogger.filterLogType = BuildPhaseSetting.Instance.filterLogType;
			if (BuildPhaseSetting.Instance.reportException) {
				Application.logMessageReceived += LogHandler;
			}
			DataHttp.OnHttpError += OnHttpError;
			Localization.language = "japan";

			toggleGroup = 0;
            InitEffectObj();

            if (TargetFrameRate < 60) {
				// If it is painting fps.
				gameObject.AddComponent<ScrollViewTargetFrameRate> ();
			}

            // Setting UI3D camera active
            SetActive_UI3DCamera(false, true);

			base.OnAwakeUI();

			// Runs only after base.OnAwakeUI returns, so the chat manager is initialized after the
			// base UI setup has finished.
			SingletonMonoBehaviour<ChatManager>.Instance.Init();
		}

		/// <summary>
		/// Letterboxes screens narrower than 9:16. For example, 1080x2400 gives ceil(2400 * 0.5625)
		/// = 1350, and since 1080 &lt; 1350 the letterbox is enabled. For 1080x1920 the product is
		/// exactly 1080, so no letterbox is added.
		/// </summary>
		private void Start() {
			var screen = NGUITools.screenSize;
			var ratio = 0.5625f;
			if (screen.x < Mathf.Ceil(screen.y * ratio) && !BuildPhaseSetting.Instance.disableLetterBox && !disableLetterBox) {
				EnableLetterBox(true);
			}
		}

		/// <summary>
		/// Does nothing when the layer root or its UIWidget is missing, and in that case even the
		/// position is left alone. A null y toggles the widget without moving the root.
		/// </summary>
		private void SetLayerWidget(UILayerTypes layerType, bool enable, float? y) {
			var root = GetLayerRoot(layerType);
			if (root != null) {
				var widget = root.GetComponent<UIWidget>();
				if (widget != null) {
					if (y != null) {
						root.localPosition = new Vector3(0f, y.Value, 0f);
					}
					widget.enabled = enable;
				}
			}
		}

		/// <summary>
		/// Reuses a child named LetterBox or loads the prefab. If the prefab is missing it returns
		/// early and IsLetterBoxed stays unchanged. While letterboxed, the header and footer
		/// widgets are disabled and pushed half the manual height up and down; with a manualHeight
		/// of 1280 they go to y = 640 and y = -640.
		/// </summary>
		private void EnableLetterBox(bool enable) {
			var letterBox = transform.Find("LetterBox");
			if (enable) {
				// if not exist in children then instantiate
				if (letterBox == null) {
					var objLetterBox = Resources.Load<GameObject>("Prefab/LetterBox");
					if (objLetterBox == null) {
						return;
					}
					letterBox = UIUtils.Instantiate(objLetterBox, transform, "LetterBox").transform;
				} else {
					letterBox.gameObject.SetActive(true);
				}
				var height = GetComponent<UIRoot>().manualHeight;
				SetLayerWidget(UILayerTypes.Header, false, height * 0.5f);
				SetLayerWidget(UILayerTypes.Footer, false, height * -0.5f);
				IsLetterBoxed = true;
			} else if (letterBox != null) {
				letterBox.gameObject.SetActive(false);
				SetLayerWidget(UILayerTypes.Header, true, null);
				SetLayerWidget(UILayerTypes.Footer, true, null);
				IsLetterBoxed = false;
			}
		}

		/// <summary>
		/// Reverses the awake subscriptions before base teardown; the reportException check must
		/// match the one in OnDestroyUI's counterpart so the same handler is removed.
		/// </summary>
		protected override void OnDestroyUI() {
			DataHttp.OnHttpError -= OnHttpError;
			if (BuildPhaseSetting.Instance.reportException) {
				Application.logMessageReceived -= LogHandler;
			}
			base.OnDestroyUI();
		}

		/// <summary>
		/// The process is killed only from the popup's OK callback. Process.Kill ends the process
		/// immediately, without going through Unity's normal quit sequence.
		/// </summary>
		public void ApplicationQuit() {
			PopupState state = Instance.MessagePopup.Open(Localization.Get("info_popup_gameClose"), false, false, string.Empty, string.Empty);
			state.OnOK = (p) => {
				System.Diagnostics.Process.GetCurrentProcess().Kill();
			};
		}

		/// <summary>
		/// Only LogType.Exception opens the popup; its text is the message, a blank line, and then
		/// the stack trace.
		/// </summary>
		private void LogHandler(string condition, string stackTrace, LogType type) {
			if (type == LogType.Exception) {
				Popup<ExceptionPopup>().Open(condition + "\n\n" + stackTrace);
			}
		}

		protected override void OnBeginLoading() {
			Instance.LoadingPopup.Open();
		}

		protected override void OnEndLoading() {
			Instance.LoadingPopup.Close();
		}

		/// <summary>
		/// Runs when a popup is pushed over oldTop. It turns off scroll effect cameras under the
		/// old top, including inactive ones, because of the true argument. The 3D camera is
		/// switched off except when a loading popup or toast appears over a view, in which case it
		/// keeps its current state. With no old top, nothing happens.
		/// </summary>
		protected override void OnShowPopup(UILayer popup, UILayer oldTop) {
			if (oldTop != null) {
				var scrolls = oldTop.GetComponentsInChildren<ScrollViewEffectCamera>(true);
				foreach (var scroll in scrolls) {
					scroll.IsEnabled = false;
				}
				if (oldTop is UIView && popup is UIPopup) {
					if (popup is LoadingPopup) {
						return;
					}
					if (popup is ToastMessagePopup) {
						return;
					}
					ui3DCamera.enabled = false;
				} else {
					ui3DCamera.enabled = false;
				}
			}
		}

		/// <summary>
		/// Re-enables the scroll effect cameras of the layer that is now on top. The 3D camera
		/// comes back only if that layer is a view, so closing a popup that sits over another popup
		/// leaves it off.
		/// </summary>
		protected override void OnHidePopup(UILayer popup, UILayer newTop) {
			if (newTop != null) {
				var scrolls = newTop.GetComponentsInChildren<ScrollViewEffectCamera>(true);
				foreach (var scroll in scrolls) {
					scroll.IsEnabled = true;
				}
				if (newTop is UIView) {
					ui3DCamera.enabled = true;
				}
			}
		}

		/// <summary>
		/// Returns false for the loading popup (matched by name), for the fade popup itself, and
		/// for layers without LayerOptions. Otherwise it returns the LayerOptions.Fadable setting.
		/// </summary>
		private bool IsFadable(UILayer layer) {
			if (layer.name == loadingPopupName) {
				return false;
			}
			if (layer is FadePopup) {
				return false;
			}
			var options = layer.GetComponent<LayerOptions>();
			if (options != null) {
				return options.Fadable;
			}
			return false;
		}

		/// <summary>
		/// If a popup is shown again while its fade-out is still running, the pending DoHidePopup
		/// is stopped, so its base hide cannot run after this show. StopCoroutine with a string
		/// stops every DoHidePopup coroutine that was started by name on this behaviour.
		/// </summary>
		protected override void OnShowLayer(UILayer layer) {
			switch (layer.LayerType) {
				case UILayerTypes.View:
					StartCoroutine(OnShowView(layer as UIView));
					break;
				case UILayerTypes.Popup:
					if (layer.name == hidingPopup) {
						StopCoroutine("DoHidePopup");
						hidingPopup = null;
					}
					base.OnShowLayer(layer);
					// The fade overlay is shown only after the base class has shown the popup.
					if (IsFadable(layer)) {
						FadePopup.OnShowPopup();
					}
					break;
				default:
					base.OnShowLayer(layer);
					break;
			}
		}

		/// <summary>
		/// Popups are hidden through a coroutine so the fade can finish first. Unity cannot start a
		/// coroutine on an inactive GameObject, so an inactive manager hides the popup immediately.
		/// </summary>
		protected override void OnHideLayer(UILayer layer) {
			switch (layer.LayerType) {
				case UILayerTypes.Popup:
					if (gameObject.activeInHierarchy) {
						// Started by name so that StopCoroutine("DoHidePopup") in OnShowLayer can
						// cancel it.
						StartCoroutine("DoHidePopup", layer);
					} else {
						base.OnHideLayer(layer);
					}
					break;
				default:
					base.OnHideLayer(layer);
					break;
			}
		}
		
		/// <summary>
		/// StartCoroutine runs this body synchronously up to the first yield, so the base show
		/// happens during the OnShowLayer call.
		/// </summary>
		private System.Collections.IEnumerator OnShowView(UIView view) {
			var more = CurrentView;
			base.OnShowLayer(view);
			yield break;
		}

		/// <summary>
		/// Name of the popup whose fade-out is in progress; it is cleared when the hide completes
		/// or is cancelled. Because the match is by name, any popup with the same name counts.
		/// </summary>
		private string hidingPopup = null;
		/// <summary>
		/// Waits for the fade popup's hide enumerator, hides the fade, and only then lets the base
		/// class hide the popup. If the coroutine is stopped during the wait, the base hide never
		/// runs for this request.
		/// </summary>
		private System.Collections.IEnumerator DoHidePopup(UIPopup popup) {
			hidingPopup = popup.name;
			if (IsFadable(popup)) {
				yield return FadePopup.OnHidePopup();
				FadePopup.Hide();
			}
			hidingPopup = null;
			base.OnHideLayer(popup);
		}

		#region Case By Layer Type
		/// <summary>
		/// Requested with the same true flag that GetMessagePopup passes for topMost; FadePopup
		/// below does the same.
		/// </summary>
		public LoadingPopup LoadingPopup {
			get {
				return Popup<LoadingPopup>(true);
			}
		}

		public MessagePopup GetMessagePopup(bool topMost) {
			return Popup<MessagePopup>(topMost);
		}

		/// <summary>
		/// Uses false, while the HTTP error paths below call GetMessagePopup(true).
		/// </summary>
		public MessagePopup MessagePopup {
			get {
				return GetMessagePopup(false);
			}
		}

        public FadePopup FadePopup
        {
            get
            {
                return Popup<FadePopup>(true);
            }
        }
		#endregion Case By Layer Type

		#region Scene & View
		/// <summary>
		/// The GoTo methods share one pattern: if the LobbyView is already loaded, the target view
		/// is shown directly; otherwise the Lobby scene is loaded with the target view's name as
		/// the view to open.
		/// </summary>
		public void GoToHome() {
			if (IsViewLoaded<LobbyView>()) {
				View<LobbyView>().Show();
			} else {
				LoadLevel("Lobby", "LobbyView", null);
			}
		}

		public void GoToGameModeBridge() {
			if (IsViewLoaded<LobbyView>()) {
				View<GameModeBridgeView>().Show();
			} else {
				LoadLevel("Lobby", "GameModeBridgeView", null);
			}
		}

		public void GoToShop() {
			if (IsViewLoaded<LobbyView>()) {
				View<ShopView>().Show();
			} else {
				LoadLevel("Lobby", "ShopView", null);
			}
		}

		public void GoToFriend() {
			if (IsViewLoaded<LobbyView>()) {
				View<FriendView>().Show();
			} else {
				LoadLevel("Lobby", "FriendView", null);
			}
		}

		/// <summary>
		/// No loaded-scene check and no scene load here; the view is shown straight away.
		/// </summary>
		public void GoToClan() {
			View<ClanView>().Show();
		}

		public void GoToMailBox() {
			if (IsViewLoaded<LobbyView>()) {
				View<MailBoxView>().Show();
			} else {
				LoadLevel("Lobby", "MailBoxView", null);
			}
		}

		/// <summary>
		/// The selected guide type is forwarded only when no scene load is needed; the scene-load
		/// branch does not pass it.
		/// </summary>
		public void GoToPlayerManagement(PromoteGuideType? SelectedPromoteGuideType = null) {
			if (IsViewLoaded<LobbyView>()) {
				View<PlayerManagementView>().ShowView(SelectedPromoteGuideType);
			} else {
				LoadLevel("Lobby", "PlayerManagementView", null);
			}
		}

		public void GoToGachaShop() {
			if (IsViewLoaded<LobbyView>()) {
				View<GachaShopView>().Show();
			} else {
				LoadLevel("Lobby", "GachaShopView", null);
			}
		}

		/// <summary>
		/// Loads the Lobby scene even when it is already loaded.
		/// </summary>
		public void ReloadLobby() {
			LoadLevel("Lobby", "LobbyView", null);
		}

		/// <summary>
		/// Checks for StarChallengeView itself rather than LobbyView, and uses the LoadLevel
		/// overload without a view name.
		/// </summary>
		public void GoToStarChallenge() {
			if (IsViewLoaded<StarChallengeView>()) {
				View<StarChallengeView>().Show();
			} else {
				LoadLevel("StarChallenge", null);
			}
		}

		public void GoToOfficialLeague() {
			if (IsViewLoaded<OfficialLeagueView>()) {
				View<OfficialLeagueView>().Show();
			} else {
				LoadLevel("OfficialLeague", "OfficialLeagueView", null);
			}
		}

		public void GoToRanking() {
			if (IsViewLoaded<RankingView>()) {
				View<RankingView>().Show();
			} else {
				LoadLevel("Lobby", "RankingView", null);
			}
		}

		public void GoToNationalBattle() {
			if (IsViewLoaded<NationalBattleView>()) {
				View<NationalBattleView>().Show();
			} else {
				LoadLevel("NationalBattle", null);
			}
		}

		/// <summary>
		/// Loads the Intro scene on LoginView; the login and logout error actions also end here.
		/// </summary>
		public void GoToDownload() {
			LoadLevel("Intro", "LoginView", null);
		}
		#endregion Scene & View

		#region HTTP Api
		/// <summary>
		/// A write request (POST, PUT or DELETE) that failed before completing, after login,
		/// triggers a user resync unless the request opted out. When a request has disabled the
		/// error handler, a popup is still shown if the server result carries an errorAction other
		/// than NONE. For example, a failed GET only reaches the popup logic.
		/// </summary>
		public void OnHttpError(HttpRequest req) {
			HttpApiUtils.DumpError(req);
			if (!req.State.IsDone() && loggedIn) {
				// HTTP 전송에서 에러상태인경우
				if (req.Method == "POST" || req.Method == "PUT" || req.Method == "DELETE") {
					if (!HttpApiUtils.IsResyncDisabled(req)) {
						SingletonMonoBehaviour<UserSync>.Instance.Resync();			
					}
				}
			}
			if (HttpApiUtils.IsErrorHandlerDisabled(req)) {
				var result = HttpApiUtils.GetErrorResult(req);
				if (result != null && result.errorAction != ErrorAction.NONE) {
					HandleHttpError(req);
				}
			} else {
				HandleHttpError(req);
			}
		}

		/// <summary>
		/// Sets loggedIn before the ticker and user sync are notified.
		/// </summary>
		public static void OnLogin() {
			loggedIn = true;
			SingletonMonoBehaviour<TickerClient>.Instance.OnLogin();
			SingletonMonoBehaviour<UserSync>.Instance.OnLogin();
		}

		public static void OnGameDataLoad() {
			gameDataLoaded = true;
		}

		// 유저 정보를 갱신한 경우
		private void OnSyncUser() {
			SingletonMonoBehaviour<UserSync>.Instance.OnSyncUser();
		}
		#endregion HTTP Api

		/// <summary>
		/// Returns UserSync's enumerator without starting it; the caller has to run it.
		/// </summary>
		public static IEnumerator SyncAll(UILayer layer, Action onSuccess) {
			return SingletonMonoBehaviour<UserSync>.Instance.SyncFirst(layer, onSuccess);
		}

		/// <summary>
		/// Without a server result, the message key depends on ResultState (server error gives 01,
		/// timeout 02, exception 03, anything else keeps 04) and is shown in MaintenancePopup. With
		/// a result, code 10004 opens RestrictOfUsagePopup and 91006 opens UpdateInfoPopup. Any
		/// other code opens a top-most message popup with the server's message, passing the retry
		/// flag as the second argument.
		/// </summary>
		public static PopupState OpenHttpErrorMessage(HttpRequest req) {
			var message = "warning_message_text04";
			var result = HttpApiUtils.GetErrorResult(req);
			var retrying = HttpApiUtils.IsErrorHandlerRetry(req);
			if (result == null) {
				switch (req.ResultState) {
					case HttpResultStates.ServerError:
						message = "warning_message_text01";
						break;
					case HttpResultStates.TimedOut:
						message = "warning_message_text02";
						break;
					case HttpResultStates.Exception:
						message = "warning_message_text03";
						break;
				}
			} else {
				message = result.message;
			}

			if (result == null) {
				return Instance.Popup<MaintenancePopup>().Open(message);
			} else {
				switch (result.code) {
					case 10004:
						return Instance.Popup<RestrictOfUsagePopup> ().Open (result);
					case 91006:
						return Instance.Popup<UpdateInfoPopup>().Open();
					default:
						return Instance.GetMessagePopup(true).Open(message, retrying, false, string.Empty, string.Empty);
				}
				
			}
		}

		public static PopupState OpenApiErrorMessage(ErrorResult result) {
			return Instance.GetMessagePopup(true).Open(result.message, false, false, string.Empty, string.Empty);
		}

		/// <summary>
		/// Opens the error popup immediately and defers the follow-up to its close callback. A
		/// per-request handler takes priority over the plain error result. When neither exists,
		/// closing the popup does nothing more.
		/// </summary>
		public static void HandleHttpError(HttpRequest req) {
			var customHandler = false;
			var popup = OpenHttpErrorMessage(req);
			var result = HttpApiUtils.GetErrorResult(req);
			var handler = HttpApiUtils.GetCustomErrorHandler(req);

			if (customHandler) {
				popup.OnClose = (p) => {
					Instance.GoToDownload();
				};
			} else if (handler != null) {
				popup.OnClose = (p) => {
					HandleError(req, result, handler);
				};
			} else if (result != null) {
				popup.OnClose = (p) => {
					HandleErrorResult(result);
				};
			}
		}
		
		/// <summary>
		/// Runs the handler when there is no result or when HandleErrorResult returns false. For
		/// example, errorAction HOME loads the lobby and skips the handler.
		/// </summary>
		public static void HandleError(HttpRequest req, ErrorResult errorResult, Action<HttpRequest> handler) {
			if (errorResult == null || !HandleErrorResult(errorResult)) {
				handler(req);
			}
		}
		
		/// <summary>
		/// Every layer gets the OnApiErrorResult message first, whatever the action. HOME, LOGIN,
		/// LOGOUT, MARKET and MAINTENANCE return true after acting; any other action returns false
		/// so that a caller can fall back. MAINTENANCE opens the quit popup.
		/// </summary>
		public static bool HandleErrorResult(ErrorResult errorResult) {
			Instance.SendMessageToLayers("OnApiErrorResult", errorResult, SendMessageOptions.DontRequireReceiver);
			switch (errorResult.errorAction) {
				case ErrorAction.HOME:
					Instance.LoadLevel("Lobby", "LobbyView", null);
					return true;
				case ErrorAction.LOGIN:
					Instance.GoToDownload();
					return true;
				case ErrorAction.LOGOUT:
					Instance.LogoutNGoToDownload();
					return true;
				case ErrorAction.MARKET:
					Application.OpenURL(BuildPhaseSetting.Instance.marketUrl);
					return true;
				case ErrorAction.MAINTENANCE:
					Instance.ApplicationQuit();
					return true;
			}
			return false;
		}

		/// <summary>
		/// Logs out of the SDK and disconnects chat before returning to the Intro scene.
		/// </summary>
		public void LogoutNGoToDownload() {
			SingletonMonoBehaviour<SdkManager>.Instance.Logout();
			SingletonMonoBehaviour<ChatManager>.Instance.Disconnect();
			Instance.GoToDownload();
		}  

        #region Effect Obj
        /// <summary>
        /// Pool of touch effects; entries are reused once their effect ends.
        /// </summary>
        private List<ClickEffectObject> objs = new List<ClickEffectObject>();
        /// <summary>
        /// The active flag is true while the effect plays; the EffectManager completion callback
        /// clears it, which returns the entry to the pool.
        /// </summary>
        public class ClickEffectObject
        {
	        public GameObject effectObj;
	        public bool active;
        }

        /// <summary>
        /// Pre-creates eight empty entries whose GameObjects are made lazily; the count guard
        /// prevents adding more on a repeated call. The assignment replaces any previous
        /// UICamera.onPress delegate.
        /// </summary>
        private void InitEffectObj()
        {
            if (objs.Count > 7)
            {
                return;
            }
            
            for (int i = 0; i < 8; i++)
            {
                var obj = new ClickEffectObject();
                objs.Add(obj);
            }

            // Show touch effect
            UICamera.onPress = ShowClickEffect;
        }

        /// <summary>
        /// Reacts only to press-down. It reuses the first inactive entry or grows the pool by one;
        /// with eight effects still playing, a ninth tap adds a ninth entry.
        /// </summary>
        private void ShowClickEffect(GameObject sender, bool state)
        {
            if (!state)
            {
                // 터지 종료시 아무것도 안함.
                return;                
            }

            Vector3 worldPos = UICamera.mainCamera.ScreenToWorldPoint(UICamera.currentTouch.pos);
            // z is zeroed so the effect sits on the UI plane regardless of the camera's depth
            // conversion.
            worldPos.z = 0;

            ClickEffectObject findObj = objs.Find(p => !p.active);
            if (findObj == null)
            {
                findObj = new ClickEffectObject();
				objs.Add(findObj);
            }

            if (findObj.effectObj == null)
            {
                // The prefab is loaded and instantiated only the first time an entry is used;
                // later uses keep the same object.
                findObj.effectObj = Instantiate(Resources.Load("Prefab/fx_com_touch")) as GameObject;
                findObj.effectObj.name = "touch_effect";
            }

            if (findObj.active) return;

            // Effect objects are instantiated without a parent, so their localPosition equals the
            // world position computed above.
            findObj.effectObj.transform.localPosition = worldPos;
            findObj.effectObj.GetComponent<EffectManager>().ClickEffect(findObj, obj => { obj.active = false; });

            findObj.active = true;
        }
        #endregion Effect Obj

        #region Push Notification
        /// <summary>
        /// Stores the menu string for GetStartMenuData; a newer call overwrites an unread one.
        /// </summary>
        public void OnReceiveAndroidStartMenu(string menu) {
			Debug.LogWarning("OnReceiveAndroidStartMenu ===> " + menu);
			START_MENU = menu;
		}

		/// <summary>
		/// Read-and-clear: a second call returns empty until a new menu arrives.
		/// </summary>
		public string GetStartMenuData() {
			var returnValue = START_MENU;
			START_MENU = string.Empty;
			return returnValue;
		}

		/// <summary>
		/// The three shop targets share GoToShop. GRADE_UP and MIXER are recognized but do nothing,
		/// while unknown targets only log a warning.
		/// </summary>
		public void MoveLinkTarget(string target)
		{
			switch (target)
			{
				case "LOBBY":GoToHome();break;
				case "STAR_CHALLENGE":GoToStarChallenge();break;
				case "OFFICIAL_LEAGUE":GoToOfficialLeague();break;
				case "COMPETITION":GoToRanking();break;
				case "NATIONAL_LEAGUE":GoToNationalBattle();break;
				case "LINEUP": 
					LineupView.ShowLineup(LineupPrevState.None); break;
				case "LOCKER" : View<PlayerLockerView>().Show(); break;
				case "FRIENDS": GoToFriend(); break;

				case "PLAYER_TRAINING" : View<PlayerTrainingView>().Show(null); break;
				case "BREAK_LIMIT": View<PlayerLimitBreakView>().Show(null); break;

				case "PLAYER_SKILL" : View<PlayerSkillView>().Show(null); break;
				case "ITEM_SHOP" :
                case "PACKAGE_SHOP" :
                case "EVENT_SHOP"       : GoToShop(); break;
				case "GACHA" : GoToGachaShop(); break;
				case "GRADE_UP":
					break;
				case "MIXER":
					break;
				case "USER_INFO": Popup<UserInfoPopup>().Open(); break;

				default : 
					Debug.LogWarning("Empty Page : " + target);
					break;
			}
		}
        #endregion Push Notification

        #region Back Keys
        /// <summary>
        /// True only when the active scene is Lobby and its LobbyView is active and enabled.
        /// </summary>
        private bool isLobbyView()
		{
			if (SceneManager.GetActiveScene().name == "Lobby")
			{
				if (UIManager.Instance.View<LobbyView>().isActiveAndEnabled)
					return true;
			}

			return false;
		}

		/// <summary>
		/// Ignores param. In the Intro scene it does nothing; in any other scene it goes home
		/// rather than to the previous view.
		/// </summary>
		public override void GoBack(object param = null) {
			if (SceneManager.GetActiveScene().name != "Intro") {
				GoToHome();
			}
		}
		#endregion Back Keys

		#region ClearEventLineup
		public IEnumerator ClearEventLineup(System.Action onResponse) {
			try
			{
				UIManager.Instance.CurrentView.Loading = true;
			}
			finally
			{
				UIManager.Instance.CurrentView.Loading = false;
			}
			yield break;
		}
		#endregion ClearEventLineup

		/// <summary>
		/// Any stored value other than the exact string "True" disables vibration, so "true" in
		/// lowercase also disables it. Otherwise the result depends on whether the device supports
		/// vibration.
		/// </summary>
		public bool IsVibrate()
		{
			if (PlayerPrefs.GetString("Vibrate", "True") != "True")
				return false;

			if (SystemInfo.supportsVibration)
				return true;

			return false;
		}

		void OnApplicationPause(bool pauseStatus )
		{
			if (pauseStatus == false )
			{
				string activeScene = SceneManager.GetActiveScene().name;

				if (activeScene != "Intro" && activeScene != "Ingame")
				{
				}
			}
		}

        /// <summary>
        /// BRIDEREN 세팅 과정에서 혹시나 빠졌을 경우 생성해준다.
        /// </summary>
        private void CreateMissing_UI3DCamera()
        {
            // Any existing camera that renders the UI_3D layer is adopted first. The prefab is
            // instantiated on that layer only if none exists, keeping the prefab's local position.
            ui3DCamera = NGUITools.FindCameraForLayer(LayerMask.NameToLayer("UI_3D"));

            if (ui3DCamera == null &&
                prefab_UI3DCamera != null)
            {
                var camObject = NGUITools.AddChild(gameObject, prefab_UI3DCamera, LayerMask.NameToLayer("UI_3D"));

                if (camObject != null)
                {
                    camObject.transform.localPosition = prefab_UI3DCamera.transform.localPosition;
                    ui3DCamera = camObject.GetComponent<Camera>();
                }
            }
        }

        /// <summary>
        /// UI 3D카메라 활성화여부 설정
        /// </summary>
        public void SetActive_UI3DCamera(bool bActive, bool bEnable = true)
        {
            // 참조 변수가 없으면 생성누락방지처리 진행
            if(ui3DCamera == null)
            {
                // Creation is attempted lazily, so the first call can create the camera.
                CreateMissing_UI3DCamera();
            }

            // If no camera could be found or created, the call does nothing.
            if(ui3DCamera != null)
            {
                // bActive drives the GameObject and bEnable the Camera component. Awake passes
                // false and true, and the popup hooks afterwards change only the component.
                ui3DCamera.gameObject.SetActive(bActive);
                ui3DCamera.enabled = bEnable;
            }           
        }		

	    /// <summary>
	    /// The item id is taken from the bound data's type: mails use itemId, products use their
	    /// first item or 0, and unmatched types are treated as Item. A Product with an empty item
	    /// list yields 0, so no tooltip opens, the flag stays false, and the release does nothing.
	    /// </summary>
	    public void OnPress_ItemInfo(DataEventSource dataBinder, bool pressed)
		{
			DataHolder holder = dataBinder as DataHolder;

			int itemId = 0;
			if (holder.Data is Mail)
			{
				Mail mailData = (Mail)holder.Data;
				itemId = mailData.itemId;
			}
			else if (holder.Data is DailyAttendanceReward)
			{
				DailyAttendanceReward rewardData = (DailyAttendanceReward)holder.Data;
				itemId = rewardData.id;
			}
			else if (holder.Data is LoginEventReward)
			{
				LoginEventReward rewardData = (LoginEventReward)holder.Data;
				itemId = rewardData.id;
			}
			else if (holder.Data is Product)
			{
				Product rewardData = (Product)holder.Data;
				itemId = (rewardData.itemList != null && rewardData.itemList.Count > 0) ? rewardData.itemList[0].id : 0;
			}
			else if (holder.Data is ExhibitionUser)
			{
				ExhibitionUser rewardData = (ExhibitionUser)holder.Data;
				itemId = rewardData.rewardItem.id;
			}
			else
			{
				Item itemData = (Item)holder.Data;
				itemId = itemData.id;
			}


			if (pressed && !popup_Item)
			{
				if (itemId > 0)
				{
					UIManager.Instance.Popup<Tooltip_ItemPopup>().Open(itemId);
					popup_Item = true;
				}
			}
			else if (!pressed && popup_Item)
			{
				UIManager.Instance.Popup<Tooltip_ItemPopup>().Close();
				popup_Item = false;
			}
		}

		/// <summary>
		/// Opens the tooltip only when both the data and its skill are non-null; the release closes
		/// it only if this handler opened it.
		/// </summary>
		public void OnPress_SkillInfo(DataEventSource dataBinder, bool pressed) {
			DataHolder holder = dataBinder as DataHolder;

			PlayerSkillData playerSkillData = (PlayerSkillData)holder.Data;

			if (pressed && !popup_Skill)
			{
				if (playerSkillData != null && playerSkillData.skill != null)
				{
					UIManager.Instance.Popup<Tooltip_SkillPopup>().Open(playerSkillData.skill);
					popup_Skill = true;
				}
			}
			else if (!pressed && popup_Skill)
			{
				UIManager.Instance.Popup<Tooltip_SkillPopup>().Close();
				popup_Skill = false;
			}
		}

		/// <summary>
		/// Same press and release pairing as the other tooltips, using the badge's title and
		/// message.
		/// </summary>
		public void OnPress_EventBadge(DataEventSource dataBinder, bool pressed) {
			DataHolder holder = dataBinder as DataHolder;

			var mode = (ModeBrigeEventInfo)holder.Data;

			if (pressed && !popup_EventBadge)
			{
				if (mode != null)
				{
					UIManager.Instance.Popup<Tooltip_MessagePopup>().Open(mode.tooltip_Title, mode.tooltip_Msg);
					popup_EventBadge = true;
				}
			}
			else if (!pressed && popup_EventBadge)
			{
				UIManager.Instance.Popup<Tooltip_MessagePopup>().Close();
				popup_EventBadge = false;
			}
		}

		/// <summary>
		/// For a CBT build, diamonds show a toast and send no request. Otherwise the coroutine is
		/// started by name.
		/// </summary>
		public void OpenMoneyShopPopup(ShopType shopType)
		{
			if (SdkManager.isCbt && shopType == ShopType.DIAMOND)
			{
				Instance.Popup<ToastMessagePopup> ().Open ("common_preparing");
				return;
			}

			StartCoroutine("OpenMoneyShop", shopType);
		}

		/// <summary>
		/// The Loading flag covers the whole request, and finally clears it on success and on the
		/// early exit when the result is not OK. Gold and diamond open the shop popup when their
		/// list is non-empty; balls offer the first ball product and buy it on OK. Empty lists show
		/// a toast.
		/// </summary>
		private IEnumerator OpenMoneyShop(ShopType shopType) {
			try
			{
				UIManager.Instance.CurrentView.Loading = true;

				using (var req = HttpApi.GetMoneyProduct()) {
					while (!req.State.IsFinal()) {
						yield return null;
					}
					if (!req.ResultState.IsOK()) {
						yield break;
					}
					var moneyProductData = HttpApiUtils.GetResponse<MoneyProductData>(req);
					switch (shopType) {
						case ShopType.GOLD:
							if (moneyProductData.goldProducts != null && moneyProductData.goldProducts.Count > 0)
								Instance.Popup<MoneyShopPopup>().Open(MoneyShopPopup.MoneyShopMode.GOLD, moneyProductData);
							else
								Instance.Popup<ToastMessagePopup>().Open("common_preparing");
							break;
						case ShopType.BALL:
							if (moneyProductData.ballProducts != null && moneyProductData.ballProducts.Count > 0) {
								var popup = Instance.Popup<ChargeBallConfirmPopup>().Open(moneyProductData.ballProducts[0]);
								popup.OnOK = p => {
									SingletonMonoBehaviour<PurchaseManager>.Instance.BuyProduct(moneyProductData.ballProducts[0], m => {
										Instance.Popup<ChargeCurrencyCompletePopup>().Open(moneyProductData.ballProducts[0]);	
									});
								};
							}
							else
								Instance.Popup<ToastMessagePopup>().Open("common_preparing");
							break;
						case ShopType.DIAMOND:
							if (moneyProductData.diamondProducts != null && moneyProductData.diamondProducts.Count > 0)
								Instance.Popup<MoneyShopPopup>().Open(MoneyShopPopup.MoneyShopMode.DIAMOND, moneyProductData);
							else
								Instance.Popup<ToastMessagePopup>().Open("common_preparing");
							break;
						default:
							Debug.LogError("Not supported ShopType : " + shopType);
							break;
					}
				}
			}
			finally
			{
				UIManager.Instance.CurrentView.Loading = false;
			}
		}

		/// <summary>
		/// The callback runs only when the result is OK; the request is disposed by using, and
		/// Loading is cleared in every case.
		/// </summary>
		public IEnumerator PostNextTutorialStep(System.Action action = null) {
			try
			{
				UIManager.Instance.CurrentView.Loading = true;

				using (var req = HttpApi.PostNextTutorialStep()) {
					while (!req.State.IsFinal()) {
						yield return null;
					}
					if (!req.ResultState.IsOK()) {
						yield break;
					}
					if (action != null) {
						action();
					}
				}
			}
			finally
			{
				UIManager.Instance.CurrentView.Loading = false;
			}
		}

		public void ShowFewerGoodsPopup(ShortageGoodsType type) {
			SingletonMonoBehaviour<PurchaseManager>.Instance.ShowLackOfCurrency(type);
		}

		/// <summary>
		/// Case-sensitive substring match on the phase, so a phase such as "DEV2" counts as DEV.
		/// With bStageShow, STAGE phases also qualify.
		/// </summary>
		public bool IsShowTestBtn(bool bStageShow = false) {
			bool bShow = false;
			if(bStageShow)
				bShow = (BuildPhaseSetting.Instance.phase.Contains("DEV") || BuildPhaseSetting.Instance.phase.Contains("STAGE"));
			else
				bShow = BuildPhaseSetting.Instance.phase.Contains("DEV");
			return bShow;
		}

		/// <summary>
		/// Returns true when the removal request has been started; the action runs later, and only
		/// if the request succeeds. When the competition event has not ended, it returns false and
		/// sends nothing.
		/// </summary>
		public bool RemoveEventLineup(System.Action action = null) {
			if (SingletonMonoBehaviour<TickerClient>.Instance.CompetitionEventEnd == true)
			{
				StartCoroutine(PostRemoveEventLineup(LineupType.COMPETITION_RANKING, action));
				return true;
			}

			return false;
		}

		private IEnumerator PostRemoveEventLineup(LineupType lineupType, System.Action action) {
			try
			{
				UIManager.Instance.CurrentView.Loading = true;

				using (var req = HttpApi.PostRemoveEventLineup(lineupType)) {
					while (!req.State.IsFinal()) {
						yield return null;
					}
					if (!req.ResultState.IsOK()) {
						yield break;
					}

					// Cleared only after an OK result, so a failed request leaves the flag set and
					// a later call can retry.
					SingletonMonoBehaviour<TickerClient>.Instance.CompetitionEventEnd = false;

					if (action != null) {
						action();
					}
				}
			}
			finally
			{
				UIManager.Instance.CurrentView.Loading = false;
			}
		}

		/// <summary>
		/// Only waits for the request; nothing here depends on its result.
		/// </summary>
		public IEnumerator PostPromoteGuide(PromoteGuideType type) {
			try
			{
				UIManager.Instance.CurrentView.Loading = true;

				using (var req = HttpApi.PostPromoteGuide(type)) {
					while (!req.State.IsFinal()) {
						yield return null;
					}
					if (!req.ResultState.IsOK()) {
						yield break;
					}
				}
			}
			finally
			{
				UIManager.Instance.CurrentView.Loading = false;
			}
		}

		/// <summary>
		/// Guide types outside these four open nothing.
		/// </summary>
		public void Tutorial_PlayerGrowthGuide(PromoteGuideType type, bool saveState = true)
		{
			switch (type)
			{
				case PromoteGuideType.STORED_EXP: Tutorial_PlayerGrowthGuide_StoredExp(saveState); break;
				case PromoteGuideType.PLAYER_SKILL: Tutorial_PlayerGrowthGuide_Skill(saveState); break;
				case PromoteGuideType.PLAYER_TRAINING: Tutorial_PlayerGrowthGuide_Training(saveState); break;
				case PromoteGuideType.LIMIT_PASS: Tutorial_PlayerGrowthGuide_LimitBreak(saveState); break;
			}
		}

		/// <summary>
		/// Each tutorial opens the scenario popup, queues its lines in order, and closes the
		/// sequence with AddEnd. Every line pairs a NormalTalk animation played once with an Idle
		/// animation that loops.
		/// </summary>
		private void Tutorial_PlayerGrowthGuide_StoredExp(bool saveState)
		{
			var popup = UIManager.Instance.Popup<Tutorial_ScenarioPopup>();
			popup.Open();
			// 말풍선 넣기
			var mentData = new Tutorial_MentData();
			mentData.type = TutorialMentType.Type_A;
			mentData.ment = "tutorial_locker_scenario_text01";
			mentData.naviDatas.Add(new Tutorial_SpineData() { ani_name = "NormalTalk", loop = false });
			mentData.naviDatas.Add(new Tutorial_SpineData() { ani_name = "Idle", loop = true });
			popup.AddMent(mentData);

			mentData = new Tutorial_MentData();
			mentData.type = TutorialMentType.Type_A;
			mentData.ment = "tutorial_locker_scenario_text02";
			mentData.naviDatas.Add(new Tutorial_SpineData() { ani_name = "NormalTalk", loop = false });
			mentData.naviDatas.Add(new Tutorial_SpineData() { ani_name = "Idle", loop = true });
			popup.AddMent(mentData);

			mentData = new Tutorial_MentData();
			mentData.type = TutorialMentType.Type_A;
			mentData.ment = "tutorial_locker_scenario_text03";
			mentData.naviDatas.Add(new Tutorial_SpineData() { ani_name = "NormalTalk", loop = false });
			mentData.naviDatas.Add(new Tutorial_SpineData() { ani_name = "Idle", loop = true });
			popup.AddMent(mentData);

			popup.AddEnd();
		}

		private void Tutorial_PlayerGrowthGuide_Skill(bool saveState)
		{
			var popup = UIManager.Instance.Popup<Tutorial_ScenarioPopup>();
			popup.Open();
			// 말풍선 넣기
			var mentData = new Tutorial_MentData();
			mentData.type = TutorialMentType.Type_A;
			mentData.ment = "tutorial_player_skill_scenario_text01";
			mentData.naviDatas.Add(new Tutorial_SpineData() { ani_name = "NormalTalk", loop = false });
			mentData.naviDatas.Add(new Tutorial_SpineData() { ani_name = "Idle", loop = true });
			popup.AddMent(mentData);

			mentData = new Tutorial_MentData();
			mentData.type = TutorialMentType.Type_A;
			mentData.ment = "tutorial_player_skill_scenario_text02";
			mentData.naviDatas.Add(new Tutorial_SpineData() { ani_name = "NormalTalk", loop = false });
			mentData.naviDatas.Add(new Tutorial_SpineData() { ani_name = "Idle", loop = true });
			popup.AddMent(mentData);

			mentData = new Tutorial_MentData();
			mentData.type = TutorialMentType.Type_A;
			mentData.ment = "tutorial_player_skill_scenario_text03";
			mentData.naviDatas.Add(new Tutorial_SpineData() { ani_name = "NormalTalk", loop = false });
			mentData.naviDatas.Add(new Tutorial_SpineData() { ani_name = "Idle", loop = true });
			popup.AddMent(mentData);

			popup.AddEnd();
		}

		private void Tutorial_PlayerGrowthGuide_Training(bool saveState)
		{
			var popup = UIManager.Instance.Popup<Tutorial_ScenarioPopup>();
			popup.Open();
			// 말풍선 넣기
			var mentData = new Tutorial_MentData();
			mentData.type = TutorialMentType.Type_A;
			mentData.ment = "tutorial_playerTraining_scenario_text01";
			mentData.naviDatas.Add(new Tutorial_SpineData() { ani_name = "NormalTalk", loop = false });
			mentData.naviDatas.Add(new Tutorial_SpineData() { ani_name = "Idle", loop = true });
			popup.AddMent(mentData);
					   
			mentData = new Tutorial_MentData();
			mentData.type = TutorialMentType.Type_A;
			mentData.ment = "tutorial_playerTraining_scenario_text02";
			mentData.naviDatas.Add(new Tutorial_SpineData() { ani_name = "NormalTalk", loop = false });
			mentData.naviDatas.Add(new Tutorial_SpineData() { ani_name = "Idle", loop = true });
			popup.AddMent(mentData);
					   
			mentData = new Tutorial_MentData();
			mentData.type = TutorialMentType.Type_A;
			mentData.ment = "tutorial_playerTraining_scenario_text03";
			mentData.naviDatas.Add(new Tutorial_SpineData() { ani_name = "NormalTalk", loop = false });
			mentData.naviDatas.Add(new Tutorial_SpineData() { ani_name = "Idle", loop = true });
			popup.AddMent(mentData);
					   
			popup.AddEnd();
		}

		private void Tutorial_PlayerGrowthGuide_LimitBreak(bool saveState)
		{
			var popup = UIManager.Instance.Popup<Tutorial_ScenarioPopup>();
			popup.Open();
			// 말풍선 넣기
			var mentData = new Tutorial_MentData();
			mentData.type = TutorialMentType.Type_A;
			mentData.ment = "tutorial_breakLimit_scenario_text01";
			mentData.naviDatas.Add(new Tutorial_SpineData() { ani_name = "NormalTalk", loop = false });
			mentData.naviDatas.Add(new Tutorial_SpineData() { ani_name = "Idle", loop = true });
			popup.AddMent(mentData);

			mentData = new Tutorial_MentData();
			mentData.type = TutorialMentType.Type_A;
			mentData.ment = "tutorial_breakLimit_scenario_text02";
			mentData.naviDatas.Add(new Tutorial_SpineData() { ani_name = "NormalTalk", loop = false });
			mentData.naviDatas.Add(new Tutorial_SpineData() { ani_name = "Idle", loop = true });
			popup.AddMent(mentData);

			mentData = new Tutorial_MentData();
			mentData.type = TutorialMentType.Type_A;
			mentData.ment = "tutorial_breakLimit_scenario_text03";
			mentData.naviDatas.Add(new Tutorial_SpineData() { ani_name = "NormalTalk", loop = false });
			mentData.naviDatas.Add(new Tutorial_SpineData() { ani_name = "Idle", loop = true });
			popup.AddMent(mentData);

			popup.AddEnd();
		}

		/// <summary>
		/// Same three-line scenario structure as the growth guides.
		/// </summary>
		public void TutorialGuide_Mixer()
		{
			var popup = UIManager.Instance.Popup<Tutorial_ScenarioPopup>();
			popup.Open();
			// 말풍선 넣기
			var mentData = new Tutorial_MentData();
			mentData.type = TutorialMentType.Type_A;
			mentData.ment = "tutorial_mixer_scenario_text01";
			mentData.naviDatas.Add(new Tutorial_SpineData() { ani_name = "NormalTalk", loop = false });
			mentData.naviDatas.Add(new Tutorial_SpineData() { ani_name = "Idle", loop = true });
			popup.AddMent(mentData);

			mentData = new Tutorial_MentData();
			mentData.type = TutorialMentType.Type_A;
			mentData.ment = "tutorial_mixer_scenario_text02";
			mentData.naviDatas.Add(new Tutorial_SpineData() { ani_name = "NormalTalk", loop = false });
			mentData.naviDatas.Add(new Tutorial_SpineData() { ani_name = "Idle", loop = true });
			popup.AddMent(mentData);

			mentData = new Tutorial_MentData();
			mentData.type = TutorialMentType.Type_A;
			mentData.ment = "tutorial_mixer_scenario_text03";
			mentData.naviDatas.Add(new Tutorial_SpineData() { ani_name = "NormalTalk", loop = false });
			mentData.naviDatas.Add(new Tutorial_SpineData() { ani_name = "Idle", loop = true });
			popup.AddMent(mentData);

			popup.AddEnd();
		}

		/// <summary>
		/// A single-line scenario followed by AddEnd.
		/// </summary>
		public void TutorialGuide_Takeover()
		{
			var popup = UIManager.Instance.Popup<Tutorial_ScenarioPopup>();
			popup.Open();
			// 말풍선 넣기
			var mentData = new Tutorial_MentData();
			mentData.type = TutorialMentType.Type_A;
			mentData.ment = "tutorial_transfer_scenario_text01";
			mentData.naviDatas.Add(new Tutorial_SpineData() { ani_name = "NormalTalk", loop = false });
			mentData.naviDatas.Add(new Tutorial_SpineData() { ani_name = "Idle", loop = true });
			popup.AddMent(mentData);

			popup.AddEnd();
		}

		/// <summary>
		/// A single-line scenario followed by AddEnd.
		/// </summary>
		public void TutorialGuide_Gradeup()
		{
			var popup = UIManager.Instance.Popup<Tutorial_ScenarioPopup>();
			popup.Open();
			// 말풍선 넣기
			var mentData = new Tutorial_MentData();
			mentData.type = TutorialMentType.Type_A;
			mentData.ment = "tutorial_gradeUp_scenario_text01";
			mentData.naviDatas.Add(new Tutorial_SpineData() { ani_name = "NormalTalk", loop = false });
			mentData.naviDatas.Add(new Tutorial_SpineData() { ani_name = "Idle", loop = true });
			popup.AddMent(mentData);

			popup.AddEnd();
		}

		/// <summary>
		/// A two-line scenario; the keys are used exactly as written.
		/// </summary>
		public void TutorialGuide_HallOfFame()
		{
			var popup = UIManager.Instance.Popup<Tutorial_ScenarioPopup>();
			popup.Open();
			// 말풍선 넣기
			var mentData = new Tutorial_MentData();
			mentData.type = TutorialMentType.Type_A;
			mentData.ment = "turorial_HallofFame_scenario_text01";
			mentData.naviDatas.Add(new Tutorial_SpineData() { ani_name = "NormalTalk", loop = false });
			mentData.naviDatas.Add(new Tutorial_SpineData() { ani_name = "Idle", loop = true });
			popup.AddMent(mentData);

			mentData = new Tutorial_MentData();
			mentData.type = TutorialMentType.Type_A;
			mentData.ment = "turorial_HallofFame_scenario_text02";
			mentData.naviDatas.Add(new Tutorial_SpineData() { ani_name = "NormalTalk", loop = false });
			mentData.naviDatas.Add(new Tutorial_SpineData() { ani_name = "Idle", loop = true });
			popup.AddMent(mentData);

			popup.AddEnd(); 
		}

		/// <summary>
		/// A three-line scenario followed by AddEnd.
		/// </summary>
		public void TutorialGuide_OF_Tactics()
		{
			var popup = UIManager.Instance.Popup<Tutorial_ScenarioPopup>();
			popup.Open();
			// 말풍선 넣기
			var mentData = new Tutorial_MentData();
			mentData.type = TutorialMentType.Type_A;
			mentData.ment = "tutorial_scenario_League_manage_text01";
			mentData.naviDatas.Add(new Tutorial_SpineData() { ani_name = "NormalTalk", loop = false });
			mentData.naviDatas.Add(new Tutorial_SpineData() { ani_name = "Idle", loop = true });
			popup.AddMent(mentData);

			mentData = new Tutorial_MentData();
			mentData.type = TutorialMentType.Type_A;
			mentData.ment = "tutorial_scenario_League_manage_text02";
			mentData.naviDatas.Add(new Tutorial_SpineData() { ani_name = "NormalTalk", loop = false });
			mentData.naviDatas.Add(new Tutorial_SpineData() { ani_name = "Idle", loop = true });
			popup.AddMent(mentData);

			mentData = new Tutorial_MentData();
			mentData.type = TutorialMentType.Type_A;
			mentData.ment = "tutorial_scenario_League_manage_text03";
			mentData.naviDatas.Add(new Tutorial_SpineData() { ani_name = "NormalTalk", loop = false });
			mentData.naviDatas.Add(new Tutorial_SpineData() { ani_name = "Idle", loop = true });
			popup.AddMent(mentData);


			popup.AddEnd();
		}

		/// <summary>
		/// A three-line scenario followed by AddEnd.
		/// </summary>
		public void TutorialGuide_OF_TeamTraining()
		{
			var popup = UIManager.Instance.Popup<Tutorial_ScenarioPopup>();
			popup.Open();
			// 말풍선 넣기
			var mentData = new Tutorial_MentData();
			mentData.type = TutorialMentType.Type_A;
			mentData.ment = "tutorial_teamTraining_scenario_text01";
			mentData.naviDatas.Add(new Tutorial_SpineData() { ani_name = "NormalTalk", loop = false });
			mentData.naviDatas.Add(new Tutorial_SpineData() { ani_name = "Idle", loop = true });
			popup.AddMent(mentData);

			mentData = new Tutorial_MentData();
			mentData.type = TutorialMentType.Type_A;
			mentData.ment = "tutorial_teamTraining_scenario_text02";
			mentData.naviDatas.Add(new Tutorial_SpineData() { ani_name = "NormalTalk", loop = false });
			mentData.naviDatas.Add(new Tutorial_SpineData() { ani_name = "Idle", loop = true });
			popup.AddMent(mentData);

			mentData = new Tutorial_MentData();
			mentData.type = TutorialMentType.Type_A;
			mentData.ment = "tutorial_teamTraining_scenario_text03";
			mentData.naviDatas.Add(new Tutorial_SpineData() { ani_name = "NormalTalk", loop = false });
			mentData.naviDatas.Add(new Tutorial_SpineData() { ani_name = "Idle", loop = true });
			popup.AddMent(mentData);

			popup.AddEnd();
		}

		#region 2020.08.13. Locker에서 new 텍스트 표현 관련.

		/// <summary>
		/// Kept sorted because IsNewLockerPlayer relies on a binary search.
		/// </summary>
		List<long> currentLokerPlayerIds = new List<long>();
		/// <summary>
		/// The key is per user. When nothing is stored, the current roster is saved, so every
		/// player the user holds at that moment counts as not new.
		/// </summary>
		public void LoadCurrentPlayersPrefs() {
			currentLokerPlayerIds.Clear();
			var prefs = PlayerPrefs.GetString(string.Format("CurrentPlayers_{0}", CommonData.user.authId), string.Empty);
			if (prefs == string.Empty) {
				SaveCurrentPlayersPrefs();
			} else {
				currentLokerPlayerIds = Valvador.LitJson.JsonMapper.ToObject<List<long>>(prefs);
				currentLokerPlayerIds.Sort();
			}
		}

		/// <summary>
		/// Snapshots the current player ids, sorts them, and persists them as JSON under the
		/// per-user key.
		/// </summary>
		public void SaveCurrentPlayersPrefs() {
			currentLokerPlayerIds = CommonData.players.ConvertAll(p => p.id);
			currentLokerPlayerIds.Sort();
			PlayerPrefs.SetString(string.Format("CurrentPlayers_{0}", CommonData.user.authId), Valvador.LitJson.JsonMapper.ToJson(currentLokerPlayerIds));
		}

		/// <summary>
		/// BinarySearch returns a negative value when the id is absent. With [3, 7, 9], id 5 is new
		/// and id 7 is not.
		/// </summary>
		public bool IsNewLockerPlayer(long playerId) {
			return currentLokerPlayerIds.BinarySearch(playerId) < 0;
		}
		#endregion 2020.08.13. Locker에서 new 텍스트 표현 관련.



		/// <summary>
		/// Parse jobs start on worker threads first, so the main-thread LoadInitialData overlaps
		/// with them. The wait then polls once per frame before merging the results and marking the
		/// game data as loaded.
		/// </summary>
		public IEnumerator LoadGameData() {
			var jobs = BeginLoadPlayerOrigin();
			LoadInitialData();
			while (!ParseJob.IsDone(jobs)) {
				yield return null;
			}
			EndLoadPlayerOrigin(jobs);
			OnGameDataLoad();
		}

		public void UnloadInitialData() {
			SingletonMonoBehaviour<TextAssetLoader>.Instance.Unload();
			ResourceLoader.ClearMissingAssetBundles();
		}

		/// <summary>
		/// The text assets load before BuildPhaseSetting reloads, then the game data and finally
		/// the sound table.
		/// </summary>
		public void LoadInitialData() {
			SingletonMonoBehaviour<TextAssetLoader>.Instance.Load();
			BuildPhaseSetting.Load(true);
			SingletonMonoBehaviour<TextAssetLoader>.Instance.LoadGameData();
			SingletonMonoBehaviour<SoundManager>.Instance.LoadSoundTable();
		}

		/// <summary>
		/// One JSON text and its parse outcome. On failure, ex is set and result stays null.
		/// </summary>
		private class ParseJob {
			public string json;
			public PlayerOriginContainer result;
			public Exception ex;
			/// <summary>
			/// Volatile so that the main-thread polling sees the write made on the pool thread.
			/// </summary>
			public volatile bool done;

			/// <summary>
			/// An empty list counts as done.
			/// </summary>
			public static bool IsDone(List<ParseJob> jobs) {
				for (int i = 0, n = jobs.Count; i < n; i++) {
					if (!jobs[i].done) {
						return false;
					}
				}
				return true;
			}

			public void Process() {
				try {
					result = JsonUtility.FromJson<PlayerOriginContainer>(json);
				}
				catch (Exception ex) {
					this.ex = ex;
				}
				finally {
					// Set in finally, so a parse exception still completes the job and the wait
					// cannot hang.
					done = true;
				}
			}
		}

		/// <summary>
		/// Queues the parse on the thread pool and returns at once; the caller polls job.done.
		/// </summary>
		private ParseJob ParsePlayerOrigin(string json) {
			var job = new ParseJob();
			job.json = json;
			ThreadPool.QueueUserWorkItem(param => {
				job.Process();
			});
			return job;
		}

	    /// <summary>
	    /// Creates one job per TextAsset in the playerorigin bundle.
	    /// </summary>
	    private List<ParseJob> BeginLoadPlayerOrigin() {
			var jobs = new List<ParseJob>();
			if (jobs.Count == 0) {
				var asset = SingletonMonoBehaviour<ResourceLoader>.Instance.LoadAssetBundle("playerorigin");
				var texts = asset.LoadAllAssets<TextAsset>();
				foreach (var text in texts) {
					jobs.Add(ParsePlayerOrigin(text.text));
				}
			}
			return jobs;
		}

		/// <summary>
		/// Failed jobs are logged and skipped. Ids that repeat across jobs overwrite earlier
		/// entries, so with two assets that both contain id 42 the later job's entry wins. The
		/// merged dictionary replaces CommonData.playerOrigins entirely.
		/// </summary>
		private void EndLoadPlayerOrigin(List<ParseJob> jobs) {
			var playerOrigins = new Dictionary<long, PlayerOrigin>();
			foreach (var job in jobs) {
				if (job.ex != null) {
					Debug.LogException(job.ex);
					continue;
				}
				job.result.playerOrigins.ForEach(p => {
						playerOrigins[p.playerOriginId] = p;
					});
			}
			CommonData.playerOrigins = playerOrigins;
			Debug.LogFormat("PlayerOrigin Count={0}", CommonData.playerOrigins.Count);
		}
	}
}
