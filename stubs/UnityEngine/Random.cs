// Stand-in for UnityEngine's Random (the engine is not available here): a seeded generator; setting seed restarts the sequence.
namespace UnityEngine
{
    public static class Random
    {
        static int _seed;
        static System.Random _rng = new System.Random(0);

        public static int seed
        {
            get { return _seed; }
            set { _seed = value; _rng = new System.Random(value); }
        }

        /// <summary>
        /// NextDouble stays below 1, so this never gives 1, unlike Unity's value, which can return
        /// 1.
        /// </summary>
        public static float value { get { return (float)_rng.NextDouble(); } }

        public static int Range(int min, int max) { return max <= min ? min : _rng.Next(min, max); }

        public static float Range(float min, float max)
        {
            return min + (max - min) * (float)(_rng.Next(0, 16777217) / 16777216.0);
        }

        public static Vector2 insideUnitCircle
        {
            get
            {
                float a = value * 2f * Mathf.PI, r = Mathf.Sqrt(value);
                return new Vector2(Mathf.Cos(a) * r, Mathf.Sin(a) * r);
            }
        }

        public static Vector3 onUnitSphere
        {
            get
            {
                float z = Range(-1f, 1f), a = value * 2f * Mathf.PI, r = Mathf.Sqrt(1f - z * z);
                return new Vector3(Mathf.Cos(a) * r, Mathf.Sin(a) * r, z);
            }
        }
    }
}
