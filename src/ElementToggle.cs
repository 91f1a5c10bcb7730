using UnityEngine;

namespace TeldaLin
{
    /// <summary>
    /// Shows or hides one element, such as a notification badge.
    /// </summary>
    public class ElementToggle : MonoBehaviour
    {
        public GameObject element;

        public void Show()
        {
            element.SetActive(true);
        }

        public void Hide()
        {
            element.SetActive(false);
        }
    }
}
