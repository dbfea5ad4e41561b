/*
 * Refreshes user, team and player data from the server through a chain of retrying coroutines:
 * SyncUser runs first and, when it ends, starts SyncTeam if a team sync is pending or else
 * SyncPlayers if a player sync is pending, and SyncTeam likewise starts SyncPlayers. The inSync
 * flags serve both as pending requests, set by Resync, and as running markers, set by each
 * coroutine and cleared in its finally block. AutoGenerateBall waits for the user's
 * ball-generation countdown to reach zero before triggering a user sync. SyncFirst is a separate
 * blocking load of the player list with error popups.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Valvador;
using UnityEngine;

namespace BRIDEREN
{
    /// <summary>
	/// NanoBalls
	/// プレイヤー・チーム情報同期
	/// </summary>
	public class UserSync : SingletonMonoBehaviour<UserSync>
    {
        ///////////////////////////////////////////////////////////////////////
        // Field

        private bool inSyncUser;
        /// <summary>
        /// Also true while SyncTeam runs; SyncUser reads it when it ends to decide whether to start
        /// SyncTeam.
        /// </summary>
        private bool inSyncTeam;
        /// <summary>
        /// Also true while SyncPlayers runs; checked at the end of SyncUser and SyncTeam.
        /// </summary>
        private bool inSyncPlayers;

        ///////////////////////////////////////////////////////////////////////
        // Property


        public bool IsPlayersSynced { get; private set; }

        ///////////////////////////////////////////////////////////////////////
        // Method

        protected override void OnAwakeSingleton()
        {
            // シーンが切り替わっても破棄しないようにする
            DontDestroyOnLoad(this);
        }

        /// <summary>
        /// Enabling the component starts the sync or the ball countdown, depending on the user's
        /// state.
        /// </summary>
        private void OnEnable()
        {
            // 活性化により起動
            OnSyncUser();
        }

        private void OnDisable()
        {
            // Clearing all three drops pending team and player requests and lets StartSyncUser
            // start again later.
            this.inSyncUser = false;
            this.inSyncTeam = false;
            this.inSyncPlayers = false;
        }

        /// <summary>ログイン時の処理</summary>
        public void OnLogin()
        {
            // Only SyncFirst sets this back to true.
            IsPlayersSynced = false;
        }

        /// <summary> ログアウト時の処理 </summary>
        public void OnLogout()
        {
            // 進行中のコルーチンを止める
            StopCoroutine("AutoGenerateBall");
            // Each Stop clears its flag along with the coroutine, so a pending team or player sync
            // is also dropped.
            StopSyncUser();
            StopSyncTeam();
            StopSyncPlayers();
        }

        /// <summary> 同期を開始する </summary>
        public void OnSyncUser()
        {
            // Stopped first so calling this again never leaves two countdowns running.
            StopCoroutine("AutoGenerateBall");

            if (CommonData.user != null)
            {
                // Remaining seconds until the next ball: 0 syncs now, a positive value such as 30
                // waits in AutoGenerateBall, and a negative value does nothing.
                int since = CommonData.user.ballGenerateRemainSeconds;
                if (since == 0)
                {
                    StartSyncUser();
                }
                else if (since > 0)
                {
                    StartCoroutine("AutoGenerateBall");
                }
            }
        }

        private IEnumerator AutoGenerateBall()
        {
            // 画面を閉じたりした場合を考慮し、毎秒確認させている
            while (CommonData.user != null && CommonData.user.ballGenerateRemainSeconds > 0)
            {
                // Checked once a second; the loop ends when the user is gone or the count is no
                // longer positive, and only an exact 0 triggers the sync.
                yield return new WaitForSeconds(1f);
            }
            if (CommonData.user != null && CommonData.user.ballGenerateRemainSeconds == 0)
            {
                StartSyncUser();
            }
        }

        /// <summary>
        /// ユーザー、チーム、選手の情報を同期
        /// </summary>
        public void Resync()
        {
            // These mark team and player syncs as pending; if a user sync is already running,
            // StartSyncUser does nothing and that running SyncUser picks them up when it finishes.
            inSyncTeam = true;
            inSyncPlayers = true;
            // すぐに処理を行うならこっち
            StartSyncUser();
        }


        private void StartSyncUser()
        {
            // inSyncUser is true for the whole life of SyncUser, so this prevents a second one.
            if (!inSyncUser)
            {
                StartCoroutine("SyncUser");
            }
        }

        private void StopSyncUser()
        {
            StopCoroutine("SyncUser");
            inSyncUser = false;
        }

        private void StopSyncTeam()
        {
            StopCoroutine("SyncTeam");
            inSyncTeam = false;
        }

        private void StopSyncPlayers()
        {
            StopCoroutine("SyncPlayers");
            inSyncPlayers = false;
        }

        /// <summary>
        /// 始めて選手情報をサーバーから取得する
        /// </summary>
        public IEnumerator SyncFirst(UILayer layer, Action onSuccess)
        {
            IsPlayersSynced = false;

            // Repeats until the /players request succeeds or an error result is handled; onSuccess
            // runs only after success.
            while (!IsPlayersSynced)
            {
                ErrorResult errorResult = null;
                PopupState errorPopup = null;
                try
                {
                    // Set inside try so the finally clears it whatever happens to the request.
                    layer.Loading = true;
                    using (var req = DataHttp.Get("/players", typeof(List<Player>), false))
                    {
                        HttpApiUtils.DisableErrorHandler(req);

                        // リクエストの開始
                        while (!req.State.IsFinal())
                        {
                            yield return null;
                        }

                        if (req.ResultState.IsOK())
                        {
                            IsPlayersSynced = true;
                        }
                        else
                        {
                            errorResult = HttpApiUtils.GetErrorResult(req);
                            // If no popup is returned, the loop retries immediately without
                            // waiting.
                            errorPopup = NPBUIManager.OpenHttpErrorMessage(req);
                        }
                    }
                }
                finally
                {
                    layer.Loading = false;
                }

                // エラーポップアップが完了するまで待つ
                if (errorPopup != null)
                {
                    while (!errorPopup.State.IsClosed())
                    {
                        yield return null;
                    }
                    // When HandleErrorResult returns true the coroutine ends without calling
                    // onSuccess; otherwise the request is retried after the popup closes.
                    if (errorResult != null && NPBUIManager.HandleErrorResult(errorResult))
                    {
                        yield break;
                    }
                }
            }

            if (onSuccess != null)
            {
                onSuccess();
            }
        }

        /// <summary> ユーザー情報をサーバーから取得して置き換える </summary>
        private IEnumerator SyncUser()
        {
            try
            {
                inSyncUser = true;
                var backoff = new ExponentialBackoff();
                for (; ; )
                {
                    // Checked before every attempt, so requests wait for UIManager to exist.
                    while (UIManager.Instance == null)
                    {
                        yield return new WaitForSeconds(1f);
                    }
                    using (var req = DataHttp.Get("/user", typeof(User), false))
                    {
                        HttpApiUtils.DisableErrorHandler(req);

                        // リクエストの開始
                        while (!req.State.IsFinal())
                        {
                            yield return null;
                        }
                        // Only a done state ends the loop; any other final state waits out the
                        // backoff and tries again, with no limit on attempts.
                        if (req.State.IsDone())
                        {
                            break;
                        }
                        else
                        {
                            yield return StartCoroutine(backoff.Backoff());
                        }
                    }
                }
            }
            finally
            {
                // Cleared before the chain continues, so a StartSyncUser call made after this
                // point can start a new user sync.
                inSyncUser = false;
            }

            // Team goes before players: if both are pending, SyncTeam starts SyncPlayers when it
            // finishes.
            if (inSyncTeam)
            {
                StartCoroutine("SyncTeam");
            }
            else if (inSyncPlayers)
            {
                StartCoroutine("SyncPlayers");
            }
        }

        /// <summary> チーム情報をサーバーから取得して置き換える </summary>
        private IEnumerator SyncTeam()
        {
            try
            {
                inSyncTeam = true;
                var backoff = new ExponentialBackoff();
                for (; ; )
                {
                    while (UIManager.Instance == null)
                    {
                        yield return new WaitForSeconds(1f);
                    }
                    using (var req = DataHttp.Get("/team", typeof(Team), false))
                    {
                        HttpApiUtils.DisableErrorHandler(req);

                        // リクエストの開始
                        while (!req.State.IsFinal())
                        {
                            yield return null;
                        }
                        if (req.State.IsDone())
                        {
                            break;
                        }
                        else
                        {
                            yield return StartCoroutine(backoff.Backoff());
                        }
                    }
                }
            }
            finally
            {
                inSyncTeam = false;
            }

            if (inSyncPlayers)
            {
                StartCoroutine("SyncPlayers");
            }
        }

        /// <summary> 選手情報をサーバーから取得して置き換える </summary>
        private IEnumerator SyncPlayers()
        {
            try
            {
                inSyncPlayers = true;
                var backoff = new ExponentialBackoff();
                for (; ; )
                {
                    while (UIManager.Instance == null)
                    {
                        yield return new WaitForSeconds(1f);
                    }
                    using (var req = DataHttp.Get("/players", typeof(List<Player>), false))
                    {
                        HttpApiUtils.DisableErrorHandler(req);

                        // リクエストの開始
                        while (!req.State.IsFinal())
                        {
                            yield return null;
                        }
                        if (req.State.IsDone())
                        {
                            break;
                        }
                        else
                        {
                            yield return StartCoroutine(backoff.Backoff());
                        }
                    }
                }
            }
            finally
            {
                // SyncPlayers ends the chain; it does not set IsPlayersSynced.
                inSyncPlayers = false;
            }
        }
    }
}
