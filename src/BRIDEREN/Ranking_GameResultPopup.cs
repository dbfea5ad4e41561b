/*
 * Plays back the result of a ranking series of up to five games as an animated scoreboard. Open
 * resets every slot, fills team names and logos from the first game, shows the popup and starts a
 * coroutine. Game by game, that coroutine reveals inning scores with running R, H and E totals,
 * slides in the pitcher panel, stamps a win, loss or draw, updates the series score and scrolls to
 * the next game. Slots with no game data are marked cancelled. The away side is treated as the
 * player's team throughout, and at least one game must exist because several steps read index 0.
 */
using System.Collections;
using System.Collections.Generic;
using Valvador;
using UnityEngine;

namespace BRIDEREN
{
    public class Ranking_GameResultPopup : NGUIPopup
    {
        #region Open
        [SerializeField]
        TextAsset testDataText;
        [SerializeField]
        GameObject dataRoot;

        CompetitionStartResult resultData;
        /// <summary>
        /// Series tally of games won by each side, reset in InitScoreboard and advanced in
        /// CheckScore; draws count for neither.
        /// </summary>
        int awayWinCount;
        int homeWinCount;

        public PopupState Open(CompetitionStartResult resultData)
        {
            this.resultData = resultData;

            // Reset must come before filling and playback because a reopened popup still holds the
            // scores, positions and stamps of the previous result.
            InitScoreboard();

            SetTopUI();

            SetScoreBoardData();

            ShowPopup();
            // Playback starts only after the popup is shown, and everything it animates was put at
            // its starting state by InitScoreboard.
            StartCoroutine("PlayScoreBoard");

            return state;
        }
        #endregion

        #region Init
        protected override void OnFirstShow()
        {
            EventDelegate.Add(Find<UIButton>("DetailBtn").onClick, OnClickDetailPopupBtn);
        }

        protected override void OnShow()
		{
		}
        #endregion

        #region InitScoreboard
        void InitScoreboard()
        {
            for(int i = 0; i < 5; i++)
            {
                for (int j = 0; j < 9; j++)
                {
                    // Nine inning columns per game are zeroed and numbered 1 to 9, undoing header
                    // renumbering left by an earlier extra-inning game.
                    this.Find<UILabel>("ResultsList/ScrollView/Games/Game{0}/ScoreBoard/InningInfo/{1}/Away/Score", i + 1, j + 1).text = "0";
                    this.Find<UILabel>("ResultsList/ScrollView/Games/Game{0}/ScoreBoard/InningInfo/{1}/Home/Score", i + 1, j + 1).text = "0";
                    this.Find<UILabel>("ResultsList/ScrollView/Games/Game{0}/ScoreBoard/InningInfo/{1}/Num", i + 1, j + 1).text = (j + 1).ToString();
                }

                for (int j = 0; j < 12; j++)
                {
                    // Highlight effects are cleared for inning indices 1 to 12, which is more than
                    // the nine columns relabelled above.
                    this.Find<EffectManager>("ResultsList/ScrollView/Games/Game{0}/ScoreBoard/InningInfo/{1}", i + 1, j + 1).Set(false);
                }
                    

                this.Find<UILabel>("ResultsList/ScrollView/Games/Game{0}/ScoreBoard/InningInfo/R/Away/Score", i + 1).text = "0";
                this.Find<UILabel>("ResultsList/ScrollView/Games/Game{0}/ScoreBoard/InningInfo/R/Home/Score", i + 1).text = "0";

                this.Find<UILabel>("ResultsList/ScrollView/Games/Game{0}/ScoreBoard/InningInfo/H/Away/Score", i + 1).text = "0";
                this.Find<UILabel>("ResultsList/ScrollView/Games/Game{0}/ScoreBoard/InningInfo/H/Home/Score", i + 1).text = "0";

                this.Find<UILabel>("ResultsList/ScrollView/Games/Game{0}/ScoreBoard/InningInfo/E/Away/Score", i + 1).text = "0";
                this.Find<UILabel>("ResultsList/ScrollView/Games/Game{0}/ScoreBoard/InningInfo/E/Home/Score", i + 1).text = "0";

                // The pitcher panel is parked at x 960 and the stamp is hidden at scale 3. These
                // are the start values of the tweens in PlayScoreBoard.
                this.Find<Transform>("ResultsList/ScrollView/Games/Game{0}/PitcherUI", i + 1).localPosition = new Vector3(960, -33, 0);
                this.Find("ResultsList/ScrollView/Games/Game{0}/Stamp", i + 1).SetActive(false);
                this.Find<Transform>("ResultsList/ScrollView/Games/Game{0}/Stamp", i + 1).localScale = new Vector3(3, 3, 1);
                NGUIUtils.Text(this.Find<UILabel>("ResultsList/ScrollView/Games/Game{0}/Round", i + 1), Localization.Get("ranking_battle_play_text01"), i + 1);
                // Cancelled markers are cleared and pitcher panels re-enabled, so a shorter
                // earlier series leaves nothing behind.
                dataRoot.Find("Game{0}/CanceledGame", i + 1).SetActive(false);
                dataRoot.Find("Game{0}/PitcherUI", i + 1).SetActive(true);
            }

            this.Find<UIPanel>("ResultsList/ScrollView").clipOffset = Vector2.zero;
            this.Find<Transform>("ResultsList/ScrollView").localPosition = Vector3.zero;
            this.Find<Transform>("ResultsList/ScrollView/Games").localPosition = Vector3.zero;
            this.Find<UILabel>("TopUI/Score").text = "0 - 0";
            awayWinCount = 0;
            homeWinCount = 0;

            // Col stays active for the whole playback and is switched off in the coroutine's
            // finally block.
            Find("Col").SetActive(true);
        }
        #endregion

