/*
 * Describes one asset bundle: where to fetch it, its platform and MD5, and where its file lives
 * under the app's persistent data folder. Instances are built from a URL or an asset record. They
 * are saved as JSON in PlayerPrefs under "AssetBundle-" plus the name, so a later run can Load the
 * record and decide whether the file on disk is still current.
 */
using Valvador.LitJson;
using System.IO;
using System;
using UnityEngine;

namespace Valvador
{
    public class AssetBundleInfo
    {
        [JsonIgnore]
        public static readonly string AssetBundleFolder = "bundles";

        public AssetBundleInfo() { }

        [JsonProperty("name")]
        public string Name { get; private set; }

        [JsonProperty("filename")]
        public string FileName { get; private set; }

        [JsonProperty("platform")]
        public string Platform { get; private set; }

        [JsonProperty("md5")]
        public string MD5 { get; private set; }

        [JsonProperty("url")]
        public string Url { get; private set; }


        [JsonProperty("filesize")]
        public long FileSize { get; set; }

        /// <summary>
        /// Null when FileName is empty; File.Exists on null returns false, so callers then see no
        /// file.
        /// </summary>
        [JsonIgnore]
        public string FilePath { get { return string.IsNullOrEmpty(FileName) ? null : Path.Combine(DownloadPath, FileName); } }

        /// <summary>
        /// Fraction of bytes read, written by the downloader while the request runs.
        /// </summary>
        [JsonIgnore]
        public float DownloadProgress { get; internal set; }

        [JsonIgnore]
        public static string DownloadPath { get { return Path.Combine(UnityEngine.Application.persistentDataPath, AssetBundleFolder); } }

        [JsonIgnore]
        public bool InMemory { get; set; } // ignore disk, load assetbundle from memory

        public static AssetBundleInfo CreateFromUrl(string url)
        {
            // {id}-{platform}-{md5}.unity3d
            AssetBundleInfo info = new AssetBundleInfo();
            var uri = new Uri(url);
            // The last URL segment is the file name; its extension is stripped and the rest is
            // split on '-'.
            string fileName = uri.Segments[uri.Segments.Length - 1];

            info.Url = url;
            info.FileName = Path.GetFileNameWithoutExtension(fileName);
            string[] items = Path.GetFileNameWithoutExtension(info.FileName).Split('-');
            // Fewer than three parts cannot hold both a platform and an MD5, so the URL is
            // rejected with null; exactly three parts give an empty name.
            if (items.Length < 3)
                return null;

            // Reads from the end: the last item is the MD5, the second last the platform, and the
            // items between the first and those two form the name. E.g.
            // "7-hero-pack-aos-AB12.unity3d" gives name "hero-pack", platform "aos" and MD5
            // "ab12".
            info.Platform = items[items.Length - 2];
            info.MD5 = items[items.Length - 1].ToLower(); // 대소문자 구분 안함

            string[] name_elements = new string[items.Length - 3];
            Array.Copy(items, 1, name_elements, 0, name_elements.Length);
            info.Name = string.Join("-", name_elements);

            return info;
        }


        /// <summary>
        /// Takes name and MD5 from the record and the platform from the caller, so unlike the
        /// string overload it never returns null and never differs from the given platform.
        /// </summary>
        public static AssetBundleInfo CreateFromUrl(BRIDEREN.Asset data , string platform)
        {
            AssetBundleInfo info = new AssetBundleInfo();
            var uri = new Uri(data.urlPath);
            string fileName = uri.Segments[uri.Segments.Length - 1];

            info.Url = data.urlPath;
            info.FileName = Path.GetFileNameWithoutExtension(fileName);

            info.Platform = platform;
            info.MD5 = data.hashCode.ToLower(); // 대소문자 구분 안함
            info.Name = data.bundleName;

            return info;
        }

        public static AssetBundleInfo Load(string name)
        {
            // Delete and Store use the same key form.
            string key = "AssetBundle-" + name;
            string data = PlayerPrefs.GetString(key);
            if (string.IsNullOrEmpty(data))
                return null;

            try
            {
                return JsonMapper.ToObject<AssetBundleInfo>(data);
            }
            catch
            {
                // An unreadable record is removed so it is not parsed again, and the bundle is
                // treated as never downloaded.
                PlayerPrefs.DeleteKey(key);
                return null;
            }
        }

        public void Delete()
        {
            // Removes both record and file, so a later Load returns null and the bundle is
            // downloaded again.
            PlayerPrefs.DeleteKey("AssetBundle-" + Name);
            if(File.Exists(FilePath))
                File.Delete(FilePath);
            PlayerPrefs.Save();
        }

        public void Store()
        {
            PlayerPrefs.SetString("AssetBundle-" + Name, JsonMapper.ToJson(this));
            PlayerPrefs.Save();
        }
    }
}
