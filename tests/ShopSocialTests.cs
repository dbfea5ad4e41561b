using System;
using System.Collections.Generic;
using System.Linq;
using BRIDEREN;
using SendBirdClient = SendBird.SendBirdClient;
using UnityEngine;
using Valvador;
using Xunit;

namespace Tests
{
	/// <summary>
	/// Gacha, shop and purchase, bingo, clan chat, friends, ranking and the realtime battle: each
	/// job's screen opened from the lobby as a user does, against the game server stand-in.
	/// </summary>
	public class ShopSocialTests : JobTest
	{
		// GACHA: the footer's gacha button lists the products; a free single draw buys without
		// asking, and the drawn player is synced.
		[Fact]
		public void Gacha_FreeSingleDrawBuysWithoutAskingAndTheDrawnPlayerIsSynced()
		{
			server.Register("POST", "/api/gacha?action=read", 200, "{\"rst\":{\"gachaNormals\":[{\"pid\":\"g1\",\"gte\":2,\"p1g\":true," +
				"\"p1fbc\":1,\"p1ufbc\":0,\"rp1ft\":0,\"p1nii\":10002,\"p1nic\":300}]},\"snc\":[]}");
			server.Register("POST", "/api/gacha?action=buy", 200, "{\"rst\":[{\"id\":901,\"poi\":101143,\"lvl\":1}]," +
				"\"snc\":[{\"pth\":\"players/901\",\"mtd\":0,\"val\":{\"id\":901,\"poi\":101143,\"lvl\":1}}]}");
			OpenLobby();
			LoadShippedOrigins();

			Tap("UI Root/Footer/CommonButtons/Widget/Gacha");
			Tap("UI Root/View/GachaShopView/Normal/Scroll/Table/ItemPrefab-0/Buttons/GachaBtn_1");

			Assert.True(EngineLoop.RunUntil(() => CommonData.FindPlayer(901) != null));
			Assert.Equal("{\"pid\":\"g1\",\"p10g\":false}", server.Requests.Last(r => r.PathAndAction == "/api/gacha?action=buy").Body);
			Assert.Equal(101143, CommonData.FindPlayer(901).playerOriginId);
			// the reveal ends without Skip; its Next lists the drawn card by the player's name
			Tap("UI Root/Popup/GachaShopCardOpenPopup/Info/NextBtn");
			Assert.Equal("山田 一郎", Active("UI Root/Popup/GachaGetPlayerPopup/Info/Data/ItemPrefab-0/slot/playerCardPrefab(Clone)/playerName").GetComponent<UILabel>().text);
		}

		// GACHA, a draw's info: the rates tab lists the team tapped on it, whatever team the players
		// tab shows; a draw without rates opens with none listed.
		[Fact]
		public void Gacha_InfoRatesTabListsTheTeamTappedOnItEvenAfterThePlayersTabPickedIt()
		{
			server.Register("POST", "/api/gacha?action=read", 200, "{\"rst\":{\"gachaNormals\":[" +
				"{\"pid\":\"g1\",\"gte\":1,\"pts\":[{\"cct\":1,\"rrt\":25,\"ssrr\":4,\"urr\":1}],\"poi\":[101143,101200,200253]}," +
				"{\"pid\":\"g2\",\"gte\":1,\"pts\":[],\"poi\":[101143]}]},\"snc\":[]}");
			OpenLobby();
			LoadShippedOrigins();
			const string Info = "UI Root/Popup/GachaShopInfoPopup/Info/";
			var popup = UIManager.Instance.Popup<GachaShopInfoPopup>();

			Tap("UI Root/Footer/CommonButtons/Widget/Gacha");
			Tap("UI Root/View/GachaShopView/Normal/Scroll/Table/ItemPrefab-0/InfoBtn");
			Tap(Info + "GachaShopAquirePlayers/Info/TopInfo/Data/ItemPrefab-1");
			Tap(Info + "GachaShopProbability/Info/TopInfo/Data/ItemPrefab-1");
			Assert.Equal("佐藤 次郎", Active(Info + "GachaShopProbability/Info/List/Scroll/Data/ItemPrefab-0/Data/ItemPrefab-0/PlayerName").GetComponent<UILabel>().text);

			Press(popup, PopupResults.Close);
			Tap("UI Root/View/GachaShopView/Normal/Scroll/Table/ItemPrefab-1/InfoBtn");
			Assert.True(EngineLoop.RunUntil(() => popup.gameObject.activeInHierarchy));
			Assert.Empty(Active(Info + "GachaShopProbability/Info/TopInfo/Data").GetData<List<TeamOrigin>>());
		}

