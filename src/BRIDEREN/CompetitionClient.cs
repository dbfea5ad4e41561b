/*
 * Data classes for the competition mode, mapped to short JSON keys through LitJson attributes: the
 * player's competition state, game records, opponent lists, rankings, rewards and request
 * parameters. Wrapper types such as CompetitionTop, CompetitionStartResult and
 * CompetitionRankingResult group these records into single response bodies. Competition turns
 * server-sent remaining seconds into live countdowns that start from the moment its timer was last
 * refreshed. The per-game types find the local side by comparing CommonData.team.userId or
 * CommonData.user.id with the away id, so that data must be set before those properties are read.
 */
using Valvador.LitJson;
using System;
using System.Collections.Generic;

namespace BRIDEREN
{
	/// <summary>
	/// The player's competition status; the remaining-time fields hold seconds left at the moment
	/// of receipt, and the private anchor below turns them into countdowns.
	/// </summary>
	public class Competition
	{
		[JsonProperty("crr")] public long currentRanking; //현재 랭킹
		[JsonProperty("tp")] public int teamPower; // 현재 팀파워
		[JsonProperty("rdr")] public long rewardRanking; //이번 시즌에 받을 랭킹보상
		[JsonProperty("brk")] public long bestRanking; // 이번 시즌 최고 랭킹
		[JsonProperty("jge")] public bool joinGame; // 현재 대전에 참여 중인지 체크
		[JsonProperty("lus")] public bool lineupSetting; // 현재 메인 라인업의 20% 조건을 맞췄는지 여부
		[JsonProperty("chc")] public int challengeCount = 0; // 현재 도전한 전투수
		[JsonProperty("rct")] public long remainChallengeTime; // 현재 구간의 도전 가능 잔여시간
		[JsonProperty("rot")] public long remainObtainRewardTime; // 현재 구간의 보상받기 잔여시간
		[JsonProperty("ior")] public bool isObtainReward; //랭킹보상을 받았는지 (지난 시즌 보상 포함, 대전보상x)
		[JsonProperty("obr")] public bool obtainBestReward; // 이전 시즌의 보상을 받았는지
		[JsonProperty("cdp")] public int consumeDiamondAtTeamPower; // 전투수를 갱신하지 않고, 팀파워에 다이아를 소모하지 않은 경우 consumeDiamondAtTeamPower값이 0이 된다.
		[JsonProperty("tpb")] public int teamPowerBuff;
		[JsonProperty("rrt")] public long remainRetryTime; // 라인업설정, 알바구하기 남은 시간(초)
		[JsonProperty("rdt")] public long rewardDate; // 보상이 있을 때, 일자 확인(보상수령완료 시 참조)
		[JsonProperty("cls")] public List<CompetitionLineupCondition> competitionLineupCondition; // 현재 메인 라인업의 20% 조건을 가진 선수정보
		[JsonProperty("esd")] public DateTime eventStartDtm;
		[JsonProperty("eed")] public DateTime eventEndDtm;
		[JsonProperty("ldf")] public bool lineupDebuff;
		[JsonProperty("cte")] public string calculateTime;
		/// <summary>
		/// Start point for both countdowns, set when the object is constructed and reset by
		/// RefreshTimer; it carries no JSON key.
		/// </summary>
		DateTime realtime = DateTime.Now;

		/// <summary>
		/// Seconds left to challenge, measured from the anchor: with remainChallengeTime = 600 and
		/// 90.3 seconds since the anchor, the difference is 509.7 and the cast truncates it to 509.
		/// The value goes negative once the time has passed.
		/// </summary>
		[JsonIgnore] public long RemainChallengeSecond => (long)(realtime.AddSeconds(remainChallengeTime) - DateTime.Now).TotalSeconds;
		/// <summary>
		/// Same countdown for the reward-claim window; both properties share one anchor, so one
		/// refresh moves both.
		/// </summary>
		[JsonIgnore] public long RemainObtainRewardSecond => (long)(realtime.AddSeconds(remainObtainRewardTime) - DateTime.Now).TotalSeconds;

		/// <summary>
		/// Call right after new remaining-time values are applied so both countdowns restart from
		/// them; calling it without new values adds the time already elapsed back onto both.
		/// </summary>
		public void RefreshTimer()
		{
			realtime = DateTime.Now;
		}
	}

