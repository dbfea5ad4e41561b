/*
 * Drives a two-screen ranking-battle UI: a main screen showing the player's rank, reward timers
 * and a list of opponent teams, and a ready screen comparing the player with one chosen opponent
 * before a match. Show and the refresh, back and join paths fetch a CompetitionTop from the server
 * into the shared top field, and every renderer and click handler reads from it. SetViewState
 * switches screens, and HideNShowEffect fades one root out and the other in. While the player has
 * joined, a one-second loop redraws the challenge and reward timers. Starting a match posts the
 * chosen opponent slot and buff choice, then loads the loading scene with the server's result.
 */
using System.Collections;
using System.Collections.Generic;
using Valvador;
using UnityEngine;

namespace BRIDEREN {
    /// <summary>
    /// Both roots are children of this view; mainViewRoot holds the MAIN screen and readyViewRoot
    /// the READY screen, and only one is meant to be visible once a transition finishes.
    /// </summary>
    public class RankingView : UIView {
        // Main View
        [SerializeField]
        private GameObject mainViewRoot;

        // Ready View
        [SerializeField]
        private GameObject readyViewRoot;

        /// <summary>
        /// Last server snapshot, replaced by PostGetRankingTop and PostJoinRanking; PostGetReward
        /// replaces only its competition. It holds a value only after one of those fetches
        /// succeeds, and most handlers below read top.competition.
        /// </summary>
        private CompetitionTop top;
        private CompetitionNormalTeam vsNormalTeam; // 플레이어가 선택한 슬롯.
        private CompetitionNormalTeam selectedNormalTeam; // 리스트에 있는 상대에서 선택된 팀.

        /// <summary>
        /// Set by SetViewState as soon as a switch is requested, before the fetch or fade finishes;
        /// OnEscapePressed uses it to choose between leaving to home and going back to MAIN.
        /// </summary>
        private RankingViewState viewState;
        private Ranking_ChallengeTimer timer;

        // 버프.
        private bool isActiveBuff;

        /// <summary>
        /// Writes must go through this setter so the check mark and the player's TP label on the
        /// ready screen stay in step with the flag; OnClickBuff reads the backing field but toggles
        /// through the property.
        /// </summary>
        private bool IsActiveBuff
        {
            set
            {
                this.isActiveBuff = value;
                SetBuffCheck(this.isActiveBuff);
            }
            get { return this.isActiveBuff; }
        }

        // 랭킹 UI 연출에 사용됨.
        private enum RankingViewState
        {
            MAIN,
            READY,
        }

        #region Main View

        /// <summary>
        /// Both roots are hidden and the main screen's TopUI, BottomUI and Button children are
        /// disabled until the first fetch succeeds. PostGetRankingTop then enables them and fades
        /// the main root in. UPDATE is passed here, while other MAIN switches use the default READ.
        /// </summary>
        public void Show() {
            HideRoot();
            EnableMainRootUI(false);

            SoundManager.Instance.PlayBgm(BgmKey);
            ShowLayer();

            SetViewState(RankingViewState.MAIN, true, CompetitionReadType.UPDATE);
        }

