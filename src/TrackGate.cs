/*
 * A checkpoint gate in a race. Its icon is shown while raceLogic.currentGateId equals this gate's
 * gateId, and always in editor mode. The pass renderer is visible only in the editor. CheckPass
 * counts a pass only when the ray hits this gate's mesh collider within distance while moving
 * along the gate's forward side. Until TrackLoader.PrepareRace assigns raceLogic, Update does
 * nothing.
 */
using UnityEngine;

namespace TeldaLin
{
    [DisallowMultipleComponent]
    public class TrackGate : MonoBehaviour
    {
        public TrackGateData data = new TrackGateData();
        public MeshRenderer gatePassRenderer;
        public MeshCollider meshCollider;
        public GameObject icon;
        private Vector3 iconPos = Vector3.zero;
        public AudioSource passAudioSource;
        public bool inEditor = false;

        public RaceLogic raceLogic;
        /// <summary>
        /// Last icon state that was applied, so SetActive is called only when the state changes.
        /// </summary>
        private bool iconActive = false;

        private void Start()
        {
            iconPos = icon.transform.position;
            // TrackLoader's scene mode is already set when the gate starts, since the loader
            // assigns it before loading the scene.
            inEditor = TrackLoader.instance.sceneMode == SceneMode.Editor;
            gatePassRenderer.enabled = inEditor;
            if (icon != null)
            {
                icon.SetActive(iconActive);
            }
            if (inEditor == true)
            {
                icon.SetActive(true);
            }
        }

        private void Update()
        {
            if (raceLogic == null)
            {
                return;
            }

            bool newIconActive = (raceLogic != null && raceLogic.currentGateId == data.gateId) || inEditor == true;
            if (icon != null && newIconActive != iconActive)
            {
                iconActive = newIconActive;
                icon.SetActive(iconActive);
            }
        }
        
        public bool CheckPass(Vector3 pos, Vector3 dir, float distance)
        {
            if (meshCollider != null)
            {
                Ray ray = new Ray(pos, dir);
                if (meshCollider.Raycast(ray, out RaycastHit hit, distance))
                {
                    // Compares the movement direction with the collider's forward axis. Moving
                    // along the forward axis gives a positive value and counts; moving the
                    // opposite way gives a negative value, and moving parallel to the gate plane
                    // gives 0. Neither of those counts.
                    float dot = Vector3.Dot(dir, meshCollider.transform.rotation * Vector3.forward);
                    if (dot > 0.0f)
                    {
                        passAudioSource.Play();
                        return true;
                    }
                }
            }
            
            return false;
        }
    }
}
