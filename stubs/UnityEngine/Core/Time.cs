// Stand-in for UnityEngine.Time: a fixed 1/60 s frame, scaled by timeScale; fixed steps of fixedDeltaTime.
namespace UnityEngine
{
    public static class Time
    {
        internal const double FrameSeconds = 1.0 / 60.0;

        internal static double timeD;
        internal static double fixedTimeD;
        internal static double realtimeD;
        internal static double levelLoadTimeD;
        internal static float deltaTimeValue;
        internal static float unscaledDeltaTimeValue;
        internal static float timeScaleValue = 1f;
        internal static float fixedDeltaTimeValue = 0.02f;
        internal static int frameCountValue;
        internal static bool inFixedStep;

        internal static void Reset()
        {
            timeD = 0;
            fixedTimeD = 0;
            realtimeD = 0;
            levelLoadTimeD = 0;
            deltaTimeValue = 0f;
            unscaledDeltaTimeValue = 0f;
            timeScaleValue = 1f;
            fixedDeltaTimeValue = 0.02f;
            frameCountValue = 0;
            inFixedStep = false;
        }

        internal static void BeginFrame()
        {
            frameCountValue++;
            // Each frame counts as exactly 1/60 s in this stub, so deltaTime is 1/60 times
            // timeScale, while Unity measures the real time that passed between frames.
            unscaledDeltaTimeValue = (float)FrameSeconds;
            deltaTimeValue = (float)(FrameSeconds * timeScaleValue);
            timeD += FrameSeconds * timeScaleValue;
            realtimeD += FrameSeconds;
        }

        /// <summary>Scaled time of this frame; inside FixedUpdate the time of the fixed step.</summary>
        public static float time
        {
            get { return (float)(inFixedStep ? fixedTimeD : timeD); }
        }

        /// <summary>Inside FixedUpdate this is fixedDeltaTime, as in the engine.</summary>
        public static float deltaTime
        {
            get { return inFixedStep ? fixedDeltaTimeValue : deltaTimeValue; }
        }

        public static float unscaledDeltaTime
        {
            get { return unscaledDeltaTimeValue; }
        }

        public static float fixedDeltaTime
        {
            get { return fixedDeltaTimeValue; }
            set { fixedDeltaTimeValue = value > 0f ? value : fixedDeltaTimeValue; }
        }

        public static float fixedTime
        {
            get { return (float)fixedTimeD; }
        }

        public static float timeScale
        {
            get { return timeScaleValue; }
            set { timeScaleValue = value < 0f ? 0f : value; }
        }

        public static int frameCount
        {
            get { return frameCountValue; }
        }

        /// <summary>Advances 1/60 s per frame whatever the timeScale.</summary>
        public static float realtimeSinceStartup
        {
            get { return (float)realtimeD; }
        }

        public static float timeSinceLevelLoad
        {
            get { return (float)((inFixedStep ? fixedTimeD : timeD) - levelLoadTimeD); }
        }
    }
}
