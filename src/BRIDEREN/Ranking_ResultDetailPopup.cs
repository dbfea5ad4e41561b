/*
 * Shows the game-by-game details of one ranking match group, paging through the games the server
 * returns for a group id. Each show resets to the first game. Every page change reruns SetInfo,
 * which sets currentGame and then refreshes the scoreboard, team header, pitcher and home-run
 * record table, and page controls from it. SetWinLose must run first in that chain because the
 * record table reads the bAwayWin and pitcher fields it fills.
 */
using System.Collections.Generic;

using UnityEngine;

using Valvador;

namespace BRIDEREN
{
	public class Ranking_ResultDetailPopup : NGUIPopup
	{
		[SerializeField]private Play_ScoreBoard         scoreBoard;
		[SerializeField]private FadeInUIWidget          fadeInfoObject;
		
		/// <summary>
		/// Holds the winning, losing and saving pitchers of currentGame, copied by SetWinLose; a
		/// null entry hides that row.
		/// </summary>
		private OfficialLeagueGamePitcherStat winPitcher;
		private OfficialLeagueGamePitcherStat losePithcer;
		private OfficialLeagueGamePitcherStat savePithcer;
		
		/// <summary>
		/// True when the away side scored more, false when the home side scored more, and null on a
		/// tie.
		/// </summary>
		private bool? bAwayWin;
		
		/// <summary>
		/// Index into competitionGames of the game on screen; the page buttons keep it between 0
		/// and Count - 1.
		/// </summary>
		private int curIndex;
		
		private CompetitionGame currentGame;
		
		private List<CompetitionGame> competitionGames;

		public Ranking_ResultDetailPopup()
		{
		}

		public static void Open(long gameGroupId)
		{
			UIManager.Instance.WaitForResponse<List<CompetitionGame>>(HttpApi.GetRankingDetailRecordList(gameGroupId),
				(res) => {
						UIManager.Instance.Popup<Ranking_ResultDetailPopup>().Open(res);
				});
		}

		public PopupState Open(List<CompetitionGame> competitionGames)
		{
			this.competitionGames = competitionGames;
			// The list must be stored before ShowPopup, since OnShow starts from index 0 of it.
			return ShowPopup();
		}

		protected override void OnFirstShow()
		{
			EventDelegate.Add(Find<UIButton>("Page/PrevBtn").onClick, OnClick_PrevBtn);
			EventDelegate.Add(Find<UIButton>("Page/NextBtn").onClick, OnClick_NextBtn);
			
			Find<DataGridPanel>("Info/RecordInfo/List/Scroll/Table/Homerun/Data").RenderItem = OnRender_Homrun;
		}
		
		protected override void OnShow()
		{
			// Every show starts back on the first game, so the list is expected to hold at least
			// one game.
			curIndex = 0;
			SetInfo();
		}

		void SetInfo()
		{
			// currentGame is set first because every following step reads it.
			currentGame = competitionGames[curIndex];
			SetWinLose();

			scoreBoard.ResultScoreBoard(currentGame);
			SetTeamInfo();
			SetRecordInfo();
			SetPage();
		}

		//승,패,세이브 기록
		void SetWinLose()
		{
			if(currentGame.awayScore > currentGame.homeScore)
				bAwayWin = true;
			else if(currentGame.awayScore < currentGame.homeScore)
				bAwayWin = false;
			else 
				bAwayWin = null;
			
			winPitcher = currentGame.gameStat.winPitcher; //승패세이브 기록을 현재 게임으로 묶음
			losePithcer = currentGame.gameStat.lossPitcher;
			savePithcer = currentGame.gameStat.savePitcher;
		}

