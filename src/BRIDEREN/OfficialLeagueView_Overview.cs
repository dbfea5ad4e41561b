/*
 * Shows the pre-game overview screen for an official league match. Show asks the server for game
 * overviews for the game's series and round, and the returned list becomes the set of pages the
 * screen steps through. curIndex picks one overview and the tactics entry at the same position in
 * tacticsDatas, and SetInfo redraws the team, league-table and tactics-button content from that
 * pair. OnFirstShow hooks up the buttons and both pitcher grids, whose rows get long-press
 * handlers and are drawn against the current overview's home/away side. Tactics edits confirmed in
 * the popup are written back into tacticsDatas, so paging away and back keeps them.
 */
using System.Collections.Generic;
using UnityEngine;
using Valvador;

namespace BRIDEREN
{
    public class OfficialLeagueView_Overview : Valvador.UILayer
    {
        // Vars
        [UnityEngine.SerializeField] OfficialLeagueView officialLeagueView;

        /// <summary>
        /// Kept from Show; its series, round, hour and minute feed the labels, and it is also the
        /// source the tactics list is built from.
        /// </summary>
        OfficialLeagueGameData                  gameData;
        /// <summary>
        /// Server response; read by position with curIndex, alongside tacticsDatas at the same
        /// index.
        /// </summary>
        List<OfficialLeagueGameOverview>        gameOverviews;
        OfficialLeagueGameOverview              curOverview;

        List<OfficialLeagueGameSummary>         gamesummaries = new List<OfficialLeagueGameSummary>();

        List<OF_TacticsData>                    tacticsDatas; // 게임마다 전술데이터 분류해둠.
        /// <summary>
        /// A deep clone of tacticsDatas[curIndex], so changes made in the tactics popup do not
        /// touch the stored entry until OK writes the result back.
        /// </summary>
        OF_TacticsData                          curTacticsData;
        /// <summary>
        /// Shared index into gameOverviews and tacticsDatas; Prev and Next wrap it around at both
        /// ends.
        /// </summary>
        int                                     curIndex;

        /// <summary>
        /// Assigned in OnFirstShow; SetLeagueInfo sets it back to the first tab on every redraw.
        /// </summary>
        TabButtonController                     tabControl;

        public override Valvador.UILayerTypes LayerType 
        {
            get 
            {
                return Valvador.UILayerTypes.Default;
            } 
        }

        /// <summary>
        /// Starts again from the first page and shows nothing yet; the layer opens only after the
        /// response reaches ShowInfo.
        /// </summary>
        public void Show(OfficialLeagueGameData gameData)
        {
            this.gameData = gameData;
            curIndex = 0;
            
            OfficialLeagueGameOverviewParam param = new OfficialLeagueGameOverviewParam()
            {
                series = gameData.series,
                round = gameData.round
            };
            
            Valvador.UIManager.Instance.WaitForResponse<List<OfficialLeagueGameOverview>>(HttpApi.PostOF_GameOverview(param),
                delegate (List<OfficialLeagueGameOverview> res) 
                {   
                    // Runs only when the request answers, so everything below depends on that
                    // response.
                    ShowInfo(res);
                });
        }

        void ShowInfo(List<OfficialLeagueGameOverview> gameoverviews)
        {
            this.gameOverviews = gameoverviews;
            // Rebuilt from gameData on each response, so tactics edits from an earlier Show are
            // dropped.
            this.tacticsDatas = OF_TacticsDataUtils.ConvertData(gameData);
            // The layer is shown before SetInfo, which uses tabControl from OnFirstShow.
            this.ShowLayer();

            SetInfo();
        }

