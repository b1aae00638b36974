// Stand-in for Unity's Time (UnityEngine): frame times advanced by EngineLoop.RunFrame; deterministic.
namespace UnityEngine
{
    public static class Time
    {
        static float s_timeScale = 1f;

        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        /// <summary>
        /// Steps only in Advance, so it is fixed within a frame; Unity's reads the real clock and
        /// rises during the frame.
        /// </summary>
        public static float realtimeSinceStartup { get { return unscaledTime; } }
        public static float timeSinceLevelLoad { get { return time - s_levelLoadTime; } }
        public static int frameCount { get; private set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale
        {
            get { return s_timeScale; }
            set { s_timeScale = value < 0f ? 0f : value; }
        }

        static float s_levelLoadTime;

        internal static void Advance(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt;
            deltaTime = dt * s_timeScale;
            unscaledTime += dt;
            time += deltaTime;
        }

        internal static void LevelLoaded() { s_levelLoadTime = time; }

        internal static void Reset()
        {
            s_timeScale = 1f; deltaTime = unscaledDeltaTime = time = unscaledTime = s_levelLoadTime = 0f;
            frameCount = 0; fixedDeltaTime = 0.02f;
        }
    }
}
