using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using BRIDEREN;
using BaseMessage = SendBird.BaseMessage;
using UserMessage = SendBird.UserMessage;
using SendBirdClient = SendBird.SendBirdClient;
using UnityEngine;
using Valvador;
using Xunit;

namespace Tests
{
	/// <summary>
	/// Gacha, shop and purchase, bingo, clan chat, friends, ranking and the realtime battle: each
	/// job's server call from its own screen code, against the game server stand-in.
	/// </summary>
	public class ShopSocialTests : JobTest
	{
		public override void Dispose()
		{
			PlayerPrefs.DeleteAll();
			base.Dispose();
		}

		/// <summary>A manager with View and Popup roots and a shown view, as a scene holds them.</summary>
		private static T NewManager<T>() where T : UIManager
		{
			var ui = new GameObject("UI").AddComponent<T>();
			if (ui is NPBUIManager npb)
			{
				npb.ui3DCamera = new GameObject("UI3DCamera").AddComponent<Camera>();
			}
			new GameObject("View").transform.parent = ui.transform;
			new GameObject("Popup").transform.parent = ui.transform;
			NewLayer<TestCustomizeView>(ui, UILayerTypes.View, "CustomizeRunBtn").Show();
			return ui;
		}

		private static T NewLayer<T>(UIManager ui, UILayerTypes root, params string[] buttons) where T : UILayer
		{
			var go = new GameObject(typeof(T).Name);
			go.transform.parent = ui.GetLayerRoot(root);
			go.SetActive(false);
			foreach (var button in buttons)
			{
				var child = new GameObject(button);
				child.transform.parent = go.transform;
				child.AddComponent<UIButton>();
			}
			return go.AddComponent<T>();
		}

		/// <summary>Runs a screen's private handler, as its button would.</summary>

		// GACHA
		[Fact]
		public void Gacha_FreeSingleDrawBuysWithoutAskingAndTheDrawnPlayerIsSynced()
		{
			CommonData.user = new User { playerLockerSize = 5 };
			CommonData.players = new List<Player>();
			server.Register("POST", "/api/gacha?action=read", 200, "{\"rst\":{\"gachaNormals\":[{\"pid\":\"g1\",\"gte\":2,\"p1g\":true," +
				"\"p1fbc\":1,\"p1ufbc\":0,\"rp1ft\":0,\"p1nii\":10002,\"p1nic\":300}]},\"snc\":[]}");
			server.Register("POST", "/api/gacha?action=buy", 200, "{\"rst\":[{\"id\":9,\"poi\":101143,\"lvl\":1}]," +
				"\"snc\":[{\"pth\":\"players/9\",\"mtd\":0,\"val\":{\"id\":9,\"poi\":101143,\"lvl\":1}}]}");
			var product = Finish(HttpApi.PostGachaInfos()).GetResponse<GachaProductRespone>().gachaNormals[0];
			var view = new GameObject("GachaShopView").AddComponent<GachaShopView>();
			var row = new GameObject("Row");
			row.AddComponent<DataHolder>().Data = product;

			// No diamonds: only the free-draw rule lets the single draw go without a shortage or
			// confirm popup.
			Call(view, "OnClick_GachaBtn_1", row);
			Assert.True(EngineLoop.RunUntil(() => CommonData.FindPlayer(9) != null));

			Assert.Equal("{\"pid\":\"g1\",\"p10g\":false}", server.Requests.Last().Body);
			Assert.Equal(101143, CommonData.FindPlayer(9).playerOriginId);
		}

		// SHOP_PURCHASE
		[Fact]
		public void Shop_CurrencyProductIsBoughtAtOnceWhenTheBalanceCoversItsSalesPrice()
		{
			NewManager<UIManager>();
			CommonData.user = new User { ball = 20, gold = 499 };
			server.Register("POST", "/api/shop/item?action=read", 200, "{\"rst\":{\"itemProducts\":[" +
				"{\"pid\":\"b1\",\"st\":2,\"nii\":10003,\"nic\":30,\"nid\":10}," +
				"{\"pid\":\"g1\",\"st\":4,\"nii\":10001,\"nic\":600,\"nid\":100}]},\"snc\":[]}");
			server.Register("POST", "/api/shop/b1?action=buy", 200, "{\"rst\":{\"product\":{\"pid\":\"b1\",\"ubc\":1,\"epd\":true}}," +
				"\"snc\":[{\"pth\":\"user\",\"mtd\":0,\"val\":{\"bal\":0}}]}");
			var items = Finish(HttpApi.GetShopProduct()).GetResponse<ShopProductData>().itemProducts;
			var purchase = SingletonMonoBehaviour<PurchaseManager>.Instance;

			Assert.True(purchase.BuyPossible(items[0]));
			Assert.False(purchase.BuyPossible(items[1]));
			CommonData.user.gold = 500;
			Assert.True(purchase.BuyPossible(items[1]));

			PurchaseResult bought = null;
			purchase.BuyProduct(items[0], r => bought = (PurchaseResult)r);
			Assert.True(EngineLoop.RunUntil(() => bought != null));
			Assert.Equal(1, bought.product.userBuyCount);
			Assert.Equal(0, CommonData.user.ball);
		}