        /// <summary>
        /// Runs once per view. The scroll panel gets create and render callbacks for opponent rows,
        /// and each button is wired to its handler. Two Order buttons, one in the bottom button bar
        /// and one in the join-apply panel, share OnClickOrderBtn. The timer component is looked up
        /// and stored here.
        /// </summary>
        protected override void OnFirstShow() {
            UIUtils.Find<DataScrollPanel>(mainViewRoot, "BottomUI/JoinUI/GameList/ScrollView/Data").OnCreateItem = OnCreateEnemy;
            UIUtils.Find<DataScrollPanel>(mainViewRoot, "BottomUI/JoinUI/GameList/ScrollView/Data").RenderItem = OnRenderEnemy;

            EventDelegate.Add(UIUtils.Find<UIButton>(mainViewRoot, "TopUI/Frame/ManualBtn").onClick, OnClickManualBtn);
            EventDelegate.Add(UIUtils.Find<UIButton>(mainViewRoot, "TopUI/RankData/RewardBtn").onClick, OnClickGetRewardBtn);
            EventDelegate.Add(UIUtils.Find<UIButton>(mainViewRoot, "TopUI/RankData/RevengeBtn").onClick, OnClickRevengePopupBtn);
            EventDelegate.Add(UIUtils.Find<UIButton>(mainViewRoot, "TopUI/RankData/TopRankRewardBtn").onClick, OnClickTopRankRewardBtn);
            EventDelegate.Add(UIUtils.Find<UIButton>(mainViewRoot, "BottomUI/JoinUI/FrameData/RefreshBtn").onClick, OnClickRefreshEnemyBtn);
            EventDelegate.Add(UIUtils.Find<UIButton>(mainViewRoot, "Button/OrderBtn").onClick, OnClickOrderBtn);
            EventDelegate.Add(UIUtils.Find<UIButton>(mainViewRoot, "Button/RankingBtn").onClick, OnClickRankingBtn);
            EventDelegate.Add(UIUtils.Find<UIButton>(mainViewRoot, "Button/RecordBtn").onClick, OnClickRecordBtn);
            EventDelegate.Add(UIUtils.Find<UIButton>(mainViewRoot, "Button/RewardInfoBtn").onClick, OnClickRewardInfoBtn);

            EventDelegate.Add(UIUtils.Find<UIButton>(readyViewRoot, "Button/BackBtn").onClick, OnClickBackBtn);
            EventDelegate.Add(UIUtils.Find<UIButton>(readyViewRoot, "Item/CheckBox").onClick, OnClickBuff);
            EventDelegate.Add(UIUtils.Find<UIButton>(readyViewRoot, "StartBtn").onClick, OnClickGameStartBtn);

            EventDelegate.Add(UIUtils.Find<UIButton>(readyViewRoot, "Teams/TeamInfoBtn").onClick, OnClickTeamInfoBtn);
            EventDelegate.Add(UIUtils.Find<UIButton>(mainViewRoot, "TopUI/RankData/RankingConditionInfoBtn").onClick, OnClickPPPaneltyInfoPopup);

            // JoinApply
            EventDelegate.Add(UIUtils.Find<UIButton>(mainViewRoot, "BottomUI/JoinApplyUI/OrderBtn").onClick, OnClickOrderBtn);
            EventDelegate.Add(UIUtils.Find<UIButton>(mainViewRoot, "BottomUI/JoinApplyUI/JoinBtn").onClick, OnClickJoinBtn);

            timer = UIUtils.Find<Ranking_ChallengeTimer>(mainViewRoot, "BottomUI/JoinUI/FrameData/Timer");
        }

        /// <summary>
        /// The coroutine is started by name, so it could also be stopped by name.
        /// </summary>
        private void OnClickTopRankRewardBtn() {
            StartCoroutine("PostGetTopRankReward");
        }

        private IEnumerator PostGetTopRankReward() {
            Loading = true;

            // Each request coroutine below sets Loading while it polls the request every frame
            // until its state is final. On a non-OK result it clears Loading and stops, leaving
            // the UI unchanged; the using block disposes the request on both paths.
            using (var req = HttpApi.PostRankingGetTopRankReward())
            {
                while (!req.State.IsFinal()) yield return null;

                if (!req.ResultState.IsOK())
                {
                    Loading = false;
                    yield break;
                }
                List<Item> rewards = req.GetResponse<List<Item>>();
                UIManager.Instance.Popup<CommonItemRewardPopup>().Open(rewards);

                // The local snapshot is marked and the button hidden directly, without another
                // fetch, so the button stays hidden until the next server snapshot says otherwise.
                this.top.competition.obtainBestReward = true;
                UIUtils.Find(mainViewRoot, "TopUI/RankData/TopRankRewardBtn").SetActive(false);
            }

            Loading = false;
        }

        protected override void OnShow() {
        }

        /// <summary>
        /// The loop is started and stopped by name, because Unity's string overload of
        /// StopCoroutine only stops coroutines that were started with the same name. Restarting
        /// makes the loop call RefreshTimer again on the current top. Nothing starts when the
        /// player has not joined.
        /// </summary>
        private void RestartTimerCoroutine() {
            if (top.competition.joinGame) {
                StopCoroutine("CheckRemainTimeState");
                StartCoroutine("CheckRemainTimeState");
            }
        }

        private void HideRoot() {
            mainViewRoot.SetActive(false);
            readyViewRoot.SetActive(false);
        }

        /// <summary>
        /// isFirstShow matters only for READY, where it skips the fade-out of the main root.
        /// readType matters only for MAIN.
        /// </summary>
        private void SetViewState(RankingViewState nextState, bool isFirstShow, CompetitionReadType readType = CompetitionReadType.READ) {
            switch (nextState) {
                case RankingViewState.MAIN:
                    // This coroutine runs on UIManager's instance rather than on this view, so
                    // deactivating this view's GameObject does not stop it. The fade it starts
                    // afterwards does run on this view.
                    UIManager.Instance.StartCoroutine(PostGetRankingTop(readType, true));
                    break;
                case RankingViewState.READY:
                    RenderReadyRoodUI(isFirstShow);
                    break;
                default:
                    break;
            }
            this.viewState = nextState;
        }

