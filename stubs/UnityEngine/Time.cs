// Stand-in for UnityEngine.Time (Unity 4): advances by the player loop's fixed step each frame,
// scaled by timeScale; the real-time and unscaled values advance by the unscaled step.
namespace UnityEngine
{
    public static class Time
    {
        static float _deltaTime, _unscaledDeltaTime;
        internal static bool _inFixedUpdate;

        public static float time { get; private set; }
        public static float deltaTime { get { return _inFixedUpdate ? fixedDeltaTime : _deltaTime; } }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get { return _unscaledDeltaTime; } }
        public static float realtimeSinceStartup { get; private set; }
        public static float fixedDeltaTime { get; set; }
        public static float timeScale { get; set; }
        public static int frameCount { get; private set; }

        static Time() { Reset(); }

        internal static void Reset()
        {
            time = unscaledTime = realtimeSinceStartup = _deltaTime = _unscaledDeltaTime = 0f;
            fixedDeltaTime = 0.02f;
            timeScale = 1f;
            frameCount = 0;
        }

        internal static void Advance(float step)
        {
            frameCount++;
            _unscaledDeltaTime = step;
            _deltaTime = step * timeScale;
            time += _deltaTime;
            unscaledTime += step;
            // Advances by the step, not by the wall clock as in Unity, so it stands still between
            // frames.
            realtimeSinceStartup += step;
        }
    }
}
