/*
 * Runs the post-game experience screen. Open stores the lineup, MVP and result, and Init builds
 * the event badges, the team experience display and one player item for the MVP and for each other
 * player in the result. The ShowExp coroutine then plays its phases in order: team experience,
 * team event experience, an optional team level-up popup, player game experience and player event
 * experience. Each phase waits by checking the end flags of the items it started once per frame.
 * The loop sound is on only while a phase animates, and the popup can close only after bShowEnd is
 * set at the very end.
 */
using System.Collections;
using System.Collections.Generic;
using Valvador;
using UnityEngine;

namespace BRIDEREN
{
    public class GameAquireExpPopup : NGUIPopup
    {

        /// <summary>
        /// Team experience display. Init fills it from result.increasedTeamExp, and ShowExp waits
        /// on its ShowTeamExpEnd flag.
        /// </summary>
        [SerializeField] AquireExp_Team teamExp;

        /// <summary>
        /// Instantiated once for the MVP and once per listed teammate. An instance without an
        /// AquireExp_Player component gets no item in the list.
        /// </summary>
        [SerializeField] GameObject prefabPlayerItem;
        /// <summary>
        /// Seconds into a player phase after which the Next button appears. With 2, a phase that
        /// starts at Time.time 10 shows the button from 12 on.
        /// </summary>
        [SerializeField] float checkTime = 2f;

        GameResult result;

        /// <summary>
        /// Kept apart from the list items because it sits under Players/MVP and is tracked by its
        /// own end flag.
        /// </summary>
        AquireExp_Player aquireExp_MvpPlayer;
        List<AquireExp_Player> aquireExp_Players = new List<AquireExp_Player>();

        //얻은 경험치가 있는 팀원들
        List<PlayerExpData> expDatas = new List<PlayerExpData>();

        IngameLineup lineup;

        bool bAllMaxLevel;

        //show 시간
        float showTime;

        //작업 끝났는지
        bool bShowEnd;

        //플레이어 개인 경험치, 이벤트 경험치 연출 끝났는지
        bool bShowEndPlayerExp = false;
        /// <summary>
        /// The wait loops in ShowPlayerGameExp and ShowPlayerEventExp run until both flags are
        /// true. ShowExp resets both flags before each phase.
        /// </summary>
        bool bShowEndMvpPlayerExp = false;

        IngamePlayer mvpPlayer;

        /// <summary>
        /// Seconds since the current player phase started. It returns 0 between phases because each
        /// phase clears showTime when it ends.
        /// </summary>
        public float ElapsedTime { get { return showTime > 0 ? Time.time - showTime : 0; } }

        /// <summary>
        /// Init reads result and mvpPlayer, so the fields are assigned before it runs. The returned
        /// state lets the caller wait for the popup to close.
        /// </summary>
        public PopupState Open(IngameLineup lineup, IngamePlayer mvpPlayer, GameResult result)
        {
            this.lineup = lineup;
            this.result = result;
            this.mvpPlayer = mvpPlayer;

            ShowLayer();

            Init();

            StartCoroutine(ShowExp());

            return state;
        }

        /// <summary>
        /// The player list area and the Next button share one handler, so tapping the list also
        /// closes the popup once the show is over.
        /// </summary>
        protected override void OnFirstShow()
        {
            EventDelegate.Add(Find<UIButton>("Players/List").onClick, OnClick_NextBtn);
            EventDelegate.Add(Find<UIButton>("NextBtn").onClick, OnClick_NextBtn);

            Find<DataGridPanel>("EventBadge/Data").AddChildEventListener(
                new DataEvents()
                {
                    OnPress = Valvador.NPBUIManager.Instance.OnPress_EventBadge,
                }
            );
            Find<DataGridPanel>("EventBadge/Data").RenderItem = OnRender_EventBadge;
        }

        void Init()
        {
            // Both start hidden. ShowExp turns them on during the animated phases and at the end.
            Find("LoopSound").SetActive(false);
            Find("NextBtn").SetActive(false);

            Init_EventInfo();

            bShowEnd = false;

            teamExp.Init(result.increasedTeamExp);

            SetPlayerInitData();
        }

        /// <summary>
        /// Only events for which IsExpEvent is true become badges. They are converted with
        /// LeagueType.StarChallenge.
        /// </summary>
        void Init_EventInfo()
        {
            //이벤트 경험치 있는 것만
            var eventItem = result.modeEvents.FindAll(p => p.IsExpEvent());

            var brigeInfos = ModeBrigeEventInfoUtils.ConvertData(eventItem, LeagueType.StarChallenge);

            Find<DataHolder>("EventBadge/Data").Data = brigeInfos;
        }

