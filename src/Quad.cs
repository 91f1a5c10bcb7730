using System;
using System.Text;
using UnityEngine;

namespace TeldaLin
{
    /// <summary>
    /// The flown quad: its parts, the pilot's input and the firmware that runs in the loop with the
    /// physics values of its config. The firmware stops when the quad is destroyed.
    /// </summary>
    public class Quad : MonoBehaviour
    {
        public QuadConfig config;
        public InputInstance inputInstance;
        public Motor motor1;
        public Motor motor2;
        public Motor motor3;
        public Motor motor4;
        public Propeller prop1;
        public Propeller prop2;
        public Propeller prop3;
        public Propeller prop4;
        public QuadPreferences preferences = new QuadPreferences();
        public Transform playerPosition;
        public Betaflight betaflight = new Betaflight();

        /// <summary>
        /// Keeps config and starts the firmware with its values.
        /// </summary>
        public void Init(QuadConfig config)
        {
            this.config = config;
            FillStateInit();
            betaflight.Start();
        }

        /// <summary>
        /// Hands the values of config to the running firmware without restarting it.
        /// </summary>
        public void ReloadConfig(QuadConfig config)
        {
            this.config = config;
            FillStateInit();
            betaflight.Init();
        }

        void OnDestroy()
        {
            if (betaflight.started)
            {
                betaflight.Stop();
            }
        }

        /// <summary>
        /// Every motor gets the same motor values. quadMass is the whole quad: the frame's mass
        /// plus four motors, four propellers and the battery. The eeprom is the .bin beside the
        /// quad's config file in the persistent data folder.
        /// </summary>
        unsafe void FillStateInit()
        {
            MotorConfig motor = config.motorConfig;
            PropellerConfig prop = config.propellerConfig;
            BatteryConfig battery = config.batteryConfig;
            ref Betaflight.StateInit state = ref betaflight.stateInit;

            for (int i = 0; i < 4; i++)
            {
                state.motorKV[i] = motor.motorKV;
                state.motorR[i] = motor.motorR;
                state.motorI0[i] = motor.motorI0;
            }
            state.motorRth = motor.motorRth;
            state.motorCth = motor.motorCth;
            state.motorMaxT = motor.motorMaxT;

            state.propBladeCount = prop.bladeCount;
            state.propMaxRpm = prop.propMaxRpm;
            state.propAFactor = prop.propAFactor;
            state.propTorqueFactor = prop.propTorqueFactor;
            state.propInertia = prop.propInertia;
            state.propThrustFactor = ToVec3F(prop.propThrustFactor);
            state.propHarmonic1Amp = prop.propHarmonic1Amp;
            state.propHarmonic2Amp = prop.propHarmonic2Amp;

            state.frameDragArea = ToVec3F(config.frameDragArea);
            state.frameDragConstant = config.frameDragConstant;
            state.quadMass = config.mass + 4 * motor.mass + 4 * prop.mass + battery.mass;
            state.quadInvInertia = ToVec3F(config.invInertia);

            state.maxVoltageSag = battery.maxVoltageSag;
            state.quadBatCellCount = battery.batCellCount;
            state.quadBatCapacityCharged = battery.batCapacityCharged;
            state.quadBatCapacity = battery.batCapacity;

            state.quadMotorPos1 = ToVec3F(config.motor1Pos);
            state.quadMotorPos2 = ToVec3F(config.motor2Pos);
            state.quadMotorPos3 = ToVec3F(config.motor3Pos);
            state.quadMotorPos4 = ToVec3F(config.motor4Pos);

            // The name is NUL-terminated; one byte of the buffer is kept for the terminator.
            byte[] eeprom = Encoding.UTF8.GetBytes(Application.persistentDataPath + QuadConfigLoader.quadConfigDir + config.GetFileName() + ".bin");
            int length = Math.Min(eeprom.Length, 511);
            for (int i = 0; i < length; i++)
            {
                state.eepromName[i] = eeprom[i];
            }
            state.eepromName[length] = 0;
        }

        static Betaflight.Vec3F ToVec3F(Vector3 v)
        {
            return new Betaflight.Vec3F { x = v.x, y = v.y, z = v.z };
        }
    }
}