		/// <summary>The shop from the footer with the products of its item tab.</summary>
		private void OpenShop(string products)
		{
			server.Register("POST", "/api/shop/item?action=read", 200, "{\"rst\":{\"itemProducts\":[" + products + "]},\"snc\":[]}");
			OpenLobby();
			Tap("UI Root/Footer/CommonButtons/Widget/Shop");
		}

		private const string FirstProduct = "UI Root/View/ShopView/ItemShop/ScrollView/Data/ItemPrefab-0/Btn_Price";

		// SHOP_PURCHASE: a ball product that the balance covers is bought at its sale price without
		// asking; the reply's product and sync reach the shop and the user.
		[Fact]
		public void Shop_BallProductIsBoughtAtOnceWhenTheBalanceCoversItsSalePrice()
		{
			server.Register("POST", "/api/shop/b1?action=buy", 200, "{\"rst\":{\"product\":{\"pid\":\"b1\",\"ubc\":1,\"epd\":true}}," +
				"\"snc\":[{\"pth\":\"user\",\"mtd\":0,\"val\":{\"bal\":0}}]}");
			OpenShop("{\"pid\":\"b1\",\"st\":2,\"nii\":10003,\"nic\":8,\"nid\":3}");

			Tap(FirstProduct);

			Assert.True(EngineLoop.RunUntil(() => UIManager.Instance.Popup<ToastMessagePopup>().gameObject.activeSelf));
			Assert.Equal(0, CommonData.user.ball);
			Assert.Equal(1, Active("UI Root/View/ShopView/ItemShop/ScrollView/Data/ItemPrefab-0").GetData<Product>().userBuyCount);
		}

		private const string Diamonds = "{\"pid\":\"d1\",\"st\":1,\"prt\":1,\"ipi\":\"dia_100\",\"prc\":120}";

		/// <summary>The diamond product's buy button and the OK of its confirmation, once the server grants the token.</summary>
		private void BuyDiamonds()
		{
			server.Register("POST", "/api/shop/iap/token?action=generate", 200, "{\"rst\":{\"iapTokenString\":\"t1\",\"validProduct\":true},\"snc\":[]}");
			OpenShop(Diamonds);
			SingletonMonoBehaviour<PurchaseManager>.Instance.SaveAgeConfirmInfo(AgeConfirmType.OVER_19);
			Tap(FirstProduct);
			Press(UIManager.Instance.Popup<ChargeDiamondConfirmPopup>(), PopupResults.OK);
		}

		// SHOP_PURCHASE, the store: a purchase the store pays sends its receipt and delivers its sync.
		[Fact]
		public void Shop_InAppPurchasePaidByTheStoreSendsItsReceiptAndDeliversItsSync()
		{
			server.Register("POST", "/api/shop/iap/receipt?action=purchase", 200, "{\"rst\":{\"product\":{\"pid\":\"d1\",\"ubc\":1}}," +
				"\"snc\":[{\"pth\":\"user\",\"mtd\":0,\"val\":{\"dmd\":220}}]}");
			AndroidActivity.PayNextPurchaseForTest("120", "JPY");

			BuyDiamonds();

			Assert.True(EngineLoop.RunUntil(() => PlayerPrefs.GetString("PurchaseReceipt") == "[]"));
			Assert.Contains("\"iapProductId\":\"dia_100\"", server.Requests.Single(r => r.PathAndAction == "/api/shop/iap/receipt?action=purchase").Body);
			Assert.Equal(220, CommonData.user.diamond);
		}

		// SHOP_PURCHASE, the store answering unpaid: the shop's wait for the store ends.
		[Fact]
		public void Shop_InAppPurchaseTheStoreRefusesReleasesTheShop()
		{
			BuyDiamonds();

			var shop = UIManager.Instance.CurrentView;
			Assert.True(EngineLoop.RunUntil(() => shop.Loading));
			Assert.True(EngineLoop.RunUntil(() => !shop.Loading));
		}

