// Stand-in for Unity's Random: written from what the game's scripts call.

namespace UnityEngine
{
    public static class Random
    {
        static System.Random s_Rng = new System.Random();

        public static void InitState(int seed) { s_Rng = new System.Random(seed); }

        // Both ends inclusive.
        public static float Range(float minInclusive, float maxInclusive)
        {
            float t = s_Rng.Next(0, 0x1000001) / (float)0x1000000;
            return minInclusive + (maxInclusive - minInclusive) * t;
        }

        // max exclusive; equal bounds give min; if min > max the result lies in (max, min].
        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive < maxExclusive) return s_Rng.Next(minInclusive, maxExclusive);
            if (minInclusive > maxExclusive) return minInclusive - s_Rng.Next(0, minInclusive - maxExclusive);
            return minInclusive;
        }
    }
}