        /// <summary>
        /// Phases run strictly one after another. Each one starts only after the previous one
        /// reports that it has ended.
        /// </summary>
        IEnumerator ShowExp()
        {
            yield return new WaitForSeconds(.5f);
            //팀경험치
            if(result.increasedTeamExp != null)
            {
                Find("LoopSound").SetActive(true);

                teamExp.ShowTeamExpEnd = false;
                teamExp.ShowTeamExp();

                // ShowTeamExp is expected to set ShowTeamExpEnd back to true. Until it does, this
                // coroutine yields once per frame.
                while(!teamExp.ShowTeamExpEnd)
                {
                    yield return null;
                }

                // The event team phase runs only when eventExp is above 0.
                if(result.increasedTeamExp.eventExp > 0)
                {
                    teamExp.ShowTeamExpEnd = false;
                    teamExp.ShowEventTeamExp();

                    while(!teamExp.ShowTeamExpEnd)
                    {
                        yield return null;
                    }
                }

                //팀 레벨업
                if(result.increasedTeamExp.IsLevelup)
                {
                    // The sound stops before the level-up popup, and the show resumes only after
                    // that popup is closed.
                    Find("LoopSound").SetActive(false);

                    var popup = UIManager.Instance.Popup<TeamLevelupConfirmPopup>().Open(result.increasedTeamExp);
                    while(popup.State.IsClosed() == false)
                    {
                        yield return null;
                    }
                }
            }

            Find("LoopSound").SetActive(false);

            yield return new WaitForSeconds(.3f);

            //선수경험치
            if(!IsAllPlayerMaxLevel())
            {
                Find("LoopSound").SetActive(true);
                bShowEndPlayerExp = false;
                bShowEndMvpPlayerExp = false;

                yield return StartCoroutine(ShowPlayerGameExp());

                // Runs only if at least one result entry has eventExp above 0. The flags are reset
                // because the game phase left them true.
                if(result.increasedPlayerExp.FindAll(p => { return p.eventExp > 0; }).Count > 0)
                {
                    bShowEndPlayerExp = false;
                    bShowEndMvpPlayerExp = false;

                    yield return StartCoroutine(ShowPlayerEventExp());
                }
            }

            Find("LoopSound").SetActive(false);
            // Setting bShowEnd is what lets OnClick_NextBtn close the popup.
            bShowEnd = true;
            Find("NextBtn").SetActive(true);
        }

        /// <summary>
        /// Puts every item that is not an alias into its starting experience state.
        /// SetPlayerInitData calls this before any animation runs.
        /// </summary>
        void ShowPlayerDefaultExp()
        {
            if(!aquireExp_MvpPlayer.IsAlias)
            {
                aquireExp_MvpPlayer.ShowDefaultExp();
            }

            foreach(AquireExp_Player p in aquireExp_Players)
            {
                if(!p.IsAlias)
                {
                    p.ShowDefaultExp();
                }
            }
        }

        //개인 경험치 보이기
        IEnumerator ShowPlayerGameExp()
        {
            // Alias items are marked finished at once, so the wait loop below does not wait for
            // them.
            if(!aquireExp_MvpPlayer.IsAlias)
            {
                StartCoroutine(aquireExp_MvpPlayer.ShowGameExp());
            }
            else
            {
                aquireExp_MvpPlayer.bShowGameExpEnd = true;
            }

            foreach(AquireExp_Player p in aquireExp_Players)
            {
                if(!p.IsAlias)
                {
                    StartCoroutine(p.ShowGameExp());
                }
                else
                {
                    p.bShowGameExpEnd = true;
                }
            }

            showTime = Time.time;

            // Each frame the MVP flag is copied, and the list flag stops at the first item that
            // has not finished. For items with flags true, false, true, the scan ends on the
            // second item and bShowEndPlayerExp is false.
            while(!bShowEndPlayerExp || !bShowEndMvpPlayerExp)
            {
                bShowEndMvpPlayerExp = aquireExp_MvpPlayer.bShowGameExpEnd; 

                foreach(AquireExp_Player p in aquireExp_Players)
                {
                    bShowEndPlayerExp = p.bShowGameExpEnd;

                    if(!bShowEndPlayerExp)
                        break;
                }

                // The Next button can appear early, but OnClick_NextBtn does nothing until
                // bShowEnd is true.
                if(ElapsedTime >= checkTime)
                {
                    Find("NextBtn").SetActive(true);
                }

                yield return null;
            }

            showTime = 0;
        }

