/*
 * Downloads asset bundles given as URLs or asset records and keeps only those for the "aos"
 * platform. It skips any bundle whose saved PlayerPrefs record and file on disk still match by
 * file name, MD5 and size. Download queues the rest and starts the DownloadAssetBundles coroutine,
 * which keeps up to MaxConcurrentDownload HTTP requests running, passes each finished one to
 * OnDownload and updates progress every frame. OnDownload checks the hash, then either keeps the
 * bundle in memory or stores its record for reuse from disk. The first failure ends the run in
 * Error; Abort, also called from OnDestroy, ends a running one in Aborted.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using HashFunc=System.Security.Cryptography;

namespace Valvador
{
    public class AssetBundleDownloader : SingletonMonoBehaviour<AssetBundleDownloader>
    {

        public static readonly string Platform = "aos";
        /// <summary>
        /// Upper bound on requests in flight; the fill loop in DownloadAssetBundles starts new
        /// requests only while fewer than this are running.
        /// </summary>
        public int MaxConcurrentDownload = 1;

        /// <summary>
        /// queue holds bundles not yet started and requests the live HTTP requests. downloading
        /// holds the infos being fetched, exceptions the failures of the current run, and
        /// assetBundles the bundles downloaded in memory, keyed by bundle name.
        /// </summary>
        Queue<AssetBundleInfo> queue = new Queue<AssetBundleInfo>();
        List<HttpRequest> requests = new List<HttpRequest>();
        List<AssetBundleInfo> downloading = new List<AssetBundleInfo>();
        List<DownloadException> exceptions = new List<DownloadException>();
        Dictionary<string, AssetBundle> assetBundles = new Dictionary<string, AssetBundle>();
        States state = States.Initialized;

        /// <summary>
        /// When true, disk downloads are also hashed and checked against the MD5; in-memory
        /// downloads are always checked.
        /// </summary>
        private bool compareHash = true;

        public bool CompareHash
        {
            get { return compareHash; }
            set { compareHash = value; }
        }

        public States State
        {
            get { return state; }
            private set { state = value; }
        }

        public bool IsDownloading
        {
            get { return State == States.Downloading; }
        }

        public bool IsEnd
        {
            // Complete, Error and Aborted all count as ended, since they follow Complete in the
            // States enum; Initialized and Downloading do not.
            get { return State >= States.Complete; }
        }

        public int TotalDownload
        {
            get;
            private set;
        }

        public int Downloaded
        {
            get;
            private set;
        }

        public List<AssetBundleInfo> Downloading
        {
            get { return downloading; }
        }

        public List<DownloadException> Exceptions
        {
            get { return exceptions; }
        }

        void OnDestroy()
        {
            Abort();
        }

        /// <summary>
        /// Only bundles downloaded in memory are held here; the dictionary indexer throws
        /// KeyNotFoundException for any other name.
        /// </summary>
        public AssetBundle GetAssetBundle(string name)
        {
            return assetBundles[name];
        }

        public bool Download(List<string> urls)
        {
            // One run at a time; calling again while downloading throws instead of merging the
            // lists.
            if(IsDownloading)
            {
                throw new System.Exception("Already downloading");
            }

            // Bundles from an earlier in-memory run are unloaded together with their loaded
            // objects before the new list is processed.
            foreach (AssetBundle ab in assetBundles.Values)
            {
                ab.Unload(true);
            }

            assetBundles.Clear();

            // URLs that CreateFromUrl cannot parse come back null and are dropped here, along with
            // bundles for other platforms.
            List< AssetBundleInfo> infos = urls.ConvertAll(AssetBundleInfo.CreateFromUrl);
            infos.RemoveAll(a => a == null || a.Platform != Platform);

            foreach (AssetBundleInfo info in infos)
            {
                AssetBundleInfo prev = AssetBundleInfo.Load(info.Name);
                if (prev != null)
                {
                    string filePath = prev.FilePath;
                    if (File.Exists(filePath))
                    {
                        long length = new FileInfo(filePath).Length;
                        // Reuse needs the same file name and MD5 as the saved record, and the file
                        // on disk must still have the recorded size. E.g. a record of 1048576
                        // bytes with a 1000000-byte file on disk is downloaded again.
                        if (info.FileName == prev.FileName && info.MD5 == prev.MD5 && prev.FileSize == length)
                            // 일치하면 다운로드 안하고 기존 파일 사용
                            continue;
                    }
                    else
                    {
                        // A record without its file is removed, so the bundle is fetched from
                        // scratch.
                        prev.Delete();
                    }
                }

                queue.Enqueue(info);
            }

            State = States.Downloading;
            // Counts only queued bundles: with 5 URLs of which 3 are reused, TotalDownload is 2
            // and Downloaded counts up from 0 to at most 2.
            TotalDownload = queue.Count;
            Downloaded = 0;

            downloading.Clear();
            exceptions.Clear();

            // With nothing to fetch, State goes straight to Complete and false tells the caller no
            // coroutine was started.
            if (TotalDownload > 0)
            {
                // Started by name so that Abort can stop it with StopCoroutine using the same
                // string.
                StartCoroutine("DownloadAssetBundles");
                return true;
            }
            else
            {
                State = States.Complete;
                return false;
            }
        }

        public static string GetFileMD5(string file)
        {
            // Result is lowercase hex with no dashes, 32 characters for the 16 hash bytes, e.g.
            // bytes AB 01 ... become "ab01...", the same form as AssetBundleInfo.MD5.
            using (var md5 = HashFunc.MD5.Create())
            using (var stream = File.OpenRead(file))
                return System.BitConverter.ToString(md5.ComputeHash(stream)).Replace("-", string.Empty).ToLower();
        }

        //추가 로직
        public List<BRIDEREN.Asset> CollectDownload(List<BRIDEREN.Asset> urls, List<string> inMemory = null)
        {
            // This local list shadows the field of live HTTP requests; it collects the assets that
            // still need fetching, and nothing is queued or started.
            List<BRIDEREN.Asset> requests = new List<BRIDEREN.Asset>();

            foreach (BRIDEREN.Asset url in urls)
            {
                AssetBundleInfo info = AssetBundleInfo.CreateFromUrl(url, Platform);
                if (info.Platform != Platform)
                {
                    continue;
                }

                // Bundles named in inMemory skip the disk check and are always reported as needing
                // download.
                info.InMemory = inMemory != null && inMemory.Contains(info.Name);


                if (!info.InMemory)
                {
                    AssetBundleInfo prev = AssetBundleInfo.Load(info.Name);
                    if (prev != null)
                    {
                        string filePath = prev.FilePath;
                        if (File.Exists(filePath))
                        {
                            long prevFileSize = new FileInfo(filePath).Length;
                            string prevFileMD5 = prev.MD5;

                            if (info.FileName == prev.FileName && info.MD5 == prevFileMD5 &&
                                prev.FileSize == prevFileSize)
                                // 일치하면 다운로드 안하고 기존 파일 사용
                                continue;
                        }
                        else
                        {
                            // PlayerPrefs에 달랑 값만 쓴 경우가 있음
                            prev.Delete();
                        }
                    }
                }

                requests.Add(url);
            }

            return requests;
        }

        public bool Download(List<BRIDEREN.Asset> urls, List<string> inMemory = null)
        {
            if (IsDownloading)
            {
                throw new System.Exception("Already downloading");
            }

            foreach (AssetBundle ab in assetBundles.Values)
            {
                if (ab != null)
                {
                    ab.Unload(true);
                }
            }

            assetBundles.Clear();

            List<AssetBundleInfo> infos = new List<AssetBundleInfo>();

            foreach (BRIDEREN.Asset url in urls)
            {
                var data = AssetBundleInfo.CreateFromUrl(url, Platform);
                infos.Add(data);
            }

            infos.RemoveAll(a => a.Platform != Platform);

            foreach (AssetBundleInfo info in infos)
            {
                // In-memory bundles are always fetched, since OnDownload loads them straight from
                // the response and keeps no file or record for them.
                info.InMemory = inMemory != null && inMemory.Contains(info.Name);

                if (!info.InMemory)
                {
                    AssetBundleInfo prev = AssetBundleInfo.Load(info.Name);
                    if (prev != null)
                    {
                        string filePath = prev.FilePath;
                        if (File.Exists(filePath))
                        {
                            long prevFileSize = new FileInfo(filePath).Length;
                            string prevFileMD5 = prev.MD5;
                            
                            if (info.FileName == prev.FileName && info.MD5 == prevFileMD5 &&
                                prev.FileSize == prevFileSize)
                                // 일치하면 다운로드 안하고 기존 파일 사용
                                continue;
                        }
                        else
                        {
                            // PlayerPrefs에 달랑 값만 쓴 경우가 있음
                            prev.Delete();
                        }
                    }
                }

                queue.Enqueue(info);
            }

            State = States.Downloading;
            TotalDownload = queue.Count;
            Downloaded = 0;

            downloading.Clear();
            exceptions.Clear();

            if (TotalDownload > 0)
            {
                StartCoroutine("DownloadAssetBundles");
                return true;
            }
            else
            {
                State = States.Complete;
                return false;
            }

        }

        // Abort all downloading, queued
        public void Abort()
        {
            // Has effect only during a run; afterwards State is left as it is.
            if(IsDownloading)
            {
                StopCoroutine("DownloadAssetBundles");
                // Live requests are disposed and the queue is emptied; bundles that already
                // finished keep their stored records, and downloading and exceptions are left as
                // they were.
                requests.ForEach(req => req.Dispose());
                requests.Clear();
                queue.Clear();

                State = States.Aborted;
            }
        }


        // when HTTP download completed, it will be handled
        // HTTP request should be disposed here!
        void OnDownload(HttpRequest req)
        {
            Exception error = null;
            // Tag carries the AssetBundleInfo set when the request was opened in
            // DownloadAssetBundles.
            AssetBundleInfo info = (AssetBundleInfo)req.Tag;

            // The bundle leaves the in-progress list whatever the outcome.
            downloading.RemoveAll(d => d.Name == info.Name);

            if (req.ResultState.IsOK())
            {
                // hash check will be done only when hash computation is requested
                if(!req.ComputeHash || req.ResponseHash.ToLower() == info.MD5)
                {
                    // The old record and file are replaced only after the new download has passed
                    // the check.
                    AssetBundleInfo prev = AssetBundleInfo.Load(info.Name);
                    if (prev != null)
                    {
                        // remove old file and key
                        prev.Delete();
                    }

                    if (info.InMemory)
                    {
                        // if InMemory, store it
                        assetBundles[info.Name] = AssetBundle.LoadFromMemory(req.ResponseBytes);
                    }
                    else
                    {
                        // store info to PlayerPrefs
                        info.FileSize = new FileInfo(info.FilePath).Length;
                        // FileSize was just read from the file written by DownloadTo, so the next
                        // Download can compare it with the file on disk.
                        info.Store();
                    }

                    // Counts successes only; a failed bundle never adds to Downloaded.
                    Downloaded++;
                }
                else
                {
                    Debug.Log("ResHash : " + req.ResponseHash);
                    Debug.Log("MD5 : " + info.MD5);

                    // will retry 
                    if (File.Exists(info.FilePath))
                        File.Delete(info.FilePath);

                    // The partly written file was deleted just above, so the bundle is downloaded
                    // afresh on a later run.
                    error = new Exception("MD5 mismatch");
                }
            }
            else if(req.Exception != null)
            {
                // Order of checks: a transport exception first, then a finished request with a
                // non-OK status code, and otherwise the request's own final state.
                error = req.Exception;
            }
            else if (req.State.IsDone())
            {
                error = new Exception("HTTP client error : " + req.StatusCode);
            }
            else 
            {
                error = new Exception("HTTP client error : " + req.State);
            }

            // Disposed here whatever the outcome, so the coroutine only has to remove it from
            // requests.
            req.Dispose();

            //if an error occurs, it will be reserved
            if (error != null)
                exceptions.Add(new DownloadException { info = info, ex = error });
        }


        IEnumerator DownloadAssetBundles()
        {
            // Final means finished in any way, success or failure; such requests are handed to
            // OnDownload and then removed.
            Predicate<HttpRequest> isFinal = req => req.State.IsFinal();

            // DownloadTo writes under this folder, which must exist first.
            if (!Directory.Exists(AssetBundleInfo.DownloadPath))
                Directory.CreateDirectory(AssetBundleInfo.DownloadPath);

            // Runs while work remains and no Abort has happened; Abort also stops the coroutine
            // itself.
            while (IsDownloading && (queue.Count > 0 || requests.Count > 0))
            {
                // handle HTTP download is completed or error
                if (requests.FindIndex(isFinal) >= 0)
                {
                    List<HttpRequest> finalizedRequests = requests.FindAll(isFinal);
                    foreach (HttpRequest req in finalizedRequests)
                    {
                        try
                        {
                            OnDownload(req);
                        }
                        catch (Exception ex)
                        {

                            // If OnDownload throws, the request is disposed here and the failure
                            // is recorded against its bundle.
                            req.Dispose();

                            exceptions.Add(new DownloadException { info = (AssetBundleInfo)req.Tag, ex = ex });
                        }
                    }

                    requests.RemoveAll(isFinal);

                    // Checked only after the whole batch of finished requests is handled, so
                    // several failures in one frame are all recorded before stopping.
                    if (exceptions.Count > 0)
                    {
                        State = States.Error;
                        break;
                    }
                }

                //compute progress
                
                foreach(HttpRequest req in requests)
                {
                    AssetBundleInfo info = req.Tag as AssetBundleInfo;
                    if (req.ExpectedResponseLength > 0)
                    {
                        // Ratio of bytes read to expected length, e.g. 512 of 2048 gives 0.25;
                        // when the length is unknown (0 or less) the previous value stays.
                        info.DownloadProgress = (float)req.TotalRead / req.ExpectedResponseLength;
                    }
                }
                

                // Refills free slots: with MaxConcurrentDownload 2 and one request running, one
                // more bundle is dequeued and started.
                while (requests.Count < MaxConcurrentDownload && queue.Count > 0)
                {
                    AssetBundleInfo info = queue.Dequeue();
                    HttpRequest req = HttpRequestFactory.Open("GET", info.Url);
                    req.Tag = info;
                    // In-memory bundles are fetched with Send and always hashed; disk bundles
                    // stream to FilePath and are hashed only when CompareHash is set.
                    req.UseCaches = info.InMemory;
                    req.ComputeHash = info.InMemory || CompareHash;
                    req.DecompressGZip = true;
                    downloading.Add(info);

                    if (info.InMemory)
                        req.Send();
                    else
                        req.DownloadTo(info.FilePath);

                    requests.Add(req);
                }

                // Yields a frame only while requests are running; once nothing is left, the loop
                // condition ends it.
                if (requests.Count > 0)
                    yield return null;
            }

            // After an Error break, bundles still queued are dropped and running requests are
            // disposed.
            queue.Clear();
            requests.ForEach(req => req.Dispose());
            requests.Clear();

            //if aborted, it is not changed
            if(IsDownloading)
                State = States.Complete;
        }

        /// <summary>
        /// Order matters: IsEnd treats every value from Complete onward as ended.
        /// </summary>
        public enum States // AssetBundleDownloader의 상태를 표시
        {
            Initialized,
            Downloading,
            Complete,
            Error,
            Aborted,
        }

        /// <summary>
        /// Pairs a failed bundle with the exception that ended its download.
        /// </summary>
        public class DownloadException
        {
            public AssetBundleInfo info;
            public System.Exception ex;
        }
    }
}
