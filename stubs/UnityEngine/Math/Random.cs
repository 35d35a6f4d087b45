// Stand-in for UnityEngine.Random: xorshift128, seeded with a fixed seed so runs repeat.
using System;

namespace UnityEngine
{
    public static class Random
    {
        public const int DefaultSeed = 1;
        static uint s0, s1, s2, s3;

        /// <summary>
        /// A fixed seed makes every run produce the same sequence. Unity seeds its generator
        /// differently at each startup unless InitState is called.
        /// </summary>
        static Random() { InitState(DefaultSeed); }

        public static void InitState(int seed)
        {
            s0 = (uint)seed;
            s1 = s0 * 1812433253u + 1u;
            s2 = s1 * 1812433253u + 1u;
            s3 = s2 * 1812433253u + 1u;
        }

        static uint Next()
        {
            uint t = s0 ^ (s0 << 11);
            s0 = s1; s1 = s2; s2 = s3;
            s3 = s3 ^ (s3 >> 19) ^ t ^ (t >> 8);
            return s3;
        }

        // 0 to 1, both ends included.
        public static float value => (Next() & 0x7FFFFFu) / 8388607f;

        public static float Range(float min, float max) => min + (max - min) * value;

        // max excluded; with max < min the answer lies in (max, min].
        public static int Range(int min, int max)
        {
            if (min < max) return (int)(min + (long)(Next() % (ulong)((long)max - min)));
            if (min > max) return (int)(min - (long)(Next() % (ulong)((long)min - max)));
            return min;
        }

        public static Vector2 insideUnitCircle
        {
            get
            {
                double a = value * 2.0 * Math.PI, r = Math.Sqrt(value);
                return new Vector2((float)(r * Math.Cos(a)), (float)(r * Math.Sin(a)));
            }
        }

        public static Vector3 onUnitSphere
        {
            get
            {
                double z = Range(-1f, 1f), a = value * 2.0 * Math.PI, r = Math.Sqrt(Math.Max(0.0, 1.0 - z * z));
                return new Vector3((float)(r * Math.Cos(a)), (float)(r * Math.Sin(a)), (float)z);
            }
        }
    }
}
