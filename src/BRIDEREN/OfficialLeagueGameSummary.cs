/*
 * Describes one league game as read from JSON and adds read-only views that rearrange the home and
 * away data around the loaded user's team. When that team is in the game, the *_Home properties
 * return its own score, name, origin and tactics and the *_Away properties return the opponent's,
 * whichever side it actually played; otherwise the real home and away values pass through.
 * AwayWin, IsUsableTactics and the *_Other properties build on these views. All of them read
 * CommonData at call time, so results follow whichever user and team are loaded then.
 */
using Valvador.LitJson;
using System.Collections.Generic;
using System.Linq;

namespace BRIDEREN
{
    public class OfficialLeagueGameSummary
    {
        [JsonProperty("gid")] public long gameId;       // ゲームID

        [JsonProperty("rud")] public int round;         // ラウンド
        [JsonProperty("haw")] public HomeAway homeAway; // 自分のチームの先攻後攻

        [JsonProperty("oti")] public long opponentTeamId;   // 相手チームのチームID
        [JsonProperty("otn")] public string opponentTeamName;   // 相手チームのチーム名
        [JsonProperty("oto")] public TeamOrigin opponentTeamOrigin;
        [JsonProperty("hsc")] public int homeScore;     // ホームチームの得点
        [JsonProperty("asc")] public int awayScore;     // アウェイチームの得点
        [JsonProperty("viw")] public bool viewed;       // 試合を既に見ていたらtrue、点数やゲーム内容を見ていなくてもtrailerなどだけ確認していたらtrue
        [JsonProperty("end")] public bool endGame;      // ゲーム終了状態ならtrue
        [JsonProperty("aim")] public bool aiMatch;      // どちらかのチームがAIならtrue
        [JsonProperty("mgm")] public bool myGame;       // 自分がプレイするゲームならtrue
        [JsonProperty("ccd")] public bool canceled;     // 試合が中止になっている場合にtrue

        [JsonProperty("hti")] public long homeTeamId;   // ホームチームのチームID
        [JsonProperty("htn")] public string homeTeamName;   // ホームチームのチーム名
        [JsonProperty("hto")] public TeamOrigin homeTeamOrigin;
        [JsonProperty("ati")] public long awayTeamId;   // アウェイチームのチームID
        [JsonProperty("atn")] public string awayTeamName;  // アウェイチームのチーム名
        [JsonProperty("ato")] public TeamOrigin awayTeamOrigin;

        [JsonProperty("itg")] public bool interLeagueGame;  // ゲームがインターリーグの場合はtrue

        [JsonProperty("tmt")] public bool tightMatch;  // 接戦の場合はtrue

        /// <summary>
        /// These lists have no initializer, so they stay null unless the payload fills them;
        /// IsUsableTactics accepts a null list.
        /// </summary>
        [JsonProperty("cht")] public List<int> cannotSelectHomeTactics;  // ホームチームが試合前に戦術を変更不可な戦術のid
        [JsonProperty("cat")] public List<int> cannotSelectAwayTactics;  // アウェイチームが試合前に戦術を変更不可な戦術のid

        /// <summary>
        /// These start as empty lists, so Tactics_Home and Tactics_Away are non-null unless the
        /// payload sets these keys to null.
        /// </summary>
        [JsonProperty("hts")] public List<int> homeTactics = new List<int>();  // ホームチームの戦術のid
        [JsonProperty("ats")] public List<int> awayTactics = new List<int>();  // アウェイチームの戦術のid

        [JsonProperty("htp")] public int homeTeamPower;  // ホームチームのチーム戦力
        [JsonProperty("atp")] public int awayTeamPower;  // アウェイチームのチーム戦力

        [JsonProperty("hrk")] public int homeRanking;  // ホームチームのランキング
        [JsonProperty("ark")] public int awayRanking;  // アウェイチームのランキング

        public bool isTempData;

        /// <summary>
        /// Uses CommonData.user.id with the myGame flag rather than ContainMyTeam: with myGame
        /// true, the user id equal to awayTeamId, home 3 and away 5, this returns 5 and
        /// EnemyORAwayScore returns 3; otherwise the raw home and away scores are returned.
        /// </summary>
        public int MineORHomeScore
        {
            get { return myGame ? (CommonData.user.id == awayTeamId ? awayScore : homeScore) : homeScore; }
        }
        public int EnemyORAwayScore
        {
            get { return myGame ? (CommonData.user.id == awayTeamId ? homeScore : awayScore) : awayScore; }
        }

