using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using BRIDEREN;
using UnityEngine;
using Valvador;
using Xunit;

namespace Tests
{
	/// <summary>
	/// Player growth (area A10): each screen's request against the game server stand-in, what the
	/// screen keeps from the reply, and the rule it computes from CommonData. The screens have no
	/// prefab here, so a test runs the screen's own entry, coroutine or rule method and reads what
	/// it set; what the screen then draws fails on its missing widgets, as expected.
	/// </summary>
	public class PlayerGrowthTests : JobTest
	{
		public override void Dispose()
		{
			base.Dispose();
			CommonData.playerOrigins = null;
		}

		/// <summary>A UIManager with its view and popup roots, holding the given screens.</summary>
		private static T[] Screens<T>(params Type[] types) where T : UILayer
		{
			var ui = new GameObject("UI").AddComponent<UIManager>();
			var roots = new[] { new GameObject("View"), new GameObject("Popup") };
			Array.ForEach(roots, r => r.transform.parent = ui.transform);
			return types.Select(t =>
			{
				var go = new GameObject(t.Name);
				go.transform.parent = roots[typeof(UIPopup).IsAssignableFrom(t) ? 1 : 0].transform;
				go.SetActive(false);
				return (T)go.AddComponent(t);
			}).ToArray();
		}

		private static T Screen<T>() where T : UILayer
		{
			return Screens<T>(typeof(T))[0];
		}

		/// <summary>Origins (id, grade, person code[, alias]) and one card per origin id given.</summary>
		private static void Cards(PlayerOrigin[] origins, params (long id, long origin, int level)[] cards)
		{
			CommonData.playerOrigins = origins.ToDictionary(o => o.playerOriginId);
			CommonData.players = cards.Select(c => new Player { id = c.id, playerOriginId = c.origin, level = c.level, lineupTypes = new List<LineupType>() }).ToList();
		}

		private static PlayerOrigin Origin(long id, PlayerGrade grade, int person, string alias = null)
		{
			return new PlayerOrigin { playerOriginId = id, grade = grade, personCode = person, alias = alias };
		}

		private static long[] Ids(IEnumerable<Player> players)
		{
			return players.Select(p => p.id).ToArray();
		}

		private static void User(PromoteGuide guide)
		{
			CommonData.user = new User { promoteGuideData = guide };
		}

		// ---- GROWTH_HUB ----

		[Fact]
		public void GrowthHub_KeepsTheSkillBadgeAndClaimingTheGuideRewardClearsTheGuide()
		{
			server.Register("GET", "/api/notification", 200, "{\"uid\":1,\"psk\":true,\"nmi\":false}");
			server.Register("POST", "/api/promoteGuide?action=reward", 200, "{\"rst\":{\"id\":3,\"amt\":500},\"snc\":[]}");
			var hub = Screen<PlayerManagementView>();

			Run(hub, "GetUserNotification");
			Assert.True(Get<UserNotification>(hub, "userNotification").playerSkill);

			// all four missions done and the reward not taken: the popup shows "Complete"
			var guide = new PromoteGuide { storedExp = true, playerSkill = true, playerTraining = true, limitPass = true };
			Assert.True(guide.State_Complete);
			var popup = Screen<PlayerGrowthGuidePopup>();
			Set(popup, "promoteGuide", guide);
			Run(popup, "PostPromoteGuideReward");
			Assert.True(guide.State_Clear);
			Assert.False(guide.State_Complete);
		}

		// ---- TRAIN_PLAYER ----

