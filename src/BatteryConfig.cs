/*
 * Serializable battery settings that also carry IConfig's name and file fields; QuadConfigLoader
 * loads them from JSON and QuadConfig refers to them by name.
 */
using UnityEngine;
using TeldaLin;

namespace TeldaLin {
[System.Serializable]
public class BatteryConfig : IConfig
{
    [SerializeField] public float maxVoltageSag = 1.4f;
    [SerializeField] public byte batCellCount = 4;
    [SerializeField] public float batCapacityCharged = 850;
    [SerializeField] public float batCapacity = 850;
    [SerializeField] public float mass = 0.11f;
};

} // namespace TeldaLin
