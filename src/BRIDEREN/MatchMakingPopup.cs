/*
 * Runs PvP match making as a coroutine. It first registers the player's lineup to get a PvP host.
 * It then polls that host's match-make endpoint behind a popup the player cannot close until a
 * room id arrives, the player cancels, or a request fails. With a room id, it fetches the room's
 * sync data, closes the popup and loads the loading scene with game start parameters built from
 * that data. The static canceled flag is shared between the coroutine and the popup's input
 * handlers.
 */
using System.Collections;
using System.Collections.Generic;
using Valvador;
using UnityEngine;

namespace BRIDEREN
{
    public class MatchMakingPopup : NGUIPopup
    {
        /// <summary>
        /// Static so the static coroutine and the popup instance read the same flag; it is reset to
        /// false before each polling loop starts.
        /// </summary>
        private static bool canceled = false;
        private UILabel label;
        /// <summary>
        /// While false, popup results only request cancellation instead of closing; the coroutine
        /// sets it true in its finally block before closing.
        /// </summary>
        private bool closable;

        public static void MatchMake(bool test)
        {
            // Hosted on UIManager because the coroutine is static and no popup exists yet when it
            // starts.
            UIManager.Instance.StartCoroutine(DoMatchMake(test));
        }

        private static IEnumerator DoMatchMake(bool test)
        {
            string pvpHost = string.Empty;
            // RegisterPvPLineup
            try
            {
                UIManager.Instance.OnBeginLoading(null);
                using (var req = HttpApi.RegisterPvPLineup())
                {
                    while (!req.State.IsFinal())
                        yield return null;
                    // A yield break inside the try still runs the finally, so loading ends even
                    // when registration fails and no popup is opened.
                    if (!req.ResultState.IsOK())
                        yield break;
                    pvpHost = HttpApiUtils.GetResponse<string>(req);
                }
            }
            finally
            {
                UIManager.Instance.OnEndLoading(null);
            }

            var popup = UIManager.Instance.Popup<MatchMakingPopup>();
            SimpleIngameSync sync = null;
            long roomId = 0;
            try
            {
                // With test true the path becomes /pvp/match-make-test.
                var matchMakeUrl = string.Format("http://{0}/pvp/match-make{1}", pvpHost, test ? "-test" : string.Empty);
                canceled = false;
                popup.closable = false;
                popup.Open();
                // A zero room id repeats the request; any nonzero id ends the loop, but only a
                // positive one leads to the room fetch below.
                while (!canceled && roomId == 0)
                {
                    using (var req = HttpRequestFactory.Open("GET", matchMakeUrl))
                    {
                        HttpRequestFactory.InitHeaders(req, BuildPhaseSetting.ApiHost);
                        req.MaxRetry = 0;
                        req.UseCaches = false;
                        // With retries off, a failed or timed-out poll takes the non-OK branch and
                        // stops matching rather than being retried.
                        req.Timeout = 70000;
                        req.Send();

                        // Polled every frame so a cancel aborts the pending request without
                        // waiting for the server.
                        while (!req.State.IsFinal() && !canceled)
                            yield return null;

                        if (canceled)
                        {
                            req.Abort();
                            break;
                        }

                        if (req.ResultState.IsOK())
                            roomId = long.Parse(req.ResponseText);
                        else
                        {
                            DataHttp.FireHttpError(req);
                            break;
                        }
                    }
                }

                if (roomId > 0)
                {
                    // get room
                    var roomUrl = string.Format("http://{0}/pvp/rooms/{1}", pvpHost, roomId);
                    using (var req = HttpRequestFactory.Open("GET", roomUrl))
                    {
                        HttpRequestFactory.InitHeaders(req, BuildPhaseSetting.ApiHost);
                        req.Send();

                        while (!req.State.IsFinal())
                            yield return null;

                        if (req.ResultState.IsOK())
                            sync = HttpApiUtils.GetResponse<SimpleIngameSync>(req);
                        else
                            DataHttp.FireHttpError(req);
                    }
                }

            }
            finally
            {
                // Set before Close so OnResult passes the result to the base class instead of
                // turning it into a cancel.
                popup.closable = true;
                popup.Close();
            }

            if (sync != null)
            {
                var param = new GameStartDataParam();
                sync.SetReceived();
                param.type = LeagueType.RealtimeCommandBattle;
                param.gameId = roomId;
                param.roomInfo = new MatchRoomInfo { serverUrl = string.Format("http://{0}/pvp", pvpHost), roomId = roomId, gameId = roomId, sync = sync };
                param.sync = sync;
                param.simpleIngame = param.sync.game;
                param.playType = GamePlayingType.Playing;
                param.viewName = "GameEntryView";
                UIManager.Instance.LoadLevel("LoadingScene", param);
            }
        }

        public PopupState Open()
        {
            return base.ShowPopup();
        }


        internal override void OnEscapePressed()
        {
            canceled = true;
        }

        /// <summary>
        /// While matching, any close result becomes a cancel request, and the coroutine closes the
        /// popup itself.
        /// </summary>
        protected override void OnResult(PopupResults result)
        {
            if (closable)
                base.OnResult(result);
            else
                canceled = true;
        }

        protected override void OnFirstShow()
        {
            label = Find<UILabel>("Info/Label");
        }

        protected override void OnShow()
        {
        }


        void Update()
        {
            // The fractional part of the time, times five, gives 0 to 4 dots. For example, time
            // 12.65 gives 0.65, which gives 3 dots. Spaces pad the text to five characters.
            var fraction = Time.time - Mathf.Floor(Time.time);
            var dot = Mathf.FloorToInt(fraction * 5);
            var str = "Match making";
            for (var i = 0; i < 5; ++i)
                str += i < dot ? "." : " ";
            label.text = str;
        }

    }
}
