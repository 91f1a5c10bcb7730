/*
 * Serializable data for one recorded flight: a Ghost carries track and quad ids and a list of
 * GhostSample, each holding a timestamp, an event marker, the camera angle, the transform pose,
 * eight RC channel values, four motor RPMs and four propeller damage values. GhostReplayer
 * interpolates between neighbouring samples, so it relies on time increasing along the list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TeldaLin
{
    [Serializable]
    public class GhostOrientation
    {
        /// <summary>
        /// Quaternion components, copied from the transform's rotation when recorded and rebuilt
        /// into a Quaternion on replay.
        /// </summary>
        public float x;
        public float y;
        public float z;
        public float w;
    }

    [Serializable]
    public class GhostPosition
    {
        public float x;
        public float y;
        public float z;
    }

    [Serializable]
    public class GhostPropellerData
    {
        public float p1dmg;
        public float p2dmg;
        public float p3dmg;
        public float p4dmg;
    }

    [Serializable]
    public class GhostMotorData
    {
        public float m1rpm;
        public float m2rpm;
        public float m3rpm;
        public float m4rpm;
    }

    [Serializable]
    public class GhostRcData
    {
        public float rc0;
        public float rc1;
        public float rc2;
        public float rc3;
        public float rc4;
        public float rc5;
        public float rc6;
        public float rc7;
    }

    [Serializable]
    public class GhostSample
    {
        public double time;
        public GhostEvent ghostEvent;
        public float camAngle;
        public GhostOrientation orientation = new GhostOrientation();
        public GhostPosition position = new GhostPosition();
        public GhostRcData rcData = new GhostRcData();
        public GhostMotorData motorData = new GhostMotorData();
        public GhostPropellerData propellerData = new GhostPropellerData();
    }

    [Serializable]
    public class Ghost
    {
        public int trackId;
        public int quadId;
        public List<GhostSample> samples = new List<GhostSample>();
    }
}
