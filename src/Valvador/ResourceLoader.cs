/*
 * Keeps a list of loaded asset bundles and serves assets from them, falling back to Resources.
 * LoadAssetBundle opens a bundle from the file recorded by AssetBundleInfo and remembers it under
 * the requested name. It marks names that cannot be found in a static list so they are not tried
 * again. The Load, LoadFrom, GetComponentFrom and LoadAsyncFrom methods go through it or through
 * the loaded list, and look assets up by the last segment of the given path. Bundles named in
 * InitialAssetBundles are opened when the singleton initialises, and all are unloaded when it is
 * destroyed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Valvador
{
    /*
     Resource manager
     유니티 에셋번들 컨트롤러
     */
    public class ResourceLoader : SingletonMonoBehaviour<ResourceLoader>
    {
        /// <summary>
        /// Static, so it outlives any one instance; names stay here until ClearMissingAssetBundles
        /// is called.
        /// </summary>
        private static List<string> missingAssetBundles = new List<string>();

        public static void ClearMissingAssetBundles()
        {
            missingAssetBundles.Clear();
        }

        public string[] InitialAssetBundles;
        List<AssetBundle> assetBundles = new List<AssetBundle>();

        protected override void OnInitialize()
        {
            LoadInitialAssetBundles();
        }

        protected override void OnDestroySingleton()
        {
            foreach (AssetBundle asset in assetBundles)
            {
                // Unload(true) also destroys objects already loaded from each bundle.
                asset.Unload(true);
            }

            assetBundles.Clear();
        }

        void LoadInitialAssetBundles()
        {
            if (InitialAssetBundles != null)
                foreach (string name in InitialAssetBundles)
                    LoadAssetBundle(name);
        }

        /// <summary>
        /// Get AssetBundle file path in reources directory
        /// </summary>
        public static string GetAssetBundlePath(string name)
        {
            // E.g. "ui" gives "AssetBundles/Android/ui.unity3d".
            return string.Format("AssetBundles/Android/{0}.unity3d", name);
        }


        /// <summary>
        /// Load AssetBundle from path
        /// </summary>
        public AssetBundle LoadAssetBundle(string name)
        {
            string path = null;
            // An already loaded bundle is returned first, even if its name was since added to the
            // missing list.
            AssetBundle ab = GetAssetBundle(name);

            if (ab != null)
                return ab;
            // 한 번 찾지 못한 에셋번들은 기록해 두고 다시 로드하지 않는다.
            if (missingAssetBundles.Contains(name))
            {
                return null;
            }

            // path starts null, so the saved record is always consulted; a record that is missing
            // or unreadable leaves path null.
            if (path == null)
            {
                var info = AssetBundleInfo.Load(name);

                if (info != null)
                    path = info.FilePath;
            }

            // Opened only if the file still exists; otherwise ab stays null and the name is marked
            // missing.
            if (path != null && File.Exists(path))
                ab = AssetBundle.LoadFromFile(path);

            if (ab != null)
            {
                // Named after the request so that GetAssetBundle finds it by the same name later.
                ab.name = name;
                assetBundles.Add(ab);
            }
            else
            {
                missingAssetBundles.Add(name);
            }

            return ab;
        }

        /// <summary>
        /// Unload AssetBundle by name
        /// </summary>
        public bool UnloadAssetBundle(string name, bool unloadAllLoadedObjects = false)
        {
            AssetBundle ab = GetAssetBundle(name);

            if (ab == null)
                return false;

            // Removed from the list before unloading; the name is not added to the missing list,
            // so it can be loaded again.
            assetBundles.Remove(ab);
            ab.Unload(unloadAllLoadedObjects);

            return true;
        }

        /// <summary>
        /// Get AssetBundle instance by name
        /// </summary>
        public AssetBundle GetAssetBundle(string name)
        {
            // Case-insensitive linear search over the loaded bundles, e.g. "UI" finds a bundle
            // loaded as "ui".
            return assetBundles.Find(o => name.Equals(o.name, StringComparison.OrdinalIgnoreCase));
        }

        static string getAssetName(string path)
        {
            // E.g. "Prefabs/UI/Button" gives "Button"; a path without '/' is returned whole.
            string[] entries = path.Split('/');
            return entries[entries.Length - 1];
        }

        /// <summary>
        /// Load asset by path from all AssetBundles and Resources
        /// </summary>
        public static T Load<T>(string path) where T : UnityEngine.Object
        {
            // Without a ResourceLoader instance only Resources is searched.
            if (!SingletonMonoBehaviour<ResourceLoader>.HasInstance)
                return Resources.Load<T>(path);

            return SingletonMonoBehaviour<ResourceLoader>.Instance.Load<T>(path, true);
        }

        /// <summary>
        /// Load asset by path from all loaded AssetBundles
        /// </summary>
        public T Load<T>(string path, bool includeResources) where T : UnityEngine.Object
        {
            string assetName = getAssetName(path);
            T o;
            // Bundles are searched in load order and the first one holding an asset of that name
            // wins; Resources is tried with the full path only when no bundle has it.
            foreach (AssetBundle ab in assetBundles)
            {
                o = ab.LoadAsset<T>(assetName);

                if (o != null)
                    return o;
            }

            if (includeResources)
                return Resources.Load<T>(path);

            return null;
        }

        /// <summary>
        /// Load asset by path from AssetBundle
        /// </summary>
        public T LoadFrom<T>(string assetBundleName, string path) where T : UnityEngine.Object
        {
           
            // Loads the bundle on demand; a missing bundle yields null, with no fallback to
            // Resources.
            AssetBundle ab = LoadAssetBundle(assetBundleName);
            
            if (ab == null) 
            {
                return null;
            }

            string assetName = getAssetName(path);
            UnityEngine.Object o = ab.LoadAsset(assetName, typeof(T));
            return o as T;
        }

        public void DumpAudioClips(string assetBundleName)
        {
            AssetBundle ab = LoadAssetBundle(assetBundleName);
            if (ab == null) return;

            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            AudioClip[] clips = ab.LoadAllAssets<AudioClip>();
            foreach (AudioClip clip in clips)
            {
                // One tab-separated line per clip: its name and its length in seconds.
                sb.AppendFormat("{0}\t{1}\n", clip.name, clip.length);
            }

            Debug.Log(sb.ToString());
        }


        /// <summary>
        /// Load asset by path from AssetBundle
        /// </summary>
        public T GetComponentFrom<T>(string assetBundleName, string path) where T : Component
        {
            GameObject o = LoadFrom<GameObject>(assetBundleName, path);

            if (o == null)
                return null;

            return o.GetComponent<T>();
        }

        /// <summary>
        /// Load asset by path asynchronously from AssetBundle
        /// </summary>
        public AssetBundleRequest LoadAsyncFrom<T>(string assetBundleName, string path, Action<T> onComplete = null) where T : UnityEngine.Object
        {
            AssetBundle ab = LoadAssetBundle(assetBundleName);

            // A missing bundle returns null and the callback is never called.
            if (ab == null)
                return null;

            string assetName = getAssetName(path);
            AssetBundleRequest req = ab.LoadAssetAsync(assetName, typeof(T));

            if (onComplete != null)
            {
                // If the request has already finished, the callback runs before this method
                // returns; otherwise it runs once a coroutine has waited for the request.
                if (req.isDone)
                {
                    onComplete(req.asset as T);
                }
                else
                {
                    StartCoroutine(WaitForLoad<T>(req, onComplete));
                }
            }

            return req;
        }

        private IEnumerator WaitForLoad<T>(AssetBundleRequest req, Action<T> onComplete) where T : UnityEngine.Object
        {
            // An AssetBundleRequest can be yielded, so the coroutine resumes when loading
            // finishes.
            yield return req;
            onComplete(req.asset as T);
        }
    }

}
