// Stand-in for Unity's UnityEngine.Time: the frame loop (EngineLoop) advances it by a fixed step.
namespace UnityEngine
{
    public static class Time
    {
        private static float timeScaleValue = 1f;

        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        /// <summary>Scaled time as a double, so that waits of whole frames do not drift (WaitForSeconds, Invoke, Destroy).</summary>
        internal static double Exact { get; private set; }

        public static float time { get; internal set; }
        public static double timeAsDouble { get { return Exact; } }
        public static float unscaledTime { get; internal set; }
        public static float timeSinceLevelLoad { get; internal set; }
        /// <summary>
        /// Grows by the frame step, not by wall-clock time as in Unity.
        /// </summary>
        public static float realtimeSinceStartup { get; internal set; }
        public static int frameCount { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        /// <summary>
        /// Equal to deltaTime here; Unity smooths it over recent frames.
        /// </summary>
        public static float smoothDeltaTime { get { return deltaTime; } }
        public static float maximumDeltaTime { get; set; } = 0.3333333f;

        public static float timeScale
        {
            get { return timeScaleValue; }
            set { timeScaleValue = value < 0f ? 0f : value; }
        }

        internal static void Reset()
        {
            deltaTime = 0f;
            unscaledDeltaTime = 0f;
            time = 0f;
            Exact = 0d;
            unscaledTime = 0f;
            timeSinceLevelLoad = 0f;
            realtimeSinceStartup = 0f;
            frameCount = 0;
            timeScaleValue = 1f;
        }

        internal static void Advance(float step)
        {
            frameCount++;
            unscaledDeltaTime = step;
            deltaTime = step * timeScaleValue;
            Exact += (double)step * timeScaleValue;
            time = (float)Exact;
            timeSinceLevelLoad += deltaTime;
            unscaledTime += step;
            realtimeSinceStartup += step;
        }
    }
}
