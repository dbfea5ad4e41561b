using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using BRIDEREN;
using UnityEngine;
using Valvador;
using Valvador.LitJson;
using Xunit;

namespace Tests
{
	/// <summary>
	/// Match flow and the star challenge: each screen opened in its scene as the program
	/// opens it, its game start, tactic and game-end exchanges over the game server stand-in, and the
	/// rules it computes.
	/// </summary>
	public class MatchFlowTests : JobTest
	{
		public MatchFlowTests()
		{
			SingletonMonoBehaviour<TextAssetLoader>.Instance.LoadGameData();
			LoadShippedOrigins();
			CommonData.user = new User { id = 1, authId = "a1", ball = 5, tutorialStep = TutorialStep.FINISH };
			CommonData.team = new Team { userId = 1, level = 4 };
		}

		public override void Dispose()
		{
			base.Dispose();
			PlayerPrefs.DeleteAll();
		}

		/// <summary>
		/// Opens the match as LoadingView does once its cover is up: LoadLevel of the Ingame scene with the
		/// game's view and parameter.
		/// </summary>
		private static GamePlayView Play(GameStartDataParam param)
		{
			param.viewName = nameof(GamePlayView);
			OpenScene("Ingame").LoadLevel("Ingame", param.viewName, param);
			Assert.True(EngineLoop.RunUntil(() => UIManager.Instance.CurrentView is GamePlayView));
			return UIManager.Instance.View<GamePlayView>();
		}

		/// <summary>The click that UICamera delivers to the object at the path under the layer.</summary>
		private static void Tap(Component layer, string path)
		{
			layer.transform.Find(path).gameObject.SendMessage("OnClick");
		}

		/// <summary>A team's lineup: nine batters from the id first at the given positions, and its starter (first + 9).</summary>
		private static string Lineup(int first, params string[] positions)
		{
			return "{\"stp\":\"START_1\",\"pls\":[" + string.Concat(positions.Select((p, i) => "{\"pid\":" + (first + i) + ",\"poi\":101143,\"lvl\":1,\"lod\":\"BATTER_" + (i + 1) + "\",\"lps\":\"" + p + "\"},")) +
				"{\"pid\":" + (first + 9) + ",\"poi\":200253,\"lvl\":1,\"lod\":\"START_1\",\"lps\":\"SP\"}]}";
		}

		// Away is the user (1): batters 101-109 (101 leads off), starter 110. Home (2): catcher 201, short 205,
		// centre 207, starter 210.
		private static readonly string Lineups = "\"atm\":{\"uid\":1,\"ptm\":1},\"htm\":{\"uid\":2,\"ptm\":2}," +
			"\"alu\":" + Lineup(101, "CF", "LF", "RF", "C", "B1", "B2", "B3", "SS", "DH") + ",\"hlu\":" + Lineup(201, "C", "B1", "B2", "B3", "SS", "LF", "CF", "RF", "DH");

		/// <summary>The state before the inning half's plate appearance number; runners by batting order.</summary>
		private static string State(int inning, string half, int awayRuns, int number = 1, int outs = 0, string runners = "[0,0,0]")
		{
			return "{\"i\":" + inning + ",\"t\":\"" + half + "\",\"n\":" + number + ",\"o\":" + outs + ",\"r\":" + runners + ",\"b\":[" + number + ",1],\"s\":[" + awayRuns + ",0]}";
		}

		private static string Pa(string state, string code, long batter, long pitcher, string rest = "}")
		{
			return "{\"s\":" + state + ",\"r\":{\"c\":\"" + code + "\",\"p\":{\"pid\":" + pitcher + ",\"p\":3},\"b\":{\"pid\":" + batter + "}" + rest + "}";
		}

		/// <summary>The user's batter homers off 210 in the given half: 110 wins, 210 loses.</summary>
		private static string HomeRun(int inning)
		{
			return Pa(State(inning, "AWAY", 0), "HR", 101, 210, ",\"r\":[{\"pid\":101,\"p\":1,\"ab\":[\"H\",\"H\",\"H\",\"H\"],\"r\":true,\"rbi\":true}]," +
				"\"a\":[{\"pid\":210,\"ra\":1,\"er\":1}]},\"pdr\":{\"w\":110,\"l\":210}");
		}

