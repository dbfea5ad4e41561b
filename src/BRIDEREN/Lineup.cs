/*
 * Models a saved team lineup: the players placed in each order and position, the order skills, and
 * the power values. Lookups search lineupPlayers in a straight line and need it to be non-null.
 * LineupOrderUtils classifies LineupOrder values against arrays built once from the attribute
 * markers on the enum's fields.
 */
using System;
using System.Collections.Generic;
using Valvador.LitJson;
using UnityEngine;

namespace BRIDEREN
{
	[JsonAutoDetect(Property = false)]
	public class Lineup
	{
		[JsonProperty("lps")]
		public List<LineupPlayer> lineupPlayers;
		[JsonProperty("lss")]
		public List<LineupSkill> skills;
		[JsonProperty("lut")]
		public LineupType lineupType;
		[JsonProperty("ppt")]
		public int playerPowerTotal;
		[JsonProperty("lsp")]
		public int lineupSkillPower;
		[JsonProperty("cls")]
		public List<CompetitionLineupCondition> competitionLineupConditions;
		[JsonProperty("ldp")]
		public float lineupDebuffPercent;
		/// <summary>
		/// Not serialized; set in code.
		/// </summary>
		[JsonIgnore]
		public int aiTeamBuff;

		public int OrderSkillCount
		{
			get
			{
				return skills == null ? 0 : skills.Count;
			}
		}

		public int AppliedOrderSkillCount
		{
			get
			{
				// Counts only the skills whose apply flag is set; returns 0 when no skill list is
				// present.
				return skills == null ? 0 : skills.FindAll(skill => skill.apply).Count;
			}
		}

		/// <summary>
		/// Each lookup returns the first match, or null when nothing matches.
		/// </summary>
		public LineupPlayer GetLineupPlayer(long playerId)
		{
			return lineupPlayers.Find(p => p.playerId == playerId);
		}

		public LineupPlayer GetLineupPlayer(LineupPosition lineupPosition)
		{
			return lineupPlayers.Find(p => p.lineupPosition == lineupPosition);
		}

		public LineupPlayer GetLineupPlayer(LineupOrder lineupOrder)
		{
			return lineupPlayers.Find(p => p.lineupOrder == lineupOrder);
		}

		/// <summary>
		/// Null when the player is not in the lineup.
		/// </summary>
		public LineupPosition? GetLineupPosition(long playerNum)
		{
			return LineupPlayer.GetLineupPosition(lineupPlayers, playerNum);
		}

		public LineupPosition? GetLineupPosition(Player player)
		{
			return GetLineupPosition(player.id);
		}

		/// <summary>
		/// The shared helper returns 0, not null, when the position is empty.
		/// </summary>
		public long? GetLineupPlayerNum(LineupPosition position)
		{
			return LineupPlayer.GetLineupPlayerNum(lineupPlayers, position);
		}

		/// <summary>
		/// Each player is cloned member-wise, so edits to the returned list do not change this
		/// lineup.
		/// </summary>
		public List<LineupPlayer> CopyLineupPlayers()
		{
			return lineupPlayers.ConvertAll(p => p.Copy());
		}

		/// <summary>
		/// Keeps the input order and drops players who have no entry in this lineup.
		/// </summary>
		public List<Player> CollectPlayers(List<Player> players)
		{
			var collected = new List<Player>();
			collected.AddRange(players.FindAll(p => GetLineupPlayer(p.id) != null));
			return collected;
		}
	}

	public class LineupCheckSkillResult
	{
		public List<LineupSkill> orderSkills;
	}

	public class LineupInfoParam
	{
		[JsonProperty("ait")]
		public bool aiTeam;
		[JsonProperty("rud")]
		public int round;
	}

	// 順番検索用のルーチン
	public static class LineupOrderUtils
	{
		/// <summary>
		/// Built once at type load from the enum fields carrying each attribute.
		/// </summary>
		public static readonly LineupOrder[] Batters = BatterAttribute.Select<LineupOrder>();
		public static readonly LineupOrder[] Pitchers = PitcherAttribute.Select<LineupOrder>();
		public static readonly LineupOrder[] Starters = StarterAttribute.Select<LineupOrder>();

		public static bool IsBatter(this LineupOrder lineupOrder)
		{
			return Array.IndexOf(Batters, lineupOrder) >= 0;
		}
		public static bool IsPitcher(this LineupOrder lineupOrder)
		{
			return Array.IndexOf(Pitchers, lineupOrder) >= 0;
		}
		public static bool IsStarter(this LineupOrder lineupOrder)
		{
			return Array.IndexOf(Starters, lineupOrder) >= 0;
		}
		public static bool IsBenchHitter(this LineupOrder lineupOrder)
		{
			// A batter order that is not a starter order, i.e. a bench slot.
			return IsBatter(lineupOrder) && !IsStarter(lineupOrder);
		}
		public static bool IsBullpenPitcher(this LineupOrder lineupOrder)
		{
			return IsPitcher(lineupOrder) && !IsStarter(lineupOrder);
		}
		public static bool IsClosingPitcher(this LineupOrder lineupOrder)
		{
			// CL counts only if it is also a bullpen order: a pitcher order that is not a starter
			// order.
			return IsBullpenPitcher(lineupOrder) && lineupOrder == LineupOrder.CL;
		}
		public static int GetOrder(this LineupOrder lineupOrder)
		{
			return OrderAttribute.GetOrder<LineupOrder>(lineupOrder);
		}

		public static LineupPosition? GetLineupPosition(this LineupOrder lineupOrder)
		{
			return LineupPositionAttribute.GetLineupPosition<LineupOrder>(lineupOrder);
		}
	}
}
