/*
 * Keeps the game's audio and graphics settings in a Config object that is read from a JSON file
 * under the persistent data path and written back when the component is disabled. LoadConfig runs
 * once, from Initialize during the singleton's Awake or from Start, whichever comes first. It
 * reads the file, initializes quadConfigLoader, then pushes the values into the mixer, web radio,
 * screen, frame rate, render pipeline, volume profile and gate material. UpdateAudioConfig and
 * UpdateGraphicsConfig can be called again after config is edited.
 */
using System;
using System.IO;
using Cyan;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;

namespace TeldaLin
{
    public class Configuration : MonoBehaviourSingleton<Configuration>
    {
        /// <summary>
        /// Set at the end of LoadConfig; it makes loading happen once and stops OnDisable from
        /// writing a file before anything was loaded.
        /// </summary>
        private bool init = false;
        public string fileName = "config.json";
        public Config config = new Config();

        public AudioMixer masterMixer;
        public WebRadioPlayer webRadio;

        public RenderPipelineAsset renderingPipelinePotato;
        public RenderPipelineAsset renderingPipelineLow;
        public RenderPipelineAsset renderingPipelineMedium;
        public RenderPipelineAsset renderingPipelineHigh;
        public Material gateIndicatorMaterial;
        public VolumeProfile volumeProfile;

        public QuadConfigLoader quadConfigLoader;
        public override bool dontDestroyOnLoad { get { return true; } }

        private void Start()
        {
            LoadConfig();
        }

        /// Called in MonoBehaviourSingleton::Awake before Awake
        protected override void Initialize()
        {
            LoadConfig();
        }

        void LoadConfig()
        {
            // Initialize and Start both call here, so without this guard the file would be read
            // and the settings applied twice.
            if (!init)
            {
                Load();
                quadConfigLoader.Init();
                DontDestroyOnLoad(this);
                // Audio and graphics are applied only after Load, so they use the values from the
                // file.
                UpdateAudioConfig();
                UpdateGraphicsConfig();
                init = true;
            }
        }


        public void OnDisable()
        {
            if (!init)
            {
                return;
            }

            // Only a windowed size is saved, so a fullscreen session leaves the last windowed size
            // in the file.
            if (!Screen.fullScreen)
            {
                config.graphics.WindowWidth = Screen.width;
                config.graphics.WindowHeight = Screen.height;
            }

            Store();
        }

        public void UpdateAudioConfig()
        {
            Debug.Log("Configuration: UpdateAudioConfig.");
            // Each level goes through AudioLevelToDB before being written to the exposed mixer
            // parameter of that name.
            masterMixer.SetFloat("MasterVol", AudioLevelToDB(config.audio.MasterVolume));
            masterMixer.SetFloat("QuadVol", AudioLevelToDB(config.audio.QuadVolume));
            masterMixer.SetFloat("AmbientVol", AudioLevelToDB(config.audio.AmbientVolume));
            masterMixer.SetFloat("MusicVol", AudioLevelToDB(config.audio.MusicVolume));

            if (webRadio.Url != config.audio.WebRadioUrl)
            {
                webRadio.Url = config.audio.WebRadioUrl;
            }

            // The radio volume takes MusicVolume directly, not the decibel value.
            webRadio.Volume = config.audio.MusicVolume;
        }

