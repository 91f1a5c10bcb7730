using UnityEngine;

namespace TeldaLin
{
    /// <summary>
    /// One motor of a quad model; rotationDir is 1 or -1 for the way its propeller spins.
    /// </summary>
    public class Motor : MonoBehaviour
    {
        public float currentRpm;
        public float rotationDir = 1;
    }
}
