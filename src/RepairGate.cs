/*
 * A repair gate on the track. CheckPass casts a ray from pos along dir against only this gate's
 * mesh collider and reports a hit within distance as a pass. A hit in either direction counts. On
 * a hit it plays one sound chosen at random from passSounds, or none if that list is empty, and
 * still returns true. Start records the icon position and looks up a camera object named
 * "FpvCamera".
 */
using System.Collections.Generic;
using UnityEngine;

namespace TeldaLin
{
    [DisallowMultipleComponent]
    public class RepairGate : MonoBehaviour
    {
        public MeshCollider meshCollider;
        public List<AudioClip> passSounds = new List<AudioClip>();

        public GameObject icon;
        private Vector3 iconPos = Vector3.zero;

        public AudioSource passAudioSource;

        private Camera fpvCamera;

        private void Start()
        {
            iconPos = icon.transform.position;
            GameObject fpvCameraGO = GameObject.Find("FpvCamera");
            if (fpvCameraGO != null)
            {
                fpvCamera = fpvCameraGO.GetComponent<Camera>();
            }
        }

        private void Update()
        {
        }

        public bool CheckPass(Vector3 pos, Vector3 dir, float distance)
        {
            if (meshCollider != null)
            {
                Ray ray = new Ray(pos, dir);
                if (meshCollider.Raycast(ray, out RaycastHit hit, distance))
                {
                    if (passSounds.Count > 0)
                    {
                        // The integer Random.Range excludes its upper bound, so the index runs
                        // from 0 to Count - 1.
                        int passSoundsIndex = Random.Range(0, passSounds.Count);
                        AudioClip passSound = passSounds[passSoundsIndex];
                        passAudioSource.PlayOneShot(passSound);
                    }

                    return true;
                }
            }

            return false;
        }
    }
}
