/*
 * Shows a paged table of official-league player statistics, with one tab for batters and one for
 * pitchers. The static Open starts a chain of coroutines on UIManager: it fetches the stats, then
 * the official lineup, and only then opens the popup with both; if either request fails, nothing
 * opens. On each show, InitData splits the stats into sorted batter and pitcher lists, binds each
 * list to every page grid of its tab, and resets paging. Tab selection and the Prev/Next buttons
 * then move bt_page or pt_page and call SetPage, where a page of 0 means the tab has no rows.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Valvador;
using System;

namespace BRIDEREN
{
	public class OF_OrderRecordPopup : NGUIPopup
	{
		/// <summary>
		/// The enum order matches the TabButtonController indexes: OnSelectedTap casts the selected
		/// index straight to this enum, and OnShow casts it back.
		/// </summary>
		private enum Tabs
		{
			Batter,
			Pitcher,
		}

		/// <summary>
		/// The number of pages the Prev/Next buttons step through and the page-object loops cover;
		/// it is set in the inspector, while OnFirstShow wires four render callbacks per tab.
		/// </summary>
		[SerializeField]
		private int maxPage = 2;
		private Tabs currentTab;
		private TabButtonController tabControl;
		private Lineup lineup;
		private List<LeaguePlayerStats> leaguePlayerStats;
		/// <summary>
		/// The current page for each tab, from 1 to maxPage, or 0 when that tab has no rows; each
		/// tab keeps its own value until a tab selection resets both.
		/// </summary>
		private int bt_page = 1;
		private int pt_page = 1;
		private List<PlayerStatsData> batterPlayerStats = new List<PlayerStatsData>();
		private List<PlayerStatsData> pitcherPlayerStats = new List<PlayerStatsData>();

		/// <summary>
		/// This entry point needs no popup instance, because the coroutine runs on UIManager and
		/// the popup appears only after both requests succeed.
		/// </summary>
		public static void Open()
		{
			UIManager.Instance.StartCoroutine(GetOF_PlayerStats());
		}

		public PopupState Open(List<LeaguePlayerStats> leaguePlayerStats, Lineup lineup)
		{
			this.leaguePlayerStats = leaguePlayerStats;
			this.lineup = lineup;
			return ShowPopup();
		}

		/// <summary>
		/// Runs once. Each page grid gets its own callback because RenderItem receives only the row
		/// object and value, so the wrappers below fix the page number.
		/// </summary>
		protected override void OnFirstShow()
		{
			tabControl = Find<TabButtonController>("Info/TabBtn");
			tabControl.onSelected = OnSelectedTap;

			EventDelegate.Add(Find<UIButton>("Info/Page/PrevBtn").onClick, OnClick_PrevBtn);
			EventDelegate.Add(Find<UIButton>("Info/Page/NextBtn").onClick, OnClick_NextBtn);

			Find<DataGridPanel>("Info/Batter/1/List/Scroll/Data").RenderItem 		= OnRender_BatterPage_1;
			Find<DataGridPanel>("Info/Batter/2/List/Scroll/Data").RenderItem 		= OnRender_BatterPage_2;
			Find<DataGridPanel>("Info/Batter/3/List/Scroll/Data").RenderItem 		= OnRender_BatterPage_3;
			Find<DataGridPanel>("Info/Batter/4/List/Scroll/Data").RenderItem 		= OnRender_BatterPage_4;
			Find<DataGridPanel>("Info/Pitcher/1/List/Scroll/Data").RenderItem 	= OnRender_PitcherPage_1;
			Find<DataGridPanel>("Info/Pitcher/2/List/Scroll/Data").RenderItem 	= OnRender_PitcherPage_2;
			Find<DataGridPanel>("Info/Pitcher/3/List/Scroll/Data").RenderItem	  = OnRender_PitcherPage_3;
			Find<DataGridPanel>("Info/Pitcher/4/List/Scroll/Data").RenderItem		= OnRender_PitcherPage_4;
		}

		protected override void OnShow()
		{
			// InitData rebuilds the lists on every show, so stats passed to a new Open call
			// replace the previous ones.
			InitData();
			tabControl.SelectIndex = (int)currentTab;
		}
		private void InitData()
		{
			// New lists are created rather than cleared, and the grids are then rebound to them
			// below.
			batterPlayerStats = new List<PlayerStatsData>();
			pitcherPlayerStats = new List<PlayerStatsData>();

			bt_page = 1;
			pt_page = 1;
			currentTab = Tabs.Batter;
			tabControl.SelectIndex = (int)currentTab;

			if(leaguePlayerStats != null)
			{
				foreach (var p in leaguePlayerStats)
				{
					PlayerStatsData data = new PlayerStatsData();
					// The render methods treat a null lineupPlayer as not in the lineup and show
					// "-" for its order and position.
					LineupPlayer lup = lineup.GetLineupPlayer(p.playerId);
					data.player = CommonData.FindPlayer(p.playerId);
					data.lineupPlayer = lup;
					data.playerStats = p.playerStats;
					// Any player whose IsBatter is false goes to the pitcher list.
					if (data.player.IsBatter)
					{
						batterPlayerStats.Add(data);
					}
					else
					{
						pitcherPlayerStats.Add(data);
					}
				}
			}

			// Sorting is skipped for zero or one entry; ComparePlayerStatsData sets the row order.
			if(batterPlayerStats.Count > 1)
			{
				batterPlayerStats.Sort(new ComparePlayerStatsData());
			}
			if (pitcherPlayerStats.Count > 1)
			{
				pitcherPlayerStats.Sort(new ComparePlayerStatsData());
			}

			// All page grids of a tab share the same list, so row i is the same player on every
			// page and only the columns change.
			for (int i = 1; i <= maxPage; ++i)
			{
				Find<DataHolder>("Info/Batter/{0}/List/Scroll/Data", i).Data = batterPlayerStats;
				Find<DataHolder>("Info/Pitcher/{0}/List/Scroll/Data", i).Data = pitcherPlayerStats;
			}

			// Page 0 marks an empty tab. SetPage then disables both buttons, shows "0 / 0" and
			// activates no page object, and the Empty object is shown instead.
			if(batterPlayerStats.Count <= 0)
			{
				bt_page = 0;
			}
			if(pitcherPlayerStats.Count <= 0)
			{
				pt_page = 0;
			}

			Find("Info/Batter/Empty").SetActive(bt_page == 0);
			Find("Info/Pitcher/Empty").SetActive(pt_page == 0);
		}
		/// <summary>
		/// Refreshes the pager for the current tab and activates only the page object that matches
		/// each tab's page. For example, with maxPage 2 and bt_page 1, Prev is disabled, Next is
		/// enabled, the label reads "1 / 2", Batter/1 is active and Batter/2 is hidden. This loop
		/// does not switch page objects numbered above maxPage.
		/// </summary>
		private void SetPage()
		{
			var pageObj = Find("Info/Page");
			int pageNum = (currentTab == Tabs.Batter) ? bt_page : pt_page;
			pageObj.Find<UIButton>("PrevBtn").IsEnabled(pageNum != 0 && pageNum > 1);
			pageObj.Find<UIButton>("NextBtn").IsEnabled(pageNum != 0 && pageNum < maxPage);
			pageObj.Find<UILabel>("PageNum").text = (pageNum != 0) ? string.Format("{0} / {1}", pageNum, maxPage) : "0 / 0";
			for (int i = 1; i <= maxPage; ++i)
			{
				Find("Info/Batter/{0}", i).SetActive((bt_page == i));
				Find("Info/Pitcher/{0}", i).SetActive((pt_page == i));
			}
		}
		/// <summary>
		/// Stripes rows by DataHolder.Index: even indexes get (24, 31, 34) and odd indexes the
		/// lighter (43, 53, 60). The colour is applied to every UISprite under the row but not to
		/// labels.
		/// </summary>
		private void SetColor_BGSprite(GameObject go)
		{
			DataHolder holder = go.GetComponent<DataHolder>();
			Color color = (holder.Index % 2 == 0) ? new Color32(24, 31, 34, 0xFF) : new Color32(43, 53, 60, 0xFF);
			UISprite[] sprites = go.GetComponentsInChildren<UISprite>();
			foreach(var sprite in sprites)
			{
				sprite.color = color;
			}
		}

		/// <summary>
		/// First step of the chain started by Open. Loading is set while waiting and cleared in
		/// finally, so it is also cleared after the early yield break on a failed result. A
		/// successful response is handed to GetLineup as a new coroutine rather than awaited here.
		/// </summary>
		public static IEnumerator GetOF_PlayerStats()
		{
			try
			{
				UIManager.Instance.CurrentView.Loading = true;
				// The using block disposes the request whether the coroutine ends normally or
				// through yield break.
				using (var req = HttpApi.GetOF_PlayerStats())
				{
					// Polls once per frame until the request reaches a final state.
					while (!req.State.IsFinal())
					{
						yield return null;
					}

					if (!req.ResultState.IsOK())
					{
						yield break;
					}

					var leaguePlayerStats = HttpApiUtils.GetResponse<List<LeaguePlayerStats>>(req);
					
					UIManager.Instance.StartCoroutine(GetLineup(leaguePlayerStats));
				}
			}
			finally
			{
				UIManager.Instance.CurrentView.Loading = false;
			}
		}
		//어떤 선수들이 출전했는지 알기 위해 라인업 정보를 가져오기
		private static IEnumerator GetLineup(List<LeaguePlayerStats> leaguePlayerStats)
		{
			try
			{
				UIManager.Instance.CurrentView.Loading = true;
				// The lineup is used only to label orders and positions, yet a failure here still
				// stops the popup from opening even though the stats were received.
				using (var req = HttpApi.GetLineup(LineupType.OFFICIAL_LEAGUE))
				{
					while (!req.State.IsFinal())
					{
						yield return null;
					}

					if (!req.ResultState.IsOK())
					{
						yield break;
					}

					var respone = HttpApiUtils.GetResponse<LineupRespone>(req);
					// The popup instance comes from UIManager and receives the stats from the
					// first request together with the fetched lineup.
					UIManager.Instance.Popup<OF_OrderRecordPopup>().Open(leaguePlayerStats, respone.lineup);
				}
			}
			finally
			{
				UIManager.Instance.CurrentView.Loading = false;
			}
		}

		// 선수 데이터
		//Page 1 : 타율, 경기, 타석, 타수, 안타수
		//Page 2 : 2루타, 3루타, 홈런수, 득점, 타점
		//Page 3 : 삼진, 볼넷, 몸에 맞는공, 희생타, 도루
		//Page 4 : 출루율, 장타율, 출장한 각 포지션에서의 평균 수비율, 병살타, 실책
		private void OnRender_Batter(GameObject go, object value, int pageNum)
		{
			// Shared renderer for all batter pages. The order, position and name labels are filled
			// on every page, and pageNum picks which five stat labels are set, so each page's row
			// needs only its own labels.
			PlayerStatsData data = (PlayerStatsData) value;
			SetColor_BGSprite(go);

			string posName = "-";
			if (data.lineupPlayer != null)
			{
				// For the BP position, the order number is prefixed to the position name and the
				// order column shows "-". For any other position, the order column gets the order
				// number and the position name stands alone.
				if (data.lineupPlayer.lineupPosition == LineupPosition.BP)
				{
					posName = string.Format("{0}{1}", LineupOrderUtils.GetOrder(data.lineupPlayer.lineupOrder), data.lineupPlayer.lineupPosition.ToLocalizedString(true));
				}
				else
				{
					posName = data.lineupPlayer.lineupPosition.ToLocalizedString(true);
				}
			}

			go.Find<UILabel>("order/Label").text = (data.lineupPlayer != null && data.lineupPlayer.lineupPosition != LineupPosition.BP) ? LineupOrderUtils.GetOrder(data.lineupPlayer.lineupOrder).ToString() : "-";
			go.Find<UILabel>("position/Label").text = posName;
			go.Find<UILabel>("name/Label").text = data.player.DisplayName;
			switch (pageNum)
			{
				case 1:
					// Rounding away from zero before formatting makes halves round up: 0.3125
					// shows as "0.313" rather than the "0.312" that banker's rounding would give.
					go.Find<UILabel>("ba/Label").text = string.Format("{0:0.000}", Math.Round(data.playerStats.bs.ba, 3, MidpointRounding.AwayFromZero));
					go.Find<UILabel>("g/Label").text = data.playerStats.g.ToString();
					go.Find<UILabel>("pa/Label").text = data.playerStats.bs.pa.ToString();
					go.Find<UILabel>("ab/Label").text = data.playerStats.bs.ab.ToString();
					go.Find<UILabel>("h/Label").text = data.playerStats.bs.h.ToString();
					break;
				case 2:
					go.Find<UILabel>("h2/Label").text = data.playerStats.bs.h2.ToString();
					go.Find<UILabel>("h3/Label").text = data.playerStats.bs.h3.ToString();
					go.Find<UILabel>("hr/Label").text = data.playerStats.bs.hr.ToString();
					go.Find<UILabel>("r/Label").text = data.playerStats.bs.r.ToString();
					go.Find<UILabel>("rbi/Label").text = data.playerStats.bs.rbi.ToString();
					break;
				case 3:
					go.Find<UILabel>("so/Label").text = data.playerStats.bs.so.ToString();
					go.Find<UILabel>("bb/Label").text = data.playerStats.bs.bb.ToString();
					go.Find<UILabel>("hbp/Label").text = data.playerStats.bs.hbp.ToString();
					go.Find<UILabel>("sh/Label").text = data.playerStats.bs.sh.ToString();
					go.Find<UILabel>("sb/Label").text = data.playerStats.rs.sb.ToString();
					break;
				case 4:
					go.Find<UILabel>("obp/Label").text = string.Format("{0:0.000}", Math.Round(data.playerStats.bs.obp, 3, MidpointRounding.AwayFromZero));
					go.Find<UILabel>("slg/Label").text = string.Format("{0:0.000}", Math.Round(data.playerStats.bs.slg, 3, MidpointRounding.AwayFromZero));
					go.Find<UILabel>("basp/Label").text = string.Format("{0:0.000}", Math.Round(data.playerStats.bs.basp, 3, MidpointRounding.AwayFromZero));
					go.Find<UILabel>("gdp/Label").text = data.playerStats.bs.gdp.ToString();
					go.Find<UILabel>("e/Label").text = data.playerStats.fs.e.ToString();
					break;
			}
		}
		private void OnRender_BatterPage_1(GameObject go, object value)
		{
			OnRender_Batter(go, value, 1);
		}
		private void OnRender_BatterPage_2(GameObject go, object value)
		{
			OnRender_Batter(go, value, 2);
		}
		private void OnRender_BatterPage_3(GameObject go, object value)
		{
			OnRender_Batter(go, value, 3);
		}
		private void OnRender_BatterPage_4(GameObject go, object value)
		{
			OnRender_Batter(go, value, 4);
		}

		//Page 1 : 평균자책점, 경기, 승리, 패배, 승률
		//Page 2 : 홀드, 세이브, 블론, 완투승수, 무실점경기
		//Page 3 : 투구이닝, 피안타, 피홈런, 탈삼진, 볼넷
		//Page 4 : 몸에맞는공, 퀄리티스타트, WHIP, 실점, 자책점
		private void OnRender_Pitcher(GameObject go, object value, int pageNum)
		{
			// Same per-page pattern as OnRender_Batter, but pitchers have one combined
			// order/position label instead of separate columns.
			PlayerStatsData data = (PlayerStatsData) value;
			var holder = go.GetComponent<DataHolder>();
			SetColor_BGSprite(go);

			string positionName = "-";
			if (data.lineupPlayer != null)
			{
				// Every position except CL gets the order number prefixed to its localized name,
				// and CL shows the name alone.
				if (data.lineupPlayer.lineupPosition != LineupPosition.CL)
				{
					positionName = string.Format("{0}{1}", LineupOrderUtils.GetOrder(data.lineupPlayer.lineupOrder), data.lineupPlayer.lineupPosition.ToLocalizedString(true));
				}
				else
				{
					positionName = data.lineupPlayer.lineupPosition.ToLocalizedString(true);
				}
			}

			go.Find<UILabel>("order/Label").text = positionName;
			go.Find<UILabel>("name/Label").text = data.player.DisplayName;

			switch (pageNum)
			{
				case 1:
					// ERA and WHIP are rounded to two decimals away from zero, so 3.125 shows as
					// "3.13"; win rate keeps three decimals.
					go.Find<UILabel>("era/Label").text = string.Format("{0:0.00}", Math.Round(data.playerStats.ps.era, 2, MidpointRounding.AwayFromZero));
					go.Find<UILabel>("g/Label").text = data.playerStats.g.ToString();
					go.Find<UILabel>("w/Label").text = data.playerStats.ps.w.ToString();
					go.Find<UILabel>("l/Label").text = data.playerStats.ps.l.ToString();
          go.Find<UILabel>("wr/Label").text = string.Format("{0:0.000}", Math.Round(data.playerStats.ps.wr, 3, MidpointRounding.AwayFromZero));
					break;
				case 2:
          go.Find<UILabel>("hld/Label").text = data.playerStats.ps.hldp.ToString();
					go.Find<UILabel>("sv/Label").text = data.playerStats.ps.sv.ToString();
					go.Find<UILabel>("bs/Label").text = data.playerStats.ps.bs.ToString();
					go.Find<UILabel>("cg/Label").text = data.playerStats.ps.cg.ToString();
					go.Find<UILabel>("sho/Label").text = data.playerStats.ps.sho.ToString();
					break;
				case 3:
					// IP is already a string and is shown as given.
					go.Find<UILabel>("ip/Label").text = data.playerStats.ps.IP;
					go.Find<UILabel>("h/Label").text = data.playerStats.ps.h.ToString();
					go.Find<UILabel>("hr/Label").text = data.playerStats.ps.hr.ToString();
					go.Find<UILabel>("k/Label").text = data.playerStats.ps.k.ToString();
					go.Find<UILabel>("bb/Label").text = data.playerStats.ps.bb.ToString();
					break;
				case 4:
					go.Find<UILabel>("hb/Label").text = data.playerStats.ps.hb.ToString();
					go.Find<UILabel>("qs/Label").text = data.playerStats.ps.qs.ToString();
          go.Find<UILabel>("whip/Label").text = string.Format("{0:0.00}", Math.Round(data.playerStats.ps.whip, 2, MidpointRounding.AwayFromZero));
					go.Find<UILabel>("r/Label").text = data.playerStats.ps.r.ToString();
					go.Find<UILabel>("er/Label").text = data.playerStats.ps.er.ToString();
					break;
			}
		}
		private void OnRender_PitcherPage_1(GameObject go, object value)
		{
			OnRender_Pitcher(go, value, 1);
		}
		private void OnRender_PitcherPage_2(GameObject go, object value)
		{
			OnRender_Pitcher(go, value, 2);
		}
		private void OnRender_PitcherPage_3(GameObject go, object value)
		{
			OnRender_Pitcher(go, value, 3);
		}
		private void OnRender_PitcherPage_4(GameObject go, object value)
		{
			OnRender_Pitcher(go, value, 4);
		}
		/// <summary>
		/// Switching tabs always returns both tabs to page 1, or to 0 when a tab is empty, before
		/// SetPage refreshes the pager.
		/// </summary>
		private void OnSelectedTap(int selectedIndex)
		{
			currentTab = (Tabs)selectedIndex;

			bt_page = (batterPlayerStats.Count > 0) ? 1 : 0;
			pt_page = (pitcherPlayerStats.Count > 0) ? 1 : 0;
			SetPage();
		}

		/// <summary>
		/// The &gt; 1 check keeps the page from going below 1 and leaves an empty tab's page 0
		/// unchanged; SetPage also disables Prev on those pages.
		/// </summary>
		private void OnClick_PrevBtn()
		{
			switch (currentTab)
			{
				case Tabs.Batter:
					if (bt_page > 1)
					{
						--bt_page;
					}
					break;
				case Tabs.Pitcher:
					if (pt_page > 1)
					{
						--pt_page;
					}
					break;
			}
			SetPage();
		}
		/// <summary>
		/// Paging stops at maxPage, and for an empty tab SetPage has already disabled Next because
		/// its page is 0.
		/// </summary>
		private void OnClick_NextBtn()
		{
			switch (currentTab)
			{
				case Tabs.Batter:
					if (bt_page < maxPage)
					{
						++bt_page;
					}
					break;
				case Tabs.Pitcher:
					if (pt_page < maxPage)
					{
						++pt_page;
					}
					break;
			}
			SetPage();
		}
	}
}
