/*
 * Shows a fetched league report on three tabs: team rankings, the player's season stats as bar
 * graphs, and a five-slot history of past seasons. The static Open fetches the report, then the
 * instance Open resets the graph objects and renders all three tabs before ShowPopup. The history
 * graph is toggled between rank and league type; each toggle re-tweens the joints to new heights.
 * While the last joint is moving, Update redraws the line between joints every frame. The
 * rankMovements list is read at indexes 0 to 4, so it must hold at least five entries, with unused
 * slots flagged dummy.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Valvador;


namespace BRIDEREN
{
	//--------------------------------------------------------------------------------//
	//  リーグ成績ポップアップ
	//--------------------------------------------------------------------------------//
	public class OF_LeagueReportPopup : Valvador.NGUIPopup
	{
		/// <summary>
		/// Its pages map onto ReportGraphType by index, so page 0 is RANK and page 1 is
		/// LEAGUE_TYPE.
		/// </summary>
		private ToggleButtonRenderer graphToggleBtn;
		private ReportGraphType reportGraphType;
		private TabButtonController tabControl;

		/// <summary>
		/// 0 is the ranking tab. Leaving it stops the logo tweens.
		/// </summary>
		private int currentTabIndex;
		[SerializeField] private GameObject rankingRoot;
		[SerializeField] private GameObject reportRoot;
		[SerializeField] private GameObject varianceRoot;

		private OfficialLeagueReport leagueReport;
		private List<string> reportGraphKeys = new List<string> () { "Win", "GetScore", "LoseScore", "Homerun", "BattingAvg", "Stolenbase"};

		/// <summary>
		/// Y position of a history joint per regular-season rank, 60 units apart. For example, rank
		/// 3 maps to 30, and rank 6 to -150 at the bottom.
		/// </summary>
		private Dictionary<int, float> graphRankPosY = new Dictionary<int, float> () {{1, 150f}, {2, 90f}, {3 , 30f}, {4, -30f}, {5, -90f}, {6, -150f}};
		/// <summary>
		/// Y position of a history joint per league type value, 50 units apart from -150 for 1 up
		/// to 150 for 7. A value outside 1 to 7 has no key and throws on lookup.
		/// </summary>
		private Dictionary<int, float> graphLeagueTypePosY = new Dictionary<int, float> () {{1, -150f}, {2, -100f}, {3 , -50f}, {4, 0f}, {5, 50f}, {6, 100f}, {7, 150f}};

		/// <summary>
		/// True while the last visible joint is still tweening. Update reads it to keep redrawing
		/// the connecting line.
		/// </summary>
		private bool isMove;

		// ***********************************************************************
		// * open popup
		public static void Open()
		{
			// Waits for the report response before the popup is created and opened with it.
			Valvador.UIManager.Instance.WaitForResponse<OfficialLeagueReport> (HttpApi.GetOF_LeagueReport (), res => 
				Valvador.UIManager.Instance.Popup<OF_LeagueReportPopup>().Open(res));
		}

		public Valvador.PopupState Open(OfficialLeagueReport leagueReport)
		{
			currentTabIndex = 0;
			this.leagueReport = leagueReport;
			// InitPopup must run before rendering: it puts joints at the bottom and empties the
			// bars, so the tweens that follow start from there.
			InitPopup ();
			RenderRankingUI ();
			RenderReportUI ();
			RenderVarianceUI ();

			ShowPopup ();

			// state is the base popup's state, which is now set up by ShowPopup above.
			return state;
		}

		// ***********************************************************************
		// * method onshow
		protected override void OnFirstShow()
		{
			// Wired here rather than in Open, so the handlers are attached once per popup
			// instance.
			tabControl = Find<TabButtonController>("Info/TabBtn");
			tabControl.onSelected = OnSelectedTap;

			graphToggleBtn = Valvador.UIUtils.Find<ToggleButtonRenderer>(varianceRoot, "ToggleBtn");
			// Sets the toggle to one page per ReportGraphType value, which is two.
			graphToggleBtn.Set(System.Enum.GetValues(typeof(ReportGraphType)).Length);
			graphToggleBtn.OnChange += this.OnStateChange_GraphToggleBtn;
		}

		// ***********************************************************************
		// * method onshow
		protected override void OnShow()
		{
			// Each time the popup shows, the toggle redraws and the view returns to the ranking
			// tab.
			graphToggleBtn.InitDraw();
			tabControl.SelectIndex = 0;
		}

		private void OnSelectedTap(int selectedIndex)
		{
			currentTabIndex = selectedIndex;

			// ランキングタブ以外の場合、イコライザーアニメーションを停止
			if (currentTabIndex != 0)
			{
				SetRankingLogoTweenStatus (false);
			}
		}

		private void InitPopup()
		{
			InitJoints ();
			InitReportGraph ();
		}

		private void RenderRankingUI()
		{
			RenderTeamRankings ();
			// Logo tweens start here because the ranking tab is the one shown first.
			SetRankingLogoTweenStatus (true);
		}

		private void RenderTeamRankings()
		{
			// The loop length comes from the eastern list but also indexes westernTeamRanks, so
			// the western list must be at least as long. UI paths are 1-based, so i = 0 fills
			// Rank1.
			for (int i = 0; i < leagueReport.easternTeamRanks.Count; i++) 
			{
				SpriteStyles.LargeTeamLogo (Valvador.UIUtils.Find<UISprite> (rankingRoot, "Teams/Rank{0}/EasternTeam/Logo", (i + 1)), leagueReport.easternTeamRanks [i].preferedTeam, false);
				SpriteStyles.LargeTeamLogo (Valvador.UIUtils.Find<UISprite> (rankingRoot, "Teams/Rank{0}/WesternTeam/Logo", (i + 1)), leagueReport.westernTeamRanks [i].preferedTeam, false);
				Valvador.UIUtils.Find<UILabel> (rankingRoot, "Teams/Rank{0}/EasternTeam/TP", (i + 1)).text = leagueReport.easternTeamRanks [i].teamPower.ToString ("N0");
				Valvador.UIUtils.Find<UILabel> (rankingRoot, "Teams/Rank{0}/WesternTeam/TP", (i + 1)).text = leagueReport.westernTeamRanks [i].teamPower.ToString ("N0");
				Valvador.UIUtils.Find<UILabel> (rankingRoot, "Teams/Rank{0}/EasternTeam/TeamName", (i + 1)).text = leagueReport.easternTeamRanks [i].teamName;
				Valvador.UIUtils.Find<UILabel> (rankingRoot, "Teams/Rank{0}/WesternTeam/TeamName", (i + 1)).text = leagueReport.westernTeamRanks [i].teamName;
				// Turns on the highlight effect only for the logo of the player's own team.
				Valvador.UIUtils.Find<EffectManager> (rankingRoot, "Teams/Rank{0}/EasternTeam/Logo", (i + 1)).Set (leagueReport.easternTeamRanks [i].teamId == CommonData.team.userId);
				Valvador.UIUtils.Find<EffectManager> (rankingRoot, "Teams/Rank{0}/WesternTeam/Logo", (i + 1)).Set (leagueReport.westernTeamRanks [i].teamId == CommonData.team.userId);
			}
		}

		private void SetRankingLogoTweenStatus(bool isPlay)
		{
			// Counts from 1 because the Rank{0} objects are numbered from 1.
			for (int i = 1, length = leagueReport.easternTeamRanks.Count; i <= length; i++) 
			{
				if (isPlay) 
				{
					PlayRankingLogoTween(Valvador.UIUtils.Find (rankingRoot, "Teams/Rank{0}", i), i);
				} 
				else 
				{
					DisableRankingLogoTween(Valvador.UIUtils.Find (rankingRoot, "Teams/Rank{0}", i), i);
				}
			}
		}

		private void PlayRankingLogoTween(GameObject rankObj, int index)
		{
			// Resetting each tween first means a replay starts from the beginning, not from where
			// the previous run stopped.
			Valvador.UIUtils.Find<TweenPosition> (rankObj, "EasternTeam/Logo", index).ResetToBeginning ();
			Valvador.UIUtils.Find<TweenPosition> (rankObj, "WesternTeam/Logo", index).ResetToBeginning ();
			Valvador.UIUtils.Find<TweenPosition> (rankObj, "EasternTeam/Logo", index).PlayForward ();
			Valvador.UIUtils.Find<TweenPosition> (rankObj, "WesternTeam/Logo", index).PlayForward ();
		}

		private void DisableRankingLogoTween(GameObject rankObj, int index)
		{
			// Stops the tweens and snaps each logo back to the zero offset, so the animation does
			// not hold a mid-motion position while another tab is shown.
			Valvador.UIUtils.Find<TweenPosition> (rankObj, "EasternTeam/Logo", index).enabled = false;
			Valvador.UIUtils.Find<TweenPosition> (rankObj, "WesternTeam/Logo", index).enabled = false;
			Valvador.UIUtils.Find<TweenPosition> (rankObj, "EasternTeam/Logo", index).value = Vector3.zero;
			Valvador.UIUtils.Find<TweenPosition> (rankObj, "WesternTeam/Logo", index).value = Vector3.zero;
		}

		private void RenderReportUI()
		{
			RenderReportTopUI ();
			RenderReportStatsGraphs ();
			RenderReportBottomUI ();
		}

		private void RenderReportTopUI()
		{
			Valvador.UIUtils.Find<UISprite>(reportRoot, "Top/LeagueType").spriteName = leagueReport.statsReport.leagueGroup == OfficialLeagueGroup.EASTERN ? "main_team_logo_east" : "main_team_logo_west";
			// A rank of 0 is shown as 1. The history graph treats 0 the same way.
			Valvador.UIUtils.Find<UILabel>(reportRoot, "Top/Rank").text = leagueReport.statsReport.rank == 0 ? "1" : leagueReport.statsReport.rank.ToString();
			Valvador.UIUtils.Find<UILabel>(reportRoot, "Top/Win").text = leagueReport.statsReport.win.ToString();
			Valvador.UIUtils.Find<UILabel>(reportRoot, "Top/Lose").text = leagueReport.statsReport.lose.ToString();
			Valvador.UIUtils.Find<UILabel>(reportRoot, "Top/Draw").text = leagueReport.statsReport.draw.ToString();
			// The localized format receives 1 and the games-behind value as its two arguments.
			Valvador.NGUIUtils.Text(Valvador.UIUtils.Find<UILabel>(reportRoot, "Top/gameBehind"), Localization.Get ("LeagueReportPop_RankAvg"), 1, leagueReport.statsReport.gameBehind);
			Valvador.NGUIUtils.Text(Valvador.UIUtils.Find<UILabel>(reportRoot, "Top/RecentReport"), Localization.Get ("League_progress_text02"), leagueReport.statsReport.lastRoundWin, leagueReport.statsReport.lastRoundLose, leagueReport.statsReport.lastRoundDraw);
		}

		private void RenderReportStatsGraphs()
		{
			// myR of -1 marks a report with no stats, so no graph is drawn and GraphEmpty is shown
			// instead.
			if (leagueReport.statsReport.myR != -1)
			{
				RenderReportStatsGraph (Valvador.UIUtils.Find (reportRoot, "Graph/R/Mine"), leagueReport.statsReport.myR, leagueReport.statsReport.topR);
				// League averages are cut to whole numbers for the counting stats but rounded for
				// BA (3 places) and ERA (2 places), matching the label formats in
				// RenderReportStatsGraph.
				RenderReportStatsGraph (Valvador.UIUtils.Find (reportRoot, "Graph/R/Average"), Math.Truncate (leagueReport.statsReport.leagueR), leagueReport.statsReport.topR);
				RenderReportStatsGraph (Valvador.UIUtils.Find (reportRoot, "Graph/Ra/Mine"), leagueReport.statsReport.myRa, leagueReport.statsReport.topRa);
				RenderReportStatsGraph (Valvador.UIUtils.Find (reportRoot, "Graph/Ra/Average"), Math.Truncate (leagueReport.statsReport.leagueRa), leagueReport.statsReport.topRa);
				RenderReportStatsGraph (Valvador.UIUtils.Find (reportRoot, "Graph/Hr/Mine"), leagueReport.statsReport.myHr, leagueReport.statsReport.topHr);
				RenderReportStatsGraph (Valvador.UIUtils.Find (reportRoot, "Graph/Hr/Average"), Math.Truncate (leagueReport.statsReport.leagueHr), leagueReport.statsReport.topHr);
				RenderReportStatsGraph (Valvador.UIUtils.Find (reportRoot, "Graph/Ba/Mine"), Math.Round (leagueReport.statsReport.myBa, 3), leagueReport.statsReport.topBa, 3);
				RenderReportStatsGraph (Valvador.UIUtils.Find (reportRoot, "Graph/Ba/Average"), Math.Round (leagueReport.statsReport.leagueBa, 3), leagueReport.statsReport.topBa, 3);
				RenderReportStatsGraph (Valvador.UIUtils.Find (reportRoot, "Graph/Era/Mine"), Math.Round (leagueReport.statsReport.myEra, 2), leagueReport.statsReport.topEra, 2);
				RenderReportStatsGraph (Valvador.UIUtils.Find (reportRoot, "Graph/Era/Average"), Math.Round (leagueReport.statsReport.leagueEra, 2), leagueReport.statsReport.topEra, 2);
				RenderReportStatsGraph (Valvador.UIUtils.Find (reportRoot, "Graph/Sb/Mine"), leagueReport.statsReport.mySb, leagueReport.statsReport.topSb);
				RenderReportStatsGraph (Valvador.UIUtils.Find (reportRoot, "Graph/Sb/Average"), Math.Truncate (leagueReport.statsReport.leagueSb), leagueReport.statsReport.topSb);
				
			}

			Valvador.UIUtils.Find (reportRoot, "Graph").SetActive (leagueReport.statsReport.myR != -1);
			Valvador.UIUtils.Find (reportRoot, "GraphEmpty").SetActive (leagueReport.statsReport.myR == -1);
		}

		private void RenderReportStatsGraph(GameObject graphRoot, double targetValue, double maxValue, int decimalLength = 0)
		{
			float progressValue = 0f;

			// The bar fill is the value's share of the league top. For example, 30 against a top
			// of 120 gives 0.25.
			progressValue = (float)(targetValue / maxValue);

			Valvador.UIUtils.Find<UIProgressBar> (graphRoot, string.Empty).value = progressValue;

			// Only 3 and 2 have fixed formats: 0.3 is shown as "0.300" with 3, or "0.30" with 2.
			// Any other length uses the default ToString.
			if (decimalLength == 3) 
			{
				Valvador.NGUIUtils.Text (Valvador.UIUtils.Find<UILabel> (graphRoot, "Thumb/Value"), "{0:0.000}", targetValue);
			} 
			else if (decimalLength == 2) 
			{
				Valvador.NGUIUtils.Text (Valvador.UIUtils.Find<UILabel> (graphRoot, "Thumb/Value"), "{0:0.00}", targetValue);
			} 
			else 
			{
				Valvador.UIUtils.Find<UILabel> (graphRoot, "Thumb/Value").text = targetValue.ToString ();
			}

			// The bar value was just set directly, and this tween then animates it from 0 up to
			// the same fill over 0.5 seconds.
			TweenProgressBar tween = TweenProgressBar.Begin (graphRoot, 0.5f,  0f, progressValue);
		}

		private void RenderReportBottomUI()
		{
			Valvador.UIUtils.Find<UILabel>(reportRoot, "Bottom/UserName").text = CommonData.team.name;
		}

		private void InitReportGraph()
		{
			// Every child under Graph must have both a Mine and an Average progress bar, or the
			// lookup fails.
			foreach (Transform childTrans in Valvador.UIUtils.Find<Transform>(reportRoot, "Graph")) 
			{
				Valvador.UIUtils.Find<UIProgressBar> (childTrans.gameObject, "Mine").value = 0;
				Valvador.UIUtils.Find<UIProgressBar> (childTrans.gameObject, "Average").value = 0;
			}
		}

		private void RenderVarianceUI()
		{
			RenderVarianceTopUI ();
			RenderVarianceBottomUI ();
		}

		private void RenderVarianceTopUI()
		{
			// Fills the five season labels. A dummy slot shows "-" in place of a season number.
			for (int i = 0; i < 5; i++) 
			{
				if (leagueReport.rankMovements [i].dummy) 
				{
					Valvador.UIUtils.Find<UILabel> (varianceRoot, "SeasonNum/SeasonNum_{0}", i).text = "-";
				} 
				else 
				{
					Valvador.UIUtils.Find<UILabel> (varianceRoot, "SeasonNum/SeasonNum_{0}", i).text = leagueReport.rankMovements[i].season.ToString();
				}
			}
		}

		private enum ReportGraphType
		{
			RANK,
			LEAGUE_TYPE
		}

		private void RenderVarianceGraphs()
		{
			for (int i = 0; i < 5; i++) 
			{
				// A joint is shown only for a real season. Line_{i-1} joins joint i-1 to joint i
				// and is shown only when joint i is real.
				Valvador.UIUtils.Find (varianceRoot, "GraphUI/Graph/Joint_{0}", i).SetActive (!leagueReport.rankMovements [i].dummy);

				if (i != 0) 
				{
					Valvador.UIUtils.Find (varianceRoot, "GraphUI/Graph/Line_{0}", i - 1).SetActive (!leagueReport.rankMovements [i].dummy);
				}

				bool isLast = false;

				// A joint counts as last when the next slot is a dummy, or when it is slot 4. With
				// real seasons in slots 0 to 2, slot 2 is the first to be marked last.
				if (i < 4) 
				{
					isLast = leagueReport.rankMovements [i + 1].dummy ? true : false;
				} 
				else 
				{
					isLast = true;
				}

				RenderVarianceGraph (Valvador.UIUtils.Find (varianceRoot, "GraphUI/Graph/Joint_{0}", i), leagueReport.rankMovements[i], isLast);
			}

			// Switches the horizontal guide lines to match the selected graph type.
			Valvador.UIUtils.Find (varianceRoot, "GraphUI/RankLine").SetActive (reportGraphType == ReportGraphType.RANK);
			Valvador.UIUtils.Find (varianceRoot, "GraphUI/LeagueTypeLine").SetActive (reportGraphType != ReportGraphType.RANK);
		}

		private void RenderVarianceGraph(GameObject jointObj, OfficialLeagueRankMovement rankMovement, bool isLastObj)
		{
			if (reportGraphType == ReportGraphType.RANK) 
			{
				Valvador.UIUtils.Find<UILabel> (jointObj, "Rank").text = rankMovement.regularRank == 0 ? "1" : rankMovement.regularRank.ToString ();
				// Rank 0 uses the rank 1 height, so it lines up with its "1" label.
				SetVarianceGraphPos (jointObj, graphRankPosY [rankMovement.regularRank == 0 ? 1 : rankMovement.regularRank], isLastObj);
			} 
			else 
			{
				// The emblem sprite name is built from the league type's integer value, which also
				// selects the height from graphLeagueTypePosY.
				Valvador.UIUtils.Find<UISprite> (jointObj, "Emblem").spriteName = string.Format ("small_league_level_{0}", (int)rankMovement.leagueType);
				SetVarianceGraphPos (jointObj, graphLeagueTypePosY [(int)rankMovement.leagueType], isLastObj);
			}

			// CurSeason marks the joint flagged as last.
			Valvador.UIUtils.Find (jointObj, "CurSeason").SetActive (isLastObj);
			Valvador.UIUtils.Find (jointObj, "Rank").SetActive (reportGraphType == ReportGraphType.RANK);
			Valvador.UIUtils.Find (jointObj, "Emblem").SetActive (reportGraphType != ReportGraphType.RANK);
		}

		private void SetVarianceGraphPos(GameObject jointObj, float posY, bool isLastObj)
		{
			MoveLineGraph (jointObj, posY, isLastObj);
		}

		private void OnStateChange_GraphToggleBtn (int page)
		{
			// Toggling re-renders only the history graph. The rest of the popup is left as it is.
			reportGraphType = (ReportGraphType)page;
			RenderVarianceGraphs ();
		}

		private void MoveLineGraph(GameObject jointObj, float targetPosY, bool isLastObj)
		{
			// Moves only the Y position over 0.5 seconds, keeping the joint's X and Z.
			TweenPosition tween = TweenPosition.Begin (jointObj, 0.5f, new Vector3 (jointObj.transform.localPosition.x, targetPosY, jointObj.transform.localPosition.z));

			if (isLastObj) 
			{
				// Only last joints register the finish callback and set isMove. Line redraw
				// therefore continues until a last joint's tween reports that it has finished.
				tween.callWhenFinished = "OnFinishMoveLine";
				isMove = true;
			}
		}

		private void OnFinishMoveLine()
		{
			isMove = false;
		}

		private void Update()
		{
			// While a joint is moving, the line is redrawn each frame so it follows the joints.
			if (isMove) 
			{
				Valvador.UIUtils.Find<RenderLineGraph> (varianceRoot, "GraphUI/Graph").RenderLine ();
			}
		}

		private void RenderVarianceBottomUI ()
		{
			for (int i = 0; i < 5; i++) 
			{
				// Each of the five result slots takes the same index in rankMovements.
				RenderPSResult (Valvador.UIUtils.Find (varianceRoot, "PSGrid/PSResult_{0}", i), leagueReport.rankMovements[i]);
			}
		}

		private void RenderPSResult(GameObject psObj, OfficialLeagueRankMovement rankMovement)
		{
			// A dummy slot shows only Empty. A real slot shows one marker chosen by
			// postSeasonRank: -1 Pending, 0 Filed, 4 PS1, 3 PS2, 2 Champion2, 1 Champion1. Any
			// other value shows no marker.
			if (rankMovement.dummy) 
			{
				Valvador.UIUtils.Find (psObj, "Empty").SetActive (true);
				Valvador.UIUtils.Find (psObj, "Pending").SetActive (false);
				Valvador.UIUtils.Find (psObj, "Filed").SetActive (false);
				Valvador.UIUtils.Find (psObj, "PS1").SetActive (false);
				Valvador.UIUtils.Find (psObj, "PS2").SetActive (false);
				Valvador.UIUtils.Find (psObj, "Champion2").SetActive (false);
				Valvador.UIUtils.Find (psObj, "Champion1").SetActive (false);
			} 
			else 
			{
				Valvador.UIUtils.Find (psObj, "Empty").SetActive (false);
				Valvador.UIUtils.Find (psObj, "Pending").SetActive (rankMovement.postSeasonRank == -1);
				Valvador.UIUtils.Find (psObj, "Filed").SetActive (rankMovement.postSeasonRank == 0);
				Valvador.UIUtils.Find (psObj, "PS1").SetActive (rankMovement.postSeasonRank == 4);
				Valvador.UIUtils.Find (psObj, "PS2").SetActive (rankMovement.postSeasonRank == 3);
				Valvador.UIUtils.Find (psObj, "Champion2").SetActive (rankMovement.postSeasonRank == 2);
				Valvador.UIUtils.Find (psObj, "Champion1").SetActive (rankMovement.postSeasonRank == 1);
			}
		}

		private void InitJoints()
		{
			for (int i = 0; i < 5; i++) 
			{
				// Puts each joint at the bottom height of -150, keeping its X and setting Z to 0,
				// so the first tween rises from the floor of the graph.
				Valvador.UIUtils.Find<Transform> (varianceRoot, "GraphUI/Graph/Joint_{0}", i).localPosition = new Vector3(Valvador.UIUtils.Find<Transform> (varianceRoot, "GraphUI/Graph/Joint_{0}", i).localPosition.x, -150f, 0);
				Valvador.UIUtils.Find (varianceRoot, "GraphUI/Graph/Joint_{0}", i).SetActive (false);

				if (i != 0) 
				{
					// Lines are hidden along with joints. RenderVarianceGraphs shows them again
					// for real seasons.
					Valvador.UIUtils.Find (varianceRoot, "GraphUI/Graph/Line_{0}", i - 1).SetActive (false);
				}
			}
		}
	}
}
