// Stand-in for UnityEngine's Random (over System.Random).
namespace UnityEngine
{
    public static class Random
    {
        /// <summary>
        /// System.Random seeds itself here, and this stub lacks Unity's InitState and state, so its
        /// sequences cannot be replayed.
        /// </summary>
        private static System.Random s_Random = new System.Random();

        // 0..1, both inclusive.
        public static float value
        {
            get { return (float)(s_Random.Next(0x1000001) / (double)0x1000000); }
        }

        // min..max, both inclusive.
        public static float Range(float min, float max)
        {
            return min + (max - min) * value;
        }

        // min inclusive, max exclusive; min when max <= min.
        public static int Range(int min, int max)
        {
            if (max <= min)
                return min;
            return s_Random.Next(min, max);
        }

        public static Vector3 insideUnitSphere
        {
            get
            {
                Vector3 v;
                do
                {
                    v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
                }
                while (v.sqrMagnitude > 1f);
                return v;
            }
        }
    }
}
