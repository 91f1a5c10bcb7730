/*
 * Bridges to the native libSimITL.dll through P/Invoke: the caller fills stateInit, then Start
 * passes it to simitl_init or Init passes it to simitl_reinit_physics, and Stop shuts the native
 * side down. The nested structs use sequential layout with inline fixed buffers, so their fields
 * line up with the native structures; reordering, resizing or inserting a field changes what the
 * native side reads. The started flag only records whether Start or Stop ran last, and no method
 * here checks it.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;

namespace TeldaLin {
public class Betaflight
{
    public bool started = false;
    public string eepromDir = "";

    /// <summary>
    /// Passed by reference to simitl_init and simitl_reinit_physics, so every field must be set
    /// before Start or Init is called.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public unsafe struct StateInit
    {
        /// <summary>
        /// Each fixed array has four entries, one per motor, matching quadMotorPos1 through
        /// quadMotorPos4 below; the buffers are stored inline, so the struct stays a single block
        /// of memory.
        /// </summary>
        public fixed float motorKV[4];
        public fixed float motorR[4];
        public fixed float motorI0[4];
        public float motorRth;
        public float motorCth;
        public float motorMaxT;
        public Byte propBladeCount;
        public float propMaxRpm;
        public float propAFactor;
        public float propTorqueFactor;
        public float propInertia;
        public Vec3F propThrustFactor;
        public float propHarmonic1Amp;
        public float propHarmonic2Amp;
        public Vec3F frameDragArea;
        public float frameDragConstant;
        public float quadMass;
        public Vec3F quadInvInertia;
        public float maxVoltageSag;
        public Byte quadBatCellCount;
        public float quadBatCapacityCharged;
        public float quadBatCapacity;
        public Vec3F quadMotorPos1;
        public Vec3F quadMotorPos2;
        public Vec3F quadMotorPos3;
        public Vec3F quadMotorPos4;
        public float ambientTemp;
        public GpsData gps;
        /// <summary>
        /// Inline 512-byte buffer; anything written into it must fit within those 512 bytes.
        /// </summary>
        public fixed byte eepromName[512];
    }

    /// <summary>
    /// Has no StructLayout attribute, but C# structs default to sequential layout, so it still sits
    /// inline inside StateInit in field order.
    /// </summary>
    public struct GpsData
    {
        public int lat;
        public int lon;
        public int alt;
    };

    /// <summary>
    /// Per-step input block; rcData holds eight channel values and the per-motor arrays hold four
    /// entries each.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public unsafe struct StateInput
    {
        public float delta;
        public fixed float rcData[8];
        public Vec3F position;
        public Vec3F rotationX;
        public Vec3F rotationY;
        public Vec3F rotationZ;
        public Vec3F angularVelocity;
        public Vec3F linearVelocity;
        public Vec3F motor1Imbalance;
        public Vec3F motor2Imbalance;
        public Vec3F motor3Imbalance;
        public Vec3F motor4Imbalance;
        public float gyroBaseNoiseAmp;
        public float gyrobaseNoiseFreq;
        public float frameHarmonic1Amp;
        public float frameHarmonic1Freq;
        public float frameHarmonic2Amp;
        public float frameHarmonic2Freq;
        public fixed float propDamage[4];
        public fixed float groundEffect[4];
        public float vbat;
        public Byte contact;
    };

    /// <summary>
    /// Returned by value from simitl_get_state, so each call yields a fresh copy that includes the
    /// inline 480-byte osd buffer.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public unsafe struct StateOutput {
        public Vec4F orientation;
        public Vec3F angularVelocity;
        public Vec3F linearVelocity;
        public float motor1Rpm;
        public float motor2Rpm;
        public float motor3Rpm;
        public float motor4Rpm;
        public float motor1Temp;
        public float motor2Temp;
        public float motor3Temp;
        public float motor4Temp;
        public Byte beep;
        public fixed byte osd[480];
    };

    /// <summary>
    /// Count follows the last real member, so its value (5) equals the number of packet types
    /// before it.
    /// </summary>
    public enum PacketType {
        Error = 0,
        Init,
        State,
        StateUpdate,
        StateOsdUpdate,
        Count,
    };

    [StructLayout(LayoutKind.Sequential)]
    public struct Vec3F
    {
        public float x;
        public float y;
        public float z;
    };

    [StructLayout(LayoutKind.Sequential)]
    public struct Vec4F
    {
        public float x;
        public float y;
        public float z;
        public float w;
    };

    /// <summary>
    /// Each value after None is a separate bit (1, 2, 4, 8), so the values can be combined with
    /// bitwise OR into one argument.
    /// </summary>
    public enum CommandType
    {
        None = 0,
        Stop = 1,
        Repair = 2,
        Reset = 4,
        Reserved3 = 8,
    }

    [DllImport(LibName, CharSet = CharSet.Ansi, SetLastError = true)]
    public static extern void simitl_init(ref StateInit state);

	[DllImport(LibName, CharSet = CharSet.Ansi, SetLastError = true)]
	public static extern void simitl_reinit_physics(ref StateInit state);

	[DllImport(LibName, CharSet = CharSet.Ansi, SetLastError = true)]
    public static extern void simitl_update(out StateInput state);

	[DllImport(LibName, CharSet = CharSet.Ansi, SetLastError = true)]
	public static extern StateOutput simitl_get_state();

	[DllImport(LibName, CharSet = CharSet.Ansi, SetLastError = true)]
	public static extern void simitl_command(CommandType cmd);

	[DllImport(LibName, CharSet = CharSet.Ansi, SetLastError = true)]
    public static extern void simitl_stop();

    /// <summary>
    /// Every DllImport above resolves against this file name.
    /// </summary>
    const string LibName = "libSimITL.dll";
    public StateInit stateInit;
    public StateInput stateInput;
    StateOutput stateOutput;
	public float[] motorRpm = new float[4];
    public float[] motorTemp = new float[4];
    public bool beep = false;
    public Quaternion orientation;
    public Osd osd;

    /// <summary>
    /// Does not check started, so calling it twice runs simitl_init twice; it always returns true
    /// because the native call returns nothing.
    /// </summary>
    public bool Start()
    {
        Debug.Log("Start");
        simitl_init(ref stateInit);
        started = true;
        return true;
    }

    /// <summary>
    /// Sends the Stop command before calling simitl_stop, then clears started; it always returns
    /// true.
    /// </summary>
    public bool Stop()
    {
        simitl_command(CommandType.Stop);
        simitl_stop();
        started = false;
        return true;
    }

    public bool Kill()
    {
        return Stop();
    }

    /// <summary>
    /// Ignores both return values; since Stop and Start always return true, nothing is lost.
    /// </summary>
    public void Restart()
    {
        Kill();
        Start();
    }

    /// <summary>
    /// Reloads physics from the current stateInit without going through Start, so started is left
    /// unchanged.
    /// </summary>
    public void Init()
    {
        simitl_reinit_physics(ref stateInit);
    }
}

} // namespace TeldaLin
