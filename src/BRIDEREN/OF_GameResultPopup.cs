/*
 * Shows the result of one game from an official league series and lets the player step through the
 * series' non-canceled games. The static Open fetches the record of the first played game. The
 * instance Open then stores the series data, keeps only the non-canceled summaries and shows the
 * popup. SetInfo fills the scoreboard, team panel, pitcher and homerun table, MVP panel and page
 * controls from the shared summary and recordData fields. Prev and Next move curIndex and start a
 * coroutine that fetches that game's record before redrawing. The tactics buttons build tactics
 * data from the current game and open a confirmation popup.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Valvador;

namespace BRIDEREN
{
	public class OF_GameResultPopup : NGUIPopup
    {
		[SerializeField] private Play_ScoreBoard scoreBoard;
		/// <summary>
		/// Holds only the non-canceled games of the series, in series order; curIndex, the page
		/// labels and the spot indicators all index into this list.
		/// </summary>
		List<OfficialLeagueGameSummary> gamesummaries = new List<OfficialLeagueGameSummary>();
		OfficialLeagueGameData gameData;
		OfficialLeagueGameSummary summary;
		OfficialLeagueGameRecord recordData;
		[SerializeField] private FadeInUIWidget fadeInfoObject;

		/// <summary>
		/// Position in gamesummaries of the game being shown, from 0 to Count - 1.
		/// </summary>
		private int curIndex;
		private List<OF_TacticsData> tacticsDatas;

		public static void Open(OfficialLeagueGameData gameData)
		{

			// Fetches the record of the first played game before showing, so Open fails if the
			// series has no played games.
			UIManager.Instance.WaitForResponse<OfficialLeagueGameRecord>(HttpApi.GetOF_GameRecord(gameData.gamesummaries.First(g => !g.canceled).gameId), res =>
			{
				// The fetched record belongs to the first non-canceled game, which is index 0 of
				// the filtered list that OnShow starts from.
				UIManager.Instance.Popup<OF_GameResultPopup>().Open(res, gameData);
			});
		}

		public PopupState Open(OfficialLeagueGameRecord recordData, OfficialLeagueGameData gameData)
		{
			this.gameData = gameData;
			this.recordData = recordData;
			// Cleared first, so a later Open on the same popup instance does not keep games from
			// an earlier series.
			gamesummaries.Clear();
			foreach (var gamesummary in gameData.gamesummaries)
			{
				if (!gamesummary.canceled)
					gamesummaries.Add(gamesummary);
			}

			return this.ShowPopup();
		}

		/// <summary>
		/// Wires the page and tactics buttons, and sets the homerun grid's row renderer that
		/// SetRecordInfo's data assignment relies on.
		/// </summary>
		protected override void OnFirstShow()
		{
			EventDelegate.Add(Find<UIButton>("Page/PrevBtn").onClick, OnClick_PrevBtn);
			EventDelegate.Add(Find<UIButton>("Page/NextBtn").onClick, OnClick_NextBtn);
			EventDelegate.Add(Find<UIButton>("Info/TeamInfo/Home/Operation/TacticBtn").onClick, OnClick_HomeTacticsBtn);
			EventDelegate.Add(Find<UIButton>("Info/TeamInfo/Away/Operation/TacticBtn").onClick, OnClick_AwayTacticsBtn);

			Find<DataGridPanel>("Info/RecordInfo/List/Scroll/Table/Homerun/Data").RenderItem = OnRender_Homrun;
		}

		protected override void OnShow()
		{
			// Index 0 lines up with the record passed to Open, which is the first non-canceled
			// game's record.
			curIndex = 0;
			SetInfo();
		}

		private void SetInfo()
		{
			// summary must be set before the steps below, because SetTeamInfo, SetRecordInfo and
			// the homerun renderer all read this field; an empty gamesummaries list would throw
			// here.
			summary = gamesummaries[curIndex];
			tacticsDatas = OF_TacticsDataUtils.ConvertData(gameData);
			scoreBoard.ResultScoreBoard(summary, recordData);
			SetTeamInfo();
			SetRecordInfo();
			SetMvpInfo();
			SetPage();
		}

		private void SetTeamInfo()
		{
			var go = Find("Info/TeamInfo");

			var round = string.Empty;
			// A regular-season game shows its round number in the localized format; any other
			// series shows the series' localized name instead.
			switch (gameData.series)
			{
				case OfficialLeagueSeries.REGULAR:
					round = string.Format(Localization.Get("League_gameInfo_text01"), gameData.round);
					break;
				default:
					round = gameData.series.ToLocalizedString();
					break;
			}
			go.Find<UILabel>("Round").text = round;

			go.Find<UILabel>("GameRound").text = string.Format(Localization.Get("League_gameInfo_text10"), summary.round);
			var state = string.Empty;
			// A null AwayWin means a draw. Otherwise the home side gets the opposite of the away
			// result; for example, AwayWin = true gives home LOSE_txt here and away WIN_txt below.
			if (summary.AwayWin.HasValue)
				state = !summary.AwayWin.Value ? "WIN_txt" : "LOSE_txt";
			else
				state = "DRAW_txt";

			SpriteStyles.LargeTeamLogo(go.Find<UISprite>("Home/Logo/Sprite"), summary.TeamOrigin_Home);
			go.Find<UILabel>("Home/Name/Label").text = summary.TeamName_Home;
			go.Find<UILabel>("Home/Score").text = summary.Score_Home.ToString();
			// The state image is loaded by name from the "game" resource group, and
			// MakePixelPerfect resizes the widget to fit the new texture.
			go.Find<UITexture>("Home/State/Texture").mainTexture = SingletonMonoBehaviour<ResourceLoader>.Instance.LoadFrom<Texture>("game", state);
			go.Find<UITexture>("Home/State/Texture").MakePixelPerfect();
			// The tactics group is hidden when the home side used no tactics; "N0" below formats
			// the count with group separators and no decimals.
			go.Find("Home/Operation").SetActive(summary.Tactics_Home.Count > 0);
			go.Find<UILabel>("Home/Operation/Amount").text = summary.Tactics_Home.Count.ToString("N0");

			if (summary.AwayWin.HasValue)
				state = summary.AwayWin.Value ? "WIN_txt" : "LOSE_txt";
			else
				state = "DRAW_txt";

			SpriteStyles.LargeTeamLogo(go.Find<UISprite>("Away/Logo/Sprite"), summary.TeamOrigin_Away);
			go.Find<UILabel>("Away/Name/Label").text = summary.TeamName_Away;
			go.Find<UILabel>("Away/Score").text = summary.Score_Away.ToString();
			go.Find<UITexture>("Away/State/Texture").mainTexture = SingletonMonoBehaviour<ResourceLoader>.Instance.LoadFrom<Texture>("game", state);
			go.Find<UITexture>("Away/State/Texture").MakePixelPerfect();
			go.Find("Away/Operation").SetActive(summary.Tactics_Away.Count > 0);
			go.Find<UILabel>("Away/Operation/Amount").text = summary.Tactics_Away.Count.ToString("N0");
		}

		private void SetRecordInfo()
		{
			var go = Find("Info/RecordInfo/List/Scroll/Table");
			// Each pitcher row hides its logo and name when the record has no such pitcher. The
			// logo is picked by AwayWin: the win and save pitchers take the winner's team, and the
			// loss pitcher takes the other team.
			go.Find("WinPitcher/Logo").SetActive(recordData.gameStat.winPitcher != null);
			go.Find("WinPitcher/Name").SetActive(recordData.gameStat.winPitcher != null);
			if (recordData.gameStat.winPitcher != null)
			{
				SpriteStyles.SmallTeamLogo(go.Find<UISprite>("WinPitcher/Logo/Sprite"), summary.AwayWin.Value ? summary.TeamOrigin_Away : summary.TeamOrigin_Home);
				go.Find<UILabel>("WinPitcher/Name").text = recordData.gameStat.winPitcher.name;
			}
			
			go.Find("LosePitcher/Logo").SetActive(recordData.gameStat.lossPitcher != null);
			go.Find("LosePitcher/Name").SetActive(recordData.gameStat.lossPitcher != null);
			if (recordData.gameStat.lossPitcher != null)
			{
				SpriteStyles.SmallTeamLogo(go.Find<UISprite>("LosePitcher/Logo/Sprite"), summary.AwayWin.Value ? summary.TeamOrigin_Home : summary.TeamOrigin_Away);
				go.Find<UILabel>("LosePitcher/Name").text = recordData.gameStat.lossPitcher.name;
			}
			
			go.Find("SavePitcher/Logo").SetActive(recordData.gameStat.savePitcher != null);
			go.Find("SavePitcher/Name").SetActive(recordData.gameStat.savePitcher != null);
			if (recordData.gameStat.savePitcher != null)
			{
				SpriteStyles.SmallTeamLogo(go.Find<UISprite>("SavePitcher/Logo/Sprite"), summary.AwayWin.Value ? summary.TeamOrigin_Away : summary.TeamOrigin_Home);
				go.Find<UILabel>("SavePitcher/Name").text = recordData.gameStat.savePitcher.name;
			}

			// Each homerun batter becomes one row, which is drawn by OnRender_Homrun.
			go.Find<DataHolder>("Homerun/Data").Data = recordData.gameStat.hrBatters;
			// The empty path addresses the table object itself, so it relays out after rows are
			// shown or hidden; the scroll view is then reset to its start.
			go.Find<UITable>(string.Empty).repositionNow = true;
			Find<UIScrollView>("Info/RecordInfo/List/Scroll").ResetPosition();
		}

		private void SetPage()
		{
			var go = Find("Page");
			go.Find("PrevBtn").SetActive(curIndex > 0);
			if (curIndex > 0 )
				go.Find<UILabel>("PrevBtn/Label").text = string.Format(Localization.Get("League_gameInfo_text10"), gamesummaries[curIndex - 1].round);
			// Each side button shows only when a neighbour exists and is labelled with that game's
			// round. For example, with 4 games and curIndex 2, Prev shows game 1's round and Next
			// shows game 3's round.
			go.Find("NextBtn").SetActive(curIndex < (gamesummaries.Count - 1));
			if (curIndex < (gamesummaries.Count - 1))
				go.Find<UILabel>("NextBtn/Label").text = string.Format(Localization.Get("League_gameInfo_text10"), gamesummaries[curIndex + 1].round);

			// There are seven spot indicators: those past the game count are hidden and the one at
			// curIndex is marked selected. With 4 games and curIndex 2, spots 0 to 3 show and spot
			// 2 is selected.
			for (int i = 0; i < 7; i++)
			{
				go.Find("Spot/Grid/{0}", i).SetActive(i < gamesummaries.Count);
				go.Find("Spot/Grid/{0}/Selected", i).SetActive(i == curIndex);
			}

			go.Find<UIGrid>("Spot/Grid").repositionNow = true;
		}

		private void SetMvpInfo()
		{
			var go = Find("Info/RecordInfo/MVP");
			go.Find<DataHolder>("Card").Data = recordData.heroPlayer;
			// The MVP card shows either the batter stat row or the pitcher stat row, chosen by
			// IsBatter, and only that row's labels are filled.
			go.Find("Batter").SetActive(recordData.heroPlayer.IsBatter);
			go.Find("Pitcher").SetActive(!recordData.heroPlayer.IsBatter);

			if (recordData.heroPlayer.IsBatter)
			{
				go.Find<UILabel>("Batter/pa").text = recordData.batterResult.pa.ToString();
				go.Find<UILabel>("Batter/h").text = recordData.batterResult.h.ToString();
				go.Find<UILabel>("Batter/hr").text = recordData.batterResult.hr.ToString();
				go.Find<UILabel>("Batter/rbi").text = recordData.batterResult.rbi.ToString();
				go.Find<UILabel>("Batter/sb").text = recordData.batterResult.sb.ToString();
			}
			else
			{
				go.Find<UILabel>("Pitcher/ip").text = recordData.pitcherResult.IP;
				go.Find<UILabel>("Pitcher/h").text = recordData.pitcherResult.h.ToString();
				go.Find<UILabel>("Pitcher/so").text = recordData.pitcherResult.so.ToString();
				go.Find<UILabel>("Pitcher/b").text = recordData.pitcherResult.bb.ToString();
				go.Find<UILabel>("Pitcher/ra").text = recordData.pitcherResult.r.ToString();
			}
		}

		private OF_TacticsData Convert_OF_TacticsData(HomeAway homeAway)
		{
			OF_TacticsData tacticsData = new OF_TacticsData();

			// Tactics come from the game on screen, for the side that was clicked.
			List<int> applyTacticsIds = homeAway == HomeAway.AWAY ? gamesummaries[curIndex].Tactics_Away : gamesummaries[curIndex].Tactics_Home;

			// The ids are added to a new list rather than assigned, so the popup does not hold the
			// summary's own list.
			tacticsData.applyTactics = new List<int>();
			tacticsData.applyTactics.AddRange(applyTacticsIds);
			tacticsData.gameIds = new List<long>();
			// The game id is read from the same filtered list as the tactics.
			tacticsData.gameIds.Add(gamesummaries[curIndex].gameId);
			tacticsData.propertyInfos = new List<OF_TacticsPropertyInfo>();

			foreach (var item in applyTacticsIds)
			{
				OfficialLeagueTacticsProperty defPro = CommonData.gameData.GetOfficialLeagueTacticsProperty(item);
				// Tactic ids with no property definition are skipped, so propertyInfos can be
				// shorter than applyTactics.
				if (defPro != null)
				{
					OF_TacticsPropertyInfo tacticsProperty = new OF_TacticsPropertyInfo();
					tacticsProperty.property = defPro.DeepClone();
					tacticsData.propertyInfos.Add(tacticsProperty);
				}
			}

			return tacticsData;
		}

		/// <summary>
		/// Fetches the record of the game at the new curIndex and redraws the popup. Loading stays
		/// set for the whole request, and the finally block clears it even when the coroutine
		/// leaves early.
		/// </summary>
		private IEnumerator GetOF_GameRecord(long gameId)
		{
			try
			{
				Loading = true;
				using (var req = HttpApi.GetOF_GameRecord(gameId))
				{
					// On a request error, the custom handler sends the player to the home screen.
					HttpApiUtils.SetCustomErrorHandler(req, r =>
					{
						NPBUIManager.Instance.GoToHome();
					});

					// Polls once per frame until the request reaches a final state.
					while (!req.State.IsFinal())
						yield return null;

					// A failed result ends the coroutine without redrawing.
					if (!req.ResultState.IsOK())
						yield break;

					recordData = HttpApiUtils.GetResponse<OfficialLeagueGameRecord>(req);
					// The info area fades in before SetInfo redraws it with the new record.
					fadeInfoObject.FadeIn();
					SetInfo();
				}
			}
			finally
			{
				Loading = false;
			}
		}

		#region Dataholder Render
		/// <summary>
		/// Draws one homerun batter row as the batter's name followed by a line for each homerun.
		/// Away batters hit in the top of an inning and home batters in the bottom. For example, an
		/// away batter with rbi 1 in inning 3 and rbi 2 in inning 7 gets "name(top 3 solo\ntop 7
		/// two-run)" in the localized texts.
		/// </summary>
		private void OnRender_Homrun(GameObject go, object value)
		{
			OfficialLeagueGameBatterStat data = (OfficialLeagueGameBatterStat)value;
			string hrType = string.Empty;
			string hrString = string.Empty;
			string gameStr = string.Empty;
			for (int i = 0; i < data.results.Count; i++)
			{
				// An rbi outside 1 to 4 matches no case, so hrType keeps its previous value.
				switch (data.results[i].rbi)
				{
					case 1: hrType = Localization.Get("result_normal_solo_abbr"); break;
					case 2: hrType = Localization.Get("result_normal_tworun_abbr"); break;
					case 3: hrType = Localization.Get("result_normal_threerun_abbr"); break;
					case 4: hrType = Localization.Get("result_normal_fullBase_abbr"); break;
				}

				if (data.homeAway == HomeAway.AWAY)
				{
					gameStr = "common_topOfTheInning";
				}
				else
				{
					gameStr = "common_bottomOfTheInning";
				}
				// Each result's inning is appended, so the label lists every homerun.
				hrString += string.Format("{0}{1} {2}", i > 0 ? "\n" : string.Empty, string.Format(Localization.Get(gameStr), data.results[i].inning), hrType);
				// The label is rewritten on each pass, so the final text holds all homeruns; when
				// results is empty, the label is not touched.
				go.Find<UILabel>("Record").text = string.Format("{0}({1})", data.name, hrString);
				hrType += "\n";
			}

			SpriteStyles.SmallTeamLogo(go.Find<UISprite>("Logo/Sprite"), data.homeAway == HomeAway.AWAY ? summary.awayTeamOrigin : summary.homeTeamOrigin);
		}
		#endregion

		#region OnClick Action
		private void OnClick_PrevBtn()
		{
			// Both page handlers guard the ends of the list, even though SetPage already hides the
			// buttons there.
			if (curIndex == 0)
				return;

			// curIndex moves before the fetch completes; the record for the new index arrives
			// asynchronously through GetOF_GameRecord.
			curIndex--;

			StartCoroutine(GetOF_GameRecord(gamesummaries[curIndex].gameId));
		}

		private void OnClick_NextBtn()
		{
			if (curIndex == gamesummaries.Count - 1)
				return;

			curIndex++;

			StartCoroutine(GetOF_GameRecord(gamesummaries[curIndex].gameId));
		}

		private void OnClick_HomeTacticsBtn()
		{
			// Both tactics buttons open the operation popup in Confirm mode, with data built for
			// the side that was clicked.
			UIManager.Instance.Popup<OF_OperationSelectPopup>().Open(OF_OperationPopupType.Confirm, Convert_OF_TacticsData(HomeAway.HOME));
		}

		private void OnClick_AwayTacticsBtn()
		{
			UIManager.Instance.Popup<OF_OperationSelectPopup>().Open(OF_OperationPopupType.Confirm, Convert_OF_TacticsData(HomeAway.AWAY));
		}
		#endregion
	}
}
