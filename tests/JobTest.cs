using System;
using BRIDEREN;
using UnityEngine;
using Valvador;
using Xunit;

namespace Tests
{
	/// <summary>
	/// Base of the tests that go over HTTP: the game server stand-in on a free loopback port, the
	/// client pointed at it as the init URL's reply would, and a clean engine and CommonData after.
	/// </summary>
	public abstract class JobTest : IDisposable
	{
		protected readonly GameServer.Server server = new GameServer.Server();

		protected JobTest()
		{
			BuildPhaseSetting.Instance.Apply(new ServerSetting { apiUrl = server.BaseUrl + "/api" });
			HttpApi.InitSessionHeader(string.Empty);
		}

		public virtual void Dispose()
		{
			EngineLoop.Reset();
			server.Dispose();
			CommonData.user = null;
			CommonData.team = null;
			CommonData.players = null;
		}

		/// <summary>Runs frames until the request has ended.</summary>
		protected static HttpRequest Finish(HttpRequest req)
		{
			Assert.True(EngineLoop.RunUntil(() => req.State.IsFinal()));
			return req;
		}
	}
}
