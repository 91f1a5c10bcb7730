/*
 * Plays back a Ghost by advancing replayTime each frame, finding the pair of samples whose times
 * bracket it, and interpolating pose, motor RPM and propeller damage into public fields for other
 * components to read. Setup stores the ghost and resets, Play starts only once a ghost is set, and
 * playback pauses by itself once replayTime leaves the recorded span. No transform is moved here;
 * only the fields are written.
 */
using UnityEngine;

namespace TeldaLin
{
    public class GhostReplayer : MonoBehaviour
    {
        private bool running = false;
        /// <summary>
        /// Seconds since playback began, compared against each sample's time; Stop sets it back to
        /// zero.
        /// </summary>
        private double replayTime = 0.0;
        private Ghost replayGhost;
        /// <summary>
        /// Start of the current sample pair; the search only moves forward from here, so it goes
        /// back to 0 only through Stop.
        /// </summary>
        private int currentSampleIndex = 0;

        public Vector3 replayPosition = Vector3.zero;
        public Quaternion replayRotation = Quaternion.identity;

        private Vector3 posA = Vector3.zero;
        private Vector3 posB = Vector3.zero;
        private Quaternion quatA = Quaternion.identity;
        private Quaternion quatB = Quaternion.identity;

        public float motor1Rpm;
        public float motor2Rpm;
        public float motor3Rpm;
        public float motor4Rpm;

        public float prop1Dmg;
        public float prop2Dmg;
        public float prop3Dmg;
        public float prop4Dmg;

        void Update()
        {
            if (running)
            {
                // Update the replay state
                currentSampleIndex = GetSampleIndex();
                // Runs even on a frame where the search paused playback, and replayTime advances
                // after the sample is applied, so each frame shows the time reached on the frame
                // before.
                ApplyInterpolatedGhostSample();

                replayTime += Time.deltaTime;
            }
        }

        public bool IsRunning()
        {
            return running;
        }

        // Load a replay
        public void Setup(ref Ghost ghost)
        {
            Stop();
            // Holds a reference to the same Ghost object, so samples added to it later are seen by
            // the replay.
            replayGhost = ghost;
        }


        public void Play()
        {
            if (replayGhost != null)
            {
                running = true;
            }
        }

        public void Pause()
        {
            running = false;
        }

        public void Stop()
        {
            replayTime = 0.0;
            currentSampleIndex = 0;
            running = false;
        }

        float Map(float value, float min1, float max1, float min2, float max2)
        {
            // Linear remap: with prev.time 1.0, next.time 1.5 and replayTime 1.25 the result is
            // 0.5, halfway between the two samples.
            return min2 + (value - min1) * (max2 - min2) / (max1 - min1);
        }

        // Applies the sample calculated on the last update
        void ApplyInterpolatedGhostSample()
        {
            // At the last sample there is no next one, so the public fields keep their previous
            // values.
            if (currentSampleIndex < (replayGhost.samples.Count - 1))
            {
                GhostSample prev = replayGhost.samples[currentSampleIndex];
                GhostSample next = replayGhost.samples[currentSampleIndex + 1];
                float lerpFactor = Map((float)replayTime, (float)prev.time, (float)next.time, 0.0f, 1.0f);

                posA.x = prev.position.x;
                posA.y = prev.position.y;
                posA.z = prev.position.z;

                posB.x = next.position.x;
                posB.y = next.position.y;
                posB.z = next.position.z;

                quatA.x = prev.orientation.x;
                quatA.y = prev.orientation.y;
                quatA.z = prev.orientation.z;
                quatA.w = prev.orientation.w;

                quatB.x = next.orientation.x;
                quatB.y = next.orientation.y;
                quatB.z = next.orientation.z;
                quatB.w = next.orientation.w;

                replayPosition = Vector3.Lerp(posA, posB, lerpFactor);
                replayRotation = Quaternion.Slerp(quatA, quatB, lerpFactor);

                motor1Rpm = Mathf.Lerp(prev.motorData.m1rpm, next.motorData.m1rpm, lerpFactor);
                motor2Rpm = Mathf.Lerp(prev.motorData.m2rpm, next.motorData.m2rpm, lerpFactor);
                motor3Rpm = Mathf.Lerp(prev.motorData.m3rpm, next.motorData.m3rpm, lerpFactor);
                motor4Rpm = Mathf.Lerp(prev.motorData.m4rpm, next.motorData.m4rpm, lerpFactor);

                prop1Dmg = Mathf.Lerp(prev.propellerData.p1dmg, next.propellerData.p1dmg, lerpFactor);
                prop2Dmg = Mathf.Lerp(prev.propellerData.p2dmg, next.propellerData.p2dmg, lerpFactor);
                prop3Dmg = Mathf.Lerp(prev.propellerData.p3dmg, next.propellerData.p3dmg, lerpFactor);
                prop4Dmg = Mathf.Lerp(prev.propellerData.p4dmg, next.propellerData.p4dmg, lerpFactor);
            }
        }

        // Returns the sample from the ghost to be used for the next frame
        // located between the previous and next sample or the last one if there is none
        int GetSampleIndex()
        {
            // Work from the last played index, in case this is called every frame
            int outIndex = currentSampleIndex;

            // Safety
            bool isInside = false;

            // Iterate from the last index to the last
            for (int i = currentSampleIndex; i < (replayGhost.samples.Count - 1); ++i)
            {
                GhostSample prev = replayGhost.samples[i + 0];
                GhostSample next = replayGhost.samples[i + 1];

                // Check if the sample index matches our replay time
                if ((prev.time <= replayTime) && (replayTime < next.time))
                {
                    // For samples at 0.0, 0.1 and 0.2 s and a replayTime of 0.15, the loop stops
                    // at i = 1.
                    outIndex = i;
                    isInside = true;
                    break;
                }
            }

            // Stop the replay if we are outside of the recorded ghost time span
            if (!isInside)
            {
                // Also reached when the ghost has fewer than two samples or replayTime is past the
                // last sample time; the index then stays unchanged.
                Pause();
            }

            return outIndex;
        }

    }
}
