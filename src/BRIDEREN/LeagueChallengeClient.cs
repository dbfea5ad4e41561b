/*
 * Data for the star challenge mode: per-game results with standing-point breakdowns, stage and
 * game summaries, reward tables and histories, and the top-level state returned with an event
 * banner. StarChallengeGameResult extends GameResult and derives total, tactic and result scores
 * from its standingPoints list. StarChallengeGameSummary reads CommonData.user.id to choose the
 * player's side, so that id must be set before its computed members are read. The remaining types
 * only carry values mapped from short JSON keys.
 */
using System;
using System.Collections.Generic;
using Valvador.LitJson;

namespace BRIDEREN
{
	/// <summary>
	/// Round, level and star count sent together as one set of parameters.
	/// </summary>
	[Serializable]
	public class ChallengeRewardParams
	{
		[JsonProperty("rnd")] public int round;
		[JsonProperty("lvl")] public int level;
		[JsonProperty("stc")] public int starCount;
	}

	[Serializable]
	public class StarChallengeGameResult : GameResult
	{
		[JsonProperty("fsl")] public bool finalStageLoss;
		[JsonProperty("gst")] public int gameStar;
		[JsonProperty("stp")] public List<GameStandingPoint> standingPoints;
		[JsonProperty("3sp")] public int starThreeStandingPoint;
		[JsonProperty("2sp")] public int starTwoStandingPoint;
		[JsonProperty("1sp")] public int starOneStandingPoint;
		[JsonProperty("fsr")] public List<Item> finalStageRewards;
		[JsonProperty("grw")] public Dictionary<int, Item> gameRewardInfo;
		/// <summary>
		/// Nullable, so it can stay null rather than take an enum default.
		/// </summary>
		[JsonProperty("ttr")] public TutorialType? tutorialResult;
		[JsonProperty("bpt")] public bool bingoPoint;
		[JsonProperty("hpi")] public long heroPlayerId;

		/// <summary>
		/// Adds score over every standing point, the tactic entry included; ResultSocre takes that
		/// entry back out.
		/// </summary>
		public int TotalScore
		{
			get
			{
				int total = 0;
				foreach (var item in standingPoints)
				{
					total += item.score;
				}
				return total;
			}
		}

		/// <summary>
		/// Cache for TacticScore; null until the first read.
		/// </summary>
		int? tacticScore;

		/// <summary>
		/// Finds the first TACTIC_SCORE entry on the first read and keeps its score, or 0 if there
		/// is none; later changes to standingPoints do not change the kept value.
		/// </summary>
		public int TacticScore
		{
			get
			{
				if (tacticScore == null)
				{
					var info = standingPoints.Find(p => p.type == GameStandingType.TACTIC_SCORE);
					if (info != null)
					{
						tacticScore = info.score;
					}
					else
					{
						tacticScore = 0;
					}
				}
				return tacticScore.Value;
				
			}
		}

		/// <summary>
		/// Score without the tactic part: with points 40, 25 and a tactic entry of 15, TotalScore
		/// is 80, TacticScore 15 and this gives 65.
		/// </summary>
		public int ResultSocre => TotalScore - TacticScore;
    }

	/// <summary>
	/// One scoring category with its count and the score it adds; TotalScore sums these score
	/// values.
	/// </summary>
	[Serializable]
	public class GameStandingPoint
	{
		[JsonProperty("typ")] public GameStandingType type;
		[JsonProperty("cnt")] public int count;
		[JsonProperty("scr")] public int score;
	}

	/// <summary>
	/// One game's outcome inside a stage, with both teams' figures.
	/// </summary>
	[Serializable]
	public class StarChallengeGameSummary
	{
		[JsonProperty("gid")] public long gameId;
		[JsonProperty("rud")] public int round;
		[JsonProperty("hid")] public long homeId;
		[JsonProperty("hsc")] public int homeScore;
		[JsonProperty("htn")] public string homeTeamName;
		[JsonProperty("htp")] public int homeTeamPower;
		[JsonProperty("aid")] public long awayId;
		[JsonProperty("asc")] public int awayScore;
		[JsonProperty("atn")] public string awayTeamName;
		[JsonProperty("atp")] public int awayTeamPower;
		[JsonProperty("str")] public int star;
		[JsonProperty("edg")] public bool endedGame;
		[JsonProperty("mst")] public int maxStar;
		[JsonProperty("oso")] public long opponentStartPitcherPlayerOriginId;
		[JsonProperty("osi")] public long opponentStartPitcherPlayerId;
		[JsonProperty("pnt")] public int playCount;
		[JsonProperty("wnt")] public int winCount;

