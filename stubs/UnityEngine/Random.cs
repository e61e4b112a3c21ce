// Stand-in for UnityEngine.Random: pseudo-random numbers (System.Random underneath).
namespace UnityEngine
{
    public static class Random
    {
        private static readonly System.Random random = new System.Random();

        public static float value => (float)random.NextDouble();

        public static float Range(float minInclusive, float maxInclusive)
        {
            // NextDouble stays below 1, so maxInclusive is never returned, unlike Unity.
            return minInclusive + (float)random.NextDouble() * (maxInclusive - minInclusive);
        }

        public static int Range(int minInclusive, int maxExclusive)
        {
            return maxExclusive <= minInclusive ? minInclusive : random.Next(minInclusive, maxExclusive);
        }
    }
}
