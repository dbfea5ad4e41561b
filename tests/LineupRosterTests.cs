using System;
using System.Collections.Generic;
using System.Linq;
using BRIDEREN;
using UnityEngine;
using UnityEngine.SceneManagement;
using Valvador;
using Xunit;

namespace Tests
{
	/// <summary>
	/// Lineup and roster: the lineup screens' builder and holder, the auto lineup, the
	/// team tactic, the player locker, the big card and the album, over the game server stand-in
	/// with the shipped master data (origins 101143 SS, 101200 RF, 200253 SP, 200300 CL, all 28).
	/// </summary>
	public class LineupRosterTests : JobTest
	{
		private const LineupType Star = LineupType.STAR_CHALLENGE;

		private static string Slot(long id, long origin, string position, string order)
		{
			return "{\"pid\":" + id + ",\"poi\":" + origin + ",\"lps\":\"" + position + "\",\"lod\":\"" + order + "\"}";
		}

		private static readonly string Lineup4 = "{\"lut\":1,\"lps\":[" + Slot(1, 101143, "SS", "BATTER_1") + "," +
			Slot(2, 101200, "RF", "BATTER_2") + "," + Slot(3, 200253, "SP", "START_1") + "," + Slot(4, 200300, "CL", "CL") + "]}";

		public LineupRosterTests()
		{
			SingletonMonoBehaviour<TextAssetLoader>.Instance.LoadGameData();
			LoadShippedOrigins();
			CommonData.user = new User { id = 1, authId = "auth1" };
			CommonData.team = new Team { userId = 1, name = "Tigers", preferedTeam = TeamOrigin.HANSHIN_TIGERS };
			CommonData.players = new List<Player> { NewPlayer(1, 101143), NewPlayer(2, 101200), NewPlayer(3, 200253), NewPlayer(4, 200300) };
		}

		public override void Dispose()
		{
			base.Dispose();
			PlayerPrefs.DeleteAll();
		}

		private static Player NewPlayer(long id, long origin)
		{
			return new Player { id = id, playerOriginId = origin, level = 1, lineupTypes = new List<LineupType>() };
		}

		/// <summary>
		/// The footer's lineup button in the Lobby: the saved lineup is read, then the Lineup scene's view shows it.
		/// Returns the view's lineup panel.
		/// </summary>
		private LineupView_Lineup OpenLineup(string saved, LineupType type = Star)
		{
			server.Register("POST", "/api/lineup/" + type + "?action=read", 200, "{\"rst\":{\"lineup\":" + saved + "},\"snc\":[]}");
			OpenScene("Lobby");
			LineupView.ShowLineup(type);
			Assert.True(EngineLoop.RunUntil(() => UIManager.Instance.CurrentView is LineupView));
			return Get<LineupView_Lineup>(UIManager.Instance.View<LineupView>(), "lineupState");
		}

		private static void Tap(Component layer, string path)
		{
			layer.transform.Find(path).gameObject.SendMessage("OnClick");
		}

		// EDIT_LINEUP ------------------------------------------------------------------------