        public void UpdateGraphicsConfig()
        {
            Debug.Log("Configuration: UpdateGraphicsConfig.");

            if (config.graphics.FullScreen)
            {
                // Save windowed resolution before going into fullscreen in case it's not the first run
                if (Screen.fullScreen == false)
                {
                    config.graphics.WindowWidth = Screen.width;
                    config.graphics.WindowHeight = Screen.height;
                }

                // Fullscreen uses the resolution of the display the main window is on, not the
                // stored window size.
                Screen.SetResolution(Screen.mainWindowDisplayInfo.width, Screen.mainWindowDisplayInfo.height, true);
            }
            else
            {
                Screen.SetResolution(config.graphics.WindowWidth, config.graphics.WindowHeight, false);
            }

            // With VSync on, the target follows the display refresh rate, otherwise FpsLimit; with
            // VSync off and the default FpsLimit of 144 the target is 144.
            Application.targetFrameRate = config.graphics.VSync ? (int)Screen.mainWindowDisplayInfo.refreshRate.value : config.graphics.FpsLimit;
            QualitySettings.vSyncCount = config.graphics.VSync ? 1 : 0;

            switch (config.graphics.GfxPreset)
            {
                case GraphicsPreset.POTATO:
                    QualitySettings.renderPipeline = renderingPipelinePotato;
                    break;
                case GraphicsPreset.LOW:
                    QualitySettings.renderPipeline = renderingPipelineLow;
                    break;
                case GraphicsPreset.MEDIUM:
                    QualitySettings.renderPipeline = renderingPipelineMedium;
                    break;
                case GraphicsPreset.HIGH:
                    QualitySettings.renderPipeline = renderingPipelineHigh;
                    break;
                // Any value outside the four presets, such as an unknown number read from the
                // file, falls back to the medium pipeline.
                default:
                    QualitySettings.renderPipeline = renderingPipelineMedium;
                    break;
            }

            foreach (VolumeComponent component in volumeProfile.components)
            {
                // Volume components are matched by name, so each one named exactly MotionBlur is
                // switched.
                if (component.name == "MotionBlur")
                {
                    component.active = config.graphics.MotionBlur;
                }
            }

            if (gateIndicatorMaterial != null)
            {
                // Config values go straight into Color as red, green, blue, with no clamping.
                gateIndicatorMaterial.SetColor("_ScriptColor", new Color(config.graphics.GateIndicatorRed, config.graphics.GateIndicatorGreen, config.graphics.GateIndicatorBlue));
                gateIndicatorMaterial.SetColor("_ScriptAltColor", new Color(config.graphics.GateIndicatorAltRed, config.graphics.GateIndicatorAltGreen, config.graphics.GateIndicatorAltBlue));
            }
        }

