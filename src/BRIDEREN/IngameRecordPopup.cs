/*
 * Box score popup. A main tab picks my team or the other team, a sub tab picks batters or
 * pitchers, and each combination has paged grids with different stat columns. Open fills every
 * grid at once, and SetPage decides which page panels are visible and which Prev and Next buttons
 * are enabled. Batter and pitcher pages keep separate counters, and both counters return to 1
 * whenever a tab changes.
 */
using System;
using Valvador;
using UnityEngine;

namespace BRIDEREN
{
    /// <summary>
    /// The lineups supply the grid rows, and the teams supply the logos and tab names.
    /// </summary>
    public class GameRecordData
    {
        public IngameLineup myLineup;
        public IngameLineup otherLineup;
        public Team myTeam;
        public Team otherTeam;
    }

    public class IngameRecordPopup : NGUIPopup
    {
        /// <summary>
        /// Values match tab indices, because they are cast to and from
        /// TabButtonController.SelectIndex.
        /// </summary>
        private enum MainTabs
        {
            My = 0,
            Other = 1,
        }

        private enum SubTabs
        {
            Batter = 0,
            Pitcher = 1,
        }

        private GameRecordData gameRecordData;

        private MainTabs curMainTab;
        private SubTabs curSubTab;

        /// <summary>
        /// The two sub-tab controllers are always set to the same index, so switching team keeps
        /// the sub tab.
        /// </summary>
        private TabButtonController tabMain;
        private TabButtonController tabSub_My;
        private TabButtonController tabSub_Other;

        /// <summary>
        /// Pages 1 to maxPage are filled with data, and SetPage shows maxPage in the page label.
        /// </summary>
        [SerializeField] int maxPage = 2;

        /// <summary>
        /// Page numbers start at 1, with one counter for the batter sub tab and one for the pitcher
        /// sub tab.
        /// </summary>
        int bt_page = 1;
        int pt_page = 1;


        /// <summary>
        /// Data is stored and all grids are filled before the state is returned. OnShow chooses the
        /// starting tab.
        /// </summary>
        public PopupState Open(GameRecordData gameRecordData)
        {
            this.gameRecordData = gameRecordData;
            ShowLayer();

            SetInfo();

            return state;
        }

        protected override void OnFirstShow()
        {
            tabMain = Find<TabButtonController>("Info/TabBtn");
            tabMain.onSelected = OnSelectedTap_Main;

            tabSub_My = Find<TabButtonController>("Info/My/TabBtn");
            tabSub_My.onSelected = OnSelectedTap_Sub;

            tabSub_Other = Find<TabButtonController>("Info/Other/TabBtn");
            tabSub_Other.onSelected = OnSelectedTap_Sub;

            EventDelegate.Add(Find<UIButton>("Info/Page/PrevBtn").onClick, OnClick_PrevBtn);
            EventDelegate.Add(Find<UIButton>("Info/Page/NextBtn").onClick, OnClick_NextBtn);

            Find<DataGridPanel>("Info/My/Batter/1/Data").RenderItem = OnRender_BatterPage_1;
            Find<DataGridPanel>("Info/My/Batter/2/Data").RenderItem = OnRender_BatterPage_2;
            Find<DataGridPanel>("Info/My/Pitcher/1/Data").RenderItem = OnRender_PitcherPage_1;
            Find<DataGridPanel>("Info/My/Pitcher/2/Data").RenderItem = OnRender_PitcherPage_2;

            Find<DataGridPanel>("Info/Other/Batter/1/Data").RenderItem = OnRender_BatterPage_1;
            Find<DataGridPanel>("Info/Other/Batter/2/Data").RenderItem = OnRender_BatterPage_2;
            Find<DataGridPanel>("Info/Other/Pitcher/1/Data").RenderItem = OnRender_PitcherPage_1;
            Find<DataGridPanel>("Info/Other/Pitcher/2/Data").RenderItem = OnRender_PitcherPage_2;
        }

        /// <summary>
        /// Every show starts on my team's batters.
        /// </summary>
        protected override void OnShow()
        {
            curMainTab = MainTabs.My;
            curSubTab = SubTabs.Batter;

            tabMain.SelectIndex = (int)curMainTab;
            tabSub_My.SelectIndex = (int)curSubTab;
            tabSub_Other.SelectIndex = (int)curSubTab;
        }

