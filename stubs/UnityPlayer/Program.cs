// Stand-in for the Unity player: what it does for this game and no more. It loads the first scene (a
// GameObject with CISceneManager), runs frames at 60 per second, and builds each scene that the code
// loads by name from its root objects: the UI manager (NPBUIManager on a UIRoot, with NGUI's camera, the
// layer roots that UIManager.GetLayerRoot finds and a camera on layer UI_3D) and, each on its own inactive
// GameObject under its layer root, the views and popups the code shows in that scene. Their child
// objects and art come from prefabs, which are engine content and are not written: each layer is a
// blank prefab instance (UnityEngine.BlankContent), whose children are created as the code asks.
// It also does the device's part for a user: it reads the player's commands from standard input while the
// frames run, one a frame:
//   tap PATH          the click that NGUI's UICamera delivers to the object at PATH (press, release, click), unless
//                     its collider is off; under a blank prefab instance, a popup's result button the code never
//                     made (its OK) is made first
//   press PATH        the touch alone, and release PATH the lift and click: with a wait between, a long press
//   type PATH TEXT    sets the UIInput at PATH to TEXT, as typing does (its onChange runs); PATH alone empties it
//   submit PATH       the keyboard's done key on the UIInput at PATH (its onSubmit runs)
//   set PATH VALUE    drags the UISlider at PATH to VALUE (0 to 1), or picks the item VALUE of the UIPopupList at
//                     PATH; each runs its onChange
//   wait SECONDS      the next line is read after that many seconds of frames
//   show              prints what is on screen: the current view, the active header and footer and the open
//                     popups (top-most last), each active object under them by path, with the text of each
//                     UILabel, the value of each UIInput, and [button] on what carries a UIButton
// PATH is a path from a scene root, as GameObject.Find takes it.
// Usage: UnityPlayer [--seconds S | --frames N]   (default: 20 seconds); Application.Quit also ends it.
using System;
using System.Collections.Concurrent;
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

