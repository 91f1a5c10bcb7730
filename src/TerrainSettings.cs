/*
 * At Start, copies the terrain detail density, detail draw distance and tree draw distance from
 * Configuration onto the Terrain on the same object, and only logs a warning if there is none.
 */
using UnityEngine;

namespace TeldaLin
{
    public class TerrainSettings : MonoBehaviour
    {
        Terrain terrain;

        // Start is called before the first frame update
        void Start()
        {
            terrain = GetComponent<Terrain>();

            if (terrain == null)
            {
                Debug.LogWarning("TerrainSettings: Could not find terrain!");
                return;
            }

            terrain.detailObjectDensity = Configuration.instance.config.graphics.TerrainDetailDensity;
            terrain.detailObjectDistance = Configuration.instance.config.graphics.TerrainDetailDrawDistance;
            terrain.treeDistance = Configuration.instance.config.graphics.TerrainTreeDrawDistance;
        }
    }
}
