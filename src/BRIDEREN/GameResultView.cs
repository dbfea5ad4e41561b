/*
 * Builds the post-game result screen from the game start data and a finished IngameState. It works
 * out the MVP, the winner and the pitchers of record, and fills the team banner, the pitcher
 * records, the home-run list and the MVP card. The mode-specific part goes to one of five result
 * panels, chosen by startParam.type. Show first replays the stored simple game to its end, while
 * ShowView takes a state that has already been played through. Both then call SetMvpPlayer,
 * SetResultData, ShowLayer and SetResultInfo in that order, because the display steps read fields
 * the earlier steps fill.
 */
using UnityEngine;
using System.Collections.Generic;


namespace BRIDEREN
{
    public class GameResultView : Valvador.UIView
    {
        /// <summary>
        /// There is one panel per league type; only the panel matching startParam.type is
        /// initialised, made active and shown.
        /// </summary>
        [SerializeField] private Play_ScoreBoard scoreBoard;
        [SerializeField] private Result_StarChallenge result_StarChallenge;
        [SerializeField] private Result_NationalBattle result_NationalBattle;
        [SerializeField] private Result_CompetitionRanking result_CompetitionRanking;
        [SerializeField] private Result_OfficialLeague result_OfficialLeague;
        [SerializeField] private Result_RealtimeCommandBattle result_RealtimeCommandBattle;
        /// <summary>
        /// Shared result-state widget: SetTeamInfo gives it the team logos and the outcome, and it
        /// is passed on to several panels.
        /// </summary>
        [SerializeField] private InGameResultState inGameResultState;

        GameStartDataParam startParam;
        IngameState ingameState;
        /// <summary>
        /// Server response to the result request; each league type parses it as its own response
        /// type.
        /// </summary>
        Valvador.HttpRequest resultReq;

        /// <summary>
        /// Each mine/other pair is taken from the home or away side of ingameState, according to
        /// startParam.MyHomeAway.
        /// </summary>
        Team myTeam;
        Team otherTeam;
        LineScore myLineScore;
        LineScore otherLineScore;
        IngameLineup myLineup;
        IngameLineup otherLineup;
        IngamePlayer winPitcher;
        IngamePlayer losePithcer;
        IngamePlayer savePithcer;
        IngamePlayer mvpPlayer;
        /// <summary>
        /// True for a win, false for a loss and null for a draw; SetWinLose sets it from the run
        /// totals.
        /// </summary>
        bool? bMyWin;


        // 친선전 게임 결과
        public void Show(GameStartDataParam startParam)
        {
            this.startParam = startParam;
            this.resultReq = startParam.resultReq;

            // 1. 이닝정보 설정
            ingameState = new IngameState();
            // Builds the game state from the stored simple game data, then steps it one plate
            // appearance at a time until the game is over, so the result covers the full game.
            ingameState.Initialize(startParam.simpleIngame, "NORMAL");

            // 2. 게임 업데이트
            while (!ingameState.IsEndOfGame)
            {
                ingameState.UpdateCurrentPA();
                ingameState.NextPA();
            }

            // Any popup still open is closed before the result screen appears.
            Valvador.UIManager.Instance.AllHidePopup();

            // Order matters: SetResultData fills the team, score and pitcher fields that
            // SetResultInfo reads.
            SetMvpPlayer();
            SetResultData();
            ShowLayer();

            // 3. 좌측 상단 이닝정보/점수명판 표시
            SetResultInfo();
        }

        // 리플레이 결과
        public void ShowView(GameStartDataParam startParam, IngameState ingameState, Valvador.HttpRequest resultReq)
        {
            this.startParam = startParam;
            // The state is used as given, without stepping it to the end as Show does.
            this.ingameState = ingameState;
            this.resultReq = resultReq;

            Valvador.UIManager.Instance.AllHidePopup();

            SetMvpPlayer();
            SetResultData();
            ShowLayer();

            // 3. 좌측 상단 이닝정보/점수명판 표시
            SetResultInfo();
        }


