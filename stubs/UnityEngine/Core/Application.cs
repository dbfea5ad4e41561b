// Stand-in for the Unity engine (UnityEngine): Application, as the Android player the game is built for reports it,
// run off-device: paths under the temp folder, the log event, frame rate and quit requests. Written from the
// project's callers.
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11,
        LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17
    }

    public enum SystemLanguage { English = 10, Japanese = 22, Korean = 23, Unknown = 42 }

    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        static string s_root;
        static string Root => s_root ??= Path.Combine(Path.GetTempPath(), "unity-standin");

        static string Dir(string sub)
        {
            string p = Path.Combine(Root, sub);
            Directory.CreateDirectory(p);
            return p;
        }

        public static string persistentDataPath => Dir("persistent");
        public static string temporaryCachePath => Dir("cache");
        public static string dataPath => AppContext.BaseDirectory.TrimEnd('/', '\\');
        public static string streamingAssetsPath => Path.Combine(dataPath, "StreamingAssets");

        public static RuntimePlatform platform => RuntimePlatform.Android;
        public static bool isEditor => false;
        /// <summary>
        /// Always false here although platform reports Android; in Unity isMobilePlatform is true
        /// on the Android player.
        /// </summary>
        public static bool isMobilePlatform => false;
        public static bool isPlaying => true;
        public static string version => "1.0.0";
        public static string identifier => "com.standin.game";
        public static string bundleIdentifier => identifier;
        public static string productName => "Game";
        /// <summary>
        /// Language and reachability are fixed values whatever the machine's settings or network,
        /// whereas Unity reads them from the device.
        /// </summary>
        public static SystemLanguage systemLanguage => SystemLanguage.English;
        public static NetworkReachability internetReachability => NetworkReachability.ReachableViaLocalAreaNetwork;
        public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; }

        public static event LogCallback logMessageReceived;

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            // As in Unity, logMessageReceived is raised on the main thread only.
            if (EngineLoop.IsMainThread) Raise(logMessageReceived, condition, stackTrace, type);
            else if (logMessageReceived != null) EngineLoop.Post(() => Raise(logMessageReceived, condition, stackTrace, type));
        }

        [ThreadStatic] static bool t_inHandler;

        static void Raise(LogCallback h, string condition, string stackTrace, LogType type)
        {
            if (h == null || t_inHandler) return;
            t_inHandler = true;
            try
            {
                foreach (LogCallback d in h.GetInvocationList())
                {
                    try { d(condition, stackTrace, type); }
                    catch (Exception e) { Console.WriteLine("Exception in a log handler: " + e); }
                }
            }
            finally { t_inHandler = false; }
        }

        // The stand-in has no window: a quit request is logged and marked for the player (EngineLoop.QuitRequested).
        public static void Quit()
        {
            Debug.Log("Application.Quit");
            EngineLoop.QuitRequested = true;
            foreach (MonoBehaviour mb in EngineLoop.AllObjects(typeof(MonoBehaviour), false)) Messages.Send(mb, "OnApplicationQuit");
        }

        /// <summary>
        /// Only logs the URL; Unity's OpenURL opens it with the device's default handler, such as a
        /// browser.
        /// </summary>
        public static void OpenURL(string url) => Debug.Log("Application.OpenURL: " + url);

    }
}
