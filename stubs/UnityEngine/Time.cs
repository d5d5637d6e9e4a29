// Stand-in for UnityEngine's Time (the engine is not available here): frame time advanced by Engine.Step, scaled by timeScale.
namespace UnityEngine
{
    public static class Time
    {
        internal static double s_time, s_realtime;

        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float time { get { return (float)s_time; } }
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }
        /// <summary>
        /// This moves only by each frame's unscaled step, whereas Unity's follows the real clock,
        /// even within a frame.
        /// </summary>
        public static float realtimeSinceStartup { get { return (float)s_realtime; } }

        internal static void Advance(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt;
            deltaTime = dt * timeScale;
            s_time += deltaTime;
            s_realtime += dt;
        }

        internal static void Reset()
        {
            s_time = s_realtime = 0;
            deltaTime = unscaledDeltaTime = 0f;
            timeScale = 1f;
            frameCount = 0;
        }
    }
}