		private static string Out(int inning)
		{
			return Pa(State(inning, "AWAY", 0), "SO", 101, 210, ",\"f\":[{\"pid\":201,\"pos\":\"C\",\"po\":1}]}");
		}

		private static string Game(params string[] pas)
		{
			return "{" + Lineups + ",\"pas\":[" + string.Join(",", pas) + "]}";
		}

		// ---- PLAY_MATCH ----

		/// <summary>
		/// The mode select's star challenge, as a user taps it against the server's data: a stage's game goes
		/// through LoadingView, whose cover's clip ends, into the Ingame scene, where the game of the start reply
		/// is played on the board to its end, and the result view shows its score.
		/// </summary>
		[Fact]
		public void PlayMatch_AGameFromTheModeSelectGoesThroughTheLoadingCoverToItsResult()
		{
			var bridge = OpenLobby().View<GameModeBridgeView>();
			// A user who has seen the star challenge's first lesson.
			PlayerPrefs.SetInt("Tutorial_SC_Begin_" + CommonData.user.authId, 1);
			Tap("UI Root/Footer/CommonButtons/Widget/GameMode");
			// The modes take taps once their lock checks are done.
			Assert.True(EngineLoop.RunUntil(() => Get<bool>(bridge, "bShowUnLockEnd_NB") && Get<bool>(bridge, "bShowUnLockEnd_OF")));
			Tap("UI Root/View/GameModeBridgeView/List/Scroll/Data/StarChallenge");
			Tap("UI Root/View/StarChallengeView/stageView/StageMap/ScrollView/Bridge/Round1/0/Emblem");
			Tap("UI Root/View/StarChallengeView/gameView/List/Scroll/Data/item_1/BG");
			Tap("UI Root/View/GameReadyView/GameStartBtn");

			Assert.True(EngineLoop.RunUntil(() => UIManager.Instance != null && UIManager.Instance.CurrentView is LoadingView));
			var cover = Get<ChangeCoverAppear>(UIManager.Instance.CurrentView, "changeCoverAppear");
			Assert.True(EngineLoop.RunUntil(() => UIManager.Instance != null && UIManager.Instance.CurrentView is GamePlayView));
			var state = Get<IngameState>(UIManager.Instance.CurrentView, "ingameState");
			Assert.True(EngineLoop.RunUntil(() => UIManager.Instance.CurrentView is GameResultView));

			Assert.True(cover.AnimationEnd);
			Assert.True(state.IsEndOfGame);
			Assert.Equal(new[] { "/api/starchallenge/games/102?action=start", "/api/starchallenge/games/102?action=end" },
				server.Requests.Select(r => r.PathAndAction).Where(p => p.Contains("/games/")));
			var result = UIManager.Instance.View<GameResultView>();
			Assert.True(Get<bool?>(result, "bMyWin"));
			Assert.Equal("2", result.transform.Find("scoreBoard/InningInfo/R/Away/Score").GetComponent<UILabel>().text);
			Assert.Equal("0", result.transform.Find("scoreBoard/InningInfo/R/Home/Score").GetComponent<UILabel>().text);
		}

		/// <summary>A ball batted off 210 to the fielder, at a direction, angle and speed.</summary>
		private static string Batted(string state, string code, long batter, string fielder, string ball, string rest)
		{
			return "{\"s\":" + state + ",\"r\":{\"c\":\"" + code + "\",\"p\":{\"pid\":210,\"p\":3},\"b\":{\"pid\":" + batter + ",\"s\":\"NORMAL\",\"f\":\"" + fielder +
				"\",\"b\":" + ball + "}," + rest + "}}";
		}

