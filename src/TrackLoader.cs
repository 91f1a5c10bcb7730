/*
 * A singleton that survives scene changes and turns staged settings into a loaded, prepared scene.
 * Menus fill its fields through setters, which are ignored while a load runs; Load then shows the
 * loading screen and loads the scene asynchronously. After the load, sceneMode selects the next
 * steps: build the level from a local file or from an online track, then set up either a race or
 * the editor. Finally it clears the track path and id, hides the screen and clears loading.
 * Multiplayer modes connect to a room as the last step of race setup. LoadTrackPreview builds a
 * track in the current scene and aims the main menu camera at it.
 */
using System.Collections;
using System.IO;
using System.Threading.Tasks;

using UnityEngine;
using UnityEngine.SceneManagement;

namespace TeldaLin
{
    public class TrackLoader : MonoBehaviourSingleton<TrackLoader>
    {
        /// <summary>
        /// Loading screen and its camera are both optional; every use checks them for null.
        /// </summary>
        [SerializeField] public GameObject loadingScreen = null;
        [SerializeField] public GameObject loadingScreenCam = null;
        [SerializeField] public GameObject quadPrefab = null;

        /// <summary>
        /// Scene name LoadMainMenu passes to the scene loader.
        /// </summary>
        public const string mainMenuScene = "MainMenu";

        /// <summary>
        /// Name passed to SceneManager.LoadSceneAsync by Load. The id goes to EditorScene and, cast
        /// to uint, to the multiplayer connection.
        /// </summary>
        public string sceneToLoad = "EmptyLevel";
        public int sceneIdToLoad = -1;

        /// <summary>
        /// A local file path and an online track id are mutually exclusive: SetTrackPath clears the
        /// id and SetTrackId clears the path. AsyncLoadScene resets both after every load.
        /// </summary>
        public string trackPathToLoad = "";
        public string trackNameToLoad = "";
        public string quadConfigToLoad = "";
        public int trackIdToLoad = -1;

        public int quadIdToLoad = -1;

        public string roomName = "";
        public string roomPassword = "";
        public int roomIdToJoin = -1;

        /// <summary>
        /// Decides how AsyncLoadScene prepares the loaded scene; TrackGate also reads it to detect
        /// editor mode.
        /// </summary>
        public SceneMode sceneMode = SceneMode.None;

        /// <summary>
        /// True from the start of a load until the scene is prepared; the guarded setters, Load and
        /// LoadMainMenu ignore calls while it is set.
        /// </summary>
        public bool loading = false;

        void Start()
        {
            // Keeping the loader and the loading-screen objects across scene loads lets the
            // coroutine continue after the old scene is unloaded.
            DontDestroyOnLoad(this);
            if (loadingScreen != null)
            {
                DontDestroyOnLoad(loadingScreen);
            }
            if (loadingScreenCam != null)
            {
                DontDestroyOnLoad(loadingScreenCam);
            }
        }

        private void ShowLoadingScreen()
        {
            if (loadingScreenCam != null)
            {
                Debug.Log("Trackloader::ShowLoadingScreen: loadingScreenCam != null");
                loadingScreenCam.SetActive(true);
            }
            if (loadingScreen != null)
            {
                Debug.Log("Trackloader::ShowLoadingScreen: loadingScreen != null");
                loadingScreen.SetActive(true);
            }
        }

        private void HideLoadingScreen()
        {
            if (loadingScreenCam != null)
            {
                loadingScreenCam.SetActive(false);
            }
            if (loadingScreen != null)
            {
                loadingScreen.SetActive(false);
            }
        }