        #region SetTopUI
        void SetTopUI()
        {
            // The first game's away team is shown as the player's side and its home team as the
            // opponent.
            this.Find<UILabel>("TopUI/MyTeamName").text = resultData.competitionGames[0].awayTeamName;
            this.Find<UILabel>("TopUI/EnemyTeamName").text = resultData.competitionGames[0].homeTeamName;

            SpriteStyles.LargeTeamLogo(this.Find<UISprite>("TopUI/MyTeamLogo"), resultData.competitionGames[0].awayPreferedTeam, new Vector3(0.2f, 0.2f, 1));
            SpriteStyles.LargeTeamLogo(this.Find<UISprite>("TopUI/EnemyTeamLogo"), resultData.competitionGames[0].homePreferedTeam, new Vector3(0.2f, 0.2f, 1));
        }
        #endregion

        #region SetScoreBoardData
        void SetScoreBoardData()
        {
            for (int i = 0; i < 5; i++)
            {
                // Every slot gets the first game's logos, including slots that will later be
                // marked cancelled.
                SpriteStyles.SmallTeamLogo(dataRoot.Find<UISprite>("Game{0}/ScoreBoard/TeamLogo/Away/Sprite", i + 1), resultData.competitionGames[0].awayPreferedTeam, true);
                SpriteStyles.SmallTeamLogo(dataRoot.Find<UISprite>("Game{0}/ScoreBoard/TeamLogo/Home/Sprite", i + 1), resultData.competitionGames[0].homePreferedTeam, true);
            }
        }
        #endregion

