/*
 * Download screen that checks which asset bundles are pending, asks for confirmation with the
 * size, then downloads them and loads game data. Open stores the asset info and callback and runs
 * the same check the download button uses. Confirming in DownloadNoticePopup starts the Init
 * coroutine by name, so Retry can stop and restart it by name. While the download runs, a tip
 * image rotates on a timer and can also be stepped with Prev/Next. Escape quits the application
 * rather than closing the popup.
 */
using Valvador;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace BRIDEREN {
    public class DownloadPopup : NGUIPopup {
        //--------------------------------------------------------------------------
        private enum InitStatusCodes {
            InitSetting,
            GetInit,
            Download,
            LoadData,
            Done,
            Error
        }

        //--------------------------------------------------------------------------
        public string[] tipImages;

        /// <summary>
        /// Seconds each tip stays on screen before TipRotate advances to the next one.
        /// </summary>
        public float fDelay = 30.0f;

        /// <summary>
        /// Index into tipImages of the tip now shown; SetTip keeps it in range.
        /// </summary>
        private int tipNum;

        AssetInfo assetInfo;
        System.Action onDownloadComplete;
        /// <summary>
        /// Handle of the running TipRotate, so TipRotateEnd can stop it; null when none runs.
        /// </summary>
        Coroutine coroutine;

        protected override void OnFirstShow() {
            // Manual paging stops the automatic rotation until the layer is enabled again.
            EventDelegate.Set(Find<UIButton>("Info/Tip/Prev").onClick, () => {
                SetTip(tipNum - 1);
                TipRotateEnd();
            });
            EventDelegate.Set(Find<UIButton>("Info/Tip/Next").onClick, () => {
                SetTip(tipNum + 1);
                TipRotateEnd();
            });
            EventDelegate.Add(Find<UIButton>("Info/GachaBtn").onClick, OnClick_GachaBtn);
            EventDelegate.Add(Find<UIButton>("Info/PlugBtn").onClick, OnClick_PlugBtn);
            EventDelegate.Add(Find<UIButton>("Info/DownloadBtn").onClick, OnClick_DownloadBtn);
        }

        protected override void OnShow() {
            Find("Info/Tip").SetActive(true);
            Find("Info/Download").SetActive(false);

            SetTip(0);
        }

        protected override void OnEnableLayer() {
            TipRotateStart();
        }

        protected override void OnDisableLayer() {
            TipRotateEnd();
        }

        // Custom
        public void Open(AssetInfo info, System.Action downloadComplete) {
            this.assetInfo = info;
            this.onDownloadComplete = downloadComplete;
            ShowPopup();
            // Runs the size check at once. If nothing is pending, no notice appears and Init never
            // starts.
            OnClick_DownloadBtn();
        }

        // 재시도
        public void Retry() {
            // Unity stops a coroutine started with a string only through the same string, so Init
            // must always be started by name.
            StopCoroutine("Init");
            StartCoroutine("Init");
        }

        /// <summary>
        /// Downloads the bundles of assetInfo, the in-memory text bundle aside, as the small-download
        /// path of LoginSceneManager.DownloadAsset does; a complete download loads the game data,
        /// hands on to onDownloadComplete and closes the popup, a failed one waits for Retry.
        /// </summary>
        IEnumerator Init() {
            List<string> inMemoryBundles = new List<string>();
            inMemoryBundles.Add("textasset");
            Find("Info/Download").SetActive(true);
            var downloader = SingletonMonoBehaviour<AssetBundleDownloader>.Instance;
            downloader.Download(assetInfo.assets, inMemoryBundles);
            while (downloader.IsDownloading) {
                yield return null;
            }
            // On failure a retry message opens; closing it calls Retry, which restarts Init from
            // the beginning.
            if (downloader.State != AssetBundleDownloader.States.Complete) {
                Debug.LogError("DownloadPopup : download fail");
                UIManager.Instance.Popup<MessagePopup>().Open(Localization.Get("warning_message_text01"), false, false,
                    string.Empty, Localization.Get("common_button_retry")).OnClose = p => Retry();
                yield break;
            }
            // Game data is loaded before the popup closes, and the callback runs only after Close.
            yield return NPBUIManager.Instance.LoadGameData();
            Close();
            if (onDownloadComplete != null) {
                onDownloadComplete();
            }
        }

        #region tip
        /// <summary>
        /// Wraps the index at both ends: -1 goes to the last tip and tipImages.Length goes to 0.
        /// tipImages must not be empty.
        /// </summary>
        private void SetTip(int num) {
            if (num < 0) {
                num = tipImages.Length - 1;
            }
            else if (num >= tipImages.Length) {
                num = 0;
            }
            tipNum = num;
            // The image is loaded from the CDN under download_tip/, e.g. cdnUrl + "/download_tip/"
            // + name.
            string tip_path = string.Format("{0}/{1}", BuildPhaseSetting.Instance.cdnUrl, "download_tip/" + tipImages[tipNum]);
            NGUIUtils.Load(this.Find<UITexture>("Info/Tip/Texture"), tip_path, false);
        }

        void TipRotateStart() {
            coroutine = StartCoroutine(TipRotate());
        }

        void TipRotateEnd() {
            if (coroutine != null) {
                StopCoroutine(coroutine);
                coroutine = null;
            }
        }

        /// <summary>
        /// Exits at once if the Tip object is missing, and stalls frame by frame while it is
        /// inactive, so the timer runs only while tips are visible.
        /// </summary>
        IEnumerator TipRotate() {
            GameObject tip = Find("Info/Tip");
            if (tip == null) {
                yield break;
            }

            while (true) {
                if (!tip.activeInHierarchy) {
                    yield return null;
                    continue;
                }
                yield return new WaitForSeconds(fDelay);
                SetTip(tipNum + 1);
            }
        }
        #endregion

        #region callback
        void OnClick_DownloadBtn() {
            List<string> etcList = new List<string>();
            etcList.Add("textasset");
            // Sorts the list in place by size, smallest first, before collecting what still needs
            // downloading.
            assetInfo.assets.Sort((x, y) => x.fileSize.CompareTo(y.fileSize));
            var assets = AssetBundleDownloader.Instance.CollectDownload(assetInfo.assets, etcList);

            long fileSize = 0;
            assets.ForEach((d) => fileSize += d.fileSize);
            // A notice appears only if some bundle is pending and the summed size is above zero.
            if (assets.Count > 0 && fileSize > 0) {
                var popup = UIManager.Instance.Popup<DownloadNoticePopup>().Open(fileSize);
                // OK hides the download button, so it can't be pressed again, then starts Init and
                // sends an SDK event.
                popup.OnOK = (p) => {
                    Find("Info/DownloadBtn").SetActive(false);
                    StartCoroutine("Init");
                    SingletonMonoBehaviour<SdkManager>.Instance.SendAdjustEvent(SdkManager.AdjustEventKey_Tutorial_Download);
                };
            }
        }

        // 테스트 가챠
        void OnClick_GachaBtn() {
            var popup = NPBUIManager.Instance.MessagePopup.Open("testgacha_popup_text01", PopupResults.OK | PopupResults.Cancel, "testgacha_popup_title");
            popup.OnOK = (p) => {
                GachaPracticeCardOpenPopup.Open();
            };
        }

        void OnClick_PlugBtn() {
            SdkManager.Instance.ShowPlugSdk(0);
        }

        internal override void OnEscapePressed() {
            NPBUIManager.Instance.ApplicationQuit();
        }
        #endregion
    }

}