        /// <summary>
        /// nextState picks the direction: MAIN fades ready out and main in, READY does the reverse.
        /// With isRefreshUI false nothing happens, which the silent refresh paths use.
        /// </summary>
        private IEnumerator HideNShowEffect(RankingViewState nextState, bool isRefreshUI, bool isFirstShow = false) {
            GameObject currentRoot;
            GameObject nextRoot;

            // 현재 UI 비활성화.
            if (nextState == RankingViewState.MAIN) {
                currentRoot = readyViewRoot;
                nextRoot = mainViewRoot;
            }
            else {
                currentRoot = mainViewRoot;
                nextRoot = readyViewRoot;
            }

            if (isRefreshUI) {
                if (isFirstShow == false) {
                    // The current root fades out and is deactivated after half a second. One more
                    // frame passes before the next root is shown, so the two never overlap on
                    // screen.
                    currentRoot.GetComponent<FadeInUIWidget>().FadeOut(1.0f, 0.0f, 0.5f, 0.0f);
                    yield return new WaitForSeconds(0.5f);
                    currentRoot.gameObject.SetActive(false);
                    yield return null;
                }

                nextRoot.SetActive(true);
                nextRoot.GetComponent<FadeInUIWidget>().FadeIn(0.0f, 1.0f, 0.5f, 0.0f);
            }
        }

        /// <summary>
        /// On success this replaces top and re-renders the main screen for the joined or not-joined
        /// state, which also restarts the timer loop when the player has joined. isRefreshUI false,
        /// used by the refresh button and by an expired challenge timer, redraws in place without a
        /// fade.
        /// </summary>
        private IEnumerator PostGetRankingTop(CompetitionReadType readType, bool isRefreshUI = true) {
            Loading = true;

            using (var req = HttpApi.PostGetRankingTop(readType)) {
                while (!req.State.IsFinal()) yield return null;

                if (!req.ResultState.IsOK()) {
                    Loading = false;
                    yield break;
                }
            
                top = req.GetResponse<CompetitionTop>();

                EnableMainRootUI(true);
                SetMainRootJoinState();
                
                StartCoroutine(HideNShowEffect(RankingViewState.MAIN, isRefreshUI, isFirstShow: false));
            }

            Loading = false;
        }

        /// <summary>
        /// Only the main root's three top-level children are toggled; the root's own active state
        /// is left to HideNShowEffect.
        /// </summary>
        private void EnableMainRootUI(bool isEnable) {
            UIUtils.Find(mainViewRoot, "TopUI").SetActive(isEnable);
            UIUtils.Find(mainViewRoot, "BottomUI").SetActive(isEnable);
            UIUtils.Find(mainViewRoot, "Button").SetActive(isEnable);
        }

        /// <summary>
        /// Joined players get rank data, the opponent list and the one-second timer loop. Others
        /// get only the join button state. The period title and the joined/not-joined panel switch
        /// are applied in both cases.
        /// </summary>
        private void SetMainRootJoinState() {
            if (top.competition.joinGame) {
                RenderTopUI(top.competition);
                RenderBottomUI();
                RestartTimerCoroutine();
            }
            else {
                RenderNotJoinBottomUI();
            }
            RenderTitle();
            SetJoinNotJoinUI(top.competition.joinGame);
        }

        /// <summary>
        /// The join button is enabled only when the snapshot says a lineup has been set.
        /// </summary>
        private void RenderNotJoinBottomUI() {
            UIUtils.Find<UIButton>(mainViewRoot, "BottomUI/JoinApplyUI/JoinBtn").IsEnabled(top.competition.lineupSetting);
        }

        private void RenderTitle() {
            // 랭킹 기간
            UIUtils.Find<UILabel>(mainViewRoot, "TopUI/RankData/Condition/Period").Text(Localization.Get("rankWar_period"),
                top.competition.eventStartDtm.ToString("yyyy.MM.dd"), top.competition.eventEndDtm.ToString("yyyy.MM.dd"));
        }