		[Fact]
		public void EditLineup_TappedStarterAndBenchCardsSwapAndTheSwapIsSavedWithPostModifyLineup()
		{
			// the slots that the view's prefab holds before Awake, one a lineup order, named as the view looks them up
			CommonData.players.Add(NewPlayer(5, 101143));
			string saved = Lineup4.Replace("]}", "," + Slot(5, 101143, "BP", "BENCH_1") + "],\"lss\":[{\"scd\":1,\"epi\":[1,5],\"cdt\":3,\"apl\":false}]}");
			var panel = OpenLineup(saved);
			var holder = UIManager.Instance.View<LineupView>().LineupDataHolder;

			// every order without a player becomes an empty slot
			Assert.Equal(Enum.GetValues(typeof(LineupOrder)).Length, holder.Builder.lineupPlayers.Count);
			Assert.False(holder.IsDirty);

			// the shortstop's card, its position change, then the bench card: the two trade slots
			const string players = "UI Root/View/LineupView/lineupState/Fielder/Players/";
			JobTest.Tap(players + "Starter/SS/Player");
			JobTest.Tap("UI Root/Popup/LineupPlayerInfoPopup/Info/ChangePositionBtn");
			JobTest.Tap(players + "Bench/BENCH_1/Player");
			Press(UIManager.Instance.Popup<CompareLineupPlayerPopup>(), PopupResults.OK);
			Assert.True(holder.IsDirty);
			Assert.Equal(5L, holder.Builder.lineupPlayers.Single(lp => lp.lineupOrder == LineupOrder.BATTER_1).playerId);

			string swapped = saved.Replace("\"pid\":1,", "\"pid\":0,").Replace("\"pid\":5,", "\"pid\":1,").Replace("\"pid\":0,", "\"pid\":5,");
			server.Register("POST", "/api/lineup/STAR_CHALLENGE?action=modify", 200, "{\"rst\":" + swapped + ",\"snc\":[]}");
			Tap(panel, "BottomInfo/SaveBtn");
			Assert.True(EngineLoop.RunUntil(() => !holder.IsDirty));

			var sent = Valvador.LitJson.JsonMapper.ToObject<List<LineupPlayer>>(server.Requests.Single(r => r.PathAndAction.EndsWith("modify")).Body);
			Assert.Equal(LineupOrder.BATTER_1, sent.Find(lp => lp.playerId == 5).lineupOrder);
			Assert.Equal(LineupOrder.BENCH_1, sent.Find(lp => lp.playerId == 1).lineupOrder);
			// the saved reply is the new baseline
			Assert.Equal(LineupOrder.BATTER_1, holder.Lineup.GetLineupPlayer(5L).lineupOrder);

			// the fielders' tip help opens the lineup skill popup, whose A tab lists the lineup's A grade skill
			JobTest.Tap("UI Root/View/LineupView/lineupState/Fielder/Tip/HelpBtn");
			JobTest.Tap("UI Root/Popup/LineupSkillPopup/Info/TabBtn/Tap_A");
			Assert.Equal("クリーンナップ", Active("UI Root/Popup/LineupSkillPopup/Info/SkillList/Scroll/Data/ItemPrefab-0/Name").GetComponent<UILabel>().text);
		}

		[Fact]
		public void LineupInfo_AnotherTeamsLineupIsBuiltFromTheReplyPlayersWithItsAiBuff()
		{
			server.Register("POST", "/api/info/teams/9/lineup/STAR_CHALLENGE?action=read", 200, "{\"rst\":{\"team\":{\"uid\":9,\"ptm\":1}," +
				"\"lineup\":" + Lineup4 + ",\"aiTeamBuff\":500,\"players\":[{\"id\":2,\"poi\":101200,\"lvl\":3,\"lts\":[1]}]},\"snc\":[]}");
			var ui = OpenScene("Lobby");
			var popup = ui.Popup<LineupInfoPopup>();
			Assert.True(EngineLoop.RunUntil(() => ui.CurrentView is LobbyView));

			// a team of a mode's list, as the star challenge opens its AI opponent of round 3
			popup.Open(9, true, Star, 3);
			Assert.True(EngineLoop.RunUntil(() => popup.gameObject.activeSelf));

			Assert.Equal("{\"ait\":true,\"rud\":3}", server.Requests.Single(r => r.PathAndAction.StartsWith("/api/info/teams/9")).Body);
			// only the reply's own player counts
			var builder = popup.LineupDataHolder.Builder;
			Assert.Null(builder.GetPlayer(1));
			Assert.Equal(3, builder.GetPlayer(2).level);
			// two levels add 2 * 5 PP to the RF's 760
			Assert.Equal(770 + 500, builder.GetTeamPower().Total);
		}

		// AUTO_LINEUP ------------------------------------------------------------------------

