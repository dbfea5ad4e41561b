/*
 * Checks model rules on hand-built data without opening a scene: grade lookup over ability ranges,
 * player power after a lineup position penalty, overlap and gauge of skill blocks, and a lineup
 * skill condition read from JSON. Player and condition methods read game data and origins from the
 * static CommonData fields. Each test fills those fields first, and Dispose empties them for the
 * next test.
 */
using System;
using System.Collections.Generic;
using BRIDEREN;
using UnityEngine;
using Valvador;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The game model: the rules that the player, lineup and skill screens rest on.
	/// </summary>
	public class ModelTests : IDisposable
	{
		/// <summary>
		/// Without clearing the static fields and PlayerPrefs, one test's origins or game data
		/// would reach the next test.
		/// </summary>
		public void Dispose()
		{
			EngineLoop.Reset();
			PlayerPrefs.DeleteAll();
			CommonData.gameData = null;
			CommonData.playerOrigins = null;
			CommonData.players = null;
		}

		[Fact]
		public void AbilityGrade_IsTheFirstRangeThatHoldsTheValue()
		{
			var gameData = new GameData
			{
				abilityGradeRanges = new List<AbilityGradeRange>
				{
					new AbilityGradeRange { grade = "A", min = 80, r = 255 },
					new AbilityGradeRange { grade = "B", min = 70, max = 85, g = 255 },
					new AbilityGradeRange { grade = "C", min = 40, max = 69 },
				},
			};

			// 85 lies in both A and B, and A wins because it comes first; A has no max, yet it
			// still holds 85.
			Assert.Equal("A", gameData.GetAbilityGrade(85));
			Assert.Equal("A", gameData.GetAbilityGrade(80));
			Assert.Equal("B", gameData.GetAbilityGrade(79));
			Assert.Equal("C", gameData.GetAbilityGrade(40));
			Assert.Equal(string.Empty, gameData.GetAbilityGrade(39));
			// 75 falls only in B, so it gets B's green; 39 has no grade and gets white.
			Assert.Equal(new Color32(0, 255, 0, 255), gameData.GetAbilityGradeColor(75));
			Assert.Equal(new Color32(255, 255, 255, 255), gameData.GetAbilityGradeColor(39));
		}

		[Fact]
		public void PlayerPP_LosesThePenaltyOfThePositionGradeAtItsLineupPosition()
		{
			CommonData.gameData = new GameData
			{
				positionPenaltyData = new List<PositionPenaltyProperty>
				{
					new PositionPenaltyProperty { grade = PositionGrade.S, value = 0f },
					new PositionPenaltyProperty { grade = PositionGrade.A, value = 0.25f },
					new PositionPenaltyProperty { grade = PositionGrade.NONE, value = 0.5f },
				},
				ppProperty = new PlayerPowerProperty
				{
					grades = new Dictionary<PlayerGrade, int> { { PlayerGrade.RARE, 100 } },
					seasons = new Dictionary<Season, int>(),
					level = 5,
				},
			};
			CommonData.playerOrigins = new Dictionary<long, PlayerOrigin>
			{
				{ 7, new PlayerOrigin { playerOriginId = 7, grade = PlayerGrade.RARE, mainPosition = Position.SS, subPositionType = Position.B2 } },
			};
			var player = new Player { id = 1, playerOriginId = 7, level = 21 };

			// origin 100 + (21 - 1) * 5 for the levels
			Assert.Equal(200, player.GetPP(null));
			// SS is the main position and loses nothing. B2, the sub position, keeps 150 = 200 ×
			// (1 − 0.25), which matches the A penalty. C is neither position, so it loses half and
			// keeps 100.
			Assert.Equal(200, player.GetPP(LineupPosition.SS));
			Assert.Equal(150, player.GetPP(LineupPosition.B2));
			Assert.Equal(100, player.GetPP(LineupPosition.C));
			// the penalty is the one of the position asked, not of the first position asked
			Assert.Equal(0, player.GetPenaltyPP(null));
			Assert.Equal(50, player.GetPenaltyPP(LineupPosition.B2));
		}

		private static PlayerSkillBlockSlot Block(int x, int y)
		{
			// an O block: the 2x2 square whose top-left cell is (x, y)
			var site = new List<PlayerSkillBlockSite>();
			// d % 4 and d / 4 turn 0, 1, 4, 5 into the offsets (0,0), (1,0), (0,1) and (1,1), so
			// Block(0,0) and Block(1,1) share cell (1,1).
			foreach (var d in new[] { 0, 1, 4, 5 })
			{
				site.Add(new PlayerSkillBlockSite { x = x + d % 4, y = y + d / 4 });
			}
			return new PlayerSkillBlockSlot { type = PlayerSkillBlockType.O1, grade = PlayerSkillBlockGrade.BRONZE, site = site };
		}

		[Fact]
		public void SkillBlocks_CanBeSavedOnlyWithoutOverlapAndFillTheGaugeByTheCellsTheyCover()
		{
			var skill = new PlayerSkill { blocks = new List<PlayerSkillBlockSlot> { Block(0, 0), Block(1, 1) } };
			// Both blocks of the overlap are flagged, and a flagged block blocks the batch save.
			skill.CheckDuplicationBlocks();
			Assert.True(skill.blocks[0].IsDuplication && skill.blocks[1].IsDuplication);
			Assert.False(skill.IsBlockBatchSave());

			// the editor moves the selected block one column to the right
			Assert.Same(skill.blocks[1], skill.GetSelectedSkillBlockSlot(PlayerSkill.GridSize + 1));
			// After x + 1 and y − 1 the second block covers (2,0) to (3,1), beside the first.
			// Nothing overlaps, and the 8 covered cells give a gauge of 50.
			skill.blocks[1].site.ForEach(p => { p.x++; p.y--; });
			skill.CheckDuplicationBlocks();
			Assert.False(skill.blocks[0].IsDuplication || skill.blocks[1].IsDuplication);
			Assert.True(skill.IsBlockBatchSave());
			Assert.Equal(50, skill.CalculateSkillLevelGauge());
			Assert.False(skill.IsFullEquip);

			// The two added squares cover (0,2) to (3,3), so 16 cells give a gauge of 100 and full
			// equip.
			skill.blocks.Add(Block(0, 2));
			skill.blocks.Add(Block(2, 2));
			Assert.True(skill.IsFullEquip);
			Assert.Equal(100, skill.CalculateSkillLevelGauge());
		}

		[Fact]
		public void LineupSkillCondition_FromItsTableMatchesPlayersOfTheListedGrades()
		{
			var condition = Valvador.LitJson.JsonMapper.ToObject<LineupSkillCondition>(
				"{\"code\":1,\"type\":\"COMMON\",\"details\":[{\"type\":\"GRADE\",\"value\":[\"SS_RARE\",\"U_RARE\"],\"min\":null,\"max\":null}]}");
			CommonData.playerOrigins = new Dictionary<long, PlayerOrigin>
			{
				{ 1, new PlayerOrigin { playerOriginId = 1, grade = PlayerGrade.SS_RARE } },
				{ 2, new PlayerOrigin { playerOriginId = 2, grade = PlayerGrade.RARE } },
			};

			// Min and max are null, so only the grade list decides: SS_RARE is listed and RARE is
			// not.
			Assert.True(condition.Matches(new Player { id = 1, playerOriginId = 1 }));
			Assert.False(condition.Matches(new Player { id = 2, playerOriginId = 2 }));
		}
	}
}
