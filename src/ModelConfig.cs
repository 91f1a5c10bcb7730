/*
 * Holds the four motor objects and the camera transform; QuadConfig finds it through its model
 * name.
 */
using UnityEngine;
using TeldaLin;

namespace TeldaLin {
public class ModelConfig: MonoBehaviour
{
    public GameObject motor1;
    public GameObject motor2;
    public GameObject motor3;
    public GameObject motor4;

    public Transform cameraPosition;
};

} // namespace TeldaLin
