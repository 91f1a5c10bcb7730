using System.Collections.Generic;
using UnityEngine;

namespace TeldaLin
{
    /// <summary>
    /// Runs a race on the race object: it keeps the race's start and ids, and currentGateId is the
    /// gateId of the gate the quad has to pass next.
    /// </summary>
    public class RaceLogic : MonoBehaviour
    {
        public int currentGateId = -1;
        public GameObject quadObject;
        /// <summary>
        /// In gateId order, so the first gate is the first to pass.
        /// </summary>
        public List<GameObject> gates = new List<GameObject>();
        public List<GameObject> repairGates = new List<GameObject>();

        public Transform start;
        public int trackId = -1;
        public int onlineTrackId = -1;
        public string trackName = "";
        public string quadConfigName = "";
        public SceneMode mode = SceneMode.None;

        public void PrepareRace(Transform start, int trackId, int onlineTrackId, string trackName, string quadConfigName, SceneMode mode)
        {
            this.start = start;
            this.trackId = trackId;
            this.onlineTrackId = onlineTrackId;
            this.trackName = trackName;
            this.quadConfigName = quadConfigName;
            this.mode = mode;
        }

        /// <summary>
        /// Without a start (the track has none) the quad stays where it is.
        /// </summary>
        public void ResetRace()
        {
            if (start != null)
            {
                quadObject.transform.position = start.position;
                quadObject.transform.rotation = start.rotation;
            }

            currentGateId = -1;
            if (gates.Count > 0)
            {
                currentGateId = gates[0].GetComponent<TrackGate>().data.gateId;
            }
        }
    }
}
