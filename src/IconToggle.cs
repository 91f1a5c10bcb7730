using UnityEngine;

namespace TeldaLin
{
    /// <summary>
    /// Shows or hides the icon that marks a tool button as the active one.
    /// </summary>
    public class IconToggle : MonoBehaviour
    {
        public GameObject toggleIcon;

        public void Show()
        {
            toggleIcon.SetActive(true);
        }

        public void Hide()
        {
            toggleIcon.SetActive(false);
        }
    }
}