        #region PlayScoreBoard
        IEnumerator PlayScoreBoard()
        {
            try
            {
                List<CompetitionGame> games = resultData.competitionGames;
                
                for (int i = 0; i < 5; i++)
                {
                    int myR = 0;
                    int myH = 0;
                    int myE = 0;
                    int enemyR = 0;
                    int enemyH = 0;
                    int enemyE = 0;
                    int inning = 0;

                    // Slots past the received game count skip all animation and show the cancelled
                    // marker instead.
                    if (i < games.Count)
                    {
                        // The away inning list sets how many innings are played back.
                        inning = games[i].awayInningLineScore.Count;
                        for (int j = 0; j < inning; j++)
                        {
                            // After the ninth inning the board scrolls sideways. Gap is the number
                            // of innings beyond nine; each earlier column is copied one to the
                            // left, and the new inning is written into column 9. With 11 innings,
                            // j = 9 gives gap 1 and j = 10 gives gap 2. Both write column 9, which
                            // leaves innings 3 to 11 on show.
                            int gap = (inning > 9 && j > 8) ? j - 8 : 0;
                            SetScoreBoardInningName(dataRoot.Find("Game{0}/ScoreBoard/InningInfo", i + 1), j + 1, gap);
                            if (gap > 0)
                            {
                                for (int k = 1; k < 9; k++)
                                {
                                    dataRoot.Find<UILabel>("Game{0}/ScoreBoard/InningInfo/{1}/Away/Score", i + 1, k).text = dataRoot.Find<UILabel>("Game{0}/ScoreBoard/InningInfo/{1}/Away/Score", i + 1, k + 1).text;
                                    dataRoot.Find<UILabel>("Game{0}/ScoreBoard/InningInfo/{1}/Home/Score", i + 1, k).text = dataRoot.Find<UILabel>("Game{0}/ScoreBoard/InningInfo/{1}/Home/Score", i + 1, k + 1).text;
                                }
                            }
                            // The highlight index j + 1 - gap works out to 9 for every extra
                            // inning.
                            this.Find<EffectManager>("ResultsList/ScrollView/Games/Game{0}/ScoreBoard/InningInfo/{1}", i + 1, j + 1 - gap).Set(true);

                            if (j < games[i].awayLineScore.inningScores.Count)
                            {
                                // The cell text comes from the line score's inningScores, while
                                // the R and H totals are summed from the per-inning
                                // awayInningLineScore entries. A side whose inningScores list is
                                // shorter than the inning count gets a dash.
                                dataRoot.Find<UILabel>("Game{0}/ScoreBoard/InningInfo/{1}/Away/Score", i + 1, j + 1 - gap).text = games[i].awayLineScore.inningScores[j].ToString();
                                myR += games[i].awayInningLineScore[j].r;
                                myH += games[i].awayInningLineScore[j].h;
                                // Despite the variable names, each row's E total is the sum of
                                // that side's own inning e values. Away innings feed enemyE, which
                                // is shown in the away row below, and home innings feed myE, which
                                // is shown in the home row.
                                enemyE += games[i].awayInningLineScore[j].e;
                            }
                            else
                                dataRoot.Find<UILabel>("Game{0}/ScoreBoard/InningInfo/{1}/Away/Score", i + 1, j + 1 - gap).text = "-";

                            if (j < games[i].homeLineScore.inningScores.Count)
                            {
                                dataRoot.Find<UILabel>("Game{0}/ScoreBoard/InningInfo/{1}/Home/Score", i + 1, j + 1 - gap).text = games[i].homeLineScore.inningScores[j].ToString();
                                enemyR += games[i].homeInningLineScore[j].r;
                                enemyH += games[i].homeInningLineScore[j].h;
                                myE += games[i].homeInningLineScore[j].e;
                            }
                            else
                                dataRoot.Find<UILabel>("Game{0}/ScoreBoard/InningInfo/{1}/Home/Score", i + 1, j + 1 - gap).text = "-";

                            // Totals are rewritten after every inning, so they count up in step
                            // with the 0.3 second reveal.
                            dataRoot.Find<UILabel>("Game{0}/ScoreBoard/InningInfo/R/Away/Score", i + 1).text = myR.ToString();
                            dataRoot.Find<UILabel>("Game{0}/ScoreBoard/InningInfo/H/Away/Score", i + 1).text = myH.ToString();
                            dataRoot.Find<UILabel>("Game{0}/ScoreBoard/InningInfo/E/Away/Score", i + 1).text = enemyE.ToString();

                            dataRoot.Find<UILabel>("Game{0}/ScoreBoard/InningInfo/R/Home/Score", i + 1).text = enemyR.ToString();
                            dataRoot.Find<UILabel>("Game{0}/ScoreBoard/InningInfo/H/Home/Score", i + 1).text = enemyH.ToString();
                            dataRoot.Find<UILabel>("Game{0}/ScoreBoard/InningInfo/E/Home/Score", i + 1).text = myE.ToString();


                            yield return new WaitForSeconds(0.3f);
                        }

                        yield return new WaitForSeconds(0.3f);
                        GameObject pitcherRoot = dataRoot.Find("Game{0}/PitcherUI", i + 1);
                        SetPitcherUI(pitcherRoot, games[i].gameStat, games[i].homePreferedTeam);
                        pitcherRoot.SetActive(true);
                        // The pitcher panel slides from x 960 to x 0 at y -33 over 0.5 seconds.
                        // The wait below matches the tween length so the stamp follows it.
                        TweenPosition tp2 = TweenPosition.Begin(pitcherRoot, 0.5f, Vector3.zero);
                        tp2.from = new Vector3(960, -33, 0);
                        tp2.to = new Vector3(0, -33, 0);
                        yield return new WaitForSeconds(0.5f);

                        string stampName = string.Empty;
                        // The result is judged from the away side, the player's team in this
                        // popup: a higher away score wins, and equal scores are a draw.
                        if (games[i].awayScore > games[i].homeScore)	// 승리
                            stampName = "iconStamp_win";
                        else if (games[i].awayScore < games[i].homeScore)	// 패배
                            stampName = "iconStamp_lose";
                        else
                            stampName = "iconStamp_draw";

                        dataRoot.Find<UITexture>("Game{0}/Stamp", i + 1).mainTexture = ResourceLoader.Instance.LoadFrom<Texture>("common", stampName);
                        dataRoot.Find("Game{0}/Stamp", i + 1).SetActive(true);
                        // The stamp shrinks from scale 3 to 1 over 0.3 seconds, matching the wait
                        // below.
                        TweenScale ts = TweenScale.Begin(dataRoot.Find("Game{0}/Stamp", i + 1), 0.3f, new Vector3(1, 1, 1));
                        ts.from = new Vector3(3, 3, 1);
                        ts.to = new Vector3(1, 1, 1);
                        yield return new WaitForSeconds(0.3f);

                        // The series score changes only after the stamp lands, and it is shown
                        // away first.
                        CheckScore(games[i].awayScore, games[i].homeScore);
                        NGUIUtils.Text(this.Find<UILabel>("TopUI/Score"), "{0} - {1}", awayWinCount, homeWinCount);

                        yield return new WaitForSeconds(0.2f);

                        // There is no scroll after the last played game. Otherwise dataRoot moves
                        // to y = (i + 1) * -1280: after the first game from 0 to -1280, after the
                        // second from -1280 to -2560.
                        if (i != games.Count - 1)
                        {
                            TweenPosition tp = TweenPosition.Begin(dataRoot, 0.8f, new Vector3(0, (i + 1) * -1280, 0));
                            // Both branches give the same start value, since i * -1280 is 0 when i
                            // is 0.
                            tp.from = (i == 0) ? Vector3.zero: new Vector3(0, i * -1280, 0);
                            tp.to = new Vector3(0, (i + 1) * -1280, 0);
                        }

                        yield return new WaitForSeconds(1f);
                    }
                    else
                        dataRoot.Find("Game{0}/CanceledGame", i + 1).SetActive(true);
                }
            }
            finally
            {
                // Runs when the loop finishes or throws, so Col is switched off even if playback
                // stops on bad data.
                Find("Col").SetActive(false);
            }
        }

