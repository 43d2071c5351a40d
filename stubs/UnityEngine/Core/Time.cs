// Stand-in for UnityEngine's Time (plain C#): advanced by Player.Step, 1/30 s a frame times timeScale.
namespace UnityEngine
{
    public static class Time
    {
        internal const float FrameLength = 1f / 30f;

        public static float deltaTime { get; private set; } = FrameLength;
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static int frameCount { get; private set; }
        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;

        internal static void Advance()
        {
            deltaTime = FrameLength * timeScale;
            time += deltaTime;
            unscaledTime += FrameLength;
            // Unlike Unity, where realtimeSinceStartup is wall-clock time, this stub adds a fixed
            // 1/30 s on each Advance.
            realtimeSinceStartup += FrameLength;
            frameCount++;
        }

        internal static void Reset()
        {
            deltaTime = FrameLength;
            time = 0f;
            unscaledTime = 0f;
            realtimeSinceStartup = 0f;
            frameCount = 0;
            timeScale = 1f;
            fixedDeltaTime = 0.02f;
        }
    }
}
