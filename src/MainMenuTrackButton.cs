/*
 * Represents one row of a track list. SetDelegate fills the row from TrackSelectionData, writes
 * the track name into every child TextMeshPro text, shows the icon that matches where the track
 * comes from, and wires the button so a click calls the callback with this row.
 * SetDelegateLoadMore sets up a row that has only a label and hides all icons. Both setters add a
 * listener to button, so button must already be set when either setter is called.
 */
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace TeldaLin
{
    public class MainMenuTrackButton : MonoBehaviour
    {
        public TrackSelectionData data;
        public delegate void OnClick(MainMenuTrackButton button);
        public OnClick OnClicked;
        public Button button;
        public GameObject selectionIcon;
        public GameObject iconAdd;
        public GameObject iconDrive;
        public GameObject iconCloud;
        public GameObject iconCloudOfficial;


        // Start is called before the first frame update
        void Start()
        {
            button = GetComponent<Button>();
        }

        public void SetDelegate(OnClick del, TrackSelectionData data)
        {
            this.data = data;
            // update the display name for custom tracks
            if(data.isLocal && !data.isEditorNew)
            {
                DirectoryInfo dirInfo = new DirectoryInfo(data.path);
                if (dirInfo == null)
                {
                    Debug.Log("Invalid Directory: " + data.path);
                    return;
                }
                this.data.name = FileUtil.RemoveFileEnding(dirInfo.Name, ".");
            }
            this.OnClicked = del;
            // Each call adds one more listener, so calling a setter twice on one row fires the
            // callback twice. The closure reads OnClicked when the click happens, so reassigning
            // OnClicked changes which method runs.
            this.button.onClick.AddListener(delegate () {
                OnClicked(this);
            });

            foreach (TextMeshProUGUI tmp in GetComponentsInChildren<TextMeshProUGUI>())
            {
                tmp.text = data.name;
            }

            if (iconAdd != null)
            {
                iconAdd.SetActive(data.isEditorNew);
            }
            if (iconDrive != null)
            {
                iconDrive.SetActive(data.isLocal && !data.isEditorNew);
            }

            // An id of 0 or above marks an online track, because local entries use -1. The
            // official flag then picks one of the two cloud icons.
            if (iconCloudOfficial != null)
            {
                iconCloudOfficial.SetActive(data.id >= 0 && data.isOfficial);
            }
            if (iconCloud != null)
            {
                iconCloud.SetActive(data.id >= 0 && !data.isOfficial);
            }
        }

        public void SetDelegateLoadMore(OnClick del, string name)
        {
            this.OnClicked = del;
            this.button.onClick.AddListener(delegate () {
                OnClicked(this);
            });

            foreach (TextMeshProUGUI tmp in GetComponentsInChildren<TextMeshProUGUI>())
            {
                tmp.text = name;
            }

            if (iconAdd != null)
            {
                iconAdd.SetActive(false);
            }
            if (iconDrive != null)
            {
                iconDrive.SetActive(false);
            }

            if (iconCloud != null)
            {
                iconCloud.SetActive(false);
            }
            if (iconCloudOfficial != null)
            {
                iconCloudOfficial.SetActive(false);
            }

        }

        /// <summary>
        /// Only the selection marker is toggled; the list deselects every row before it selects
        /// one.
        /// </summary>
        public void SetSelected(bool selected)
        {
            selectionIcon.SetActive(selected);
        }

    }
}
