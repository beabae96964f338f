// Stand-in for Unity's Time: a simulated clock that the player loop advances by fixed frames of
// 1/60 s, scaled by timeScale. Never the wall clock.
namespace UnityEngine
{
    public static class Time
    {
        public const float frameStep = 1f / 60f;
        internal static double scaledTime;

        public static float timeScale { get; set; } = 1f;

        public static float time { get { return (float)scaledTime; } }

        public static float deltaTime { get { return frameStep * timeScale; } }

        public static int frameCount { get { return Engine.frame; } }

        internal static void Advance()
        {
            scaledTime += frameStep * timeScale;
        }

        internal static void Reset()
        {
            scaledTime = 0;
            timeScale = 1f;
        }
    }
}
