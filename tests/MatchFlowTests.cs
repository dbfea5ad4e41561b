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
	/// Match flow and the star challenge (issue 10): each screen opened in its scene as the program
	/// opens it, its game start, tactic and game-end exchanges over the game server stand-in, and the
	/// rules it computes.
	/// </summary>
	public class MatchFlowTests : JobTest
	{
		public MatchFlowTests()
		{
			SingletonMonoBehaviour<TextAssetLoader>.Instance.LoadGameData();
			CommonData.playerOrigins = JsonUtility.FromJson<PlayerOriginContainer>(Resources.Load<TextAsset>("PlayerOrigin/playerorigin").text)
				.playerOrigins.ToDictionary(p => p.playerOriginId);
			CommonData.user = new User { id = 1, authId = "a1", ball = 5, tutorialStep = TutorialStep.FINISH };
			CommonData.team = new Team { userId = 1, level = 4 };
		}

		public override void Dispose()
		{
			base.Dispose();
			PlayerPrefs.DeleteAll();
			CommonData.gameData = null;
			CommonData.playerOrigins = null;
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

		// Away is the user (1): batter 101, starter 110. Home (2): catcher 201, starter 210.
		private const string Lineups = "\"atm\":{\"uid\":1,\"ptm\":1},\"htm\":{\"uid\":2,\"ptm\":2}," +
			"\"alu\":{\"stp\":\"START_1\",\"pls\":[{\"pid\":101,\"lvl\":1,\"lod\":\"BATTER_1\",\"lps\":\"CF\"},{\"pid\":110,\"lvl\":1,\"lod\":\"START_1\",\"lps\":\"SP\"}]}," +
			"\"hlu\":{\"stp\":\"START_1\",\"pls\":[{\"pid\":201,\"lvl\":1,\"lod\":\"BATTER_1\",\"lps\":\"C\"},{\"pid\":210,\"lvl\":1,\"lod\":\"START_1\",\"lps\":\"SP\"}]}";

		private static string State(int inning, string half, int awayRuns)
		{
			return "{\"i\":" + inning + ",\"t\":\"" + half + "\",\"n\":1,\"o\":0,\"r\":[0,0,0],\"b\":[1,1],\"s\":[" + awayRuns + ",0]}";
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
			// The match loop stops at the 2D field (Ingame2D's players are prefab content): the test takes
			// its steps to the plate appearance that waits for the user's tactic, and its interruption.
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
