// Stand-in for UnityEngine.Time (engine): the stand-in clock that EngineHost.Step advances (scaled, unscaled and fixed time).
namespace UnityEngine
{
    public static class Time
    {
        internal static double s_Time, s_Unscaled, s_FixedTime;
        internal static float s_Delta, s_TimeScale = 1f, s_FixedDelta = 1f / 60f;
        internal static int s_Frame;
        internal static bool s_InFixed;

        public static float time => (float)(s_InFixed ? s_FixedTime : s_Time);
        public static float deltaTime => s_InFixed ? s_FixedDelta : s_Delta;
        public static float unscaledTime => (float)s_Unscaled;
        public static int frameCount => s_Frame;
        /// <summary>Default 1/60 s, so the default 60 Hz EngineHost.Step runs one FixedUpdate per frame.</summary>
        public static float fixedDeltaTime { get => s_FixedDelta; set => s_FixedDelta = value > 0.0001f ? value : 0.0001f; }
        public static float timeScale
        {
            get => s_TimeScale;
            set { if (value < 0f) Debug.LogError("Time.timeScale can't be negative."); else s_TimeScale = value; }
        }

        internal static void Reset()
        {
            s_Time = s_Unscaled = s_FixedTime = 0; s_Delta = 0f;
            s_TimeScale = 1f; s_FixedDelta = 1f / 60f; s_Frame = 0; s_InFixed = false;
        }
    }
}