        // DataGridPanel RenderItem
        protected override void OnFirstShow()
        {
            // Each home-run row is drawn by OnRender_Homrun from the HomerunData list that
            // SetRecordInfo sets.
            Find<Valvador.DataGridPanel>("RecordInfo/List/Scroll/Table/Homerun/Data").RenderItem = OnRender_Homrun;
        }


        /// <summary>
        /// Runs every frame: the logo and state widgets are hidden while some popup is active,
        /// and shown otherwise.
        /// </summary>
        private void Update()
        {
            Find("TeamInfo/My/Logo").SetActive(!Valvador.UIManager.Instance.IsExistAcivePopup());
            Find("TeamInfo/My/State").SetActive(!Valvador.UIManager.Instance.IsExistAcivePopup());
            Find("TeamInfo/Other/Logo").SetActive(!Valvador.UIManager.Instance.IsExistAcivePopup());
            Find("TeamInfo/Other/State").SetActive(!Valvador.UIManager.Instance.IsExistAcivePopup());
        }

        // MVP 선수 설정
        private void SetMvpPlayer()
        {
            // Star challenge, national battle and exhibition take the MVP id from the server
            // response and look it up in the simple game data. Competition ranking uses the player
            // stored in that data, and realtime command battle has no MVP. Any other type leaves
            // mvpPlayer unchanged.
            switch (startParam.type)
            {
                case LeagueType.StarChallenge:
                    {
                        StarChallengeGameResult response = HttpApiUtils.GetResponse<StarChallengeGameResult>(resultReq);
                        mvpPlayer = startParam.simpleIngame.FindPlayer(response.heroPlayerId);
                    }
                    break;
                case LeagueType.NationalBattle:
                    {
                        NationalBattleGameResultRespone response = HttpApiUtils.GetResponse<NationalBattleGameResultRespone>(resultReq);
                        mvpPlayer = startParam.simpleIngame.FindPlayer(response.gameResult.heroPlayerId);
                    }
                    break;
                case LeagueType.CompetitionRanking:
                    {
                        mvpPlayer = startParam.simpleIngame.MvpIngamePlayer;
                    }
                    break;
                case LeagueType.Exhibition:
                    {
                        ExhibitionGameResult response = HttpApiUtils.GetResponse<ExhibitionGameResult>(resultReq);
                        mvpPlayer = startParam.simpleIngame.FindPlayer(response.heroPlayerId);
                    }
                    break;
                case LeagueType.RealtimeCommandBattle:
                    {
                        mvpPlayer = null;
                    }
                    break;
            }
        }

        private void SetResultData()
        {
            myTeam = startParam.MyTeam;
            otherTeam = startParam.OtherTeam;
            // If my team played as the away side, the away line score and lineup are mine and the
            // home ones belong to the opponent.
            myLineScore = startParam.MyHomeAway == HomeAway.AWAY? ingameState.AwayLineScore : ingameState.HomeLineScore;
            otherLineScore = startParam.MyHomeAway == HomeAway.AWAY ? ingameState.HomeLineScore : ingameState.AwayLineScore;
            myLineup = startParam.MyHomeAway == HomeAway.AWAY ? ingameState.AwayLineup : ingameState.HomeLineup;
            otherLineup = startParam.MyHomeAway == HomeAway.AWAY ? ingameState.HomeLineup : ingameState.AwayLineup;

            // Runs before the panels are initialised, because the star challenge panel receives
            // bMyWin.
            SetWinLose();

            switch (startParam.type)
            {
                case LeagueType.StarChallenge:
                    {
                        // Every panel gets the start data and the game state; the extra data it
                        // gets depends on the mode.
                        result_StarChallenge.Init(startParam, ingameState, bMyWin, HttpApiUtils.GetResponse<StarChallengeGameResult>(resultReq));
                    }
                    break;
                case LeagueType.NationalBattle:
                    {
                        result_NationalBattle.Init(startParam, ingameState, HttpApiUtils.GetResponse<NationalBattleGameResultRespone>(resultReq));
                    }
                    break;
                case LeagueType.CompetitionRanking:
                    {
                        result_CompetitionRanking.Init(startParam, ingameState, inGameResultState);
                    }
                    break;
                case LeagueType.Exhibition:
                    {
                        result_OfficialLeague.Init(startParam, ingameState, inGameResultState, HttpApiUtils.GetResponse<ExhibitionGameResult>(resultReq));
                    }
                    break;
                case LeagueType.RealtimeCommandBattle:
                    {
                        // Realtime command battle parses the response as a list of items.
                        result_RealtimeCommandBattle.Init(startParam, ingameState, inGameResultState, HttpApiUtils.GetResponse<List<Item>>(resultReq));
                    }
                    break;
            }
        }

