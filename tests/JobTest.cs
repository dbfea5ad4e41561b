using System;
using System.Collections;
using System.Linq;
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
			PlayerPrefs.DeleteAll();
			BuildPhaseSetting.Instance.initUrl = server.BaseUrl + "/init?version={0}-{1}";
			BuildPhaseSetting.Instance.Apply(new ServerSetting { apiUrl = server.BaseUrl + "/api" });
			HttpApi.InitSessionHeader(string.Empty);
		}

		/// <summary>The shipped player origins (Resources/PlayerOrigin), as the login's "playerorigin" bundle gives them.</summary>
		protected static void LoadShippedOrigins()
		{
			CommonData.playerOrigins = JsonUtility.FromJson<PlayerOriginContainer>(Resources.Load<TextAsset>("PlayerOrigin/playerorigin").text)
				.playerOrigins.ToDictionary(p => p.playerOriginId);
		}

		public virtual void Dispose()
		{
			EngineLoop.Reset();
			server.Dispose();
			CommonData.user = null;
			CommonData.team = null;
			CommonData.players = null;
			CommonData.playerOrigins = null;
			CommonData.gameData = null;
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

		/// <summary>The DEV login's state and the Lobby scene with the lobby shown and the players synced.</summary>
		protected static NPBUIManager OpenLobby()
		{
			SignIn();
			var ui = OpenScene("Lobby");
			Assert.True(EngineLoop.RunUntil(() => ui.CurrentView is LobbyView));
			var synced = false;
			ui.StartCoroutine(NPBUIManager.SyncAll(ui.CurrentView, () => synced = true));
			Assert.True(EngineLoop.RunUntil(() => synced));
			return ui;
		}

		/// <summary>The player's tap on the active object at a path from a scene root ("UI Root/View/LobbyView/..."),
		/// once its button is enabled.</summary>
		protected static void Tap(string path)
		{
			var go = Active(path);
			var button = go.GetComponent<UIButton>();
			Assert.True(button == null || EngineLoop.RunUntil(() => button.isEnabled, 600), path + " stays disabled");
			Program.Tap(Program.Reveal(go, path));
		}

		/// <summary>The player's typing into the UIInput at a path.</summary>
		protected static void Type(string path, string text)
		{
			Active(path).GetComponent<UIInput>().value = text;
		}

		/// <summary>The active object at a path, once frames have made it so.</summary>
		protected static GameObject Active(string path)
		{
			GameObject go = null;
			Assert.True(EngineLoop.RunUntil(() => (go = Program.Lookup(path, false)) != null, 600), "nothing active at " + path);
			return go;
		}

		/// <summary>The player's tap on a popup's button named after the result (OK, Cancel...), which NGUIPopup
		/// binds; blank content makes it where the code never did, as the player's tap does.</summary>
		protected static void Press(UIPopup popup, PopupResults result)
		{
			Assert.True(EngineLoop.RunUntil(() => popup.gameObject.activeInHierarchy, 600));
			string path = Program.PathOf(popup.transform) + "/" + result;
			Program.Tap(Program.Reveal(Program.Lookup(path, false), path));
		}

		/// <summary>The DEV login against the server's own data (user and team synced) and the shipped master data.</summary>
		protected static void SignIn()
		{
			Finish(HttpApi.PostLogin(new LoginParam { sn = "dev1" }));
			SingletonMonoBehaviour<TextAssetLoader>.Instance.LoadGameData();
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
