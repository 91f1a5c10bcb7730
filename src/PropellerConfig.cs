/*
 * Serializable propeller settings that QuadConfig refers to by name; they are loaded, keyed and
 * written like the other components. Most fields have same-named counterparts in
 * Betaflight.StateInit, but propAudioPitch and durability do not.
 */
using UnityEngine;
using TeldaLin;

namespace TeldaLin {
[System.Serializable]
public class PropellerConfig : IConfig
{
    [SerializeField] public byte bladeCount = 3;
    [SerializeField] public float propMaxRpm = 36000;
    [SerializeField] public float propAudioPitch = 1.0f;
    [SerializeField] public float propAFactor = 6.5e-11f; 
    [SerializeField] public float propTorqueFactor = 0.0053f;
    [SerializeField] public float propInertia = 3.3e-07f;
    /// <summary>
    /// Three floats, the same shape as the Vec3F propThrustFactor in StateInit.
    /// </summary>
    [SerializeField] public Vector3 propThrustFactor = new Vector3(-0.0000136f, -0.0315f, 4.330f);
    [SerializeField] public float propHarmonic1Amp = 0.1f;
    [SerializeField] public float propHarmonic2Amp = 0.3f;
    [SerializeField] public float mass = 0.0028f;
    [SerializeField] public float durability = 1.0f;
}

} // namespace TeldaLin
