using System.Collections.Generic;
using UnityEngine;

namespace TeldaLin
{
    public static class HandleUtility
    {
        /// <summary>
        /// The object whose collider (on it or an active child) the ray hits nearest, or null.
        /// </summary>
        public static GameObject ObjectRaycast(Ray ray, List<GameObject> objects)
        {
            GameObject nearest = null;
            float nearestDistance = float.PositiveInfinity;
            foreach (GameObject go in objects)
            {
                foreach (Collider collider in go.GetComponentsInChildren<Collider>())
                {
                    if (collider.Raycast(ray, out RaycastHit hit, nearestDistance))
                    {
                        nearest = go;
                        nearestDistance = hit.distance;
                    }
                }
            }
            return nearest;
        }
    }
}
