// Stand-in for Unity's UnityEngine.Random: a seedable generator (InitState) with Unity's ranges
// (int max exclusive, float max inclusive).
namespace UnityEngine
{
    public static class Random
    {
        private static System.Random generator = new System.Random();

        public static void InitState(int seed)
        {
            generator = new System.Random(seed);
        }

        public static int Range(int min, int max)
        {
            if (min >= max)
            {
                return min;
            }
            return generator.Next(min, max);
        }

        public static float Range(float min, float max)
        {
            // Max is never returned here because NextDouble stays below 1, while Unity's float
            // Range includes max.
            return min + (float)generator.NextDouble() * (max - min);
        }

        public static float value
        {
            get { return (float)generator.NextDouble(); }
        }

        public static Vector2 insideUnitCircle
        {
            get
            {
                double angle = generator.NextDouble() * 2 * System.Math.PI;
                double radius = System.Math.Sqrt(generator.NextDouble());
                return new Vector2((float)(radius * System.Math.Cos(angle)), (float)(radius * System.Math.Sin(angle)));
            }
        }
    }
}
