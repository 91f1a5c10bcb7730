using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

namespace TeldaLin
{
    /// <summary>
    /// Holds the track's elements, each a clone of one of elementPrefabs and named after it. gates
    /// lists the elements with a TrackGate, in gateId order.
    /// </summary>
    public class EditorScene : MonoBehaviourSingleton<EditorScene>
    {
        public List<GameObject> elementPrefabs = new List<GameObject>();
        public List<GameObject> children = new List<GameObject>();
        public List<GameObject> gates = new List<GameObject>();

        public string trackName = "";
        public int trackId = -1;
        public int sceneId = -1;
        public string trackPath = "";

        public List<GameObject> GetChildren()
        {
            return children;
        }

        public GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            GameObject go = Object.Instantiate(original, position, rotation);
            go.name = original.name;
            children.Add(go);
            if (go.GetComponent<TrackGate>() != null)
            {
                gates.Add(go);
                SortGates();
            }
            return go;
        }

        public void RemoveInstance(GameObject go)
        {
            children.Remove(go);
            gates.Remove(go);
            Destroy(go);
        }

        /// <summary>
        /// Stable, so gates with the same id keep the order they were added in.
        /// </summary>
        private void SortGates()
        {
            List<GameObject> sorted = gates.OrderBy(gate => gate.GetComponent<TrackGate>().data.gateId).ToList();
            gates.Clear();
            gates.AddRange(sorted);
        }

        /// <summary>
        /// Replaces the scene's elements with the track's; each element is built from the prefab of
        /// its name.
        /// </summary>
        public static void LoadLevel(string trackJson, string name, int trackId, int sceneId, string path)
        {
            PrepareEmptyScene(name, trackId, sceneId);
            instance.trackPath = path;
            TrackFile track = JsonConvert.DeserializeObject<TrackFile>(trackJson);
            foreach (TrackFile.Element element in track.elements)
            {
                GameObject prefab = instance.elementPrefabs.Find(p => p.name == element.prefab);
                GameObject go = instance.Instantiate(prefab, element.position, element.rotation);
                go.transform.localScale = element.scale;
                if (element.gate != null)
                {
                    go.GetComponent<TrackGate>().data = element.gate;
                }
            }
            instance.SortGates();
        }

        /// <summary>
        /// Removes all elements and keeps the name and ids of the track about to be made.
        /// </summary>
        public static void PrepareEmptyScene(string name, int trackId, int sceneId)
        {
            foreach (GameObject go in instance.children)
            {
                Destroy(go);
            }
            instance.children.Clear();
            instance.gates.Clear();
            instance.trackName = name;
            instance.trackId = trackId;
            instance.sceneId = sceneId;
            instance.trackPath = "";
        }
    }
}