		// SHOP_PURCHASE, a stored receipt the server refuses: dropped only for the codes that say it can't succeed.
		[Fact]
		public void Shop_RejectedReceiptIsDroppedOnlyForTheCodesThatSayItCannotSucceed()
		{
			OpenLobby();
			var purchase = SingletonMonoBehaviour<PurchaseManager>.Instance;
			var kept = new PurchaseManager.IAPReceipt { iapProductId = "dia_100", signedData = "s1", signature = "x1" };
			var dropped = new PurchaseManager.IAPReceipt { iapProductId = "dia_100", signedData = "s2", signature = "x2" };
			purchase.SavePurchaseReceipt(kept);
			purchase.SavePurchaseReceipt(dropped);

			server.Register("POST", "/api/shop/iap/receipt?action=purchase", 400, "{\"cod\":10001,\"msg\":\"busy\"}");
			purchase.OnCompleteTransactionReceipt(kept);
			Assert.True(EngineLoop.RunUntil(() => !UIManager.Instance.CurrentView.Loading));
			server.Register("POST", "/api/shop/iap/receipt?action=purchase", 400, "{\"cod\":80002,\"msg\":\"used\"}");
			purchase.OnCompleteTransactionReceipt(dropped);
			Assert.True(EngineLoop.RunUntil(() => !UIManager.Instance.CurrentView.Loading));

			Assert.Equal("[\"dia_100||s1||x1\"]", PlayerPrefs.GetString("PurchaseReceipt"));
		}

		// BINGO: the bingo board from the event entry shows the server's numbers; the point button
		// draws with points.
		[Fact]
		public void Bingo_BoardShowsTheNumbersAndThePointButtonDraws()
		{
			var numbers = string.Join(",", Enumerable.Range(1, 25).Select(n => (26 - n).ToString()));
			var lines = string.Join(",", Enumerable.Range(0, 12).Select(i => "{\"lps\":" + i + ",\"typ\":1,\"id\":10001,\"amt\":100}"));
			server.Register("GET", "/api/event/bingo", 200, "{\"rnd\":1,\"pnt\":5,\"bpc\":2,\"upt\":4,\"ndt\":[" + numbers + "],\"bdt\":[" +
				string.Join(",", Enumerable.Repeat("0", 25)) + "],\"idt\":[" + lines + "]}");
			server.Register("POST", "/api/event/bingo/POINT/0?action=insert", 200, "{\"rst\":{\"num\":7,\"pnt\":3},\"snc\":[]}");
			OpenLobby();

			BingoView.Show();
			Tap("UI Root/View/BingoView/PointBtn");

			Assert.Equal("25", Active("UI Root/View/BingoView/BingoBoard/Block/0/Block/Nor/Label").GetComponent<UILabel>().text);
			Assert.True(EngineLoop.RunUntil(() => server.Requests.Any(r => r.PathAndAction == "/api/event/bingo/POINT/0?action=insert")));
		}

