// Stand-in for Unity: Time (frame time advanced by EngineLoop.Step; scaled and unscaled clocks).
namespace UnityEngine
{
    public static class Time
    {
        static float dt, udt;
        internal static bool inFixedStep;

        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        /// <summary>
        /// This sums unscaled frame times here, so it only moves between frames; Unity's reads the
        /// real clock.
        /// </summary>
        public static float realtimeSinceStartup => unscaledTime;
        public static float deltaTime => inFixedStep ? fixedDeltaTime : dt;
        public static float unscaledDeltaTime => udt;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float fixedTime { get; internal set; }
        public static float maximumDeltaTime { get; set; } = 1f / 3f;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }

        internal static void BeginFrame(float frameDt)
        {
            frameCount++;
            udt = frameDt;
            unscaledTime += frameDt;
            dt = System.Math.Min(frameDt, maximumDeltaTime) * timeScale;
            time += dt;
        }

        internal static void Reset()
        {
            dt = udt = time = unscaledTime = fixedTime = 0;
            frameCount = 0;
            timeScale = 1;
            fixedDeltaTime = 0.02f;
        }
    }
}
