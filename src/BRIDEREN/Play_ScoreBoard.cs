/*
 * Fills a baseball line-score panel for a live game or a finished one: nine inning columns, R/H/E
 * totals, team logos and player/computer marks. Init (live game) and each ResultScoreBoard
 * overload (finished game from an in-game state, a simplified game, a competition game or a league
 * record) copies away/home line scores, team origins and the inning into fields, sets the flags,
 * then calls SetInningInfo. SetInningInfo draws marks and logos and picks a full redraw or a
 * single-column update, and both paths end in SetRHEScore. Past the ninth inning the columns slide
 * to show innings 4 to 12.
 */
using UnityEngine;
using Valvador;

namespace BRIDEREN
{
	public class Play_ScoreBoard : UILayer
	{
		/// <summary>
		/// Set only by the SimpleIngame overload; SetScoreBoard reads it whenever startParam is
		/// null.
		/// </summary>
		SimpleIngame simpleIngame;
		IngameState ingameState;
		/// <summary>
		/// Null for every result source except an in-game state; SetInningInfo and SetScoreBoard
		/// branch on that null.
		/// </summary>
		GameStartDataParam startParam;
		/// <summary>
		/// True for finished games: it turns off the batting-side Select markers and enables the
		/// walk-off "x" and unplayed "X" home cells.
		/// </summary>
		bool bGameEnd;

		private int prevMyLineScore;
		private int prevOtherLineScore;
		public bool TweenEnd { get; private set; }
        public override UILayerTypes LayerType { get { return UILayerTypes.Default; } }

        TeamOrigin awayTeamOrigin;
        TeamOrigin homeTeamOrigin;

        /// <summary>
        /// Every entry point sets this to true, which makes SetInningInfo take the full-redraw
        /// path.
        /// </summary>
        bool bRefresh;

        LineScore awayLineScore;
        LineScore homeLineScore;

        /// <summary>
        /// Current or final inning; above 9 it shifts the nine columns by three.
        /// </summary>
        int inning;
        public void Init(IngameState ingameState, GameStartDataParam startParam)
        {
            this.ingameState = ingameState;
            this.startParam = startParam;

            inning = ingameState.Inning;

            awayLineScore = ingameState.AwayLineScore;
            homeLineScore = ingameState.HomeLineScore;
            awayTeamOrigin = startParam.MyHomeAway == HomeAway.AWAY ? startParam.MyTeamOrigin : startParam.OtherTeamOrigin;
            homeTeamOrigin = startParam.MyHomeAway == HomeAway.AWAY ? startParam.OtherTeamOrigin : startParam.MyTeamOrigin;


            bGameEnd = false;
            bRefresh = true;
            TweenEnd = false;
            SetInningInfo();
        }

        /// <summary>
        /// Finished game still held as a live in-game state; unlike the other result overloads it
        /// keeps startParam, so the player/computer marks stay visible.
        /// </summary>
        public void ResultScoreBoard(IngameState ingameState, GameStartDataParam startParam)
        {
            this.ingameState = ingameState;
            this.startParam = startParam;

            inning = ingameState.Inning;

            awayLineScore = ingameState.AwayLineScore;
            homeLineScore = ingameState.HomeLineScore;
            awayTeamOrigin = startParam.MyHomeAway == HomeAway.AWAY ? startParam.MyTeamOrigin : startParam.OtherTeamOrigin;
            homeTeamOrigin = startParam.MyHomeAway == HomeAway.AWAY ? startParam.OtherTeamOrigin : startParam.MyTeamOrigin;

            bGameEnd = true;
            bRefresh = true;
            TweenEnd = false;
            SetInningInfo();
        }

        public void ResultScoreBoard(SimpleIngame simpleIngame)
        {
            this.simpleIngame = simpleIngame;

            inning = simpleIngame.Inning;

            awayLineScore = simpleIngame.result.away.lineScore;
            homeLineScore = simpleIngame.result.home.lineScore;

            awayTeamOrigin = simpleIngame.awayTeam.preferedTeam.Value;
            homeTeamOrigin = simpleIngame.homeTeam.preferedTeam.Value;
            startParam = null;

            bGameEnd = true;
            bRefresh = true;
            TweenEnd = false;
            SetInningInfo();
        }
        public void ResultScoreBoard(CompetitionGame competitionGame)
        {

            awayLineScore = competitionGame.awayLineScore;
            homeLineScore = competitionGame.homeLineScore;

            awayTeamOrigin = competitionGame.awayPreferedTeam;
            homeTeamOrigin = competitionGame.homePreferedTeam;

            // The inning is the number of innings the away side has entries for; e.g. 11 entries
            // give inning 11, which moves the columns to innings 4 to 12.
            inning = awayLineScore.inningScores.Count;
            startParam = null;

            bGameEnd = true;
            bRefresh = true;
            TweenEnd = false;
            SetInningInfo();
        }