		// CLAN_CHAT: the lobby's clan button opens the member's clan lobby with its chat; a message
		// sent there reaches the clan's channel and the chat list; the member popup lists the members.
		[Fact]
		public void ClanChat_MessageSentFromTheClanLobbyReachesTheChannel()
		{
			server.Register("POST", "/api/clan/my?action=read", 200, "{\"rst\":{\"cln\":{\"cid\":7,\"nme\":\"Owls\",\"cur\":\"\"}},\"snc\":[]}");
			OpenLobby();

			Tap("UI Root/View/LobbyView/MenuPanel/MenuListGrid/ClanBtn");
			const string chat = "UI Root/View/ClanView/lobbyView/chatController/";
			// In the clan's channel (made as it had none), the lobby reports its address.
			Assert.True(EngineLoop.RunUntil(() => server.Requests.Any(r => r.PathAndAction == "/api/clan/chatUrl?action=modify")));
			Type(chat + "messageInput", "Hello");
			Tap(chat + "sendButton");

			// the sent line is listed once, from the send's answer (the SDK hands one's own message to no channel handler)
			Assert.True(EngineLoop.RunUntil(() => Active(chat + "chatTablePanel").GetData<System.Collections.IList>() != null, 60));
			EngineLoop.Run(5);
			Assert.Single(Active(chat + "chatTablePanel").GetData<System.Collections.IList>());
			Assert.Equal("Hello", Active(chat + "chatTablePanel/ItemPrefab-0/UserMsg/Message").GetComponent<UILabel>().text);
			Assert.Equal("Stub Team", Active(chat + "chatTablePanel/ItemPrefab-0/UserMsg/TeamName").GetComponent<UILabel>().text);
			// and it is stored in the clan's channel
			var stored = new List<SendBird.BaseMessage>();
			SendBird.OpenChannel.GetChannel(ChatManager.Instance.OpenChannelUrl, (channel, e) => channel.CreatePreviousMessageListQuery().Load(10, true, (messages, e2) => stored.AddRange(messages)));
			Assert.True(EngineLoop.RunUntil(() => stored.Count > 0));
			var model = JsonUtility.FromJson<ChatModel>(((SendBird.UserMessage)stored[0]).Message);
			Assert.Equal("Hello", ChatManager.Instance.MessageBase64Decoding(model.message));

			// the member popup's first tab asks for the clan's members and lists them
			server.Register("GET", "/api/clan/7/members", 200, "[{\"tid\":2,\"pft\":3,\"tnm\":\"River Hawks\",\"grd\":9,\"cid\":7}]");
			Tap("UI Root/View/ClanView/lobbyView/MemberManageBtn");
			const string members = "UI Root/Popup/Clan_MemberManagePopup/Info/MEMBERS/List/ScrollView/Data/";
			Assert.Equal("River Hawks", Active(members + "ItemPrefab-0/Name").GetComponent<UILabel>().text);
			SendBirdClient.Disconnect(() => { });
		}

		// FRIENDS: the lobby's friends button lists the friends and the requests, newest first.
		[Fact]
		public void Friends_ViewListsTheRequestsNewestFirst()
		{
			server.Register("GET", "/api/friends/ALL", 200, "{\"maf\":30,\"frl\":[{\"fai\":\"a\",\"ptm\":1,\"sdb\":true}]," +
				"\"rdl\":[{\"fai\":\"old\",\"ptm\":1,\"rdm\":1000},{\"fai\":\"new\",\"ptm\":1,\"rdm\":5000},{\"fai\":\"mid\",\"ptm\":1,\"rdm\":3000}]}");
			OpenLobby();

			Tap("UI Root/View/LobbyView/MenuPanel/MenuListGrid/FriendsBtn");

			var requests = UIManager.Instance.View<FriendView>().transform.Find("ReceivedRequest/ScrollView/Data").GetComponent<DataHolder>();
			Assert.True(EngineLoop.RunUntil(() => requests.Data != null));
			Assert.Equal(new[] { "new", "mid", "old" }, ((List<FriendData>)requests.Data).Select(f => f.authId));

			// a request sent from a search result, with no recommend list in the reply, lists the sent requests and toasts
			Type("UI Root/View/FriendView/Search/Btn_SearchId", "find41");
			Active("UI Root/View/FriendView/Search/Btn_SearchId").GetComponent<UIInput>().Submit();
			Tap("UI Root/View/FriendView/Search/ScrollView/Data/ItemPrefab-0/ButtonGroup/NONE/Btn_Request");
			var sent = UIManager.Instance.View<FriendView>().transform.Find("SentRequest/ScrollView/Data").GetComponent<DataHolder>();
			Assert.True(EngineLoop.RunUntil(() => UIManager.Instance.Popup<ToastMessagePopup>().gameObject.activeSelf));
			Assert.Equal("rec21", ((List<FriendData>)sent.Data).Single().authId);
		}

