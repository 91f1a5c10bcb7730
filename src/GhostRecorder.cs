using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace TeldaLin
{
    // Records a ghost run
    public class GhostRecorder
    {
        /// <summary>
        /// Builds one ghost from samples; samples are pooled and reused after clear.
        /// </summary>
        private Ghost ghost;
        private GhostSample tempSample;

        // Pool GhostSample objects to prevent having to recreate them all time
        // The size of this pool is directly correlated to the max capacity in the GhostRecorder
        private readonly Stack<GhostSample> samplePool = new Stack<GhostSample>();

        public GhostRecorder(int trackId, int quadId)
        {
            ghost = new Ghost();
            ghost.trackId = trackId;
            ghost.quadId = quadId;

            // init sample pool
            const int maxSampleCount = 10000; //If changed - allocation in the pool must be changed accordingly

            // ~ 4 minutes of flying data per ghost. 10000 * 1.5 KiB. 
            // 1.5 KiB seems to be the average size of a GhostSample object

            for (var i = 0; i < maxSampleCount; i++)
            {
                samplePool.Push(new GhostSample());
            }
        }

        /// <summary>
        /// Past the pool size new samples are allocated, so long runs still record but allocate.
        /// </summary>
        GhostSample GetSampleFromPool()
        {
            if (samplePool.Count > 0)
            {
                return samplePool.Pop();
            }
            else
            {
                // In case sample pool is running out ~> allocate new sample object
                return new GhostSample();
            }
        }

        void ReturnSampleToPool(GhostSample sample)
        {
            samplePool.Push(sample);
        }

        /// <summary>
        /// Eight RC channels are read, so the input values must have at least eight entries.
        /// </summary>
        public void addSample(double time, Transform quadTrans, ref Quad quad, GhostEvent ghostEvent = GhostEvent.None)
        {
            tempSample = GetSampleFromPool();
            tempSample.time = time;
            tempSample.ghostEvent = ghostEvent;

            tempSample.orientation.x = quadTrans.rotation.x;
            tempSample.orientation.y = quadTrans.rotation.y;
            tempSample.orientation.z = quadTrans.rotation.z;
            tempSample.orientation.w = quadTrans.rotation.w;

            tempSample.position.x = quadTrans.position.x;
            tempSample.position.y = quadTrans.position.y;
            tempSample.position.z = quadTrans.position.z;

            tempSample.rcData.rc0 = quad.inputInstance.values[0];
            tempSample.rcData.rc1 = quad.inputInstance.values[1];
            tempSample.rcData.rc2 = quad.inputInstance.values[2];
            tempSample.rcData.rc3 = quad.inputInstance.values[3];
            tempSample.rcData.rc4 = quad.inputInstance.values[4];
            tempSample.rcData.rc5 = quad.inputInstance.values[5];
            tempSample.rcData.rc6 = quad.inputInstance.values[6];
            tempSample.rcData.rc7 = quad.inputInstance.values[7];

            tempSample.motorData.m1rpm = quad.motor1.currentRpm;
            tempSample.motorData.m2rpm = quad.motor2.currentRpm;
            tempSample.motorData.m3rpm = quad.motor3.currentRpm;
            tempSample.motorData.m4rpm = quad.motor4.currentRpm;

            tempSample.propellerData.p1dmg = quad.prop1.damage;
            tempSample.propellerData.p2dmg = quad.prop2.damage;
            tempSample.propellerData.p3dmg = quad.prop3.damage;
            tempSample.propellerData.p4dmg = quad.prop4.damage;

            tempSample.camAngle = quad.preferences.cameraAngle;

            ghost.samples.Add(tempSample);
        }

        // clear ghost sample list, without destroying it
        // Return all sample objects in the list into the pool
        public void clear()
        {
            foreach (var sample in ghost.samples)
            {
                ReturnSampleToPool(sample);
            }
            ghost.samples.Clear();
        }

        /// <summary>
        /// Returns the live ghost, not a copy; clear or addSample after this change what the caller
        /// sees.
        /// </summary>
        public ref Ghost GetGhostRef()
        {
            return ref ghost;
        }
    }
}
