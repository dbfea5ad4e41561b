// Stand-in for the Unity engine (UnityEngine.SceneManagement): Scene, SceneManager, LoadSceneMode. A scene's
// content comes from the builder that the player (or a test) registers under its name; loading a scene by name
// destroys the objects not kept by DontDestroyOnLoad and runs that builder. Written from the project's callers.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    /// <summary>
    /// Keeps scenes in memory. RegisterSceneBuilder stores a named builder, and the order of
    /// registration gives the build indices. LoadScene and LoadSceneAsync only queue a request, and
    /// ProcessPendingLoads then works through the queue in order. The queue stops at the first
    /// async operation whose activation is held back, and later requests wait behind it. A Single
    /// load unloads every loaded scene, destroying its roots. It then runs the builder with
    /// s_building set, so that new roots land in the new scene, calls GameObject.Propagate on every
    /// root and raises sceneLoaded. The DontDestroyOnLoad root list is never unloaded: only
    /// DestroyAll empties it, and ResetScenes replaces it.
    /// </summary>
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    internal sealed class SceneData
    {
        static int s_nextHandle;
        internal readonly int handle = ++s_nextHandle;
        internal string name;
        internal int buildIndex;
        internal bool isLoaded;
        internal readonly List<GameObject> roots = new List<GameObject>();
    }

    public struct Scene : IEquatable<Scene>
    {
        internal readonly SceneData m_data;
        internal Scene(SceneData data) { m_data = data; }

        public string name => m_data?.name;
        public int buildIndex => m_data?.buildIndex ?? -1;
        public bool isLoaded => m_data != null && m_data.isLoaded;
        public bool IsValid() => m_data != null;

        public GameObject[] GetRootGameObjects() => m_data == null ? new GameObject[0] : m_data.roots.ToArray();

        public bool Equals(Scene other) => ReferenceEquals(m_data, other.m_data);
        public override bool Equals(object obj) => obj is Scene s && Equals(s);
        public override int GetHashCode() => m_data?.handle ?? 0;
        public static bool operator ==(Scene a, Scene b) => a.Equals(b);
        public static bool operator !=(Scene a, Scene b) => !a.Equals(b);
    }

    public static class SceneManager
    {
        static readonly Dictionary<string, Action> s_builders = new Dictionary<string, Action>();
        static readonly List<string> s_buildOrder = new List<string>();
        static readonly List<SceneData> s_loaded = new List<SceneData>();
        static readonly List<(string name, LoadSceneMode mode, AsyncOperation op)> s_pending = new List<(string, LoadSceneMode, AsyncOperation)>();
        static SceneData s_active;
        static SceneData s_dontDestroy;
        static SceneData s_building;
        internal static bool HoldsActivation => s_building != null;

        static SceneManager() { ResetScenes(); }

        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static event Action<Scene> sceneUnloaded;

        // Stand-in only: what creates the root objects of the scene of that name (its index is the order of registration).
        public static void RegisterSceneBuilder(string sceneName, Action builder)
        {
            if (!s_builders.ContainsKey(sceneName)) s_buildOrder.Add(sceneName);
            s_builders[sceneName] = builder;
        }

        public static Scene GetActiveScene() => new Scene(s_active);

        // As in Unity, the load itself happens at the start of the next frame.
        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);
        public static void LoadScene(int sceneBuildIndex) => LoadScene(sceneBuildIndex, LoadSceneMode.Single);
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) => LoadScene(NameOf(sceneBuildIndex), mode);
        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            if (Known(sceneName)) s_pending.Add((sceneName, mode, null));
        }

        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) => LoadSceneAsync(NameOf(sceneBuildIndex), LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode) => LoadSceneAsync(NameOf(sceneBuildIndex), mode);
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            if (!Known(sceneName)) return null;
            var op = new AsyncOperation();
            s_pending.Add((sceneName, mode, op));
            return op;
        }

        static string NameOf(int index) => index >= 0 && index < s_buildOrder.Count ? s_buildOrder[index] : "#" + index;

        static bool Known(string sceneName)
        {
            if (sceneName != null && s_builders.ContainsKey(sceneName)) return true;
            Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
            return false;
        }

        // Called by EngineLoop at the start of a frame.
        internal static void ProcessPendingLoads()
        {
            while (s_pending.Count > 0)
            {
                var (name, mode, op) = s_pending[0];
                if (op != null && !op.allowSceneActivation) { op.m_progress = 0.9f; return; }
                s_pending.RemoveAt(0);
                DoLoad(name, mode);
                op?.SetDone();
            }
        }

        static void DoLoad(string sceneName, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
                foreach (var s in s_loaded.ToArray()) Unload(s);
            var scene = NewScene(sceneName, s_buildOrder.IndexOf(sceneName));
            if (mode == LoadSceneMode.Single || s_active == null || !s_active.isLoaded) s_active = scene;
            if (mode == LoadSceneMode.Single) Time.s_levelLoadTime = Time.time;
            // As with a scene's content, every object the builder makes exists (its fields set) before the
            // first Awake: Awake and OnEnable run once the builder returns.
            s_building = scene;
            try { s_builders[sceneName]?.Invoke(); }
            catch (Exception e) { Debug.LogException(e); }
            finally { s_building = null; }
            foreach (var root in AllRoots()) GameObject.Propagate(root, true);
            var h = sceneLoaded;
            if (h != null) foreach (Action<Scene, LoadSceneMode> d in h.GetInvocationList()) Messages.Guard(() => d(new Scene(scene), mode));
        }

        static SceneData NewScene(string name, int buildIndex)
        {
            var s = new SceneData { name = name, buildIndex = buildIndex, isLoaded = true };
            s_loaded.Add(s);
            return s;
        }

        static void Unload(SceneData s)
        {
            foreach (var go in s.roots.ToArray()) go.DestroyNow();
            s.roots.Clear();
            s.isLoaded = false;
            s_loaded.Remove(s);
            var h = sceneUnloaded;
            if (h != null) foreach (Action<Scene> d in h.GetInvocationList()) Messages.Guard(() => d(new Scene(s)));
        }

        // ---- root lists (used by GameObject and Transform) ----
        internal static void AddRoot(GameObject go, SceneData scene)
        {
            scene ??= s_building ?? s_active;
            go.m_scene = scene;
            scene.roots.Add(go);
        }

        internal static void RemoveRoot(GameObject go)
        {
            go.m_scene?.roots.Remove(go);
            go.m_scene = null;
        }

        internal static int RootIndex(GameObject go) => go.m_scene?.roots.IndexOf(go) ?? 0;

        internal static void SetRootIndex(GameObject go, int index)
        {
            var list = go.m_scene?.roots;
            if (list == null) return;
            list.Remove(go);
            list.Insert(Math.Clamp(index, 0, list.Count), go);
        }

        internal static void MoveToDontDestroy(GameObject go)
        {
            if (go.m_scene == s_dontDestroy || go.m_scene == null) return;
            RemoveRoot(go);
            s_dontDestroy.roots.Add(go);
            go.m_scene = s_dontDestroy;
        }

        // Every loaded scene's root list, the DontDestroyOnLoad one last.
        internal static IEnumerable<GameObject> AllRoots()
        {
            foreach (var s in s_loaded.ToArray())
                foreach (var go in s.roots.ToArray()) yield return go;
            foreach (var go in s_dontDestroy.roots.ToArray()) yield return go;
        }

        internal static void DestroyAll()
        {
            s_pending.Clear();
            foreach (var go in new List<GameObject>(AllRoots())) go.DestroyNow();
        }

        internal static void ResetScenes()
        {
            s_builders.Clear();
            s_buildOrder.Clear();
            s_loaded.Clear();
            s_pending.Clear();
            s_building = null;
            s_dontDestroy = new SceneData { name = "DontDestroyOnLoad", buildIndex = -1, isLoaded = true };
            s_active = NewScene("Untitled", -1);
        }
    }
}
