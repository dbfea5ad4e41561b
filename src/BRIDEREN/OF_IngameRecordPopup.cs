/*
 * Shows a box score for a SimpleIngame game, with two main tabs (Home, Away) and two sub-tabs
 * (Batter, Pitcher). Each table is split across pages of different stat columns. Open stores the
 * game, shows the layer and fills every table through SetInfo, and OnShow resets the tab
 * selection. When the player's own team is in the game, the Home slot shows that team and the Away
 * slot shows the opponent, whatever their real sides. Both team panels share one set of page
 * counters, which any tab change resets to page 1.
 */
using Valvador;
using System;
using UnityEngine;

namespace BRIDEREN {
    public class OF_IngameRecordPopup : NGUIPopup {
        /// <summary>
        /// The enum values are cast to and from tab indexes, so their order must match the tab
        /// buttons' order.
        /// </summary>
        private enum MainTabs {
            Home,
            Away
        }
        private enum SubTabs {
            Batter,
            Pitcher
        }

        /// <summary>
        /// Number of stat pages per table. It bounds the Next button and the "n / max" label, and
        /// it sets how many page grids SetBatterInfo and SetPitcherInfo fill.
        /// </summary>
        [SerializeField] private int maxPage = 2;

        private SimpleIngame simpleIngame;

        private MainTabs curMainTab;

        private SubTabs curSubTab;

        /// <summary>
        /// 1-based page of the batter tables, shared by the home and away panels; pt_page below
        /// works the same way for the pitcher tables.
        /// </summary>
        private int bt_page = 1;

        private int pt_page = 1;

        private TabButtonController tabMain;

        private TabButtonController tabSub_Away;

        /// <summary>
        /// Each team panel has its own sub-tab controller; the selection handlers keep both on the
        /// same index.
        /// </summary>
        private TabButtonController tabSub_Home;

        public PopupState Open(SimpleIngame simpleIngame) {
            this.simpleIngame = simpleIngame;
            ShowLayer();
            SetInfo();
            return state;
        }

        protected override void OnFirstShow() {
            tabMain = Find<TabButtonController>("Info/TabBtn");
            tabMain.onSelected = OnSelectedTap_Main;

            tabSub_Away = Find<TabButtonController>("Info/Away/TabBtn");
            tabSub_Away.onSelected = OnSelectedTap_Sub;

            tabSub_Home = Find<TabButtonController>("Info/Home/TabBtn");
            tabSub_Home.onSelected = OnSelectedTap_Sub;

            EventDelegate.Add(Find<UIButton>("Info/Page/PrevBtn").onClick, OnClick_PrevBtn);
            EventDelegate.Add(Find<UIButton>("Info/Page/NextBtn").onClick, OnClick_NextBtn);

            // Both teams use the same renderers, since their row layouts match; page 1 and page 2
            // renderers fill different stat columns.
            Find<DataGridPanel>("Info/Away/Batter/1/Data").RenderItem = OnRender_BatterPage_1;
            Find<DataGridPanel>("Info/Away/Batter/2/Data").RenderItem = OnRender_BatterPage_2;
            Find<DataGridPanel>("Info/Away/Pitcher/1/Data").RenderItem = OnRender_PitcherPage_1;
            Find<DataGridPanel>("Info/Away/Pitcher/2/Data").RenderItem = OnRender_PitcherPage_2;
            Find<DataGridPanel>("Info/Home/Batter/1/Data").RenderItem = OnRender_BatterPage_1;
            Find<DataGridPanel>("Info/Home/Batter/2/Data").RenderItem = OnRender_BatterPage_2;
            Find<DataGridPanel>("Info/Home/Pitcher/1/Data").RenderItem = OnRender_PitcherPage_1;
            Find<DataGridPanel>("Info/Home/Pitcher/2/Data").RenderItem = OnRender_PitcherPage_2;
        }

        protected override void OnShow() {
            curMainTab = MainTabs.Home;
            curSubTab = SubTabs.Batter;
            // Each showing starts on the Home tab with the Batter sub-tab selected on both sub
            // controllers.
            tabMain.SelectIndex = (int)curMainTab;
            tabSub_Away.SelectIndex = (int)curSubTab;
            tabSub_Home.SelectIndex = (int)curSubTab;
        }

