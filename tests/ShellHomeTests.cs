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
	/// each through the HttpApi call its screen makes and the rule the screen computes from the reply.
	/// </summary>
	public class ShellHomeTests : JobTest
	{
		/// <summary>The game's manager without its loading popup, which comes from a prefab.</summary>
		private class QuietUIManager : NPBUIManager
		{
			protected override void OnBeginLoading()
			{
			}

			protected override void OnEndLoading()
			{
			}
		}

		/// <summary>Whichever view is current when a screen sets its Loading flag.</summary>
		private class HostView : UIView
		{
		}

		private static NPBUIManager NewUI()
		{
			var ui = new GameObject("UI Root").AddComponent<QuietUIManager>();
			var views = new GameObject("View");
			views.transform.parent = ui.transform;
			var host = new GameObject("HostView");
			host.SetActive(false);
			host.transform.parent = views.transform;
			host.AddComponent<HostView>();
			Assert.True(EngineLoop.RunUntil(() => ui.CurrentView != null));
			return ui;
		}

		public override void Dispose()
		{
			base.Dispose();
			AssetBundleInfo.Load("playerorigin")?.Delete();
			PlayerPrefs.DeleteAll();
			CommonData.gameData = null;
			CommonData.playerOrigins = null;
		}

		// LOGIN: the asset check lists the bundles; DownloadPopup, which LoginSceneManager.DownloadAsset
		// hands a large download to, downloads the data bundles (the text one kept in memory), has
		// NPBUIManager.LoadGameData read them and hands on to the login's DownloadComplete; afterwards
		// only the in-memory text bundle is left to collect, which DownloadAsset takes as nothing left.
		[Fact]
		public void Login_AssetCheckBundlesLoadGameDataAndLeaveNothingToDownload()
		{
			NewUI();
			var assetInfo = Finish(HttpApi.PostAssetInfo()).GetResponse<AssetInfo>();
			var inMemory = new List<string> { "textasset" };
			var downloader = SingletonMonoBehaviour<AssetBundleDownloader>.Instance;
			var popupObject = new GameObject("DownloadPopup");
			new GameObject("Download").transform.parent = new GameObject("Info").transform;
			GameObject.Find("Info").transform.parent = popupObject.transform;
			var popup = popupObject.AddComponent<DownloadPopup>();
			var completed = false;
			Set(popup, "assetInfo", assetInfo);
			Set(popup, "onDownloadComplete", (Action)(() => completed = true));

			popup.StartCoroutine("Init");

			Assert.True(EngineLoop.RunUntil(() => completed));
			Assert.Equal(AssetBundleDownloader.States.Complete, downloader.State);

			Assert.NotNull(SingletonMonoBehaviour<TextAssetLoader>.Instance.LoadAsset("TextAsset/GameData/PlayerExpTable", false));
			Assert.Equal(250, CommonData.gameData.GetPlayerLevelExp(2));
			Assert.Equal(Position.CL, CommonData.FindPlayerOrigin(200300).mainPosition);
			var left = downloader.CollectDownload(assetInfo.assets, inMemory);
			Assert.Equal(new[] { "textasset" }, left.Select(a => a.bundleName));
		}

		// CREATE_TEAM: the starting players for the team screen, then the created team reaches
		// CommonData through the reply's sync.
		[Fact]
		public void CreateTeam_InitPlayersThenCreateSyncsTheTeam()
		{
			server.Register("GET", "/api/team/init/players", 200, "{\"bps\":[200300],\"pps\":[101143]}");
			server.Register("POST", "/api/team?action=create", 200,
				"{\"rst\":null,\"snc\":[{\"pth\":\"team\",\"mtd\":0,\"val\":{\"uid\":1,\"nme\":\"Tigers\"}}]}");

			var init = Finish(HttpApi.GetTeamCreationInitPlayers()).GetResponse<InitPlayerResult>();
			Finish(HttpApi.PostCreateTeam(new TeamCreationParam { teamName = "Tigers", preferedTeam = TeamOrigin.CHUNICHI_DRAGONS }));

			Assert.Equal(new long[] { 200300 }, init.batterPlayerOriginIds);
			Assert.Equal(new long[] { 101143 }, init.pitcherPlayerOriginIds);
			var sent = server.Requests.Last(r => r.PathAndAction == "/api/team?action=create").Body;
			Assert.Contains("\"tnm\":\"Tigers\"", sent);
			Assert.Contains("\"pft\":2", sent);
			Assert.Equal("Tigers", CommonData.team.name);
		}

		// HOME_LOBBY: the lobby read gives the badges and banners; the promotion popup opens only
		// when a banner has a big image.
		[Fact]
		public void Lobby_ReadGivesBadgesAndThePromotionDecision()
		{
			server.Register("POST", "/api/lobby?action=read", 200,
				"{\"rst\":{\"mbg\":true,\"ema\":true,\"evb\":[{\"ebi\":1},{\"ebi\":2,\"biu\":\"big.png\"}]},\"snc\":[]}");

			var lobby = Finish(HttpApi.PostLobby()).GetResponse<Lobby>();

			Assert.True(lobby.mailBadge);
			Assert.False(lobby.missionBadge);
			Assert.True(lobby.eventModeActivated);
			Assert.True(PromotionPopup.ShowableBannerExist(lobby.eventBanners));
			Assert.False(PromotionPopup.ShowableBannerExist(lobby.eventBanners.Take(1).ToList()));
		}

		// HOME_LOBBY, the ticker long poll: other players' news goes to the header's history, an
		// invitation is kept apart, and an event-end ticker sets the flag the ranking screens read.
		[Fact]
		public void Ticker_LongPollSortsHistoryInvitationAndEventEnd()
		{
			NewUI();
			BuildPhaseSetting.Instance.Apply(new ServerSetting { apiUrl = server.BaseUrl + "/api", tickerUrl = server.BaseUrl });
			server.Register("GET", "/tickers/7", 200, "[{\"typ\":1,\"msg\":\"UR\"},{\"typ\":4,\"msg\":\"come\"},{\"typ\":3,\"eed\":true}]");
			CommonData.user = new User { id = 7 };
			var ticker = SingletonMonoBehaviour<TickerClient>.Instance;

			ticker.OnLogin();
			Assert.True(EngineLoop.RunUntil(() => ticker.Tickers.Count > 0));

			Assert.Equal("UR", ticker.Tickers[0].message);
			Assert.DoesNotContain(ticker.Tickers, t => t.type != TickerType.GET_UR);
			Assert.Equal("come", ticker.InvitationTicker.message);
			Assert.True(ticker.CompetitionEventEnd);
			ticker.OnLogout();
		}

		// MODE_SELECT: the mode bridge's events become the badges of the star challenge and national
		// battle entries.
		[Fact]
		public void ModeSelect_BridgeEventsBecomeBadges()
		{
			server.Register("GET", "/api/mode/bridge", 200,
				"{\"sbe\":true,\"sme\":[{\"typ\":1002,\"vlu\":1.5}],\"nbe\":false,\"nme\":[{\"typ\":2001,\"vlu\":2}],\"rco\":true}");

			var bridge = Finish(HttpApi.GetModeBridge()).GetResponse<ModeBridge>();

			Assert.True(bridge.starChallengeBingoEvent);
			Assert.True(bridge.realTimeCommandBattleOpen);
			Assert.Equal("iconBadgeEvent_playerEXP", ModeBrigeEventInfoUtils.ConvertData(bridge.starChallengeModeEvents).Single().badgeSprite);
			Assert.Equal("iconBadgeEvent_gameGauge",
				ModeBrigeEventInfoUtils.ConvertData(bridge.nationalBattleModeEvents, LeagueType.NationalBattle).Single().badgeSprite);
		}

		// EVENT_MODES: the running events with their kind, period and link.
		[Fact]
		public void EventModes_BridgeListsTheRunningEvents()
		{
			server.Register("GET", "/api/event/bridges", 200,
				"[{\"ete\":4,\"sdt\":1700000000000,\"edt\":1700086400000,\"lur\":\"http://127.0.0.1/e?id={0}\"}]");

			var events = Finish(HttpApi.GetEventModeBridge()).GetResponse<List<EventModeBridge>>();

			var e = Assert.Single(events);
			Assert.Equal(EventModeType.LINK_AUTH_ID, e.eventType);
			Assert.Equal(TimeSpan.FromDays(1), e.endDtm - e.startDtm);
			Assert.Equal("http://127.0.0.1/e?id={0}", e.linkUrl);
		}

		// TUTORIAL: passing a step syncs the user's new step and runs the next action; a refused
		// step runs nothing; the current view's loading flag is released either way.
		[Fact]
		public void Tutorial_NextStepSyncsTheStepAndRunsTheActionOnlyOnOK()
		{
			var ui = NewUI();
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