		/// <summary>
		/// The 2D board as the match plays it: a grounder to short, whose fielder is where the ball
		/// stops, a walk, and a drive off the centre-field fence, which the centre fielder runs down and throws
		/// home from, where the runner from first is tagged out; every fielder stays on the field.
		/// </summary>
		[Fact]
		public void PlayMatch_TheBoardsFieldersReachTheBallAndTheThrowHomeFromTheFenceTagsTheRunner()
		{
			// A user who has seen the star challenge's lessons.
			foreach (var lesson in new[] { "Begin", "Tactic", "SpecialTactic" })
				PlayerPrefs.SetInt("Tutorial_SC_" + lesson + "_a1", 1);
			var play = Play(new GameStartDataParam
			{
				gameId = 77, type = LeagueType.StarChallenge, playType = GamePlayingType.Playing,
				simpleIngame = JsonMapper.ToObject<SimpleIngame>(Game(
					Batted(State(1, "AWAY", 0), "GO", 101, "SS", "{\"dir\":-20,\"ang\":-8,\"spd\":120}",
						"\"f\":[{\"pid\":205,\"pos\":\"SS\",\"act\":\"TH\",\"b\":1,\"a\":1},{\"pid\":202,\"pos\":\"B1\",\"act\":\"FP\",\"b\":1,\"po\":1}]," +
						"\"r\":[{\"pid\":101,\"p\":4,\"ab\":[\"AO\"]}]"),
					Pa(State(1, "AWAY", 0, 2, 1), "BB", 102, 210, ",\"r\":[{\"pid\":102,\"p\":4,\"ab\":[\"B\"]}]}"),
					Batted(State(1, "AWAY", 0, 3, 1, "[2,0,0]"), "H2", 103, "CF", "{\"dir\":0,\"ang\":25,\"spd\":160}",
						"\"f\":[{\"pid\":207,\"pos\":\"CF\",\"act\":\"TH\",\"b\":4,\"a\":1},{\"pid\":201,\"pos\":\"C\",\"act\":\"AO\",\"b\":4,\"po\":1}]," +
						"\"r\":[{\"pid\":103,\"p\":4,\"ab\":[\"H\",\"H\"]},{\"pid\":102,\"p\":1,\"ab\":[\"N\",\"H\",\"H\",\"XBO\"]}]")))
			});
			var board = Get<Ingame2D>(play, "ingame2D");
			var ball = board.Ball;
			var onField = true;
			// Frames until the batted ball has stopped, each fielder checked at every frame.
			Func<bool> stopped = () =>
			{
				onField &= Enum.GetValues(typeof(IngamePosition)).Cast<IngamePosition>().Select(board.GetFielder).Where(f => f != null)
					.All(f => float.IsFinite(f.Position.x) && float.IsFinite(f.Position.z));
				return board.IsBatted && Get<object>(ball, "path") == null;
			};

			Assert.True(EngineLoop.RunUntil(stopped));
			Vector3 fielded = board.GetFielder(IngamePosition.SS).Position;
			Assert.True(Vector3.Distance(fielded, ball.Position) < 0.1f, fielded + " " + ball.Position);
			Assert.NotEqual(board.GetFielder(IngamePosition.SS).InitialPosition, fielded);
			// The drive comes off the fence; the centre fielder runs it down and throws home, and the cut-in at home
			// shows the runner from first tagged out there.
			var home = Get<Transform>(board, "cutInRoot").Find("Pre4/Image").GetComponent<UISprite>();
			Assert.True(EngineLoop.RunUntil(() => stopped() && !string.IsNullOrEmpty(home.spriteName)));
			Assert.Equal("ingameIMAGE_basehome_TagOut", home.spriteName);
			Vector3 thrown = board.GetFielder(IngamePosition.CF).Position;
			Assert.True(Vector3.Distance(thrown, ball.Position) < 0.1f, thrown + " " + ball.Position);
			Assert.InRange(thrown.magnitude, 100f, 123f);
			Assert.True(onField);
		}

