// A stand-in for UnityEngine.Time, written from this project's callers.
namespace UnityEngine
{
    public static class Time
    {
        internal static double s_Time;
        internal static float s_DeltaTime;
        internal static double s_UnscaledTime;
        internal static float s_UnscaledDeltaTime;
        internal static double s_FixedTime;
        internal static double s_LevelLoadTime;
        internal static int s_FrameCount;
        internal static bool s_InFixedStep;
        private static float s_TimeScale = 1f;
        private static float s_FixedDeltaTime = 0.02f;

        public static float time
        {
            get { return (float)(s_InFixedStep ? s_FixedTime : s_Time); }
        }

        public static float deltaTime
        {
            get { return s_InFixedStep ? s_FixedDeltaTime : s_DeltaTime; }
        }

        public static float unscaledTime
        {
            get { return (float)s_UnscaledTime; }
        }

        public static float unscaledDeltaTime
        {
            // Inside a fixed step this stub still returns the frame's unscaled delta, whereas
            // Unity returns Time.fixedUnscaledDeltaTime when it is read from FixedUpdate.
            get { return s_UnscaledDeltaTime; }
        }

        public static float timeScale
        {
            get { return s_TimeScale; }
            set { s_TimeScale = value < 0f ? 0f : value; }
        }

        public static float fixedDeltaTime
        {
            get { return s_FixedDeltaTime; }
            set { s_FixedDeltaTime = value > 0.0001f ? value : 0.0001f; }
        }

        public static int frameCount
        {
            get { return s_FrameCount; }
        }

        public static float timeSinceLevelLoad
        {
            get { return (float)((s_InFixedStep ? s_FixedTime : s_Time) - s_LevelLoadTime); }
        }

        internal static void Reset()
        {
            s_Time = 0f;
            s_DeltaTime = 0f;
            s_UnscaledTime = 0f;
            s_UnscaledDeltaTime = 0f;
            s_FixedTime = 0f;
            s_LevelLoadTime = 0f;
            s_FrameCount = 0;
            s_InFixedStep = false;
            s_TimeScale = 1f;
            s_FixedDeltaTime = 0.02f;
        }
    }
}
