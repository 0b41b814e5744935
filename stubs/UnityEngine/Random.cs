// Stand-in for the Unity engine, written for this project: Random.Range (int excludes max, float includes it).
namespace UnityEngine
{
    public sealed class Random
    {
        internal static System.Random rng = new System.Random(0);

        public static int Range(int min, int max)
        {
            return rng.Next(min, max);
        }

        public static float Range(float min, float max)
        {
            double t = rng.Next(0, int.MaxValue) / (double)(int.MaxValue - 1);
            return (float)(min + (max - min) * t);
        }
    }
}
