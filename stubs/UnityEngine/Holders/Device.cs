// Stand-in for the Unity engine (UnityEngine): the device side - Input (nothing is ever pressed), KeyCode, Screen,
// SleepTimeout, SystemInfo, Handheld, RenderSettings and Social (nobody signed in). Written from the project's callers.
using System;

namespace UnityEngine
{
    public enum KeyCode
    {
        Escape = 27,
        A = 97,
        R = 114,
    }

    public static class Input
    {
        public static bool GetKeyDown(KeyCode key) => false;
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    /// <summary>A fixed 1280 x 720 landscape screen.</summary>
    public static class Screen
    {
        public static int width => 1280;
        public static int height => 720;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }

    public static class SystemInfo
    {
        public static string deviceModel => "PC";
        public static string operatingSystem => Environment.OSVersion.ToString();
        public static bool supportsVibration => false;
    }

    public static class Handheld
    {
        public static void Vibrate() { }
    }

    /// <summary>The scene's fog settings, held.</summary>
    public static class RenderSettings
    {
        public static Color fogColor { get; set; } = Color.gray;
        public static float fogStartDistance { get; set; } = 0f;
        public static float fogEndDistance { get; set; } = 300f;
    }

    /// <summary>The platform's social service: no one is signed in, and sign-in always fails.</summary>
    public static class Social
    {
        static readonly SocialPlatforms.ILocalUser user = new OfflineUser();

        public static SocialPlatforms.ILocalUser localUser => user;

        public static void ShowAchievementsUI() { }

        sealed class OfflineUser : SocialPlatforms.ILocalUser
        {
            public bool authenticated => false;
            public void Authenticate(Action<bool> callback) { callback?.Invoke(false); }
        }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }
}
