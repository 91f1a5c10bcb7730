using UnityEngine;

namespace TeldaLin
{
    /// <summary>
    /// Rounds to the nearest multiple of a step; a step of 0 leaves the value as it is.
    /// </summary>
    public static class SnapUtility
    {
        public static float Snap(float value, float step)
        {
            return step == 0 ? value : Mathf.Round(value / step) * step;
        }

        public static Vector3 Snap(Vector3 v, float step)
        {
            return new Vector3(Snap(v.x, step), Snap(v.y, step), Snap(v.z, step));
        }
    }
}
