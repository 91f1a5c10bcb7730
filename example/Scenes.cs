/*
 * Builds in code the objects that the game's scenes and prefabs would otherwise hold. Start
 * registers BuildMainMenu and BuildEmptyLevel under their scene names, makes the Configuration,
 * NetworkController and TrackLoader objects with their fields filled, and last asks the loader for
 * the main menu. Objects are made through Build, which fills a new object while it is inactive and
 * activates it afterwards, and prefabs are factories handed to Engine.Prefab. The names given here
 * are looked up elsewhere: Program finds PreviewCamera, TrackListContent and InstancesHelper by
 * name, and EditorScene.LoadLevel matches a track's elements to prefabs by name. RunUntil is the
 * loop callers use to wait on a condition.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Cyan;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using UnityEngine.UI;

namespace TeldaLin.Example
{
    /// <summary>
    /// Unity's part that scenes and prefabs would hold: the objects of the first scene that live
    /// across loads, the MainMenu and EmptyLevel scenes, and the prefabs they use.
    /// </summary>
    public static class Scenes
    {
        /// <summary>
        /// Program passes this name and id to the loader for every track mode; the name is also the
        /// key BuildEmptyLevel is registered under.
        /// </summary>
        public const string EmptyLevel = "EmptyLevel";
        public const int EmptyLevelId = 0;

        /// <summary>
        /// Builds the objects that live across scenes, registers the scenes and loads the main menu.
        /// </summary>
        public static void Start(string apiUrl, string apiToken, string raceServerUrl)
        {
            // Both builders are registered before LoadMainMenu is called at the end of Start.
            Engine.RegisterScene(TrackLoader.mainMenuScene, BuildMainMenu);
            Engine.RegisterScene(EmptyLevel, BuildEmptyLevel);

            // Made before Configuration because BuiltInConfigs stores its ModelConfig as the
            // default quad's model.
            GameObject quadModel = Engine.Prefab(QuadModel);
            Build("Configuration", go =>
            {
                Configuration configuration = go.AddComponent<Configuration>();
                configuration.quadConfigLoader = go.AddComponent<QuadConfigLoader>();
                BuiltInConfigs(configuration.quadConfigLoader, quadModel.GetComponent<ModelConfig>());
                configuration.masterMixer = new AudioMixer();
                configuration.webRadio = go.AddComponent<WebRadioPlayer>();
                configuration.webRadio.audioSource = go.AddComponent<AudioSource>();
                // Each call builds a new asset, so the four quality levels hold separate
                // pipelines.
                configuration.renderingPipelinePotato = Pipeline();
                configuration.renderingPipelineLow = Pipeline();
                configuration.renderingPipelineMedium = Pipeline();
                configuration.renderingPipelineHigh = Pipeline();
                configuration.gateIndicatorMaterial = new Material();
                configuration.volumeProfile = new VolumeProfile();
                // The volume profile holds one component, named MotionBlur.
                configuration.volumeProfile.components.Add(new VolumeComponent { name = "MotionBlur" });
            });
            Build("NetworkController", go =>
            {
                // The three option values go in as given, empty strings included.
                NetworkController network = go.AddComponent<NetworkController>();
                network.apiUrl = apiUrl;
                network.apiToken = apiToken;
                network.raceServerUrl = raceServerUrl;
            });
            // Made before TrackLoader so the setup below can store it in quadPrefab.
            GameObject quadPrefab = Engine.Prefab(QuadPrefab);
            Build("TrackLoader", go =>
            {
                TrackLoader loader = go.AddComponent<TrackLoader>();
                loader.quadPrefab = quadPrefab;
                // The loading screen starts hidden; Program waits for it to be hidden again after
                // a track load.
                loader.loadingScreen = new GameObject("LoadingScreen");
                loader.loadingScreen.SetActive(false);
            });
            TrackLoader.instance.LoadMainMenu();
        }

        /// <summary>
        /// Runs frames until done says so; false when maxFrames pass first.
        /// </summary>
        public static bool RunUntil(Func<bool> done, int maxFrames = 2000)
        {
            // done is checked before each frame, so a condition that already holds returns true
            // with no frame run; the check after the loop catches one that became true on the last
            // frame. With maxFrames 2 and a condition that stays false, two frames run and false
            // is returned.
            for (int i = 0; i < maxFrames; i++)
            {
                if (done())
                {
                    return true;
                }
                Engine.Frame();
                Thread.Sleep(1);
            }
            return done();
        }

        /// <summary>
        /// Makes an object the way a scene holds it: its components and fields are set while it is
        /// inactive, then it wakes up.
        /// </summary>
        static GameObject Build(string name, Action<GameObject> setUp, Transform parent = null, bool active = true)
        {
            // Deactivated before parenting and setup, so setUp's components get all their fields
            // before the object turns active, as with a scene object that wakes with its
            // serialized fields in place.
            GameObject go = new GameObject(name);
            go.SetActive(false);
            // A null parent leaves the object at the root; false keeps its local values rather
            // than its world placement.
            go.transform.SetParent(parent, false);
            setUp(go);
            go.SetActive(active);
            return go;
        }

        /// <summary>
        /// Unlike Build, the child is active before the component is added. GetComponent comes
        /// first because every object already has a Transform, so Child&lt;Transform&gt; returns
        /// that one and adds nothing.
        /// </summary>
        static T Child<T>(GameObject parent, string name, string tag = "Untagged", bool active = true) where T : Component
        {
            GameObject go = new GameObject(name);
            go.tag = tag;
            go.transform.SetParent(parent.transform, false);
            go.SetActive(active);
            return go.GetComponent<T>() ?? go.AddComponent<T>();
        }

        static TextMeshProUGUI Text(GameObject parent, string name)
        {
            return Child<TextMeshProUGUI>(parent, name);
        }

        static UniversalRenderPipelineAsset Pipeline()
        {
            return new UniversalRenderPipelineAsset(new ScriptableRenderer(new Blit()));
        }

        /// <summary>
        /// The configs that ship with the game, at their class defaults, marked built-in.
        /// </summary>
        static void BuiltInConfigs(QuadConfigLoader loader, ModelConfig model)
        {
            // Fresh dictionaries replace whatever the loader held, so after this call it holds
            // just the entries below.
            loader.vtxConfigs = new SerializableDict<string, VtxConfig>();
            loader.batteryConfigs = new SerializableDict<string, BatteryConfig>();
            loader.motorConfigs = new SerializableDict<string, MotorConfig>();
            loader.propellerConfigs = new SerializableDict<string, PropellerConfig>();
            loader.quadConfigs = new SerializableDict<string, QuadConfig>();
            loader.modelConfigs = new SerializableDict<string, ModelConfig>();
            loader.quadConfigNameToOnlineId = new SerializableDict<string, int>();

            // One default QuadConfig names its parts: the part configs are keyed by the quad's
            // vtx, battery, motor and propeller names, so each name the quad uses has a matching
            // entry.
            QuadConfig quad = new QuadConfig();
            BuiltIn(loader.vtxConfigs, new VtxConfig(), quad.vtx, "cheap-25mw-analog-vtx");
            BuiltIn(loader.batteryConfigs, new BatteryConfig(), quad.battery, "generic-battery-4s-850mah");
            BuiltIn(loader.motorConfigs, new MotorConfig(), quad.motor, "generic-1606-3300kv-motor");
            BuiltIn(loader.propellerConfigs, new PropellerConfig(), quad.propeller, "sprop-4x2.5x3");
            // The quad itself, its model and its online id 1 all sit under the default quad config
            // name.
            BuiltIn(loader.quadConfigs, quad, QuadConfigLoader.defaultQuadConfigName, "vtx-slayer-one");
            loader.modelConfigs[QuadConfigLoader.defaultQuadConfigName] = model;
            loader.quadConfigNameToOnlineId[QuadConfigLoader.defaultQuadConfigName] = 1;
        }

        static void BuiltIn<T>(SerializableDict<string, T> dict, T config, string name, string fileName) where T : IConfig
        {
            config.name = name;
            config.SetFileName(fileName);
            // FromJsonOverwrite sets only the fields present in the JSON, so buildIn becomes true
            // and the name and file name just set are kept. The indexer replaces any entry already
            // under that name.
            JsonUtility.FromJsonOverwrite("{\"buildIn\":true}", config);
            dict[name] = config;
        }

        static GameObject QuadModel()
        {
            GameObject go = new GameObject("vtx-slayer-4");
            ModelConfig model = go.AddComponent<ModelConfig>();
            model.motor1 = Child<Motor>(go, "motor1").gameObject;
            model.motor2 = Child<Motor>(go, "motor2").gameObject;
            model.motor3 = Child<Motor>(go, "motor3").gameObject;
            model.motor4 = Child<Motor>(go, "motor4").gameObject;
            // Only motors 2 and 3 get -1; motors 1 and 4 keep Motor's default.
            model.motor2.GetComponent<Motor>().rotationDir = -1;
            model.motor3.GetComponent<Motor>().rotationDir = -1;
            model.cameraPosition = Child<Transform>(go, "camera");
            return go;
        }

        static GameObject QuadPrefab()
        {
            GameObject go = new GameObject("Quad");
            Quad quad = go.AddComponent<Quad>();
            quad.inputInstance = go.AddComponent<InputInstance>();
            Motor[] motors = new Motor[4];
            Propeller[] props = new Propeller[4];
            // Names run motor1 to motor4 from i + 1, and each propeller sits on its motor's
            // object; the array slots then go to the quad's numbered fields in the same order.
            for (int i = 0; i < 4; i++)
            {
                motors[i] = Child<Motor>(go, "motor" + (i + 1));
                props[i] = motors[i].gameObject.AddComponent<Propeller>();
            }
            quad.motor1 = motors[0];
            quad.motor2 = motors[1];
            quad.motor3 = motors[2];
            quad.motor4 = motors[3];
            quad.prop1 = props[0];
            quad.prop2 = props[1];
            quad.prop3 = props[2];
            quad.prop4 = props[3];
            Child<SphereCollider>(go, "ClothCollider", "ClothCollider").radius = 0.15f;
            return go;
        }

        /// <summary>
        /// The event system, and the editor scene that holds a loaded track with its element
        /// prefabs.
        /// </summary>
        static void BuildEditorScene()
        {
            Build("EventSystem", go => go.AddComponent<EventSystem>());
            // Both scenes call this. EditorScene.LoadLevel picks each element's prefab by its
            // name, so the names TrackStart, Gate and RepairGate are the ones a track file must
            // give.
            List<GameObject> elements = new List<GameObject>
            {
                Engine.Prefab(TrackStartPrefab),
                Engine.Prefab(GatePrefab),
                Engine.Prefab(RepairGatePrefab)
            };
            Build("EditorScene", go => go.AddComponent<EditorScene>().elementPrefabs = elements);
        }

        static void BuildMainMenu()
        {
            BuildEditorScene();
            // Program finds this object by the name PreviewCamera in preview mode.
            Camera previewCamera = Build("PreviewCamera", go => go.AddComponent<Camera>()).GetComponent<Camera>();
            MainMenuTrackButton trackRow = Engine.Prefab(TrackRow);
            // The entry and load-more prefabs differ only in their object names.
            LeaderBoardEntry entry = Engine.Prefab(() => LeaderBoardRow("LeaderBoardEntry"));
            LeaderBoardEntry loadMore = Engine.Prefab(() => LeaderBoardRow("LeaderBoardLoadMore"));
            Build("CanvasMainMenu", go =>
            {
                go.AddComponent<MainMenuController>().previewCamera = previewCamera;
                MainMenuTrackList list = go.AddComponent<MainMenuTrackList>();
                // Program waits for this object to be active and reads row texts under the name
                // TrackListContent.
                list.scrollContent = Child<Transform>(go, "TrackListContent").gameObject;
                list.viewPort = Child<Transform>(go, "TrackListViewPort").gameObject;
                // One prefab serves both even and odd rows, and the leaderboard below does the
                // same with its entries.
                list.elementRowEvenPrefab = trackRow;
                list.elementRowOddPrefab = trackRow;
                LeaderBoard leaderBoard = go.AddComponent<LeaderBoard>();
                leaderBoard.contentList = Child<Transform>(go, "LeaderBoardContent").gameObject;
                leaderBoard.entryEvenPrefab = entry;
                leaderBoard.entryOddPrefab = entry;
                leaderBoard.entryLoadMore = loadMore;
            });
        }

        static MainMenuTrackButton TrackRow()
        {
            GameObject go = new GameObject("TrackRow");
            MainMenuTrackButton row = go.AddComponent<MainMenuTrackButton>();
            row.button = go.AddComponent<Button>();
            Text(go, "Name");
            // The Name text is made but kept in no field; the selection icon starts hidden.
            row.selectionIcon = Child<Transform>(go, "Selected", active: false).gameObject;
            row.iconAdd = Child<Transform>(go, "IconAdd").gameObject;
            row.iconDrive = Child<Transform>(go, "IconDrive").gameObject;
            row.iconCloud = Child<Transform>(go, "IconCloud").gameObject;
            row.iconCloudOfficial = Child<Transform>(go, "IconCloudOfficial").gameObject;
            return row;
        }

        static LeaderBoardEntry LeaderBoardRow(string name)
        {
            GameObject go = new GameObject(name);
            LeaderBoardEntry entry = go.AddComponent<LeaderBoardEntry>();
            entry.posText = Text(go, "Pos");
            entry.nickText = Text(go, "Nick");
            entry.timeText = Text(go, "Time");
            entry.lap1TimeText = Text(go, "Lap1");
            entry.lap2TimeText = Text(go, "Lap2");
            entry.lap3TimeText = Text(go, "Lap3");
            return entry;
        }

        static void BuildEmptyLevel()
        {
            BuildEditorScene();
            // Editor and Race are built inactive and handed to InstancesHelper, which Program
            // finds by name to read the quad.
            GameObject editor = Build("Editor", BuildEditor, active: false);
            GameObject race = Build("Race", BuildRace, active: false);
            Build("InstancesHelper", go =>
            {
                InstancesHelper helper = go.AddComponent<InstancesHelper>();
                helper.editor = editor;
                helper.race = race;
            });
        }

        static GameObject TrackStartPrefab()
        {
            GameObject go = new GameObject("TrackStart");
            go.AddComponent<MeshCollider>();
            TrackStart start = go.AddComponent<TrackStart>();
            start.startPosition = Child<Transform>(go, "StartPosition");
            // The start position sits 0.1 above the start's origin.
            start.startPosition.localPosition = new Vector3(0, 0.1f, 0);
            return go;
        }

        static GameObject GatePrefab()
        {
            GameObject go = new GameObject("Gate");
            TrackGate gate = go.AddComponent<TrackGate>();
            gate.meshCollider = go.AddComponent<MeshCollider>();
            // Both gate prefabs use a 2 by 2 collider 0.1 deep.
            gate.meshCollider.size = new Vector3(2, 2, 0.1f);
            gate.gatePassRenderer = go.AddComponent<MeshRenderer>();
            gate.passAudioSource = go.AddComponent<AudioSource>();
            gate.icon = Child<Transform>(go, "Icon").gameObject;
            Child<Cloth>(go, "Rag", "GateRag").gameObject.AddComponent<ClothGate>();
            return go;
        }

        static GameObject RepairGatePrefab()
        {
            GameObject go = new GameObject("RepairGate");
            RepairGate gate = go.AddComponent<RepairGate>();
            gate.meshCollider = go.AddComponent<MeshCollider>();
            gate.meshCollider.size = new Vector3(2, 2, 0.1f);
            gate.passAudioSource = go.AddComponent<AudioSource>();
            gate.passSounds.Add(new AudioClip { name = "repair" });
            gate.icon = Child<Transform>(go, "Icon").gameObject;
            return go;
        }

        static void BuildEditor(GameObject editor)
        {
            // From (0, 30, -30) a 45 degree pitch looks along (0, -0.71, 0.71), which reaches the
            // origin after about 42.4 units, so the camera starts aimed at the origin.
            Camera cam = Child<Camera>(editor, "EditorCamera", "MainCamera");
            cam.transform.position = new Vector3(0, 30, -30);
            cam.transform.rotation = Quaternion.Euler(45, 0, 0);
            PlayerInput playerInput = cam.gameObject.AddComponent<PlayerInput>();
            // The same PlayerInput carries an Editor map and a Race map; the handle and logic
            // below share the EditorInputInstance built on it.
            playerInput.actions.actionMaps.Add(new InputActionMap("Editor"));
            playerInput.actions.actionMaps.Add(new InputActionMap("Race"));
            EditorInputInstance input = cam.gameObject.AddComponent<EditorInputInstance>();
            input.input = playerInput;

            Child<Selection>(editor, "Selection");
            SelectionHandle handle = Child<SelectionHandle>(editor, "SelectionHandle");
            handle.input = input;
            handle.cam = cam;
            handle.xAxis = Axis(handle, "X", new Vector3(1, 0, 0));
            handle.yAxis = Axis(handle, "Y", new Vector3(0, 1, 0));
            handle.zAxis = Axis(handle, "Z", new Vector3(0, 0, 1));

            TrackElementList elementList = Child<TrackElementList>(editor, "TrackElementList");
            elementList.contentList = Child<Transform>(editor, "TrackElementContent").gameObject;
            // One row prefab is shared by the element list and the gate list.
            elementList.rowPrefab = Engine.Prefab(() => new GameObject("Row", typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>());
            GateList gateList = Child<GateList>(editor, "GateList");
            gateList.contentList = Child<Transform>(editor, "GateContent").gameObject;
            gateList.rowPrefab = elementList.rowPrefab;

            EditorLogic logic = Child<EditorLogic>(editor, "EditorLogic");
            logic.input = input;
            logic.cam = cam;
            logic.selectionHandle = handle;
            logic.moveButton = ToolButton(editor, "MoveButton", out logic.moveSnapText);
            logic.rotateButton = ToolButton(editor, "RotateButton", out logic.rotateSnapText);
            logic.scaleButton = ToolButton(editor, "ScaleButton", out logic.scaleSnapText);
            // Each snap list begins with 0 followed by increasing steps.
            logic.moveSnapValues = new List<float> { 0, 0.5f, 1, 5 };
            logic.rotateSnapValues = new List<float> { 0, 15, 45, 90 };
            logic.scaleSnapValues = new List<float> { 0, 0.1f, 0.5f, 1 };
            logic.gridUnderCam = Child<Transform>(editor, "GridUnderCam").gameObject;
            logic.gridUnderSelectionHandle = Child<Transform>(editor, "GridUnderHandle").gameObject;
        }

        static MeshCollider Axis(SelectionHandle handle, string name, Vector3 direction)
        {
            MeshCollider axis = Child<MeshCollider>(handle.gameObject, name);
            axis.transform.localPosition = direction;
            // Each axis sits one unit out along its direction, sized 0.4 across and 2 along it:
            // the X axis gets (2, 0.4, 0.4).
            axis.size = Vector3.one * 0.4f + direction * 1.6f;
            return axis;
        }

        static GameObject ToolButton(GameObject editor, string name, out TextMeshProUGUI snapText)
        {
            Button button = Child<Button>(editor, name);
            // The button's Icon child starts hidden and the snap text is disabled; the out
            // parameter hands the text to EditorLogic's snap text field.
            button.gameObject.AddComponent<IconToggle>().toggleIcon = Child<Transform>(button.gameObject, "Icon", active: false).gameObject;
            snapText = Text(button.gameObject, "SnapText");
            snapText.enabled = false;
            return button.gameObject;
        }

        static void BuildRace(GameObject race)
        {
            race.AddComponent<RaceLogic>();
            // The race menu, chat panel and badge start inactive.
            Child<RaceMenuController>(race, "RaceMenu", active: false);
            Chat chat = Child<Chat>(race, "Chat");
            chat.chatButton = Child<Button>(race, "ChatButton").gameObject;
            chat.chatButtonNotification = Child<ElementToggle>(chat.chatButton, "Notification");
            chat.chatButtonNotification.element = Child<Transform>(chat.chatButton, "Badge", active: false).gameObject;
            chat.chatPanel = Child<Transform>(race, "ChatPanel", active: false).gameObject;
            chat.chatScrollRect = Child<ScrollRect>(chat.chatPanel, "ChatScroll");
            chat.chatText = Text(chat.chatPanel, "ChatText");
            chat.chatInput = Child<TMP_InputField>(chat.chatPanel, "ChatInput");
            // Wires typing in the chat input to chat.OnInputChanged.
            chat.chatInput.onValueChanged.AddListener(chat.OnInputChanged);
        }
    }
}