		/// <summary>The lobby's manager with the diamond confirm and loading popups; the server grants the token.</summary>
		private ChargeDiamondConfirmPopup NewInAppShop(out NPBUIManager ui)
		{
			ui = NewManager<NPBUIManager>();
			var confirm = NewLayer<ChargeDiamondConfirmPopup>(ui, UILayerTypes.Popup, "OK", "Cancel");
			new GameObject("Loading").transform.parent = NewLayer<LoadingPopup>(ui, UILayerTypes.Popup).transform;
			CommonData.user = new User { id = 3, diamond = 10 };
			server.Register("POST", "/api/shop/iap/token?action=generate", 200, "{\"rst\":{\"iapTokenString\":\"t1\",\"validProduct\":true},\"snc\":[]}");
			SingletonMonoBehaviour<PurchaseManager>.Instance.SaveAgeConfirmInfo(AgeConfirmType.OVER_19);
			return confirm;
		}

		private static Product InAppDiamonds()
		{
			return new Product { productId = "d1", iapProductId = "dia_100", shopType = ShopType.DIAMOND, price = 120 };
		}

		[Fact]
		public void Shop_InAppPurchaseFromTheShopFailsThereWhenTheStoreAnswersUnpaid()
		{
			var confirm = NewInAppShop(out var ui);
			var shop = NewLayer<ShopView>(ui, UILayerTypes.View);
			var row = new GameObject("Row");
			row.AddComponent<DataHolder>().Data = InAppDiamonds();

			Call(shop, "OnClick_Buy", row);
			confirm.transform.Find("OK").gameObject.SendMessage("OnClick");
			// The token reply hands the product to the store, which the view waits on until it answers.
			Assert.True(EngineLoop.RunUntil(() => ui.CurrentView.Loading));
			Assert.NotNull(Get<Product>(shop, "currentProduct"));
			// FailToPurchase ran to its end: the shop's fail handler, then the view's loading off.
			Assert.True(EngineLoop.RunUntil(() => !ui.CurrentView.Loading));

			Assert.Null(Get<Product>(shop, "currentProduct"));
			Assert.DoesNotContain(server.Requests, r => r.PathAndAction.StartsWith("/api/shop/iap/receipt"));
			Assert.Equal(10, CommonData.user.diamond);
		}

		[Fact]
		public void Shop_InAppPurchasePaidByTheStoreSendsItsReceiptAndDeliversItsSync()
		{
			var confirm = NewInAppShop(out _);
			server.Register("POST", "/api/shop/iap/receipt?action=purchase", 200, "{\"rst\":{\"product\":{\"pid\":\"d1\",\"ubc\":1}}," +
				"\"snc\":[{\"pth\":\"user\",\"mtd\":0,\"val\":{\"dmd\":110}}]}");
			AndroidActivity.PayNextPurchaseForTest("120", "JPY");
			PurchaseResult bought = null;

			SingletonMonoBehaviour<PurchaseManager>.Instance.BuyProduct(InAppDiamonds(), r => bought = (PurchaseResult)r);
			confirm.transform.Find("OK").gameObject.SendMessage("OnClick");
			Assert.True(EngineLoop.RunUntil(() => bought != null));

			Assert.Contains("\"iapProductId\":\"dia_100\"", server.Requests.Last().Body);
			Assert.Equal(110, CommonData.user.diamond);
			Assert.Equal("[]", PlayerPrefs.GetString("PurchaseReceipt"));
		}

		[Fact]
		public void Shop_RejectedReceiptIsDroppedOnlyForTheCodesThatSayItCannotSucceed()
		{
			NewManager<UIManager>();
			CommonData.user = new User { id = 3 };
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
			Assert.False(UIManager.Instance.CurrentView.Loading);
		}

		// BINGO
		[Fact]
		public void Bingo_PointDrawSendsThePointTypeAndCountsItsCost()
		{
			var ui = NewManager<UIManager>();
			var view = NewLayer<BingoView>(ui, UILayerTypes.View);
			view.gameObject.SetActive(true);
			server.Register("GET", "/api/event/bingo", 200, "{\"rnd\":1,\"pnt\":5,\"bpc\":2,\"upt\":4,\"ndt\":[7,3],\"bdt\":[0,0]}");
			server.Register("POST", "/api/event/bingo/POINT/0?action=insert", 200, "{\"rst\":{\"num\":7,\"pnt\":3},\"snc\":[]}");

			// The entry from the event bridge: the reply reaches the view (which can't draw without
			// its prefab), then the point button.
			BingoView.Show();
			Assert.True(EngineLoop.RunUntil(() => Get<UserBingo>(view, "bingo") != null, 600));
			Call(view, "OnClick_PointBtn");
			Assert.True(EngineLoop.RunUntil(() => Get<BingoResult>(view, "bingoResult") != null));

			Assert.Equal(6, Get<UserBingo>(view, "bingo").usedPoint);
			Assert.Equal(7, Get<BingoResult>(view, "bingoResult").number);
		}

