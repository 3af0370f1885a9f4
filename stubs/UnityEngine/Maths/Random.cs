// Stand-in for UnityEngine.Random: the engine's global random source, seedable and deterministic (System.Random based).
namespace UnityEngine
{
    public static class Random
    {
        private const int DefaultSeed = 12345;

        private static System.Random generator = new System.Random(DefaultSeed);

        /// <summary>Restarts the sequence from the seed (EngineLoop.Reset and tests call it).</summary>
        public static void InitState(int seed)
        {
            generator = new System.Random(seed);
        }

        /// <summary>A float in [0, 1], both ends included.</summary>
        public static float value
        {
            get { return (float)(generator.Next() / (double)(int.MaxValue - 1)); }
        }

        /// <summary>A float in [min, max], both ends included.</summary>
        public static float Range(float min, float max)
        {
            return min + (max - min) * value;
        }

        /// <summary>An int in [min, max), max excluded; min when they are equal; (max, min] when reversed.</summary>
        public static int Range(int min, int max)
        {
            if (min < max)
            {
                return generator.Next(min, max);
            }
            if (min == max)
            {
                return min;
            }
            return max + 1 + generator.Next(min - max);
        }
    }
}
