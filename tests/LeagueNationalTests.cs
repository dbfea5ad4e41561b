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
	/// The official league and the national battle: each screen in its scene as the player builds it,
	/// its call against the game server stand-in, and the rule the screen computes from the reply.
	/// </summary>
	public class LeagueNationalTests : JobTest
	{
		public LeagueNationalTests()
		{
			SingletonMonoBehaviour<TextAssetLoader>.Instance.LoadGameData();
			LoadShippedOrigins();
			CommonData.user = new User { id = 1, authId = "a1", leaguePoint = 30 };
			CommonData.team = new Team { userId = 1, level = 99, preferedTeam = TeamOrigin.HANSHIN_TIGERS };
		}

		public override void Dispose()
		{
			base.Dispose();
			PlayerPrefs.DeleteAll();
		}

		/// <summary>The official league view's tab of that field, in the OfficialLeague scene of a team that has joined.</summary>
		private T Tab<T>(string field) where T : UILayer
		{
			server.Register("POST", "/api/officialLeague/summary?action=read", 200, "{\"rst\":{\"ngs\":\"REGULAR\",\"mtp\":[]},\"snc\":[]}");
			return Get<T>(OpenScene("OfficialLeague").View<OfficialLeagueView>(), field);
		}

		// OFFICIAL_LEAGUE ----------------------------------------------------

		private static string Game(int id, string sides)
		{
			return "{\"gid\":" + id + ",\"rud\":" + id + "," + sides + "}";
		}

		[Fact]
		public void OfficialLeague_TacticsPageSplitsTheScheduleIntoMatchSetsSeenFromTheTeamsOwnSide()
		{
			// Games 1-3: the team (user 1) is away at Bears; games 4-6: at home to Hawks; then a playoff.
			string away = "\"hti\":7,\"htn\":\"Bears\",\"htp\":900,\"ati\":1,\"hts\":[1],\"ats\":[2],\"cht\":[2],\"cat\":[1]";
			string home = "\"hti\":1,\"ati\":8,\"atn\":\"Hawks\",\"ark\":4,\"hts\":[]";
			server.Register("GET", "/api/officialLeague/tactics", 200, "[{\"srs\":\"REGULAR\",\"rud\":4,\"hou\":18,\"gsm\":[" +
				string.Join(",", Game(1, away), Game(2, away), Game(3, away), Game(4, home), Game(5, home), Game(6, home)) +
				"]},{\"srs\":\"PO\",\"rud\":1,\"gsm\":[" + Game(7, home) + "," + Game(8, home) + "]}]");
			var tactics = Tab<OfficialLeagueView_Tactics>("tacticsView");

			tactics.Show();
			Assert.True(EngineLoop.RunUntil(() => Get<List<OF_TacticsData>>(tactics, "tacticsDatas") != null));

			var sets = Get<List<OF_TacticsData>>(tactics, "tacticsDatas");
			Assert.Equal(new[] { "1,2,3", "4,5,6", "7,8" }, sets.Select(s => string.Join(",", s.gameIds)));
			Assert.Equal(new[] { true, true, false }, sets.Select(s => s.nextMatch));
			Assert.Equal(new object[] { "Bears", 900, 1, "Hawks", 4 }, new object[] { sets[0].otherTeamName, sets[0].otherTP, sets[0].otherRank, sets[1].otherTeamName, sets[1].otherRank });
			// The team's own side: away tactics and the away lock list in games 1-3.
			Assert.Equal(new[] { 2 }, sets[0].applyTactics);
			Assert.Equal(new[] { false, true }, sets[0].propertyInfos.Select(p => p.bUsable));
			// A playoff offers only the tactics listed for PO.
			Assert.Equal(new[] { 2 }, sets[2].propertyInfos.Select(p => p.property.id));
		}

		[Fact]
		public void OfficialLeague_TacticsLeftUnsavedAreDiscardedOnTheFootersPromptIntoTheTappedScreen()
		{
			// A playoff game at home to Hawks with the team's tactic 2 applied; the lessons seen.
			server.Register("GET", "/api/officialLeague/tactics", 200, "[{\"srs\":\"PO\",\"rud\":1,\"gsm\":[" +
				Game(1, "\"hti\":1,\"ati\":8,\"atn\":\"Hawks\",\"ato\":2,\"hts\":[2]") + "]}]");
			server.Register("POST", "/api/officialLeague/summary?action=read", 200, "{\"rst\":{\"ngs\":\"REGULAR\",\"mtp\":[]},\"snc\":[]}");
			server.Register("POST", "/api/shop/item?action=read", 200, "{\"rst\":{\"itemProducts\":[]},\"snc\":[]}");
			foreach (var key in new[] { "UnLock_NationalChallenge_a1", "UnLock_OfficialLeague_a1", "Tutorial_OfficialLeague_a1", "TutorialGuide_OF_Tactics_a1" })
			{
				PlayerPrefs.SetString(key, "a1");
			}
			var ui = OpenScene("Lobby");
			var bridge = ui.View<GameModeBridgeView>();

			// The league's management page from the footer's game mode, reached by taps.
			Tap("UI Root/Footer/CommonButtons/Widget/GameMode");
			Assert.True(EngineLoop.RunUntil(() => Get<bool>(bridge, "bShowUnLockEnd_NB") && Get<bool>(bridge, "bShowUnLockEnd_OF")));
			Tap("UI Root/View/GameModeBridgeView/List/Scroll/Data/OfficialLeague");
			Tap("UI Root/View/OfficialLeagueView/lobbyView/managementSummaryRoot/Texture");

			// Reset all leaves the tactics unsaved; the footer's Shop, its discard prompt's Yes, and the shop shows.
			Tap("UI Root/View/OfficialLeagueView/tacticsView/Info/Buttons/ResetAllBtn");
			Tap("UI Root/Footer/CommonButtons/Widget/Shop");
			Press(ui.MessagePopup, PopupResults.Yes);
			Assert.True(EngineLoop.RunUntil(() => ui.CurrentView is ShopView), "the discard led to " + ui.CurrentView);
		}

		[Fact]
		public void OfficialLeague_TeamTrainingAllowsALevelOnlyWhileItsSidesPointsAndTheTotalLimitCoverIt()
		{
			// Costs (shipped table): the 1st level 0, the 2nd 10.
			server.Register("GET", "/api/officialLeague/teamTraining", 200,
				"{\"btp\":5,\"ptp\":10,\"tal\":2,\"trc\":100,\"tab\":{\"ctt\":1,\"ctr\":1,\"mvn\":1}}");
			var training = Tab<OfficialLeagueView_Training>("trainingView");

			training.Show();
			Assert.True(EngineLoop.RunUntil(() => Get<OfficialLeagueTeamTraining>(training, "teamTraining") != null));

			Assert.Equal(5, Get<int>(training, "point_B"));
			// CONTACT's 2nd level costs 10 of the batters' 5 (the pitchers' 10 don't count); POWER's
			// 1st is free; STAMINA is free but the pitchers' total (2) is at the limit.
			Assert.Equal(new object[] { false, true, false }, new[] { PlayerAbilityType.CONTACT, PlayerAbilityType.POWER, PlayerAbilityType.STAMINA }
				.Select(t => Call(training, "IsTrainingAble", t)));
		}

		[Fact]
		public void OfficialLeague_BridgeOffersTheJoinPopupWhenNotJoinedAndJoinsOnOKIntoTheLobby()
		{
			// The summary read is the shipped data's, answered in turn: a team that hasn't joined, then its summary.
			server.Register("POST", "/api/officialLeague?action=join", 200, GameServer.Server.EmptyEnvelope);
			server.Register("GET", "/api/mode/bridge", 200, "{\"sme\":[],\"nme\":[]}");
			// A user who has seen the modes' unlock effects and the league's lesson.
			foreach (var key in new[] { "UnLock_NationalChallenge_a1", "UnLock_OfficialLeague_a1", "Tutorial_OfficialLeague_a1" })
			{
				PlayerPrefs.SetString(key, "a1");
			}
			var ui = OpenScene("Lobby");
			var bridge = ui.View<GameModeBridgeView>();
			var join = ui.Popup<OF_LeagueJoinPopup>();

			// The footer's game mode button, then the official league's entry.
			ui.GoToGameModeBridge();
			Assert.True(EngineLoop.RunUntil(() => ui.CurrentView == bridge));
			bridge.transform.Find("List/Scroll/Data/OfficialLeague").gameObject.SendMessage("OnClick");
			Assert.True(EngineLoop.RunUntil(() => join.gameObject.activeSelf));
			Assert.DoesNotContain(server.Requests, r => r.PathAndAction.Contains("action=join"));

			// Its OK button, which NGUIPopup binds by name (a child the code never looks up), tapped.
			Press(join, PopupResults.OK);
			Assert.True(EngineLoop.RunUntil(() => server.Requests.Any(r => r.PathAndAction.Contains("action=join"))));

			// The league's lobby, rendered from the summary read after the join (its next round).
			var lobby = Get<OfficialLeagueView_Lobby>(ui.View<OfficialLeagueView>(), "lobbyView");
			Assert.True(EngineLoop.RunUntil(() => ui.CurrentView is OfficialLeagueView && Get<OfficialLeagueSummary>(lobby, "summary") != null));
			var round = UIUtils.Find<UILabel>(Get<GameObject>(lobby, "scheduleSummaryRoot"), "SummaryType/TimeArea/REGame/Round");
			Assert.True(EngineLoop.RunUntil(() => round.text == "3"));
			Assert.Equal(2, server.Requests.Count(r => r.PathAndAction == "/api/officialLeague/summary?action=read"));
		}

		// NATIONAL_BATTLE ----------------------------------------------------

		[Fact]
		public void NationalBattle_TopReachesTheHandlerAndTheSearchReachesTheReadyPageWithTheMatchedTeam()
		{
			server.Register("POST", "/api/nationalBattle/top?action=read", 200, "{\"rst\":{\"lvl\":\"EAST_WEST_5\",\"prf\":\"AICHIKEN\",\"fpt\":1200,\"mss\":[],\"mcr\":[{\"id\":10001,\"typ\":1,\"amt\":500}]," +
				"\"mch\":false,\"rfp\":-1,\"clr\":{\"bsl\":\"NEAR_REGION_1\",\"lvl\":\"EAST_WEST_5\"}},\"snc\":[]}");

			// The bridge's national challenge: the scene's view asks for the top.
			var view = OpenScene("NationalBattle").View<NationalBattleView>();
			Assert.True(EngineLoop.RunUntil(() => Get<NationalBattleTop>(view, "nationalBattleTop") != null));
			var top = Get<NationalBattleTop>(view, "nationalBattleTop");

			Assert.Equal(Prefecture.AICHIKEN, top.prefecture);
			Assert.Equal(1200, top.famePoint);
			var reward = top.currentSeasonStartLevelReward;
			// What NationalBattleView.CheckPlayUpDownMapAnimation decides: a tier change animates,
			// and the lower boundary number is the rise.
			Assert.True(NationalBattleLevelUtils.IsPlayDownUpAnimation(reward.level, reward.beforeSeasonLevel));
			Assert.True(reward.level.GetBoundaryNum() < reward.beforeSeasonLevel.GetBoundaryNum());
			Assert.False(NationalBattleLevelUtils.IsPlayDownUpAnimation(NationalBattleLevel.EAST_WEST_5, NationalBattleLevel.EAST_WEST_1));

			// The week's level popup closed, the main lobby's search: the map plays the effect of the match (the west's,
			// for a team of the west met in the east-west tier), then the ready page shows the matched team.
			server.Register("POST", "/api/nationalBattle/game?action=match", 200,
				"{\"rst\":{\"mtp\":\"EAST_WEST\",\"lvl\":\"EAST_WEST_5\",\"opf\":\"EHIMEKEN\",\"oto\":3,\"otn\":\"River Hawks\",\"mev\":[]},\"snc\":[]}");
			Press(UIManager.Instance.Popup<NB_ThisWeekLeagueLevelPopup>(), PopupResults.OK);
			Tap("UI Root/View/NationalBattleView/mainLobbyView/SearchBtn");
			Assert.Equal("River Hawks", Active("UI Root/View/NationalBattleView/gameReadyView/Opponent/TeamName").GetComponent<UILabel>().text);
		}

		[Fact]
		public void NationalBattle_GettablePlayersPopupGroupsTheRegionsPlayersByTeamBestGradeFirst()
		{
			server.Register("GET", "/api/nationalBattle/AICHIKEN/players", 200, "[101143,101200,200253,200300]");
			var popup = OpenScene("NationalBattle").Popup<NB_GettablePlayerListPopup>();

			NB_GettablePlayerListPopup.Open(Prefecture.AICHIKEN);
			Assert.True(EngineLoop.RunUntil(() => Get<List<long>>(popup, "prefecturePlayerOriginIds") != null));

			var byTeam = Get<Dictionary<TeamOrigin, List<PlayerOrigin>>>(popup, "teamOriginPlayersDic");
			Assert.Equal(new long[] { 200253, 101143 }, byTeam[TeamOrigin.YOMIURI_GIANTS].Select(p => p.playerOriginId));
			Assert.Equal(new long[] { 200300, 101200 }, byTeam[TeamOrigin.HANSHIN_TIGERS].Select(p => p.playerOriginId));
			Assert.Empty(byTeam[TeamOrigin.CHUNICHI_DRAGONS]);
		}
	}
}