        // Events
        protected override void OnFirstShow()
        {
            tabControl = Find<TabButtonController>("Info/LeagueInfo/TabBtn");

            EventDelegate.Add(Find<UIButton>("Info/HelpBtn").onClick, this.OnClick_HelpBtn);
            EventDelegate.Add(Find<UIButton>("Info/TeamInfoBtn").onClick, this.OnClick_TeamInfoBtn);
            EventDelegate.Add(Find<UIButton>("Info/Page/PrevBtn").onClick, this.OnClick_PrevBtn);
            EventDelegate.Add(Find<UIButton>("Info/Page/NextBtn").onClick, this.OnClick_NextBtn);
            EventDelegate.Add(Find<UIButton>("Info/TacticsBtn").onClick, this.OnClick_TacticsBtn);
            EventDelegate.Add(Find<UIButton>("Info/BackBtn").onClick, this.OnClick_BackBtn);
            // Both the Process and Against grids share the same create and render callbacks, so
            // their rows are built and drawn the same way.
            Find<Valvador.DataGridPanel>("Info/LeagueInfo/Process/Scroll/Table/Data").OnCreateItem = this.OnCreate_StartPicherInfo;
            Find<Valvador.DataGridPanel>("Info/LeagueInfo/Against/Scroll/Table/Data").OnCreateItem = this.OnCreate_StartPicherInfo;

            Find<Valvador.DataGridPanel>("Info/LeagueInfo/Process/Scroll/Table/Data").RenderItem = this.OnRender_StartPicherInfo;
            Find<Valvador.DataGridPanel>("Info/LeagueInfo/Against/Scroll/Table/Data").RenderItem = this.OnRender_StartPicherInfo;
        }

        void SetInfo()
        {
            // Both lists must have an entry at curIndex; an empty response makes this index out of
            // range.
            curOverview = gameOverviews[curIndex];
            // Cloned again on each redraw, so the working copy always starts from what is stored
            // in tacticsDatas.
            curTacticsData = this.tacticsDatas[curIndex].DeepClone();

            SetTeamInfo();
            SetLeagueInfo();

            // 시리즈 정보 갱신
            Find("Info/Page/PrevBtn").SetActive(gameData.series == OfficialLeagueSeries.REGULAR);
            // Paging is offered only in the regular series; in other series the screen stays on
            // index 0.
            Find("Info/Page/NextBtn").SetActive(gameData.series == OfficialLeagueSeries.REGULAR);
            
            // The localized format is filled with the clone's matchFrom and matchTo values.
            Find<UILabel>("Info/TacticsBtn/Label").text = string.Format(Localization.Get("OF_GameReady_TacticBtn"), curTacticsData.matchFrom, curTacticsData.matchTo);
        }

        void SetTeamInfo()
        {
            // ----------------------------------------------------
            // Team
            // ----------------------------------------------------
            GameObject go = Find("Info/TeamInfo");

            string round = string.Empty;
            // Regular games show the round number in a localized format; any other series shows
            // its localized series name instead.
            switch(gameData.series)
            {
                case OfficialLeagueSeries.REGULAR:      round = string.Format(Localization.Get("League_gameInfo_text01"), gameData.round); break;
                default:                                round = gameData.series.ToLocalizedString(); break;
            }
            
            go.Find<UILabel>("Round").text = round;
            // Two-digit padding, e.g. hour 7 and minute 5 give "07:05".
            go.Find<UILabel>("Time").text = string.Format("{0:D2}:{1:D2}", gameData.hour, gameData.minute);
            go.Find<UILabel>("My/HomeAway/Label").text = HomeAwayUtils.ToLocalization(curOverview.MyTeamHomeAway);
            SpriteStyles.LargeTeamLogo(go.Find<UISprite>("My/TeamLogo/Sprite"), curOverview.MyTeamOrigin);
            go.Find<UILabel>("My/TP").text = curOverview.MyTeamTP;
            go.Find<UILabel>("My/TeamName").text = curOverview.MyTeamName;
            // My tactic count comes from the editable clone, while the opponent's count comes from
            // the server overview.
            go.Find("My/Tactics").SetActive(curTacticsData.applyTactics.Count > 0);
            go.Find<UILabel>("My/Tactics/Amount").text = curTacticsData.applyTactics.Count.ToString("N0");
            
            go.Find<UILabel>("Other/HomeAway/Label").text = HomeAwayUtils.ToLocalization(curOverview.OtherTeamHomeAway);
            SpriteStyles.LargeTeamLogo(go.Find<UISprite>("Other/TeamLogo/Sprite"), curOverview.OtherTeamOrigin);
            go.Find<UILabel>("Other/TP").text = curOverview.OtherTeamTP;
            go.Find<UILabel>("Other/TeamName").text = curOverview.OtherTeamName;
            go.Find("Other/Tactics").SetActive(curOverview.OtherTeamTactics.Count > 0);
            go.Find<UILabel>("Other/Tactics/Amount").text = curOverview.OtherTeamTactics.Count.ToString("N0");
        }

