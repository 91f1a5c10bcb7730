using UnityEngine;

namespace TeldaLin
{
    /// <summary>
    /// Shows the firmware's on-screen display; Betaflight holds a reference to it.
    /// </summary>
    public class Osd : MonoBehaviour
    {
    }
}
