// Stand-in for the engine's Time (UnityEngine): frame and fixed-step clocks driven by the player.
using System.Diagnostics;

namespace UnityEngine
{
    public static class Time
    {
        static readonly Stopwatch clock = Stopwatch.StartNew();
        internal static double timeD, unscaledTimeD, fixedTimeD, fixedUnscaledTimeD;
        internal static float frameDelta, unscaledFrameDelta;
        internal static bool inFixedStep;
        static float scale = 1f;
        static float fixedDelta = 0.02f;

        public static float time => (float)timeAsDouble;
        public static double timeAsDouble => inFixedStep ? fixedTimeD : timeD;
        public static float deltaTime => inFixedStep ? fixedDelta : frameDelta;
        /// <summary>
        /// Inside a fixed step Unity returns fixedUnscaledTime here, but this stub always returns
        /// the frame's unscaled time, even while inFixedStep is set.
        /// </summary>
        public static float unscaledTime => (float)unscaledTimeD;
        public static float unscaledDeltaTime => inFixedStep ? fixedUnscaledDeltaTime : unscaledFrameDelta;
        public static float fixedUnscaledDeltaTime => scale > 0f ? fixedDelta / scale : fixedDelta;
        public static float fixedDeltaTime { get => fixedDelta; set => fixedDelta = value > 0.0001f ? value : 0.0001f; }
        public static float maximumDeltaTime { get; set; } = 1f / 3f;
        public static float timeScale
        {
            get => scale;
            set
            {
                if (value < 0f) { Debug.LogError("Time.timeScale can't be negative."); return; }
                scale = value;
            }
        }
        public static int frameCount { get; internal set; }
        public static float realtimeSinceStartup => (float)clock.Elapsed.TotalSeconds;
    }
}
