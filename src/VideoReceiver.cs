/*
 * An empty component whose transform TrackLoader.PrepareRace gives the quad as its player
 * position.
 */
using UnityEngine;

namespace TeldaLin
{
    public class VideoReceiver : MonoBehaviour
    {
    }
}
