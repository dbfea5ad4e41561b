/*
 * Drives the download screen that runs before entering the game. Show logs out the synced
 * services, shows the layer and starts the Init coroutine. Init fetches server settings and the
 * asset manifest, then downloads changed bundles: inline when the total is at or below 1048576,
 * otherwise through a DownloadPopup. It then loads game data and parses player-origin JSON on
 * thread-pool workers. Init records each stage in an InitStatusCodes value so its finally block
 * can show the error for whichever stage it stopped in, and closing that message restarts Init
 * through Retry. Meanwhile a coroutine cycles CDN tip images every fDelay seconds while the layer
 * is enabled.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using Valvador;
using UnityEngine;

namespace BRIDEREN
{
    public class DownloadView : UIView
    {
        /// <summary>
        /// Stages Init passes through in order. The last stage reached when Init exits picks the
        /// failure message, and Done and Error map to no message at all.
        /// </summary>
        private enum InitStatusCodes
        {
            ToyEnter = 0,
            InitSetting,
            GetInit,
            Download,
            LoadData,
            Done,
            Error
        }

        public string[] tipImages;
        /// <summary>
        /// Seconds TipRotate waits between automatic tip changes.
        /// </summary>
        public float fDelay = 30.0f;
        /// <summary>
        /// Limit on the summed fileSize of pending bundles, equal to 1024 * 1024. At or below it
        /// Init downloads inline; above it the user goes through a DownloadPopup.
        /// </summary>
        private const int donwloadNoticeFileSize = 1048576;

        /// <summary>
        /// Index into tipImages of the tip on screen; SetTip keeps it in range.
        /// </summary>
        private int tipNum;
        /// <summary>
        /// Handle of the running TipRotate coroutine, or null while rotation is stopped.
        /// </summary>
        private Coroutine coroutine;

        /// <summary>
        /// Parses one player-origin JSON text off the main thread. The main thread polls done, then
        /// reads either result or ex.
        /// </summary>
        public class ParseJob
        {
            public string json;
            public PlayerOriginContainer result;
            public Exception ex;
            /// <summary>
            /// volatile so the main-thread poll sees the flag written on the worker thread after
            /// result or ex has been set.
            /// </summary>
            public volatile bool done = false;

            /// <summary>
            /// Returns true once every job has finished, and also for an empty list.
            /// </summary>
            public static bool IsDone(List<ParseJob> jobs)
            {
                int count = jobs.Count;
                for (int i = 0; i < count; i++)
                {
                    if (!jobs[i].done)
                        return false;
                }

                return true;
            }

            /// <summary>
            /// Runs on a thread-pool thread. A parse exception is stored in ex instead of escaping
            /// the worker. done is set in finally so that waiters stop polling after success and
            /// failure alike.
            /// </summary>
            public void Process()
            {
                try
                {
                    result = JsonUtility.FromJson<PlayerOriginContainer>(json);
                }
                catch (Exception e)
                {
                    ex = e;
                }
                finally
                {
                    done = true;
                }
            }
        }

        /// <summary>
        /// One-time wiring of the tip arrows, version label, SDK initialisation and gacha practice
        /// button. A manual Prev/Next press also stops automatic rotation, which starts again only
        /// when OnEnableLayer runs.
        /// </summary>
        protected override void OnFirstShow()
        {
            EventDelegate.Set(Find<UIButton>("Tip/Prev").onClick, () =>
            {
                SetTip(tipNum - 1);
                TipRotateEnd();
            });

            EventDelegate.Set(Find<UIButton>("Tip/Next").onClick, () =>
            {
                SetTip(tipNum + 1);
                TipRotateEnd();
            });

            NGUIUtils.Text(Find<UILabel>("Version"), "Ver {0}", BuildPhaseSetting.Instance.appVersion);

            SdkManager.Instance.InitializeSdk();

            EventDelegate.Add(Find<UIButton>("GachaBtn").onClick, OnClick_GachaBtn);
        }

        protected override void OnShow()
        {
        }

        /// <summary>
        /// Automatic tip rotation runs only while the layer is enabled; OnDisableLayer stops it.
        /// </summary>
        protected override void OnEnableLayer()
        {
            TipRotateStart();
        }

        protected override void OnDisableLayer()
        {
            TipRotateEnd();
        }

        private void TipRotateStart()
        {
            coroutine = StartCoroutine(TipRotate());
        }

        private void TipRotateEnd()
        {
            if (coroutine != null)
            {
                StopCoroutine(coroutine);
                coroutine = null;
            }
        }

        /// <summary>
        /// Ends at once if there is no Tip object. While Tip is inactive it waits one frame at a
        /// time without counting the delay. Once Tip is active it waits fDelay seconds and then
        /// advances one tip.
        /// </summary>
        private IEnumerator TipRotate()
        {
            var tip = Find("Tip");

            if (tip == null)
                yield break;

            while (true)
            {
                if (!tip.activeInHierarchy)
                {
                    yield return null;
                    continue;
                }

                yield return new WaitForSeconds(fDelay);

                SetTip(tipNum + 1);
            }
        }

        /// <summary>
        /// Entry point of the screen. Init is started by name because Unity's
        /// StopCoroutine(string), used in Retry, only stops coroutines that were started with a
        /// string.
        /// </summary>
        public void Show()
        {
            SoundManager.Instance.PlayBgm(BgmKey, false);

            TickerClient.Instance.OnLogout();
            UserSync.Instance.OnLogout();
            SingletonMonoBehaviour<UserSync>.DestroySingleton();

            // Stops the device from dimming or sleeping while this screen runs.
            Screen.sleepTimeout = SleepTimeout.NeverSleep;

            ShowLayer();

            StartCoroutine("Init");
        }

        /// <summary>
        /// Restarts Init from its first stage. It is called when the error message closes and from
        /// the PostInit callback.
        /// </summary>
        public void Retry()
        {
            StopCoroutine("Init");
            StartCoroutine("Init");
        }

        /// <summary>
        /// Wraps the index at both ends: with three images, -1 becomes 2 and 3 becomes 0. The
        /// chosen image is then loaded from the CDN download_tip folder into Tip/Texture.
        /// </summary>
        private void SetTip(int num)
        {
            if (num < 0)
                num = tipImages.Length - 1;
            else if (num >= tipImages.Length)
                num = 0;

            tipNum = num;
            var imageUrl = string.Format("{0}/download_tip/{1}",
                BuildPhaseSetting.Instance.cdnUrl, tipImages[tipNum]);
            NGUIUtils.Load(Find<UITexture>("Tip/Texture"), imageUrl, true);
        }

        /// <summary>
        /// Ends with no popup only after reaching Done. Any yield break or exception leaves
        /// initCode at the current stage, and the finally block shows that stage's message.
        /// </summary>
        private IEnumerator Init()
        {
            UILabel progressCount = Find<UILabel>("Progress/Count");
            InitStatusCodes initCode = InitStatusCodes.ToyEnter;
            ServerSetting serverSetting;
            HttpRequest req;

            // An exception thrown in this try still runs the finally block, so a crash at any
            // stage shows the matching message.
            try
            {
                if (!string.IsNullOrEmpty(BuildPhaseSetting.Instance.InitUrl))
                {
                    using (var www = new WWW(BuildPhaseSetting.Instance.InitUrl))
                    {
                        yield return www;
                        serverSetting = JsonUtility.FromJson<ServerSetting>(www.text);
                    }
                    initCode = InitStatusCodes.InitSetting;
                    BuildPhaseSetting.Instance.Apply(serverSetting);
                }

                // The session header starts empty and is replaced with the manifest's asset hash
                // once PostInit answers.
                HttpApi.InitSessionHeader(string.Empty);

                initCode = InitStatusCodes.GetInit;

                AssetInfo assetInfo;
                using (req = HttpApi.PostInit(r =>
                {
                    Retry();
                }))
                {
                    while (!req.State.IsFinal())
                        yield return null;

                    // A failed request leaves initCode at GetInit, so the message gets cause03.
                    if (!req.ResultState.IsOK())
                        yield break;

                    assetInfo = HttpApiUtils.GetResponse<AppPackageInfo>(req).assetInfo;
                }

                initCode = InitStatusCodes.Download;
                HttpApi.InitSessionHeader(assetInfo.assetHash);

                NPBUIManager.Instance.UnloadInitialData();
                // Sorts the manifest by ascending fileSize before the pending list is collected
                // from it.
                assetInfo.assets.Sort((x, y) => x.fileSize.CompareTo(y.fileSize));
                var download = SingletonMonoBehaviour<AssetBundleDownloader>.Instance.CollectDownload(
                    assetInfo.assets);
                // Example: pending sizes 600000 and 500000 sum to 1100000, which is above 1048576,
                // so the popup branch runs. An empty pending list takes the inline branch.
                long fileSize = 0;
                download.ForEach(d =>
                {
                    fileSize += d.fileSize;
                });

                if (download.Count == 0 || fileSize <= donwloadNoticeFileSize)
                {
                    SingletonMonoBehaviour<AssetBundleDownloader>.Instance.Download(download);
                    while (SingletonMonoBehaviour<AssetBundleDownloader>.Instance.IsDownloading)
                    {
                        // Shows Downloaded/TotalDownload each frame until the downloader stops.
                        progressCount.Text("{0}/{1}",
                            SingletonMonoBehaviour<AssetBundleDownloader>.Instance.Downloaded,
                            SingletonMonoBehaviour<AssetBundleDownloader>.Instance.TotalDownload);
                        yield return null;
                    }
                }
                else
                {
                    // The popup gets no completion callback. Init only waits for it to close and
                    // then checks the downloader state itself.
                    var p = NPBUIManager.Instance.Popup<DownloadPopup>();
                    p.Open(assetInfo, null);
                    while (p.IsOpen)
                        yield return null;
                }

                // Any state other than Complete ends Init at the Download stage. The message then
                // names the asset of the first recorded downloader exception, if that exception
                // has one.
                if (SingletonMonoBehaviour<AssetBundleDownloader>.Instance.State !=
                    AssetBundleDownloader.States.Complete)
                    yield break;

                // 문서 조회
                DocumentListViewPopup documentListViewPopup = NPBUIManager.Instance.Popup<DocumentListViewPopup>();
                documentListViewPopup.OpenWithOnlyNotice();

                initCode = InitStatusCodes.LoadData;

                LoadInitialData();

                // Parsing runs on worker threads. The coroutine yields each frame until all jobs
                // report done, then merges the results on the main thread.
                var jobs = BeginLoadPlayerOrigin();
                while (!ParseJob.IsDone(jobs))
                    yield return null;
                EndLoadPlayerOrigin(jobs);

                progressCount.Text("100%");
                initCode = InitStatusCodes.Done;
            }
            finally
            {
                // msgKey stays null for Done, so a successful run ends without a popup.
                string msgKey = null;
                string cause = null;
                switch (initCode)
                {
                    case InitStatusCodes.ToyEnter:
                        msgKey = "warning_message_text05";
                        break;
                    case InitStatusCodes.InitSetting:
                        msgKey = "warning_message_text06";
                        cause = Localization.Get("warning_message_cause02");
                        break;
                    case InitStatusCodes.GetInit:
                        msgKey = "warning_message_text06";
                        cause = Localization.Get("warning_message_cause03");
                        break;
                    case InitStatusCodes.Download:
                        msgKey = "warning_message_text06";
                        if (SingletonMonoBehaviour<AssetBundleDownloader>.Instance.Exceptions.Count > 0 &&
                            SingletonMonoBehaviour<AssetBundleDownloader>.Instance.Exceptions[0].info != null)
                            cause = string.Format(Localization.Get("warning_message_cause05"),
                                SingletonMonoBehaviour<AssetBundleDownloader>.Instance.Exceptions[0].info.Name);
                        break;
                    case InitStatusCodes.LoadData:
                        msgKey = "warning_message_text06";
                        cause = Localization.Get("warning_message_cause04");
                        break;
                }

                if (!string.IsNullOrEmpty(msgKey))
                {
                    string msg = Localization.Get(msgKey);
                    if (!string.IsNullOrEmpty(cause))
                        msg = msg + "\n\n" + cause;

                    PopupState popup = NPBUIManager.Instance.MessagePopup.Open(msg, true, false, string.Empty,
                        string.Empty);
                    // Closing the message restarts Init, so a failed stage is retried from the
                    // start.
                    popup.OnClose = p => { Retry(); };
                }
            }
        }

        private void UnloadInitialData()
        {
            SingletonMonoBehaviour<TextAssetLoader>.Instance.Unload();
            ResourceLoader.ClearMissingAssetBundles();
        }

        /// <summary>
        /// Called by Init only after the downloader reports Complete.
        /// </summary>
        private void LoadInitialData()
        {
            SingletonMonoBehaviour<TextAssetLoader>.Instance.Load();
            BuildPhaseSetting.Load(true);
            SingletonMonoBehaviour<TextAssetLoader>.Instance.LoadGameData();
            SingletonMonoBehaviour<SoundManager>.Instance.LoadSoundTable();
        }

        /// <summary>
        /// Queues the parse on the thread pool and returns the job at once. Callers must wait for
        /// done before reading result or ex.
        /// </summary>
        private ParseJob ParsePlayerOrigin(string json)
        {
            var job = new ParseJob();
            job.json = json;
            ThreadPool.QueueUserWorkItem(
                param =>
                {
                    job.Process();
                }
            );
            return job;
        }

        /// <summary>
        /// Creates one ParseJob for each TextAsset in the playerorigin bundle, all queued together.
        /// </summary>
        private List<ParseJob> BeginLoadPlayerOrigin()
        {
            var list = new List<ParseJob>();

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
        /// Builds a new map keyed by playerOriginId and replaces CommonData.playerOrigins with it.
        /// Failed jobs are logged and skipped. Where two files share an id, the later job in the
        /// list wins: id 7 in jobs 0 and 2 keeps job 2's entry.
        /// </summary>
        private void EndLoadPlayerOrigin(List<ParseJob> jobs)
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

        /// <summary>
        /// OK on the confirmation opens GachaPracticeCardOpenPopup; no handler is set for Cancel.
        /// </summary>
        private void OnClick_GachaBtn()
        {
            // 가챠 튜토리얼 페이크팝업
            PopupState popupState = NPBUIManager.Instance.MessagePopup.Open("testgacha_popup_text01",
                PopupResults.OK | PopupResults.Cancel,
                "testgacha_popup_title",
                string.Empty);
            popupState.OnOK = delegate (PopupState p)
            {
                GachaPracticeCardOpenPopup.Open();
            };
        }

        /// <summary>
        /// Escape or back on this screen quits the application.
        /// </summary>
        internal override void OnEscapePressed()
        {
            NPBUIManager.Instance.ApplicationQuit();
        }
    }
}
