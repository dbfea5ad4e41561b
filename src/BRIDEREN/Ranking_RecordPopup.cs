/*
 * Shows the player's ranking-battle history in three tabbed lists (all, challenge, defence) with a
 * sort toggle. The static Open fetches the ALL view in REMAIN_TIME order and passes it to the
 * instance Open. A shared historyParams object holds the current view type and order. Tab and
 * toggle changes update it and rerun PostGetRecordList, which replaces overviewList and writes it
 * into the data holder matching the view type. The isInit flag lets the first toggle change after
 * opening show the already fetched list instead of requesting it again.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using Valvador;

namespace BRIDEREN
{
	public class Ranking_RecordPopup : NGUIPopup
	{
		private enum Tabs
		{
			All,
			Challenge,
			Defence
		}
		
		/// <summary>
		/// Both the tab handler and the toggle handler change this object in place, so each request
		/// carries the latest view type and order together.
		/// </summary>
		private GameHistoryParams historyParams = new GameHistoryParams();
		
		private ToggleButtonRenderer            toggleBtn;
		private TabButtonController             tabControl;
		
		private Tabs currentTab;
		
		private bool isInit;
		
		private List<CompetitionGameOverview> overviewList;
		
		private DataHolder allListDataHolder;
		private DataHolder challengeListDataHolder;
		private DataHolder defenceListDataHolder;
		
		public Ranking_RecordPopup()
		{
		}

		public static void Open()
		{
			GameHistoryParams historyParams = new GameHistoryParams();
			historyParams.competitionGameViewType = CompetitionGameViewType.ALL;
			historyParams.competitionOrderType = CompetitionOrderType.REMAIN_TIME;
			
			UIManager.Instance.WaitForResponse<List<CompetitionGameOverview>>(HttpApi.GetRankingRecordList(historyParams),
				(res) => {
						UIManager.Instance.Popup<Ranking_RecordPopup>().Open(res);
				});
		}

		public PopupState Open(List<CompetitionGameOverview> overviewList)
		{
			this.overviewList = overviewList;
			// InitParams runs before the toggle is drawn, so the next toggle change sees isInit as
			// false and reuses the list passed in.
			InitParams();
			
			ShowPopup();
			toggleBtn.InitDraw();
			tabControl.SelectIndex = (int)currentTab;
			return state;
		}
		
		protected override void OnFirstShow()
		{
			tabControl = Find<TabButtonController>("Info/TabBtns");
			tabControl.onSelected = OnSelectedTap;
			toggleBtn = Find<ToggleButtonRenderer>("Info/SortToggleBtn");
			toggleBtn.OnChange += OnStateChange_ViewStateToggleBtn;

			allListDataHolder = Find<DataHolder>("Info/AllList/ScrollView/Data");
			challengeListDataHolder = Find<DataHolder>("Info/ChallengeList/ScrollView/Data");
			defenceListDataHolder = Find<DataHolder>("Info/DefenceList/ScrollView/Data");
			
			Find<DataScrollPanel>("Info/AllList/ScrollView/Data").OnCreateItem = OnCreateRecord;
			Find<DataScrollPanel>("Info/ChallengeList/ScrollView/Data").OnCreateItem = OnCreateRecord;
			Find<DataScrollPanel>("Info/DefenceList/ScrollView/Data").OnCreateItem = OnCreateRecord;

			Find<DataScrollPanel>("Info/AllList/ScrollView/Data").RenderItem = OnRenderRecord;
			Find<DataScrollPanel>("Info/ChallengeList/ScrollView/Data").RenderItem = OnRenderRecord;
			Find<DataScrollPanel>("Info/DefenceList/ScrollView/Data").RenderItem = OnRenderRecord;
		}

		protected override void OnShow()
		{
		}

		void InitParams()
		{
			isInit = false;
			
			historyParams.competitionGameViewType = CompetitionGameViewType.ALL;
			historyParams.competitionOrderType = CompetitionOrderType.REMAIN_TIME;
		}

		void OnSelectedTap(int selectedIndex)
		{
			currentTab = (Tabs)selectedIndex;
			
			// Tab index i maps to the view type with numeric value i + 1, so the tab order must
			// follow that enum's order shifted by one.
			historyParams.competitionGameViewType = (CompetitionGameViewType)(selectedIndex + 1);
			
			StartCoroutine(PostGetRecordList(historyParams));
		}

		void OnStateChange_ViewStateToggleBtn(int page)
		{
			// The same offset rule applies here: toggle page 0 selects order value 1.
			historyParams.competitionOrderType = (CompetitionOrderType)(page + 1);

			if(isInit) //초기화 할 때는 post이벤트를 보내지 않게 함.
				StartCoroutine(PostGetRecordList(historyParams));
			else
				SetViewList();
			isInit = true;
		}

		void SetViewList()
		{
			// Only the holder for the current view type is refreshed; the other two lists keep
			// whatever they last received.
			switch(historyParams.competitionGameViewType)
			{
			case CompetitionGameViewType.ALL:
				allListDataHolder.Data = overviewList;
				break;
			case CompetitionGameViewType.CHALLENGE:
				challengeListDataHolder.Data = overviewList;
				break;
			case CompetitionGameViewType.DEFENCE:
				defenceListDataHolder.Data = overviewList;
				break;
			}

			// The Empty marker depends on a null list, so an empty list leaves it hidden.
			Find("Info/Empty").SetActive(overviewList == null);
		}
		
		void OnCreateRecord(GameObject go)
		{
			EventDelegate.Add(go.Find<UIButton>("DetailBtn").onClick, () => {
				OnClickRecordDetailPopup(go.GetComponent<DataHolder>().Data as CompetitionGameOverview);
			});
		}

		void OnRenderRecord(GameObject go, object value)
		{
			var overview = (CompetitionGameOverview)value;
			// beginDtm is read as milliseconds since the Unix epoch and shifted by nine hours. A
			// value of 0 shows 09:00 on the epoch day, with month, day, hour and minute
			// zero-padded.
			DateTime dateTime = new DateTime(1970, 1, 1).AddMilliseconds(overview.beginDtm).AddHours(9); 
			SpriteStyles.LargeTeamLogo(go.Find<UISprite>("TeamLogo"), overview.preferedTeam, new Vector3(0.5f, 0.5f, 1.0f));
			NGUIUtils.Text(go.Find<UILabel>("Date"), "{0}.{1}.{2} {3}:{4}", dateTime.Year, dateTime.Month.ToString("D2"), dateTime.Day.ToString("D2"), dateTime.Hour.ToString("D2"), dateTime.Minute.ToString("D2"));
			go.Find<UILabel>("Rank").text = overview.currentRanking.ToString();
			NGUIUtils.Text(go.Find<UILabel>("Level"), "{0}", overview.teamLevel);
			NGUIUtils.Text(go.Find<UILabel>("TP"), "{0:#,###}", overview.teamPower);
			NGUIUtils.Text(go.Find<UILabel>("Score"), "{0} - {1}", overview.MyScore, overview.EnemyScore);
			go.Find<UILabel>("TeamName").text = overview.teamName;
			go.Find<UILabel>("TeamName/Sub").text = overview.teamName;

			string resultSpriteName = string.Empty;
			// Equal scores fall through to the draw badge.
			if(overview.MyScore > overview.EnemyScore)
				resultSpriteName = "iconBadge_txt_win";
			else if(overview.MyScore < overview.EnemyScore)
				resultSpriteName = "iconBadge_txt_lose";
			else
				resultSpriteName = "iconBadge_txt_draw";
			go.Find<UISprite>("Result").spriteName = resultSpriteName;

			go.Find<UISprite>("Badge").spriteName = overview.defenceGame ? "iconBadge_rank_defense" : "iconBadge_rank_offensive";
		}

		void OnClickRecordDetailPopup(CompetitionGameOverview overview)
		{
			Ranking_ResultDetailPopup.Open(overview.gameGroupId);
		}

		IEnumerator PostGetRecordList(GameHistoryParams historyParams)
		{
			try
			{
				// Loading stays on while polling. The finally block clears it both on the early
				// exit for a failed response and on normal completion.
				Loading = true;
				using(var req = HttpApi.GetRankingRecordList(historyParams))
				{
					while(!req.State.IsFinal()) yield return null;
					// A failed request leaves overviewList and the lists unchanged.
					if(!req.ResultState.IsOK()) yield break;
					overviewList = HttpApiUtils.GetResponse<List<CompetitionGameOverview>>(req);
					SetViewList();
				}
			}
			finally {
				Loading = false;
			}
		}
	}
}
