/*
 * Extends GameResult with national battle level, fame and point data, and derives totals from
 * standingPoints. TotalScore sums the score of every entry, TacticScore finds the TACTIC_SCORE
 * entry and caches it, and ResultSocre subtracts the second from the first. The response class
 * pairs one result with an EventBanner.
 */
using System;
using System.Collections.Generic;

namespace BRIDEREN
{
	[Serializable]
	public class NationalBattleGameResult : GameResult
	{
		[Valvador.LitJson.JsonProperty("pfc")]
		public Prefecture prefecture;

		[Valvador.LitJson.JsonProperty("blv")]
		public NationalBattleLevel beforeLevel;

		[Valvador.LitJson.JsonProperty("alv")]
		public NationalBattleLevel afterLevel;

		[Valvador.LitJson.JsonProperty("bfp")]
		public int beforeFamePoint;

		[Valvador.LitJson.JsonProperty("fmp")]
		public int famePoint;

		[Valvador.LitJson.JsonProperty("afp")]
		public int addFamePoint;

		[Valvador.LitJson.JsonProperty("agp")]
		public int addGamePoint;

		[Valvador.LitJson.JsonProperty("egp")]
		public int eventGamePoint;

		[Valvador.LitJson.JsonProperty("stp")]
		public List<GameStandingPoint> standingPoints;

		[Valvador.LitJson.JsonProperty("1sp")]
		public int starOneStandingPoint;

		[Valvador.LitJson.JsonProperty("2sp")]
		public int starTwoStandingPoint;

		[Valvador.LitJson.JsonProperty("3sp")]
		public int starThreeStandingPoint;

		[Valvador.LitJson.JsonProperty("pps")]
		public int pointPerStar;

		[Valvador.LitJson.JsonProperty("fpb")]
		public bool famePointBuff;

		[Valvador.LitJson.JsonProperty("ttr")]
		public TutorialType? tutorialResult;

		[Valvador.LitJson.JsonProperty("bpt")]
		public bool bingoPoint;

		[Valvador.LitJson.JsonProperty("hpi")]
		public long heroPlayerId;

		/// <summary>
		/// Cache for TacticScore; it stays null until the first read, and later changes to
		/// standingPoints are not reflected in it.
		/// </summary>
		private int? tacticScore;

		public int TotalScore {
			get
			{
				int num = 0;
				// standingPoints must be set before this is read; an empty list gives 0.
				foreach (GameStandingPoint standingPoint in standingPoints)
				{
					num += standingPoint.score;
				}
				return num;
			}
		}

		public int TotalGamePoint {
			get
			{
				// e.g. addGamePoint 100 and eventGamePoint 20 give 120.
				return addGamePoint + eventGamePoint;
			}
		}

		public int TacticScore {
			get
			{
				if (!tacticScore.HasValue)
				{
					// Find returns the first matching entry, so only one TACTIC_SCORE score
					// counts; if there is none, the cache holds 0.
					GameStandingPoint gameStandingPoint = standingPoints.Find((GameStandingPoint p) => p.type == GameStandingType.TACTIC_SCORE);
					if (gameStandingPoint != null)
					{
						tacticScore = gameStandingPoint.score;
					}
					else
					{
						tacticScore = 0;
					}
				}
				return tacticScore.Value;
			}
		}

		public int ResultSocre {
			get
			{
				// e.g. entries scoring 30, 20 and a TACTIC_SCORE of 10 give a total of 60, and 60
				// - 10 = 50.
				return TotalScore - TacticScore;
			}
		}
	}

	public class NationalBattleGameResultRespone
	{
		public NationalBattleGameResult gameResult;

		public EventBanner banner;
	}
}
