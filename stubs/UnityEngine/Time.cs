// Stand-in for Unity's Time, advanced by the stand-in's frame loop in fixed frames of 1/30 s.
// timeScale scales time and deltaTime (0 stops them); the unscaled clock keeps going.
namespace UnityEngine
{
    public static class Time
    {
        static float _timeScale = 1f;

        public static float time { get; private set; }

        public static float deltaTime { get; private set; }

        public static float timeScale
        {
            get { return _timeScale; }
            set { _timeScale = value; }
        }

        internal static float unscaledTime { get; private set; }

        internal static int frameCount { get; private set; }

        internal static void Advance(float unscaledDelta)
        {
            frameCount++;
            unscaledTime += unscaledDelta;
            deltaTime = unscaledDelta * _timeScale;
            time += deltaTime;
        }

        internal static void Reset()
        {
            time = deltaTime = unscaledTime = 0f;
            frameCount = 0;
            _timeScale = 1f;
        }
    }
}
