using UnityEngine;

namespace TeldaLin
{
    /// <summary>
    /// Applies the terrain detail and tree distances from the settings once at start; later setting
    /// changes need a reload.
    /// </summary>
    public class TerrainSettings : MonoBehaviour
    {
        Terrain Terrain;

        // Start is called before the first frame update
        void Start()
        {
            Terrain = GetComponent<Terrain>();

            if (Terrain == null)
            {
                Debug.LogWarning("TerrainSettings: Could not find terrain!");
                return;
            }

            Terrain.detailObjectDensity = Configuration.instance.config.graphics.TerrainDetailDensity;
            Terrain.detailObjectDistance = Configuration.instance.config.graphics.TerrainDetailDrawDistance;
            Terrain.treeDistance = Configuration.instance.config.graphics.TerrainTreeDrawDistance;
        }
    }
}
