/*
 * Each frame, resizes the scroll content so it is at least as tall as its viewport. Content that
 * is already taller keeps its height.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TeldaLin
{
    public class VerticalScrollContentFitter : MonoBehaviour
    {
        public GameObject scrollContent;
        public GameObject viewPort;

        void Start()
        {
        }

        void Update()
        {
            float viewPortHeight = viewPort.GetComponent<RectTransform>().rect.height;
            float contentHeight = scrollContent.GetComponent<RectTransform>().rect.height;
            // Example: with a viewport of 600 and content of 400, the content is set to 600.
            scrollContent.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, Mathf.Max(viewPortHeight, contentHeight));
        }
    }
}
