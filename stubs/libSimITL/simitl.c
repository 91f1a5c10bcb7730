/*
 * Stand-in for the native in-the-loop flight firmware library (libSimITL) that
 * src/Betaflight.cs calls through DllImport. It is a device stand-in with no
 * flight physics: it keeps a copy of the state it is given and reports each
 * call on standard error. The structs mirror the C# ones field for field.
 */
#include <stdint.h>
#include <stdio.h>
#include <string.h>

typedef struct { float x, y, z; } Vec3F;
typedef struct { float x, y, z, w; } Vec4F;
typedef struct { int32_t lat, lon, alt; } GpsData;

typedef struct
{
    float motorKV[4];
    float motorR[4];
    float motorI0[4];
    float motorRth;
    float motorCth;
    float motorMaxT;
    uint8_t propBladeCount;
    float propMaxRpm;
    float propAFactor;
    float propTorqueFactor;
    float propInertia;
    Vec3F propThrustFactor;
    float propHarmonic1Amp;
    float propHarmonic2Amp;
    Vec3F frameDragArea;
    float frameDragConstant;
    float quadMass;
    Vec3F quadInvInertia;
    float maxVoltageSag;
    uint8_t quadBatCellCount;
    float quadBatCapacityCharged;
    float quadBatCapacity;
    Vec3F quadMotorPos1;
    Vec3F quadMotorPos2;
    Vec3F quadMotorPos3;
    Vec3F quadMotorPos4;
    float ambientTemp;
    GpsData gps;
    uint8_t eepromName[512];
} StateInit;

typedef struct
{
    float delta;
    float rcData[8];
    Vec3F position;
    Vec3F rotationX;
    Vec3F rotationY;
    Vec3F rotationZ;
    Vec3F angularVelocity;
    Vec3F linearVelocity;
    Vec3F motor1Imbalance;
    Vec3F motor2Imbalance;
    Vec3F motor3Imbalance;
    Vec3F motor4Imbalance;
    float gyroBaseNoiseAmp;
    float gyrobaseNoiseFreq;
    float frameHarmonic1Amp;
    float frameHarmonic1Freq;
    float frameHarmonic2Amp;
    float frameHarmonic2Freq;
    float propDamage[4];
    float groundEffect[4];
    float vbat;
    uint8_t contact;
} StateInput;

typedef struct
{
    Vec4F orientation;
    Vec3F angularVelocity;
    Vec3F linearVelocity;
    float motor1Rpm;
    float motor2Rpm;
    float motor3Rpm;
    float motor4Rpm;
    float motor1Temp;
    float motor2Temp;
    float motor3Temp;
    float motor4Temp;
    uint8_t beep;
    uint8_t osd[480];
} StateOutput;

/* CommandType values: None = 0, Stop = 1, Repair = 2, Reset = 4, Reserved3 = 8. */

static StateInit state;
static int started;

static void report(const char *what)
{
    fprintf(stderr, "simitl: %s mass=%g kv=%g cells=%u eeprom=\"%.*s\"\n",
        what, state.quadMass, state.motorKV[0], (unsigned)state.quadBatCellCount,
        (int)strnlen((const char *)state.eepromName, sizeof state.eepromName),
        (const char *)state.eepromName);
    fflush(stderr);
}

void simitl_init(const StateInit *init)
{
    memcpy(&state, init, sizeof state);
    started = 1;
    report("init");
}

void simitl_reinit_physics(const StateInit *init)
{
    memcpy(&state, init, sizeof state);
    report(started ? "reinit_physics" : "reinit_physics (not started)");
}

void simitl_command(int cmd)
{
    fprintf(stderr, "simitl: command %d\n", cmd);
    fflush(stderr);
}

void simitl_stop(void)
{
    started = 0;
    fprintf(stderr, "simitl: stopped\n");
    fflush(stderr);
}
