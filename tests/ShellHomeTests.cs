using System;
using System.Collections.Generic;
using System.Linq;
using BRIDEREN;
using UnityEngine;
using Valvador;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The shell's jobs: login, team creation, the lobby, the mode screens and the tutorial steps,
	/// each through its screen, opened and tapped as a user does, against replies the test registers.
	/// </summary>
	public class ShellHomeTests : JobTest
	{
		public override void Dispose()
		{
			base.Dispose();
			AssetBundleInfo.Load("playerorigin")?.Delete();
		}

		/// <summary>The player's way from the start through the DEV login: the Intro scene checks the assets and
		/// loads the data, then LoginBtn, the terms and the DEV login popup with the id typed.</summary>
		private static void LogInFromIntro()
		{
			OpenScene("Intro");
			Assert.True(EngineLoop.RunUntil(() => CommonData.playerOrigins != null));
			Tap("UI Root/View/LoginView/LoginBtn");
			Tap("UI Root/Popup/TermsAndConditionsAgreementPopup/Info/ContentsAgree/CheckboxAgree");
			Tap("UI Root/Popup/TermsAndConditionsAgreementPopup/Info/PrivacyAgree/CheckboxAgree");
			Tap("UI Root/Popup/TermsAndConditionsAgreementPopup/Info/Ok_Btn");
			Tap("UI Root/Popup/SelectLoginPopup/Info/DevLoginBtn");
			Type("UI Root/Popup/DevLoginPopup/Info/Id", "tester1");
			Tap("UI Root/Popup/DevLoginPopup/Info/LoginBtn");
		}

		// The terms' OK turns its collider off until both boxes are ticked: the player's touch passes over it.
		[Fact]
		public void Terms_OkTakesNoTouchUntilBothBoxesAreTicked()
		{
			OpenScene("Intro");
			Assert.True(EngineLoop.RunUntil(() => CommonData.playerOrigins != null));
			Tap("UI Root/View/LoginView/LoginBtn");
			Tap("UI Root/Popup/TermsAndConditionsAgreementPopup/Info/ContentsAgree/CheckboxAgree");
			Program.Tap(Active("UI Root/Popup/TermsAndConditionsAgreementPopup/Info/Ok_Btn"));
			Assert.False(EngineLoop.RunUntil(() => Program.Lookup("UI Root/Popup/SelectLoginPopup", false) != null, 30));

			Tap("UI Root/Popup/TermsAndConditionsAgreementPopup/Info/PrivacyAgree/CheckboxAgree");
			Tap("UI Root/Popup/TermsAndConditionsAgreementPopup/Info/Ok_Btn");
			Active("UI Root/Popup/SelectLoginPopup");
		}

		// LOGIN: the asset check, the data bundles downloaded and loaded, the login whose session
		// header the next calls carry, and the lobby of the synced team.
		[Fact]
		public void Login_DataBundlesLoadThenTheLoginSessionReachesTheLobby()
		{
			LogInFromIntro();

			Assert.True(EngineLoop.RunUntil(() => UIManager.Instance?.CurrentView is LobbyView));
			Assert.Equal(250, CommonData.gameData.GetPlayerLevelExp(2));
			Assert.Equal(Position.CL, CommonData.FindPlayerOrigin(200300).mainPosition);
			Assert.Equal("Stub Team", CommonData.team.name);
			Assert.True(EngineLoop.RunUntil(() => server.Requests.Any(r => r.PathAndAction == "/api/lobby?action=read")));
			var lobby = server.Requests.First(r => r.PathAndAction == "/api/lobby?action=read");
			Assert.Equal("eyJzaWQiOiJzdHViLXNlc3Npb24tMSIsInVpZCI6MX0=", lobby.Headers[HttpApi.SessionHeaderName]);
		}

		// CREATE_TEAM: an account without a team gets the team screen; its starting players come
		// from the server, and the chosen name and favourite team create the team, synced.
		[Fact]
		public void CreateTeam_NewAccountCreatesItsTeamFromTheTeamScreen()
		{
			server.Register("POST", "/api/user?action=login", 200, GameServer.Server.EmptyEnvelope);
			server.Register("GET", "/api/team/init/players", 200, "{\"bps\":[200300],\"pps\":[101143]}");
			server.Register("POST", "/api/team?action=create", 200,
				"{\"rst\":null,\"snc\":[{\"pth\":\"team\",\"mtd\":0,\"val\":{\"uid\":1,\"nme\":\"Tigers\"}}]}");
			LogInFromIntro();
			const string view = "UI Root/View/TeamCreationView/";
			// The team list and starting players are in once the screen's first tutorial lines open.
			Assert.True(EngineLoop.RunUntil(() => Tutorial_ScenarioPopup.IsActive));
			var screen = UIManager.Instance.View<TeamCreationView>().transform;

			Tap(view + "TEAMSELECT/NextBtn");
			Tap(view + "PLAYERLIST/NextBtn");
			// NGUI's UIInput shows what is typed in its label, which the screen reads.
			screen.Find("TEAMNAME/Input/Text").GetComponent<UILabel>().text = "Tigers";
			Type(view + "TEAMNAME/Input", "Tigers");
			Tap(view + "TEAMNAME/NextBtn");
			Press(UIManager.Instance.Popup<TeamCreationConfirmPopup>(), PopupResults.OK);

			Assert.True(EngineLoop.RunUntil(() => CommonData.team != null));
			Assert.Equal(new long[] { 200300 }, screen.Find("PLAYERLIST/Batter/BatterGrid").GetComponent<DataHolder>().Data);
			var sent = server.Requests.Last(r => r.PathAndAction == "/api/team?action=create").Body;
			Assert.Contains("\"tnm\":\"Tigers\"", sent);
			Assert.Contains("\"pft\":" + (int)TeamOrigin.SAITAMA_SEIBU_LIONS, sent);
			Assert.Equal("Tigers", CommonData.team.name);
		}

		// HOME_LOBBY: the lobby read shows the badges and opens the promotion popup, as a banner has a big image.
		[Fact]
		public void Lobby_ReadShowsTheBadgesAndOpensThePromotion()
		{
			server.Register("POST", "/api/lobby?action=read", 200,
				"{\"rst\":{\"mbg\":true,\"ema\":true,\"evb\":[{\"ebi\":1},{\"ebi\":2,\"biu\":\"big.png\"}]},\"snc\":[]}");

			var ui = OpenLobby();

			Assert.True(EngineLoop.RunUntil(() => ui.IsPopupLoaded<PromotionPopup>() && ui.Popup<PromotionPopup>().gameObject.activeSelf));
			Assert.True(Active("UI Root/View/LobbyView/MenuPanel/MenuListGrid/MailBoxBtn/Notice").activeSelf);
			Assert.False(Active("UI Root/View/LobbyView/MenuPanel/MenuListGrid/DailyMissionBtn").transform.Find("Notice").gameObject.activeSelf);
			Assert.True(Active("UI Root/View/LobbyView/EventMode").activeSelf);
		}

		// HOME_LOBBY, the ticker long poll: other players' news goes to the header's history, an
		// invitation is kept apart, and an event-end ticker sets the flag the ranking screens read.
		[Fact]
		public void Ticker_LongPollSortsHistoryInvitationAndEventEnd()
		{
			OpenLobby();
			BuildPhaseSetting.Instance.Apply(new ServerSetting { apiUrl = server.BaseUrl + "/api", tickerUrl = server.BaseUrl });
			server.Register("GET", "/tickers/1", 200, "[{\"typ\":1,\"msg\":\"UR\"},{\"typ\":4,\"msg\":\"come\"},{\"typ\":3,\"eed\":true}]");
			var ticker = SingletonMonoBehaviour<TickerClient>.Instance;

			ticker.OnLogin();
			Assert.True(EngineLoop.RunUntil(() => ticker.Tickers.Count > 0));

			Assert.Equal("UR", ticker.Tickers[0].message);
			Assert.DoesNotContain(ticker.Tickers, t => t.type != TickerType.GET_UR);
			Assert.Equal("come", ticker.InvitationTicker.message);
			Assert.True(ticker.CompetitionEventEnd);
			ticker.OnLogout();
		}

		// MODE_SELECT: the footer's game mode button opens the mode bridge, whose events become
		// the badges of the star challenge and national battle entries.
		[Fact]
		public void ModeSelect_BridgeEventsBecomeTheEntriesBadges()
		{
			server.Register("GET", "/api/mode/bridge", 200,
				"{\"sbe\":true,\"sme\":[{\"typ\":1002,\"vlu\":1.5}],\"nbe\":false,\"nme\":[{\"typ\":2001,\"vlu\":2}],\"rco\":true}");
			OpenLobby();

			Tap("UI Root/Footer/CommonButtons/Widget/GameMode");

			var data = UIManager.Instance.View<GameModeBridgeView>().transform.Find("List/Scroll/Data");
			Assert.True(EngineLoop.RunUntil(() => data.Find("StarChallenge/Data").GetComponent<DataHolder>().Data != null));
			var star = (List<ModeBrigeEventInfo>)data.Find("StarChallenge/Data").GetComponent<DataHolder>().Data;
			var national = (List<ModeBrigeEventInfo>)data.Find("NationalChallenge/Data").GetComponent<DataHolder>().Data;
			Assert.Equal(new[] { "iconBadgeEvent_playerEXP", "iconBadgeEvent_bingo" }, star.Select(e => e.badgeSprite));
			Assert.Equal("iconBadgeEvent_gameGauge", national.Single().badgeSprite);
		}

		// EVENT_MODES: the lobby's event button lists the running events; tapping a link event
		// opens its link with the user's id.
		[Fact]
		public void EventModes_LobbyButtonListsTheEventsAndALinkOpensWithTheUsersId()
		{
			server.Register("POST", "/api/lobby?action=read", 200, "{\"rst\":{\"ema\":true},\"snc\":[]}");
			server.Register("GET", "/api/event/bridges", 200,
				"[{\"ete\":4,\"sdt\":1700000000000,\"edt\":1700086400000,\"lur\":\"http://127.0.0.1/e?id={0}\"}]");
			var ui = OpenLobby();
			var log = new List<string>();
			Application.LogCallback opened = (text, stack, type) => log.Add(text);
			Application.logMessageReceived += opened;

			Tap("UI Root/View/LobbyView/EventMode/IconBtn");
			Tap("UI Root/Popup/EventModeBridgePopup/Info/List/Scroll/Data/ItemPrefab-0");
			Application.logMessageReceived -= opened;

			Assert.Contains("Application.OpenURL: http://127.0.0.1/e?id=stub1", log);
			Assert.True(EngineLoop.RunUntil(() => !ui.Popup<EventModeBridgePopup>().gameObject.activeSelf));
		}

		// TUTORIAL: passing a step syncs the user's new step and runs the next action; a refused
		// step runs nothing; the current view's loading flag is released either way.
		[Fact]
		public void Tutorial_NextStepSyncsTheStepAndRunsTheActionOnlyOnOK()
		{
			var ui = OpenLobby();
			int actions = 0;
			server.Register("POST", "/api/user/tutorial?action=pass", 200,
				"{\"rst\":null,\"snc\":[{\"pth\":\"user\",\"mtd\":0,\"val\":{\"uid\":1,\"tts\":2}}]}");

			ui.StartCoroutine(ui.PostNextTutorialStep(() => actions++));
			Assert.True(EngineLoop.RunUntil(() => actions > 0));
			Assert.Equal(TutorialStep.GACHA, CommonData.user.tutorialStep);
			Assert.False(ui.CurrentView.Loading);

			server.Register("POST", "/api/user/tutorial?action=pass", 400, "{\"cod\":10001,\"msg\":\"no\",\"eac\":0}");
			ui.StartCoroutine(ui.PostNextTutorialStep(() => actions++));
			Assert.True(EngineLoop.RunUntil(() => !ui.CurrentView.Loading));
			EngineLoop.Run(5);
			Assert.Equal(1, actions);
		}
	}
}
