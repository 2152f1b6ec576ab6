// Stand-in for Unity: Random (Range with Unity's bounds: int max exclusive, float max inclusive; InitState for a fixed seed).
namespace UnityEngine
{
    public static class Random
    {
        static System.Random rng = new System.Random();

        public static void InitState(int seed) { rng = new System.Random(seed); }
        public static int Range(int minInclusive, int maxExclusive) => maxExclusive <= minInclusive ? minInclusive : rng.Next(minInclusive, maxExclusive);
        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (maxInclusive - minInclusive) * (float)(rng.Next(0, 16777217) / 16777216.0);
    }
}
