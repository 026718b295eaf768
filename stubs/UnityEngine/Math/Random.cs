// A stand-in for the Unity engine's math module, written from this project's callers.
using System;

namespace UnityEngine
{
    /// A seedable xorshift128 generator shared by the whole game.
    public static class Random
    {
        [Serializable]
        public struct State
        {
            internal uint s0;
            internal uint s1;
            internal uint s2;
            internal uint s3;
        }

        private static State s_State = Seeded(Environment.TickCount);

        public static State state
        {
            get { return s_State; }
            set { s_State = value; }
        }

        public static void InitState(int seed)
        {
            s_State = Seeded(seed);
        }

        /// In [0, 1], both ends included.
        public static float value => (Next() & 0x7FFFFF) / 8388607f;

        /// In [min, max], both ends included.
        public static float Range(float minInclusive, float maxInclusive)
        {
            return minInclusive + (maxInclusive - minInclusive) * value;
        }

        /// In [min, max): max is left out.
        public static int Range(int minInclusive, int maxExclusive)
        {
            if (maxExclusive > minInclusive)
            {
                return (int)(minInclusive + (long)(Next() % (uint)((long)maxExclusive - minInclusive)));
            }
            if (maxExclusive < minInclusive)
            {
                return (int)(minInclusive - (long)(Next() % (uint)((long)minInclusive - maxExclusive)));
            }
            return minInclusive;
        }

        public static Vector3 insideUnitSphere
        {
            get
            {
                while (true)
                {
                    Vector3 l_Point = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
                    if (l_Point.sqrMagnitude <= 1f)
                    {
                        return l_Point;
                    }
                }
            }
        }

        public static Vector2 insideUnitCircle
        {
            get
            {
                while (true)
                {
                    Vector2 l_Point = new Vector2(Range(-1f, 1f), Range(-1f, 1f));
                    if (l_Point.sqrMagnitude <= 1f)
                    {
                        return l_Point;
                    }
                }
            }
        }

        private static State Seeded(int i_Seed)
        {
            State l_State;
            l_State.s0 = (uint)i_Seed;
            l_State.s1 = l_State.s0 * 1812433253u + 1u;
            l_State.s2 = l_State.s1 * 1812433253u + 1u;
            l_State.s3 = l_State.s2 * 1812433253u + 1u;
            return l_State;
        }

        private static uint Next()
        {
            uint l_T = s_State.s0 ^ (s_State.s0 << 11);
            s_State.s0 = s_State.s1;
            s_State.s1 = s_State.s2;
            s_State.s2 = s_State.s3;
            s_State.s3 = s_State.s3 ^ (s_State.s3 >> 19) ^ l_T ^ (l_T >> 8);
            return s_State.s3;
        }
    }
}
