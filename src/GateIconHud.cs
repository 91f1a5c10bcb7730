/*
 * Places a HUD icon on the first-person camera's view to mark a world position given through
 * SetCurrentGatePos. Each frame Update projects that position into viewport space and clamps it
 * inside a margin from the screen edges. It then puts the icon back into world space 5 to 10 units
 * in front of the camera. It also shrinks the icon as the camera approaches the position and turns
 * it to face the camera's look direction. Start finds the camera by the object name "FpvCamera",
 * and Update uses that camera on every frame.
 */
using UnityEngine;

namespace TeldaLin
{
    public class GateIconHud : MonoBehaviour
    {
        /// <summary>
        /// Between iconDistanceEnd and iconDistanceStart the icon scale ramps linearly. Above 0 and
        /// below iconDistanceEnd the scale is 0, and in every other case it is 1.
        /// </summary>
        public float iconDistanceEnd = 2.0f;
        public float iconDistanceStart = 6.0f;

        public GameObject gateIconHud;
        Camera fpvCamera;
        Vector3 currentGateIconPos = Vector3.zero;
        /// <summary>
        /// Margin as a fraction of the viewport on each side, so 0.1 keeps the icon between 0.1 and
        /// 0.9 on both axes.
        /// </summary>
        public float iconScreenEdgeOffset = 0.1f;

        public void SetCurrentGatePos(Vector3 pos)
        {
            currentGateIconPos = pos;
        }

        // Start is called before the first frame update
        void Start()
        {
            if(fpvCamera == null)
            {
                GameObject tFPVCameraObj = GameObject.Find("FpvCamera");
                if (tFPVCameraObj != null)
                {
                    fpvCamera = tFPVCameraObj.GetComponent<Camera>();
                }
            }
        }

        // Update is called once per frame
        void Update()
        {
            // lock to viewport 
            Vector3 lockedViewportPoint = fpvCamera.WorldToViewportPoint(currentGateIconPos);
            bool onScreen = lockedViewportPoint.x >= iconScreenEdgeOffset && lockedViewportPoint.x <= 1.0f - iconScreenEdgeOffset && lockedViewportPoint.y >= iconScreenEdgeOffset && lockedViewportPoint.y <= 1.0f - iconScreenEdgeOffset && lockedViewportPoint.z > 0.0f;
            // Centering the point on 0.5 makes the clamp range symmetric and lets the sign flip
            // below mirror the point around the screen middle.
            lockedViewportPoint -= new Vector3(0.5f, 0.5f, 0.0f);
            lockedViewportPoint = new Vector3(
                Mathf.Clamp(lockedViewportPoint.x, -0.5f +  iconScreenEdgeOffset, 0.5f -  iconScreenEdgeOffset),
                Mathf.Clamp(lockedViewportPoint.y, -0.5f +  iconScreenEdgeOffset, 0.5f -  iconScreenEdgeOffset),
                lockedViewportPoint.z);
            // For a position behind the camera the projected x comes out mirrored, so it is
            // negated, and the icon is pinned to the bottom margin.
            if(lockedViewportPoint.z <= 0.0f)
            {
                lockedViewportPoint.x *= -1.0f;
                lockedViewportPoint.y = -0.5f +  iconScreenEdgeOffset;
            }
            lockedViewportPoint += new Vector3(0.5f, 0.5f, 0.0f);
            // The clamped depth keeps the icon between 5 and 10 units ahead of the camera, even
            // when the projected depth is negative or far away.
            gateIconHud.transform.position = fpvCamera.ViewportToWorldPoint(new Vector3(lockedViewportPoint.x, lockedViewportPoint.y, Mathf.Clamp(lockedViewportPoint.z, 5.0f, 10.0f)));

            // scale icon with distance
            float gateDistance = (fpvCamera.transform.position - currentGateIconPos).magnitude;
            if (gateDistance > iconDistanceEnd && gateDistance < iconDistanceStart)
            {
                // Example with end 2 and start 6: a distance of 4 gives (4 - 2) / (6 - 2) = 0.5.
                float scale = (gateDistance - iconDistanceEnd) / (iconDistanceStart - iconDistanceEnd);
                gateIconHud.transform.localScale = new Vector3(scale, scale, scale);
            }
            else if(gateDistance > 0.0f  && gateDistance < iconDistanceEnd)
            {
                gateIconHud.transform.localScale = new Vector3(0.0f, 0.0f, 0.0f);
            }
            else
            {
                gateIconHud.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
            }

            // align icon to camera
            Vector3 target = Vector3.RotateTowards(gateIconHud.transform.rotation * Vector3.forward, fpvCamera.transform.rotation * Vector3.forward, 3.0f, 3.0f);
            // The icon's forward turns toward the camera's forward by at most 3 radians per frame,
            // so an almost opposite heading takes more than one frame to line up.
            gateIconHud.transform.rotation = Quaternion.LookRotation(target);
        }
    }
}