	/// <summary>
	/// One played competition game with both teams' names, power, scores and line scores; which
	/// side belongs to the current team is decided at read time.
	/// </summary>
	public class CompetitionGame
	{
		[JsonProperty("id")] public long gameId;
		[JsonProperty("gid")] public long gameGroupId;
		[JsonProperty("rnd")] public int round;
		[JsonProperty("htn")] public string homeTeamName;
		[JsonProperty("htp")] public int homeTeamPower;
		[JsonProperty("hid")] public long homeTeamId;
		[JsonProperty("hsr")] public int homeScore;
		[JsonProperty("hpt")] public TeamOrigin homePreferedTeam;
		[JsonProperty("hls")] public LineScore homeLineScore;
		[JsonProperty("hai")] public bool homeAi;
		[JsonProperty("his")] public List<CompetitionInningLineScore> homeInningLineScore;
		[JsonProperty("atn")] public string awayTeamName;
		[JsonProperty("atp")] public int awayTeamPower;
		[JsonProperty("aid")] public long awayTeamId;
		[JsonProperty("asr")] public int awayScore;
		[JsonProperty("apt")] public TeamOrigin awayPreferedTeam;
		[JsonProperty("als")] public LineScore awayLineScore;
		[JsonProperty("aai")] public bool awayAi;
		[JsonProperty("ais")] public List<CompetitionInningLineScore> awayInningLineScore;
		[JsonProperty("gst")] public OfficialLeagueGameStat gameStat;
		[JsonProperty("win")] public bool win;

		/// <summary>
		/// Each My/Other pair treats the current team as away only when CommonData.team.userId
		/// equals awayTeamId; any other id, even one matching neither team, falls to the home side.
		/// Example: userId 7 and awayTeamId 7 give MyScore = awayScore and OtherScore = homeScore.
		/// </summary>
		public TeamOrigin MyTemaOrigin => CommonData.team.userId == awayTeamId ? awayPreferedTeam : homePreferedTeam;
		public string MyTeamName => CommonData.team.userId == awayTeamId ? awayTeamName : homeTeamName;
		public int MyScore => CommonData.team.userId == awayTeamId ? awayScore : homeScore;
		public TeamOrigin OtherTemaOrigin => CommonData.team.userId == awayTeamId ? homePreferedTeam : awayPreferedTeam;
		public string OtherTeamName => CommonData.team.userId == awayTeamId ? homeTeamName : awayTeamName;
		public int OtherScore => CommonData.team.userId == awayTeamId ? homeScore : awayScore;
	}

	/// <summary>
	/// Summary row for one past game seen from the current user; its computed members compare
	/// CommonData.user.id, not the team id used by CompetitionGame.
	/// </summary>
	[Serializable]
	public class CompetitionGameOverview
	{
		[JsonProperty("gid")] public long gameGroupId; // 헤비타 대전에서는 게임 정보에서 gameGroupId
		[JsonProperty("crr")] public long currentRanking; // 접속 적용 랭킹
		[JsonProperty("ptm")] public TeamOrigin preferedTeam; // 선호팀 테마
		[JsonProperty("tne")] public string teamName; // 팀명 확인(유저명) 
		[JsonProperty("tp")] public int teamPower; // 상대 팀의 팀파워
		[JsonProperty("tlv")] public int teamLevel;  // 상대팀의 팀레벨
		[JsonProperty("hid")] public long homeId; // 접속용 홈팀ID
		[JsonProperty("aid")] public long awayId; // 원정팀 ID
		[JsonProperty("hsr")] public int homeScore; // 홈팀 득점
		[JsonProperty("asr")] public int awayScore; // 원정팀 득점
		[JsonProperty("dge")] public bool defenceGame; // 수비대 게임 여부(false 시 쿠키차감x)
		[JsonProperty("win")] public bool win;  // 승패여부(defenceGame=false면 투명화)
		[JsonProperty("bgd")] public long beginDtm; // 경기 일시

		public int MyScore => awayId == CommonData.user.id ? awayScore : homeScore;
		public int EnemyScore => awayId == CommonData.user.id ? homeScore : awayScore;
		/// <summary>
		/// The user's side must score strictly more, so a tie gives false on either side: away user
		/// with away 5 and home 2 gives true, while 3 to 3 gives false.
		/// </summary>
		public bool IsWin => awayId == CommonData.user.id ? awayScore > homeScore : awayScore < homeScore;
	}

	[Serializable]
	public class CompetitionInningLineScore
	{
		[JsonProperty("r")] public int r;
		[JsonProperty("h")] public int h;
		[JsonProperty("e")] public int e;
	}

	[Serializable]
	public class CompetitionMatchParams
	{
		[JsonProperty("cgt")] public CompetitionGameType competitionGameType;
		[JsonProperty("gtv")] public long gameTypeValue;
		[JsonProperty("tbf")] public bool teamBuff;
	}