        /// <summary>
        /// A bestRanking of 0 is treated as having no best rank. The TopRank label keeps whatever
        /// it last showed, the notice is shown in its place, and the top-rank reward button stays
        /// hidden.
        /// </summary>
        private void RenderTopUI(Competition competition) {

            UIUtils.Find<UILabel>(mainViewRoot, "TopUI/RankData/Rank").text = competition.currentRanking.ToString();
            UIUtils.Find<UILabel>(mainViewRoot, "TopUI/RankData/RewardRank").text = competition.currentRanking.ToString();
            UIUtils.Find<UILabel>(mainViewRoot, "TopUI/RankData/TopRankNotice").text = competition.calculateTime.ToString();

            if (competition.bestRanking != 0) {
                UIUtils.Find<UILabel>(mainViewRoot, "TopUI/RankData/TopRank").text = competition.bestRanking.ToString("N0");
            }

            UIUtils.Find(mainViewRoot, "TopUI/RankData/PPPenalty").SetActive(competition.lineupDebuff);
            UIUtils.Find(mainViewRoot, "TopUI/RankData/TopRank").SetActive(!(competition.bestRanking == 0));
            UIUtils.Find(mainViewRoot, "TopUI/RankData/TopRankNotice").SetActive(competition.bestRanking == 0);
            // The reward button appears only when a best rank exists and its reward has not been
            // claimed. For example, bestRanking 12 with obtainBestReward false shows it.
            UIUtils.Find(mainViewRoot, "TopUI/RankData/TopRankRewardBtn").SetActive(!competition.obtainBestReward && competition.bestRanking != 0);
        }

        private void SetJoinNotJoinUI(bool isJoin) {
            UIUtils.Find(mainViewRoot, "TopUI/RankData").SetActive(isJoin);
            UIUtils.Find(mainViewRoot, "TopUI/NotJoinUI").SetActive(!isJoin);
            UIUtils.Find(mainViewRoot, "BottomUI/JoinUI").SetActive(isJoin);
            UIUtils.Find(mainViewRoot, "BottomUI/JoinApplyUI").SetActive(!isJoin);
        }

        /// <summary>
        /// Called every second by the timer loop. Below five challenges a countdown is shown. When
        /// it reaches zero or below, a silent READ fetch is started instead, so the server's
        /// updated count replaces the snapshot. At five or more, the Max marker replaces the
        /// countdown.
        /// </summary>
        private void RefreshChallengeTime() {
            if (top.competition.challengeCount < 5) {
                if (top.competition.RemainChallengeSecond <= 0) {
                    StartCoroutine(PostGetRankingTop(CompetitionReadType.READ, isRefreshUI: false));
                }
                else {
                    var time = GetRemainSecond(top.competition.RemainChallengeSecond);

                    // Only the minute and second parts are shown, so the hour part is dropped. For
                    // example, 125 seconds gives (0, 2, 5) and the label reads 02:05.
                    UIUtils.Find<UILabel>(mainViewRoot, "BottomUI/JoinUI/FrameData/Timer/RemainTime").Text("{0:D2}:{1:D2}", (int)time.y, (int)time.z);

                    UIUtils.Find(mainViewRoot, "BottomUI/JoinUI/FrameData/Timer/Max").SetActive(false);
                    UIUtils.Find(mainViewRoot, "BottomUI/JoinUI/FrameData/Timer/RemainTime").SetActive(true);
                }
            }
            else {
                UIUtils.Find(mainViewRoot, "BottomUI/JoinUI/FrameData/Timer/Max").SetActive(true);
                UIUtils.Find(mainViewRoot, "BottomUI/JoinUI/FrameData/Timer/RemainTime").SetActive(false);
            }

            RefreshChallengeCount();
        }

        private void RefreshChallengeCount() {
            // One indicator per challenge, Count1 to Count5. For example, challengeCount 3 lights
            // Count1, Count2 and Count3 and hides Count4 and Count5.
            for (var i = 0; i < 5; ++i) {
                UIUtils.Find(mainViewRoot, "BottomUI/JoinUI/FrameData/Timer/Count{0}", i + 1).SetActive(top.competition.challengeCount >= i + 1);
            }
        }