        /// <summary>
        /// A non-empty path is read and built into a level; an empty path gives an empty scene that
        /// carries the staged name and ids.
        /// </summary>
        private void PrepareLocalScene()
        {
            if (trackPathToLoad != "")
            {
                Debug.Log(trackPathToLoad);
                string trackData;
                try
                {
                    // Reads the file from the main thread, so a large file stalls that frame.
                    trackData = File.ReadAllText(trackPathToLoad);
                }
                catch (IOException e)
                {
                    // A moved or deleted file loads no level, as a failed online request does.
                    Debug.LogException(e);
                    return;
                }

                EditorScene.LoadLevel(trackData, trackNameToLoad, trackIdToLoad, sceneIdToLoad, trackPathToLoad);
            }
            else
            {
                EditorScene.PrepareEmptyScene(trackNameToLoad, trackIdToLoad, sceneIdToLoad);
                Debug.Log("Skipped track load");
            }
        }

        /// <summary>
        /// A negative track id, or a response with success false, builds nothing. Callers still
        /// continue with their preparation afterwards.
        /// </summary>
        private async Task PrepareOnlineSceneAsync()
        {
            if (trackIdToLoad >= 0)
            {
                Debug.Log(trackIdToLoad);
                WebApi.ApiTrackResponse trackResponse = await NetworkController.instance.GetTrack(trackIdToLoad);
                if (trackResponse.success == true)
                {
                    Debug.Log(trackResponse.data.trackData.data);
                    EditorScene.LoadLevel(trackResponse.data.trackData.data, trackNameToLoad, trackIdToLoad, sceneIdToLoad, "");
                }
            }
        }

