using UnityEngine;

namespace Onyx
{
    public static class Math
    {
        /// <summary>
        /// Distance on the ground: the height (y) is left out.
        /// </summary>
        public static float Distance2D(Vector3 a, Vector3 b)
        {
            float x = a.x - b.x;
            float z = a.z - b.z;
            return Mathf.Sqrt(x * x + z * z);
        }

        /// <summary>
        /// A multiplier as an additive offset: 0.8 gives -0.2.
        /// </summary>
        public static float MultiplierToValue(float multiplier)
        {
            return multiplier - 1.0f;
        }

        public static float ValueToMultiplier(float value)
        {
            return value + 1.0f;
        }
    }
}
