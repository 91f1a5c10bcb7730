using UnityEngine;

namespace TeldaLin
{
    /// <summary>
    /// Found by name in the track scene; holds the editor and race roots and the quad that
    /// TrackLoader spawns.
    /// </summary>
    public class InstancesHelper : MonoBehaviour
    {
        public GameObject editor;
        public GameObject race;
        public GameObject quad;
    }
}
