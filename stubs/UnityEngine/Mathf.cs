// Stands in for UnityEngine.Mathf, Random, AnimationCurve and Keyframe. Random is seeded with a fixed seed by
// Host.Reset: Range(int, int) excludes the maximum, Range(float, float) and value include it. AnimationCurve
// evaluates cubic Hermite segments with flat tangents (what Keyframe(time, value) gives) and holds the end values
// outside the keys.
// Leaves out the Mathf members the code doesn't call, Random's state/rotation/insideUnit* members, curve wrap modes,
// keys with tangents, key editing and the Linear/EaseInOut factories.
using System;

namespace UnityEngine
{
    public static class Mathf
    {
        public const float Deg2Rad = (float)(Math.PI / 180);
        public const float Rad2Deg = (float)(180 / Math.PI);

        public static float Abs(float f) => Math.Abs(f);

        public static float Acos(float f) => (float)Math.Acos(f);

        public static float Cos(float f) => (float)Math.Cos(f);

        public static float Sin(float f) => (float)Math.Sin(f);

        public static float Min(float a, float b) => a < b ? a : b;

        public static float Max(float a, float b) => a > b ? a : b;

        public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;

        internal static float Clamp01(float value) => Clamp(value, 0, 1);

        public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);

        public static float LerpUnclamped(float a, float b, float t) => a + (b - a) * t;

        public static int CeilToInt(float f) => (int)Math.Ceiling(f);

        public static int FloorToInt(float f) => (int)Math.Floor(f);

        public static bool Approximately(float a, float b)
        {
            return Math.Abs(b - a) < Math.Max(1e-6f * Math.Max(Math.Abs(a), Math.Abs(b)), float.Epsilon * 8);
        }
    }

    public static class Random
    {
        private static System.Random _random = new System.Random(Seed);
        private const int Seed = 20240601;

        public static float value => _random.Next(0x1000001) / (float)0x1000000;

        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (maxInclusive - minInclusive) * value;

        public static int Range(int minInclusive, int maxExclusive)
        {
            return maxExclusive > minInclusive ? (int)(minInclusive + _random.NextInt64((long)maxExclusive - minInclusive)) : minInclusive;
        }

        internal static void Restart() => _random = new System.Random(Seed);
    }

    public struct Keyframe
    {
        public Keyframe(float time, float value)
        {
            this.time = time;
            this.value = value;
        }

        public float time { get; }

        public float value { get; }
    }

    [Serializable]
    public class AnimationCurve
    {
        private readonly Keyframe[] _keys;

        public AnimationCurve(params Keyframe[] keys)
        {
            _keys = (Keyframe[])(keys ?? new Keyframe[0]).Clone();
            Array.Sort(_keys, (a, b) => a.time.CompareTo(b.time));
        }

        public float Evaluate(float time)
        {
            int n = _keys.Length;
            if (n == 0)
            {
                return 0;
            }

            if (time <= _keys[0].time)
            {
                return _keys[0].value;
            }

            if (time >= _keys[n - 1].time)
            {
                return _keys[n - 1].value;
            }

            int i = 1;
            while (_keys[i].time < time)
            {
                i++;
            }

            Keyframe a = _keys[i - 1], b = _keys[i];
            float s = (time - a.time) / (b.time - a.time), s2 = s * s, s3 = s2 * s;
            return (2 * s3 - 3 * s2 + 1) * a.value + (3 * s2 - 2 * s3) * b.value;
        }
    }
}
