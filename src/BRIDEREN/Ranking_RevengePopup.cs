/*
 * Shows the revenge match list for a ranking competition, lets the user re-sort it and start a
 * revenge game, and counts down to the next challenge. The static Open fetches the list ordered by
 * remaining time and then opens the popup with it. The sort toggle fetches the list again in the
 * chosen order through PostGetRevengeList. A coroutine, CheckRemainTimeState, redraws the
 * challenge timer and count pips from the shared competition field every second. When the timer
 * runs out, the coroutine fetches the competition again through PostGetRankingTop, which restarts
 * the coroutine. Pressing Start on a row posts a game start and, on success, loads the loading
 * scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Valvador;

namespace BRIDEREN
{
    public class Ranking_RevengePopup : Valvador.NGUIPopup
    {
        /// <summary>
        /// OnShow resets this to REMAIN_TIME on every show, the same order the static Open
        /// requests.
        /// </summary>
        private CompetitionOrderType selectOrderType = CompetitionOrderType.RANKING;

        private Competition competition;
        private List<CompetitionRevengeHistory> histories;

        private ToggleButtonRenderer toggleBtn;

        /// <summary>
        /// The first OnChange after the popup object is created only sets this flag, and later
        /// changes fetch the list again. Nothing in this class sets it back to false, so only that
        /// very first change is skipped.
        /// </summary>
        private bool isInit;

        public static void Open(Competition competition)
        {
            Valvador.UIManager.Instance.WaitForResponse(HttpApi.PostGetRankingRevengeList(CompetitionOrderType.REMAIN_TIME),
                (List<CompetitionRevengeHistory> res) =>
                {
                    Valvador.UIManager.Instance.Popup<Ranking_RevengePopup>().Open(res, competition);
                });
        }

        public Valvador.PopupState Open(List<CompetitionRevengeHistory> revengeHistory, Competition competition)
        {
            this.competition = competition;
            this.histories = revengeHistory;
            ShowPopup();

            Find<Valvador.DataHolder>("Info/GameList/ScrollView/Data").Data = revengeHistory;

            // The empty-state marker shows only when the list has no entries.
            Find("Info/Empty").SetActive(revengeHistory.Count == 0);

            // Started by name so that StopCoroutine("CheckRemainTimeState") can later stop it
            // before a restart.
            StartCoroutine("CheckRemainTimeState");

            return state;
        }

        protected override void OnFirstShow()
        {
            Find<Valvador.DataScrollPanel>("Info/GameList/ScrollView/Data").OnCreateItem = OnCreateEnemy;
            Find<Valvador.DataScrollPanel>("Info/GameList/ScrollView/Data").RenderItem = OnRenderEnemy;

            toggleBtn = Find<ToggleButtonRenderer>("Info/SortToggleBtn");
            toggleBtn.OnChange += OnStateChange_ViewStateToggleBtn;
        }

        protected override void OnShow()
        {
            selectOrderType = CompetitionOrderType.REMAIN_TIME;

            toggleBtn.InitDraw();
        }

        IEnumerator PostGetRevengeList(CompetitionOrderType orderType)
        {
            try
            {
                Loading = true;

                using (var req = HttpApi.PostGetRankingRevengeList(orderType))
                {
                    // A request error closes this popup through the custom error handler.
                    HttpApiUtils.SetCustomErrorHandler(req, r => { this.Close(); }, false);

                    while (!req.State.IsFinal()) yield return null;

                    // On failure the old list and timer are left as they were; the finally block
                    // still clears Loading.
                    if (!req.ResultState.IsOK())
                    {
                        yield break;
                    }
                    histories = HttpApiUtils.GetResponse<List<CompetitionRevengeHistory>>(req);

                    Find<Valvador.DataHolder>("Info/GameList/ScrollView/Data").Data = histories;
                    Find("Info/Empty").SetActive(histories.Count == 0);

                    // The timer is restarted after the new list is bound, and the restart also
                    // calls competition.RefreshTimer again.
                    StopCoroutine("CheckRemainTimeState");
                    StartCoroutine("CheckRemainTimeState");
                }
            }
            finally
            {
                Loading = false;
            }
        }

        private void OnStateChange_ViewStateToggleBtn(int page)
        {
            if (isInit)
            {
                // The toggle page index is turned into an order type by adding 1, so page 0
                // becomes enum value 1. The coroutine runs on the UIManager, so it keeps running
                // even if this popup's object is deactivated.
                Valvador.UIManager.Instance.StartCoroutine(PostGetRevengeList((CompetitionOrderType)page + 1));
            }

            isInit = true;
        }

        private void OnCreateEnemy(GameObject go)
        {
            // The row's history is read from its DataHolder at click time, so the button acts on
            // whatever the row currently shows. The as cast gives null for data of any other type.
            EventDelegate.Add(go.Find<UIButton>("StartBtn").onClick, () => OnClickRevengeStartBtn(go.GetComponent<Valvador.DataHolder>().Data as CompetitionRevengeHistory));
        }

        private void OnRenderEnemy(GameObject go, object value)
        {
            var history = (CompetitionRevengeHistory)value;

            SpriteStyles.LargeTeamLogo(go.Find<UISprite>("TeamLogo"), history.preferedTeam, new Vector3(0.5f, 0.5f, 1f));
            go.Find<UILabel>("Rank").text = history.currentRanking.ToString();

            go.Find<UILabel>("TP").text = history.power.ToString("N0");

            go.Find<UILabel>("Level").text = history.oppnentTeamLevel.ToString();

            go.Find<UILabel>("TeamName").text = history.opponentTeamName;
            go.Find<UILabel>("TeamName/Sub").text = history.opponentTeamName;

            go.Find<UILabel>("Timer/RemainTime").text = history.remainFinishTime.ToString();
            // The start button's Disable overlay is shown when competition.challengeCount is 0.
            go.Find("StartBtn/Disable").SetActive(competition.challengeCount == 0);
        }

        private void OnClickRevengeStartBtn(CompetitionRevengeHistory history)
        {
            CompetitionMatchParams matchParams = new CompetitionMatchParams();

            // The revenge game is identified by the row's gameGroupId, and the team buff is turned
            // off.
            matchParams.competitionGameType = CompetitionGameType.REVENGE;
            matchParams.gameTypeValue = history.gameGroupId;
            matchParams.teamBuff = false;

            StartCoroutine(PostGameStart(matchParams));
        }

        IEnumerator PostGameStart(CompetitionMatchParams matchParams)
        {
            try
            {
                Loading = true;
                using (var req = HttpApi.PostRankingGameStart(matchParams))
                {
                    while (!req.State.IsFinal()) yield return null;
                    if (!req.ResultState.IsOK())
                    {
                        yield break;
                    }
                    CompetitionStartResult s = HttpApiUtils.GetResponse<CompetitionStartResult>(req);

                    GameStartDataParam param = new GameStartDataParam();
                    param.simpleIngame = s.ingame;
                    param.competitionStartResult = s;
                    param.type = LeagueType.CompetitionRanking;
                    // LoadingScene is loaded only after a successful start. The start result is
                    // passed both as the ingame data and as the full competition result, tagged as
                    // a CompetitionRanking league.
                    Valvador.UIManager.Instance.LoadLevel("LoadingScene", param);
                }
            }
            finally
            {
                Loading = false;
            }
        }

        IEnumerator PostGetRankingTop(CompetitionReadType readType)
        {
            try
            {
                Loading = true;
                using (var req = HttpApi.PostGetRankingTop(readType))
                {
                    while (!req.State.IsFinal()) yield return null;
                    if (!req.ResultState.IsOK())
                    {
                        yield break;
                    }

                    CompetitionTop top = HttpApiUtils.GetResponse<CompetitionTop>(req);

                    // The shared competition is replaced with the fetched one, so the timer and
                    // pips use the new values once the timer coroutine restarts.
                    this.competition = top.competition;

                    ShowLayer();
                    RestartTimerCoroutine();
                }
            }
            finally
            {
                Loading = false;
            }
        }

        private void RestartTimerCoroutine()
        {
            StopCoroutine("CheckRemainTimeState");
            StartCoroutine("CheckRemainTimeState");
        }

        private void RefreshChallengeTime()
        {
            // With fewer than 5 challenges the countdown is shown. When it reaches zero, the
            // competition is fetched again instead, and that fetch restarts this timer. At 5 or
            // more, the Max marker replaces the countdown.
            if (competition.challengeCount < 5)
            {
                if (competition.RemainChallengeSecond <= 0)
                {
                    StartCoroutine(PostGetRankingTop(CompetitionReadType.READ));
                }
                else
                {
                    // For example, 3725 seconds gives y = 2 and z = 5, drawn as 02:05; the hour
                    // part in x is not drawn.
                    Vector3 remainSecond = GetRemainSecond(competition.RemainChallengeSecond);

                    NGUIUtils.Text(Find<UILabel>("Info/Timer/RemainTime"), "{0:D2}:{1:D2}", (int)remainSecond.y, (int)remainSecond.z);

                    Find("Info/Timer/Max").SetActive(false);
                    Find("Info/Timer/RemainTime").SetActive(true);
                }
            }
            else
            {
                Find("Info/Timer/Max").SetActive(true);
                Find("Info/Timer/RemainTime").SetActive(false);
            }

            RefreshChallengeCount();
        }

        private void RefreshChallengeCount()
        {
            // Pip Count{n}, for n from 1 to 5, is active when challengeCount is at least n, so a
            // count of 3 shows Count1 to Count3.
            for (int i = 0; i < 5; ++i)
            {
                Find("Info/Timer/Count{0}", i + 1).SetActive(competition.challengeCount >= i + 1);
            }
        }

        private IEnumerator CheckRemainTimeState()
        {
            // RefreshTimer runs once each time this coroutine starts. The loop then redraws every
            // second until the coroutine is stopped by name.
            competition.RefreshTimer();

            while (true)
            {
                RefreshChallengeTime();
                yield return new WaitForSeconds(1f);
            }
        }

        /// <summary>
        /// Returns hours, minutes and seconds as x, y and z. The fractions in x and y are kept, and
        /// callers truncate them with an int cast. Zero or negative input gives all zeros.
        /// </summary>
        private Vector3 GetRemainSecond(long remainSecond)
        {
            float hours = 0;
            float minutes = 0;
            float seconds = 0;

            if (remainSecond > 0)
            {
                hours = remainSecond / 3600f;
                minutes = remainSecond % 3600f / 60f;
                seconds = remainSecond % 3600f % 60f;
            }

            return new Vector3(hours, minutes, seconds);
        }
    }
}
