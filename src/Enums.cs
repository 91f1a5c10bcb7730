/*
 * Declares the shared enumerations for editing, networking, track checks, scenes, cameras and
 * ghost replays; they hold values only, and Axis is the one marked so its members combine as bit
 * flags.
 */
using UnityEngine;

namespace TeldaLin
{
    public enum EditMode
    {
        MOVE,
        ROTATE,
        SCALE,
        CREATE,
        VIEW
    }

    /// <summary>
    /// The byte base keeps each value in one byte, so any added member must stay within 0 to 255.
    /// </summary>
    public enum MessageType : byte // byte is 1 byte (max 255)
    {
        None = 0,
        InitClient = 1,
        InitServer = 2,
        Chat = 3,
        Event = 4,
        State = 5,
        /// <summary>
        /// Count sits one past the last message value, matching the six members from None to State.
        /// </summary>
        Count = 6
    }

    public enum EditLevel
    {
        Object,
        Element,
        View
    }

    public enum ElementMode
    {
        Vertex,
        Edge,
        Face
    }

    /// <summary>
    /// Flags lets axes combine bitwise: X | Z gives 5, and (value &amp; Axis.Y) != 0 tests one
    /// axis, while None (0) means no axis is set.
    /// </summary>
    [System.Flags]
    public enum Axis
    {
        None = 0,
        X = 1 << 0, // 001
        Y = 1 << 1, // 010
        Z = 1 << 2  // 100
    }

    public enum PathType
    {
        Null,
        File,
        Directory
    }

    public enum Culling
    {
        Back = (1 << 0),
        Front = (1 << 1),
        FrontBack = (1 << 2)
    }
    public enum TrackStatus
    {
        Valid,
        MissingStart,
        MissingGate,
        InvalidGateOrder,
        MissingSuccessfulPass,
        Error
    }



    public enum SceneMode
    {
        None,
        MainMenu,
        Editor,
        LocalTimeRace,
        OnlineTimeRace,
        MultiPlayerRaceHost,
        MultiPlayerRaceJoin,
        TrackPreview,
    }

    public enum CameraMode
    {
        NONE,
        ORBIT,
        PAN,
        LOOK,
    }
       public enum GhostEvent { None, Start, Lap, Finish, Gate, Repair }

    public enum HandleMovement
    {
        Up,
        Right,
        Forward,
        Plane
    }



}
