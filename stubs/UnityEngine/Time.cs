// Stand-in for UnityEngine.Time: a fixed step of 1/60 s a frame.
namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime => 1f / 60f;

        // Frames run so far (the current one included) and the time they span.
        public static int frameCount { get; internal set; }

        internal static float time => frameCount * deltaTime;
    }
}