		void SetTeamInfo()
		{
			var group = Find("Info/TeamInfo");
			string awayResult = string.Empty;
			string homeResult = string.Empty;
			string round = string.Empty;
			round = string.Format( Localization.Get("League_gameInfo_text01"), currentGame.round);

			group.Find<UILabel>("Round").text = round;
			group.Find<UILabel>("GameRound").text = string.Format(Localization.Get("League_gameInfo_text10"), currentGame.round);

			// The away result texture uses awayResult and the home one uses homeResult, so each side gets
			// its own outcome.
			if(currentGame.awayScore > currentGame.homeScore)
			{
				awayResult = "WIN_txt";
				homeResult = "LOSE_txt";
			}
			else if(currentGame.awayScore < currentGame.homeScore)
			{
				awayResult = "LOSE_txt";
				homeResult = "WIN_txt";
			}
			else
			{
				awayResult = "DRAW_txt";
				homeResult = "DRAW_txt";
			}

			SpriteStyles.LargeTeamLogo(group.Find<UISprite>("Home/Logo/Sprite"), currentGame.MyTemaOrigin, true);
			group.Find<UILabel>("Home/Name/Label").text = currentGame.MyTeamName;
			group.Find<UILabel>("Home/Score").text = currentGame.MyScore.ToString();
			group.Find<UITexture>("Home/State/Texture").mainTexture = ResourceLoader.Instance.LoadFrom<Texture>("game", homeResult);
			// MakePixelPerfect resizes each widget to its newly loaded texture.
			group.Find<UITexture>("Home/State/Texture").MakePixelPerfect();
						
			SpriteStyles.LargeTeamLogo(group.Find<UISprite>("Away/Logo/Sprite"), currentGame.OtherTemaOrigin, true);
			group.Find<UILabel>("Away/Name/Label").text = currentGame.OtherTeamName;
			group.Find<UILabel>("Away/Score").text = currentGame.OtherScore.ToString();
			group.Find<UITexture>("Away/State/Texture").mainTexture = ResourceLoader.Instance.LoadFrom<Texture>("game", awayResult);
			group.Find<UITexture>("Away/State/Texture").MakePixelPerfect();
		}

		void SetRecordInfo()
		{
			var table = Find("Info/RecordInfo/List/Scroll/Table");
			
			table.Find("WinPitcher/Logo").SetActive(winPitcher != null);
			table.Find("WinPitcher/Name").SetActive(winPitcher != null);
			if(winPitcher != null)
			{
				// The winner's logo is the away team's when the away side won, otherwise the home
				// team's. The loser's logo is the opposite side, and the save pitcher shares the
				// winner's side. Reading bAwayWin.Value expects a decided game whenever these
				// pitchers exist.
				SpriteStyles.SmallTeamLogo(table.Find<UISprite>("WinPitcher/Logo/Sprite"), bAwayWin.Value ? currentGame.awayPreferedTeam : currentGame.homePreferedTeam, true);
				table.Find<UILabel>("WinPitcher/Name").text = winPitcher.name;
			}
	
			table.Find("LosePitcher/Logo").SetActive(losePithcer != null);
			table.Find("LosePitcher/Name").SetActive(losePithcer != null);
			if(losePithcer != null)
			{
				SpriteStyles.SmallTeamLogo(table.Find<UISprite>("LosePitcher/Logo/Sprite"), bAwayWin.Value ? currentGame.homePreferedTeam : currentGame.awayPreferedTeam, true);
				table.Find<UILabel>("LosePitcher/Name").text = losePithcer.name;
			}
			
			table.Find("SavePitcher/Logo").SetActive(savePithcer != null);
			table.Find("SavePitcher/Name").SetActive(savePithcer != null);
			if(savePithcer != null)
			{
				SpriteStyles.SmallTeamLogo(table.Find<UISprite>("SavePitcher/Logo/Sprite"), bAwayWin.Value ? currentGame.awayPreferedTeam : currentGame.homePreferedTeam, true);
				table.Find<UILabel>("SavePitcher/Name").text = savePithcer.name;
			}

			table.Find<DataHolder>("Homerun/Data").Data = currentGame.gameStat.hrBatters;

			table.Find<UITable>(string.Empty).repositionNow = true; //총 카테고리의 글자 수만큼 높이를 재조정함.
			// The scroll view is reset so each game opens at the top of the record table.
			Find<UIScrollView>("Info/RecordInfo/List/Scroll").ResetPosition();
		}

