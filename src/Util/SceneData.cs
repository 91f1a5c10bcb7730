/*
 * Saves every SceneAsset in the open scene as JSON: SceneSerializer finds the assets, wraps each
 * in a SceneAssetData added to a SceneData, then JsonUtility turns that container into text.
 * SceneData is Serializable with public fields so JsonUtility can write its name and asset list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace TeldaLin.Util
{ 
    [Serializable]
    public class SceneData
    {
        public string sceneName;
        public List<SceneAssetData> assets;

        public SceneData(string sceneName)
        {
            this.sceneName = sceneName;
            this.assets = new List<SceneAssetData>(); 
        }

        public void AddAsset(SceneAssetData assetData)
        {
            this.assets.Add(assetData);
        }
    }

    public class SceneSerializer : MonoBehaviour
    {
        public string sceneName = "scene";

        private void Start()
        {
           
        }


        [ContextMenu("Serialize Scene")]
        public void SerializeScene()
        {
            Debug.Log("Serializing scene: " + sceneName);

            // With no assets found it returns early and writes no file.
            var sceneAssets = FindObjectsOfType<SceneAsset>();
            if (sceneAssets.Length == 0)
            {
                Debug.LogWarning("No SceneAssets found in the scene.");
                return;
            }

            // Create a new SceneData object
            SceneData sceneData = new SceneData(sceneName);

            // Add all objects
            foreach (var sceneAsset in sceneAssets)
            {
                SceneAssetData assetData = new SceneAssetData(sceneAsset);
                sceneData.AddAsset(assetData);
            }

            // Passing true pretty-prints the JSON with indentation.
            string json = JsonUtility.ToJson(sceneData, true);
            
            // The file goes under the project's Assets/Scenes folder, named after sceneName,
            // replacing any same-named file; the folder must already exist or the write throws.
            File.WriteAllText(Application.dataPath + "/Scenes/" + sceneName + ".json", json);
            Debug.Log("Serializing done");
        }
    }

}