        private void SetTeamInfo() {
            Team team;
            Team team2;
            // Uses the same slot rule as SetBatterInfo and SetPitcherInfo, so a tab's logo and
            // name match its tables.
            if (simpleIngame.ContainMyTeam) {
                team = simpleIngame.MyTeam;
                team2 = simpleIngame.OtherTeam;
            } else {
                team = simpleIngame.homeTeam;
                team2 = simpleIngame.awayTeam;
            }
            SpriteStyles.SmallTeamLogo(Find<UISprite>("Info/TeamLogo/Home/Sprite"), team.preferedTeam.Value);
            SpriteStyles.SmallTeamLogo(Find<UISprite>("Info/TeamLogo/Away/Sprite"), team2.preferedTeam.Value);
            Find<UILabel>("Info/TabBtn/Tap_Home/Name").text = team.name;
            Find<UILabel>("Info/TabBtn/Tap_Away/Name").text = team2.name;
        }

        private void SetInfo() {
            SetTeamInfo();
            SetBatterInfo();
            SetPitcherInfo();
            SetPage();
        }

        private void SetBatterInfo() {
            // Sorts the game's own batter lists in place by GetBatterSortingOrder, so starters and
            // their substitutes appear together in batting order.
            simpleIngame.result.away.batters.Sort((IngameBatterResult x, IngameBatterResult y) => GetBatterSortingOrder(x.playerId).CompareTo(GetBatterSortingOrder(y.playerId)));
            simpleIngame.result.home.batters.Sort((IngameBatterResult x, IngameBatterResult y) => GetBatterSortingOrder(x.playerId).CompareTo(GetBatterSortingOrder(y.playerId)));
            LineupResult myLineupResult;
            LineupResult otherLineupResult;
            if (simpleIngame.ContainMyTeam) {
                myLineupResult = simpleIngame.MyLineupResult;
                otherLineupResult = simpleIngame.OtherLineupResult;
            } else {
                myLineupResult = simpleIngame.result.home;
                otherLineupResult = simpleIngame.result.away;
            }
            // Every page grid of a team gets the same batter list; the pages differ only in which
            // columns their renderer fills.
            for (int i = 1; i <= maxPage; i++) {
                Find<DataHolder>("Info/Home/Batter/{0}/Data", i).Data = myLineupResult.batters;
                Find<DataHolder>("Info/Away/Batter/{0}/Data", i).Data = otherLineupResult.batters;
            }
        }

        private void SetPitcherInfo() {
            LineupResult myLineupResult;
            LineupResult otherLineupResult;
            if (simpleIngame.ContainMyTeam) {
                myLineupResult = simpleIngame.MyLineupResult;
                otherLineupResult = simpleIngame.OtherLineupResult;
            } else {
                myLineupResult = simpleIngame.result.home;
                otherLineupResult = simpleIngame.result.away;
            }
            // Pitchers are not sorted and are shown in the order the lists already have.
            for (int i = 1; i <= maxPage; i++) {
                Find<DataHolder>("Info/Home/Pitcher/{0}/Data", i).Data = myLineupResult.pitchers;
                Find<DataHolder>("Info/Away/Pitcher/{0}/Data", i).Data = otherLineupResult.pitchers;
            }
        }

        private void SetPage() {
            GameObject gameObject = Find("Info/Page");
            // Page state is read from the active sub-tab. For example, batter page 2 with maxPage
            // 2 enables Prev, disables Next and shows "2 / 2".
            int num = (curSubTab == SubTabs.Batter) ? bt_page : pt_page;
            gameObject.Find<UIButton>("PrevBtn").IsEnabled(num > 1);
            gameObject.Find<UIButton>("NextBtn").IsEnabled(num < maxPage);
            gameObject.Find<UILabel>("PageNum").text = $"{num} / {maxPage}";
            // Only the panel of the current main tab is toggled, and both its batter and pitcher
            // page grids follow their own counters.
            if (curMainTab == MainTabs.Away) {
                Find("Info/Away/Batter/1").SetActive(bt_page == 1);
                Find("Info/Away/Batter/2").SetActive(bt_page == 2);
                Find("Info/Away/Pitcher/1").SetActive(pt_page == 1);
                Find("Info/Away/Pitcher/2").SetActive(pt_page == 2);
            } else {
                Find("Info/Home/Batter/1").SetActive(bt_page == 1);
                Find("Info/Home/Batter/2").SetActive(bt_page == 2);
                Find("Info/Home/Pitcher/1").SetActive(pt_page == 1);
                Find("Info/Home/Pitcher/2").SetActive(pt_page == 2);
            }
        }

