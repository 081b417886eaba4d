// Stand-in for Unity's Random: a xorshift128 generator; Range(int, int) excludes max, Range(float, float) and value include it.
using System;

namespace UnityEngine
{
    public static class Random
    {
        public struct State
        {
            internal uint s0, s1, s2, s3;
        }

        private static uint s_x, s_y, s_z, s_w;
        private static int s_seed;
        private static readonly object s_lock = new object();

        static Random()
        {
            InitState(Environment.TickCount ^ Guid.NewGuid().GetHashCode());
        }

        public static void InitState(int seed)
        {
            lock (s_lock)
            {
                s_seed = seed;
                // Spread the seed over the four words the way a Mersenne-style initializer does.
                s_x = (uint)seed;
                s_y = s_x * 1812433253u + 1u;
                s_z = s_y * 1812433253u + 1u;
                s_w = s_z * 1812433253u + 1u;
                if ((s_x | s_y | s_z | s_w) == 0) s_w = 1;
            }
        }

        public static int seed
        {
            get { return s_seed; }
            set { InitState(value); }
        }

        public static State state
        {
            get { lock (s_lock) { State st; st.s0 = s_x; st.s1 = s_y; st.s2 = s_z; st.s3 = s_w; return st; } }
            set { lock (s_lock) { s_x = value.s0; s_y = value.s1; s_z = value.s2; s_w = value.s3; } }
        }

        private static uint NextUInt()
        {
            lock (s_lock)
            {
                uint t = s_x ^ (s_x << 11);
                s_x = s_y; s_y = s_z; s_z = s_w;
                s_w = s_w ^ (s_w >> 19) ^ t ^ (t >> 8);
                return s_w;
            }
        }

        /// <summary>A number in [0, 1], both ends included.</summary>
        public static float value { get { return (NextUInt() & 0x7FFFFFu) / 8388607f; } }

        public static float Range(float min, float max) { return min + (max - min) * value; }

        /// <summary>A whole number from min (included) to max (excluded); min if they are equal.</summary>
        public static int Range(int min, int max)
        {
            if (max > min) return min + (int)(NextUInt() % (uint)(max - min));
            if (max < min) return min - (int)(NextUInt() % (uint)(min - max));
            return min;
        }

        public static Vector2 insideUnitCircle
        {
            get
            {
                float a = value * 2f * Mathf.PI;
                float r = (float)Math.Sqrt(value);
                return new Vector2((float)Math.Cos(a) * r, (float)Math.Sin(a) * r);
            }
        }

        public static Vector3 onUnitSphere
        {
            get
            {
                float z = Range(-1f, 1f);
                float a = value * 2f * Mathf.PI;
                float r = (float)Math.Sqrt(1f - z * z);
                return new Vector3((float)Math.Cos(a) * r, (float)Math.Sin(a) * r, z);
            }
        }

        public static Vector3 insideUnitSphere
        {
            get { return onUnitSphere * (float)Math.Pow(value, 1.0 / 3.0); }
        }

        public static Quaternion rotation
        {
            get { return Quaternion.Euler(Range(0f, 360f), Range(0f, 360f), Range(0f, 360f)); }
        }

    }
}
