/*
 * Long-polls the server for tickers of the logged-in user and feeds them to UI layers.
 * ReceiveTicker repeats a GET on /tickers/<user id>, and OnReceiveTicker queues every received
 * ticker in pendingTickers, records competition-end and invitation tickers in their own fields,
 * and adds the rest newest-first to a capped history. NotifyTicker drains the queue, sending one
 * ticker to the layers every few seconds. OnLogin restarts both coroutines; OnLogout clears the
 * lists and stops them.
 */
using System.Collections;
using System.Collections.Generic;
using Valvador;
using UnityEngine;

namespace BRIDEREN
{
    /// <summary>
    /// NanoBalls
    /// 通知クライアント
    /// </summary>
    public class TickerClient : SingletonMonoBehaviour<TickerClient>
    {

        ///////////////////////////////////////////////////////////////////////
        // Constant

        private const float interval = 3f;              // ティッカー告知間隔
        /// <summary>
        /// History cap; OnReceiveTicker trims the oldest entries past it.
        /// </summary>
        private const int maxCount = 30;                // 保持ティッカー数
        private const int requestTimeout = 60000;       // タイムアウト時間
        private const float invitationExpireSeconds = 300f;     // プレイヤーを呼ぶの有効期限


        ///////////////////////////////////////////////////////////////////////
        // Field

        private List<Ticker> tickers = new List<Ticker>();
        /// <summary>
        /// FIFO queue of every received ticker, including invitation and event-end ones, consumed
        /// one at a time by NotifyTicker.
        /// </summary>
        private List<Ticker> pendingTickers = new List<Ticker>();
        /// <summary>
        /// Only the most recent invitation is kept; InvitationTicker hides it once its expiry has
        /// passed.
        /// </summary>
        private Ticker invitationTicker;

        /// <summary>
        /// The in-flight poll, reachable from OnApplicationPause and Stop; null between requests.
        /// </summary>
        private HttpRequest currentRequest;

        ///////////////////////////////////////////////////////////////////////
        // Property

        /// <summary>
        /// ティッカーのコピーを作って返す
        /// </summary>
        public List<Ticker> Tickers {
            get {
                // A copy, so callers never see or cause changes while OnReceiveTicker inserts or
                // trims.
                var list = new List<Ticker>();
                list.AddRange(tickers);
                return list;
            }
        }

        public Ticker InvitationTicker {
            get {
                if(this.invitationTicker != null && this.invitationTicker.ExpireTimeRemain > 0f) {
                    return this.invitationTicker;
                }
                return null;
            }
        }

        public Ticker LastTicker { get; private set; }
        public bool CompetitionEventEnd { get; set; }

        ///////////////////////////////////////////////////////////////////////
        // Method

       protected override void OnAwakeSingleton() {
            // シーンが切り替わっても破棄しないようにする
            Object.DontDestroyOnLoad(this);
        }

        void OnApplicationPause(bool paused) {
            if(currentRequest != null && paused) {
                currentRequest.Abort();
            }
        }

        /// <summary>
        /// ログイン時の処理
        /// </summary>
        public void OnLogin()
        {
            // 要求中の通信をすべて中断
            Stop();
            // Stop runs first so a repeated login never leaves two copies running; the string form
            // of StartCoroutine is what lets StopCoroutine stop them by name.
            StartCoroutine("ReceiveTicker");
            StartCoroutine("NotifyTicker");
        }

        /// <summary>
        /// ログアウト時の処理
        /// </summary>
        public void OnLogout()
        {
            LastTicker = null;
            tickers.Clear();
            pendingTickers.Clear();
            Stop();
        }

        /// <summary>
        /// リクエストの終了
        /// </summary>
        void Stop()
        {
            if ( currentRequest != null ) {
                currentRequest.Dispose();
                currentRequest = null;
            }
            StopCoroutine("ReceiveTicker");
            StopCoroutine("NotifyTicker");
        }

