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
	/// Match flow and the star challenge (issue 10): the screens' game start, tactic and game-end
	/// exchanges over the game server stand-in, and the rules they compute. The screens have no
	/// prefab here, so a test runs the screen's own entry, coroutine or rule method; where the screen
	/// then draws, it fails on its missing widgets, as expected.
	/// </summary>
	public class MatchFlowTests : JobTest
	{
		public MatchFlowTests()
		{
			CommonData.user = new User { id = 1, authId = "a1", ball = 5, tutorialStep = TutorialStep.FINISH };
			CommonData.team = new Team { userId = 1, level = 4 };
		}

		public override void Dispose()
		{
			base.Dispose();
			PlayerPrefs.DeleteAll();
		}

		/// <summary>
		/// A UIManager whose view root holds the given screens, inactive as a scene holds them. They
		/// are placed after the manager's first-view pass, since each test opens its screen itself.
		/// </summary>
		private static UILayer[] Screens(params Type[] types)
		{
			var ui = new GameObject("UI").AddComponent<UIManager>();
			var root = new GameObject("View");
			root.transform.parent = ui.transform;
			EngineLoop.Step();
			return types.Select(t =>
			{
				var go = new GameObject(t.Name);
				go.transform.parent = root.transform;
				go.SetActive(false);
				return (UILayer)go.AddComponent(t);
			}).ToArray();
		}

		// Away is the user (1): batter 101, starter 110. Home (2): catcher 201, starter 210.
		private const string Lineups = "\"atm\":{\"uid\":1},\"htm\":{\"uid\":2}," +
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

		[Fact]
		public void PlayMatch_ResultPlayReplaysTheGamePostsItsEndAndTheResultViewDecidesFromTheReplay()
		{
			server.Register("POST", "/api/starchallenge/games/77?action=end", 200,
				"{\"rst\":{\"hpi\":101},\"snc\":[{\"pth\":\"/team/level\",\"mtd\":0,\"val\":5}]}");
			var screens = Screens(typeof(GamePlayView), typeof(GameResultView));
			var play = (GamePlayView)screens[0];
			var param = new GameStartDataParam
			{
				gameId = 77, type = LeagueType.StarChallenge, playType = GamePlayingType.Result,
				simpleIngame = JsonMapper.ToObject<SimpleIngame>(Game(HomeRun(1)))
			};

			// Show hands the game to IngameState, then fails on the in-match layers of its prefab
			// before it starts the game: the start that follows is its own next line.
			Assert.Throws<NullReferenceException>(() => play.Show(param));
			play.gameObject.SetActive(true);
			Call(play, "StartGame", param.playType);
			Assert.True(EngineLoop.RunUntil(() => !play.Loading));

			Assert.True(Get<IngameState>(play, "ingameState").IsEndOfGame);
			Assert.Equal("/api/starchallenge/games/77?action=end", server.Requests.Single().PathAndAction);
			Assert.Equal(5, CommonData.team.level);
			// GameResultView.ShowView got the replayed state and the reply.
			var result = (GameResultView)screens[1];
			Assert.True(Get<bool?>(result, "bMyWin"));
			Assert.Equal(110, Get<IngamePlayer>(result, "winPitcher").playerId);
			Assert.Equal(210, Get<IngamePlayer>(result, "losePithcer").playerId);
			Assert.Equal(101, Get<IngamePlayer>(result, "mvpPlayer").playerId);
		}

		[Fact]
		public void PlayMatch_TacticPostIsSignedAndItsReplyIsPlayedByTheInterruption()
		{
			string walk = Pa(State(1, "AWAY", 0), "BB", 101, 210, ",\"r\":[{\"pid\":101,\"p\":1,\"ab\":[\"B\"]}]}");
			var screens = Screens(typeof(GamePlayView), typeof(InterruptionLayer));
			var play = (GamePlayView)screens[0];
			var interruption = (InterruptionLayer)screens[1];
			var state = new IngameState();
			state.Initialize(JsonMapper.ToObject<SimpleIngame>("{" + Lineups + ",\"pas\":[" + Out(1) + "],\"pst\":" + State(1, "AWAY", 0) + "}"));
			state.UpdateCurrentPA();
			state.NextPA();
			Assert.True(state.IsTacticMode);
			int paNumber = state.NumberOfPA;
			server.Register("POST", "/api/starchallenge/games/77/ingame/pas/" + paNumber + "?action=tactics", 200, "{\"rst\":[" + walk + "],\"snc\":[]}");
			// What Show and OnFirstShow set up: the screen's state, and its tactic post handed to the layer.
			Set(play, "startParam", new GameStartDataParam { gameId = 77, type = LeagueType.StarChallenge });
			Set(play, "ingameState", state);
			Set(interruption, "ingameState", state);
			interruption.PostTactics = (Func<PaTactics, HttpRequest>)play.GetType().GetMethod("PostTactics", Members)
				.CreateDelegate(typeof(Func<PaTactics, HttpRequest>), play);
			// A user who has seen the star challenge tactic lessons.
			PlayerPrefs.SetInt("Tutorial_SC_Tactic_a1", 1);
			PlayerPrefs.SetInt("Tutorial_SC_SpecialTactic_a1", 1);
			GamePlayViewTutorial.LoadPrefs();
			var tactics = new PaTactics { offensiveTactic = OffensiveTactics.POWER, tacticPoint = 2 };

			interruption.gameObject.SetActive(true);
			interruption.WaitForTacticsInput(false, tactics);
			Assert.True(EngineLoop.RunUntil(() => !interruption.Loading));

			var sent = server.Requests.Single();
			Assert.Equal("POST", sent.Method);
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
			return "{\"gid\":" + id + ",\"rud\":" + round + ",\"edg\":" + (ended ? "true" : "false") + ",\"aid\":1,\"asc\":3,\"hsc\":1}";
		}

		[Fact]
		public void StarChallenge_AnOpenGameGoesThroughTheReadyScreenToAnInstantResult()
		{
			server.Register("GET", "/api/starchallenge/gameoverview/12", 200, "{\"atm\":{\"uid\":1},\"htm\":{\"uid\":2},\"bcs\":2,\"gcc\":1}");
			server.Register("POST", "/api/starchallenge/games/12?action=start", 200, "{\"rst\":" + Game(Out(1), HomeRun(2)) + ",\"snc\":[]}");
			server.Register("POST", "/api/starchallenge/games/12?action=end", 200,
				"{\"rst\":{\"hpi\":101},\"snc\":[{\"pth\":\"/user/ball\",\"mtd\":0,\"val\":3}]}");
			var screens = Screens(typeof(StarChallengeView_Game), typeof(GameReadyView), typeof(GameResultView));
			var games = (StarChallengeView_Game)screens[0];
			var ready = (GameReadyView)screens[1];
			var stage = JsonMapper.ToObject<StarChallengeStage>("{\"stn\":2,\"opn\":true,\"gsm\":[" +
				Summary(11, 1, true) + "," + Summary(12, 1, false) + "," + Summary(13, 2, false) + "]}");

			// Show takes the first game not ended as the current one, then fails on the list items of its prefab.
			Assert.Throws<NullReferenceException>(() => games.Show(2, null, stage));
			Call(games, "OnClick_Game", 2);
			Assert.Empty(server.Requests);
			Call(games, "OnClick_Game", 1);
			Assert.True(EngineLoop.RunUntil(() => !games.Loading));

			var param = Get<GameStartDataParam>(ready, "startParam");
			Assert.Equal(new object[] { 12L, 2, LeagueType.StarChallenge }, new object[] { param.gameId, param.leagueLevel, param.type });
			Assert.Equal(2, Get<GameOverview>(ready, "overview").ballCost);
			// The player turned the instant result on (its toggle's widgets come from the prefab).
			Set(ready, "useCompleteGame", true);
			ready.gameObject.SetActive(true);
			Call(ready, "OnClick_GameStartBtn");
			Assert.True(EngineLoop.RunUntil(() => !ready.Loading));

			Assert.Equal("{\"itr\":false,\"ucg\":true}", server.Requests.Single(r => r.PathAndAction.EndsWith("start")).Body);
			Assert.Equal(3, CommonData.user.ball);
			Assert.Equal(GamePlayingType.Result, param.playType);
			Assert.Equal("GameResultView", param.viewName);
			// What the loading scene hands to GameResultView.Show: the game and the end reply.
			var result = (GameResultView)screens[2];
			Assert.Throws<NullReferenceException>(() => result.Show(param));
			Assert.True(Get<bool?>(result, "bMyWin"));
			Assert.Equal(101, Get<IngamePlayer>(result, "mvpPlayer").playerId);
		}

		private static string Stage(int number, int star)
		{
			return "{\"stn\":" + number + ",\"opn\":" + (number <= 4 ? "true" : "false") + ",\"str\":" + star +
				",\"mst\":3,\"gsm\":[" + Summary(number * 10, 1, true) + "]}";
		}

		[Fact]
		public void StarChallenge_StageTopCountsRoundStarsAndAClaimedRoundRewardIsNoLongerOffered()
		{
			string histories = string.Join(",", new[] { 1, 1, 1, 2, 2, 2 }.Select((round, i) =>
				"{\"rnd\":" + round + ",\"stc\":" + (i % 3 + 1) * 3 + ",\"ior\":false}"));
			server.Register("POST", "/api/starchallenge/top/2?action=read", 200, "{\"rst\":{\"top\":{\"lvl\":2,\"lps\":4,\"stg\":[" +
				string.Join(",", new[] { 3, 2, 0, 1, 0, 0, 0 }.Select((star, i) => Stage(i + 1, star))) + "],\"rrh\":[" + histories + "]}},\"snc\":[]}");
			server.Register("POST", "/api/starchallenge/reward/round?action=obtain", 200,
				"{\"rst\":{\"rrh\":{\"rnd\":1,\"stc\":3,\"ior\":true},\"rwd\":{\"id\":1,\"amt\":10}},\"snc\":[]}");
			var stages = (StarChallengeView_Stage)Screens(typeof(StarChallengeView_Stage))[0];

			Run(stages, "GetStarChallengeTop", 2);

			Assert.Equal(5, Call(stages, "GetEachStar", 1));
			Assert.Equal(1, Call(stages, "GetEachStar", 2));
			// The title's maximum leaves out the final stage.
			Assert.Equal(18, Call(stages, "GetMaxStarCount"));
			Assert.Equal(true, Call(stages, "IsPossibleObtainRoundReward"));

			// The round 1 reward at 3 stars: its radio button's name gives the history entry.
			Type buttonState = typeof(StarChallengeView_Stage).GetNestedType("RoundRewardHistoryState", BindingFlags.NonPublic);
			Call(stages, "OnClick_RoundRewardIcon", "StarRadio2", Enum.Parse(buttonState, "GET"));
			Assert.DoesNotContain(server.Requests, r => r.PathAndAction.Contains("reward"));
			Call(stages, "OnClick_RoundRewardIcon", "StarRadio1", Enum.Parse(buttonState, "POSSIBLE"));
			Assert.True(EngineLoop.RunUntil(() => !stages.Loading));

			Assert.Equal("{\"rnd\":1,\"lvl\":2,\"stc\":3}", server.Requests.Last().Body);
			Assert.True(Get<StarChallengeTop>(stages, "starChallengeTop").rewardRoundHistories[0].isObtainReward);
			Assert.Equal(false, Call(stages, "IsPossibleObtainRoundReward"));
		}

		// ---- TUTORIAL (in the match) ----

		[Fact]
		public void Tutorial_IngameTutorialGameIsFastForwardedToTheBottomOfTheEighth()
		{
			server.Register("POST", "/api/user/tutorial/ingame?action=start", 200, "{\"rst\":" +
				Game(Out(1), Pa(State(7, "HOME", 0), "SO", 201, 110), HomeRun(8), Pa(State(8, "HOME", 1), "SO", 201, 110)) + ",\"snc\":[]}");
			var play = (GamePlayView)Screens(typeof(GamePlayView))[0];
			Set(play, "startParam", new GameStartDataParam());

			// The reply starts the game as a tutorial; the in-match layers then fail without their prefab.
			Run(play, "TestTutorial");

			Assert.Equal(GamePlayingType.Tutorial, Get<GameStartDataParam>(play, "startParam").playType);
			var state = Get<IngameState>(play, "ingameState");
			Assert.Equal(8, state.Inning);
			Assert.Equal(HomeAway.HOME, state.Offense);
			Assert.Equal(1, state.AwayLineScore.r);
			Assert.False(state.IsEndOfGame);
		}
	}
}
