/*
 * Keeps name-keyed dictionaries of vtx, battery, motor, propeller, quad and model configs, with
 * the built-in entries serialized on this component, and extends them from JSON files under
 * persistentDataPath. Init runs once: it links each quad to its components, writes the built-in
 * configs to disk (only in play mode), reads every user file back, then makes sure each quad has
 * an eeprom .bin file. Component files must be read before quad files, because LoadQuads skips a
 * quad whose part names are not already in the dictionaries. OnValidate turns inspector toggles
 * into write and load actions and pushes the current config to the active Quad.
 */
using System.Collections.Generic;
using UnityEngine;
using System.IO;

using TeldaLin;

namespace TeldaLin {
[System.Serializable]
public class QuadConfigLoader : MonoBehaviour
{
    /// <summary>
    /// Used as the fallback key for quads, for models in ReassignComponents, and for eeproms in
    /// CopyDefaultEeproms, so that name must exist in both quadConfigs and modelConfigs.
    /// </summary>
    public const string defaultQuadConfigName = "vtx-slayer-one(4\")";
    public const string vtxConfigDir = "/config/vtx/";
    public const string batteryConfigDir = "/config/battery/";
    public const string motorConfigDir = "/config/motor/";
    public const string propellerConfigDir = "/config/propeller/";
    public const string quadConfigDir = "/config/quad/";
    public const string filePattern = "*.json";
    public const string eepromDefaultsDir = "/Sim/eeproms/";

    [SerializeField] public SerializableDict<string, VtxConfig> vtxConfigs;
    [SerializeField] public SerializableDict<string, BatteryConfig> batteryConfigs;
    [SerializeField] public SerializableDict<string, MotorConfig> motorConfigs;
    [SerializeField] public SerializableDict<string, PropellerConfig> propellerConfigs;
    [SerializeField] public SerializableDict<string, QuadConfig> quadConfigs;
    [SerializeField] public SerializableDict<string, ModelConfig> modelConfigs;
    [SerializeField] public SerializableDict<string, int> quadConfigNameToOnlineId;

    public bool writeConfigs = false;
    public bool loadConfigs = false;

    /// <summary>
    /// Makes Init run its steps once per instance; the public load and write methods are not
    /// guarded by it.
    /// </summary>
    private bool initialized = false;

    public void Init()
    {
        if (initialized)
            return;

        // Must run before WriteConfigs; otherwise the unresolved default component instances in
        // each QuadConfig would be written instead of the named ones.
        ReassignComponents();
        WriteConfigs();
        LoadUserConfigs();
        // Runs last because it needs the file names set while loading to build the .bin paths.
        CopyDefaultEeproms();

        initialized = true;
    }

    /// <summary>
    /// Returns the default quad for an unknown name instead of failing, so the default entry must
    /// be present.
    /// </summary>
    public QuadConfig GetQuadConfig(string configName)
    {
        if(quadConfigs.ContainsKey(configName))
            return quadConfigs[configName];

        Debug.Log("QuadConfigLoader GetQuadConfig could not find config name: " + configName);
        return quadConfigs[defaultQuadConfigName];
    }

    /// <summary>
    /// Returns -1 for a name that has no online id.
    /// </summary>
    public int GetOnlineQuadConfigId(string configName)
    {
        if(quadConfigNameToOnlineId.ContainsKey(configName))
            return quadConfigNameToOnlineId[configName];

        Debug.Log("QuadConfigLoader GetOnlineQuadConfigId could not find config id: " + configName);
        return -1;
    }

    /// <summary>
    /// Components load before quads so LoadQuads can resolve part names. ReassignComponents then
    /// runs so that built-in quads also point at any user components that replaced same-named
    /// entries.
    /// </summary>
    public void LoadUserConfigs()
    {
        LoadComponents<VtxConfig>(ref vtxConfigs, Application.persistentDataPath + vtxConfigDir);
        LoadComponents<BatteryConfig>(ref batteryConfigs, Application.persistentDataPath + batteryConfigDir);
        LoadComponents<MotorConfig>(ref motorConfigs, Application.persistentDataPath + motorConfigDir);
        LoadComponents<PropellerConfig>(ref propellerConfigs, Application.persistentDataPath + propellerConfigDir);
        LoadQuads(ref quadConfigs, Application.persistentDataPath + quadConfigDir);
        ReassignComponents();
    }

    /// <summary>
    /// Outside play mode it only logs. Each quad is written together with its vtx, battery, motor
    /// and propeller; model configs are never written.
    /// </summary>
    public void WriteConfigs()
    {
        if (!Application.isPlaying)
        {
            Debug.Log("Player not running, not writing configs...");
            return;
        }

        foreach (SerializableDict<string,QuadConfig>.KeyValueEntry entry in quadConfigs.entries)
        {
            Debug.Log("wringing configs for: " + entry.key + ":");
            QuadConfig config = entry.value;
            WriteQuadConfig(ref config);
        }
    }