        /// <summary>
        /// Needs an object named "InstancesHelper" in the loaded scene, and creates a new quad from
        /// the prefab on each call. It hides the editor, shows the race, sets up the quad and links
        /// the track objects to RaceLogic before resetting the race.
        /// </summary>
        private void PrepareRace(int trackId)
        {
            InstancesHelper instancesHelper = GameObject.Find("InstancesHelper").GetComponent<InstancesHelper>();
            GameObject editor = instancesHelper.editor;
            GameObject race = instancesHelper.race;
            instancesHelper.quad = Instantiate(quadPrefab);
            GameObject quad = instancesHelper.quad;

            editor.SetActive(false);
            race.SetActive(true);
            quad.SetActive(true);

            RaceLogic raceLogic = race.GetComponent<RaceLogic>();
            Quad quadComponent = quad.GetComponent<Quad>();

            // Holds the value returned by GetOnlineQuadConfigId in online modes and stays -1
            // otherwise. It is passed to RaceLogic.PrepareRace.
            int trackOnlineId = -1;

            // The default config is used unless a mode below replaces it. A local race always uses
            // the staged config; online modes use it only when it has an online id of 0 or more.
            QuadConfig quadConfig = Configuration.instance.quadConfigLoader.GetQuadConfig(QuadConfigLoader.defaultQuadConfigName);
            if (sceneMode == SceneMode.LocalTimeRace)
            {
                quadConfig = Configuration.instance.quadConfigLoader.GetQuadConfig(quadConfigToLoad);
            }
            else if (sceneMode == SceneMode.OnlineTimeRace || sceneMode == SceneMode.MultiPlayerRaceHost || sceneMode == SceneMode.MultiPlayerRaceJoin)
            {
                trackOnlineId = Configuration.instance.quadConfigLoader.GetOnlineQuadConfigId(quadConfigToLoad);
                if (trackOnlineId > -1)
                {
                    quadConfig = Configuration.instance.quadConfigLoader.GetQuadConfig(quadConfigToLoad);
                }
            }

            RaceMenuController raceMenuController = race.GetComponentInChildren<RaceMenuController>(true);
            raceMenuController.quad = quad;

            raceLogic.quadObject = quad;
            quadComponent.Init(quadConfig);

            // Gives each TrackGate the race logic so its Update can show the icon for the current
            // gate. Gates without a TrackGate component are skipped.
            foreach (GameObject gate in EditorScene.instance.gates)
            {
                TrackGate trackGate = gate.GetComponent<TrackGate>();
                if (trackGate == null)
                {
                    continue;
                }
                trackGate.raceLogic = raceLogic;
            }

            // Only the first TrackStart found places the quad and prepares the race. If none
            // exists, RaceLogic.PrepareRace is not called here.
            foreach (GameObject child in EditorScene.instance.children)
            {
                TrackStart trackStart = child.GetComponent<TrackStart>();
                if (trackStart == null)
                {
                    continue;
                }

                quad.transform.position = trackStart.startPosition.transform.position;
                quad.transform.rotation = trackStart.startPosition.transform.rotation;

                raceLogic.PrepareRace(trackStart.startPosition.transform, trackId, trackOnlineId, trackNameToLoad, quadConfig.name, sceneMode);
                break;
            }

            // When the scene has a "VideoReceiver" object, the quad gets that object's
            // VideoReceiver transform as its player position.
            GameObject videoReceiver = GameObject.Find("VideoReceiver");
            if (videoReceiver != null)
            {
                VideoReceiver videoReceiverComponent = videoReceiver.GetComponentInChildren<VideoReceiver>();
                Quad quadReceiverComponent = quad.GetComponent<Quad>();
                if (videoReceiverComponent != null && quadReceiverComponent != null)
                {
                    quadReceiverComponent.playerPosition = videoReceiverComponent.transform;
                }
            }

            // Adds every child that has a RepairGate to the race's list; the list is not emptied
            // here first.
            foreach (GameObject child in EditorScene.instance.children)
            {
                if (child.GetComponent<RepairGate>() != null)
                {
                    raceLogic.repairGates.Add(child);
                }
            }

            // Sets up cloth on every object tagged "GateRag"; the tag must exist in the project,
            // or Unity throws.
            GameObject[] gateRags = GameObject.FindGameObjectsWithTag("GateRag");
            foreach (GameObject gateRag in gateRags)
            {
                ClothGate clothGate = gateRag.GetComponent<ClothGate>();
                if (clothGate != null)
                {
                    clothGate.SetUp();
                }
            }

            raceLogic.gates = EditorScene.instance.gates;
            // Runs only after the quad, gates, repair gates and start position have been assigned.
            raceLogic.ResetRace();

            // A host connects with room id 0; a client passes the staged roomIdToJoin. Both pass
            // the staged room name, password and scene and track ids.
            if (sceneMode == SceneMode.MultiPlayerRaceHost)
            {
                NetworkController.instance.mp.Connect("race.example", NetworkController.instance.apiToken, roomName, roomPassword, Multiplayer.RoomType.Master, (uint)sceneIdToLoad, (uint)trackIdToLoad, 0);
            }
            else if (sceneMode == SceneMode.MultiPlayerRaceJoin)
            {
                NetworkController.instance.mp.Connect("race.example", NetworkController.instance.apiToken, roomName, roomPassword, Multiplayer.RoomType.Client, (uint)sceneIdToLoad, (uint)trackIdToLoad, (uint)roomIdToJoin);
            }
        }

        /// <summary>
        /// The quad is created but left inactive, and the race menu gets a reference to it even
        /// though the race object is hidden.
        /// </summary>
        private void PrepareEditor()
        {
            InstancesHelper instancesHelper = GameObject.Find("InstancesHelper").GetComponent<InstancesHelper>();
            GameObject editor = instancesHelper.editor;
            GameObject race = instancesHelper.race;
            instancesHelper.quad = Instantiate(quadPrefab);
            GameObject quad = instancesHelper.quad;

            editor.SetActive(true);
            race.SetActive(false);
            quad.SetActive(false);

            RaceMenuController raceMenuController = race.GetComponentInChildren<RaceMenuController>(true);
            raceMenuController.quad = quad;
        }

        /// <summary>
        /// The screen is shown before the coroutine starts, so it is visible for the whole scene
        /// load.
        /// </summary>
        private void LoadScene(string sceneName)
        {
            ShowLoadingScreen();
            StartCoroutine(AsyncLoadScene(sceneName));
        }