		[Fact]
		public void Training_SendsStepMaterialsAndTicketsAndTheSyncedCardCountsTheStepAsTrained()
		{
			Cards(new[] { Origin(10, PlayerGrade.RARE, 1) }, (1, 10, 5));
			CommonData.players[0].trainings = new List<Training> { new Training { step = 1 }, new Training { step = 2 } };
			server.Register("POST", "/api/players?action=training", 200,
				"{\"rst\":{\"abt\":\"CONTACT\",\"abv\":2},\"snc\":[{\"pth\":\"players/1\",\"mtd\":0,\"val\":" +
				"{\"id\":1,\"poi\":10,\"lvl\":5,\"lts\":[],\"trs\":[{\"stp\":1,\"abt\":\"CONTACT\",\"abv\":2},{\"stp\":2}]}}]}");
			var view = Screen<PlayerTrainingView>();
			Set(view, "selectedTrainingPlayer", CommonData.FindPlayer(1));

			Run(view, "PostPlayerTraining", new TrainingParam { targetPlayerId = 1, step = 1, materialPlayerIds = new List<long> { 7 }, ticketCount = 2 });

			var body = server.Requests.Last().Body;
			Assert.Contains("\"tpi\":1", body);
			Assert.Contains("\"mpi\":[7]", body);
			Assert.Contains("\"tct\":2", body);
			// the step shown on the player list: the filled steps in a row from step 1
			Assert.Equal(0, Call(view, "GetPlayerTrainingStep", Get<Player>(view, "beforePlayer")));
			Assert.Equal(1, Call(view, "GetPlayerTrainingStep", CommonData.FindPlayer(1)));
		}

		// ---- LIMIT_BREAK ----

		[Fact]
		public void LimitBreak_ShowLoadsTheTicketsAndListsCardsByDuplicateOrHeldTicket()
		{
			User(new PromoteGuide { limitPass = true });
			server.Register("GET", "/api/player/limitPassTickets", 200, "{\"srtc\":1,\"ssrtc\":0,\"urtc\":0}");
			Cards(new[]
			{
				Origin(1, PlayerGrade.S_RARE, 100), Origin(2, PlayerGrade.S_RARE, 100), Origin(3, PlayerGrade.S_RARE, 200, "alias"),
				Origin(4, PlayerGrade.SS_RARE, 300), Origin(5, PlayerGrade.S_RARE, 400), Origin(6, PlayerGrade.S_RARE, 500),
				Origin(7, PlayerGrade.SS_RARE, 100),
			}, (1, 1, 10), (2, 2, 9), (3, 3, 8), (4, 4, 7), (5, 5, 6), (6, 6, 5), (7, 7, 4));
			CommonData.FindPlayer(5).limitPassCount = PlayerGrade.S_RARE.GetMaxLimitBreakCount();
			var view = Screen<PlayerLimitBreakView>();

			view.Show(null);
			Assert.True(EngineLoop.RunUntil(() => Get<LimitPassTicketResult>(view, "tickets") != null));

			Assert.Equal(1, Get<LimitPassTicketResult>(view, "tickets").srTicketCount);
			// material tab: cards with another card of the same person and grade
			Assert.Equal(new long[] { 1, 2 }, Ids((List<Player>)Call(view, "GetLimitBreakablePlayers_Material")));
			// ticket tab: grades with a ticket held, not anonymous and not at the limit
			Assert.Equal(new long[] { 1, 2, 6 }, Ids((List<Player>)Call(view, "GetLimitBreakablePlayers_Ticket")));
		}

		// ---- RARITY_UP ----

		[Fact]
		public void RarityUp_SendsTheMaterialsAndTheResultShowsTheCardBeforeAndAfter()
		{
			Cards(new[] { Origin(10, PlayerGrade.S_RARE, 1), Origin(11, PlayerGrade.SS_RARE, 1), Origin(12, PlayerGrade.RARE, 2) }, (1, 10, 50), (2, 12, 1));
			server.Register("POST", "/api/players/1?action=gradeup", 200,
				"{\"rst\":{\"id\":1,\"poi\":11,\"lvl\":1},\"snc\":[{\"pth\":\"players/1\",\"mtd\":0,\"val\":{\"id\":1,\"poi\":11,\"lvl\":1}}," +
				"{\"pth\":\"players/2\",\"mtd\":1}]}");
			var screens = Screens<UILayer>(typeof(PlayerRarityUpView), typeof(PlayerRarityUpResultPopup));
			Set(screens[0], "selectedPlayer", CommonData.FindPlayer(1));

			Run(screens[0], "PostExcuteGradeUp", new long[] { 2 });

			Assert.Equal("[2]", server.Requests.Last().Body);
			Assert.Equal(PlayerGrade.SS_RARE, CommonData.FindPlayer(1).PlayerOrigin.grade);
			Assert.Null(CommonData.FindPlayer(2));
			Assert.Equal(10, Get<PlayerOrigin>(screens[1], "beforeOrigin").playerOriginId);
			Assert.Equal(11, Get<PlayerOrigin>(screens[1], "resultOrigin").playerOriginId);
		}