        void SetTeamInfo()
        {
            SpriteStyles.SmallTeamLogo(Find<UISprite>("Info/TeamLogo/My/Sprite"), gameRecordData.myTeam.preferedTeam.Value, true);
            SpriteStyles.SmallTeamLogo(Find<UISprite>("Info/TeamLogo/Other/Sprite"), gameRecordData.otherTeam.preferedTeam.Value, true);

            Find<UILabel>("Info/TabBtn/Tap_My/Name").text = gameRecordData.myTeam.name;
            Find<UILabel>("Info/TabBtn/Tap_Other/Name").text = gameRecordData.otherTeam.name;
        }

        void SetInfo()
        {
            SetTeamInfo();

            SetBatterInfo();
            SetPitcherInfo();

            SetPage();
        }

        void SetBatterInfo()
        {
            // Every page grid of one kind gets the same player list. The page renderers differ
            // only in their stat columns: page 1 shows AB, H, HR, RBI and SB, and page 2 shows CS,
            // B, SO, E and DP.
            for(int i = 1; i <= maxPage; i++)
            {
                Find<DataHolder>("Info/My/Batter/{0}/Data", i).Data = gameRecordData.myLineup.AllPlayedBatters;
                Find<DataHolder>("Info/Other/Batter/{0}/Data", i).Data = gameRecordData.otherLineup.AllPlayedBatters;
            }
        }

        void SetPitcherInfo()
        {
            for(int i = 1; i <= maxPage; i++)
            {
                Find<DataHolder>("Info/My/Pitcher/{0}/Data", i).Data = gameRecordData.myLineup.AllPlayedPitchers;
                Find<DataHolder>("Info/Other/Pitcher/{0}/Data", i).Data = gameRecordData.otherLineup.AllPlayedPitchers;
            }
        }

        void SetPage()
        {
            var page = Find("Info/Page");

            // With the pitcher sub tab, pt_page at 2 and maxPage at 2, Prev is enabled, Next is
            // disabled and the label reads 2 / 2.
            int val = curSubTab == SubTabs.Batter ? bt_page : pt_page;

            NGUIUtils.IsEnabled(page.Find<UIButton>("PrevBtn"), val > 1);
            NGUIUtils.IsEnabled(page.Find<UIButton>("NextBtn"), val < maxPage);
            page.Find<UILabel>("PageNum").text = string.Format("{0} / {1}", val, maxPage);

            // Only the selected team's panels are toggled, and the batter and pitcher panels each
            // follow their own page counter.
            if(curMainTab == MainTabs.My)
            {
                Find("Info/My/Batter/1").SetActive(bt_page == 1);
                Find("Info/My/Batter/2").SetActive(bt_page == 2);
                Find("Info/My/Pitcher/1").SetActive(pt_page == 1);
                Find("Info/My/Pitcher/2").SetActive(pt_page == 2);
            }
            else
            {
                Find("Info/Other/Batter/1").SetActive(bt_page == 1);
                Find("Info/Other/Batter/2").SetActive(bt_page == 2);
                Find("Info/Other/Pitcher/1").SetActive(pt_page == 1);
                Find("Info/Other/Pitcher/2").SetActive(pt_page == 2);
            }
        }

        //================================================================================
        // 타자
        //================================================================================
        void OnRender_BatterPage_1(GameObject go, System.Object value)
        {
            // Shared by my team's and the other team's batter page 1 grids, with one row per
            // played batter.
            IngamePlayer player = (IngamePlayer)value;

            go.Find<UILabel>("order").text = player.BattingOrder.ToString();
            go.Find<UILabel>("position").text = LineupPositionUtils.RecordPosition(player.lineupPosition);
            go.Find<UILabel>("name").text = player.DisplayName;
            go.Find<UILabel>("ab").text = player.BatterStat.AB.ToString();
            go.Find<UILabel>("h").text = player.BatterStat.H.ToString();
            go.Find<UILabel>("hr").text = player.BatterStat.HR.ToString();
            go.Find<UILabel>("rbi").text = player.BatterStat.RBI.ToString();
            go.Find<UILabel>("sb").text = player.BatterStat.SB.ToString();
        }