        /// <summary>
        /// Leaves any multiplayer room before loading the menu. MainMenu has no case in
        /// AsyncLoadScene, so that coroutine only logs, then clears the staged track and the
        /// loading flag.
        /// </summary>
        public void LoadMainMenu()
        {
            Debug.Log("Trackloader::LoadMainMenu");
            if (loading == true)
            {
                return;
            }

            NetworkController.instance.mp.Disconnect(Multiplayer.DisconnectReason.None);

            loading = true;
            sceneMode = SceneMode.MainMenu;
            LoadScene(mainMenuScene);
        }

        /// <summary>
        /// Resets the staged settings to their initial values; it is ignored while a load runs.
        /// </summary>
        public void Clear()
        {
            if (loading == true)
            {
                return;
            }

            sceneMode = SceneMode.None;

            sceneToLoad = "EmptyLevel";
            sceneIdToLoad = -1;
            trackPathToLoad = "";
            trackNameToLoad = "";
            quadConfigToLoad = "";
            trackIdToLoad = -1;
            roomName = "";
            roomPassword = "";
        }

        public void SetMode(SceneMode mode)
        {
            if (loading == true)
            {
                return;
            }

            sceneMode = mode;
        }

        public void SetSceneName(string sceneName)
        {
            if (loading == true)
            {
                return;
            }

            sceneToLoad = sceneName;
        }

        public void SetSceneId(int sceneId)
        {
            if (loading == true)
            {
                return;
            }

            sceneIdToLoad = sceneId;
        }

        public void SetTrackName(string trackName)
        {
            if (loading == true)
            {
                return;
            }

            trackNameToLoad = trackName;
        }

        /// <summary>
        /// Choosing a file drops any online id; for example SetTrackPath("a") after SetTrackId(5)
        /// leaves only the path.
        /// </summary>
        public void SetTrackPath(string trackPath)
        {
            if (loading == true)
            {
                return;
            }
            trackPathToLoad = trackPath;
            trackIdToLoad = -1;
        }

        public void SetTrackId(int trackId)
        {
            if (loading == true)
            {
                return;
            }
            trackPathToLoad = "";
            trackIdToLoad = trackId;
        }

        public void SetRoomName(string name)
        {
            if (loading == true)
            {
                return;
            }
            roomName = name;
        }

        public void SetRoomPassword(string password)
        {
            if (loading == true)
            {
                return;
            }
            roomPassword = password;
        }

        public void SetRoomId(int roomId)
        {
            if (loading == true)
            {
                return;
            }
            roomIdToJoin = roomId;
        }

        /// <summary>
        /// Like LoadMainMenu, ignored while loading, and sets loading until the scene is prepared.
        /// </summary>
        public void Load()
        {
            if (loading == true)
            {
                return;
            }
            loading = true;
            LoadScene(sceneToLoad);
        }

        /// <summary>
        /// Unlike the other setters, it has no loading check, so it applies even during a load.
        /// </summary>
        public void SetQuadConfig(string quadConfigName)
        {
            quadConfigToLoad = quadConfigName;
        }

        /// <summary>
        /// Polls the load once per frame until it is done. Preview and editor modes and local races
        /// build from the local source, then set up a race with track id -1 or the editor; preview
        /// stops after the level is built. Online and multiplayer modes wait for the online build
        /// and then set up the race, even when the request failed. The staged path and id are
        /// cleared afterwards, so each load must set them again.
        /// </summary>
        private IEnumerator AsyncLoadScene(string sceneName)
        {
            AsyncOperation asyncLoad = SceneManager.LoadSceneAsync(sceneName);

            while (!asyncLoad.isDone)
            {
                yield return null;
            }

            switch (sceneMode)
            {
                case SceneMode.TrackPreview:
                case SceneMode.LocalTimeRace:
                case SceneMode.Editor:
                    PrepareLocalScene();
                    if (sceneMode == SceneMode.LocalTimeRace)
                    {
                        PrepareRace(-1);
                    }
                    else if (sceneMode == SceneMode.Editor)
                    {
                        PrepareEditor();
                    }
                    break;
                case SceneMode.OnlineTimeRace:
                case SceneMode.MultiPlayerRaceHost:
                case SceneMode.MultiPlayerRaceJoin:
                    Task task = PrepareOnlineSceneAsync();
                    // Checks the task once per frame; PrepareRace therefore starts only after the
                    // online request and level build have finished.
                    yield return new WaitUntil(() => task.IsCompleted);
                    PrepareRace(trackIdToLoad);
                    break;
                default:
                    Debug.Log("Can't prepare scene");
                    break;
            }
            trackPathToLoad = "";
            trackIdToLoad = -1;

            HideLoadingScreen();

            // Cleared last, so setters stay blocked until preparation and the hidden screen are
            // both done.
            loading = false;
        }