		[Fact]
		public void AutoLineup_CheckedLineupBecomesTheBuilderWithItsLineupSkillsWorkedOut()
		{
			server.Register("POST", "/api/lineup/STAR_CHALLENGE/PREFERED_TEAM?action=autoLineupCheck", 200, "{\"rst\":" + Lineup4 + ",\"snc\":[]}");
			var panel = OpenLineup("{\"lut\":1,\"lps\":[]}");
			var holder = UIManager.Instance.View<LineupView>().LineupDataHolder;

			// the menu's auto lineup, then OK on the auto lineup popup with its second style (one name a style, in the
			// enum's order, picked from its list)
			Tap(panel, "BottomInfo/LineupMenuBtn");
			Tap(UIManager.Instance.Popup<LineupMenuPopup>(), "AutoLineupBtn");
			var auto = UIManager.Instance.Popup<AutoLineupPopup>();
			Assert.True(auto.gameObject.activeSelf);
			var styles = auto.transform.Find("Info/PopupList").GetComponent<UIPopupList>();
			Assert.Equal(new[] { "PLAYER_POWER", "PREFERED_TEAM" }, styles.items);
			styles.value = styles.items[1];
			// its OK button, which NGUIPopup binds by name (a child the code never looks up), tapped
			Press(auto, PopupResults.OK);
			Assert.True(EngineLoop.RunUntil(() => holder.IsDirty));

			// skill 2 (four players aged 20 to 30) applies, skill 1 (SS_RARE or U_RARE) does not
			var skills = holder.Builder.skills.OrderBy(s => s.skillCode).ToList();
			Assert.Equal(new[] { 1, 2 }, skills.Select(s => s.skillCode));
			Assert.Equal(new[] { false, true }, skills.Select(s => s.apply));
			// one applied B skill is below the count that adds TP: the players' PP alone
			Assert.Equal(0, holder.Builder.LineupSkillTeamPower);
			Assert.Equal(1110 + 760 + 1200 + 860, holder.TeamPower);
			Assert.True(holder.IsDirty);
		}

		// TEAM_TACTICS -----------------------------------------------------------------------

		[Fact]
		public void TeamTactics_ThePopupShowsTheTacticOfTheReplyAndSaveSendsTheMovedSlider()
		{
			server.Register("GET", "/api/team/tactic/STAR_CHALLENGE", 200, "{\"stl\":5,\"run\":4,\"bnt\":1,\"har\":2,\"spc\":3,\"clc\":3,\"pht\":2,\"prn\":2}");
			var panel = OpenLineup(Lineup4);
			var team = CommonData.team;

			// the lineup's team policy button opens the popup on the lineup's type; its sliders (one step a tactic
			// value, 0 to maxStep 9) show the reply's tactic
			Tap(panel, "BottomInfo/TeamPolicyBtn");
			var popup = UIManager.Instance.Popup<TeamOperationPopup>();
			Assert.True(EngineLoop.RunUntil(() => server.Requests.Count > 1 && !popup.Loading));
			var steal = popup.transform.Find("Info/Steal/Controll").GetComponent<UISlider>();
			Assert.Equal(5f / 9f, steal.value, 4);
			Assert.Equal(4f / 9f, popup.transform.Find("Info/Running/Controll").GetComponent<UISlider>().value, 4);

			// the user moves the steal slider two steps up, then saves
			steal.value = 7f / 9f;
			JobTest.Tap("UI Root/Popup/TeamOperationPopup/Info/SaveBtn");
			Assert.True(EngineLoop.RunUntil(() => server.Requests.Any(r => r.Method == "PUT") && !popup.Loading));

			var put = Valvador.LitJson.JsonMapper.ToObject<Tactic>(server.Requests.Single(r => r.Method == "PUT").Body);
			Assert.Equal(new[] { 7, 4, 1, 2, 3, 3, 2, 2 }, new[] { put.steal, put.running, put.bunt, put.hitAndRun, put.startingPitcherChnge, put.closerChange, put.pinchHitter, put.pinchRunner });
			Assert.Same(team, CommonData.team);
			Assert.Equal("Tigers", CommonData.team.name);
		}