        void SetLeagueInfo()
        {
            GameObject go = Find("Info/LeagueInfo");

            // League Info - 진행 스코어보드
            go.Find<UILabel>("Process/Scroll/Table/Rank/My").text = curOverview.MyTeamRank;
            go.Find<UILabel>("Process/Scroll/Table/Rank/Other").text = curOverview.OtherTeamRank;
            go.Find<UILabel>("Process/Scroll/Table/Result/My").text = curOverview.MyTeamResult;
            go.Find<UILabel>("Process/Scroll/Table/Result/Other").text = curOverview.OtherTeamResult;
            go.Find<UILabel>("Process/Scroll/Table/TeamBa/My").text = curOverview.MyTeamBA;
            go.Find<UILabel>("Process/Scroll/Table/TeamBa/Other").text = curOverview.OtherTeamBA;
            go.Find<UILabel>("Process/Scroll/Table/TeamEra/My").text = curOverview.MyTeamERA;
            go.Find<UILabel>("Process/Scroll/Table/TeamEra/Other").text = curOverview.OtherTeamERA;
            // Both tables bind the same pitcherOverviewList; only the team labels above differ.
            go.Find<Valvador.DataHolder>("Process/Scroll/Table/Data").Data = curOverview.pitcherOverviewList;
            
            // League Info - 상대전적 스코어보드
            go.Find<UILabel>("Against/Scroll/Table/Rank/My").text = curOverview.MyTeamRank;
            go.Find<UILabel>("Against/Scroll/Table/Rank/Other").text = curOverview.OtherTeamRank;
            go.Find<UILabel>("Against/Scroll/Table/Result/My").text = curOverview.MyTeamAgainstResult;
            go.Find<UILabel>("Against/Scroll/Table/Result/Other").text = curOverview.OtherTeamAgainstResult;
            go.Find<UILabel>("Against/Scroll/Table/TeamBa/My").text = curOverview.MyTeamAgainstBA;
            go.Find<UILabel>("Against/Scroll/Table/TeamBa/Other").text = curOverview.OtherTeamAgainstBA;
            go.Find<UILabel>("Against/Scroll/Table/TeamEra/My").text = curOverview.MyTeamAgainstERA;
            go.Find<UILabel>("Against/Scroll/Table/TeamEra/Other").text = curOverview.OtherTeamAgainstERA;
            go.Find<Valvador.DataHolder>("Against/Scroll/Table/Data").Data = curOverview.pitcherOverviewList;
            
            // Scroll positions and the tab are reset so each page opens at the top of the first
            // tab.
            go.Find<ResetScrollPosition>("Process/Scroll").Reset();
            go.Find<ResetScrollPosition>("Against/Scroll").Reset();

            tabControl.SelectIndex = 0;
        }

        void OnCreate_StartPicherInfo(GameObject go)
        {
            // A long press on either starting-pitcher card goes to OnLongPress_Player.
            go.Find<Valvador.DataEventSource>("My/Card").OnEvent.Add(new Valvador.DataEvents(){OnLongPress = this.OnLongPress_Player});   
            go.Find<Valvador.DataEventSource>("Other/Card").OnEvent.Add(new Valvador.DataEvents() { OnLongPress = this.OnLongPress_Player });
            
            // Lets a drag that starts on a card still scroll the list.
            go.Find("My/Card").AddComponent<UIDragScrollView>();
            go.Find("Other/Card").AddComponent<UIDragScrollView>();
        }