		[Fact]
		public void PlayMatch_TacticPostIsSignedAndItsReplyIsPlayedByTheInterruption()
		{
			string walk = Pa(State(1, "AWAY", 0), "BB", 101, 210, ",\"r\":[{\"pid\":101,\"p\":1,\"ab\":[\"B\"]}]}");
			// A user who has seen the star challenge tactic lessons.
			PlayerPrefs.SetInt("Tutorial_SC_Tactic_a1", 1);
			PlayerPrefs.SetInt("Tutorial_SC_SpecialTactic_a1", 1);
			var play = Play(new GameStartDataParam
			{
				gameId = 77, type = LeagueType.StarChallenge, playType = GamePlayingType.Playing,
				simpleIngame = JsonMapper.ToObject<SimpleIngame>("{" + Lineups + ",\"pas\":[" + Out(1) + "],\"pst\":" + State(1, "AWAY", 0) + "}")
			});
			var interruption = play.GetComponentsInChildren<InterruptionLayer>(true).Single();
			// The match loop waits at the star challenge's first lesson (not seen yet): the test takes its
			// steps to the plate appearance that waits for the user's tactic, and its interruption.
			var state = Get<IngameState>(play, "ingameState");
			state.UpdateCurrentPA();
			state.NextPA();
			Assert.True(state.IsTacticMode);
			server.Register("POST", "/api/starchallenge/games/77/ingame/pas/" + state.NumberOfPA + "?action=tactics", 200, "{\"rst\":[" + walk + "],\"snc\":[]}");
			// The user's pick on the tactic buttons (the list items of the layer's prefab).
			var tactics = new PaTactics { offensiveTactic = OffensiveTactics.POWER, tacticPoint = 2 };
			interruption.WaitForTacticsInput(false, tactics);
			Assert.True(EngineLoop.RunUntil(() => server.Requests.Count > 0 && !interruption.Loading));

			var sent = server.Requests.Single();
			Assert.Equal(tactics.offensiveTactic, JsonMapper.ToObject<PaTactics>(sent.Body).offensiveTactic);
			string signature = HttpApiUtils.SignatureFunction(new HttpRequest("POST", server.BaseUrl + sent.PathAndAction), null, Encoding.UTF8.GetBytes(sent.Body));
			Assert.Equal(signature, sent.Headers[HttpApi.SignatureHeaderName]);
			Assert.Same(tactics, interruption.Tactics);
			Assert.False(state.IsTacticMode);
			Assert.Equal(PaResultCode.BB, state.CurrentPA.result.code);
		}

		// Head to head (both lineups are users'), plays without tactics as the server sends them: the decision popup shows and closes with no error.
		[Fact]
		public void PlayMatch_AHeadToHeadPlayWithoutTacticsShowsItsDecisionPopupWithoutAnError()
		{
			var errors = new List<string>();
			Application.LogCallback logged = (text, stack, type) => { if (type == LogType.Exception) errors.Add(text); };
			Application.logMessageReceived += logged;
			Play(new GameStartDataParam
			{
				gameId = 77, type = LeagueType.RealtimeCommandBattle, playType = GamePlayingType.Playing,
				simpleIngame = JsonMapper.ToObject<SimpleIngame>(Game(Out(1), HomeRun(2)).Replace("{\"stp\"", "{\"usr\":true,\"stp\""))
			});
			var popup = UIManager.Instance.Popup<TacticDecisionPopup>();
			Assert.True(EngineLoop.RunUntil(() => popup.gameObject.activeInHierarchy));
			Assert.True(EngineLoop.RunUntil(() => !popup.gameObject.activeInHierarchy));
			Application.logMessageReceived -= logged;
			Assert.Empty(errors);
		}

		// The pitch view dresses a switch hitter to bat from the side opposite the pitcher's hand.
		[Fact]
		public void PlayMatch_ASwitchHitterBatsLeftHandedAgainstARightHandedPitcher()
		{
			var setting = (BRIDEREN.Ingame.Customize.Setting)typeof(IngameUtils).GetMethod("ToCustomizeSetting", BindingFlags.Static | BindingFlags.NonPublic)
				.Invoke(null, new object[] { new PlayerOrigin { hitHand = HitHand.SWITCH }, BRIDEREN.Ingame.CustomizeCharacterType.BATTER, PitchHand.RIGHT });
			Assert.Equal(BRIDEREN.Ingame.HandType.LEFT, setting.handType);
		}