		// PLAYER_LOCKER ----------------------------------------------------------------------

		/// <summary>The Lobby scene with its lobby shown.</summary>
		private static NPBUIManager OpenLobbyScene()
		{
			var ui = OpenScene("Lobby");
			Assert.True(EngineLoop.RunUntil(() => ui.CurrentView is LobbyView));
			return ui;
		}

		[Fact]
		public void PlayerLocker_TheLockerSortsNewPlayersFirst()
		{
			// the locker's last visit saw players 1 to 3; player 3 is in a lineup
			PlayerPrefs.SetString("CurrentPlayers_auth1", "[1,2,3]");
			CommonData.players[2].lineupTypes.Add(Star);
			CommonData.user.promoteGuideData = new PromoteGuide { storedExp = true };
			server.Register("POST", "/api/players/storebox/summary?action=read", 200, "{\"rst\":{\"npl\":0},\"snc\":[]}");
			var ui = OpenLobbyScene();

			// the growth hub's locker row
			ui.GoToPlayerManagement();
			Tap(ui.View<PlayerManagementView>(), "List/Scroll/Table/Locker");
			Assert.True(EngineLoop.RunUntil(() => ui.CurrentView is PlayerLockerView));

			// new first, then playing, then higher grade
			Assert.Equal(new long[] { 4, 3, 1, 2 }, CommonData.players.Select(p => p.id));
		}

		// PLAYER_DETAIL ----------------------------------------------------------------------

		[Fact]
		public void PlayerDetail_RecordOfTheOriginAndUnlockReplyReachTheCard()
		{
			server.Register("GET", "/api/playerOrigins/record/101143", 200, "{\"g\":120,\"avg\":0.301,\"hr\":24}");
			CommonData.players[0].locked = true;
			server.Register("POST", "/api/players?action=unlock", 200, "{\"rst\":null,\"snc\":[{\"pth\":\"players/1\",\"mtd\":0,\"val\":" +
				"{\"id\":1,\"poi\":101143,\"lvl\":1,\"lck\":false,\"lts\":[],\"mlb\":[{\"aml\":5,\"apy\":true},{\"aml\":10,\"apy\":false}]}}]}");
			var card = OpenLobbyScene().Popup<PlayerBigCardPopup>();

			// a tap on the player's card, then on its lock button
			card.Open(CommonData.FindPlayer(1));
			Assert.True(EngineLoop.RunUntil(() => Get<PlayerRecord>(card, "playerRecord")?.game > 0));
			Tap(card, "TopInfo/LockBtn");
			Assert.True(EngineLoop.RunUntil(() => !CommonData.FindPlayer(1).locked));

			var record = Get<PlayerRecord>(card, "playerRecord");
			Assert.Equal(120, record.game);
			Assert.Equal(0.301, record.battingAverage);
			Assert.Equal("[1]", server.Requests.Single(r => r.PathAndAction.EndsWith("unlock")).Body);
			// PlayerLevelExpandMissionPopup: the applied missions over all of them
			var player = CommonData.FindPlayer(1);
			Assert.Equal(5, player.GetCurrentExtendMaxLevel());
			Assert.Equal(15, player.GetTotalExtendMaxLevel());
		}

		// PLAYER_ALBUM -----------------------------------------------------------------------