		// ---- TRANSFER ----

		[Fact]
		public void Transfer_ListsCardsWithAnotherOriginOfTheSamePersonAndGradeAndReadsTheCheckReply()
		{
			Cards(new[] { Origin(1, PlayerGrade.S_RARE, 100), Origin(2, PlayerGrade.S_RARE, 100), Origin(3, PlayerGrade.SS_RARE, 100), Origin(4, PlayerGrade.S_RARE, 200) },
				(1, 1, 3), (2, 2, 2), (3, 1, 1), (4, 3, 9), (5, 4, 8));
			server.Register("POST", "/api/players/1?action=transferCheck", 200,
				"{\"rst\":{\"blp\":1,\"alp\":3,\"gdc\":1000,\"trw\":{\"id\":4,\"amt\":2},\"srm\":{\"70\":{\"id\":5,\"amt\":6}}},\"snc\":[]}");
			var view = Screen<PlayerTransferView>();

			var valid = (List<Player>)Call(view, "InitValidTransferPlayers");
			Assert.Equal(new long[] { 1, 2, 3 }, Ids(valid));
			Set(view, "validPlayers", valid);
			// materials for card 1: the same person and grade under another origin
			Set(view, "targetPlayer", CommonData.FindPlayer(1));
			Assert.Equal(new long[] { 2 }, Ids((List<Player>)Call(view, "GetOnSyncMaterialPlayers")));

			var info = Finish(HttpApi.PostPlayerTransferInfo(1, 2)).GetResponse<PlayerTransferInfo>();
			Assert.Equal("2", server.Requests.Last().Body);
			Assert.Equal(3, info.afterLimitPass);
			Assert.Equal(6, info.skillRewardMap[70].amount);
		}

		// ---- PLAYER_MIX ----

		[Fact]
		public void Mixer_ShowLoadsTheMixInfoThatOpensGradesAndGivesTheirEventFactor()
		{
			User(new PromoteGuide { mixer = true });
			server.Register("GET", "/api/players/mixInfo", 200,
				"{\"ngm\":{\"mif\":[{\"mtc\":5,\"ugf\":true},{\"mtc\":3,\"ugf\":true},{\"mtc\":2,\"ugf\":false}],\"evf\":true}," +
				"\"rgm\":{\"mif\":[{\"mtc\":4,\"ugf\":false}],\"evf\":false}}");
			var view = Screen<PlayerMixerBridgeView>();

			PlayerMixerBridgeView.Show();
			Assert.True(EngineLoop.RunUntil(() => Get<PlayerMixInfos>(view, "mixInfos") != null));

			var infos = Get<PlayerMixInfos>(view, "mixInfos");
			Assert.True(infos.IsOpen(PlayerGrade.NORMAL) && infos.IsOpen(PlayerGrade.RARE));
			Assert.False(infos.IsOpen(PlayerGrade.S_RARE));
			Assert.True(infos.IsEvent(PlayerGrade.NORMAL));
			Assert.False(infos.IsEvent(PlayerGrade.RARE));
			// the fewest cards that can give the next grade
			Assert.Equal(3, infos.FindFirstUpgradeGradeFactor(PlayerGrade.NORMAL));
			Assert.Equal(0, infos.FindFirstUpgradeGradeFactor(PlayerGrade.RARE));
		}

		// ---- SKILLS_BLOCKS ----

