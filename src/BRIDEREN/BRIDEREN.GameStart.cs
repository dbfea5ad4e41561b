/*
 * Holds data passed along when a game starts and when loading screens open. GameStartParam is sent
 * as JSON. GameStartDataParam gathers the start response, the simplified game state and related
 * results, and derives the local user's side and each team's origin from simpleIngame. The
 * remaining classes carry plain values between screens.
 */
using System;
using System.Collections.Generic;
using Valvador;
using Valvador.LitJson;

namespace BRIDEREN {
    public class GameStartParam {
        [JsonProperty("itr")]
        public bool interruption; // 途中再戦フラグ
        [JsonProperty("ucg")]
        public bool useCompleteGame; // 完封試合数を使用するか
    }

    public class GameStartDataParam {
        public long gameId;
        public string viewName;
        public LeagueType type; // 表示に使われるリーグの種類。ペナントレースの場合は常にPersonal_Team_G。
        public GamePlayingType playType;

        public GameStartRespone respone;
        public SimpleIngame simpleIngame;
        public MatchRoomInfo roomInfo; // マッチのときのみ

        public SimpleIngameSync sync; // 今回の試合で更新された選手パワー情報

        public CompetitionStartResult competitionStartResult; // コンテスト または 大会の試合開始時に返却されるパラメーター

        public int leagueLevel; // リーグや大会など、レベルが発生する試合の場合のレベル
        public bool finalStage; // ポストシーズンの最終戦かどうか -> スターチャレンジ
        public HttpRequest resultReq; // 結果画面表示時に並行して情報を受け取る

        /// <summary>クエスト用</summary>
        public int skipPaCount;

        /// <summary>
        /// Returns AWAY only when the away team's userId equals the logged-in user's id, and HOME
        /// otherwise. simpleIngame must be set before any of the derived properties is read.
        /// </summary>
        public HomeAway MyHomeAway {
            get { return simpleIngame.awayTeam.userId == CommonData.user.id ? HomeAway.AWAY : HomeAway.HOME; }
        }

        public Team MyTeam {
            get { return MyHomeAway == HomeAway.AWAY ? simpleIngame.awayTeam : simpleIngame.homeTeam; }
        }

        public TeamOrigin MyTeamOrigin {
            // Reads preferedTeam.Value on the team MyTeam resolves to; OtherTeamOrigin does the
            // same for the opponent.
            get { return MyTeam.preferedTeam.Value; }
        }

        public Team OtherTeam {
            get { return MyHomeAway == HomeAway.AWAY ? simpleIngame.homeTeam : simpleIngame.awayTeam; }
        }

        public TeamOrigin OtherTeamOrigin {
            get { return OtherTeam.preferedTeam.Value; }
        }

        /// <summary>
        /// Converts the my/other origins back to fixed sides. For example, when the user is HOME,
        /// AwayTeamOrigin returns OtherTeamOrigin and HomeTeamOrigin returns MyTeamOrigin.
        /// </summary>
        public TeamOrigin AwayTeamOrigin {
            get { return MyHomeAway == HomeAway.AWAY ? MyTeamOrigin : OtherTeamOrigin; }
        }

        public TeamOrigin HomeTeamOrigin {
            get { return MyHomeAway == HomeAway.HOME ? MyTeamOrigin : OtherTeamOrigin; }
        }
    }

    public class GameStartRespone {
        public Dictionary<int, int> homeMainSkills;
        public Dictionary<int, int> awayMainSkills;
        public SimpleIngame simpleIngame;
        public long gameId;
    }

    public class LobbyLoadingParam {
        public string viewName;
        public bool isFromIngame;
    }

    public class LoadingParam_StarChallenge {
        public string viewName;
        public bool finalStageLoss;
    }

    public class LoadingParam_NationalBattle {
        /// <summary> 変更前のレベル </summary>
        public NationalBattleLevel beforeLevel;

        /// <summary> 変更後のレベル </summary>
        public NationalBattleLevel afterLevel;

        /// <summary> 最終日の順位決定人気度ポイント </summary>
        public Int32 famePoint;

        /// <summary> 増加した人気度ポイント </summary>
        public Int32 addFamePoint;

        /// <summary> 増加した試合ポイント </summary>
        public Int32 addGamePoint;
    }
}