// The tests build their scenes with the player's own scene builders.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Tests")]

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

		RegisterScenes();
		SceneManager.sceneLoaded += (scene, mode) => Console.WriteLine("[UnityPlayer] scene " + scene.name + " loaded");
		SceneManager.LoadScene(0);

		var commands = new BlockingCollection<string>();
		new Thread(() => { string line; while ((line = Console.In.ReadLine()) != null) commands.Add(line); }) { IsBackground = true }.Start();
		float readAt = 0f;

		var clock = Stopwatch.StartNew();
		long n = 0;
		for (; (frames < 0 ? clock.Elapsed.TotalSeconds < seconds : n < frames) && !EngineLoop.QuitRequested; n++)
		{
			string command;
			if (Time.unscaledTime >= readAt && commands.TryTake(out command))
			{
				float pause = 0f;
				try { if (!Run(command.Trim(), out pause)) pause = 0f; }
				catch (Exception e) { Debug.LogException(e); }   // as an exception in UICamera's Update is logged
				readAt = Time.unscaledTime + pause;
			}
			EngineLoop.Step();
			var wait = TimeSpan.FromSeconds((n + 1) * (double)EngineLoop.FrameTime) - clock.Elapsed;
			if (wait > TimeSpan.Zero) Thread.Sleep(wait);
		}
		Console.WriteLine("[UnityPlayer] stopped after {0} frames, {1:0.0} s, in scene {2}", n, clock.Elapsed.TotalSeconds, SceneManager.GetActiveScene().name);
		return 0;
	}

	// Registers the builder of each scene of the build.
	internal static void RegisterScenes()
	{
		// The first scene's name is not in the code; it is build index 0.
		SceneManager.RegisterSceneBuilder("CI", () => new GameObject("CISceneManager").AddComponent<CISceneManager>());
		foreach (var scene in Scenes)
		{
			var names = scene.Value;
			SceneManager.RegisterSceneBuilder(scene.Key, () => BuildUIScene(names));
		}
	}

	const float LongPressTime = 0.5f;
	static GameObject pressed;
	static float pressedAt;

	// Runs one of the player's commands; true with the seconds to wait before the next one.
	static bool Run(string command, out float wait)
	{
		wait = 0f;
		if (command.Length == 0) return false;
		Console.WriteLine("[UnityPlayer] > " + command);
		string[] parts = command.Split(' ', 2);
		string arg = parts.Length > 1 ? parts[1].Trim() : string.Empty;
		switch (parts[0])
		{
		case "wait":
			if (!float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out wait)) break;
			return true;
		case "show":
			Show();
			return false;
		case "tap":
		case "press":
		case "release":
			{
				var go = Reveal(Lookup(arg, false), arg);
				if (go == null) { Console.WriteLine("[UnityPlayer] nothing active at " + arg); break; }
				Touch(go, parts[0]);
				return false;
			}
		case "type":
			{
				// A path alone, with no text, empties the field.
				var input = Target<UIInput>(arg, out string text);
				if (input == null) break;
				try { input.value = text; }
				catch (Exception e) { Debug.LogException(e); }
				return false;
			}
		case "submit":
			{
				// The keyboard's done key: the input submits, as UIInput does.
				var input = Target<UIInput>(arg, out string rest);
				if (input == null || rest.Length > 0) break;
				try { input.Submit(); }
				catch (Exception e) { Debug.LogException(e); }
				return false;
			}
		case "set":
			{
				// A slider's thumb dragged to a value from 0 to 1, or a popup list's item picked; each notifies its onChange.
				var slider = Target<UISlider>(arg, out string value);
				var list = slider == null ? Target<UIPopupList>(arg, out value) : null;
				try
				{
					if (slider != null && float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out float v) && v >= 0f && v <= 1f)
						slider.value = v;
					else if (list != null && list.items.Contains(value)) list.value = value;
					else break;
				}
				catch (Exception e) { Debug.LogException(e); }
				return false;
			}
		}
		Console.WriteLine("[UnityPlayer] can't do that: " + command);
		return false;
	}

	// The component of type T on the active object at the path that starts the argument, and the rest of it: the
	// path ends at the last space after which the rest follows (paths may hold spaces, "UI Root").
	static T Target<T>(string arg, out string rest) where T : Component
	{
		var ends = new List<int>();
		for (int i = arg.LastIndexOf(' '); i > 0; i = arg.LastIndexOf(' ', i - 1)) ends.Add(i);
		ends.Add(arg.Length);
		foreach (int i in ends)
		{
			var go = Lookup(arg.Substring(0, i), false);
			var target = go == null ? null : go.GetComponents<T>().FirstOrDefault();
			if (target == null) continue;
			rest = i < arg.Length ? arg.Substring(i + 1) : string.Empty;
			return target;
		}
		rest = null;
		return null;
	}

	internal static void Tap(GameObject go) => Touch(go, "tap");

	// What UICamera sends to the object under a finger that touches and lifts: a tap is both, and a press held
	// over a wait ("press", "wait", "release") is a long press.
	static void Touch(GameObject go, string kind)
	{
		// UICamera's touch reaches only an enabled collider: one whose colliders are all off takes none (a disabled
		// button). An object without a collider (blank content) takes it.
		var colliders = go.GetComponents<Collider>();
		if (colliders.Length > 0 && !colliders.Any(c => c.enabled))
		{
			Console.WriteLine("[UnityPlayer] the touch passes over " + PathOf(go.transform) + ": its collider is off");
			return;
		}
		UICamera.currentTouch = UICamera.GetTouch(0, true);
		UICamera.currentTouch.pos = UICamera.lastEventPosition = Vector2.zero;
		if (kind != "release")
		{
			UICamera.onPress?.Invoke(go, true);
			go.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
			pressed = go;
			pressedAt = Time.unscaledTime;
		}
		if (kind != "press")
		{
			// A touch held for the long-press time is a long press before it lifts, as UICamera notifies it.
			if (pressed == go && Time.unscaledTime - pressedAt >= LongPressTime)
				go.SendMessage("OnLongPress", SendMessageOptions.DontRequireReceiver);
			pressed = null;
			UICamera.onPress?.Invoke(go, false);
			go.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
			go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
		}
	}

	// The active object at a path from a scene root, as GameObject.Find takes it, without creating anything.
	internal static GameObject Lookup(string path, bool report = true)
	{
		string[] names = path.Trim('/').Split('/');
		Transform t = Deepest(names, out int reached);
		if (t != null && reached == names.Length && t.gameObject.activeInHierarchy) return t.gameObject;
		if (report) Console.WriteLine("[UnityPlayer] nothing active at " + path);
		return null;
	}

	// The deepest object that stands along a path of names from a scene root, and how many names it took in.
	static Transform Deepest(string[] names, out int reached)
	{
		var root = GameObject.Find("/" + names[0]);
		Transform t = root == null ? null : root.transform;
		int i = t == null ? 0 : 1;
		for (Transform c; i < names.Length && t != null && (c = t.Cast<Transform>().FirstOrDefault(x => x.name == names[i])) != null; i++)
			t = c;
		reached = i;
		return t;
	}

	// A popup's result button (OK, Cancel, Yes, No, Close, which NGUIPopup binds by name) that a blank prefab instance
	// holds though the code never looked it up or gave it its UIButton: under the active blank object deepest on the
	// path, the rest of the path is looked up as the code would (blank content creates it), it gets its UIButton, and
	// the popup binds it as it binds its buttons (once; the code may have made it after the popup bound its own).
	internal static GameObject Reveal(GameObject go, string path)
	{
		string[] names = path.Trim('/').Split('/');
		if (!Enum.TryParse(names[names.Length - 1], true, out PopupResults result) || result.IsNone()) return go;
		if (go == null)
		{
			Transform t = Deepest(names, out int reached);
			var made = t == null || reached == names.Length || !t.gameObject.activeInHierarchy ? null : t.Find(string.Join("/", names.Skip(reached)));
			if (made == null) return null;
			go = made.gameObject;
		}
		if (go.GetComponents<UIButton>().Length == 0 && go.GetComponent<UIButton>() != null)
			Console.WriteLine("[UnityPlayer] blank content holds the button " + path);
		go.SendMessageUpwards("BindResultButtons", SendMessageOptions.DontRequireReceiver);
		return go;
	}

	static void Show()
	{
		var ui = UIManager.Instance;
		if (ui == null) { Console.WriteLine("[show] no UI manager in scene " + SceneManager.GetActiveScene().name); return; }
		var layers = new List<UILayer>();
		if (ui.CurrentView != null) layers.Add(ui.CurrentView);
		foreach (var type in new[] { UILayerTypes.Header, UILayerTypes.Footer })
			layers.AddRange(ui.GetLayerRoot(type).GetComponentsInChildren<UILayer>(false).Where(l => l.transform.parent == ui.GetLayerRoot(type)));
		layers.AddRange(ui.CurrentPopups.Where(p => p != null && p.gameObject.activeInHierarchy));
		Console.WriteLine("[show] scene " + SceneManager.GetActiveScene().name);
		foreach (var layer in layers)
		{
			Console.WriteLine("[show] " + layer.LayerType.ToString().ToLowerInvariant() + " " + layer.GetType().Name);
			Print(layer.transform, PathOf(layer.transform));
		}
	}

	static void Print(Transform t, string path)
	{
		var line = "  " + path;
		foreach (var label in t.GetComponents<UILabel>()) line += " \"" + label.text + "\"";
		foreach (var input in t.GetComponents<UIInput>()) line += " [input \"" + input.value + "\"]";
		if (t.GetComponents<UIButton>().Length > 0) line += " [button]";
		Console.WriteLine(line);
		foreach (Transform child in t)
			if (child.gameObject.activeSelf) Print(child, path + "/" + child.name);
	}

	internal static string PathOf(Transform t) => t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;

	static void BuildUIScene(string[] names)
	{
		// The match scene's field: its manager (MgrIngame, a blank prefab instance) and the backdrop it finds by tag.
		if (names.Contains("GamePlayView"))
		{
			BlankContent.Create("MgrIngame").AddComponent<BRIDEREN.Ingame.MgrIngame>();
			BlankContent.Create("Background").tag = "Background";
		}
		var root = new GameObject("UI Root");
		root.AddComponent<UIRoot>();
		root.AddComponent<NPBUIManager>();
		var uiCamera = new GameObject("Camera");
		uiCamera.transform.SetParent(root.transform, false);
		uiCamera.layer = LayerMask.NameToLayer("UI");
		uiCamera.AddComponent<Camera>().cullingMask = 1 << uiCamera.layer;
		uiCamera.AddComponent<UICamera>();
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
