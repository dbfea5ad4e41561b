/*
 * Shows league standings for two groups, EASTERN and WESTERN, in one popup. The static Open
 * fetches per-group StandingData from the server and passes it to the instance Open, which stores
 * it and shows the popup. OnFirstShow wires the tabs, paging buttons, one render callback per list
 * panel and one sort handler per stat column header. OnShow resets the sort state and builds every
 * list through SetInfo, pushing team rows, ranked batter and pitcher lists and top-player cards
 * into DataHolder components. The OnRender_* callbacks then draw each row from shared fields,
 * while the tab, paging and sort handlers change curSubTab, curPages and the sort fields and
 * rebuild only what they affect.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Valvador;

namespace BRIDEREN
{
    /// <summary>
    /// Popup with a main tab per group and sub tabs for teams, batters, pitchers and top players.
    /// Each sub tab except top players has numbered pages that show different column sets of the
    /// same rows.
    /// </summary>
    public class OF_StandingPopup : NGUIPopup
    {
        /// <summary>
        /// Page count per sub tab, indexed by the SubTabs value. SetPage, the paging handlers and
        /// the per-page setup loops all read it, so it needs an entry for each of the four SubTabs
        /// values.
        /// </summary>
        [SerializeField] private int[] maxPages;
        /// <summary>
        /// Row background tint for eastern rows; SetColor_BGSprite keeps its RGB but replaces the
        /// alpha with a per-row value.
        /// </summary>
        [SerializeField] private Color32 color_East;
        /// <summary>
        /// Row background tint for western rows, used the same way as color_East.
        /// </summary>
        [SerializeField] private Color32 color_West;
        /// <summary>
        /// Colour given to cells whose parent object is named after the current batter or pitcher
        /// sort column, so the active sort column stands out in player rows.
        /// </summary>
        [SerializeField] private Color32 color_HightLight;

        /// <summary>
        /// Per-league promotion and stay settings. SetTeamInfo picks the entry whose type equals
        /// leagueType; with no match, no team row gets a marker.
        /// </summary>
        [SerializeField] private List<OF_LeagueUpDownInfo> leagueUpDownInfos;
        
        /// <summary>
        /// Server result keyed by group. The code indexes EASTERN and WESTERN directly in many
        /// places, so both keys must be present.
        /// </summary>
        private Dictionary<OfficialLeagueGroup, StandingData> standingDatas;
        private OfficialLeagueType leagueType;
        private OfficialLeagueGroup leagueGroup;
        
        private MainTabs curMainTab;
        private SubTabs curSubTab;
        /// <summary>
        /// Current 1-based page per sub tab, indexed by SubTabs. Each main or sub tab change
        /// replaces the array with all ones, so every sub tab restarts at page 1.
        /// </summary>
        private int[] curPages = new int[] { 1, 1, 1, 1 };
        
        /// <summary>
        /// Sort direction per batter column, where true means descending. Keys are added once in
        /// OnFirstShow and reset by InitSortState.
        /// </summary>
        private Dictionary<PlayerStatType, bool> sortDescending_B = new Dictionary<PlayerStatType, bool>();
        /// <summary>
        /// Sort direction per pitcher column, where true means descending. Keys are added and reset
        /// the same way as sortDescending_B.
        /// </summary>
        private Dictionary<PlayerStatType, bool> sortDescending_P = new Dictionary<PlayerStatType, bool>();
        
        /// <summary>
        /// Top-player entries per group, rebuilt by SetTopPlayer. They are cleared first so
        /// repeated shows do not append duplicates.
        /// </summary>
        private List<TopPlayerData> topPlayerInfos_Eastern = new List<TopPlayerData>();
        private List<TopPlayerData> topPlayerInfos_Western = new List<TopPlayerData>();
        
        /// <summary>
        /// Wraps one player's stats for a leaderboard row. value is the sort key GetStatValue takes
        /// from the current column, and rank is the shared rank that Rank assigns after sorting.
        /// </summary>
        private class ListItemData
        {
            public double value;
            public int rank;
            public OfficialLeaguePlayerStats stat;
        }
        
        /// <summary>
        /// The values match tabMain's tab indices, and ToString supplies the EASTERN or WESTERN
        /// segment of the panel paths built in OnSelectedTap_Sub.
        /// </summary>
        private enum MainTabs
        {
            EASTERN,
            WESTERN,
        }
        
        /// <summary>
        /// Each value is also an index into maxPages and curPages and the tab index on both sub tab
        /// controllers.
        /// </summary>
        private enum SubTabs
        {
            Team = 0,
            Batter = 1,
            Pitcher = 2,
            TopPlayer = 3,
        }

        private TabButtonController tabMain;
        private TabButtonController tabSub_Eastern;
        private TabButtonController tabSub_Western;
        
        /// <summary>
        /// Holds the enum's default value until InitSortState sets BA when the popup is shown.
        /// </summary>
        private PlayerStatType curSortType_Batter;
        private PlayerStatType curSortType_Pitcher = PlayerStatType.ERA;

        /// <summary>
        /// Final rank whose team row shows the promotion marker, or null when the league entry has
        /// no promoted teams. Set by SetTeamInfo and read by OnRender_Team.
        /// </summary>
        private int? leagueUpRank;
        /// <summary>
        /// Final rank whose team row shows the stay marker, or null when there is none or the rank
        /// falls outside the eastern team count.
        /// </summary>
        private int? leagueStayRank;
        
        /// <summary>
        /// Requests the standings and opens the popup only after the response arrives. The callback
        /// captures leagueType and leagueGroup for the instance Open.
        /// </summary>
        public static void Open(OfficialLeagueType leagueType, OfficialLeagueGroup leagueGroup)
        {
            UIManager.Instance.WaitForResponse<Dictionary<OfficialLeagueGroup, StandingData>>(HttpApi.GetOF_Standings(), (res) =>
            {
                UIManager.Instance.Popup<OF_StandingPopup>().Open(res, leagueType, leagueGroup);
            });
        }
        
        /// <summary>
        /// Stores the data that OnShow and every builder read, then shows the popup and returns its
        /// state.
        /// </summary>
        public PopupState Open(Dictionary<OfficialLeagueGroup, StandingData> standingDatas, OfficialLeagueType leagueType, OfficialLeagueGroup leagueGroup)
        {
            this.standingDatas = standingDatas;
            this.leagueType = leagueType;
            this.leagueGroup = leagueGroup;
            return ShowPopup();
        }
        
        /// <summary>
        /// One-time wiring: the main tab and both groups' sub tabs, the shared paging buttons, a
        /// RenderItem callback for every team, batter, pitcher and top-player panel in both groups,
        /// and a sort handler on every stat header.
        /// </summary>
        protected override void OnFirstShow()
        {
            tabMain = Find<TabButtonController>("Info/TabBtn");
            // Both sub tab controllers share one handler. OnSelectedTap_Sub builds both groups'
            // lists, so the handler does not need to know which group raised it.
            tabMain.onSelected = OnSelectedTap_Main;
            
            tabSub_Eastern = Find<TabButtonController>("Info/EASTERN/TabBtn");
            tabSub_Eastern.onSelected = OnSelectedTap_Sub;
            
            tabSub_Western = Find<TabButtonController>("Info/WESTERN/TabBtn");
            tabSub_Western.onSelected = OnSelectedTap_Sub;

            // One pair of paging buttons serves both groups; they act on curSubTab's entry in
            // curPages.
            EventDelegate.Add(Find<UIButton>("Info/Page/PrevBtn").onClick, OnClick_PrevBtn);
            EventDelegate.Add(Find<UIButton>("Info/Page/NextBtn").onClick, OnClick_NextBtn);
            
            
            // Each panel gets its own adapter method, so the shared OnRender_Team, OnRender_Batter
            // and OnRender_Pitcher helpers receive the group and the page whose columns they
            // should fill.
            Find<DataScrollPanel>("Info/EASTERN/Team/1/List/Scroll/Data").RenderItem = OnRender_Team_East_1;
            Find<DataScrollPanel>("Info/EASTERN/Team/2/List/Scroll/Data").RenderItem = OnRender_Team_East_2;
            
            Find<DataScrollPanel>("Info/EASTERN/Batter/1/List/Scroll/Data").RenderItem = OnRender_Batter_East_1;
            Find<DataScrollPanel>("Info/EASTERN/Batter/2/List/Scroll/Data").RenderItem = OnRender_Batter_East_2;
            Find<DataScrollPanel>("Info/EASTERN/Batter/3/List/Scroll/Data").RenderItem = OnRender_Batter_East_3;
            Find<DataScrollPanel>("Info/EASTERN/Batter/4/List/Scroll/Data").RenderItem = OnRender_Batter_East_4;
            
            Find<DataScrollPanel>("Info/EASTERN/Pitcher/1/List/Scroll/Data").RenderItem = OnRender_Pitcher_East_1;
            Find<DataScrollPanel>("Info/EASTERN/Pitcher/2/List/Scroll/Data").RenderItem = OnRender_Pitcher_East_2;
            Find<DataScrollPanel>("Info/EASTERN/Pitcher/3/List/Scroll/Data").RenderItem = OnRender_Pitcher_East_3;
            Find<DataScrollPanel>("Info/EASTERN/Pitcher/4/List/Scroll/Data").RenderItem = OnRender_Pitcher_East_4;
            
            // Top-player panels are grids. Each grid is bound to an adapter that tells
            // OnRender_TopPlayer which group it belongs to and whether it shows batter or pitcher
            // cards.
            Find<DataGridPanel>("Info/EASTERN/TopPlayer/Batter/List/Scroll/Data").RenderItem = OnRender_TopPlayer_East_Batter;
            Find<DataGridPanel>("Info/EASTERN/TopPlayer/Pitcher/List/Scroll/Data").RenderItem = OnRender_TopPlayer_East_Pitcher;
            
            
            Find<DataScrollPanel>("Info/WESTERN/Team/1/List/Scroll/Data").RenderItem = OnRender_Team_West_1;
            Find<DataScrollPanel>("Info/WESTERN/Team/2/List/Scroll/Data").RenderItem = OnRender_Team_West_2;

            Find<DataScrollPanel>("Info/WESTERN/Batter/1/List/Scroll/Data").RenderItem = OnRender_Batter_West_1;
            Find<DataScrollPanel>("Info/WESTERN/Batter/2/List/Scroll/Data").RenderItem = OnRender_Batter_West_2;
            Find<DataScrollPanel>("Info/WESTERN/Batter/3/List/Scroll/Data").RenderItem = OnRender_Batter_West_3;
            Find<DataScrollPanel>("Info/WESTERN/Batter/4/List/Scroll/Data").RenderItem = OnRender_Batter_West_4;
            
            Find<DataScrollPanel>("Info/WESTERN/Pitcher/1/List/Scroll/Data").RenderItem = OnRender_Pitcher_West_1;
            Find<DataScrollPanel>("Info/WESTERN/Pitcher/2/List/Scroll/Data").RenderItem = OnRender_Pitcher_West_2;
            Find<DataScrollPanel>("Info/WESTERN/Pitcher/3/List/Scroll/Data").RenderItem = OnRender_Pitcher_West_3;
            Find<DataScrollPanel>("Info/WESTERN/Pitcher/4/List/Scroll/Data").RenderItem = OnRender_Pitcher_West_4;
            
            Find<DataGridPanel>("Info/WESTERN/TopPlayer/Batter/List/Scroll/Data").RenderItem = OnRender_TopPlayer_West_Batter;
            Find<DataGridPanel>("Info/WESTERN/TopPlayer/Pitcher/List/Scroll/Data").RenderItem = OnRender_TopPlayer_West_Pitcher;
            
            
            string strPath = string.Empty;
                                    
            // A single EventDelegate aimed at OnClick_TitleSortBtn is reused for every header.
            // Only its first parameter changes per stat type before it is added to the header
            // buttons.
            EventDelegate sortEvent = new EventDelegate(this, nameof(OnClick_TitleSortBtn));
            
            // Only stat types with a page of 1 or more have a header button. IsBatter decides
            // whether the button sits under Batter or Pitcher, and which direction dictionary gets
            // the key.
            foreach (PlayerStatType type in System.Enum.GetValues(typeof(PlayerStatType)))
            {
                if (type.GetPage() < 1)
                    continue;
                
                if (type.IsBatter())
                {
                    // Dictionary.Add throws if the key already exists, so this loop may run only
                    // once per instance. InitSortState later uses the indexer to reset the values.
                    sortDescending_B.Add(type, true);
                    strPath = string.Format("Batter/{0}/Title/{1}", type.GetPage(), type.GetFieldName());
                }
                else
                {
                    sortDescending_P.Add(type, true);
                    strPath = string.Format("Pitcher/{0}/Title/{1}", type.GetPage(), type.GetFieldName());
                }
                
                // A new Parameter object is built for each type and placed in slot 0. It carries
                // that stat type into OnClick_TitleSortBtn when the header is clicked.
                EventDelegate.Parameter param = new EventDelegate.Parameter();
                param.value = type;
                param.expectedType = typeof(PlayerStatType);
                sortEvent.parameters[0] = param;
                
                // The same header path exists under both groups, so both groups' headers get the
                // handler.
                EventDelegate.Add(Find<UIButton>("Info/EASTERN/{0}", strPath).onClick, sortEvent);
                EventDelegate.Add(Find<UIButton>("Info/WESTERN/{0}", strPath).onClick, sortEvent);
            }
        }
        
        /// <summary>
        /// Resets sort columns and directions before SetInfo, because the player lists are
        /// collected and sorted by the current sort type. The sub tab is set to Team, and the main
        /// tab follows the group the caller passed.
        /// </summary>
        protected override void OnShow()
        {
            InitSortState();
            SetState_SortBtn();
            
            SetInfo();
            
            // Any group other than EASTERN opens on the western tab.
            curMainTab = leagueGroup == OfficialLeagueGroup.EASTERN ? MainTabs.EASTERN : MainTabs.WESTERN;
            curSubTab = SubTabs.Team;
            
            tabMain.SelectIndex = (int)curMainTab;
        }
        
        /// <summary>
        /// SetTeamInfo runs first because it sorts teamStats by finalRank. The player collectors
        /// then take their qualification threshold from teamStats[0], and SetPage runs last so it
        /// sees the built lists.
        /// </summary>
        private void SetInfo()
        {
            SetTeamInfo();
            
            SetSort_BatterStats();
            SetSort_PitcherStats();
            
            SetTopPlayer();
            SetPage();
        }
        
        /// <summary>
        /// Resolves the promotion and stay ranks for leagueType, sorts both groups' teams by
        /// finalRank and gives the sorted list to every team page panel with a click handler.
        /// </summary>
        private void SetTeamInfo()
        {
            // Cleared first so a league entry that is missing, or has zero counts, leaves no
            // marker from an earlier show.
            leagueUpRank = null;
            leagueStayRank = null;
            
            OF_LeagueUpDownInfo info = leagueUpDownInfos.Find(p => p.type == leagueType);
            if (info != null)
            {
                if (info.upTeamCount > 0)
                    leagueUpRank = info.UpRank;
                
                // The stay marker is kept only when StayRank is below the eastern team count. For
                // example, with 6 eastern teams a StayRank of 5 is kept and 6 is dropped. The
                // eastern count is used for both groups.
                if (info.stayTeamCount > 0 && info.StayRank < standingDatas[OfficialLeagueGroup.EASTERN].teamStats.Count)
                    leagueStayRank = info.StayRank;
            }
            
            // Sorts in place, ascending by finalRank, so the team at index 0 has the lowest
            // finalRank. The player collectors depend on this order.
            standingDatas[OfficialLeagueGroup.EASTERN].teamStats.Sort((x, y) => x.finalRank.CompareTo(y.finalRank));
            standingDatas[OfficialLeagueGroup.WESTERN].teamStats.Sort((x, y) => x.finalRank.CompareTo(y.finalRank));
            
            // Every team page holds the same sorted list. Pages differ only in which columns
            // OnRender_Team fills.
            for (int pageNum = 1; pageNum <= maxPages[(int)SubTabs.Team]; pageNum++)
            {
                Find<DataHolder>("Info/EASTERN/Team/{0}/List/Scroll/Data", pageNum).Data = standingDatas[OfficialLeagueGroup.EASTERN].teamStats;
                Find<DataHolder>("Info/WESTERN/Team/{0}/List/Scroll/Data", pageNum).Data = standingDatas[OfficialLeagueGroup.WESTERN].teamStats;
                
                // Existing child listeners are removed before one is added, so running this on
                // every show does not stack OnClick_TeamInfo handlers.
                Find<DataScrollPanel>("Info/EASTERN/Team/{0}/List/Scroll/Data", pageNum).RemoveAllChildEventListener();
                Find<DataScrollPanel>("Info/WESTERN/Team/{0}/List/Scroll/Data", pageNum).RemoveAllChildEventListener();
                
                Find<DataScrollPanel>("Info/EASTERN/Team/{0}/List/Scroll/Data", pageNum).AddChildEventListener(new DataEvents()
                {
                    OnClick = OnClick_TeamInfo,
                });
                
                Find<DataScrollPanel>("Info/WESTERN/Team/{0}/List/Scroll/Data", pageNum).AddChildEventListener(new DataEvents()
                {
                    OnClick = OnClick_TeamInfo,
                });
            }
        }
        
        /// <summary>
        /// Comparison for List.Sort on batter rows. It orders by the current column's value in the
        /// stored direction and breaks ties by more plate appearances, then more games.
        /// </summary>
        private int Compare_BatterStats(ListItemData x, ListItemData y)
        {
            bool isDescending = sortDescending_B[curSortType_Batter];
            
            // Multiplying by -1 flips the order when descending. For example, x = 0.300 and y =
            // 0.250 give CompareTo 1, which becomes -1, so 0.300 sorts first.
            int result = x.value.CompareTo(y.value) * (isDescending ? -1 : 1);
            
            if (result == 0)
            {
                // y is compared with x, so on equal values the player with more plate appearances
                // comes first whatever the sort direction.
                result = y.stat.bs.pa.CompareTo(x.stat.bs.pa);
                
                if (result == 0)
                    result = y.stat.g.CompareTo(x.stat.g);
            }
            
            return result;
        }
        
        /// <summary>
        /// Comparison for pitcher rows. It orders by the current pitcher column in its stored
        /// direction and breaks ties by larger ip, then more games.
        /// </summary>
        private int Compare_PitcherStats(ListItemData x, ListItemData y)
        {
            bool isDescending = sortDescending_P[curSortType_Pitcher];
            
            int result = x.value.CompareTo(y.value) * (isDescending ? -1 : 1);
            
            if (result == 0)
            {
                // y is compared with x, so equal values put the larger ip first, then the larger
                // game count, in both directions.
                result = y.stat.ps.ip.CompareTo(x.stat.ps.ip);
                
                if (result == 0)
                    result = y.stat.g.CompareTo(x.stat.g);
            }
            
            return result;
        }
        
        /// <summary>
        /// Assigns competition ranks to a list that is already sorted. Equal values share the rank
        /// of their first occurrence, and the next different value takes its 1-based position. For
        /// example, 0.350, 0.320, 0.320, 0.300 get ranks 1, 2, 2, 4. It reads stats[0], so callers
        /// pass only non-empty lists.
        /// </summary>
        private void Rank(List<ListItemData> stats)
        {
            int rank = 1;
            double value = stats[0].value;
            for (int i = 0; i < stats.Count; i++)
            {
                ListItemData data = stats[i];
                // Exact equality on doubles decides a shared rank. Tie-breakers in the comparer
                // change the row order but not the rank.
                if (data.value != value)
                {
                    rank = i + 1;
                    value = data.value;
                }
                data.rank = rank;
            }
        }
        
        /// <summary>
        /// Builds one group's batter leaderboard for curSortType_Batter. When qualify is set it
        /// drops batters below the plate-appearance threshold, then sorts and ranks the rest.
        /// </summary>
        private List<ListItemData> CollectBatterStats(StandingData data, bool qualify)
        {
            List<ListItemData> statDatas = new List<ListItemData>();
            
            // Threshold is 3.1 plate appearances per game played by teamStats[0], the
            // lowest-finalRank team after SetTeamInfo's sort. For example, 30 games gives 93. It
            // needs at least one team entry.
            int tresholdPA = Mathf.RoundToInt(3.1f * data.teamStats[0].g);
            foreach (OfficialLeaguePlayerStats stat in data.batterStats)
            {
                // Without qualify, every batter is listed whatever their plate appearances.
                if (qualify && stat.bs.pa < tresholdPA)
                    continue;
                
                ListItemData statData = new ListItemData();
                statData.stat = stat;
                statData.value = GetStatValue(curSortType_Batter, stat);
                
                statDatas.Add(statData);
            }
            
            // Sorting and ranking are skipped for an empty list because Rank reads the first
            // element.
            if (statDatas.Count > 0)
            {
                statDatas.Sort(Compare_BatterStats);
                Rank(statDatas);
            }
            
            return statDatas;
        }
        
        /// <summary>
        /// Builds one group's pitcher leaderboard for curSortType_Pitcher the same way as
        /// CollectBatterStats, with its own threshold.
        /// </summary>
        private List<ListItemData> CollectPitcherStats(StandingData data, bool qualify)
        {
            List<ListItemData> statDatas = new List<ListItemData>();
            
            // A qualifying pitcher needs ip of at least the game count of teamStats[0]. For
            // example, 30 games requires ip of 30 or more.
            int tresholdIP = data.teamStats[0].g;
            foreach (OfficialLeaguePlayerStats stat in data.pitcherStats)
            {
                if (qualify && stat.ps.ip < tresholdIP)
                    continue;
                
                ListItemData statData = new ListItemData();
                statData.stat = stat;
                statData.value = GetStatValue(curSortType_Pitcher, stat);
                
                statDatas.Add(statData);
            }
            
            // Skipped when empty because Rank reads the first element.
            if (statDatas.Count > 0)
            {
                statDatas.Sort(Compare_PitcherStats);
                Rank(statDatas);
            }
            
            return statDatas;
        }
        
        /// <summary>
        /// Applies the qualification filter only when sorting by the rate columns OBP, SLG, RISP or
        /// BA; counting columns list every batter. It then gives the result to all batter pages of
        /// both groups.
        /// </summary>
        private void SetBatterInfo()
        {
            bool qualify = false;
            switch (curSortType_Batter)
            {
                case PlayerStatType.OBP:
                case PlayerStatType.SLG:
                case PlayerStatType.RISP:
                case PlayerStatType.BA:
                    qualify = true;
                    break;
            }
            
            List<ListItemData> datasEast = CollectBatterStats(standingDatas[OfficialLeagueGroup.EASTERN], qualify);
            List<ListItemData> datasWest = CollectBatterStats(standingDatas[OfficialLeagueGroup.WESTERN], qualify);
            
            // Every batter page holds the same ranked list, so switching pages shows other columns
            // of the same rows in the same order.
            for (int pageNum = 1; pageNum <= maxPages[(int)SubTabs.Batter]; pageNum++)
            {
                Find<DataHolder>("Info/EASTERN/Batter/{0}/List/Scroll/Data", pageNum).Data = datasEast;
                Find<DataHolder>("Info/WESTERN/Batter/{0}/List/Scroll/Data", pageNum).Data = datasWest;
            }
            
            // The Empty object appears only when no batter passed the filter for that group.
            Find("Info/EASTERN/Batter/Empty").SetActive(datasEast.Count == 0);
            Find("Info/WESTERN/Batter/Empty").SetActive(datasWest.Count == 0);
        }
        
        private void SetPitcherInfo()
        {
            // Applies the qualification filter only when sorting by ERA, WR or WHIP, then fills
            // all pitcher pages of both groups and their Empty objects.
            bool qualify = false;
            switch (curSortType_Pitcher)
            {
                case PlayerStatType.ERA:
                case PlayerStatType.WR:
                case PlayerStatType.WHIP:
                    qualify = true;
                    break;
            }
            List<ListItemData> datasEast = CollectPitcherStats(standingDatas[OfficialLeagueGroup.EASTERN], qualify);
            List<ListItemData> datasWest = CollectPitcherStats(standingDatas[OfficialLeagueGroup.WESTERN], qualify);
            
            for (int pageNum = 1; pageNum <= maxPages[(int)SubTabs.Pitcher]; pageNum++)
            {
                Find<DataHolder>("Info/EASTERN/Pitcher/{0}/List/Scroll/Data", pageNum).Data = datasEast;
                Find<DataHolder>("Info/WESTERN/Pitcher/{0}/List/Scroll/Data", pageNum).Data = datasWest;
            }
            
            Find("Info/EASTERN/Pitcher/Empty").SetActive(datasEast.Count == 0);
            Find("Info/WESTERN/Pitcher/Empty").SetActive(datasWest.Count == 0);
        }
        
        /// <summary>
        /// Turns each group's topPlayers dictionary into TopPlayerData entries in a fixed order,
        /// splits them into batter and pitcher grids, and toggles each grid's Empty object.
        /// </summary>
        private void SetTopPlayer()
        {
            // Display order for the top-player cards. A type missing from this array gets -1 from
            // Array.IndexOf and so sorts ahead of every listed type.
            PlayerStatType[] statOrder = new PlayerStatType[]
            {
                PlayerStatType.BA,
                PlayerStatType.HR,
                PlayerStatType.RBI,
                PlayerStatType.H,
                PlayerStatType.SB,
                PlayerStatType.OBP,
                PlayerStatType.ERA,
                PlayerStatType.W,
                PlayerStatType.WR,
                PlayerStatType.SV,
                PlayerStatType.HLDP,
                PlayerStatType.SO,
            };

            topPlayerInfos_Eastern.Clear();
            topPlayerInfos_Western.Clear();
            
            // A null topPlayers leaves that group's list empty, so both of its grids get empty
            // lists and show their Empty objects.
            if (standingDatas[OfficialLeagueGroup.EASTERN].topPlayers != null)
            {
                foreach (var pair in standingDatas[OfficialLeagueGroup.EASTERN].topPlayers)
                {
                    TopPlayerData data = new TopPlayerData();
                    data.type = pair.Key;
                    data.stats = pair.Value;
                    topPlayerInfos_Eastern.Add(data);
                }
                
                topPlayerInfos_Eastern.Sort((x, y) => 
                {
                    return System.Array.IndexOf(statOrder, x.type).CompareTo(System.Array.IndexOf(statOrder, y.type));
                });
            }
            
            if (standingDatas[OfficialLeagueGroup.WESTERN].topPlayers != null)
            {
                foreach (var pair in standingDatas[OfficialLeagueGroup.WESTERN].topPlayers)
                {
                    TopPlayerData data = new TopPlayerData();
                    data.type = pair.Key;
                    data.stats = pair.Value;
                    topPlayerInfos_Western.Add(data);
                }
                
                topPlayerInfos_Western.Sort((x, y) => 
                {
                    return System.Array.IndexOf(statOrder, x.type).CompareTo(System.Array.IndexOf(statOrder, y.type));
                });
            }
            
            // FindAll keeps the statOrder order inside each half, so each grid shows its cards in
            // the display order above.
            List<TopPlayerData> datasEast_Batter   = topPlayerInfos_Eastern.FindAll(p => p.type.IsBatter());
            List<TopPlayerData> datasEast_Pitcher  = topPlayerInfos_Eastern.FindAll(p => !p.type.IsBatter());
            List<TopPlayerData> datasWest_Batter   = topPlayerInfos_Western.FindAll(p => p.type.IsBatter());
            List<TopPlayerData> datasWest_Pitcher  = topPlayerInfos_Western.FindAll(p => !p.type.IsBatter());
            
            Find<DataHolder>("Info/EASTERN/TopPlayer/Batter/List/Scroll/Data").Data = datasEast_Batter;
            Find<DataHolder>("Info/EASTERN/TopPlayer/Pitcher/List/Scroll/Data").Data = datasEast_Pitcher;
            
            Find<DataHolder>("Info/WESTERN/TopPlayer/Batter/List/Scroll/Data").Data = datasWest_Batter;
            Find<DataHolder>("Info/WESTERN/TopPlayer/Pitcher/List/Scroll/Data").Data = datasWest_Pitcher;
            
            Find("Info/EASTERN/TopPlayer/Batter/List/Empty").SetActive(datasEast_Batter.Count == 0);
            Find("Info/EASTERN/TopPlayer/Pitcher/List/Empty").SetActive(datasEast_Pitcher.Count == 0);
            Find("Info/WESTERN/TopPlayer/Batter/List/Empty").SetActive(datasWest_Batter.Count == 0);
            Find("Info/WESTERN/TopPlayer/Pitcher/List/Empty").SetActive(datasWest_Pitcher.Count == 0);
        }
        
        /// <summary>
        /// Refreshes the shared paging controls for curSubTab and shows only the current page's
        /// objects in both groups.
        /// </summary>
        private void SetPage()
        {
            GameObject pageGo = Find("Info/Page");
            
            UIButton prevButton = UIUtils.Find<UIButton>(pageGo, "PrevBtn");
            UIButton nextButton = UIUtils.Find<UIButton>(pageGo, "NextBtn");
            
            // Prev is enabled above page 1 and Next below maxPages for the current sub tab.
            NGUIUtils.IsEnabled(prevButton, curPages[(int)curSubTab] > 1);
            NGUIUtils.IsEnabled(nextButton, curPages[(int)curSubTab] < maxPages[(int)curSubTab]);
            
            // Shows current and total pages; for example, page 2 of 4 reads "2 / 4".
            UIUtils.Find<UILabel>(pageGo, "PageNum").text = string.Format("{0} / {1}", curPages[(int)curSubTab], maxPages[(int)curSubTab]);
            
            // Only the current sub tab's page objects are toggled. Objects under other sub tabs
            // keep their visibility.
            switch (curSubTab)
            {
                case SubTabs.Team:
                    for (int pageNum = 1; pageNum <= maxPages[(int)curSubTab]; pageNum++)
                    {
                        Find("Info/EASTERN/Team/{0}", pageNum).SetActive(curPages[(int)SubTabs.Team] == pageNum);
                        Find("Info/WESTERN/Team/{0}", pageNum).SetActive(curPages[(int)SubTabs.Team] == pageNum);
                    }
                    break;
                    
                case SubTabs.Batter:
                    for (int pageNum = 1; pageNum <= maxPages[(int)curSubTab]; pageNum++)
                    {
                        Find("Info/EASTERN/Batter/{0}", pageNum).SetActive(curPages[(int)SubTabs.Batter] == pageNum);
                        Find("Info/WESTERN/Batter/{0}", pageNum).SetActive(curPages[(int)SubTabs.Batter] == pageNum);
                    }
                    break;
                    
                case SubTabs.Pitcher:
                    for (int pageNum = 1; pageNum <= maxPages[(int)curSubTab]; pageNum++)
                    {
                        Find("Info/EASTERN/Pitcher/{0}", pageNum).SetActive(curPages[(int)SubTabs.Pitcher] == pageNum);
                        Find("Info/WESTERN/Pitcher/{0}", pageNum).SetActive(curPages[(int)SubTabs.Pitcher] == pageNum);
                    }
                    break;
                    
                // The top-player tab has no numbered pages: page 1 shows the batter grid and page
                // 2 the pitcher grid.
                case SubTabs.TopPlayer:
                    Find("Info/EASTERN/TopPlayer/Batter").SetActive(curPages[(int)SubTabs.TopPlayer] == 1);
                    Find("Info/EASTERN/TopPlayer/Pitcher").SetActive(curPages[(int)SubTabs.TopPlayer] == 2);
                    
                    Find("Info/WESTERN/TopPlayer/Batter").SetActive(curPages[(int)SubTabs.TopPlayer] == 1);
                    Find("Info/WESTERN/TopPlayer/Pitcher").SetActive(curPages[(int)SubTabs.TopPlayer] == 2);
                    break;
            }
        }

        /// <summary>
        /// Matches a team by userId within one group. List.Find returns null when no team has that
        /// id.
        /// </summary>
        private OfficialLeagueTeamStats GetTeamStats(OfficialLeagueGroup group, long teamId)
        {
            return standingDatas[group].teamStats.Find(p => p.userId == teamId);
        }
        
        /// <summary>
        /// Tints every child sprite named "Sprite" in a row. Rows alternate alpha by
        /// DataHolder.Index, and when checkHightLight is set, cells under the active sort column
        /// get color_HightLight.
        /// </summary>
        private void SetColor_BGSprite(GameObject go, OfficialLeagueGroup group, bool checkHightLight = true)
        {
            DataHolder holder = go.GetComponent<DataHolder>();
            
            Color c = group == OfficialLeagueGroup.EASTERN ? color_East : color_West;
            // Even rows get 0.08 alpha and odd rows 0.16. For example, Index 0 is lighter than
            // Index 1.
            c.a = holder.Index % 2 == 0 ? 0.08f : 0.16f;
            
            UISprite[] sprites = go.GetComponentsInChildren<UISprite>();
            
            foreach (var sprite in sprites)
            {
                // Only objects named exactly "Sprite" are recoloured; other sprites in the row
                // keep their colour.
                if (sprite.gameObject.name != "Sprite")
                    continue;
                
                if (checkHightLight)
                {
                    // The parent's name is compared with both the batter and the pitcher sort
                    // field names, so a pitcher row can also be highlighted by a matching batter
                    // column name.
                    if (sprite.transform.parent.name == curSortType_Batter.GetFieldName())
                    {
                        sprite.color = color_HightLight;
                    }
                    else if (sprite.transform.parent.name == curSortType_Pitcher.GetFieldName())
                    {
                        sprite.color = color_HightLight;
                    }
                    else
                        sprite.color = c;
                }
                else
                    sprite.color = c;
            }
        }
        
        /// <summary>
        /// Resets every header-backed column to its default direction, then makes BA and ERA the
        /// active columns. Batter columns all start descending. Pitcher columns ERA, L and WHIP
        /// start ascending, so lower values come first, and the rest start descending.
        /// </summary>
        private void InitSortState()
        {
            foreach (PlayerStatType type in System.Enum.GetValues(typeof(PlayerStatType)))
            {
                if (type.GetPage() < 1)
                    continue;
                
                if (type.IsBatter())
                {
                    // The indexer updates the key OnFirstShow added, so this can run on every show
                    // and tab change.
                    sortDescending_B[type] = true;
                }
                else
                {
                    switch (type)
                    {
                        case PlayerStatType.ERA:
                        case PlayerStatType.L:
                        case PlayerStatType.WHIP:
                            sortDescending_P[type] = false;
                            break;
                        default:
                            sortDescending_P[type] = true;
                            break;
                    }
                }
            }
            
            curSortType_Batter = PlayerStatType.BA;
            curSortType_Pitcher = PlayerStatType.ERA;
        }
        
        /// <summary>
        /// Rebuilds both groups' batter lists for the current column; called on show, on sub tab
        /// change and after a batter header click.
        /// </summary>
        private void SetSort_BatterStats()
        {
            SetBatterInfo();
        }
        
        /// <summary>
        /// Rebuilds both groups' pitcher lists for the current column; called at the same points as
        /// SetSort_BatterStats.
        /// </summary>
        private void SetSort_PitcherStats()
        {
            SetPitcherInfo();
        }
        
        /// <summary>
        /// Rewrites every header label in both groups as the localized stat name. Only the active
        /// batter and pitcher columns get an arrow: a down arrow for descending and an up arrow for
        /// ascending, wrapped in NGUI subscript or superscript tags.
        /// </summary>
        private void SetState_SortBtn()
        {
            string path = string.Empty;
            bool isDescending = false;
            bool isHighlight = false;
            
            foreach (PlayerStatType type in System.Enum.GetValues(typeof(PlayerStatType)))
            {
                if (type.GetPage() < 1)
                    continue;
                
                if (type.IsBatter())
                {
                    // Reads a key OnFirstShow added. A type with a header page but no key would
                    // throw here.
                    isDescending = sortDescending_B[type];
                    isHighlight = curSortType_Batter == type;
                    path = string.Format("Batter/{0}/Title/{1}/Label", type.GetPage(), type.GetFieldName());
                }
                else
                {
                    isDescending = sortDescending_P[type];
                    isHighlight = curSortType_Pitcher == type;
                    path = string.Format("Pitcher/{0}/Title/{1}/Label", type.GetPage(), type.GetFieldName());
                }
                
                Find<UILabel>("Info/EASTERN/{0}", path).text = string.Format("{0}{1}", type.ToLocalizedString(), isHighlight ? (isDescending ? "[sub]▼[/sub]" : "[sup]▲[/sup]") : string.Empty);
                Find<UILabel>("Info/WESTERN/{0}", path).text = string.Format("{0}{1}", type.ToLocalizedString(), isHighlight ? (isDescending ? "[sub]▼[/sub]" : "[sup]▲[/sup]") : string.Empty);
            }
        }
        
        /// <summary>
        /// Maps a stat type to the number used as its sort key, with batter and pitcher types in
        /// one switch. Any unlisted type returns 0, so all players tie; only the tie-breakers order
        /// them, and Rank gives everyone 1.
        /// </summary>
        private double GetStatValue(PlayerStatType type, OfficialLeaguePlayerStats stats)
        {
            switch (type)
            {
                // Batter
                case PlayerStatType.BA:           return stats.bs.ba;
                case PlayerStatType.B_G:          return stats.g;
                case PlayerStatType.PA:           return stats.bs.pa;
                case PlayerStatType.AB:           return stats.bs.ab;
                case PlayerStatType.H:            return stats.bs.h;
                case PlayerStatType.H2:           return stats.bs.h2;
                case PlayerStatType.H3:           return stats.bs.h3;
                case PlayerStatType.HR:           return stats.bs.hr;
                case PlayerStatType.R:            return stats.bs.r;
                case PlayerStatType.RBI:          return stats.bs.rbi;
                case PlayerStatType.B_SO:         return stats.bs.so;
                case PlayerStatType.BB:           return stats.bs.bb;
                case PlayerStatType.B_HBP:        return stats.bs.hbp;
                case PlayerStatType.SH:           return stats.bs.sh;
                case PlayerStatType.SB:           return stats.rs.sb;
                case PlayerStatType.OBP:          return stats.bs.obp;
                case PlayerStatType.SLG:          return stats.bs.slg;
                case PlayerStatType.RISP:         return stats.bs.basp;
                case PlayerStatType.DP:           return stats.bs.gdp;
                case PlayerStatType.E:            return stats.fs.e;
                // Pitcher  
                case PlayerStatType.ERA:          return stats.ps.era;
                case PlayerStatType.P_G:          return stats.g;
                case PlayerStatType.W:            return stats.ps.w;
                case PlayerStatType.L:            return stats.ps.l;
                case PlayerStatType.WR:           return stats.ps.wr;
                case PlayerStatType.HLD:          return stats.ps.hld;
                case PlayerStatType.HLDP:         return stats.ps.hldp;
                case PlayerStatType.SV:           return stats.ps.sv;
                case PlayerStatType.BS:           return stats.ps.bs;
                case PlayerStatType.CG:           return stats.ps.cg;
                case PlayerStatType.SHO:          return stats.ps.sho;
                case PlayerStatType.IP:           return stats.ps.ip;
                case PlayerStatType.P_H:          return stats.ps.h;
                case PlayerStatType.P_HR:         return stats.ps.hr;
                case PlayerStatType.SO:           return stats.ps.k;
                case PlayerStatType.P_HBP:        return stats.ps.hb;
                case PlayerStatType.QS:           return stats.ps.qs;
                case PlayerStatType.WHIP:         return stats.ps.whip;
                case PlayerStatType.WP:           return stats.ps.wp;
                case PlayerStatType.P_R:          return stats.ps.r;
                case PlayerStatType.ER:           return stats.ps.er;
                case PlayerStatType.P_BB:         return stats.ps.bb;
                // Etc      
                default:                          return 0;
            }
        }
        
        /// <summary>
        /// Formats a top-player value: rates to three decimals, ERA and WHIP to two, and everything
        /// else with the default double formatting.
        /// </summary>
        private string GetPlayerStatValueString(PlayerStatType type, double value)
        {
            switch (type)
            {
                case PlayerStatType.OBP:
                case PlayerStatType.SLG:
                case PlayerStatType.RISP:
                case PlayerStatType.BA:
                case PlayerStatType.WR:
                    // Rounded away from zero before formatting. For example, 0.33349 becomes
                    // "0.333".
                    return string.Format("{0:0.000}", Math.Round(value, 3, MidpointRounding.AwayFromZero));
                    
                case PlayerStatType.ERA:
                case PlayerStatType.WHIP:
                    // For example, an ERA of 3.125 rounds away from zero to 3.13 and displays
                    // "3.13".
                    return string.Format("{0:0.00}", Math.Round(value, 2, MidpointRounding.AwayFromZero));
                    
                default:
                    return value.ToString();
            }
        }
        
        /// <summary>
        /// Draws one team row: the displayed rank, the name, the columns for pageNum, the own-team
        /// marker and the promotion or stay marker. The row colour is plain, with no column
        /// highlight.
        /// </summary>
        private void OnRender_Team(GameObject go, object value, OfficialLeagueGroup group, int pageNum)
        {
            OfficialLeagueTeamStats stats = (OfficialLeagueTeamStats)value;
            
            // Passes false because team columns are never sort columns.
            SetColor_BGSprite(go, group, false);
            
            UIUtils.Find<UILabel>(go, "rank/Label").text = stats.rank.ToString();
            UIUtils.Find<UILabel>(go, "name/Label").text = stats.teamName;
            
            // Page 1 shows record columns and page 2 shows run and batting/pitching totals. Any
            // other pageNum leaves those labels unchanged.
            switch (pageNum)
            {
                case 1:
                    UIUtils.Find<UILabel>(go, "wr/Label").text = string.Format("{0:0.000}", Math.Round(stats.wr, 3, MidpointRounding.AwayFromZero));
                    UIUtils.Find<UILabel>(go, "g/Label").text = stats.g.ToString();
                    UIUtils.Find<UILabel>(go, "w/Label").text = stats.w.ToString();
                    UIUtils.Find<UILabel>(go, "l/Label").text = stats.l.ToString();
                    UIUtils.Find<UILabel>(go, "d/Label").text = stats.d.ToString();
                    // Games behind is shown with one decimal, rounded away from zero.
                    UIUtils.Find<UILabel>(go, "gameBehind/Label").text = string.Format("{0:0.0}", Math.Round(stats.gameBehind, 1, MidpointRounding.AwayFromZero));
                    break;
                    
                case 2:
                    UIUtils.Find<UILabel>(go, "r/Label").text = stats.r.ToString();
                    UIUtils.Find<UILabel>(go, "ra/Label").text = stats.ra.ToString();
                    UIUtils.Find<UILabel>(go, "hr/Label").text = stats.hr.ToString();
                    UIUtils.Find<UILabel>(go, "sb/Label").text = stats.sb.ToString();
                    UIUtils.Find<UILabel>(go, "ba/Label").text = string.Format("{0:0.000}", Math.Round(stats.ba, 3, MidpointRounding.AwayFromZero));
                    UIUtils.Find<UILabel>(go, "era/Label").text = string.Format("{0:0.00}", Math.Round(stats.era, 2, MidpointRounding.AwayFromZero));
                    break;
            }
            
            // Marks the row when the team's userId equals the current user's team id.
            UIUtils.Find(go, "MyTeam").SetActive(CommonData.team.userId.Equals(stats.userId));

            // Markers are matched against finalRank, not the displayed rank. When the promotion
            // and stay ranks equal the same finalRank, only the promotion marker shows.
            if (leagueUpRank.HasValue && leagueUpRank.Value == stats.finalRank)
            {
                UIUtils.Find<UISprite>(go, "LeagueUpDown").color = new Color32(44, 146, 0, 255);
                UIUtils.Find<UILabel>(go, "LeagueUpDown/Label").text = Localization.Get("League_Record_common_text46");
                UIUtils.Find(go, "LeagueUpDown").SetActive(true);
            }
            else if (leagueStayRank.HasValue && leagueStayRank.Value == stats.finalRank)
            {
                UIUtils.Find<UISprite>(go, "LeagueUpDown").color = new Color32(165, 0, 0, 255);
                UIUtils.Find<UILabel>(go, "LeagueUpDown/Label").text = Localization.Get("League_Record_common_text47");
                UIUtils.Find(go, "LeagueUpDown").SetActive(true);
            }
            else
            {
                // Hidden for every other rank, so the marker's state always follows the row being
                // drawn.
                UIUtils.Find(go, "LeagueUpDown").SetActive(false);
            }
        }
        
        /// <summary>
        /// Group- and page-specific adapters bound in OnFirstShow to each team panel's RenderItem.
        /// </summary>
        private void OnRender_Team_East_1(GameObject go, object value)
        {
            OnRender_Team(go, value, OfficialLeagueGroup.EASTERN, 1);
        }
        private void OnRender_Team_East_2(GameObject go, object value)
        {
            OnRender_Team(go, value, OfficialLeagueGroup.EASTERN, 2);
        }
        
        private void OnRender_Team_West_1(GameObject go, object value)
        {
            OnRender_Team(go, value, OfficialLeagueGroup.WESTERN, 1);
        }
        private void OnRender_Team_West_2(GameObject go, object value)
        {
            OnRender_Team(go, value, OfficialLeagueGroup.WESTERN, 2);
        }
        
        /// <summary>
        /// Draws one ranked batter row: the shared rank, the player name with the team name beneath
        /// it, the column set for pageNum and the own-team marker. The team is looked up by the
        /// player's userId within the row's group.
        /// </summary>
        private void OnRender_Batter(GameObject go, object value, OfficialLeagueGroup group, int pageNum)
        {
            ListItemData wrapper = (ListItemData)value;
            
            OfficialLeaguePlayerStats stats = wrapper.stat;
            var player = CommonData.FindPlayerOrigin(stats.playerOriginId);
            
            // Highlighting is on, so the cell under the active sort column is tinted.
            SetColor_BGSprite(go, group);
            
            OfficialLeagueTeamStats teamStats = GetTeamStats(group, stats.userId);
            
            UIUtils.Find<UILabel>(go, "rank/Label").text = wrapper.rank.ToString();
            // Two-line name cell; the team name goes on the second line inside subscript tags.
            UIUtils.Find<UILabel>(go, "name/Label").text = string.Format("{0}\n[sub]{1}[/sub]", player.name, teamStats.teamName);
            
            switch (pageNum)
            {
                case 1:
                    UIUtils.Find<UILabel>(go, "ba/Label").text = string.Format("{0:0.000}", Math.Round(stats.bs.ba, 3, MidpointRounding.AwayFromZero));
                    UIUtils.Find<UILabel>(go, "g/Label").text = stats.g.ToString();
                    UIUtils.Find<UILabel>(go, "pa/Label").text = stats.bs.pa.ToString();
                    UIUtils.Find<UILabel>(go, "ab/Label").text = stats.bs.ab.ToString();
                    UIUtils.Find<UILabel>(go, "h/Label").text = stats.bs.h.ToString();
                    break;
                    
                case 2:
                    UIUtils.Find<UILabel>(go, "h2/Label").text = stats.bs.h2.ToString();
                    UIUtils.Find<UILabel>(go, "h3/Label").text = stats.bs.h3.ToString();
                    UIUtils.Find<UILabel>(go, "hr/Label").text = stats.bs.hr.ToString();
                    UIUtils.Find<UILabel>(go, "r/Label").text = stats.bs.r.ToString();
                    UIUtils.Find<UILabel>(go, "rbi/Label").text = stats.bs.rbi.ToString();
                    break;
                
                case 3:
                    UIUtils.Find<UILabel>(go, "so/Label").text = stats.bs.so.ToString();
                    UIUtils.Find<UILabel>(go, "bb/Label").text = stats.bs.bb.ToString();
                    UIUtils.Find<UILabel>(go, "hbp/Label").text = stats.bs.hbp.ToString();
                    UIUtils.Find<UILabel>(go, "sh/Label").text = stats.bs.sh.ToString();
                    UIUtils.Find<UILabel>(go, "sb/Label").text = stats.rs.sb.ToString();
                    break;
                    
                case 4:
                    // The rate columns use three decimals rounded away from zero, matching the
                    // top-player formatting.
                    UIUtils.Find<UILabel>(go, "obp/Label").text = string.Format("{0:0.000}", Math.Round(stats.bs.obp, 3, MidpointRounding.AwayFromZero));
                    UIUtils.Find<UILabel>(go, "slg/Label").text = string.Format("{0:0.000}", Math.Round(stats.bs.slg, 3, MidpointRounding.AwayFromZero));
                    UIUtils.Find<UILabel>(go, "basp/Label").text = string.Format("{0:0.000}", Math.Round(stats.bs.basp, 3, MidpointRounding.AwayFromZero));
                    UIUtils.Find<UILabel>(go, "gdp/Label").text = stats.bs.gdp.ToString();
                    UIUtils.Find<UILabel>(go, "e/Label").text = stats.fs.e.ToString();
                    break;
            }
            
            UIUtils.Find(go, "MyTeam").SetActive(CommonData.team.userId.Equals(teamStats.userId));
        }

        /// <summary>
        /// Adapters bound in OnFirstShow so each eastern and western batter page draws its own
        /// column set.
        /// </summary>
        private void OnRender_Batter_East_1(GameObject go, object value)
        {
            OnRender_Batter(go, value, OfficialLeagueGroup.EASTERN, 1);
        }
        
        private void OnRender_Batter_East_2(GameObject go, object value)
        {
            OnRender_Batter(go, value, OfficialLeagueGroup.EASTERN, 2);
        }
        
        private void OnRender_Batter_East_3(GameObject go, object value)
        {
            OnRender_Batter(go, value, OfficialLeagueGroup.EASTERN, 3);
        }
        
        private void OnRender_Batter_East_4(GameObject go, object value)
        {
            OnRender_Batter(go, value, OfficialLeagueGroup.EASTERN, 4);
        }
        
        private void OnRender_Batter_West_1(GameObject go, object value)
        {
            OnRender_Batter(go, value, OfficialLeagueGroup.WESTERN, 1);
        }
        
        private void OnRender_Batter_West_2(GameObject go, object value)
        {
            OnRender_Batter(go, value, OfficialLeagueGroup.WESTERN, 2);
        }
        
        private void OnRender_Batter_West_3(GameObject go, object value)
        {
            OnRender_Batter(go, value, OfficialLeagueGroup.WESTERN, 3);
        }
        
        private void OnRender_Batter_West_4(GameObject go, object value)
        {
            OnRender_Batter(go, value, OfficialLeagueGroup.WESTERN, 4);
        }
        
        /// <summary>
        /// Draws one ranked pitcher row the same way as OnRender_Batter. The team lookup is written
        /// inline but matches GetTeamStats.
        /// </summary>
        private void OnRender_Pitcher(GameObject go, object value, OfficialLeagueGroup group, int pageNum)
        {
            ListItemData wrapper = (ListItemData)value;
            
            OfficialLeaguePlayerStats playerStats = wrapper.stat;
            var player = CommonData.FindPlayerOrigin(playerStats.playerOriginId);
            
            SetColor_BGSprite(go, group);
            
            OfficialLeagueTeamStats teamStats = standingDatas[group].teamStats.Find(p => p.userId == playerStats.userId);
                
            UIUtils.Find<UILabel>(go, "rank/Label").text = wrapper.rank.ToString();
            UIUtils.Find<UILabel>(go, "name/Label").text = string.Format("{0}\n[sub]{1}[/sub]", player.name, teamStats.teamName);
            
            switch (pageNum)
            {
                case 1:
                    UIUtils.Find<UILabel>(go, "era/Label").text = string.Format("{0:0.00}", Math.Round(playerStats.ps.era, 2, MidpointRounding.AwayFromZero));
                    UIUtils.Find<UILabel>(go, "g/Label").text = playerStats.g.ToString();
                    UIUtils.Find<UILabel>(go, "w/Label").text = playerStats.ps.w.ToString();
                    UIUtils.Find<UILabel>(go, "l/Label").text = playerStats.ps.l.ToString();
                    UIUtils.Find<UILabel>(go, "wr/Label").text = string.Format("{0:0.000}", Math.Round(playerStats.ps.wr, 3, MidpointRounding.AwayFromZero));
                    break;
                    
                case 2:
                    UIUtils.Find<UILabel>(go, "hldp/Label").text = playerStats.ps.hldp.ToString();
                    UIUtils.Find<UILabel>(go, "sv/Label").text = playerStats.ps.sv.ToString();
                    UIUtils.Find<UILabel>(go, "bs/Label").text = playerStats.ps.bs.ToString();
                    UIUtils.Find<UILabel>(go, "cg/Label").text = playerStats.ps.cg.ToString();
                    UIUtils.Find<UILabel>(go, "sho/Label").text = playerStats.ps.sho.ToString();
                    break;
                    
                case 3:
                    // Uses the string property IP for display, while sorting and qualification use
                    // the numeric ip.
                    UIUtils.Find<UILabel>(go, "ip/Label").text = playerStats.ps.IP;
                    UIUtils.Find<UILabel>(go, "h/Label").text = playerStats.ps.h.ToString();
                    UIUtils.Find<UILabel>(go, "hr/Label").text = playerStats.ps.hr.ToString();
                    UIUtils.Find<UILabel>(go, "k/Label").text = playerStats.ps.k.ToString();
                    UIUtils.Find<UILabel>(go, "bb/Label").text = playerStats.ps.bb.ToString();
                    break;
                
                case 4:
                    UIUtils.Find<UILabel>(go, "hb/Label").text = playerStats.ps.hb.ToString();
                    UIUtils.Find<UILabel>(go, "qs/Label").text = playerStats.ps.qs.ToString();
                    UIUtils.Find<UILabel>(go, "whip/Label").text = string.Format("{0:0.00}", Math.Round(playerStats.ps.whip, 2, MidpointRounding.AwayFromZero));
                    UIUtils.Find<UILabel>(go, "r/Label").text = playerStats.ps.r.ToString();
                    UIUtils.Find<UILabel>(go, "er/Label").text = playerStats.ps.er.ToString();
                    break;
            }
            
            UIUtils.Find(go, "MyTeam").SetActive(CommonData.team.userId.Equals(teamStats.userId));
        }
        
        /// <summary>
        /// Adapters bound in OnFirstShow so each eastern and western pitcher page draws its own
        /// column set.
        /// </summary>
        private void OnRender_Pitcher_East_1(GameObject go, object value)
        {
            OnRender_Pitcher(go, value, OfficialLeagueGroup.EASTERN, 1);
        }
        
        private void OnRender_Pitcher_East_2(GameObject go, object value)
        {
            OnRender_Pitcher(go, value, OfficialLeagueGroup.EASTERN, 2);
        }
        
        private void OnRender_Pitcher_East_3(GameObject go, object value)
        {
            OnRender_Pitcher(go, value, OfficialLeagueGroup.EASTERN, 3);
        }
        
        private void OnRender_Pitcher_East_4(GameObject go, object value)
        {
            OnRender_Pitcher(go, value, OfficialLeagueGroup.EASTERN, 4);
        }

        private void OnRender_Pitcher_West_1(GameObject go, object value)
        {
            OnRender_Pitcher(go, value, OfficialLeagueGroup.WESTERN, 1);
        }
        
        private void OnRender_Pitcher_West_2(GameObject go, object value)
        {
            OnRender_Pitcher(go, value, OfficialLeagueGroup.WESTERN, 2);
        }
        
        private void OnRender_Pitcher_West_3(GameObject go, object value)
        {
            OnRender_Pitcher(go, value, OfficialLeagueGroup.WESTERN, 3);
        }
        
        private void OnRender_Pitcher_West_4(GameObject go, object value)
        {
            OnRender_Pitcher(go, value, OfficialLeagueGroup.WESTERN, 4);
        }
        
        /// <summary>
        /// Draws one top-player card. It shows the stat title, the formatted value and team name,
        /// or "-" when there is no data, plus the own-team marker and a player card or a condition
        /// notice.
        /// </summary>
        private void OnRender_TopPlayer(GameObject go, object value, OfficialLeagueGroup group, bool isBatter)
        {
            TopPlayerData data = (TopPlayerData)value;
            
            // A card of the other kind is left untouched. Each grid's list is already filtered by
            // IsBatter in SetTopPlayer.
            if (isBatter != data.type.IsBatter())
                return;
            
            OfficialLeagueTeamStats teamStats = null;
            // The team is resolved only when the stats carry a player object. Otherwise the team
            // name shows "-" even though stats exist.
            if (data.stats != null)
            {
                if (data.stats.player != null)
                    teamStats = GetTeamStats(group, data.stats.teamId);
            }
            
            UIUtils.Find<UILabel>(go, "Title/Label").text = data.type.ToLocalizedString();
            UIUtils.Find<UILabel>(go, "Value").text = data.stats != null ? GetPlayerStatValueString(data.type, data.stats.value) : "-";
            UIUtils.Find<UILabel>(go, "TeamName").text = teamStats != null ? teamStats.teamName : "-";
            // Without stats the marker is hidden; with stats it follows teamId, not the resolved
            // team.
            UIUtils.Find(go, "My").SetActive(data.stats != null ? data.stats.teamId == CommonData.team.userId : false);
            
            // The Condition object appears only when the stat has no leader data.
            UIUtils.Find(go, "Condition").SetActive(data.stats == null);
            if (data.stats != null)
            {
                if (data.stats.player != null)
                {
                    // Prefers the player object sent with the stats and falls back to the origin
                    // lookup by playerOriginId.
                    UIUtils.Find<DataHolder>(go, "Card").Data = data.stats.player;
                }
                else
                {
                    UIUtils.Find<DataHolder>(go, "Card").Data = CommonData.FindPlayerOrigin(data.stats.playerOriginId);
                }
            }
            else
            {
                UIUtils.Find<DataHolder>(go, "Card").Data = null;
                // The card is cleared, and the wr child of Condition shows only for the WR stat.
                UIUtils.Find(go, "Condition/wr").SetActive(data.type == PlayerStatType.WR);
            }
        }
        
        /// <summary>
        /// Adapters bound in OnFirstShow to the four top-player grids, giving each its group and
        /// batter or pitcher kind.
        /// </summary>
        private void OnRender_TopPlayer_East_Batter(GameObject go, object value)
        {
            OnRender_TopPlayer(go, value, OfficialLeagueGroup.EASTERN, true);
        }
        
        private void OnRender_TopPlayer_East_Pitcher(GameObject go, object value)
        {
            OnRender_TopPlayer(go, value, OfficialLeagueGroup.EASTERN, false);
        }
        
        private void OnRender_TopPlayer_West_Batter(GameObject go, object value)
        {
            OnRender_TopPlayer(go, value, OfficialLeagueGroup.WESTERN, true);
        }
        
        private void OnRender_TopPlayer_West_Pitcher(GameObject go, object value)
        {
            OnRender_TopPlayer(go, value, OfficialLeagueGroup.WESTERN, false);
        }
        
        /// <summary>
        /// Opens the lineup popup for a clicked team row in the official league context, using the
        /// row's userId and ai values.
        /// </summary>
        private void OnClick_TeamInfo(DataEventSource source)
        {
            DataHolder holder = source as DataHolder;
            OfficialLeagueTeamStats data = holder.Data as OfficialLeagueTeamStats;
            
            // Clicking the user's own team does nothing.
            if (data.userId != CommonData.team.userId)
                UIManager.Instance.Popup<LineupInfoPopup>().Open(data.userId, data.ai, LineupType.OFFICIAL_LEAGUE);
        }
        
        /// <summary>
        /// Steps the current sub tab back one page. It is guarded at page 1 as well as by the
        /// disabled button.
        /// </summary>
        private void OnClick_PrevBtn()
        {
            if (curPages[(int)curSubTab] > 1)
            {
                curPages[(int)curSubTab]--;
                SetPage();
            }
        }
        
        /// <summary>
        /// Steps the current sub tab forward one page, up to its maxPages entry.
        /// </summary>
        private void OnClick_NextBtn()
        {
            if (curPages[(int)curSubTab] < maxPages[(int)curSubTab])
            {
                curPages[(int)curSubTab]++;
                SetPage();
            }
        }
        
        /// <summary>
        /// Switches group: records the main tab, returns every sub tab to page 1 and sets both
        /// groups' sub tab controllers to Team.
        /// </summary>
        private void OnSelectedTap_Main(int selectedIndex)
        {
            curMainTab = (MainTabs)selectedIndex;
            
            curPages = new int[] { 1, 1, 1, 1 };
            
            curSubTab = SubTabs.Team;
            // Both controllers are set so the group switched to also starts on Team. Their
            // onSelected handler is OnSelectedTap_Sub.
            tabSub_Eastern.SelectIndex = (int)curSubTab;
            tabSub_Western.SelectIndex = (int)curSubTab;
        }
        
        /// <summary>
        /// Switches sub tab: resets all pages and every sort column and direction, rebuilds both
        /// groups' batter and pitcher lists, refreshes paging, then scrolls the current group's
        /// player lists back to the top.
        /// </summary>
        private void OnSelectedTap_Sub(int selectedIndex)
        {
            curPages = new int[] { 1, 1, 1, 1 };
            
            curSubTab = (SubTabs)selectedIndex;
            
            // The sort reset runs on every sub tab change, so a custom column or direction is lost
            // when the user leaves and returns.
            InitSortState();
            SetState_SortBtn();
            SetSort_BatterStats();
            SetSort_PitcherStats();
            
            SetPage();
            
            // Uses a fixed count of four pages and only the current main tab's panels.
            // EnsureItemVisible(0) brings the first row into view.
            for (int pageNum = 1; pageNum <= 4; pageNum++)
            {
                Find<DataScrollPanel>("Info/{0}/Batter/{1}/List/Scroll/Data", curMainTab.ToString(), pageNum).EnsureItemVisible(0);
                Find<DataScrollPanel>("Info/{0}/Pitcher/{1}/List/Scroll/Data", curMainTab.ToString(), pageNum).EnsureItemVisible(0);
            }
        }

        /// <summary>
        /// Handles a header click: picks a new column or toggles the direction of the active one,
        /// rebuilds only that side's lists, then refreshes all header labels and paging.
        /// </summary>
        private void OnClick_TitleSortBtn(PlayerStatType type)
        {
            if (type.IsBatter())
            {
                // Switching to a different column keeps that column's stored direction. For
                // example, after a reset, clicking L sorts pitchers ascending.
                if (curSortType_Batter != type)
                {
                    curSortType_Batter = type;
                }
                else
                {
                    // A second click on the active column flips its direction. The flipped value
                    // is kept until InitSortState runs again.
                    sortDescending_B[type] = !sortDescending_B[type];
                }
                
                SetSort_BatterStats();
            }
            else
            {
                if (curSortType_Pitcher != type)
                {
                    curSortType_Pitcher = type;
                }
                else
                {
                    sortDescending_P[type] = !sortDescending_P[type];
                }
                
                SetSort_PitcherStats();
            }
            
            // Labels are refreshed on every click so the arrow moves to the new column and shows
            // its current direction.
            SetState_SortBtn();
            SetPage();
        }
    }
}