        private int GetBattingOrder(IngamePlayer player) {
            // A player in the BP position gets the batting order of the first substitution naming
            // them in the plate appearances, or 0 if none does; others take the order from their
            // lineup slot.
            if (player.lineupPosition == LineupPosition.BP) {
                foreach (PlateAppearance plateAppearance in simpleIngame.plateAppearances) {
                    if (plateAppearance.result.substitutions != null) {
                        Substitution[] substitutions = plateAppearance.result.substitutions;
                        foreach (Substitution substitution in substitutions) {
                            if (substitution.playerId == player.playerId) {
                                return substitution.battingOrder;
                            }
                        }
                    }
                }
                return 0;
            }
            return LineupOrderUtils.GetOrder(player.lineupOrder);
        }

        /// <summary>
        /// Builds a sort key of battingOrder * 1000 plus the 1-based index of the plate appearance
        /// where the player was first substituted in. A starter in slot 3 gets 3000, and a
        /// substitute entering that slot at the 12th plate appearance gets 3012, so they sort right
        /// after.
        /// </summary>
        private int GetBatterSortingOrder(long playerId) {
            IngamePlayer ingamePlayer = simpleIngame.FindPlayer(playerId);
            if (ingamePlayer.lineupPosition == LineupPosition.BP) {
                int num = 0;
                foreach (PlateAppearance plateAppearance in simpleIngame.plateAppearances) {
                ++num;
                    if (plateAppearance.result.substitutions != null) {
                        Substitution[] substitutions = plateAppearance.result.substitutions;
                        foreach (Substitution substitution in substitutions) {
                            if (substitution.playerId == ingamePlayer.playerId) {
                                return substitution.battingOrder * 1000 + num;
                            }
                        }
                    }
                }
                // A BP player never found in any substitution gets int.MaxValue and sorts after
                // everyone.
                return int.MaxValue;
            }
            return LineupOrderUtils.GetOrder(ingamePlayer.lineupOrder) * 1000;
        }

        /// <summary>
        /// Page 1 shows at-bats, hits, homeruns, runs batted in and stolen bases after the order,
        /// position and name columns.
        /// </summary>
        private void OnRender_BatterPage_1(GameObject go, object value) {
            IngameBatterResult ingameBatterResult = (IngameBatterResult)value;
            IngamePlayer ingamePlayer = simpleIngame.FindPlayer(ingameBatterResult.playerId);
            go.Find<UILabel>("order").text = GetBattingOrder(ingamePlayer).ToString();
            go.Find<UILabel>("position").text = LineupPositionUtils.RecordPosition(ingamePlayer.lineupPosition);
            go.Find<UILabel>("name").text = ingamePlayer.DisplayName;
            go.Find<UILabel>("ab").text = ingameBatterResult.ab.ToString();
            go.Find<UILabel>("h").text = ingameBatterResult.h.ToString();
            go.Find<UILabel>("hr").text = ingameBatterResult.hr.ToString();
            go.Find<UILabel>("rbi").text = ingameBatterResult.rbi.ToString();
            go.Find<UILabel>("sb").text = ingameBatterResult.sb.ToString();
        }

        /// <summary>
        /// Page 2 repeats order, position and name, then fills the "b", "e" and "dp" labels from
        /// bb, rboe and gidp, beside cs and so.
        /// </summary>
        private void OnRender_BatterPage_2(GameObject go, object value) {
            IngameBatterResult ingameBatterResult = (IngameBatterResult)value;
            IngamePlayer ingamePlayer = simpleIngame.FindPlayer(ingameBatterResult.playerId);
            go.Find<UILabel>("order").text = GetBattingOrder(ingamePlayer).ToString();
            go.Find<UILabel>("position").text = LineupPositionUtils.RecordPosition(ingamePlayer.lineupPosition);
            go.Find<UILabel>("name").text = ingamePlayer.DisplayName;
            go.Find<UILabel>("cs").text = ingameBatterResult.cs.ToString();
            go.Find<UILabel>("b").text = ingameBatterResult.bb.ToString();
            go.Find<UILabel>("so").text = ingameBatterResult.so.ToString();
            go.Find<UILabel>("e").text = ingameBatterResult.rboe.ToString();
            go.Find<UILabel>("dp").text = ingameBatterResult.gidp.ToString();
        }