        /// <summary>
        /// The three branches are checked in order, so a positive rewardDate wins over
        /// isObtainReward. The reward button's collider and effect are switched off in the first
        /// two branches and on only in the countdown branch, so only the countdown state lets the
        /// player claim.
        /// </summary>
        private void RefreshObtainRewardTime() {
            if (top.competition.rewardDate > 0) {
                // rewardDate is read as milliseconds since 1970-01-01 and shifted by nine hours
                // before only the hour is displayed. For example, 3,600,000 ms gives 01:00, then
                // 10:00, and the label gets "10".
                System.DateTime dateTime = new System.DateTime(1970, 1, 1).AddMilliseconds((double)top.competition.rewardDate).AddHours(9d);

                UIUtils.Find<UILabel>(mainViewRoot, "TopUI/RankData/FirstTime").Text(Localization.Get("ranking_battle_main_text26"), dateTime.Hour.ToString("D2"));

                UIUtils.Find(mainViewRoot, "TopUI/RankData/Timer").SetActive(false);
                UIUtils.Find(mainViewRoot, "TopUI/RankData/Rewarded").SetActive(false);
                UIUtils.Find(mainViewRoot, "TopUI/RankData/FirstTime").SetActive(true);
                UIUtils.Find<UILabel>(mainViewRoot, "TopUI/RankData/ChallengeText").text = Localization.Get("ranking_battle_main_text24");

                UIUtils.Find<BoxCollider>(mainViewRoot, "TopUI/RankData/RewardBtn").enabled = false;
                UIUtils.Find<EffectManager>(mainViewRoot, "TopUI/RankData/RewardBtn/Effect").Set(false);
            }
            else if (top.competition.isObtainReward == true) {
                UIUtils.Find(mainViewRoot, "TopUI/RankData/Timer").SetActive(false);
                UIUtils.Find(mainViewRoot, "TopUI/RankData/Rewarded").SetActive(true);
                UIUtils.Find(mainViewRoot, "TopUI/RankData/FirstTime").SetActive(false);
                UIUtils.Find<UILabel>(mainViewRoot, "TopUI/RankData/ChallengeText").text = Localization.Get("ranking_battle_main_text24");

                UIUtils.Find<BoxCollider>(mainViewRoot, "TopUI/RankData/RewardBtn").enabled = false;
                UIUtils.Find<EffectManager>(mainViewRoot, "TopUI/RankData/RewardBtn/Effect").Set(false);
            }
            else {
                // Unlike the challenge timer, this label takes the hour and minute parts; 3725
                // seconds gives 1 and 2.
                var time = GetRemainSecond(top.competition.RemainObtainRewardSecond);
                UIUtils.Find<UILabel>(mainViewRoot, "TopUI/RankData/Timer/Time").Text(Localization.Get("ranking_battle_main_text27"), (int)time.x, (int)time.y);

                UIUtils.Find(mainViewRoot, "TopUI/RankData/Timer").SetActive(true);
                UIUtils.Find(mainViewRoot, "TopUI/RankData/Rewarded").SetActive(false);
                UIUtils.Find(mainViewRoot, "TopUI/RankData/FirstTime").SetActive(false);
                UIUtils.Find<UILabel>(mainViewRoot, "TopUI/RankData/ChallengeText").text = Localization.Get("ranking_battle_main_text23");
                UIUtils.Find<BoxCollider>(mainViewRoot, "TopUI/RankData/RewardBtn").enabled = true;
                UIUtils.Find<EffectManager>(mainViewRoot, "TopUI/RankData/RewardBtn/Effect").Set(true);
            }
        }

        /// <summary>
        /// RefreshTimer is called once per loop start; after that, each second both timers and the
        /// challenge indicators are redrawn from the snapshot. The loop runs until
        /// RestartTimerCoroutine stops it by name or this component stops its coroutines.
        /// </summary>
        private IEnumerator CheckRemainTimeState() {
            top.competition.RefreshTimer();
            while (true) {
                RefreshChallengeTime();
                RefreshObtainRewardTime();
                yield return new WaitForSeconds(1.0f);
            }
        }

        /// <summary>
        /// The result packs hours into x, minutes into y and seconds into z. The arithmetic is
        /// integer division on the long before storing as float, so no fractions appear. Zero or
        /// negative input yields (0, 0, 0). For example, 3725 gives (1, 2, 5).
        /// </summary>
        private Vector3 GetRemainSecond(long remainSecond) {
            float hour = 0;
            float minute = 0;
            float second = 0;

            if (remainSecond > 0) {
                hour = remainSecond / (60 * 60);
                minute = (remainSecond % (60 * 60)) / 60;
                second = (remainSecond % (60 * 60)) % 60;
            }

            return new Vector3(hour, minute, second);
        }