		// CLAN_CHAT
		[Fact]
		public void ClanChat_MessageSentInTheClanChannelReachesTheListener()
		{
			CommonData.user = new User { id = 3, authId = "auth3" };
			CommonData.team = new Team { name = "Tigers" };
			server.Register("POST", "/api/clan/my?action=read", 200, "{\"rst\":{\"cln\":{\"cid\":7,\"nme\":\"Owls\",\"cur\":\"\"}},\"snc\":[]}");
			var clan = Finish(HttpApi.GetMyClanTop()).GetResponse<ClanTop>().clan;
			var chat = SingletonMonoBehaviour<ChatManager>.Instance;
			chat.Init();
			bool entered = false;

			// As the clan lobby does: connect, then enter the clan's channel (made when it has none).
			chat.Connect(() => chat.EnterOpenChannel(clan.chatUrl, clan.clanId, () => entered = true), null);
			Assert.True(EngineLoop.RunUntil(() => entered, 60));
			var received = new List<BaseMessage>();
			chat.SetMessageReceiveHandler((channel, message) => received.Add(message));
			chat.SendUserOpenChannelMessage(CommonData.team.name, "Hello", null, null);
			Assert.True(EngineLoop.RunUntil(() => received.Count > 0, 60));

			var model = JsonUtility.FromJson<ChatModel>(((UserMessage)received[0]).Message);
			Assert.Equal(ChatMessageType.USER, model.messageType);
			Assert.Equal("Tigers", model.teamName);
			Assert.Equal(3, model.actionUserId);
			Assert.Equal("Hello", chat.MessageBase64Decoding(model.message));
			Assert.Equal(chat.OpenChannelUrl, received[0].ChannelUrl);
			SendBirdClient.Disconnect(() => { });
		}

		// FRIENDS
		[Fact]
		public void Friends_ViewDataArrivesWithRequestsNewestFirst()
		{
			var ui = NewManager<UIManager>();
			var view = NewLayer<FriendView>(ui, UILayerTypes.View);
			server.Register("GET", "/api/friends/ALL", 200, "{\"maf\":30,\"frl\":[{\"fai\":\"a\",\"sdb\":true}]," +
				"\"rdl\":[{\"fai\":\"old\",\"rdm\":1000},{\"fai\":\"new\",\"rdm\":5000},{\"fai\":\"mid\",\"rdm\":3000}]}");

			view.Show();
			Assert.True(EngineLoop.RunUntil(() => Get<FriendViewResponse>(view, "friendViewData") != null, 600));

			var data = Get<FriendViewResponse>(view, "friendViewData");
			Assert.Equal(30, data.maxFriend);
			Assert.Equal(new[] { "new", "mid", "old" }, data.receivedList.Select(f => f.authId));
		}

		// RANKING
		[Fact]
		public void Ranking_TopCountsTheChallengeTimeDownFromItsArrival()
		{
			server.Register("POST", "/api/competition/top/UPDATE?action=read", 200,
				"{\"rst\":{\"competition\":{\"jge\":true,\"chc\":2,\"rct\":300,\"cdp\":50}," +
				"\"competitionNormalTeams\":[{\"slt\":1}]},\"snc\":[]}");

			var top = Finish(HttpApi.PostGetRankingTop(CompetitionReadType.UPDATE)).GetResponse<CompetitionTop>();

			Assert.True(top.competition.joinGame);
			Assert.Equal(2, top.competition.challengeCount);
			Assert.InRange(top.competition.RemainChallengeSecond, 295, 300);
			Assert.Single(top.competitionNormalTeams);
		}

		// REALTIME_BATTLE
		[Fact]
		public void RealtimeBattle_MatchRoomIsCreatedThenOpenedOnItsMatchServer()
		{
			server.Register("POST", "/api/realtimebattle/room?action=create", 200,
				"{\"rst\":{\"serverUrl\":\"" + server.BaseUrl + "\",\"roomId\":5},\"snc\":[]}");
			server.Register("POST", "/rooms/5?action=open", 200, "{\"rst\":null}");
			var view = new GameObject("RCB").AddComponent<RealtimeCommandBattleView>();

			// The match button: open matchmaking, no opponent chosen.
			view.StartCoroutine((IEnumerator)Call(view, "CreateRoom", false, false));
			Assert.True(EngineLoop.RunUntil(() => server.Requests.Any(r => r.PathAndAction == "/rooms/5?action=open")));

			Assert.Equal("0", server.Requests.Single(r => r.PathAndAction == "/api/realtimebattle/room?action=create").Body);
			Assert.Equal("{\"testGame\":false}", server.Requests.Last().Body);
		}
	}
}
