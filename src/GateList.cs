using TMPro;
using UnityEngine;

namespace TeldaLin
{
    /// <summary>
    /// The editor's list of gates, one row per gate in gateId order.
    /// </summary>
    public class GateList : MonoBehaviourSingleton<GateList>
    {
        public GameObject contentList;
        public TextMeshProUGUI rowPrefab;

        /// <summary>
        /// The editor is switched on once its track is loaded, so the rows are built then.
        /// </summary>
        void OnEnable()
        {
            UpdateContents();
        }

        /// <summary>
        /// Rebuilds the rows from EditorScene's gates.
        /// </summary>
        public void UpdateContents()
        {
            foreach (Transform row in contentList.transform)
            {
                Destroy(row.gameObject);
            }
            foreach (GameObject gate in EditorScene.instance.gates)
            {
                TextMeshProUGUI row = Instantiate(rowPrefab, contentList.transform);
                row.text = "Gate " + gate.GetComponent<TrackGate>().data.gateId;
            }
        }
    }
}
