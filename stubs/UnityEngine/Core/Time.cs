// Stand-in for the Unity engine (UnityEngine): Time. The clock is the frame clock of EngineLoop: each frame
// advances it by EngineLoop.FrameTime (scaled by timeScale for the game time). Written from the project's callers.
namespace UnityEngine
{
    public static class Time
    {
        internal static float s_time, s_unscaledTime, s_delta, s_unscaledDelta, s_levelLoadTime;
        internal static int s_frameCount;
        static float s_timeScale = 1f;

        public static float time => s_time;
        public static float unscaledTime => s_unscaledTime;
        public static float deltaTime => s_delta;
        public static float unscaledDeltaTime => s_unscaledDelta;
        public static float realtimeSinceStartup => s_unscaledTime;
        public static float timeSinceLevelLoad => s_time - s_levelLoadTime;
        public static int frameCount => s_frameCount;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale
        {
            get => s_timeScale;
            set => s_timeScale = value < 0f ? 0f : value;
        }

        internal static void Advance(float frameTime)
        {
            s_frameCount++;
            s_unscaledDelta = frameTime;
            s_delta = frameTime * s_timeScale;
            s_unscaledTime += frameTime;
            s_time += s_delta;
        }

        internal static void ResetClock()
        {
            s_time = s_unscaledTime = s_delta = s_unscaledDelta = s_levelLoadTime = 0f;
            s_frameCount = 0;
            s_timeScale = 1f;
            fixedDeltaTime = 0.02f;
        }
    }
}
