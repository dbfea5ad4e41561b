// Stand-in for the Unity player: what it does for this game and no more. It loads the first scene (a
// GameObject with CISceneManager), runs frames at 60 per second, and builds each scene that the code
// loads by name from its root objects: the UI manager (NPBUIManager on a UIRoot, with the layer roots
// that UIManager.GetLayerRoot finds and a camera on layer UI_3D) and, each on its own inactive
// GameObject under its layer root, the views and popups the code shows in that scene. Their child
// objects and art come from prefabs, which are engine content and are not written: each layer is a
// blank prefab instance (UnityEngine.BlankContent), whose children are created as the code asks.
// Usage: UnityPlayer [--seconds S | --frames N]   (default: 20 seconds); Application.Quit also ends it.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading;
using BRIDEREN;
using UnityEngine;
using UnityEngine.SceneManagement;
using Valvador;
using Debug = UnityEngine.Debug;

static class Program
{
	// Scene name -> the views, headers and footers placed in it (class names; the first view is the one shown
	// when LoadLevel names none). The names come from the code's LoadLevel calls and the View<T>, Header<T> and
	// Footer<T> calls of the code that runs in each scene. Every popup is placed in every scene.
	static readonly Dictionary<string, string[]> Scenes = new Dictionary<string, string[]>
	{
		["Intro"] = new[] { "LoginView", "TeamCreationView" },
		["Lobby"] = new[] { "LobbyView", "GameModeBridgeView", "ShopView", "FriendView", "MailBoxView",
			"PlayerManagementView", "GachaShopView", "RankingView", "OfficialLeagueView", "RealtimeCommandBattleView",
			"PlayerLimitBreakView", "PlayerTrainingView", "PlayerSkillView", "PlayerLockerView", "NationalBattleView",
			"ClanView", "BingoView", "HallOfFameView", "PlayerMixerBridgeView", "PlayerMixerMainView",
			"PlayerRarityUpView", "PlayerTransferView", "CommonHeader", "CommonButtons" },
		["LoadingScene"] = new[] { "LoadingView" },
		["Ingame"] = new[] { "GameEntryView", "GamePlayView", "GameResultView" },
		["StarChallenge"] = new[] { "StarChallengeView", "GameReadyView" },
		["OfficialLeague"] = new[] { "OfficialLeagueView" },
		["NationalBattle"] = new[] { "NationalBattleView" },
		["Lineup"] = new[] { "LineupView", "CommonHeader", "CommonButtons" },
	};

	static readonly Dictionary<string, Type> Layers = typeof(UILayer).Assembly.GetTypes()
		.Where(t => typeof(UILayer).IsAssignableFrom(t) && !t.IsAbstract).ToDictionary(t => t.Name);

	static readonly string[] Popups = Layers.Values.Where(t => typeof(UIPopup).IsAssignableFrom(t))
		.Select(t => t.Name).OrderBy(n => n, StringComparer.Ordinal).ToArray();

	static int Main(string[] args)
	{
		double seconds = 20;
		long frames = -1;
		for (int i = 0; i + 1 < args.Length; i += 2)
		{
			if (args[i] == "--seconds") seconds = double.Parse(args[i + 1], CultureInfo.InvariantCulture);
			else if (args[i] == "--frames") frames = long.Parse(args[i + 1]);
		}

		// The first scene's name is not in the code; it is build index 0.
		SceneManager.RegisterSceneBuilder("CI", () => new GameObject("CISceneManager").AddComponent<CISceneManager>());
		foreach (var scene in Scenes)
		{
			var names = scene.Value;
			SceneManager.RegisterSceneBuilder(scene.Key, () => BuildUIScene(names));
		}
		SceneManager.sceneLoaded += (scene, mode) => Console.WriteLine("[UnityPlayer] scene " + scene.name + " loaded");
		SceneManager.LoadScene(0);

		var clock = Stopwatch.StartNew();
		long n = 0;
		for (; (frames < 0 ? clock.Elapsed.TotalSeconds < seconds : n < frames) && !EngineLoop.QuitRequested; n++)
		{
			EngineLoop.Step();
			var wait = TimeSpan.FromSeconds((n + 1) * (double)EngineLoop.FrameTime) - clock.Elapsed;
			if (wait > TimeSpan.Zero) Thread.Sleep(wait);
		}
		Console.WriteLine("[UnityPlayer] stopped after {0} frames, {1:0.0} s, in scene {2}", n, clock.Elapsed.TotalSeconds, SceneManager.GetActiveScene().name);
		return 0;
	}

	static void BuildUIScene(string[] names)
	{
		var root = new GameObject("UI Root");
		root.AddComponent<UIRoot>();
		root.AddComponent<NPBUIManager>();
		var camera = new GameObject("UI3DCamera");
		camera.transform.SetParent(root.transform, false);
		camera.layer = LayerMask.NameToLayer("UI_3D");
		camera.AddComponent<Camera>().cullingMask = 1 << camera.layer;
		var layerRoots = new Dictionary<UILayerTypes, Transform>();
		foreach (var type in new[] { UILayerTypes.View, UILayerTypes.Popup, UILayerTypes.Header, UILayerTypes.Footer })
		{
			layerRoots[type] = new GameObject(type.ToString()).transform;
			layerRoots[type].SetParent(root.transform, false);
		}
		foreach (var name in names.Concat(Popups))
		{
			Type type;
			if (!Layers.TryGetValue(name, out type))
			{
				Debug.LogWarning("[UnityPlayer] " + name + " is not in the build; the scene holds no " + name);
				continue;
			}
			var go = BlankContent.Create(name);
			go.SetActive(false);
			var layer = (UILayer)go.AddComponent(type);
			go.transform.SetParent(layerRoots[layer.LayerType], false);
		}
	}
}
