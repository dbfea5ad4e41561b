using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Valvador
{
    /// <summary>
    /// One reference to a texture. A reference handed out by a TextureCache counts against its
    /// entry until Dispose; one made from a plain texture holds nothing of the cache.
    /// </summary>
    public class CachedTexture : System.IDisposable
    {
        private TextureCache.Entry entry;
        private bool disposed;

        public Texture Texture { get; private set; }

        public CachedTexture(Texture texture)
        {
            Texture = texture;
        }

        internal CachedTexture(TextureCache.Entry entry)
        {
            this.entry = entry;
            Texture = entry.Texture;
            entry.References++;
        }

        public void Dispose()
        {
            if (disposed)
                return;
            disposed = true;
            if (entry != null)
                entry.References--;
        }

        public static implicit operator Texture(CachedTexture cached)
        {
            return cached != null ? cached.Texture : null;
        }
    }

    /// <summary>
    /// Textures by name or URL: resources are loaded on demand, URLs are downloaded once and kept
    /// under the URL.
    /// </summary>
    public class TextureCache
    {
        internal class Entry
        {
            public Texture Texture;
            public int References;
        }

        private static TextureCache defaultCache;

        private readonly Dictionary<string, Entry> entries = new Dictionary<string, Entry>();
        private readonly Dictionary<string, Coroutine> downloads = new Dictionary<string, Coroutine>();
        private MonoBehaviour runner;

        public static TextureCache DefaultCache
        {
            get
            {
                if (defaultCache == null)
                    defaultCache = new TextureCache();
                return defaultCache;
            }
        }

        /// <summary>
        /// A new reference to the texture kept under key, or null when none is kept.
        /// </summary>
        public CachedTexture Get(string key)
        {
            Entry entry;
            if (key == null || !entries.TryGetValue(key, out entry))
                return null;
            return new CachedTexture(entry);
        }

        /// <summary>
        /// Loads a texture of the resources by name and keeps it; null when there is none.
        /// </summary>
        public CachedTexture Load(string name)
        {
            var cached = Get(name);
            if (cached != null)
                return cached;
            var texture = Resources.Load<Texture2D>(name);
            if (texture == null)
                return null;
            entries[name] = new Entry { Texture = texture };
            return Get(name);
        }

        /// <summary>
        /// Starts the download of url, once for each URL, and keeps the texture under the URL when
        /// it arrives. The returned coroutine ends when the download does; priority is kept for
        /// the callers, downloads run in the order asked.
        /// </summary>
        public Coroutine Download(string url, float priority = 0f)
        {
            Coroutine running;
            if (downloads.TryGetValue(url, out running))
                return running;
            if (runner == null)
            {
                var go = new GameObject("TextureCache");
                Object.DontDestroyOnLoad(go);
                runner = go.AddComponent<CoroutineRunner>();
            }
            running = runner.StartCoroutine(DownloadTexture(url));
            if (running != null && !entries.ContainsKey(url))
                downloads[url] = running;
            return running;
        }

        private IEnumerator DownloadTexture(string url)
        {
            if (entries.ContainsKey(url))
                yield break;
            var www = new WWW(url);
            yield return www;
            downloads.Remove(url);
            if (string.IsNullOrEmpty(www.error) && www.texture != null)
                entries[url] = new Entry { Texture = www.texture };
            else
                Debug.LogWarningFormat("TextureCache: download failed {0} {1}", url, www.error);
        }

        private class CoroutineRunner : MonoBehaviour
        {
        }
    }
}
