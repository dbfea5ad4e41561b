/*
 * Manages Android's android.net.http.HttpResponseCache through Unity's Java bridge and mirrors its
 * state in two static fields, enabled and lastCacheSize. On first use, the static constructor
 * adopts a cache that is already installed. If none is installed, it installs one on API level 18
 * or higher. The Enabled and MaxSize setters then drive Install and Close. Changing MaxSize while
 * enabled closes the cache and reinstalls it, so the new size takes effect.
 */
using System;
using System.IO;
using UnityEngine;

namespace Valvador
{
    /// <summary>
    /// Android HttpResponse cache.<br/>
    /// http://developer.android.com/reference/android/net/http/HttpResponseCache.html
    /// </summary>
    public static class AndroidHttpResponseCache
    {
        /// <summary>
        /// 67108864 bytes is 64 MiB, the default cache size.
        /// </summary>
        public static long HttpCacheSize = 67108864L; //64 * 1024 * 1024;
        public static string HttpCacheDirectory = Path.Combine(Application.temporaryCachePath, "http");

        static bool enabled = false;
        /// <summary>
        /// Field initializers run in textual order, so HttpCacheSize is already set when this
        /// copies it.
        /// </summary>
        static long lastCacheSize = HttpCacheSize;

        /// <summary>
        /// Enable Cache. Get CacheSize &amp; Install
        /// </summary>
        static AndroidHttpResponseCache()
        {
            // A positive maxSize means a cache is already installed in the process, so it is
            // adopted with its own size rather than reinstalled.
            long size = GetMaxSize();
            if (size > 0)
            {
                enabled = true;
                lastCacheSize = size;
            }
            else
            {
                try
                {
                    // Failures here are only logged, so a failed install leaves enabled false
                    // instead of failing type initialization.
                    if (AndroidOsBuild.SDK_INT >= 18)
                    {
                        Install();
                    }
                }
                catch (Exception e)
                {
                    Debug.LogWarning(e.Message);
                }
            }
        }

        public static bool Enabled
        {
            get { return AndroidHttpResponseCache.enabled; }
            set
            {
                // Setting the current value makes no Java calls.
                if (value != AndroidHttpResponseCache.enabled)
                {
                    if (value)
                    {
                        Install();
                    }
                    else
                    {
                        Close();
                    }
                }
            }
        }

        public static long MaxSize
        {
            get { return AndroidHttpResponseCache.lastCacheSize; }
            set
            {
                if (value != AndroidHttpResponseCache.lastCacheSize)
                {
                    AndroidHttpResponseCache.lastCacheSize = value;
                    // While disabled, the new size is only stored and is used by the next Install.
                    if (Enabled)
                    {
                        Close();
                        Install();
                    }
                }
            }
        }

        public static long GetMaxSize()
        {
            using (var httpResponseCacheClass = new AndroidJavaClass("android.net.http.HttpResponseCache"))
            {
                try
                {
                    using (var cache = httpResponseCacheClass.CallStatic<AndroidJavaObject>("getInstalled"))
                    {
                        return cache.Call<long>("maxSize");
                    }
                }
                catch (System.Exception)
                {
                    // Any failure, including getInstalled returning no cache, gives 0, which the
                    // static constructor reads as not installed.
                    return 0;
                }
            }
        }

        public static void Install(string directory, long maxSize)
        {
            using (var dirJavaObj = new AndroidJavaObject("java.io.File", directory))
            {
                using (var httpResponseCacheClass = new AndroidJavaClass("android.net.http.HttpResponseCache"))
                {
                    // The Java cache object returned by install is released at once; only the
                    // enabled flag records the result.
                    using (httpResponseCacheClass.CallStatic<AndroidJavaObject>("install", dirJavaObj, maxSize))
                    {
                        AndroidHttpResponseCache.enabled = true;
                    }
                }
            }
        }

        public static void Install()
        {
            Install(HttpCacheDirectory, lastCacheSize);
        }

        public static void Close()
        {
            using (var httpResponseCacheClass = new AndroidJavaClass("android.net.http.HttpResponseCache"))
            {
                using (var cache = httpResponseCacheClass.CallStatic<AndroidJavaObject>("getInstalled"))
                {
                    // If no cache is installed this call throws, and enabled keeps its previous
                    // value.
                    cache.Call("close");
                }
                AndroidHttpResponseCache.enabled = false;
            }
        }

        /// <summary>
        /// Delete current HttpResponse cache.
        /// </summary>
        public static void Delete()
        {
            using (var httpResponseCacheClass = new AndroidJavaClass("android.net.http.HttpResponseCache"))
            {
                using (var cache = httpResponseCacheClass.CallStatic<AndroidJavaObject>("getInstalled"))
                {
                    cache.Call("delete");
                }
                // After delete the cache is no longer usable, so the flag is cleared as with
                // Close.
                AndroidHttpResponseCache.enabled = false;
            }
        }
    }
}