        private void SetVideoMaterialToRenderPipeline(Material material, RenderPipelineAsset pipeline)
        {
            // Treats the asset as a Universal pipeline and works on its first renderer only.
            var universalPipeline = pipeline as UniversalRenderPipelineAsset;
            var renderer = universalPipeline.GetRenderer(0);

            //Accessing rendererFeatures list needs to be done via reflection because it's not a public property or field...
            var property = typeof(ScriptableRenderer).GetProperty("rendererFeatures", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            var rendererFeatures = property.GetValue(renderer) as System.Collections.Generic.List<ScriptableRendererFeature>;
            foreach (ScriptableRendererFeature feature in rendererFeatures)
            {
                // Matches the exact type, so subclasses of Blit are skipped; the material is set
                // on both the pass and its settings.
                if (feature.GetType() == typeof(Blit))
                {
                    Debug.Log("Setting Blit material...");
                    var blitFeature = feature as Blit;
                    blitFeature.blitPass.blitMaterial = material;
                    blitFeature.settings.blitMaterial = material;
                }
            }
        }

        /// <summary>
        /// Covers all four presets so the material stays in place when UpdateGraphicsConfig
        /// switches pipelines.
        /// </summary>
        public void SetVideoMaterial(Material material)
        {
            SetVideoMaterialToRenderPipeline(material, renderingPipelinePotato);
            SetVideoMaterialToRenderPipeline(material, renderingPipelineLow);
            SetVideoMaterialToRenderPipeline(material, renderingPipelineMedium);
            SetVideoMaterialToRenderPipeline(material, renderingPipelineHigh);
        }

        public string SaveToJson()
        {
            // Pretty Print
            // According to https://docs.unity3d.com/ScriptReference/JsonUtility.ToJson.html
            return JsonUtility.ToJson(config, true);
        }

        public void LoadFromJson(string json)
        {
            // A missing file arrives here as null, and the current config, such as the field
            // defaults, is kept.
            if (json == null)
            {
                Debug.Log("Configuration::LoadFromJson json input is null");
                return;
            }

            config = JsonUtility.FromJson<Config>(json);
        }

        public void Load()
        {
            LoadFromJson(ReadFromFile(fileName));
            Debug.Log("Configuration.Load: loaded inputs");
        }

        public void Store()
        {
            WriteToFile(fileName, SaveToJson());
            Debug.Log("Configuration.Store: stored inputs");
        }


        /// <summary>
        /// Config and its nested classes are the shape written to and read from the JSON file;
        /// field names become the JSON keys.
        /// </summary>
        [Serializable]
        public class Config
        {
            public AudioConfig audio = new AudioConfig();
            public GraphicsConfig graphics = new GraphicsConfig();
        }

        [Serializable]
        public class AudioConfig
        {
            public float MasterVolume = 1.0f;
            public float QuadVolume = 1.0f;
            public float AmbientVolume = 1.0f;
            public float MusicVolume = 0.5f;
            public string WebRadioUrl = "https://ice1.somafm.com/thetrip-128-mp3";
            public bool EnableTTS = true;
        }

        [Serializable]
        public class GraphicsConfig
        {
            public bool FullScreen = false;
            public bool VSync = false;
            public int WindowWidth = 800;
            public int WindowHeight = 600;
            public int FpsLimit = 144;

            /// <summary>
            /// JsonUtility writes the enum as its number in the file.
            /// </summary>
            public GraphicsPreset GfxPreset = GraphicsPreset.HIGH;

            public bool MotionBlur = true;
            public float TerrainDetailDensity = 0.4f;
            public float TerrainDetailDrawDistance = 34f;
            public float TerrainTreeDrawDistance = 5000f;
            //Physics.autoSimulation and Physics.autoSyncTransforms are set to false in CameraHandler
            //Use the Physics time step value to emulate different physics update rates
            public float PhysicsTimeStep = 0.004f; //Default value in Unity's project settings

            /// <summary>
            /// Red and blue stay at 0, so the default main gate indicator color is (0, 7, 0).
            /// </summary>
            public float GateIndicatorRed;
            public float GateIndicatorBlue;
            public float GateIndicatorGreen = 7.0f;

            public float GateIndicatorAltRed = 1.0f;
            public float GateIndicatorAltGreen = 1.0f;
            public float GateIndicatorAltBlue = 1.0f;
        }

        public enum GraphicsPreset
        {
            POTATO,
            LOW,
            MEDIUM,
            HIGH
        }


        void WriteToFile(string fileName, string json)
        {
            var filePath = GetFilePath(fileName);
            Debug.Log("Configuration::WriteToFile: " + filePath);

            // FileMode.Create replaces any existing file, so each store writes the whole config
            // afresh.
            using (var writer = new StreamWriter(new FileStream(filePath, FileMode.Create)))
            {
                writer.Write(json);
            }
        }

        string ReadFromFile(string fileName)
        {
            var filePath = GetFilePath(fileName);
            Debug.Log("Configuration::ReadFromFile: " + filePath);

            string text;
            // A missing file returns null, which LoadFromJson treats as keeping the current
            // settings.
            if (File.Exists(filePath))
            {
                using (var reader = new StreamReader(filePath))
                {
                    text = reader.ReadToEnd();
                }
            }
            else
            {
                Debug.LogWarning("Configuration::ReadFromFile File not found");
                return null;
            }

            return text;
        }

        string GetFilePath(string fileName)
        {
            // With the default name this is the persistentDataPath folder followed by
            // /config.json.
            return Application.persistentDataPath + "/" + fileName;
        }

        float AudioLevelToDB(float level)
        {
            // Computes -80 * 10^(-2 * level): 0 gives -80 dB, 0.5 gives -8 dB and 1 gives -0.8 dB,
            // so full volume sits slightly below 0 dB.
            return -80.0f * Mathf.Pow(10.0f, -80.0f * level / 40.0f);
        }
    }
}
