// Stand-in for Unity's Time: every frame of the host advances 1/60 s (times timeScale for the scaled values);
// realtimeSinceStartup follows the real clock.
using System.Diagnostics;

namespace UnityEngine
{
    public static class Time
    {
        internal const float FrameSeconds = 1f / 60f;

        private static readonly Stopwatch s_clock = Stopwatch.StartNew();
        private static float s_timeScale = 1f;

        private static double s_time, s_sinceLoad;

        public static float time { get { return (float)s_time; } }
        public static float deltaTime { get; private set; } = FrameSeconds;
        public static float unscaledDeltaTime { get; private set; } = FrameSeconds;
        public static float timeSinceLevelLoad { get { return (float)s_sinceLoad; } }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static int frameCount { get; private set; }
        public static float realtimeSinceStartup { get { return (float)s_clock.Elapsed.TotalSeconds; } }

        public static float timeScale
        {
            get { return s_timeScale; }
            set { s_timeScale = value < 0f ? 0f : value; }
        }

        /// <summary>Starts a new frame.</summary>
        internal static void Advance()
        {
            frameCount++;
            unscaledDeltaTime = FrameSeconds;
            deltaTime = FrameSeconds * s_timeScale;
            s_time += (1.0 / 60.0) * s_timeScale;
            s_sinceLoad += (1.0 / 60.0) * s_timeScale;
        }

        internal static void LevelLoaded() { s_sinceLoad = 0.0; }

        internal static void ResetAll()
        {
            s_time = 0.0;
            deltaTime = FrameSeconds;
            unscaledDeltaTime = FrameSeconds;
            s_sinceLoad = 0.0;
            frameCount = 0;
            s_timeScale = 1f;
            fixedDeltaTime = 0.02f;
            s_clock.Restart();
        }
    }
}
