/*
 * Holds the editor's selected objects as one shared list that its members replace, extend, shrink
 * or empty, so listeners can read selectionList after each notification.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TeldaLin
{
    /// <summary>
    /// The editor's selected track elements; every change raises OnSelectionChanged.
    /// </summary>
    public class Selection : MonoBehaviourSingleton<Selection>
    {
        public List<GameObject> selectionList = new List<GameObject>();
        public event System.Action OnSelectionChanged;

        public void SetSelection(GameObject go)
        {
            selectionList.Clear();
            selectionList.Add(go);
            OnSelectionChanged?.Invoke();
        }

        public void SetSelection(List<GameObject> list)
        {
            // Entries are copied as given, so duplicates in list are kept, unlike in AddSelection.
            selectionList.Clear();
            selectionList.AddRange(list);
            OnSelectionChanged?.Invoke();
        }

        public void AddSelection(GameObject go)
        {
            // An object already selected is not added twice, though listeners are still notified.
            if (!selectionList.Contains(go))
            {
                selectionList.Add(go);
            }
            OnSelectionChanged?.Invoke();
        }

        public void RemoveSelection(GameObject go)
        {
            // Removing an unselected object changes nothing but still raises the event.
            selectionList.Remove(go);
            OnSelectionChanged?.Invoke();
        }

        public void ClearSelection()
        {
            selectionList.Clear();
            OnSelectionChanged?.Invoke();
        }
    }
}
