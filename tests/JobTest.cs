using System;
using System.Collections;
using System.Reflection;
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

		/// <summary>
		/// Loads the scene as the player builds it (stubs/UnityPlayer: the real NPBUIManager with its layer
		/// roots and the scene's views, headers, footers and every popup as blank instances) and returns its
		/// UI manager. The scene's first view shows at the next frame unless the test shows one before.
		/// </summary>
		public static NPBUIManager OpenScene(string sceneName)
		{
			Program.RegisterScenes();
			UnityEngine.SceneManagement.SceneManager.LoadScene(sceneName);
			EngineLoop.Step();
			return Assert.IsType<NPBUIManager>(UIManager.Instance);
		}

		protected const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

		/// <summary>Calls a screen's own method, private ones too.</summary>
		protected static object Call(object o, string name, params object[] args)
		{
			return o.GetType().GetMethod(name, Members).Invoke(o, args);
		}

		protected static T Get<T>(object o, string name)
		{
			return (T)o.GetType().GetField(name, Members).GetValue(o);
		}

		protected static void Set(object o, string name, object value)
		{
			o.GetType().GetField(name, Members).SetValue(o, value);
		}

		/// <summary>Runs one of the screen's own request coroutines until its loading count is back to zero.</summary>
		protected static void Run(UILayer layer, string coroutine, params object[] args)
		{
			layer.gameObject.SetActive(true);
			layer.StartCoroutine((IEnumerator)Call(layer, coroutine, args));
			Assert.True(EngineLoop.RunUntil(() => !layer.Loading));
		}

		/// <summary>Runs frames until the request has ended.</summary>
		protected static HttpRequest Finish(HttpRequest req)
		{
			Assert.True(EngineLoop.RunUntil(() => req.State.IsFinal()));
			return req;
		}
	}
}
