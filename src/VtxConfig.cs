/*
 * Serializable vtx settings (type, noise floor, noise factor and range), loaded by name like the
 * other component configs.
 */
using UnityEngine;

using TeldaLin;

namespace TeldaLin {
[System.Serializable]
public class VtxConfig : IConfig
{
    [SerializeField] public string type = "analog";
    [SerializeField] public float noiseFloor = 0.01f;
    [SerializeField] public float noiseFactor = 1f;
    [SerializeField] public float range = 1500f;
};

} // namespace TeldaLin
