using UnityEngine;

namespace TeldaLin
{
    /// <summary>
    /// One propeller of a quad; damage is how badly it is broken.
    /// </summary>
    public class Propeller : MonoBehaviour
    {
        public float damage;
    }
}