        /// <summary>
        /// The same two panels are also toggled by SetJoinNotJoinUI. Here they are set again before
        /// the list is filled.
        /// </summary>
        private void RenderBottomUI() {
            UIUtils.Find(mainViewRoot, "BottomUI/JoinApplyUI").SetActive(!top.competition.joinGame);
            UIUtils.Find(mainViewRoot, "BottomUI/JoinUI").SetActive(top.competition.joinGame);

            if (top.competition.joinGame) {
                RefreshEnemyList(top.competitionNormalTeams);
            }
        }

        private void RefreshEnemyList(List<CompetitionNormalTeam> competitionNormalTeams) {
            // Assigning Data hands the list to the scroll panel, which creates rows with
            // OnCreateEnemy and fills them with OnRenderEnemy. An empty list shows the Empty
            // placeholder.
            UIUtils.Find<DataHolder>(mainViewRoot, "BottomUI/JoinUI/GameList/ScrollView/Data").Data = competitionNormalTeams;
            UIUtils.Find(mainViewRoot, "BottomUI/JoinUI/Empty").SetActive(competitionNormalTeams.Count == 0);
        }

        private void OnCreateEnemy(GameObject go) {
            // The handler is wired once per created row and reads the row's DataHolder at click
            // time, so a row that is later re-rendered with another team passes that team.
            EventDelegate.Add(UIUtils.Find<UIButton>(go, "StartBtn").onClick, () => OnClickStartBtn(go.GetComponent<DataHolder>().Data as CompetitionNormalTeam));
        }

        /// <summary>
        /// The team name is written to both the label and its Sub child. The start button's effect
        /// is on only while challengeCount is above zero, and the Disable overlay shows only when
        /// it is exactly zero.
        /// </summary>
        private void OnRenderEnemy(GameObject go, object value) {
            CompetitionNormalTeam normalTeam = (CompetitionNormalTeam)value;
            SpriteStyles.LargeTeamLogo(UIUtils.Find<UISprite>(go, "TeamLogo"), normalTeam.preferedTeam, new Vector3(0.5f, 0.5f, 1f));

            UIUtils.Find<UILabel>(go, "Rank").text = normalTeam.currentRanking.ToString();
            UIUtils.Find<UILabel>(go, "TP").text = normalTeam.power.ToString("N0");
            UIUtils.Find<UILabel>(go, "TeamName").text = normalTeam.opponentTeamName;
            UIUtils.Find<UILabel>(go, "TeamName/Sub").text = normalTeam.opponentTeamName;
            UIUtils.Find<UILabel>(go, "Level").text = normalTeam.opponentTeamLevel.ToString();

            UIUtils.Find<EffectManager>(go, "StartBtn").Set(top.competition.challengeCount > 0);
            UIUtils.Find(go, "StartBtn/Disable").SetActive(top.competition.challengeCount == 0);
        }

        private void OnRedrawEnemy(GameObject go, object value) {

        }

        // 새로 고침 버튼을 눌렀을 때...
        private void OnClickRefreshEnemyBtn() {
            // The UPDATE fetch runs without a fade. The arrow tween is reset before playing, so
            // repeated clicks restart the spin from its start.
            StartCoroutine(PostGetRankingTop(CompetitionReadType.UPDATE, false));
            var tween = Find<TweenRotation>("MAIN/BottomUI/JoinUI/FrameData/RefreshBtn/Arrow");
            tween.ResetToBeginning();
            tween.PlayForward();
        }

        private void OnClickPPPaneltyInfoPopup() {
            // Only a joined player with a lineup set gets the static popup. Everyone else gets the
            // not-entered variant with the lineup condition from the snapshot.
            if (top.competition.joinGame && top.competition.lineupSetting) {
                Ranking_ConditionPopup.Open();
            }
            else {
                UIManager.Instance.Popup<Ranking_ConditionPopup>().Open_NotEntry(top.competition.competitionLineupCondition);
            }
        }

        private void OnClickRevengePopupBtn() {
            Ranking_RevengePopup.Open(top.competition);
        }

        private void OnClickRewardInfoBtn() {
            Ranking_RewardListPopup.Open();
        }

        private void OnClickManualBtn() {
            UIManager.Instance.Popup<Tutorial_ModeGuidePopup>().Open(TutorialModeGuideType.RankingBattle);
        }

        private void OnClickGetRewardBtn() {
            StartCoroutine("PostGetReward");
        }

