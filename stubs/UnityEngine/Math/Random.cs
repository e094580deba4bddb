// Stand-in for the engine's Random (UnityEngine): a seedable xorshift128 generator shared by the whole player.
using System;

namespace UnityEngine
{
    public static class Random
    {
        [Serializable]
        public struct State
        {
            internal uint s0, s1, s2, s3;
        }

        private static State s_State = Seeded(Environment.TickCount);

        private static State Seeded(int seed)
        {
            // Spread the seed over the four words with a linear congruential step; never all zero.
            State s;
            uint x = (uint)seed;
            s.s0 = x;
            s.s1 = x = 1812433253u * (x ^ (x >> 30)) + 1u;
            s.s2 = x = 1812433253u * (x ^ (x >> 30)) + 2u;
            s.s3 = 1812433253u * (x ^ (x >> 30)) + 3u;
            if ((s.s0 | s.s1 | s.s2 | s.s3) == 0u) s.s0 = 1u;
            return s;
        }

        private static uint NextUInt()
        {
            uint t = s_State.s0 ^ (s_State.s0 << 11);
            s_State.s0 = s_State.s1;
            s_State.s1 = s_State.s2;
            s_State.s2 = s_State.s3;
            s_State.s3 = s_State.s3 ^ (s_State.s3 >> 19) ^ t ^ (t >> 8);
            return s_State.s3;
        }

        // Uniform in [0, 1], both ends included.
        public static float value => (NextUInt() & 0x7FFFFFu) / (float)0x7FFFFFu;

        // Both ends included.
        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (maxInclusive - minInclusive) * value;

        // Max excluded; min when both are equal; if max < min the result lies in (max, min].
        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive < maxExclusive)
                return (int)(minInclusive + (long)(NextUInt() % (ulong)((long)maxExclusive - minInclusive)));
            if (minInclusive > maxExclusive)
                return (int)(minInclusive - (long)(NextUInt() % (ulong)((long)minInclusive - maxExclusive)));
            return minInclusive;
        }
    }
}
