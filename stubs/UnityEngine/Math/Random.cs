// Stand-in for UnityEngine.Random (Unity 4): xorshift128 generator, seedable, Unity's range rules.
using System;

namespace UnityEngine
{
    public static class Random
    {
        private static uint s_x, s_y, s_z, s_w;
        private static int s_seed;
        private static readonly object s_lock = new object();

        static Random()
        {
            seed = Environment.TickCount;
        }

        public static int seed
        {
            get { return s_seed; }
            set
            {
                lock (s_lock)
                {
                    s_seed = value;
                    s_x = (uint)value;
                    s_y = s_x * 1812433253u + 1u;
                    s_z = s_y * 1812433253u + 1u;
                    s_w = s_z * 1812433253u + 1u;
                }
            }
        }

        /// <summary>
        /// Unity allows its random calls only from the main thread. This stub takes a lock and
        /// answers from any thread.
        /// </summary>
        private static uint NextUInt()
        {
            lock (s_lock)
            {
                uint t = s_x ^ (s_x << 11);
                s_x = s_y;
                s_y = s_z;
                s_z = s_w;
                s_w = s_w ^ (s_w >> 19) ^ t ^ (t >> 8);
                return s_w;
            }
        }

        // In [0, 1], both ends included.
        public static float value
        {
            get { return (float)(NextUInt() / (double)uint.MaxValue); }
        }

        // Both ends included.
        public static float Range(float min, float max)
        {
            return min + (max - min) * value;
        }

        // max excluded; returns min when min == max, and a value in (max, min] when max < min.
        public static int Range(int min, int max)
        {
            if (min < max)
            {
                return (int)(min + (long)(NextUInt() % (ulong)((long)max - min)));
            }
            if (min > max)
            {
                return (int)(min - (long)(NextUInt() % (ulong)((long)min - max)));
            }
            return min;
        }

        public static Vector2 insideUnitCircle
        {
            get
            {
                double angle = value * 2.0 * Math.PI;
                double radius = Math.Sqrt(value);
                return new Vector2((float)(Math.Cos(angle) * radius), (float)(Math.Sin(angle) * radius));
            }
        }


    }
}
