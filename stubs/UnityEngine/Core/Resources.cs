// Stand-in for the Unity engine (UnityEngine): TextAsset and Resources. Resources.Load answers an asset that the
// player or a test registered under that path (RegisterAsset, stand-in only), else a TextAsset read from
// <AppContext.BaseDirectory>/Resources/<path>.<any extension>, else for a GameObject (or untyped) path a blank
// prefab (BlankContent), else null. Written from the project's callers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        byte[] m_bytes;
        string m_text;

        public TextAsset() : this("") { }
        public TextAsset(string text) { m_text = text ?? ""; }
        internal TextAsset(byte[] bytes, string name) { m_bytes = bytes; this.name = name; }

        public string text => m_text ??= Decode(m_bytes);
        public byte[] bytes => m_bytes ??= Encoding.UTF8.GetBytes(m_text);
        public override string ToString() => text;

        static string Decode(byte[] b)
        {
            int skip = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
            return Encoding.UTF8.GetString(b, skip, b.Length - skip);
        }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> s_registered = new Dictionary<string, Object>();
        static readonly Dictionary<string, TextAsset> s_texts = new Dictionary<string, TextAsset>();

        static string Key(string path) => (path ?? "").Replace('\\', '/').Trim('/');

        // Stand-in only: makes Load(path) answer this asset. A GameObject becomes a prefab: it leaves its scene
        // and its scripts stop getting messages; Instantiate makes live copies of it.
        public static void RegisterAsset(string path, Object asset)
        {
            if (asset is GameObject go && !go.m_isAsset)
            {
                if (go.m_transform.m_parent is not null) go.m_transform.SetParent(null, false);
                bool wasActive = go.activeInHierarchy;
                SceneManagement.SceneManager.RemoveRoot(go);
                go.m_isAsset = true;
                if (wasActive) GameObject.Propagate(go, false);
            }
            s_registered[Key(path)] = asset;
        }

        internal static void ClearRegistered()
        {
            var all = new List<Object>(s_registered.Values);
            s_registered.Clear();
            s_texts.Clear();
            foreach (var o in all) if (o is not null && o.IsAlive) o.DestroyNow();
        }

        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        public static Object Load(string path, Type systemTypeInstance)
        {
            Type type = systemTypeInstance ?? typeof(Object);
            string key = Key(path);
            if (s_registered.TryGetValue(key, out var asset) && asset && type.IsInstanceOfType(asset)) return asset;
            if (!type.IsAssignableFrom(typeof(TextAsset))) return BlankPrefab(key, type);
            if (s_texts.TryGetValue(key, out var cached) && cached) return cached;
            string file = FindFile(key);
            if (file == null) return BlankPrefab(key, type);
            var ta = new TextAsset(File.ReadAllBytes(file), Path.GetFileNameWithoutExtension(file));
            s_texts[key] = ta;
            return ta;
        }

        // A GameObject path that isn't shipped stands for a prefab whose content isn't shipped: a blank one.
        static Object BlankPrefab(string key, Type type)
        {
            if (type != typeof(GameObject) && type != typeof(Object)) return null;
            var go = BlankContent.Create(key.Substring(key.LastIndexOf('/') + 1));
            RegisterAsset(key, go);
            return go;
        }

        static string FindFile(string key)
        {
            string full = Path.Combine(AppContext.BaseDirectory, "Resources", key);
            string dir = Path.GetDirectoryName(full), file = Path.GetFileName(full);
            if (file.Length == 0 || !Directory.Exists(dir)) return null;
            string loose = null;
            foreach (var f in Directory.GetFiles(dir))
            {
                if (f.EndsWith(".meta", StringComparison.OrdinalIgnoreCase)) continue;
                string n = Path.GetFileNameWithoutExtension(f);
                if (n == file) return f;
                if (loose == null && string.Equals(n, file, StringComparison.OrdinalIgnoreCase)) loose = f;
            }
            return loose;
        }

        public static ResourceRequest LoadAsync(string path) => LoadAsync(path, typeof(Object));
        public static ResourceRequest LoadAsync<T>(string path) where T : Object => LoadAsync(path, typeof(T));
        public static ResourceRequest LoadAsync(string path, Type type)
        {
            var r = new ResourceRequest { m_asset = Load(path, type) };
            r.SetDone();
            return r;
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            var op = new AsyncOperation();
            op.SetDone();
            return op;
        }
    }
}