		void SetPage()
		{
			var page = Find("Page");
			// Prev and Next appear only when a neighbouring game exists, and their labels show
			// that game's round.
			page.Find("PrevBtn").SetActive(curIndex > 0);
			if(curIndex > 0)
				page.Find<UILabel>("PrevBtn/Label").text = string.Format(Localization.Get("League_gameInfo_text10"), competitionGames[curIndex - 1].round); //이전게임 라운드 보여줌
			page.Find("NextBtn").SetActive(curIndex < competitionGames.Count - 1);
			if(curIndex < competitionGames.Count - 1)
				page.Find<UILabel>("NextBtn/Label").text = string.Format(Localization.Get("League_gameInfo_text10"), competitionGames[curIndex + 1].round); //다음게임 라운드 보여줌

			// With three games and curIndex 1, spots 0 to 2 are shown and only spot 1 has its
			// Selected marker.
			for(int i = 0; i < 7; i++)
			{
				page.Find("Spot/Grid/{0}", i).SetActive( i < competitionGames.Count ); //Grid의 자식 중 0부터 6까지의 오브젝트를 켬. 총게임수가 7(스팟이 최대 7번)
				page.Find("Spot/Grid/{0}/Selected", i).SetActive(i == curIndex); //현재 게임이 0이면 Grid 하위객체 0번째를 켜서 표시함.
			}
			page.Find<UIGrid>("Spot/Grid").repositionNow = true;
		}

		//스코어에 추가된 Homerun 부분에 리스트를 보여줌.
		void OnRender_Homrun(GameObject go, object value)
		{
			var data = (OfficialLeagueGameBatterStat)value;

			string record = string.Empty;
			string resultRecord = string.Empty;
			string recordKey = string.Empty;
			// Each result is appended to the label, so every home run appears; RBI 4 is a
			// grand slam.
			for(int i = 0;i < data.results.Count; i++)
			{
				// An RBI outside 1 to 4 matches no case and keeps the previous record text.
				switch(data.results[i].rbi)
				{
				case 1:
					record = Localization.Get("result_normal_solo_abbr");
					break;
				case 2:
					record = Localization.Get("result_normal_tworun_abbr");
					break;
				case 3:
					record = Localization.Get("result_normal_threerun_abbr");
					break;
				case 4:
					record = Localization.Get("result_normal_fullBase_abbr");
					break;
				}

				// Away batters are listed in the top half of the inning and home batters in the
				// bottom half.
				if(data.homeAway == HomeAway.AWAY)
					recordKey = "common_topOfTheInning";
				else
					recordKey = "common_bottomOfTheInning";

				resultRecord += string.Format("{0}{1} {2}", i > 0 ? ", " : string.Empty, string.Format(Localization.Get(recordKey), data.results[i].inning), record);
				// The label is rewritten on every pass with the growing resultRecord, so after two
				// home runs it shows the name followed by both entries in parentheses, separated
				// by a comma.
				go.Find<UILabel>("Record").text = string.Format("{0}({1})", data.name, resultRecord);
				
				record = record + "\n";
			}
			
			// Away batters get the logo of the player's own preferred team from CommonData; home
			// batters get the game's home preferred team.
			SpriteStyles.SmallTeamLogo(go.Find<UISprite>("Logo/Sprite"), data.homeAway == HomeAway.AWAY ? CommonData.team.preferedTeam.Value : currentGame.homePreferedTeam, true); //팀 엠블럼 세팅
		}

		void OnClick_PrevBtn()
		{
			// Bounds guard: Prev does nothing on the first game.
			if(curIndex == 0)
				return;
			
			curIndex--;
			fadeInfoObject.FadeIn();
			SetInfo();
		}

		void OnClick_NextBtn()
		{
			// Bounds guard for the last game. Otherwise the index moves, the info panel fades in
			// and SetInfo redraws everything.
			if(curIndex == competitionGames.Count - 1)
				return;
			
			curIndex++;
			fadeInfoObject.FadeIn();
			SetInfo();
		}

		void OnClick_RecordBtn()
		{
		}
	}
}