        /// <summary>
        /// Builds into the current scene without loading another one, and sets loading without
        /// checking it first.
        /// </summary>
        public void LoadTrackPreview()
        {
            loading = true;
            StartCoroutine(AsyncLoadTrackPreview());
        }

        /// <summary>
        /// Builds the level the same way as AsyncLoadScene, but skips race and editor setup. It
        /// then aims the preview camera even when nothing was built, in which case
        /// SetupTrackPreview finds no gates and returns.
        /// </summary>
        private IEnumerator AsyncLoadTrackPreview()
        {
            switch (sceneMode)
            {
                case SceneMode.TrackPreview:
                case SceneMode.LocalTimeRace:
                case SceneMode.Editor:
                    PrepareLocalScene();
                    break;
                case SceneMode.OnlineTimeRace:
                case SceneMode.MultiPlayerRaceHost:
                case SceneMode.MultiPlayerRaceJoin:
                    Task task = PrepareOnlineSceneAsync();
                    yield return new WaitUntil(() => task.IsCompleted);
                    break;
                default:
                    Debug.Log("Can't prepare track preview");
                    break;
            }

            SetupTrackPreview();

            loading = false;
        }

        public void SetupTrackPreview()
        {
            // Only the gate count gates the preview; the bounds below cover every track child.
            if (EditorScene.instance.gates.Count == 0)
            {
                Debug.Log("no gates for track preview");
                return;
            }

            // The ±9999 start values are replaced by the first child's position. Children lying
            // beyond that range are clipped to it.
            Vector3 minTrackPos = new Vector3(9999, 9999, 9999);
            Vector3 maxTrackPos = new Vector3(-9999, -9999, -9999);

            foreach (GameObject obj in EditorScene.instance.children)
            {
                Vector3 pos = obj.transform.position;
                minTrackPos = Vector3.Min(minTrackPos, pos);
                maxTrackPos = Vector3.Max(maxTrackPos, pos);
            }

            // For example, children spanning x -10 to 30, y 0 to 5 and z -20 to 40 give a centre
            // of (10, 0, 10) once y is zeroed. The camera is then placed at (-25, 40, 40).
            Vector3 center = (maxTrackPos + minTrackPos) / 2;
            center.y = 0;

            Vector3 trackPreviewCameraPosition = new Vector3(minTrackPos.x - 15.0f, maxTrackPos.y + 35.0f, maxTrackPos.z);
            Vector3 trackPreviewCameraLookAt = center;

            // Needs an object named "CanvasMainMenu" with a MainMenuController; without either, it
            // logs and returns without moving the camera.
            GameObject canvas = GameObject.Find("CanvasMainMenu");
            if (!canvas) { Debug.Log("no main menu canvas for track preview"); return; }
            MainMenuController mainMenu = canvas.GetComponent<MainMenuController>();
            if (!mainMenu) { Debug.Log("no main men u controller for track preview"); return; }
            mainMenu.OnTrackPreviewCamera(trackPreviewCameraPosition, trackPreviewCameraLookAt);
        }
    }
}
