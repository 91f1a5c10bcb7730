using UnityEngine;

namespace TeldaLin
{
    /// <summary>
    /// The track element where a race starts; the quad is placed on startPosition.
    /// </summary>
    public class TrackStart : MonoBehaviour
    {
        public Transform startPosition;
    }
}
