/*
 * Builds the scrollable list of tracks for the current scene and scene mode. SetScene, and a name
 * filter that has not changed for a while, both clear the list and rebuild it through
 * UpdateDirectoryContents. In local race and editor modes the rebuild lists matching .track files
 * from the user folder, plus the prebuilt folder outside the editor, and in the editor it adds a
 * "NEW" row. In online and host modes it awaits pages of limit tracks from the network, and a
 * trailing row loads the next page. Choosing a row deselects the others and passes that row's data
 * to OnClicked.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using UnityEngine;

namespace TeldaLin
{
    public class MainMenuTrackList : MonoBehaviour
    {
        public GameObject scrollContent;
        public GameObject viewPort;
        public MainMenuTrackButton elementRowEvenPrefab;
        public MainMenuTrackButton elementRowOddPrefab;
        public GameObject loadMore;
        public delegate void OnClick(TrackSelectionData data);
        public OnClick OnClicked;

        string filePattern = "*.track";
        /// <summary>
        /// Appended to Application.dataPath and then the scene name, whereas userTrackDirectory is
        /// appended to Application.persistentDataPath.
        /// </summary>
        public string prebuiltTrackDirectory = "/Tracks/Prebuilt/";
        public string userTrackDirectory = "/levels/";

        public string currentSceneName = "";
        public int currentSceneId = -1;
        public string trackNameFilter = "";
        public string currentSelectedPath = "";
        /// <summary>
        /// Start index of the next online page. It goes up by limit with each load-more and is
        /// reset to 0 when the list is cleared.
        /// </summary>
        public int currentOffset = 0;
        /// <summary>
        /// Online page size. A page that comes back with at least this many tracks gets a load-more
        /// row.
        /// </summary>
        public int limit = 33;

        List<MainMenuTrackButton> listElements = new List<MainMenuTrackButton>();
        /// <summary>
        /// Counts list clears, so an online page that arrives after one is dropped.
        /// </summary>
        int listVersion = 0;
        /// <summary>
        /// Together these debounce the filter: the list is rebuilt only once no edit has come in
        /// for filterUpdateTimeout seconds.
        /// </summary>
        bool filterChanged = false;
        double lastFilterUpdate = 0;
        double filterUpdateTimeout = 1.0;

        // Start is called before the first frame update
        void Start()
        {
        }

        /// <summary>
        /// Clears the highlight so no row shows as selected when the list is shown again.
        /// </summary>
        private void OnDisable()
        {
            ClearSelection();
        }

        private void Update()
        {
            updateFilterTimeout();
        }

        async void UpdateDirectoryContents()
        {
            // The content stays hidden while rows are built, including while an online page is
            // awaited, and is shown again at the end.
            scrollContent.SetActive(false);
            List <string> pathList = new List<string>();
            Debug.Log("UpdateDirectoryContents sceneMode: " + TrackLoader.instance.sceneMode.ToString());

            if (TrackLoader.instance.sceneMode == SceneMode.LocalTimeRace ||
                TrackLoader.instance.sceneMode == SceneMode.Editor)
            {
                // Example: persistentDataPath + "/levels/" + the scene name. A missing folder is
                // created so the file listing does not throw.
                string tDirectory = Application.persistentDataPath + userTrackDirectory + currentSceneName;
                Debug.Log("UpdateDirectoryContents " + tDirectory);
                if (!Directory.Exists(tDirectory))
                {
                    Directory.CreateDirectory(tDirectory);
                }
                // The filter is wrapped as "*filter*.track", so it matches anywhere in the name
                // before the ending. A filter holding a path separator or a character invalid in
                // paths names no file.
                bool tFilterIsName = trackNameFilter.IndexOfAny(Path.GetInvalidPathChars()) < 0 &&
                    trackNameFilter.IndexOfAny(new[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar }) < 0;
                // An empty filter gives the pattern "*.track", which lists every track in the
                // folder.
                string[] tUserFiles = tFilterIsName ? Directory.GetFiles(tDirectory, "*" + trackNameFilter + filePattern) : new string[0];
                pathList.AddRange(tUserFiles);

                if (TrackLoader.instance.sceneMode != SceneMode.Editor)
                {
                    // never show preinstalled tracks in the editor
                    string tPreinstalledDirectory = Application.dataPath + prebuiltTrackDirectory + currentSceneName;
                    Debug.Log("UpdateDirectoryContents " + tPreinstalledDirectory);
                    if (!Directory.Exists(tPreinstalledDirectory))
                    {
                        Debug.Log("Creating directory " + tPreinstalledDirectory);
                        Directory.CreateDirectory(tPreinstalledDirectory);
                    }
                    string[] tPreinstalledFiles = tFilterIsName ? Directory.GetFiles(tPreinstalledDirectory, "*" + trackNameFilter + filePattern) : new string[0];
                    pathList.AddRange(tPreinstalledFiles);
                }

                // Counter parity alternates between the even and odd row prefabs.
                int counter = 0;
                foreach (string tPath in pathList)
                {
                    MainMenuTrackButton tNewElement = Instantiate(counter % 2 == 0 ? elementRowEvenPrefab : elementRowOddPrefab, scrollContent.transform);
                    TrackSelectionData tData = new TrackSelectionData();
                    tData.id = -1;
                    tData.name = "";
                    tData.path = tPath;
                    tData.isLocal = true;
                    tNewElement.SetDelegate(OnTrackSelected, tData);
                    listElements.Add(tNewElement);
                    counter++;
                }
            }
            if (TrackLoader.instance.sceneMode == SceneMode.Editor)
            {
                // Using pathList.Count continues the alternation, so the "NEW" row follows the
                // last file row with the opposite style.
                MainMenuTrackButton tNewElement = Instantiate(pathList.Count%2==0 ? elementRowEvenPrefab : elementRowOddPrefab, scrollContent.transform);
                TrackSelectionData tData = new TrackSelectionData();
                tData.id = -1;
                tData.name = "NEW";
                tData.path = "";
                tData.isLocal = true;
                tData.isEditorNew = true;
                tNewElement.SetDelegate(OnTrackSelected, tData);
                listElements.Add(tNewElement);
            }

            if (TrackLoader.instance.sceneMode == SceneMode.OnlineTimeRace ||
                TrackLoader.instance.sceneMode == SceneMode.MultiPlayerRaceHost)
            {
                // Because this is awaited, the content becomes visible only after the online page
                // has been handled or skipped.
                await LoadOnlineTracks();
            }

            scrollContent.SetActive(true);
        }

        public void SetScene(string sceneName, int sceneId)
        {
            currentSceneName = sceneName;
            currentSceneId = sceneId;
            ClearScrollRect();
            UpdateDirectoryContents();
        }

        void updateFilterTimeout()
        {
            // Example: edits at t = 3.0 and t = 3.4 trigger a single rebuild in the first frame
            // after t = 4.4.
            if(filterChanged && lastFilterUpdate + filterUpdateTimeout < Time.timeAsDouble)
            {
                ClearScrollRect();
                UpdateDirectoryContents();
                // UpdateDirectoryContents returns at its first await, so the flag is reset right
                // away and the rebuild does not repeat while a page is loading.
                filterChanged = false;
                Debug.Log("updateFilterTimeout");
            }
        }

        public void OnTrackNameFilterChanged(string filter)
        {
            trackNameFilter = filter;
            lastFilterUpdate = Time.timeAsDouble;
            filterChanged = true;
            Debug.Log("OnTrackNameFilterChanged");
        }

        public void OnTrackSelected(MainMenuTrackButton button)
        {
            Debug.Log("MainMenuTrackList::OnTrackSelected" + button.data.name);
            ClearSelection();
            button.SetSelected(true);
            if (OnClicked != null)
            {
                OnClicked(button.data);
            }
        }

        /// <summary>
        /// Rows already in the list stay in place. The next page starts limit entries further on,
        /// for example at 33 for the second page.
        /// </summary>
        public async void OnLoadMore(MainMenuTrackButton button)
        {
            currentOffset += limit;
            await LoadOnlineTracks();
        }

        private async Task LoadOnlineTracks()
        {
            // The old "load more" row is removed first so the new page lands below the last track,
            // not below the old row.
            if (loadMore != null)
            {
                Destroy(loadMore);
                loadMore = null;
            }

            if (TrackLoader.instance.sceneMode == SceneMode.OnlineTimeRace ||
                TrackLoader.instance.sceneMode == SceneMode.MultiPlayerRaceHost)
            {
                if (NetworkController.instance.IsLoggedIn())
                {
                    // ClearScrollRect increments listVersion, so a page whose request began before
                    // a clear is ignored when it arrives.
                    int tVersion = listVersion;
                    // The name filter, offset and limit are passed to the server, so online
                    // filtering happens there and not through file patterns.
                    WebApi.ApiTrackListResponse tListObj = await NetworkController.instance.GetTrackList(currentSceneId, -1, trackNameFilter, currentOffset, limit);
                    if (tVersion == listVersion && tListObj.success && tListObj.data.tracks != null)
                    {
                        int counter = 0;
                        foreach (WebApi.ApiTrack t in tListObj.data.tracks)
                        {
                            Debug.Log("track name: " + t.name);

                            // Counter parity restarts at 0 for every page.
                            MainMenuTrackButton tNewElement = Instantiate(counter % 2 == 0 ? elementRowEvenPrefab : elementRowOddPrefab, scrollContent.transform);
                            TrackSelectionData tData = new TrackSelectionData();
                            tData.id = t.id;
                            tData.name = t.name;
                            tData.isLocal = false;
                            tData.isOfficial = t.official;
                            tNewElement.SetDelegate(OnTrackSelected, tData);
                            listElements.Add(tNewElement);

                            counter++;
                        }

                        // create load more button
                        if (tListObj.data.tracks.Count >= limit)
                        {
                            MainMenuTrackButton loadMButton = Instantiate(counter % 2 == 0 ? elementRowEvenPrefab : elementRowOddPrefab, scrollContent.transform);
                            loadMButton.SetDelegateLoadMore(OnLoadMore, "load more tracks");
                            // The row is stored so the next load removes it before adding tracks.
                            // It is not added to listElements, so ClearSelection never touches it.
                            loadMore = loadMButton.gameObject;
                        }
                    }
                }
            }
        }

        void ClearSelection()
        {
            foreach (MainMenuTrackButton button in listElements)
            {
                button.SetSelected(false);
            }
        }

        /// <summary>
        /// Resets paging, invalidates pending online pages and removes every row.
        /// </summary>
        private void ClearScrollRect()
        {
            currentOffset = 0;
            listVersion++;
            listElements.Clear();
            // Clear scrollContent of all buttons
            foreach (Transform t in scrollContent.transform)
            {
                GameObject.Destroy(t.gameObject);
            }
        }
    }
}