        /// <summary>
        /// 승패를 결정합니다.
        /// </summary>
        private void SetWinLose()
        {
            // Only runs decide: more runs is a win and fewer is a loss. The winning side supplies
            // the win and save pitchers, and the losing side the losing pitcher. Equal runs make a
            // draw with no pitchers of record.
            if (myLineScore.r > otherLineScore.r)
            {
                bMyWin = true;
                winPitcher = myLineup.WinningPitcher;
                losePithcer = otherLineup.LosingPitcher;
                savePithcer = myLineup.SavePitcher;
            }
            else if (myLineScore.r < otherLineScore.r)
            {
                bMyWin = false;
                winPitcher = otherLineup.WinningPitcher;
                losePithcer = myLineup.LosingPitcher;
                savePithcer = otherLineup.SavePitcher;
            }
            else
            {
                bMyWin = null;
                winPitcher = null;
                losePithcer = null;
                savePithcer = null;
            }
        }
        
        /// <summary>
        /// 좌측 상단 이닝정보/점수명판과 게임 결과 UI 표시
        /// </summary>
        private void SetResultInfo()
        {
            scoreBoard.ResultScoreBoard(ingameState, startParam);

            SetTeamInfo();
            SetRecordInfo();
            SetMvpInfo();
            SetOtherInfo();
        }
               
        /// <summary>
        /// 팀 정보 설정
        /// </summary>
        private void SetTeamInfo()
        {
            GameObject goTeamInfo = Find("TeamInfo");
            string stateTxt = string.Empty;

            // My side's banner image is WIN_txt, LOSE_txt or DRAW_txt.
            if (bMyWin.HasValue)
                stateTxt = (bool)bMyWin ? "WIN_txt" : "LOSE_txt";
            else
                stateTxt = "DRAW_txt";

            SpriteStyles.LargeTeamLogo(Valvador.UIUtils.Find<UISprite>(goTeamInfo, "My/Logo/Sprite"), myTeam.preferedTeam.Value, true);
            Valvador.UIUtils.Find<UILabel>(goTeamInfo, "My/Name/Label").text = myTeam.name;
            Valvador.UIUtils.Find<UILabel>(goTeamInfo, "My/Score").text = myLineScore.r.ToString();
            Valvador.UIUtils.Find<UITexture>(goTeamInfo, "My/State/Texture").mainTexture = Valvador.SingletonMonoBehaviour<Valvador.ResourceLoader>.Instance.LoadFrom<Texture>("game", stateTxt);
            Valvador.UIUtils.Find<UITexture>(goTeamInfo, "My/State/Texture").MakePixelPerfect();

            // The opponent's image is the reverse of mine, and a draw shows DRAW_txt on both
            // sides.
            if (bMyWin.HasValue)
                stateTxt = !(bool)bMyWin ? "WIN_txt" : "LOSE_txt";
            else
                stateTxt = "DRAW_txt";

            SpriteStyles.LargeTeamLogo(Valvador.UIUtils.Find<UISprite>(goTeamInfo, "Other/Logo/Sprite"), otherTeam.preferedTeam.Value, true);
            Valvador.UIUtils.Find<UILabel>(goTeamInfo, "Other/Name/Label").text = otherTeam.name;
            Valvador.UIUtils.Find<UILabel>(goTeamInfo, "Other/Score").text = otherLineScore.r.ToString();
            Valvador.UIUtils.Find<UITexture>(goTeamInfo, "Other/State/Texture").mainTexture = Valvador.SingletonMonoBehaviour<Valvador.ResourceLoader>.Instance.LoadFrom<Texture>("game", stateTxt);
            Valvador.UIUtils.Find<UITexture>(goTeamInfo, "Other/State/Texture").MakePixelPerfect();

            // Receives both team logos and the nullable outcome, so a draw is passed on as null.
            inGameResultState.Show(myTeam.preferedTeam.Value, otherTeam.preferedTeam.Value, bMyWin);
        }