    /// <summary>
    /// For each quad, checks persistentDataPath/config/quad/&lt;fileName&gt;.bin. If that file is
    /// missing, it copies dataPath/Sim/eeproms/&lt;fileName&gt;.bin, or failing that the default
    /// quad's eeprom from the same folder. If neither source exists, nothing is copied and no
    /// warning is logged.
    /// </summary>
    private void CopyDefaultEeproms()
    {
        foreach (SerializableDict<string,QuadConfig>.KeyValueEntry entry in quadConfigs.entries)
        {
            QuadConfig quadConfig = entry.value;
            string source = Application.persistentDataPath + quadConfigDir + quadConfig.GetFileName() + ".bin";
            if (!File.Exists(source))
            {
                Debug.Log("eeprom for " + quadConfig.name + " is missing, default copy is provided");
                string defaultName = Application.dataPath + eepromDefaultsDir + quadConfig.GetFileName() + ".bin";
                if(File.Exists(defaultName))
                {
                    // File.Copy is only reached when the target is absent, so an existing user
                    // eeprom is never replaced.
                    File.Copy(defaultName, source);
                } else
                {
                    int defaultQuadIndex = quadConfigs.IndexOfKey(defaultQuadConfigName);
                    // IndexOfKey gives a negative index when the default quad is missing; that
                    // quad is then left without an eeprom.
                    if(defaultQuadIndex < 0)
                    {
                        Debug.LogWarning("default quad config missing!");
                        continue;
                    }

                    string defaultQuadEeprom = Application.dataPath + eepromDefaultsDir + quadConfigs.entries[defaultQuadIndex].value.GetFileName() + ".bin";
                    if(File.Exists(defaultQuadEeprom))
                    {
                        Debug.Log("default 4\" eeprom is copied: " + defaultQuadEeprom);
                        File.Copy(defaultQuadEeprom, source);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Replaces a quad's component reference only when its name is found, so an unknown name keeps
    /// the previous object. The model is always reassigned, falling back to the default quad's
    /// model entry.
    /// </summary>
    private void ReassignComponents()
    {
        foreach (SerializableDict<string, QuadConfig>.KeyValueEntry entry in quadConfigs.entries)
        {
            QuadConfig config = entry.value;
            if (vtxConfigs.ContainsKey(config.vtx))
                config.vtxConfig = vtxConfigs[config.vtx];

            if (batteryConfigs.ContainsKey(config.battery))
                config.batteryConfig = batteryConfigs[config.battery];
            
            if (motorConfigs.ContainsKey(config.motor))
                config.motorConfig = motorConfigs[config.motor];

            if (propellerConfigs.ContainsKey(config.propeller))
                config.propellerConfig = propellerConfigs[config.propeller];

            if (modelConfigs.ContainsKey(config.model))
                config.modelConfig = modelConfigs[config.model];
            else
                config.modelConfig = modelConfigs[QuadConfigLoader.defaultQuadConfigName];
        }
    }

    /// <summary>
    /// Fills dict from every *.json file in dir, creating the directory first so an empty folder
    /// simply yields no files. Entries are keyed by the name field inside the JSON, not by the file
    /// name, so two files with the same name overwrite each other and the one read later wins.
    /// </summary>
    private void LoadComponents<T>(ref SerializableDict<string, T> dict, string dir) where T: IConfig, new()
    {
        if (!Directory.Exists(dir))
        {
            Directory.CreateDirectory(dir);
        }

        List<string> files = new List<string>();
        files.AddRange(Directory.GetFiles(dir, filePattern));
      
        foreach (string file in files)
        {
            DirectoryInfo d = new DirectoryInfo(file);
            if (d == null)
            {
                Debug.Log("QuadConfigLoader Invalid component dir: " + file);
                continue;
            }

            T component = new T();
            if (!JsonFileStorage.Load(ref component, file))
            {
                Debug.LogWarning("QuadConfigLoader: failed component loading: " + file);
                continue;
            }

            // Outside the editor, a file cannot replace a built-in entry of the same name. In the
            // editor it can, and an existing entry that is not built in is always replaced.
            if(dict.ContainsKey(component.name))
            {
                if(dict[component.name].isBuildIn() && !Application.isEditor)
                {
                    Debug.LogWarning("QuadConfigLoader: quad config already exists: " + component.name);
                    continue;
                }
                    
            }

            // The stored file name comes from the last path segment, so a later write goes back to
            // the same file.
            component.SetFileName(FileUtil.RemoveFileEnding(d.Name));

            dict[component.name] = component;
        }
    }

    /// <summary>
    /// Works like LoadComponents, but each quad also needs its motor, propeller, battery and vtx
    /// names present in the component dictionaries; a quad missing any of them is skipped and not
    /// added.
    /// </summary>
    private void LoadQuads(ref SerializableDict<string, QuadConfig> dict, string dir)
    {
        if (!Directory.Exists(dir))
        {
            Directory.CreateDirectory(dir);
        }

        List<string> files = new List<string>();
        files.AddRange(Directory.GetFiles(dir, filePattern));
      
        foreach (string file in files)
        {
            DirectoryInfo d = new DirectoryInfo(file);
            if (d == null)
            {
                Debug.LogWarning("QuadConfigLoader Invalid quad dir: " + file);
                continue;
            }

            Debug.Log("QuadConfigLoader loading quad config: " + file);
            QuadConfig quad = new QuadConfig();
            if (!JsonFileStorage.Load(ref quad, file))
            {
                Debug.LogWarning("QuadConfigLoader: failed quad loading: " + file);
                continue;
            }

            if(dict.ContainsKey(quad.name))
            {
                // Outside the editor the built-in object takes the loaded quad's place. The rest
                // of the loop then resolves that object's components and sets its file name to
                // this file's name.
                if(dict[quad.name].isBuildIn() && !Application.isEditor)
                {
                    Debug.Log("QuadConfigLoader: quad config already exists: " + quad.name);
                    quad = dict[quad.name];
                }                    
            }

            if (!motorConfigs.ContainsKey(quad.motor))
            {
                Debug.LogWarning("QuadConfigLoader: missing motor config: " + quad.motor);
                continue;
            }
            quad.motorConfig = motorConfigs[quad.motor];

            if (!propellerConfigs.ContainsKey(quad.propeller))
            {
                Debug.LogWarning("QuadConfigLoader: missing propeller config: " + quad.propeller);
                continue;
            }
            quad.propellerConfig = propellerConfigs[quad.propeller];

            if (!batteryConfigs.ContainsKey(quad.battery))
            {
                Debug.LogWarning("QuadConfigLoader: missing battery config: " + quad.battery);
                continue;
            }
            quad.batteryConfig = batteryConfigs[quad.battery];

            if (!vtxConfigs.ContainsKey(quad.vtx))
            {
                Debug.LogWarning("QuadConfigLoader: missing vtx config: " + quad.vtx);
                continue;
            }
            quad.vtxConfig = vtxConfigs[quad.vtx];

            quad.SetFileName(FileUtil.RemoveFileEnding(d.Name));
            dict[quad.name] = quad;
        }  
    }

    /// <summary>
    /// Passes the component fields by ref, so the saved objects are the ones the quad references.
    /// The quad itself is written last.
    /// </summary>
    private void WriteQuadConfig(ref QuadConfig config)
    {
        WriteComponent<VtxConfig>(ref config.vtxConfig, Application.persistentDataPath + vtxConfigDir);
        WriteComponent<BatteryConfig>(ref config.batteryConfig, Application.persistentDataPath + batteryConfigDir);
        WriteComponent<MotorConfig>(ref config.motorConfig, Application.persistentDataPath + motorConfigDir);
        WriteComponent<PropellerConfig>(ref config.propellerConfig, Application.persistentDataPath + propellerConfigDir);
        WriteComponent<QuadConfig>(ref config, Application.persistentDataPath + quadConfigDir);
    }

    private void WriteComponent<T>(ref T comp, string dir) where T: IConfig, new()
    {
        if (!Directory.Exists(dir))
        {
            Directory.CreateDirectory(dir);
        }

        // For example, a motor with file name m1 is saved to
        // persistentDataPath/config/motor/m1.json.
        JsonFileStorage.Save<T>(ref comp, dir + comp.GetFileName() + ".json");
    }

    /// <summary>
    /// Does nothing when no InstancesHelper object exists. Otherwise it looks up the config again
    /// by the quad's current name, so an unknown name reloads the default quad.
    /// </summary>
    public void UpdateQuad()
    {
        GameObject helperObject = GameObject.Find("InstancesHelper");
        if(helperObject == null)
        {
        	return;
        }

        var instancesHelper = helperObject.GetComponent<InstancesHelper>();
        GameObject quadObj = instancesHelper.quad;
        Quad quad = quadObj.GetComponent<Quad>();
        if(quad != null)
        {
            QuadConfig config = GetQuadConfig(quad.config.name);
            quad.ReloadConfig(config);
        }
    }

    /// <summary>
    /// writeConfigs and loadConfigs act as one-shot inspector buttons that reset themselves. If
    /// both are set, only the write runs and loadConfigs stays set. With neither set, every
    /// inspector change still pushes the config to the quad.
    /// </summary>
    void OnValidate()
    {
        if(writeConfigs)
        {
            WriteConfigs();
            writeConfigs = false;
            return;
        }

        if(loadConfigs)
        {
            LoadUserConfigs();
            UpdateQuad();
            loadConfigs = false;
            return;
        }

        UpdateQuad();
    }
};

} // namespace TeldaLin
