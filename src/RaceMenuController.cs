using UnityEngine;

namespace TeldaLin
{
    /// <summary>
    /// The race's menu; TrackLoader hands it the spawned quad.
    /// </summary>
    public class RaceMenuController : MonoBehaviour
    {
        public GameObject quad;
    }
}