		[Fact]
		public void PlayerAlbum_AcquiredOriginsArriveAndTheAlbumFilterAndSortPickTheCards()
		{
			server.Register("GET", "/api/players/origin/history", 200, "[101301,200310,101143]");

			var album = OpenLobbyScene().Popup<PlayerAlbumPopup>();

			// the menu's album
			PlayerAlbumPopup.Open();
			Assert.True(EngineLoop.RunUntil(() => album.gameObject.activeSelf));

			Assert.Equal(new long[] { 101301, 200310, 101143 }, Get<List<long>>(album, "acquirePlayerOriginIds"));
			// the history path is no player key: the players stay as they are
			Assert.Equal(4, CommonData.players.Count);
			// the album starts at the current season (2019 S1) and the first team (Seibu): its shipped cards,
			// higher grade first, the one not acquired under a cover
			var list = album.transform.Find("Info/PlayerList/Scroll/Data");
			Assert.Equal(new long[] { 101301, 200310, 101302 }, ((List<PlayerOrigin>)list.GetComponent<DataHolder>().Data).Select(o => o.playerOriginId));
			Assert.Equal(new[] { false, false, true }, Enumerable.Range(0, 3).Select(i => list.Find("ItemPrefab-" + i + "/Info/Cover").gameObject.activeSelf));
			var filter = new PlayerFilter_Album(PlayerFilterType.All);
			// a position matches on the sub position too (the CL's RP)
			filter.seasons[0] = Season.Y2020_S1;
			filter.positions.Add(Position.RP);
			var shown = CommonData.playerOrigins.Values.Where(filter.Matches).ToList();
			Assert.Equal(new long[] { 200300 }, shown.Select(o => o.playerOriginId));
			filter.positions.Clear();
			shown = CommonData.playerOrigins.Values.Where(filter.Matches).ToList();
			// the album's default sort: higher grade first
			shown.Sort(new PlayerSortOption());
			Assert.Equal(new long[] { 200253, 101143, 200300, 101200 }, shown.Select(o => o.playerOriginId));
		}

		// Rules the lineup screens rest on -----------------------------------------------------

		[Fact]
		public void RankingLineup_PenalizesTheMissingGradeUntilASubstituteMeetsTheCondition()
		{
			// four players of S_RARE or above wanted, or a 20% debuff
			OpenLineup(Lineup4.Replace("\"lut\":1", "\"lut\":4,\"ldp\":0.2,\"cls\":[{\"cte\":1,\"cv1\":3,\"cv2\":4}]"), LineupType.COMPETITION_RANKING);
			var holder = UIManager.Instance.View<LineupView>().LineupDataHolder;
			var builder = holder.Builder;

			// three of the four are: the RARE one carries the penalty
			Assert.False(builder.IsMatch_CompetitionLineupCondition());
			Assert.Equal(new long[] { 2 }, builder.lineupPlayers.FindAll(lp => lp.penalty).Select(lp => lp.playerId));
			Assert.Equal(0.2f, builder.GetTeamPower().lineupDebuffPercent);

			// LineupView_Substitution puts an SS_RARE from the inventory in the RARE one's place
			var substitute = NewPlayer(5, 101143);
			CommonData.players.Add(substitute);
			builder.SubstitutePlayer(builder.GetLineupPlayer(2L), substitute);

			Assert.True(builder.IsMatch_CompetitionLineupCondition());
			Assert.DoesNotContain(builder.lineupPlayers, lp => lp.penalty);
			Assert.Equal(0f, builder.GetTeamPower().lineupDebuffPercent);
			Assert.Null(builder.GetPlayer(2));
			Assert.Equal(LineupPosition.RF, builder.GetLineupPlayer(5L).lineupPosition);
			Assert.True(holder.IsDirty);
		}

		[Fact]
		public void ReleasedLineupPlayer_LeavesItsSlotEmptyWhenTheHolderRefreshes()
		{
			server.Register("POST", "/api/players?action=release", 200, "{\"rst\":null,\"snc\":[{\"pth\":\"players/2\",\"mtd\":1}]}");
			OpenLineup(Lineup4);
			var holder = UIManager.Instance.View<LineupView>().LineupDataHolder;

			// the locker releases player 2 while the lineup screen is open: its sync reaches the lineup panel
			Finish(HttpApi.PostPlayerRelease(new long[] { 2 }));
			EngineLoop.Step();

			Assert.Null(CommonData.FindPlayer(2));
			Assert.Equal(0L, holder.Builder.GetLineupPlayer(LineupPosition.RF).playerId);
			Assert.Equal(1110 + 1200 + 860, holder.TeamPower);
			Assert.True(holder.IsDirty);
		}
	}
}
