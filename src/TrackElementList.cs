using TMPro;
using UnityEngine;

namespace TeldaLin
{
    /// <summary>
    /// The editor's list of track elements: one row, named after the element, per element.
    /// </summary>
    public class TrackElementList : MonoBehaviourSingleton<TrackElementList>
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

        public void OnTrackElementAdded(GameObject go)
        {
            TextMeshProUGUI row = Instantiate(rowPrefab, contentList.transform);
            row.text = go.name;
        }

        /// <summary>
        /// Rebuilds the rows from EditorScene's elements.
        /// </summary>
        public void UpdateContents()
        {
            foreach (Transform row in contentList.transform)
            {
                Destroy(row.gameObject);
            }
            foreach (GameObject go in EditorScene.instance.children)
            {
                OnTrackElementAdded(go);
            }
        }
    }
}
