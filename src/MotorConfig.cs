/*
 * Serializable motor settings that QuadConfig refers to by name; QuadConfigLoader loads them from
 * JSON, keyed by the inherited name field, and writes them back under their file name.
 */
using UnityEngine;
using TeldaLin;

namespace TeldaLin {
[System.Serializable]
public class MotorConfig : IConfig
{
    [SerializeField] public float motorKV = 3300.0f;
    [SerializeField] public float motorR = 0.133f;
    [SerializeField] public float motorI0 = 0.23f;
    [SerializeField] public float motorRth = 5.5f;
    [SerializeField] public float motorCth = 3.0f;
    [SerializeField] public float motorMaxT = 125.0f;
    /// <summary>
    /// Unlike the scalar fields, this is a three-component value.
    /// </summary>
    [SerializeField] public Vector3 motorImbalance = new Vector3(13.5f, 7.7f, 6.4f);
    [SerializeField] public float mass = 0.019f;
};

} // namespace TeldaLin
