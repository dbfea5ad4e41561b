/*
 * Popup listing up to three lineup conditions for the ranking competition and whether the current
 * lineup meets each one. It can be opened in three ways. The first loads the server's ranking
 * lineup into the attached LineupDataHolder to build a LineupBuilder. The second reuses an
 * existing builder. The third takes a bare condition list with no lineup and shows each entry as
 * not entered. Both display paths fill the same three rows and then ask the table to lay itself
 * out again.
 */
using System;
using System.Collections.Generic;
using Valvador;

namespace BRIDEREN
{
	/// <summary>팀 라인업 컨디션 팝업</summary>
	public class Ranking_ConditionPopup : NGUIPopup
	{
		/// <summary>라인업 데이터 홀더</summary>
		public LineupDataHolder LineupDataHolder
		{
			// Fetches the component on first access and caches it in the backing field.
			get { return lineupDataHolder ?? (lineupDataHolder = gameObject.GetComponent<LineupDataHolder>()); }
		}
	
		/// <summary>라인업 데이터 홀더</summary>
		private LineupDataHolder lineupDataHolder;
	
		/// <summary>간편 라인업 구축</summary>
		private LineupBuilder builder;

		private List<CompetitionLineupCondition> competitionLineupConditions;
	
		/// <summary>팝업을 연다</summary>
		public static void Open()
		{
			// Requests the COMPETITION_RANKING lineup and opens the popup only once the response
			// arrives.
			UIManager.Instance.WaitForResponse(HttpApi.PostLineup(LineupType.COMPETITION_RANKING), (LineupRespone res) =>
			{
				UIManager.Instance.Popup<Ranking_ConditionPopup>().Open(res);
			});
		}
	
		/// <summary>오픈 처리</summary>
		/// <param name="respone"> 주_라인업 정보</param>
		public PopupState Open(LineupRespone respone)
		{
			// Order matters: the holder must be initialized and given the lineup and its players
			// before CreateBuilder runs, and the resulting builder is read just after.
			LineupDataHolder.Initialize(CommonData.team, respone.lineup.lineupType);
			LineupDataHolder.SetLineup(respone.lineup, CommonData.FindPlayers(respone.lineup.lineupType));
			LineupDataHolder.CreateBuilder();
		
			builder = LineupDataHolder.Builder;
		
			ShowPopup();
			SetInfo();
		
			return state;
		}

		/// <summary>오픈 처리</summary>
		/// <param name="competitionLineupConditions"> 리그 라인업 조건 정보 </param>
		public PopupState Open_NotEntry(List<CompetitionLineupCondition> competitionLineupConditions)
		{
			// Only this list is set here; builder is left as it was and is not read by the
			// not-entry layout.
			this.competitionLineupConditions = competitionLineupConditions;

			ShowPopup();
			SetInfo_NotEntry();

			return state;
		}

		/// <summary>오픈 처리</summary>
		/// <param name="builder"> 간편 라인업 구축</param>
		public PopupState Open(LineupBuilder builder)
		{
			this.builder = builder;
		
			ShowPopup();
			SetInfo();
		
			return state;
		}
	
		/// <summary>화면의 표시물을 설정한다</summary>
		private void SetInfo()
		{
			UITable table = Find<UITable>("Info/Table");
		
			for(int i = 0; i < 3; i++)
			{
				// Rows past the condition count are hidden, and conditions beyond the third are
				// never shown.
				table.gameObject.Find("Condition/Grid/Condition_{0}", i).SetActive(i < builder.competitionLineupConditions.Count);
			
				if(i < builder.competitionLineupConditions.Count)
				{
					CompetitionLineupCondition condition = builder.competitionLineupConditions[i];
					// Matches evaluates the condition against the lineup players before its match
					// text and IsMatch are read below.
					condition.Matches(builder.lineupPlayers);
				
					table.gameObject.Find<UILabel>("Condition/Grid/Condition_{0}", i).text = condition.description;
					table.gameObject.Find<UILabel>("Condition/Grid/Condition_{0}/Num", i).text = condition.GetMatchStateText();
					table.gameObject.Find<UILabel>("Condition/Grid/Condition_{0}", i).color = condition.IsMatch() ? new UnityEngine.Color32(96, 255, 0, 255) : new UnityEngine.Color32(255, 255, 255, 255);
					table.gameObject.Find<UILabel>("Condition/Grid/Condition_{0}/Num", i).color = condition.IsMatch() ? new UnityEngine.Color32(96, 255, 0, 255) : new UnityEngine.Color32(255, 255, 255, 255);
				}
			}
		
			// The penalty notice appears whenever the builder reports that the conditions are not
			// all met.
			table.gameObject.Find("Condition/PPpanelty").SetActive(!builder.IsMatch_CompetitionLineupCondition());
			table.gameObject.Find("LineupBonus").SetActive(false);
		
			// Rows were toggled above, so the table is told to reposition its children.
			table.repositionNow = true;
		}

		private void SetInfo_NotEntry()
		{
			UITable table = Find<UITable>("Info/Table");

			for(int i = 0; i < 3; i++)
			{
				table.gameObject.Find("Condition/Grid/Condition_{0}", i).SetActive(i < competitionLineupConditions.Count);

				if(i < competitionLineupConditions.Count)
				{
					table.gameObject.Find<UILabel>("Condition/Grid/Condition_{0}", i).text = competitionLineupConditions[i].description;
					// Without a lineup there is nothing to match, so each row gets the localized
					// not-entered text in white and the penalty notice stays hidden.
					table.gameObject.Find<UILabel>("Condition/Grid/Condition_{0}/Num", i).text = Localization.Get("common_rankMatch_notEntry");
					table.gameObject.Find<UILabel>("Condition/Grid/Condition_{0}", i).color = new UnityEngine.Color32(255, 255, 255, 255);
					table.gameObject.Find<UILabel>("Condition/Grid/Condition_{0}/Num", i).color = new UnityEngine.Color32(255, 255, 255, 255);
				}
			}

			table.gameObject.Find("Condition/PPpanelty").SetActive(false);
			table.gameObject.Find("LineupBonus").SetActive(false);

			table.repositionNow = true;
		}
	}
}
