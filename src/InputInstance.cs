using UnityEngine;

namespace TeldaLin
{
    /// <summary>
    /// The pilot's input for a quad: the eight RC channels sent to the firmware.
    /// </summary>
    public class InputInstance : MonoBehaviour
    {
        public float[] values = new float[8];
    }
}
