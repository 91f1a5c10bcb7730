/*
 * Track data types that handle .NET serialization themselves through ISerializable. TrackData and
 * TrackStartData write and read nothing. TrackGateData stores only gateId, under the key "gateId".
 */
using System;
using System.Runtime.Serialization;

using UnityEngine;

namespace TeldaLin
{
    [Serializable]
    public class TrackData : ISerializable
    {
        public TrackData()
        {
        }

        public TrackData(SerializationInfo info, StreamingContext context)
        {
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
        }
    }

    [Serializable]
    public class TrackStartData : ISerializable
    {
        public TrackStartData()
        {
        }

        public TrackStartData(SerializationInfo info, StreamingContext context)
        {
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
        }
    }

    [Serializable]
    public class TrackGateData : ISerializable
    {
        public int gateId;

        public TrackGateData()
        {
        }

        public TrackGateData(SerializationInfo info, StreamingContext context)
        {
            // This key must match the one written in GetObjectData, or deserialization throws for
            // the missing entry.
            gateId = (int)info.GetValue("gateId", typeof(int));
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("gateId", gateId);
        }
    }
}
