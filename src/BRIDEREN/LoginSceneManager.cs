/*
 * Runs the login scene from server check through to the first game screen. Initialize starts
 * CheckGameServer, which fetches server settings and the asset manifest, initialises the SDK and
 * downloads only the textasset and playerorigin bundles. If that run ends without success,
 * CheckMaintenance shows either a maintenance popup or a retry popup. Retry reruns
 * CheckGameServer, and after three retries the only choice left is to quit. After login, new users
 * pass through team creation first, then both kinds of user run DownloadAsset for the remaining
 * bundles and finish in DownloadComplete. DownloadComplete either plays the tutorial scenario and
 * starts the tutorial match or syncs and goes home. The assetInfo field, set by CheckGameServer,
 * feeds every download step.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Valvador;

namespace BRIDEREN
{
    public class LoginSceneManager : MonoBehaviour
    {
        /// <summary>
        /// Set by Initialize to the manager most recently initialised.
        /// </summary>
        public static LoginSceneManager instance = null;

        /// <summary>
        /// Manifest returned by PostAssetInfo. DownloadTextAsset waits for it and DownloadAsset
        /// dereferences it, so it must be set before login completes.
        /// </summary>
        AssetInfo assetInfo;

        LoginView loginView;
        /// <summary>
        /// Stays null for returning users. DownloadAsset uses it to hide team creation before the
        /// download popup opens.
        /// </summary>
        TeamCreationView teamCreationView = null;

        /// <summary>
        /// True for a new user; it decides which branch DownloadComplete takes.
        /// </summary>
        bool isTutorial = false;

        /// <summary>
        /// Number of retry popups shown so far. At 3, the popup offers to end the app instead.
        /// </summary>
        int checkGameServerErrorCount;

        /// <summary>
        /// Summed pending size above which DownloadAsset hands off to DownloadPopup instead of
        /// downloading inline.
        /// </summary>
        private const int downloadNoticeFileSize = 1 * 1024 * 1024;

        private enum LoginState
        {
            LOGIN,
            TEAM_CREATION_TUTORIAL,
            DOWNLOAD
        }

        /// <summary>
        /// Must run before the coroutines, since it sets the view they all use. It also resets the
        /// retry count.
        /// </summary>
        public void Initialize(LoginView view)
        {
            instance = this;
            loginView = view;

            checkGameServerErrorCount = 0;

            StartCoroutine("CheckGameServer");
        }

        /// <summary>
        /// Subscribed only while CheckGameServer runs, so requests opened there skip the shared
        /// error handler and this class decides what happens on failure.
        /// </summary>
        private void OpenRequestHandler(HttpRequest sender)
        {
            HttpApiUtils.DisableErrorHandler(sender);
        }

        /// <summary>
        /// Success sets isComplete. An HTTP failure that returns a parsable ErrorResult also counts
        /// as complete, so no maintenance check follows. A transport error, a failure without
        /// ErrorResult or an incomplete text download sets isFail, and an exception leaves both
        /// flags false. In all of those cases the finally block starts CheckMaintenance.
        /// </summary>
        IEnumerator CheckGameServer()
        {
            bool isFail = false;
            bool isComplete = false;

            try
            {
                loginView.Loading = true;

                if (!string.IsNullOrEmpty(BuildPhaseSetting.Instance.InitUrl))
                {
                    ServerSetting serverSetting = null;

                    using (WWW www = new WWW(BuildPhaseSetting.Instance.InitUrl))
                    {
                        yield return www;

                        if (!string.IsNullOrEmpty(www.error))
                        {
                            isFail = true;
                            yield break;
                        }

                        serverSetting = Valvador.LitJson.JsonMapper.ToObject<ServerSetting>(www.text);
                    }

                    BuildPhaseSetting.Instance.Apply(serverSetting);
                }

                HttpApi.InitSessionHeader(string.Empty);

                // Paired with the unsubscribe in finally, so the handler is removed on every exit
                // path.
                HttpRequestFactory.OnOpenRequest += OpenRequestHandler;

                using (HttpRequest req = HttpApi.PostAssetInfo())
                {
                    while (!req.State.IsFinal())
                        yield return null;

                    if (!req.ResultState.IsOK())
                    {
                        ErrorResult errorResult = HttpApiUtils.GetErrorResult(req);

                        if (errorResult != null)
                        {
                            isComplete = true;
                            yield break;
                        }
                        else
                        {
                            isFail = true;
                            yield break;
                        }
                    }

                    assetInfo = HttpApiUtils.GetResponse<AssetInfo>(req);
                    // Requests after this carry the manifest's asset hash in the session header.
                    HttpApi.InitSessionHeader(assetInfo.assetHash);
                }

                InitializeSdk();

                // Waits for the text download and game-data load, then judges success from the
                // downloader's final state.
                yield return DownloadTextAsset();

                if (SingletonMonoBehaviour<AssetBundleDownloader>.Instance.State != AssetBundleDownloader.States.Complete)
                {
                    isFail = true;
                    yield break;
                }

                isComplete = true;
            }
            finally
            {
                loginView.Loading = false;
                HttpRequestFactory.OnOpenRequest -= OpenRequestHandler;

                // Same as !isComplete, because each path that sets isFail leaves isComplete false.
                if( isFail || !isComplete )
                    StartCoroutine("CheckMaintenance");
            }
        }

        /// <summary>
        /// The check counts as failed when there is no maintenanceCheckUrl or on a transport error.
        /// Only a response with isMaintenance true leads to the maintenance popup; every other
        /// outcome shows the retry popup.
        /// </summary>
        IEnumerator CheckMaintenance()
        {
            bool inMaintenance = false;
            bool isFail = false;

            try
            {
                loginView.Loading = true;

                if (!string.IsNullOrEmpty(BuildPhaseSetting.Instance.maintenanceCheckUrl))
                {
                    using (WWW www = new WWW(BuildPhaseSetting.Instance.maintenanceCheckUrl))
                    {
                        yield return www;

                        if (!string.IsNullOrEmpty(www.error))
                        {
                            isFail = true;
                            yield break;
                        }

                        MaintenanceResult result = Valvador.LitJson.JsonMapper.ToObject<MaintenanceResult>(www.text);
                        inMaintenance = result.isMaintenance;
                    }
                }
                else
                {
                    isFail = true;
                }
            }
            finally
            {
                loginView.Loading = false;
                if (isFail)
                {
                    ShowRetryMessagePopup();
                }
                else if (inMaintenance)
                {
                    MaintenancePopup p = NPBUIManager.Instance.Popup<MaintenancePopup>();
                    p.Open("warning_message_text02");
                }
                else
                {
                    ShowRetryMessagePopup();
                }
            }
        }

        /// <summary>
        /// Trace: the first failure shows Retry with the count at 0 and raises it to 1, and the
        /// second and third do the same until it reaches 3. The fourth shows the end button and
        /// quits when closed. Only Initialize resets the count.
        /// </summary>
        void ShowRetryMessagePopup()
        {
            if (checkGameServerErrorCount == 3)
            {
                PopupState state = UIManager.Instance.Popup<MessagePopup>().Open(
                    Localization.Get("warning_message_text01"),
                    false,
                    false,
                    string.Empty,
                    Localization.Get("common_button_end"));
                state.OnClose = p =>
                {
                    Application.Quit();
                };
            }
            else
            {
                PopupState state = UIManager.Instance.Popup<MessagePopup>().Open(
                    Localization.Get("warning_message_text01"),
                    false,
                    false,
                    string.Empty,
                    Localization.Get("common_button_retry"));
                state.OnClose = p =>
                {
                    StartCoroutine("CheckGameServer");
                };
                checkGameServerErrorCount++;
            }
        }

        /// <summary>
        /// The auth-change listener is registered before InitializeSdk. The current login type is
        /// then passed to the view once, so the view shows it even if no change event fires.
        /// </summary>
        void InitializeSdk()
        {
            // TJ 이니셜라이즈&로그인
            SdkManager.Instance.SetAuthChangeListener(loginView.UpdateAuthState);
            SdkManager.Instance.InitializeSdk();
            SdkManager.LoginType curLoginType = SdkManager.Instance.GetLoginTypeState();
            loginView.UpdateAuthState(curLoginType);
            SdkManager.Instance.InitializePush();
        }

        /// <summary>
        /// Waits until assetInfo is set; it already is when called from CheckGameServer. The
        /// download uses a copy of the manifest filtered to the textasset and playerorigin bundles,
        /// with textasset kept in memory, which leaves assetInfo.assets whole for DownloadAsset.
        /// Game data loads only when the download completes; a failure is just logged and left to
        /// the caller's state check.
        /// </summary>
        IEnumerator DownloadTextAsset()
        {
            while (assetInfo == null)
            {
                yield return null;
            }

            NPBUIManager.Instance.UnloadInitialData();


            List<string> inMemoryBundles = new List<string>();
            inMemoryBundles.Add("textasset");

            AssetInfo textAssetInfo = new AssetInfo();
            textAssetInfo.assetHash = assetInfo.assetHash;
            textAssetInfo.assets = new List<Asset>(assetInfo.assets);
            textAssetInfo.assets.RemoveAll(m => m.bundleName != "textasset" && m.bundleName != "playerorigin");

            SingletonMonoBehaviour<AssetBundleDownloader>.Instance.Download(textAssetInfo.assets, inMemoryBundles);
            while (SingletonMonoBehaviour<AssetBundleDownloader>.Instance.IsDownloading)
            {
                yield return null;
            }

            if (SingletonMonoBehaviour<AssetBundleDownloader>.Instance.State == AssetBundleDownloader.States.Complete)
            {
                yield return NPBUIManager.Instance.LoadGameData();
            }
            else
            {
                Debug.LogError("CheckDownload : download fail");
            }
        }


        /// <summary>
        /// New users see TeamCreationView first, which reports back through TeamCreationEnd.
        /// Returning users go straight to DownloadAsset.
        /// </summary>
        public void LoginSuccess(bool isNewUser)
        {
            isTutorial = isNewUser;

            // 팀생성 화면 최초호출
            if (isNewUser)
            {
                UIManager.Instance.View<TeamCreationView>().Show();
            }
            else
            {
                StartCoroutine("DownloadAsset");
            }
        }

        public void TeamCreationEnd(TeamCreationView teamCreationView)
        {
            this.teamCreationView = teamCreationView;
            StartCoroutine("DownloadAsset");
        }

        /// <summary>
        /// If nothing is pending, or the pending sizes sum to zero, it completes at once, and so
        /// does a lone pending textasset bundle. Above the limit, team creation is hidden and
        /// DownloadPopup calls DownloadComplete itself. At or below it, the whole manifest
        /// downloads inline behind the loading overlay and game data is then loaded. A failed
        /// inline download offers a retry that reruns this coroutine.
        /// </summary>
        public IEnumerator DownloadAsset()
        {
            List<string> inMemoryBundles = new List<string>();
            inMemoryBundles.Add("textasset");

            // Example: pending sizes 300000 and 900000 sum to 1200000, which is above 1048576, so
            // the popup path runs. 300000 and 500000 sum to 800000 and download inline.
            assetInfo.assets.Sort((x, y) => x.fileSize.CompareTo(y.fileSize));
            List<Asset> download = SingletonMonoBehaviour<AssetBundleDownloader>.Instance.CollectDownload(
                assetInfo.assets, inMemoryBundles);
            long fileSize = 0;
            download.ForEach(d => { fileSize += d.fileSize; });

            if (download.Count > 0 && fileSize > 0)
            {
                if ((download.Count == 1) && (download[0].bundleName == "textasset"))
                {
                    DownloadComplete();
                }
                else
                {
                    NPBUIManager.Instance.UnloadInitialData();

                    if (fileSize > downloadNoticeFileSize)
                    {
                        if (teamCreationView != null)
                        {
                            teamCreationView.gameObject.SetActive(false);
                        }
                        NPBUIManager.Instance.Popup<DownloadPopup>().Open(assetInfo, DownloadComplete);
                    }
                    else
                    {
                        UIManager.Instance.CurrentView.Loading = true;
                        // Passes assetInfo.assets, the full manifest, with textasset held in
                        // memory.
                        SingletonMonoBehaviour<AssetBundleDownloader>.Instance.Download(assetInfo.assets,
                            inMemoryBundles);
                        while (SingletonMonoBehaviour<AssetBundleDownloader>.Instance.IsDownloading)
                        {
                            yield return null;
                        }
                        UIManager.Instance.CurrentView.Loading = false;

                        if (SingletonMonoBehaviour<AssetBundleDownloader>.Instance.State ==
                            AssetBundleDownloader.States.Complete)
                        {
                            yield return NPBUIManager.Instance.LoadGameData();
                            DownloadComplete();
                        }
                        else
                        {
                            Debug.LogError("CheckDownload : download fail");
                            PopupState state = UIManager.Instance.Popup<MessagePopup>().Open(
                                Localization.Get("warning_message_text01"),
                                false,
                                false,
                                string.Empty,
                                Localization.Get("common_button_retry"));
                            state.OnClose = p =>
                            {
                                StartCoroutine("DownloadAsset");
                            };
                        }
                    }
                }
            }
            else
            {
                DownloadComplete();
            }
            // Clears the overlay on every path that reaches the end, including paths that never
            // set it.
            UIManager.Instance.CurrentView.Loading = false;
        }

        /// <summary>
        /// For new users it queues three scenario lines, each playing NormalTalk once and then
        /// looping Idle. It closes the sequence with AddEnd and starts LoadIngameTutorialData,
        /// which waits for the popup to close. Returning users go through NPBUIManager.SyncAll and
        /// then go home.
        /// </summary>
        void DownloadComplete()
        {
            if (isTutorial)
            {
                Tutorial_ScenarioPopup tutorialScenarioPopup = UIManager.Instance.Popup<Tutorial_ScenarioPopup>();

                tutorialScenarioPopup.Open();

                Tutorial_MentData bosuk_tutorialMent = new Tutorial_MentData();
                bosuk_tutorialMent.type = TutorialMentType.Type_A;
                bosuk_tutorialMent.ment = "tutorial_scenario_teamCreate_text06";
                bosuk_tutorialMent.naviDatas.Add(new Tutorial_SpineData() {ani_name = "NormalTalk", loop = false});
                bosuk_tutorialMent.naviDatas.Add(new Tutorial_SpineData() {ani_name = "Idle", loop = true});
                tutorialScenarioPopup.AddMent(bosuk_tutorialMent, false, null, null, null);

                Tutorial_MentData tutorialMent = new Tutorial_MentData();
                tutorialMent.type = TutorialMentType.Type_A;
                tutorialMent.ment = "tutorial_scenario_teamCreate_text07";
                tutorialMent.naviDatas.Add(new Tutorial_SpineData() {ani_name = "NormalTalk", loop = false});
                tutorialMent.naviDatas.Add(new Tutorial_SpineData() {ani_name = "Idle", loop = true});
                tutorialScenarioPopup.AddMent(tutorialMent, false, null, null, null);

                Tutorial_MentData base_tutorialMent = new Tutorial_MentData();
                base_tutorialMent.type = TutorialMentType.Type_A;
                base_tutorialMent.ment = "tutorial_scenario_teamCreate_text08";
                base_tutorialMent.naviDatas.Add(new Tutorial_SpineData() {ani_name = "NormalTalk", loop = false});
                base_tutorialMent.naviDatas.Add(new Tutorial_SpineData() {ani_name = "Idle", loop = true});
                tutorialScenarioPopup.AddMent(base_tutorialMent, false, null, null, null);


                tutorialScenarioPopup.AddEnd();
                StartCoroutine("LoadIngameTutorialData");
            }
            else
            {
                StartCoroutine(NPBUIManager.SyncAll(loginView, NPBUIManager.Instance.GoToHome));
            }
        }

        /// <summary>
        /// Polls until the scenario popup is gone before requesting the tutorial match. A failed
        /// request goes home instead. A successful one loads LoadingScene with a Tutorial start
        /// parameter aimed at GamePlayView. finally clears the overlay on every exit.
        /// </summary>
        IEnumerator LoadIngameTutorialData()
        {
            while (Tutorial_ScenarioPopup.IsActive)
            {
                yield return null;
            }

            try
            {
                UIManager.Instance.CurrentView.Loading = true;
                using (HttpRequest req = HttpApi.PostIngameTutorial())
                {
                    while (!req.State.IsFinal())
                        yield return null;

                    if (!req.ResultState.IsOK())
                    {
                        NPBUIManager.Instance.GoToHome();
                        yield break;
                    }

                    SimpleIngame simpleIngame = HttpApiUtils.GetResponse<SimpleIngame>(req);

                    GameStartDataParam startParam = new GameStartDataParam();
                    startParam.playType = GamePlayingType.Tutorial;
                    startParam.simpleIngame = simpleIngame;
                    startParam.viewName = "GamePlayView";
                    UIManager.Instance.LoadLevel("LoadingScene", startParam);
                }
            }
            finally
            {
                UIManager.Instance.CurrentView.Loading = false;
            }
        }

        /// <summary>
        /// Reuses DownloadView.ParseJob: the job is queued on the thread pool and returned at once,
        /// so callers must wait for done before reading result or ex.
        /// </summary>
        private DownloadView.ParseJob ParsePlayerOrigin(string json)
        {
            var job = new DownloadView.ParseJob();
            job.json = json;
            System.Threading.ThreadPool.QueueUserWorkItem(
                param =>
                {
                    job.Process();
                }
            );
            return job;
        }

        /// <summary>
        /// Creates one queued job for each TextAsset in the playerorigin bundle.
        /// </summary>
        private List<DownloadView.ParseJob> BeginLoadPlayerOrigin()
        {
            var list = new List<DownloadView.ParseJob>();

            if (list.Count == 0)
            {
                var assets = SingletonMonoBehaviour<ResourceLoader>.Instance.LoadAssetBundle("playerorigin");
                foreach (var playerOriginAsset in assets.LoadAllAssets<TextAsset>())
                {
                    list.Add(ParsePlayerOrigin(playerOriginAsset.text));
                }
            }

            return list;
        }

        /// <summary>
        /// Merges results into a new map keyed by playerOriginId, with later jobs overwriting
        /// earlier ones for the same id. Failed jobs are logged and skipped, and the map replaces
        /// CommonData.playerOrigins.
        /// </summary>
        private void EndLoadPlayerOrigin(List<DownloadView.ParseJob> jobs)
        {
            var playerOrigins = new Dictionary<long, PlayerOrigin>();
            foreach (var parseJob in jobs)
            {
                if (parseJob.ex != null)
                {
                    Debug.LogException(parseJob.ex);
                    continue;
                }

                parseJob.result.playerOrigins.ForEach(p => playerOrigins[p.playerOriginId] = p);
            }

            CommonData.playerOrigins = playerOrigins;
            Debug.LogFormat("PlayerOrigin Count={0}", CommonData.playerOrigins.Count);
        }
    }
}