        /// <summary>
        /// On success only top.competition is replaced with the server's copy. The timer loop is
        /// restarted so the reward display switches state immediately, then the rewards popup
        /// opens.
        /// </summary>
        private IEnumerator PostGetReward() {
            Loading = true;

            using (var req = HttpApi.PostRankingGetReward()) {
                while (!req.State.IsFinal()) yield return null;

                if (!req.ResultState.IsOK()) {
                    Loading = false;
                    yield break;
                }

                CompetitionRewardResult result = req.GetResponse<CompetitionRewardResult>();
                top.competition = result.competition;
                RestartTimerCoroutine();
                UIManager.Instance.Popup<CommonItemRewardPopup>().Open(result.rewards);
            }

            Loading = false;
        }

        /// <summary>
        /// The chosen team is kept for the ready screen, the team-info popup and the match request.
        /// </summary>
        private void OnClickStartBtn(CompetitionNormalTeam normalTeam) {
            vsNormalTeam = normalTeam;

            SetViewState(RankingViewState.READY, isFirstShow: false);
        }

        private void OnClickRecordBtn() {
            Ranking_RecordPopup.Open();
        }

        private void OnClickOrderBtn() {
            // This handler is passed to RemoveEventLineup as an action. When that call returns
            // true, the lineup view is not opened from here.
            if (NPBUIManager.Instance.RemoveEventLineup(new System.Action(this.OnClickOrderBtn))) { return; }
            LineupView.ShowLineup(LineupType.COMPETITION_RANKING, LineupPrevState.RankingBattle);
        }

        private void OnClickRankingBtn() {
            Ranking_RankingPopup.Open(top.competition);
        }

        private void OnClickJoinBtn() { // 랭킹전 참여.
            StartCoroutine("PostJoinRanking");
        }

        /// <summary>
        /// MAIN leaves to home. READY behaves like the back button and goes back to MAIN with a
        /// READ fetch.
        /// </summary>
        internal override void OnEscapePressed() {
            switch (viewState) {
                case RankingViewState.MAIN:
                    NPBUIManager.Instance.GoToHome();
                    break;
                case RankingViewState.READY:
                    OnClickBackBtn();
                    break;
                default:
                    break;
            }
        }

        private IEnumerator PostJoinRanking() { // 랭킹전 참여.
            Loading = true;

            using (var req = HttpApi.PostJoinRanking()) {
                while (!req.State.IsFinal()) yield return null;

                if (!req.ResultState.IsOK()) {
                    Loading = false;
                    yield break;
                }

                // The join response replaces the whole snapshot and the main screen is re-rendered
                // in place with no fade, which also starts the timer loop when the response says
                // the player has joined.
                top = req.GetResponse<CompetitionTop>();
                SetMainRootJoinState();
            }

            Loading = false;
        }

        #endregion

        #region Ready View

        private void RenderReadyRoodUI(bool isFirstShow) {
            // The buff is reset on every entry, which also rewrites the player's TP label.
            // RenderVSPlayerUI writes that label again right after, with the same unbuffed value.
            IsActiveBuff = false;
            RenderVSPlayerUI(top.competition, vsNormalTeam);
            RenderBuffUI(top.competition);

            // 이펙트 연출...
            StartCoroutine(HideNShowEffect(RankingViewState.READY, true, isFirstShow));
        }

        /// <summary>
        /// The left side shows the player's saved team and the snapshot's rank and power. The right
        /// side shows the chosen opponent. Ranks and powers are formatted with N0 group separators.
        /// </summary>
        private void RenderVSPlayerUI(Competition competition, CompetitionNormalTeam normalTeam) {
            SpriteStyles.LargeTeamLogo(UIUtils.Find<UISprite>(readyViewRoot, "Teams/MyLogo"), CommonData.team.preferedTeam.Value, new Vector3(0.8f, 0.8f, 1f));
            SpriteStyles.LargeTeamLogo(UIUtils.Find<UISprite>(readyViewRoot, "Teams/EnemyLogo"), normalTeam.preferedTeam, new Vector3(0.8f, 0.8f, 1f));

            UIUtils.Find<UILabel>(readyViewRoot, "Teams/MyRank").Text(Localization.Get("ranking_battle_common_text01"), competition.currentRanking.ToString("N0"));
            UIUtils.Find<UILabel>(readyViewRoot, "Teams/EnemyRank").Text(Localization.Get("ranking_battle_common_text01"), normalTeam.currentRanking.ToString("N0"));

            UIUtils.Find<UILabel>(readyViewRoot, "Teams/MyTable/TP").text = top.competition.teamPower.ToString("N0");
            UIUtils.Find<UILabel>(readyViewRoot, "Teams/EnemyTable/TP").text = normalTeam.power.ToString("N0");

            UIUtils.Find<UILabel>(readyViewRoot, "Teams/MyTeamName").text = CommonData.team.name;
            UIUtils.Find<UILabel>(readyViewRoot, "Teams/EnemyTeamName").text = normalTeam.opponentTeamName;
        }