        /// <summary>
        /// 기록 세팅
        /// </summary>
        private void SetRecordInfo()
        {
            GameObject goRecrdInfo = Find("RecordInfo/List/Scroll/Table");
             
            // 승리 투수
            Valvador.UIUtils.Find(goRecrdInfo, "WinPitcher/Logo").SetActive(winPitcher != null);
            Valvador.UIUtils.Find(goRecrdInfo, "WinPitcher/Name").SetActive(winPitcher != null);
            // A non-null pitcher here means SetWinLose found a winner, so bMyWin has a value when
            // it is cast. The win pitcher takes the winning team's logo.
            if (winPitcher != null)
            {
                SpriteStyles.SmallTeamLogo(Valvador.UIUtils.Find<UISprite>(goRecrdInfo, "WinPitcher/Logo/Sprite"), (bool)bMyWin ? myTeam.preferedTeam.Value : otherTeam.preferedTeam.Value, true);
                Valvador.UIUtils.Find<UILabel>(goRecrdInfo, "WinPitcher/Name").text = winPitcher.DisplayName;
            }

            // 패전 투수
            Valvador.UIUtils.Find(goRecrdInfo, "LosePitcher/Logo").SetActive(losePithcer != null);
            Valvador.UIUtils.Find(goRecrdInfo, "LosePitcher/Name").SetActive(losePithcer != null);
            if (losePithcer != null)
            {
                SpriteStyles.SmallTeamLogo(Valvador.UIUtils.Find<UISprite>(goRecrdInfo, "LosePitcher/Logo/Sprite"), (bool)bMyWin ? otherTeam.preferedTeam.Value : myTeam.preferedTeam.Value, true);
                Valvador.UIUtils.Find<UILabel>(goRecrdInfo, "LosePitcher/Name").text = losePithcer.DisplayName;
            }

            // 세이브 투수
            Valvador.UIUtils.Find(goRecrdInfo, "SavePitcher/Logo").SetActive(savePithcer != null);
            Valvador.UIUtils.Find(goRecrdInfo, "SavePitcher/Name").SetActive(savePithcer != null);
            if (savePithcer != null)
            {
                // The save pitcher belongs to the winning side, like the win pitcher.
                SpriteStyles.SmallTeamLogo(Valvador.UIUtils.Find<UISprite>(goRecrdInfo, "SavePitcher/Logo/Sprite"), (bool)bMyWin ? myTeam.preferedTeam.Value : otherTeam.preferedTeam.Value, true);
                Valvador.UIUtils.Find<UILabel>(goRecrdInfo, "SavePitcher/Name").text = savePithcer.DisplayName;
            }

            // 홈런
            List<HomerunData> homerunInfos = new List<HomerunData>();
            // All of my team's home runs are listed first, then the opponent's. Each is tagged
            // with its team origin, which picks the logo.
            List<PlateAppearance> myHr = startParam.MyHomeAway == HomeAway.AWAY ? ingameState.AwayHR : ingameState.HomeHR;
            List<PlateAppearance> otherHr = startParam.MyHomeAway == HomeAway.AWAY ? ingameState.HomeHR : ingameState.AwayHR;
            
            foreach (PlateAppearance hr in myHr)
            {
                HomerunData homerun = new HomerunData();
                homerun.SetData(startParam.MyTeamOrigin, hr);
                homerunInfos.Add(homerun);
            }

            foreach (PlateAppearance hr in otherHr)
            {
                HomerunData homerun = new HomerunData();
                homerun.SetData(startParam.OtherTeamOrigin, hr);
                homerunInfos.Add(homerun);
            }

            Find<Valvador.DataHolder>("RecordInfo/List/Scroll/Table/Homerun/Data").Data = homerunInfos;
            // Asks the table to lay its rows out again after the visibility and list changes
            // above.
            Find<UITable>("RecordInfo/List/Scroll/Table").repositionNow = true;
        }