        /// <summary>
        /// True when the loaded team's userId matches either side; every swapped property below
        /// depends on this check, and it is evaluated again on each read.
        /// </summary>
        public bool ContainMyTeam
        {
            get { return CommonData.team.userId == awayTeamId || CommonData.team.userId == homeTeamId; }
        }
        /// <summary>
        /// Example: the team userId equals awayTeamId, homeScore is 3 and awayScore is 5, so
        /// Score_Away returns 3 and Score_Home returns 5, which puts the user's team in the home
        /// slot.
        /// </summary>
        public int Score_Away
        {
            get { return ContainMyTeam ? (CommonData.team.userId == awayTeamId ? homeScore : awayScore) : awayScore; }
        }
        public int Score_Home
        {
            get { return ContainMyTeam ? (CommonData.team.userId == awayTeamId ? awayScore : homeScore) : homeScore; }
        }
        public TeamOrigin TeamOrigin_Away
        {
            get { return ContainMyTeam ? (CommonData.team.userId == awayTeamId ? homeTeamOrigin : awayTeamOrigin) : awayTeamOrigin; }
        }
        public TeamOrigin TeamOrigin_Home
        {
            get { return ContainMyTeam ? (CommonData.team.userId == awayTeamId ? awayTeamOrigin : homeTeamOrigin) : homeTeamOrigin; }
        }
        public string TeamName_Away
        {
            get { return ContainMyTeam ? (CommonData.team.userId == awayTeamId ? homeTeamName : awayTeamName) : awayTeamName; }
        }
        public string TeamName_Home
        {
            get { return ContainMyTeam ? (CommonData.team.userId == awayTeamId ? awayTeamName : homeTeamName) : homeTeamName; }
        }

        /// <summary>
        /// The *_Other properties skip the ContainMyTeam check, so any team userId that differs
        /// from awayTeamId, including one not in this game, yields the away side's values.
        /// </summary>
        public TeamOrigin TeamOrigin_Other
        {
            get { return CommonData.team.userId == awayTeamId ? homeTeamOrigin : awayTeamOrigin; }
        }
        public string TeamName_Other
        {
            get { return CommonData.team.userId == awayTeamId ? homeTeamName : awayTeamName; }
        }
        public int Rank_Other
        {
            // A ranking of zero or below is reported as 1.
            get { return CommonData.team.userId == awayTeamId ? (homeRanking > 0 ? homeRanking : 1) : (awayRanking > 0 ? awayRanking : 1); }
        }
        public int TP_Other
        {
            get { return CommonData.team.userId == awayTeamId ? homeTeamPower : awayTeamPower; }
        }

        public List<int> Tactics_Away
        {
            get { return ContainMyTeam ? (CommonData.team.userId == awayTeamId ? homeTactics : awayTactics) : awayTactics; }
        }
        public List<int> Tactics_Home
        {
            get { return ContainMyTeam ? (CommonData.team.userId == awayTeamId ? awayTactics : homeTactics) : homeTactics; }
        }
        public List<int> CannotUsedTactics_Away
        {
            get { return ContainMyTeam ? (CommonData.team.userId == awayTeamId ? cannotSelectHomeTactics : cannotSelectAwayTactics) : cannotSelectAwayTactics; }
        }

        public List<int> CannotUsedTactics_Home
        {
            get { return ContainMyTeam ? (CommonData.team.userId == awayTeamId ? cannotSelectAwayTactics : cannotSelectHomeTactics) : cannotSelectHomeTactics; }
        }

        /// <summary>
        /// Checks the id against the user-side list from CannotUsedTactics_Home: id 4 with the list
        /// [2, 4] gives false, and a null list allows every id.
        /// </summary>
        public bool IsUsableTactics(int id)
        {
            return CannotUsedTactics_Home != null ? !CannotUsedTactics_Home.Contains(id) : true;
        }

        /// <summary>
        /// Compares the swapped scores, so when the user's team is in the game true means the
        /// opponent won; equal scores return null.
        /// </summary>
        public bool? AwayWin
        {
            get
            {
                if (Score_Away > Score_Home)
                {
                    return true;
                }
                else if (Score_Away < Score_Home)
                {
                    return false;
                }
                else
                {
                    return null;
                }
            }
        }
    }
}
