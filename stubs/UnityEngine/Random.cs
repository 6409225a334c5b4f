// Stand-in for UnityEngine.Random, a seedable xorshift128 generator (Unity engine, UnityEngine.CoreModule).
using System;

namespace UnityEngine
{
    public static class Random
    {
        [Serializable]
        public struct State
        {
            [SerializeField] private uint s0;
            [SerializeField] private uint s1;
            [SerializeField] private uint s2;
            [SerializeField] private uint s3;

            internal State(uint s0, uint s1, uint s2, uint s3)
            {
                this.s0 = s0;
                this.s1 = s1;
                this.s2 = s2;
                this.s3 = s3;
            }

            internal uint Next()
            {
                uint t = s0 ^ (s0 << 11);
                s0 = s1;
                s1 = s2;
                s2 = s3;
                s3 = s3 ^ (s3 >> 19) ^ t ^ (t >> 8);
                return s3;
            }
        }

        private static State current = Seeded(Environment.TickCount ^ Guid.NewGuid().GetHashCode());

        public static State state
        {
            get => current;
            set => current = value;
        }

        public static void InitState(int seed) => current = Seeded(seed);

        public static float value => (current.Next() & 0x7FFFFFu) / 8388607f;

        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (maxInclusive - minInclusive) * value;

        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive == maxExclusive)
            {
                return minInclusive;
            }
            if (minInclusive < maxExclusive)
            {
                return (int)(minInclusive + current.Next() % (uint)((long)maxExclusive - minInclusive));
            }
            return (int)(minInclusive - current.Next() % (uint)((long)minInclusive - maxExclusive));
        }

        public static Vector2 insideUnitCircle
        {
            get
            {
                while (true)
                {
                    Vector2 p = new Vector2(value * 2f - 1f, value * 2f - 1f);
                    if (p.sqrMagnitude <= 1f)
                    {
                        return p;
                    }
                }
            }
        }

        public static Vector3 insideUnitSphere
        {
            get
            {
                while (true)
                {
                    Vector3 p = new Vector3(value * 2f - 1f, value * 2f - 1f, value * 2f - 1f);
                    if (p.sqrMagnitude <= 1f)
                    {
                        return p;
                    }
                }
            }
        }

        private static State Seeded(int seed)
        {
            uint s0 = (uint)seed;
            uint s1 = s0 * 1812433253u + 1u;
            uint s2 = s1 * 1812433253u + 1u;
            uint s3 = s2 * 1812433253u + 1u;
            return new State(s0, s1, s2, s3);
        }
    }
}
