using UnityEngine;

namespace Game
{
    public static class GUIHelper
    {
        /// <summary>
        /// Debug-draws a leg from 'from' to 'to' with an arrow head at 'to', on the ground plane.
        /// </summary>
        public static void DrawArrow(Vector3 from, Vector3 to, Color color)
        {
            Debug.DrawLine(from, to, color);
            Vector3 leg = to - from;
            float length = leg.magnitude;
            if (length <= 0.0f)
            {
                return;
            }
            Vector3 back = leg * (-0.25f);
            Vector3 side = new Vector3(-leg.z, 0.0f, leg.x) * 0.125f;
            Debug.DrawLine(to, to + back + side, color);
            Debug.DrawLine(to, to + back - side, color);
        }
    }
}