		[Fact]
		public void BlockMixer_GetsTheMixInfoAndCountsBlocksPerGradeAndTheSelectionBounds()
		{
			User(new PromoteGuide { playerSkill = true, playerSkillBlockMixer = true });
			server.Register("GET", "/api/players/skills/blocks/mixInfo", 200,
				"{\"sts\":[{\"grd\":\"SILVER\",\"cnt\":{\"O1\":2,\"T1\":1}}]," +
				"\"mif\":{\"SILVER\":[{\"mtc\":4,\"ugf\":true},{\"mtc\":2,\"ugf\":false},{\"mtc\":3,\"ugf\":true}]},\"mxc\":{\"SILVER\":100}}");
			var screens = Screens<UILayer>(typeof(PlayerSkillView), typeof(PlayerSkillView_BlockMixer));
			var mixer = screens[1];
			Set(screens[0], "viewState_BlockMixer", mixer);

			Run(screens[0], "GetPlayerSkillBlockMixInfos");
			Assert.Equal(100, Get<PlayerSkillBlockMixInfos>(mixer, "mixInfos").GetMixCost(PlayerSkillBlockGrade.SILVER));

			Call(mixer, "Init");
			var blocks = Get<Dictionary<PlayerSkillBlockGrade, List<PlayerSkillBlock>>>(mixer, "dicBlockDatas");
			Assert.Equal(Enum.GetValues(typeof(PlayerSkillBlockType)).Length, blocks[PlayerSkillBlockGrade.BRONZE].Count);
			Assert.Equal(2, blocks[PlayerSkillBlockGrade.SILVER].Find(b => b.type == PlayerSkillBlockType.O1).quantity);
			Assert.Equal(0, blocks[PlayerSkillBlockGrade.SILVER].Find(b => b.type == PlayerSkillBlockType.N1).quantity);
			Assert.Equal(0, blocks[PlayerSkillBlockGrade.GOLD].Sum(b => b.quantity));

			Set(mixer, "selectedGrade", PlayerSkillBlockGrade.SILVER);
			Call(mixer, "SetMinMaxSelectCount");
			Assert.Equal(2, Get<int>(mixer, "minSelection"));
			Assert.Equal(4, Get<int>(mixer, "maxSelection"));
			// a grade without a mix table can't be mixed at all
			Set(mixer, "selectedGrade", PlayerSkillBlockGrade.GOLD);
			Call(mixer, "SetMinMaxSelectCount");
			Assert.Equal(0, Get<int>(mixer, "maxSelection"));
		}

		// ---- HALL_OF_FAME ----

		[Fact]
		public void HallOfFame_ShowGetsTheSeasonsRegistrationsAndListsTheTeamsOriginsOfThatSeason()
		{
			server.Register("GET", "/api/hallOfFame/" + CommonData.currentSeason + "/list", 200, "[2]");
			var team = TeamOrigin.YOMIURI_GIANTS;
			CommonData.playerOrigins = new[]
			{
				new PlayerOrigin { playerOriginId = 1, grade = PlayerGrade.RARE, teamOrigin = team, season = CommonData.currentSeason },
				new PlayerOrigin { playerOriginId = 2, grade = PlayerGrade.S_RARE, teamOrigin = team, season = CommonData.currentSeason },
				new PlayerOrigin { playerOriginId = 3, grade = PlayerGrade.RARE, teamOrigin = team, season = CommonData.currentSeason },
				new PlayerOrigin { playerOriginId = 4, grade = PlayerGrade.U_RARE, teamOrigin = team, season = CommonData.currentSeason, alias = "alias" },
				new PlayerOrigin { playerOriginId = 5, grade = PlayerGrade.RARE, teamOrigin = team, season = CommonData.currentSeason + 1 },
				new PlayerOrigin { playerOriginId = 6, grade = PlayerGrade.RARE, teamOrigin = TeamOrigin.CHUNICHI_DRAGONS, season = CommonData.currentSeason },
			}.ToDictionary(o => o.playerOriginId);
			var view = Screen<HallOfFameView>();
			// the list's data holder, which the screen's prefab holds
			var list = new GameObject("Data").AddComponent<DataHolder>();
			list.transform.parent = new GameObject("Scroll").transform;
			list.transform.parent.parent = new GameObject("PlayerList").transform;
			list.transform.parent.parent.parent = view.transform;

			HallOfFameView.Show();
			Assert.True(EngineLoop.RunUntil(() => Get<List<long>>(view, "registrationIds").Count > 0));
			Assert.Equal(new long[] { 2 }, Get<List<long>>(view, "registrationIds"));

			Set(view, "selectedTeamOrigin", team);
			Call(view, "SetPlayerOriginList");
			// higher grade first, then by origin id; no anonymous, other season or other team
			Assert.Equal(new long[] { 2, 1, 3 }, ((List<PlayerOrigin>)list.Data).Select(o => o.playerOriginId));

			Set(view, "filter_Album", new PlayerFilter_Album(PlayerFilterType.All) { grades = new List<PlayerGrade> { PlayerGrade.RARE } });
			Call(view, "SetPlayerOriginList");
			Assert.Equal(new long[] { 1, 3 }, ((List<PlayerOrigin>)list.Data).Select(o => o.playerOriginId));
		}
	}
}
