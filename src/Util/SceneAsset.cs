using System;
using UnityEngine;

namespace TeldaLin.Util
{
    /// <summary>
    /// Marks an object that SceneSerializer writes into the scene file.
    /// </summary>
    public class SceneAsset : MonoBehaviour
    {
    }

    /// <summary>
    /// One scene asset as the scene file holds it: its name and transform.
    /// </summary>
    [Serializable]
    public class SceneAssetData
    {
        public string name;
        public Vector3 position;
        public Quaternion rotation;
        public Vector3 scale;

        public SceneAssetData(SceneAsset asset)
        {
            name = asset.name;
            position = asset.transform.position;
            rotation = asset.transform.rotation;
            scale = asset.transform.localScale;
        }
    }
}
