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
    }
}
