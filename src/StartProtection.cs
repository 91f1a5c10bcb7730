/*
 * Detects the quad moving away from its start spot. This is a plain class, so its owner must call
 * Update. Each call made while the quad's horizontal distance from startPos exceeds
 * distanceThreshold adds one failed sample. With the default threshold of 5, the sixth such sample
 * sets failed. Samples are not reset when the quad comes back; only Restart clears the count and
 * the flag.
 */
using UnityEngine;

namespace TeldaLin
{
    public class StartProtection
    {
        public Vector3 startPos = Vector3.zero;
        public GameObject quad;
        public float distanceThreshold = 0.5f;
        public int failedSampleThreshold = 5;

        public bool failed = false;
        public int failedSampleCount = 0;
        private Vector3 quadPos = Vector3.zero;

        public void Restart()
        {
            failed = false;
            failedSampleCount = 0;
        }

        public void Update()
        {
            if (failed == true)
            {
                return;
            }

            quadPos = quad.transform.position;
            // Y is zeroed on both points so that height differences are ignored.
            quadPos.y = 0.0f;
            startPos.y = 0.0f;

            if ((startPos - quadPos).magnitude > distanceThreshold)
            {
                failedSampleCount++;
                if (failedSampleCount > failedSampleThreshold)
                {
                    failed = true;
                }
            }
        }
    }
}
