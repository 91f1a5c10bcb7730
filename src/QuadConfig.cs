/*
 * Describes one quad: frame physics, noise, motor positions, and the names of its motor,
 * propeller, battery, vtx and model. Only the names are serialized. The matching component objects
 * are NonSerialized and JsonIgnore fields that QuadConfigLoader fills by looking each name up in
 * its dictionaries, so a saved quad file stores references, not copies of the components.
 */
using UnityEngine;
using Newtonsoft.Json;
using TeldaLin;

namespace TeldaLin {
[System.Serializable]
public class QuadConfig : IConfig
{
    [SerializeField] public float frameHarmonic1Amp = 0;
    [SerializeField] public float frameHarmonic1Freq = 0;
    [SerializeField] public float frameHarmonic2Amp = 0;
    [SerializeField] public float frameHarmonic2Freq = 0;
    /// <summary>
    /// Has no default, so it stays null until QuadConfigLoader.ReassignComponents resolves it.
    /// </summary>
    [System.NonSerialized] [JsonIgnore] public ModelConfig modelConfig;

    [Header("Physics")]
    [SerializeField] public Vector3 frameDragArea = new Vector3(0.0082f, 0.0077f, 0.0082f);
    [SerializeField] public float frameDragConstant = 1.0f;
    [SerializeField] public float mass = 0.1f;
    [SerializeField] public Vector3 invInertia = new Vector3(1750f, 1150f, 1750f);

    [Header("Noise")]
    [SerializeField] public float gyroBaseNoiseAmp = 0.015f;
    [SerializeField] public float gyrobaseNoiseFreq = 333f;

    [Header("GroundEffect")]
    [SerializeField] public float maxGroundEffectDist = 0.233f;

    [Header("Components")]
    [SerializeField] public Vector3 motor1Pos = new Vector3(0.067f, 0.00498f, -0.0555f);
    [SerializeField] public Vector3 motor2Pos = new Vector3(0.067f, 0.00498f, 0.0555f);
    [SerializeField] public Vector3 motor3Pos = new Vector3(-0.067f, 0.00498f, -0.0555f);
    [SerializeField] public Vector3 motor4Pos = new Vector3(-0.067f, 0.00498f, 0.0555f);
    [SerializeField] public Vector4 motorVariance = new Vector4(0.970f, 0.980f, 0.965f, 1.010f);
    [SerializeField] public string motor = "generic 1606 3300kV motor";
    /// <summary>
    /// The default instance keeps this field non-null before the loader resolves the motor name; if
    /// the name is never found, these default values stay in use.
    /// </summary>
    [System.NonSerialized] [JsonIgnore] public MotorConfig motorConfig = new MotorConfig();
    [SerializeField] public string propeller = "SProp 4x2.5x3";
    [System.NonSerialized] [JsonIgnore] public PropellerConfig propellerConfig = new PropellerConfig();
    [SerializeField] public string battery = "generic battery 4s 850mah";
    [System.NonSerialized] [JsonIgnore] public BatteryConfig batteryConfig = new BatteryConfig();
    [SerializeField] public string vtx = "cheap 25mW analog vtx";
    [System.NonSerialized] [JsonIgnore] public VtxConfig vtxConfig = new VtxConfig();

    [Header("Audio")]
    [SerializeField] public float soundMaxRpm = 32000f;

    [Header("Visuals")]
    public string model = "vtx-slayer-4";
};

} // namespace TeldaLin