        /// <summary>
        /// The diamond cost and the TP bonus come from the snapshot, and OnClickBuff and
        /// SetBuffCheck use the same two fields.
        /// </summary>
        private void RenderBuffUI(Competition competition) {
            UIUtils.Find<UILabel>(readyViewRoot, "Item/Dia").text = competition.consumeDiamondAtTeamPower.ToString();
            UIUtils.Find<UILabel>(readyViewRoot, "Item/TP").text = competition.teamPowerBuff.ToString("N0");
        }

        private void OnClickBuff() {
            // Turning the buff off is always allowed. Turning it on requires enough diamonds; for
            // example, a cost of 50 with 30 diamonds leaves an inactive buff unchanged. No
            // diamonds are deducted here; the flag is only sent with the match request.
            if (isActiveBuff || CommonData.user.diamond >= top.competition.consumeDiamondAtTeamPower) {
                IsActiveBuff = !IsActiveBuff;
            }
        }

        private void SetBuffCheck(bool isActive) {
            UIUtils.Find(readyViewRoot, "Item/Check").SetActive(isActive);

            if (isActive == true) {
                // The shown TP is the base plus the bonus; for example, 12000 and 500 display as
                // 12,500 under N0 formatting.
                UIUtils.Find<UILabel>(readyViewRoot, "Teams/MyTable/TP").text = (top.competition.teamPower + top.competition.teamPowerBuff).ToString("N0");
            }
            else {
                UIUtils.Find<UILabel>(readyViewRoot, "Teams/MyTable/TP").text = top.competition.teamPower.ToString("N0");
            }
        }

        /// <summary>
        /// Going back always refetches with READ and fades the ready root out before the main root
        /// fades in.
        /// </summary>
        private void OnClickBackBtn() {
            SetViewState(RankingViewState.MAIN, isFirstShow: false);
        }

        /// <summary>
        /// The popup opens directly with the opponent's user id and AI flag, with no request made
        /// from this view.
        /// </summary>
        private void OnClickTeamInfoBtn() {
            UIManager.Instance.Popup<LineupInfoPopup>().Open((long)vsNormalTeam.opponentUserId, vsNormalTeam.isAITeam, LineupType.COMPETITION_RANKING);
        }

        /// <summary>
        /// Fetches the opponent's order for the given user, and on success opens the same lineup
        /// popup as OnClickTeamInfoBtn.
        /// </summary>
        private IEnumerator GetEnemyTeamInfo(long userId) {
            Loading = true;

            using (var req = HttpApi.GetRankingOrder(userId)) {
                while (!req.State.IsFinal()) yield return null;

                if (!req.ResultState.IsOK()) {
                    Loading = false;
                    yield break;
                }
                UIManager.Instance.Popup<LineupInfoPopup>().Open(userId, vsNormalTeam.isAITeam, LineupType.COMPETITION_RANKING);
            }

            Loading = false;
        }

        private void OnClickGameStartBtn() {
            CompetitionMatchParams matchParams = new CompetitionMatchParams();
            matchParams.competitionGameType = CompetitionGameType.NORMAL;
            // The match is identified by the opponent's slot, not by a team or user id, and the
            // buff flag is sent as it stands at click time.
            matchParams.gameTypeValue = vsNormalTeam.slot;
            matchParams.teamBuff = IsActiveBuff;
            StartCoroutine(PostGameStart(matchParams));
        }

        private IEnumerator PostGameStart(CompetitionMatchParams matchParams) {
            Loading = true;

            using (var req = HttpApi.PostRankingGameStart(matchParams)) {
                while (!req.State.IsFinal()) yield return null;

                if (!req.ResultState.IsOK()) {
                    Loading = false;
                    yield break;
                }

                var result = req.GetResponse<CompetitionStartResult>();

                // On success the start result is packed into the scene parameters, both as the
                // in-game data and as the full result, and the loading scene is loaded. Loading is
                // cleared after the using block.
                GameStartDataParam param = new GameStartDataParam();
                param.simpleIngame = result.ingame;
                param.competitionStartResult = result;
                param.type = LeagueType.CompetitionRanking;
                UIManager.Instance.LoadLevel("LoadingScene", param);
            }

            Loading = false;
        }

        #endregion
    }
}