        /// <summary>
        /// MVP 설정
        /// </summary>
        private void SetMvpInfo()
        {
            // Realtime command battle uses its own MVP area, and this method fills nothing for it.
            Find("RecordInfo/MVP").SetActive(startParam.type != LeagueType.RealtimeCommandBattle);
            Find("RecordInfo/RealtimeMVP").SetActive(startParam.type == LeagueType.RealtimeCommandBattle);

            if (startParam.type == LeagueType.RealtimeCommandBattle)
                return;

            GameObject goMVP = Find("RecordInfo/MVP"); 

            // The card gets the player even when it is null; in that case both the batter and
            // pitcher stat blocks stay hidden.
            Valvador.UIUtils.Find<Valvador.DataHolder>(goMVP, "Card").Data = mvpPlayer; 
            Valvador.UIUtils.Find(goMVP, "Batter").SetActive(mvpPlayer != null && mvpPlayer.IsBatter); 
            Valvador.UIUtils.Find(goMVP, "Pitcher").SetActive(mvpPlayer != null && !mvpPlayer.IsBatter);

            if (mvpPlayer != null)
            {
                if (mvpPlayer.IsBatter)
                {
                    // Plate appearances are counted as the number of recorded batting results.
                    Valvador.UIUtils.Find<UILabel>(goMVP, "Batter/pa").text = mvpPlayer.BatterStat.Results.Count.ToString();
                    Valvador.UIUtils.Find<UILabel>(goMVP, "Batter/h").text = mvpPlayer.BatterStat.H.ToString();
                    Valvador.UIUtils.Find<UILabel>(goMVP, "Batter/hr").text = mvpPlayer.BatterStat.HR.ToString();
                    Valvador.UIUtils.Find<UILabel>(goMVP, "Batter/rbi").text = mvpPlayer.BatterStat.RBI.ToString();
                    Valvador.UIUtils.Find<UILabel>(goMVP, "Batter/sb").text = mvpPlayer.BatterStat.SB.ToString();
                }
                else
                {
                    Valvador.UIUtils.Find<UILabel>(goMVP, "Pitcher/ip").text = mvpPlayer.PitcherStat.IP;
                    Valvador.UIUtils.Find<UILabel>(goMVP, "Pitcher/h").text = mvpPlayer.PitcherStat.H.ToString(); ;
                    Valvador.UIUtils.Find<UILabel>(goMVP, "Pitcher/so").text = mvpPlayer.PitcherStat.SO.ToString();
                    Valvador.UIUtils.Find<UILabel>(goMVP, "Pitcher/b").text = mvpPlayer.PitcherStat.B.ToString();
                    Valvador.UIUtils.Find<UILabel>(goMVP, "Pitcher/ra").text = mvpPlayer.PitcherStat.RA.ToString();
                }
            }
        }