        void OnRender_BatterPage_2(GameObject go, System.Object value)
        {
            IngamePlayer player = (IngamePlayer)value;

            go.Find<UILabel>("order").text = player.BattingOrder.ToString();
            go.Find<UILabel>("position").text = LineupPositionUtils.RecordPosition(player.lineupPosition);
            go.Find<UILabel>("name").text = player.DisplayName;
            go.Find<UILabel>("cs").text = player.BatterStat.CS.ToString();
            go.Find<UILabel>("b").text = player.BatterStat.B.ToString();
            go.Find<UILabel>("so").text = player.BatterStat.SO.ToString();
            go.Find<UILabel>("e").text = player.BatterStat.E.ToString();
            go.Find<UILabel>("dp").text = player.BatterStat.DP.ToString();
        }

        //================================================================================
        // 투수
        //================================================================================
        void OnRender_PitcherPage_1(GameObject go, System.Object value)
        {
            IngamePlayer player = (IngamePlayer)value;

            // Pitchers without a decision show "-". Otherwise the decision value is localized.
            go.Find<UILabel>("decision").text = player.PitcherStat.Decision != null ? I18nUtils.GetLocalizedString(player.PitcherStat.Decision.Value) : "-";
            // This label shows the record position, not a batting order.
            go.Find<UILabel>("order").text = LineupPositionUtils.RecordPosition(player.lineupPosition);
            go.Find<UILabel>("name").text = player.DisplayName;
            go.Find<UILabel>("ip").text = player.PitcherStat.IP.ToString();
            go.Find<UILabel>("pit").text = player.PitcherStat.PIT.ToString();
            go.Find<UILabel>("ra").text = player.PitcherStat.RA.ToString();
            go.Find<UILabel>("er").text = player.PitcherStat.ER.ToString();
            go.Find<UILabel>("so").text = player.PitcherStat.SO.ToString();
        }

        void OnRender_PitcherPage_2(GameObject go, System.Object value)
        {
            // Renders pitcher page 2, showing the B, H and HR columns.
            IngamePlayer player = (IngamePlayer)value;

            go.Find<UILabel>("decision").text = player.PitcherStat.Decision != null ? I18nUtils.GetLocalizedString(player.PitcherStat.Decision.Value) : "-";
            go.Find<UILabel>("order").text = LineupPositionUtils.RecordPosition(player.lineupPosition);
            go.Find<UILabel>("name").text = player.DisplayName;
            go.Find<UILabel>("b").text = player.PitcherStat.B.ToString();
            go.Find<UILabel>("h").text = player.PitcherStat.H.ToString();
            go.Find<UILabel>("hr").text = player.PitcherStat.HR.ToString();
        }


        void OnClick_PrevBtn()
        {
            // Lowers only the page of the current sub tab, never below 1, and SetPage then redraws
            // everything.
            switch(curSubTab)
            {
                case SubTabs.Batter:
                    if(bt_page > 1)
                        bt_page--;
                    break;

                case SubTabs.Pitcher:
                    if(pt_page > 1)
                        pt_page--;
                    break;
            }

            SetPage();
        }

        void OnClick_NextBtn()
        {
            // Raises only the page of the current sub tab, and SetPage then redraws the buttons,
            // label and panels.
            switch(curSubTab)
            {
                case SubTabs.Batter:
                    if(bt_page < 3)
                        bt_page++;
                    break;

                case SubTabs.Pitcher:
                    if(pt_page < 3)
                        pt_page++;
                    break;
            }

            SetPage();
        }

        /// <summary>
        /// A team change resets both page counters and returns to batters. Both sub controllers are
        /// synced so the new team's sub tab matches.
        /// </summary>
        void OnSelectedTap_Main(int selectedIndex)
        {
            curMainTab = (MainTabs)selectedIndex;

            bt_page = 1;
            pt_page = 1;
            curSubTab = SubTabs.Batter;

            tabSub_My.SelectIndex = (int)curSubTab;
            tabSub_Other.SelectIndex = (int)curSubTab;

            SetPage();
        }

        /// <summary>
        /// A sub tab change resets both page counters and mirrors the index to the other team's sub
        /// controller.
        /// </summary>
        void OnSelectedTap_Sub(int selectedIndex)
        {
            curSubTab = (SubTabs)selectedIndex;

            bt_page = 1;
            pt_page = 1;

            tabSub_My.SelectIndex = (int)curSubTab;
            tabSub_Other.SelectIndex = (int)curSubTab;

            SetPage();
        }
    }
}
