/*
 * Camera preferences for the quad, kept in an IFileStorage subclass.
 */
using UnityEngine;
using TeldaLin;

namespace TeldaLin {
public class QuadPreferences : IFileStorage
{
    [Header("Camera")]
    [SerializeField] public float cameraAngle = 45f;
    [SerializeField] public float cameraFOV = 125f;
};

} // namespace TeldaLin
