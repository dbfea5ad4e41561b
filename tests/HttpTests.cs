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
		public void GetIsStoredAtItsPath()
		{
			server.Register("GET", "/api/players", 200, "[{\"id\":7,\"poi\":1,\"lvl\":3}]");

			Finish(DataHttp.Get("/players", typeof(List<Player>)));

			Assert.Equal(3, CommonData.FindPlayer(7).level);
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