	[Serializable]
	public class CompetitionNormalTeam
	{
		[JsonProperty("slt")] public int slot;
		[JsonProperty("crr")] public int currentRanking;
		[JsonProperty("pwr")] public int power;
		[JsonProperty("ptm")] public TeamOrigin preferedTeam;
		[JsonProperty("otn")] public string opponentTeamName;
		[JsonProperty("oid")] public int opponentUserId;
		[JsonProperty("otl")] public int opponentTeamLevel;
		[JsonProperty("ai")] public bool isAITeam;
	}

	[Serializable]
	public class CompetitionRanking
	{
		[JsonProperty("crr")] public long currentRanking;
		[JsonProperty("uid")] public long userId;
		[JsonProperty("idt")] public bool defenceTeam;
		[JsonProperty("tne")] public string teamName;
		[JsonProperty("tpw")] public int teamPower;
		[JsonProperty("tlv")] public int teamLevel;
		[JsonProperty("tog")] public TeamOrigin teamOrigin;
		[JsonProperty("eid")] public long emblemId;
		/// <summary>
		/// Has no JSON key, so it stays 0 after mapping unless client code sets it; it is separate
		/// from the server's currentRanking.
		/// </summary>
		[JsonIgnore] public int clientRank;
	}

	[Serializable]
	public class CompetitionRankingCompleteRewardHistory
	{
		[JsonProperty("rrk")] public long rewardRanking; //달성한 랭킹
		[JsonProperty("iid")] public int itemId; // 보상여부, 종류
		[JsonProperty("ict")] public long itemCount;
		[JsonProperty("rcv")] public bool received; // 보상수령여부
	}

	[Serializable]
	public class CompetitionRankingResult
	{
		[JsonProperty("crs")] public List<CompetitionRanking> competitionRankings; // 순위리스트
		[JsonProperty("rwd")] public CompetitionReward reward;
	}

	/// <summary>
	/// Pairs the reward tiers with the player's per-ranking reward records.
	/// </summary>
	[Serializable]
	public class CompetitionRankingReward
	{
		public List<CompetitionReward> rewards;
		public List<CompetitionRankingCompleteRewardHistory> histories;
	}

	[Serializable]
	public class CompetitionRevengeHistory
	{
		[JsonProperty("gid")] public int gameGroupId;
		[JsonProperty("oid")] public int opponentUserId;
		[JsonProperty("crr")] public int currentRanking;
		[JsonProperty("pwr")] public int power;
		[JsonProperty("ptm")] public TeamOrigin preferedTeam;
		[JsonProperty("otn")] public string opponentTeamName;
		[JsonProperty("otl")] public int oppnentTeamLevel;
		[JsonProperty("rft")] public int remainFinishTime;
	}

	/// <summary>
	/// One reward tier for rankings from rankMin to rankMax, with its items.
	/// </summary>
	[Serializable]
	public class CompetitionReward
	{
		[JsonProperty("rte")] public CompetitionRewardRankType rankType;
		[JsonProperty("rmn")] public int rankMin;
		[JsonProperty("rmx")] public int rankMax;
		[JsonProperty("rws")] public List<Item> rewards;
	}

	[Serializable]
	public class CompetitionRewardResult
	{
		public Competition competition;
		public List<Item> rewards;
	}

	[Serializable]
	public class CompetitionLineupPlayer : LineupPlayer
	{
		[JsonProperty("pyr")] public Player player;
	}

	/// <summary>
	/// Bundles the in-game setup, the game records and the ranking change for one started match.
	/// </summary>
	[Serializable]
	public class CompetitionStartResult
	{
		public SimpleIngame ingame;
		public List<CompetitionGame> competitionGames;
		public CompetitionGameRankingResult gameRankingResult;
	}

	[Serializable]
	public class CompetitionGameRankingResult
	{
		[JsonProperty("htm")] public Team homeTeam;
		[JsonProperty("atm")] public Team awayTeam;
		/// <summary>
		/// Each side has a before and a current ranking, so its change is current minus before: 120
		/// then 95 gives -25.
		/// </summary>
		[JsonProperty("bhr")] public long beforeHomeRanking;
		[JsonProperty("chr")] public long currentHomeRanking;
		[JsonProperty("bar")] public long beforeAwayRanking;
		[JsonProperty("car")] public long currentAwayRanking;
		[JsonProperty("brk")] public bool bestRanking;
	}

	[Serializable]
	public class CompetitionTop
	{
		public Competition competition;
		public List<CompetitionNormalTeam> competitionNormalTeams;
	}

	[Serializable]
	public class GameHistoryParams
	{
		[JsonProperty("gvt")] public CompetitionGameViewType competitionGameViewType;
		[JsonProperty("cot")] public CompetitionOrderType competitionOrderType;
	}
}