        public void ResultScoreBoard(OfficialLeagueGameSummary summary, OfficialLeagueGameRecord recordData)
        {

            awayLineScore = recordData.awayLineScore;
            homeLineScore = recordData.homeLineScore;

            awayTeamOrigin = summary.awayTeamOrigin;
            homeTeamOrigin = summary.homeTeamOrigin;

            inning = awayLineScore.inningScores.Count;
            startParam = null;

            bGameEnd = true;
            bRefresh = true;
            TweenEnd = false;
            SetInningInfo();
        }

        /// <summary>
        /// Re-reads inning and line scores from the in-game state when startParam is set, otherwise
        /// from the simplified game, so one of the two must have been stored by an earlier entry
        /// point.
        /// </summary>
        void SetScoreBoard()
        {
            inning = startParam != null ? ingameState.Inning : simpleIngame.Inning;

            awayLineScore = startParam != null ? ingameState.AwayLineScore : simpleIngame.result.away.lineScore;
            homeLineScore = startParam != null ? ingameState.HomeLineScore : simpleIngame.result.home.lineScore;

            SetInningInfo();
        }
        /// <summary>
        /// Reads only the inning from the in-game state; the line-score fields keep the objects
        /// stored by Init, so Init must have run first.
        /// </summary>
        public void UpdateScoreBoard()
        {
            inning = ingameState.Inning;

            SetInningInfo();
        }
        void SetInningInfo()
        {
            // With no start parameters there is no player side, so the marks are hidden instead of
            // labelled.
            if (startParam != null)
            {
                Find<UISprite>("Mark/Mark_Away").spriteName = startParam.MyHomeAway == HomeAway.AWAY ? "score_board_player_mark" : "score_board_com_mark";
                Find<UISprite>("Mark/Mark_Home").spriteName = startParam.MyHomeAway == HomeAway.HOME ? "score_board_player_mark" : "score_board_com_mark";

                SpriteStyles.SmallTeamLogo(Find<UISprite>("TeamLogo/Away/Sprite"), awayTeamOrigin, true);
                SpriteStyles.SmallTeamLogo(Find<UISprite>("TeamLogo/Home/Sprite"), homeTeamOrigin, true);
            }
            else
            {
                Find("Mark/Mark_Away").SetActive(false);
                Find("Mark/Mark_Home").SetActive(false);

                SpriteStyles.SmallTeamLogo(Find<UISprite>("TeamLogo/Away/Sprite"), awayTeamOrigin, true);
                SpriteStyles.SmallTeamLogo(Find<UISprite>("TeamLogo/Home/Sprite"), homeTeamOrigin, true);
            }
            

            // From the tenth inning on every column is redrawn, because the window of shown
            // innings has moved by three.
            if (bRefresh || inning >=10)
            {
                RefreshInningScore();
            }
			else
			{
				UpdateInningScore();
			}
		}