		// ---- STAR_CHALLENGE ----

		private static string Summary(long id, int round, bool ended)
		{
			return "{\"gid\":" + id + ",\"rud\":" + round + ",\"edg\":" + (ended ? "true" : "false") + ",\"aid\":1,\"asc\":3,\"hsc\":1,\"wnt\":1,\"oso\":200253}";
		}

		[Fact]
		public void StarChallenge_AnOpenGameGoesThroughTheReadyScreenToAnInstantResult()
		{
			server.Register("GET", "/api/starchallenge/gameoverview/12", 200, "{\"atm\":{\"uid\":1,\"ptm\":1},\"htm\":{\"uid\":2,\"ptm\":2},\"bcs\":2,\"gcc\":1,\"mev\":[]}");
			server.Register("POST", "/api/starchallenge/games/12?action=start", 200, "{\"rst\":" + Game(Out(1), HomeRun(2)) + ",\"snc\":[]}");
			server.Register("POST", "/api/starchallenge/games/12?action=end", 200,
				"{\"rst\":{\"hpi\":101},\"snc\":[{\"pth\":\"/user/ball\",\"mtd\":0,\"val\":3}]}");
			server.Register("POST", "/api/starchallenge/top/2?action=read", 200, "{\"rst\":{\"top\":{\"lvl\":2,\"stg\":[{\"stn\":2,\"oto\":2,\"opn\":true,\"gsm\":[" +
				Summary(11, 1, true) + "," + Summary(12, 1, false) + "," + Summary(13, 2, false) + "]}]}},\"snc\":[]}");
			var ui = OpenScene("StarChallenge");
			var games = Get<StarChallengeView_Game>(ui.View<StarChallengeView>(), "gameView");

			// Level 2's stage 2 opens on its games; the first game not ended is the current one, and a
			// game of a later round stays locked.
			ui.View<StarChallengeView>().Show(2, 2);
			Assert.True(EngineLoop.RunUntil(() => games.gameObject.activeInHierarchy && !ui.View<StarChallengeView>().Loading));
			Tap(games, "List/Scroll/Data/item_2/BG");
			Assert.DoesNotContain(server.Requests, r => r.PathAndAction.Contains("gameoverview"));
			Tap(games, "List/Scroll/Data/item_1/BG");
			Assert.True(EngineLoop.RunUntil(() => ui.CurrentView is GameReadyView));

			var ready = ui.View<GameReadyView>();
			var param = Get<GameStartDataParam>(ready, "startParam");
			Assert.Equal(new object[] { 12L, 2, LeagueType.StarChallenge }, new object[] { param.gameId, param.leagueLevel, param.type });
			// The user turns the instant result on and starts.
			Tap(ready, "FastResultBtn");
			Tap(ready, "GameStartBtn");
			Assert.True(EngineLoop.RunUntil(() => server.Requests.Any(r => r.PathAndAction.EndsWith("end")) && !ready.Loading));

			Assert.Equal("{\"itr\":false,\"ucg\":true}", server.Requests.Single(r => r.PathAndAction.EndsWith("start")).Body);
			Assert.Equal(3, CommonData.user.ball);
			Assert.Equal(GamePlayingType.Result, param.playType);
			Assert.Equal("GameResultView", param.viewName);
		}

		private static string Stage(int number, int star)
		{
			return "{\"stn\":" + number + ",\"oto\":2,\"opn\":" + (number <= 4 ? "true" : "false") + ",\"str\":" + star +
				",\"mst\":3,\"gsm\":[" + Summary(number * 10, 1, true) + "]}";
		}

