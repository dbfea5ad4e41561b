// Stand-in for the Unity engine (UnityEngine): AssetBundle, here a plain zip archive whose entries are the
// assets, each named by its entry name. Entries load as TextAssets; other asset kinds have no data (null).
// Written from the project's callers.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        static readonly List<AssetBundle> s_loaded = new List<AssetBundle>();
        readonly List<KeyValuePair<string, byte[]>> m_entries = new List<KeyValuePair<string, byte[]>>();
        readonly Dictionary<string, TextAsset> m_texts = new Dictionary<string, TextAsset>();

        AssetBundle() { }

        static AssetBundle Open(Func<Stream> open, string what)
        {
            try
            {
                var b = new AssetBundle { name = what };
                using (var s = open())
                using (var zip = new ZipArchive(s, ZipArchiveMode.Read))
                    foreach (var e in zip.Entries)
                    {
                        if (e.FullName.EndsWith("/")) continue;
                        using var es = e.Open();
                        var ms = new MemoryStream();
                        es.CopyTo(ms);
                        b.m_entries.Add(new KeyValuePair<string, byte[]>(e.FullName, ms.ToArray()));
                    }
                // A second bundle with the same content loads here without complaint; Unity logs
                // an error and returns null when such a bundle is already loaded.
                s_loaded.Add(b);
                return b;
            }
            catch (Exception e)
            {
                Debug.LogError("Failed to read data for the AssetBundle '" + what + "'. " + e.Message);
                return null;
            }
        }

        public static AssetBundle LoadFromFile(string path) => LoadFromFile(path, 0, 0);
        public static AssetBundle LoadFromFile(string path, uint crc) => LoadFromFile(path, crc, 0);
        /// <summary>
        /// The crc argument is never checked here, so a bundle loads whatever its content; Unity
        /// compares a non-zero crc with the content and fails the load when they differ.
        /// </summary>
        public static AssetBundle LoadFromFile(string path, uint crc, ulong offset)
        {
            if (!File.Exists(path)) { Debug.LogError("Unable to open archive file: " + path); return null; }
            return Open(() => { var f = File.OpenRead(path); f.Seek((long)offset, SeekOrigin.Begin); return f; }, Path.GetFileName(path));
        }
        public static AssetBundle LoadFromMemory(byte[] binary) => LoadFromMemory(binary, 0);
        /// <summary>
        /// The crc argument is ignored here too; in Unity a non-zero crc that does not match the
        /// content makes the load fail.
        /// </summary>
        public static AssetBundle LoadFromMemory(byte[] binary, uint crc) =>
            binary == null ? null : Open(() => new MemoryStream(binary, false), "memory");

        static T Done<T>(T op) where T : AsyncOperation { op.SetDone(); return op; }

        internal static void UnloadAllAssetBundles(bool unloadAllObjects)
        {
            foreach (var b in s_loaded.ToArray()) b.Unload(unloadAllObjects);
        }

        // An asset is named by its entry path or by its file name, with or without extension, in any case.
        int IndexOf(string assetName)
        {
            if (string.IsNullOrEmpty(assetName)) return -1;
            for (int i = 0; i < m_entries.Count; i++)
                if (string.Equals(m_entries[i].Key, assetName, StringComparison.OrdinalIgnoreCase)) return i;
            for (int i = 0; i < m_entries.Count; i++)
            {
                string k = m_entries[i].Key, file = Path.GetFileName(k);
                if (string.Equals(file, assetName, StringComparison.OrdinalIgnoreCase)
                    || string.Equals(Path.GetFileNameWithoutExtension(file), assetName, StringComparison.OrdinalIgnoreCase)
                    || string.Equals(Path.ChangeExtension(k, null), assetName, StringComparison.OrdinalIgnoreCase)) return i;
            }
            return -1;
        }

        Object Asset(int i, Type type)
        {
            if (i < 0 || !type.IsAssignableFrom(typeof(TextAsset))) return null;
            string key = m_entries[i].Key;
            if (!m_texts.TryGetValue(key, out var ta) || !ta)
                m_texts[key] = ta = new TextAsset(m_entries[i].Value, Path.GetFileNameWithoutExtension(key));
            return ta;
        }

        public bool Contains(string name) => IndexOf(name) >= 0;
        public string[] GetAllAssetNames()
        {
            var names = new string[m_entries.Count];
            for (int i = 0; i < names.Length; i++) names[i] = m_entries[i].Key.ToLowerInvariant();
            return names;
        }

        public Object LoadAsset(string name) => LoadAsset(name, typeof(Object));
        public T LoadAsset<T>(string name) where T : Object => LoadAsset(name, typeof(T)) as T;
        public Object LoadAsset(string name, Type type) => Asset(IndexOf(name), type ?? typeof(Object));

        public AssetBundleRequest LoadAssetAsync(string name) => LoadAssetAsync(name, typeof(Object));
        public AssetBundleRequest LoadAssetAsync<T>(string name) where T : Object => LoadAssetAsync(name, typeof(T));
        /// <summary>
        /// The request is complete as soon as it is returned here; in Unity the asset may finish
        /// loading in a later frame.
        /// </summary>
        public AssetBundleRequest LoadAssetAsync(string name, Type type) => Done(new AssetBundleRequest { m_asset = LoadAsset(name, type) });

        public Object[] LoadAllAssets() => LoadAllAssets(typeof(Object));
        public T[] LoadAllAssets<T>() where T : Object
        {
            var l = new List<T>();
            foreach (var o in LoadAllAssets(typeof(T))) l.Add((T)o);
            return l.ToArray();
        }
        public Object[] LoadAllAssets(Type type)
        {
            var l = new List<Object>();
            for (int i = 0; i < m_entries.Count; i++) { var a = Asset(i, type); if (a is not null) l.Add(a); }
            return l.ToArray();
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
            s_loaded.Remove(this);
            if (unloadAllLoadedObjects) foreach (var t in m_texts.Values) if (t) t.DestroyNow();
            m_texts.Clear();
            m_destroyed = true;
        }
    }
}
