using UnityEngine;

namespace TeldaLin
{
    /// <summary>
    /// Sits on the main menu canvas and moves the camera that shows the track preview.
    /// </summary>
    public class MainMenuController : MonoBehaviour
    {
        public Camera previewCamera;

        public void OnTrackPreviewCamera(Vector3 position, Vector3 lookAt)
        {
            previewCamera.transform.position = position;
            previewCamera.transform.rotation = Quaternion.LookRotation(lookAt - position);
        }
    }
}