		[Fact]
		public void StarChallenge_StageTopCountsRoundStarsAndAClaimedRoundRewardIsNoLongerOffered()
		{
			string histories = string.Join(",", new[] { 1, 1, 1, 2, 2, 2 }.Select((round, i) =>
				"{\"rnd\":" + round + ",\"stc\":" + (i % 3 + 1) * 3 + ",\"ior\":false}"));
			server.Register("POST", "/api/starchallenge/top/0?action=read", 200, "{\"rst\":{\"top\":{\"lvl\":2,\"stg\":[" +
				string.Join(",", new[] { 3, 2, 0, 1, 0, 0, 0 }.Select((star, i) => Stage(i + 1, star))) + "],\"rrh\":[" + histories + "]}},\"snc\":[]}");
			server.Register("POST", "/api/starchallenge/reward/round?action=obtain", 200,
				"{\"rst\":{\"rrh\":{\"rnd\":1,\"stc\":3,\"ior\":true},\"rwd\":{\"id\":1,\"amt\":10}},\"snc\":[]}");
			// The scene's view shows the stages of the level the server names.
			var stages = Get<StarChallengeView_Stage>(OpenScene("StarChallenge").View<StarChallengeView>(), "stageView");
			Assert.True(EngineLoop.RunUntil(() => stages.gameObject.activeInHierarchy && Get<StarChallengeTop>(stages, "starChallengeTop") != null));
			Assert.Equal(5, Call(stages, "GetEachStar", 1));
			Assert.Equal(1, Call(stages, "GetEachStar", 2));
			// The title's maximum leaves out the final stage.
			Assert.Equal(18, Call(stages, "GetMaxStarCount"));
			Assert.Equal(true, Call(stages, "IsPossibleObtainRoundReward"));

			// Round 1's reward at 3 stars is offered, the one at 6 is not reached yet.
			Tap(stages, "StageMap/ScrollView/Bridge/Round1/Round/StarRadio2");
			Assert.DoesNotContain(server.Requests, r => r.PathAndAction.Contains("reward"));
			Tap(stages, "StageMap/ScrollView/Bridge/Round1/Round/StarRadio1");
			Assert.True(EngineLoop.RunUntil(() => server.Requests.Any(r => r.PathAndAction.Contains("reward")) && !stages.Loading));

			Assert.Equal("{\"rnd\":1,\"lvl\":2,\"stc\":3}", server.Requests.Single(r => r.PathAndAction.Contains("reward/round")).Body);
			Assert.True(Get<StarChallengeTop>(stages, "starChallengeTop").rewardRoundHistories[0].isObtainReward);
			Assert.Equal(false, Call(stages, "IsPossibleObtainRoundReward"));
		}

		// ---- TUTORIAL (in the match) ----

		[Fact]
		public void Tutorial_IngameTutorialGameIsFastForwardedToTheBottomOfTheEighth()
		{
			server.Register("POST", "/api/user/tutorial/ingame?action=start", 200, "{\"rst\":" +
				Game(Out(1), Pa(State(7, "HOME", 0), "SO", 201, 110), HomeRun(8), Pa(State(8, "HOME", 1), "SO", 201, 110)) + ",\"snc\":[]}");
			var ui = OpenScene("Intro");
			Assert.True(EngineLoop.RunUntil(() => ui.CurrentView is LoginView));

			// A new user's download is complete and the scenario lines are read: the tutorial game is asked for
			// and goes through the loading scene's cover to the match.
			UnityEngine.Object.FindObjectOfType<LoginSceneManager>().StartCoroutine("LoadIngameTutorialData");
			Assert.True(EngineLoop.RunUntil(() => UIManager.Instance != null && UIManager.Instance.CurrentView is GamePlayView));
			var play = UIManager.Instance.View<GamePlayView>();

			Assert.Equal(GamePlayingType.Tutorial, Get<GameStartDataParam>(play, "startParam").playType);
			var state = Get<IngameState>(play, "ingameState");
			Assert.Equal(8, state.Inning);
			Assert.Equal(HomeAway.HOME, state.Offense);
			Assert.Equal(1, state.AwayLineScore.r);
			Assert.False(state.IsEndOfGame);
		}
	}
}