        private void OnRender_PitcherPage_1(GameObject go, object value) {
            IngamePitcherResult ingamePitcherResult = (IngamePitcherResult)value;
            IngamePlayer ingamePlayer = simpleIngame.FindPlayer(ingamePitcherResult.playerId);
            // A pitcher with no decision shows "-"; the "order" label holds the pitcher's position
            // text, not a batting order.
            go.Find<UILabel>("decision").text = (ingamePitcherResult.decision.HasValue ? I18nUtils.GetLocalizedString(ingamePitcherResult.decision.Value) : "-");
            go.Find<UILabel>("order").text = LineupPositionUtils.RecordPosition(ingamePlayer.lineupPosition);
            go.Find<UILabel>("name").text = ingamePlayer.DisplayName;
            go.Find<UILabel>("ip").text = ingamePitcherResult.IP;
            go.Find<UILabel>("pit").text = ingamePitcherResult.pit.ToString();
            go.Find<UILabel>("ra").text = ingamePitcherResult.r.ToString();
            go.Find<UILabel>("er").text = ingamePitcherResult.er.ToString();
            go.Find<UILabel>("so").text = ingamePitcherResult.so.ToString();
        }

        /// <summary>
        /// The second pitcher page shows walks, hits and homeruns allowed.
        /// </summary>
        private void OnRender_PitcherPage_2(GameObject go, object value) {
            IngamePitcherResult ingamePitcherResult = (IngamePitcherResult)value;
            IngamePlayer ingamePlayer = simpleIngame.FindPlayer(ingamePitcherResult.playerId);
            go.Find<UILabel>("decision").text = (ingamePitcherResult.decision.HasValue ? I18nUtils.GetLocalizedString(ingamePitcherResult.decision.Value) : "-");
            go.Find<UILabel>("order").text = LineupPositionUtils.RecordPosition(ingamePlayer.lineupPosition);
            go.Find<UILabel>("name").text = ingamePlayer.DisplayName;
            go.Find<UILabel>("b").text = ingamePitcherResult.bb.ToString();
            go.Find<UILabel>("h").text = ingamePitcherResult.h.ToString();
            go.Find<UILabel>("hr").text = ingamePitcherResult.hr.ToString();
        }

        /// <summary>
        /// Only the active sub-tab's page counter moves, and it never goes below 1; SetPage then
        /// refreshes the buttons, label and visible grids.
        /// </summary>
        private void OnClick_PrevBtn() {
            switch (curSubTab) {
                case SubTabs.Batter:
                    if (bt_page > 1) {
                        bt_page--;
                    }
                    break;
                case SubTabs.Pitcher:
                    if (pt_page > 1) {
                        pt_page--;
                    }
                    break;
            }
            SetPage();
        }

        /// <summary>
        /// The active sub-tab's counter goes up, capped at 3, and SetPage then refreshes the
        /// display.
        /// </summary>
        private void OnClick_NextBtn() {
            switch (curSubTab) {
                case SubTabs.Batter:
                    if (bt_page < 3) {
                        bt_page++;
                    }
                    break;
                case SubTabs.Pitcher:
                    if (pt_page < 3) {
                        pt_page++;
                    }
                    break;
            }
            SetPage();
        }

        private void OnSelectedTap_Main(int selectedIndex) {
            curMainTab = (MainTabs)selectedIndex;
            // Switching teams resets both page counters and returns both sub controllers to
            // Batter.
            bt_page = (pt_page = 1);
            curSubTab = SubTabs.Batter;
            tabSub_Away.SelectIndex = (int)curSubTab;
            tabSub_Home.SelectIndex = (int)curSubTab;
            SetPage();
        }

        private void OnSelectedTap_Sub(int selectedIndex) {
            curSubTab = (SubTabs)selectedIndex;
            // The sub-tab index is copied to both team controllers, so switching the main tab
            // later shows the same sub-tab.
            bt_page = (pt_page = 1);
            tabSub_Away.SelectIndex = (int)curSubTab;
            tabSub_Home.SelectIndex = (int)curSubTab;
            SetPage();
        }
    }
}