		// RANKING: the competition from the event list; a joined competition counts its challenge
		// time down from the reply's arrival, and a listed team's match starts through the cover and is played to its result.
		[Fact]
		public void Ranking_CompetitionFromTheEventListCountsTheChallengeTimeDownAndItsMatchStartsThroughTheCover()
		{
			server.Register("POST", "/api/lobby?action=read", 200, "{\"rst\":{\"ema\":true},\"snc\":[]}");
			server.Register("GET", "/api/event/bridges", 200, "[{\"ete\":1,\"sdt\":1700000000000,\"edt\":1700086400000}]");
			server.Register("POST", "/api/competition/top/UPDATE?action=read", 200,
				"{\"rst\":{\"competition\":{\"jge\":true,\"chc\":2,\"rct\":300,\"cdp\":50,\"cte\":\"12:00\"}," +
				"\"competitionNormalTeams\":[{\"slt\":1,\"ptm\":1}]},\"snc\":[]}");
			OpenLobby();

			Tap("UI Root/View/LobbyView/EventMode/IconBtn");
			Tap("UI Root/Popup/EventModeBridgePopup/Info/List/Scroll/Data/ItemPrefab-0");

			var time = Active("UI Root/View/RankingView/mainViewRoot/BottomUI/JoinUI/FrameData/Timer/RemainTime").GetComponent<UILabel>();
			Assert.True(EngineLoop.RunUntil(() => time.text.StartsWith("0")));
			Assert.Contains(time.text, new[] { "05:00", "04:59", "04:58" });

			// the first team's match, started from the ready page (the server's start reply), goes through the cover
			// into the match, whose players are of the shipped origins
			LoadShippedOrigins();
			Tap("UI Root/View/RankingView/mainViewRoot/BottomUI/JoinUI/GameList/ScrollView/Data/ItemPrefab-0/StartBtn");
			Tap("UI Root/View/RankingView/readyViewRoot/StartBtn");
			Assert.True(EngineLoop.RunUntil(() => UIManager.Instance is { CurrentView: GamePlayView }));
			Assert.Contains("\"gtv\":1", server.Requests.Single(r => r.PathAndAction == "/api/competition?action=start").Body);
			// played to its result, whose Next shows the won match's rank and goes back to the ranking view
			Assert.True(EngineLoop.RunUntil(() => UIManager.Instance is { CurrentView: GameResultView }));
			Tap("UI Root/View/GameResultView/result_CompetitionRanking/NextBtn");
			Assert.True(EngineLoop.RunUntil(() => UIManager.Instance is { CurrentView: RankingView }));
		}

		// REALTIME_BATTLE: the mode bridge's realtime battle, then the match button: a room is
		// created and opened on its match server, and its accepted challenger's battle is played to its result.
		[Fact]
		public void RealtimeBattle_MatchButtonOpensARoomOnItsMatchServerAndTheAcceptedChallengersBattleStarts()
		{
			server.Register("GET", "/api/mode/bridge", 200, "{\"sme\":[],\"nme\":[],\"rco\":true}");
			server.Register("POST", "/api/realtimebattle/room?action=create", 200,
				"{\"rst\":{\"serverUrl\":\"" + server.BaseUrl + "\",\"roomId\":5},\"snc\":[]}");
			server.Register("POST", "/rooms/5?action=open", 200, "{\"rst\":null}");
			OpenLobby();

			Tap("UI Root/Footer/CommonButtons/Widget/GameMode");
			Tap("UI Root/View/GameModeBridgeView/List/Scroll/Data/RealtimeCommandBattle");
			Tap("UI Root/View/RealtimeCommandBattleView/PVPMatchBtn");

			Assert.True(EngineLoop.RunUntil(() => server.Requests.Any(r => r.PathAndAction == "/rooms/5?action=open")));
			Assert.Equal("0", server.Requests.Single(r => r.PathAndAction == "/api/realtimebattle/room?action=create").Body);
			Assert.Equal("{\"testGame\":false}", server.Requests.Last().Body);

			// the server's challenger, accepted in the ready popup: the room's battle (its first sync, of the shipped
			// origins' players) goes through the cover into the match
			LoadShippedOrigins();
			Tap("UI Root/Popup/RCB_GameReadyPopup/Info/InvitationMatchBtn");
			server.Register("GET", "/rooms/5/versions/1/sync", 200, "{\"org\":\"1\",\"ver\":\"2\",\"cpt\":true}");
			Assert.True(EngineLoop.RunUntil(() => UIManager.Instance is { CurrentView: GamePlayView }));
			Assert.Contains(server.Requests, r => r.PathAndAction == "/rooms/5/challengers/2?action=accept");
			// the room's sync says the game is completed: the played battle leaves the room and posts its end for the result
			Assert.True(EngineLoop.RunUntil(() => UIManager.Instance is { CurrentView: GameResultView }));
			Assert.Equal(new[] { "/rooms/5?action=leave", "/api/realtimebattle/game?action=end" },
				server.Requests.Select(r => r.PathAndAction).Where(p => p.EndsWith("leave") || p.EndsWith("end")));
		}
	}
}