        void OnRender_StartPicherInfo(GameObject go, object value)
        {
            // Each row value is one entry of pitcherOverviewList bound in SetLeagueInfo.
            OfficialLeaguePitcherOverview overview = (OfficialLeaguePitcherOverview)value;

            go.Find<UILabel>("GameRound").text = string.Format(Localization.Get("League_gameInfo_text10"), overview.gameRound);

            // My
            HomeAway my_type = curOverview.MyTeamHomeAway;
            // The same home/away value of my team is passed to both the My and the Other getters
            // below, which take it as their side argument.
            PlayerAbility my_ability = overview.GetMyTeamStartPitcherAbility(my_type);

            // N0 adds group separators and no decimals, e.g. 12345 shows as "12,345" under an
            // English culture.
            go.Find<UILabel>("My/PP").text = overview.GetMyStartPitcherPP(my_type).ToString("N0");
            go.Find<Valvador.DataHolder>("My/Card").Data = overview.GetMyStartPitcher(my_type);
            go.Find<UILabel>("My/Control").AbilityValueColor(my_ability.GetValue(PlayerAbilityType.CONTROL));
            go.Find<UILabel>("My/Movement").AbilityValueColor(my_ability.GetValue(PlayerAbilityType.MOVEMENT));
            go.Find<UILabel>("My/Offspeed").AbilityValueColor(my_ability.GetValue(PlayerAbilityType.OFFSPEED));
            go.Find<UILabel>("My/PitcherFielding").AbilityValueColor(my_ability.GetValue(PlayerAbilityType.P_FIELDING));
            go.Find<UILabel>("My/Stamina").AbilityValueColor(my_ability.GetValue(PlayerAbilityType.STAMINA));
            
            // Other
            PlayerAbility other_ability = overview.GetOtherTeamStartPitcherAbility(my_type);

            go.Find<UILabel>("Other/PP").text = overview.GetOtherStartPitcherPP(my_type).ToString("N0");
            go.Find<Valvador.DataHolder>("Other/Card").Data = overview.GetOtherStartPitcher(my_type);
            go.Find<UILabel>("Other/Control").AbilityValueColor(other_ability.GetValue(PlayerAbilityType.CONTROL));
            go.Find<UILabel>("Other/Movement").AbilityValueColor(other_ability.GetValue(PlayerAbilityType.MOVEMENT));
            go.Find<UILabel>("Other/Offspeed").AbilityValueColor(other_ability.GetValue(PlayerAbilityType.OFFSPEED));
            go.Find<UILabel>("Other/PitcherFielding").AbilityValueColor(other_ability.GetValue(PlayerAbilityType.P_FIELDING));
            go.Find<UILabel>("Other/Stamina").AbilityValueColor(other_ability.GetValue(PlayerAbilityType.STAMINA));
        }

        void OnClick_HelpBtn()
        {
            Valvador.UIManager.Instance.Popup<Tutorial_ModeGuidePopup>().Open(TutorialModeGuideType.League);
        }

        void OnClick_TeamInfoBtn()
        {
            // Opens the opponent's lineup using the current page's OtherTeamID and OtherTeamAI.
            Valvador.UIManager.Instance.Popup<LineupInfoPopup>().Open(curOverview.OtherTeamID, curOverview.OtherTeamAI, LineupType.OFFICIAL_LEAGUE, 0);
        }

        void OnClick_PrevBtn()
        {
            // Wraps backwards: with 3 overviews, index 0 goes to 2.
            if (this.curIndex == 0)     this.curIndex = gameOverviews.Count - 1;
            else                        this.curIndex --;
            
            SetInfo();
        }

        void OnClick_NextBtn()
        {
            // Wraps forwards: with 3 overviews, index 2 goes back to 0.
            if (this.curIndex == this.gameOverviews.Count - 1)      this.curIndex = 0;
            else                                                    this.curIndex ++;
                        
            SetInfo();
        }

        void OnClick_TacticsBtn()
        {
            // The popup edits the working clone, not the entry stored in tacticsDatas.
            Valvador.PopupState popup = Valvador.UIManager.Instance.Popup<OF_OperationSelectPopup>().Open(OF_OperationPopupType.Edit, this.curTacticsData);
            popup.OnOK = delegate(Valvador.PopupState p)
            {
                // On OK, the popup result replaces the stored entry for this page; SetInfo then
                // re-clones it and redraws the tactics count and button text.
                curTacticsData = (OF_TacticsData)popup.ResultParam;
                this.tacticsDatas[curIndex] = curTacticsData;
                SetInfo();
            };
        }

        void OnClick_BackBtn()
        {
            // Hands navigation back to the parent official league view.
            officialLeagueView.GotoPrevState();
        }
        
        void OnLongPress_Player(Valvador.DataEventSource source)
        {
            // The popup opens only when the card's Data holds a Player.
            Player data = (source as Valvador.DataHolder).Data as Player;
            if(data != null)    Valvador.UIManager.Instance.Popup<PlayerBigCardPopup>().Open(data);
        }
    }
}
