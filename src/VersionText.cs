/*
 * Writes Version.VersionString() into the assigned text once at start, if a text is assigned.
 */
using TMPro;
using UnityEngine;

namespace TeldaLin
{
    public class VersionText : MonoBehaviour
    {
        public TextMeshProUGUI text;

        void Start()
        {
            if (text != null)
            {
                text.text = Version.VersionString();
            }
        }
    }
}