        /// <summary>
        /// Relabels the nine column headers to the last nine innings once play passes the ninth.
        /// The gap argument is recomputed from inning, so for inning 10 the headers read 2 to 10.
        /// Innings 9 and under leave the headers unchanged.
        /// </summary>
        void SetScoreBoardInningName(GameObject inningInfoRoot, int inning, int gap)
        {
            if (inning <= 9)
                return;

            gap = inning - 9;
            for (int i = 0; i < 9; i++)
            {
                inningInfoRoot.Find<UILabel>("{0}/Num", i + 1).text = (i + 1 + gap).ToString();
            }
        }

        /// <summary>
        /// A tie changes neither count.
        /// </summary>
        void CheckScore(int aScore, int hScore)
        {
            if (aScore > hScore)
                ++awayWinCount;
            else if (aScore < hScore)
                ++homeWinCount;
        }
        #endregion

        #region SetPitcherUI
        void SetPitcherUI(GameObject pitcherRoot, OfficialLeagueGameStat stat, TeamOrigin homeOrigin)
        {
            // Each pitcher logo uses the player's team when that pitcher's homeAway is 0 and the
            // home team otherwise. Labels are written only for pitchers that are present, and
            // absent ones are hidden below, so names left from an earlier game stay out of sight.
            if (stat.winPitcher != null)
            {
                SpriteStyles.SmallTeamLogo(pitcherRoot.Find<UISprite>("WinLogo"), ((int)stat.winPitcher.homeAway == 0) ? (TeamOrigin)CommonData.team.preferedTeam : homeOrigin, new Vector3(0.5f, 0.5f, 1));
                pitcherRoot.Find<UILabel>("WinLogo/WinPitcher").text = stat.winPitcher.name;
            }

            if (stat.lossPitcher != null)
            {
                SpriteStyles.SmallTeamLogo(pitcherRoot.Find<UISprite>("LoseLogo"), ((int)stat.lossPitcher.homeAway == 0) ? (TeamOrigin)CommonData.team.preferedTeam : homeOrigin, new Vector3(0.5f, 0.5f, 1));
                pitcherRoot.Find<UILabel>("LoseLogo/LosePitcher").text = stat.lossPitcher.name;
            }

            if (stat.savePitcher != null)
            {
                SpriteStyles.SmallTeamLogo(pitcherRoot.Find<UISprite>("SaveLogo"), ((int)stat.savePitcher.homeAway == 0) ? (TeamOrigin)CommonData.team.preferedTeam : homeOrigin, new Vector3(0.5f, 0.5f, 1));
                pitcherRoot.Find<UILabel>("SaveLogo/SavePitcher").text = stat.savePitcher.name;
            }
            
            pitcherRoot.Find("WinLogo").SetActive(stat.winPitcher != null);
            pitcherRoot.Find("LoseLogo").SetActive(stat.lossPitcher != null);
            pitcherRoot.Find("SaveLogo").SetActive(stat.savePitcher != null);
        }
        #endregion

        #region Detail
        void OnClickDetailPopupBtn()
        {
            // Details are requested by the first game's gameGroupId.
            Ranking_ResultDetailPopup.Open(resultData.competitionGames[0].gameGroupId);
        }

        #endregion
    }
}
