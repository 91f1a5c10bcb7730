using System.Collections.Generic;
using UnityEngine;

namespace TeldaLin
{
    /// <summary>
    /// The JSON of a .track file: each element's prefab name and transform, and a gate's data.
    /// </summary>
    public class TrackFile
    {
        public class Element
        {
            public string prefab;
            public Vector3 position;
            public Quaternion rotation = Quaternion.identity;
            public Vector3 scale = Vector3.one;
            /// <summary>
            /// Only on elements with a TrackGate; read through TrackGateData's ISerializable
            /// members.
            /// </summary>
            public TrackGateData gate;
        }

        public List<Element> elements = new List<Element>();
    }
}