        // 기타 결과 정보 표시
        private void SetOtherInfo()
        {
            // Only the panel for the current mode is active, and only that panel's Show is called
            // below.
            result_StarChallenge.gameObject.SetActive(startParam.type == LeagueType.StarChallenge);
            result_NationalBattle.gameObject.SetActive(startParam.type == LeagueType.NationalBattle);
            result_CompetitionRanking.gameObject.SetActive(startParam.type == LeagueType.CompetitionRanking);
            result_OfficialLeague.gameObject.SetActive(startParam.type == LeagueType.Exhibition);
            result_RealtimeCommandBattle.gameObject.SetActive(startParam.type == LeagueType.RealtimeCommandBattle);
            
            switch (startParam.type)
            {
                case LeagueType.StarChallenge:
                    {
                        result_StarChallenge.Show();
                    }
                    break;
                case LeagueType.NationalBattle:
                    {
                        result_NationalBattle.Show();
                    }
                    break;
                case LeagueType.CompetitionRanking:
                    {
                        result_CompetitionRanking.Show();
                    }
                    break;
                case LeagueType.Exhibition:
                    {
                        result_OfficialLeague.Show();
                    }
                    break;
                case LeagueType.RealtimeCommandBattle:
                    {
                        result_RealtimeCommandBattle.Show();
                    }
                    break;
            }

        }

        // 홈런 기록
        private void OnRender_Homrun(GameObject go, object value)
        {
            HomerunData hrData = (HomerunData)value;
            string runnerCountTxtKey = string.Empty;
            string dataTxt = string.Empty;
            string innigTxt = string.Empty;

            // The number of runners on base when the home run was hit picks the label: 0 solo, 1
            // two-run, 2 three-run, 3 bases loaded. Any other count leaves the label empty.
            switch(RunnersUtils.GetRunnerCount(RunnersUtils.FromPaState(hrData.hr.state)))
            {
                case 0:
                    runnerCountTxtKey = Localization.Get("result_normal_solo_abbr");
                    break;
                case 1:
                    runnerCountTxtKey = Localization.Get("result_normal_tworun_abbr");
                    break;
                case 2:
                    runnerCountTxtKey = Localization.Get("result_normal_threerun_abbr");
                    break;
                case 3:
                    runnerCountTxtKey = Localization.Get("result_normal_fullBase_abbr");
                    break;
            }

            // An away batter means the top of the inning and a home batter the bottom; the inning
            // number is formatted into the localized text.
            if (hrData.hr.Offense == HomeAway.AWAY) 
                innigTxt = "common_topOfTheInning";
            else
                innigTxt = "common_bottomOfTheInning";

            dataTxt = string.Format("{0} {1}", string.Format(Localization.Get(innigTxt), hrData.hr.Inning), runnerCountTxtKey);

            SpriteStyles.SmallTeamLogo(Valvador.UIUtils.Find<UISprite>(go, "Logo/Sprite"), hrData.teamOrigin.Value, true);
            // The row text has the form Name(inning text run label), with the batter looked up by
            // id in ingameState.
            Valvador.UIUtils.Find<UILabel>(go, "Record").text = string.Format("{0}({1})", ingameState.FindPlayer(hrData.hr.result.BatterId).DisplayName, dataTxt);
        }

        internal override void OnEscapePressed()
        {
            // Escape acts as the Next button of the panel for the current mode.
            switch (startParam.type)
            {
                case LeagueType.StarChallenge:
                    {
                        result_StarChallenge.OnClick_NextBtn();
                    }
                    break;
                case LeagueType.NationalBattle:
                    {
                        result_NationalBattle.OnClick_NextBtn();
                    }
                    break;
                case LeagueType.CompetitionRanking:
                    {
                        result_CompetitionRanking.OnClick_NextBtn();
                    }
                    break;
                case LeagueType.Exhibition:
                    {
                        result_OfficialLeague.OnClick_NextBtn();
                    }
                    break;
                case LeagueType.RealtimeCommandBattle:
                    {
                        result_RealtimeCommandBattle.OnClick_NextBtn();
                    }
                    break;
            }
        }
    }
}