        //이벤트 경험치 보이기
        IEnumerator ShowPlayerEventExp()
        {
            if(!aquireExp_MvpPlayer.IsAlias)
            {
                StartCoroutine(aquireExp_MvpPlayer.ShowEventExp());
            }
            else
            {
                aquireExp_MvpPlayer.bShowEventExpEnd = true;
            }

            foreach(AquireExp_Player p in aquireExp_Players)
            {
                if(!p.IsAlias)
                {
                    StartCoroutine(p.ShowEventExp());
                }
                else
                {
                    p.bShowEventExpEnd = true;
                }
            }

            showTime = Time.time;

            while(!bShowEndPlayerExp || !bShowEndMvpPlayerExp)
            {
                bShowEndMvpPlayerExp = aquireExp_MvpPlayer.bShowEventExpEnd;

                foreach(AquireExp_Player p in aquireExp_Players)
                {
                    bShowEndPlayerExp = p.bShowEventExpEnd;

                    if(!bShowEndPlayerExp)
                        break;
                }

                if(ElapsedTime >= checkTime)
                {
                    Find("NextBtn").SetActive(true);
                }

                yield return null;
            }

            showTime = 0;
        }

        //선수들 데이터 세팅 (경험치 제외)
        void SetPlayerInitData()
        {
            GameObject mvpObj = UIUtils.Instantiate(prefabPlayerItem, Find("Players/MVP").transform);
            aquireExp_MvpPlayer = mvpObj.GetComponent<AquireExp_Player>();
            if(aquireExp_MvpPlayer != null)
            {
                PlayerExpData mvpPlayerExpData = new PlayerExpData();

                // List.Find returns null when the result has no entry for the MVP. In that case
                // the MVP item receives null data.
                IncreasedPlayerExp mvpPlayerExp = result.increasedPlayerExp.Find(p => p.playerId == mvpPlayer.playerId);
                
                mvpPlayerExpData.player = mvpPlayer;
                mvpPlayerExpData.data = mvpPlayerExp;

                aquireExp_MvpPlayer.SetInfo(mvpPlayerExpData);

                // Puts the MVP item and all its children on the UI layer.
                ChangeLayers(aquireExp_MvpPlayer.transform, LayerMask.NameToLayer("UI"));
            }

            foreach(IncreasedPlayerExp p in result.increasedPlayerExp)
            {
                // The MVP already has its own item, so its entry is skipped here.
                if(p.playerId == mvpPlayer.playerId)
                    continue;

                // Result entries whose player is not in the lineup are dropped.
                IngamePlayer player = lineup.FindPlayer(p.playerId);
                if(player != null)
                {
                    PlayerExpData expdata = new PlayerExpData();

                    expdata.player = player;
                    expdata.data = p;

                    expDatas.Add(expdata);
                }
            }

            // Sorting happens before the items are instantiated, so the grid order follows
            // ComparePlayerExpData.
            expDatas.Sort(new ComparePlayerExpData());

            foreach(PlayerExpData data in expDatas)
            {
                GameObject playerObj = UIUtils.Instantiate(prefabPlayerItem, Find("Players/List/Scroll/Data").transform);
                AquireExp_Player exp_player = playerObj.GetComponent<AquireExp_Player>();
                if(exp_player != null)
                {
                    exp_player.SetInfo(data);
                    aquireExp_Players.Add(exp_player);
                }
            }

            // Computed after expDatas is filled, because IsAllPlayerMaxLevel reads it.
            bAllMaxLevel = IsAllPlayerMaxLevel();

            // Reposition lays out the newly added children in the grid.
            Find<UIGrid>("Players/List/Scroll/Data").Reposition();

            ShowPlayerDefaultExp();
        }

        //모든 팀원들이 맥스 레벨인지
        bool IsAllPlayerMaxLevel()
        {
            Player playerData;

            playerData = CommonData.FindPlayer(mvpPlayer.playerId);

            if(mvpPlayer.level < playerData.maxLevel)
            {
                return false;
            }

            foreach(PlayerExpData data in expDatas)
            {
                playerData = CommonData.FindPlayer(data.player.playerId);

                if(data.player.level < playerData.maxLevel)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Walks the hierarchy depth-first, setting the layer on the node and then on every
        /// descendant.
        /// </summary>
        void ChangeLayers(Transform trans, int layer)
        {
            trans.gameObject.layer = layer;

            foreach(Transform child in trans)
            {
                ChangeLayers(child, layer);
            }
        }

        void OnRender_EventBadge(GameObject go, System.Object value)
        {
            var data = (ModeBrigeEventInfo)value;

            UIUtils.Find<UISprite>(go, string.Empty).spriteName = data.badgeSprite;
        }

        /// <summary>
        /// Ignored until the whole show has finished, which means a tap during the animations does
        /// not close the popup.
        /// </summary>
        void OnClick_NextBtn()
        {
            if(bShowEnd)
            {
                OnResult(PopupResults.Close);
            }
        }

        /// <summary>
        /// Escape behaves exactly like the Next button.
        /// </summary>
        internal override void OnEscapePressed()
        {
            OnClick_NextBtn();
        }
    }
}
