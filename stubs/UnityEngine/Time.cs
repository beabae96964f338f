// Stand-in for Unity's Time: a simulated clock that the player loop advances by fixed frames of
// 1/60 s, scaled by timeScale. Never the wall clock.
namespace UnityEngine
{
    public static class Time
    {
        public const float frameStep = 1f / 60f;
        internal static double scaledTime, unscaled;

        public static float timeScale { get; set; } = 1f;

        public static float time { get { return (float)scaledTime; } }

        public static float unscaledTime { get { return (float)unscaled; } }

        public static float deltaTime { get { return frameStep * timeScale; } }

        public static float unscaledDeltaTime { get { return frameStep; } }

        public static int frameCount { get { return Engine.frame; } }

        internal static void Advance()
        {
            scaledTime += frameStep * timeScale;
            unscaled += frameStep;
        }

        internal static void Reset()
        {
            scaledTime = 0;
            unscaled = 0;
            timeScale = 1f;
        }
    }
}
