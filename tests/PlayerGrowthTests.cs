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
	/// Player growth: each screen in the Lobby scene as the player builds it, its request
	/// against the game server stand-in, what the screen keeps from the reply, and the rule it
	/// computes from CommonData.
	/// </summary>
	public class PlayerGrowthTests : JobTest
	{
		private NPBUIManager ui;

		/// <summary>The screen of that type in the Lobby scene, opened on first use (its lobby shown).</summary>
		private T Screen<T>() where T : UILayer
		{
			if (ui == null)
			{
				ui = OpenScene("Lobby");
				Assert.True(EngineLoop.RunUntil(() => ui.CurrentView is LobbyView));
			}
			return ui.GetComponentsInChildren<T>(true)[0];
		}

		private static void Tap(Component layer, string path)
		{
			layer.transform.Find(path).gameObject.SendMessage("OnClick");
		}

		/// <summary>The footer's management button, then that row of the growth hub.</summary>
		private void TapHubRow(string row)
		{
			ui.GoToPlayerManagement();
			Tap(ui.View<PlayerManagementView>(), "List/Scroll/Table/" + row);
		}

		/// <summary>Origins (id, grade, person code[, alias]) and one card per origin id given.</summary>
		private static void Cards(PlayerOrigin[] origins, params (long id, long origin, int level)[] cards)
		{
			CommonData.playerOrigins = origins.ToDictionary(o => o.playerOriginId);
			CommonData.players = cards.Select(c => new Player { id = c.id, playerOriginId = c.origin, level = c.level, lineupTypes = new List<LineupType>() }).ToList();
		}

		private static PlayerOrigin Origin(long id, PlayerGrade grade, int person, string alias = null)
		{
			return new PlayerOrigin { playerOriginId = id, grade = grade, personCode = person, alias = alias, teamOrigin = TeamOrigin.YOMIURI_GIANTS, defaultAbility = new PlayerAbility() };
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
			SingletonMonoBehaviour<TextAssetLoader>.Instance.LoadGameData();
			var guide = new PromoteGuide { storedExp = true, playerSkill = true, playerTraining = true, limitPass = true, rewardIem = new Item { id = 10001, amount = 500 } };
			User(guide);
			server.Register("GET", "/api/notification", 200, "{\"uid\":1,\"psk\":false,\"nmi\":false}");
			server.Register("POST", "/api/promoteGuide?action=reward", 200, "{\"rst\":{\"id\":3,\"amt\":500},\"snc\":[]}");
			var hub = Screen<PlayerManagementView>();

			// The footer's management button: no new skill, so the skill row drops its badge.
			ui.GoToPlayerManagement();
			Assert.True(EngineLoop.RunUntil(() => server.Requests.Any(r => r.PathAndAction == "/api/notification") && !hub.Loading));
			Assert.False(hub.transform.Find("List/Scroll/Table/Skill/NewIcon").gameObject.activeSelf);

			// The lobby's guide button with all four missions done: the user claims the reward.
			var popup = ui.Popup<PlayerGrowthGuidePopup>();
			popup.Open(guide);
			Tap(popup, "Info/Misstion/Complete");
			Assert.True(EngineLoop.RunUntil(() => server.Requests.Any(r => r.PathAndAction.Contains("promoteGuide")) && !popup.Loading));
			Assert.True(guide.State_Clear);
			Assert.False(guide.State_Complete);
		}

		// ---- TRAIN_PLAYER ----

		[Fact]
		public void Training_SendsStepMaterialsAndTicketsAndTheSyncedCardCountsTheStepAsTrained()
		{
			SingletonMonoBehaviour<TextAssetLoader>.Instance.LoadGameData();
			User(new PromoteGuide { playerTraining = true });
			CommonData.user.gold = 1000000;
			Cards(new[] { Origin(10, PlayerGrade.RARE, 1) }, (1, 10, 5));
			CommonData.players[0].trainings = new List<Training> { new Training { step = 1, cost = 100 }, new Training { step = 2, cost = 200 } };
			CommonData.players[0].maxLevelBuffs = new List<PlayerMaxLevelBuffInfo>();
			server.Register("GET", "/api/player/trainingTickets", 200, "{\"rtk\":{\"id\":1,\"amt\":5},\"srt\":{\"id\":2,\"amt\":0},\"sst\":{\"id\":3,\"amt\":0},\"ret\":{\"id\":4,\"amt\":1}}");
			server.Register("POST", "/api/players?action=training", 200,
				"{\"rst\":{\"abt\":\"CONTACT\",\"abv\":2},\"snc\":[{\"pth\":\"players/1\",\"mtd\":0,\"val\":" +
				"{\"id\":1,\"poi\":10,\"lvl\":5,\"lts\":[],\"trs\":[{\"stp\":1,\"abt\":\"CONTACT\",\"abv\":2},{\"stp\":2}]}}]}");
			var view = Screen<PlayerTrainingView>();

			// the card's training button opens the view on the card; the user picks step 1, its materials and trains,
			// its one slot filled with a ticket
			view.Show(CommonData.FindPlayer(1));
			Assert.True(EngineLoop.RunUntil(() => server.Requests.Any(r => r.PathAndAction.Contains("trainingTickets")) && !view.Loading));
			Tap(view, "Detail/Steps/1");
			Tap(view, "Detail/Buttons/MaterailBtn");
			Tap(view, "Material/Buttons/UseTicketBtn");
			Tap(view, "Material/Buttons/TrainingBtn");
			// the confirm popup's OK button is bound by name when the prefab wakes, a child the code never looks up
			Press(ui.Popup<PlayerTrainingConfirmPopup>(), PopupResults.OK);
			Assert.True(EngineLoop.RunUntil(() => server.Requests.Any(r => r.PathAndAction == "/api/players?action=training") && !view.Loading));

			var body = server.Requests.Single(r => r.PathAndAction == "/api/players?action=training").Body;
			Assert.Contains("\"tpi\":1", body);
			Assert.Contains("\"stp\":1", body);
			Assert.Contains("\"mpi\":[]", body);
			Assert.Contains("\"tct\":1", body);
			// the step shown on the player list: the filled steps in a row from step 1
			Assert.Equal(0, Call(view, "GetPlayerTrainingStep", Get<Player>(view, "beforePlayer")));
			Assert.Equal(1, Call(view, "GetPlayerTrainingStep", CommonData.FindPlayer(1)));

			// OK on the result: the view's player detail (the renderer of its holder) shows the card's PP gain
			JobTest.Tap("UI Root/Popup/PlayerTrainingResultPopup/OK");
			int gain = CommonData.FindPlayer(1).GetPP() - Get<Player>(view, "beforePlayer").GetPP();
			Assert.True(gain > 0);
			Assert.Equal("+" + gain.ToString("N0"), view.transform.Find("Detail/PlayerDetail/PP/EffectValue").GetComponent<UILabel>().text);
		}

		// ---- LIMIT_BREAK ----

		[Fact]
		public void LimitBreak_ListsCardsByDuplicateOrHeldTicketAndTheResultShowsTheBrokenCard()
		{
			User(new PromoteGuide { limitPass = true });
			server.Register("GET", "/api/player/limitPassTickets", 200, "{\"srtc\":1,\"ssrtc\":0,\"urtc\":0}");
			Cards(new[]
			{
				Origin(1, PlayerGrade.S_RARE, 100), Origin(2, PlayerGrade.S_RARE, 100), Origin(3, PlayerGrade.S_RARE, 200, "alias"),
				Origin(4, PlayerGrade.SS_RARE, 300), Origin(5, PlayerGrade.S_RARE, 400), Origin(6, PlayerGrade.S_RARE, 500),
				Origin(7, PlayerGrade.SS_RARE, 100),
			}, (1, 1, 10), (2, 2, 9), (3, 3, 8), (4, 4, 7), (5, 5, 6), (6, 6, 5), (7, 7, 4), (8, 1, 3));
			CommonData.FindPlayer(5).limitPassCount = PlayerGrade.S_RARE.GetMaxLimitBreakCount();
			var view = Screen<PlayerLimitBreakView>();

			TapHubRow("Limit");
			Assert.True(EngineLoop.RunUntil(() => Get<LimitPassTicketResult>(view, "tickets") != null));

			Assert.Equal(1, Get<LimitPassTicketResult>(view, "tickets").srTicketCount);
			// material tab: cards with another card of the same person and grade
			Assert.Equal(new long[] { 1, 2, 8 }, Ids((List<Player>)Call(view, "GetLimitBreakablePlayers_Material")));
			// ticket tab: grades with a ticket held, not anonymous and not at the limit
			Assert.Equal(new long[] { 1, 2, 6, 8 }, Ids((List<Player>)Call(view, "GetLimitBreakablePlayers_Ticket")));

			// card 1 with card 2 as its material (the lists hand the picks on), the gold covering the shipped cost; the
			// synced card shows in the result, whose clip's end shows Next, which closes it
			SingletonMonoBehaviour<TextAssetLoader>.Instance.LoadGameData();
			CommonData.user.gold = 1000000;
			// card 1 picked with that material, up to the confirm, the server's reply giving the card its new count
			void Break(long materialId, int limitPassCount)
			{
				server.Register("POST", "/api/player/1?action=limitPass", 200, "{\"rst\":null,\"snc\":[{\"pth\":\"players/1\",\"mtd\":0,\"val\":" +
					"{\"id\":1,\"poi\":1,\"lvl\":10,\"lpc\":" + limitPassCount + ",\"lts\":[]}},{\"pth\":\"players/" + materialId + "\",\"mtd\":1}]}");
				Get<PlayerCardList>(view, "materialPlayers").SelectPlayer(CommonData.FindPlayer(1));
				Tap(view, "LimitBreakBtn");
				var material = ui.Popup<PlayerLimitBreakMaterialPopup>();
				Get<PlayerCardList>(material, "materialPlayerList").SelectPlayer(CommonData.FindPlayer(materialId));
				Press(material, PopupResults.OK);
			}
			Break(2, 1);
			JobTest.Tap("UI Root/Popup/PlayerLimitBreakConfirmPopup/Info/SelectBtn");
			var result = ui.Popup<PlayerLimitBreakResultPopup>();
			JobTest.Tap(Program.PathOf(result.transform) + "/NextBtn");
			Assert.Contains("\"mpi\":2", server.Requests.Single(r => r.PathAndAction == "/api/player/1?action=limitPass").Body);
			Assert.Equal("1", result.transform.Find("List/Data/LimitPass/Cur").GetComponent<UILabel>().text);
			Assert.True(EngineLoop.RunUntil(() => !result.gameObject.activeSelf));

			// the broken card again, with card 8: the confirm shows the second step's price and OK sends it
			Break(8, 2);
			Assert.Equal("6,000", ui.Popup<PlayerLimitBreakConfirmPopup>().transform.Find("Info/Cost/Gold/Amount").GetComponent<UILabel>().text);
			JobTest.Tap("UI Root/Popup/PlayerLimitBreakConfirmPopup/Info/SelectBtn");
			Assert.True(EngineLoop.RunUntil(() => server.Requests.Count(r => r.PathAndAction == "/api/player/1?action=limitPass") == 2));
			Assert.Contains("\"mpi\":8", server.Requests.Last(r => r.PathAndAction == "/api/player/1?action=limitPass").Body);
			Assert.True(EngineLoop.RunUntil(() => result.transform.Find("List/Data/LimitPass/Cur").GetComponent<UILabel>().text == "2"));
		}

		// ---- RARITY_UP ----

		[Fact]
		public void RarityUp_SendsTheMaterialsAndTheResultShowsTheCardBeforeAndAfter()
		{
			// card 1 is at its grade's top level and grades up to origin 11; the shipped table takes two S_RARE cards
			var target = Origin(10, PlayerGrade.S_RARE, 1);
			target.cardType = CardType.GRADE_UP;
			target.gradeupId = 11;
			Cards(new[] { target, Origin(11, PlayerGrade.SS_RARE, 1), Origin(12, PlayerGrade.S_RARE, 2) },
				(1, 10, PlayerGradeUtils.GetMaxLevel(PlayerGrade.S_RARE)), (2, 12, 1), (3, 12, 1));
			server.Register("POST", "/api/players/1?action=gradeup", 200,
				"{\"rst\":{\"id\":1,\"poi\":11,\"lvl\":1},\"snc\":[{\"pth\":\"players/1\",\"mtd\":0,\"val\":{\"id\":1,\"poi\":11,\"lvl\":1}}," +
				"{\"pth\":\"players/2\",\"mtd\":1},{\"pth\":\"players/3\",\"mtd\":1}]}");
			SingletonMonoBehaviour<TextAssetLoader>.Instance.LoadGameData();
			User(new PromoteGuide());
			CommonData.user.gold = 1000000;
			var view = Screen<PlayerRarityUpView>();

			// the growth hub's rarity row; the user taps card 1 and Rarity Up, cards 2 and 3 as materials, then OK twice
			// (the popups' OK buttons are bound by name when the prefab wakes, children the code never looks up)
			TapHubRow("Gradeup");
			Get<PlayerCardList>(view, "playerList").SelectPlayer(CommonData.FindPlayer(1));
			Tap(view, "RarityUpBtn");
			var material = ui.Popup<PlayerRarityUpMaterialPopup>();
			Get<PlayerCardList>(material, "materialPlayerList").SelectPlayer(CommonData.FindPlayer(2));
			Get<PlayerCardList>(material, "materialPlayerList").SelectPlayer(CommonData.FindPlayer(3));
			Press(material, PopupResults.OK);
			Press(ui.Popup<PlayerRarityUpConfirmPopup>(), PopupResults.OK);
			Assert.True(EngineLoop.RunUntil(() => server.Requests.Any(r => r.PathAndAction.Contains("gradeup")) && !view.Loading));

			Assert.Equal("[2,3]", server.Requests.Single(r => r.PathAndAction.Contains("gradeup")).Body);
			Assert.Equal(PlayerGrade.SS_RARE, CommonData.FindPlayer(1).PlayerOrigin.grade);
			Assert.Null(CommonData.FindPlayer(2));
			var result = ui.Popup<PlayerRarityUpResultPopup>();
			Assert.Equal(10, Get<PlayerOrigin>(result, "beforeOrigin").playerOriginId);
			Assert.Equal(11, Get<PlayerOrigin>(result, "resultOrigin").playerOriginId);
			// the result clip's end shows Next, which closes the result
			Tap(Program.PathOf(result.transform) + "/NextBtn");
			Assert.True(EngineLoop.RunUntil(() => !result.gameObject.activeSelf));
		}

		// ---- TRANSFER ----

		[Fact]
		public void Transfer_ReadsTheCheckReplyOfAMaterialOfTheSamePersonAndGradeAndTheResultShowsTheTransferredCard()
		{
			Cards(new[] { Origin(1, PlayerGrade.S_RARE, 100), Origin(2, PlayerGrade.S_RARE, 100), Origin(3, PlayerGrade.SS_RARE, 100), Origin(4, PlayerGrade.S_RARE, 200) },
				(1, 1, 3), (2, 2, 2), (3, 1, 1), (4, 3, 9), (5, 4, 8));
			server.Register("POST", "/api/players/1?action=transferCheck", 200,
				"{\"rst\":{\"blp\":1,\"alp\":3,\"gdc\":1000,\"trw\":{\"id\":4,\"amt\":2},\"srm\":{\"70\":{\"id\":5,\"amt\":6}}},\"snc\":[]}");
			User(new PromoteGuide());
			var view = Screen<PlayerTransferView>();

			// the growth hub's transfer row: the cards with another origin of the same person and grade
			TapHubRow("Transfer");
			Assert.True(EngineLoop.RunUntil(() => ui.CurrentView == view));
			Assert.Equal(new long[] { 1, 2, 3 }, Ids(Get<List<Player>>(view, "validPlayers")));

			// materials for card 1: the same person and grade under another origin (the cards' list items
			// are prefab content, so the user's picks are set as the lists hand them on)
			Set(view, "targetPlayer", CommonData.FindPlayer(1));
			Assert.Equal(new long[] { 2 }, Ids((List<Player>)Call(view, "GetOnSyncMaterialPlayers")));
			Run(view, "GetTransferInfoData", CommonData.FindPlayer(2));
			var confirm = ui.Popup<PlayerTransferConfirmPopup>();
			Assert.True(confirm.gameObject.activeSelf);

			Assert.Equal("2", server.Requests.Single(r => r.PathAndAction.Contains("transferCheck")).Body);
			var info = Get<PlayerTransferInfo>(confirm, "transferInfo");
			Assert.Equal(3, info.afterLimitPass);
			Assert.Equal(6, info.skillRewardMap[70].amount);

			// the confirm's button, the gold covering the cost: the transfer's synced card shows in the result, whose
			// clip's end shows Next, which closes it
			CommonData.user.gold = 1000;
			server.Register("POST", "/api/players/1?action=transfer", 200,
				"{\"rst\":{\"blp\":1,\"alp\":3,\"gdc\":1000,\"trw\":{\"id\":4,\"amt\":2},\"srm\":{}}," +
				"\"snc\":[{\"pth\":\"players/1\",\"mtd\":0,\"val\":{\"id\":1,\"poi\":1,\"lvl\":3,\"lpc\":3}},{\"pth\":\"players/2\",\"mtd\":1}]}");
			JobTest.Tap(Program.PathOf(confirm.transform) + "/Info/Frame/ConfirmBtn");
			var result = ui.Popup<PlayerTransferResultPopup>();
			JobTest.Tap(Program.PathOf(result.transform) + "/NextBtn");
			Assert.Equal("3", result.transform.Find("List/Data/LimitPass/Cur").GetComponent<UILabel>().text);
			Assert.True(EngineLoop.RunUntil(() => !result.gameObject.activeSelf));
		}

		// ---- PLAYER_MIX ----

		[Fact]
		public void Mixer_MixInfoOpensGradesAndGivesTheirEventFactorAndTheMixResultShowsTheNewCard()
		{
			User(new PromoteGuide { mixer = true });
			server.Register("GET", "/api/players/mixInfo", 200,
				"{\"ngm\":{\"mif\":[{\"mtc\":5,\"ugf\":true},{\"mtc\":3,\"ugf\":true},{\"mtc\":2,\"ugf\":false}],\"evf\":true}," +
				"\"rgm\":{\"mif\":[{\"mtc\":4,\"ugf\":false}],\"evf\":false}}");
			var view = Screen<PlayerMixerBridgeView>();

			TapHubRow("Mixer");
			Assert.True(EngineLoop.RunUntil(() => Get<PlayerMixInfos>(view, "mixInfos") != null));

			var infos = Get<PlayerMixInfos>(view, "mixInfos");
			Assert.True(infos.IsOpen(PlayerGrade.NORMAL) && infos.IsOpen(PlayerGrade.RARE));
			Assert.False(infos.IsOpen(PlayerGrade.S_RARE));
			Assert.True(infos.IsEvent(PlayerGrade.NORMAL));
			Assert.False(infos.IsEvent(PlayerGrade.RARE));
			// the fewest cards that can give the next grade
			Assert.Equal(3, infos.FindFirstUpgradeGradeFactor(PlayerGrade.NORMAL));
			Assert.Equal(0, infos.FindFirstUpgradeGradeFactor(PlayerGrade.RARE));

			// the normal mixer, its Auto (the three normal cards) and Mix: the new card shows in the result, whose clip's
			// end shows OK, which closes it
			SingletonMonoBehaviour<TextAssetLoader>.Instance.LoadGameData();
			Cards(new[] { Origin(1, PlayerGrade.NORMAL, 1), Origin(2, PlayerGrade.NORMAL, 2), Origin(3, PlayerGrade.NORMAL, 3), Origin(4, PlayerGrade.RARE, 4) },
				(1, 1, 1), (2, 2, 1), (3, 3, 1));
			server.Register("POST", "/api/players?action=mix", 200, "{\"rst\":{\"id\":4,\"poi\":4,\"lvl\":1},\"snc\":[{\"pth\":\"players/1\",\"mtd\":1}," +
				"{\"pth\":\"players/2\",\"mtd\":1},{\"pth\":\"players/3\",\"mtd\":1},{\"pth\":\"players/4\",\"mtd\":0,\"val\":{\"id\":4,\"poi\":4,\"lvl\":1,\"lts\":[]}}]}");
			Tap(view, "MixerBtn/NBtn/Btn");
			var main = ui.View<PlayerMixerMainView>();
			JobTest.Tap(Program.PathOf(main.transform) + "/PlayerList/Button/AutoBtn");
			JobTest.Tap(Program.PathOf(main.transform) + "/PlayerList/Button/MixBtn");
			var result = ui.Popup<PlayerMixerResultPopup>();
			Active(Program.PathOf(result.transform) + "/OK");
			Press(result, PopupResults.OK);
			Assert.Equal("[1,2,3]", server.Requests.Single(r => r.PathAndAction == "/api/players?action=mix").Body);
			Assert.Equal(4, Get<Player>(result, "resultPlayer").playerOriginId);
			Assert.True(EngineLoop.RunUntil(() => !result.gameObject.activeSelf));
		}

		// ---- SKILLS_BLOCKS ----

		[Fact]
		public void SkillBlocks_APlacedBlockIsSavedAndTheMixerMixesItsAutoPickOfTheGradeTab()
		{
			server.Register("GET", "/api/players/skills/blocks/mixInfo", 200,
				"{\"sts\":[{\"grd\":\"SILVER\",\"cnt\":{\"O1\":2,\"T1\":1}}]," +
				"\"mif\":{\"BRONZE\":[{\"mtc\":3,\"ugf\":true}],\"SILVER\":[{\"mtc\":4,\"ugf\":true},{\"mtc\":2,\"ugf\":false},{\"mtc\":3,\"ugf\":true}]," +
				"\"GOLD\":[{\"mtc\":5,\"ugf\":false}]},\"mxc\":{\"SILVER\":100}}");
			// the server's own data: player 5 (the list's second card) and his skill 501, the block inventory
			ui = OpenLobby();
			LoadShippedOrigins();
			var view = ui.View<PlayerSkillView>();
			var mixer = Get<PlayerSkillView_BlockMixer>(view, "viewState_BlockMixer");
			const string skill = "UI Root/View/PlayerSkillView/";

			// the block edit from the hub's skill row, the card and his first skill: a bronze T1 of the inventory
			// placed and saved
			TapHubRow("Skill");
			JobTest.Tap(skill + "viewState_Players/List/Scroll/Data/ItemPrefab-1");
			JobTest.Tap(skill + "viewState_Players/Button/SelectedBtn");
			JobTest.Tap(skill + "viewState_Detail/List/Scroll/Data/ItemPrefab-0");
			JobTest.Tap(skill + "viewState_Detail/Button/UpgradeBtn");
			// the bronze list shows the reply's blocks by name and count
			const string bronze = skill + "viewState_BlockEdit/BlockItems/BRONZE/List/Scroll/Data/ItemPrefab-";
			Assert.Equal(new[] { "T1 3", "N1 2", "O1 1" }, new[] { 0, 4, 18 }.Select(i => Active(bronze + i + "/blockItemName").GetComponent<UILabel>().text
				+ " " + Active(bronze + i + "/blockItemCount").GetComponent<UILabel>().text));
			JobTest.Tap(bronze + "0");
			Active(skill + "viewState_BlockEdit/Editor/SkillBlocks/Grid/0/T1(Clone)");
			JobTest.Tap(skill + "viewState_BlockEdit/Editor/Buttons/SaveBtn");
			Press(ui.Popup<MessagePopup>(), PopupResults.OK);
			Assert.True(EngineLoop.RunUntil(() => server.Requests.Any(r => r.PathAndAction == "/api/players/5/skills/501/slot?action=save") && !view.Loading));
			Assert.Contains("\"typ\":1", server.Requests.Last(r => r.PathAndAction.EndsWith("save")).Body);
			// back on the detail, the skill's slot draws the saved block in its grid cell
			JobTest.Tap(skill + "viewState_BlockEdit/BackBtn");
			Active(skill + "viewState_Detail/List/Scroll/Data/ItemPrefab-0/pos_SkillBlock/prefab_SkillBlock(Clone)/Grid/0/T1(Clone)");

			// the players list's block mixer
			JobTest.Tap(skill + "viewState_Detail/Button/BackBtn");
			JobTest.Tap(skill + "viewState_Players/Button/BlockMixerBtn");
			Assert.True(EngineLoop.RunUntil(() => Get<PlayerSkillBlockMixInfos>(mixer, "mixInfos") != null && !view.Loading));
			Assert.Equal(100, Get<PlayerSkillBlockMixInfos>(mixer, "mixInfos").GetMixCost(PlayerSkillBlockGrade.SILVER));

			var blocks = Get<Dictionary<PlayerSkillBlockGrade, List<PlayerSkillBlock>>>(mixer, "dicBlockDatas");
			Assert.Equal(Enum.GetValues(typeof(PlayerSkillBlockType)).Length, blocks[PlayerSkillBlockGrade.BRONZE].Count);
			Assert.Equal(2, blocks[PlayerSkillBlockGrade.SILVER].Find(b => b.type == PlayerSkillBlockType.O1).quantity);
			Assert.Equal(0, blocks[PlayerSkillBlockGrade.SILVER].Find(b => b.type == PlayerSkillBlockType.N1).quantity);
			Assert.Equal(0, blocks[PlayerSkillBlockGrade.GOLD].Sum(b => b.quantity));

			// each grade tab takes as many blocks as its mix table: gold's one mix, silver's smallest to largest
			JobTest.Tap(skill + "viewState_BlockMixer/TabBtn/GOLD");
			Assert.Equal(5, Get<int>(mixer, "minSelection"));
			Assert.Equal(5, Get<int>(mixer, "maxSelection"));
			// the silver tab, its Auto (as many as the largest mix takes, in type order) and the mix
			JobTest.Tap(skill + "viewState_BlockMixer/TabBtn/SILVER");
			Assert.Equal(2, Get<int>(mixer, "minSelection"));
			Assert.Equal(4, Get<int>(mixer, "maxSelection"));
			JobTest.Tap(skill + "viewState_BlockMixer/Button/AutoBtn");
			JobTest.Tap(skill + "viewState_BlockMixer/Button/MixBtn");
			Press(ui.Popup<CommonCostConfirmPopup>(), PopupResults.OK);
			Assert.True(EngineLoop.RunUntil(() => server.Requests.Any(r => r.PathAndAction == "/api/players/skills/blocks?action=mix") && !view.Loading));
			var mixed = Valvador.LitJson.JsonMapper.ToObject<List<PlayerSkillBlock>>(server.Requests.Last().Body);
			Assert.Equal(new[] { PlayerSkillBlockType.T1, PlayerSkillBlockType.O1, PlayerSkillBlockType.O1 }, mixed.Select(b => b.type));
		}

		// ---- HALL_OF_FAME ----

		[Fact]
		public void HallOfFame_ShowGetsTheSeasonsRegistrationsAndListsTheTeamsOriginsOfThatSeason()
		{
			User(new PromoteGuide());
			server.Register("GET", "/api/hallOfFame/" + CommonData.currentSeason + "/list", 200, "[2]");
			// The team shown first (the first by sort order).
			var team = TeamOrigin.SAITAMA_SEIBU_LIONS;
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

			TapHubRow("HallOfFame");
			Assert.True(EngineLoop.RunUntil(() => view.gameObject.activeSelf));
			Assert.Equal(new long[] { 2 }, Get<List<long>>(view, "registrationIds"));

			// higher grade first, then by origin id; no anonymous, other season or other team
			var list = view.transform.Find("PlayerList/Scroll/Data").GetComponent<DataHolder>();
			Assert.Equal(new long[] { 2, 1, 3 }, ((List<PlayerOrigin>)list.Data).Select(o => o.playerOriginId));
			// the registered card shows uncovered
			Assert.Equal(new[] { false, true, true }, Enumerable.Range(0, 3).Select(i => list.transform.Find("ItemPrefab-" + i + "/Info/Cover").gameObject.activeSelf));

			Set(view, "filter_Album", new PlayerFilter_Album(PlayerFilterType.All) { grades = new List<PlayerGrade> { PlayerGrade.RARE } });
			Call(view, "SetPlayerOriginList");
			Assert.Equal(new long[] { 1, 3 }, ((List<PlayerOrigin>)list.Data).Select(o => o.playerOriginId));
		}
	}
}
