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
	/// The HTTP path (HttpApi, HttpApiUtils, DataHttp, HttpRequest) against the game server
	/// stand-in on a free loopback port.
	/// </summary>
	public class HttpTests : JobTest
	{
		[Fact]
		public void LoginKeepsTheSessionHeaderAndAppliesTheSync()
		{
			server.Register("POST", "/api/user?action=login", 200,
				"{\"rst\":{\"uid\":1,\"nme\":\"Tigers\"},\"snc\":[" +
				"{\"pth\":\"user\",\"mtd\":0,\"val\":{\"uid\":1,\"gld\":500}}," +
				"{\"pth\":\"team\",\"mtd\":0,\"val\":{\"uid\":1,\"nme\":\"Tigers\",\"lvl\":4}}]}",
				new Dictionary<string, string> { { HttpApi.SessionHeaderName, "c2VydmVy" }, { "Set-Cookie", "SID=42" } });

			var login = Finish(HttpApi.PostLogin(new LoginParam { sn = "dev1" }));

			Assert.Equal("Tigers", login.GetResponse<Team>().name);
			Assert.Equal(500, CommonData.user.gold);
			Assert.Equal(4, CommonData.team.level);
			Finish(HttpApi.PostAssetInfo());
			var next = server.Requests.Last(r => r.PathAndAction == "/api/asset?action=check");
			Assert.Equal("c2VydmVy", next.Headers[HttpApi.SessionHeaderName]);
			Assert.Equal("SID=42", next.Headers["Cookie"]);
		}

		[Fact]
		public void GetIsStoredAtItsPath()
		{
			server.Register("GET", "/api/players", 200, "[{\"id\":7,\"poi\":1,\"lvl\":3}]");

			Finish(DataHttp.Get("/players", typeof(List<Player>)));

			Assert.Equal(3, CommonData.FindPlayer(7).level);
		}

		[Fact]
		public void ErrorReplyReachesOnHttpError()
		{
			server.Register("POST", "/api/coupon?action=redeem", 400, "{\"cod\":30001,\"msg\":\"used\",\"eac\":3}");
			HttpRequest failed = null;
			DataHttp.HttpErrorHandler handler = req => failed = req;
			DataHttp.OnHttpError += handler;
			try
			{
				Finish(HttpApi.PostCouponCode("ABC"));
			}
			finally
			{
				DataHttp.OnHttpError -= handler;
			}

			Assert.Equal(HttpResultStates.ClientError, failed.ResultState);
			Assert.Equal(30001, failed.GetErrorResult().code);
			Assert.Equal(ErrorAction.HOME, failed.GetErrorResult().errorAction);
		}

		/// <summary>Receives the sync messages as a view of the scene would.</summary>
		private class SyncCountingUIManager : UIManager
		{
			public int PlayersSyncs;

			private void OnSyncPlayers()
			{
				PlayersSyncs++;
			}
		}

		[Fact]
		public void ReplySyncReachesTheSceneOncePerMember()
		{
			var ui = new GameObject("UI").AddComponent<SyncCountingUIManager>();
			server.Register("POST", "/api/coupon?action=redeem", 200,
				"{\"rst\":null,\"snc\":[{\"pth\":\"/players/7\",\"mtd\":1},{\"pth\":\"/players/8\",\"mtd\":1}]}");

			Finish(HttpApi.PostCouponCode("ABC"));

			Assert.Equal(1, ui.PlayersSyncs);
		}

		[Fact]
		public void RequestPastItsTimeoutEndsTimedOut()
		{
			server.Register("GET", "/rooms/5/challenge/0", 200, "{}", null, 5000);
			var room = new MatchRoomInfo { serverUrl = server.BaseUrl, roomId = 5 };

			var req = Finish(HttpApi.WatchPvPChallenge(room, 0, 300));

			Assert.Equal(HttpRequestStates.TimedOut, req.State);
			Assert.Equal(HttpResultStates.TimedOut, req.ResultState);
		}
	}
}
