// Stands in for UnityEngine.Time, driven only by Host.Frame: each frame is 1/60 s unscaled and 1/60 * timeScale of
// game time; unscaledTime is the clock of the frames, so runs are deterministic. Inside FixedUpdate, time and
// deltaTime report the fixed step, as in Unity.
// Leaves out realtimeSinceStartup, maximumDeltaTime, smoothDeltaTime, fixedTime, timeSinceLevelLoad and the capture
// frame rate.
using System;

namespace UnityEngine
{
    public static class Time
    {
        internal static double _time;
        internal static double _unscaled;
        private static double _fixedTime;
        private static bool _inFixed;
        private static float _deltaTime;
        private static float _unscaledDeltaTime;
        private static float _timeScale = 1f;
        private static int _frameCount;

        public static float time => (float)(_inFixed ? _fixedTime : _time);

        public static float deltaTime => _inFixed ? fixedDeltaTime : _deltaTime;

        public static float unscaledTime => (float)_unscaled;

        public static float unscaledDeltaTime => _unscaledDeltaTime;

        public static float timeScale
        {
            get => _timeScale;
            set => _timeScale = Math.Max(0f, value);
        }

        public static float fixedDeltaTime { get; set; } = 0.02f;

        public static int frameCount => _frameCount;

        internal static void Restart()
        {
            _time = _unscaled = _fixedTime = 0;
            _inFixed = false;
            _deltaTime = _unscaledDeltaTime = 0;
            _timeScale = 1f;
            fixedDeltaTime = 0.02f;
            _frameCount = 0;
        }

        internal static void Advance(double unscaled)
        {
            _frameCount++;
            _unscaledDeltaTime = (float)unscaled;
            _unscaled += unscaled;
            double scaled = unscaled * _timeScale;
            _deltaTime = (float)scaled;
            _time += scaled;
        }

        // Takes the next fixed step if game time has reached it.
        internal static bool NextFixedStep()
        {
            _inFixed = fixedDeltaTime > 0 && _fixedTime + fixedDeltaTime <= _time + 1e-9;
            if (_inFixed)
            {
                _fixedTime += fixedDeltaTime;
            }

            return _inFixed;
        }
    }
}
