/*
 * Shows the countdown to the next ranking challenge and a row of up to five challenge-count icons,
 * redrawing once a second from the stored competition data. RefreshTimer, or a successful
 * top-ranking request, replaces that data and restarts the one-second loop. When the countdown
 * reaches zero while fewer than five challenges are held, the loop asks the server for fresh
 * ranking data, and the arrival of that data restarts the loop again.
 */
using Valvador;
using System.Collections;
using UnityEngine;

namespace BRIDEREN
{
    public class Ranking_ChallengeTimer : UILayer
    {
        public override UILayerTypes LayerType
        {
            get { return UILayerTypes.Default; }
        }

        /// <summary>위계전 데이터</summary>
        private Competition competition;

        public void RefreshTimer(Competition competition)
        {
            this.competition = competition;
            RestartTimerCoroutine();
        }

        private void RestartTimerCoroutine()
        {
            // Coroutines started by name can be stopped by name, so stopping first keeps a single
            // ticking loop instead of stacking a new one on every refresh.
            StopCoroutine("CheckRemainTimeState");
            StartCoroutine("CheckRemainTimeState");
        }

        private IEnumerator PostGetRankingTop(CompetitionReadType readType)
        {
            try
            {
                Loading = true;

                using (var req = HttpApi.PostGetRankingTop(readType))
                {
                    while (true)
                    {
                        if (req.State.IsFinal())
                            break;

                        yield return null;
                    }

                    // On a failed request the coroutine ends without touching the data, and the
                    // finally block still clears Loading.
                    if (false == req.ResultState.IsOK())
                        yield break;

                    var top = req.GetResponse<CompetitionTop>();

                    competition = top.competition;
                    RestartTimerCoroutine();
                }
            }
            finally
            {
                Loading = false;
            }
        }

        private void RefreshChallengeTime()
        {
            // Five challenges is the cap here: at five or more the countdown is hidden and the max
            // marker is shown instead.
            if (competition.challengeCount < 5)
            {
                if (competition.RemainChallengeSecond <= 0)
                    StartCoroutine(PostGetRankingTop(CompetitionReadType.READ));
                else
                {
                    var remainSeceond = GetRemainSecond(competition.RemainChallengeSecond);
                    // Only the minute and second parts are shown, truncated to ints. For 125
                    // seconds GetRemainSecond gives about (0.03, 2.08, 5), so the label reads
                    // 02:05. Whole hours are not displayed.
                    NGUIUtils.Text(UIUtils.Find<UILabel>(gameObject, "RemainTime"), "{0:D2}:{1:D2}", (int)remainSeceond.y, (int)remainSeceond.z);
                    transform.Find("Max").gameObject.SetActive(false);
                    transform.Find("RemainTime").gameObject.SetActive(true);
                }
            }
            else
            {
                transform.Find("Max").gameObject.SetActive(true);
                transform.Find("RemainTime").gameObject.SetActive(false);
            }
            RefreshChallengeCount();
        }

        private void RefreshChallengeCount()
        {
            for (int i = 0; i < 5; i++)
            {
                // Icon CountN is lit when challengeCount is at least N, so a count of 3 lights
                // Count1 to Count3.
                transform.Find(string.Format("Count{0}", i + 1)).gameObject.SetActive(competition.challengeCount >= i + 1);
            }
        }

        private IEnumerator CheckRemainTimeState()
        {
            competition.RefreshTimer();

            while (true)
            {
                RefreshChallengeTime();
                yield return new WaitForSeconds(1);
            }
        }

        /// <summary>
        /// Returns fractional hours, minutes within the hour and seconds within the minute as x, y
        /// and z. Zero or negative input gives all zeros.
        /// </summary>
        private Vector3 GetRemainSecond(long remainSecond)
        {
            var h = 0f;
            var m = 0f;
            var s = 0f;

            if (remainSecond > 0)
            {
                h = (remainSecond / 3600f);
                m = (remainSecond % 3600f) / 60f;
                s = remainSecond % 3600f % 60f;
            }
            return new Vector3(h, m, s);
        }
    }
}