        private void OnReceiveTicker(List<Ticker> received) {
            if(received != null && received.Count > 0) {
                pendingTickers.AddRange(received);

                foreach(var ticker in received) {
                    switch(ticker.type) {
                        case TickerType.COMPETITION_EVENT_END:  // 大会終了ティッカー
                            this.CompetitionEventEnd = ticker.eventEnd;
                            break;
                        case TickerType.PVP_INVITED_USER:   // プレイヤーを呼ぶ
                            ticker.ExpireAfter(invitationExpireSeconds);
                            invitationTicker = ticker;
                            UIManager.Instance.SendMessageToLayers("OnInvitationTicker", ticker, SendMessageOptions.DontRequireReceiver);
                            break;
                        default:    // その他のティッカー
                            // Inserting at 0 keeps newest first: a batch [a, b] leaves b ahead of
                            // a.
                            tickers.Insert(0, ticker);
                            break;
                    }
                }
                // With 32 entries, the two oldest at the end are removed.
                while (tickers.Count > maxCount)
                {
                    tickers.RemoveAt(tickers.Count - 1);
                }
            }
        }

        /// <summary>
        /// ティッカーのリクエスト
        /// </summary>
        private IEnumerator ReceiveTicker() {
            var backoff = new ExponentialBackoff();
            for(; ; ) {
                // Waits, checking every second, until a user is logged in and at least one ticker
                // host is configured.
                while (CommonData.user == null
                    || (string.IsNullOrEmpty(BuildPhaseSetting.TickerHttpHostAndPort)
                        && string.IsNullOrEmpty(BuildPhaseSetting.TickerHttpsHostAndPort))) {

                    yield return new WaitForSeconds(1);
                }

                try {
                    var useLan = Application.internetReachability != NetworkReachability.ReachableViaCarrierDataNetwork;
                    // Parsed as A || (!useLan && B): HTTP is used when no HTTPS host exists, or on
                    // a carrier data network when an HTTP host exists. With both hosts set, Wi-Fi
                    // uses HTTPS and carrier data uses HTTP.
                    var useHttp = string.IsNullOrEmpty(BuildPhaseSetting.TickerHttpsHostAndPort) || !useLan
                        && !string.IsNullOrEmpty(BuildPhaseSetting.TickerHttpHostAndPort);
                    var url = (useHttp ? "http" : "https") + "://"
                        + (useHttp ? BuildPhaseSetting.TickerHttpHostAndPort : BuildPhaseSetting.TickerHttpsHostAndPort)
                        + "/tickers/" + CommonData.user.id;
                    using(var req = HttpRequestFactory.Open<NetHttpRequest>("GET", url)) {
                        currentRequest = req;
                        // No built-in retries; a failed poll is retried by this loop after the
                        // backoff, which is reset after each success.
                        req.MaxRetry = 0;
                        req.KeepAlive = true;
                        req.UseCaches = false;
                        req.Timeout = 70000;
                        HttpApiUtils.DisableErrorHandler(req);
                        req.Send();
                        // Checked once per frame until the request reaches a final state.
                        while(!req.State.IsFinal()) {
                            yield return null;
                        }
                        currentRequest = null;

                        if(req.ResultState.IsOK()) {
                            OnReceiveTicker(req.ResponseJson<List<Ticker>>());
                            backoff.Reset();
                        }
                        else {
                            yield return StartCoroutine(backoff.Backoff());
                        }
                    }
                }
                finally {
                    // Clears the field even when the body throws.
                    currentRequest = null;
                }
            }
        }

        /// <summary>
        /// 通知処理
        /// </summary>
        private IEnumerator NotifyTicker() {
            for(; ; ) {
                // With nothing queued or no UIManager, checks again next frame; after each sent
                // ticker it waits interval seconds, so four queued tickers are sent over about
                // nine seconds.
                if(UIManager.Instance != null && pendingTickers.Count > 0) {
                    var ticker = pendingTickers[0];
                    pendingTickers.RemoveAt(0);
                    // LastTicker is the most recently sent ticker, not the most recently received
                    // one.
                    this.LastTicker = ticker;
                    UIManager.Instance.SendMessageToLayers("OnTicker", ticker, SendMessageOptions.DontRequireReceiver);

                    yield return new WaitForSeconds(interval);
                }
                else {
                    yield return null;
                }
            }
        }
    }
}