		/// <summary>
		/// The user is away only when CommonData.user.id equals awayId; otherwise every My/Other
		/// member reads the home side.
		/// </summary>
		public int MyScore => CommonData.user.id == awayId ? awayScore : homeScore;
		public int OtherScore => CommonData.user.id == awayId ? homeScore : awayScore;
		public string MyTeamName => CommonData.user.id == awayId ? awayTeamName : homeTeamName;
		public string OtherTeamName => CommonData.user.id == awayId ? homeTeamName : awayTeamName;
		public int MyTeamPower => CommonData.user.id == awayId ? awayTeamPower : homeTeamPower;
		public int OtherTeamPower => CommonData.user.id == awayId ? homeTeamPower : awayTeamPower;

		/// <summary>
		/// Needs a strictly higher score, so a draw counts as not won: 4 to 4 gives false.
		/// </summary>
		public bool Win => MyScore > OtherScore;
	}

	[Serializable]
	public class StarChallengeRewardInfo
	{
		[JsonProperty("bwc")] public int bossWinCount;	// 최종보스 승리횟수
		[JsonProperty("rdi")] public List<StarChallengeRewardRound> roundRewardInfo;   // x~x레벨 보상정보
		[JsonProperty("spr")] public List<int> stagePerfectReward; // 스테이지 퍼펙트 보상	(1~5)
	}

	[Serializable]
	public class StarChallengeRewardRound
	{
		[JsonProperty("rnd")] public int round; // 해당 레벨	
		[JsonProperty("csc")] public int currentStarCount; // 전투에서 능력한 스타(최대치)
		[JsonProperty("frsc")] public int firstRoundStarCount; // 보상대상이 되는 최초 도전 보상  (null일 경우, 해당 라운드 클리어 보상이 없음)
		[JsonProperty("rrsc")] public int repeatRoundStarCount; // 보상대상이 되는 재도전 보상 (2회차 도전)
	}

	[Serializable]
	public class StarChallengeRewardRoundHistory
	{
		[JsonProperty("rnd")] public int round; // 레벨
		[JsonProperty("stc")] public int starCount; // 획득 스타
		[JsonProperty("ifr")] public bool isFirstReward; // 일반보상여부 (true)
		[JsonProperty("ior")] public bool isObtainReward; // 보상받음 여부
	}

	[Serializable]
	public class StarChallengeRoundRewardInfo
	{
		[JsonProperty("rrh")] public StarChallengeRewardRoundHistory rewardRoundHistory;   // 보상여부 보상정보
		[JsonProperty("rwd")] public Item reward;  // 보상정보
	}

	[Serializable]
	public class StarChallengeStage
	{
		[JsonProperty("stn")] public int stageNumber; // 스테이지 번호
		[JsonProperty("oto")] public TeamOrigin opponentTeamOrigin; // 상대팀 오리진
		[JsonProperty("otn")] public string opponentTeamName; // 상대팀명
		[JsonProperty("opn")] public bool open;    // 스테이지 오픈여부
		[JsonProperty("fst")] public bool finalStage; // 최종 스테이지 여부								
		[JsonProperty("gsm")] public List<StarChallengeGameSummary> gameSummaries; // 게임들의 진행결과 정보(게임결과ST)
		[JsonProperty("mst")] public int maxStar;      // 해당 스테이지 획득 가능 최대스타
		[JsonProperty("str")] public int star;// 해당 스테이지에서 획득한 스타
	}

	/// <summary>
	/// The player's progress at the current level: stages, last play position and reward records.
	/// </summary>
	[Serializable]
	public class StarChallengeTop
	{
		[JsonProperty("lvl")] public int level;
		[JsonProperty("lps")] public int lastPlayStage;
		[JsonProperty("lpg")] public long lastPlayGameId;
		[JsonProperty("stg")] public List<StarChallengeStage> stages;  // ST
		[JsonProperty("str")] public int star;    //  현재 에픽: 획득 스타 / 아르토 : 전투력
		[JsonProperty("rms")] public int remainStar;  // 현재 에픽: 잔여스타 / 아르토 : 최대전투력
		[JsonProperty("rrh")] public List<StarChallengeRewardRoundHistory> rewardRoundHistories;  // 일반보상여부 및 보상정보
		[JsonProperty("spr")] public List<Item> stagePerfectRewards;  // 스테이지 퍼펙트 보상
		[JsonProperty("fsl")] public bool finalStageLoss;
	}

	/// <summary>
	/// Wraps the challenge state together with an event banner.
	/// </summary>
	[Serializable]
	public class StarChallengeTopRespone
	{
		public StarChallengeTop top;
		public EventBanner banner;
	}

	// 단계별 도전 개별 정보
	[Serializable]
	public class StarChallengeUserDifficulty
	{
		[JsonProperty("cct")] public int clearCount;
		[JsonProperty("opn")] public bool open;
		[JsonProperty("lvl")] public int level;
		[JsonProperty("rtp")] public int recommentTP;
		[JsonProperty("rms")] public int remainStar;
		[JsonProperty("prg")] public int progress;
	}
}