        /// <summary>
        /// Redraws all nine columns. extraNumber is 3 after the ninth inning, so column i+1 shows
        /// inning i+1+extraNumber; e.g. at inning 10 the columns show innings 4 through 12 and
        /// column 7 holds inning 10.
        /// </summary>
        void RefreshInningScore()
        {
            GameObject obj = Find("InningInfo");

            int? awayScore;
            int? homeScore;

            int extraNumber = (inning > 9? 3 : 0);
            for (int i = 0; i < 9; i++)
            {
                awayScore = awayLineScore.GetInningScore(i + 1 + extraNumber);
                homeScore = homeLineScore.GetInningScore(i + 1 + extraNumber);

                // During a live game only the cell of the current inning on the batting side shows
                // its Select highlight, and this reads ingameState.
                if (bGameEnd == false)
                {
                    UIUtils.Find(obj, "{0}/Away/Select", i + 1).SetActive(i + 1 + extraNumber == inning && ingameState.Offense == HomeAway.AWAY);
                    UIUtils.Find(obj, "{0}/Home/Select", i + 1).SetActive(i + 1 + extraNumber == inning && ingameState.Offense == HomeAway.HOME);
                }
                else
                {
                    UIUtils.Find(obj, "{0}/Away/Select", i + 1).SetActive(false);
                    UIUtils.Find(obj, "{0}/Home/Select", i + 1).SetActive(false);
                }

                UIUtils.Find<UILabel>(obj, "{0}/Num", i + 1).text = (i + 1 + extraNumber < 13) ? (i + 1 + extraNumber).ToString() : string.Empty;

                // Scores above 9 are squeezed to 75% width so two digits fit the cell; the same
                // rule is used for every score and total on this board.
                UIUtils.Find<Transform>(obj, "{0}/Away/Score", i + 1).localScale = (awayScore.HasValue && awayScore.Value > 9) ? new Vector3(.75f, 1, 1) : Vector3.one;
                UIUtils.Find<UILabel>(obj, "{0}/Away/Score", i + 1).text = awayScore.HasValue ? (awayLineScore.GetInningScore(i + 1 + extraNumber).Value.ToString()) : string.Empty;

                string text = string.Empty;
                Vector3 scale = Vector3.one;
                if (homeScore.HasValue)
                {
                    scale = (homeLineScore.GetInningScore(i + 1 + extraNumber).Value > 9) ? new Vector3(.75f, 1, 1) : Vector3.one;
                    text = homeLineScore.GetInningScore(i + 1 + extraNumber).Value.ToString();

                    if (bGameEnd == true)
                    {
                        // Walk-off marker: at game end, from the ninth inning on, if home leads in
                        // runs and this is the last inning home has an entry for, the home cell
                        // becomes e.g. "1x".
                        if (i + 1 + extraNumber >= 9 && homeLineScore.r > awayLineScore.r && homeLineScore.inningScores.Count == i + 1 + extraNumber)
                        {
                            scale = new Vector3(.75f, 1, 1);
                            text += "x";
                        }
                    }
                }
                else
                {
                    // Home has no entry for a ninth-or-later inning that the away side played, so
                    // the home half was not needed and the cell shows "X".
                    if (bGameEnd == true && i + 1 + extraNumber >= 9)
                    {
                        if (awayLineScore.GetInningScore(i + 1 + extraNumber).HasValue)
                        {
                            text = "X";
                        }
                    }
                }

                UIUtils.Find<Transform>(obj, "{0}/Home/Score", i + 1).localScale = scale;
                UIUtils.Find<UILabel>(obj, "{0}/Home/Score", i + 1).text = text;
            }

            SetRHEScore();
        }
        /// <summary>
        /// Updates only the current inning's column. pos is the column number: e.g. inning 11 gives
        /// extraNumber 3 and pos 8, while inning 5 gives pos 5.
        /// </summary>
        void UpdateInningScore()
        {
            GameObject obj = Find("InningInfo");

            int? awayScore;
            int? homeScore;


            int extraNumber = (inning >9? 3 : 0);
            int pos = inning-extraNumber;
            awayScore = awayLineScore.GetInningScore(inning);
            homeScore = homeLineScore.GetInningScore(inning);

            UIUtils.Find(obj, "{0}/Away/Select", pos).SetActive(bGameEnd == false && ingameState.Offense == HomeAway.AWAY);
            UIUtils.Find(obj, "{0}/Home/Select", pos).SetActive(bGameEnd == false && ingameState.Offense == HomeAway.HOME);

            UIUtils.Find<Transform>(obj, "{0}/Away/Score", pos).localScale = (awayScore.HasValue && awayScore.Value > 9) ? new Vector3(.75f, 1, 1) : Vector3.one;
            UIUtils.Find<Transform>(obj, "{0}/Home/Score", pos).localScale = (homeScore.HasValue && homeScore.Value > 9) ? new Vector3(.75f, 1, 1) : Vector3.one;

            UIUtils.Find<UILabel>(obj, "{0}/Away/Score", pos).text = awayScore.HasValue ? awayLineScore.GetInningScore(inning).Value.ToString() : string.Empty;
            UIUtils.Find<UILabel>(obj, "{0}/Home/Score", pos).text = homeScore.HasValue ? homeLineScore.GetInningScore(inning).Value.ToString() : string.Empty;

            SetRHEScore();
        }

        /// <summary>
        /// Writes the runs, hits and errors totals for both sides, squeezing any value above 9.
        /// </summary>
        void SetRHEScore()
        {
            GameObject obj = Find("InningInfo");

            UIUtils.Find<UILabel>(obj, "R/Away/Score").text = awayLineScore.r.ToString();
            UIUtils.Find<UILabel>(obj, "R/Home/Score").text = homeLineScore.r.ToString();
            UIUtils.Find(obj, "R/Away/Score").transform.localScale = (awayLineScore.r > 9) ? new Vector3(.75f, 1, 1) : Vector3.one;
            UIUtils.Find(obj, "R/Home/Score").transform.localScale = (homeLineScore.r > 9) ? new Vector3(.75f, 1, 1) : Vector3.one;

            UIUtils.Find<UILabel>(obj, "H/Away/Score").text = awayLineScore.h.ToString();
            UIUtils.Find<UILabel>(obj, "H/Home/Score").text = homeLineScore.h.ToString();
            UIUtils.Find(obj, "H/Away/Score").transform.localScale = (awayLineScore.h > 9) ? new Vector3(.75f, 1, 1) : Vector3.one;
            UIUtils.Find(obj, "H/Home/Score").transform.localScale = (homeLineScore.h > 9) ? new Vector3(.75f, 1, 1) : Vector3.one;

            UIUtils.Find<UILabel>(obj, "E/Away/Score").text = awayLineScore.e.ToString();
            UIUtils.Find<UILabel>(obj, "E/Home/Score").text = homeLineScore.e.ToString();
            UIUtils.Find(obj, "E/Away/Score").transform.localScale = (awayLineScore.e > 9) ? new Vector3(.75f, 1, 1) : Vector3.one;
            UIUtils.Find(obj, "E/Home/Score").transform.localScale = (homeLineScore.e > 9) ? new Vector3(.75f, 1, 1) : Vector3.one;
        }
	}
}
